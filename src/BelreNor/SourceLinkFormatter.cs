using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor
{
    /// <summary>
    /// A class in charge of formatting the links from the source links to MSBuild
    /// friendly link commands.
    /// </summary>
    public class SourceLinkFormatter
    {
        /// <summary>
        /// Given an array of source links, it can be converted 
        /// into MSBuild items.
        /// </summary>
        /// <param name="sourceLinks">Full path to link.</param>
        /// <param name="itemName">The name of the item to generate.</param>
        /// <returns>Formatted string array.</returns>
        public static string[] FormatToMSBuildProperties(string[] sourceLinks, string itemName)
        {
            if (String.IsNullOrEmpty(itemName) || String.IsNullOrWhiteSpace(itemName))
            {
                throw new ArgumentException("itemName passed null/empty/whitespace.");
            }

            // One line per element: an opening tag, one item per link and a closing tag. An empty
            // sourceLinks still gives the two wrapper lines.
            List<string> returnValue = new List<string>();

            returnValue.Add("<ItemGroup>");

            foreach (string sourceLink in sourceLinks)
            {
                // Doubled separators are collapsed once, so "C:\\src\\a.c" becomes <Item
                // Include="C:\src\a.c" />. Three backslashes in a row still leave two. Paths are
                // inserted without XML escaping.
                returnValue.Add("  <" + itemName + " Include=\"" + sourceLink.Replace(@"\\", @"\").Replace(@"//", @"/") + "\" />");
            }

            returnValue.Add("</ItemGroup>");

            return returnValue.ToArray();
        }
    }
}
