using System;
using BelreNor.Parsers;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Represents a file included in a C/C++ source file or header file.
    /// </summary>
    public class IncludedFile : CEntityBase
    {
        /// <summary>
        /// Raw #include statement.
        /// </summary>
        public string RawLine { get; private set; }
        public string Metadata { get; private set; }
        public Option[] Options { get; set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="fileName">Textual name of the file.</param>
        /// <param name="raw">Raw #include statement as it was supplied.</param>
        public IncludedFile(string fileName, string raw)
        {
            this.Name    = fileName;
            this.RawLine = raw;
            // Options starts empty rather than null. Only the four-argument constructor can
            // replace it with null.
            this.Options = new Option[ 0 ];
        }
        /// <summary>
        /// Without this overload Metadata stays null, and Equals treats null and empty as different
        /// values.
        /// </summary>
        public IncludedFile( string fileName, string raw, string metadata ) : this( fileName, raw )
        {
            this.Metadata = metadata;
        }
        public IncludedFile(string fileName, string raw, string metadata, Option[] options ) : this( fileName, raw, metadata )
        {
            this.Options = options;
        }

        /// <summary>
        /// Tests if the two objects are equal.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns></returns>
        public override bool Equals( object obj )
        {
            IncludedFile other = obj as IncludedFile;
            // Two includes are equal only when the name, raw line and metadata match and every
            // option matches in the same order.
            if (other == null || this.Name != other.Name || this.RawLine != other.RawLine)
                return false;
            if (this.Metadata != other.Metadata)
                return false;

            if (this.Options == null && other.Options == null)
                return true;

            if ((this.Options != null && other.Options == null)
                || (this.Options == null && other.Options != null)
                || this.Options.Length != other.Options.Length)
            {
                return false;
            }

            for (int i = 0; i < this.Options.Length; i++)
            {
                if (!this.Options[ i ].Equals( other.Options[ i ] ))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a unique hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Metadata and Options are left out of the hash. Equal objects still hash alike
            // because Equals also requires Name and RawLine to match.
            return HashCode.Combine(this.Name, this.RawLine);
        }
    }
}
