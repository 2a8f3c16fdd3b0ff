using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Utils
{
    /// <summary>
    /// Take all file paths, relative to project root! Turn it into an absolute file path
    /// this includes file globbing! i.e. "*.c" etc
    /// </summary>
    public class RelativeToAbsolutePathConverter
    {

        /// <summary>
        /// Converts C file paths to types.
        /// </summary>
        /// <param name="paths_to_convert">All the raw paths placed in a string, sperated by ';'. Glob's are supported.</param>
        /// <param name="root">The root is the absolute path to the project folder.</param>
        /// <param name="converted_paths_array">The array of paths in which were converted from the glob.</param>
        /// <returns>The properly formatted string containing absolute paths (sperated by ';').</returns>
        public static string Convert(string paths_to_convert, string root, out IEnumerable<string> converted_paths_array)
        {
            converted_paths_array = new string[]{};

            if (string.IsNullOrEmpty(paths_to_convert))
                return string.Empty;

            //Get the actual list of paths in which we -> "may" need to convert.
            string[] valid_paths = get_list_of_valid_paths(paths_to_convert);

            //Resolve Globs
            PathGlobber path_glob_resolver = new PathGlobber(new SystemWrapper.IO.DirectoryWrap());
            string[] resolved_paths = path_glob_resolver.ResolvePaths(valid_paths, root);

            converted_paths_array = resolved_paths;

            string converted_paths = string.Empty;
            foreach (string path in resolved_paths)
                converted_paths = converted_paths + path + @";";

            return converted_paths;
        }

        private static string[] get_list_of_valid_paths(string paths_combined)
        {
            string[] raw_paths = paths_combined.Replace(Environment.NewLine, ";").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> paths = new List<string>();
            foreach (string path in raw_paths)
            {
                string validating_path = path.Trim(new char[] { ' ', ';' }).ToLower();
                if (string.IsNullOrEmpty(validating_path)
                    || string.IsNullOrWhiteSpace(validating_path))
                {
                    continue;
                }
                if (!paths.Contains(validating_path))
                    paths.Add(validating_path);
            }
            return paths.ToArray();
        }
    }
}
