/*
 * Runs the Unity runner generator as a real Ruby process through RubyScriptRunner over
 * ProcessWrap. Inputs and outputs go into TempFolder directories, which are deleted when each test
 * ends.
 */
using System.IO;
using BelreNor.RubyRunner;
using SystemWrapper.Diagnostics;
using Xunit;

namespace BelreNor.Tests
{
    public class UnityRunnerGeneratorTests
    {
        /// <summary>
        /// The script is found from the test output directory, five levels up and then into stubs,
        /// so it depends on the build layout.
        /// </summary>
        static readonly string Generator = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../../../stubs/unity/generate_test_runner.rb"));

        static UnityRunnerGenerator create_generator()
        {
            return new UnityRunnerGenerator(new RubyScriptRunner(new ProcessWrap()));
        }

        [Fact]
        public void RunnerIncludesTheHeadersAndRunsEachTest()
        {
            using (TempFolder folder = new TempFolder())
            {
                string test_file = folder.Write("test_motor.c", "#include \"unity.h\"\nvoid setUp(void) {}\nvoid test_Start(void)\n{\n}\nvoid test_Stop( void )\n{\n}\n");
                string runner_file = Path.Combine(folder.Root, "test_motor_runner.c");

                create_generator().GenerateRunner(test_file, Generator, runner_file, new[] { "cexception" }, new[] { "motor.h" });

                string runner = File.ReadAllText(runner_file);
                Assert.Contains("#include \"unity.h\"\n#include \"motor.h\"\n", runner);
                // Tests run in file order, the spaced "( void )" signature is still found, and
                // setUp never appears in the runner.
                Assert.Contains("RUN_TEST(test_Start);\n  RUN_TEST(test_Stop);", runner);
                Assert.DoesNotContain("setUp", runner);
            }
        }

        [Fact]
        public void ScriptOutputLargerThanThePipeIsGathered()
        {
            using (TempFolder folder = new TempFolder())
            {
                RubyScriptRunner runner = new RubyScriptRunner(new ProcessWrap());

                // 200000 characters exceed what the pipe holds at once; the assertion shows none
                // of the output is lost.
                runner.Run(folder.Write("loud.rb", "print 'x' * 200000"), string.Empty, 10000);

                Assert.Equal(200000, runner.StandardOutContentsGatheredFromScript.Length);
            }
        }

        [Fact]
        public void MissingTestFileRaisesArtifactGenerationException()
        {
            using (TempFolder folder = new TempFolder())
            {
                // A missing test file raises ArtifactGenerationException, and its message names
                // the file.
                ArtifactGenerationException e = Assert.Throws<ArtifactGenerationException>(() =>
                    create_generator().GenerateRunner(Path.Combine(folder.Root, "missing.c"), Generator, Path.Combine(folder.Root, "runner.c"), new string[0]));

                Assert.Contains("missing.c", e.Message);
            }
        }
    }
}
