/*
 * Records one test's name, expected result and expected message, with value equality over all
 * three and a colon-separated text form that FromString reads back.
 */
using System;
using System.Collections.Generic;
using BelreNor.Code.Types;

namespace BelreNor.Parsers
{
    public class TestCaseExpectation
	{
        public string Name { get; set; }
        public TestCaseResult ExpectedResult { get; set; }
        public string ExpectedMessage { get; set; }

        public TestCaseExpectation (string name, TestCaseResult result)
        {
            Name = name;
            ExpectedResult = result;
            ExpectedMessage = string.Empty;
        }

        public TestCaseExpectation (string name, TestCaseResult result, string expected_message) : this(name,result)
        {
            ExpectedMessage = expected_message;        
        }

        // Checks the names, results and messages.
        public override bool Equals (object obj)
        {
            var comp = (obj as TestCaseExpectation);
            
            if(comp == null)
                return false;
            
            else return 
                Name == comp.Name    
             && ExpectedResult == comp.ExpectedResult 
             && ExpectedMessage == comp.ExpectedMessage;
        }
		
		public override int GetHashCode ()
		{
			// Hashes the same three fields that Equals compares, so equal expectations hash alike.
			return HashCode.Combine (Name, ExpectedResult, ExpectedMessage);
		}
       
        public override string ToString ()
        {
            return string.Format ("{0}:{1}:{2}", Name, ExpectedResult, ExpectedMessage);
        }

        public static TestCaseExpectation FromString (string raw)
        {
            // Splits into at most three parts so that a message may itself hold colons:
            // "t1:fail:a:b" gives name t1, FAIL and message "a:b", and the loop below appends at
            // most one part.
            var buffer = raw.Split (new char[] { ':' }, 3);

            // Text with no colon yields null, which FromStringArray then removes.
            if (buffer.Length < 2)
                return null;
            
            var name = buffer [0];
            var result = buffer [1];
            
            // Any result text other than fail or pass, in any case, becomes TIMED_OUT, so the
            // "TIMED_OUT" that ToString writes still reads back correctly.
            var status = TestCaseResult.TIMED_OUT;
            if (result.ToLower () == "fail") status = TestCaseResult.FAIL;
            else if (result.ToLower () == "pass") status = TestCaseResult.PASS;

            string expected_message = string.Empty;
            
			if (buffer.Length > 2) 
            {
                for (int i = 2; i < buffer.Length; i++)
                    expected_message += buffer[i];
            }
            
			return new TestCaseExpectation(name,status,expected_message);
        }

        public static TestCaseExpectation [] FromStringArray (string [] entries)
        {
            var expectations = new List<TestCaseExpectation>();

            foreach (var item in entries)
                expectations.Add (FromString(item));

            expectations.RemoveAll(p => p == null);
            return expectations.ToArray();
        }    
	}
}
