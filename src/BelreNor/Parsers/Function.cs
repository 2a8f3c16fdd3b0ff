using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Parsers
{
	/*======================================================*//**
	* **Class** Function
	*>
	*	A function base class. This class models a C Function's
	* signature.  The signature consists of:
	*	- List of function parameters
	*	- A return type
	*
	*
	* **\****///=================================================
	public class Function : CEntityBase
		{

		#region Properties

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns a C-string literal as to the clean type 
		/// that the function is declared to return.
		///	</summary>
		/*******************************************************/
		public string ReturnType
 			{ get { return ReturnVariable.Type; } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns a list of parameters that the function defines.
		/// If the function does not accept any parameters, and array
		/// of length 0 is returned ( not null ).
		///	</summary>
		/*******************************************************/
		public FunctionParameter[] Parameters
			{ get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	A Variable instance representing the return type of the
		/// function's signature.
		///	</summary>
		/*******************************************************/
		public Variable ReturnVariable 
			{ get; set; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Return the full type that will compile into the return
		/// type of this function. E.g. if the function is declared
		///	to return a uint16 pointer then ReturnsFullType == "uint16*".
		///	</summary>
		/*******************************************************/
		public string ReturnFullType
			{ get { return ReturnVariable.TypeWithQualifiersAndPointers; } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if this function returns a void type.
		///	</summary>
		/*******************************************************/
		public bool ReturnsVoid
			{ get { return ReturnVariable.isVoidType; } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if this function accepts no parameter, or
		/// the 'void' parameter to indicate no arguments.
		///	</summary>
		/*******************************************************/
		public bool AcceptsNoParameters
			{ get { return Parameters == null || Parameters.Length == 0; } }


		/// 
		/*******************************************************/
		///	<summary>
		///	Returns an array of CStrings that match the type of
		/// each formal argument. **NOTE** - Does not include the
		/// return type. If yo uwould like to know the return functions
		/// declare type use the ReturnstFullType or ReturnsType accessors.
		/// This array will be of length 0 if this function accepts no
		/// parameters, according to C99 convention.
		///	</summary>
		/*******************************************************/
		public string[] ParamTypes
		{ get
			{ var t = new List<string>(); foreach ( var param in Parameters )
				t.Add( param.Type ); return t.ToArray(); } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns an array of CStrings that match the type of
		/// each formal argument, and the return type. If you would like
		/// to also know the return functions declared type use the 
		/// ReturnstFullType or ReturnsType accessors.
		/// This array will be of length 0 if this function accepts no
		/// parameters, according to C99 convention.
		///	</summary>
		/*******************************************************/
		public string[] Types
		{ get
			{ var t = new List<string>(); foreach ( var param in Parameters )
				t.Add( param.Type ); t.Add( ReturnType); return t.ToArray(); } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns an array of variables that match the type of
		/// each formal argument. **NOTE** - Does not include the
		/// return type. If yo uwould like to know the return functions
		/// declare type use the ReturnVariable property.
		/// This array will be of length 0 if this function accepts no
		/// parameters, according to C99 convention.
		///	</summary>
		/*******************************************************/
		public Variable[] ParamVariables
		{ get
			{ var t = new List<Variable>(); foreach ( var param in Parameters )
				t.Add( param.Variable ); return t.ToArray(); } }

		#endregion

		#region Constructors

		/// 
		/*******************************************************/
		///	<summary>
		///	Creates an empty function signature.
		///	</summary>
		/*******************************************************/
		public Function() { Parameters = new FunctionParameter[ 0 ]; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Creates a defined function signature. This constructor
		/// also sets the parameters variable as an empty array.
		///	</summary>
		/*******************************************************/
		public Function(  string return_type, string name )
		{
			// Name keeps the text exactly as given. ReturnVariable gets the same text with leading
			// and trailing stars stripped from its own Name.
			Name               = name;
			// Starts empty, not null, so ToString, ParamTypes and Types work on a function built
			// from just a type and a name.
			Parameters         = new FunctionParameter[ 0 ];
			// The function name doubles as the variable name, so stars written next to the name
			// count as return pointers. ("uint8", "*get_buf") returns "uint8*".
			ReturnVariable     = new Variable( return_type, name );
		} // Function()

		/// 
		/*******************************************************/
		///	<summary>
		///	Creates a defined function signature. Paremeters
		/// are assumed to be valid entries. See validate_parameters_list
		///	</summary>
		/*******************************************************/
		public Function( string return_type, string name, FunctionParameter[] parameters )
			: this( return_type, name )
			{ Parameters = parameters; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Copy constructor.
		///	</summary>
		/*******************************************************/
		public Function( Function signature )
			: this( signature.ReturnFullType, signature.Name, signature.Parameters )
			{}
		#endregion

		#region Methods

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if this function's return type matches
		/// the specified type.
		///	</summary>
		/*******************************************************/
		public bool ReturnerHasType( string type )
			{ return ReturnVariable.Type == type; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if the specified type is equal to at least
		/// one parameter in this fucntion's parameter list.
		///	</summary>
		/*******************************************************/
		public bool AnyParamHasType( string type )
			{ return ParamTypes.Contains( type ); }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if the specified type is equal to at least
		/// one parameter in this fucntion's parameter list,
		/// or the function's return type.
		///	</summary>
		/*******************************************************/
		public bool UsesType( string type )
			{ return ReturnerHasType( type ) || AnyParamHasType( type ); }
		#endregion
		#region Object overrides

		public override bool Equals( object obj )
		{ // Equals

			Function other  = obj as Function;

			// Don't compare apples to oranges.
			if ( other == null )
				return false;

			// ReturnFullType includes qualifiers and pointers, so functions returning "const
			// uint8*" and "uint8*" are unequal.
			if ( ReturnFullType != other.ReturnFullType 
				|| Name != other.Name )
				return false;

			// Make sure we can compare the two properly.
			if ( Parameters == null && other.Parameters == null )
				return true;
			// Handles the case where exactly one side is null before any Length is read.
			if ( ( Parameters != null && other.Parameters == null )
			   || ( Parameters == null && other.Parameters != null ) 
			   || !( Parameters.Length == other.Parameters.Length )  )
				return false;
			
			if ( Parameters.Length != other.Parameters.Length )
				return false;

			// Check for equality for all of the parameters.
			// We already know that they are of the same length.
			for ( int p = 0; p < Parameters.Length; p++ )
				if ( !Parameters[ p ].Equals( other.Parameters[ p ] ) )
					return false;

			// To be or not to be. That depends upon.
			// Whether or not it is our brethren.
			return true;
		} // public override bool Equals( object obj )

		/// 
		/*******************************************************/
		///	<summary>
		///	Overriden for your protection.  If you would like to have an instance
		///	of this class act as a key to a dictionary or hashable struct, the
		///	you should override this method.
		///	</summary>
		/*******************************************************/
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}// public override int GetHashCode()

		/// 
		/*******************************************************/
		///	<summary>
		///	Return a string instance.
		///	</summary>
		/*******************************************************/
		public override string ToString()
		{
			// With no parameters, a "uint8*" function named foo prints "uint8* foo (void);".
			string s = ReturnFullType + " " + Name + " (";

			if ( Parameters.Length == 0 )
				s += "void";

			else foreach ( var param in Parameters )
				s += param.ToString() + ", " ;

			// Strips the ", " left after the last parameter. The void case has nothing to strip.
			s = s.Trim( ',', ' ' );
			s += ");";

			return s;
		}

		#endregion

	} // class Function : CEntityBase
}
