/*
 * Turns compiler console output into error, warning and message transcripts, and reads
 * memory-usage figures from the same output. ParseOutput classifies each line through ParseLine.
 * When the run succeeded it demotes errors to warnings. It appends unclassified lines to the
 * previous transcript as continuation text. The suppressing overload then drops known
 * licence-notice and configuration-word warnings. ParseMemoryConsumptionInformation finds the
 * program-memory and data-memory summary lines and reads two hexadecimal figures from each.
 * Results land in the base class's Errors, Warnings and Messages members.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Transformers
{
    /// <summary>
    /// This class "transforms" the output of the C32 compiler.
    /// </summary>
    public class C32Transformer : Transformer
    {
        /// <summary>
        /// Parses the specified tool output.
        /// </summary>
        /// <param name="toolOutput">The tool output.</param>
        /// <param name="suppressCommonToolWarnings">if common tool warnings are suppressed(optional)</param>
        public override void ParseOutput(string[] toolOutput, bool suppressCommonToolWarnings, int exit_code, bool exit_error)
        {
            // The full parse runs first, so the filter sees the warnings it just produced; errors
            // and messages are never filtered.
            ParseOutput(toolOutput, exit_code, exit_error);
            if (suppressCommonToolWarnings)
            {
                List<ToolTranscript> toolTranscripts = new List<ToolTranscript>();
                foreach (ToolTranscript transcript in this.Warnings)
                {
                    // Warnings whose message contains either licence-notice text are dropped here.
                    if (transcript.Message.Contains("ignored due to an invalid license")
                        || transcript.Message.Contains("Disable the option or visit http://www.microchip.com/c32 to purchase a full standard-edition license"))
                        continue;
                    if (transcript.Message.Contains("missing configuration setting for config word"))
                        continue;
                    toolTranscripts.Add(transcript);
                }
                Warnings = toolTranscripts.ToArray();
            }
        }

        public override void ParseOutput(string[] toolOutput, int exit_code, bool exit_error)
        {
            if (toolOutput == null)
                throw new ArgumentException("toolOutput passed null.");
            List<ToolTranscript> errors = new List<ToolTranscript>();
            List<ToolTranscript> warnings = new List<ToolTranscript>();
            List<ToolTranscript> messages = new List<ToolTranscript>();
            ToolTranscript lastTranscript = null;
            foreach (string line in toolOutput)
            {
                ToolTranscript transcript = ParseLine(line);
                // An error is demoted to a warning only when the exit code is zero and no exit
                // error was reported.
                if (exit_code == 0
                    && !exit_error
                    && transcript.Type == ToolTranscriptType.Error)
                    transcript.Type = ToolTranscriptType.Warning;

                switch (transcript.Type)
                {
                    case ToolTranscriptType.Error:
                        errors.Add(transcript);
                        break;
                    case ToolTranscriptType.Warning:
                        warnings.Add(transcript);
                        break;
                    case ToolTranscriptType.Message:
                        messages.Add(transcript);
                        break;
                    default:
                        // A line ParseLine leaves as None is continuation text: '\r' becomes a
                        // newline and the trimmed text is appended to the last classified
                        // transcript. The continue skips updating lastTranscript, so several
                        // continuation lines attach to the same transcript. An unclassified first
                        // line becomes the attach point without joining any list.
                        if (lastTranscript != null)
                        {
                            string lineToParse = line.Replace("\r", Environment.NewLine);
                            lastTranscript.Message += Environment.NewLine + lineToParse.Trim();
                            continue;
                        }
                        break;
                }

                lastTranscript = transcript;
            }

            // Each call replaces all three arrays rather than adding to them.
            Errors = errors.ToArray();
            Warnings = warnings.ToArray();
            Messages = messages.ToArray();
        }

        /// <summary>
        /// Parses the line.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns></returns>
        static ToolTranscript ParseLine(string line)
        {
            string trimLine = line.Trim();

            ToolTranscript transcript = new ToolTranscript();
            // None with the raw line as message is the default result; ParseOutput treats it as
            // continuation.
            transcript.Type = ToolTranscriptType.None;
            transcript.Message = line;
            string transcriptType;
            // These prefixes carry no file name. Three characters are cut, then a leftover "0:" or
            // ':'. E.g. "::0:warning: x" gives "0:warning: x" and then "warning: x"; the type is
            // the text before the next colon.
            if (trimLine.StartsWith(@":::")
                || trimLine.StartsWith(@":0::")
                || trimLine.StartsWith(@"::0:")
                || trimLine.StartsWith(@":0:0:"))
            {
                //These things are termed as basic outputs, and are prefaced e.g. :::.
                trimLine = trimLine.Substring(3);

                //This screws up with the second colon being the '0' for col.
                if (trimLine.StartsWith("0"))
                    trimLine = trimLine.Substring(2);
                else if (trimLine.StartsWith(":"))
                    trimLine = trimLine.Substring(1);

                int endOfWarningType = trimLine.IndexOf(':');
                // Without a colon after the type the line stays unclassified.
                if (endOfWarningType < 0) return transcript;

                transcript.Filename = string.Empty;
                transcriptType = trimLine.Substring(0, endOfWarningType).Trim().ToLower();
                transcript.Message = trimLine.Substring(endOfWarningType + 1).Trim();
            }

            else
            {
                if (trimLine.ToLower().StartsWith(@"pic32-gcc.exe"))
                {
                    transcript.Filename = @"pic32-gcc.exe";
                    transcript.LineNumber = transcript.ColumnNumber = 1;
                    transcript.Message = trimLine.Substring(@"pic32-gcc.exe:".Length).Trim();
                    transcript.Type = ToolTranscriptType.Error;
                    return transcript;
                }
                // Fewer than two colons cannot hold a file and line, so the line stays
                // unclassified.
                if (trimLine.Count(x => x == ':') < 2) return transcript;
                // A drive-letter path such as "C:\src\a.c:12:5: error: x" starts the colon search
                // at index 2, so the file name keeps its "C:".
                int indexToStartParseFrom = (trimLine[1] == ':' && (trimLine[2] == '\\' || trimLine[2] == '/')) ? 2 : 0;
                int indexOfFirstColon = trimLine.IndexOf(':', indexToStartParseFrom);
                transcript.Filename = trimLine.Substring(0, indexOfFirstColon).Trim();

                // The remainder keeps the colon after the file name, e.g. ":12:5: error: x", so
                // the line number starts at index 1.
                trimLine = trimLine.Substring(indexOfFirstColon, trimLine.Length - indexOfFirstColon);   
                
                //Last Version
                int endOfLineDigitMark = trimLine.IndexOf(':', 1);
                if (endOfLineDigitMark < 0) return transcript;
                int endOfColumnDigitMark = trimLine.IndexOf(':', endOfLineDigitMark + 1);
                int endOfWarningTypeLabel = trimLine.IndexOf(':', endOfColumnDigitMark + 1);

                // A line number that is not numeric becomes 1.
                string lineNumber = trimLine.Substring(1, endOfLineDigitMark - 1);
                int ln;
                if (!int.TryParse(lineNumber, out ln))
                {
                    transcript.LineNumber = 1;
                }
                else
                    transcript.LineNumber = ln;

                int columnCharacterCount = endOfColumnDigitMark - endOfLineDigitMark - 1;

                // With no third colon the column end is -1, so the count is negative. E.g. ":12:
                // undefined reference" gives -1-3-1 = -5. That case becomes an error with column 1
                // and message "undefined reference".
                if (columnCharacterCount < 0)
                {
                    transcript.ColumnNumber = 1;
                    transcript.Message = trimLine.Substring(endOfLineDigitMark + 1, trimLine.Length - endOfLineDigitMark - 1).Trim();
                    transcript.Type = ToolTranscriptType.Error;
                    return transcript;
                }

                //See if column has digits.
                lineNumber = trimLine.Substring(endOfLineDigitMark + 1, endOfColumnDigitMark - endOfLineDigitMark - 1);
                // A column that is not numeric becomes 1.
                if (!int.TryParse(lineNumber, out ln))
                {
                    transcript.ColumnNumber = 1;
                }
                else
                {
                    lineNumber = trimLine.Substring(endOfLineDigitMark + 1, columnCharacterCount);
                    transcript.ColumnNumber = ln;
                }

                // With no fourth colon the located transcript is returned as None, which
                // ParseOutput treats as continuation text.
                if (endOfWarningTypeLabel < 0) return transcript;
                transcript.Message = trimLine.Substring(endOfWarningTypeLabel + 1, trimLine.Length - endOfWarningTypeLabel - 1).Replace("\r", Environment.NewLine).Trim();
                // E.g. ":12:5: warning: unused" gives type "warning" and message "unused".
                transcriptType = trimLine.Substring(endOfColumnDigitMark + 1, endOfWarningTypeLabel - endOfColumnDigitMark - 1).Trim().ToLower();
            }
            // "fatal error" and "error" map to Error, and "note" maps to Message. Any other label
            // restores the raw line as message and stays None, so it is handled as continuation.
            switch (transcriptType)
            {
                case "warning":
                    transcript.Type = ToolTranscriptType.Warning;
                    break;
                case "fatal error":
                case "error":
                    transcript.Type = ToolTranscriptType.Error;
                    break;
                case "note":
                    transcript.Type = ToolTranscriptType.Message;
                    break;
                default:
                    transcript.Message = line;
                    break;
            }


            return transcript;
        }

        /// <summary>
        /// Parses the memory consumption information.
        /// </summary>
        /// <param name="toolOutput">The tool output.</param>
        /// <returns></returns>
        public override ToolMemoryConsumptionInfo ParseMemoryConsumptionInformation(string[] toolOutput)
        {
            // Both summary lines must be present, or a FormatException is thrown after the null
            // check.
            if (toolOutput == null)
                throw new ArgumentException("toolOutput passed null.");
            ToolMemoryConsumptionInfo memoryConsumptionInfo = new ToolMemoryConsumptionInfo();
            int total, consumed;

            //Getting program Memory Consumption
            if (!_GetMemoryInformation(toolOutput, "Total Program Memory used", out total, out consumed))
                throw new FormatException("No information regarding Program Memory Consumption found.");

            //Set the program memory consumption
            memoryConsumptionInfo.ProgramMemoryTotal = total;
            memoryConsumptionInfo.ProgramMemoryConsumed = consumed;

            //Data Memory Consumption
            if (!_GetMemoryInformation(toolOutput, "Total Data Memory used", out total, out consumed))
                throw new FormatException("No information regarding Data Memory Consumption found.");
            memoryConsumptionInfo.DataMemoryTotal = total;
            memoryConsumptionInfo.DataMemoryConsumed = consumed;

            return memoryConsumptionInfo;
        }

        /// <summary>
        /// Each figure is read as hex digits following an 'x' character, e.g. "0x200" reads as 512.
        /// </summary>
        const char byteSeperator = 'x';

        /// <summary>
        /// The first line containing the token is used. The first 'x' after the token gives the
        /// consumed figure and the next 'x' gives the total. Both outputs are zeroed first, so a
        /// false return leaves them at 0.
        /// </summary>
        public bool _GetMemoryInformation(string[] toolOutput, string token, out int total, out int consumed)
        {
            total = consumed = 0;
            int indexOfToken;
            string lineContainingText = _SearchWithinInput(toolOutput, token, out indexOfToken);
            if (lineContainingText == null)
                return false;
            indexOfToken += token.Length;

            indexOfToken = lineContainingText.IndexOf(byteSeperator, indexOfToken);
            consumed = _GetHexNumberFromString(lineContainingText, indexOfToken + 1);
            // Stepping past the first 'x' makes the second search find the following one.
            indexOfToken++;
            indexOfToken = lineContainingText.IndexOf(byteSeperator, indexOfToken); //Second Byte Stop!
            total = _GetHexNumberFromString(lineContainingText, indexOfToken + 1);
            return true;
        }

        /// <summary>
        /// Searches within the lines the token specified.
        /// </summary>
        /// <param name="linesToSearch">The lines to search.</param>
        /// <param name="stringToSearch">The string to search.</param>
        /// <param name="indexWithinLine">out: Indicates Index of token within the line.</param>
        /// <returns> Line where token is found, if no token is found, returns  null </returns>
        string _SearchWithinInput(string[] linesToSearch, string stringToSearch, out int indexWithinLine)
        {
            // The first line containing the text wins, and the out index is -1 when none does.
            foreach (string line in linesToSearch)
            {
                int index = line.IndexOf(stringToSearch);
                if (index > -1)
                {
                    indexWithinLine = index;
                    return line;
                }
            }
            indexWithinLine = -1;
            return null;
        }

        /// <summary>
        /// Gets the hex number from string.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="indexWhereNumberBegins">The index where number begins.</param>
        /// <returns></returns>
        int _GetHexNumberFromString(string line, int indexWhereNumberBegins)
        {
            // The number ends at the next space or the end of the line, e.g. "200 bytes" reads
            // "200" as 512. Text that does not parse yields 0.
            int result = line.IndexOf(' ', indexWhereNumberBegins);
            result = result < 0 ? line.Length : result;
            int hexNumEquivalent = 0;
            string hexNum = line.Substring(indexWhereNumberBegins, result - indexWhereNumberBegins);
            int.TryParse(hexNum, System.Globalization.NumberStyles.HexNumber, null, out hexNumEquivalent);
            return hexNumEquivalent;
        }
    }
}
