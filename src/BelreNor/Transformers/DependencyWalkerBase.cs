using System;
using System.Collections.Generic;
using System.Linq;
using SystemInterface.IO;
using SystemWrapper;

namespace BelreNor.Transformers
{
    /// <summary>
    /// This is the base class, used for all dependency walkers. Dependency walkers are
    /// in charge of walking the dependency files produced by the gcc/ formatted tools.
    /// </summary>
    public class DependencyWalkerBase
    {
        IFile _file;
        public DependencyWalkerBase(IFile file)
        {
            _file = file;
        }


        /// <summary>
        /// This function walks the dependency file to compare the last-saved
        /// dates of the dependent header files to that of the output file we
        /// want to build.
        /// </summary>
        /// <param name="dependencyFile">The object dependency file.</param>
        /// <param name="outputFile">The object output file.</param>
        public bool IsOutputFileUptoDate(string dependencyFile, string outputFile)
        {
            if (string.IsNullOrEmpty(dependencyFile))
                throw new ArgumentException("dependencyFile passed null.");
            if (string.IsNullOrEmpty(outputFile))
                throw new ArgumentException("outputFile passed null.");

            // if output doesn't exist, then it's definitely not up to date (go ahead)
            if (!_file.Exists(dependencyFile)
                || !_file.Exists(outputFile)) return false;

            // Both files are known to exist here. An empty dependency file is treated as out of
            // date.
            string[] fileContents = _file.ReadAllLines(dependencyFile);

            // if no content to work on, let them go ahead and make the file later on!
            if (fileContents.Length == 0) return false;

            // Must run before the loop. The first line carries the "target.o:" prefix, which is
            // not a file path.
            fileContents = TransformFileContents(fileContents);

            DateTimeWrap outputFileDateTime = (DateTimeWrap)_file.GetLastWriteTime(outputFile);

            for (int index = 0; index < fileContents.Length; ++index)
            {
                string result = fileContents[index].Trim();
                // Example: the line `inc/my\ dir/a.h \` becomes "inc/my dir/a.h". The trailing
                // continuation backslash is cut below.
                result = result.Replace(@"\ ", " ");                        //Directories that have spaces will have a '\' enclosed infront of it, we should remove that backslash.
                result = result.Replace(@"\//", @"\");										//Directories that have a directory with a pwd separator.
                // Each line is checked as one path. A line listing several files fails the Exists
                // check and reports out of date.
                if (result.EndsWith(@"\")) result = result.Substring(0, result.Length - 1).Trim();
                if (string.IsNullOrEmpty(result) || string.IsNullOrWhiteSpace(result)) continue;
                // A missing prerequisite counts as out of date, not as an error.
                if (!_file.Exists(result)) return false;
                DateTimeWrap depedentHeaderDateTime = (DateTimeWrap)_file.GetLastWriteTime(result);
                // Only a strictly newer file forces a rebuild. An equal timestamp leaves the
                // output up to date.
                if (depedentHeaderDateTime.DateTimeInstance > outputFileDateTime.DateTimeInstance)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only the first line is changed. Without ".c" it is dropped entirely. Otherwise the text
        /// after ".o:" is kept, so "obj/a.o: src/a.c \" becomes "src/a.c \". Subclasses may
        /// override this for other layouts.
        /// </summary>
        protected virtual string[] TransformFileContents(string[] fileContents)
        {
            List<string> toReturn = new List<string>();
            toReturn.AddRange(fileContents);
            if (toReturn.Count > 0)
            {
                string first_line = toReturn[0];
                int index_of_period_o_colon = first_line.IndexOf(@".o:");
                int index_of_c = first_line.IndexOf(@".c");
                if (index_of_c < 0)
                    toReturn.RemoveAt(0);
                else
                {
                    first_line = first_line.Substring(index_of_period_o_colon + @".o:".Length).Trim();
                    toReturn.RemoveAt(0);
                    toReturn.Insert(0, first_line);
                }
            }
            return toReturn.ToArray();
        }
    }
}
