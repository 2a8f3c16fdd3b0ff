using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BelreNor.Parsers;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Represents a C/C++ variable.
    /// </summary>
    public class Variable : CEntityBase
    {
        /// <summary>
        /// Variable a 'void'.
        /// </summary>
        private static Variable VOID_VARIABLE_INSTANCE;

        /// <summary>
        /// Raw variable type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Default value for this variable.
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Number of dereference * characters preceding the variable.
        /// </summary>
        public int PointerDepth { get; set; }

        /// <summary>
        /// Length of the array if, applicable.
        /// </summary>
        public int ArrayLength { get; set; }

        /// <summary>
        /// Determines if a variable is a pointer.
        /// </summary>
        public bool isPointer { get; set; }

        /// <summary>
        /// Determines if a variable is an array.
        /// </summary>
        public bool isArray { get; set; }

        /// <summary>
        /// Indicates if this variable has an empty array.
        /// </summary>
        public bool isEmptyArray { get { return this.isArray && this.ArrayLength == 0; } }

        /// <summary>
        /// Indicates if the variable's <seealso cref="Type"/> matches any known C/C++ type.
        /// </summary>
        public bool isKnownType { get { return Variable.IsTypeKnown( this.Type ); } }

        /// <summary>
        /// Set only by NewFunctionPointerVariable, where Type holds the raw declaration text
        /// instead of a parsed type.
        /// </summary>
        public bool isFunctionPointer { get; set; }

        /// <summary>
        /// True when every word of Type is a known type, e.g. "long long". Qualifiers are already
        /// removed from Type by the constructor. A Type with no words gives true.
        /// </summary>
        public bool isKnownCascadedType
        {
            get
            {
                // Function pointers are excluded because their Type is raw declaration text.
                if ( this.isFunctionPointer )
                    return false;
                List<string> words = Helpers.GetWords( this.Type );
                foreach (string word in words)
                {
                    if ( !IsTypeKnown( word ) )
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Indicates if this variable's type is 'void'.
        /// </summary>
        public bool isVoidType { get { return this.Type == "void"; } }

        /// <summary>
        /// Indicates if this variable is a pointer to 'void'.
        /// </summary>
        public bool isVoidPointer { get { return this.isVoidType && this.isPointer; } }

        /// <summary>
        /// Indicates if the array length is defined using a macro instead of a hard numeric value.
        /// </summary>
        public bool isArrayLengthDefinedByMacro { get { return this.ArrayLength == -1; } }

        /// <summary>
        /// Contains the macro name used to constitute the definition of an array.
        /// </summary>
        public string ArrayMacroLength { get; private set; }

        /// <summary>
        /// Type declaration qualifiers.
        /// </summary>
        public string[] TypeQualifiers { get; set; }

        /// <summary>
        /// Variable type together with pointer characters.
        /// </summary>
        public string TypeWithPointers { get { return this.Type + this.create_ptr_chain(); } }

        /// <summary>
        /// Variable type together with all qualifiers.
        /// </summary>
        public string TypeWithQualifiers
        {
            get
            {
                string result = string.Empty;
                foreach (string qualifier in this.TypeQualifiers)
                    result += qualifier + " ";
                result += this.Type;
                return result.Trim();
            }
        }

        /// <summary>
        /// Variable type together with all qualifiers and pointer characters.
        /// </summary>
        public string TypeWithQualifiersAndPointers
        {
            get
            {
                return this.TypeWithQualifiers + this.create_ptr_chain();    
            }
        }

        /// <summary>
        /// Parses the number that ends this type's name, if it is an encoded type (ie. <code>Int24</code> will return 24).
        /// </summary>
        public int EncodedTypeSize { get { return Variable.ParseTypeSize( this.Type ); } }

        /// <summary>
        /// Static void variable instance (ie. a variable that represents void).
        /// </summary>
        public static Variable VoidVariable
        {
            get
            {
                // Created on first use and then shared. A change made through one caller is seen
                // by all others.
                if ( Variable.VOID_VARIABLE_INSTANCE == null )
                    Variable.VOID_VARIABLE_INSTANCE = new Variable( null, "null_var" );
                return Variable.VOID_VARIABLE_INSTANCE;
            }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public Variable()
        {
            this.TypeQualifiers = new string[ 0 ];
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="type">Raw variable type.</param>
        /// <param name="name">Variable name.</param>
        public Variable(string type, string name)
        {
            this.TypeQualifiers = new string[ 0 ];
            this.ArrayMacroLength = string.Empty;
            // Returner variables may be passed VOID so just set it to void.
            if ( type == null )
                type = "void";
            // A null name becomes "no_name", so the parsing below never sees null.
            if (name == null)
                name = "no_name";

            // Very important: count the any * within the name instead of just the type or you'll end up getting the
            // wrong depth!
            this.PointerDepth = type.Count( c => c == '*' ) + name.Count( c => c == '*' );
            this.isPointer = this.PointerDepth > 0;

            // Trim any extraneous blank space.
            type = type.Trim(new char[] { '*', ' ' });
            // Trim removes '*' and spaces only at the ends; stars inside the text stay.
            name = name.Trim(new char[] { '*', ' ' });
            this.Name = name;
            this.Type = type;

            // First determine if this is an array or not.
            this.ArrayLength = 0;
            var arrayStart = name.IndexOf('[');
            // Requires at least one character before '[', so a name starting with '[' is not an
            // array.
            if (arrayStart > 0)
            {
                // With no closing ']', IndexOf returns -1, delta is negative and the name is kept
                // with its bracket.
                var arrayEnd = name.IndexOf(']', arrayStart);
                int delta = arrayEnd - arrayStart - 1;
                // Only the first bracket pair is read. "m[2][3]" gives length 2 and name "m".
                if (delta > 0)
                {
                    string value_substr = name.Substring(arrayStart + 1, delta).Trim();
                    this.isArray = true;

                    int length;
                    // "buf[16]" gives ArrayLength 16. "buf[ MAX ]" gives -1 with ArrayMacroLength
                    // "MAX". "buf[ ]" trims to empty, so it stays an empty array with length 0.
                    if (int.TryParse(value_substr, out length))
                        this.ArrayLength = length;
                    // Check for evil macro here.
                    else if (!string.IsNullOrEmpty(value_substr))
                    {
                        this.ArrayLength = -1;
                        this.ArrayMacroLength = value_substr;
                    }
                    this.Name = name.Substring(0, arrayStart);
                }
                else if (delta == 0)
                {
                    // "buf[]" is an empty array, which gets a NULL default below.
                    this.isArray = true;
                    this.ArrayLength = 0;
                    this.Name = name.Substring(0, arrayStart);
                }
            }

            // Default value.
            if (this.isPointer || this.isEmptyArray)
                this.DefaultValue = "NULL";
            else
                this.DefaultValue = "0";

            // Split the type into individual pieces.
            var words = Helpers.GetWords(this.Type);
            var qualifiers = new List<string>();
            type = string.Empty;
            // Example: "const unsigned int" gives qualifiers {"const", "unsigned"} and Type "int".
            foreach (string word in words)
            {
                if (Variable.IsQualifierKnown(word))
                    qualifiers.Add(word);
                else
                    type += word + " ";
            }

            // Store the result.
            this.Type = type.Trim();
            // Removes a space left before the bracket, e.g. "buf [4]" gives "buf".
            this.Name = this.Name.Trim();
            this.TypeQualifiers = qualifiers.ToArray();
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="type">Raw variable type.</param>
        /// <param name="name">Variable name.</param>
        /// <param name="default_value">Default value to use for initialization.</param>
        public Variable(string type, string name, string default_value)
            : this(type, name)
        {
            // Overrides the NULL or 0 computed by the constructor.
            this.DefaultValue = default_value;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="type">Raw variable type.</param>
        /// <param name="name">Variable name.</param>
        /// <param name="qualifiers">Collection of any qualifiers.</param>
        public Variable(string type, string name, string[] qualifiers)
            : this(type, name)
        {
            // Replaces the qualifiers parsed from the type; Type still excludes those parsed
            // words.
            this.TypeQualifiers = qualifiers;
        }

        public Variable(string type, string name, IEnumerable<string> qualifiers)
            : this(type, name)
        {
            this.TypeQualifiers = qualifiers.ToArray();
        }

        /// <summary>
        /// Skips all parsing. PointerDepth stays 0, isPointer is false and DefaultValue is null, so
        /// output prints the raw text followed by the name.
        /// </summary>
        static public Variable NewFunctionPointerVariable( string name, string raw )
        {
            Variable v = new Variable();
            v.Name = name;
            v.Type = raw;
            v.isFunctionPointer = true;
            return v;
        }

        /// <summary>
        /// Generates the initialization code for the variable.
        /// </summary>
        /// <returns></returns>
        public string GenerateInitializationCode()
        {
            // Arrays are checked first. An empty array is assigned NULL, and a sized one is zeroed
            // with sizeof of the array itself.
            if ( this.isArray )
            {
                if ( this.isEmptyArray )
                    return this.Name + " = NULL;";
                else
                    return "memset( " + this.Name + ", 0, sizeof( " + this.Name + " ) );";
            }
            else if ( !this.isKnownType && !this.isPointer && !this.isKnownCascadedType )
                return "memset( &" + this.Name + ", 0, sizeof( " + this.Name + " ) );";
            else
            {
                // An empty default falls back to NULL for pointers and 0 for known types.
                if ( string.IsNullOrEmpty( this.DefaultValue ) )
                {
                    if ( this.isPointer )
                        return this.Name + " = NULL;";
                    else if ( this.isKnownType )
                        return this.Name + " = 0;";
                }
                return this.Name + " = " + this.DefaultValue + ";";
            }
        }

        /// <summary>
        /// Checks if a given type is a known C type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsTypeKnown(string type)
        {
            // The comparison ignores case, so "UINT8" and "uint8" both match. Duplicate list
            // entries do no harm. The type must be non-null.
            type = type.ToLower();
            foreach ( string known_type in Variable.known_variable_types )
            {
                if ( type == known_type.ToLower() )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if a given qualifier is known.
        /// </summary>
        /// <param name="qualifier"></param>
        /// <returns></returns>
        public static bool IsQualifierKnown(string qualifier)
        {
            // The list entries are lowercase, so lowering the input alone makes the match ignore
            // case.
            qualifier = qualifier.ToLower();
            foreach (string q in Variable.known_type_qualifiers)
            {
                if (qualifier == q)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if this variable's size in bytes can be compared with another variable.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool TypeComparableTo(Variable other)
        {
            // If either variable is a non-standard C type, to a string-based comparison.
            if (!this.isKnownType || !other.isKnownType)
                return this.Type == other.Type;
            else
            {
                // Otherwise attempt to parse the honest-to-god base data types.
                string my_type = Variable.ParseBaseType(this.Type);
                // Example: "Int16" against "Int32" shares base "Int" with sizes 16 and 32, which
                // compare as true. "Int" against "Int32" has size 0 on one side and gives false.
                int my_size    = Variable.ParseTypeSize(this.Type);
                string other_type = Variable.ParseBaseType(other.Type);
                int other_size    = Variable.ParseTypeSize(other.Type);

                if (my_type != other_type)
                    return false;
                else if (my_size == other_size)
                    return true;
                else if (my_size == 0 || other_size == 0)
                    return false;
                // Assume it's OK... for now.
                else
                    return true;
            }
        }

        /// <summary>
        /// Parses the type for the base type with no extra qualifiers, digits, etc.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string ParseBaseType(string type)
        {
            // Use regex: \d+$
            string regex_input = @"(\d+)$";
            // Strips trailing digits only. "uInt24" gives "uInt", while "int8_t" is unchanged
            // because it ends in "_t".
            Regex r = new Regex(regex_input, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match match = r.Match(type);

            if (match.Success)
                return type.Substring(0, type.Length - match.Groups[0].Length);
            else
                return type;
        }

        /// <summary>
        /// Parses the type for the the base type with no extra qualfiers, digits, etc.
        /// </summary>
        /// <param name="v"></param>
        /// <param name="discard_pointer_depth"></param>
        /// <returns></returns>
        public static string ParseBaseType(Variable v, bool discard_pointer_depth)
        {
            if (discard_pointer_depth)
                return ParseBaseType(v.Type);
            // With pointers kept, "Int16*" ends in '*', so no digits are stripped.
            return ParseBaseType(v.TypeWithPointers);
        }

        /// <summary>
        /// Parses the type for the base type with no extra qualifiers, digits, etc. Discarding pointer depths.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static string ParseBaseType(Variable v)
        {
            return ParseBaseType(v, true);
        }

        /// <summary>
        /// Parses the type for the number embedded at its end, if any 
        /// (ie. Int24 will return 24, or uInt32 will return 32).
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int ParseTypeSize(string type)
        {
            // Use regex: \d+$
            string regex_input = @"(\d+)$";
            Regex r = new Regex(regex_input, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match match = r.Match(type);

            int size = 0;
            // No trailing digits, or a digit run too large for int, leaves size 0 because TryParse
            // outputs 0 on failure.
            if (match.Success)
                int.TryParse(match.Groups[0].Value, out size);

            return size;
        }

        /// <summary>
        /// Parses the type for the number embedded at its end, including pointer depths.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static int ParseTypeSize(Variable v)
        {
            // This overload keeps pointers, so any pointer type gives 0 because the text ends in
            // '*'. The one-argument ParseBaseType discards pointers instead.
            return ParseTypeSize(v.TypeWithPointers);
        }

        /// <summary>
        /// Parses the type for the number embedded at its end (optionally discarding pointer depths).
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static int ParseTypeSize(Variable v, bool discard_pointer_depth)
        {
            if (discard_pointer_depth)
                return ParseTypeSize(v.Type);
            return ParseTypeSize(v.TypeWithPointers);
        }

        /// <summary>
        /// Compares a variable with another variable.
        /// </summary>
        /// <param name="to_compare"></param>
        /// <param name="compare_against"></param>
        /// <returns>0 for equal, 1 for less than, 2 for greater than, -1 for incompatible.</returns>
        public static int Compare(Variable to_compare, Variable compare_against)
        {
            return Variable.Compare(to_compare, compare_against, true);
        }

        public static int Compare(Variable to_compare, Variable compare_against, bool discard_pointer_depths)
        {
            // Matches ignores Name but includes DefaultValue and array data.
            if (to_compare.Matches(compare_against))
                return 0;
            else
            {
                // Check array lengths.
                if (to_compare.isArray && compare_against.isArray)
                {
                    // A longer to_compare gives 2 and a shorter one gives 1. Equal lengths fall
                    // through to the type check.
                    if (to_compare.ArrayLength > compare_against.ArrayLength)
                        return 2;
                    else if (to_compare.ArrayLength < compare_against.ArrayLength)
                        return 1;
                }

                // If both are not arrays and the types are identical.
                if (to_compare.isArray ^ !compare_against.isArray)
                {
                    if (Variable.ParseBaseType(to_compare, discard_pointer_depths) == Variable.ParseBaseType(compare_against, discard_pointer_depths))
                    {
                        int to_compare_size = Variable.ParseTypeSize(to_compare, discard_pointer_depths);
                        int compare_against_size = Variable.ParseTypeSize(compare_against, discard_pointer_depths);

                        // Example: Int16 against Int32 gives 1.
                        if (to_compare_size == compare_against_size) return 0;
                        else if (to_compare_size < compare_against_size) return 1;
                        return 2;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Creates a pointer dereference character chain.
        /// </summary>
        /// <returns></returns>
        private string create_ptr_chain()
        {
            string ptr = string.Empty;
            for (int i = 0; i < this.PointerDepth; i++)
                ptr += "*";
            return ptr;
        }

        private string create_qualifier_chain()
        {
            string qual = string.Empty;
            foreach ( string qualifier in this.TypeQualifiers )
                qual += qualifier + " ";
            // Returns a single space when there are no qualifiers. Callers trim the result.
            return string.IsNullOrEmpty( qual ) ? " " : qual;
        }

        /// <summary>
        /// Creates a textual representation of the instantiation code for this variable.
        /// </summary>
        /// <returns></returns>
        public string GenerateInstantiationCode()
        {
            // Example: const char with depth 1 and name "p" gives "const char *p;". A macro array
            // gives "buf[MAX];" and an empty array gives "buf[0];".
            string def = (this.TypeWithQualifiers + " " + this.create_ptr_chain() + this.Name).Trim();
            if (this.isArray)
                return def + "[" + array_length_to_string() + "];";
            return def + ";";
        }

        private string array_length_to_string()
        {
            return this.isArrayLengthDefinedByMacro ? this.ArrayMacroLength : this.ArrayLength.ToString();
        }

        /// <summary>
        /// Creates a textual representation of the instantiation code for this variable. Using the given padding for indenting.
        /// </summary>
        /// <returns></returns>
        public string GenerateInstantiationCode(int padding)
        {
            if (padding == 0)
                return this.GenerateInstantiationCode();

            // Left-aligns the type in a field of the given width. padding 8 with "int" and "*p"
            // gives "int      *p;". A negative padding produces an invalid format string, and
            // string.Format throws.
            string def_for = "{0, -" + padding.ToString() + "}";
            string qual    = this.create_qualifier_chain();
            string ptr     = this.create_ptr_chain();

            string type = (qual + this.Type).Trim();
            if (this.isArray)
                return string.Format( def_for + " {1}[{2}];", type, ptr + this.Name, this.array_length_to_string() );
            return string.Format( def_for + " {1};", type, ptr + this.Name );
        }

        /// <summary>
        /// Tests if two objects are equal.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            Variable other = obj as Variable;
            if ( other == null )
                return false;

            // TypeQualifiers and isFunctionPointer are not compared. The hash uses Name and Type,
            // both of which are compared here.
            return this.Name == other.Name && this.Matches( other );
        }

        public bool Matches( Variable other )
        {
            return this.DefaultValue == other.DefaultValue
                && this.Type == other.Type
                && this.PointerDepth == other.PointerDepth
                && this.isPointer == other.isPointer
                && this.ArrayLength == other.ArrayLength
                && this.isArray == other.isArray
                && this.ArrayMacroLength == other.ArrayMacroLength;
        }

        /// <summary>
        /// Creates a unique hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return HashCode.Combine(this.Name, this.Type);
        }

        /// <summary>
        /// Creates a textual representation of this class.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.GenerateInstantiationCode();
        }

        /// <summary>
        /// Create's a "return_var" variable for functions.
        /// </summary>
        /// <returns></returns>
        public static Variable CreateReturnVariable( string type )
        {
            // A null type yields a void variable named "return_var".
            return new Variable( type, "return_var" );
        }

        #region Data Variables
        /// <summary>
        /// Array of known C variable types.
        /// </summary>
        private static string[] known_variable_types = new string[] {
            // Base types (both standard and unsigned).
            "int",
            "char",
            "short",
            "long",
            
            // Special typedef'd types from other headers (stdio, stdint, stdlib, etc.).
            "int8",
            "int16",
            "int32",
            
            "int8_t",
            "int16_t",
            "int32_t",

            "INT8_T",
            "INT16_T",
            "INT32_T",
            
            "bool",
            "bool_t",
            
            "BOOL",
            "BOOL_T",
            
            "uint32",
            "uint32_t",
            
            "UINT32",
            "UINT32_T",

            "void",
            
            "uint16",
            "uint16_t",
            
            "UINT16",
            "UINT16_T",
            
            "uint8",
            "uint8_t",
            
            "UINT8",
            "UINT8_T",
            
            "char",
            "pCHAR",
            
            "cstring",
            "CSTRING",
            
            "float",
            "double",

            // Special project-defined labels.
            "uInt8",
            "uInt16",
            "uInt24",
            "uInt32",
            "uInt",
            
            "Int8",
            "Int16",
            "Int24",
            "Int32",
            "Int",

            "Char",
            
            "uInteger",
            "Integer",
            
            "Bool",

            "Float32",
            "Float64",
            "Fraction",

            "Hex",
            "Hex8",
            "Hex16",
            "Hex24",
            
            "float32",
            "float64",
            "Float",

            "Hex32",
            
            "Byte",

            "int",
            "char",
            "unsigned int",
            "unsigned long",
            "unsigned short",
            "unsigned char",

            "u8",
            "u16",
            "u24",
            "u32",

            "i8",
            "i16",
            "i24",
            "i32",

            "h8",
            "h16",
            "h24",
            "h32",
            
            "f24",
            "f32",
            "f64",

            "s8",
            "s16",
            "s24",
            "s32",
            "s64",

            "U8",
            "U16",
            "U24",
            "U32",

            "I8",
            "I16",
            "I24",
            "I32",

            "H8",
            "H16",
            "H24",
            "H32",

            "F24",
            "F32",
            "F64",

            "S8",
            "S16",
            "S24",
            "S32",
            "S64"
        };

        /// <summary>
        /// Array of known C variable type qualifiers.
        /// </summary>
        private static string[] known_type_qualifiers = new string[] {
            "volatile",
            "const",
            "signed",
            "unsigned",
            "register",
            "extern",
            "static"
        };
        #endregion
    }
}
