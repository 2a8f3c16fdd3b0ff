using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Parsers
	{ // namespace BelreNor.Parsers

	/*======================================================*//**
	* **Class** Variable
	*>
	* Wraps a variable. Creating this class is like creating
	* a variable.
	*
	*
	* **\****///=======================================
	public class Variable : CEntityBase
	{ // class Variable : CEntityBase

		#region Static members

		/// 
		/*******************************************************/
		///	<summary>
		///	The list of known variable types ( ordered ),
		/// used to verify if the types are set correctly.
		/// Verification is done against a lower cased string.
		///	</summary>
		/*******************************************************/
		static string[] known_variable_types = new string[]
			{	"int", "char", "short", "long", "int8", "int16", "int32",
				"int8_t", "int16_t", "int32_t", "INT8_T", "INT16_T", "INT32_T",
				"bool", "bool_t", "BOOL", "BOOL_T",
				"uint32", "uint32_t", "UINT32", "UINT32_T", "void",
				"uint16", "uint16_t", "UINT16", "UINT16_T",
				"uint8", "uint8_t", "UINT8", "UINT8_T", "char", "pCHAR", "cstring", "CSTRING",
				"float", "double",
				"uInt8","uInt16", "uInt24","uInt32", "uInt",
				"Int8", "Int16", "Int24", "Int32", "Int", "Char", "uInteger", "Integer", "Bool",
				"Float32", "Float64", "Fraction", "Hex", "Hex8",
				"Hex16", "Hex24",
				"float32", "float64", "Float", "Hex32", "Byte", "int", "char", "unsigned int",
				"unsigned long", "unsigned short", "unsigned char", "u8", "u16",
				"u24", "u32", "i8", "i16", "i24", "i32", "h8", "h16", "h24",
				"h32", "f24", "f32", "f64", "s8", "s16", "s24", "s32", "s64",
				"U8", "U16", "U24", "U32", "I8", "I16", "I24", "I32",
                "H8", "H16", "H24", "H32", "F24", "F32", "F64", "S8", "S16", "S24", "S32", "S64" };

		/// 
		/*******************************************************/
		///	<summary>
		///	A list of known type modifying keywords. All other
		/// keywods indexcated presents a potential type { user type }.
		/// This is usefull to build types in an unordered fashion.
		///	</summary>
		/*******************************************************/
		static string[] known_type_qualifiers = new string[]
			{ "volatile", "const", "signed", "unsigned", "register", "extern" };

		/// <summary>
		/// Backing field for VoidVariable. It is created on first access and the same instance is
		/// then returned to every caller, so a change made through one caller is seen by all.
		/// </summary>
		static Variable void_variable_instance;
		#endregion

		#region Properties

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the type of the variable, in its user friendly form.
		/// E.g. "int8"
		///	</summary>
		/*******************************************************/
		public string Type
			{ get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the default value of this type. This is the C99
		/// valid default value for the type use some_value = {default value};
		/// where {default value} is returned.
		///	</summary>
		/*******************************************************/
		public string DefaultValue
			{ get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the depth of the variable, i.e. how many times the
		/// variable is dereferenced ( pointer depth ).
		///	</summary>
		/*******************************************************/
		public int PointerDepth
			{ get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	The length given between '[ ]' after the declaration,
		/// or -1 when the length is defined by a macro.
		///	</summary>
		/*******************************************************/
		public int ArrayLength { get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Set to true if the variable has any pointer depth after it's
		/// type declaration ( based on the name '*' by default ) even
		/// if it's not valid. E.g. uint8** vars.  If vars is invalid, this
		/// value will still return TRUE.
		///	</summary>
		/*******************************************************/
		public bool isPointer { get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Set to true if a has a '[]' placed after the declaration.
		///	</summary>
		/*******************************************************/
		public bool isArray { get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if the variable is an array, and is device
		/// with a size of 0.
		///	</summary>
		/*******************************************************/
		public bool isEmptyArray
			{ get { return isArray && ArrayLength == 0; } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if the base type is known to be normal.
		/// Token pasting is not resovled.
		///	</summary>
		/*******************************************************/
		public bool isKnownType
			{ get { return IsTypeKnown( Type ); } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if the cascaded types are all known.
		///	</summary>
		/*******************************************************/
		public bool isKnownCascadedType
		{ get
			{ var words = Helpers.GetWords( Type );
			// Unlike isKnownType, each word from Helpers.GetWords is checked on its own. A type
			// made only of listed words, such as "long long", counts as known even though the
			// whole string is not in the list.
			foreach( var w in words)
			  if ( !IsTypeKnown(w ) )
					return false;
			  // Only reached when no word was rejected. A Type that yields no words therefore
			  // counts as known.
			  return true; }
		}
		/// 
		/*******************************************************/
		///	<summary>
		///	Set to true if this type is of void ( no type ) type.
		///	</summary>
		/*******************************************************/
		public bool isVoidType
			{ get { return Type == "void"; } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if the variable is void type, and is a 
		/// pointer to a void type declared variable.
		///	</summary>
		/*******************************************************/
		public bool isVoidPointer
			{ get { return isVoidType && this.isPointer; } }
		/// 
		/*******************************************************/
		///	<summary>
		///	The array's lenght is defined in terms of a preprocessor
		/// macro. This property is set to true and you should attempt to
		/// resolve the index in the specified macro via ArrayMacroLength.
		///	</summary>
		/*******************************************************/
		public bool isArrayLengthDefinedByMacro
			{ get { return ArrayLength == -1; } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the name of the macro used to define an arrays
		/// length in the context of the declaration -- was this case,
		/// all preprocessors have be stripped.
		///	</summary>
		/*******************************************************/
		public string               ArrayMacroLength
			{ get; private set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns a list of type qualifiers that were included
		/// after that type. For example, 'const' and 'unsigned'
		/// after a long would be listed if the type were specified
		/// like this 'long unsigned const'.
		///	</summary>
		/*******************************************************/
		public string[] TypeQualifiers
			{ get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the type of the variable with all of the pointer 
		/// indicating path appended. e.g. "int8*"
		///	</summary>
		/*******************************************************/
		public string TypeWithPointers
			{ get { return Type + create_ptr_chain(); } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the type includign all of the qualifiers available.
		///	</summary>
		/*******************************************************/
		public string TypeWithQualifiers
		{ get { 
			// Qualifiers come first, each followed by one space. For example { "const", "volatile"
			// } and "uint8" give "const volatile uint8".
			var result = string.Empty;
			foreach ( var q in TypeQualifiers )
				result +=  q  + " ";
			result += Type;

			// Trim drops the trailing space left when Type is empty.
			return result.Trim(); } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the type of the variable with all of the type qualifiers 
		/// and the pointer depths.
		///	</summary>
		/*******************************************************/
		public string TypeWithQualifiersAndPointers
			{ get { return TypeWithQualifiers + create_ptr_chain(); } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Parses and returns the encoded size in bytes of the 
		/// variables type if possible. For example, if you have a
		/// 'uint16' type, then the return value will be 16.  This does
		/// not reflect the size of the  target type.  The function returns
		///	0 if no width is encoded in the type.
		///	</summary>
		/*******************************************************/
		public int EncodedTypeSize
			{ get { return ParseTypeSize( Type ); } }

		/// <summary>
		/// A null type becomes "void", so this shared instance reports isVoidType as true, is not a
		/// pointer and is named "null_var".
		/// </summary>
		public static Variable VoidVariable {
			get {
				if (void_variable_instance == null )
					void_variable_instance = new Variable( null, "null_var" );

				return void_variable_instance;
			}
		}

		#endregion

		#region Constructors

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a new variable whose name and type are
		/// specified.  If the type is '*' it is treated as the
		/// correct type, and pointers are automatically computed.
		///	</summary>
		/*******************************************************/
		public Variable( string type, string name )
			{ // Variable()


			// Defaults that keep both members non-null even when no qualifiers or macro length are
			// found below.
			TypeQualifiers = new string[]{};
			ArrayMacroLength = string.Empty;

			// Null inputs are replaced before any string call, so the Count and Trim calls below
			// never see null.
			if ( type == null ) type = "void";
			if ( name == null ) name = "no_name";

				// Stars are counted anywhere in either string, and this must happen before the
				// Trim below removes them. ("uint8*", "*p") gives depth 2, and ("char * const",
				// "p") gives depth 1.
				PointerDepth = type.Count( c => c == '*' ) 
					+ name.Count( c => c == '*' );
			isPointer = PointerDepth > 0;

			// Only leading and trailing stars and spaces are removed, so "const char *" becomes
			// "const char", while a star between words stays in Type.
			type = type.Trim( '*', ' ' );
			name = name.Trim( '*', ' ' );

			Name = name;
			Type = type;

			// Non-array default. It is changed only when a bracket pair is found in the name.
			ArrayLength = 0;

			// Position of the opening bracket, if any.
			int start_bracket = name.IndexOf( '[' );
			
			// Hopefully there's a '[' before a ']' and at least one character between.
			if ( start_bracket > 0 )
			{

				// Searches only after the '['. A '[' at index 0 is not examined at all. When no
				// ']' follows, IndexOf gives -1, the width is negative, and neither branch runs,
				// so the name is kept whole and isArray stays false.
				int end_bracket   = name.IndexOf( ']', start_bracket );
				// Number of characters strictly between the brackets. For "buf[16]", start is 3,
				// end is 6 and the width is 2.
				int bracket_width = end_bracket - start_bracket - 1;

				if ( bracket_width > 0)
				{ // array has size

					// Remove whitespace for length
					var length_string = name.Substring( start_bracket + 1, bracket_width ).Trim();

					// Get the array size.
					isArray = true;
					// "buf[16]" gives 16. "buf[BUF_LEN]" fails to parse and goes to the macro
					// branch. "buf[ ]" trims to empty, so ArrayLength stays 0 and it becomes an
					// empty array.
					int len = 0;
					if ( int.TryParse( length_string, out len ))
						ArrayLength = len;

					else if ( !string.IsNullOrEmpty( length_string ) ) 
					{ // length is defined in terms of a macro
						// isArrayLengthDefinedByMacro tests for exactly this value, and
						// array_length_to_string then prints ArrayMacroLength instead of a number.
						ArrayLength = -1;	// magic number to tell us that we need to try to
						// resolve arrays this by using macro expansion; we don't know what it is (yet)
						ArrayMacroLength = length_string;
					}

					// Save the new name
					Name = name.Substring( 0, start_bracket );
				}

				else if ( bracket_width == 0 )
				{ // array has no parens E.g. uInt8 some_bytes[]
						// "uInt8 some_bytes[]" is an array of length 0, so isEmptyArray is true
						// and DefaultValue becomes "NULL" below.
						isArray = true;
						ArrayLength = 0;
						Name = name.Substring( 0, start_bracket );
				} // array has no parens
			}


			// Must follow the bracket parsing, because isEmptyArray reads isArray and ArrayLength,
			// which are set only above.
			if ( this.isPointer || this.isEmptyArray )
				DefaultValue = "NULL";
			else DefaultValue = "0";

			// Parse the type's qualifiers
			var seen_qualifiers = Helpers.GetWords( Type );
			// Qualifiers are pulled out of Type after the default value has been chosen. "const
			// unsigned long" leaves Type "long" with qualifiers { "const", "unsigned" }.
			var qualifiers      = new List<string>();
			type = string.Empty;
			// The remaining words are joined again with single spaces, so runs of whitespace
			// inside the type are collapsed.
			foreach ( var w in seen_qualifiers )
				if( IsQualifierKnown( w ) )
					qualifiers.Add( w );
				else
					type += w + " ";

			Type = type.Trim();

			// The part before '[' can end in a space, as in "buf [4]", which leaves "buf " until
			// this trim.
			Name = Name.Trim();
			TypeQualifiers = qualifiers.ToArray();

		} // Variable()

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a new variable which has a defined default
		/// value specified in the CStirng "type default_value"
		///	</summary>
		/*******************************************************/
		public Variable( string type, string name, string default_value )
			: this( type, name ) 
				{ DefaultValue = default_value; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a new variable whose name and type are
		/// specified.  If the type is '*' it is treated as the
		/// correct type, and pointers are automatically computed.
		///	</summary>
		///	<param name="type">A string literal indicating the type.</param>
		///	<param name="name">The name of the type in C99 format E.g. PWM_SetDutyCycleLimit.</param>
		///	<param name="qualifiers">An array of qualifiers { const, unsigned, volatile, etc. }</param>
		/*******************************************************/
		public Variable( string type, string name, string[] qualifiers )
			: this( type, name )
				{ TypeQualifiers = qualifiers; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a new variable whose name and type are
		/// specified.  If the type is '*' it is treated as the
		/// correct type, and pointers are automatically computed.
		///	</summary>
		///	<param name="type">A string literal indicating the type.</param>
		///	<param name="name">The name of the type in C99 format E.g. PWM_SetDutyCycleLimit.</param>
		///	<param name="qualifiers">An array of qualifiers { const, unsigned, volatile, etc. }</param>
		/*******************************************************/
		public Variable( string type, string name, IEnumerable<string> qualifiers )
			: this( type, name )
				{ TypeQualifiers = qualifiers.ToArray(); }
		#endregion

		#region Static methods

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if the type string matches one of the
		/// known C types. 
		///	</summary>
		/*******************************************************/
		public static bool IsTypeKnown( string type )
		{
			// lowercase version of type.
			type = type.ToLower();

			// Both sides are lowered, so "UINT8", "uint8" and "Uint8" all match. Mixed-case
			// entries in the list are still found.
			foreach ( var known_type in known_variable_types)
				if ( type == known_type.ToLower() )
					return true;

			return false;
		}

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if the qualifier string is a known type
		/// qualifier that usually precedse a c-type.
		///	</summary>
		/*******************************************************/
		public static bool IsQualifierKnown( string qualifier )
		{
			// Every listed qualifier is already lower case, so only the input needs lowering.
			qualifier = qualifier.ToLower();

			foreach ( var known_qual in known_type_qualifiers)
				if ( qualifier == known_qual )
					return true;

			return false;

		}
		#endregion

		#region Methods

		/*======================================================*//**
		* **Method** type_comparable_to
		*>
		*	Determines if the typed comparable to this variable
		* implies the C99 size rules to be met. I.e. that the size of this
		* types must be larger|= compared_against.
		*
		*
		* **\****///============================================
		public bool TypeComparableTo( Variable other )
		{ // type_comparable_to

			// Can't tell if they're comparable or not.
			if ( !this.isKnownType || !other.isKnownType)
				return this.Type == other.Type;

			// A type whose known form ends in digits is split into its base and width. "uInt32"
			// gives base "uInt" and size 32, and "int" gives base "int" and size 0.
			string 
				ourType   = ParseBaseType(this.Type ),
				otherType = ParseBaseType(other.Type);

			// uInt32 compared to uInt16 is comparable (32 >= 16), but uInt16 compared to uInt32 is
			// not. "int" compared to "int8" has the same base but sizes 0 and 8, so it is not
			// comparable.
			int 
				ourSize   = ParseTypeSize(this.Type ),
				otherSize = ParseTypeSize(other.Type);

			// The types don't even match
			if ( ourType != otherType )
				return false;

			// The types are exactly the same.
			if ( ourSize == otherSize )
				return true;

			// They don't match, and one of them was not a parseable type
			if ( ourSize == 0 || otherSize == 0 )
				return false;

			// We're comparing an integer to another integer
			return ourSize >= otherSize;

		} // type_comparable_to

		/*======================================================*//**
		* **Method** parse_base_type
		*>
		*	Returns the base type of a type string if there is one.
		* For example, inputing "uInt32" will return "uInt"
		*
		*
		* **\****///============================================
		public static string ParseBaseType( string type) 
		{ // parse_base_type
			
			// Only digits at the very end count. "uInt32" gives "uInt", while "uint16_t" and
			// "int32_t" are returned unchanged because they end in letters.
			string pattern = @"(\d+)$";
			Regex regex = new Regex( pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline );

			// the type with no digits
			var match = regex.Match( type );
			if (match.Success)
			{

				// Group 0 is the whole match, which here equals the trailing digits.
				string width = match.Groups[ 0 ].Value;

				// hooray is a uInt32
				return type.Substring( 0, type.Length - width.Length );

			}

			return type;

		} // parse_base_type

		/// <summary>
		/// When the pointers are kept, TypeWithPointers ends in '*' for any pointer, so no trailing
		/// digits match and "uInt8*" is returned whole.
		/// </summary>
		public static string ParseBaseType( Variable v, bool discard_pointer_depth )
		{
			if ( discard_pointer_depth )
				return ParseBaseType( v.Type );
			else
				return ParseBaseType( v.TypeWithPointers );
		}

		public static string ParseBaseType( Variable v )
			{  return ParseBaseType( v, true ); }

		/*******************************************************/
		///	<summary>
		///	Returns the width of a type if there is one.
		/// For example inputing "uInt8" will return 8.
		///	</summary>
		/*******************************************************/
		public static int ParseTypeSize( string type )
		{ // parse_type_size
			// Same pattern as ParseBaseType, so the size taken here and the base taken there
			// always split the same digits.
			string pattern = @"(\d+)$";
			Regex regex = new Regex( pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline );

			// the type with no digits
			var match = regex.Match( type );
			// Stays 0 when there are no trailing digits. int.TryParse also sets it to 0 when the
			// digits overflow an int.
			int width = 0;

			if ( match.Success )
				int.TryParse( match.Groups[ 0 ].Value, out width );

			return width;

		} // parse_type_size

		/// <summary>
		/// Parses the encoded type encoded into this variables type-string.
		/// </summary>
		/// <returns>0 if not size hint encoded; else the literal size of this instance.</returns>
		public static int ParseTypeSize( Variable v )
			{ return ParseTypeSize( v.TypeWithPointers ); }

		/// <summary>
		/// Parses the encoded type encoded into this variables type-string -- also? might
		/// you choose to discard the pointer depth when parsing the size?
		/// </summary>
		/// <param name="v">Variable of whihc size to parse.</param>
		/// <param name="discard_pointer_depth">Set to true to ignore pointers.</param>
		/// <returns>0 if not size hint encoded; else the literal size of this instance.</returns>
		public static int ParseTypeSize( Variable v, bool discard_pointer_depth )
		{
			// Kept pointers end the string in '*', so any pointer variable gives 0 on this path.
			if ( discard_pointer_depth )
				return ParseTypeSize( v.Type );
			else
				return ParseTypeSize( v.TypeWithPointers );
		}

		#region Static Comparision Methods

		/// <summary>
		/// Compares to types. The comparision checks to see if the type are equal in the normal
		/// case.  However, the edge cases of having no type, and only a width are resolved
		/// as well. Pointer depth is not used when deciding equality.
		/// 
		/// Returns 0 when equal, 1 when to_compare is smaller, 2 when to_compare is larger
		/// and -1 when the types are not comparable.
		/// </summary>
		/// <param name="to_compare"></param>
		/// <param name="compare_against"></param>
		/// <returns></returns>
		public static int Compare( Variable to_compare, Variable compare_against ) { return Compare( to_compare, compare_against, true ) ;}

		/// <summary>
		/// Compares to types. The comparision checks to see if the type are equal in the normal
		/// case.  However, the edge cases of having no type, and only a width are resolved
		/// as well.
		/// When discard_pointer_depths is set to true, pointer depth will not be used when
		/// deciding equality.
		/// 
		/// Returns 0 when equal, 1 when to_compare is smaller, 2 when to_compare is larger
		/// and -1 when the types are not comparable.
		/// </summary>
		/// <param name="to_compare"></param>
		/// <param name="compare_against"></param>
		/// <param name="discard_pointer_depths"></param>
		/// <returns></returns>
		public static int Compare( Variable to_compare, Variable compare_against, bool discard_pointer_depths )
		{ // CompareNullNullVariable
		
			// Simple case, the two types are the same.
			if ( to_compare.Matches( compare_against ) )
				return 0;

			// I.e. the types are the same, but one of them might have inlined width information
			// now compare the widths.
			if ( ParseBaseType( to_compare, discard_pointer_depths ) ==  ParseBaseType( compare_against, discard_pointer_depths ) )
			{

				// Sizes are only looked at once the bases agree. uInt8 compared to uInt16 returns
				// 1, uInt32 compared to uInt16 returns 2, and two digit-less types with the same
				// base both give 0 and return 0.
				var size0 = ParseTypeSize( to_compare, discard_pointer_depths );
				var size1 = ParseTypeSize( compare_against, discard_pointer_depths );

				// Also catches variables with the same type that Matches rejected for another
				// reason, such as differing default values.
				if ( size0 == size1 )
					return 0;

				else return ( size0 < size1 ) ? 1 : 2;
	
			} // types are the same, maybe inlined type information


			// It's over. The types are not comparable.
			return -1;

		} // CompareNullNullVariable
		#endregion

		/// 
		/*******************************************************/
		///	<summary>
		///	Creates the pointer depth CStirng.
		///	</summary>
		/*******************************************************/
		private string create_ptr_chain()
		{ // create_ptr_chain()
			// One '*' per level of PointerDepth. A depth of 2 gives "**", and a depth of 0 gives
			// an empty string.
			var s = string.Empty;
			for ( int i = 0; i < PointerDepth; i++ )
				s += "*";

			return s;

		} // create_ptr_chain()

		/// <summary>
		/// Each qualifier is followed by a space. With no qualifiers it returns a single space,
		/// which the caller's Trim removes.
		/// </summary>
		string create_qualifier_chain()
		{
		
			string s = string.Empty;

			foreach ( var qual in this.TypeQualifiers )
				s += qual + " ";

			return string.IsNullOrEmpty( s ) ? " " : s;
		
		}


		/// 
		/*******************************************************/
		///	<summary>
		///	Generates a string which can be inserted into an actual
		/// C file that will define this variable instance in C,
		/// ending with a semi-colon.
		///	</summary>
		/*******************************************************/
		public string GenerateInstantiationCode()
		{
			// Qualifiers, then type, then a space, then the stars attached to the name. "const
			// uint8" with depth 2 and name p gives "const uint8 **p;". Trim handles an empty type.
			string str = (TypeWithQualifiers  + " " + create_ptr_chain() + Name).Trim();
			if ( isArray )
				return str + "[" + array_length_to_string() + "];";
			else
				return str + ";";
		}

		/// <summary>
		/// A macro-defined length prints the macro name, giving "buf[BUF_LEN]". Otherwise the
		/// number is printed, so an empty array prints "buf[0]".
		/// </summary>
		string array_length_to_string()
		{
			if ( isArrayLengthDefinedByMacro )
				return ArrayMacroLength;

			return ArrayLength.ToString();
		}
		/// 
		/*******************************************************/
		///	<summary>
		///	Generates a string which can be inserted into an actual
		/// C file that will define this variable instance in C,
		/// with the type padded to the specified width and ending
		/// with a semi-colon.
		///	</summary>
		/*******************************************************/
		public string GenerateInstantiationCode(int padding)
		{ // GenerateInstantiationCode()
			// A padding of 0 takes the unpadded form, which puts no extra space between the type
			// and the stars.
			if ( padding == 0 )
				return GenerateInstantiationCode();

			// Format the padding
			var padcode = "{0, -" + padding + "}";
			
			// The stars stay with the name, not the padded type. A padding of 8 with "uint8",
			// depth 1 and name p gives "uint8   " followed by " *p;". A type longer than the
			// padding is not cut.
			var ptrs     = create_ptr_chain();
			var t        = (create_qualifier_chain() + Type).Trim();
				
			if ( isArray )
				return string.Format( padcode + " {1}[{2}];", t, ( ptrs + Name ), array_length_to_string());
			else
				return string.Format( padcode + " {1};", t, ptrs + Name );
		} // GenerateInstantiationCode()

		/// 
		/*******************************************************/
		///	<summary>
		///	Generates a C99 compatible string. The output is of the
		///	form "{name} = {default value};", or a memset call when
		/// no better initialization is known.
		///	</summary>
		/*******************************************************/
		public string GenerateInitializationCode()
		{ // generate_initialization_code()
			
			// If the variable is an array, then assign it an
			// empty size.
		
			if ( isArray )
				if ( isEmptyArray )
					return Name + " = NULL;";
				else
					return "memset( " + Name + ", 0, sizeof( " + Name + " ) );";


			// We can't do any better.
			if ( !isKnownType && !isPointer && !isKnownCascadedType )
				return "memset( &" + Name + ", 0, sizeof( " + Name + " ) );";

			// Worse case.
			if ( string.IsNullOrEmpty( DefaultValue ) )
				if ( isPointer )
					return Name + " = NULL;";

				else if ( isKnownType )
					return Name + " = 0;";

			// Reached with the constructor's "0" or "NULL", or with a default given by the caller.
			return Name + " = " + DefaultValue + ";";

		} // generate_initialization_code()

		#endregion

		#region Object override methods 

		/// <summary>
		/// Equality is Name plus Matches. TypeQualifiers are not compared, so "const int x" equals
		/// "int x".
		/// </summary>
		public override bool Equals( object obj )
		{
			Variable other = obj as Variable;

			if ( other == null )
				return false;

			return Name == other.Name && Matches( other );
		}

		/// 
		/*******************************************************/
		///	<summary>
		///	Tests to see if the type definition is similar but with some
		/// allowance. Composite can have different pointer characteristics, etc.
		///	</summary>
		/*******************************************************/
		public bool Matches( Variable other  )
		{
			// DefaultValue takes part, so two variables that differ only in their default value do
			// not match. Name and TypeQualifiers are ignored.
			return DefaultValue == other.DefaultValue 
				&& Type == other.Type
				&& PointerDepth == other.PointerDepth
				&& isPointer == other.isPointer
				&& ArrayLength == other.ArrayLength
				&& isArray == other.isArray
				&& ArrayMacroLength == other.ArrayMacroLength;
		}

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the base hash code.
		///	</summary>
		/*******************************************************/
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{ 
			// ToString returns the unpadded C declaration, ending with a semicolon.
			return GenerateInstantiationCode(); 
		}

		#endregion

		#region Static Initializers

		/// 
		/*******************************************************/
		///	<summary>
		///	Creates a return typed variable. This is not a simple
		/// matter of just creating a variable because while the return
		/// type follows the variable rules with pointers, the default
		/// name is "return_var".
		///	</summary>
		/*******************************************************/
		public static Variable CreateReturnVariable( string type )
			{ return new Variable( type, "return_var"); }
		#endregion

} // class Variable : CEntityBase
} // namespace BelreNor.Parsers
