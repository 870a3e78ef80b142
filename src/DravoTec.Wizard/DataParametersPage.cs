/*
 * Lets the user enter values for the input parameters of a data query, then runs the query and
 * stores the result in the wizard state. LoadState reads a data source object from the wizard
 * state and finds its adapter's select command (or the first command of its command collection)
 * through reflection. If that command has input parameters, the page fills a three-column grid for
 * the user to type values in; if not, it runs the query at once. BuildParams starts a worker
 * thread that calls the source's GetData method with the typed values, while the UI thread pumps
 * messages until a shared volatile flag is set. A 100 ms timer shows the loading form only if the
 * worker is still busy, and ValidateNext blocks moving on when the result has no rows.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.Designer;


namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public class DataParametersPage : UserControl, IWizardPage
	{
		// members
		private const string DATAGRID_DEFAULT_TABLE_NAME = "Params";
		private const int DATAGRID_PREFERRED_ROW_HEIGHT = 31;
		private const int DATAGRID_ROW_HEADER_WIDTH = 100;

		private System.ComponentModel.IContainer components = null;
		private WizardDataGrid m_dataGrid;
		private Label m_lblTitle;

		private Wizard m_wiz = null;
		private WizardState m_dip = null;

		private Thread m_thread;
		/// <summary>
		/// Shared by the worker thread, the UI wait loop and OnCancel. The worker sets it in its
		/// finally block, and a cancel sets it too, which ends WaitForThread.
		/// </summary>
		private volatile bool m_threadTerminated = false;

		/// <summary>
		/// A new loading form is created on every LoadState call and hidden after each run.
		/// </summary>
		private LoadingDataForm m_modalMessage = null;

		private DataTable m_dataTable;
		private IDataParameterCollection m_params = null;
		private DataSet m_set = null;
		private IDataParameterCollection m_setParams = null;
		private System.Windows.Forms.Timer m_autoShowTimer;

		private object m_dataSource = null;
		/// <summary>
		/// Message from the last failed run, added to the error popup. Each worker run resets it to
		/// null.
		/// </summary>
		private string m_threadException = null;

		//
		[DllImport("User32", SetLastError=true)]
		static extern int MsgWaitForMultipleObjects(int nCount, IntPtr pHandles, short bWaitAll, Int32 dwMilliseconds, Int32 dwWakeMask);

		public DataParametersPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// create auto show timer
			this.m_autoShowTimer = new System.Windows.Forms.Timer();
			// The tick checks whether the worker is still running, so queries that finish within
			// 100 ms never show the loading message.
			this.m_autoShowTimer.Interval = 100;
			this.m_autoShowTimer.Enabled = false;
			this.m_autoShowTimer.Tick += new EventHandler(AutoShowMessage);
		}

		// IWizardPage
		void IWizardPage.Init(Wizard wiz, PageInfo info)
		{
			// Store Hook to new Wizard object
			this.m_wiz = wiz;

			// Init Page
			this.m_dataGrid.DrawShowSelected = true;
			info.AcceptEnabled = false;
		}

		bool IWizardPage.LoadState(object data, PageInfo info)
		{
			// read info from connection page
			this.m_dip = data as WizardState;
			// Tag holds the object whose Adapter, CommandCollection and GetData members are later
			// reached by reflection.
			this.m_dataSource = this.m_dip.Tag;

			// Create loading message
			if (this.m_modalMessage != null)
				this.m_modalMessage.Dispose();
			this.m_modalMessage = new LoadingDataForm();
			this.m_modalMessage.Font = this.Font;
			this.m_modalMessage.AddCanceled(new EventHandler(OnCancel));

			// Center it
			Point loc = ((Control)this.m_wiz).Location;
			// Centers the form over the wizard: a wizard at (100,50) sized 600x400 and a form
			// sized 200x100 give (100+300-100, 50+200-50) = (300,200).
			loc = new Point (loc.X + ((Control)this.m_wiz).Width / 2 - this.m_modalMessage.Width / 2, loc.Y + ((Control)this.m_wiz).Height / 2 - this.m_modalMessage.Height / 2);
			loc = ((Control)this.m_wiz).PointToScreen(loc);
			loc = ((Control)this.m_wiz).PointToClient(loc);
			this.m_modalMessage.Location = loc;

			// Show the page only if the source has input parameters
			bool hasParams = this.BuildParamsDataSource();
			if (hasParams)
			{
				// build the parameters table
				BuildParamsDataSet();
			}
			else if (this.m_dataSource != null)
			{
				// no parameters needed: retrieve the data directly
				BuildParams();
			}
			// The next page is always "Crosstab", whether or not this page is shown.
			info.NextPath = "Crosstab";
			return hasParams;
		}

		/// <summary>
		/// Runs the query again with the current grid values each time the user presses Next.
		/// </summary>
		bool IWizardPage.ValidateNext()
		{
			// The query must return rows
			this.BuildParams();
			if (this.m_dataTable == null || this.m_dataTable.Rows.Count == 0)
			{
				ErrorPopup ep = new ErrorPopup();
				Point loc = ((Control)this.m_wiz).Location;
				loc = new Point (loc.X + ((Control)this.m_wiz).Width / 2 - ep.Width / 2, loc.Y + ((Control)this.m_wiz).Height / 2 - ep.Height / 2);
				loc = ((Control)this.m_wiz).PointToScreen(loc);
				loc = ((Control)this.m_wiz).PointToClient(loc);
				ep.Location = loc;
				ep.Font = this.Font;
				// Concatenating a null exception message adds nothing, so a query that succeeds
				// but returns no rows shows only the first sentence.
				ep.Message = "The SQL Query Generated with your Parameters returned no Rows.\r\nException:" + this.m_threadException;
				ep.ShowDialog(this);
				return false;
			}
			return true;
		}

		IWizardPage IWizardPage.Next(ref object data, PageInfo info)
		{
			// Passes the same state object on, now carrying the table that BuildParams stored in
			// Data.
			data = this.m_dip;
			info.NextPath = "Crosstab";
			return null;
		}

		// Methods
		protected override void OnPaint(PaintEventArgs e)
		{
			// The brush is built for the whole client area but fills only the invalidated clip
			// rectangle, and it is disposed after use.
			using (Brush b = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
				e.Graphics.FillRectangle(b, e.ClipRectangle);
		}
		//---------------------------------------------------------
		private void BuildParams()
		{
			// Without real data access, no thread runs and m_dip.Data is left unchanged.
			if (m_wiz.CanRetrieveRealData == false)
				return;

			// Init vars
			m_threadTerminated = false;
			Cursor.Current = Cursors.WaitCursor;

			// Enable auto show timer
			m_autoShowTimer.Enabled = true;
			// Started before the worker so the loading message can appear during the wait.
			m_autoShowTimer.Start();

			// start retrieving data from SQL Base (in a secondary thread)
			// need customization here for retrieving data from another source
			ThreadStart threadStart = new ThreadStart(RetrieveDataThread);
			// A new thread is created for each run, because a Thread object cannot be started
			// twice.
			m_thread = new Thread(threadStart);
			m_thread.Name = "ProcessingData";
			m_thread.Start();

			// wait
			WaitForThread();

			// hide loading message
			m_modalMessage.Hide();

			// Stores whatever m_dataTable holds when the wait ends; ValidateNext checks this same
			// field for rows.
			m_dip.Data = m_dataTable;

			// Reset cursor
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Runs on the worker thread and talks to the UI thread only through m_dataTable,
		/// m_threadException and the terminated flag.
		/// </summary>
		private void RetrieveDataThread()
		{
			// reset exception flag
			m_threadException = null;
			//
			object adapter = this.m_dataSource;
			// Empty arrays, so a GetData method without parameters is invoked with no arguments.
			object[] commandParams = new object[] { };
			Type[] commandParams2 = new Type[] { };
			// Find GetData() Method
			MethodInfo getData = adapter.GetType().GetMethod("GetData");
			if (getData == null)
			{
				m_threadException = "Missing GetData Method in the TableAdapter.";
				m_threadTerminated = true;
				return;
			}
			try
			{
				// The grid is read only when it is bound and GetData takes arguments.
				if (this.m_dataGrid.DataSource != null && getData.GetParameters().Length > 0)
				{
					// Get params from Params
					DataSet ds = (DataSet)this.m_dataGrid.DataSource;
					DataRowCollection rows = ds.Tables[0].Rows;
					commandParams = new object[rows.Count];
					commandParams2 = new Type[rows.Count];
					int i = 0;
					// The i-th method parameter is paired with the i-th grid row, so the grid rows
					// must follow the method's parameter order.
					foreach(ParameterInfo prm in getData.GetParameters())
					{
						commandParams2[i] = prm.ParameterType;
						TypeConverter typeConverter = TypeDescriptor.GetConverter(prm.ParameterType);
						if (!typeConverter.CanConvertFrom(typeof(string)))
						{
							i++;
							continue;
						}
						// For GetData(int id) and a row whose Value is "5", the Int32 converter
						// turns the string "5" into the integer 5.
						commandParams[i] = typeConverter.ConvertFrom(rows[i++]["Value"]);
					}
				}
				// Get QueryResults (Call GetData() Method)
				DataTable result = (DataTable)getData.Invoke(adapter, commandParams);
				if (Thread.CurrentThread == m_thread)
					m_dataTable = result;
			}
			catch (Exception ex)
			{
				// An exception thrown inside GetData reaches here wrapped in a
				// TargetInvocationException, so this holds the wrapper's message.
				m_threadException = ex.Message;
			}
			finally
			{
				// Set in finally so that WaitForThread ends even after a failure; without it the
				// UI loop would spin forever.
				if (Thread.CurrentThread == m_thread)
					m_threadTerminated = true;
			}
		}

		private void AutoShowMessage(object sender, EventArgs e)
		{
			// Stopped at once so the message is shown at most once per run.
			m_autoShowTimer.Stop();
			if (m_threadTerminated == false)
				m_modalMessage.Show(this);
		}

		internal void OnCancel(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new EventHandler(OnCancel), new object[]{sender, e});
				return;
			}
			// Ends the wait without stopping the worker; stopping the timer keeps the message from
			// appearing afterwards.
			m_threadTerminated = true;
			m_autoShowTimer.Stop();
		}

		// wait for the worker thread while keeping the interface responsive
		private void WaitForThread()
		{
			while(! m_threadTerminated)
			{
				// DoEvents lets the timer tick, painting and the cancel button run on this thread
				// while it waits.
				Application.DoEvents();
				// With no handles, this sleeps for up to 5 ms or until a message matching the wake
				// mask arrives, which keeps the loop from using a full core.
				MsgWaitForMultipleObjects(1, IntPtr.Zero, 1, 5, 0xFF);
				continue;
			}
		}

		//---------------------------------------------------------
		// Modify the code in this function for accessing an other data source
		private bool BuildParamsDataSource()
		{
			// Get params collections using reflection
			PropertyInfo pi;
			// Clears the previous result so that an earlier table is not mistaken for the new
			// query's data.
			m_dataTable = null;
			object cds = m_wiz.CoreDataSource;
			if (cds == null)
				return false;
			if (this.m_dataSource == null)
				return false;

			if (! m_wiz.CanRetrieveRealData)
				return false;

			// Non-public members are searched too, so the adapter is found even when the source
			// exposes it only privately.
			pi = this.m_dataSource.GetType().GetProperty("Adapter", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			if (pi == null)
				return false;
			DbDataAdapter adaptor = (DbDataAdapter)pi.GetValue(this.m_dataSource, null);
			if (adaptor == null)
				return false;

			// If there is no SelectCommand, the parameters come from element 0 of the
			// CommandCollection array.
			if (adaptor.SelectCommand != null)
			{
				m_params = adaptor.SelectCommand.Parameters;
			}
			else
			{
				// use the first command of the command collection
				pi = this.m_dataSource.GetType().GetProperty("CommandCollection", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
				Array indexes = pi.GetValue(this.m_dataSource, null) as Array;
				DbCommand val = indexes.GetValue(0) as DbCommand;
				m_params = val.Parameters;
			}

			// Check INPUT and INPUTOUTPUT parameters
			bool hasInput = false;
			// Stops at the first Input or InputOutput parameter; Output and ReturnValue parameters
			// alone give false, for example [ReturnValue, Output] returns false.
			foreach (DbParameter param in m_params)
			{
				if (param.Direction == ParameterDirection.Input)
				{
					hasInput = true;
					break;
				}
				if (param.Direction == ParameterDirection.InputOutput)
				{
					hasInput = true;
					break;
				}
			}
			return (hasInput);
		}

		/// <summary>
		/// The grid is unbound and restyled on every load, but it binds to the same m_set.
		/// </summary>
		private void BuildParamsDataSet()
		{
			// Destroy previous data setup
			DataGridCleanup();

			// Setup params data set
			SetParamsDataSet();

			// Bind the dataGrid Control to the Relation
			this.m_dataGrid.SetDataBinding(this.m_set, DATAGRID_DEFAULT_TABLE_NAME);

			// Create Columns for 3 default columns (ParamName, DataType, Value)
			CreateColumns();
		}

		private void DataGridCleanup()
		{
			this.m_dataGrid.TableStyles.Clear();
			this.m_dataGrid.DataSource = null;
		}

		private void SetParamsDataSet()
		{
			// The parameter set is rebuilt only when the parameter collection changes, so later
			// loads of the same query keep the rows and the values already typed.
			if (this.m_set != null && this.m_setParams == m_params)
				return;
			if (m_params == null)
				return;
			if (this.m_dataSource == null)
				return;

			// Create Relational Tables
			this.m_set = new DataSet("ParamsDataSet");
			this.m_setParams = m_params;
			// Create Params table (CommandsTable)
			DataTable commandsTable = new DataTable(DATAGRID_DEFAULT_TABLE_NAME);
			DataColumn column1 = new DataColumn("ParamName");
			DataColumn column2 = new DataColumn("DataType");
			DataColumn column3 = new DataColumn("Value");
			commandsTable.Columns.Add(column1);
			commandsTable.Columns.Add(column2);
			commandsTable.Columns.Add(column3);
			this.m_set.Tables.Add(commandsTable);
			foreach(DbParameter param in m_params)
			{
				// Only ReturnValue parameters are skipped; Output parameters still get a row and
				// take part in the index pairing in RetrieveDataThread.
				if (param.Direction == ParameterDirection.ReturnValue)
					continue;
				DataRow newrow = commandsTable.NewRow();
				newrow["ParamName"] = param.ParameterName;
				newrow["DataType"] = param.DbType;
				// Each row starts with an empty string, and that string is what the type converter
				// later receives.
				newrow["Value"] = string.Empty;
				commandsTable.Rows.Add(newrow);
			}
		}

		private void CreateColumns()
		{
			if (this.m_dataGrid.DataSource == null)
				return;

			// Init grid
			// --------------------------

			DataGridTableStyle tableStyle = new DataGridTableStyle();
			// Must match the "Params" table name, or the grid will not apply this style.
			tableStyle.MappingName = DATAGRID_DEFAULT_TABLE_NAME;
			tableStyle.AlternatingBackColor = SystemColors.ControlLightLight;

			// 1st Added column : Label
			DataGridLabelColumn labelStyleColumn = new DataGridLabelColumn();
			labelStyleColumn.MappingName = "ParamName";
			labelStyleColumn.HeaderText = "Parameter Name";
			labelStyleColumn.Width = 100;
            labelStyleColumn.ColumnNum = 0;
			tableStyle.GridColumnStyles.Add(labelStyleColumn);

			labelStyleColumn = new DataGridLabelColumn();
			labelStyleColumn.MappingName = "DataType";
			labelStyleColumn.HeaderText = "Data Type";
			labelStyleColumn.Width = 69;
			labelStyleColumn.ColumnNum = 1;
			tableStyle.GridColumnStyles.Add(labelStyleColumn);

			ColumnStructure cs = new ColumnStructure();
			cs.ControlType = typeof(EditableTextColumn);
			cs.HeaderText = "Value";
			cs.MappingName = "Value";
			cs.Width = 80;

			// create the column
			DataGridTextBoxColumnBase boxStyleColumn = DataGridTextBoxColumnBase.CreateColumn(cs, 2, null, false);
			tableStyle.GridColumnStyles.Add(boxStyleColumn);

			// more tuning
			tableStyle.PreferredRowHeight = this.m_dataGrid.PreferredRowHeight = DATAGRID_PREFERRED_ROW_HEIGHT;
			tableStyle.RowHeadersVisible = false;
			tableStyle.HeaderBackColor = SystemColors.Control;
			tableStyle.HeaderForeColor = SystemColors.WindowText;
			tableStyle.AllowSorting = false;
			tableStyle.GridLineColor = SystemColors.InactiveBorder;
			tableStyle.GridLineStyle = DataGridLineStyle.None;
			// This overrides the AlternatingBackColor set when the style was created, so the
			// highlight color is used.
			tableStyle.AlternatingBackColor = Utils.HighLightBackgroundColor;

			this.m_dataGrid.TableStyles.Add(tableStyle);
			// Turning off AllowNew on the bound view removes the grid's blank add-row, so users
			// can only edit existing parameter rows.
			CurrencyManager cm = (CurrencyManager)this.m_dataGrid.BindingContext[this.m_dataGrid.DataSource, this.m_dataGrid.DataMember];
			DataView dv = (DataView)cm.List;
			dv.AllowNew = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
					this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer
		private void InitializeComponent()
		{
			this.m_dataGrid = new WizardDataGrid();
			this.m_lblTitle = new System.Windows.Forms.Label();
			System.Windows.Forms.Label separator1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_dataGrid)).BeginInit();
			this.SuspendLayout();

			//
			// separator1
			//
			separator1.BackColor = System.Drawing.SystemColors.ControlDark;
			separator1.Location = new System.Drawing.Point(4, 32);
			separator1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			separator1.Name = "separator1";
			separator1.Size = new System.Drawing.Size(266, 1);
			separator1.TabIndex = 9;
			//
			// m_dataGrid
			//
			this.m_dataGrid.AllowSorting = false;
			this.m_dataGrid.BackgroundColor = System.Drawing.Color.Transparent;
			this.m_dataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_dataGrid.CaptionVisible = false;
			this.m_dataGrid.DataMember = "";
			this.m_dataGrid.FlatMode = true;
			this.m_dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dataGrid.Location = new System.Drawing.Point(8, 41);
			this.m_dataGrid.Name = "m_dataGrid";
			this.m_dataGrid.ScrollPosition = 0;
			this.m_dataGrid.Size = new System.Drawing.Size(258, 261);
			this.m_dataGrid.TabIndex = 11;
			//
			// m_lblTitle
			//
			this.m_lblTitle.AutoSize = true;
			this.m_lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.m_lblTitle.Location = new System.Drawing.Point(4, 8);
			this.m_lblTitle.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.m_lblTitle.Name = "m_lblTitle";
			this.m_lblTitle.Size = new System.Drawing.Size(125, 13);
			this.m_lblTitle.TabIndex = 10;
			this.m_lblTitle.Text = "&Data Parameter Settings:";
			//
			// DataParametersPage
			//
			this.Controls.Add(this.m_dataGrid);
			this.Controls.Add(this.m_lblTitle);
			this.Controls.Add(separator1);
			this.Name = "DataParametersPage";
			this.Size = new System.Drawing.Size(274, 310);
			((System.ComponentModel.ISupportInitialize)(this.m_dataGrid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
