/*
 * Turns a source file's function declarations into expected test outcomes. Only functions whose
 * names start with the given prefix count. The word after "_SHOULD_" in the name picks fail or
 * timeout, and any other word or no token at all means pass. For tests that are not expected to
 * pass, the message is searched for in the body, and the last candidate in body order wins,
 * whether it came from a "message" option or from quoted text on a statement line.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using BelreNor.Code.Types;

namespace BelreNor.Parsers
{
	public class ExpectationsParser
    {    
        ICFileParser _parser;
        IOptionParser _optionParser;

        public ExpectationsParser (ICFileParser parser, IOptionParser option_parser)
        {
            _parser = parser;
            _optionParser = option_parser;
        }

        public TestCaseExpectation [] ParseExpectations (string source_code, string test_case_prefix) 
        {
            if (source_code == null) throw new ArgumentNullException ("source_code");
            if (test_case_prefix == null) throw new ArgumentNullException ("test_case_prefix");

            var funcs = _parser.ParseFunctionDeclarations (source_code);
            var expectations = new List<TestCaseExpectation>();

            foreach (var item in funcs)
            {
                string name = item.Name;

                // Not a test function
                if (!name.StartsWith(test_case_prefix)) { continue; }

                string raw_expected = parse_expectation (name);
                var expectation = convert_expectation_to_test_case_result (raw_expected);
                
				// Passing tests carry an empty message, and their bodies are not read.
				string expected_message = expectation == TestCaseResult.PASS ? 
                    string.Empty :
					parse_expected_message (item);

                expectations.Add (new TestCaseExpectation(name,expectation,expected_message));
            }

            return expectations.ToArray();
		}

		static TestCaseResult convert_expectation_to_test_case_result (string expectation)
        {
            if (expectation == "fail") return TestCaseResult.FAIL;
			else if (expectation == "timeout") return TestCaseResult.TIMED_OUT;

            return TestCaseResult.PASS;
        }

        /// <summary>
        /// For "t_SHOULD_FAIL_div" the token is found, "FAIL_div" remains, and it is cut at the
        /// next underscore and lowercased to "fail"; the token search itself is case-sensitive.
        /// </summary>
        static string parse_expectation (string name)
        {
			int index = name.IndexOf (EXPECTATION_TOKEN);

			// Unable to find the token
            if (index < 0)
                return string.Empty;

            index += EXPECTATION_TOKEN.Length;
            // Leading and trailing underscores are trimmed, so "t_SHOULD__timeout" still yields
            // "timeout".
            string raw_expectation = name.Substring(index).Trim(new char[]{'_'});

            index = raw_expectation.IndexOf ('_');

			// There is no identifier after the token
            if (index < 0) index = raw_expectation.Length;

			return raw_expectation.Substring(0,index).ToLower();
        }

		string parse_expected_message (FunctionDeclaration func)
		{
			// Multiline comments are removed first, so quoted text inside them is not taken as a
			// message.
			func.RawBody = _parser.RemoveAllMultilineComments (func.RawBody);
			string [] lines = func.RawBodyLines;
			var message_parts = new Stack<string>();

			foreach (var item in lines)
			{
				var options = _optionParser.ParseOptions (item);
				
				// No options ... it's a statement. Extract it (if any) and hope for the best.
				if (options.Length == 0)
				{
					string txt = _parser.RemoveAllSingleLineComments (item);

					var indices = new Stack<int> ();
					int index = 0;

					// Every double-quote position is pushed, and the last two popped enclose the
					// last quoted string on the line; for say("a", "bc") that is bc. A line with
					// fewer than two quotes adds nothing.
					while ((index = txt.IndexOf ('"', index)) > -1)
						indices.Push (index++);

					if (indices.Count > 1)
					{
						var end_index = indices.Pop ();
						var begin_index = indices.Pop ();

						message_parts.Push (txt.Substring (begin_index, end_index - begin_index).Trim(new char[]{'"'}));
					}
				}

				else foreach (var option in options)
				{
					if (option.Key == FAILURE_MESSAGE_KEY)
						message_parts.Push (option.ValueCompounded.Trim (new char[]{ ';', '"' }));
				}
			}

			string expected_message = string.Empty;

			// The stack top is the candidate found last in the body, so earlier ones are
			// discarded.
			if (message_parts.Count > 0)
				expected_message = message_parts.Pop ();

			return expected_message;
		}

        const string EXPECTATION_TOKEN = "_SHOULD_";
        const string FAILURE_MESSAGE_KEY = "message";
    }
}
