using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using BelreNor.Code.Types;

namespace BelreNor.Parsers
{
    using BelreNor.Code;
    using System.Collections;

    /// <summary>
    /// Text-level parser for C sources and headers. The comment removers and blankers replace text
    /// with spaces instead of deleting it, so positions found in their output apply to their input;
    /// RemoveAllExternCBlocks is the exception.
    /// </summary>
    public class CFileParser : ICFileParser
    {
        //=============================================================================

                IOptionParser options_parser
        {
            get;
            set;
        }

        /// <summary>
        /// In this class, options_parser is read only by GetIncludedFileListWithMetadata, once for
        /// each include found.
        /// </summary>
        public CFileParser(IOptionParser option_parser)
        {
            this.options_parser = option_parser;
        }

        //=============================================================================

        /// <summary>
        /// Removes all whitespace at the end of a file to reveal the full extension
        /// handling cases where its a file path (ie a.b\c\node.h$(spaces)$
        /// </summary>
        /// <param name="fileList"></param>
        /// <returns></returns>
        public List<string> FilterHeaderFiles(List<string> fileList)
        {
            if(fileList == null)
                throw new ArgumentException("fileList is Null");

            List<string> result = new List<string>();

            foreach(var file in fileList)
            {
                // Only spaces are trimmed, not tabs or line breaks, and the trimmed name is what
                // is returned.
                string cleanedString = RemoveTrailingWhiteSpaces(file);

                if(IsThisAHeaderFile(cleanedString))
                    result.Add(cleanedString);
            }

            return result;
        }

        //=============================================================================

        private static string RemoveTrailingWhiteSpaces(string file)
        {
            return file.TrimEnd(' ');
        }

        //=============================================================================

        public bool IsThisAHeaderFile(string file)
        {
            file = file.ToLower();

            if(file.Contains(".h"))
            {
                int start_index = file.LastIndexOf(".h");

                // True only when ".h" is the last two characters, ignoring case: "node.H" passes,
                // "node.hpp" and "a.h.bak" do not. For "x.h", ".h" is at 1 = 3 - 2.
                if(file.Length - 2 == start_index)
                    return true;
            }

            return false;
        }

        //=============================================================================

        static string executable_block_start = "!~";

        /// <summary>
        /// Matches "#ifdef __cplusplus", extern "C" { and "#endif", plus one whitespace character
        /// after it, which is removed with them. IgnoreCase lets "c" match too.
        /// </summary>
        static string extern_c_block_start_regex = @"(#\s*ifdef\s+__cplusplus)\s*(extern\s+""c""\s*{\s*)(#\s*endif)\s";

        /// <summary>
        /// The closing wrapper is "#ifdef __cplusplus", "}", "#endif", matched case-sensitively.
        /// </summary>
        static string extern_c_block_end_regex = @"(#\s*ifdef\s+__cplusplus)\s+}\s+(#\s*endif)";

        //=============================================================================

        public List<string> GetMultilineCommentedBlocks(string sourceCode)
        {
            // found results
            List<string> results = new List<string>();

            // current start index (for paging)
            int currentSourceCodeIndex = 0;

            if(sourceCode == null)
                throw new ArgumentException("sourceCode passed null");

            sourceCode = RemoveAllSingleLineComments(sourceCode);

            int findIndex;

            while((findIndex = sourceCode.IndexOf("/*", currentSourceCodeIndex)) > -1)
            {
                int endCommentTagIndex = sourceCode.IndexOf("*/", findIndex + 2);

                // if we couldn't find the end comment tag for whatever reason
                // we take entire rest of source code as its contents
                if(endCommentTagIndex < 0)
                    endCommentTagIndex = sourceCode.Length;

                string foundMultilineComment = sourceCode.Substring(findIndex + 2, endCommentTagIndex - findIndex - 2);

                results.Add(foundMultilineComment);

                // start new page at the end of this comment
                currentSourceCodeIndex = endCommentTagIndex + 2;

                if(currentSourceCodeIndex >= sourceCode.Length)
                    currentSourceCodeIndex = sourceCode.Length;
            }

            return results;
        }

        //=============================================================================

        public List<string> GetSingleLineCommentedBlocks(string source_code)
        {
            // found results
            List<string> results = new List<string>();

            // single line comments regex
            var regex = new Regex(@"(\/\/)(.*)");
            // '.' stops at '\n', so each result is the rest of its line after "//", with the
            // characters of Environment.NewLine trimmed from both ends.
            int current_index = 0;

            while(true)
            {
                var match_object = regex.Match(source_code, current_index);

                if(match_object.Success)
                {
                    // skip the '//' part and extract the actual comment text
                    string comment = source_code.Substring(match_object.Index + 2, (match_object.Length - 2)).Trim(Environment.NewLine.ToCharArray());

                    results.Add(comment);

                    // The next search starts after this line's text, so each line gives at most
                    // one comment.
                    current_index = match_object.Index + match_object.Length;
                }
                else
                    break;
            }

            return results;
        }

        //=============================================================================

        public List<ExecutableBlock> ParseExecutableBlocks(string source_code, string filename = "")
        {
            // Line-comment blocks come first in the result and block-comment ones after, each
            // group in source order.
            var results = new List<ExecutableBlock>();

            // get all the single line executable block comments
            results.AddRange(this.ParseSingleLineExecutableBlocks(source_code, filename));

            // get all the multi line executable block comments
            results.AddRange(this.ParseMultilineExecutableBlocks(source_code, filename));

            return results;
        }

        //=============================================================================

        public List<ExecutableBlock> ParseSingleLineExecutableBlocks(string source_code, string filename = "")
        {
            var results = new List<ExecutableBlock>();

            // retrieve list of single line commented blocks
            var commented_blocks = this.GetSingleLineCommentedBlocks(source_code);

            // loop & try to parse each block into an ExecutableBlock
            foreach(var block in commented_blocks)
            {
                // A comment is executable when its trimmed text starts with "!~". The block's text
                // is everything after the first "!~", so "// !~ run()" gives " run()". false is
                // passed here for line comments.
                if(block.Trim().StartsWith(CFileParser.executable_block_start))
                {
                    results.Add(new ExecutableBlock(block.Substring(block.IndexOf(CFileParser.executable_block_start) + CFileParser.executable_block_start.Length)
                        , false, filename));
                }
            }

            return results;
        }

        //=============================================================================

        public List<ExecutableBlock> ParseMultilineExecutableBlocks(string source_code, string filename = "")
        {
            var results = new List<ExecutableBlock>();

            // retrieve list of multiline commented blocks
            var commented_blocks = this.GetMultilineCommentedBlocks(source_code);

            // loop & try to parse each block into an ExecutableBlock
            foreach(var block in commented_blocks)
            {
                if(block.Trim().StartsWith(CFileParser.executable_block_start))
                {
                    // true is passed for block comments. They come from
                    // GetMultilineCommentedBlocks, so a "!~" inside a line comment is not found
                    // twice.
                    results.Add(new ExecutableBlock(block.Substring(block.IndexOf(CFileParser.executable_block_start) + CFileParser.executable_block_start.Length)
                        , true, filename));
                }
            }

            return results;
        }

        //=============================================================================

        public string RemoveAllSingleLineComments(string source_code)
        {
            return RemoveAllSingleLineComments(source_code, false);
        }

        //=============================================================================

        public string RemoveAllSingleLineComments(string source_code, bool preserve_file_metadata)
        {
            // Each character is copied, blanked to a space, or (for a held-back '/') written one
            // step later, so positions in the output match the input. Callers use positions found
            // in this output against the original text. A line comment is blanked up to, not
            // including, its line break, and tabs inside it are kept.
            if(source_code == null)
                throw new ArgumentException("source_code passed null");

            // bool whether or not the next character will be judged as a comment
            bool will_be_a_single_line_comment = false;

            // bool whether currently a comment region
            bool in_comment_region = false;

            // create new string that is the same length to guarentee no buffer issues 
            StringBuilder result = new StringBuilder(source_code.Length + 2);

            // loop through the entire source code looking for single line comments
            for(int source_index = 0; source_index < source_code.Length; source_index++)
            {
                char c = source_code[source_index];

                // if we are not in a comment region
                // and we are preserving metadata
                // and the current char is a compiler preprocessor token, '#'
                if(!in_comment_region
                    & preserve_file_metadata
                    && c == '#')
                {
                    // we need to test whether this file is an included file
                    // which will have metadata in a single line comment which will need to be ignored

                    // find out if this preprocessor line is an 'include'
                    int peek_index = source_index + 1;

                    // there might be a space, vtab, or tab, before the include token
                    while(peek_index < source_code.Length && char.IsWhiteSpace(source_code[peek_index++]));

                    // After the skip loop, peek_index is one past the first non-whitespace
                    // character after '#', so peek_index - 1 is where "include" must start. For "#
                    // include", the loop reads 1, 2 and 3 and stops at 4, and Substring(3, 7) is
                    // "include". The compare is case-sensitive.
                    string include_substring = "include";

                    // at the end of the while loop peek_index will be 2 characters past the 'include' string

                    if(peek_index < (source_code.Length - include_substring.Length)
                        && (source_code.Substring(peek_index - 1, include_substring.Length) == include_substring))
                    {
                        // determine what line, if any, contains both the '#' token and the single should-preserved comment
                        int preserved_comment_line_index = source_code.IndexOf("//", source_index);
                        // The kept span runs through the line's Environment.NewLine, or to the end
                        // of the text when there is none. A "//" past that point belongs to a
                        // later line and is not kept.
                        int preserved_comment_line_end = source_code.IndexOf(Environment.NewLine, source_index);

                        if(preserved_comment_line_end < 0)
                            preserved_comment_line_end = source_code.Length;
                        else
                            preserved_comment_line_end = preserved_comment_line_end + Environment.NewLine.Length;

                        // if there is a comment line after the preprocessor token and preceeding the first newline char
                        // we should preserve it in the output string
                        if(preserved_comment_line_index > 0
                            && preserved_comment_line_index < preserved_comment_line_end)
                        {
                            // copy the entire line into the result string
                            while(source_index < preserved_comment_line_end)
                                result.Append(source_code[source_index++]);

                            // for loop will increment the counter well
                            // pass it
                            source_index--;

                            // The copied line bypasses the state machine, so the metadata comment
                            // on an include line reaches the output unblanked.
                            goto PARSE_LOOP;
                        }
                    }
                }         

                // string and character literals, and block comments, are copied whole: a '//' inside them is no comment
                if(!in_comment_region && (c == '"' || c == '\'' || (c == '*' && will_be_a_single_line_comment)))
                {
                    if(will_be_a_single_line_comment)
                        result.Append('/');
                    will_be_a_single_line_comment = false;

                    // a literal ends at its unescaped closing quote or at the end of its line
                    int literal_end = (c == '*') ? source_code.IndexOf("*/", source_index + 1) + 1 : source_index + 1;
                    while(c != '*' && literal_end < source_code.Length && source_code[literal_end] != c && source_code[literal_end] != '\n')
                        literal_end += (source_code[literal_end] == '\\') ? 2 : 1;

                    if(literal_end <= source_index || literal_end >= source_code.Length)
                        literal_end = source_code.Length - 1;

                    // The copy includes literal_end, so a quoted "a//b" comes through unchanged.
                    // source_index then jumps to literal_end, and the loop's increment resumes
                    // after it.
                    result.Append(source_code, source_index, literal_end - source_index + 1);
                    source_index = literal_end;

                    goto PARSE_LOOP;
                }

                // if the current character is a '/' and we're not in a comment region
                if(c == '/' & !in_comment_region)
                {
                    // if this character will be a single line comment
                    if(will_be_a_single_line_comment)
                    {
                        // start a whole single line comment region
                        in_comment_region = true;

                        // blank the char
                        result.Append(' ');
                    }
                    else
                    {
                        // mark that this char _could_ be a single line comment
                        will_be_a_single_line_comment = true;

                        // The first '/' is held back unwritten. The next character decides whether
                        // it opens a line comment, opens a block comment copied whole by the
                        // branch above, or was a plain '/' flushed below.
                        goto PARSE_LOOP;
                    }
                }
                else  if(will_be_a_single_line_comment && !in_comment_region)
                {
                    // we had a false alarm with the last character being maybe a single comment line
                    // the current character t tells us otherwise

                    will_be_a_single_line_comment = false;

                    // A held-back '/' followed by anything but '/', '*' or a quote is written now,
                    // ahead of the current character.
                    result.Append('/');
                }

                // if we're in the region already
                if(in_comment_region)
                {
                    // if endline then stop comment region
                    in_comment_region = will_be_a_single_line_comment = !(c == '\r' || c == '\n');
                }

                // if we're in comment region, blank out all chars except tabs
                if(in_comment_region && c != '\t')
                    c = ' ';

                // append the current character
                result.Append(c);

                PARSE_LOOP: ;
            }

            // A '/' held back as the last character is written here so it is not lost.
            if(will_be_a_single_line_comment && !in_comment_region)
                result.Append('/');

            return result.ToString();
        }

        /////////////////////////////////////////////////////////////////////////////

        // result type for our "GetIncludedFileListWithMetadata" function
        public IncludedFile[] GetIncludedFileListWithMetadata(string source_code)
        {
            // Lists every "#include <x>" or "#include "x"" together with any comment after it on
            // the same line, separated only by spaces or tabs, as metadata. "#include <a.h> //
            // opt=1" gives name "a.h" and metadata "opt=1", which is passed to
            // options_parser.ParseOptions.
            if(source_code == null)
                throw new ArgumentException("source_code passed null");

            // clean source code of single line comments
            // & multiline comments
            // but preserve the "#include <FILE.H> // metadata" comments

            source_code = RemoveAllMultilineComments(RemoveAllSingleLineComments(source_code, true), false, true) + Environment.NewLine;

            // found results
            List<IncludedFile> include_list = new List<IncludedFile>();

            // regex to parse each include line for the filename & any metadata
            string regex = @"(#)\s*(include)\s*(?:[<\""])\s*(.*?)\s*(?:[>\""])[ \t]*((/\*((?>(?:(?>[^*]+)|\*(?!/))*))\*/)|(//((.*?))\r?\n)){0,1}";

            // compile to cached .NET object
            Regex pattern = new Regex(regex, RegexOptions.Multiline | RegexOptions.IgnoreCase);

            // The Environment.NewLine appended above lets the "//" metadata alternative, which
            // needs a line break, match on the last line.
            int current_index = 0;

            // loop & find all occurances
            while(current_index < source_code.Length)
            {
                // attempt to match the next index
                var match = pattern.Match(source_code, current_index);

                // A failed match reports index 0 and length 0; the else branch ends the loop.
                current_index = match.Index + match.Length;

                if(match.Success)
                {
                    // capture groups
                    string raw_line = match.Groups[0].ToString();
                    int raw_line_startindex = match.Index;
                    string filename = match.Groups[3].ToString(); // filename is in group 3 of our regex

                    // consume the metadata whether it be in a single-line comment or a multi-line comment
                    // the metadata, if present, is included in the first result
                    // metadata can be in two group indices. '// foo' or '/* foo */'
                    string multi_line_metadata = match.Groups[6].ToString().Trim();
                    string single_line_metadata = match.Groups[8].ToString().Trim(); // should remove newline char

                    // grab whether it is multiline or single line

                    string raw_metadata = string.IsNullOrEmpty(multi_line_metadata) ? single_line_metadata : multi_line_metadata;

                    // remove all newlines from raw metadata (as we're parsing the first line that is a preprocessor include, theres no need for additional lines of copy)
                    raw_metadata = raw_metadata.Replace(Environment.NewLine, " ");

                    // give normal metadata function
                    include_list.Add(new IncludedFile(filename, raw_line, raw_metadata, this.options_parser.ParseOptions(raw_metadata)));
                }
                else
                    break;
            }

            return include_list.ToArray();
        }

        public List<string> GetIncludedFileList(string source_code)
        {
            IncludedFile[] includes = this.GetIncludedFileListWithMetadata(source_code);
            List<string> result = new List<string>();

            foreach(IncludedFile inc in includes)
                result.Add(inc.Name);

            return result;
        }

        /////////////////////////////////////////////////////////////////////////////

        public string RemoveAllMultilineComments(string source_code)
        {
            return RemoveAllMultilineComments(source_code, false);
        }

        public string RemoveAllMultilineComments(string source_code, bool ignore_comments_that_end_in_single_line)
        {
            return RemoveAllMultilineComments(source_code, ignore_comments_that_end_in_single_line, false);
        }

        public string RemoveAllMultilineComments(string source_code, bool ignore_comments_that_end_in_single_line, bool preserve_file_metadata)
        {
            // Block comments are blanked to spaces except '\r' and '\n', so lines and character
            // positions stay as in the input. With ignore_comments_that_end_in_single_line,
            // comments that close before the next line break are kept. With
            // preserve_file_metadata, a block comment opening on an "include" line is kept.
            if (source_code == null)
                throw new ArgumentNullException("source_code");

            // bool whether or not the next character will be judged as a comment
            bool will_be_a_comment = false;

            // bool whether currently a comment region
            bool in_comment_region = false;

            // bool used to determine whether comment region is followed by newline
            bool was_previously_in_region = false;

            // cache of end comment index, to make indexof faster
            int end_index_cache = -1;

            // create new string that is the same length to guarentee no buffer issues 
            StringBuilder result = new StringBuilder(source_code.Length + 2);

            // loop through the entire source code looking for multi line comments
            for(int source_index = 0; source_index < source_code.Length; source_index++)
            {
                char c = source_code[source_index];

                // will_be_a_comment stays true while a comment is open, so
                // was_previously_in_region stays true too and a '*' inside a comment cannot open
                // another one. It is cleared on the first character after will_be_a_comment drops.
                if(!will_be_a_comment)
                    was_previously_in_region = false;

                // if we are not in a comment region
                // and we are preserving metadata
                // and the current char is a compiler preprocessor token, '#'
                if(!in_comment_region
                    & preserve_file_metadata
                    && c == '#')
                {
                    // we need to test whether this file is an included file
                    // which will have metadata in a single line comment which will need to be ignored

                    // find out if this preprocessor line is an 'include'
                    int peek_index = source_index + 1;

                    // there might be a space, vtab, or tab, before the include token
                    while(peek_index < source_code.Length && char.IsWhiteSpace(source_code[peek_index++]));

                    string include_substring = "include";

                    // at the end of the while loop peek_index will be 2 characters past the 'include' string

                    if(peek_index < (source_code.Length - include_substring.Length)
                        && (source_code.Substring(peek_index - 1, include_substring.Length) == include_substring))
                    {
                        // determine what line, if any, contains both the '#' token and the single should-preserved comment
                        int preserved_comment_line_start_index = source_code.IndexOf("/*", source_index);
                        int preserved_comment_line_end_index = source_code.IndexOf("*/", source_index);
                        int preserved_comment_line_end = source_code.IndexOf(Environment.NewLine, source_index);

                        if(preserved_comment_line_end_index < 0)
                            preserved_comment_line_end_index = source_code.Length - 2;

                        if(preserved_comment_line_end < 0)
                            preserved_comment_line_end = preserved_comment_line_end_index + 1;

                        // if there is a comment line after the preprocessor token and preceeding the first newline char
                        // we should preserve it in the output string
                        if(preserved_comment_line_start_index > 0
                            && (preserved_comment_line_start_index < preserved_comment_line_end_index)
                                && (preserved_comment_line_start_index < preserved_comment_line_end))
                        {
                            // copy the entire line into the result string
                            while(source_index < preserved_comment_line_end_index + 2)
                                result.Append(source_code[source_index++]);

                            // for loop will increment the counter well
                            // pass it
                            source_index--;

                            goto PARSE_LOOP;
                        }
                    }
                }

                // if we already know the end index of the comment
                // dont go forward in the program
                // just blank out the entire sectoin
                if(source_index == end_index_cache)
                {
                    // reset cached stuff
                    was_previously_in_region = in_comment_region = will_be_a_comment = false;
                    end_index_cache = -1;

                    // append 2 spaces for the two comment chars
                    result.Append(' ');
                    result.Append(' ');

                    source_index++;

                    continue;
                }

                // if the current character is a '/' and no comment start is pending
                if(c == '/' & !will_be_a_comment)
                {
                    // this char _could_ be the start of a muli line comment
                    will_be_a_comment = true;
                }
                else
                {
                    if(c == '*' & will_be_a_comment && !was_previously_in_region)
                    {
                        // This is -1 when the comment never closes; source_index never equals -1,
                        // so the region then runs to the end of the text.
                        end_index_cache = source_code.IndexOf("*/", source_index);

                        in_comment_region = true;
                        was_previously_in_region = true;

                        // comments that start and end on the same line are treated as "intentional commenting"
                        // and are kept in the output

                        if(ignore_comments_that_end_in_single_line)
                        {
                            int newline_index = source_code.IndexOf(Environment.NewLine, source_index);

                            if(newline_index <= source_index || newline_index >= end_index_cache)
                            {
                                // keep the multi line comment start tag & continue as normal
                                result.Append('/');
                                result.Append('*');

                                will_be_a_comment = in_comment_region = false;

                                end_index_cache = -1;

                                goto PARSE_LOOP;
                            }
                            else
                            {
                                // delete the start of this comment in the result
                                result.Append(' ');
                            }
                        }
                        else
                        {
                            // start blanketing out all comment chars
                            result.Append(' ');
                        }
                    }
                    else if(will_be_a_comment && !in_comment_region)
                    {
                        // we had a false alarm with the last character being maybe a multi line comment
                        // the current character t tells us otherwise

                        will_be_a_comment = false;

                        // A held-back '/' not followed by '*' is written here, ahead of the
                        // current character.
                        result.Append('/');
                    }

                    // if we're in comment region, blank out all chars except newlines
                    if(in_comment_region && c != '\r' && c != '\n')
                        c = ' ';

                    // append the current character
                    result.Append(c);
                }

                PARSE_LOOP: ;
            }

            // finish the comment region we started so we dont leak the open comment token
            if(will_be_a_comment && !in_comment_region)
                result.Append('/');

            return result.ToString();
        }

        //=============================================================================

        /// <summary>
        /// This function removes the "extern C" wrappers from a file.
        /// 
        /// <remarks>
        /// C++ has two types of extern blocks:
        /// Single function/variable: extern "C" void foo(void);
        /// Entire blocks: extern "C" { ... }
        /// </remarks>
        /// </summary>
        /// <param name="source_code"></param>
        /// <returns></returns>
        public string RemoveAllExternCBlocks(string source_code, out int block_count)
        {
            string result = source_code;
            block_count = 0;

            // scan the file over and over for "extern C" tokens.
            // repeat until there are no more matches for any of the tokens.
            while(true)
            {
                // search for extern C tokens
                Match match = Regex.Match(result, extern_c_block_start_regex,
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

                // Each pass removes at most one opening and one closing wrapper, and the
                // declarations between them stay. Unlike the comment removers, this shortens the
                // text, so positions taken before it no longer apply.
                bool found_start_token = match.Success;

                if(found_start_token)
                {
                    // remove just the "extern 'C'" token that the regex pattern found
                    result = result.Remove(match.Index, match.Length);
                    ++block_count;
                }

                // search for extern closing c tag
                match = Regex.Match(result, extern_c_block_end_regex, RegexOptions.Compiled);

                bool found_closing_token = match.Success;

                if(found_closing_token)
                {
                    // remove just the closing token that the regex pattern found
                    result = result.Remove(match.Index, match.Length);
                    // block_count counts wrappers, not regions: one wrapped region gives 2.
                    ++block_count;
                }

                // if we could not find either token, break out
                if(false == found_start_token &&
                    false == found_closing_token
                    )
                    break;
            }

            return result;
        }

        //=============================================================================

        public string BlankAllPreProcessorStatements(string source_code)
        {
            // Blanks every preprocessor directive to spaces but keeps control characters, so line
            // breaks, tabs and positions are unchanged. Text inside comments is left as is, so a
            // '#' in a comment starts nothing.
            if(source_code == null)
                throw new ArgumentNullException("source_code");

            StringBuilder output = new StringBuilder(source_code.Length + 10);

            bool processor_cmd = false;
            bool is_comment = false, in_multiline_comment = false;
            char last_non_ws_char = '\0';

            for(int i = 0; i < source_code.Length; i++)
            {
                char c = source_code[i];
                char next = (i < source_code.Length - 1) ? source_code[i + 1] : '\0';

                // start of comment
                if(c == '/' && next == '/')
                    is_comment = true;
                // end of comment
                else if(is_comment && c == '\n')
                    is_comment = false;
                // start of multiline comment
                if(c == '/' && next == '*')
                    in_multiline_comment = true;
                else if(in_multiline_comment && c == '*' && next == '/')
                    in_multiline_comment = false;

                if(in_multiline_comment || is_comment)
                {
                    // commented chars are left untouched
                }
                else
                {
                    // The '#' itself is blanked too, because processor_cmd is set before the
                    // blanking test.
                    if(c == '#') processor_cmd = true;
                    // A directive continues past a line break when the last character before the
                    // break, ignoring spaces and control characters, is a backslash. '\r' is a
                    // control character, so a backslash before "\r\n" continues the line just as
                    // one before '\n' does.
                    if(processor_cmd && c == '\n' && last_non_ws_char != '\\') processor_cmd = false;
                    if(!char.IsControl(c) && c != ' ') last_non_ws_char = c;

                    // blank all processor statements
                    if(processor_cmd && !char.IsControl(c)) c = ' ';
                }

                output.Append(c);
            }

            return output.ToString();
        }

        public List<FunctionPrototype> ParseFunctionPrototypes(string source_code)
        {
            if(source_code == null)
                throw new ArgumentNullException("source_code");

            // remove all unwanted comments in the source code
            source_code = this.RemoveAllSingleLineComments(source_code);
            source_code = this.RemoveAllMultilineComments(source_code);

            // blank all processor statements
            source_code = this.BlankAllPreProcessorStatements(source_code);

            // split source by single lines
            string[] raw_lines = source_code.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            // Candidates are the text between semicolons, so only text ending in ')' right before
            // a ';' can be read as a prototype.
            List<FunctionPrototype> found_signatures = new List<FunctionPrototype>();

            foreach(var raw_line in raw_lines)
            {
                var line = Helpers.TrimAllWhitespaceCharacters(raw_line);

                var new_signature = this.parse_function_prototype(line);

                if(new_signature == null)
                    continue;

                found_signatures.Add(new_signature);
            }

            return found_signatures;
        }

        private FunctionPrototype parse_function_prototype(string line)
        {
            // find via regex
            /*
             * group 1 = return type (including pointer indirection ie int*)
             * group 2 = function name
             * group 3 = parameters
             */
            string regex = @"(.*?[*]*)\s*((?:[a-z_][a-z0-9_]*))\s*\(\s*(.*?)\s*\){1}$";

            // The candidate must end with ')'. Singleline lets '.' cross line breaks, so a
            // prototype spread over several lines still matches.
            Regex pattern = new Regex(regex, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            Match match = pattern.Match(line);

            // erase all newlines from the source code before doing anything
            line = line.Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');

            if(match.Success)
            {
                string return_type = match.Groups[1].ToString();
                string func_name = match.Groups[2].ToString();
                string parameters = match.Groups[3].ToString();

                // Only trailing '*' are allowed in the return type. "char*" passes, while "char *
                // const" rejects the candidate, as does a return type holding '[', ']' or any
                // invalid character.
                if(contains_invalid_chars(return_type.TrimEnd('*'), new char[] { '*', '[', ']' }))
                    return null;

                // parse all parameters into FunctionParameter entities
                List<FunctionParameter> return_parameters = new List<FunctionParameter>();

                // Empty text or exactly "void" means no parameters.
                if(string.IsNullOrEmpty(parameters) == false && (parameters != "void"))
                {
                    // split parameter string by commas
                    string[] params_raw = parameters.Split(new char[] { ',' });

                    foreach(string param in params_raw)
                    {
                        // An empty piece, such as one from "int a,,int b" or a trailing comma,
                        // rejects the prototype.
                        if(string.IsNullOrEmpty(param.Trim()))
                            return null;

                        // Each parameter goes through the extern-variable parser, so "const char
                        // *s" is read as "extern const char *s;". Any piece that parser cannot
                        // read rejects the whole prototype.
                        var vars = this.ParseExternedVariableDeclarations("extern " + param + ";");

                        if(vars == null || vars.Count == 0)
                            return null;

                        FunctionParameter nparam = new FunctionParameter(vars[0]);

                        return_parameters.Add(nparam);
                    }
                }

                // after all multi line comments are removed
                // make sure its not a typedef
                if(Helpers.GetFirstWord(return_type) == "typedef")
                    return null;

                bool is_extern = false;

                // check if it starts with the extern modifier
                if(Regex.IsMatch(return_type, @"\b(extern)\b"))
                {
                    // Only the word is removed and its spaces stay, so "extern int" becomes "
                    // int".
                    return_type = Regex.Replace(return_type, @"\b(extern)\b", "");
                    is_extern = true;
                }

                // add the signature found to our memory
                var sig = new FunctionPrototype(return_type, func_name, return_parameters.ToArray(), is_extern);

                return sig;
            }
            else
                return null;
        }

        static char[] invalid_chars_for_functions = { '!', '@', '#', '$', '%', '^', '&', '-', '=', '~', '{', '+', '.', '<', '>', '/', '?', ':', '\'', '"', '\\', '|', '`', '}' };

        private static bool contains_invalid_chars_for_functions(string expression)
        {
            foreach(var badchar in CFileParser.invalid_chars_for_functions)
            {
                if(expression.Contains(badchar))
                    return true;
            }

            return false;
        }

        private static List<FunctionParameter> parse_each_parameter(string param_raw, bool discard_params_with_null_type)
        {
            // our result
            List<FunctionParameter> result = new List<FunctionParameter>();

            // empty string
            param_raw = param_raw.Trim();

            // our string whose type is nullable, ie (char* bar, void* foo)
            var regex = new Regex(@"(\/\*([\w  \t*]*)\*\/)?[ \t]*([A-Za-z_](\w+)?)", RegexOptions.IgnoreCase);

            int search_index = 0;

            // iterate through all found matches

            while(true)
            {
                Match match = regex.Match(param_raw, search_index);

                if(!match.Success)
                    break;

                search_index = match.Index + match.Length;

                // the type of the variable
                // has the multiline comment token already been removed? yes.
                string foundType = match.Groups[2].Value;

                if(string.IsNullOrEmpty(foundType))
                {
                    if(discard_params_with_null_type)
                        continue;

                    foundType = "void";
                }

                // the name of the variable
                string foundName = match.Groups[3].Value.Trim(new char[] { ' ', '_' });

                result.Add(new FunctionParameter(foundType, foundName));
            }

            return result;
        }

        public List<FunctionPrototype> ParseMacroFunctionPrototypes(string source_code, string[] functions_to_ignore, bool discard_null_parameter_type_funcs)
        {
            if(source_code == null)
                throw new ArgumentNullException("source_code");

            // remove all unwanted comments in the source code
            source_code = this.RemoveAllSingleLineComments(source_code);

            // this is a hack to make sure the macro constant begins on a newline
            source_code = Environment.NewLine + this.RemoveAllMultilineComments(source_code, true);

            // find via regex
            /*
             * group 4 = user comment (return type)
             * group 6 = function name
             * group 7 = parameters
             */
            string regex = @"[\r?\n][ \t]*#[ \t]*([ \t]*\\[ \t]*\r?\n)*[ \t]*define([ \t]*\\[ \t]*\r?\n)*[ \t]*(\/\*((.)*)\*\/)?[ \t]*([A-Za-z_]\w+)\((.*?)\)";

            // Block comments were removed with ignore_comments_that_end_in_single_line set, so
            // same-line type comments survive for this pattern. The pattern needs a line-break
            // character before the directive's line, which is why Environment.NewLine was put in
            // front. As for any function-like macro, '(' must follow the name directly.
            Regex pattern = new Regex(regex, RegexOptions.Multiline | RegexOptions.IgnoreCase);

            // found Results
            List<FunctionPrototype> found_func_prototypes = new List<FunctionPrototype>();

            int search_index = 0;

            while(true)
            {
                Match match = pattern.Match(source_code, search_index);

                if(!match.Success)
                    break;

                search_index = match.Index + match.Length;

                // potential user comment, ie #define bar (int foo) /* returns int */
                var user_comment = match.Groups[4].Value;

                // defaults to void
                if(string.IsNullOrEmpty(user_comment))
                    user_comment = "void";

                // macro function name, ie "bar"
                var func_name = match.Groups[6].Value;

                // make sure this function is not ignored!
                if(is_function_filtered(func_name, functions_to_ignore))
                    continue;

                // the parameter list, ie "int foo"
                var param_list_raw = match.Groups[7].Value;

                // parse each invidiual param from the parameter string into a FunctionParameter object
                var param_list = parse_each_parameter(param_list_raw, discard_null_parameter_type_funcs);

                // create a new object for this entity
                var fp = new FunctionPrototype(user_comment, func_name, param_list.ToArray());

                // update its raw source code properties, less the newline put in front of the source code
                populate_source_indices(fp, match);
                // The match begins at the line-break character before the directive's line, and
                // the searched text carries an extra Environment.NewLine in front. With "\r\n",
                // "#define fn(a)" at offset 0 becomes a match at index 1 of length 14. The start
                // is then 1 + 1 - 2 = 0 and the end is 14 - 2 = 12, the ')' in the caller's text.
                // This holds only because the comment removers keep character positions.
                fp.SourceCodeIndex += 1 - Environment.NewLine.Length;
                fp.SourceCodeEndIndex -= Environment.NewLine.Length;

                // add it to our result list because this is a valid function
                found_func_prototypes.Add(fp);
            }

            return found_func_prototypes;
        }

        /// <summary>
        /// The end is inclusive: a match at 10 of length 5 covers 10 to 14, the same range
        /// BlankEntitiesFromSourceCode blanks.
        /// </summary>
        private static void populate_source_indices(CEntityBase entitiy, Match m)
        {
            // update its raw source code properties
            entitiy.SourceCodeIndex = m.Index;
            entitiy.SourceCodeEndIndex = m.Index + m.Length - 1;
        }

        public List<FunctionPrototype> ParseMacroFunctionPrototypes(string source_code, string[] functions_to_ignore)
        {
            return this.ParseMacroFunctionPrototypes(source_code, functions_to_ignore, true);
        }

        public List<FunctionPrototype> ParseMacroFunctionPrototypes(string source_code)
        {
            return this.ParseMacroFunctionPrototypes(source_code, new string[] { });
        }

        /// <summary>
        /// Names are compared exactly but case-insensitively; a null list filters nothing.
        /// </summary>
        private static bool is_function_filtered(string function_name, string[] ignored_functions)
        {
            if(ignored_functions == null)
                return false;

            function_name = function_name.ToLower();

            foreach(var func_to_ignore in ignored_functions)
            {
                if(func_to_ignore.ToLower() == function_name)
                    return true;
            }

            return false;
        }

        //=========================================
        /// <summary>
        /// Extracts the macro function name.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="line_remaining">The line remaining.</param>
        /// <returns></returns>
        private static string ExtractFunctionName(string line, out string line_remaining)
        {
            // The name is the trimmed text before the first '(' and line_remaining starts at that
            // '('. Without a '(', the result is null and line_remaining is the input.
            line_remaining = line;

            // find the starting function parameter token
            int params_ind = line.IndexOf('(');

            // cannot be a function if there is no params token
            if(params_ind < 0)
                return null;

            // extract the func name from the substring!
            string res = line.Substring(0, params_ind).Trim();

            // put the rest back into the out
            line_remaining = line.Substring(params_ind).Trim();

            return res;
        }

        //=========================================
        /// <summary>
        /// Extracts the parameters from a macro function.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns></returns>
        private static string ExtractParameters(string line, bool discard_null_types)
        {
            // the result to output
            string output = "void";

            // find the starting function parameter token
            int params_ind = line.IndexOf('(');

            // if there are parameters
            if(params_ind > -1)
            {
                int end_ind = line.IndexOf(')');

                if(end_ind < 0)
                    return null;

                // reject a closing paren that comes before the opening one
                if((params_ind >= end_ind) || (end_ind - params_ind + 2 < 1))
                    return null;

                // ie "(int foo, int* bar)"
                string[] param_list = line.Substring(params_ind + 1, end_ind - params_ind - 1).Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                // if the parameter list is null...
                if(param_list.Length == 0)
                    return output;

                // type-name pair, ie "int foo"
                List<string> type_name_pairs = new List<string>();

                // loop through each parameter & parse the data into the type
                // check for the formatting if it contains a comment
                for(int i = 0; i < param_list.Length; i++)
                {
                    // iterate param
                    string param = param_list[i].Trim();

                    // after this function call, 'param' wont contain the type name
                    // it has been extracted away (removed from the variable)
                    string foundType = CFileParser.ExtractType(param, out param);

                    // this is an error, we cant allow multiline comments token
                    // found when its not matched to a data type
                    if(foundType == null)
                        return output;

                    // make sure the found type isn't simply "/* comment */"

                    var isVoid = foundType == "void";

                    if(isVoid && discard_null_types)
                        return null;

                    // add our variable found
                    type_name_pairs.Add(foundType + " " + param.Trim(new char[] { ' ', '_' }));
                }

                output = string.Empty;

                foreach(var type_name_pair in type_name_pairs)
                {
                    // add to our output string
                    output += type_name_pair + ", ";
                }

                // remove last comma from output string
                output = output.Trim(new char[] { ' ', ',' });
            }

            return output;
        }

        //=========================================
        /// <summary>
        /// Extracts the data type at the beginning of a string.
        /// Generally used to seperate out data types in "int* foo" (minus the * & foo)
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="line_remaining">The line remaining.</param>
        /// <returns></returns>
        private static string ExtractType(string line, out string line_remaining)
        {
            string result = "void";

            // place original text into "output var"
            line_remaining = line;

            // if starts with user comment, extract the type as it preceeds the name

            if(line.StartsWith("/*"))
            {
                int end_comment_index = line.IndexOf("*/");

                // we must have an end token and be at least one character
                // in between, because a comment wrapper must have an actual comment
                // ie "/* blah */"
                if(end_comment_index < 1)
                    return null;

                // if there is only the opening comment start token, bail
                if(line.Length < end_comment_index + 4)
                    return null;

                result = line.Substring(2, end_comment_index - 2).Trim();

                // update the output line with the remainder of this string
                line_remaining = line.Substring(end_comment_index + 2).Trim();
            }

            return result;
        }

        public List<MacroConstant> ParseMacroConstants(string source_code)
        {
            return ParseMacroConstants(source_code, true);
        }

        public List<MacroConstant> ParseMacroConstants(string source_code, bool discard_gaurd_constants)
        {
            if(source_code == null)
                throw new ArgumentNullException("source_code");
            
            source_code = this.RemoveAllSingleLineComments(source_code);
            source_code = this.RemoveAllMultilineComments(source_code);

            // find all instances of constant start tags. ie. "#define"

            string regex = @"(#[ \t]*(([ \t]*\\[ \t]*\r?\n)*))([ \t]*define)([ \t]*\\[ \t]*\r?\n)*([ \t]*(((\\[ \t]*\r?\n))|(((.*)[ \t]*(\\[ \t]*\r?\n))*([ \t]*(.*)[ \t]*\r?\n))))";
            // Group 6 is the text after "define", through any backslash-continued lines, up to the
            // line break of the last one. Every alternative ends in a line break, so a #define on
            // the final line with no line break after it is not found.
            Regex pattern = new Regex(regex, RegexOptions.Multiline | RegexOptions.IgnoreCase);

            int search_index = 0;

            // store all found const to be returned at end
            List<MacroConstant> result = new List<MacroConstant>();

            while(search_index < source_code.Length)
            {
                // try & match the next index
                Match current_match = pattern.Match(source_code, search_index);

                // A failed match reports index 0 and length 0; the else branch ends the loop.
                search_index = current_match.Index + current_match.Length;

                // if we found it, separate token by tabs to detect the header
                if(current_match.Success)
                {
                    // group 6 is the actual text in the regex ("pattern")
                    string matched_text = current_match.Groups[6].ToString();

                    // divide text by line continuations for parsing
                    string[] rawLines = Regex.Split(matched_text, @"(\\[ \t]*\r?\n)");

                    // The split pattern has a capture group, so Regex.Split also returns the
                    // continuation separators as entries; add_line trims those to nothing and
                    // drops them. A name holding '(' fails the invalid-character test below, so
                    // function-like macros are left to ParseMacroFunctionPrototypes.
                    if(rawLines.Length == 0)
                        continue;

                    // copy first line of string list
                    string tempLine = Helpers.ReplaceAllWhitespaceWithSingleSpace(rawLines[0]);

                    // grab first word, which is the constInfo
                    string constantName = Helpers.GetFirstWordBySpace(tempLine);

                    // a good (non-invalid) constant header cannot have certain characters in it!
                    if(contains_invalid_chars(constantName))
                        continue;

                    // grabs the proper type/value portion of the line
                    // grabs index of constant's name in the line, and then skips it and grabs the rest
                    string value = rawLines[0].Substring(rawLines[0].IndexOf(constantName) + (constantName).Length).Trim();

                    // add the first line to our output list
                    List<string> constMultilineValues = new List<string> { value };

                    // go through and add the rest of the lines
                    for(int i = 1; i < rawLines.Length; i++)
                        add_line(constMultilineValues, rawLines[i]);

                    // remove our if in case of only one value and its equal to an empty string
                    if(constMultilineValues.Count == 1 &&
                        string.IsNullOrEmpty(constMultilineValues[0]))
                        constMultilineValues.RemoveAt(0);

                    // removes the type from the constant (isFlag will never have type)
                    string userComment = matched_text.Remove(matched_text.IndexOf(constantName), constantName.Length).Trim();

                    // "#define MAX 10" gives name "MAX", values { "10" } and comment text "10". A
                    // bare "#define FOO" leaves no values, since the single empty value is removed
                    // above.
                    MacroConstant m = new MacroConstant(constantName, userComment, constMultilineValues.ToArray(), current_match.Groups[0].ToString());

                    // Positions cover the whole match, from '#' through the final line break. They
                    // are taken in the comment-stripped text, which keeps the caller's positions.
                    populate_source_indices(m, current_match);

                    // add our found constant
                    result.Add(m);
                }
                else
                {
                    break;
                }
            }   

            // discard the #ifndef _GAURD_WITH_UNDERSCORES_H at the top
            if(discard_gaurd_constants)
                filter_gaurd_block(source_code, result);

            return result;
        }

        /// <summary>
        /// The first constant is dropped as a header guard only when all of these hold: it is a
        /// flag named like "_FOO_H"; an "#ifndef" of that name comes before it; an "#endif" follows
        /// it; and either it is the only constant or the next constant starts before that "#endif".
        /// </summary>
        private static void filter_gaurd_block(string source_code, List<MacroConstant> found_constants)
        {
            // this logic only applies to gaurded header files
            // so if its empty, or if the first constant isn't a flag...

            if(found_constants.Count == 0)
                return;

            // the first entity must be a constant
            if(!found_constants[0].IsFlag)
                return;

            var first_const = found_constants[0];

            var id = first_const.Name;

            // check whether this identifier (constant name) is wrapped with underscores
            // and ends with the letter "H" with any amount of underscores afterwards

            var result = System.Text.RegularExpressions.Regex.Match(id, @"(_+)(H)(_*)$");

            // This test is case-sensitive, and at least one '_' must come right before the final
            // 'H', with only '_' after it. "_FOO_H_" and "FOO_H" match; "FOOH" and "FOO_h" do not.
            if(!result.Success)
                return;

            // look for #ifndef pre-processor at the beginning of the file with this identifier prefix
            // with whitespace afterwards
            result = System.Text.RegularExpressions.Regex.Match(source_code, @"(#)[ \t]*(ifndef)[ \t]*(" + id + @")(\r?\n)", RegexOptions.Multiline);

            // The name must be followed directly by a line break, so trailing spaces after it make
            // this fail.
            if(!result.Success)
                return;

            // make sure the define statement was found before the constant within the gaurd block
            if(!(result.Index < first_const.SourceCodeIndex))
                return;

            // get the end of the block by finding #endif

            var pattern = new System.Text.RegularExpressions.Regex(@"(#)[ \t]*(endif)\s*[\r?\n]?", RegexOptions.Multiline);

            // The first "#endif" at or after the define's start is taken as the guard's end.
            result = pattern.Match(source_code, first_const.SourceCodeIndex);

            if(!result.Success)
                return;

            // ok, we are satisfied that this is the previously typical scenario of
            // #ifndef _FOO_H as the constant gaurd of a header file. Remove the definition
            // since we only care about any other constants after this block finishes

            // if and only if...

            // make sure maybe that we arent inside the gaurd block (coding standards)
            if(found_constants.Count == 1
                || result.Index > found_constants[1].SourceCodeIndex)
                found_constants.RemoveAt(0);
        }

        static char[] chars = { ' ', '\\', '\r', '\n' };

        private static void add_line(List<string> lines, string line)
        {
            // remove all invalid text at the beginning or ending
            // of the raw line before processing
            line = line.Trim(CFileParser.chars);

            // if this line is empty after all illegal processing
            // of course dont include it
            if(string.IsNullOrEmpty(line))
                return;

            // add the valid line into the list
            lines.Add(line);
        }

        /// <summary>
        /// Returns one Variable per declarator of each "extern" statement; statements are the text
        /// between semicolons, after comments and directives are blanked.
        /// </summary>
        public List<Variable> ParseExternedVariableDeclarations(string source_code)
        {
            if(source_code == null)
                throw new ArgumentNullException("source_code");

            // remove all comments
            source_code = this.RemoveAllSingleLineComments(source_code);
            source_code = this.RemoveAllMultilineComments(source_code);

            // remove all processor statements
            source_code = this.BlankAllPreProcessorStatements(source_code);

            // split by finish line code token
            string[] rawLines = source_code.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            // variable list that we found
            List<Variable> results = new List<Variable>();

            bool firstLine = true;

            foreach(var raw_line in rawLines)
            {
                var line = Helpers.TrimAllWhitespaceCharacters(raw_line);

                // Only the first statement has text ahead of "extern" cut off. Every later
                // statement must start with "extern" to match.
                if(firstLine && line.Contains("extern"))
                    line = line.Substring(line.IndexOf("extern"));

                firstLine = false;

                // The invalid set includes '(' and ')', so prototypes and function-pointer
                // declarations are skipped here.
                if(contains_invalid_chars(line))
                    continue;

                var parsedLine = CFileParser.try_parse_variable_declarations(line);

                if(parsedLine == null)
                    continue;

                results.AddRange(parsedLine);
            }

            return results;
        }


        // try to parse a variable declaration line
        // result list is from chained comma declarations
        // ie "int foo, bar;"
        private static Variable[] try_parse_variable_declarations(string line)
        {
            string[] multi_lines = line.Replace(",", " , ").Split(new char[] { ',' });

            // result list
            List<Variable> variables = new List<Variable>();

            // groups of the regex:
            //  group 1 : extern
            //  group 2 : preceeding datatype & qualifiers, ie const volatile unsigned int
            //  group 5 : pointer, name & array declaration, ie "* foobar33[44]"
            //  group 6 : pointer, ie *
            //  group 7 : name, ie foobar33
            //  group 8 : array declaration, ie "[44]"
            //  group 9 : array count/variable name

            string regex = @"^(extern)(((\s+)(?:[a-z_][a-z0-9_]*))+?)(\s*([*]*)\s*((?:[a-z_][a-z0-9_]*))\s*(\[(.*?)\])?)$";
            
            Regex pattern = new Regex(regex, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            // store the extern qualifier so we can prepend it to each line when its the only extern qualifier
            string prefix = string.Empty;

            // Each comma piece is parsed on its own. A piece that does not match is skipped, but a
            // piece that matches and then fails a check returns null. That discards the whole
            // statement, including variables already found in it.
            foreach(string multi_line in multi_lines)
            {
                // After the first declarator, "extern <type> " is put in front of each piece. So
                // "extern int a, *b" yields "extern int a" and "extern int *b". A piece that
                // repeats "extern", as in "extern int a, extern int b", ends up with "extern"
                // inside its type and rejects the statement.
                string current_line = prefix + multi_line.Trim();

                Match match = pattern.Match(current_line);

                if(match.Success)
                {
                    // preceeding qualifers & datatype
                    string preceeding_dtype_and_qualifiers = match.Groups[2].Value.Trim();

                    // variable name
                    string var_name = match.Groups[7].Value.Trim();

                    // declarator: pointer, name & array declaration
                    string ptr = match.Groups[5].Value.Trim();

                    // array declaration
                    string array = match.Groups[8].Value.Trim();

                    // array count oder variable
                    string array_count = match.Groups[9].Value.Trim();

                    // sanity checks on this data

                    // identify if there is an array declaration
                    bool is_array = !string.IsNullOrEmpty(array);

                    // if the value inside the array declaration brackets is empty
                    bool empty_array_count = string.IsNullOrEmpty(array_count);

                    // if the value inside the array declaration is not a number
                    bool non_number_array_count = false == int.TryParse(array_count, out _);


                    if(string.IsNullOrEmpty(preceeding_dtype_and_qualifiers) ||
                        string.IsNullOrEmpty(var_name))
                        return null;

                    // A count that starts with a digit must be a whole integer. "[4]", "[N]" and
                    // "[]" pass; "[4x]" rejects the statement.
                    if(is_array && !empty_array_count && non_number_array_count &&
                        char.IsNumber(array_count[0]))
                        return null;

                    {
                        // if there is no whitespace after the preceeding dtype sequence
                        int pdtp_index = match.Groups[2].Index;
                        // The lazy type group can split the last type word when no other split
                        // leaves a name. For example, "extern foo" matches as type "fo" and name
                        // "o". A letter, digit or '_' right after group 2 shows such a split, so
                        // the last type word is moved back onto the name. Here that gives name
                        // "foo" and an empty type, which the check below rejects.
                        int pdtp_length = match.Groups[2].Value.Length;

                        // quickly check if there is actually whitespace there
                        var raw_line = match.Groups[0].Value;
                        int index = (pdtp_index + pdtp_length);

                        if(index < raw_line.Length)
                        {
                            var c = raw_line[index];

                            if(c != '*' && (char.IsLetterOrDigit(c) || c == '_'))
                            {
                                var preceeding_dtype_and_qualifier_words = Helpers.GetWords(preceeding_dtype_and_qualifiers);

                                preceeding_dtype_and_qualifiers = string.Empty;

                                for(int i = 0; i < preceeding_dtype_and_qualifier_words.Count - 1; i++)
                                    preceeding_dtype_and_qualifiers += preceeding_dtype_and_qualifier_words[i] + " ";

                                preceeding_dtype_and_qualifiers.Trim();

                                // the last word belongs to the variable name
                                var_name = preceeding_dtype_and_qualifier_words[preceeding_dtype_and_qualifier_words.Count - 1] + var_name;

                                ptr = var_name + array;
                            }
                        }
                    }

                    /*
                     keywords are likely to be caught by this regex as they
                     can be followed by whitespace and an alpha char,
                     ie "extern unsigned"
                     so a name that is a known qualifier is rejected
                     */
                    if(Helpers.GetWords(preceeding_dtype_and_qualifiers).Contains("extern") ||
                        Variable.IsQualifierKnown(var_name) ||
                        string.IsNullOrEmpty(var_name) ||
                        string.IsNullOrEmpty(preceeding_dtype_and_qualifiers))
                        return null;

                    // create a new variable and add it to the list we are amending
                    variables.Add(new Variable(preceeding_dtype_and_qualifiers, ptr));

                    // prepend the "extern" declaration and datatype to
                    // comma separated declarations that **only declare extern once**
                    if(string.IsNullOrEmpty(prefix))
                        prefix = "extern " + preceeding_dtype_and_qualifiers + " ";
                }
            }

            return variables.ToArray();
        }

        /////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Determines whether the specified expression contains invalid chars.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns></returns>
        static char[] invalid_chars = { '(', ')', '!', '@', '#', '$', '%', '^', '&', '-', '=', '~', '{', '+', '.', '<', '>', '/', '?', ':', '\'', '"', '\\', '|', '`', '}' };
        private static bool contains_invalid_chars(string expression)
        {
            return contains_invalid_chars(expression, new char[] { });
        }

        /// <summary>
        /// The extra list may be null; its characters are tested in addition to invalid_chars.
        /// </summary>
        private static bool contains_invalid_chars(string expression, char[] even_more_chars_to_match_against)
        {
            foreach(var badchar in CFileParser.invalid_chars)
            {
                if(expression.Contains(badchar))
                    return true;
            }

            if(even_more_chars_to_match_against != null)
            {
                foreach(var badchar in even_more_chars_to_match_against)
                {
                    if(expression.Contains(badchar))
                        return true;
                }
            }

            return false;
        }

        //=========================================
        // Parses typedef functions
        // this function can return a list of null objects if it was only given
        // a cleansed text string (comment free, processor free, etc)

        /*
         Note: this function will remove all typedef declarations from the code

         it will not remove any nested typedefs
         */
        public List<Typedef> ParseTypedefs(string source_code, out string blanked_code_output)
        {
            // Returns one Typedef per "typedef ... ;" and sets blanked_code_output to the caller's
            // text with those spans blanked. Positions found in the comment-stripped copy apply to
            // the original because the comment removers keep positions.
            if(source_code == null)
                throw new ArgumentNullException("source_code");

            List<Typedef> output = new List<Typedef>();

            // remove all multi comments
            var result = this.RemoveAllMultilineComments(source_code);

            // remove single line comments
            result = this.RemoveAllSingleLineComments(result);

            // list of indices to blank out in the source code after we're finished with parsing
            List<TextBlock> block_list = new List<TextBlock>();

            int current_index = 0;

            // get all the typedefs
            int index;
            while((index = result.IndexOf("typedef", current_index)) > -1)
            {
                // advance to the next word
                current_index = (index + 7);

                // make sure this is actually the typedef keyword and not just another keyword
                if(this_is_not_a_valid_keyword_index(result, index))
                    continue;

                // find the last character of the typedef by terminating codon
                int end_index = find_termination_index(result, index);

                // An unbalanced body ends the whole search, so typedefs after it are not returned.
                if(end_index < 0)
                    break;

                // parse our raw extracted string into a proper entity class
                output.Add(parse_typedef(extract_typedef_block(result, index, end_index), index));

                // add this block index to our list of blocks to delete
                block_list.Add(new TextBlock { start_index = index, end_index = end_index });
            }

            if(block_list.Count > 0)
            {
                var blanked_output = source_code.ToCharArray();

                // remove all the in source code typedef blocks
                // because they dont belong in thier C classic counterparts
                //  ie the header file would normally not contain the typedef
                //  but rather the typedef'd structure

                foreach(var block in block_list)
                {
                    // end_index is the ';' and the loop stops before it, so each typedef is
                    // blanked up to, but not including, its ';'. Line breaks inside it are blanked
                    // as well.
                    for(int i = block.start_index; i < block.end_index; i++)
                        blanked_output[i] = ' ';
                }

                blanked_code_output = new string(blanked_output);
            }
            else
                blanked_code_output = source_code;

            return output;
        }

        /// <summary>
        /// Only the character before the hit is tested; "my_typedef", for example, is skipped.
        /// </summary>
        private bool this_is_not_a_valid_keyword_index(string source_code, int index)
        {
            // make sure this is actually the first keyword in the chain
            // if there is an alpha numeric character directly before the typedef keyword, ignore it
            if(index > 0)
            {
                char c = source_code[index - 1];
                return (char.IsLetterOrDigit(c) || c == '_');
            }
            else
                return false;
        }

        /// <summary>
        /// end_index is inclusive here, so the block ends with the ';'.
        /// </summary>
        private static string extract_typedef_block(string source_code, int index, int end_index)
        {
            // Don't blank the text at this time
            // we'll do that after we've removed the comments, to ensure a smooth string

            // make sure we trim it so that it doesnt contain unnecessary whitespace chars
            string sub = source_code.Substring(index, (end_index + 1) - index).Trim();
            
            return sub;
        }

        private static Typedef parse_typedef(string raw, int start_index)
        {
            string type_name = string.Empty;

            string trailing_text = string.Empty;

            // get the starting index of the typedef name ending block
            // we want to to remove comments in this going forwards direction
            int code_block_end_index = raw.LastIndexOf('}');

            // is this a struct?
            bool is_struct;
            // A '}' after position 0 marks a braced body. The name is then the last word after the
            // last '}', so "} Foo;" gives "Foo". Otherwise the name is the last word of the whole
            // text, as "u32" in "typedef unsigned int u32;".
            if(code_block_end_index > 0)
            {
                trailing_text = raw.Substring(code_block_end_index);
                is_struct = true;
            }
            else
            {
                trailing_text = raw;
                is_struct = false;
            }

            var words = Regex.Matches(trailing_text, @"\w+").Cast<Match>().Select(m => m.Value).ToArray();

            type_name = words[words.Length - 1];

            var typedef = new Typedef(type_name, is_struct, raw);

            typedef.SourceCodeIndex = start_index;
            // This end is one past the ';' (raw starts at "typedef" and ends with ';'), unlike
            // populate_source_indices, which stores the last character.
            typedef.SourceCodeEndIndex = start_index + raw.Length;

            return typedef;
        }

        /// <summary>
        /// Finds the termination index of a found typedef in source code.
        /// This function uses a stack that is incremented (push) when there is an opening code body
        /// curly-brace, and then decremented (pop) with there is a closing code body curly-brace --
        /// when an ending statement is finally reached, and the stack is emtpy (ie the code body has closed)
        /// the index is returned.
        /// </summary>
        /// <param name="source_code">The source_code.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        private static int find_termination_index(string source_code, int index)
        {
            // count of '{' found - count of '}' found
            int code_body_start_count = 0;
            int end_index = -1;

            // Scanning starts after the 7-letter keyword, and the first ';' at brace depth 0 ends
            // the typedef. In "typedef struct { int a; } T;" that is the ';' after T. The result
            // is -1 when there is no such ';'.
            for(int i = (index + 7); i < source_code.Length; i++)
            {
                // add or subtract a curly-brace if found
                char c = source_code[i];

                // increment or decrement depending on the open or close curly bracket count
                if(c == '{')
                    code_body_start_count++;
                else if(c == '}')
                    code_body_start_count--;

                // end is found if the typedef is properly scoped and
                // if there is a ';' at the end!!
                if((c == ';') && (code_body_start_count == 0))
                {
                    end_index = i;
                    break;
                }
            }

            return end_index;
        }

        /////////////////////////////////////////////////////////////////////////////

        public IncludedFile[] FindFilesFromIncludedFileList(IncludedFile[] fileList, string pattern)
        {
            IncludedFile[] include_files;

            return FindFilesFromIncludedFileList(fileList, pattern, out include_files);
        }

        /// <summary>
        /// Keeps header files whose file name, folders aside, starts with pattern, ignoring case,
        /// and strips the pattern from that name. With "mock_", "inc/mock_foo.h" becomes "foo.h"
        /// joined to "inc" by Path.Combine. raw_file_list holds the unmodified entries at the same
        /// positions. An empty pattern keeps every header.
        /// </summary>
        public IncludedFile[] FindFilesFromIncludedFileList(IncludedFile[] fileList, string pattern, out IncludedFile[] raw_file_list)
        {
            // check function args
            if(fileList == null)
                throw new ArgumentNullException("fileList");

            if(pattern == null)
                throw new ArgumentNullException("pattern");

            // create list of included files
            List<IncludedFile> found_includes = new List<IncludedFile>();

            // output raw list to caller out-ref
            List<IncludedFile> found_raw_includes = new List<IncludedFile>();

            // loop through all the INPUT includes
            foreach(IncludedFile ifile in fileList)
            {
                // file must be a header file
                if(this.IsThisAHeaderFile(ifile.Name))
                {
                    // get file name without folders in this passed name (retrieve just file)
                    string filename = Path.GetFileName(ifile.Name);

                    // check whether file begins with this pattern
                    if(filename.ToLower().StartsWith(pattern.ToLower()))
                    {
                        // extract the rest of the file name (ie its original name)
                        string directory = Path.GetDirectoryName(ifile.Name);

                        // create the updated name without the pattern
                        IncludedFile included_file = new IncludedFile(Path.Combine(directory, filename.Substring(pattern.Length)), ifile.RawLine, ifile.Metadata, ifile.Options);

                        // add our modified file to the output list
                        found_includes.Add(included_file);

                        // add the raw file (appropriate to our current metadata) to our output -- in case caller wants the original unmodified include struct
                        found_raw_includes.Add(ifile);
                    }
                }
            }

            raw_file_list = found_raw_includes.ToArray();

            return found_includes.ToArray();
        }

        /// <summary>
        /// Keeps header files whose file name starts with none of the patterns, ignoring case;
        /// non-header files are dropped as well. An empty pattern matches every name.
        /// </summary>
        public List<IncludedFile> FilterFilesFromIncludedFileList(List<IncludedFile> files_list, List<string> patterns_to_ignore)
        {
            // check function args
            if(files_list == null)
                throw new ArgumentNullException("files_list");

            if(patterns_to_ignore == null)
                throw new ArgumentNullException("patterns_to_ignore");

            // create list of included files
            List<IncludedFile> found_includes = new List<IncludedFile>();

            // output raw list to caller out-ref
            List<IncludedFile> found_raw_includes = new List<IncludedFile>();

            // loop through all the INPUT includes
            foreach(IncludedFile ifile in files_list)
            {
                // file must be a header file
                if(this.IsThisAHeaderFile(ifile.Name))
                {
                    // get file name without folders in this passed name (retrieve just file)
                    string filename = Path.GetFileName(ifile.Name);

                    // get lower version of the filename for compare
                    string filename_lower = filename.ToLower();

                    // check if this file begins with any of our ignored patterns!

                    bool contains_a_pattern = true;

                    foreach(var pattern_to_ignore in patterns_to_ignore)
                    {
                        if(filename_lower.StartsWith(pattern_to_ignore.ToLower()))
                        {
                            contains_a_pattern = false;
                            break;
                        }
                    }

                    // contains_a_pattern is true only when no pattern matched.
                    if(contains_a_pattern)
                    {
                        // extract the rest of the file name (ie its original name)
                        string directory = Path.GetDirectoryName(ifile.Name);

                        // create the updated name without the pattern
                        IncludedFile included_file = new IncludedFile(Path.Combine(directory, filename), ifile.RawLine, ifile.Metadata, ifile.Options);

                        // add our modified file to the output list
                        found_includes.Add(included_file);
                    }
                }
            }

            return found_includes;
        }

        /// <summary>
        /// Returns one string per input file, at the same position. Each is "#" plus the name plus
        /// the options' KeyValuePair values separated by spaces, or an empty string when the file
        /// has no options.
        /// </summary>
        public string[] GetEmbeddedConfigMetadata(IncludedFile[] fileList)
        {
            if(fileList == null)
                throw new ArgumentNullException("fileList");

            List<string> result = new List<string>();

            foreach(var file in fileList)
            {
                string kvp_metalist = string.Empty;

                IncludedFile included_file_to_check = file;

                // Entries with no metadata or no options are re-read from their raw include line,
                // and the first include found there is used, name included.
                if(file.Metadata == string.Empty || file.Options.Length == 0)
                {
                    IncludedFile[] list = this.GetIncludedFileListWithMetadata(file.RawLine);

                    if(list.Length != 0)
                        included_file_to_check = list[0];
                }

                if(included_file_to_check.Options.Length != 0)
                {
                    foreach(Option op in included_file_to_check.Options)
                        kvp_metalist += op.KeyValuePair + " ";

                    kvp_metalist = kvp_metalist.Trim();
                }

                if(string.IsNullOrEmpty(kvp_metalist) == false)
                    kvp_metalist = "#" + included_file_to_check.Name + " " + kvp_metalist;

                result.Add(kvp_metalist);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Finds definitions whose signature stands on a line of its own, with the body's '{' on a
        /// later line. The body text is taken from the unstripped input.
        /// </summary>
        public FunctionDeclaration[] ParseFunctionDeclarations(string source_code)
        {
            if(source_code == null)
                throw new ArgumentNullException("source_code");

            // dont blank the source code because we intend to capture the entire function body too

            // remove all unwanted comments in the source code
            var sourc_str = this.RemoveAllSingleLineComments(source_code);
            sourc_str = this.RemoveAllMultilineComments(sourc_str);

            // split source by single lines
            string[] raw_lines = sourc_str.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);

            List<FunctionDeclaration> ret = new List<FunctionDeclaration>();

            int offset = 0; // offset for calculating original source index
            int endline_size_offset = Environment.NewLine.Length; // assume windows style
            for(int i = 0; i < raw_lines.Length; i++)
            {
                string raw_line = raw_lines[i];

                // offset maps positions in the comment-stripped lines back into the unstripped
                // source_code handed to parse_function_body. That works only because both comment
                // removers keep each character's position and the lines are split on
                // Environment.NewLine. Text with bare '\n' breaks, read where Environment.NewLine
                // is "\r\n", is not split at all.
                offset += raw_line.Length; // start offsetting

                string line = raw_line.Trim();

                var new_signature = this.parse_function_prototype(line);

                // The signature must fill its line and end in ')', so a line that also holds the
                // '{' is not matched. The body is looked for after this line, so the last line can
                // never start a declaration.
                if(new_signature != null && i < raw_lines.Length - 1)
                {
                    // found function declaration

                    // in source index at this point is at the end of above line from raw_lines
                    FunctionDeclaration func_body = parse_function_body(new_signature, source_code, offset);

                    if(func_body != null)
                        ret.Add(func_body);
                }

                offset += endline_size_offset; // add the \n or \r\n between raw lines
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Finds function definitions together with their bodies. Every step blanks rather than
        /// deletes and keeps line breaks, so positions found in source_code index raw_source_code
        /// directly.
        /// </summary>
        public List<FunctionDeclaration> ParseFunctionDeclarations2(string raw_source_code)
        {
            List<MacroConstant> macro_constants = this.ParseMacroConstants(raw_source_code);

            // Object-like macros are blanked first so that their replacement text cannot look like
            // a definition.
            string source_code = this.BlankEntitiesFromSourceCode(macro_constants, raw_source_code);

            List<FunctionPrototype> macro_functions = this.ParseMacroFunctionPrototypes(source_code);

            source_code = this.RemoveAllSingleLineComments(source_code);
            source_code = this.RemoveAllMultilineComments(source_code);
            source_code = this.BlankAllPreProcessorStatements(source_code);

            source_code = this.BlankEntitiesFromSourceCode(macro_functions, source_code);

            // not completely defensive... but hey its a function!
            // group 1 = eg 'extern const   int[8]', ' Macro* global[ 4   ]'
            // group 2 = 'name'
            // group 3 = params
            // group 4 = one character of the params
            // group 5 = start curly brace
            string regex = @"([^;{}]*?)\s*((?:[a-z_][a-z0-9_]*))\s*\(\s*(([^;{}])*?)\s*\)\s*({)";
            // Group 1 cannot cross ';', '{' or '}', so a return type begins after the previous
            // statement or body. Group 5 is the '{' that opens the body.
            Regex pattern = new Regex(regex, RegexOptions.Multiline | RegexOptions.IgnoreCase);

            int search_index = 0;
            List<FunctionDeclaration> result = new List<FunctionDeclaration>();

            while(search_index < source_code.Length)
            {
                // try & match the next index
                Match match = pattern.Match(source_code, search_index);

                search_index = match.Index + match.Length;

                if(match.Success)
                {
                    // blank out all newlines and erroneous whitespace that might screw up return type parsing

                    // i.e "/* */ \n\r extern volatile const unsigned [ 8 ]"
                    string return_type_raw = blank_control_chars(match.Groups[1].Value);

                    // the starting index of the return type after all the whitespace is trimmed out

                    // i.e "/* */ \n\r extern volatile const unsigned [ 8 ]"
                    //                   ^-----------------------------|

                    int return_type_start_index = match.Index + find_first_letter_or_digit(return_type_raw);

                    var return_type_mod = return_type_raw.Trim();

                    // A return type starting with '*' is not taken as a definition; search_index
                    // has already moved past this match.
                    if(return_type_mod.StartsWith("*"))
                        continue;
                    
                    // i.e return_type_raw = "extern volatile const unsigned [8]"
                    //                             ^------------------------|
                    var return_type_out_index = match.Groups[1].Index;
                    var return_type_out_endindex = match.Groups[1].Length + return_type_out_index;

                    string name = blank_control_chars(match.Groups[2].Value).Trim();
                    string param = blank_control_chars(match.Groups[3].Value).Trim();

                    // params and name out indices discarded/forgotten!

                    // now we parse the function body using curly-brace counter
                    int end_index;

                    // Braces are counted in raw_source_code, starting from the '{' found in the
                    // blanked copy. end_index is one past the matching '}', or -1 when the body
                    // never closes.
                    parse_curly_bracket_block(raw_source_code, match.Groups[5].Index, out end_index);

                    if(end_index < 0)
                        continue;

                    // raw runs from the first letter or digit of the return type through the
                    // closing '}'.
                    string raw = raw_source_code.Substring(return_type_start_index, end_index - return_type_start_index);

                    // done recursing for these values, proper whitespace & comments are removed
                    // now just get the data convention for it

                    // "char* foo"
                    FunctionParameter[] output_params = this.parse_function_parameters(param);

                    // build our entity
                    FunctionDeclaration fd = new FunctionDeclaration(new Function(return_type_mod, name, output_params), raw);

                    // populate the start & end index of this function declaration
                    fd.SourceCodeIndex = return_type_start_index;
                    fd.SourceCodeEndIndex = end_index;

                    // populate the return type index of the function (in source code that hasnt yet been blanked out)
                    // we want the return type
                    fd.ReturnVariable.SourceCodeIndex = return_type_out_index;
                    fd.ReturnVariable.SourceCodeEndIndex = return_type_out_endindex;

                    // Searching resumes after the body, so statements inside it, such as "if (x)
                    // {", are never taken as definitions.
                    result.Add(fd);

                    // update the function parsing ptr
                    search_index = end_index;
                }
                else
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Splits a parameter list into plain parameters and function pointers. Each plain
        /// parameter is read as "extern &lt;text&gt;;" by the variable parser and dropped silently
        /// when that fails. A function pointer like "int (*cb)(int)" is named by the first word
        /// after "(*". "void" or empty text gives no parameters.
        /// </summary>
        private FunctionParameter[] parse_function_parameters(string raw)
        {
            // quick escapes
            if(string.IsNullOrEmpty(raw) || raw.Trim() == "void")
                return new FunctionParameter[] { };

            // our result list
            List<FunctionParameter> output = new List<FunctionParameter>();

            // regex to parse 'xxx, yyy' and 'xxx(*yyy)'
            // group 2 = xxxx for group 1 (commas)
            // group 3 = ,|$

            // group 4 = (for group 5)
            // group 5 = xxx for group 4's paren
            // group 6 = yyyy for group 4's paren
            // group 7 = ,|$ for group 4's paren

            string regex = @"(([a-z_0-9*\s]+)(,|$))|(([a-z_0-9+\[\]\s]+)\(\s*\*\s*(.+?)\)\s*(,|$))";

            // Both alternatives are tried at each position. A plain parameter may contain only
            // letters, digits, '_', '*' and whitespace before its ',' or the end.
            Regex pattern = new Regex(regex, RegexOptions.Multiline | RegexOptions.IgnoreCase);

            int search_index = 0;

            while(search_index < raw.Length)
            {
                // try & match the next index
                Match match = pattern.Match(raw, search_index);

                search_index = match.Index + match.Length;

                if(match.Success)
                {
                    // two groups are always outputed in each regex!

                    // data type, i.e "unsigned int const*"
                    string first_group = match.Groups[2].Value.Trim();

                    // Group 2 is empty when the function-pointer alternative matched.
                    bool contains_data_type = !string.IsNullOrEmpty(first_group);
                    if(contains_data_type)
                    {
                        // data type, i.e "unsigned int const*"
                        string type = first_group;

                        // park data type in the Variable struct
                        var vars = this.ParseExternedVariableDeclarations("extern " + type + ";");

                        if(vars != null && vars.Count > 0)
                            output.Add(new FunctionParameter(vars[0]));
                    }
                    else
                    {
                        bool contains_name_data_group = match.Groups.Count > 5;
                        if(!contains_name_data_group)
                            continue;

                        // name of the function, if not stated in group1, but group 6
                        string name = Helpers.GetFirstWord(match.Groups[6].Value.Trim());

                        // null function name means invalid capture
                        if(string.IsNullOrEmpty(name))
                            continue;

                        // capture full source
                        string source_code = match.Groups[0].Value.Trim();

                        // The whole matched text, trimmed, is kept as the pointer's source.
                        output.Add(new FunctionParameter(Variable.NewFunctionPointerVariable(name, source_code)));
                    }
                }
                else
                {
                    break;
                }
            }

            return output.ToArray();
        }

        /// <summary>
        /// The result is -1 when raw has no letter or digit.
        /// </summary>
        private static int find_first_letter_or_digit(string raw)
        {
            // find the first letter or digit index
            // group 1 of the regex above can have leading whitespace before the return type

            for(int i = 0; i < raw.Length; i++)
                if(char.IsLetterOrDigit(raw[i]))
                    return i;

            return -1;
        }

        /// <summary>
        /// start_index must hold the '{'; otherwise the block ends at that first character. The
        /// returned text includes both braces.
        /// </summary>
        private static string parse_curly_bracket_block(string source_code, int start_index, out int end_index)
        {
            // find the contents of the code body that is located in source_code from the specified start index

            // count of '{' found - count of '}' found
            int code_body_start_count = 0;
            end_index = -1;

            for(int i = start_index; i < source_code.Length; i++)
            {
                // add or subtract a curly-brace if found
                char c = source_code[i];

                // increment or decrement depending on the open or close curly bracket count
                if(c == '{')
                    code_body_start_count++;
                else if(c == '}')
                    code_body_start_count--;

                // end is found when the code body is closed
                if(code_body_start_count == 0)
                {
                    // add 1 to the ending index because we are expecting it to be removed
                    end_index = i + 1;
                    break;
                }
            }

            // empty check
            if(end_index > 0)
            {
                int length = (end_index - start_index);

                return source_code.Substring(start_index, length);
            }
            else
                return string.Empty;
        }

        private static string blank_control_chars(string raw)
        {
            // let this function blank out carriage returns, tabs and newlines only
            // leave vtabs untouched
            return raw.Replace('\r', ' ').Replace('\t', ' ').Replace('\n', ' ');
        }

        /// <summary>
        /// Blanks each entity's inclusive range but keeps '\r' and '\n', so length and line
        /// structure stay. An entity whose end lies at or past the end of the text is skipped
        /// entirely.
        /// </summary>
        public string BlankEntitiesFromSourceCode(IEnumerable<CEntityBase> entities, string source_code)
        {
            StringBuilder result = new StringBuilder(source_code);

            foreach(var entity in entities)
            {
                if(entity.SourceCodeEndIndex < result.Length)
                {
                    for(int i = entity.SourceCodeIndex; i <= entity.SourceCodeEndIndex; i++)
                        if(result[i] != '\r' && result[i] != '\n')
                            result[i] = ' ';
                }
            }

            return result.ToString();
        }

        public string BlankEntityFromSourceCode(CEntityBase entity, string source_code)
        {
            return BlankEntitiesFromSourceCode(new List<CEntityBase>() { entity }, source_code);
        }

        private static FunctionDeclaration parse_function_body(FunctionPrototype signature, string source_code, int offset)
        {
            FunctionDeclaration ret = null;

            // watch out for braces on the following line
            string potential_bracket = source_code.Substring(offset).Trim();

            // Only whitespace may lie between the signature line and the '{'. Any other text, a
            // comment included, means no declaration, since this reads the unstripped source.
            if(potential_bracket.StartsWith("{"))
            {
                int offset_end = find_end_of_body(potential_bracket);

                // find_end_of_body returns 0 for an unclosed body; 0 cannot be a real close
                // because index 0 holds the opening brace.
                if(offset_end != 0)
                {
                    // The body excludes both braces: "{ a; { b; } }" gives " a; { b; } ".
                    string body = potential_bracket.Substring(1, offset_end - 1);

                    ret = new FunctionDeclaration(signature, body);
                }
            }

            return ret;
        }

        /// <summary>
        /// Scanning starts at 1, past the opening brace; the first '}' found at depth 0 closes the
        /// body.
        /// </summary>
        private static int find_end_of_body(string raw)
        {
            int ctr = 0;

            for(int i = 1; i < raw.Length; i++)
            {
                if(raw[i] == '{')
                    ctr++;
                else if(raw[i] == '}')
                {
                    if(ctr == 0)
                        return i;
                    else
                        ctr--;
                }
            }

            return 0;
        }

        private struct TextBlock
        {
            public int start_index
            {
                get;
                set;
            }

            public int end_index
            {
                get;
                set;
            }

            public TextBlock(int start, int end)
                : this()
            {
                start_index = start;
                end_index = end;
            }
        }
    }
}
