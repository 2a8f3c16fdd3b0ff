using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Utils
{
    /// <summary>
    /// Searches for commands within META scripts.
    /// </summary>
    public class MetaScriptParser : IMetaScriptParser
    {
        /// <summary>
        /// Finds all the script blocks within this content.
        /// </summary>
        /// <param name="content">The content to parse</param>
        /// <param name="startToken">Start of script block</param>
        /// <param name="endToken">End of script block</param>
        /// <returns>All the script block content within content</returns>
        public string[] FindScriptBlocks(string content, string startToken, string endToken)
        {
            int startTokenLength = startToken.Length;
            List<string> toReturn = new List<string>();

            int indexOfStartToken = 0;
            while ((indexOfStartToken = content.IndexOf(startToken, indexOfStartToken)) > -1)
            {
                string toAddToList = string.Empty;
                int indexOfEndToken = content.IndexOf(endToken, indexOfStartToken);
                if (indexOfEndToken < 0)
                {
                    break;
                }

                toAddToList = content.Substring(indexOfStartToken + startTokenLength, indexOfEndToken - indexOfStartToken - startTokenLength);
                toReturn.Add(toAddToList);
                indexOfStartToken = indexOfEndToken;
            }
            return toReturn.ToArray();
        }
    }
}
