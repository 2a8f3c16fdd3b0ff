/*
 * Declares the steps that sort parsed functions. Every method is generic over Function subtypes,
 * so source and header function kinds share one set of rules.
 */
using System.Collections.Generic;
using BelreNor.Code.Types;

namespace BelreNor.Parsers.Utils
{
    /// <summary>
    /// Sorts parsed functions into getter/setter pairs, services and the rest.
    /// </summary>
    public interface ICParserUtils
    {
        List<GetterSetterPair> FindGetterSetterPairs<T>(List<T> functions) where T : Function;
        List<T> FindServices<T>(List<T> functions) where T : Function;
        List<T> FilterFunctions<T>(List<T> functions, List<T> to_filter) where T : Function;
        /// <summary>
        /// These two return nothing, so any result they produce must be recorded on the functions
        /// in the list passed in.
        /// </summary>
        void DetectInterrogators<T>(List<T> raw_funcs) where T : Function;
        void DetectParameterTypes<T>(List<T> raw_funcs) where T : Function;
        List<T> FilterIllegalFunctions<T>(List<T> raw_funcs) where T : Function;
    }
}
