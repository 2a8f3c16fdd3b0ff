/*
 * Base for parsers of tool output, where subclasses fill Errors, Warnings and Messages through the
 * protected setters when ParseOutput runs. The constructor starts each as an empty array, so they
 * are not null before parsing.
 */
namespace BelreNor.Transformers
{
    public abstract class Transformer
    {
        public ToolTranscript[] Errors { get; protected set; }
        public ToolTranscript[] Warnings { get; protected set; }
        public ToolTranscript[] Messages { get; protected set; }

        public Transformer()
        {
            Messages = new ToolTranscript[0];
            Warnings = new ToolTranscript[0];
            Errors = new ToolTranscript[0];
        }

        public abstract void ParseOutput(string[] toolOutput, int exit_code, bool exit_error);

        public abstract void ParseOutput(string[] toolOutput, bool suppressCommonToolWarnings, int exit_code, bool exit_error);

        public abstract ToolMemoryConsumptionInfo ParseMemoryConsumptionInformation(string[] toolOutput);
    }
}
