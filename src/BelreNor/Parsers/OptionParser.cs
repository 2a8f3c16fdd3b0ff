/*
 * Turns a command-like line into a leading argument plus "--" options. Each option is either a
 * flag or a key with ';'-separated values. Arrays of lines are joined with spaces first, and the
 * leading argument is read separately from the text before the first "--".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Parsers
{
    public class OptionParser : IOptionParser
    {
        public Option[] ParseOptions(string line) { return ParseOptions(line, false); }

        /// <summary>
        /// " tool --a=x; y --flag" splits into " tool ", "a=x; y " and "flag". The first piece is
        /// skipped, "a" gets values ["x","y"] with compounded "x;y;", and "flag" gets no values.
        /// </summary>
        public Option[] ParseOptions(string line, bool downcase)
        {
            List<Option> options = new List<Option>();

            if (line == null) throw new ArgumentNullException("line");

            // Ensures the first split element is always whatever precedes the first option.
            line = " " + line;

            // First get the separate options
            string[] raw_options = line.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
            // Start at one to skip anything prior to first option
            for (int x = 1; x < raw_options.Length; x++)
            {
                // Starting at index 1 relies on the prepended space; without it, a line beginning
                // with "--" would lose its first option.
                string raw = raw_options[x];
                Option o = new Option();
                int ei = raw.IndexOf('=');
                if (ei < 0)
                {
                    // A flag's trailing ';' is trimmed, e.g. "--verbose;" gives key "verbose".
                    o.Key = raw.Trim().Trim(new char[] { ';' });
                    o.Values = new string[0];
                }
                else
                {
                    o.Key = raw.Substring(0, ei).Trim();
                    
                    string substr = raw.Substring(ei + 1, raw.Length - ei - 1).Trim();
                    // "--key=" with nothing but whitespace after '=' is rejected with
                    // ParserException.
                    if (string.IsNullOrWhiteSpace(substr)) throw new ParserException("Value missing for '" + o.Key + "'.");
                    string[] remaining = substr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    List<string> rl = new List<string>();

                    string compounded_value = string.Empty;
                    foreach (string r in remaining)
                    {
                        string rr = r.Trim();
                        // Splitting on '=' and rejoining removes spaces around inner '=' and
                        // collapses repeats, e.g. "k = v" gives "k=v" and "a==b" gives "a=b".
                        string[] trimmed = rr.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        rr = string.Empty;
                        foreach (string h in trimmed) { rr += h.Trim() + "="; }
                        rr = rr.Trim(new char[] { '=' });
                        compounded_value += rr + ";";
                        // Keys are never downcased, only values; the compounded string is lowered
                        // separately below, and it always ends with ';'.
                        if (downcase) rr = rr.ToLower();
                        rl.Add(rr);
                    }

                    if (downcase) compounded_value = compounded_value.ToLower();
                    o.ValueCompounded = compounded_value;
                    o.Values = rl.ToArray();
                }
                options.Add(o);
            }
            return options.ToArray();
        }

        public AllOptions ParseAllOptions(string line)
        {
            Option[] options = ParseOptions(line);
            // arg0 is read from the caller's line; the space-prefixed copy inside ParseOptions
            // does not affect it.
            string arg0 = parse_arg0(line);
             
            return new AllOptions(arg0, options);
        }

        public AllOptions ParseAllOptions(string line, bool downcase)
        {
            Option[] options = ParseOptions(line, downcase);
            string arg0 = parse_arg0(line);

            return new AllOptions(arg0, options);
        }

        public AllOptions ParseAllOptions(string[] lines) { return ParseAllOptions(lines, false); }

        public AllOptions ParseAllOptions(string[] lines, bool downcase)
        {
            string s = string.Empty;
            // Each line is followed by one space, so an option written at the end of one line and
            // the next option on the following line stay separated.
            foreach (string l in lines) s += l + " ";
            return ParseAllOptions(s, downcase);
        }

        private static string parse_arg0(string line)
        {
            //assume everything to the left of first '--'
            int i = line.IndexOf("--");
            // With no "--", the whole trimmed line becomes arg0.
            if (i < 0) i = line.Length;
            string arg0 = line.Substring(0, i);

            return arg0.Trim();
        }
    }
}
