/*
 * Exercises parsing of C headers and sources. create_parser builds a LogicalCFileParser over a
 * CFileParser and CParserUtils. The resulting LogicalCHeader or LogicalCSource sorts declarations
 * into types, constants, externs, getter/setter pairs, services and returning functions. The
 * filter tests then change a parsed header in place through LogicalCFilter. Several collaborators
 * are static properties, such as the filter's Globber and the renderers, so each test that needs
 * them assigns them itself first.
 */
using System.Collections.Generic;
using System.Linq;
using BelreNor.Code;
using BelreNor.Code.Transoformations;
using BelreNor.Code.Types;
using BelreNor.Parsers;
using BelreNor.Parsers.Utils;
using Xunit;

namespace BelreNor.Tests
{
    public class LogicalCTests
    {
        /// <summary>
        /// One declaration of each kind the sorter tells apart: Speed_get/Speed_set is the only
        /// pair, the two void functions are services and Motor_Temperature is the only returning
        /// function.
        /// </summary>
        const string Header =
            "#ifndef _MOTOR_H_\n#define _MOTOR_H_\n" +
            "#include \"types.h\"\n" +
            "#define MAX_SPEED 100\n" +
            "typedef unsigned char mode_t;\n" +
            "extern int motor_count;\n" +
            "int Speed_get(void);\n" +
            "void Speed_set(int value);\n" +
            "void Motor_Start(int power);\n" +
            "void Motor_SetMode(mode_t mode);\n" +
            "int Motor_Temperature(void);\n" +
            "#endif\n";

        static LogicalCFileParser create_parser()
        {
            // Globber is static, so this assignment affects every LogicalCFilter; each filter test
            // calls this helper before filtering.
            LogicalCFilter.Globber = new FileGlobber();
            return new LogicalCFileParser(new CFileParser(new OptionParser()), new CParserUtils());
        }

        static string[] names(IEnumerable<CEntityBase> entities)
        {
            return entities.Select(e => e.Name).ToArray();
        }

        [Fact]
        public void HeaderIsSortedIntoItsLogicalParts()
        {
            LogicalCHeader h = create_parser().ParseHeaderFileContents(Header);

            Assert.Equal(new[] { "types.h" }, h.IncludedHeaderFiles);
            Assert.Equal(new[] { "mode_t" }, names(h.DeclaredTypes));
            Assert.Equal(new[] { "MAX_SPEED" }, names(h.DeclaredConstants));
            Assert.Equal(new[] { "motor_count" }, names(h.ExternedVariables));
            GetterSetterPair pair = Assert.Single(h.GetterSetterPairs);
            Assert.Equal("Speed", pair.Name);
            // The paired functions are kept apart from Services and ReturningFunctions, so
            // Speed_get, though it returns int, is not also counted as a returning function.
            Assert.Equal(new[] { "Speed_get", "Speed_set" }, names(h.GetterSetterFunctions));
            Assert.Equal(new[] { "Motor_Start", "Motor_SetMode" }, names(h.Services));
            Assert.Equal(new[] { "Motor_Temperature" }, names(h.ReturningFunctions));

            LogicalCHeader again = create_parser().ParseHeaderFileContents(Header);
            // Two separate parses must give entities that compare equal by value; otherwise Union
            // would append the second copies and the five functions would become ten.
            Assert.Equal(h.AllFunctions, h.AllFunctions.Union(again.AllFunctions));
            Assert.Equal(h.ExternedVariables, h.ExternedVariables.Union(again.ExternedVariables));
            Assert.Equal(h.DeclaredTypes, h.DeclaredTypes.Union(again.DeclaredTypes));
            Assert.Equal(h.DeclaredConstants, h.DeclaredConstants.Union(again.DeclaredConstants));
            Assert.Equal(h.Services[1].Parameters, h.Services[1].Parameters.Union(again.Services[1].Parameters));
            // A one-element set shows that GetterMeta hashing agrees with its equality.
            Assert.Single(new HashSet<GetterMeta> { pair.Getter, again.GetterSetterPairs[0].Getter });

            // The C++ linkage guard is detected and flagged, while RawSourceCode keeps the input
            // unchanged.
            string wrapped = "#ifdef __cplusplus\nextern \"C\" {\n#endif\nvoid Stop(void);\n#ifdef __cplusplus\n}\n#endif\n";
            LogicalCHeader unwrapped = create_parser().ParseHeaderFileContents(wrapped);
            Assert.True(unwrapped.ContainsExternCBlocks);
            Assert.Equal(wrapped, unwrapped.RawSourceCode);
        }

        [Fact]
        public void SourceIsSortedIntoServicesAndReturnersWithTheirBodies()
        {
            // The static variable x is neither a service nor a returner, and a service keeps its
            // raw body text through the closing brace.
            LogicalCSource s = create_parser().ParseSourceFileContents(
                "#include \"motor.h\"\nstatic int x;\nint Motor_Temperature(void)\n{\n    return 4;\n}\n" +
                "void Motor_Start(int power)\n{\n    if (power) { x = power; }\n}\n");

            Assert.Equal(new[] { "motor.h" }, s.IncludedHeaderFiles);
            FunctionDeclaration service = Assert.Single(s.Services);
            Assert.Equal("Motor_Start", service.Name);
            Assert.EndsWith("if (power) { x = power; }\n}", service.RawBody);
            Assert.Equal(new[] { "Motor_Temperature" }, names(s.ReturningFunctions));
        }

        [Fact]
        public void GettersAndSettersArePairedOnlyByPropertyAndType()
        {
            CParserUtils utils = new CParserUtils();
            Assert.Equal("Speed", Assert.Single(utils.FindGetterSetterPairs(new List<Function> { new FunctionPrototype("int", "SpeedGet"), new FunctionPrototype("void", "SpeedSet", new[] { new FunctionParameter("int", "value") }) })).Name);
            Assert.True(Variable.IsTypeKnown("Fraction"));
            List<Function> interrogators = new List<Function> { new FunctionPrototype("void", "hasA") };
            // DetectInterrogators edits the list in place: the void hasA prototype, whose name
            // starts with has, gets bool as its return type.
            utils.DetectInterrogators(interrogators);
            Assert.Equal("bool", interrogators[0].ReturnFullType);

            // Each candidate breaks one rule: Speed_get and Power_set name different properties,
            // and Mode_get returns mode_t while Mode_set takes int, so no pair forms.
            List<Function> functions = new List<Function>
            {
                new FunctionPrototype("int", "Speed_get"),
                new FunctionPrototype("void", "Power_set", new[] { new FunctionParameter("int", "value") }),
                new FunctionPrototype("mode_t", "Mode_get"),
                new FunctionPrototype("void", "Mode_set", new[] { new FunctionParameter("int", "value") }),
            };

            Assert.Empty(utils.FindGetterSetterPairs(functions));
            Assert.Null(GetterSetterPair.CreatePair(GetterMeta.Match(functions[0]), SetterMeta.Match(functions[1])));
        }

        [Fact]
        public void IgnoreFilterRemovesMatchesAndEverythingUsingAnIgnoredType()
        {
            LogicalCHeader h = create_parser().ParseHeaderFileContents(Header);

            // The three ignore forms are a category with a key, a bare glob over names, and a
            // whole category (.vars takes motor_count).
            List<CEntityBase> ignored = new LogicalCFilter().ApplyIgnoreFilter(h, new[] { ".typedefs:mode_t", "*_Start", ".vars" });

            Assert.Equal(new[] { "mode_t", "Motor_Start", "motor_count" }, names(ignored));
            Assert.Empty(h.DeclaredTypes);
            Assert.Empty(h.ExternedVariables);
            // Motor_SetMode is also dropped because it takes the ignored mode_t, yet it does not
            // appear in the returned list.
            Assert.Empty(h.Services);
            Assert.Equal(new[] { "Motor_Temperature", "Speed_get", "Speed_set" }, names(h.AllFunctions));

            const string types = "typedef int a_t;\ntypedef int b_t;\n";
            Assert.Equal(new[] { "a_t", "b_t" }, names(new LogicalCFilter().ApplyIgnoreFilter(create_parser().ParseHeaderFileContents(types), new[] { ".typedefs:a_t", ".typedefs:b_t" })));
            Assert.Equal(new[] { "a_t", "b_t" }, names(new LogicalCFilter().ApplyIgnoreFilter(create_parser().ParseHeaderFileContents(types), new[] { ".typedefs" })));
        }

        [Fact]
        public void OnlyFilterKeepsKeyedAndGlobbedEntities()
        {
            LogicalCHeader h = create_parser().ParseHeaderFileContents(Header);

            // Keys match in any case ("speed_set" keeps Speed_set), and keeping one half of a pair
            // keeps the whole pair. "Motor_St*" misses Motor_SetMode, and the duplicate match from
            // "*_Start" still gives one Motor_Start.
            new LogicalCFilter().ApplyOnlyFilter(h, new[] { ".services:Motor_St*", "speed_set", "*_Start" });

            Assert.Equal(new[] { "Motor_Start" }, names(h.Services));
            Assert.Equal("Speed", Assert.Single(h.GetterSetterPairs).Name);
            Assert.Empty(h.ReturningFunctions);
            Assert.Empty(h.DeclaredConstants);
            Assert.Equal(new[] { "Motor_Start", "Speed_get", "Speed_set" }, names(h.AllFunctions));
        }

        [Fact]
        public void AllFiltersApplyIgnoreThenOnly()
        {
            LogicalCHeader h = create_parser().ParseHeaderFileContents(Header);

            // The ignore pass empties the pairs, then keeping only .functions drops the typedef
            // too. Motor_SetMode survives because the only pass removed mode_t, so it was never
            // ignored.
            new LogicalCFilter().ApplyAllFilters(h, new[] { ".getter_setters" }, new[] { ".functions" });

            Assert.Empty(h.GetterSetterPairs);
            Assert.Empty(h.DeclaredTypes);
            Assert.Equal(new[] { "Motor_Start", "Motor_SetMode", "Motor_Temperature" }, names(h.AllFunctions));
        }

        [Fact]
        public void CodeIsRendered()
        {
            CFileParser c_parser = new CFileParser(new OptionParser());
            CodeRenderer renderer = new CodeRenderer();
            // Both renderer links are static, so they are set before any returner renders, and
            // ReturnerFunctionPrototype's link is cleared again afterwards.
            CodeRenderer.CFileParser = c_parser;
            ReturnerFunctionPrototype.CodeRenderer = renderer;
            FunctionPrototype read = c_parser.ParseFunctionPrototypes("extern char *Buffer_Read(int count);")[0];
            ReturnerFunctionPrototype returner = new ReturnerFunctionPrototype(read);
            Assert.True(returner.IsExterned && new FunctionPrototype((Function)read).IsExterned);

            // Widths are fixed. The type column, extern prefix included, pads to 16 characters
            // ("extern char*" plus four spaces). The name column pads to 31 (Buffer_Read is 11
            // characters, plus 20 spaces).
            Assert.Equal("extern char*    Buffer_Read                    (int count)", renderer.CreateFunctionDeclaration(read, true));
            // The body reads a variable named after the function with _var appended, and the
            // Returns function stores its value into that variable.
            Assert.Equal("char*           Buffer_Read                    (int count) { return Buffer_Read_var; }", returner.CreateDeclaration());
            Assert.Equal("void            Buffer_Read_Returns            (char* value) { Buffer_Read_var = value; }", returner.CreateReturnsFunctionDeclaration());
            Assert.Equal("int             total", renderer.CreateVariableDeclaration(new Variable("int", "total")));
            Assert.Equal("int total;", new Variable("int", "total").GenerateInstantiationCode(0));

            ReturnerFunctionPrototype.CodeRenderer = null;
            ReturnerFunctionDeclaration.CodeRenderer = renderer;
            ReturnerFunctionDeclaration declaration = new ReturnerFunctionDeclaration(new FunctionDeclaration(read), new Variable("char*", "buffer"), "return buffer;");
            Assert.Equal("char*           Buffer_Read                    (int count) { return buffer; }", declaration.CreateDeclaration());
            Assert.Equal(new ReturnerFunctionDeclaration(new FunctionDeclaration(read)), new ReturnerFunctionDeclaration(new FunctionDeclaration(read)));

            List<Variable> vars = new List<Variable> { new Variable("char", "name[]"), new Variable("char", "id[4]") };
            // An unsized name[] becomes a pointer, while id[4] keeps its size and stays an array.
            renderer.TransposeEmptyArrayVariables(vars);
            Assert.True(vars[0].isPointer && !vars[0].isArray);
            Assert.True(vars[1].isArray);

            string source = "int a;\nvoid Motor_Start(int power)\n{\n}\n";
            // Service text is blanked rather than cut: "void Motor_Start(int power)" is 27
            // characters and becomes 27 spaces, each brace becomes one space, and newlines stay,
            // so later code keeps its line positions.
            Assert.Equal("int a;\n" + new string(' ', 27) + "\n \n \n",
                renderer.RenderLogicalSource(source, create_parser().ParseSourceFileContents(source).Services));
        }
    }
}
