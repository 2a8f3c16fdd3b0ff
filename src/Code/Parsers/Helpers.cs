/*
 * Small text helpers for the parsers: trimming, collapsing whitespace, splitting a line into
 * identifier-like words or whitespace-separated tokens, and collecting entity names.
 */
using System;
using BelreNor.Code.Types;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BelreNor.Parsers
{
    public static class Helpers
    {
        static char [] whitespace_chars = new char[] { ' ', '\t', '\r', '\n' };

        public static string TrimAllWhitespaceCharacters (string line)
        {
            // Trims only space, tab, CR and LF, unlike the \s+ pattern below, which covers other
            // whitespace too.
            return line.Trim (whitespace_chars);
        }

        public static string ReplaceAllWhitespaceWithSingleSpace (string line)
        {
            return System.Text.RegularExpressions.Regex.Replace (line, @"\s+", " ").Trim ();
        }

		public static List<string> GetWords (string line, int skip_index)
        {
            var words = new List<string>();
            
			// Matches words that start with a letter and go on with letters, digits or
			// underscores, in any case; "x1 = foo_bar(2)" gives x1 and foo_bar, while 2y gives
			// nothing because no word boundary lies between 2 and y.
			Regex regex = new Regex (@"\b([a-z][a-z0-9_]*)\b", 
                                     RegexOptions.IgnoreCase 
                                     | RegexOptions.Singleline
            );
            
			int searchStart = 0;

            while (true)
            {
                Match aMatch = regex.Match(line, searchStart);
                if (!aMatch.Success)
                {
                    break;
                }
                searchStart = aMatch.Index + aMatch.Length;
                words.Add (aMatch.Groups [0].Value);
            }

			// Drops skip_index leading words; RemoveRange throws ArgumentException when that is
			// more than the word count.
			if (skip_index > 0) words.RemoveRange (0, skip_index);

            return words;
        }

		public static List<string> GetWords (string line)
		{
			return GetWords (line, 0);
		}

		public static string GetFirstWord (string line)
		{
			var words = GetWords (line);
			return words.Count > 0 ? words [0] : string.Empty;
		}

		public static string GetFirstWordBySpace (string line)
		{
			var words = GetWordsBySpace (line);
            return words.Count > 0 ? words [0] : string.Empty;
		}

        public static List<string> GetWordsBySpace (string line)
        {
            return GetWordsBySpace(line,0);
        }

		public static List<string> GetWordsBySpace (string line, int skip_index)
		{
			var words = new List<string>();
            words.AddRange (line.Split(whitespace_chars,StringSplitOptions.RemoveEmptyEntries));
            
			// Same skip rule as GetWords, but punctuation stays attached to tokens, so "a(b, c)"
			// gives "a(b," and "c)".
			if (skip_index > 0) words.RemoveRange (0, skip_index);

            return words;
		}

        public static List<string> CreateListofNames (IEnumerable<CEntityBase> entities)
        {
            var names = new List<string>();

            foreach (var item in entities)
                names.Add (item.Name);

            return names;
        }
    }
}
