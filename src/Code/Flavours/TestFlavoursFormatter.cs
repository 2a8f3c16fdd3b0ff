/*
 * Turns flavour strings, each a "#name" row followed by directive rows, into MSBuild project XML
 * lines. FormatFlavourDataToXML emits one Flavours item per flavour, and CreateCompleteXMLReport
 * wraps those items in an ItemGroup and adds a PropertyGroup holding the flavour count.
 */
using System;
using System.Collections.Generic;

namespace BelreNor.Flavours
{
	public class TestFlavoursFormatter
	{
		public static string[] FormatToMSBuildProperties (string [] flavours)
		{
			List<string> formattedFlavour = FormatFlavourDataToXML (flavours);
			// The count passed is the number of input flavours, one per Flavours item emitted.
			List<string> completeXML = CreateCompleteXMLReport (formattedFlavour, flavours.Length);

			return completeXML.ToArray ();
		}

		private static List<string> CreateCompleteXMLReport (List<string> formattedFlavour, int flavourCount)
		{
			List<string> returnee = new List<string> ();

			// No flavours yields no lines at all, rather than empty groups.
			if (formattedFlavour.Count == 0)
				return returnee;

			returnee.Add("  <ItemGroup>");

			foreach (string s in formattedFlavour.ToArray ())
				returnee.Add (s);

			returnee.Add("  </ItemGroup>");

			returnee.Add("  <PropertyGroup>");
            returnee.Add("    <FlavourCount>" + flavourCount.ToString() + "</FlavourCount>");
			returnee.Add("  </PropertyGroup>");

			return returnee;
		}

		private static List<string> FormatFlavourDataToXML(string[] flavours)
		{
			List<string> formattedXMLStrings = new List<string>();
			
			foreach (string flavour in flavours)
			{
				string[] rows = flavour.Split ('\n');

				if(rows[0][0] != '#')
					throw new FormatException ("Flavours does not adhere to expected format");

                string xml_item = "    <Flavours Include=\"" + rows[0].Substring(1, rows[0].Length - 1) + "\">";
                string xml_item_data = "      <Directives>";

				for(int i = 1 ; i < rows.Length ; ++i)
				{
					if(!string.IsNullOrEmpty(rows[i]))
                    {
                        // Directive rows join with ";" and each "=" becomes "%3D", so
                        // "#fast\nA=1\nB\n" gives Include="fast" and Directives "A%3D1;B", with
                        // the trailing empty row skipped.
                        string delimiter = i == 1 ? string.Empty : ";";

						xml_item_data = xml_item_data + delimiter + rows[i].Replace("=", "%3D");
                    }
				}

				xml_item_data += "</Directives>";

				formattedXMLStrings.Add(xml_item);
				formattedXMLStrings.Add(xml_item_data);
				formattedXMLStrings.Add("    </Flavours>");                
			}

			return formattedXMLStrings;
		}
	}
}
