/*
 * Tests feature discovery and import resolution on real temporary folders. FeatureFinder locates
 * features by naming, extension and folder conventions, and it honours a features.ignore file.
 * FeatureMetaScriptParser then turns a top-level feature's imports into a dependency tree and a
 * flat, ordered list of meta scripts. The resolve helper writes the folders, finds all features,
 * marks "app" as top level and resolves it, so every case in the import tests must include an
 * "app" feature.
 */
using System.Collections.Generic;
using System.Linq;
using BelreNor.Features;
using BelreNor.Utils;
using SystemWrapper.IO;
using Xunit;

namespace BelreNor.Tests
{
    public class FeatureTests
    {
        /// <summary>
        /// The finder is built on the real file and directory wrappers, so it reads the folders the
        /// tests write.
        /// </summary>
        static FeatureFinder create_finder()
        {
            return new FeatureFinder(new PathWrap(), new FileWrap(), new DirectoryWrap(), new FileGlobber(), new PathGlobber(new DirectoryWrap()));
        }

        /// <summary>
        /// The result is a multi-line "!~" block whose first line holds the feature options and
        /// whose second line is the task text.
        /// </summary>
        static string meta(string imports, string task)
        {
            return "/*!~ feature " + imports + "\n" + task + "\n*/\n";
        }

        // Writes one folder a feature, each with a <name>_meta.c meta file, and resolves 'app'.
        static FeatureResolved resolve(params string[] features_and_metas)
        {
            using (TempFolder folder = new TempFolder())
            {
                // The arguments alternate between a name and the meta content for that name, so
                // their count must be even.
                for (int i = 0; i < features_and_metas.Length; i += 2)
                    folder.Write(features_and_metas[i] + "/" + features_and_metas[i] + "_meta.c", features_and_metas[i + 1]);

                List<Feature> all = create_finder().FindByFolderConvention(new[] { folder.Root }, "*_meta.c", "feature");
                Feature app = FeatureFinder.FindFeature(all, "app");
                // The feature is marked top level before it is resolved.
                app.IsTopLevel = true;
                return new Features.FeatureMetaScriptParser(new MetaScriptParser()).ResolveFeature(app, all);
            }
        }

        [Fact]
        public void FeaturesAreFoundByExtensionNamingAndFolderConventionLessIgnoredPaths()
        {
            using (TempFolder folder = new TempFolder())
            {
                folder.Write("app/app_meta.c", meta("", "build"));
                folder.Write("lib/net/net.c", "int x;");
                folder.Write("util/u.feature", "");
                folder.Write("util/_private/p.c", "");
                // features.ignore lists "util", so util and everything under it is ignored below.
                folder.Write("features.ignore", "util\n");
                FeatureFinder finder = create_finder();

                List<string> ignored = finder.GetAListOfPathsToIgnore(new[] { folder.Root });
                // Ignored paths come back as absolute paths joined with "/".
                Assert.Equal(new[] { folder.Root + "/util" }, ignored);

                Assert.Equal(new[] { "u" }, finder.FindByExtensionConvention(folder.Root + "/util", "feature").Select(f => f.Name));
                // The name is the relative folder plus the meta file name without "_meta.c", so
                // this gives "app/app". The util folder is ignored.
                Assert.Equal(new[] { "app/app" }, finder.FindByNamingConvention(new[] { folder.Root }, "*_meta.c", ignored).Select(f => f.Name));

                // Folder-convention names are relative folder paths. The RelativeDirectory check
                // shows it ends with "/".
                List<Feature> found = finder.FindByFolderConvention(new[] { folder.Root }, "*_meta.c", "feature", ignored).OrderBy(f => f.Name).ToList();
                Assert.Equal(new[] { "app", "lib/net" }, found.Select(f => f.Name));
                Assert.Equal(folder.Root + "/app/app_meta.c", found[0].MetaFile);
                Assert.Equal("lib/net/", found[1].RelativeDirectory);
                // A second search adds nothing through Union, so Features with the same content
                // are equal.
                Assert.Equal(found, found.Union(finder.FindByFolderConvention(new[] { folder.Root }, "*_meta.c", "feature", ignored)));
                // Without the ignore list, util is found too, and it is named by its folder while
                // pointing at its .feature file.
                Assert.Equal(folder.Root + "/util/u.feature", finder.FindByFolderConvention(new[] { folder.Root }, "*_meta.c", "feature").Single(f => f.Name == "util").FeatureFile);
            }
        }

        [Fact]
        public void ImportsAreResolvedIntoATreeOfMetaScripts()
        {
            FeatureResolved app = resolve(
                "app", meta("--imports=core;net", "A"),
                "core", meta("", "C"),
                "net", meta("--imports=core", "N"));

            Assert.Equal(new[] { "core", "net" }, app.Dependencies.Select(d => d.Name));
            Assert.Equal(new[] { "core" }, app.Dependencies[1].Dependencies.Select(d => d.Name));
            // Scripts come out depth-first with dependencies first: core's C, then net's subtree
            // (C, N), then app's A. core appears twice, but Distinct leaves 3 scripts, so the two
            // C scripts are equal.
            Assert.Equal(new[] { "C", "C", "N", "A" }, app.MetaScriptsResolved.Select(s => s.Content[0]));
            Assert.Equal(3, app.MetaScriptsResolved.Distinct().Count());

            // All four scripts share one target, so merging gives one script. It keeps each
            // content in order, including the repeated C and each script's trailing empty line.
            Features.FeatureMetaScript merged = Assert.Single(new Features.FeatureMetaScriptParser(new MetaScriptParser()).MergeCommonTasks(app.MetaScriptsResolved));
            Assert.Equal(new[] { "C", "", "C", "", "N", "", "A", "" }, merged.Content);
        }

        [Fact]
        public void UnknownAndCyclicImportsRaise()
        {
            Assert.Throws<UnknownFeatureException>(() => resolve("app", meta("--imports=ghost", "A")));
            Assert.Throws<CyclicDependencyFeatureException>(() => resolve("app", meta("--imports=core", "A"), "core", meta("--imports=app", "C")));
        }

        [Fact]
        public void VirtualIgnoredAndPrivateImportsFollowTheirRules()
        {
            // A virtual import is neither resolved nor reported as unknown, even though "ghost"
            // does not exist.
            Assert.Empty(resolve("app", meta("--virtual_imports=ghost", "A")).Dependencies);

            FeatureResolved ignoring = resolve(
                "app", meta("--imports=core;net --ignore=net", "A"),
                "core", meta("--imports=net", "C"),
                "net", meta("", "N"));
            // --ignore=net on app also removes net when core imports it.
            Assert.Equal(new[] { "C", "A" }, ignoring.MetaScriptsResolved.Select(s => s.Content[0]));

            FeatureResolved private_imports = resolve(
                "app", meta("--private_import=core", "A"),
                "core", meta("--private_import=net", "C"),
                "net", meta("", "N"));
            // core's private import of net does not carry up to app, so N is missing.
            Assert.Equal(new[] { "C", "A" }, private_imports.MetaScriptsResolved.Select(s => s.Content[0]));
        }

        [Fact]
        public void MetaScriptsInSourceTextAreParsedAndMerged()
        {
            FeatureMetaScriptParser parser = new FeatureMetaScriptParser(new MetaScriptParser());

            // This variant uses "!=->" and "<-=!" as delimiters. Target names keep their case, and
            // content lines are trimmed ("  make all" becomes "make all") and end with an empty
            // line.
            List<FeatureMetaScript> scripts = parser.ParseMetaScripts("int a;\n!=->build\n  make all\n<-=!\n!=->test\nrun\n<-=!\n!=->BUILD\nlink\n<-=!\n");
            Assert.Equal(new[] { "build", "test", "BUILD" }, scripts.Select(s => s.TargetName));
            Assert.Equal(new[] { "make all", "" }, scripts[0].Content);
            // Two scripts with the same target and content count as one in a HashSet, so their
            // equality and hash code agree.
            Assert.Single(new HashSet<FeatureMetaScript> { scripts[0], parser.ParseMetaScripts("!=->build\nmake all\n<-=!")[0] });

            List<FeatureMetaScript> merged = parser.MergeCommonTasks(scripts);
            // Merging ignores the case of target names, so BUILD is folded into build. The
            // expected order puts test first.
            Assert.Equal(new[] { "test", "build" }, merged.Select(s => s.TargetName));
            Assert.Equal(new[] { "make all", "", "link", "" }, merged[1].Content);
        }
    }
}
