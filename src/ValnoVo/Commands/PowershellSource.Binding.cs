using System.Collections.Generic;
using System.Management.Automation;
using DravoTec.WinForms.Internal;
using ValnoVo.Data;

namespace ValnoVo.Commands
{
    // The members the cmdlets (BaseCommand, Out-Chart) use while they bind their input to a chart.
    public sealed partial class PowershellSource
    {
        /// <summary>
        /// The -Condition script: points for which it returns true get the condition attributes.
        /// </summary>
        internal ScriptBlock Expression
        {
            get { return conditionScript; }
            set { conditionScript = value; }
        }

        /// <summary>
        /// The gadget the data is read for (IDataSource.Host).
        /// </summary>
        internal IDataSourceHost Host
        {
            get { return host; }
            set { host = value; }
        }

        /// <summary>
        /// The data provider over the current objects (null before any data was set).
        /// </summary>
        internal IDataProvider Provider
        {
            get { return dataProvider; }
        }

        /// <summary>
        /// Adds a calculated field: name is computed for each object by script; byValue marks a
        /// numeric (value) field.
        /// </summary>
        internal void AddField(string name, ScriptBlock script, bool byValue)
        {
            AddExpression(name, script, byValue);
        }

        /// <summary>
        /// Takes the objects piped into the cmdlet as the data and builds the provider over them.
        /// </summary>
        internal void SetInputObjects(ICollection<PSObject> objects)
        {
            SetSourceObjects(objects);
            UpdateDataProvider();
        }

        /// <summary>
        /// Ends a binding pass: drops the values computed for calculated properties during it.
        /// </summary>
        internal void ExitDataBinding()
        {
            ((IDataSourceBinding)this).SetEnabled(false);
        }

        /// <summary>
        /// Runs a data or drill-down script, counted in runningCount while it runs: a cmdlet that
        /// the script itself starts (BaseCommand) then stays on the calling thread.
        /// </summary>
        private static ICollection<PSObject> InvokeScriptCounted(ScriptBlock script)
        {
            runningCount++;
            try
            {
                return CommandHelpers.InvokeScript(script);
            }
            finally
            {
                runningCount--;
            }
        }

        /// <summary>
        /// The cmdlet is done: releases the runspace and readers this source opened.
        /// </summary>
        internal void EndProcessing()
        {
            ReleaseResources();
        }
    }
}
