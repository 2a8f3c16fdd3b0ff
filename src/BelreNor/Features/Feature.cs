/*
 * Describes a named feature located by a metadata file, a feature file or both, under a root
 * directory. Its folder is derived from whichever file is set, preferring the feature file, and is
 * also given relative to the root in '/' form. Equality and hashing use only Name, MetaFile and
 * FeatureFile, so RootDir, ImportArguments and IsTopLevel never affect them. JoinNamespaces builds
 * '/'-delimited names.
 */
using System;
using System.IO;
using System.Text;

namespace BelreNor.Features
{
    public class Feature
    {
        public string Name { get; set; }
        public string MetaFile { get; set; }
        public string FeatureFile { get; set; }
        public string RootDir { get; set; }
        public string ImportArguments{get;set;}

        public bool IsFeatureFilePresent { get { return !string.IsNullOrEmpty(FeatureFile); } }
        public bool IsMetaFilePresent { get { return !string.IsNullOrEmpty(MetaFile); } }
        public bool CanBeBuilt { get { return IsFeatureFilePresent || IsMetaFilePresent; } }
        public bool IsTopLevel { get; set; }
        public static char NamespaceDelimitor { get{return '/';} }


        /// <summary>
        /// The result ends with the platform separator, e.g. "a/b/f.txt" gives "a/b/" on a '/'
        /// platform, or is empty when neither file is set.
        /// </summary>
        public string Directory
        {
            get 
            {
                if (IsFeatureFilePresent)
                {
                    return Path.GetDirectoryName(FeatureFile) + Path.DirectorySeparatorChar;
                }
                else if (IsMetaFilePresent)
                {
                    return Path.GetDirectoryName(MetaFile) + Path.DirectorySeparatorChar;
                }
                else return string.Empty;
            }
        }

        public string RelativeDirectory
        {
            get
            {
                // Removes every occurrence of RootDir and then normalises to '/'. For RootDir
                // "C:\root" and Directory "C:\root\x\y\" this gives "x/y/". RootDir must be
                // non-empty, because String.Replace throws on an empty search string.
                return Directory.Replace(RootDir, string.Empty).TrimStart(new char[] { '\\', '/' }).Replace('\\', '/').Replace("//", "/");
            }
        }
        /// <summary>
        /// Starts every string as empty, so the presence checks and Equals never compare against
        /// null.
        /// </summary>
        public Feature() { Name = MetaFile = FeatureFile = RootDir = ImportArguments = string.Empty; }

        public Feature(string name)
            : this()
        {
            Name = name;
            MetaFile = FeatureFile = string.Empty;
        }

        public Feature(string name, string meta_file)
            : this(name)
        {
            MetaFile = meta_file;
        }

        public Feature(string name, string meta_file, string feature_file)
            : this(name, meta_file)
        {
            FeatureFile = feature_file;
        }

        public override bool Equals(object obj)
        {
            Feature other = obj as Feature;
            if (other == null) return false;
            return Name == other.Name && MetaFile == other.MetaFile && FeatureFile == other.FeatureFile;
        }

        public override int GetHashCode() { return HashCode.Combine(Name, MetaFile, FeatureFile); }

        public override string ToString()
        {
            return Name + " (m: '" + MetaFile + "', f: '" + FeatureFile + "')";
        }

        /// <summary>
        /// Each element is trimmed and prefixed with '/', and only the outer delimiters are
        /// trimmed. ("core", " io ") gives "core/io", while an empty element leaves "//" inside the
        /// result.
        /// </summary>
        public static string JoinNamespaces(params string[] elements)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string s in elements) sb.Append(Feature.NamespaceDelimitor.ToString() + s.Trim());
            return sb.ToString().Trim(Feature.NamespaceDelimitor);
        }
    }
}
