using System;
using System.Collections.Generic;
using SystemInterface.IO;
using BelreNor.Parsers;

namespace BelreNor
{
    /// <summary>
    /// For each included header, finds a same-named .c file in the given paths.
    /// </summary>
    public class SourceLinkFinder
    {
        IFile _file;
        ICFileParser _c_file_parser;
        public SourceLinkFinder(IFile file, ICFileParser parser)
        {
            KeyValidator.Validate();

            _file = file;
            _c_file_parser = parser;
        }

        public List<string> FindLinks(string source_code, List<string> paths)
        {
            // Same search, discarding the list of headers with no .c file.
            List<string> do_nothing = null;
            return FindLinks(source_code, paths, out do_nothing);
        }

        /// <summary>
        /// Attempts to find link files given the source code and paths to plug into (the data).
        /// 
        /// It returns all the links in which it finds.
        /// </summary>
        /// <param name="source_code">The source code of the file we want to link.</param>
        /// <param name="paths">Where to look to build links.</param>
        /// <param name="links_not_found">For links not found, it is going to provide the header link.</param>
        /// <returns>The full list of paths in which the links are to be found.</returns>
        public List<string> FindLinks(string source_code, List<string> paths, out List<string> links_not_found)
        {

            // Only paths is checked here. source_code goes to the parser as given.
            if (paths == null)
                throw new ArgumentException("SourcePath passed null.");
            List<string> header_files_list = _c_file_parser.GetIncludedFileList(source_code);
            List<string> filtered_header_files_list = _c_file_parser.FilterHeaderFiles(header_files_list);
            List<string> link_collection = new List<string>();
            links_not_found = new List<string>();

            foreach (string file in filtered_header_files_list)
            {
                //Get the full link path to the C file in one of the paths.
                string link_found = search_for_c_file_in_each_path(paths, file);
                
                if (is_link_found(link_found))
                    link_collection.Add(link_found);
                else
                    links_not_found.Add(file);
            }
            return link_collection;
        }

        static bool is_link_found(string linkFound)
        {
            if (linkFound == null)
                return false;

            return true;
        }

        string search_for_c_file_in_each_path(List<string> paths, string file)
        {
            foreach (string path in paths)
            {
                string link_name = System.IO.Path.Combine(path, System.IO.Path.ChangeExtension(file, ".c"));
                if (_file.Exists(link_name))
                    return link_name;
            }
            return null;
        }
    }
}
