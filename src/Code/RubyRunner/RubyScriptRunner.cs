/*
 * Runs a Ruby script in an injected process, collects what it writes to standard output and error,
 * and enforces a timeout by polling. Run configures the process, starts it, begins reading both
 * streams, then loops until the process exits. Past the timeout, it kills the process, stores what
 * was read and throws. Each Run overwrites both gathered-output properties.
 */
using System;
using System.Threading.Tasks;

using SystemInterface.IO;
using SystemInterface.Diagnostics;

namespace BelreNor.RubyRunner
{
    public class RubyScriptRunnerException : Exception
    {
        public RubyScriptRunnerException() { }
        public RubyScriptRunnerException(string message) : base(message) { }
    }
    
    public class RubyScriptRunner : IRubyScriptRunner
    {
        IProcess _process;
        Task<string> _standard_out, _standard_error;
        
        public string StandardOutContentsGatheredFromScript { get; private set; }
        public string StandardErrorContentsGatheredFromScript { get; private set; }

        public RubyScriptRunner(IProcess processInjected)
        {
            _process = processInjected;
        }

        public void Run(string ScriptName, string ScriptArguments, int Timeout)
        {
            if (ScriptName == null) throw new ArgumentException("ScriptName is null");
            if (Timeout == 0) throw new ArgumentException("Timeout is zero");
            if (Timeout < 0) throw new ArgumentException("Timeout is less than zero");

            SetupRubyProcess(ScriptName, ScriptArguments);

            // StartProcessAndCheckIfStarted returns true when Start reports failure, so this
            // throws only if the process did not start.
            if (StartProcessAndCheckIfStarted()) 
                throw new RubyScriptRunnerException("Ruby Failed To Start");

            // read both pipes while the script runs, so that a full pipe never blocks it
            _standard_out = _process.StandardOutput.ReadToEndAsync();
            _standard_error = _process.StandardError.ReadToEndAsync();

            DateTime startTime = DateTime.Now;
 			long startTimeTicks = startTime.Ticks;

            // Timeout is in milliseconds: 5000 becomes a five-second span of 50,000,000 ticks.
            TimeSpan span = new TimeSpan(0, 0, 0, 0, Timeout);
			long spanTicks = span.Ticks;

            // The loop spins without sleeping, checking exit and elapsed time on each pass.
            while (!_process.HasExited)
            {
                if (HasProcessTimedOut(startTimeTicks, spanTicks))
                    HandleScriptTimeout();
            }

            StandardOutContentsGatheredFromScript = _standard_out.Result;
            StandardErrorContentsGatheredFromScript = _standard_error.Result;
        }

        private bool StartProcessAndCheckIfStarted()
        {
            return !_process.Start();
        }

        static private bool HasProcessTimedOut(long startTime, long timeOutTicks)
        {      
			return DateTime.Now.Ticks - startTime > timeOutTicks;          
        }

        private void HandleScriptTimeout()
        {
            _process.Kill();

            // Result waits for both reads to finish, so output captured up to the kill is stored
            // before the exception leaves.
            StandardOutContentsGatheredFromScript = _standard_out.Result;
            StandardErrorContentsGatheredFromScript = _standard_error.Result;

            throw new RubyScriptRunnerException("Script Timed Out");         
        }

        private void SetupRubyProcess(string ScriptName, string ScriptArguments)
        {
            _process.StartInfo.FileName = "ruby";
            // The script path is wrapped in quotes so that one containing spaces stays a single
            // argument; ScriptArguments are appended unchanged.
            _process.StartInfo.Arguments = "\"" + ScriptName + "\" " + ScriptArguments;
            // Redirection, which needs UseShellExecute off, is what makes StandardOutput and
            // StandardError readable in Run.
            _process.StartInfo.RedirectStandardOutput = true;
            _process.StartInfo.RedirectStandardError = true;
            _process.StartInfo.CreateNoWindow = true;
            _process.StartInfo.UseShellExecute = false;
        }
    }
}
