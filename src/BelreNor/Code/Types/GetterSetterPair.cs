using System.Linq;
using BelreNor.Parsers.Utils;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Pairs a getter function with the setter function of the same property.
    /// </summary>
    public class GetterSetterPair
    {
        /// <summary>
        /// Name of the property that both functions access.
        /// </summary>
        public string Name { get { return this.Getter.Name; } }

        public GetterMeta Getter { get; private set; }
        public SetterMeta Setter { get; private set; }

        /// <summary>
        /// All types used by the pair (ie. the getter's return type and the setter's parameter types).
        /// </summary>
        public string[] ParamTypes { get { return this.Getter.Types.Union( this.Setter.ParamTypes ).ToArray(); } }

        /// <summary>
        /// Private so that pairs can only be built through CreatePair, which applies the name and
        /// type checks.
        /// </summary>
        private GetterSetterPair(GetterMeta getter, SetterMeta setter)
        {
            this.Getter = getter;
            this.Setter = setter;
        }

        /// <summary>
        /// Pairs a getter and a setter if they name the same property and use comparable types.
        /// </summary>
        /// <returns>The pair, or null if the two don't belong together.</returns>
        public static GetterSetterPair CreatePair(GetterMeta getter, SetterMeta setter)
        {
            // Returns null rather than throwing when the names differ or the types aren't
            // comparable, so callers must check the result.
            if (getter.Name != setter.Name || !getter.Variable.TypeComparableTo( setter.Variable ))
                return null;
            return new GetterSetterPair( getter, setter );
        }

        /// <summary>
        /// Tests if a name is the property's name or, optionally, the name of either function.
        /// </summary>
        public bool NameMatches(string name, bool match_function_names)
        {
            // && binds tighter than ||, so the flag only gates the function-name checks; the
            // property name always counts as a match.
            return this.Name == name
                || match_function_names && (this.Getter.Function.Name == name || this.Setter.Function.Name == name);
        }
    }
}
