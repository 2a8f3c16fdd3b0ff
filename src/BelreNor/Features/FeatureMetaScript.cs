/*
 * Holds one named block of script lines together with the file and feature it came from. Equality
 * compares only the target name and the lines in order, ignoring the source filename and feature.
 */
using System;

namespace BelreNor.Features
{
	public class FeatureMetaScript
	{
		public string TargetName { get; set; }
		public string SourceFilename { get; set; }
		public Feature SourceFeature { get; set; }
		public string[] Content { get; set; }

		public FeatureMetaScript(string name, string[] content,
			string source_filename = "")
		{
			TargetName = name;
			// A null content array becomes empty, so Equals, GetHashCode and ToString can read
			// Content without null checks.
			Content = content == null ? new string[]{} : content; // Don't allocate a new array unless we need to...
			SourceFilename = source_filename;
		}

        public override bool Equals(object obj)
        {
        	FeatureMetaScript script;
        	if((script = obj as FeatureMetaScript) == null)
        		return false;
        	else if(script.TargetName != TargetName)
        		return false;
        	else if(script.Content.Length != Content.Length)
        		return false;
       		else
       		{
       			for(int x = 0; x < script.Content.Length; x++)
       			{
       				if(script.Content[x] != Content[x])
       					return false;
       			}
       			return true; // The contents are precisely the same.
       		}
        }

        /// <summary>
        /// Uses only the name and line count, which equal scripts always share, so the hash stays
        /// consistent with Equals.
        /// </summary>
        public override int GetHashCode() { return HashCode.Combine(TargetName, Content.Length); }

        public override string ToString()
        {
        	string lines = string.Empty;
        	// Each line is followed by a newline, e.g. "paths: a\nb\n" for two lines.
        	foreach(string line in Content)
        		lines += line + Environment.NewLine;
            return string.Format("{0}: {1}", TargetName, lines);
        }
	}
}
