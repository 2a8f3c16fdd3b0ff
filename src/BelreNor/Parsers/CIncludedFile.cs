using System;

namespace BelreNor.Parsers
{
	/*======================================================*//**
	* **Class** IncludedFile
	*>
	*	Create an #include statment.
	* Optional file metadata may be added.  The metadata is
	* a string representing grouping information.  Metadata
	* you may decide, can be '&lt;&gt;' for starndard library
	* includes, '~' for project includes, '++' for C++ includes,
	* etc, along with any custom definitions the library linked
	* by the file uses for grouping.
	*
	*
	* **\****///=====================================================
	public class IncludedFile : CEntityBase
		{ // class IncludedFile

		/// 
		/*******************************************************/
		///	<summary>
		///	Raw representation of the '#include 
		/// &lt;filename&gt'. For example,
		///	 #include "inttypes.h"
		///	</summary>
		/*******************************************************/
		public string RawLine  { get; private set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Metadata on the inc file. Use this field to group 
		/// certain related files. For example, if you wanted
		/// to specify that exernal library files should be <>
		/// and project includes ""@.
		///	</summary>
		/*******************************************************/
		public string Metadata { get; private set; }

		#region Constructors

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructor. Don't use this.
		///	</summary>
		/*******************************************************/
		public IncludedFile( string fileName, string raw )
			{ Name = fileName; RawLine = raw; Options = new Option[ 0 ]; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructor ( sets a metadata field ). Use this one.
		///	</summary>
		/*******************************************************/
		public IncludedFile( string fileName, string raw, string metadata )
			: this( fileName, raw )
			{ Metadata  = metadata; }

		/// 
		/*******************************************************/
		///	<summary>
		///	Constructor ( sets a metadata field and array of
		/// options for the preprocessor ). Use this one.
		///	</summary>
		/*******************************************************/
		public IncludedFile(string fileName, string raw, string metadata, Option[] options ) : this(fileName, raw, metadata)
		{ Options = options; }

		#endregion

		#region Properties

		/// 
		/*******************************************************/
		///	<summary>
		///	Sets additional options for the #include directive
		/// preprocessor. Currently unused.
		///	</summary>
		/*******************************************************/
		public Option[] Options 
			{ get; set; }

		#endregion


		#region Object overrides

		public override bool Equals( object obj )
		{
			IncludedFile iFile = obj as IncludedFile;

			if ( !(iFile != null && Name == iFile.Name && RawLine == iFile.RawLine)
				|| Metadata != iFile.Metadata )
				return false;

			// Neither file has any options.
			if ( Options == null && iFile.Options == null )
				return true;

			// Make sure options sets are non-null.
			if ( !(Options != null || iFile.Options == null)
				|| !(Options == null || iFile.Options != null)
				|| !(Options.Length == iFile.Options.Length) )
				return false;

			// Compare all of the options.
			for( int i = 0; i < Options.Length; i++ )
				if ( !Options[ i ].Equals( iFile.Options[ i ] ) )
					return false;

			return true;
		} // public override bool Equals( object obj )

		public override int GetHashCode()
		{
			return base.GetHashCode();
		} // public override int GetHashCode()

		#endregion

	} // class IncludedFile : CEntityBase
}
