using System.Linq;

namespace BelreNor.Parsers
{
	/*======================================================*//**
	* **Class** FunctionPrototype
	*>
	*	A function prototype is a function signature ( Return
	* type, paremeter list ) with which has no function body.
	* That is to say the object does not represent a function
	* definition, but rather a declaration that the consuming
	* code is likely to rely later on.
	*
	*
	* **\****///======================================================
	public class FunctionPrototype : Function
		{ // class FunctionPrototype : Function
		#region Properties

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns true if this function declaration has the extern
		/// specifier.  This normally means that either the function is
		/// going to be declared defined in a seperate translation
		/// unit ( TU ), or that is is a built-in function. Set this
		/// property to true to be sure.
		///	</summary>
		/*******************************************************/
		public bool  IsExterned
			{ get; set; }

		#endregion
		#region Constructors

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a prototype.
		///	</summary>
		/*******************************************************/
		public FunctionPrototype()
			: base()
			{ }

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a prototype that has no formal arguments,
		/// or ( void ) and has a specific return type.
		///	</summary>
		/*******************************************************/
		public FunctionPrototype( string return_type, string name )
			: base( return_type, name )
			{ }

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a prototype with the specified attributes.
		///	Marks whether or not the consuming code also has the
		///	extern specifier in its declaration -- this is normally
		/// combined with a precompiled library's decorated declaration.
		///	</summary>
		/*******************************************************/
		public FunctionPrototype( string return_type, string name, bool is_externed )
			: this( return_type, name )
			{ IsExterned = is_externed; }	


		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a prototype with the specified attributes.
		///	No extern specifier is marked.
		///	</summary>
		/*******************************************************/
		public FunctionPrototype( string return_type, string name, FunctionParameter[] parameters )
			: base( return_type, name, parameters ) { }


		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a prototype with the specified attributes.
		///	Marks whether or not the consuming code also has the
		///	extern specifier in its declaration -- this is normally
		/// combined with a precompiled library's decorated declaration.
		///	</summary>
		/*******************************************************/
		public FunctionPrototype(  string return_type, string name, FunctionParameter[] parameters, bool is_externed)
			: base( return_type, name, parameters )
			{ IsExterned = is_externed; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Construct a function prototype from a function signature;
		///	i.e. create a prototype that matches the function.
		///	</summary>
		/*******************************************************/
		public FunctionPrototype( Function signature )
			: base( signature ) { }

		/// 
		/*******************************************************/
		///	<summary>
		///	Construct a function prototype from a function signature;
		///	i.e. create a prototype that matches the function; marking
		/// whether or not the function is externed, or not.
		///	</summary>
		/*******************************************************/
		public FunctionPrototype( Function signature, bool is_externed )
			: base( signature )
			{ IsExterned = is_externed; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Copy constructor.
		///	</summary>
		/*******************************************************/
		public FunctionPrototype( FunctionPrototype prototype )
			: base( prototype.ReturnFullType, prototype.Name, prototype.Parameters )
			{ IsExterned = prototype.IsExterned; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Copy constructor that also marks whether or not the
		/// function is externed.
		///	</summary>
		/*******************************************************/
		public FunctionPrototype( FunctionPrototype prototype, bool is_externed )
			: base( prototype.ReturnFullType, prototype.Name, prototype.Parameters )
			{ IsExterned = is_externed; }
		#endregion
	} // class FunctionPrototype : Function
}
