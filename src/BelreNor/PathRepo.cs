using System;
using SystemInterface.IO;
using System.IO;

namespace BelreNor
{
    /// <summary>
    /// Holds the project, framework, test and output paths. Each path setter throws on null or on a
    /// directory the injected IDirectory reports missing, and then keeps its previous value.
    /// </summary>
    public class PathRepo
    {
        string _sourcePath;
        string _unityFrameworkPath;
        string _testFilePath;
        string _outPutPath;
        string[] _sourceFileList;
        string[] _testFileList;
        IDirectory _directory;

        /// <summary>
        /// This is path to the project root.
        /// </summary>
        public string SourcePath
        {
            get { return _sourcePath; }
            set
            {
                if (value == null)
                    throw new ArgumentException("No Path Provided");
                // Existence is checked through the injected IDirectory rather than directly
                // against the disk.
                if (_directory.Exists(value))
                    _sourcePath = value;
                else
                    throw new ArgumentException("Path not found");
            }
        }

        /// <summary>
        /// This is path two the unity test framework.
        /// </summary>
        public string UnityFrameworkPath
        {
            get { return _unityFrameworkPath;}
            set
            {
                if (value == null)
                    throw new ArgumentException("No Path Provided");
                if (_directory.Exists(value))
                    _unityFrameworkPath = value;
                else
                    throw new ArgumentException("Path not found");
            }
        }

        /// <summary>
        /// This is path two your project's collection of test assemblies
        /// </summary>
        public string TestFilePath
        {
            get { return _testFilePath; }
            set
            {
                if (value == null)
                    throw new ArgumentException("No Path Provided");
                if (_directory.Exists(value))
                    _testFilePath = value;
                else
                    throw new ArgumentException("Path not found");

            }
        }

        /// <summary>
        /// This is the path to wheere the generated runners will be placed.
        /// </summary>
        public string OutputPath
        {
            get { return _outPutPath; }
            set
            {
                if (value == null)
                    throw new ArgumentException("No Path Provided");
                if (_directory.Exists(value))
                    _outPutPath = value;
                else
                    throw new ArgumentException("Path not found");
            }
        }

        /// <summary>
        /// Gets all the file(s) under the source path specified & searches all directories in there.
        /// </summary>
        public void FindSourceFiles()
        {
            // Call after SourcePath is set. Searches every subdirectory for *.c files. On an empty
            // result SourceFileList has already been replaced by the empty array before the throw.
            SourceFileList = _directory.GetFiles(this.SourcePath, "*.c", SearchOption.AllDirectories);
            if (SourceFileList.Length == 0)
                throw new FileNotFoundException("No Source Files present");
        }

        /// <summary>
        /// This is the file list inside the specified source folder.
        /// </summary>
        public string[] SourceFileList
        {
            get { return _sourceFileList; }
            set { _sourceFileList = value; }
        }


        /// <summary>
        /// Looks for test files in the test path and initializes the TestFileList variable.
        /// </summary>
        public void FindTestFiles()
        {
            // Call after TestFilePath is set. As with source files, an empty result is stored
            // before the exception is thrown.
            TestFileList = _directory.GetFiles(this.TestFilePath, "*.c", SearchOption.AllDirectories);
            if (TestFileList.Length == 0)
            {
                throw new FileNotFoundException("No Test Files present");
            }
        }

        /// <summary>
        /// The file names of the test files under the test folder.
        /// </summary>
        public string[] TestFileList
        {
            get { return _testFileList; }
            set { _testFileList = value;}
        }

        /// <summary>
        /// Every path setter calls into this object, so a null directory makes the first non-null
        /// path assignment throw.
        /// </summary>
        public PathRepo(IDirectory directory)
        {
            _directory = directory;
        }
    }
}
