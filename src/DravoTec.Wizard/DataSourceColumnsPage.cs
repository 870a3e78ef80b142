/*
 * Lets the user pick a data source for the live chart and tick which of its columns to use.
 * Whenever the source changes, the source's design-time table is turned into a four-column
 * "Fields" table that holds the tick state, column name, type and display name. That table is
 * shown in a styled DataGrid. Each tick change updates whether Next is enabled. On Next,
 * SyncDataColumns turns the ticked rows into WizardColumnData, ordered by the chart's field maps,
 * and hands them to the wizard together with a gallery name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using DravoTec.Designer;
using DravoTec.WinForms;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
    public class DataSourceColumnsPage : UserControl, IWizardPage
    {
		/// <summary>
		/// The DataTable built in ResetColumnData and the grid's table style both use this name,
		/// and the style only applies when the two match.
		/// </summary>
		public const string DataSetName = "Fields";
		const int tableRowHeight = 11;

		PageInfo m_pageInfo;
		Chart m_chartLive;
		Wizard m_wizard;

		private Label m_lblTitle;
		private Label m_labelColumnListTitle;
		DataSourceSelector m_dataSourceSelector;
		private Panel m_panelSelector;
		private WizardDataGrid m_dataGrid;
		private LinkLabel m_linkClearFields;
		private IContainer components = null;
		/// <summary>
		/// Starts as the wizard's DesignTimeDataTable and is then replaced by the "Fields" table
		/// built in ResetColumnData; null means the source offers no columns.
		/// </summary>
		DataTable m_userVisibleColumnData;
		/// <summary>
		/// Rebuilt by SyncDataColumns on every Next and passed to the wizard as its DataColumns.
		/// </summary>
		WizardColumnData.Collection m_columnData;
		EmbeddedScrollBar m_dataGridScrollBar;
		/// <summary>
		/// Twenty logical units scaled to physical pixels; used for both the grid's integral height
		/// and its row height.
		/// </summary>
		int m_cellHeight;

		public DataSourceColumnsPage()
		{
			InitializeComponent();

			m_dataSourceSelector = new DataSourceSelector();
			m_dataSourceSelector.Name = "m_dataSourceSelector";
			// The designer panel is hidden and only reserves the selector's bounds.
			m_dataSourceSelector.Size = m_panelSelector.Size;
			m_dataSourceSelector.Location = m_panelSelector.Location;
			m_dataSourceSelector.DataSourceChanged += new EventHandler(this.HandleDataSourceChanged);

			m_cellHeight = Utils.LogicalToPhysical(20);

			this.Controls.Add(m_dataSourceSelector);
		}

		#region IWizardPage Members

		/// <summary>
		/// The grid is styled and sized before the scrollbar is attached. The method ends by
		/// running the data source handler with a null sender, so the first ticks mirror the
		/// chart's existing field usage.
		/// </summary>
		void IWizardPage.Init(Wizard wizard, PageInfo pageInfo)
		{
			m_wizard = wizard;
			m_chartLive = m_wizard.ComponentPreview.Chart;

			this.m_dataGrid.DrawGradientBackgroundAlternating = true;
			this.m_dataGrid.Font = new Font(this.Font, FontStyle.Bold);
			this.m_dataGrid.MakeIntegralHeight(m_cellHeight);
			this.m_dataGridScrollBar = EmbeddedScrollBar.AttachToDataGrid(this.m_dataGrid, this, tableRowHeight);

			m_dataSourceSelector.DataSource = m_wizard.CoreDataSource;
			m_dataSourceSelector.Wizard = m_wizard;

			m_pageInfo = pageInfo;
			// Stays disabled until HandleDataSourceChanged finds a ticked column.
			m_pageInfo.NextEnabled = PageInfo.Next.No;
			this.m_linkClearFields.LinkColor = Utils.LinkColor;

			XmlElement elem = pageInfo.XmlElement;
			if (elem != null)
			{
				XmlElement elemFieldColumns = elem["WizardForm"];
				if (elemFieldColumns != null)
				{
					XmlElement elemTitle = elemFieldColumns["Title"];
					if (elemTitle != null)
					{
						m_wizard.Text = elemTitle.InnerText;
					}
				}

				// The title and selector are hidden only when this attribute parses as a bool that
				// is true; a value that does not parse leaves both visible.
				XmlAttribute attrDisallowChangeData = elem.Attributes["DisallowChangeData"];

				if (attrDisallowChangeData != null)
				{
					bool DisallowChangeData = false;
					if (bool.TryParse(attrDisallowChangeData.Value, out DisallowChangeData))
					{
						this.m_lblTitle.Visible = !DisallowChangeData;
						m_dataSourceSelector.Visible = !DisallowChangeData;
					}
				}
			}

			this.HandleDataSourceChanged(null, EventArgs.Empty);
		}

		bool IWizardPage.LoadState(object oldPage, PageInfo pageInfo)
		{
			IDataWizard wizard = m_wizard;
			if (wizard == null)
			{
				return false;
			}

			wizard.UsingCrossTab = false;
			return true;
		}

		bool IWizardPage.ValidateNext()
		{
			return true;
		}

		/// <summary>
		/// Always returns null; the result travels through the ref parameter as a WizardState.
		/// SyncDataColumns must run before DataColumns is assigned, because it rebuilds
		/// m_columnData.
		/// </summary>
		IWizardPage IWizardPage.Next(ref object wizardNextParameter, PageInfo pi)
		{
			WizardState wizardNextParameter2 = new WizardState();
			wizardNextParameter2.SourceName = GetGalleryName(m_chartLive);
			wizardNextParameter = wizardNextParameter2;
			this.SyncDataColumns();

			if (this.m_dataSourceSelector.DataSource != this.m_wizard.CoreDataSource)
			{
				// Copy the UI DataSourceSelector DataSource object so the m_dataSourceSelector object can be GC.Collect'd.
				this.m_wizard.CoreDataSource = this.m_dataSourceSelector.DataSource;
			}

			IDataWizard wizard = this.m_wizard;
			if (wizard != null)
			{
				wizard.DataColumns = this.m_columnData;
			}

			// With no data source assigned, the chart's field maps and series text are cleared so
			// nothing from the previous binding stays.
			if (!this.m_wizard.IsDataSourceAssigned)
			{
				FieldMapCollection fields = this.m_chartLive.DataSourceSettings.Fields;
				if (null != fields)
				{
					fields.Clear();
				}

				IDataEx rawData = ((IDualData)this.m_chartLive).RawData;
				if (rawData != null)
				{
					((IData)rawData).GetSeriesAttributes().ClearText();
				}
			}

			return null;
		}

		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush brush = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
			{
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}
		}

		/// <summary>
		/// Later checks overwrite earlier ones, so the last match wins. For example, a Candlestick
		/// chart gives "Financial", with FromValues random data it becomes "FromValues", and if any
		/// one series has a different gallery it becomes "Combination".
		/// </summary>
		internal static string GetGalleryName(Chart chart)
		{
			string name = "Simple";
			if (chart == null)
			{
				return name;
			}

			Gallery gallery = chart.Gallery;
			switch (gallery)
			{
				case Gallery.Bubble:
					name = "Bubble";
					break;

				case Gallery.HighLow:
				case Gallery.OpenHighLowClose:
				case Gallery.Candlestick:
					name = "Financial";
					break;
			}

			if (chart.RandomData.Style == RandomDataStyles.FromValues)
			{
				name = "FromValues";
			}

			foreach (SeriesAttributes series in chart.Series)
			{
				if (series.Gallery != chart.Gallery)
				{
					name = "Combination";
					break;
				}
			}

			return name;
		}

		internal bool CanRetrieveColumns
		{
			get { return null != this.m_userVisibleColumnData; }
		}

		/// <summary>
		/// Builds a new table with one row per source column. When onlyNames is false every row is
		/// ticked. When it is true, a row is ticked only if a field map with the same name has a
		/// usage other than NotUsed, and a column with no matching map stays unticked. The columns
		/// are created without a type, so they hold strings: ticks end up as "1"/"0" and types as
		/// their type-name text.
		/// </summary>
		private void ResetColumnData(bool onlyNames)
		{
			if (this.m_userVisibleColumnData == null)
			{
				return;
			}

			// Create DataSet and DataTable here
			DataSet dataSet = new DataSet("myDataSet");
			DataTable ts = new DataTable(DataSetName);

			DataColumn dcSelectedIndex = new DataColumn("SelectedIndex");
			DataColumn dcColumName = new DataColumn("ColumnName");
			DataColumn dcDataType = new DataColumn("DataType");
			DataColumn dcDisplayName = new DataColumn("DisplayName");

			ts.Columns.Add(dcSelectedIndex);
			ts.Columns.Add(dcColumName);
			ts.Columns.Add(dcDataType);
			ts.Columns.Add(dcDisplayName);

			dataSet.Tables.Add(ts);
			FieldMapCollection fields = this.m_chartLive.DataSourceSettings.Fields;

			// If the chart has no field maps yet, a temporary collection is filled from the
			// source's schema so display names can still be found.
			if (fields.Count == 0)
			{
				DataSourceSettings dataSourceSettings = new DataSourceSettings();
				dataSourceSettings.Style = this.m_chartLive.DataSourceSettings.Style;
				((IAssignDataProvider)dataSourceSettings).DataProvider = new DataTableProvider(m_userVisibleColumnData);
				fields = new FieldMapCollection(dataSourceSettings);
				fields.FillFromSchema();
			}

			foreach (DataColumn dc in this.m_userVisibleColumnData.Columns)
			{
				DataRow dr = ts.NewRow();
				string strColName = dc.ToString();
				bool selected = !onlyNames;

				foreach (FieldMap field in fields)
				{
					if (field.Name.Equals(strColName))
					{
						if (onlyNames)
						{
							selected = field.Usage != FieldUsage.NotUsed;
						}
						dr["DisplayName"] = field.DisplayName;
						break;
					}
				}

				dr["SelectedIndex"] = selected ? 1 : 0;
				dr["ColumnName"] = dc.ToString();
				dr["DataType"] = dc.DataType;
				ts.Rows.Add(dr);
			}

			// The source table has already been read, so replacing it here makes the grid and
			// every later method see the "Fields" table.
			this.m_userVisibleColumnData = dataSet.Tables[0];
		}

		/// <summary>
		/// Space left after the checkbox and any visible scrollbar is split evenly between the name
		/// and type columns. For example, a 260-pixel grid with a 20-pixel checkbox and no
		/// scrollbar leaves 240, so each column gets 120.
		/// </summary>
		private void ResetDataGrid()
		{
			if (this.m_dataGrid.DataSource == null)
			{
				return;
			}

			DataGridTableStyle ts = new DataGridTableStyle();
			ts.MappingName = DataSetName;
			ts.AlternatingBackColor = SystemColors.ControlLightLight;

			int sumWidth = m_dataGrid.Width;

			DataGridCheckBoxColumn cbCol = new DataGridCheckBoxColumn(0);
			cbCol.MappingName = "SelectedIndex";
			cbCol.HeaderText = "";
			cbCol.Width = Utils.LogicalToPhysical(20);
			cbCol.DataGridValueChanged += HandleDataGridValueChanged;
			cbCol.AnyColumnClick = true;
			// This subscription is removed in ResetDataTableStyle, so handlers do not pile up
			// across data source changes.
			this.m_dataGrid.MouseUp += new MouseEventHandler(cbCol.HandleMouseUp);
			ts.GridColumnStyles.Add(cbCol);
			sumWidth -= cbCol.Width;

			int scrollBarWidth = m_dataGridScrollBar.IsVisible ? m_dataGridScrollBar.Width : 0;
			sumWidth -= scrollBarWidth;

			DataGridLabelColumn nameColumn = new DataGridLabelColumn();
			nameColumn.MappingName = "ColumnName";
			nameColumn.HeaderText = "Column Name";
			nameColumn.Width = sumWidth / 2;
			ts.GridColumnStyles.Add(nameColumn);

			DataGridLabelColumn typeColumn = new DataGridLabelColumn();
			typeColumn.MappingName = "DataType";
			typeColumn.HeaderText = "Data Type";
			typeColumn.Width = sumWidth / 2;
			ts.GridColumnStyles.Add(typeColumn);

			ts.PreferredRowHeight = m_cellHeight;
			ts.HeaderFont = this.Font;
			ts.RowHeadersVisible = false;
			ts.HeaderBackColor = SystemColors.Control;
			ts.HeaderForeColor = SystemColors.WindowText;
			ts.AllowSorting = false;
			ts.GridLineColor = SystemColors.InactiveBorder;
			ts.GridLineStyle = DataGridLineStyle.None;
			m_dataGrid.TableStyles.Add(ts);

			// Lock Add New Row in the BindingContext
			CurrencyManager cm = (CurrencyManager)this.m_dataGrid.BindingContext[this.m_dataGrid.DataSource, this.m_dataGrid.DataMember];
			((DataView)cm.List).AllowNew = false;
		}

		/// <summary>
		/// Event handlers are unhooked through the first table style before the styles are cleared;
		/// after that no reference to the checkbox column would remain.
		/// </summary>
		private void ResetDataTableStyle()
		{
			if (m_dataGrid.TableStyles.Count > 0)
			{
				DataGridTableStyle ts = m_dataGrid.TableStyles[0];
				DataGridCheckBoxColumn cbCol = (DataGridCheckBoxColumn)ts.GridColumnStyles["SelectedIndex"];
				this.m_dataGrid.MouseUp -= new MouseEventHandler(cbCol.HandleMouseUp);
				cbCol.DataGridValueChanged -= new DataGridValueChangedEventHandler(this.HandleDataGridValueChanged);
			}

			this.m_dataGrid.TableStyles.Clear();
			this.m_dataGrid.DataSource = null;

			m_labelColumnListTitle.Visible = false;
			m_dataGridScrollBar.Visible = false;
			m_linkClearFields.Visible = false;
		}

		/// <summary>
		/// Always clears the old grid first, so a source without columns leaves the list, scrollbar
		/// and clear link hidden.
		/// </summary>
		private void TryResetColumnsAndGrid()
		{
			ResetDataTableStyle();

			if (!this.CanRetrieveColumns)
			{
				return;
			}

			this.m_dataGrid.DataSource = this.m_userVisibleColumnData;

			this.m_labelColumnListTitle.Visible = true;
			this.m_linkClearFields.Visible = true;

			ResetDataGrid();
		}

		private void HandleDataSourceChanged(object sender, EventArgs e)
		{
			IDataWizard wizard = m_wizard;
			m_wizard.CoreDataSource = m_dataSourceSelector.DataSource;
			m_userVisibleColumnData = wizard.DesignTimeDataTable;

			// A null sender comes only from Init, and it asks ResetColumnData to derive ticks from
			// the field maps; a real selector change ticks every column.
			ResetColumnData(sender == null);
			this.TryResetColumnsAndGrid();

			if (this.IsAnyFieldSelected)
			{
				this.m_pageInfo.NextEnabled = PageInfo.Next.Yes;
			}
			else
			{
				this.m_pageInfo.NextEnabled = PageInfo.Next.No;
			}
			// Accept is enabled only when the source offers no columns.
			this.m_pageInfo.AcceptEnabled = null == m_userVisibleColumnData;
			this.m_wizard.UpdateNavigationButtons();
		}

		/// <summary>
		/// Compares text because the SelectedIndex column stores strings.
		/// </summary>
		internal bool IsAnyFieldSelected
		{
			get
			{
				if (null == this.m_userVisibleColumnData)
				{
					return false;
				}

				foreach (DataRow dr in this.m_userVisibleColumnData.Rows)
				{
					if (dr["SelectedIndex"].ToString().Equals("1"))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// e.Row indexes the table rows directly; this relies on the grid's row order matching the
		/// table, which holds because sorting is disabled. The navigation buttons are refreshed
		/// only when the Next state actually changes.
		/// </summary>
		private void HandleDataGridValueChanged(object sender, DataGridValueChangedEventArgs e)
		{
			this.m_dataGrid.BeginInit();

			DataRow dr = this.m_userVisibleColumnData.Rows[e.Row];
			dr["SelectedIndex"] = e.NewValue;

			PageInfo.Next oldNext = this.m_pageInfo.NextEnabled;

			if (e.NewValue.ToString().Equals("1"))
			{	// turned on a check box
				this.m_pageInfo.NextEnabled = PageInfo.Next.Yes;
			}
			else if (this.IsAnyFieldSelected)
			{	// turned off a check box but there are other columns selected
				this.m_pageInfo.NextEnabled = PageInfo.Next.Yes;
			}
			else
			{	// turned off a check box and this was the only check box on
				this.m_pageInfo.NextEnabled = PageInfo.Next.No;
			}

			if (oldNext != this.m_pageInfo.NextEnabled)
			{
				this.m_wizard.UpdateNavigationButtons();
			}

			this.m_dataGrid.EndInit();
		}

		/// <summary>
		/// Builds the list in three groups: ticked numeric columns named by a field map, in
		/// field-map order; then other ticked numeric columns; then ticked non-numeric columns. For
		/// example, with A (string), B (int) and C (double) ticked and maps for C then B, the order
		/// is C, B, A.
		/// </summary>
		internal void SyncDataColumns()
		{
			if (!CanRetrieveColumns)
			{
				return;
			}

			ArrayList nonNumericColumns = new ArrayList();
			m_columnData = new WizardColumnData.Collection();
			Hashtable h = new Hashtable();

			// names and types from raw data
			foreach (DataRow dr in m_userVisibleColumnData.Rows)
			{
				if (dr["SelectedIndex"].ToString().Equals("1"))
				{
					WizardColumnData column = new WizardColumnData();
					column.ColumnName = dr["ColumnName"].ToString();
					// The DataType text written in ResetColumnData is turned back into a Type
					// here.
					column.ColumnType = Type.GetType(dr["DataType"].ToString());
					column.DisplayName = dr["DisplayName"].ToString();

					// Non-numeric columns never enter h, so field maps never reorder or flag them.
					if (!column.IsNumeric)
					{
						nonNumericColumns.Add(column);
						continue;
					}

					m_columnData.Add(column);
					h.Add(column.ColumnName, column);
				}
			}

			// names and types from fields
			FieldMapCollection vectFieldMaps = this.m_chartLive.DataSourceSettings.Fields;
			if (!FieldMapCollection.IsNullOrEmpty(vectFieldMaps))
			{
				ArrayList mappedColumns = new ArrayList();
				foreach (FieldMap fm in vectFieldMaps)
				{
					object o = h[fm.Name];
					if (null == o)
					{
						continue;
					}

					// Only numeric columns mapped as Label or XValue are marked to go on the X
					// axis.
					if (fm.Usage == FieldUsage.Label || fm.Usage == FieldUsage.XValue)
					{
						WizardColumnData columnData = (WizardColumnData)o;

						if (columnData.IsNumeric)
						{
							columnData.ColumnOnXAxis = true;
						}
					}

					mappedColumns.Add(o);
					// Mapped columns are taken out here and reinserted at the front below, in
					// field-map order.
					m_columnData.List.Remove(o);
				}

				for (int index = 0; index < mappedColumns.Count; index++)
				{
					m_columnData.List.Insert(index, mappedColumns[index]);
				}
			}

			foreach (WizardColumnData column in nonNumericColumns)
			{
				m_columnData.Add(column);
			}
		}

		/// <summary>
		/// Unticks every row; the wizard is invalidated so the grid repaints with the cleared
		/// boxes.
		/// </summary>
		private void HandleClearSelectedColumns(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (m_userVisibleColumnData == null)
			{
				return;
			}

			foreach (DataRow dr in this.m_userVisibleColumnData.Rows)
			{
				dr["SelectedIndex"] = "0";
			}

			this.m_pageInfo.NextEnabled = PageInfo.Next.No;
			this.m_wizard.UpdateNavigationButtons();
			this.m_wizard.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region component designer generated code
		/// <summary>
		/// Lays out the fixed controls. The clear link's LinkClicked is the only event wired here;
		/// the selector and grid events are wired at run time.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_lblTitle = new System.Windows.Forms.Label();
			this.m_labelColumnListTitle = new System.Windows.Forms.Label();
			this.m_panelSelector = new System.Windows.Forms.Panel();
			this.m_dataGrid = new WizardDataGrid();
			this.m_linkClearFields = new System.Windows.Forms.LinkLabel();
			System.Windows.Forms.Label separator = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// separator
			// 
			separator.BackColor = System.Drawing.SystemColors.ControlDark;
			separator.Location = new System.Drawing.Point(4, 32);
			separator.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			separator.Name = "separator1";
			separator.Size = new System.Drawing.Size(266, 1);
			separator.TabIndex = 3;
			// 
			// m_lblTitle
			// 
			this.m_lblTitle.AutoSize = true;
			this.m_lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.m_lblTitle.Location = new System.Drawing.Point(7, 9);
			this.m_lblTitle.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.m_lblTitle.Name = "m_lblTitle";
			this.m_lblTitle.Size = new System.Drawing.Size(66, 13);
			this.m_lblTitle.TabIndex = 4;
			this.m_lblTitle.Text = "&Data Source:";
			// 
			// m_labelColumnListTitle
			// 
			this.m_labelColumnListTitle.AutoSize = true;
			this.m_labelColumnListTitle.BackColor = System.Drawing.Color.Transparent;
			this.m_labelColumnListTitle.Location = new System.Drawing.Point(7, 41);
			this.m_labelColumnListTitle.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.m_labelColumnListTitle.Name = "m_labelColumnListTitle";
			this.m_labelColumnListTitle.Size = new System.Drawing.Size(160, 13);
			this.m_labelColumnListTitle.TabIndex = 5;
			this.m_labelColumnListTitle.Text = "&Select Data Columns to be Used:";
			// 
			// m_panelSelector
			// 
			this.m_panelSelector.Location = new System.Drawing.Point(80, 6);
			this.m_panelSelector.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.m_panelSelector.Name = "m_panelSelector";
			this.m_panelSelector.Size = new System.Drawing.Size(187, 21);
			this.m_panelSelector.TabIndex = 7;
			this.m_panelSelector.Visible = false;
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
			this.m_dataGrid.Location = new System.Drawing.Point(7, 61);
			this.m_dataGrid.Name = "m_dataGrid";
			this.m_dataGrid.ScrollPosition = 0;
			this.m_dataGrid.Size = new System.Drawing.Size(260, 240);
			this.m_dataGrid.TabIndex = 8;
			// 
			// m_linkClearFields
			// 
			this.m_linkClearFields.AutoSize = true;
			this.m_linkClearFields.BackColor = System.Drawing.Color.Transparent;
			this.m_linkClearFields.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.m_linkClearFields.Location = new System.Drawing.Point(206, 40);
			this.m_linkClearFields.Name = "m_linkClearFields";
			this.m_linkClearFields.Size = new System.Drawing.Size(65, 14);
			this.m_linkClearFields.TabIndex = 9;
			this.m_linkClearFields.TabStop = true;
			this.m_linkClearFields.Text = "Clear &Fields";
			this.m_linkClearFields.UseCompatibleTextRendering = true;
			this.m_linkClearFields.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleClearSelectedColumns);
			// 
			// DataSourceColumnsPage
			// 
			this.Controls.Add(this.m_linkClearFields);
			this.Controls.Add(this.m_dataGrid);
			this.Controls.Add(this.m_panelSelector);
			this.Controls.Add(this.m_labelColumnListTitle);
			this.Controls.Add(this.m_lblTitle);
			this.Controls.Add(separator);
			this.Name = "DataSourceColumnsPage";
			this.Size = new System.Drawing.Size(274, 310);
			((System.ComponentModel.ISupportInitialize)(this.m_dataGrid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
