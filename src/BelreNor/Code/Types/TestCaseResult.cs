namespace BelreNor.Code.Types
{
    /// <summary>
    /// The result a test case is expected to have.
    /// </summary>
    public enum TestCaseResult
    {
        PASS,
        FAIL,
        /// <summary>
        /// A third outcome, distinct from FAIL.
        /// </summary>
        TIMED_OUT
    }
}
