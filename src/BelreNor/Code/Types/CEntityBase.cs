using System.Linq;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Base class that all C code entities inherit from (sort of).
    /// </summary>
    public class CEntityBase
    {
        /// <summary>
        /// Name of the entity.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The raw entity definition with no parsing (may include comments, spacing, etc.).
        /// </summary>
        public string RawBody { get; set; }

        /// <summary>
        /// Line number where the beginning of the entity was located in a source file.
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// Column number where the beginning of the entity was located in a source file.
        /// </summary>
        public int ColumnNumber { get; set; }

        /// <summary>
        /// Raw index that points to the beginning of this entity in the file's raw source code.
        /// </summary>
        public int SourceCodeIndex { get; set; }

        /// <summary>
        /// Raw index that points to the end of this entity in the file's raw source code.
        /// </summary>
        public int SourceCodeEndIndex { get; set; }

        /// <summary>
        /// The number of source code characters this entity consumes.
        /// </summary>
        public int SourceCodeLength { get { return SourceCodeEndIndex - SourceCodeIndex; } }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public CEntityBase()
        {
            // Both strings start empty rather than null; the indices stay 0, so SourceCodeLength
            // is 0 here.
            this.RawBody = this.Name = string.Empty;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="name">The name of the entity.</param>
        /// <param name="start_index">Raw index that points to the beginning of this entity in the file's raw source code.</param>
        /// <param name="end_index">Raw index that points to the end of this entity in the file's raw source code.</param>
        public CEntityBase(string name, int start_index, int end_index)
        {
            // This overload never sets RawBody, so it stays null unless a caller assigns it.
            this.Name = name;
            // SourceCodeLength is end minus start, e.g. start 10 and end 25 give 15; nothing
            // checks order, so end below start gives a negative length.
            this.SourceCodeIndex    = start_index;
            this.SourceCodeEndIndex = end_index;
        }
    }
}
