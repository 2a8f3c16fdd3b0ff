/*
 * Looks up the metadata for a file in a list of entries. Each entry holds a file name followed by
 * "--" options, and the options part of the first entry whose name matches case-insensitively is
 * returned, or an empty string if none match.
 */
using System;

namespace BelreNor.Parsers
{
    public class MetadataParser
    {
        public static string ParseFromString(string fileName, string[] metaDataList)
        {
            if (fileName == null) throw new ArgumentException("fileName passed null.");
  
            foreach (string m in metaDataList)
            {
                // The lookup name is lowered and trimmed; the entry's name is only lowered.
                string s = getMetadataContentForFile(m, fileName.ToLower().Trim());
                if (!string.IsNullOrEmpty(s)) return s;
            }

            return string.Empty;
        }

        private static string getMetadataContentForFile(string metaData, string fileName)
        {
            int optionsStart = metaData.IndexOf("--");
            // Every entry must contain "--" at index 2 or later, otherwise the whole lookup
            // throws.
            if (optionsStart < 2) throw new FormatException("Mock config MetaData does not adheres to expected format.");

            // Takes the text from index 1 to two characters before "--", dropping the first
            // character and the one just before "--". For "[foo.c]--x", optionsStart is 7 and the
            // name is "foo.c". The returned content keeps the leading "--".
            string metaDataFileName = metaData.Substring(1, optionsStart - 2).ToLower();

            string content = string.Empty;
            if (metaDataFileName == fileName)
                content = metaData.Substring(optionsStart, metaData.Length - optionsStart);

            return content;
        }
   }
}
