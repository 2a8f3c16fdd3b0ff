/*
 * Holds one named block of script lines. Two instances are equal when their target names match
 * exactly and their lines match one by one, in order; the text form is the name followed by each
 * line.
 */
using System;

namespace BelreNor
{
	public class FeatureMetaScript
	{
		public string TargetName { get; set; }
		public string[] Content { get; set; }

		public FeatureMetaScript( string name, string[] content )
		{
			this.TargetName = name;
			// A null content array becomes an empty one, so Equals, GetHashCode and ToString can
			// read Length without a null check.
			this.Content = (content == null ? new string[0] : content);
		}
		public override bool Equals( object obj )
		{
			FeatureMetaScript other = obj as FeatureMetaScript;
			if ( other == null ) return false;

			else if ( other.TargetName != this.TargetName ) return false;
			else if ( other.Content.Length != this.Content.Length ) return false;
			else
			{
				for ( int i = 0; i < other.Content.Length; i ++ )
					if ( other.Content[ i ] != this.Content[ i ] )
						return false;
				return true;
			}
		}

		public override int GetHashCode() { return HashCode.Combine( TargetName, Content.Length ); }

		public override string ToString()
		{
			string buffer = string.Empty;
			foreach ( string line in Content )
				buffer += line + Environment.NewLine;

			return string.Format( "{0}: {1}", TargetName, buffer );
		}
	}
}
