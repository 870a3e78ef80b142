/*
 * Declares a console-host contract for coloured output, line writing, window size and a readable
 * flag, and a sink that accepts warning messages.
 */
namespace ValnoVo
{
    using System;
    using System.Management.Automation;
    using System.Management.Automation.Host;
    using System.Windows.Forms;

    internal interface IConsoleHost
    {
        void WriteColored(ConsoleColor foreground, ConsoleColor background, string text, OptionFlags options);
        System.Management.Automation.Host.Size WindowSize { get; }
        void WriteLine(string text);
        bool IsReadable();
        void SetReadable(bool value);
    }

    internal interface IWarningSink
    {
        void WriteWarning(string message);
    }
}
