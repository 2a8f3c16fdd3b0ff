// Stand-in for the SystemWrapper package (SystemInterface namespaces): only the members BelreNor calls.
using System.Diagnostics;
using System.IO;
using SystemWrapper;

namespace SystemInterface.IO
{
    public interface IFile
    {
        bool Exists(string path);
        string[] ReadAllLines(string path);
        void WriteAllLines(string path, string[] contents);
        DateTimeWrap GetLastWriteTime(string path);
    }

    public interface IDirectory
    {
        bool Exists(string path);
        string[] GetFiles(string path);
        string[] GetFiles(string path, string searchPattern);
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);
        string[] GetDirectories(string path, string searchPattern, SearchOption searchOption);
    }

    public interface IPath
    {
        string Combine(string path1, string path2);
        string GetDirectoryName(string path);
        string GetExtension(string path);
        string GetFileName(string path);
        string GetFileNameWithoutExtension(string path);
    }
}

namespace SystemInterface.Diagnostics
{
    public interface IProcess
    {
        ProcessStartInfo StartInfo { get; }
        bool HasExited { get; }
        StreamReader StandardOutput { get; }
        StreamReader StandardError { get; }

        bool Start();
        void Kill();
    }
}
