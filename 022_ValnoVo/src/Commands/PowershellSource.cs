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
    public sealed class PowershellSource : ChartDataSource, DataHost, IPersistableWrapper
    {
        ScriptBlock scriptBlock;
        RunspaceInvoke runspace;
        NavigationState invocationInfo;
        internal Cmdlet cmdlet;
        internal ICollection<PSObject> sourceObjects;
        internal ScriptBlock conditionScript;
        internal bool propertiesDirty;
        bool dataIsCollection;
        IDataProvider dataProvider;
        IDataSourceHost host;
        bool runspaceInitialized;
        string[] drillDownParameters;
        string drillDownScript;
        ICollection<PSObject> parentBatch;
        bool cacheCredential;
        CredentialCache credentialHashtable;
        string[] drillDownParametersValues;
        bool drillDownConsole;
        string dataObject;
        IDataSourceEditor editor;
        IDataSourceWithReader readerSource;
        CredentialCache expressionHashtable;
        CredentialCache propertyHashtable;
        ScriptRunner scriptRunner;
        internal static int instanceCount;

        public PowershellSource()
        {
            invocationInfo = new NavigationState();
        }
        
        public PowershellSource(Cmdlet cmdlet) : this()
        {
            this.cmdlet = cmdlet;        
        }

        internal void BindCmdlet(Cmdlet cmdlet)
        {
		if (cacheCredential)
		{
			credentialHashtable = new CredentialCache();
		}

	    invocationInfo.Initialize(cmdlet, credentialHashtable);
        }

        internal string NextCommand
        { 
            get
            {
                return invocationInfo.GetNextCommand();
            }
        }
        
        internal InvocationInfo InvocationInfo
        { 
            get
            {
                return invocationInfo.GetInvocationInfo();
            }
        }
        
        internal string PrevCommands
        {
            get
            {
                return invocationInfo.GetPrevCommands();
            }
            set
            {
                invocationInfo.SetPrevCommands(value);
                scriptBlock = null;
            }
        }

        internal StringCollection Snapins
        {
            get
            {
                return invocationInfo.SplitSnapIns();
            }
            set
            {
                invocationInfo.SetSnapIns(value);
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

        internal CredentialCache Expressions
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

        internal CredentialCache PostProperties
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
                return invocationInfo.GetPrevCommands() != null;
            }
        }

        private ScriptRunner CreateScriptRunner()
        {
            ScriptRunner runner = new ScriptRunner(new CapturingHost(), credentialHashtable);
            if (invocationInfo != null && !string.IsNullOrEmpty(invocationInfo.GetSnapIns()))
            {
                string[] sp = invocationInfo.GetSnapIns().Split('|');
                foreach (string snapin in sp)
                {
                    runner.Run("add-pssnapin " + QuoteArgument(snapin));
                }
            }
            runner.CollectResults(true);
            return runner;
        }

        private ICollection<PSObject> RunCachedScript()
        {
            if (scriptRunner == null)
            {
                scriptRunner = CreateScriptRunner();
            }
            scriptRunner.Run(invocationInfo.GetPrevCommands());
            return scriptRunner.Results();
        }

        // Executes the stored commands, or takes the incoming collection of objects,
        // and creates a data provider from the resulting objects.
        object IDataSource.GetData(object data)
        {
            sourceObjects = data as IList<PSObject>;
            if (sourceObjects == null)     
            {
                if (invocationInfo.GetPrevCommands() == null)
                {
                    return null;
                }
                if (scriptBlock == null)
                {                   
                    string variableString;
                    runspace = PowerShellHelper.CreateRunspaceInvoke(cmdlet, invocationInfo, null, out variableString);
                    PowerShellHelper.SetDefaultRunspace(runspace);
                    scriptBlock = PowerShellHelper.CreateScriptBlockAtLocation(invocationInfo.GetPrevCommands(), runspace, variableString, null);
                }

                string currentDirectory = null;
                if (invocationInfo != null && !string.IsNullOrEmpty(invocationInfo.GetCurrentLocation()) && invocationInfo.GetCurrentLocation().StartsWith("FileSystem::"))
                {
                    currentDirectory = Environment.CurrentDirectory;
                    try
                    {
                        Environment.CurrentDirectory = invocationInfo.GetCurrentLocation().Substring(12);
                    }
                    catch { }
                }
                ICollection<PSObject> results = null;

                if (scriptRunner != null || cacheCredential)
		{
                    results = RunCachedScript();
		}
		else
		{
                try
                {
                    results = PowerShellHelper.InvokeScript(scriptBlock);
                }
                catch (ParameterBindingException pbe)
                {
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
                if (currentDirectory != null)
                {
                    Environment.CurrentDirectory = currentDirectory;
                }
            }
            else
            {
                parentBatch = sourceObjects;
                sourceObjects = SelectDataObject(sourceObjects);
            }

            UpdateDataProvider();
            return dataProvider;
        }

        string DataHost.a()
        {
            return invocationInfo.GetScriptDirectory();
        }

        void DataHost.a(bool flag, string value)
        {
        }

        void IDataSource.ApplyKnowledge(ref string[] values, ref string label, ref string[] tips, ref string imageColumn)
        {
            if (dataIsCollection)
            {
                values = new string[] { "Count" };
                label = "Name";
                imageColumn = null;
                tips = null;
                return;
            }

            View knowledge = ViewFinder.a(PowerShellHelper.GetFirstObject(sourceObjects));
            if (knowledge != null)
            {
                if ((values == null) || (values.Length == 0))
                {
                    KnowledgeValues f = knowledge.a("Value");
                    values = f.a;
                    if (f.b != null)
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            string exp = f.b[i];
                            if (exp != null)
                            {
                                ScriptBlock scriptBlock = PowerShellHelper.CreateScriptBlock(exp, cmdlet, invocationInfo);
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
                        if (!string.IsNullOrEmpty(f.Expression))
                        {
                            ScriptBlock scriptBlock = PowerShellHelper.CreateScriptBlock(f.Expression, cmdlet, invocationInfo);
                            AddExpression(f.Name, scriptBlock, false);
                        }                            
                        label = f.Name;
                    }
                }
                if (tips == null)
                {
                    tips = knowledge.a("ToolTip").a;
                }
            }
        }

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

        void ChartDataSource.a(bool beforeData)
        {
            if (dataProvider == null)
            {
                return;
            }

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
                foreach (PowershellPropertyDescriptor mappedProperty in dataProvider.GetItemProperties())
                {
                    mappedProperty.ClearCache();
                }
                EnsureRunspaceInitialized();
            }
        }

        internal void RefreshPropertyValues()
        {
            PropertyDescriptorCollection prop = dataProvider.GetItemProperties();
            List<PowershellPropertyDescriptor> props = null;
            foreach (PropertyDescriptor p in prop)
            {
                PowershellPropertyDescriptor pp = p as PowershellPropertyDescriptor;
                if (pp != null && pp.IsComputed())
                {
                    if (props == null)
                    {
                        props = new List<PowershellPropertyDescriptor>();
                    }
                    props.Add(pp);
                    propertiesDirty = true;
                }
            }        
            if (props != null)
            {
                foreach (PSObject p in sourceObjects)
                {
                    foreach (PowershellPropertyDescriptor pp in props)
                    {
                        object val = null;
                        try
                        {
                            val = pp.ReadValue(p, false);
                        }
                        catch { }
                        pp.SetCacheValue(p, val);
                    }
                }
            }
        }

        object IDataSource.DrillDown(int resultRow, System.Windows.Forms.Control progress, ExceptionHandler ExceptionHandler)
        {
            ICollection<PSObject> rows;
            PSObject row = (sourceObjects != null && resultRow >= 0) ? PowerShellHelper.GetObjectAt(sourceObjects, resultRow) : null;

            if ((drillDownParameters != null || drillDownScript != null) && !dataIsCollection)
            {
                // Build indirect command. This comprises a base command (if available) a drill down script and a set of parameters.
                StringBuilder command = new StringBuilder();

                if (drillDownParameters != null)
                {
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

                            ScriptBlock scriptBlock = PowerShellHelper.CreateScriptBlock(param, cmdlet, invocationInfo);
                            PowerShellHelper.RawScriptInvoker processor = new PowerShellHelper.RawScriptInvoker(scriptBlock);
                            PSObject member = (PSObject)processor.Invoke(row);
                            if (member == null)
                            {
                                throw new Exception(string.Format(PresenterResources.ErrorDrillParameter, param));
                            }

                            command.AppendFormat(" {0}", QuoteArgument(member.BaseObject.ToString()));
                        }
                    }
                }

                string _cmd = drillDownScript;
                int commandEnd = -1;
                bool doIsolate = false;
                if (string.IsNullOrEmpty(_cmd))
                {
                    _cmd = invocationInfo.GetPrevCommands();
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

                if (doIsolate)
                {
                    if(drillDownConsole) {
                        ProcessStartInfo ps = new ProcessStartInfo();
                        ps.FileName = Helpers.ReadMachineSetting(@"SOFTWARE\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell", "Path", null);
                        ps.Arguments = "-NoExit " + _cmd;
                        Process.Start(ps);
                        ExceptionHandler(this, null);

                    }
                    else
                    {    
                    CapturingHost adapter = new CapturingHost(progress, ExceptionHandler);
                    ScriptRunner efp = new ScriptRunner(adapter, credentialHashtable);
                    if (invocationInfo != null && !string.IsNullOrEmpty(invocationInfo.GetSnapIns()))
                    {
                     string [] sp = invocationInfo.GetSnapIns().Split('|');
                     foreach (string snapin in sp)
			{
				efp.Run("add-pssnapin " + QuoteArgument(snapin));
			}
                    }
                    efp.RunAsync(_cmd);
                    }
                    return null;
                }

                ScriptBlock drillDownBlock = PowerShellHelper.CreateScriptBlock(_cmd, cmdlet, invocationInfo);
                rows = PowerShellHelper.InvokeScript(drillDownBlock);
            }
            else
            {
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
                return new DataBlob2(this);
            }

            set
            {
                DataBlob2 psDataBlock = (DataBlob2)value;
                SetSourceObjects(psDataBlock.Objects);
                drillDownParametersValues = psDataBlock.DrillDownValues;
            }
        }

        void ChartDataSource.a(IChartInfo target, object chart)
        {
            if (propertyHashtable == null)
            {
                return;
            }
            object first = PowerShellHelper.GetFirstObject(parentBatch);
            CredentialCache values = new CredentialCache();
            foreach (PropertyEntry entry in propertyHashtable)
            {
                object value = PowerShellHelper.FormatValue(entry.b, true, first, null, null);
                values.a(entry.a, value);
            }
            DataStorage.a(target, chart, values);
        }

        bool ChartDataSource.a()
        {
            return propertyHashtable != null && propertyHashtable.oj("mainvalue");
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

        object ChartDataSource.a(object value)
        {
            PSObject psObj = value as PSObject;
            if (psObj != null)
            {
                return psObj.BaseObject;
            }
            return value;
        }

        void ChartDataSource.a(BaseInfo info, object value)
        {
            PropertyWalker walker = new PropertyWalker(info);
            walker.SetUseDateValues(true);
            if (walker.ProcessObject((PSObject)value))
            {
                walker.ProcessDeferredColumns();
            }
        }

        object ChartDataSource.a(object item, string name)
        {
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

        private void UpdateDataProvider()
        {
            if (dataProvider == null)
            {
                dataProvider = CreateDataProvider();
                return;
            }
            PowershellDataProvider powershellDataProvider = dataProvider as PowershellDataProvider;
            if (powershellDataProvider != null)
            {
                powershellDataProvider.Load(sourceObjects);
                return;
            }
            dataProvider = CreateDataProvider();
        }

        private void EnsureRunspaceInitialized()
        {
            if (!runspaceInitialized)
            {
                runspaceInitialized = true;
                PowerShellHelper.InitializeRunspace(invocationInfo);
            }
        }

        public DrillDownFlags DrillDownFlags
        {
            get
            {
                DrillDownFlags flags = 0;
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
                return flags;
            }
        }

        private void SerializeScript(bool saving, IPersistWrapper dataWrapper, string keyName, ref ScriptBlock script)
        {
            string text = script == null ? null : script.ToString();
            dataWrapper.Serialize(keyName, ref text);
            if (!saving && !string.IsNullOrEmpty(text))
            {
                script = PowerShellHelper.CreateScriptBlock(text, null, invocationInfo);
            }
        }

        // If there is only one object and it is an IDataSourceWithReader, its reader is used as the data provider.
        private IDataProvider GetDataIfReader(ICollection<PSObject> data)
        {
            if (data == null || data.Count != 1)
            {
                return null;
            }

            PSObject firstObject = PowerShellHelper.GetFirstObject(data);
            object firstBaseObject = firstObject.BaseObject;
            readerSource = firstBaseObject as IDataSourceWithReader;
            if(readerSource != null)
            {
                return new DataReaderProvider((IDataReader)readerSource.CreateReader());
            }
            return null;
        }

        internal IDataProvider CreateDataProvider()
        {
            IDataProvider provider = GetDataIfReader(sourceObjects);
            if (provider == null)
            {
                provider = new PowershellDataProvider(this, sourceObjects);
            }
            dataProvider = provider;
            return provider;
        }

        internal ICollection<PSObject> SelectDataObject(ICollection<PSObject> data)
        {
            try
            {
            if (dataObject == null)
            {
                return data;
            }

            PSObject first = PowerShellHelper.GetFirstObject(data);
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
            parentBatch = data;
            if (dataObject != null)
            {
                data = SelectDataObject(data);
            }
            sourceObjects = data;
            dataIsCollection = PowerShellHelper.IsGroupInfo(data);
        }

        bool AnyScriptResolvesAgainstPSObject()
        {
            if (drillDownParameters == null)
            {
                return false;
            }

            foreach (string s in drillDownParameters)
            {
                if (s.Contains("$_"))
                {
                    return true;
                }
            }
            return false;
        }

        internal void AppendPointEvaluators(PointAttributes errorMark, List<ConditionalCallback> grayedPointCollector)
        {
            bool doObtainData = AnyScriptResolvesAgainstPSObject();
            if (conditionScript != null || doObtainData)
            {
                EnsureRunspaceInitialized();
        	if(conditionScript != null)
        	{
	            PointStyleEvaluator pointStyleEvaluator = new PointStyleEvaluator(conditionScript, errorMark, invocationInfo);
        	    grayedPointCollector.Add(new ConditionalCallback(pointStyleEvaluator.Evaluate));
                }

                if (doObtainData)
                {
                    RowValueEvaluator psRowData = new RowValueEvaluator(drillDownParameters, cmdlet, invocationInfo, this);
                    grayedPointCollector.Add(new ConditionalCallback(psRowData.FillRowValues));
                    drillDownParametersValues = new string[sourceObjects.Count * drillDownParameters.Length];
                }
            }
        }

        #region IPersistableWrapper Members
        void SerializeCredialsOrExpr(bool saving, ArgumentKind persistence, IPersistWrapper dataWrapper, string keyName, ref CredentialCache persistedScriptInformation)
        {
            int scriptsCount = persistedScriptInformation == null ? 0 : persistedScriptInformation.Count;
            dataWrapper.Serialize(keyName + "Count", ref scriptsCount, 0);
            if (scriptsCount == 0)
            {
                return;
            }

            if (!saving)
            {
                persistedScriptInformation = new CredentialCache();
            }

            for (int i = 0; i < scriptsCount; i++)
            {
                string countKeyName = null;
                ScriptBlock scriptBlock = null;
                bool isNumeric = false;
                string propertyName = null;
                if (saving)
                {
                    countKeyName = persistedScriptInformation[i].a;
                    switch (persistence)
                    {
                        case ArgumentKind.Expression:
                        {
                            ScriptExpression scriptFragment = (ScriptExpression)(persistedScriptInformation[i].b);
                            scriptBlock = scriptFragment.Script;
                            isNumeric = scriptFragment.IsNumber;
                            break;
                        }

                        case ArgumentKind.Property:
                        {
                            scriptBlock = (ScriptBlock)(persistedScriptInformation[i].b);
                            isNumeric = false;
                            break;
                        }

                        case ArgumentKind.Credential:
                        {
                            PSCredential val = (PSCredential)(persistedScriptInformation[i].b);

                            SecureString sstr = val.Password;

                            IntPtr mystrPointer = Marshal.SecureStringToGlobalAllocUnicode(sstr);
                            propertyName = SecretProtector.b(Marshal.PtrToStringUni(mystrPointer));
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
                            SecureString sstr = new SecureString();
                            string decStr = SecretProtector.a(propertyName);
                            for (int j = 0; j < decStr.Length; j++)
                            {
                                char c = decStr[j];
                                sstr.AppendChar(c);
                            }

                            val = new PSCredential(countKeyName, sstr);
                            break;
                        }
                    }

                    if (val != null)
                    {
                        persistedScriptInformation.a(countKeyName, val);
                    }
                }
            }
        }

        void IPersistableWrapper.Serialize(bool saving, IPersistWrapper dataWrapper)
        {
            bool doUseNames = (dataWrapper.Flags & PersistFlags.Data) != 0;
            if (!doUseNames)
            {
                invocationInfo.Persist(saving, dataWrapper);
            }

            SerializeScript(saving, dataWrapper, "Data.Condition", ref conditionScript);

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
	    dataWrapper.Serialize("Data.CacheCredential", ref cacheCredential, false); 

		SerializeCredialsOrExpr(saving, ArgumentKind.Property, dataWrapper, "Data.Property", ref propertyHashtable);
        SerializeCredialsOrExpr(saving, ArgumentKind.Expression, dataWrapper, "Data.Expression", ref expressionHashtable);

		if ((dataWrapper.Flags & PersistFlags.Command) != 0)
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
                propertyHashtable = new CredentialCache();
            }
            propertyHashtable.a(name, val);
        }

        internal void AddExpression(string parName, ScriptBlock script, bool byValue)
        {
            if (expressionHashtable == null)
            {
                expressionHashtable = new CredentialCache();
            }
            ScriptExpression sb = new ScriptExpression();
            sb.Script = script;
            sb.IsNumber = byValue;

            expressionHashtable.a(parName, sb);
        }

        internal class DataBlob2
        {
            public ICollection<PSObject> Objects;
            public string[] DrillDownValues;
            public DataBlob2(PowershellSource powershellDataSource)
            {
                this.Objects = powershellDataSource.sourceObjects;
                this.DrillDownValues = powershellDataSource.drillDownParametersValues;
            }
        }

        internal class RowValueEvaluator
        {
            string[] prepared;
            PowerShellHelper.RawScriptInvoker[] invokers;
            PowershellSource powershellDataSource;
            public RowValueEvaluator(string[] drillDownParameters, Cmdlet cmdlet, NavigationState invocationInfo, PowershellSource powershellDataSource)
            {
                this.powershellDataSource = powershellDataSource;
                prepared = drillDownParameters;
                invokers = new PowerShellHelper.RawScriptInvoker[drillDownParameters.Length];
                for (int i = 0; i < drillDownParameters.Length; i++)
                {
                    string drillDownParameter = drillDownParameters[i];
                    if (drillDownParameter.Contains("$_"))
                    {
                        invokers[i] = new PowerShellHelper.RawScriptInvoker(PowerShellHelper.CreateScriptBlock(drillDownParameter, cmdlet, invocationInfo));
                    }
                }
            }

            public void FillRowValues(object sender, ChartDataFeed feed)
            {
                int index = feed.e() * invokers.Length;
                for (int i = 0; i < invokers.Length; i++)
                {
                    PowerShellHelper.RawScriptInvoker dd = invokers[i];
                    if(dd != null)
                    {
                        powershellDataSource.drillDownParametersValues[index] = dd.Invoke(feed.d()).ToString();
                    }
                    index++;
                }
            }
        }

        internal enum ArgumentKind
        {
            Property = 0,
            Expression = 1,
            Credential = 2,
        }
    }

    internal class ScriptExpression
    {
        public ScriptBlock Script;
        public bool IsNumber;

        public ScriptExpression()
        {
        }
    }
}
