using System;
using System.Linq;
using BelreNor.RubyRunner;

namespace BelreNor
{
    /// <summary>
    /// This class is in charge of using the specified runner and generating a runner
    /// file using the provided test.
    /// </summary>
    public class UnityRunnerGenerator
    {
        IRubyScriptRunner _runner;

        /// <summary>
        /// Constructing UnityRunnerGenerator with a provided dependency.
        /// </summary>
        /// <param name="InjectedRunnerDependency">An IRubyScriptRunner object that will be referred to when generating runner,</param>
        public UnityRunnerGenerator(IRubyScriptRunner InjectedRunnerDependency)
        {
            _runner = InjectedRunnerDependency;
        }

        /// <summary>
        /// This function generates a runner file using the provided parameters.
        /// </summary>
        /// <param name="FileName">The name of the file from which a runner will be generated.</param>
        /// <param name="ToolPath">The path to the tool from which the runner needs to be generated.</param>
        /// <param name="GeneratedFileName">The name of the generated runner file.</param>
        /// <param name="configurationSettings">Settings passed to the tool, each prefixed with '-'.</param>
        public void GenerateRunner(string FileName, string ToolPath, string GeneratedFileName, string[] configurationSettings)
        {
            // Uses an empty include list, so only the two file names follow the settings.
            GenerateRunner(FileName, ToolPath, GeneratedFileName, configurationSettings, new string[0]);
        }

        /// <summary>
        /// This function generates a runner file using the provided parameters.
        /// </summary>
        /// <param name="FileName">The name of the file from which a runner will be generated.</param>
        /// <param name="ToolPath">The path to the tool from which the runner needs to be generated.</param>
        /// <param name="GeneratedFileName">The name of the generated runner file.</param>
        /// <param name="configurationSettings">Settings passed to the tool, each prefixed with '-'.</param>
        /// <param name="included_files">Additional files passed to the tool.</param>
        public void GenerateRunner(string FileName, string ToolPath, string GeneratedFileName, string[] configurationSettings, string[] included_files)
        {
            // The checks reject only null. An empty FileName or ToolPath passes through.
            if (FileName == null)
                throw new ArgumentException("FileName passed null");
            if (ToolPath == null)
                throw new ArgumentException("ToolPath passed null");
            if (configurationSettings == null)
                throw new ArgumentException("configurationSettings passed null");
            // Settings get their '-' here, so callers pass them without it. No setting is quoted
            // or escaped.
            string arguments = string.Empty;
            foreach (string configurationSetting in configurationSettings)
                arguments = arguments + "-" + configurationSetting + " ";

            // Example: settings {"x"}, "t.c", "r.c" and includes {"h.h"} give: -x "t.c" "r.c"
            // "h.h". GeneratedFileName is never checked, and a null value concatenates as "".
            arguments = arguments + '"' + FileName + @""" """ + GeneratedFileName + @""" ";

            if (included_files != null)
            {
                foreach (string included_file in included_files)
                {
                    arguments = arguments + '"' + included_file + @""" ";
                }
            }

            arguments = arguments.Trim();
            _runner.Run(ToolPath, arguments, 3000);
            // Any text on either stream counts as failure. Standard out is checked first, so when
            // both have text only that is reported.
            if (!string.IsNullOrEmpty(_runner.StandardOutContentsGatheredFromScript))
                throw new ArtifactGenerationException(_runner.StandardOutContentsGatheredFromScript);
            if (!string.IsNullOrEmpty(_runner.StandardErrorContentsGatheredFromScript))
                throw new ArtifactGenerationException(_runner.StandardErrorContentsGatheredFromScript);
        }
    }
}
