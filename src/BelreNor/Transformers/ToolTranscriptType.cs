namespace BelreNor.Transformers
{
    /// <summary>
    /// The kind of a line of tool output.
    /// </summary>
    public enum ToolTranscriptType
    {
        /// <summary>
        /// This is the first member, value 0, so a ToolTranscript whose Type was never set reports
        /// None.
        /// </summary>
        None,
        Error,
        Warning,
        Message
    }
}
