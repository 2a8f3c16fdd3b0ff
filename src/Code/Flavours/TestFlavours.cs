using System;
using System.Collections.Generic;

using BelreNor.Utils;

namespace BelreNor.Flavours
{
	public class TestFlavours
	{
        private IMetaScriptParser _parser;

        //Constructs an instance of TestFlavours.
        public TestFlavours(IMetaScriptParser parser)
        {
            _parser = parser;
        }

		// Get test flavours.
		public string[] GetEncodedFlavours(string[] commentedBlocks)
		{
			List<string> flavours = new List<string>();

			foreach (string commentBlock in commentedBlocks)
			{
				string[] metadataBlocks = _parser.FindScriptBlocks(commentBlock, "{!@#$Flavours", "$#@!}");

				foreach (string metadataBlock in metadataBlocks)
				{
					if (!string.IsNullOrEmpty(metadataBlock))
					{
						string[] flavour = ExtractFlavours(metadataBlock);

						if (flavour != null)
						{
							foreach (string fl in flavour) flavours.Add(fl);
						}
					}
				}
			}

			return flavours.ToArray();
		}

        private string[] ExtractFlavours (string metadataBlock)
		{
			List<string> rawFlavours = new List<string>();
			metadataBlock = metadataBlock.Replace ("\t", "");
			string[] lines = metadataBlock.Split (new char[]{ '\n' }, StringSplitOptions.RemoveEmptyEntries);
		
			if (lines.Length == 0) return null;

			List<string[]> flavourRegions = ExtractAllFlavourRegions (lines);
			
			foreach (string[] lns in flavourRegions)
			{
				string flavour = ExtractFlavourDetails (lns);

				if (flavour == null)
					continue;

				rawFlavours.Add(flavour);
			}

			return rawFlavours.ToArray();
		}

        private List<string[]> ExtractAllFlavourRegions (string[] lines)
		{
			// Each item in the list contains the raw contents for a distinct flavour.
			List<string[]> result = new List<string[]> ();
			int startLine = -1;
			int endLine = -1;

			// Find a continuous chunk of lines that define a flavour. Continue until EOF.
			for (int i = 0; i < lines.Length; i++) 
			{
				if (lines [i].Contains ("#")) 
				{
					if (startLine < 0)
						startLine = i;

					else 
					{
						List<string> flavourBlock = new List<string> ();
						endLine = i;

						for (int j = startLine; j < endLine; j++)
							flavourBlock.Add (lines[j]);

						startLine = endLine;
						endLine = -1;
						result.Add (flavourBlock.ToArray ());
					}
				}
			}

			// Get the last flavour.
			if (startLine > -1 && endLine < 0) 
			{
				List<string> flavourBlock = new List<string> ();

				for (int j = startLine; j < lines.Length; j++)
					flavourBlock.Add (lines [j]);
				
				result.Add (flavourBlock.ToArray ());
			}

			return result;
		}

        private string ExtractFlavourDetails (string[] lines)
		{
			int startOffset = string.IsNullOrWhiteSpace (lines [0]) ? 1 : 0;
			string flavourName = ExtractFlavourName (lines [0 + startOffset]);
			List<string> rawFlavourDirectives = new List<string> ();

			// Drop flavour tag {i.e. #flavourname} from lines. At this stage, we have only raw directives remaining.
			for (int i = 1 + startOffset; i < lines.Length; i++)
				rawFlavourDirectives.Add (lines [i]);
			
			string	flavourDirectives = ExtractFlavourDirectives(rawFlavourDirectives, flavourName);

			return flavourName + "\n" + flavourDirectives;
		}

        private string ExtractFlavourDirectives (List<string> lines, string flavourName)
		{
			string directives = string.Empty;

			foreach (string rawLine in lines)
			{
				string line = rawLine.Trim ();
				// drop any empty blank lines i.e. fully comprised of white space, \t or \n
				if (string.IsNullOrWhiteSpace (line))
					continue;

				// All flavour flags are implictly assums to have values. As such, if directives are assigned
				// make sure they don't contain any spaces.
				if (line.IndexOf ('=') > 0)
				{
					string[] buffer = line.Split ('=');

					if (buffer.Length > 2) 
					{
						throw new MetaDataException ("Directives cannot contain multiple assignments. Flavour: '" + flavourName.Remove (0, 1) 
                            + "' Directive: '" + buffer [0].Trim () + "'"
						);
					}

					line = buffer [0].Trim () + "=" + buffer [1].Trim();
				}
				
				// ensure the flavour flag adheres to valid characters. this is a half-baked metadata 
				// validation check.
				foreach (char c in line)
				{
					if (!char.IsNumber (c) && !char.IsLetter (c) && c != '_' && c != '=')
					{
						throw new MetaDataException ("Flavour '" + flavourName.Remove (0, 1) + "' contains invalid directive '" 
                                                   + line + "'. Directives can only contain { a-z, A-Z, 0-9, =, _ } characters."
						);
					}
				}

				// A number can never start a flavour flag.
				if(char.IsNumber(line[0]))
					throw new MetaDataException ("Directive cannot begin with a numeric value : '" + line + "'");

				directives += line + "\n";
			}

			return directives;
		}

        private string ExtractFlavourName (string line)
		{
			string candidateTag = line.Trim ();
			string[] buffer = candidateTag.Split ('#');
            
			if (!string.IsNullOrEmpty (buffer [0])) 
			{
				throw new MetaDataException ("Flavour name can only be preceeded by White Space, Tab or NewLine characters: '" 
				                           + buffer [0].Trim() + "' preceeds '" + buffer [1].Trim() + "'"
				);
			}

			if(buffer.Length > 2) throw new MetaDataException ("Flavour name cannot contain multiple #'s : '" + candidateTag + "'");

			string name = buffer [1].Trim ();

			if (string.IsNullOrWhiteSpace (buffer [1])) throw new MetaDataException ("Flavour name missing.");

			return "#" + name;
		}
	}
}
