/*
 * Turns source text into FeatureMetaScript objects. The injected parser returns the blocks between
 * StartToken and EndToken; in each block, the first line becomes the target name and the remaining
 * trimmed lines become its content. MergeCommonTasks then folds scripts whose target names match,
 * ignoring case, into one script that keeps the first name and appends the content in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor
{
	public class FeatureMetaScriptParser
	{
		BelreNor.Utils.IMetaScriptParser _parser;
		public const string StartToken = "!=->";
		public const string EndToken = "<-=!";

		public FeatureMetaScriptParser( BelreNor.Utils.IMetaScriptParser parser )
		{

			_parser = parser;
		}

		public List<FeatureMetaScript> ParseMetaScripts( string source_code )
		{

			if ( source_code == null )
				throw new ArgumentNullException( "source_code" );

			string [] found_groups = _parser.FindScriptBlocks( source_code, StartToken, EndToken );

			List<FeatureMetaScript> found_scripts = new List<FeatureMetaScript>();

			foreach ( string metascript in found_groups )
			{
				string[] lines = metascript.Split( new string[] { Environment.NewLine }, StringSplitOptions.None );

				if ( lines.Length == 0 )
					continue;

				string target_name = lines[ 0 ].Trim();

				lines = lines.Skip( 1 ).ToArray();

				for ( int i = 0; i < lines.Length; i ++ )
					lines[ i ] = lines[ i ].Trim();

				found_scripts.Add( new FeatureMetaScript( target_name, lines ) );
			}

			return found_scripts;

		}

		public List<FeatureMetaScript> MergeCommonTasks( List<FeatureMetaScript> found_scripts )
		{

			List<FeatureMetaScript> results = new List<FeatureMetaScript>();
			// Works on a copy, so writing merged entries back does not change the caller's list.
			found_scripts = new List<FeatureMetaScript>( found_scripts );

			for ( int i = 0; i < found_scripts.Count; i ++ )
			{

				FeatureMetaScript script1 = found_scripts[ i ];

				FeatureMetaScript script2 = FindMatch( script1.TargetName, found_scripts, i + 1 );


				if ( script2 != null )
				{
					List<string> content = new List<string>();
					content.AddRange( script1.Content );
					content.AddRange( script2.Content );
					// The merged script replaces the later match, and script1 is skipped, so the
					// merge can continue with any further matches. For example, [A:x, B:y, a:z]
					// gives [B:y, A:x,z].
					found_scripts[ found_scripts.IndexOf( script2, i + 1 ) ] = new FeatureMetaScript( script1.TargetName, content.ToArray() );
					continue;
				}

				results.Add( script1 );
			}

			return results; 
		}

		private FeatureMetaScript FindMatch( string target_name, List<FeatureMetaScript> list, int offset )
		{
			// Both sides are lowered, so the match ignores case; only entries from offset onward
			// are searched.
			target_name = target_name.ToLower();

			for ( ; offset < list.Count; offset ++ )
			{
				FeatureMetaScript script = list[ offset ];
				if ( script.TargetName.ToLower() == target_name )
					return script;
			}
			return null;
		}
	}

}
