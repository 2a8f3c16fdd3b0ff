using System;

namespace BelreNor.Transformers
{
    /// <summary>
    /// A single item within the class list (.ToolOutput)
    /// </summary>
    public class ToolTranscript
    {
        /// <summary>
        /// Gets or sets the filename associated with this transcript.
        /// </summary>
        /// <value>
        /// The filename.
        /// </value>
        public string Filename { get; set; }

        /// <summary>
        /// Gets or sets the line number associated with this transcript.
        /// </summary>
        /// <value>
        /// The line number.
        /// </value>
        public int LineNumber { get; set; }

        /// <summary>
        /// Gets or sets the column number associated with this line number.
        /// </summary>
        /// <value>
        /// The column number.
        /// </value>
        public int ColumnNumber { get; set; }

        /// <summary>
        /// Gets or sets the message associated with this transcript.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// the transcript type.
        /// </summary>
        public ToolTranscriptType Type { get; set; }

        /// <summary>
        /// Are these ToolTranscripts equivalent?
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Null, and any object that is not a ToolTranscript, compares unequal.
            ToolTranscript other = obj as ToolTranscript;
            if (other == null)
                return false;

            // Filename and Message are compared ignoring case. Both must be non-null on this and
            // on other, because ToLower is called on each of them.
            if(this.Filename.ToLower() == other.Filename.ToLower() 
                && this.ColumnNumber == other.ColumnNumber
                && this.LineNumber == other.LineNumber
                && this.Message.ToLower() == other.Message.ToLower()
                && this.Type == other.Type)
                    return true;
            return false;
        }

        /// <summary>
        /// Only the numeric fields and Type are hashed. The strings compare case-insensitively, so
        /// leaving them out keeps transcripts that differ only in case on the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(this.LineNumber, this.ColumnNumber, this.Type);
        }
    }
}
