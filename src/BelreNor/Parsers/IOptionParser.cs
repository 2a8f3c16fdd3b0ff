namespace BelreNor.Parsers
{
    /// <summary>
    /// Parses "--key=value1;value2" style options out of a line of text.
    /// </summary>
    public interface IOptionParser
    {
        /// <summary>
        /// Returns the options found in line, in order.
        /// </summary>
        Option[] ParseOptions(string line);
        /// <summary>
        /// Returns the options together with the leading positional argument.
        /// </summary>
        AllOptions ParseAllOptions(string line);
    }
}
