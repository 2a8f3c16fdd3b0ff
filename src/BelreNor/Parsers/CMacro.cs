using System;
using System.Linq;

namespace BelreNor.Parsers
{
	/*======================================================*//**
	* **Class** MacroConstant
	*>
	*	This class represents a direct relationship betwen
	* a name and a substitution.  It is either the set of a
	* particular preprocessor macros name and value, or the definition
	* of a flag and it's value. It is also possible that the
	* macro definition is spread out over a series of lines -
	* indicated over by a '\' character.  You can get a list
	* of the lines a macro is defined over using ValueLines,
	* or use ValueLinesToString to reconstruct the value as a
	* multi-line definition.
	*
	* **\****///======================================================
	public class MacroConstant : CEntityBase
		{ // class MacroConstant : CEntityBase
		#region Properties

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns a C-string that is the value of the macro.
		/// If the macro is a flag, then this value should be
		/// an empty C-string.
		///	</summary>
		/*******************************************************/
		public string Value
			{ get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	If the macro is defined over multiple lines, this
		/// propert will return an array of lines the macro defintion
		/// occpies, such that non-array literals can be printed
		/// out.
		///	</summary>
		/*******************************************************/	
		public string[] ValueLines
			{ get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Return true if this macro is a flag. A macro is a
		/// flag if the value is a null or empty C-string.
		///	</summary>
		/*******************************************************/
		public bool IsFlag
			{ get { return Value == null || string.IsNullOrEmpty( Value.Trim() ); } }

		#endregion

		#region Constructors
		
		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a macro with a name and a replacement string.
		/// If the 'value' is null, then this is taken to mean that
		/// this macro is simply a flag.  Flags should not have acess
		/// to the Value property.
		///	</summary>
		/*******************************************************/
		public MacroConstant( string name, string value )
			{
			Name = name;
			// A null or empty value is stored as an empty string, so Value is never null after
			// construction. A value of only whitespace is kept as it is, but IsFlag still reports
			// it as a flag.
			Value = string.IsNullOrEmpty( value ) ? string.Empty : value;
			// Starts empty rather than null, so ValueLinesToString and the SequenceEqual in Equals
			// always have a sequence to walk.
			ValueLines = new string[]{};
			RawBody = string.Empty;
		} // MacroConstant


		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a macro with a name, a replacement string.
		/// If the 'value' is null, then this is taken to mean that
		/// this macro is simply a flag.  Flags should not have acess
		/// to the Value property.
		/// 
		/// The value_lines array designates any deferral lines
		/// used.  Deferall lines are designated by using the '\' 
		/// character to conite lines.
		///	</summary>
		/*******************************************************/
		public MacroConstant( string name, string value, string[] value_lines, string raw_definition )
			: this( name, value )
			{
				// A null array is replaced for the same reason: Enumerable.SequenceEqual throws
				// when either argument is null.
				ValueLines = value_lines == null ? new string[]{} : value_lines;
				// Stored as given. Unlike ValueLines, a null raw_definition is not replaced.
				RawBody = raw_definition; // still using as raw bodies for lines
			} // MacroConstant
	
		#endregion

		#region Object overrides
		public override bool Equals( object obj )
		{
			MacroConstant other = obj as MacroConstant;

			if ( other == null )
				return false;

			// Lines are compared in order, so the same lines in a different order make two macros
			// unequal.
			return Name == other.Name && Value == other.Value
				&& Enumerable.SequenceEqual(ValueLines, other.ValueLines ) 
				&& RawBody == other.RawBody;
		} // public override bool Equals( object obj )

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the base hash code.
		///	</summary>
		/*******************************************************/
		public override int GetHashCode()
			{ return base.GetHashCode(); }

		/// <summary>
		/// The name is left-aligned in a 30-character field. A longer name is not cut, so the value
		/// then follows it with no gap.
		/// </summary>
		public override string ToString()
			{ return string.Format( "#define {0, -30}{1}", Name, Value ); }
		#endregion	

		/// 
		/*******************************************************/
		///	<summary>
		///	Reconstructs the value as a multi-line definition,
		/// each line ending with a BACKSLASH. See the ValueLines
		/// property.
		///	</summary>
		/*******************************************************/
		public string ValueLinesToString()
		{
			var result = string.Empty;
			if ( ValueLines != null )
				foreach( var line in ValueLines )
					result += line + " \\" + Environment.NewLine;

			return result;
		}
		} // class MacroConstant : CEntityBase
	} // namespace BelreNor::Parsers
