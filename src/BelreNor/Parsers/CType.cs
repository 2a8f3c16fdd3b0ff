/*
 * Models named C types: CType holds a name and an IsComplex flag, and CComplexType and CEnum set
 * that flag.
 */
namespace BelreNor.Parsers
{
	public class CType : CEntityBase
	{
		public bool IsComplex {
			get; set;
		}

		public CType()
		{
			Name = string.Empty;
			IsComplex = false;
		}
		
		public CType( string name ) : this()
		{ 
			Name = name;
		}

		public CType( string name, bool is_complex ) : this( name )
			{ IsComplex = is_complex; }

		/// <summary>
		/// Returns the Name of this type.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Name;
		}
	}

	public class CComplexType : CType
	{
		/// <summary>
		/// The implicit CType() call first sets IsComplex to false, so this body must run
		/// afterwards to set it true.
		/// </summary>
		public CComplexType() { IsComplex = true; }
	}

	public class CEnum : CComplexType
	{
		public CEnum() { }
	}
}
