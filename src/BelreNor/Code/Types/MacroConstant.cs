using System;
using System.Linq;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Represents a C preprocessor macro based constant (ie. a "#define" preprocessor directive).
    /// </summary>
    public class MacroConstant : CEntityBase
    {
        /// <summary>
        /// The constant's textual value (ie. the body of the constant).
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Collection of textual lines that constitute the constant's value.
        /// </summary>
        public string[] ValueLines { get; set; }

        /// <summary>
        /// Indicates if this constant is a flag (ie. has no associated value/body).
        /// </summary>
        public bool IsFlag { get { return this.Value == null || string.IsNullOrEmpty( this.Value.Trim() ); } }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">The constant's name.</param>
        /// <param name="value">The constant's associated value.</param>
        public MacroConstant(string name, string value)
        {
            this.Name = name;
            // A null value is stored as empty. IsFlag treats empty and whitespace-only values
            // alike as flags.
            this.Value = string.IsNullOrEmpty(value) ? string.Empty : value;
            this.ValueLines = new string[0];
            this.RawBody = string.Empty;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">The constant's name.</param>
        /// <param name="value">The constant's unprocessed, single-line value.</param>
        /// <param name="value_lines">Collection of textual lines that constitute the constant's value.</param>
        /// <param name="raw_definition">Raw text output of this constant object.</param>
        public MacroConstant(string name, string value, string[] value_lines, string raw_definition)
            : this(name, value)
        {
            // Replaces the empty defaults that the two-argument constructor set.
            this.ValueLines = value_lines;
            this.RawBody = raw_definition;
        }

        /// <summary>
        /// Tests if two objects are equal.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            MacroConstant reference = obj as MacroConstant;
            if (reference == null)
                return false;

            // ValueLines are compared element by element in order, and RawBody must match as well.
            return this.Name == reference.Name && this.Value == reference.Value
                        && this.ValueLines.SequenceEqual( reference.ValueLines )
                        && this.RawBody == reference.RawBody;
        }

        /// <summary>
        /// Returns a unique hash code for the object.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashes only Name and Value, which are a subset of what Equals compares, so equal
            // constants hash alike.
            return HashCode.Combine(this.Name, this.Value);
        }

        /// <summary>
        /// Creates a textual representation of the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Name is left-aligned in a 30-character field. MAX with value 10 gives "#define " and
            // MAX followed by 27 spaces, then "10".
            return string.Format( "#define {0, -30}{1}", Name, Value );
        }

        /// <summary>
        /// Creates a multi-line textual representation of the constant's ValueLines member.
        /// </summary>
        /// <returns></returns>
        public string ValueLinesToString()
        {
            string lines = string.Empty;
            // A null ValueLines gives an empty string.
            if ( this.ValueLines != null )
            {
                foreach ( string line in this.ValueLines )
                    lines += line + " \\" + Environment.NewLine;
            }
            return lines;
        }
    }
}
