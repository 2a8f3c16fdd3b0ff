/*
 * Parses command-line arguments of the form "--name=value;value" into a dictionary keyed by
 * lower-case switch name. The arguments are joined with spaces into one string. Any text before
 * the first "--" is stored under "arg0". The rest is split on "--" into switches, and a switch
 * given more than once collects all its values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor
{
    /// <summary>
    /// This is a helper class designed to pull parameters out of the argument list
    /// into easily useable structures.
    /// </summary>
    public class Switches
    {
        /// <summary>
        /// Discovers the switches.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns> The dictionary of key-switch pairs.</returns>
        public Dictionary<string, string[]> DiscoverSwitches(string[] arguments)
        {
            // This overload always lower-cases values as well as names.
            return DiscoverSwitches(arguments, true);
        }

        public Dictionary<string, string[]> DiscoverSwitches(string[] arguments, bool lower_case)
        {
            Dictionary<string, string[]> returnList = new Dictionary<string, string[]>();
            // An empty argument array gives an empty dictionary, with no "arg0" entry.
            if (arguments.Length == 0)
                return returnList;

            // Joining with spaces merges tokens split by the shell, e.g. ["a.exe", "--x=1;", "2"]
            // becomes "a.exe --x=1; 2 ".
            string allArguments = string.Empty;
            foreach (string argument in arguments)
                allArguments += argument + " ";

            allArguments = GetArg0Contents(allArguments, ref returnList);
            ExtractArguments(allArguments, ref returnList, lower_case);
            return returnList;
        }

        private static void ExtractArguments(string rawArguments, ref Dictionary<string, string[]> commandsList, bool lower_case)
        {
            // Every "--" in the joined text starts a new switch, including one that appears inside
            // a value.
            string[] individualCommands = rawArguments.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string individualCommand in individualCommands)
            {
                string[] pair = individualCommand.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                // Names are always lower-cased and lose stray ';'. Values lose surrounding spaces
                // and ';', and are lower-cased only when lower_case is set.
                string commandName = pair[0].Trim().ToLower().Trim(new char[] { ';' });
                string leftOverArguments = (pair.Length > 1) ? pair[1].Trim(new char[] {' ', ';'}) : string.Empty;
                if (lower_case)
                    leftOverArguments = leftOverArguments.ToLower();
                // More than one non-empty piece after '=' throws, e.g. "--a=b=c".
                if (pair.Length > 2)
                    throw new ArgumentException("'" + commandName + "' provided multiple values");


                // A switch without a value maps to one empty string, so "--verbose" gives [""],
                // while "--inc=a; b" gives ["a", "b"].
                string[] individualArguments = (leftOverArguments == "") ? new string[] {string.Empty} : leftOverArguments.Split(';');
                for (int index = 0; index < individualArguments.Length; index ++)
                {
                    individualArguments[index] = individualArguments[index].Trim();
                }
                
                // A repeated switch appends its values after the earlier ones.
                if (commandsList.ContainsKey(commandName))
                {
                    List<string> arguments = new List<string>(commandsList[commandName]);
                    arguments.AddRange(individualArguments);
                    commandsList[commandName] = arguments.ToArray();
                }
                else
                    commandsList.Add(commandName, individualArguments);
            }
        }

        private static string GetArg0Contents(string rawArguments, ref Dictionary<string, string[]> commandsList)
        {
            // Example: "tool.exe --out=x " stores "tool.exe" under arg0 and passes on "--out=x ".
            // Without any "--", the whole trimmed string becomes arg0.
            if (!rawArguments.StartsWith("--"))
            {
                int indexArg0End = rawArguments.IndexOf("--");
                if (indexArg0End < 0) indexArg0End = rawArguments.Length;
                string arg0 = rawArguments.Substring(0, indexArg0End).Trim();
                commandsList.Add("arg0", new string[]{arg0});
                rawArguments = rawArguments.Substring(indexArg0End);
            }
            return rawArguments;

        }
    }
}
