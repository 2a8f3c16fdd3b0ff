/*!
 * \file CEntityBase.cs
 * \date Wednesday February 24, 2016
 * \brief The base class from which all classes in this class' directory
 * are derived from.
 */

using System.Linq;

namespace BelreNor.Parsers
{
	/*======================================================*//**
	* **Class** CEntityBase
	*>
	*	The base class from which all classes in this class'
	* directory are derived from.
	*
	*
	* **\****///=====================================================
	public class CEntityBase
	{
		#region Properties

		public string                  Name           { get; set; }
		/// 
		/*******************************************************/
		///	<summary>
		///	Contains the isolated code that represents this class.
		///	</summary>
		/*******************************************************/
		public string                  RawBody        { get; set; }
		public int                     LineNumber        { get; set; }
		public int                     ColumnNumber      { get; set; }
		public int                     SourceCodeIndex   { get; set; }
		public int                     SourceCodeEndIndex { get; set; }

		public int SourceCodeLength
		{ get { return SourceCodeEndIndex - SourceCodeIndex; } }
		#endregion

		#region Constructors

		public CEntityBase()
			{ RawBody = Name = string.Empty; }

		public CEntityBase( string name, int start_index, int end_index )
		{
			Name = name;
			SourceCodeIndex = start_index;
			SourceCodeEndIndex = end_index;
		}

		#endregion
	}
}
