// Stand-in for the SystemWrapper package (SystemWrapper namespaces): wrappers that hand on to System.IO and System.Diagnostics.
using System;
using System.Diagnostics;
using System.IO;
using SystemInterface.Diagnostics;
using SystemInterface.IO;

namespace SystemWrapper
{
    public class DateTimeWrap
    {
        public DateTime DateTimeInstance { get; private set; }

        public DateTimeWrap(DateTime dateTime)
        {
            DateTimeInstance = dateTime;
        }
    }
}

namespace SystemWrapper.IO
{
    public class FileWrap : IFile
    {
        public bool Exists(string path) { return File.Exists(path); }
        public string[] ReadAllLines(string path) { return File.ReadAllLines(path); }
        public void WriteAllLines(string path, string[] contents) { File.WriteAllLines(path, contents); }
        public DateTimeWrap GetLastWriteTime(string path) { return new DateTimeWrap(File.GetLastWriteTime(path)); }
    }

    public class DirectoryWrap : IDirectory
    {
        public bool Exists(string path) { return Directory.Exists(path); }
        public string[] GetFiles(string path) { return Directory.GetFiles(path); }
        public string[] GetFiles(string path, string searchPattern) { return Directory.GetFiles(path, searchPattern); }
        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption) { return Directory.GetFiles(path, searchPattern, searchOption); }
        public string[] GetDirectories(string path, string searchPattern, SearchOption searchOption) { return Directory.GetDirectories(path, searchPattern, searchOption); }
    }

    public class PathWrap : IPath
    {
        public string Combine(string path1, string path2) { return Path.Combine(path1, path2); }
        public string GetDirectoryName(string path) { return Path.GetDirectoryName(path); }
        public string GetExtension(string path) { return Path.GetExtension(path); }
        public string GetFileName(string path) { return Path.GetFileName(path); }
        public string GetFileNameWithoutExtension(string path) { return Path.GetFileNameWithoutExtension(path); }
    }
}

namespace SystemWrapper.Diagnostics
{
    public class ProcessWrap : IProcess
    {
        readonly Process _process = new Process();

        public ProcessStartInfo StartInfo { get { return _process.StartInfo; } }
        public bool HasExited { get { return _process.HasExited; } }
        public StreamReader StandardOutput { get { return _process.StandardOutput; } }
        public StreamReader StandardError { get { return _process.StandardError; } }

        public bool Start() { return _process.Start(); }
        public void Kill() { _process.Kill(); }
    }
}
