using System;

namespace BelreNor.Parsers
	{ // namespace BelreNor::Parsers

	/*======================================================*//**
	* **Class** FunctionDeclaration
	*>
	*	A function declaraction class which is almost like a Function
	* prototype.  This class models some C Function's signature,
	* ad the signature's body ( i.e. it's implementation ). This
	* class also tries to model the includes, typedefs, complex
	* types, structures, macros, etc. that are needed to create a
	* adequate function definition. Note, that the class models
	* external definitions only so, all globally defined variables,
	* and other definitions are excluded.  You should probably
	* derive a new class to model this.
	*
	* **\****///============================================
	public class FunctionDeclaration : Function
		{// class FunctionDeclaration : Function

		#region Properties

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns an array of lines that represent this functions
		/// body. Note, that the body includes the opening and closing
		/// brace characters.
		///	</summary>
		/*******************************************************/
		public string[] RawBodyLines
			{ get { return ( RawBody != null ) ? RawBody.Split(
						new string[] { Environment.NewLine}, StringSplitOptions.None ) :
						new string[]{} ; } }

		#endregion

		#region Constructors

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs an empty function declaration. Sets the 
		/// return type and assignes an empty body. It's also
		/// assumed that the function definition accepts no parameters.
		///	</summary>
		/*******************************************************/
		public FunctionDeclaration( string return_type, string name )
			: base( return_type, name ) { RawBody = string.Empty; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a defined function declaration which has
		/// no formal argumetnts, but does have a designated return
		/// type and body.
		///	</summary>
		/*******************************************************/
		public FunctionDeclaration( string return_type, string name, string raw_body )
			: base( return_type, name ) { RawBody = raw_body; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a defined function declaration which has
		/// a set of formal argumetnts, a designated return
		/// type and body.
		///	</summary>
		/*******************************************************/
		public FunctionDeclaration( string return_type, string name, string raw_body,
			FunctionParameter[] parameters )
			: base( return_type, name, parameters ) { RawBody = raw_body; }
		
		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a function declarion instance by using
		/// an already defined function signature, with a designated
		/// body.
		///	</summary>
		/*******************************************************/
		public FunctionDeclaration( Function signature, string raw_body ) 
			: base( signature ) { RawBody = raw_body; }
		#endregion

		#region Object overrides

		public override bool Equals( object obj )
		{
			// First see if the Function signatures match up.
			bool match = base.Equals( obj );

			if ( !match )
				return false;

			// Signatures match up. Now, check to see if the
			// function bodies match.
			FunctionDeclaration other = obj as FunctionDeclaration;

			if ( other == null )
				return false;

			return RawBody == other.RawBody;
		} // public override bool Equals( object obj )

		#endregion

	} // class FunctionDeclaration : Function
}
