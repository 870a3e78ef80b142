using System;
using System.Threading;
using System.Globalization;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;

namespace ValnoVo
{
    /// <summary>
    /// Host for the runspace that hands UI work to a console wrapper; nested prompts are not
    /// supported.
    /// </summary>
    internal class PowerShellHost : PSHost
    {
        /// <summary>
        /// Static, so every host in the process reports the same id.
        /// </summary>
        private static Guid instanceId = Guid.NewGuid();
        private ConsoleHostUserInterface userInterface;
        /// <summary>
        /// Cultures are taken from the thread that builds the host and stay fixed afterwards.
        /// </summary>
        private CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
        private CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;

        public PowerShellHost(IConsoleHost consoleHost, NamedValueList values)
        {
            userInterface = new ConsoleHostUserInterface(consoleHost, values);
        }

        public override CultureInfo CurrentCulture
        {
            get
            {
                return currentCulture;
            }
        }

        public override CultureInfo CurrentUICulture
        {
            get
            {
                return currentUICulture;
            }
        }

        public override void EnterNestedPrompt()
        {
            throw new NotSupportedException();
        }

        public override void ExitNestedPrompt()
        {
            throw new NotSupportedException();
        }

        public override Guid InstanceId
        {
            get
            {
                return instanceId;
            }
        }

        public override string Name
        {
            get
            {
                return "ValnoVoHost";
            }
        }

        public override void NotifyBeginApplication()
        {
        }

        public override void NotifyEndApplication()
        {
        }

        public override void SetShouldExit(int exitCode)
        {
        }

        public override PSHostUserInterface UI
        {
            get
            {
                return userInterface;
            }
        }

        public override Version Version
        {
            get
            {
                return new Version(1, 0, 0, 0);
            }
        }
    }
}
