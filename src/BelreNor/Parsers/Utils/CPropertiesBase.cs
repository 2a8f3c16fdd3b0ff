using System;

namespace BelreNor.Parsers.Utils
{
	/// <summary>
	/// The Base class for a getter meta class.
	/// </summary>
	public class PropertiesBase : IPropertiesMeta
	{
		/// <summary>
		/// The full name of the meta information including
		/// 'get', 'amount', etc.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The short name of the meta, i.e. the suffix of the name property.
		/// </summary>
		public string ShortName { get; private set; }
		/// <summary>
		/// Indicates whether or not the getter uses CamelCasing or names
		/// languages, etc.
		/// </summary>
		public bool CamelCased { get; private set; }
		/// <summary>
		/// Indiciates whether or not the property uses a prefix or a suffix.
		/// </summary>
		public bool IsSuffixed { get; private set; }
		/// <summary>
		/// The function that this meta describes.
		/// </summary>
		public FunctionPrototype Function { get; private set; }
		/// <summary>
		/// Derived classes override this to read the described variable from Function.
		/// </summary>
		public virtual Variable Variable { get; set; }

		/// <summary>
		/// These pass straight through to Function and have no value of their own.
		/// </summary>
		public string[] ParamTypes  {  get { return Function.ParamTypes; } }
		public string[]     Types         {  get  { return Function.Types;} }
		public Variable[]   ParamVariables { get { return Function.ParamVariables; } }


		/// <summary>
		/// Derived class constructor.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="short_name"></param>
		/// <param name="camel_cased"></param>
		/// <param name="function"></param>
		public PropertiesBase(string name, string short_name, bool camel_cased, FunctionPrototype function)
			: this( name, short_name, camel_cased, function, false )
			{}

		/// <summary>
		/// Derived class constructor.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="short_name"></param>
		/// <param name="camel_cased"></param>
		/// <param name="function"></param>
		/// <param name="is_suffixed"></param>
		public PropertiesBase(string name, string short_name, bool camel_cased, FunctionPrototype function, bool is_suffixed)
		{
			// Values are set only here, and the private setters keep them fixed after
			// construction.
			this.Name = name;
			this.ShortName = short_name;
			this.CamelCased = camel_cased;
			this.Function = function;
			this.IsSuffixed = is_suffixed;
		}

		/// <summary>
		/// Compares two object instances to see if they equal.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			PropertiesBase other = obj as PropertiesBase;
			if (other == null) return false;

			// CamelCased and IsSuffixed take no part, so two metas that differ only in naming
			// style compare equal.
			return Name == other.Name && ShortName == other.ShortName
				&& Function.Equals(other.Function);
		}

		/// <summary>
		/// Overidden for you.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Hashes a subset of the fields that Equals compares, so equal instances always share
			// a hash code.
			return HashCode.Combine(Name, ShortName);
		}

		public IPropertiesMeta Match(FunctionPrototype function)
		{ return null; }
	}
}
