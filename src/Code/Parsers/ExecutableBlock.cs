/*
 * Holds a block of source text with its file name and a multiline flag, and passes all of it or
 * only its first lines to one option parser that every instance shares, which the static
 * constructor creates and callers may replace.
 */
using System;

namespace BelreNor.Parsers
{
	public class ExecutableBlock
	{
		public static IOptionParser OptionParser { get; set; }

		static ExecutableBlock ()
		{
			OptionParser = new OptionParser ();
		}

		public string[] Lines 
		{
			get { return Block.Split (new string[] { Environment.NewLine },StringSplitOptions.None); }
		}
		
		public string Block { get; set; }
		public string Filename { get; set; }
		public bool IsMultiline { get; set; }

		public ExecutableBlock (string block_contents, bool is_multiline) : this (block_contents, is_multiline, "")
		{
		}

		public ExecutableBlock (string block_contents, bool is_multiline, string filename)
		{
			Block = block_contents;
			IsMultiline = is_multiline;
			Filename = filename;
		}

		public AllOptions AttemptToParseAllOptions(int limit_to_lines)
		{
			if (!IsMultiline) return OptionParser.ParseAllOptions (Block);
			else if (limit_to_lines < 0) return OptionParser.ParseAllOptions (Block);

			string chunk = string.Empty;

			for (int i = 0; i < limit_to_lines && i < Lines.Length; i++) chunk += Lines [i] + Environment.NewLine;

			return OptionParser.ParseAllOptions (chunk);
		}
	}
}
