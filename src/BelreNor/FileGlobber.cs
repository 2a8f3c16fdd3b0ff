/*
 * Filters a list of file paths down to the ones under a root whose root-relative path, without its
 * extension, matches a simple star pattern. Paths and glob are lower-cased before comparing, and
 * backslashes act as separators. The glob is split on its stars into fragments that must appear in
 * order. A fragment is tied to the start or end of the path unless the glob leads or ends with a
 * star. A glob that carries an extension also requires the file's own extension to match. Matching
 * files are returned in input order, spelled as they were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace BelreNor
{
    public class FileGlobber : IFileGlobber 
    {
        public string[] ResolveFiles(string[] files, string glob, string root, bool default_is_match_containing = true)
        {
            if (files == null)
            {
                throw new System.ArgumentNullException("files");
            }

            if (glob == null)
            {
                throw new System.ArgumentNullException("glob");
            }

            if (root == null)
            {
                throw new System.ArgumentNullException("root");
            }

            List<string> toReturn = new List<string>();
            
            // Lower-casing root and glob makes every later comparison case-insensitive;
            // initialGlob keeps the glob before stars are stripped and later decides whether the
            // first and last fragments are anchored.
            root = root.ToLower().Trim();
            string initialGlob = glob = glob.ToLower().Trim();
            bool globLeadsWithStar = false;
            bool globEndsWithStar = false;

            // One leading and one trailing star are removed and remembered, e.g. "*util*" becomes
            // "util" with both flags set.
            if (glob.StartsWith("*"))
            {
                glob = glob.Substring(1);
                globLeadsWithStar = true;
            }

            if (glob.EndsWith("*"))
            {
                glob = glob.Substring(0, glob.Length - 1);
                globEndsWithStar = true;
            }

            // Plain substring matching applies only when the stars on both ends agree (both
            // present or both absent) and the default flag is on, so "util" matches any path
            // containing "util".
            bool match_containing = default_is_match_containing && (globEndsWithStar == globLeadsWithStar);

            //check and see if an extension was added
            string extension = System.IO.Path.GetExtension(glob);
            //Confirm that there is no extension if
            if (!glob.EndsWith(extension))
            {
                // With no extension, files are not filtered by extension in either branch below.
                extension = string.Empty;
            }

            //Find file glob if we have any.
            if (!string.IsNullOrEmpty(glob.Trim()))
            {
                // The glob is rebuilt as directory plus name without extension, e.g. "src\drv*.c"
                // becomes "src\drv*", so it compares against relative paths that have also lost
                // their extension.
                glob = Path.GetDirectoryName(glob) + @"\" + System.IO.Path.GetFileNameWithoutExtension(glob);
                glob = glob.Trim(new char[] { '\\', ' ' });
            }
            // The first fragment is also used by the single-fragment rules; a glob with no text
            // leaves it empty.
            string[] splitGlob = glob.Split(new char[] { '*' }, StringSplitOptions.RemoveEmptyEntries);
            string globStart = splitGlob.Length > 0 ? splitGlob[0] : string.Empty;

            foreach (string file in files)
            {
                bool glob_pass = true;
                // Leading and trailing spaces and backslashes are dropped before the root test,
                // and files not starting with the root are skipped.
                string relative_file_path = file.Trim(new char[] { ' ', '\\' }).ToLower();

                //It was not a part of the path we are looking for.
                if (!relative_file_path.StartsWith(root))
                {
                    continue;
                }

                //Remove path to project leaving only the relative file path.
                if (root != string.Empty)
                    relative_file_path = relative_file_path.Substring(root.Length).Replace(@"\\", @"\");

                //Remove the file extension.
                relative_file_path = Path.GetDirectoryName(relative_file_path) + @"\" + System.IO.Path.GetFileNameWithoutExtension(relative_file_path);
                // The extension is removed the same way as for the glob, so "src\io\drv_uart.c"
                // becomes "src\io\drv_uart".
                relative_file_path = relative_file_path.Trim(new char[] { '\\' }).ToLower();

                // Each fragment must be found at or after where the previous one was found, e.g.
                // "src*drv" against "src\io\drv_uart": "src" at 0, "drv" at 7, pass.
                if (splitGlob.Length > 1)
                {
                    int indexOf = -1;
                    int match = 0;

                    for (int i = 0; i < splitGlob.Length && glob_pass; i++)
                    {
                        // A fragment that is only a backslash (as from "*\*") puts no constraint
                        // on the path.
                        if (splitGlob[i] == @"\")
                        {
                            continue;
                        }
                        match = relative_file_path.IndexOf(splitGlob[i], indexOf < 0 ? 0 : indexOf);
                        if (match < indexOf || match == -1)
                            glob_pass = false;

                        indexOf = match;
                    }
                    
                    if (!glob_pass)
                    {
                        continue;
                    }

                    // Without a leading star the path must begin with the first fragment, and
                    // without a trailing star it must end with the last.
                    if (!initialGlob.StartsWith("*") && !relative_file_path.StartsWith(globStart))
                    {
                        continue;
                    }

                    if (!initialGlob.EndsWith("*") && !relative_file_path.EndsWith(splitGlob[splitGlob.Length - 1]))
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(extension) && System.IO.Path.GetExtension(file).ToLower() != extension)
                    {
                        continue;
                    }

                    toReturn.Add(file);
                }
                else
                {
                    // A single fragment is checked against the extension first, then by the first
                    // rule that applies: containing, suffix for a leading star, prefix for a
                    // trailing star, or exact equality when containing is off.
                    if (!string.IsNullOrEmpty(extension))
                        if (System.IO.Path.GetExtension(file).ToLower() != extension)
                        {
                            continue;
                        }

                    if (match_containing && relative_file_path.Contains(globStart))
                        toReturn.Add(file);
                    else if (globLeadsWithStar && relative_file_path.EndsWith(globStart))
                        toReturn.Add(file);
                    else if (globEndsWithStar && relative_file_path.StartsWith(globStart))
                        toReturn.Add(file);
                    else if (!default_is_match_containing && relative_file_path == globStart)
                        toReturn.Add(file);
                }
            }//end of;
            

            return toReturn.ToArray();
        }
    }
}
