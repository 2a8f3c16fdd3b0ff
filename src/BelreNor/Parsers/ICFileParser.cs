/*
 * Declares how raw C text becomes parsed entities: includes, typedefs, macro constants, extern
 * variables, prototypes, declarations and executable blocks. Some methods strip comments or extern
 * C blocks and return the changed text. Others give back an extra result through an out parameter.
 */
using System.Collections.Generic;
using BelreNor.Code.Types;

namespace BelreNor.Parsers
{
    /// <summary>
    /// Parses the raw entities (includes, typedefs, constants, variables, functions and comments) of C source code.
    /// </summary>
    public interface ICFileParser
    {
        List<string> GetIncludedFileList(string source_code);
        List<string> FilterHeaderFiles(List<string> fileList);
        /// <summary>
        /// The filename parameter is optional and defaults to an empty string.
        /// </summary>
        List<ExecutableBlock> ParseExecutableBlocks(string source_code, string filename = "");
        List<ExecutableBlock> ParseMultilineExecutableBlocks(string source_code, string filename = "");
        string RemoveAllSingleLineComments(string source_code);
        string RemoveAllMultilineComments(string source_code);
        /// <summary>
        /// Besides the returned text, the number of extern C blocks is reported through
        /// block_count.
        /// </summary>
        string RemoveAllExternCBlocks(string source_code, out int block_count);
        /// <summary>
        /// Besides the typedef list, a second string result is handed back through
        /// blanked_code_output.
        /// </summary>
        List<Typedef> ParseTypedefs(string source_code, out string blanked_code_output);
        List<MacroConstant> ParseMacroConstants(string source_code);
        List<Variable> ParseExternedVariableDeclarations(string source_code);
        List<FunctionPrototype> ParseFunctionPrototypes(string source_code);
        /// <summary>
        /// Names listed in functions_to_ignore, together with the boolean flag, control which
        /// macro-style prototypes are kept.
        /// </summary>
        List<FunctionPrototype> ParseMacroFunctionPrototypes(string source_code, string[] functions_to_ignore, bool discard_null_parameter_type_funcs);
        FunctionDeclaration[] ParseFunctionDeclarations(string source_code);
        List<FunctionDeclaration> ParseFunctionDeclarations2(string raw_source_code);
        /// <summary>
        /// Takes entities of any kind that derive from CEntityBase, together with the source they
        /// came from, and returns a string.
        /// </summary>
        string BlankEntitiesFromSourceCode(IEnumerable<CEntityBase> entities, string source_code);
    }
}
