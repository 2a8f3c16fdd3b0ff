/*
 * Wraps a Function together with naming metadata: a name, a short name, and camel-case and suffix
 * flags. The array properties forward to the wrapped Function on every read, so they reflect its
 * current parameters rather than a copy taken at construction. Equality combines the two names
 * with Function.Equals.
 */
using System;
using BelreNor.Code.Determination;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Properties base class containing all of the necessary components to match a function.
    /// </summary>
    public class PropertiesBase : IPropertiesMeta
    {
        public string Name { get; private set; }
        public string ShortName { get; private set; }
        public bool CamelCased { get; private set; }
        public bool IsSuffixed { get; private set; }

        public Function Function { get; private set; }
        public virtual Variable Variable { get; set; }
        /// <summary>
        /// Each read rebuilds a new array from this.Function, so a null function only fails here on
        /// first access, not in the constructor.
        /// </summary>
        public string[] ParamTypes  { get { return this.Function.ParamTypes; } }
        public string[] Types       { get { return this.Function.Types; } }
        public Variable[] ParamVariables { get { return this.Function.ParamVariables; } }

        /// <summary>
        /// Delegates with is_suffixed set to false.
        /// </summary>
        public PropertiesBase(string name, string short_name, bool camel_cased, Function function)
            : this(name, short_name, camel_cased, function, false)
        {
        }

        public PropertiesBase(string name, string short_name, bool camel_cased, Function function, bool is_suffixed)
        {
            this.Name = name;
            this.ShortName = short_name;
            this.CamelCased = camel_cased;
            this.Function = function;
            this.IsSuffixed = is_suffixed;
        }

        /// <summary>
        /// Tests if two object are equal.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals( object obj )
        {
            PropertiesBase reference = obj as PropertiesBase;
            if ( reference == null )
                return false;

            // Function.Equals compares the full return type, the name and each parameter in order.
            // Variable, CamelCased and IsSuffixed are not compared.
            return this.Name == reference.Name && this.ShortName == reference.ShortName && this.Function.Equals( reference.Function );
        }

        /// <summary>
        /// Produces a unique hash code for this class.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The Function is left out of the hash, so objects differing only in their function
            // share a hash, which still agrees with Equals.
            return HashCode.Combine(this.Name, this.ShortName);
        }

        public IPropertiesMeta Match(Function function)
        {
            return null;
        }
    }
}
