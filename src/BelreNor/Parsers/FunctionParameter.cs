using System;
using System.Linq;

/// 
/*======================================================*//**
* **Namespace** HalwayCore::Parsers
*
*
* **\****///======================================================
namespace BelreNor.Parsers
{
	/*======================================================*//**
	* **Class** FunctionParameter
	*>
	*	A function parameter is a typed symbol representing a
	* value saved in program addressable space.
	*
	*
	* **\****///======================================================
	public class FunctionParameter : CEntityBase
		{
		#region Properties
		
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the parameter's value name.
		///	</summary>
		/*******************************************************/
		public new string Name 
			{ get { return this.Variable.Name; } }
		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the parameter's type.
		///	</summary>
		/*******************************************************/
		public string Type 
			{ get { return this.Variable.TypeWithQualifiersAndPointers; } }
		/// 
		/*******************************************************/
		///	<summary>
		///	A Variable instance
		///	</summary>
		/*******************************************************/
		public Variable Variable {
			get; 
			set; }

		#endregion

		#region Constructors
		
		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs a parameter.
		///	</summary>
		/*******************************************************/
		public FunctionParameter( string type, string name )
			{ Variable  = new Variable( type, name ); }

		/// <summary>
		/// Contructs a parameter from a variable instance.
		/// </summary>
		/// <param name="variable"></param>
		public FunctionParameter( Variable variable ) 
			{ Variable = variable; }

		#endregion

		#region Object Overrides

		/// 
		/*******************************************************/
		///	<summary>
		///	Compares this instance to a object.
		///	</summary>
		/*******************************************************/
		public override bool Equals( object obj )
		{ // Equals
			FunctionParameter other = obj as FunctionParameter;

			if ( other == null )
				return false;

			return Name == other.Name && Type == other.Type;

		} // Equals

		/// 
		/*******************************************************/
		///	<summary>
		///	Overriden for your protection.  If you would like to
		/// have an instance of this class act as a key to a dictionary
		/// or hashable structure then you should override this method.
		///	</summary>
		/*******************************************************/
		public override int GetHashCode()
			{ return base.GetHashCode(); }

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns a string version of this instance.
		///	</summary>
		/*******************************************************/
		public override string ToString()
			{ return Type + " " + Name; }
		#endregion


	}
}
