namespace BelreNor
{
    /// <summary>
    /// Picks the files (or names) that match a glob.
    /// </summary>
    public interface IFileGlobber
    {
        /// <summary>
        /// Returns the entries of files under root whose path, with root removed, matches glob.
        /// </summary>
        string[] ResolveFiles(string[] files, string glob, string root, bool default_is_match_containing = true);
    }
}
