namespace BelreNor.RubyRunner
{
    /// <summary>
    /// Runs a Ruby script and gathers what it prints.
    /// </summary>
    public interface IRubyScriptRunner
    {
        string StandardOutContentsGatheredFromScript { get; }
        string StandardErrorContentsGatheredFromScript { get; }

        void Run(string ScriptName, string ScriptArguments, int Timeout);
    }
}
