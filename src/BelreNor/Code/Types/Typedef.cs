using System;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Represents a C typedef declaration.
    /// </summary>
    public class Typedef : CEntityBase
    {
        /// <summary>
        /// Raw type declaration.
        /// </summary>
        public string RawDeclaration { get; set; }

        /// <summary>
        /// Indicates if this typedef is a complex type (ie. uses a "{}" code block for structure/union/enum type declarations).
        /// </summary>
        public bool IsComplex { get; set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="raw_declaration">Raw type declaration.</param>
        public Typedef(string raw_declaration)
        {
            this.RawDeclaration = raw_declaration;
            // Name stays unset here. The other constructors chain through this one, so it supplies
            // the non-complex default.
            this.IsComplex = false;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">The alias name for this typedef.</param>
        /// <param name="raw_declaration">Raw type declaration.</param>
        public Typedef(string name, string raw_declaration)
            : this(raw_declaration)
        {
            this.Name = name;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">The alias name for this typedef.</param>
        /// <param name="is_complex">Indicates if this typedef is a complex type (ie. uses a "{}" code block for structure/union/enum type declarations).</param>
        /// <param name="raw_declaration">Raw type declaration.</param>
        public Typedef( string name, bool is_complex, string raw_declaration )
            : this(name, raw_declaration)
        {
            // Runs after the chained constructors, so is_complex overrides the false default.
            this.IsComplex = is_complex;
        }

        /// <summary>
        /// Tests if two objects are equal.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            Typedef reference = obj as Typedef;
            if (reference == null)
                return false;
            // IsComplex is not compared, so typedefs that differ only in it are equal.
            return this.RawDeclaration == reference.RawDeclaration
                    && this.Name == reference.Name;
        }

        /// <summary>
        /// Returns a hash code that agrees with Equals.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Combines exactly the two fields that Equals compares.
            return HashCode.Combine(this.Name, this.RawDeclaration);
        }

        /// <summary>
        /// Creates a textual representation of the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Flattens to one line. Tabs become spaces first, so each tab in the result marks a
            // former line break. Example: "struct {", newline, "\tint a;", newline, "}" gives
            // "struct {\t int a;\t}". Only Environment.NewLine is replaced.
            return this.RawDeclaration.Replace( "\t", " " ).Replace( Environment.NewLine, "\t" );
        }
    }
}
