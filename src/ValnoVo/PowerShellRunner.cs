using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace ValnoVo
{
    /// <summary>
    /// Owns one open runspace and runs one pipeline at a time on it, either collecting results or
    /// sending output to the console.
    /// </summary>
    internal class PowerShellRunner
    {
        private PowerShellHost host;
        private Runspace runspace;
        private Pipeline pipeline;
        private object syncRoot;

        private IConsoleHost console;
        private string pendingScript;
        private bool captureResults;
        private Collection<PSObject> results;

        public PowerShellRunner(IConsoleHost consoleHost, NamedValueList values)
        {
            console = consoleHost;
            syncRoot = new object();
            host = new PowerShellHost(console, values);
            runspace = RunspaceFactory.CreateRunspace(host);
            runspace.Open();
        }

        /// <summary>
        /// These report and set captureResults; when true, results are kept and not sent to the
        /// console.
        /// </summary>
        public bool IsStopRequested()
        {
            return captureResults;
        }

        public void SetStopRequested(bool value)
        {
            captureResults = value;
        }

        public Collection<PSObject> Results ()
        {
            return results;
        }

        private void RunPipeline(string script, object input)
        {
            if (String.IsNullOrEmpty(script))
                return;

            // The pipeline field is set and cleared under the lock.
            lock (syncRoot)
            {
                pipeline = runspace.CreatePipeline();
            }

            try
            {
                pipeline.Commands.AddScript(script);

                // In console mode errors merge into output so both reach out-default.
                if (!captureResults)
                {
                    pipeline.Commands.Add("out-default");
                    pipeline.Commands[0].MergeMyResults(
                        PipelineResultTypes.Error,
                        PipelineResultTypes.Output);
                }

                if (input == null)
                    results = pipeline.Invoke();
                else
                    results = pipeline.Invoke(
                        new object[] { input });

                // Console mode never keeps results, so Results() returns null afterwards.
                if (!captureResults)
                    results = null;
            }
            finally
            {
                lock (syncRoot)
                {
                    pipeline.Dispose();
                    pipeline = null;
                }
            }
        }

        public void RunScript(string script)
        {
            RunScriptWithInput(script, null);
        }

        public void RunScriptWithInput(string script, object input)
        {
            console.SetReadable(false);
            try
            {
                RunPipeline(script, input);
            }
            catch (RuntimeException ex)
            {
                // A script error is shown by sending its ErrorRecord as input to a second pipeline
                // that prints it.
                RunPipeline("$input | out-default", ex.ErrorRecord);
            }
        }

        private void RunPendingScript()
        {
            RunScript(pendingScript);
            console.WriteLine(pendingScript);
            pendingScript = null;
        }

        /// <summary>
        /// The script is kept in a single field, so a second call before the thread reads it
        /// replaces the first script.
        /// </summary>
        public void RunScriptAsync(string script)
        {
            pendingScript = script;
            System.Threading.ThreadStart _start =
                new System.Threading.ThreadStart(RunPendingScript);
            System.Threading.Thread _thread =
                new System.Threading.Thread(_start);
            _thread.Start();
        }
    }
}
