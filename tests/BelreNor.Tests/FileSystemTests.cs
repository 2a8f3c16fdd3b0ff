/*
 * Checks the file-system helpers against a temporary folder. Path and file globbing cover
 * wildcards, exclusions and case. The remaining tests cover path conversion, test-file discovery,
 * PathRepo validation and source lists, include-to-source linking with its MSBuild formatting, GCC
 * and xC8 dependency-file freshness checks, and project-file writing with value equality on
 * ProjectInfo and TargetInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelreNor.Parsers;
using BelreNor.TestFixtures;
using BelreNor.Transformers;
using BelreNor.Utils;
using SystemWrapper.IO;
using Xunit;

namespace BelreNor.Tests
{
    public class FileSystemTests
    {
        [Fact]
        public void FilesAndPathsAreGlobbedAndTestsFound()
        {
            using (TempFolder folder = new TempFolder())
            {
                string r = folder.Root;
                folder.Write("lib/net/net.c", "");
                folder.Write("lib/io/io.c", "");
                folder.Write("lib/net.v2/net.c", "");
                folder.Write("tests/test_a.c", "");
                folder.Write("tests/test_b.c", "");
                folder.Write("tests/helper.c", "");
                folder.Write("tests/test_c.h", "");
                PathGlobber globber = new PathGlobber(new DirectoryWrap());

                // A glob result includes the folder it starts from ("lib") as well as each
                // matching child.
                Assert.Equal(new[] { r + "/lib", r + "/lib/io", r + "/lib/net", r + "/lib/net.v2" }, globber.ResolvePaths(new[] { "lib/*" }, r).OrderBy(p => p));
                // "*" gives the root and its top-level folders. "-lib" removes lib and its
                // subfolders, which leaves the root and tests.
                Assert.Equal(new[] { r, r + "/tests" }, globber.ResolvePaths(new[] { "*", "-lib" }, r).OrderBy(p => p));
                Assert.Equal(new[] { r + "/lib", r + "/lib/net", r + "/lib/net.v2" }, globber.ResolvePaths(new[] { "lib/n*" }, r).OrderBy(p => p));
                // The dot is matched literally, so "net.v*" does not match "net".
                Assert.Equal(new[] { r + "/lib", r + "/lib/net.v2" }, globber.ResolvePaths(new[] { "lib/net.v*" }, r).OrderBy(p => p));
                Assert.Equal(new[] { r + "/lib", r + "/lib/net.v2" }, globber.ResolvePaths(new[] { "lib/*.v*" }, r).OrderBy(p => p));
                Assert.Equal(new[] { r, r + "/lib", r + "/lib/io", r + "/lib/net", r + "/lib/net.v2", r + "/tests" }, globber.ResolvePaths(new[] { "*/*" }, r).OrderBy(p => p));
                // A path without a glob is joined with Path.Combine, which uses the platform's
                // separator.
                Assert.Equal(new[] { Path.Combine(r, "tests") }, globber.ResolvePaths(new[] { "tests" }, r));
                // Three wildcard levels are expected to be rejected with ArgumentException.
                Assert.Throws<ArgumentException>(() => globber.ResolvePaths(new[] { "*/*/*" }, r));
                // A leading "-" counts as a glob just as "*" does.
                Assert.True(globber.ContainsGlob("-tests") && globber.ContainsGlob("lib/*") && !globber.ContainsGlob("tests"));

                string[] files = { r + "/a/x.c", r + "/a/y.h", r + "/b/x.C" };
                // The extension match ignores case, so "x.C" is picked up.
                Assert.Equal(new[] { r + "/a/x.c", r + "/b/x.C" }, new FileGlobber().ResolveFiles(files, "*.c", r));
                // With no wildcard and the default "containing" match, "lib_io" matches a path
                // that contains it.
                Assert.Equal(new[] { "lib/io/lib_io.c" }, new FileGlobber().ResolveFiles(new[] { "lib/io/lib_io.c" }, "lib_io", "lib"));
                // With false, "speed*" matches by prefix regardless of case, so "Motor_Speed"
                // fails. Without a wildcard the next call needs an exact match.
                Assert.Equal(new[] { "Speed", "Speedy" }, new FileGlobber().ResolveFiles(new[] { "Speed", "Speedy", "Motor_Speed" }, "speed*", string.Empty, false));
                Assert.Equal(new[] { "Speed" }, new FileGlobber().ResolveFiles(new[] { "Speed", "Speedy" }, "speed", string.Empty, false));
                Assert.Equal(new[] { "motor_io.c" }, new FileGlobber().ResolveFiles(new[] { "motor_io.c", "motor_io.h" }, "mo*io.c", string.Empty));

                IEnumerable<string> converted;
                // Entries split on ";" and newlines become absolute paths, each followed by ";".
                // The repeated "tests" appears only once.
                Assert.Equal(r + "/tests;" + r + "/lib;", RelativeToAbsolutePathConverter.Convert("tests;\nlib;tests", r, out converted));
                // Only "test_" files ending in .c are returned, as paths relative to the root.
                // helper.c and test_c.h are left out.
                Assert.Equal(new[] { "tests/test_a.c", "tests/test_b.c" }, TestFinder.FindTestFiles("tests", r, "test_", false).OrderBy(f => f));
            }
        }

        [Fact]
        public void PathRepoChecksPathsAndListsSourceAndTestFiles()
        {
            using (TempFolder folder = new TempFolder())
            {
                folder.Write("src/motor/motor.c", "");
                folder.Write("src/motor/motor.h", "");
                PathRepo repo = new PathRepo(new DirectoryWrap());

                // The chained assignment sets all four paths to one existing folder, and each
                // setter checks its value, as the throws below show.
                repo.SourcePath = repo.TestFilePath = repo.UnityFrameworkPath = repo.OutputPath = folder.Root + "/src";
                repo.FindSourceFiles();
                // Only the .c file is listed. motor.h is not.
                Assert.Equal(new[] { folder.Root + "/src/motor/motor.c" }, repo.SourceFileList);

                Assert.Throws<ArgumentException>(() => repo.TestFilePath = folder.Root + "/missing");
                Assert.Throws<ArgumentException>(() => repo.OutputPath = null);
                folder.Write("empty/readme.txt", "");
                repo.TestFilePath = folder.Root + "/empty";
                // A test folder that exists but holds no test files makes FindTestFiles throw
                // FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => repo.FindTestFiles());
            }
        }

        [Fact]
        public void SourceLinksAreFoundAndFormatted()
        {
            using (TempFolder folder = new TempFolder())
            {
                string motor_c = folder.Write("src/motor.c", "");
                string motor_hw_c = folder.Write("src/motor.hw.c", "");
                SourceLinkFinder finder = new SourceLinkFinder(new FileWrap(), new CFileParser(new OptionParser()));

                List<string> not_found;
                // Each project header is matched to the .c file with the same base name across the
                // search folders, so "motor.hw.h" links to motor.hw.c. stdio.h is reported as not
                // found, and table.inc is not reported at all.
                List<string> links = finder.FindLinks("#include \"motor.h\"\n#include \"motor.hw.h\"\n#include <stdio.h>\n#include \"table.inc\"\n", new List<string> { folder.Root, folder.Root + "/src" }, out not_found);

                Assert.Equal(new[] { motor_c, motor_hw_c }, links);
                Assert.Equal(new[] { "stdio.h" }, not_found);
                // The doubled slashes in "//a//b.c" collapse to "/a/b.c", and the item name
                // becomes the element name.
                Assert.Equal(new[] { "<ItemGroup>", "  <Compile Include=\"/a/b.c\" />", "</ItemGroup>" }, SourceLinkFormatter.FormatToMSBuildProperties(new[] { "//a//b.c" }, "Compile"));
                // A blank item name is rejected.
                Assert.Throws<ArgumentException>(() => SourceLinkFormatter.FormatToMSBuildProperties(links.ToArray(), " "));
            }
        }

        [Fact]
        public void OutputIsUpToDateUntilADependencyIsNewerOrMissing()
        {
            using (TempFolder folder = new TempFolder())
            {
                string header = folder.Write("motor.h", "");
                string source = folder.Write("motor.c", "");
                // Both dependencies are dated two hours back, so the output written afterwards is
                // newer than each of them.
                File.SetLastWriteTime(header, DateTime.Now.AddHours(-2));
                File.SetLastWriteTime(source, DateTime.Now.AddHours(-2));
                string output = folder.Write("motor.o", "");
                // This is a gcc .d file: a target, then dependencies, with a backslash continuing
                // the list onto the next line.
                string gcc_deps = folder.Write("motor.d", "motor.o: " + source + " \\\n " + header + "\n");
                GCCDependencyWalker gcc = new GCCDependencyWalker(new FileWrap());

                Assert.True(gcc.IsOutputFileUptoDate(gcc_deps, output));
                // A missing output file is never up to date. The next checks show that a newer
                // dependency or a listed dependency that does not exist also fails.
                Assert.False(gcc.IsOutputFileUptoDate(gcc_deps, folder.Root + "/missing.o"));
                File.SetLastWriteTime(header, DateTime.Now.AddHours(1));
                Assert.False(gcc.IsOutputFileUptoDate(gcc_deps, output));
                Assert.False(gcc.IsOutputFileUptoDate(folder.Write("gone.d", "motor.o: " + source + " " + folder.Root + "/gone.h\n"), output));

                xC8DependencyWalker xc8 = new xC8DependencyWalker(new FileWrap());
                // Dependencies listed with Windows paths that do not exist make the output stale.
                // A target with no dependencies counts as up to date.
                Assert.False(xc8.IsOutputFileUptoDate(folder.Write("motor.dep", "motor.p1: C:\\proj\\motor.c C:\\proj\\motor.h\n"), output));
                Assert.True(xc8.IsOutputFileUptoDate(folder.Write("none.dep", "motor.p1:\n"), output));
            }
        }

        [Fact]
        public void ProjectFileIsWritten()
        {
            using (TempFolder folder = new TempFolder())
            {
                ProjectFileCreator creator = new ProjectFileCreator(new FileWrap());
                ProjectInfo info = new ProjectInfo { Name = "Motor", Platforms = new[] { "PIC32" }, Variants = new[] { "Debug" } };
                info.Targets = new[] { new TargetInfo { Name = "Sim", TestsRootPath = "tests", CPU = "32MX", CPUMake = "Microchip", Frequency = 8 } };

                creator.CreateProjectFile(folder.Root + "/motor.proj", info);

                string[] lines = File.ReadAllLines(folder.Root + "/motor.proj");
                Assert.Equal("<ProjectInfo>", lines[0]);
                Assert.Contains("  <Variants>", lines);
                // Each nesting level adds two spaces, and TestsRootPath is written with the
                // "$(ProjectFileRoot)" prefix. PossibleToolPaths was never set and is left out.
                Assert.Contains("      <TestsRootPath>$(ProjectFileRoot)tests</TestsRootPath>", lines);
                Assert.Contains("      <Frequency>8</Frequency>", lines);
                Assert.DoesNotContain("  <PossibleToolPaths>", lines);

                ProjectInfo same = new ProjectInfo { Name = "Motor", Platforms = new[] { "PIC32" }, Variants = new[] { "Debug" } };
                same.Targets = new[] { new TargetInfo { Name = "Sim", TestsRootPath = "tests", CPU = "32MX", CPUMake = "Microchip", Frequency = 8 } };
                // ProjectInfo and TargetInfo objects built from the same values are equal and hash
                // alike, so each set keeps one.
                Assert.Single(new HashSet<ProjectInfo> { info, same });
                Assert.Single(new HashSet<TargetInfo> { info.Targets[0], same.Targets[0] });
                same.Platforms = new[] { "PIC24" };
                same.Targets[0].Variant = "Release";
                Assert.NotEqual(info, same);
                Assert.NotEqual(info.Targets[0], same.Targets[0]);

                info.Targets[0].CPUMake = "";
                // An empty CPUMake is rejected, and so is a TestsRootPath of only whitespace.
                Assert.Throws<ArgumentException>(() => creator.CreateProjectFile(folder.Root + "/motor.proj", info));
                info.Targets[0].TestsRootPath = " ";
                Assert.Throws<ArgumentException>(() => creator.CreateProjectFile(folder.Root + "/motor.proj", info));
            }
        }
    }
}
