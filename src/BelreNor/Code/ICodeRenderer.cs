using BelreNor.Code.Types;

namespace BelreNor.Code
{
    /// <summary>
    /// Renders C code entities as text.
    /// </summary>
    public interface ICodeRenderer
    {
        /// <summary>
        /// print_extern is optional and is false when a caller omits it.
        /// </summary>
        string CreateFunctionDeclaration(Function function, bool print_extern = false);
    }
}
