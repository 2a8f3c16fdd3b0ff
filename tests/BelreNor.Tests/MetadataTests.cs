/*
 * Feeds literal strings to the metadata parsers and checks the structures, normal forms and
 * exceptions they produce. The inputs are flavour blocks and their MSBuild rendering,
 * pass/fail/timeout expectations taken from test names and messages, command-line style options
 * and switches, and per-header option lines.
 */
using System;
using System.Collections.Generic;
using BelreNor.Code.Types;
using BelreNor.Flavours;
using BelreNor.Parsers;
using BelreNor.Utils;
using Xunit;

namespace BelreNor.Tests
{
    public class MetadataTests
    {
        static string[] flavours(string block)
        {
            // Wraps the lines in the opening and closing markers of a flavours block, so each test
            // supplies only the block body.
            return new TestFlavours(new MetaScriptParser()).GetEncodedFlavours(new[] { "{!@#$Flavours\n" + block + "$#@!}" });
        }

        [Fact]
        public void FlavoursBecomeMSBuildItems()
        {
            string[] found = flavours("#fast\n\tSPEED = 10\nTURBO\n#slow\nSPEED=1\n");

            // Whitespace is removed from directives, so the tab-indented "SPEED = 10" becomes
            // "SPEED=10", and each flavour string starts with its #name line.
            Assert.Equal(new[] { "#fast\nSPEED=10\nTURBO\n", "#slow\nSPEED=1\n" }, found);
            // '=' is escaped as %3D and a flavour's directives are joined with ';'; with no
            // flavours at all, not even FlavourCount is emitted.
            Assert.Equal(new[]
            {
                "  <ItemGroup>",
                "    <Flavours Include=\"fast\">", "      <Directives>SPEED%3D10;TURBO</Directives>", "    </Flavours>",
                "    <Flavours Include=\"slow\">", "      <Directives>SPEED%3D1</Directives>", "    </Flavours>",
                "  </ItemGroup>",
                "  <PropertyGroup>", "    <FlavourCount>2</FlavourCount>", "  </PropertyGroup>",
            }, TestFlavoursFormatter.FormatToMSBuildProperties(found));
            Assert.Empty(TestFlavoursFormatter.FormatToMSBuildProperties(new string[0]));
        }

        [Fact]
        public void BadFlavourNamesAndDirectivesRaise()
        {
            // A name must open its line with one '#'. A directive may hold at most one '=', must
            // not contain '-' and must not start with a digit.
            Assert.Throws<MetaDataException>(() => flavours("x#fast\nA\n"));
            Assert.Throws<MetaDataException>(() => flavours("#fa#st\nA\n"));
            Assert.Throws<MetaDataException>(() => flavours("#fast\nA=1=2\n"));
            Assert.Throws<MetaDataException>(() => flavours("#fast\nA-B\n"));
            Assert.Throws<MetaDataException>(() => flavours("#fast\n1A\n"));
            Assert.Throws<FormatException>(() => TestFlavoursFormatter.FormatToMSBuildProperties(new[] { "fast\nA" }));
        }

        [Fact]
        public void ExpectationsComeFromTestNamesAndMessages()
        {
            ExpectationsParser parser = new ExpectationsParser(new CFileParser(new OptionParser()), new OptionParser());

            // The _SHOULD_ suffix sets the result, even with text after it as in test_c. A name
            // without a suffix passes, and helper is skipped because it lacks the test_ prefix. A
            // message comes from TEST_FAIL_MESSAGE or a --message comment, but a passing test
            // keeps none.
            TestCaseExpectation[] expectations = parser.ParseExpectations(
                "void test_a_SHOULD_PASS(void)\n{\n    TEST_FAIL_MESSAGE(\"ignored\");\n}\n" +
                "void test_b_SHOULD_FAIL(void)\n{\n    // --message=\"boom\"\n}\n" +
                "void test_c_SHOULD_TIMEOUT_forever(void)\n{\n    TEST_FAIL_MESSAGE(\"late\");\n}\n" +
                "void test_d(void)\n{\n}\nvoid helper(void)\n{\n}\n", "test_");

            Assert.Equal(new[]
            {
                new TestCaseExpectation("test_a_SHOULD_PASS", TestCaseResult.PASS),
                new TestCaseExpectation("test_b_SHOULD_FAIL", TestCaseResult.FAIL, "boom"),
                new TestCaseExpectation("test_c_SHOULD_TIMEOUT_forever", TestCaseResult.TIMED_OUT, "late"),
                new TestCaseExpectation("test_d", TestCaseResult.PASS),
            }, expectations);

            // The form is name:RESULT:message; results match in any case, "timeout" maps to
            // TIMED_OUT, and an entry without a colon is dropped.
            Assert.Equal(new[]
            {
                new TestCaseExpectation("t1", TestCaseResult.FAIL, "msg"),
                new TestCaseExpectation("t2", TestCaseResult.PASS),
                new TestCaseExpectation("t3", TestCaseResult.TIMED_OUT),
            }, TestCaseExpectation.FromStringArray(new[] { "t1:FAIL:msg", "t2:pass", "t3:timeout", "broken" }));
            Assert.Null(TestCaseExpectation.FromString("broken"));
            // Only the first two colons split the entry, so the message may hold more, and
            // ToString writes the result in upper case.
            Assert.Equal("t4:FAIL:at a:b", TestCaseExpectation.FromString("t4:fail:at a:b").ToString());
            Assert.Single(new HashSet<TestCaseExpectation> { TestCaseExpectation.FromString("t5:pass"), TestCaseExpectation.FromString("t5:pass") });
        }

        [Fact]
        public void OptionsAreParsedAndLookedUp()
        {
            OptionParser parser = new OptionParser();

            // With true, the leading word "mock" is not returned as an option. Spaces around '='
            // and ';' are trimmed, and KeyValuePair keeps the raw text with its second '='.
            Option[] options = parser.ParseOptions("mock --Returns = int ; char --flag --path=a=b;", true);
            Assert.Equal(new[] { "int", "char" }, options[0].Values);
            Assert.True(options[1].IsFlag);
            Assert.Equal("--path=a=b;", options[2].KeyValuePair);
            Assert.Throws<ParserException>(() => parser.ParseOptions("--key= "));
            Assert.Single(new HashSet<Option>(parser.ParseOptions("--key=1 --KEY=1")));

            AllOptions all = parser.ParseAllOptions(new[] { "run --Key=a;b", "--flag" });
            string[] values;
            Assert.Equal("run", all.Arg0);
            Assert.Single(new HashSet<AllOptions> { all, parser.ParseAllOptions(new[] { "run --Key=a;b", "--flag" }) });
            Assert.True(all.TryGetValues("Key", out values));
            Assert.Equal(new[] { "a", "b" }, values);
            Assert.Equal("Key", all.FindOption("key").Key);
            Assert.Null(all.FindOption("key", true));
            Assert.False(all.TryGetValues(out values, "other", "missing"));
            Assert.Equal("flag", all[new[] { "missing", "flag" }].Key);
            all.AddOrReplace("flag", "on");
            Assert.Equal("on", all["flag"][0]);

            ExecutableBlock block = new ExecutableBlock(" build --fast\n --later=1\n", true);
            // The argument caps how many lines are parsed: 1 reads only the build line, while -1
            // or any count above two reads both.
            Assert.Equal(1, block.AttemptToParseAllOptions(1).Count);
            Assert.Equal(2, block.AttemptToParseAllOptions(-1).Count);
            Assert.Equal(2, block.AttemptToParseAllOptions(5).Count);
            Assert.Equal("build", new ExecutableBlock(" build --fast --later=1", false).AttemptToParseAllOptions(1).Arg0);

            // The header name is matched in any case against each #name prefix and the rest of
            // that line is returned. No match gives an empty string, and a line without '#'
            // throws.
            Assert.Equal("--mock=yes", MetadataParser.ParseFromString("Motor.h", new[] { "#io.h --mock=no", "#motor.h --mock=yes" }));
            Assert.Equal(string.Empty, MetadataParser.ParseFromString("x.h", new[] { "#io.h --mock=no" }));
            Assert.Throws<FormatException>(() => MetadataParser.ParseFromString("x.h", new[] { "no options" }));
        }

        [Fact]
        public void SwitchesAreDiscovered()
        {
            // Keys and values are lower-cased unless false is passed. ';' splits values, and a
            // repeated key appends, so target gets x after pic32 and sim. A bare switch maps to
            // one empty string, and the first plain word goes under arg0.
            Dictionary<string, string[]> switches = new Switches().DiscoverSwitches(new[] { "build", "--Target=PIC32;Sim", "--verbose", "--target=X" });

            Assert.Equal(new[] { "build" }, switches["arg0"]);
            Assert.Equal(new[] { "pic32", "sim", "x" }, switches["target"]);
            Assert.Equal(new[] { "" }, switches["verbose"]);
            Assert.Equal(new[] { "PIC32", "Sim" }, new Switches().DiscoverSwitches(new[] { "--target=PIC32;Sim" }, false)["target"]);
            Assert.Empty(new Switches().DiscoverSwitches(new string[0]));
            Assert.Throws<ArgumentException>(() => new Switches().DiscoverSwitches(new[] { "--a=1=2" }));
        }
    }
}
