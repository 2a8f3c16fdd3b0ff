/*
 * Holds stateless helpers that work on lists of parsed C functions. They strip whole words from
 * source text and split functions into getter/setter pairs, void-returning "services" and the
 * rest. They also guess macro functions' return and parameter types from naming patterns and then
 * drop any function whose parameters still carry a bare "void" type. DetectInterrogators and
 * DetectParameterTypes change the functions passed in rather than returning new ones.
 * DetectParameterTypes has to run before FilterIllegalFunctions, because the filter removes
 * exactly the parameters the detector could not type.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;


using BelreNor.Code.Types;
namespace BelreNor.Parsers.Utils
{
    public class CParserUtils : ICParserUtils
    {
        /// <summary>
        /// Returns the source with each listed word removed wherever it stands alone between \b
        /// word boundaries; a null word list returns the text unchanged.
        /// </summary>
        public string StripWords(string source_code, string[] words)
        {
            string copy = string.Copy(source_code);

            if (words != null)
            {
                foreach (string word in words)
                {
                    // Null, empty and whitespace-only entries are skipped, so blank list items
                    // remove nothing.
                    if (string.IsNullOrEmpty(word) || string.IsNullOrWhiteSpace(word))
                    {
                        continue;
                    }
                    
                    // A regular expression ensures that only whole words are matched,
                    // so that e.g. 'trust' does not strip parts of '_trust' or 'trust_'.
                    string pattern = @"\b" + word.Trim() + @"\b";

                    // Each word is removed from the result of the previous removal, and
                    // surrounding whitespace stays, e.g. stripping "static" from "static int x"
                    // gives " int x".
                    copy = System.Text.RegularExpressions.Regex.Replace(copy, pattern, string.Empty);
                }
            }

            return copy;
        }

        /// <summary>
        /// Works in two passes: first every function is classified as getter or setter, then
        /// getters are matched against setters. GetterSetterPair.CreatePair returns null for a
        /// getter and setter that don't fit together.
        /// </summary>
        public List<GetterSetterPair> FindGetterSetterPairs<T>(List<T> functions) where T : Function
        {
            if (functions == null) throw new ArgumentNullException("functions");

            List<GetterMeta> getter_meta = new List<GetterMeta>();
            List<SetterMeta> setter_meta = new List<SetterMeta>();
            GetterMeta getter;
            SetterMeta setter;
            foreach (T f in functions)
            {
                // The getter test runs first, and the setter test runs only when it fails, so a
                // function is never recorded as both.
                getter = GetterMeta.Match(f);
                if (getter != null)
                {
                    getter_meta.Add(getter);
                }
                else
                {
                    setter = SetterMeta.Match(f);
                    if (setter != null)
                    {
                        setter_meta.Add(setter);
                    }
                }
            }

            // Now find all pairs:
            List<int> matched_setter_indices = new List<int>();
            List<GetterSetterPair> pairs = new List<GetterSetterPair>();
            // A getter is not dropped after its first match, so it can pair with several setters;
            // each setter is used at most once, taken in list order.
            foreach (GetterMeta g in getter_meta)
            {
                for (int setter_index = 0; setter_index < setter_meta.Count; setter_index++)
                {
                    if (matched_setter_indices.Contains(setter_index))
                    {
                        continue;   // setter already paired
                    }
                    SetterMeta m = setter_meta[setter_index];
                    GetterSetterPair pair = GetterSetterPair.CreatePair(g, m);
                    if (pair == null) continue;
                    pairs.Add(pair);
                    matched_setter_indices.Add(setter_index);
                }
            }

            // Empty when no getter and setter fit together.
            return pairs;
        }

        /// <summary>
        /// Keeps the functions whose ReturnsVoid is true, in their original order; a null list
        /// throws.
        /// </summary>
        public List<T> FindServices<T>(List<T> functions) where T : Function
        {
            if (functions == null) throw new ArgumentNullException("functions");

            IEnumerable<T> void_returners = from func in functions
                                   where func.ReturnsVoid
                                   select func;

            return void_returners.ToList();
        }

        /// <summary>
        /// Keeps the functions that are not in to_filter, in order. Membership uses List.Contains
        /// and so T's Equals, at a cost of one scan of to_filter per function.
        /// </summary>
        public List<T> FilterFunctions<T>(List<T> functions, List<T> to_filter) where T : Function
        {
            if (functions == null) throw new ArgumentNullException("functions");
            if (to_filter == null) throw new ArgumentNullException("to_filter");

            IEnumerable<T> other_funcs = from func in functions
                                         where !to_filter.Contains(func)
                                         select func;

            return other_funcs.ToList();
        }

        // This method is very dependent on conventions that can result in false positives
        // and false negatives.
        public void DetectInterrogators<T>(List<T> raw_funcs) where T : Function
        {
            if (raw_funcs == null) throw new ArgumentNullException("raw_funcs");

            // Marks void-returning functions as returning "bool" when the name holds "_is"/"_has"
            // or "is"/"has" followed by '_' or an uppercase letter. For "Door_isOpen", "_is" sits
            // at index 4 and is followed by 'O', so it matches. For "list_items", "is" at index 1
            // is followed by 't', so it does not.
            foreach (T raw_f in raw_funcs)
            {
                if (raw_f.ReturnsVoid)
                {
                    string name = raw_f.Name;
                    string[] patterns = { "_is", "_has" };
                    bool is_interrogator = false;
                    foreach (string pattern in patterns)
                    {
                        // IndexOf looks only at the first occurrence of each pattern, so a later
                        // qualifying occurrence in the same name is not seen.
                        int index = name.IndexOf(pattern);
                        // The bounds check requires a character after the pattern, so a name
                        // ending in "_is" or "has" is not treated as a question.
                        if (index > -1 && index + pattern.Length < name.Length)
                        {
                            char c = name[index + pattern.Length];
                            if (c == '_' || Char.IsUpper(c)) { is_interrogator = true; break; }
                        }

                        string altered_pattern = pattern.Trim(new char[] { '_' });
                        index = name.IndexOf(altered_pattern);
                        if (index > -1 && index + altered_pattern.Length < name.Length)
                        {
                            char c = name[index + altered_pattern.Length];
                            if (c == '_' || Char.IsUpper(c)) { is_interrogator = true; break; }
                        }
                    }
                    if (is_interrogator)
                        raw_f.ReturnVariable = Variable.CreateReturnVariable("bool");
                }
            }
        }

        // This method is very dependent on conventions that can result in false positives
        // and false negatives.
        public void DetectParameterTypes<T>(List<T> raw_funcs) where T : Function
        {
            // Groups: 2 is the lazy name stem, 4 the underscores, 5 an optional type letter from
            // f,s,b,u,h,c,i, 7 a bit size and 8 a run of 'p's. For "value_u16p" the groups give
            // "_", "u", "16" and "p", so the type becomes "u16*". Matching ignores case.
            string pattern = @"((.*?)((_+)([fsbuhci]?))?)((\d+)?(p+)*)$";
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (T func in raw_funcs)
            {
                if (func.Parameters != null)
                {
                    for (int x = 0; x < func.Parameters.Length; x++)
                    {
                        FunctionParameter param = func.Parameters[x];
                        string param_type = param.Type;
                        string param_name = param.Name;
                        if (param_type == "void")       // Nondescript
                        {
                            // Only parameters typed exactly "void" are examined, and leading and
                            // trailing underscores are trimmed from the name before matching.
                            Match match = regex.Match(param.Name.Trim(new char[] { '_' }));
                            if (match.Success)
                            {
                                string pre_underscore = match.Groups[4].ToString();
                                string type_indicator = match.Groups[5].ToString();
                                string contained_size = match.Groups[7].ToString();
                                string pointer_depth = match.Groups[8].ToString();

                                // Datatype C must be byte aligned.
                                int contained_byte_size = 0;
                                if (int.TryParse(contained_size, out contained_byte_size))
                                {
                                    // Sizes that pass are multiples of 8 from 0 to 64 except 48.
                                    // For "x8" there is no type letter, so it defaults to "u" and
                                    // the result is "u8".
                                    if (contained_byte_size % 8 == 0
                                        && contained_byte_size < 65
                                        && contained_byte_size != 48        // No 48-bit types!
                                        )
                                    {
                                        if (string.IsNullOrEmpty(type_indicator)) type_indicator = "u";

                                        // No floats under 16bits
                                        if (type_indicator == "f" && contained_byte_size < 16)
                                            continue;

                                        // int8_t for example.
                                        param_type = type_indicator + contained_size + create_pointer_depth_string(pointer_depth);
                                    }
                                }
                                else if (string.IsNullOrEmpty(type_indicator) 
                                    && string.IsNullOrEmpty(contained_size) 
                                    && !string.IsNullOrEmpty(pre_underscore)
                                    && !string.IsNullOrEmpty(pointer_depth))
                                {
                                    param_type = "void" + create_pointer_depth_string(pointer_depth);
                                }
                                // The parameter is rebuilt even when no type was derived, in which
                                // case its type is still "void"; the original untrimmed name is
                                // kept.
                                func.Parameters[x] = new FunctionParameter(param_type, param_name);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits one '*' per character of the matched 'p' run, e.g. "pp" gives "**" and an empty
        /// run gives an empty string.
        /// </summary>
        private static string create_pointer_depth_string(string pointer_depth)
        {
            string s = string.Empty;
            for (int x = 0; x < pointer_depth.Length; x++) s += "*";
            return s;
        }

        /// <summary>
        /// Keeps only functions with no parameter typed exactly "void"; a function whose Parameters
        /// is null counts as having none and is kept.
        /// </summary>
        public List<T> FilterIllegalFunctions<T>(List<T> raw_funcs) where T : Function
        {
            List<T> new_funcs = new List<T>(raw_funcs.Count);
            foreach (T f in raw_funcs)
            {
                bool found = false;
                if (f.Parameters != null)
                {
                    // found takes the result of each comparison, and the loop stops at the first
                    // "void" parameter.
                    foreach (FunctionParameter fp in f.Parameters) if (found = fp.Type == "void") break;
                }
                if (!found) new_funcs.Add(f);
            }
            return new_funcs;
        }
    }
}
