/*
 * Buffers console output flagged as errors and, when the single-string member is called, runs a
 * handler on the control's UI thread, passing an exception built from that buffer if error
 * collection is on.
 */
using System;
using System.Text;
using System.Windows.Forms;
using ValnoVo.Data;

namespace ValnoVo.Commands
{
    internal class CapturingHost : IConsoleHost
    {
        bool doCollectErrors;
        StringBuilder errorBuffer;
        Control progress;
        ExceptionHandler ExceptionHandler;

        public CapturingHost() { }

        public CapturingHost(Control progress, ExceptionHandler ExceptionHandler)
        {
		this.progress = progress;
		this.ExceptionHandler = ExceptionHandler;
        }

        /// <summary>
        /// Only Error-flagged writes are kept and colors are ignored; the NewLine flag chooses
        /// AppendLine over Append.
        /// </summary>
        void IConsoleHost.a(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value, OutputOptions flag)
        {
            if ((flag & OutputOptions.Error) != 0)
            {
                if (errorBuffer == null)
                {
                    errorBuffer = new StringBuilder();
                }
                if ((flag & OutputOptions.NewLine) != 0)
                {
                    errorBuffer.AppendLine(value);
                }
                else
                {
                    errorBuffer.Append(value);
                }
            }
        }

        System.Management.Automation.Host.Size IConsoleHost.a()
        {
            return new System.Management.Automation.Host.Size(80, 25);
        }

        void IConsoleHost.a(string value)
        {
		// With the parameterless constructor both fields are null, so this does nothing.
		if(progress != null && ExceptionHandler != null)
		{
			Exception ex = null;
			// The exception stays null unless HasError was set and some error text was buffered.
			if(doCollectErrors && errorBuffer != null)
			{
				ex = new Exception(errorBuffer.ToString());
			}
			// Invoke blocks until the handler finishes on the control's thread.
			progress.Invoke(ExceptionHandler, this, ex);
		}
        }

	/// <summary>
	/// Setting this only decides whether buffered errors are passed on; it does not report whether
	/// any were written.
	/// </summary>
	public bool HasError
	{
		get
		{
			return doCollectErrors;
		}
		set
		{
			doCollectErrors = value;
		}
	}

	public string CapturedOutput
	{
		get
		{
			// Returns null rather than an empty string when no error output arrived.
			if(errorBuffer == null)
			{
				return null;
			}
			return errorBuffer.ToString();
		}
	}
    }
}
