namespace BelreNor.Code.Types
{
    /// <summary>
    /// Base class that represents all C based types (ie. basic types, enums, structures, unions, etc.).
    /// </summary>
    public class CType : CEntityBase
    {
        /// <summary>
        /// Indicates that this type is a complex declaration (ie. enum, union, or struct).
        /// </summary>
        public bool IsComplex { get; set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public CType()
        {
            // The implicit base constructor already set Name and RawBody empty; the flag defaults
            // to non-complex.
            this.Name = string.Empty;
            this.IsComplex = false;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">The name of this type (ie. uint8, struct, enum, etc.).</param>
        public CType(string name)
            : this()
        {
            // Runs after this(), so the given name overwrites the empty default; a null name makes
            // ToString return null.
            this.Name = name;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">The name of this type (ie. uint8, struct, enum, etc.).</param>
        /// <param name="is_complex">Complex flag indicator.</param>
        public CType(string name, bool is_complex)
            : this(name)
        {
            // The flag is applied last, after the chained constructors have reset it to false.
            this.IsComplex = is_complex;
        }

        /// <summary>
        /// Creates a textual representation of the type (ie. its name).
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
