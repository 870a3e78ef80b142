using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections.ObjectModel;
using System.Threading;

namespace ValnoVo
{
    /// <summary>
    /// Runs scripts in one runspace hosted by ScriptHost. m_lock guards only the swap of
    /// m_pipeline; separate runs share the runspace.
    /// </summary>
    internal class ScriptRunner
    {
        #region constructors
        public ScriptRunner(IConsoleHost console, CredentialCache userInfo)
        {
            m_console = console;
            m_lock = new Object();
            m_Host = new ScriptHost(m_console, userInfo);

            // The custom host sends all host output, prompts and credential requests to the gadget
            // console.
            m_runspace = RunspaceFactory.CreateRunspace(m_Host);
            m_runspace.Open();
        }

        #endregion

        #region CollectResults : public property

        public bool CollectResults
        {
            get
            {
                return m_collectResults;
            }
            set
            {
                m_collectResults = value;
            }
        }

        #endregion

        #region Results : public property

        /// <summary>
        /// Null after a run with CollectResults off; otherwise the output of the most recent run.
        /// </summary>
        public Collection<PSObject> Results
        {
            get
            {
                return m_results;
            }
        }

        #endregion

        #region Execute methods
        
        #region Execute(scriptText, input) : private method

        private void Execute(string scriptText, object input)
        {
            // Null or empty text runs nothing and leaves Results as it was.
            if (string.IsNullOrEmpty(scriptText))
            {
                return;
            }

            lock (m_lock)
            {
                m_pipeline = m_runspace.CreatePipeline();
            }

            try
            {
                m_pipeline.Commands.AddScript(scriptText);

                // when results are not collected, everything goes to the host, errors included
                if (!m_collectResults)
                {
                    m_pipeline.Commands.Add("out-default");
                    // Error output of the script command is merged into its output so it reaches
                    // out-default too.
                    m_pipeline.Commands[0].MergeMyResults(PipelineResultTypes.Error, PipelineResultTypes.Output);
                }

                if (input != null)
                {
                    m_results = m_pipeline.Invoke(new object[] { input });
                }
                else
                {
                    m_results = m_pipeline.Invoke();
                }

                if (!m_collectResults)
                {
                    // Output already went to out-default, so nothing is kept.
                    m_results = null;
                }
            }
            finally
            {
                // Dispose is done under the lock, so m_pipeline is never seen half torn down.
                lock (m_lock)
                {
                    m_pipeline.Dispose();
                    m_pipeline = null;
                }
            }
        }

        #endregion
        
        #region Run / RunQuiet / RunAsync : public methods

        public void Run(string scriptText)
        {
            this.RunQuiet(scriptText, null);
        }

        /// <summary>
        /// Clears the error flag first; WriteErrorLine sets it again during the run.
        /// </summary>
        public void RunQuiet(string scriptText, object input)
        {
            m_console.HasErrors = false;

            try
            {
                this.Execute(scriptText, input);
            }
            catch (RuntimeException emptyPipeline)
            {
                this.Execute("$input | out-default", emptyPipeline.ErrorRecord);
            }
        }

        /// <summary>
        /// Runs on a worker thread. OnScriptCompleted fires after the run, even when it had errors,
        /// but not if Run throws.
        /// </summary>
        private void RunPendingScript()
        {
            this.Run(m_pendingScript);
            m_console.OnScriptCompleted(m_pendingScript);
            m_pendingScript = null;
        }

        public void RunAsync(string scriptText)
        {
            // Only one pending script is held; a second RunAsync before the thread reads the field
            // overwrites it.
            m_pendingScript = scriptText;
            Thread thread = new Thread(new ThreadStart(this.RunPendingScript));
            thread.Start();
        }

        #endregion
        
        #endregion

        #region variable state

        private ScriptHost m_Host;
        private Runspace m_runspace;
        private Pipeline m_pipeline;
        private object m_lock;
        private IConsoleHost m_console;
        private string m_pendingScript;
        private bool m_collectResults;
        private Collection<PSObject> m_results;

        #endregion
    }
}
