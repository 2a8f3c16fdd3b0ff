/*
 * Holds the data model for parsed options. An Option keeps its values both as an array and as a
 * ';'-terminated compounded string, and each setter rebuilds the other form. AllOptions keeps an
 * ordered list of options plus a leading argument, with case-insensitive lookup by name or by a
 * list of aliases, add-or-replace, copying and order-sensitive equality. ParserException reports
 * malformed option text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using BelreNor.Code.Types;

namespace BelreNor.Parsers
{
    public class AllOptions
    {
        private List<Option> _options;

        /// <summary>
        /// Returns a new array on each call, so reordering it leaves the list alone, but the Option
        /// objects inside are shared.
        /// </summary>
        public Option[] Options { get { return _options.ToArray(); } }
        public string Arg0 { get; set; }
        public int Count { get { return _options.Count; } }
        /// <summary>
        /// False for null, empty and whitespace-only text.
        /// </summary>
        public bool HasArg0 { get { return !string.IsNullOrEmpty(Arg0) && !string.IsNullOrWhiteSpace(Arg0); } }

        /// <summary>
        /// Get returns null when no option matches. Set copies values into a matching option and
        /// keeps its existing key, or else adds a new option with the given name and the value's
        /// compounded string.
        /// </summary>
        public Option this[string option_name]
        {
            get { return FindOption(option_name); }
            set
            {
                Option o = FindOption(option_name);
                if (o != null) o.CopyValuesFrom(value);
                else _options.Add(new Option(option_name, value.ValueCompounded));
            }
        }
        /// <summary>
        /// Returns the option for the first alias, in the given order, that matches.
        /// </summary>
        public Option this[ string [] option_name_aliases ]
        {
            get { return FindOption(option_name_aliases); }
        }

        public AllOptions() { _options = new List<Option>(); }

        public AllOptions(string arg0, Option[] options)
            : this()
        {
            this.Arg0 = arg0;
            _options.AddRange(options);
        }

        /// <summary>
        /// The array handed out is the option's own Values array, not a copy; when nothing matches,
        /// an empty array comes back with false.
        /// </summary>
        public bool TryGetValues(string option_name, out string[] values)
        {
            return TryGetValues(option_name, out values, false);
        }

        public bool TryGetValues(string option_name, out string[] values, bool case_sensitive_match)
        {
            Option o = FindOption(option_name, case_sensitive_match);
            if (o != null)
            {
                values = o.Values;
                return true;
            }
            else
            {
                values = new string[0];
                return false;
            }
        }

        public bool TryGetValues(out string[] values, params string[] aliases)
        {
            return TryGetValues(out values, false, aliases);
        }

        public bool TryGetValues(out string[] values, bool case_sensitive_match, params string[] aliases)
        {
            Option o = FindOption(case_sensitive_match, aliases);
            if (o != null)
            {
                values = o.Values;
                return true;
            }
            else
            {
                values = new string[0];
                return false;
            }
        }

        /// <summary>
        /// A case-insensitive match is replaced through the indexer, so the existing key's casing
        /// stays and only the values change.
        /// </summary>
        public void AddOrReplace(string option_name, params string[] values)
        {
            if (Contains(option_name)) this[option_name] = new Option(option_name, values);
            else Add(option_name, values);
        }

        /// <summary>
        /// No duplicate check is made; lookups return the first option with a name.
        /// </summary>
        public void Add(string option_name, params string[] values) { Add(new Option(option_name, values)); }

        public void Add(Option new_option) { _options.Add(new_option); }

        public void Add(IEnumerable<Option> options) { _options.AddRange(options); }

        /// <summary>
        /// Builds new Option objects from each key and compounded string, so the two instances
        /// share no options; Values are re-derived by splitting.
        /// </summary>
        public void CopyFrom(AllOptions other)
        {
            _options.Clear();
            foreach (Option o in other._options) _options.Add(new Option(o.Key, o.ValueCompounded));
            this.Arg0 = other.Arg0;
        }

        public void Clear()
        {
            _options.Clear();
            this.Arg0 = string.Empty;
        }

        public Option FindOption(string with_name)
        {
            return FindOption(with_name, false);
        }

        /// <summary>
        /// Both sides are lowered with ToLower unless the match is case-sensitive, and the first
        /// match in insertion order wins.
        /// </summary>
        public Option FindOption(string with_name, bool case_sensitive_match)
        {
            if (!case_sensitive_match) with_name = with_name.ToLower();
            foreach (Option o in _options)
            {
                string s = o.Key;
                if (!case_sensitive_match) s = s.ToLower();
                if (s == with_name) return o;
            }
            return null;
        }

        public Option FindOption(params string[] elements)
        {
            return FindOption(false, elements);
        }

        public Option FindOption(bool case_sensitive_match, params string[] aliases)
        {
            foreach (string m in aliases)
            {
                Option o = FindOption(m, case_sensitive_match);
                if (o != null) return o;
            }
            return null;
        }

        public bool Contains(string option_name) { return Contains(option_name, false); }

        public bool Contains(string option_name, bool case_sensitive_match) { return FindOption(option_name, case_sensitive_match) != null; }

        /// <summary>
        /// True as soon as any alias matches.
        /// </summary>
        public bool Contains(bool case_sensitive_match, params string[] option_name_aliases)
        {
            foreach(string m in option_name_aliases) if (Contains(m, case_sensitive_match)) return true;
            return false;
        }

        public bool Contains(params string[] option_name_aliases) { return Contains(false, option_name_aliases); }

        /// <summary>
        /// Arg0 must match in null-ness and then exactly, case included. Options are compared
        /// pairwise in order with Option.Equals, which ignores case, so the same options in a
        /// different order are unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            AllOptions other = obj as AllOptions;
            if (other == null) return false;
            if (Arg0 == null && other.Arg0 != null ||
                Arg0 != null && other.Arg0 == null)
                return false;

            if (Arg0 != null && other.Arg0 != null && !Arg0.Equals(other.Arg0)) return false;
            if (Options.Length != other.Options.Length) return false;
            for (int x = 0; x < Options.Length; x++)
                if (!Options[x].Equals(other.Options[x])) return false;

            return true;
        }

        /// <summary>
        /// Only Arg0 and the option count are hashed, and both are equal whenever Equals returns
        /// true.
        /// </summary>
        public override int GetHashCode() { return HashCode.Combine(Arg0, Options.Length); }
    }

    public class Option
    {
        private string _value_compounded;
        private string[] _values;

        public string Key { get; set; }
        /// <summary>
        /// Null or empty clears both forms. Otherwise the text is stored as given and the values
        /// are split on ';' with empties dropped, e.g. "a;;b;" gives ["a","b"].
        /// </summary>
        public string ValueCompounded
        {
            get { return _value_compounded; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _value_compounded = string.Empty;
                    _values = new string[0];
                }
                else
                {
                    _value_compounded = value;
                    _values = ValueCompounded.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
        }
        /// <summary>
        /// Setting values rebuilds the compounded string with a ';' after each, e.g. ["a","b"]
        /// gives "a;b;".
        /// </summary>
        public string[] Values
        {
            get { return _values; }
            set { _value_compounded = Option.CreateCompoundedValueString(value); _values = value; }
        }
        /// <summary>
        /// Recomputed from the compounded string on every call rather than from Values.
        /// </summary>
        public string[] ValuesDowncased
        {
            get
            {
                if (string.IsNullOrEmpty(this.ValueCompounded) || string.IsNullOrWhiteSpace(this.ValueCompounded))
                    return new string[0];

                string[] split = this.ValueCompounded.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                List<string> tmp = new List<string>();
                foreach (string s in split) tmp.Add(s.ToLower());
                return tmp.ToArray();
            }
        }
        /// <summary>
        /// Gives "--key=a;b;" for an option with values, adding a final ';' when missing, and just
        /// "--key" when there are none.
        /// </summary>
        public string KeyValuePair
        {
            get
            {
                string p = "--" + Key;
                if (!string.IsNullOrEmpty(ValueCompounded))
                {
                    p += "=" + ValueCompounded;
                    if (!ValueCompounded.EndsWith(";")) { p += ";"; }
                }
                return p;
            }
        }

        public bool IsFlag { get { return Values.Length == 0; } }

        public string this[int value_index]
        {
            get { return this.Values.Length <= value_index ? null : this.Values[value_index]; }
        }

        public Option() { Key = ValueCompounded = string.Empty; }
        public Option(string key) { Key = key; ValueCompounded = string.Empty; }
        /// <summary>
        /// Trims ';' from both ends and adds exactly one at the end, e.g. ";a;b" gives "a;b;".
        /// </summary>
        public Option(string key, string value_compounded)
        {
            Key = key;
            if (!string.IsNullOrEmpty(value_compounded)) ValueCompounded = value_compounded.Trim(new char[] { ';' }) + ";";
            else ValueCompounded = string.Empty;
        }
        /// <summary>
        /// Values is set, then ValueCompounded re-splits the result, so empty strings drop out:
        /// ["a","","b"] becomes "a;;b;" and then ["a","b"].
        /// </summary>
        public Option(string key, string[] values)
        {
            Key = key;
            if (values != null)
            {
                Values = values;
                ValueCompounded = CreateCompoundedValueString(values);
            }
            else
            {
                Values = new string[0];
                ValueCompounded = string.Empty;
            }
        }

        /// <summary>
        /// Only values are copied; the key stays as it was.
        /// </summary>
        public void CopyValuesFrom(Option other_option)
        {
            ValueCompounded = other_option.ValueCompounded;
        }

        /// <summary>
        /// Key and compounded string are compared ignoring case, but a trailing ';' matters, so
        /// "a;b;" and "a;b" differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            Option other = obj as Option;
            if (other == null) return false;
            return Key.ToLower() == other.Key.ToLower() && ValueCompounded.ToLower() == other.ValueCompounded.ToLower();
        }

        public override int GetHashCode() { return HashCode.Combine(Key.ToLower(), ValueCompounded.ToLower()); }

        public override string ToString()
        {
            // A flag prints as "key;" without the "--" prefix, unlike KeyValuePair.
            if (Values == null || Values.Length == 0) return string.Format("{0};", this.Key);
            else return KeyValuePair;
        }

        /// <summary>
        /// True only when exactly one option has this exact key and no values; options with that
        /// key that carry values are not counted.
        /// </summary>
        public static bool ContainsOnlyFlag(Option[] options, string key) { return Option.UniqueCount(options, key, new string[0]) == 1; }

        /// <summary>
        /// The key must match exactly, including case.
        /// </summary>
        public static bool ContainsKey(Option[] options, string key) { return options.Count(o => o.Key == key) > 0; }

        /// <summary>
        /// Counts options whose key matches exactly. When values is given, an option counts only if
        /// it has that many values and each is in the list, so ["b","a"] and ["a","a"] both count
        /// against ["a","b"]. A null list counts every option with the key.
        /// </summary>
        public static int UniqueCount(Option[] options, string key, string[] values)
        {
            Dictionary<string, int> d = new Dictionary<string, int>();
            foreach (Option o in options)
            {
                if (o.Key == key)
                {
                    bool global_count_me = true;
                    if (values != null)
                    {
                        if (values.Length != o.Values.Length) global_count_me = false;
                        else
                        {
                            foreach (string v in o.Values)
                                if (!values.Contains(v)) 
                                    global_count_me = false;
                        }
                    }
                    if (global_count_me)
                    {
                        if (d.ContainsKey(key)) d[key]++; else d.Add(key, 1);
                    }
                }
            }
            return d.ContainsKey(key) ? d[key] : 0;
        }

        /// <summary>
        /// Null gives an empty string; otherwise each value is followed by ';'.
        /// </summary>
        public static string CreateCompoundedValueString(string[] values)
        {
            StringBuilder sb = new StringBuilder();
            if (values != null)
            {
                foreach (string v in values) sb.Append(v + ";");
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Thrown by OptionParser when an option's '=' has no value after it.
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException(string message) : base(message) { }
    }
}
