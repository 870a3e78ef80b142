/*
 * Provides the wizard page where a PowerShell script is typed, tested and turned into a
 * PowershellSource for the gadget selection. The page's BuildContent creates a
 * PowerShellSourceControl. That control fills its editor, snap-in list and carried-over properties
 * from any PowershellSource already in the property sheet's return value. Test runs go through a
 * PowerShellRunner that is created on first need. Its RichTextHostUi writes output into the
 * results box and calls back when a run finishes, which re-enables the Test button. GetNext asks
 * the control to build the source; if compiling the script fails, the control starts a test run so
 * the error shows, and GetNext returns 0 instead of 1.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows.Forms;
using Microsoft.Win32;
using ValnoVo.Commands;
using ValnoVo.Configuration.Data;
using ValnoVo.Data;

namespace ValnoVo.Configuration.Data 
{
	internal class PowerShellSourceControl : UserControl 
	{
		#region Controls

		private Label label1;
		private RichTextBox m_rtfResults;
		private Button m_btnTest;
		private Label label2;
		private IContainer components = null;
		private ScriptTextBox m_textScript;
		private Button m_btnSnapins;

		#endregion

		#region Variables

		/// <summary>
		/// Created by CreatePowerShellUI on the first test or snap-in pick and reused afterwards;
		/// null until then.
		/// </summary>
		private PowerShellRunner pShell;
		private RichTextHostUi host;
		private IPropertySheet propertySheet;
		/// <summary>
		/// Snap-in names currently chosen for the script; saved into the built source and compared
		/// with the dialog's choice to work out add and remove commands.
		/// </summary>
		private StringCollection prevSnapins;
		/// <summary>
		/// Set on the first test run once the snap-ins are added to the runner; before that,
		/// snap-in picks only change prevSnapins.
		/// </summary>
		private bool snapinsLoaded;
		/// <summary>
		/// Copied from an existing source and handed back unchanged by BuildSource, so editing the
		/// script keeps them; null for a new source.
		/// </summary>
		private NamedValueList postProperties;
		private NamedValueList expressions;

		#endregion

		#region Initialization

		public PowerShellSourceControl(IPropertySheet ps) 
		{
			InitializeComponent();

			string monospacedFontName = Settings.FontMonospaced;
			m_textScript.Font = new Font(monospacedFontName, 9F);
			m_rtfResults.Font = new Font(monospacedFontName, 8F);
			Color backColor = Color.FromArgb(1, 36, 86);
			m_textScript.BackColor = backColor;
			m_rtfResults.BackColor = backColor;

			propertySheet = ps;
			prevSnapins = new StringCollection();
			// ReturnValue must be a GadgetSelection here, or the cast throws.
			GadgetSelection data = (GadgetSelection)ps.ReturnValue;
			PowershellSource src = data.DataSource as PowershellSource;
			// If the selection holds no PowershellSource, the editor and snap-in list start empty.
			if( src != null ) {
				m_textScript.Text = src.PrevCommands;
				foreach (string snapinName in src.Snapins) {
					prevSnapins.Add(snapinName);
				}
				postProperties = src.PostProperties;
				expressions = src.Expressions;
			}

			// check if there's some other PS v1 snapin already registered; if there's none, we don't need to use the button
			bool hasOtherSnapins = false;
			{
				RegistryKey key = null;
				try {
					key = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Powershell\\1\\PowershellSnapins");
					if( key != null ) {
						foreach (string snapinName in key.GetSubKeyNames()) {
							// The product's own snap-in does not count, since the first test run
							// adds it anyway.
							if (snapinName != "ValnoVo") {
								hasOtherSnapins = true;
								break;
							}
						}
						key.Close();
					}
				} catch {}
				m_btnSnapins.Visible = hasOtherSnapins;
			}
		}

		#endregion

		#region Properties

		internal bool HasScript() 
		{
			return !string.IsNullOrEmpty(m_textScript.Text);
		}

		/// <summary>
		/// Compiles the script in a runspace set up with the chosen snap-ins and serializes the
		/// resulting script block. Any exception from these steps starts a test run and returns
		/// null. On success it returns a new PowershellSource holding the script text, the snap-in
		/// collection and the carried-over properties.
		/// </summary>
		internal PowershellSource BuildSource() 
		{
			string script = m_textScript.Text;

			string runspaceSetup;
			RunspaceInvoke runspace = null;
			ScriptBlock sb;
			try 
			{
				this.Cursor = Cursors.WaitCursor;
				runspace = CommandHelpers.CreateRunspaceInvoke(null, null, SnapinList.Join(prevSnapins), out runspaceSetup);
				sb = CommandHelpers.CreateScriptBlockFromInvoke(script, runspace, runspaceSetup, null);
				PowershellHelper.Serialize(sb);
			} 
			catch 
			{
				// Running the script as a test prints its error into the results box; the test
				// path sets the wait cursor again and the finished callback restores it.
				m_btnTest_Click(null, EventArgs.Empty);
				return null;
			}
			finally
			{
				if( runspace != null ) {
					// Runs on both paths, including before the early return in the catch block.
					runspace.Dispose();
				}
			}
			this.Cursor = Cursors.Default;

			PowershellSource ps = new PowershellSource();
			ps.PrevCommands = script;
			// The collection is shared, not copied; a later snap-in pick replaces prevSnapins with
			// a new collection, so this source keeps the old one.
			ps.Snapins = prevSnapins;
			ps.PostProperties = this.postProperties;
			ps.Expressions = this.expressions;
			return ps;
		}

		internal Control ScriptEditor 
		{
			get
			{
				return m_textScript;
			}
		}

		#endregion

		#region Events Handlers

		private void RecalcControlsState(object sender, EventArgs e) 
		{
			if(propertySheet != null) 
			{
				// Finish is enabled only while the editor holds text; this handler is bound to the
				// editor's TextChanged.
				propertySheet.EnableButton(PSWIZB.PSWIZB_FINISH, HasScript());
			}
		}

		/// <summary>
		/// Applies the dialog's choice. Once the runner has loaded snap-ins, newly picked ones are
		/// added to the live runspace and dropped ones are removed. Before that, only the list
		/// changes and the first test run loads it. Cancel leaves everything as it is.
		/// </summary>
		private void m_btnSnapins_Click( object sender, EventArgs e ) 
		{
			SnapinPickerDialog snapinsDialog = new SnapinPickerDialog(prevSnapins);
			if( snapinsDialog.ShowDialog(this) == DialogResult.OK ) {
				CreatePowerShellUI();

				StringCollection snapins = new StringCollection();
				foreach( string snapinName in snapinsDialog.PowerShellSnapIns ) {
					snapins.Add(snapinName);
					if( snapinsLoaded && !prevSnapins.Contains(snapinName) ) {
						pShell.RunScript("add-pssnapin " + QuoteArgument(snapinName));
					}
				}
				foreach( string name in prevSnapins ) {
					if( snapinsLoaded && !snapins.Contains(name) ) {
						pShell.RunScript("remove-pssnapin " + QuoteArgument(name));
					}
				}
				prevSnapins = snapins;
			}
		}

		private void PowerShellUI_FinishedTestRun(object sender, EventArgs e) 
		{
			m_btnTest.Enabled = true;
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Turning the host off stops a still-running script from writing into the results box, or
		/// firing the finished callback, after the handle is gone.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e) 
		{
			base.OnHandleDestroyed(e);
			if( host != null ) {
				host.SetEnabled(false);
			}
		}

		/// <summary>
		/// Clears the results, then disables Test and shows the wait cursor until the host's
		/// finished callback fires; then runs the editor's text asynchronously.
		/// </summary>
		private void m_btnTest_Click(object sender, EventArgs e) 
		{
			m_rtfResults.Text = "";
			m_btnTest.Enabled = false;
			this.Cursor = Cursors.WaitCursor;

			CreatePowerShellUI();
			// On the first test run the saved snap-ins, plus valnovo if absent, are loaded
			// into the runspace.
			if( !snapinsLoaded ) {
				snapinsLoaded = true;
				bool containsValnoVo = false;
				foreach( string s in prevSnapins ) {
					pShell.RunScript("add-pssnapin " + QuoteArgument(s));
					// Case-insensitive, so a saved "ValnoVo" is not added a second time.
					if( string.Compare(s, "valnovo", true) == 0 ) {
						containsValnoVo = true;
					}
				}
				if( !containsValnoVo ) {
					pShell.RunScript("add-pssnapin valnovo");
				}
			}
			pShell.RunScriptAsync(m_textScript.Text);
		}

		/// <summary>
		/// Wraps the value in single quotes and doubles any embedded quote, as PowerShell
		/// single-quoted strings require; for example a'b becomes 'a''b'.
		/// </summary>
		private static string QuoteArgument(string value) 
		{
			return "'" + value.Replace("'", "''") + "'";
		}

		#endregion

		#region CreatePowerShellUI

		/// <summary>
		/// Builds the host and runner once; the host writes into the results box and calls
		/// PowerShellUI_FinishedTestRun when a run ends.
		/// </summary>
		private void CreatePowerShellUI() 
		{
			if( pShell == null ) {
				host = new RichTextHostUi(m_rtfResults, new EventHandler(PowerShellUI_FinishedTestRun));
				pShell = new PowerShellRunner(host, null);
			}
		}

		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing) 
		{
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() 
		{
			this.m_textScript = new ScriptTextBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.m_btnTest = new Button();
			this.m_rtfResults = new RichTextBox();
			this.m_btnSnapins = new Button();
			this.SuspendLayout();
			//
			// m_textScript
			//
			this.m_textScript.AcceptsReturn = true;
			this.m_textScript.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.m_textScript.BackColor = Color.Black;
			this.m_textScript.BorderStyle = BorderStyle.FixedSingle;
			this.m_textScript.ForeColor = Color.White;
			this.m_textScript.Location = new Point(0, 16);
			this.m_textScript.Multiline = true;
			this.m_textScript.Name = "m_textScript";
			this.m_textScript.ScrollBars = ScrollBars.Vertical;
			this.m_textScript.Size = new Size(500, 122);
			this.m_textScript.TabIndex = 1;
			this.m_textScript.TextChanged += new EventHandler(this.RecalcControlsState);
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new Point(-3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new Size(93, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "PowerShell Script:";
			//
			// label2
			//
			this.label2.AutoSize = true;
			this.label2.Location = new Point(-3, 151);
			this.label2.Name = "label2";
			this.label2.Size = new Size(45, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Results:";
			//
			// m_btnTest
			//
			this.m_btnTest.Location = new Point(422, 141);
			this.m_btnTest.Name = "m_btnTest";
			this.m_btnTest.Size = new Size(75, 23);
			this.m_btnTest.TabIndex = 4;
			this.m_btnTest.Text = "&Test";
			this.m_btnTest.UseVisualStyleBackColor = true;
			this.m_btnTest.Click += new EventHandler(this.m_btnTest_Click);
			//
			// m_rtfResults
			//
			this.m_rtfResults.BackColor = Color.Black;
			this.m_rtfResults.BorderStyle = BorderStyle.FixedSingle;
			this.m_rtfResults.ForeColor = Color.White;
			this.m_rtfResults.Location = new Point(0, 169);
			this.m_rtfResults.Name = "m_rtfResults";
			this.m_rtfResults.ReadOnly = true;
			this.m_rtfResults.ScrollBars = RichTextBoxScrollBars.Vertical;
			this.m_rtfResults.Size = new Size(500, 126);
			this.m_rtfResults.TabIndex = 3;
			this.m_rtfResults.TabStop = false;
			this.m_rtfResults.Text = "";
			this.m_rtfResults.WordWrap = false;
			//
			// m_btnSnapins
			//
			this.m_btnSnapins.Location = new Point(341, 141);
			this.m_btnSnapins.Name = "m_btnSnapins";
			this.m_btnSnapins.Size = new Size(75, 23);
			this.m_btnSnapins.TabIndex = 5;
			this.m_btnSnapins.Text = "&Snapins";
			this.m_btnSnapins.UseVisualStyleBackColor = true;
			this.m_btnSnapins.Click += new EventHandler(this.m_btnSnapins_Click);
			//
			// PowerShellSourceControl
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.m_btnSnapins);
			this.Controls.Add(this.m_rtfResults);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_textScript);
			this.Controls.Add(this.m_btnTest);
			this.Name = "PowerShellSourceControl";
			this.Size = new Size(500, 324);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}

	/// <summary>
	/// BuildContent must run before Buttons, GetNext or QueryFocus, because they all use ui.
	/// </summary>
	public class PowerShellSourcePage : DataSourceItemPage
	{
		private PowerShellSourceControl ui;

		public override string Name 
		{
			get
			{
				return Resources.PowerShell_Title;
			}
		}

		public override string Text 
		{
			get
			{
				return Resources.PowerShell_Text;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.PowerShell_Icon;
			}
		}

		public override Image ImageDisabled
		{
			get
			{
				return Resources.PowerShell_IconDisabled;
			}
		}

		public override string SourceTypeName 
		{
			get
			{
				return typeof( PowershellSource ).FullName;
			}
		}

		public override string HeaderTitle 
		{
			get
			{
				return Resources.PowerShell_Title;
			}
		}

		public override string HeaderSubtitle 
		{
			get
			{
				return Resources.PowerShell_Text;
			}
		}

		public override Control BuildContent() 
		{
			ui = new PowerShellSourceControl( base.PropertySheet );
			return ui;
		}

		public override void Buttons( out PSWIZB visibleButtons, out PSWIZB enabledButtons ) 
		{
			visibleButtons = PSWIZB.PSWIZB_BACK | PSWIZB.PSWIZB_FINISH;
			enabledButtons = PSWIZB.PSWIZB_BACK;
			if( ui.HasScript() ) {
				enabledButtons |= PSWIZB.PSWIZB_FINISH;
			}
		}

		public override System.Drawing.Size Size 
		{
			get
			{
				return new Size( 500, 324 );
			}
		}

		public override int GetNext() 
		{
			PowershellSource psSource = ui.BuildSource();
			if( psSource == null ) {
				// 0 when the script fails to compile; the control has already started a test run
				// to show the error.
				return 0;
			}

			GadgetSelection data = (GadgetSelection)PropertySheet.ReturnValue;
			data.DataSource = psSource;
			return 1;
		}

		public override Control QueryFocus 
		{
			get
			{
				return ui.ScriptEditor;
			}
		}
	}

	/// <summary>
	/// Multiline editor that keeps Enter and other keys for itself instead of passing them to the
	/// dialog, while Tab still moves focus.
	/// </summary>
	internal class ScriptTextBox : TextBox 
	{
		protected override void WndProc( ref System.Windows.Forms.Message m ) 
		{
			if( m.Msg == 0x87 ) { // WM_GETDLGCODE
				m.Result = new IntPtr(4); // DLGC_WANTALLKEYS
			}
			else {
				base.WndProc( ref m );
			}
		}

		protected override void OnKeyPress( KeyPressEventArgs e ) 
		{
			// Tab moves focus to the next enabled sibling in Controls order, wrapping to the
			// first, instead of inserting a tab character.
			if( e.KeyChar == '\t' ) {
				Control.ControlCollection cc = Parent.Controls;
				int len = cc.Count;
				int index = cc.IndexOf( this ) + 1;
				for( int i = 0; i < len; i++ ) {
					Control c = cc[index];
					if( c.Enabled ) {
						c.Focus();
						break;
					}
					if( ++index == len ) {
						index = 0;
					}
				}
				e.Handled = true;
			}
			else {
				base.OnKeyPress( e );
			}
		}
	}
}
