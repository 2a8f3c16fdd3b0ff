using System;
using System.Collections.Generic;

using System.Linq;

using BelreNor.Code.Types;
namespace BelreNor.Parsers.Utils
{
    /// <summary>
    /// Sorts a C file's functions into getter/setter pairs, void services and value returners.
    /// </summary>
    public class LogicalCFileParser : ILogicalCFileParser
    {
        // SEPERATION OF CONCERNS
        // 1. Parser refers to the merger of ICFileParser and ICParserUtils
        // 2. LogicalCFileParser refers to a class implementing the layer between
        //    Parser and the client that utilizes the parser's outputs.

        #region Members
        private ICFileParser _parser;
        private ICParserUtils _utils;
        #endregion

        /// <summary>
        /// Neither dependency is checked for null, so a null one fails at the first parse call.
        /// </summary>
        public LogicalCFileParser(ICFileParser parser, ICParserUtils utils)
        {
            _parser = parser;
            _utils = utils;
        }

        // obtain header file list
        // obtain typedefs
        // obtain function lists
        //   - get and set functions
        //   - functions that return void (services)
        //   - functions that return a value
        public LogicalCSource ParseSourceFileContents(string source_code)
        {
            if (source_code == null) throw new ArgumentNullException("source_code");

            LogicalCSource retval = new LogicalCSource();

            // Obtain header package
            retval.IncludedHeaderFiles = obtain_header_file_list(source_code);

            // Includes are read from the original text, but function declarations are parsed from
            // the text with typedefs removed.
            string stripped_source_code;
            // obtain typedefs
            retval.DeclaredTypes = _parser.ParseTypedefs(source_code, out stripped_source_code);

            // Parse all function declarations in the source file.
            List<FunctionDeclaration> raw_funcs = parse_all_function_declarations(stripped_source_code);
            // AllFunctions keeps every parsed function. The steps below must stay in order: pairs
            // first, then services from what is left, then returners as the rest, so a paired
            // function is not listed again as a service or returner.
            retval.AllFunctions = raw_funcs.Cast<Function>().ToList();

            // Detect getter and setter function pairs
            retval.GetterSetterPairs = create_getter_setter_pairs(raw_funcs);
            
            // Obtain all functions that have been deduced to be getting/settings
            retval.GetterSetterFunctions = prepare_all_getter_setter_function_array(retval.GetterSetterPairs).Cast<FunctionDeclaration>().ToList();

            // Get remaining functions after filtering out getter/setter functions.
            List<FunctionDeclaration> remaining_functions = filter_out_getter_setter_functions(raw_funcs, retval.GetterSetterFunctions);

            // Find remaining service functions in the source (returning void)
            retval.Services = find_service_functions(remaining_functions);

            // Now filter out service functions (returning void)
            // obtain the remaining functions and add them to the list of not-quite-figured-out functions.
            retval.ReturningFunctions = 
                filter_out_service_functions(remaining_functions, retval.Services);

            // Set raw source code
            retval.RawSourceCode = source_code;

            return retval;
        }

        public LogicalCHeader ParseHeaderFileContents(string source_code)
        {
            if (source_code == null) throw new ArgumentNullException("source_code");

            LogicalCHeader retval = new LogicalCHeader();

            // Strip away all possible extern "C" blocks.
            string raw_source_code = source_code;
            // source_code now holds the text without extern "C" blocks, and everything below
            // parses that. RawSourceCode keeps the copy taken above.
            retval.ContainsExternCBlocks = strip_extern_c_blocks(ref source_code);

            // Obtain the included header files.
            retval.IncludedHeaderFiles = obtain_header_file_list(source_code);

            // obtain typedefs
            string stripped_source_code;
            // Typedefs are taken out first, so variables, constants and prototypes are parsed from
            // the remainder.
            retval.DeclaredTypes = _parser.ParseTypedefs(source_code, out stripped_source_code);

            // Gather constant information (necessary to strip before finding functions)
            retval.ExternedVariables = parse_variables(stripped_source_code);
            // Only the constants are blanked from the text next; externed variables stay in it.
            List<MacroConstant> declared_constants = parse_constants(stripped_source_code);
            retval.DeclaredConstants = declared_constants;

            // OK we now have identified all types, variables and constants.
            // Strip said entries out of the source code to facilitate further processing.
            stripped_source_code = _parser.BlankEntitiesFromSourceCode(declared_constants, stripped_source_code );

            // Parse all function prototypes in the header.
            List<FunctionPrototype> raw_funcs = parse_all_function_prototypes(stripped_source_code);
        
            // The paired functions are cast back with Cast<FunctionPrototype> below, which throws
            // InvalidCastException if any is of another type.
            retval.AllFunctions = raw_funcs.Cast<Function>().ToList();

            // Detect getter and setter function pairs
            retval.GetterSetterPairs = create_getter_setter_pairs(raw_funcs);

            // Obtain all functions that have been deduced to be getting/settings
            retval.GetterSetterFunctions = prepare_all_getter_setter_function_array(retval.GetterSetterPairs).Cast<FunctionPrototype>().ToList();

            // Get remaining functions after filtering out getter/setter functions.
            List<FunctionPrototype> remaining_functions = filter_out_getter_setter_functions(raw_funcs, retval.GetterSetterFunctions);

            // Find remaining service functions in the header (returning void)
            retval.Services = find_service_functions(remaining_functions);

            // Now filter out service functions in the header (returning void)
            // obtain the remaining functions and add them to the list of not-quite-figured-out functions.
            retval.ReturningFunctions = filter_out_service_functions(remaining_functions, retval.Services);

            // Set raw source code
            retval.RawSourceCode = raw_source_code;

            return retval;
        }

        #region "Common" bits

        /// <summary>
        /// Returns true when at least one block was removed; the ref argument receives the stripped
        /// text.
        /// </summary>
        private bool strip_extern_c_blocks(ref string source_code) { int block_count = 0; source_code = _parser.RemoveAllExternCBlocks(source_code, out block_count); return block_count > 0; }

        private List<string> obtain_header_file_list(string source_code) { return _parser.GetIncludedFileList(source_code); }

        /// <summary>
        /// Each non-service is wrapped in a new ReturnerFunctionPrototype, so the result holds the
        /// wrappers, not the originals.
        /// </summary>
        private List<ReturnerFunctionPrototype> filter_out_service_functions<T>(List<T> remaining_functions, List<T> services) where T : Function
        {
            List<ReturnerFunctionPrototype> retval = new List<ReturnerFunctionPrototype>();

            // Filter out the remaining service functions.
            List<T> non_service_functions = _utils.FilterFunctions(remaining_functions, services);

            // Cast FunctionPrototypes to ReturnerPrototypes
            foreach (T f in non_service_functions) retval.Add(new ReturnerFunctionPrototype(f));
            return retval;
        }

        private List<T> find_service_functions<T>(List<T> remaining_functions) where T : Function { return _utils.FindServices(remaining_functions); }

        private List<T> filter_out_getter_setter_functions<T>(List<T> all_functions, List<T> getter_setter_functions) where T : Function { return _utils.FilterFunctions(all_functions, getter_setter_functions); }

        private List<GetterSetterPair> create_getter_setter_pairs<T>(List<T> all_functions) where T : Function { return _utils.FindGetterSetterPairs(all_functions); }

        private List<Variable> parse_variables(string source_code) { return _parser.ParseExternedVariableDeclarations(source_code); }

        private List<MacroConstant> parse_constants(string source_code) { return _parser.ParseMacroConstants(source_code); }

        /// <summary>
        /// Each pair contributes its getter, then its setter.
        /// </summary>
        private List<Function> prepare_all_getter_setter_function_array(List<GetterSetterPair> pairs)
        {
            List<Function> getter_setters = new List<Function>();
            foreach (GetterSetterPair pair in pairs)
            {
                getter_setters.Add(pair.Getter.Function);
                getter_setters.Add(pair.Setter.Function);
            }            
            return getter_setters;
        }

        private List<FunctionPrototype> parse_all_function_prototypes(string source_code)
        {
            List<FunctionPrototype> retval = new List<FunctionPrototype>();

            // Explicit function prototypes
            retval.AddRange(_parser.ParseFunctionPrototypes(source_code));

            // Macro function prototypes
            List<FunctionPrototype> macro_funcs = _parser.ParseMacroFunctionPrototypes(source_code, new string[0], false);

            // Interrogator detection and parameter typing must run before FilterIllegalFunctions,
            // which drops any function still holding a "void" parameter. Explicit prototypes
            // bypass all three.
            _utils.DetectInterrogators(macro_funcs);
            _utils.DetectParameterTypes(macro_funcs);
            macro_funcs = new List<FunctionPrototype>(_utils.FilterIllegalFunctions(macro_funcs));
            retval.AddRange(macro_funcs);
            
            return retval;
        }

        private List<FunctionDeclaration> parse_all_function_declarations(string source_code)
        {
            // Unlike headers, no macro functions are collected and no type heuristics run.
            List<FunctionDeclaration> retval = new List<FunctionDeclaration>();

            // Explicit function declarations
            retval.AddRange(_parser.ParseFunctionDeclarations2(source_code));
            return retval;
        }
        #endregion
    }
}
