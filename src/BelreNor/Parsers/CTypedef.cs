using System;
using System.Linq;

namespace BelreNor.Parsers
{
	/*======================================================*//**
	* **Class** Typedef
	*>
	*	Wraps a typedef statement. Not to be confused with a
	* complex type instance. Typedef's alias types, complex
	* or builtin under a different name.
	*
	*
	* **\****///======================================================
	public class Typedef : CEntityBase
	{ // class Typedef : CEntityBase
		#region Properties

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the raw declaration of the typedef statement.
		///	</summary>
		/*******************************************************/
		public string RawDeclaration
			{ get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	true if the typdef is redefining a user type.
		///	</summary>
		/*******************************************************/
		public bool IsComplex
			{ get; set; }
		#endregion

		#region Constructors

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs typedef instance from a raw declaration.
		///	</summary>
		/*******************************************************/
		public Typedef( string raw_declaration )
		{ RawDeclaration = raw_declaration; IsComplex = false; }
		
		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs typedef instance from a name and raw declaration.
		///	</summary>
		/*******************************************************/
		public Typedef( string name, string raw_declaration )
			: this( raw_declaration ) { Name = name; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Constructs typedef instance from a name, and declaration an
		/// indicator of if this type if a redefinition of a user type.
		///	</summary>
		/*******************************************************/
		public Typedef( string name, bool is_complex, string raw_declaration )
			: this(name, raw_declaration) { IsComplex = is_complex; }
		#endregion

		#region Object overrides

		/// <summary>
		/// Equality uses only RawDeclaration and Name. Two typedefs that differ only in IsComplex
		/// compare equal.
		/// </summary>
		public override bool Equals( object obj )
		{
			Typedef other = obj as Typedef;

			// A null argument or one that is not a Typedef is simply unequal.
			if ( other == null )
				return false;

			return RawDeclaration == other.RawDeclaration && Name == other.Name;
		}

		/// <summary>
		/// Hashes the same two fields that Equals compares, so equal typedefs always share a hash
		/// code.
		/// </summary>
		public override int GetHashCode()
			{ return HashCode.Combine( Name, RawDeclaration ); }

		/// 
		/*******************************************************/
		///	<summary>
		///	Returns the typedef minus all newline characters.
		///	</summary>
		/*******************************************************/
		public override string ToString()
			{ return this.RawDeclaration.Replace( "\t", " " ).Replace( Environment.NewLine, "\t" ); }
		#endregion
		
	}

}
