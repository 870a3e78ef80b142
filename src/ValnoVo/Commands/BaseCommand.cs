/*
 * Turns records piped into a cmdlet into a chart, gauge or map, shown as an image, a modal window
 * or a gadget hosted by a separate process. BeginProcessing and ProcessRecord collect the input
 * objects. EndProcessing splits the extra "-name value" arguments into plain inputs and prefixed
 * template expressions, chooses between direct file or pipe output and a dedicated STA thread, and
 * finally writes results and collected messages back to the pipeline. Modeless gadgets are saved
 * to a temporary file and handed to a presenter, creator or sidebar process over shared memory;
 * clients are cached in static fields and rebuilt when a cached one fails. TabCompletion and its
 * helpers suggest parameter names and values for the three commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.IO;

using ValnoVo.Data;
using ValnoVo;
using ValnoVo.Configuration;
using ValnoVo.IPC;

namespace ValnoVo.Commands
{
	public abstract partial class BaseCommand : Cmdlet, IWarningSink, IDisposable
	{
		/// <summary>
		/// Window-level settings (mode, group, size, placement, modal, configure) that most
		/// parameters write straight into.
		/// </summary>
		internal GlobalInfo gi;
		/// <summary>
		/// Data source built in the constructor; m_dataSource starts as this same object and is
		/// what gets attached to bi.
		/// </summary>
		internal PowershellSource ps;
		internal PowershellSource m_dataSource;
		/// <summary>
		/// Gadget description set through SetInfo; Caption, Template, Name and Refresh dereference
		/// it, so it must be set before those parameters bind.
		/// </summary>
		internal BaseInfo bi;
		internal object inputObject;
		internal string m_outFileName;
		internal bool m_pipeOutput;
		internal bool m_attOutput;
		internal bool m_scriptBlocks;
		internal string[] m_prefixes;
		/// <summary>
		/// Unbound arguments, consumed in pairs by ProcessBeforeTemplate: a name token with a
		/// leading character, then its value.
		/// </summary>
		internal object[] extra;
		internal List<PSObject> inputObjects;
		/// <summary>
		/// Unprefixed extra arguments and evaluated arguments, keyed by lowercased name.
		/// </summary>
		internal NamedValueList inputs;
		/// <summary>
		/// Extra arguments whose names start with one of Prefixes plus "_", grouped by that prefix
		/// string (with its underscore).
		/// </summary>
		internal Dictionary<string, NamedValueList> expressions;
		internal IWin32Window actualForm;
		internal ChartForm form;
		/// <summary>
		/// Objects written to the pipeline by WriteResults once the output work has finished.
		/// </summary>
		internal ArrayList results;
		/// <summary>
		/// Warnings (IsVisible true) and errors collected from any thread and written only by
		/// WriteErrors on the pipeline thread.
		/// </summary>
		internal List<SettingEntry> errors;
		internal PresenterActions presenterActions;
		internal bool m_forceNewProcess;
		internal bool runAsScript;

		/// <summary>
		/// Shared across all invocations in the process so later commands reuse an open channel;
		/// each is set to null when sending through it fails.
		/// </summary>
		private static SharedMemoryClient presenterClient;
		private static SharedMemoryClient sidebarClient;
		private static SharedMemoryClient creatorClient;

		internal BaseCommand(bool dontInit) {
			gi = new GlobalInfo();
			gi.GadgetMode = GadgetMode.Desktop;
			ps = new PowershellSource(this);
			m_dataSource = ps;
		}

		protected virtual void Dispose(bool isDisposing) {
			if (form != null) {
				form.Dispose();
				form = null;
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected bool OutputPipe {
			get { return m_pipeOutput; }
			set { m_pipeOutput = value; }
		}

		protected bool OutputAttachment {
			get { return m_attOutput; }
			set { m_attOutput = value; }
		}

		protected bool SupportsScriptBlocks {
			get { return m_scriptBlocks; }
			set { m_scriptBlocks = value; }
		}

		protected string[] Prefixes {
			get { return m_prefixes; }
			set { m_prefixes = value; }
		}

		internal void SetInfo(BaseInfo bi)
		{
			this.bi = bi;
		}

		[Parameter(ValueFromPipeline = true)]
		public object InputObject
		{
			get { return inputObject; }
			set
			{
				inputObject = value;
			}
		}

		[Parameter]
		public object[] Size { get { return gi.ObjectSize; } set { gi.ObjectSize = value; } }
		[Parameter]
		public object[] Location {
			get { return AppHelpers.PointToArray(gi.Location); }
			set { gi.Location = AppHelpers.ParsePoint(value); }
		}
		[Parameter]
		public string Output { get { return m_outFileName; } set { m_outFileName = value; } }
		[Parameter]
		public string Caption {
			get { return bi.Caption; }
			set { bi.Caption = value; }
		}
		[Parameter]
		public Anchor Anchor { get { return gi.Anchor; } set { gi.Anchor = value; } }
		[Parameter]
		public String Template {
			get { return bi.m_template; } set { bi.m_template = value; }
		}
		[Parameter]
		public SwitchParameter Modal {
			get { return gi.Modal; } set { gi.Modal = value; }
		}
		[Parameter]
		public SwitchParameter HideFromAltTab {
			get { return gi.HideFromAltTab; } set { gi.HideFromAltTab = value; }
		}
		[Parameter]
		public SwitchParameter TopMost { get { return gi.TopMost; } set { gi.TopMost = value; } }

		[Parameter]
		public String Group { get { return gi.Group; } set { gi.Group = value; } }
		[Parameter]
		public String Name { get { return bi.Name; } set { bi.Name = value; } }
		[Parameter]
		public TimeSpan Refresh {
			get { return bi.RefreshInterval; }
			// A zero interval turns refreshing off; any other value turns it on.
			set { bi.RefreshInterval = value; bi.RefreshEnabled = value != TimeSpan.Zero; }
		}
		[Parameter]
		public SwitchParameter Floating {
			get { return gi.Floating; } set { gi.Floating = value; }
		}
		[Parameter]
		public SwitchParameter Glass {
			get { return gi.Glass; }
			set {
				gi.Glass = value;
				// Glass windows are always floating; clearing Glass leaves Floating as it was.
				if (value)
				{
					gi.Floating = true;
				}
			}
		}
		[Parameter(ValueFromRemainingArguments = true)]
		public Object[] Extra
		{
			get { return extra; }
			set { extra = value; }
		}
		
		[Parameter]
		public SwitchParameter Configure {
			get { return gi.Configure; } set { gi.Configure = value; }
		}

		[Parameter]
		public string Sidebar
		{
			get {
				// Returns the group name only while in sidebar mode, because Group and Sidebar
				// share gi.Group.
				if (gi.GadgetMode == GadgetMode.Sidebar) {
					return gi.Group;
				} else {
					return string.Empty;
				}
			}
			set
			{
				gi.Group = value;
				gi.GadgetMode = GadgetMode.Sidebar;
				// personalization is not saved in sidebar gadgets
				gi.Personalizable = false;
			}
		}

		[Parameter]
		public SwitchParameter Add {
			get { return (presenterActions & PresenterActions.Add) != 0;  }
			set
			{
				// Add and Reset are independent bits in presenterActions, later serialized with
				// the presenter spec.
				if (value)
					presenterActions |= PresenterActions.Add;
				else
					presenterActions &= ~PresenterActions.Add;
			}
		}
		[Parameter]
		public SwitchParameter Reset {
			get { return (presenterActions & PresenterActions.Reset) != 0; }
			set
			{
				if (value)
					presenterActions |= PresenterActions.Reset;
				else
					presenterActions &= ~PresenterActions.Reset;
			}
		}
		[Parameter]
		public SwitchParameter Force { 
			get { return m_forceNewProcess; }
			set { m_forceNewProcess = value; }
		}
		[Parameter]
		public String[] DrillDown_Parameter { get { return ps.DrillDownParameters; } set { ps.DrillDownParameters = value; } }
		[Parameter]
		public String DrillDown_Script { get { return ps.DrillDownScript; } set { ps.DrillDownScript = value; } }
		[Parameter]
		public SwitchParameter DrillDown_Console { get { return ps.DrillDownConsole; } set { ps.DrillDownConsole = value; } }
		[Parameter]
		public SwitchParameter CacheCredential
		{
			get { return ps.CacheCredential; }
			set { ps.CacheCredential = value; }
		}


		protected override void BeginProcessing() {
			inputObjects = new List<PSObject>();
			ps.AttachCmdlet(this);
		}

		protected override void ProcessRecord() {
			if (inputObject != null) {
				// Records are only collected here; all evaluation and rendering waits for
				// EndProcessing, when every record is known.
				inputObjects.Add(inputObject as PSObject);
			}
		}

		/// <summary>
		/// Evaluates one argument value and also records it in inputs under the given name. When
		/// script blocks are supported, the first collected record is the context object for the
		/// evaluation.
		/// </summary>
		internal object EvaluateArgument(string name, object columnName) {
			if (inputs == null)
				inputs = new NamedValueList();
			object d = null;
			if (m_scriptBlocks && inputObjects != null && inputObjects.Count > 0)
				d = inputObjects[0];
			object value = CommandHelpers.FormatOutputValue(columnName, m_scriptBlocks, d, name, ps);
			inputs.AddPair(name, value);
			return value;
		}

		protected virtual void ProcessBeforeTemplate() {
			expressions = new Dictionary<string, NamedValueList>();
			// With no extra arguments the inputs list is cleared, but expressions is still a fresh
			// empty dictionary so GetTemplateFields can run.
			if (extra == null) {
				inputs = null;
				return;
			}
			if (inputs == null)
				inputs = new NamedValueList();

			string[] prefixes = null; 
			if (m_prefixes != null)
			{
				// prefixes are applied
				prefixes = new string[m_prefixes.Length];
				for (int i = 0; i < m_prefixes.Length; i++)
				{
					// The underscore is part of the stored key, so GetTemplateFields appends it
					// too when it looks a prefix up.
					prefixes[i] = m_prefixes[i] + '_';
				}
			}

			bool bound = false;
			object d = null;
			if (m_scriptBlocks && inputObjects != null && inputObjects.Count > 0)
				d = inputObjects[0];

			// Consumes pairs: the name at i (its first character dropped, then lowercased) and the
			// value at i + 1. A trailing name without a value ends the loop and is dropped.
			// Example with prefix "Title": "-Title_Text","CPU" gives exstr "title_text"; it
			// matches "Title_" ignoring case and lands in expressions["Title_"] as "text" = CPU,
			// while "-Width","300" goes to inputs as "width".
			for (int i = 0; i < extra.Length; i++) {
				string exstr = extra[i].ToString().Substring(1).ToLowerInvariant();
				i++;
				if (i >= extra.Length)
					return;
				object val = CommandHelpers.FormatOutputValue(extra[i], m_scriptBlocks, d, exstr, ps);
				if (prefixes != null) {
					bound = false;
					foreach (string pref in prefixes) {
						if (exstr.StartsWith(pref, StringComparison.OrdinalIgnoreCase)) {
							NamedValueList binder;
							if (!expressions.TryGetValue(pref, out binder)) {
								binder = new NamedValueList();
								expressions.Add(pref, binder);
							}
							// Only the first matching prefix receives the value; the key stored is
							// the name with the prefix removed.
							binder.AddPair(exstr.Substring(pref.Length), val);
							bound = true;
							break;
						}
					}
				}
				if (!bound)
					inputs.AddPair(exstr, val);
			}
		}

		private void ShowViewerWindow()
		{
			AppHelpers.ShowViewer(ModuleManager.Presenter);
		}

		protected override void EndProcessing() {
			// When hosted by this named host, output runs on the calling thread and modeless forms
			// get their own thread in GenerateOutput.
			this.runAsScript = CommandRuntime.Host.Name == "ValnoVoHost";

			if (!gi.Modal && (ps.DrillDownFlags & DrillDownFlags.RefreshOnLoad) != 0)
				bi.m_refreshOnLoad = true;

			if (gi.Configure && ChartLicense.IsLicensed())
			{
				// Configure mode only shows the viewer on an STA thread and waits for it; none of
				// the input processing below runs.
				Thread viewerThread = new Thread(new ThreadStart(this.ShowViewerWindow));
				viewerThread.SetApartmentState(ApartmentState.STA);
				viewerThread.Start();
				viewerThread.Join();
				AddMessage(false, Resources.Viewer_Message);
			}
			else
			{
				ProcessBeforeTemplate();
				InvocationInfo iinfo = ps.InvocationInfo;

				// When the next command in the pipeline is send-mail, the image is piped instead
				// of shown. An explicit Output name makes it a mail attachment in that file
				// format; without one the name defaults to chart.bmp and a plain bitmap object is
				// written.
				if (iinfo != null && iinfo.PipelinePosition < iinfo.PipelineLength && ps.NextCommand == "send-mail") {
					m_pipeOutput = true;
					if (m_outFileName != null)
						m_attOutput = true;
					else
						m_outFileName = "chart.bmp";
				}

				bool runDirectly;
				// Runs on the current thread when a data-source refresh is already running, or
				// under the script host; otherwise the work goes to a new STA thread, which
				// Windows Forms needs, and this call waits for it.
				if (PowershellSource.runningCount > 0)
					runDirectly = true;
				else
					runDirectly = runAsScript;

				if (m_outFileName != null || m_pipeOutput || runDirectly)
				{
					EndProcessingWork();
				}
				else
				{
					Thread runThread = new Thread(new ThreadStart(EndProcessingWork));
					runThread.SetApartmentState(ApartmentState.STA);
					runThread.Start();
					runThread.Join();
				}
			}

			// Results and messages are written only after the worker thread has been joined,
			// because the cmdlet may write to the pipeline only from its own thread.
			WriteResults();
			WriteErrors();
			if (actualForm != null) {
				NativeMethods.SetForegroundWindow(actualForm.Handle);
			}
		}

		protected void WriteResults()
		{
			if (results != null) {
				foreach (object r in results) {
					WriteObject(r);
				}
			}
		}

		protected void WriteErrors() {
			if (errors != null) {
				foreach (SettingEntry error in errors) {
					// Entries flagged visible become warnings; all others are reported as
					// non-terminating InvalidArgument errors.
					if (error.IsVisible) {
						WriteWarning(error.Description);
					}
					else {
						WriteError(new ErrorRecord(new Exception(error.Description), null, ErrorCategory.InvalidArgument, this));
					}
				}
			}

		}

		internal void AddMessage(bool isWarning, string msg) {
			if (errors == null) {
				errors = new List<SettingEntry>();
			}
			SettingEntry err = new SettingEntry();
			err.Description = msg;
			err.IsVisible = isWarning;
			errors.Add(err);
		}

		internal void AddErrors(SettingList arr) {
			if (arr == null) {
				return;
			}
			if (arr.Count == 0)
				return;
			if (errors == null)
				errors = new List<SettingEntry>();
			foreach (SettingEntry err in arr)
				errors.Add(err);
		}

		internal void BindFromSource(IPathResolver resolver, string id, Object commandObject, NamedValueList bindings) {
			// When no bindings are given, the template fields grouped under id (matched
			// case-sensitively against the prefix) are used; when neither yields a list, nothing
			// is bound.
			if (bindings == null && id != null)
				bindings = GetTemplateFields(id, false);
			if (bindings == null)
				return;
			SettingList bindErrors = ChartBinder.Bind(resolver, commandObject, bindings);
			if (bindErrors != null)
				AddErrors(bindErrors);
		}

		internal NamedValueList GetTemplateFields(string cmdName, bool createIfNotExists) {
			NamedValueList binder;
			// Keys in expressions carry the trailing underscore added in ProcessBeforeTemplate.
			cmdName = cmdName + '_';
			if (expressions.TryGetValue(cmdName, out binder)) {
				return binder;
			}
			if (createIfNotExists) {
				binder = new NamedValueList();
				expressions.Add(cmdName, binder);
				return binder;
			}
			else
				return null;

		}

		/// <summary>
		/// Adds to another each entry of one whose key it lacks, so values already in another win.
		/// Example: one {a=1,b=2}, another {b=5} gives {b=5,a=1}. An empty one returns another
		/// unchanged, even null; a null another gets a new list holding all of one.
		/// </summary>
		private NamedValueList mergeExpressions(NamedValueList one, NamedValueList another) {

			if (one == null || one.Count == 0)
				return another;

			bool existed = another != null;
			if (another == null)
				another = new NamedValueList();

			foreach (NamedValue e in one) {
				if (!existed || !another.ContainsKey(e.Key)) {
					another.AddPair(e.Key, e.Value);
				}
			}
			return another;
		}
		
		

		protected void ApplyTemplateData() {
			// incorporate DataSource persistence
			PowershellSource ds = bi.DataSource as PowershellSource;
			if (ds == null)
				return;

			// A condition script already set on this command is kept; the template's is used only
			// to fill a gap.
			if (ds.conditionScript != null && this.ps.conditionScript == null)
			{
				this.ps.conditionScript = ds.conditionScript;
			}
			// Template expressions and post properties serve as defaults under the command's own.
			this.ps.Expressions = mergeExpressions(ds.Expressions, this.ps.Expressions);
			this.ps.PostProperties = mergeExpressions(ds.PostProperties, this.ps.PostProperties);
			((IDataSourceBinding)this.ps).Browse(bi as IPathResolver, bi.m_control);

			bi.m_dataSource = m_dataSource;
		}

		protected void ProcessAfterTemplate() {
			actualForm = ModuleManager.Presenter;
			gi.ProcessAfterTemplate(actualForm, bi);
		}

		protected static string AppPath
		{
			get {
				Assembly thisAssembly = typeof(BaseCommand).Assembly;
				return Path.GetDirectoryName(thisAssembly.Location);
			}
		}

		/// <summary>
		/// Sends the spec and reads the reply; an empty reply or one without the "e-g:" prefix
		/// counts as delivered. Otherwise the reply lists gadget names separated by "|" and the
		/// user chooses one, Abort or Desktop. Abort stops and reports success; Desktop, an empty
		/// list or any exception returns false. An empty list and the two choices also clear
		/// switched, so callers stop retrying; after an exception switched is left as passed in.
		/// </summary>
		private bool SelectTargetGadget(SharedMemoryClient client, string command, ref bool switched)
		{
			try {
				while (true) {
					string s;
					client.SendMessage(command);
					s = client.Receive();
					if (string.IsNullOrEmpty(s))
						return true;
					s = s.Trim();
					if (!s.StartsWith("e-g:"))
						return true;
					string g = s.Substring(4);
					if (g.Length == 0) {
						AddMessage(true, Resources.SidebarGadgetNotRunning);
						switched = false;
						return false;
					}
					string[] gadgets = g.Split(new char[] { '|' });

					Collection<ChoiceDescription> cd = new Collection<ChoiceDescription>();
					for (int i = 0; i < gadgets.Length; i++)
					{
						string title = gadgets[i];
						// Choices are labelled "&1.name", "&2.name" and so on, so the digit is the
						// hotkey; Abort sits at index gadgets.Length and Desktop right after it.
						cd.Add(new ChoiceDescription(string.Format("&{0}.{1}", i + 1, title), title));
					}
					cd.Add(new ChoiceDescription(Resources.Abort, Resources.AbortDescription));
					cd.Add(new ChoiceDescription(Resources.Desktop, Resources.DesktopDescription));
					PSHostUserInterface hostUI = CommandRuntime.Host.UI;
					int index = hostUI.PromptForChoice(Resources.GadgetNotFound,
						Resources.SelectTargetGadget, cd, 0);
					if (index == gadgets.Length)
					{
						switched = false;
						return true;
					}
					if (index == (gadgets.Length + 1))
					{
						switched = false;
						return false;
					}
					// Resends with the chosen gadget name as the first field and fields 1 to 4 of
					// the old spec kept; a spec with fewer than five fields throws and ends up in
					// the catch. Example: choosing "B" from "A|B" makes the next message start
					// with "B|".
					string[] parts = command.Split(new char[] { '|' });
					command = string.Format("{0}|{1}|{2}|{3}|{4}", new Object[] { gadgets[index], parts[1], parts[2], parts[3], parts[4] });
				}
			}
			catch
			{
				return false;
			}
		}


		// In desktop mode this function is executed in separate thread
		protected void GenerateModelessFormInThread()
		{
			GenerateModelessForm();
		}

		protected bool GenerateModelessForm() {
			bool isGroup = gi.Group != null;
			bool isSidebar = gi.GadgetMode == GadgetMode.Sidebar;

			// Personalized settings are loaded for grouped desktop gadgets only; sidebar gadgets
			// do not keep personalization.
			if (isGroup && !isSidebar)
				gi.LoadPersonalized();

			// The gadget is saved to a temporary file whose path goes into the spec, so the other
			// process can load it.
			string tempFile = Path.GetTempFileName();
			bi.Save(tempFile, null);

			if (gi.Configure)
				presenterActions |= PresenterActions.Config;
			if (string.IsNullOrEmpty(bi.m_template))
				presenterActions |= PresenterActions.Unnamed;
			if (gi.HideFromAltTab)
				presenterActions |= PresenterActions.Tool;

			string spec = PresenterSpec.Serialize(gi, bi, tempFile, presenterActions);
			string executable = gi.Configure ? "ValnoVo.Creator" : "ValnoVo.Presenter";
			// Under WOW64 the x86 build of the executable is started.
			if (AppHelpers.IsRunningInWow64())
				executable += "x86";

			if ((Settings.AppFlags & AppFlags.PresenterMsg) != 0)
			{
				// With this flag the spec is only passed on the command line of a new process and
				// no channel is used.
				StartNewProcess(isGroup, executable, spec);
				return true;
			}

			if (isSidebar)
			{
				try
				{
					while (true)
					{
						bool retry = false;
						// A cached sidebar client may be stale, so if sending through it fails
						// while retry is still true, the cache is dropped and the loop connects
						// again. A new client starts with retry false, so its failure, a Desktop
						// choice or no running gadget breaks out to the desktop path below.
						if (sidebarClient != null)
						{
							retry = true;
						}
						else
						{
							sidebarClient = new SharedMemoryClient("ValnoVo.SidebarPresenter");
							sidebarClient.Map();
						}
						if (SelectTargetGadget(sidebarClient, spec, ref retry))
							return true;
						if (!retry)
							break;
						sidebarClient = null;
					}
				}
				catch (IpcConnection)
				{
					if (sidebarClient != null)
					{
						try
						{
							sidebarClient.Dispose();
						}
						catch
						{
						}
						sidebarClient = null;
					}
					AddMessage(true, Resources.GadgetNotFound);
				}
			}

			while (true)
			{
				bool cached = false;
				bool mapped = false;
				// Presenter and creator keep separate cached clients, chosen by Configure.
				SharedMemoryClient client = gi.Configure ? creatorClient : presenterClient;
				if (client != null)
				{
					cached = true;
				}
				else
				{
					client = new SharedMemoryClient(executable);
					// When no instance is listening, one is started with the spec in its
					// arguments, which then delivers it; the new client is cached but nothing is
					// sent over it, so this call returns false.
					if (client.TryMap())
					{
						mapped = true;
					}
					else
					{
						string arguments = "/namedpipes \"" + spec + "\"";
						try
						{
							StartNewProcess(true, executable, arguments);
						}
						catch
						{
							AddMessage(false, "Failed to run ValnoVo process");
						}
						try
						{
							client.Map();
						}
						catch
						{
							client = null;
						}
						if (gi.Configure)
							creatorClient = client;
						else
							presenterClient = client;
					}
				}

				bool sent = false;
				if (cached || mapped)
					sent = SelectTargetGadget(client, spec, ref cached);
				if (sent)
					return true;
				// Only a failed cached client leads to another attempt, with the cache cleared and
				// a fresh connection or process.
				if (!cached)
					return false;

				if (gi.Configure)
					creatorClient = null;
				else
					presenterClient = null;
			}
		}

		/// <summary>
		/// Starts the executable from the folder of this assembly. With notify it waits up to one
		/// second for input idle, then polls up to ten times 100 ms for a main window so the
		/// process can take messages; Close only releases the handle and leaves the process
		/// running.
		/// </summary>
		private static void StartNewProcess(bool notify, string executable, string arguments)
		{
			ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(AppPath, executable + ".exe"), arguments);
			Process viewer = new Process();
			psi.UseShellExecute = true;
			viewer.StartInfo = psi;
			viewer.Start();
			if (notify)
			{
				viewer.WaitForInputIdle(1000);
				for (int counter = 0; counter < 10; counter++)
				{
					// wait till app window will be running
					if (viewer.MainWindowHandle != IntPtr.Zero)
						break;
					Thread.Sleep(100);
				}
			}
			viewer.Close();
			viewer.Dispose();
		}

		protected void GenerateStaticOutput() {

			Bitmap bmp = null;
			MemoryStream ms = null;
			string contentType = null;
			// The extension picks the format, compared ignoring case; relative names are resolved
			// against the process working directory.
			String ext = Path.GetExtension(m_outFileName).ToLower();

			if (!Path.IsPathRooted(m_outFileName))
			{
				m_outFileName = Path.Combine(Directory.GetCurrentDirectory(), m_outFileName);
			}

			if (m_pipeOutput) {
				bmp = bi.PaintToBitmap(0, 0, false);
				// A piped image without attachment is written as the Bitmap object itself.
				if (!m_attOutput) {
					WriteObject(bmp);
					return;
				}
				// If saved as attachment, draw image in memory stream
				ms = new MemoryStream();
				if (string.Compare(ext, ".bmp", true) == 0)
				{
					bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
					contentType = "image/x-windows-bmp";
				}
				else if (string.Compare(ext, ".png", true) == 0)
				{
					bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
					contentType = "image/x-png";
				}
				else
				{
					throw new NotSupportedException(Resources.InvalidOutputExtension);
				}
				// The stream is rewound so the attachment reads the image from its start; the
				// attachment is named after the file without its extension.
				ms.Position = 0;
				Attachment attachment = new Attachment(ms, new ContentType(contentType));
				attachment.Name = Path.GetFileNameWithoutExtension(m_outFileName);
				WriteObject(attachment);
			}
			else if (string.Compare(ext, ".bmp", true) == 0)
			{
				// BMP and WMF go through ExportImage at the form size; PNG is painted to a bitmap
				// first, saved, and disposed.
				bi.ExportImage(true, m_outFileName, gi.FormSize);
			}
			else if (string.Compare(ext, ".wmf", true) == 0)
			{
				bi.ExportImage(false, m_outFileName, gi.FormSize);
			}
			else if (string.Compare(ext, ".png", true) == 0)
			{
				Bitmap png = bi.PaintToBitmap(0, 0, false);
				png.Save(m_outFileName, System.Drawing.Imaging.ImageFormat.Png);
				png.Dispose();
			}
			else 
				throw new NotSupportedException(Resources.InvalidOutputExtension);
		}

		protected virtual void GenerateOutput() {
			// Precedence: a file or pipe target, then modal, then a modeless gadget on a separate
			// non-joined thread under the script host, otherwise on the current thread.
			if (m_outFileName != null) {
				GenerateStaticOutput();
			}
			else if (gi.Modal)
			{
				GenerateModalForm();
			}
			else if (runAsScript) {
				Thread execThread = new Thread(new ThreadStart(this.GenerateModelessFormInThread));
				execThread.Start();
			}
			else
				GenerateModelessForm();
		}

		// shows modal form in the same thread
		protected void GenerateModalForm() {

			Application.EnableVisualStyles();

			// Configure opens the template designer, HideFromAltTab a tool window, and anything
			// else a plain chart window.
			if (gi.Configure) {
				form = new TemplateDesignerForm(bi.m_template);
			}
			else if (gi.HideFromAltTab) {
				form = new ToolWindowForm();
			}
			else {
				form = new ChartForm();
			}
			form.ApplyInfo(bi, true);
			bi.AddCommands(true);
			// Blocks until the window closes, owned by actualForm, then disposes it and clears the
			// field so Dispose does not dispose it twice.
			form.ShowDialog(actualForm);
			form.Dispose();
			form = null;
		}

		/// <summary>
		/// Runs the modal window on an STA thread and waits. actualForm must already be set by
		/// ProcessAfterTemplate, since its handle is used afterward.
		/// </summary>
		protected void GenerateModalFormThread() {

			Thread thread = new Thread(new ThreadStart(this.GenerateModalForm));
			thread.SetApartmentState(ApartmentState.STA);

			thread.Start();
			thread.Join(); // wait for thread to finish
			
			WriteResults();
			NativeMethods.SetForegroundWindow(actualForm.Handle);
		}

		protected void StartDataBinding() {
			// Order matters: the host and input objects must be in place before the used fields
			// are computed.
			m_dataSource.Host = bi;
			ps.SetInputObjects(inputObjects);
			bi.CalculateUsedFields();
		}

		/// <summary>
		/// Fills the types used by TabCompletion: the source object type, the command type for its
		/// own parameters, and an optional item type.
		/// </summary>
		private static Configuration.ObjectType BarOut(ref Type sourceType, ref Type myType, ref Type itemType) {
			sourceType = OutChartCommand.ObjectType;
			myType = typeof(OutChartCommand);
			itemType = null;
			return Configuration.ObjectType.Chart;
		}

		private static Configuration.ObjectType GeographicMapOut(ref Type sourceType, ref Type myType, ref Type itemType) {
			sourceType = OutChartCommand.ObjectType;
			myType = typeof(OutMapCommand);
			itemType = typeof(DravoTec.WinForms.Maps.Map);
			return Configuration.ObjectType.Map;
		}

		private static string StripAmps(string str) {
			// Builds a command-line form of a palette name, for example "Sky && Sea" becomes
			// "SkyAndSea".
			str = str.Replace("&&", "And");
			return str.Replace(" ", "");
		}

		/// <summary>
		/// Returns a position counted across the solid names and then the gradient names, matched
		/// ignoring case against the stripped names. Example: with 5 solid names, the third
		/// gradient name yields 7. Returns -1 when nothing matches.
		/// </summary>
		protected static int PaletteStandarizedIndex(string paletteName) {
			int idx = -1, counter = 0;

			foreach (string s in ConfigHost.SolidPaletteNames) {
				string stripped = StripAmps(s);
				if (string.Compare(paletteName, stripped, true) == 0) {
					idx = counter;
					break;
				}
				counter++;
			}
			if (idx == -1) {
				foreach (string s in ConfigHost.GradientPaletteNames) {
					string stripped = StripAmps(s);
					if (string.Compare(paletteName, stripped, true) == 0) {
						idx = counter;
						break;
					}
					counter++;
				}
			}
			return idx;
		}

		public static string[] TabCompletion(string cmdlet, string line, string lastWord) {
			Type objectClass = null, editorClass = null, itemType = null, mapType = null;
			Configuration.ObjectType objType = Configuration.ObjectType.Chart;
			// Unknown command names leave all types null, so only the fixed value lists below can
			// return anything.
			cmdlet = cmdlet.ToLowerInvariant();
			if (cmdlet == "out-chart") {
				objType = BarOut(ref objectClass, ref editorClass, ref itemType);
			}
			else if (cmdlet == "out-gauge") {
				// gauge
				objType = OutGaugeCommand.ResolveObjectType(ref objectClass, ref editorClass, ref itemType, line);
			}
			else if (cmdlet == "out-map") {
				// geographic map
				objType = GeographicMapOut(ref objectClass, ref editorClass, ref mapType);
			}

			StringCollection vals = new StringCollection();
			bool sort = true;

			// A word starting with "-" completes parameter names from the map type, the command
			// class (stopping at BaseCommand) and the object class.
			if (lastWord.Length != 0 && lastWord[0] == '-') {
				if (mapType != null)
					ChartBinder.AddParameterNames(mapType, null, lastWord, vals);
				ChartBinder.AddParameterNames(editorClass, typeof(BaseCommand), lastWord, vals);
				ChartBinder.AddParameterNames(objectClass, itemType, lastWord, vals);
			}
			else {
				// The parameter being completed is the text after the last "-" up to the next
				// space. Example: "out-chart -Palette Bl" yields "Palette".
				int plus = line.LastIndexOf('-') + 1;
				int index = line.IndexOf(' ', plus);
				string prop = line.Substring(plus, index - plus).Trim();
				string tag = prop.ToLowerInvariant();
				if (tag == "template") {
					ListDirectory(lastWord, vals, Environment.GetFolderPath(Environment.SpecialFolder.Personal), "*.pgt", false);
				}
				else if (tag == "sidebar")
				{
					try
					{
						SharedMemoryClient pipe = new SharedMemoryClient("ValnoVo.SidebarPresenter");
						pipe.Map();
						// Asks the sidebar host for its gadget names, separated by "|", then
						// closes the channel; any failure yields no suggestions.
						pipe.SendMessage("*gadgets");
						string response = pipe.Receive();
						pipe.SendMessage("/Close");
						if (response != null)
							response = response.Trim();
						if (string.IsNullOrEmpty(response))
							return null;
						string[] names = response.Split(new char[] { '|' });
						bool all = string.IsNullOrEmpty(lastWord);
						if (!all)
							lastWord = lastWord.ToLowerInvariant();
						foreach (string gadgetName in names) {
							if (all || gadgetName.ToLowerInvariant().StartsWith(lastWord))
								vals.Add(gadgetName);
						}
					}
					catch
					{
						return null;
					}
				}
				else if (tag == "mapsource" && objType == Configuration.ObjectType.Map) {
					ChartLicense.Initialize();
					ListDirectory(lastWord, vals, Settings.MapsPath, "*.svg", true);
				}
				else if (tag == "palette") {
					bool all = string.IsNullOrEmpty(lastWord);
					if (!all)
						lastWord = lastWord.ToLowerInvariant();
					foreach (string s in ConfigHost.SolidPaletteNames) {
						string stripped = StripAmps(s);
						if (all || stripped.ToLowerInvariant().StartsWith(lastWord))
							vals.Add(stripped);
					}
					foreach (string s in ConfigHost.GradientPaletteNames) {
						string stripped = StripAmps(s);
						if (all || stripped.ToLowerInvariant().StartsWith(lastWord))
							vals.Add(stripped);
					}
				}
				else if (tag == "size") {
					// Lists every named size from Icon through LargeGadget plus an explicit
					// width,height example, left unsorted to keep that order.
					PredefinedSize pdSize = PredefinedSize.Icon;
					while (pdSize <= PredefinedSize.LargeGadget) {
						vals.Add(pdSize.ToString());
						pdSize++;
					}
					vals.Add("400,300");
					sort = false;
				}
				else {
					ChartBinder.AddParameterValues(editorClass, objectClass, prop, lastWord, vals, ref sort);
				}
			}

			// Returns null rather than an empty array when nothing matches.
			if (vals.Count == 0)
				return null;
			string[] options = new string[vals.Count];
			vals.CopyTo(options, 0);
			if (sort)
				Array.Sort(options);
			return options;
		}

		/// <summary>
		/// Completes file names (without extension) relative to topFolder. A backslash in lastWord
		/// splits it into a subfolder and a name prefix. Example: "World\Eu" searches
		/// topFolder\World for names starting with "Eu" and returns them as "World\...". With
		/// recurse, immediate subfolder names are offered too, letting the user go down one level
		/// per completion.
		/// </summary>
		private static void ListDirectory(string lastWord, StringCollection vals, string topFolder, string pattern, bool recurse) {
			string prefix = string.Empty;
			if (!string.IsNullOrEmpty(lastWord)) {
				int sLast = lastWord.LastIndexOf('\\');
				if (sLast != -1) {
					prefix = lastWord.Substring(0, sLast);
					topFolder = Path.Combine(topFolder, prefix);
					lastWord = lastWord.Substring(sLast + 1);
				}
			}
			if (recurse)
			{
				string[] dirs = Directory.GetDirectories(topFolder);
				foreach (string dir in dirs)
				{
					string rawName = Path.GetFileName(dir);
					if (string.IsNullOrEmpty(lastWord) || rawName.StartsWith(lastWord, StringComparison.OrdinalIgnoreCase))
						vals.Add(Path.Combine(prefix, rawName));
				}
			}
			string[] files = Directory.GetFiles(topFolder, pattern);
			foreach (string file in files)
			{
				string fname = Path.GetFileNameWithoutExtension(file);
				if (string.IsNullOrEmpty(lastWord) || fname.StartsWith(lastWord, StringComparison.OrdinalIgnoreCase))
					vals.Add(Path.Combine(prefix, fname));
			}
		}

		/// <summary>
		/// Lets collaborators that only see IWarningSink report warnings through the cmdlet.
		/// </summary>
		void IWarningSink.WriteWarning(string message)
		{
			base.WriteWarning(message);
		}
	}
}
