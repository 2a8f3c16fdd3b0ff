/*
 * Runs CFileParser over short C snippets in three groups. The first covers include lists and the
 * options written in comments beside them. The second covers prototypes, macros, extern variables,
 * typedefs and function bodies. The third covers stripping comments, reading "!~" executable
 * blocks, unwrapping extern "C" guards and blanking text. Several checks feed one method's result
 * into another, such as the include list into FilterHeaderFiles or parsed constants into
 * BlankEntitiesFromSourceCode.
 */
using System.Collections.Generic;
using System.Linq;
using BelreNor.Code.Types;
using BelreNor.Parsers;
using Xunit;

namespace BelreNor.Tests
{
    public class CFileParserTests
    {
        /// <summary>
        /// xUnit creates a new test class instance for each test, so every test gets a fresh
        /// parser.
        /// </summary>
        readonly CFileParser _parser = new CFileParser(new OptionParser());

        [Fact]
        public void IncludesAreListedWithTheirMetadataAndFilteredByPattern()
        {
            string source = "#include <stdio.h>\n#include \"mock_motor.h\" // --returns=int;\n#include \"table.inc\"\n#include \"sub/mock_io.h\" /* --ignore */\n";

            List<string> includes = _parser.GetIncludedFileList(source);
            Assert.Equal(new[] { "stdio.h", "mock_motor.h", "table.inc", "sub/mock_io.h" }, includes);
            // Only "table.inc" is dropped. The next check shows that "motor.hw.h" still counts as
            // a header, so only the final extension is tested.
            Assert.Equal(new[] { "stdio.h", "mock_motor.h", "sub/mock_io.h" }, _parser.FilterHeaderFiles(includes));
            Assert.Equal(new[] { "motor.hw.h" }, _parser.FilterHeaderFiles(new List<string> { "motor.hw.h" }));

            IncludedFile[] files = _parser.GetIncludedFileListWithMetadata(source);
            // Metadata is the comment text without its markers. Its options are then parsed, which
            // gives the single key "returns".
            Assert.Equal("--returns=int;", files[1].Metadata);
            Assert.Equal("returns", Assert.Single(files[1].Options).Key);
            // Parsing again and taking the Union adds nothing, so an IncludedFile equals another
            // with the same content.
            Assert.Equal(files, files.Union(_parser.GetIncludedFileListWithMetadata(source)));
            Assert.Equal("a.h", Assert.Single(_parser.GetIncludedFileListWithMetadata("#include \"a.h\" /* never closed\nint x;\n")).Name);

            IncludedFile[] raw;
            // "mock_" is stripped from the file part only, so "sub/mock_io.h" becomes "sub/io.h".
            // The raw output keeps the original entries.
            IncludedFile[] mocks = _parser.FindFilesFromIncludedFileList(files, "mock_", out raw);
            Assert.Equal(new[] { "motor.h", "sub/io.h" }, mocks.Select(f => f.Name));
            Assert.Equal(new[] { "mock_motor.h", "sub/mock_io.h" }, raw.Select(f => f.Name));

            // The match ignores case, so "MOCK_" removes both mock headers. "table.inc" is removed
            // too, leaving only "stdio.h".
            List<IncludedFile> kept = _parser.FilterFilesFromIncludedFileList(files.ToList(), new List<string> { "MOCK_" });
            Assert.Equal(new[] { "stdio.h" }, kept.Select(f => f.Name));

            // There is one entry for each include: an empty string when there is no metadata,
            // otherwise "#" + name + " " + metadata with the comment markers removed.
            Assert.Equal(new[] { "", "#mock_motor.h --returns=int;", "", "#sub/mock_io.h --ignore" }, _parser.GetEmbeddedConfigMetadata(files));
        }

        [Fact]
        public void DeclarationsAreParsed()
        {
            // The function typedef and the array variable must not be reported as prototypes.
            List<FunctionPrototype> prototypes = _parser.ParseFunctionPrototypes(
                "extern int Read(const char *name, int count);\nvoid Stop(void);\ntypedef int handler(void);\nint table[4];\n");
            // ToString normalizes the text: the "*" moves to the type, a space goes before "(",
            // and "extern" is dropped but still recorded in IsExterned.
            Assert.Equal(new[] { "int Read (const char* name, int count);", "void Stop (void);" }, prototypes.Select(p => p.ToString()));
            Assert.True(prototypes[0].IsExterned);

            List<FunctionPrototype> macros = _parser.ParseMacroFunctionPrototypes(
                "#define SQUARE(x) ((x)*(x))\n#define /* int */ ADD(/* int */ a, /* int */ b) ((a)+(b))\n");
            Assert.Equal(new[] { "void SQUARE (void);", "int ADD (int a, int b);" }, macros.Select(p => p.ToString()));

            // The include guard _IO_H_ and the function-like SUM are excluded. FLAG has no value
            // and is marked IsFlag.
            List<MacroConstant> constants = _parser.ParseMacroConstants("#ifndef _IO_H_\n#define _IO_H_\n#define LIMIT 10\n#define FLAG\n#define SUM(a) (a)\n#endif\n");
            Assert.Equal(new[] { "LIMIT", "FLAG" }, constants.Select(c => c.Name));
            Assert.Equal("10", constants[0].Value);
            Assert.True(constants[1].IsFlag);

            // "int local;" has no extern and is skipped. "extern int a, b;" gives two variables.
            List<Variable> variables = _parser.ParseExternedVariableDeclarations("extern const int *ptr;\nextern char buf[16];\nextern int a, b;\nint local;\n");
            Assert.Equal(new[] { "ptr", "buf", "a", "b" }, variables.Select(v => v.Name));
            Assert.Equal("const int*", variables[0].TypeWithQualifiersAndPointers);
            Assert.Equal(16, variables[1].ArrayLength);
            // With 1, "const" is in neither result. GetWords splits on non-word characters, so "x"
            // loses its ";". GetWordsBySpace splits on spaces only, so it keeps "x;".
            Assert.Equal(new[] { "int", "x" }, Helpers.GetWords("const int x;", 1));
            Assert.Equal(new[] { "int", "x;" }, Helpers.GetWordsBySpace("const int x;", 1));

            string blanked;
            // blanked receives the source with each typedef removed. The EndsWith check below
            // shows that the final ";" and the code after it survive.
            List<Typedef> typedefs = _parser.ParseTypedefs("typedef struct {\n int a;\n} point_t;\ntypedef int id_t;\nint x;\n", out blanked);
            Assert.Equal(new[] { "point_t", "id_t" }, typedefs.Select(t => t.Name));
            Assert.True(typedefs[0].IsComplex);
            Assert.True(new CEnum().IsComplex);
            // A new FunctionPrototype has an empty ParamTypes, not null.
            Assert.Empty(new FunctionPrototype().ParamTypes);
            Assert.DoesNotContain("typedef", blanked);
            Assert.EndsWith(";\nint x;\n", blanked);
            // A typedef with no trailing newline is still found.
            Assert.Equal("id_t", Assert.Single(_parser.ParseTypedefs("typedef int id_t;", out blanked)).Name);

            string source = "int Twice(int v)\n{\n    return 2 * v;\n}\n#define HALF(v) ((v)/2)\nvoid Reset(void) { if (1) { } }\n";
            // This older method finds only Twice, whose braces sit on their own lines. Its RawBody
            // is the text between the braces. The one-line Reset with nested braces is not found.
            Assert.Equal("\n    return 2 * v;\n", Assert.Single(_parser.ParseFunctionDeclarations(source)).RawBody);
            // The second method finds both functions and ignores the HALF macro. For Reset,
            // RawBody holds the whole definition, signature included.
            List<FunctionDeclaration> declarations = _parser.ParseFunctionDeclarations2(source);
            Assert.Equal(new[] { "Twice", "Reset" }, declarations.Select(d => d.Name));
            Assert.Equal("void Reset(void) { if (1) { } }", declarations[1].RawBody);
            // A prototype ending in ";" is not taken as a definition, so Twice still comes first.
            Assert.Equal(new[] { "Twice" }, _parser.ParseFunctionDeclarations2("int Half(int v);\n" + source).Take(1).Select(d => d.Name));
            // A function-pointer parameter survives into ToString.
            Assert.Contains("(*done)", _parser.ParseFunctionDeclarations2("void Run(void (*done)(int))\n{\n}\n")[0].ToString());
        }

        [Fact]
        public void CommentsAndBlocksAreStrippedOrRead()
        {
            string source = "int a; // one\n/* two\n three */ int b;\n//!~ feature --imports=x\n/*!~ build\n do it\n*/\n";

            // Single-line comments become spaces of the same length, so offsets are kept. "//!~
            // feature --imports=x" is 24 characters, giving 24 spaces. Multi-line comments are
            // untouched.
            Assert.Equal("int a;       \n/* two\n three */ int b;\n" + new string(' ', 24) + "\n/*!~ build\n do it\n*/\n", _parser.RemoveAllSingleLineComments(source));
            // A "//" inside a block comment or a string is not a comment start, and the char
            // literal '/' does not confuse the scan.
            Assert.Equal("/* http://x */ char *u = \"a//b\", c = '/';     ", _parser.RemoveAllSingleLineComments("/* http://x */ char *u = \"a//b\", c = '/'; // c"));
            Assert.StartsWith("int a; // one\n      \n          int b;\n", _parser.RemoveAllMultilineComments(source));
            Assert.Equal(new[] { " one", "!~ feature --imports=x" }, _parser.GetSingleLineCommentedBlocks(source));
            Assert.Equal(new[] { " two\n three ", "!~ build\n do it\n" }, _parser.GetMultilineCommentedBlocks(source));

            // Executable blocks are comments that start with "!~". Block drops the marker, and
            // IsMultiline records which comment style held the block.
            List<ExecutableBlock> blocks = _parser.ParseExecutableBlocks(source, "f.c");
            Assert.Equal(new[] { " feature --imports=x", " build\n do it\n" }, blocks.Select(b => b.Block));
            Assert.Equal(new[] { false, true }, blocks.Select(b => b.IsMultiline));
            Assert.Equal(" build\n do it\n", Assert.Single(_parser.ParseMultilineExecutableBlocks(source)).Block);
            Assert.Single(_parser.ParseSingleLineExecutableBlocks(source));

            int count;
            // count grows by 2 for each guarded extern "C" block: 2 here and 4 for two blocks
            // below. The returned text keeps only the declaration.
            string unwrapped = _parser.RemoveAllExternCBlocks("#ifdef __cplusplus\nextern \"C\" {\n#endif\nvoid f(void);\n#ifdef __cplusplus\n}\n#endif\n", out count);
            Assert.Equal(2, count);
            Assert.Equal("void f(void);", unwrapped.Trim());
            _parser.RemoveAllExternCBlocks(string.Concat(Enumerable.Repeat("#ifdef __cplusplus\nextern \"C\" {\n#endif\nvoid f(void);\n#ifdef __cplusplus\n}\n#endif\n", 2)), out count);
            Assert.Equal(4, count);

            // A "#if" continued with a backslash is blanked across both lines: "#if A\" becomes 6
            // spaces and " 1" becomes 2. A "#" inside a comment after code is left alone.
            Assert.Equal("      \n  \nint x; // #not\n", _parser.BlankAllPreProcessorStatements("#if A\\\n 1\nint x; // #not\n"));

            List<MacroConstant> constants = _parser.ParseMacroConstants("int y;\n#define LIMIT 10\nint z;\n");
            // "#define LIMIT 10" is 16 characters, so it becomes 16 spaces and the lines around it
            // stay the same.
            Assert.Equal("int y;\n" + new string(' ', 16) + "\nint z;\n", _parser.BlankEntitiesFromSourceCode(constants, "int y;\n#define LIMIT 10\nint z;\n"));
            // For a function-like macro only "#define NEG(x)" (14 characters) is blanked, and the
            // body "-(x)" remains.
            Assert.Equal(new string(' ', 14) + "-(x)\n", _parser.BlankEntitiesFromSourceCode(_parser.ParseMacroFunctionPrototypes("#define NEG(x)-(x)\n"), "#define NEG(x)-(x)\n"));
        }
    }
}
