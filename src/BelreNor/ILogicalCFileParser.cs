using BelreNor.Code.Types;

namespace BelreNor.Parsers.Utils
{
    /// <summary>
    /// Builds the logical view of a C source or header file.
    /// </summary>
    public interface ILogicalCFileParser
    {
        LogicalCSource ParseSourceFileContents(string source_code);
        LogicalCHeader ParseHeaderFileContents(string source_code);
    }
}
