/*
 * Wraps a stored PowerShell pipeline as a chart data source. GetData either runs the saved command
 * text or takes a batch handed down from a parent source, narrows it by DataObject, and feeds the
 * rows to a data provider. The command runs through a cached runspace script block, or through a
 * reusable PowerShellRunner once credentials come into play. DrillDown builds a follow-up command
 * from the selected row and either reloads the same provider in place or launches the command
 * separately. Settings, scripts, per-row drill-down values and, when CacheCredential is set,
 * encrypted credentials round-trip through Serialize, which writes and reads its keys in one fixed
 * order.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Management.Automation;
using System.Security;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel;
using System.Data;
using DravoTec.WinForms;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
using ValnoVo.Data;

namespace ValnoVo.Commands
{
    public sealed partial class PowershellSource : IDataSourceBinding, IDataLabel, IPersistableWrapper
    {
        /// <summary>
        /// Compiled form of PrevCommands; cleared whenever PrevCommands changes so GetData rebuilds
        /// it, and ReleaseResources uses it as the sign that runspace was created alongside it.
        /// </summary>
        ScriptBlock scriptBlock;
        RunspaceInvoke runspace;
        CommandState invocationInfo;
        internal Cmdlet cmdlet;
        /// <summary>
        /// Rows currently shown after DataObject selection; parentBatch keeps the batch as it was
        /// before selection.
        /// </summary>
        internal ICollection<PSObject> sourceObjects;
        internal ScriptBlock conditionScript;
        /// <summary>
        /// Set by RefreshPropertyValues when script or method property values were cached, so
        /// SetEnabled(false) knows there is something to clear.
        /// </summary>
        internal bool propertiesDirty;
        /// <summary>
        /// True when the rows are group objects, which switches drill-down to expanding the
        /// selected group's Group property in place.
        /// </summary>
        bool dataIsCollection;
        IDataProvider dataProvider;
        IDataSourceHost host;
        bool runspaceInitialized;
        string[] drillDownParameters;
        string drillDownScript;
        ICollection<PSObject> parentBatch;
        bool cacheCredential;
        /// <summary>
        /// Credentials persisted when cacheCredential is set; handed to every PowerShellRunner
        /// built here.
        /// </summary>
        NamedValueList credentialHashtable;
        /// <summary>
        /// Flat array of drill-down argument values, drillDownParameters.Length entries per row,
        /// filled by RowValueEvaluator or loaded by Serialize.
        /// </summary>
        string[] drillDownParametersValues;
        bool drillDownConsole;
        string dataObject;
        IDataSourceEditor editor;
        IDataSourceWithReader readerSource;
        NamedValueList expressionHashtable;
        NamedValueList propertyHashtable;
        /// <summary>
        /// Created on the first cached run and reused afterwards; once it exists GetData always
        /// runs through it instead of the script block.
        /// </summary>
        PowerShellRunner scriptRunner;
        internal static int runningCount;

        public PowershellSource()
        {
            invocationInfo = new CommandState();
        }
        
        public PowershellSource(Cmdlet cmdlet) : this()
        {
            this.cmdlet = cmdlet;        
        }

        /// <summary>
        /// When credentials are cached the list is replaced by a fresh, empty one before the
        /// command state is initialized with it.
        /// </summary>
        internal void AttachCmdlet(Cmdlet cmdlet)
        {
		if (cacheCredential)
		{
			credentialHashtable = new NamedValueList();
		}

	    invocationInfo.Initialize(cmdlet, credentialHashtable);
        }

        internal string NextCommand
        { 
            get
            {
                return invocationInfo.NextCommand;
            }
        }
        
        internal InvocationInfo InvocationInfo
        { 
            get
            {
                return invocationInfo.Invocation;
            }
        }
        
        internal string PrevCommands
        {
            get
            {
                return invocationInfo.PrevCommands;
            }
            set
            {
                invocationInfo.PrevCommands = value;
                // Dropping the compiled block forces GetData to recompile the new command text on
                // its next call.
                scriptBlock = null;
            }
        }

        internal StringCollection Snapins
        {
            get
            {
                return invocationInfo.SnapInCollection;
            }
            set
            {
                invocationInfo.SnapInCollection = value;
            }
        }

        internal string[] DrillDownParameters
        {
            get
            {
                return drillDownParameters;
            }
            set
            {
                drillDownParameters = value;
            }
        }

        internal string DrillDownScript
        {
            get
            {
                return drillDownScript;
            }
            set
            {
                drillDownScript = value;
            }
        }

        internal bool DrillDownConsole
        {
            get
            {
                return drillDownConsole;
            }
            set
            {
                drillDownConsole = value;
            }
        }

        internal string DataObject
        {
            get
            {
                return dataObject;
            }
            set
            {
                dataObject = value;
            }
        }

        internal bool CacheCredential
        {
            get
            {
                return cacheCredential;
            }
            set
            {
                cacheCredential = value;
            }
        }

        internal NamedValueList Expressions
        {
            get
            {
                return expressionHashtable;
            }
            set
            {
                expressionHashtable = value;
            }
        }

        internal NamedValueList PostProperties
        {
            get
            {
                return propertyHashtable;
            }
            set
            {
                propertyHashtable = value;
            }
        }

        #region IDataSource interface methods
        IDataSourceHost IDataSource.Host
        {
            get
            {
                return host;
            }
            set
            {
                host = value;
            }
        }
    
        bool IDataSource.HasData
        {
            get
            {
                // Any non-null command text counts as data, even before it has been run.
                return invocationInfo.PrevCommands != null;
            }
        }

        /// <summary>
        /// Builds a runner that shares the credential list and loads each snap-in named in the
        /// pipe-separated SnapIns string, e.g. "A|B" runs add-pssnapin 'A' and then add-pssnapin
        /// 'B'.
        /// </summary>
        private PowerShellRunner CreateScriptRunner()
        {
            PowerShellRunner runner = new PowerShellRunner(new HostConsoleWriter(), credentialHashtable);
            if (invocationInfo != null && !string.IsNullOrEmpty(invocationInfo.SnapIns))
            {
                string[] sp = invocationInfo.SnapIns.Split('|');
                foreach (string snapin in sp)
                {
                    runner.RunScript("add-pssnapin " + QuoteArgument(snapin));
                }
            }
            runner.SetStopRequested(true);
            return runner;
        }

        /// <summary>
        /// Runs the whole command text on the reused runner and returns its results, creating the
        /// runner on first use.
        /// </summary>
        private ICollection<PSObject> RunCachedScript()
        {
            if (scriptRunner == null)
            {
                scriptRunner = CreateScriptRunner();
            }
            scriptRunner.RunScript(invocationInfo.PrevCommands);
            return scriptRunner.Results();
        }

        // Executes the stored commands, or takes the incoming collection of objects,
        // and creates a data provider from the resulting objects.
        object IDataSource.GetData(object data)
        {
            // Only an IList of PSObject counts as an incoming batch; any other argument, including
            // null, takes the path that runs the stored commands.
            sourceObjects = data as IList<PSObject>;
            if (sourceObjects == null)     
            {
                if (invocationInfo.PrevCommands == null)
                {
                    return null;
                }
                // The runspace and script block are built once and kept until PrevCommands changes
                // or ReleaseResources runs.
                if (scriptBlock == null)
                {                   
                    string variableString;
                    runspace = CommandHelpers.CreateRunspaceInvoke(cmdlet, invocationInfo, null, out variableString);
                    CommandHelpers.SetDefaultRunspace(runspace);
                    scriptBlock = CommandHelpers.CreateScriptBlockFromInvoke(invocationInfo.PrevCommands, runspace, variableString, null);
                }

                string currentDirectory = null;
                // A saved FileSystem location becomes the process working directory for the run;
                // Substring(12) strips the 12-character "FileSystem::" prefix, so
                // "FileSystem::C:\Data" gives "C:\Data". A failed change is ignored and the run
                // uses the current directory.
                if (invocationInfo != null && !string.IsNullOrEmpty(invocationInfo.CurrentLocation) && invocationInfo.CurrentLocation.StartsWith("FileSystem::"))
                {
                    currentDirectory = Environment.CurrentDirectory;
                    try
                    {
                        Environment.CurrentDirectory = invocationInfo.CurrentLocation.Substring(12);
                    }
                    catch { }
                }
                ICollection<PSObject> results = null;

                // Once a runner exists, or credentials are cached, every run goes through the
                // runner instead of the script block.
                if (scriptRunner != null || cacheCredential)
		{
                    results = RunCachedScript();
		}
		else
		{
                try
                {
                    results = InvokeScriptCounted(scriptBlock);
                }
                catch (ParameterBindingException pbe)
                {
			 // A binding failure on a Credential or Credentials parameter is retried on the
			 // runner, which also creates scriptRunner so later calls skip the script block; any
			 // other binding error propagates.
			 if(pbe.ParameterName == "Credential" || pbe.ParameterName == "Credentials")
			 {
                     		results = RunCachedScript();
			 }
			 else
			 {
				throw;
			 }
                }
		}

                SetSourceObjects(results);
                // Restored only when it was changed above; currentDirectory stays null otherwise.
                if (currentDirectory != null)
                {
                    Environment.CurrentDirectory = currentDirectory;
                }
            }
            else
            {
                // The parent batch is kept unselected for Browse, and only the DataObject
                // property's contents become the rows.
                parentBatch = sourceObjects;
                sourceObjects = SelectDataObject(sourceObjects);
            }

            UpdateDataProvider();
            return dataProvider;
        }

        string IDataLabel.Label
        {
            get
            {
                return invocationInfo.GetScriptDirectory();
            }
        }

        void IDataLabel.SetLabel(bool flag, string value)
        {
        }

        void IDataSource.ApplyKnowledge(ref string[] values, ref string label, ref string[] tips, ref string imageColumn)
        {
            // Grouped rows always show the group Name with its Count, overriding whatever the
            // caller passed.
            if (dataIsCollection)
            {
                values = new string[] { "Count" };
                label = "Name";
                imageColumn = null;
                tips = null;
                return;
            }

            // Other rows use a view found for the first object; values, label and tips are filled
            // in only where the caller left them null or empty.
            View knowledge = ViewFinder.Find(CommandHelpers.GetFirstObject(sourceObjects));
            if (knowledge != null)
            {
                if ((values == null) || (values.Length == 0))
                {
                    KnowledgeValues f = knowledge.GetFieldsByStyle("Value");
                    values = f.Names;
                    if (f.Expressions != null)
                    {
                        // Each value field that has an expression registers it under the field's
                        // name with IsNumber set.
                        for (int i = 0; i < values.Length; i++)
                        {
                            string exp = f.Expressions[i];
                            if (exp != null)
                            {
                                ScriptBlock scriptBlock = CommandHelpers.CreateScriptBlock(exp, cmdlet, invocationInfo);
                                AddExpression(values[i], scriptBlock, true);
                            }
                        }
                    }
                }
                if (label == null)
                {
                    Field f = knowledge.GetFirstFieldByStyle("Label");
                    if (f != null)
                    {
                        // A label expression is registered with IsNumber false, unlike the value
                        // fields above.
                        if (!string.IsNullOrEmpty(f.Expression))
                        {
                            ScriptBlock scriptBlock = CommandHelpers.CreateScriptBlock(f.Expression, cmdlet, invocationInfo);
                            AddExpression(f.Name, scriptBlock, false);
                        }                            
                        label = f.Name;
                    }
                }
                if (tips == null)
                {
                    tips = knowledge.GetFieldsByStyle("ToolTip").Names;
                }
            }
        }

        /// <summary>
        /// The runspace is disposed only when a compiled block exists, since GetData creates both
        /// together. The reader source taken from a single reader object is closed as well.
        /// </summary>
        internal void ReleaseResources()
        {
            if (scriptBlock != null)
            {
                if (runspace != null)
                {
                    runspace.Dispose();
                    runspace = null;
                }
                scriptBlock = null;
            }
            if (readerSource != null)
            {
                ((IDataSource)readerSource).Close();
                readerSource = null;
            }
        }

        void IDataSource.Close()
        {
            ReleaseResources();
        }
        #endregion

        void IDataSourceBinding.SetEnabled(bool beforeData)
        {
            if (dataProvider == null)
            {
                return;
            }

            // Before data binding, script and method property values are read ahead for every row.
            // Afterwards the cached values are cleared, but only when some were stored, and the
            // runspace is initialized once.
            if (beforeData)
            {
                RefreshPropertyValues();
            }
            else
            {
                if (!propertiesDirty)
                {
                    return;
                }
                propertiesDirty = false;
                foreach (PsPropertyDescriptor mappedProperty in dataProvider.GetItemProperties())
                {
                    mappedProperty.ClearExtras();
                }
                EnsureRunspaceInitialized();
            }
        }

        /// <summary>
        /// Collects only the properties backed by a script or method, then reads each one for every
        /// row and stores the value on the descriptor. A read that throws stores null; with 3 such
        /// properties and 10 rows this makes 30 reads.
        /// </summary>
        internal void RefreshPropertyValues()
        {
            PropertyDescriptorCollection prop = dataProvider.GetItemProperties();
            List<PsPropertyDescriptor> props = null;
            foreach (PropertyDescriptor p in prop)
            {
                PsPropertyDescriptor pp = p as PsPropertyDescriptor;
                if (pp != null && pp.HasScriptOrMethod())
                {
                    if (props == null)
                    {
                        props = new List<PsPropertyDescriptor>();
                    }
                    props.Add(pp);
                    propertiesDirty = true;
                }
            }        
            if (props != null)
            {
                foreach (PSObject p in sourceObjects)
                {
                    foreach (PsPropertyDescriptor pp in props)
                    {
                        object val = null;
                        try
                        {
                            val = pp.ReadValue(p, false);
                        }
                        catch { }
                        pp.SetExtra(p, val);
                    }
                }
            }
        }

        object IDataSource.DrillDown(int resultRow, System.Windows.Forms.Control progress, ExceptionHandler ExceptionHandler)
        {
            ICollection<PSObject> rows;
            // A negative resultRow or missing rows leave row null.
            PSObject row = (sourceObjects != null && resultRow >= 0) ? CommandHelpers.GetObjectAt(sourceObjects, resultRow) : null;

            // Parameter- or script-driven drill-down applies only to ungrouped rows; grouped rows
            // expand the selected group instead.
            if ((drillDownParameters != null || drillDownScript != null) && !dataIsCollection)
            {
                // Build indirect command. This comprises a base command (if available) a drill down script and a set of parameters.
                StringBuilder command = new StringBuilder();

                if (drillDownParameters != null)
                {
                    // Saved row values are preferred: with 2 parameters, row 3 reads
                    // drillDownParametersValues[6] and [7]. Otherwise each parameter is evaluated
                    // as a script against the row, and a null result fails with
                    // ErrorDrillParameter.
                    if (drillDownParametersValues != null)
                    {
                        int index = resultRow * drillDownParameters.Length;
                        for (int i = 0; i < drillDownParameters.Length; i++, index++)
                        {
                            command.AppendFormat(" {0}", QuoteArgument(drillDownParametersValues[index]));
                        }
                    }
                    else if (row != null)
                    {
                        for (int i = 0; i < drillDownParameters.Length; i++)
                        {
                            string param = drillDownParameters[i];

                            ScriptBlock scriptBlock = CommandHelpers.CreateScriptBlock(param, cmdlet, invocationInfo);
                            CommandHelpers.ScriptBlockInvoker processor = new CommandHelpers.ScriptBlockInvoker(scriptBlock);
                            PSObject member = (PSObject)processor.Invoke(row);
                            if (member == null)
                            {
                                throw new Exception(string.Format(Resources.ErrorDrillParameter, param));
                            }

                            command.AppendFormat(" {0}", QuoteArgument(member.BaseObject.ToString()));
                        }
                    }
                }

                string _cmd = drillDownScript;
                int commandEnd = -1;
                bool doIsolate = false;
                // Without a drill-down script, the arguments go into the stored command right
                // after its first command. "Get-Item | Sort" has '|' at index 9, so they are
                // inserted at index 8, before the space, giving "Get-Item 'x' | Sort". A
                // drill-down script instead gets its arguments appended at the end and runs
                // isolated.
                if (string.IsNullOrEmpty(_cmd))
                {
                    _cmd = invocationInfo.PrevCommands;
                    commandEnd = _cmd.IndexOf('|');
                    if (commandEnd == -1)
                    {
                        commandEnd = _cmd.Length;
                    }
                    else
                    {
                        commandEnd--;
                    }
                }
                else
                {
                    doIsolate = true;
                    commandEnd = _cmd.Length;
                }

                _cmd = _cmd.Insert(commandEnd, command.ToString());

                // An isolated command never replaces the current rows, so the method returns null.
                if (doIsolate)
                {
                    // Console mode starts a separate PowerShell process that stays open (-NoExit),
                    // using the path read from the machine's PowerShell registry key, then calls
                    // the handler with a null exception.
                    if(drillDownConsole) {
                        ProcessStartInfo ps = new ProcessStartInfo();
                        ps.FileName = AppHelpers.ReadMachineSetting(@"SOFTWARE\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell", "Path", null);
                        ps.Arguments = "-NoExit " + _cmd;
                        Process.Start(ps);
                        ExceptionHandler(this, null);

                    }
                    else
                    {    
                    // Otherwise the command runs asynchronously in-process, reporting through the
                    // progress control and handler, after loading the configured snap-ins.
                    HostConsoleWriter adapter = new HostConsoleWriter(progress, ExceptionHandler);
                    PowerShellRunner runner = new PowerShellRunner(adapter, credentialHashtable);
                    if (invocationInfo != null && !string.IsNullOrEmpty(invocationInfo.SnapIns))
                    {
                     string [] sp = invocationInfo.SnapIns.Split('|');
                     foreach (string snapin in sp)
			{
				runner.RunScript("add-pssnapin " + QuoteArgument(snapin));
			}
                    }
                    runner.RunScriptAsync(_cmd);
                    }
                    return null;
                }

                // The combined text runs as a script block, and its results replace the rows in
                // place.
                ScriptBlock drillDownBlock = CommandHelpers.CreateScriptBlock(_cmd, cmdlet, invocationInfo);
                rows = InvokeScriptCounted(drillDownBlock);
            }
            else
            {
                // For grouped rows, the members of the selected group's Group property become the
                // new rows.
                rows = new List<PSObject>();
                ICollection<PSObject> collection = row.Properties["Group"].Value as ICollection<PSObject>;
                foreach (PSObject childResultRow in collection)
                {
                    rows.Add(childResultRow);
                }
            }

            SetSourceObjects(rows);
            UpdateDataProvider();
            return dataProvider;
        }

        /// <summary>
        /// Wraps a value in single quotes and doubles each straight or typographic single quote,
        /// which PowerShell all treats as quote marks inside a single-quoted string. "it's" becomes
        /// 'it''s', and null becomes ''.
        /// </summary>
        static string QuoteArgument(string value)
        {
            if (value == null)
            {
                return "''";
            }
            StringBuilder quoted = new StringBuilder("'");
            foreach (char c in value)
            {
                if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B')
                {
                    quoted.Append(c);
                }
                quoted.Append(c);
            }
            quoted.Append('\'');
            return quoted.ToString();
        }

        object IDataSource.DataBlob
        {
            get
            {
                return new DataBlob(this);
            }

            set
            {
                // The setter routes the saved rows through SetSourceObjects, which also refreshes
                // parentBatch and the grouping flag.
                DataBlob psDataBlock = (DataBlob)value;
                SetSourceObjects(psDataBlock.Objects);
                drillDownParametersValues = psDataBlock.DrillDownValues;
            }
        }

        void IDataSourceBinding.Browse(IPathResolver target, object chart)
        {
            // Nothing is bound without stored properties. Each property value is formatted against
            // the first object of the unselected batch, and the resulting pairs are bound to the
            // chart.
            if (propertyHashtable == null)
            {
                return;
            }
            object first = CommandHelpers.GetFirstObject(parentBatch);
            NamedValueList values = new NamedValueList();
            foreach (NamedValue entry in propertyHashtable)
            {
                object value = CommandHelpers.FormatOutputValue(entry.Value, true, first, null, null);
                values.AddPair(entry.Key, value);
            }
            ChartBinder.Bind(target, chart, values);
        }

        bool IDataSourceBinding.IsEnabled
        {
            get { return IsMainValueBound(); }
        }

        bool IsMainValueBound()
        {
            // Binding is enabled only when a property named "mainvalue" has been stored.
            return propertyHashtable != null && propertyHashtable.ContainsKey("mainvalue");
        }

        IDataSourceEditor IDataSource.Editor
        {
            get
            {
                if (editor == null)
                {
                    editor = new PowershellSourceEditor(this);
                }
                return editor;
            }
        }

        object IDataSourceBinding.GetValue(object value)
        {
            PSObject psObj = value as PSObject;
            if (psObj != null)
            {
                return psObj.BaseObject;
            }
            return value;
        }

        void IDataSourceBinding.Apply(BaseInfo info, object value)
        {
            PropertyFilter walker = new PropertyFilter(info);
            walker.ExpandNested = true;
            if (walker.IsPropertySelected((PSObject)value))
            {
                walker.ProcessProperties();
            }
        }

        object IDataSourceBinding.GetValue(object item, string name)
        {
            // Item must be a PSObject for the lookup; a missing property gives null, and a
            // PSObject value is unwrapped to its base object.
            PSObject psItem = item as PSObject;
            PSMemberInfo obj = psItem.Properties[name];
            if (obj == null)
            {
                return null;
            }
            object objValue = obj.Value;
            PSObject psObj = objValue as PSObject;
            if(psObj != null)
            {
                objValue = psObj.BaseObject;
            }
            return objValue;
        }

        /// <summary>
        /// A PsObjectDataProvider is reset in place with the new rows; any other provider, such as
        /// a reader provider, is replaced by a new one.
        /// </summary>
        private void UpdateDataProvider()
        {
            if (dataProvider == null)
            {
                dataProvider = CreateDataProvider();
                return;
            }
            PsObjectDataProvider powershellDataProvider = dataProvider as PsObjectDataProvider;
            if (powershellDataProvider != null)
            {
                powershellDataProvider.ResetSource(sourceObjects);
                return;
            }
            dataProvider = CreateDataProvider();
        }

        /// <summary>
        /// Applies the runspace state at most once per instance.
        /// </summary>
        private void EnsureRunspaceInitialized()
        {
            if (!runspaceInitialized)
            {
                runspaceInitialized = true;
                CommandHelpers.ApplyRunspace(invocationInfo);
            }
        }

        public DrillDownFlags DrillDownFlags
        {
            get
            {
                DrillDownFlags flags = 0;
                // For example, drill-down parameters with no script and no grouping give Enabled |
                // InPlace | RefreshOnLoad, while a drill-down script alone gives just Enabled.
                if (drillDownParameters != null || drillDownScript != null || dataIsCollection)
                {
                    flags |= DrillDownFlags.Enabled;
                    if (drillDownScript == null || dataIsCollection)
                    {
                        flags |= DrillDownFlags.InPlace;
                    }
                }
                if (dataIsCollection)
                {
                    flags |= DrillDownFlags.Grouped;
                }
                // Drill-down parameters are taken from the rows, which a gadget file does not
                // carry: a modeless gadget reads its data again when it is loaded.
                if (drillDownParameters != null)
                {
                    flags |= DrillDownFlags.RefreshOnLoad;
                }
                return flags;
            }
        }

        /// <summary>
        /// Saves the script's text. On load, non-empty text is compiled back into a block without a
        /// cmdlet, while empty text leaves the field as it was.
        /// </summary>
        private void SerializeScript(bool saving, IPersistWrapper dataWrapper, string keyName, ref ScriptBlock script)
        {
            string text = script == null ? null : script.ToString();
            dataWrapper.Serialize(keyName, ref text);
            if (!saving && !string.IsNullOrEmpty(text))
            {
                script = CommandHelpers.CreateScriptBlock(text, null, invocationInfo);
            }
        }

        // If there is only one object and it is an IDataSourceWithReader, its reader is used as the data provider.
        private IDataProvider GetDataIfReader(ICollection<PSObject> data)
        {
            // Only a batch of exactly one object can act as a reader. readerSource is set as a
            // side effect so that ReleaseResources can close it.
            if (data == null || data.Count != 1)
            {
                return null;
            }

            PSObject firstObject = CommandHelpers.GetFirstObject(data);
            object firstBaseObject = firstObject.BaseObject;
            readerSource = firstBaseObject as IDataSourceWithReader;
            if(readerSource != null)
            {
                return new DataReaderProvider((IDataReader)readerSource.CreateReader());
            }
            return null;
        }

        /// <summary>
        /// Also stores the new provider in dataProvider.
        /// </summary>
        internal IDataProvider CreateDataProvider()
        {
            IDataProvider provider = GetDataIfReader(sourceObjects);
            if (provider == null)
            {
                provider = new PsObjectDataProvider(this, sourceObjects);
            }
            dataProvider = provider;
            return provider;
        }

        /// <summary>
        /// Reads the DataObject property from the first row only. A missing property yields null, a
        /// PSObject collection is returned as is, another enumerable is wrapped item by item, and a
        /// non-enumerable value gives an empty list. Empty input, a null DataObject or any
        /// exception returns the input unchanged.
        /// </summary>
        internal ICollection<PSObject> SelectDataObject(ICollection<PSObject> data)
        {
            try
            {
            if (dataObject == null)
            {
                return data;
            }

            PSObject first = CommandHelpers.GetFirstObject(data);
            if (first == null)
            {
                return data;
            }

            PSMemberInfo obj = first.Properties[dataObject];
            if (obj == null)
            {
                return null;
            }

            object iobj = obj.Value;
            ICollection<PSObject> colRows = iobj as ICollection<PSObject>;
            if (colRows != null)
            {
                return colRows;
            }

            List<PSObject> col = new List<PSObject>();
            System.Collections.IEnumerable enu = iobj as System.Collections.IEnumerable;
            if (enu != null)
            {
                foreach (object o in enu)
                {
                    col.Add(PSObject.AsPSObject(o));
                }
            }
            return col;
            }
            catch
            {
                return data;
            }
        }

        internal void SetSourceObjects(ICollection<PSObject> data)
        {
            // parentBatch keeps the unselected batch for Browse, while the grouping flag is
            // computed on the selected rows.
            parentBatch = data;
            if (dataObject != null)
            {
                data = SelectDataObject(data);
            }
            sourceObjects = data;
            dataIsCollection = CommandHelpers.IsGroupInfo(data);
        }

        bool AnyScriptResolvesAgainstPSObject()
        {
            if (drillDownParameters == null)
            {
                return false;
            }

            foreach (string s in drillDownParameters)
            {
                // A parameter containing "$_" refers to the current row, so its values have to be
                // computed for each point.
                if (s.Contains("$_"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Initializes the runspace, then registers per-point callbacks: a ChartPointFiller for the
        /// condition script and a RowValueEvaluator for row-based drill-down parameters. The values
        /// array gets one slot per row and parameter, so 10 rows with 2 parameters give 20 slots.
        /// </summary>
        internal void AddPointCalculators(PointAttributes errorMark, List<ItemChangedHandler> grayedPointCollector)
        {
            bool doObtainData = AnyScriptResolvesAgainstPSObject();
            if (conditionScript != null || doObtainData)
            {
                EnsureRunspaceInitialized();
        	if(conditionScript != null)
        	{
	            ChartPointFiller pointStyleEvaluator = new ChartPointFiller(conditionScript, errorMark, invocationInfo);
        	    grayedPointCollector.Add(new ItemChangedHandler(pointStyleEvaluator.FillPoints));
                }

                if (doObtainData)
                {
                    RowValueEvaluator psRowData = new RowValueEvaluator(drillDownParameters, cmdlet, invocationInfo, this);
                    grayedPointCollector.Add(new ItemChangedHandler(psRowData.FillRowValues));
                    drillDownParametersValues = new string[sourceObjects.Count * drillDownParameters.Length];
                }
            }
        }

        #region IPersistableWrapper Members
        /// <summary>
        /// Persists a list under keyName: a count, then for each entry i the key at keyName+i and
        /// either a script with a Number flag or an encrypted value, e.g.
        /// "Data.Property0ScriptBlock" and "Data.Property0Number". Saving and loading walk the same
        /// keys, and a count of 0 returns early, leaving the list untouched on load.
        /// </summary>
        void SerializeCredialsOrExpr(bool saving, ArgumentKind persistence, IPersistWrapper dataWrapper, string keyName, ref NamedValueList persistedScriptInformation)
        {
            int scriptsCount = persistedScriptInformation == null ? 0 : persistedScriptInformation.Count;
            dataWrapper.Serialize(keyName + "Count", ref scriptsCount, 0);
            if (scriptsCount == 0)
            {
                return;
            }

            if (!saving)
            {
                persistedScriptInformation = new NamedValueList();
            }

            for (int i = 0; i < scriptsCount; i++)
            {
                string countKeyName = null;
                ScriptBlock scriptBlock = null;
                bool isNumeric = false;
                string propertyName = null;
                if (saving)
                {
                    countKeyName = persistedScriptInformation[i].Key;
                    switch (persistence)
                    {
                        case ArgumentKind.Expression:
                        {
                            ScriptExpression scriptFragment = (ScriptExpression)(persistedScriptInformation[i].Value);
                            scriptBlock = scriptFragment.Script;
                            isNumeric = scriptFragment.IsNumber;
                            break;
                        }

                        case ArgumentKind.Property:
                        {
                            scriptBlock = (ScriptBlock)(persistedScriptInformation[i].Value);
                            isNumeric = false;
                            break;
                        }

                        case ArgumentKind.Credential:
                        {
                            // The password is copied into an unmanaged buffer only long enough to
                            // be encrypted, and the buffer is zeroed as it is freed.
                            PSCredential val = (PSCredential)(persistedScriptInformation[i].Value);

                            SecureString sstr = val.Password;

                            IntPtr mystrPointer = Marshal.SecureStringToGlobalAllocUnicode(sstr);
                            propertyName = SecretCodec.EncryptString(Marshal.PtrToStringUni(mystrPointer));
                            Marshal.ZeroFreeGlobalAllocUnicode(mystrPointer);
                            break;
                        }
                    }
                }

                string countKeyNameData = keyName + i.ToString();
                dataWrapper.Serialize(countKeyNameData, ref countKeyName);
                if (persistence == ArgumentKind.Property || persistence == ArgumentKind.Expression)
                {
                    SerializeScript(saving, dataWrapper, countKeyNameData + "ScriptBlock", ref scriptBlock);
                    dataWrapper.Serialize(countKeyNameData + "Number", ref isNumeric, false);
                }
                else
                {
                    dataWrapper.Serialize(countKeyNameData + "Value", ref propertyName);
                }

                if (!saving)
                {
                    object val = null;
                    switch (persistence)
                    {
                        case ArgumentKind.Expression:
                        {
                            ScriptExpression sb = new ScriptExpression();
                            sb.Script = scriptBlock;
                            sb.IsNumber = isNumeric;
                            val = sb;
                            break;
                        }
                        case ArgumentKind.Property:
                        {
                            val = scriptBlock;
                            break;
                        }
                        case ArgumentKind.Credential:
                        {
                            // The decrypted password is rebuilt into a SecureString, and the saved
                            // key becomes the credential's user name.
                            SecureString sstr = new SecureString();
                            string decStr = SecretCodec.DecryptString(propertyName);
                            for (int j = 0; j < decStr.Length; j++)
                            {
                                char c = decStr[j];
                                sstr.AppendChar(c);
                            }

                            val = new PSCredential(countKeyName, sstr);
                            break;
                        }
                    }

                    // Entries whose loaded value is null, such as a property saved with empty
                    // script text, are skipped.
                    if (val != null)
                    {
                        persistedScriptInformation.AddPair(countKeyName, val);
                    }
                }
            }
        }

        void IPersistableWrapper.Serialize(bool saving, IPersistWrapper dataWrapper)
        {
            // Command state is skipped when the wrapper hides data. All other keys are written and
            // read in the same order, so reordering them breaks loading of files written in the
            // old order.
            bool doUseNames = (dataWrapper.Flags & PersWrapperFlags.DataHidden) != 0;
            if (!doUseNames)
            {
                invocationInfo.PersistState(saving, dataWrapper);
            }

            SerializeScript(saving, dataWrapper, "Data.Condition", ref conditionScript);

            // The parameter count comes first, then one key per parameter. On load the array is
            // recreated only for a positive count, so a count of 0 keeps the existing array.
            int cnt = drillDownParameters == null ? 0 : drillDownParameters.Length;
            dataWrapper.Serialize("Data.DrillDown.Parameters", ref cnt, 0);
            if (!saving && cnt > 0)
            {
                drillDownParameters = new string[cnt];
            }

            for (int i = 0; i < cnt; i++)
            {
                string val = null;
                if (saving)
                {
                    val = drillDownParameters[i];
                }
                dataWrapper.Serialize("Data.DrillDown.Parameter" + i.ToString(), ref val);
                if (!saving)
                {
                    drillDownParameters[i] = val;
                }
            }

            dataWrapper.Serialize("Data.DrillDown.Script", ref drillDownScript);
	    dataWrapper.Serialize("Data.DrillDown.Console", ref drillDownConsole, false);
            dataWrapper.Serialize("Data.DataObject", ref dataObject);
	    // CacheCredential is read here, before the credential block below that depends on it.
	    dataWrapper.Serialize("Data.CacheCredential", ref cacheCredential, false); 

		SerializeCredialsOrExpr(saving, ArgumentKind.Property, dataWrapper, "Data.Property", ref propertyHashtable);
        SerializeCredialsOrExpr(saving, ArgumentKind.Expression, dataWrapper, "Data.Expression", ref expressionHashtable);

		// Only with the Save flag are per-row drill-down values stored, positionally with null
		// keys, followed by the credentials when caching is on.
		if ((dataWrapper.Flags & PersWrapperFlags.Save) != 0)
		{
		  int batchCount = drillDownParametersValues == null ? 0 : drillDownParametersValues.Length;
		  dataWrapper.Serialize(null, ref batchCount, 0);
		  if (!saving)
		  {
			  drillDownParametersValues = new string[batchCount];
		  }
          for (int i = 0; i < batchCount; i++)
          {
		    string val = drillDownParametersValues[i];
		    dataWrapper.Serialize(null, ref val);
		    if (!saving)
		    {
			drillDownParametersValues[i] = val;
		    }
		}
		if (cacheCredential)
		{
			SerializeCredialsOrExpr(saving, ArgumentKind.Credential, dataWrapper, "Data.Credentials", ref credentialHashtable);
		}
		}
        }
        #endregion

        internal void AddProperty(string name, object val)
        {
            if (propertyHashtable == null)
            {
                propertyHashtable = new NamedValueList();
            }
            propertyHashtable.AddPair(name, val);
        }

        /// <summary>
        /// Pairs the script with byValue as its IsNumber flag.
        /// </summary>
        internal void AddExpression(string parName, ScriptBlock script, bool byValue)
        {
            if (expressionHashtable == null)
            {
                expressionHashtable = new NamedValueList();
            }
            ScriptExpression sb = new ScriptExpression();
            sb.Script = script;
            sb.IsNumber = byValue;

            expressionHashtable.AddPair(parName, sb);
        }

        /// <summary>
        /// Holds the same collection and array references as the source, not copies.
        /// </summary>
        internal class DataBlob
        {
            public ICollection<PSObject> Objects;
            public string[] DrillDownValues;
            public DataBlob(PowershellSource powershellDataSource)
            {
                this.Objects = powershellDataSource.sourceObjects;
                this.DrillDownValues = powershellDataSource.drillDownParametersValues;
            }
        }

        /// <summary>
        /// Compiles each drill-down parameter once. For each chart point it writes the string
        /// results into the source's flat values array starting at feed.Index times the parameter
        /// count, so point 4 with 2 parameters fills slots 8 and 9.
        /// </summary>
        internal class RowValueEvaluator
        {
            string[] prepared;
            CommandHelpers.ScriptBlockInvoker[] invokers;
            PowershellSource powershellDataSource;
            public RowValueEvaluator(string[] drillDownParameters, Cmdlet cmdlet, CommandState invocationInfo, PowershellSource powershellDataSource)
            {
                this.powershellDataSource = powershellDataSource;
                prepared = drillDownParameters;
                invokers = new CommandHelpers.ScriptBlockInvoker[drillDownParameters.Length];
                for (int i = 0; i < drillDownParameters.Length; i++)
                {
                    string drillDownParameter = drillDownParameters[i];
                    invokers[i] = new CommandHelpers.ScriptBlockInvoker(CommandHelpers.CreateScriptBlock(drillDownParameter, cmdlet, invocationInfo));
                }
            }

            public void FillRowValues(object sender, ChartPointArgs feed)
            {
                int index = feed.Index * invokers.Length;
                for (int i = 0; i < invokers.Length; i++)
                {
                    CommandHelpers.ScriptBlockInvoker dd = invokers[i];
                    if(dd != null)
                    {
                        powershellDataSource.drillDownParametersValues[index] = dd.Invoke(feed.Value).ToString();
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Chooses how SerializeCredialsOrExpr encodes each entry's value.
        /// </summary>
        internal enum ArgumentKind
        {
            Property = 0,
            Expression = 1,
            Credential = 2,
        }
    }

    /// <summary>
    /// A script paired with the IsNumber flag that AddExpression sets from byValue.
    /// </summary>
    internal class ScriptExpression
    {
        public ScriptBlock Script;
        public bool IsNumber;

        public ScriptExpression()
        {
        }
    }
}
