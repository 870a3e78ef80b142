/*
 * Declares a filter delegate that takes a sender and a column definition and returns a yes-or-no
 * verdict, and a flags enum whose only bit is Run.
 */
namespace ValnoVo.Commands
{
    using System;
    using System.Management.Automation;
    using System.Management.Automation.Host;
    using System.Windows.Forms;

    using Runspaces = System.Management.Automation.Runspaces;
    using RunspaceConfiguration = System.Management.Automation.Runspaces.RunspaceConfiguration;

    internal delegate bool CommandFilter(object sender, ColumnDefinition e);

    [Flags]    
    internal enum CommandFlags
    {
        Run = 1
    }
}
