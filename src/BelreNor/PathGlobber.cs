/*
 * Expands directory specs given relative to a root into absolute directory paths. A leading '-'
 * removes a spec's paths from the results built so far instead of adding them. Slashes are
 * normalised to backslashes first. A spec containing a star splits into a fixed prefix and a glob
 * part of at most two levels. The prefix directory is kept, along with whichever of its
 * subdirectories, listed by the injected directory service, match the glob. Specs are handled in
 * order, so a removal affects only paths added by earlier specs. ContainsGlob reports whether a
 * spec has a star or a leading dash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemInterface.IO;
using System.IO;

namespace BelreNor
{
    public class PathGlobber : IPathGlobber
    {
        /// <summary>
        /// Subdirectory listings all come from this injected IDirectory instance.
        /// </summary>
        IDirectory _dir;
        public PathGlobber(IDirectory directory)
        {
            _dir = directory;
        }
        public string[] ResolvePaths(string[] paths, string root)
        {
            if (paths == null)
            {
                throw new System.ArgumentNullException("paths");
            }

            if (root == null)
            {
                throw new System.ArgumentNullException("root");
            }

            // Forward slashes become backslashes and doubled backslashes are collapsed, so
            // splitting below sees one separator style.
            paths = convert_path_characters(paths);
            List<string> returnValue = new List<string>();
            for (int i = 0; i < paths.Length; ++i)
            {
                List<string> temp = new List<string>();
                //Trim path
                string metaPath = paths[i].Trim();
                // The removal flag is read before dashes are trimmed from both ends, e.g.
                // "-src\old" yields the removal spec "src\old".
                bool wasItemFlaggedForRemoval = (metaPath.StartsWith("-"));
                metaPath = metaPath.Trim(new char[] {'-'});

                //Contains item to be globbed.
                if (metaPath.Contains("*"))
                {
                    //Split the glob.
                    string[] splits = metaPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    // The first segment with a star and every segment after it form the glob part,
                    // counted by globDepth. Earlier segments form the prefix, e.g. "lib\*\test"
                    // gives prefix "lib\", glob "*\test\", depth 2.
                    metaPath = string.Empty;
                    string dirGlob = string.Empty;
                    bool isGlobObtained = false;
                    int globDepth = 0;
                    for (int splitIndex = 0; splitIndex < splits.Length; ++splitIndex)
                    {
                        string temporarySplit = splits[splitIndex].Trim();
                        if (temporarySplit.Contains("*")
                            || isGlobObtained)
                        {
                            dirGlob += temporarySplit + "\\";
                            isGlobObtained = true;
                            globDepth++;
                        }

                        else
                            metaPath += temporarySplit + "\\";
                    }

                    // The prefix directory itself is added before any matches, so a glob spec
                    // always contributes at least its base directory.
                    metaPath = Path.Combine(root, metaPath).Trim(new char[] { '\\' });
                    temp.Add(metaPath);


                    //If there are star characters, we need to glob it!
                    if (globDepth > 0)
                    {
                        // Three or more segments from the first starred one onward throw before
                        // any listing happens.
                        if (globDepth > 2) throw new ArgumentException(@"Only two levels of globbing is supported.");
                        
                        //clean up the glob
                        dirGlob = dirGlob.Trim(new char[] { '\\' });

                        //just gonna do a top directories only
                        if (dirGlob == @"*")
                            temp.AddRange(_dir.GetDirectories(metaPath, "*", SearchOption.TopDirectoryOnly));

                        //depth of all levels.
                        else if (dirGlob == @"*\*")
                            temp.AddRange(_dir.GetDirectories(metaPath, "*", SearchOption.AllDirectories));

                        //other means... more complicated.
                        else
                        {
                            // One glob level lists only immediate children and two levels lists
                            // every descendant, which are then filtered by name.
                            SearchOption option = (globDepth == 1) ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories;

                            string[] paths_of_directories = _dir.GetDirectories(metaPath, "*", option);
                            bool glob_begins_with_star = dirGlob.StartsWith("*");
                            bool glob_ends_with_star = dirGlob.EndsWith("*");
                            bool bothStar = glob_ends_with_star & glob_begins_with_star;
                            // Only outer stars and backslashes are stripped, e.g. "*test*" leaves
                            // "test" while inner characters stay.
                            string dirGlob_without_stars = dirGlob.Trim(new char[] { '*', '\\' });

                            foreach (string dir in paths_of_directories)
                            {
                                // All three tests ignore case. Stars on both ends test whether the
                                // last name segment contains the text, and a trailing star tests
                                // whether it starts with the text. A leading star tests whether
                                // the whole path ends with the text, so "*\test" matches any
                                // descendant whose path ends in "test".
                                if (bothStar && Path.GetFileName(dir).ToLower().Contains(dirGlob_without_stars.ToLower()))
                                    temp.Add(dir);

                                else if (glob_begins_with_star && dir.ToLower().EndsWith(dirGlob_without_stars.ToLower()))
                                    temp.Add(dir);

                                else if (glob_ends_with_star && Path.GetFileName(dir).ToLower().StartsWith(dirGlob_without_stars.ToLower()))
                                    temp.Add(dir);
                            }//end of;
                        }
                    }//end of globbing directory.
                }
                //doesn't contain glob
                else
                {
                    //We just gonna have to add the root to the thing!
                    temp.Add(Path.Combine(root, metaPath));
                }

                // For a removal spec, each collected path removes its first exact, case-sensitive
                // match from the results so far; paths never added are ignored.
                if (wasItemFlaggedForRemoval)
                {
                    //remove it.
                    for(int removalIndex =0;removalIndex < temp.Count; ++removalIndex)
                        returnValue.Remove(temp[removalIndex]);
                }
                else returnValue.AddRange(temp);
            }//end of each path

            return returnValue.ToArray();
        }


        private static string[] convert_path_characters(string[] paths)
        {
            List<string> paths_converted = new List<string>();
            foreach (string item in paths)
                paths_converted.Add(item.Replace("/", @"\").Replace(@"\\", @"\"));
            return paths_converted.ToArray();
        }

        /// <summary>
        /// Null or empty input throws; otherwise the result is true for a star anywhere or a
        /// leading dash after trimming.
        /// </summary>
        public bool ContainsGlob(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            path = path.Trim();
            return (path.Contains("*") || path.StartsWith("-"));
        }
    }
}
