namespace BelreNor
{
    /// <summary>
    /// Resolves globbed folder paths relative to a root.
    /// </summary>
    public interface IPathGlobber
    {
        /// <summary>
        /// Expands each path against root. A leading dash removes earlier results.
        /// </summary>
        string[] ResolvePaths(string[] paths, string root);
    }
}
