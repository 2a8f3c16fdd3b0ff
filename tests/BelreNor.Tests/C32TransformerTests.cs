/*
 * Checks how C32Transformer sorts compiler and linker output into errors, warnings and notes, and
 * how it reads memory use from a size report. Each test builds its own transformer. The first test
 * also shows that a second ParseOutput call on the same transformer replaces its earlier results
 * instead of adding to them.
 */
using System;
using System.Linq;
using BelreNor.Transformers;
using Xunit;

namespace BelreNor.Tests
{
    public class C32TransformerTests
    {
        /// <summary>
        /// The sample covers a gcc error with an indented follow-on line, a note, a path with a
        /// drive colon, linker lines with a line number only or no position at all, a warning with
        /// an empty location, and a line that starts with the tool's own name.
        /// </summary>
        static readonly string[] Output =
        {
            "main.c:10:5: warning: unused variable 'x'",
            "main.c:12:1: error: expected ';' before '}' token",
            "   and more detail",
            "main.c:3:2: note: declared here",
            "C:/proj/io.c:7:2: error: boom",
            "io.o:9: undefined reference to 'f'",
            "C:/proj/io.o: undefined reference to 'g'",
            ":::warning: Optimization level (-O2) ignored due to an invalid license",
            "pic32-gcc.exe: cannot open file",
        };

        [Fact]
        public void ErrorsWarningsAndNotesAreTranscribed()
        {
            C32Transformer transformer = new C32Transformer();

            // Compare this call with the one in the next test: here the second argument is false
            // and the last is true, so errors stay errors and the license warning is kept.
            transformer.ParseOutput(Output, false, 1, true);

            Assert.Equal(new[] { "main.c:12:1 expected ';' before '}' token" + Environment.NewLine + "and more detail", "C:/proj/io.c:7:2 boom", "io.o:9:1 undefined reference to 'f'" + Environment.NewLine + "C:/proj/io.o: undefined reference to 'g'", "pic32-gcc.exe:1:1 cannot open file" },
                transformer.Errors.Select(t => t.Filename + ":" + t.LineNumber + ":" + t.ColumnNumber + " " + t.Message));
            Assert.Equal(new[] { "unused variable 'x'", "Optimization level (-O2) ignored due to an invalid license" }, transformer.Warnings.Select(t => t.Message));
            Assert.Equal("declared here", Assert.Single(transformer.Messages).Message);

            // After this second call only these two lines count. The indented copy gives the same
            // message, so Distinct leaves exactly one warning.
            transformer.ParseOutput(new[] { ":::warning: indented", "  :::warning: indented" }, false, 1, true);
            Assert.Equal("indented", Assert.Single(transformer.Warnings.Distinct()).Message);
        }

        [Fact]
        public void ErrorsBecomeWarningsOnSuccessAndLicenceWarningsCanBeDropped()
        {
            C32Transformer transformer = new C32Transformer();

            transformer.ParseOutput(Output, true, 0, false);

            Assert.Empty(transformer.Errors);
            // 5 = the 4 errors from the first test turned into warnings, plus "unused variable
            // 'x'". The license warning is dropped.
            Assert.Equal(5, transformer.Warnings.Length);
            Assert.DoesNotContain(transformer.Warnings, t => t.Message.Contains("license"));
            // The three-argument overload rejects null output with ArgumentException.
            Assert.Throws<ArgumentException>(() => transformer.ParseOutput(null, 0, false));
        }

        [Fact]
        public void MemoryConsumptionIsRead()
        {
            C32Transformer transformer = new C32Transformer();

            // Each line gives used and total memory in hex, each followed by its decimal value in
            // parentheses, and then a rounded percentage.
            ToolMemoryConsumptionInfo info = transformer.ParseMemoryConsumptionInformation(new[]
            {
                "Total Program Memory used  :    0x1a2b  (6699)  0x8000 (32768)  20%",
                "Total Data Memory used     :    0x100  (256)  0x2000 (8192)  3%",
            });

            Assert.Equal(new[] { 0x1a2b, 0x8000, 0x100, 0x2000 }, new[] { info.ProgramMemoryConsumed, info.ProgramMemoryTotal, info.DataMemoryConsumed, info.DataMemoryTotal });
            // 256 / 8192 * 100 = 3.125. The percentage is computed from the parsed numbers, not
            // taken from the printed "3%".
            Assert.Equal(3.125f, info.DataMemoryPercentConsumed);
            // A line without the percentage column is expected to fail with FormatException.
            Assert.Throws<FormatException>(() => transformer.ParseMemoryConsumptionInformation(new[] { "Total Program Memory used : 0x1 (1) 0x2 (2)" }));
        }
    }
}
