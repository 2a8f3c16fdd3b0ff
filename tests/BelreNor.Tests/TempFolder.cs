using System;
using System.IO;

namespace BelreNor.Tests
{
    /// <summary>
    /// A temporary folder that a test writes its files into; deleted when disposed.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        public string Root { get; private set; }

        public TempFolder()
        {
            // Each instance gets its own new directory, so tests running in parallel do not share
            // files.
            Root = Directory.CreateTempSubdirectory("belrenor").FullName;
        }

        public string Write(string relative_path, string contents)
        {
            string path = Path.Combine(Root, relative_path);
            // Creates any subfolders named in the relative path before writing.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, contents);
            return path;
        }

        public void Dispose()
        {
            // Recursive, so everything written under Root is removed.
            Directory.Delete(Root, true);
        }
    }
}
