/*
 * An abstract wizard page that binds a grid of series rows to the chart being designed and lets
 * the user choose the X-axis field, rename series and reorder them. Init must run first, because
 * it stores the wizard and chart and attaches the scroll bar that later members read. LoadState
 * then rebuilds the grid from the subclass's DataSet and ColumnStructure, maps the wizard's
 * columns to chart fields and forces the legend on. Choosing an X-axis field, moving a row or
 * editing a name each rebuild the chart's field maps from the wizard's DataColumns, reassign the
 * data and repaint. When the page is hidden, the legend goes back to the visibility saved at load.
 */
namespace DravoTec.Wizard
{
	using System;
	using System.Drawing;
	using System.Data;
	using System.Collections;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Windows.Forms;

	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using DravoTec.Wizard.HelperControls;

    /// <summary>
    /// Subclasses supply the grid's DataSet, its column layout and the reset step; the base class
    /// owns binding, styling, field mapping and row reordering.
    /// </summary>
    [ToolboxItem(false)]
    public abstract class DataSourceSeriesBasePage : UserControl, IWizardPage
    {
        #region Constructor
        /// <summary>
        /// Both move buttons share one Click handler, which tells them apart by sender. Their
        /// EnabledChanged events keep the reorder label in step. The buttons and the label start
        /// disabled until a row count or row selection enables them.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_XAxisLabel = new System.Windows.Forms.Label();
            this.m_XAxisLabelValue = new System.Windows.Forms.Panel();
            this.m_reorderLabel = new System.Windows.Forms.Label();
            this.m_moveDown = new ButtonImage();
            this.m_moveUp = new ButtonImage();
            this.m_dataGrid = new WizardDataGrid();
            System.Windows.Forms.Label separator1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label seriesOptions = new System.Windows.Forms.Label();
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
            separator1.TabIndex = 1;
            // 
            // seriesOptions
            //
            seriesOptions.AutoSize = true;
            seriesOptions.BackColor = System.Drawing.Color.Transparent;
            seriesOptions.Location = new System.Drawing.Point(9, 7);
            seriesOptions.Name = "label1";
            seriesOptions.Size = new System.Drawing.Size(75, 13);
            seriesOptions.TabIndex = 0;
            seriesOptions.Text = "Series Options";
            // 
            // m_XAxisLabel
            //
            this.m_XAxisLabel.AutoSize = true;
            this.m_XAxisLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_XAxisLabel.Location = new System.Drawing.Point(13, 40);
   			this.m_XAxisLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.m_XAxisLabel.Name = "m_XAxisLabel";
            this.m_XAxisLabel.Size = new System.Drawing.Size(39, 13);
            this.m_XAxisLabel.TabIndex = 2;
            this.m_XAxisLabel.Text = "&X-Axis:";
            // 
            // m_XAxisLabelValue
            //
            this.m_XAxisLabelValue.BackColor = System.Drawing.Color.Transparent;
            this.m_XAxisLabelValue.Location = new System.Drawing.Point(93, 38);
            this.m_XAxisLabelValue.Name = "m_XAxisLabelValue";
            this.m_XAxisLabelValue.Size = new System.Drawing.Size(174, 21);
            this.m_XAxisLabelValue.TabIndex = 3;
            // 
            // m_reorderLabel
            //
            this.m_reorderLabel.AutoSize = true;
            this.m_reorderLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_reorderLabel.Enabled = false;
            this.m_reorderLabel.Location = new System.Drawing.Point(99, 287);
   			this.m_reorderLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.m_reorderLabel.Name = "m_reorderLabel";
            this.m_reorderLabel.Size = new System.Drawing.Size(77, 13);
            this.m_reorderLabel.TabIndex = 6;
            this.m_reorderLabel.Text = "&Reorder Series";
            // 
            // m_moveDown
            //
            this.m_moveDown.Enabled = false;
            this.m_moveDown.Location = new System.Drawing.Point(181, 288);
            this.m_moveDown.Name = "m_moveDown";
            this.m_moveDown.Size = new System.Drawing.Size(17, 13);
            this.m_moveDown.TabIndex = 9;
            this.m_moveDown.Text = "buttonImage1";
            this.m_moveDown.Click += new System.EventHandler(this.OnReOrderButtonClicked);
            this.m_moveDown.EnabledChanged += new System.EventHandler(this.OnButtonEnableChanged);
            // 
            // m_moveUp
            //
            this.m_moveUp.Enabled = false;
            this.m_moveUp.Location = new System.Drawing.Point(73, 288);
            this.m_moveUp.Name = "m_moveUp";
            this.m_moveUp.Size = new System.Drawing.Size(17, 13);
            this.m_moveUp.TabIndex = 8;
            this.m_moveUp.Text = "buttonImage1";
            this.m_moveUp.Click += new System.EventHandler(this.OnReOrderButtonClicked);
            this.m_moveUp.EnabledChanged += new System.EventHandler(this.OnButtonEnableChanged);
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
            this.m_dataGrid.Location = new System.Drawing.Point(9, 65);
            this.m_dataGrid.Name = "m_dataGrid";
            this.m_dataGrid.ScrollPosition = 0;
            this.m_dataGrid.Size = new System.Drawing.Size(258, 208);
            this.m_dataGrid.TabIndex = 4;
            this.m_dataGrid.CurrentCellChanged += new System.EventHandler(this.OnDataGridCellChanged);
            // 
            // DataSourceSeriesBasePage
            //
            this.Controls.Add(this.m_moveDown);
			this.Controls.Add(this.m_moveUp);
			this.Controls.Add(seriesOptions);
			this.Controls.Add(this.m_reorderLabel);
			this.Controls.Add(this.m_XAxisLabelValue);
			this.Controls.Add(separator1);
			this.Controls.Add(this.m_dataGrid);
			this.Controls.Add(this.m_XAxisLabel);
            this.Name = "DataSourceSeriesBasePage";
            this.Size = new System.Drawing.Size(274, 310);
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();			
		}

		#region Member Variables

		/// <summary>
		/// Set to true when PrepareXAxisCtrl puts a "None Selected" entry at index 0 of the combo;
		/// the combo handler then treats index 0 as no label column.
		/// </summary>
		private bool m_bHasNoneSelected;
        /// <summary>
        /// The control shown in the X-axis panel; its Tag holds an XAxisPanelObj for the chosen
        /// column, or null when no label column is chosen.
        /// </summary>
        private Control m_currentLabelCtrl;
        private const int m_dx = 6;
        private const int m_dy = 13;
        /// <summary>
        /// Table name used both to bind the grid and as the MappingName of its table style; the
        /// subclass DataSet must contain a table with this name.
        /// </summary>
        public const string DataSetName = "Fields";
        private System.Data.DataSet m_DataSet;
        /// <summary>
        /// Kept above zero while OnReOrderButtonClicked rebuilds rows, so OnDataGridCellChanged
        /// ignores the cell changes that rebuild causes.
        /// </summary>
        private int m_editCount;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_XAxisLabel;
        private System.Windows.Forms.Panel m_XAxisLabelValue;
        private DravoTec.WinForms.Chart m_chart;
        private System.Windows.Forms.Label m_reorderLabel;
        private WizardDataGrid m_dataGrid;
        private ButtonImage m_moveUp;
        private ButtonImage m_moveDown;
        /// <summary>
        /// Last current row seen; starting at -1 makes the first cell change always update the move
        /// buttons.
        /// </summary>
        private int m_nCurrIndex = -1;
        private int m_nFontHeight;
        private EmbeddedScrollBar m_scrollBar;
        private Wizard m_wizard;
        #endregion

        public DataSourceSeriesBasePage()
		{
			InitializeComponent();

			// Row height shared by the grid, its table style and MakeIntegralHeight.
			m_nFontHeight = Utils.LogicalToPhysical(31);

            // One image strip serves both buttons; up draws from frame 0 and down from frame 4,
            // each 17 pixels wide.
            Bitmap strip = new Bitmap(typeof(Wizard), "Res.ScrollStrip.png");

            m_moveUp.ImageStrip = strip;
            m_moveUp.ImageFirst = 0;
            m_moveUp.ImageWidth = 17;

            m_moveDown.ImageStrip = strip;
            m_moveDown.ImageFirst = 4;
            m_moveDown.ImageWidth = 17;

		}

		#endregion

		#region Properties
        /// <summary>
        /// This  flag to be turned on, makes the X-Axis dropdown dataFields as integers dataFields, 
        /// rather than actual chart labels.
        /// </summary>
        protected bool ForceXValues
        {
            get
            {
                // Read live from the preview on every access, so it follows the chart's current
                // state rather than a cached value.
                return ComponentPreview.ForceXValues(m_chart);
            }
        }
        protected Label XAxisLabel
        {
            get
            {
                return m_XAxisLabel;
            }
        }

        protected Wizard Wizard
        {
            get
            {
                return m_wizard;
            }
        }
		protected DravoTec.WinForms.Chart Chart
		{
			get { return m_chart;}
			set { m_chart = value;}
		}
		protected int AvailableWidth
        {
            get
            {
                // Subtracts the 13-pixel SelectedIndex column added in AddCustomDataTableStyle,
                // and the scroll bar when it shows. For example, a 258-wide grid gives 245, less
                // the scroll bar width. Needs Init to have attached m_scrollBar.
                int width = m_dataGrid.Width - 13;
                if (m_scrollBar.IsVisible)
                {
                    width -= m_scrollBar.Width;
                }
                return width;
            }
        }
		protected void ToggleReOrderUI(bool show)
		{
            m_moveUp.Visible = show;
            m_moveDown.Visible = show;
			m_reorderLabel.Visible = show;
		}
        private int RowCount
        {
            // Needs AssignGridDataSet to have run so that m_DataSet holds the "Fields" table.
            get { return m_DataSet.Tables[DataSetName].Rows.Count; }
        }
        #endregion

		#region Wizard Interface methods

        void IWizardPage.Init(Wizard wizard, PageInfo pageInfo)
        {
            // The explicit interface members only forward to protected virtual methods, which
            // subclasses override.
            IWizardPage_Init(wizard, pageInfo);
        }
        /// <summary>
        /// Method that is called only once when the wizard is initialized.
        /// It will be called even before the user sees the wizard.
        /// </summary>
        protected virtual void IWizardPage_Init(Wizard wizard, PageInfo pageInfo)
        {
            m_wizard = wizard;
            // Every later chart change on this page goes to the wizard's preview chart.
            m_chart = m_wizard.ComponentPreview.Chart;
            m_dataGrid.DrawShowSelected = true;
            m_dataGrid.MakeIntegralHeight(m_nFontHeight);
            pageInfo.NextEnabled = PageInfo.Next.Auto;

            // m_dx sets the scroll bar's offset; AvailableWidth later checks this bar's
            // visibility.
            m_scrollBar = EmbeddedScrollBar.AttachToDataGrid(m_dataGrid, this, m_dx);
        }

        bool IWizardPage.LoadState(object currentState, PageInfo pageInfo)
        {
            return IWizardPage_LoadState(currentState, pageInfo);
        }
        /// <summary>
        /// Load state initializes the currentState from the state saved in the wizard
        /// </summary>
        /// <param name="currentState">An object that holds the state of the current page</param>
        /// <returns>Return false if the current state is incomplete, 
        /// or prohibits calculation of NextPage, e.g. no data.</returns>
        protected virtual bool IWizardPage_LoadState(object currentState, PageInfo pageInfo)
        {
            // Returns false, leaving the grid untouched, when the wizard cannot supply column data
            // or is in cross-tab mode.
            IDataWizard data = m_wizard as IDataWizard;
            if (data == null || data.UsingCrossTab)
            {
                return false;
            }
            // Order matters: the old styles and binding are dropped, then the grid is rebound,
            // then the style is added. The style step calls DataGridAllowNewRecords, which reads
            // the grid's current binding.
            ClearDataSetAndGrid();
            AssignGridDataSet();
            AddCustomDataTableStyle();

            // Only down can be valid on load; up stays disabled as set in InitializeComponent.
            m_moveDown.Enabled = RowCount > 1;

            int valueCount = PrepareFieldMapCollection(data.DataColumns);
            AssignData(data, valueCount);

            // Saves the user's legend setting before forcing the legend on so series names show
            // while editing; OnVisibleChanged restores it.
            data.LeaveSeriesLegendOn = m_chart.LegendBox.Visible;
            m_chart.LegendBox.Visible = true;


            return true;
        }

        IWizardPage IWizardPage.Next(ref object nextState, PageInfo pageInfo)
        {
            return IWizardPage_Next(ref nextState, pageInfo);
        }
        /// <summary>
        /// This method is called right after Validate. It is self-explanatory.
        /// </summary>
        protected virtual IWizardPage IWizardPage_Next(ref object nextState, PageInfo pageInfo)
        {
            // Ends the page chain: no state and no following page.
            nextState = null;
            return null;
        }

        protected virtual bool IWizardPage_ValidateNext()
        {
            return true;
        }
        /// <summary>
        /// This method is called when the Back or Next button is pressed after user has supplied
        /// info to this page. Gather the user input info and validate that the required 
        /// information is given.
        /// </summary>
        /// <returns>Return flase if the wizard is not to move to the next page.
        /// Also, message box will be automatically shown with the ErrorString</returns>
        bool IWizardPage.ValidateNext()
        {
            return IWizardPage_ValidateNext();
        }

        #endregion

        protected virtual string XAxisTitle
        {
            get{return "X - Axis";}
        }

        /// <summary>
        /// Returning false makes the combo handler rebind the grid through AssignGridDataSet; an
        /// override returns true when it has already refreshed the grid itself.
        /// </summary>
        protected virtual bool UpdateColumnStructure()
        {
            return false;
        }

        /// <summary>This method works on the theory that we wish to have different colors
        /// for consecutively occurring series with same values.</summary>
        protected virtual bool UseEveryOtherColor
        {
            // Passed to SetEnabled on every SeriesEditableColumn while the table style is built.
            get { return false; }
        }

        /// <summary>This method runs after every change to the data grid content. It is supposed to update m_dataset
        /// with valid assignments to various FieldUsages and columnOnXAxis settings.
        /// </summary>
        protected virtual int PrepareFieldMapCollection(WizardColumnData.Collection columnColl)
        {
            // Rebuilds the chart's field list from scratch on each call. Every numeric column
            // except the label column becomes a Value field in collection order, and the label
            // field is appended last. Non-numeric columns other than the label column get no
            // field. Example: Date chosen, with Sales and Cost numeric, gives Sales Value, Cost
            // Value and Date Label, and returns 2.
            int valueCount = 0;
            DataSourceSettings dataSettings = m_chart.DataSourceSettings;
            dataSettings.Fields.Clear();
            FieldMap fieldMap = null;
            WizardColumnData labelColumn = null;
            if (XAxisLabelCtrl != null && XAxisLabelCtrl.Tag != null)
            {
                labelColumn = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;
                fieldMap = new FieldMap();
                fieldMap.Name = labelColumn.ColumnName;
                // ColumnOnXAxis marks the chosen column so PrepareXAxisCtrl can preselect it next
                // time; value columns are cleared to false below.
                labelColumn.ColumnOnXAxis = true;
                // A DateTime column always maps as Label; any other type maps as XValue when
                // ForceXValues is set and as Label otherwise.
                if (labelColumn.ColumnType.Equals(typeof(DateTime)))
                {
                    fieldMap.Usage = FieldUsage.Label;
                }
                else
                {
                    if (ForceXValues)
                    {
                        fieldMap.Usage = FieldUsage.XValue;
                    }
                    else
                    {
                        fieldMap.Usage = FieldUsage.Label;
                    }
                }
            }
            foreach (WizardColumnData columnData in columnColl)
            {
                if (!columnData.IsNumeric || columnData == labelColumn)
                {
                    continue;
                }
                FieldMap valueFieldMap = new FieldMap();
                valueFieldMap.Name = columnData.ColumnName;
                valueFieldMap.DisplayName = columnData.DisplayName;
                valueFieldMap.Usage = FieldUsage.Value;
                columnData.ColumnOnXAxis = false;
                valueCount++;
                dataSettings.Fields.Add(valueFieldMap);
            }
            if (fieldMap != null)
            {
                dataSettings.Fields.Add(fieldMap);
            }
            return valueCount;
        }

        protected virtual Control PrepareXAxisCtrl(EventHandler handler)
        {
            // Returns a fixed Label, a "None Selected" Label, a ComboBox, or null when there is no
            // data wizard, cross-tab mode, no columns, or none of the cases below applies.
            Control ctrl = null;
            IDataWizard data = m_wizard as IDataWizard;
            if (data == null || data.UsingCrossTab)
            {
                return null;
            }
            WizardColumnData.Collection columns = data.DataColumns;
            if (columns == null)
            {
                return null;
            }
            if (ForceXValues)
            {
                m_XAxisLabel.Text = "X-Axis Values:";
            }
            else
            {
                if (ChartHasAxis)
                {
                    m_XAxisLabel.Text = "X-Axis Labels:";
                }
                else
                {
                    m_XAxisLabel.Text = "Labels:";
                }
            }
            // With exactly one date or one string column, the first string or DateTime column in
            // collection order becomes the fixed label column.
            if (columns.Dates == 1 || columns.Strings == 1)
            {
                //add a label control as there is no possibility of any other choice
                // for 'Labels'
                Label label = new Label();
                label.Location = new Point(0, 2);
                foreach (WizardColumnData column in columns)
                {
                    if (column.ColumnType == typeof(string) || column.ColumnType == typeof(DateTime))
                    {
                        label.Text = column.ColumnName;
                        label.Tag = new XAxisPanelObj(column);
                        break;
                    }
                }
                ctrl = label;
            }
            else if (!ForceXValues && (columns.Integrals == 0 || (columns.Integrals == 1 && columns.NumericNonIntegrals == 0)))
            {
                Label label = new Label();
                label.Text = "None Selected";
                label.Location = new Point(0, 2);
                return label;
            }
            else if (columns.Numerics > 1)
            {
                // True when the chart's random-data style includes the StockCurve flag; in that
                // case, as when ForceXValues is set, no "None Selected" entry is offered.
                bool bRandom = ((m_chart.RandomData.Style & RandomDataStyles.StockCurve) == RandomDataStyles.StockCurve);
                ComboBox comboBox = new ComboBox();
                bool bSelected = false;
                HasNoneSelected = false;
                if (!ForceXValues && !bRandom)
                {
                    comboBox.Items.Add("None Selected");
                    HasNoneSelected = true;
                }
                // Offers integral columns, or every numeric column when ForceXValues is set. If
                // several columns have ColumnOnXAxis set, the last one offered stays selected.
                foreach (WizardColumnData column in columns)
                {
                    if (column.IsIntegral || (ForceXValues && column.IsNumeric))
                    {
                        comboBox.Items.Add(new XAxisPanelObj(column));
                        if (column.ColumnOnXAxis)
                        {
                            int index = comboBox.Items.Count - 1;
                            comboBox.SelectedIndex = index;
                            comboBox.Tag = comboBox.Items[index];
                            bSelected = true;
                        }
                    }
                }
                // Index 0 always exists here. The Tag is set only when index 0 is a real column;
                // with a "None Selected" entry it stays null, meaning no label column.
                if (!bSelected)
                {
                    comboBox.SelectedIndex = 0;
                    if (ForceXValues || bRandom)
                    {
                        comboBox.Tag = comboBox.Items[0];
                    }
                }
                ctrl = comboBox;
                ctrl.Dock = DockStyle.Fill;
                // Attached after the initial selection, so setting SelectedIndex above does not
                // run the handler.
                comboBox.SelectedIndexChanged += handler;
            }
            return ctrl;
        }

        protected void comboXAxisLabels_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboXAxisLabelValue = (ComboBox)sender;
            // Index 0 is a real column unless a "None Selected" entry was added.
            if (comboXAxisLabelValue.SelectedIndex > 0)
            {
                comboXAxisLabelValue.Tag = comboXAxisLabelValue.Items[comboXAxisLabelValue.SelectedIndex];
            }
            else if(HasNoneSelected)
            {
                comboXAxisLabelValue.Tag = null;
            }
            else
            {
                comboXAxisLabelValue.Tag = comboXAxisLabelValue.Items[comboXAxisLabelValue.SelectedIndex];
            }
            // Field maps are rebuilt before the grid is rebound, because both read the columns'
            // ColumnOnXAxis flags.
            UpdateFieldMapCollection();
            if (!UpdateColumnStructure())
            {
                AssignGridDataSet();
            }

            // The move buttons are reset as for the first row; the grid's AllowNew setting is
            // turned off again on the current binding.
            m_moveDown.Enabled = RowCount > 1;
            m_moveUp.Enabled = false;
            DataGridAllowNewRecords(false);
            InvalidateWorkPanel();
        }

        /// <summary>
        /// Grid rows list series without the label column, but dataColumns holds it, so row indexes
        /// are shifted past the label's position. Example: [A, L, B, C] with L the label gives rows
        /// A, B, C. Moving row 2 up removes B and reinserts it at 3, giving [A, L, C, B].
        /// </summary>
        protected virtual void ReOrderSeries(WizardColumnData.Collection dataColumns, int nRowIndex, bool bUp)
        {
            int labelIndex = -1;
            WizardColumnData labelColumn = null;
            //store the current label column data object
            if (XAxisLabelCtrl != null)
            {
                if (XAxisLabelCtrl.Tag != null)
                {
                    labelColumn = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;
                }
            }
            if (labelColumn != null)
            {
                labelIndex = dataColumns.FindColumn(labelColumn);
            }
            // Up takes the column just above the current row out and reinserts it after the
            // current one. Example: [A, L, B, C] moving row 1 up removes A and, since index 1 is
            // the label's, inserts at 2: [L, B, A, C].
            if (bUp)
            {
                if (labelIndex > -1 && (nRowIndex - 1) >= labelIndex)
                {
                    ++nRowIndex;
                }
                WizardColumnData col = dataColumns[(nRowIndex - 1)];
                dataColumns.List.Remove(col);
                if (labelIndex > -1 && nRowIndex == labelIndex)
                {
                    ++nRowIndex;
                }
                dataColumns.List.Insert(nRowIndex, col);
            }
            else
            {
                // Down takes the current row's column out and reinserts it one place lower.
                // Example: [A, L, B, C] moving row 0 down removes A and steps past L, inserting at
                // 2: [L, B, A, C].
                if (labelIndex > -1 && nRowIndex >= labelIndex)
                {
                    ++nRowIndex;
                }
                WizardColumnData column = dataColumns[nRowIndex];
                dataColumns.List.Remove(column);
                if (labelIndex > -1 && (nRowIndex + 1) == labelIndex)
                {
                    ++nRowIndex;
                }
                dataColumns.List.Insert(nRowIndex + 1, column);
            }
        }
		protected override void OnPaint(PaintEventArgs e)
		{
			Brush backgroundBrush = DravoTec.Designer.ShadowedForm.CreateBackgroundBrush(this.ClientRectangle);
			// The brush is disposed in finally even if filling throws.
			try
			{
				e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
			}
			finally
			{
				if(backgroundBrush != null)
				{
					backgroundBrush.Dispose();
				}
			}
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (!Visible)
            {
                // Restores the legend visibility that LoadState saved before forcing the legend
                // on.
                m_chart.LegendBox.Visible = ((IDataWizard)m_wizard).LeaveSeriesLegendOn;
            }
            base.OnVisibleChanged(e);
        }
        protected bool HasNoneSelected
        {
            get{return m_bHasNoneSelected;}
            set{ m_bHasNoneSelected = value;}
        }
        protected Control XAxisLabelCtrl
        {
            get
            {
                return m_currentLabelCtrl;
            }
            set
            {
                // Takes the previous control out of the panel without disposing it. Adding is
                // skipped when the control is already there, and null leaves the panel empty.
                if (this.m_currentLabelCtrl != null && m_XAxisLabelValue.Controls.IndexOf(m_currentLabelCtrl) != -1)
                    m_XAxisLabelValue.Controls.Remove(m_currentLabelCtrl);
                this.m_currentLabelCtrl = value;
                if (m_currentLabelCtrl != null && m_XAxisLabelValue.Controls.IndexOf(m_currentLabelCtrl) == -1)
                    m_XAxisLabelValue.Controls.Add(m_currentLabelCtrl);
            }
        }
        protected DataSet DataGridDataSet
        {
            get 
            {
                return m_DataSet;
            }
        }

        protected bool ChartHasAxis
        {
            get
            {
                IGalleryType galleryAttributes = m_chart.GalleryAttributes as IGalleryType;
                // Looks up the property flags of the chart's current gallery and tests the
                // DesignerMaterial bit. PrepareXAxisCtrl uses the result to choose between "X-Axis
                // Labels:" and "Labels:".
                return ((galleryAttributes.GetProperties((int)m_chart.Gallery) & GalleryProp.Axis) != (GalleryProp) 0);
            }
        }

        /// <summary>Abstract method to organize the data from your chart data source into a DataSet</summary>
        protected abstract DataSet DataSet { get; }

        /// <summary>Abstract method to define your chart data source table columns</summary>
        protected abstract ColumnStructure[] ColumnStructure { get; }

        /// <summary>Abstract method to clear any fields that need clearing</summary>
        protected abstract void ResetColumnStructure();

		protected void AssignGridDataSet()
		{
			// Reads the abstract DataSet on every call, so the grid binds to whatever the subclass
			// returns at that moment.
			m_DataSet = this.DataSet;
			m_dataGrid.SetDataBinding(m_DataSet, DataSetName);
		}

		protected void AddCustomDataTableStyle()
        {
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = DataSetName;

            // Setup a custom look for the data grid
			ColumnStructure[] columnStructure = this.ColumnStructure;

			int columnNum = 0;
			// A 13-pixel read-only first column bound to "SelectedIndex"; AvailableWidth subtracts
			// the same 13 pixels.
			DataGridSelectedIndexColumn selectedCol = new DataGridSelectedIndexColumn();
			selectedCol.MappingName = "SelectedIndex";
			selectedCol.HeaderText = string.Empty;
			selectedCol.Width = 13;
            selectedCol.ReadOnly = true;
			selectedCol.ColumnNum = columnNum++;
			tableStyle.GridColumnStyles.Add(selectedCol);

            // Add columns
			for(int column = 0; column < columnStructure.Length; ++column)
            {
                ColumnStructure columnStruct = columnStructure[column];

	            // columnNum is advanced even when the factory returns null, so a skipped structure
	            // still uses up a column number.
	            DataGridTextBoxColumnBase gridCol = DataGridTextBoxColumnBase.CreateColumn(columnStruct, columnNum++, m_chart.Commands, ForceXValues);
				if(gridCol == null)
				{
					continue;
				}

				if(gridCol is SeriesColumn)
				{
					((SeriesColumn)gridCol).SetSeriesAttributes(m_chart.Series);
				}

				// Label columns get no value-changed handler. Other columns use the structure's
				// own handler if it has one, and OnDataGridValueChanged otherwise.
				if(!(gridCol is DataGridLabelColumn))
				{
	                if (columnStruct.DataGridValueChanged != null)
	                {
	                    gridCol.DataGridValueChanged += columnStruct.DataGridValueChanged;
	                }
	                else
	                {
	                    gridCol.DataGridValueChanged += new DataGridValueChangedEventHandler(OnDataGridValueChanged);
	                }

					if(gridCol is SeriesEditableColumn)
					{
						SeriesEditableColumn seriesColorCol = gridCol as SeriesEditableColumn;
	                    seriesColorCol.SetSeriesAttributes(m_chart.Series);
	                    seriesColorCol.SetEnabled(UseEveryOtherColor);
					}
				}

				tableStyle.GridColumnStyles.Add(gridCol);
			}

			// Add the custom look
            m_dataGrid.PreferredRowHeight= tableStyle.PreferredRowHeight = m_nFontHeight;
            tableStyle.RowHeadersVisible = false;
            tableStyle.HeaderBackColor = SystemColors.Control;
            tableStyle.HeaderForeColor = SystemColors.WindowText;
			tableStyle.AllowSorting = false;
			tableStyle.GridLineColor = System.Drawing.SystemColors.InactiveBorder;
			tableStyle.GridLineStyle = DataGridLineStyle.None;
			tableStyle.AlternatingBackColor = Utils.HighLightBackgroundColor;
			
			m_dataGrid.TableStyles.Add(tableStyle);
			// Called last because it needs the grid already bound; it hides the grid's new-record
			// row.
			DataGridAllowNewRecords(false);
		}

        protected void ClearDataSetAndGrid()
        {
            // The subclass reset runs before the styles and data source are dropped; LoadState
            // then rebinds.
            ResetColumnStructure();
            m_dataGrid.TableStyles.Clear();
			m_dataGrid.DataSource = null;
        }

		protected void DataGridAllowNewRecords(bool allow)
        {
            // The grid is bound to a DataSet table, so the currency manager's list is that table's
            // DataView. Setting AllowNew on it shows or hides the append row.
            CurrencyManager currencyManager = (CurrencyManager)m_dataGrid.BindingContext[m_dataGrid.DataSource, m_dataGrid.DataMember];
            DataView view = (DataView) currencyManager.List;
            view.AllowNew = allow;
		}

		private void OnDataGridCellChanged(object sender, EventArgs e)
		{
            // Only a change of row updates the buttons; moving between columns within a row does
            // nothing. Up is enabled except on row 0, and down except on the last row.
            if (m_editCount <= 0)
            {
                if (m_dataGrid.CurrentRowIndex != m_nCurrIndex)
                {
                    CurrencyManager currencyManager = (CurrencyManager)m_dataGrid.BindingContext[m_dataGrid.DataSource, m_dataGrid.DataMember];
                    m_nCurrIndex = m_dataGrid.CurrentRowIndex;
                    m_moveUp.Enabled = m_nCurrIndex != 0;
                    m_moveDown.Enabled = m_nCurrIndex < (currencyManager.Count - 1);
                }
            }
		}

        private void OnReOrderButtonClicked(object sender, EventArgs e)
        {
            // The enabled states set in OnDataGridCellChanged ensure up is never clicked on row 0
            // and down never on the last row.
            bool bUp = sender == m_moveUp;
            
            m_nCurrIndex = m_dataGrid.CurrentRowIndex;

            // The edit count and the grid's BeginInit keep cell-change events and redraws from
            // acting on the table while rows are removed and re-added.
            ++m_editCount;
            ((ISupportInitialize)this.m_dataGrid).BeginInit();

            // Rows are moved by removing the swapped pair and every row after it, then re-adding
            // them in the new order. Example: rows r0 to r3 with r2 current and moving up become
            // [r0], then [r0, r2, r1, r3].
            DataTable table = m_DataSet.Tables[DataSetName];
            int count = (table.Rows.Count - m_nCurrIndex);
            if (bUp)
            {
                ++count;
            }
            // Capacity covers the rows from the current one to the end, plus the row above when
            // moving up.
            ArrayList list = new ArrayList(count);

            {
                int currRow = m_nCurrIndex;
                int nCount = table.Rows.Count; //this is modified temporarily below
                if (bUp)
                {
                    list.Add(table.Rows[m_nCurrIndex].ItemArray);
                    list.Add(table.Rows[m_nCurrIndex - 1].ItemArray);
                    --currRow;
                    table.Rows.RemoveAt(currRow);
                    table.Rows.RemoveAt(currRow);
                    nCount = table.Rows.Count;//1 less than the original rows.count now
                    for (int row = currRow; row < nCount; row++)
                    {
                        list.Add(table.Rows[currRow].ItemArray);
                        table.Rows.RemoveAt(currRow);
                    }
                }
                else
                {
                    // Down stores the lower row first, so re-adding places it above the current
                    // row. Example: r1 current in r0 to r3 gives [r0, r2, r1, r3].
                    list.Add(table.Rows[m_nCurrIndex + 1].ItemArray);
                    list.Add(table.Rows[m_nCurrIndex].ItemArray);

                    table.Rows.RemoveAt(currRow);
                    table.Rows.RemoveAt(currRow);
                    nCount = table.Rows.Count;//1 less than the original rows.count now
                    for (int row = currRow; row < nCount; row++)
                    {
                        list.Add(table.Rows[currRow].ItemArray);
                        table.Rows.RemoveAt(currRow);
                    }
                }
            }
            IDataWizard dataWizard = m_wizard;
            foreach (object[] aRow in list)
            {
                table.Rows.Add(aRow);
            }

            DataGridCell currentCell = m_dataGrid.CurrentCell;
            // A current cell beyond column 1 is moved to column 0 of the same row before the rows
            // and series are reordered.
            if (currentCell.ColumnNumber > 1)
            {
                m_dataGrid.CurrentCell = new DataGridCell(m_nCurrIndex, 0);
            }
            // Receives the row index from before the move, which ReOrderSeries expects.
            ReOrderSeries(dataWizard.DataColumns, m_nCurrIndex, bUp);

            // The selection follows the moved row, and the buttons are recomputed for its new
            // position.
            m_nCurrIndex += bUp ? -1 : +1;
            
            m_dataGrid.CurrentRowIndex = m_nCurrIndex;
            m_moveUp.Enabled = m_nCurrIndex != 0;
            m_moveDown.Enabled = m_nCurrIndex < (table.Rows.Count - 1);

            ((ISupportInitialize)this.m_dataGrid).EndInit();
            --m_editCount;

            // The chart's field order is rebuilt from the reordered DataColumns so the preview's
            // series match the grid.
            UpdateFieldMapCollection();
            InvalidateWorkPanel();
        }


		protected void UpdateFieldMapCollection()
		{
			IDataWizard data = m_wizard as IDataWizard;
			if(data == null)
			{
				return;
			}
            // Shared refresh path for the combo handler and reordering: rebuild the field maps,
            // then push the data to the chart.
            int valueCount = PrepareFieldMapCollection(data.DataColumns);
            AssignData(data, valueCount);
		}

        protected void AssignData(IDataWizard dataWizard, int valueCount)
		{
			// When valueCount is 0, the random-data series count is left as it was. The scale is
			// recalculated and the chart redrawn at once in every case.
			m_chart.DataSource = dataWizard.DesignTimeDataTable;

            if (valueCount > 0)
			{
				if(m_chart.RandomData.Series != valueCount)
				{
					m_chart.RandomData.Series = valueCount;
				}
			}

			m_chart.RecalculateScale();
			m_chart.UpdateSizeNow();
		}

		protected void InvalidateWorkPanel()
		{
			m_dataGrid.Invalidate();
			this.Invalidate();
        }
        #region Handle DataGrid ValueChanged
        private void OnDataGridValueChanged(object sender, DataGridValueChangedEventArgs args)
        {
            // Only edits from an EditableTextColumn rename a series; other columns only trigger
            // the repaint below.
            if (sender is EditableTextColumn)
            {
                IDataWizard dataWizard = m_wizard;
                if (dataWizard != null)
                {
                    WizardColumnData.Collection columnColl = dataWizard.DataColumns;
                    WizardColumnData columnData = null;
                    if (XAxisLabelCtrl != null)
                    {
                        if (XAxisLabelCtrl.Tag != null)
                        {
                            columnData = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;
                        }
                    }
                    // Grid row n is the nth numeric column after skipping the label column.
                    // Example: [Date (label), Sales, Cost] maps row 1 to Cost.
                    int index = 0;
                    foreach (WizardColumnData column in columnColl)
                    {
                        if (column == columnData)
                        {
                            continue;
                        }
                        if (column.IsNumeric)
                        {
                            if (args.Row == index)
                            {
                                column.DisplayName = args.NewValue.ToString();
                                break;
                            }
                            index++;
                        }
                    }
                    // The field maps are rebuilt so the new DisplayName reaches the chart's
                    // FieldMap.
                    int valueCount = PrepareFieldMapCollection(columnColl);
                    AssignData(dataWizard, valueCount);
                }
            }
            InvalidateWorkPanel();
        }
        #endregion

        private void OnButtonEnableChanged(object sender, EventArgs e)
        {
            // The reorder label looks enabled whenever either move button is.
            m_reorderLabel.Enabled = m_moveDown.Enabled || m_moveUp.Enabled;
		}
        #region Cleanup any resources being used.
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
        #endregion
	}
}
