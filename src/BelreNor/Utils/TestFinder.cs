using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BelreNor.Utils
{
    /// <summary>
    /// searches for test files within a directory relative to project root,
    /// returns the list of files found in the test directories.
    /// </summary>
    public class TestFinder
    {
        
        /// <summary>
        /// searches the test dirs for all test files matching the reg exp filter
        /// </summary>
        /// <param name="raw_relative_paths">List of relative paths to each root directory where tests reside, string listt delimted by semi-colons</param>
        /// <param name="project_root">The root from which the relative paths live from</param>
        /// <param name="test_file_prefix">The expected prefix/starting name for each test-file</param>
        /// <param name="return_files_with_absolute_path">Set to false to give the file names with a path relative to project root, or true to give paths as absolute paths</param>
        /// <returns></returns>
        public static List<string> FindTestFiles(string raw_relative_paths, string project_root, string test_file_prefix, bool return_files_with_absolute_path = true)
        {
            List<string> file_list = new List<string>();
            List<string> relative_file_list = new List<string>();


            IEnumerable<string> file_paths;
            string absolute_paths = RelativeToAbsolutePathConverter.Convert(raw_relative_paths, project_root, out file_paths);
            foreach (string test_path in file_paths)
            {
                IEnumerable<string> test_files = Directory.EnumerateFiles(test_path, test_file_prefix + "*.c", SearchOption.TopDirectoryOnly);
                file_list.AddRange(test_files);

                foreach (string test_file in test_files)
                {
                    relative_file_list.Add(test_file.Substring(project_root.Length).Trim(new char[] {' ', '/', '\\'}));
                }
            }

            if (!return_files_with_absolute_path)
                file_list = relative_file_list;

            return file_list;
        }
    }
}
