using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.Wizard
{
	public partial class SeriesToPanesPage : System.Windows.Forms.UserControl, IWizardPage
	{
		private const string Table = "Fields";
		private const int hscrollDefaultWidth = 7;

		private WinForms.Chart chart;
		private Wizard m_wizard;
		private System.Data.DataSet cache;
		private string[] panes;

		private EmbeddedScrollBar hScrollBar;
		private int m_rowHeight;
		private PaneGroup.Collection groups;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
		private WizardDataGrid mDataGrid;

		public SeriesToPanesPage()
		{
			this.InitializeComponent();

			// Measure the row height
			m_rowHeight = Utils.LogicalToPhysical(31);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs args)
		{
			System.Drawing.Brush gradient = Designer.ShadowedForm.CreateBackgroundBrush(this.ClientRectangle);

			try
			{
				args.Graphics.FillRectangle(gradient, args.ClipRectangle);
			}
			finally
			{
				if (gradient != null)
				{
					gradient.Dispose();
				}
			}
		}

		void IWizardPage.Init(Wizard wiz, PageInfo info)
		{
			this.m_wizard = wiz;
			this.chart = this.m_wizard.ComponentPreview.Chart;

			this.mDataGrid.MakeIntegralHeight(this.m_rowHeight);
			this.hScrollBar = EmbeddedScrollBar.AttachToDataGrid(this.mDataGrid, this, hscrollDefaultWidth);
		}

		bool IWizardPage.LoadState(object objState, PageInfo info)
		{
			this.SuspendLayout();
			this.ResetCaches();
			this.CreateCaches();
			this.AssignCaches();
			this.EnsureScrollBar();
			this.ResumeLayout();
			return true;
		}

		bool IWizardPage.ValidateNext()
		{
			return true;
		}

		IWizardPage IWizardPage.Next(ref object state, PageInfo info)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();

			// Count the number of different Panes assigned to the Series
			foreach (WinForms.Pane pane in chart.Panes)
			{
				for (int i = 0; i < chart.Data.Series; ++i)
				{
					if (pane == chart.Series[i].Pane)
					{
						if (!arrayList.Contains(pane))
						{
							arrayList.Add(pane);
						}
					}
				}
			}

			// Keep only the Panes used by the Series
			((RequiresAmbientCollection)chart.Panes).Clear();
			foreach (WinForms.Pane pane in arrayList)
			{
				chart.Panes.Add(pane);
			}

			if (arrayList.Count == 1)
			{
				// Display OneYAxisPage as a next page
				info.NextPath = "OneYAxis";
			}
			else
			{
				// Assign the list of Panes to the next page
				state = new PageListCursor(arrayList, 0);

				// Display MultiplePanesPage as a next page
				info.NextPath = "MultiplePanes";
			}

			return null;
		}

		private void CreateCaches()
		{
			WinForms.SeriesAttributes series;
			WinForms.Gallery lastGallery;
			System.Data.DataRow row;

			this.cache = new System.Data.DataSet("FieldsDataSet");

			// Create a DataTable
			System.Data.DataTable mappingNameTable = new System.Data.DataTable(Table);
			// Create SeriesColumn
			System.Data.DataColumn seriesColumn = new System.Data.DataColumn("SeriesColumn");
			// Create Pane
			System.Data.DataColumn paneColumn = new System.Data.DataColumn("Pane");
			// Add columns to the table
			mappingNameTable.Columns.Add(seriesColumn);
			mappingNameTable.Columns.Add(paneColumn);
			// Add the table to dataset
			this.cache.Tables.Add(mappingNameTable);

			// Refill the list of panes
			this.RefillLists();

			// Count the number of series
			int nSeries = 0;

			this.groups = new PaneGroup.Collection();

			IContainerX axesParent = (IContainerX)this.chart;

			int numGalleryObjs = 1;
			int currentGalleryObj = 1;
			PaneGroup currentGroup = null;

			foreach (WinForms.SeriesAttributes serie in this.chart.Series)
			{
				series = serie;
				lastGallery = series.Gallery;
				int numSeries = axesParent.GetGalleryObj(lastGallery).GetNumSeries((int)lastGallery);
				row = mappingNameTable.NewRow();
				string serieString = series.ToString();

				if (String.IsNullOrEmpty(serieString))
				{
					row["SeriesColumn"] = String.Format("Series {0}", (nSeries + 1));
				}
				else
				{
					row["SeriesColumn"] = serie.ToString();
				}

				int serieIndex = ((RequiresAmbientCollection)chart.Panes).IndexOf(series.Pane);
				if (serieIndex != -1)
				{
					row["Pane"] = GetPane(serieIndex);
				}

				if ((nSeries == 0) || (currentGalleryObj == numGalleryObjs))
				{
					numGalleryObjs = numSeries;
					currentGalleryObj = 1;
					if (nSeries != 0)
					{
						currentGroup.SetEndIndex(nSeries - 1);
					}

					currentGroup = new PaneGroup(nSeries);
					currentGroup.SetGallery(lastGallery);
					this.groups.Add(currentGroup);
				}
				else
				{
					++currentGalleryObj;
				}

				mappingNameTable.Rows.Add(row);
				++nSeries;
			}

			currentGroup.SetEndIndex(nSeries - 1);
		}

		private void RefillLists()
		{
			// Initialize the array of panes
			if (((RequiresAmbientCollection)this.chart.Panes).Count < ((RequiresAmbientCollection)this.chart.Series).Count)
			{
				this.panes = new string[((RequiresAmbientCollection)this.chart.Panes).Count + 1];
			}
			else
			{
				this.panes = new string[((RequiresAmbientCollection)this.chart.Panes).Count];
			}

			for (int i = 0; i < ((RequiresAmbientCollection)this.chart.Panes).Count; ++i)
			{
				this.panes[i] = GetPane(i);
			}

			// Add an extra "Add New Pane..." item
			if (((RequiresAmbientCollection)this.chart.Panes).Count < ((RequiresAmbientCollection)this.chart.Series).Count)
			{
				this.panes[((RequiresAmbientCollection)this.chart.Panes).Count] = "Add New Pane ...";
			}
		}

		private string GetPane(int pane)
		{
			if (pane == 0)
			{
				return "Main Pane";
			}
			else
			{
				return String.Format("Pane {0}", (pane + 1));
			}
		}

		private void AssignCaches()
		{
			this.mDataGrid.SetDataBinding(this.cache, Table);
		}

		private void EnsureScrollBar()
		{
			System.Windows.Forms.DataGridTableStyle tableStyle = new System.Windows.Forms.DataGridTableStyle();
			tableStyle.MappingName = Table;

			int scrollWidth;
			if (this.hScrollBar.IsVisible)
			{
				scrollWidth = this.hScrollBar.Width;
			}
			else
			{
				scrollWidth = 0;
			}
			int columnWidth = this.mDataGrid.Width - scrollWidth;

			// Series
			ColumnStructure seriesColumnStructure = new ColumnStructure();
			seriesColumnStructure.MappingName = "SeriesColumn";
			seriesColumnStructure.HeaderText = "Series";
			seriesColumnStructure.Width = columnWidth / 2;
			seriesColumnStructure.ControlType = typeof(SeriesColumn);
			SeriesColumn seriesColumn = (SeriesColumn)DataGridTextBoxColumnBase.CreateColumnObject(seriesColumnStructure, 0);
			seriesColumn.SetSeriesAttributes(this.chart.Series);

			tableStyle.GridColumnStyles.Add(seriesColumn);

			// Show Panes
			ColumnStructure paneMappingStructure = new ColumnStructure();
			paneMappingStructure.MappingName = "Pane";
			paneMappingStructure.HeaderText = "Assign to...";
			paneMappingStructure.Width = columnWidth / 2;
			paneMappingStructure.ControlType = typeof(DataGridComboBoxColumn);
			paneMappingStructure.ComboBoxStrings = this.panes;
			DataGridTextBoxColumnBase paneMappingColumn = DataGridTextBoxColumnBase.CreateColumnObject(paneMappingStructure, 1);

			// Connect an event
			paneMappingColumn.DataGridValueChanged += new DataGridValueChangedEventHandler(PaneMappingColumn_PreTextChanged);

			tableStyle.GridColumnStyles.Add(paneMappingColumn);

			tableStyle.PreferredRowHeight = m_rowHeight;
			tableStyle.RowHeadersVisible = false;
			tableStyle.HeaderBackColor = System.Drawing.SystemColors.Control;
			tableStyle.HeaderForeColor = System.Drawing.SystemColors.WindowText;
			tableStyle.AllowSorting = false;
			tableStyle.GridLineColor = System.Drawing.SystemColors.InactiveBorder;
			tableStyle.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;

			this.mDataGrid.TableStyles.Clear();
			this.mDataGrid.TableStyles.Add(tableStyle);
			this.EnableCaches(false);
		}

		private void ResetCaches()
		{
			this.mDataGrid.TableStyles.Clear();
			this.mDataGrid.DataSource = null;
		}

		/// <summary>
		/// Sets whether new rows may be added.
		/// </summary>
		private void EnableCaches(bool bAllowNew)
		{
			System.Windows.Forms.CurrencyManager cm = (System.Windows.Forms.CurrencyManager)this.mDataGrid.BindingContext[this.mDataGrid.DataSource, this.mDataGrid.DataMember];
			((System.Data.DataView)cm.List).AllowNew = bAllowNew;
		}

		#region Events
		private void PaneMappingColumn_PreTextChanged(object sender, DataGridValueChangedEventArgs e)
		{
			DataGridComboBoxColumn paneMappingColumn = (DataGridComboBoxColumn)sender;
			int oldValue = paneMappingColumn.ColumnComboBox.SelectedIndex;
			bool addNewPane = false;
			WinForms.Pane selectedPane = null;
			int editRow = e.Row;

			if ((((RequiresAmbientCollection)this.chart.Panes).Count < ((RequiresAmbientCollection)this.chart.Series).Count) && (oldValue == (this.panes.Length - 1)))
			{
				// Add a new pane to the list
				selectedPane = new WinForms.Pane();
				this.chart.Panes.Add(selectedPane);
				addNewPane = true;
			}
			else
			{
				// Modify the value of the selected item
				selectedPane = this.chart.Panes[oldValue];
			}

			this.chart.Series[editRow].Pane = selectedPane;

			// Assign to all items of the group its new pane
			PaneGroup group = groups.FindGroup(editRow);
			System.Data.DataTable dataTable = (System.Data.DataTable)this.cache.Tables[Table];
			int newValue = group.GetStartIndex();
			if (group.HasSeriesRange())
			{
				while (newValue <= group.GetEndIndex())
				{
					if (newValue != editRow)
					{
						// Assign new pane
						this.chart.Series[newValue].Pane = selectedPane;
						if (!addNewPane)
						{
							dataTable.Rows[newValue]["Pane"] = paneMappingColumn.ColumnComboBox.SelectedItem;
						}
					}
					++newValue;
				}
			}

			if (addNewPane)
			{
				this.FlushCombo(editRow, paneMappingColumn);
			}

			this.InvalidateWorkPanel();
		}

		private void FlushCombo(int index, DataGridComboBoxColumn column)
		{
			this.mDataGrid.CurrentCell = new System.Windows.Forms.DataGridCell(index, 0);
			this.ResetCaches();
			this.CreateCaches();
			this.AssignCaches();
			this.EnsureScrollBar();

			int oldIndex = column.ColumnComboBox.SelectedIndex;
			column.ColumnComboBox.Items.Clear();
			column.ColumnComboBox.Items.AddRange(this.panes);
			column.ColumnComboBox.SelectedItem = GetPane(oldIndex);
		}

		/// <summary>
		/// Invalidates the entire workspace.
		/// </summary>
		protected void InvalidateWorkPanel()
		{
			this.mDataGrid.Invalidate();
			this.Invalidate();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Visual Studio Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.mDataGrid = new DravoTec.Wizard.WizardDataGrid();
			System.Windows.Forms.Label separator1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mDataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// separator1
			// 
			separator1.BackColor = System.Drawing.SystemColors.ControlDark;
			separator1.Location = new System.Drawing.Point(4, 32);
			separator1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
			separator1.Name = "separator1";
			separator1.Size = new System.Drawing.Size(266, 1);
			separator1.TabIndex = 5;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(7, 9);
			this.label1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(114, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "&Assign Series to Panes:";
			// 
			// mDataGrid
			// 
			this.mDataGrid.AllowSorting = false;
			this.mDataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mDataGrid.CaptionVisible = false;
			this.mDataGrid.DataMember = "";
			this.mDataGrid.FlatMode = true;
			this.mDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.mDataGrid.Location = new System.Drawing.Point(7, 40);
			this.mDataGrid.Name = "m_dataGrid";
			this.mDataGrid.ScrollPosition = 0;
			this.mDataGrid.Size = new System.Drawing.Size(258, 253);
			this.mDataGrid.TabIndex = 6;
			// 
			// SeriesToPanesPage
			// 
			this.Controls.Add(this.mDataGrid);
			this.Controls.Add(separator1);
			this.Controls.Add(this.label1);
			this.Name = "SeriesToPanesPage";
			this.Size = new System.Drawing.Size(274, 310);
			((System.ComponentModel.ISupportInitialize)(this.mDataGrid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion
	}
}
