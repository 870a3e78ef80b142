/*
 * Lists each chart series in a two-column grid and lets the user move it between the primary and
 * secondary Y axis. Every choice is written straight to the preview chart. Init takes the chart,
 * builds a DataSet with one row per series, sizes the grid to whole rows and attaches a scroll
 * bar. LoadState binds the grid and builds column styles, whose widths depend on whether that
 * scroll bar is visible. A combo edit reaches OnDataGridYAxisChanged, which applies the chosen
 * axis to the series at the edited row. Next gathers the axes in use into a cursor for the
 * "TwoYAxes" path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace DravoTec.Wizard {
    #region SeriesToYAxisPage

    [ToolboxItem(false)]
    public sealed class SeriesToYAxisPage : UserControl, IWizardPage {
        /// <summary>
        /// Passed to AttachToDataGrid as the number of rows shown before scrolling.
        /// </summary>
        private const int maxVisibleFields = 7;
        /// <summary>
        /// Used as the table name, the binding member and the table style's MappingName. The
        /// DataGrid applies a style only when its MappingName matches the bound table, so all three
        /// must stay equal.
        /// </summary>
        private const string FieldsMappingName = "Fields";

        private System.ComponentModel.Container components = null;
        private DravoTec.WinForms.Chart m_chart;
        private Wizard m_wizard;
        private System.Windows.Forms.Label m_fieldsLabel;
        private System.Windows.Forms.Label label1;
        private System.Data.DataSet m_fieldsDataSet;
        private WizardDataGrid m_dataGrid;
        private EmbeddedScrollBar m_scroller;
        /// <summary>
        /// Used both for MakeIntegralHeight and for the style's PreferredRowHeight, so the grid
        /// height stays an exact multiple of the rows it draws.
        /// </summary>
        private int m_rowHeight;

        public SeriesToYAxisPage() {
            InitializeComponent();
            // Converts the logical row height to physical pixels.
            m_rowHeight = Utils.LogicalToPhysical(31);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.m_fieldsLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_dataGrid = new WizardDataGrid();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGrid)).BeginInit();
            this.SuspendLayout();

            this.m_fieldsLabel.AutoSize = true;
            this.m_fieldsLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_fieldsLabel.Location = new System.Drawing.Point(7, 9);
            this.m_fieldsLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
            this.m_fieldsLabel.Name = "label1";
            this.m_fieldsLabel.Size = new System.Drawing.Size(124, 14);
            this.m_fieldsLabel.TabIndex = 0;
            this.m_fieldsLabel.Text = "&Assign Series to Y Axis:";

            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Location = new System.Drawing.Point(4, 32);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.label1.Name = "separator1";
            this.label1.Size = new System.Drawing.Size(266, 1);
            this.label1.TabIndex = 2;

            this.m_dataGrid.AllowSorting = false;
            this.m_dataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_dataGrid.CaptionVisible = false;
            this.m_dataGrid.DataMember = "";
            this.m_dataGrid.FlatMode = true;
            this.m_dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.m_dataGrid.Location = new System.Drawing.Point(7, 40);
            this.m_dataGrid.Name = "m_dataGrid";
            this.m_dataGrid.ScrollPosition = 0;
            this.m_dataGrid.Size = new System.Drawing.Size(258, 253);
            this.m_dataGrid.TabIndex = 3;

            this.Controls.Add(this.m_dataGrid);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_fieldsLabel);
            this.Name = "SeriesYAxisPage";
            this.Size = new System.Drawing.Size(274, 310);

            ((System.ComponentModel.ISupportInitialize)(this.m_dataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void OnPaint(PaintEventArgs e) {
            System.Drawing.Brush brush = Designer.ShadowedForm.CreateBackgroundBrush(this.ClientRectangle);
            try {
                e.Graphics.FillRectangle(brush, e.ClipRectangle);
            } finally {
                if (brush != null) {
                    ((IDisposable)brush).Dispose();
                }
            }
        }

        #region IWizardPage Implementation

        void IWizardPage.Init(Wizard owner, PageInfo info) {
            this.m_wizard = owner;
            this.m_chart = this.m_wizard.ComponentPreview.Chart;

            BuildDataSet();

            // The grid is first resized to whole rows, and the scroll bar is then attached to that
            // size.
            this.m_dataGrid.MakeIntegralHeight(m_rowHeight);

            this.SuspendLayout();
            m_scroller = EmbeddedScrollBar.AttachToDataGrid(m_dataGrid, this, maxVisibleFields);
            this.ResumeLayout();
        }

        bool IWizardPage.LoadState(object componentState, PageInfo info) {
            this.SuspendLayout();
            // Binding must come first because LoadTableStyle ends in SetNewRowCapable, which looks
            // up the CurrencyManager for the grid's DataSource and DataMember.
            BindDataSet();            
            LoadTableStyle();
            this.ResumeLayout();
            
            return true;
        }

        bool IWizardPage.ValidateNext() { return true; }

        IWizardPage IWizardPage.Next(ref object componentState, PageInfo info) {
            bool isSecondaryYAxisVisible = false;
            // The scan stops at the first series mapped to the secondary axis, since one such
            // series is enough.
            foreach (DravoTec.WinForms.SeriesAttributes series in m_chart.Series) {
                if (series.AxisY == m_chart.AxisY2) {
                    isSecondaryYAxisVisible = true;
                    break;
                }
            }

            // The primary axis is always listed; the secondary one is added only when some series
            // uses it. For example, three series all on the primary axis give a one-entry list.
            ArrayList pageList = null;

            if (isSecondaryYAxisVisible) {
                pageList = new ArrayList(2);
                pageList.Add(m_chart.AxisY);
                pageList.Add(m_chart.AxisY2);
            } else {
                pageList = new ArrayList(1);
                pageList.Add(m_chart.AxisY);
            }

            // The cursor starts at index 0, the primary axis. No page object is returned; the next
            // step is given by componentState and info.NextPath.
            componentState = new PageListCursor(pageList, 0);
            info.NextPath = "TwoYAxes";
            return null;
        }

        #endregion IWizardPage Implementation

        private void BuildDataSet() {
            this.m_fieldsDataSet = new DataSet("FieldsDataSet");

            DataTable table = new DataTable(FieldsMappingName);
            DataColumn seriesColumn = new DataColumn("SeriesColumn");
            DataColumn axisColumn = new DataColumn("PrimarySecondary");
            table.Columns.Add(seriesColumn);
            table.Columns.Add(axisColumn);
            this.m_fieldsDataSet.Tables.Add(table);

            int seriesCount = 0;
            // Rows are added in the same order as m_chart.Series, which lets
            // OnDataGridYAxisChanged use the grid row number as the series index.
            foreach (DravoTec.WinForms.SeriesAttributes sa in m_chart.Series) {
                DataRow row = table.NewRow();
                string seriesText = sa.ToString();
                if (!String.IsNullOrEmpty(seriesText)) {
                    row["SeriesColumn"] = sa.ToString();
                }
                else {
                    // A series with null or empty text gets a one-based name; for example, the
                    // third series becomes "Series 3".
                    row["SeriesColumn"] = String.Format("Series {0}", seriesCount + 1);
                }
                if (sa.AxisY == m_chart.AxisY2) {
                    // These texts must equal the combo column's ComboBoxStrings, so the combo can
                    // show the stored value.
                    row["PrimarySecondary"] = "Secondary Y Axis";
                }
                else {
                    row["PrimarySecondary"] = "Primary Y Axis";
                }

                table.Rows.Add(row);
                seriesCount++;
            }
        }

        private void BindDataSet() {
            m_dataGrid.SetDataBinding(this.m_fieldsDataSet, FieldsMappingName);
        }

        private void LoadTableStyle() {
            // When the scroll bar is hidden, the whole grid width is split: 258 / 2 gives 129
            // pixels per column. Integer division drops an odd pixel.
            int scrollBarWidth = m_scroller.IsVisible ? m_scroller.Width : 0;
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = FieldsMappingName;

            int usableWidth = m_dataGrid.Width - scrollBarWidth;
            
            SeriesColumn columnStyle1 = (SeriesColumn)DataGridTextBoxColumnBase.CreateColumnObject(
                new ColumnStructure {
                    MappingName = "SeriesColumn",
                    HeaderText = "Series",
                    Width = usableWidth / 2,
                    ControlType = typeof(SeriesColumn) },
                0
            );

            columnStyle1.SetSeriesAttributes(m_chart.Series);

            tableStyle.GridColumnStyles.Add(columnStyle1);

            DataGridTextBoxColumnBase columnStyle2 = DataGridTextBoxColumnBase.CreateColumnObject(
                new ColumnStructure {
                    MappingName = "PrimarySecondary",
                    HeaderText = "Assign to...",
                    Width = usableWidth / 2,
                    ControlType = typeof(DataGridComboBoxColumn),
                    ComboBoxStrings = new string[] { "Primary Y Axis", "Secondary Y Axis" } },
                1
            );
            // Each call builds new column objects, so the handler is attached once per column
            // instance.
            columnStyle2.DataGridValueChanged += 
                new DataGridValueChangedEventHandler(this.OnDataGridYAxisChanged);
            tableStyle.GridColumnStyles.Add(columnStyle2);
            tableStyle.PreferredRowHeight = m_rowHeight;
            tableStyle.RowHeadersVisible = false;
            tableStyle.HeaderBackColor = SystemColors.Control;
            tableStyle.HeaderForeColor = SystemColors.WindowText;

            tableStyle.AllowSorting = false;
            tableStyle.GridLineStyle = DataGridLineStyle.None;
            tableStyle.GridLineColor = SystemColors.InactiveBorder;

            // The collection is cleared first because a DataGrid rejects two table styles with the
            // same mapping name.
            m_dataGrid.TableStyles.Clear();
            m_dataGrid.TableStyles.Add(tableStyle);
            // Hiding the new-row line stops users from adding rows that have no series behind
            // them.
            SetNewRowCapable(false);
        }

        private void UnloadState() {
            // The styles and data source are detached so the grid can be rebound to a newly built
            // DataSet.
            m_dataGrid.TableStyles.Clear();
            m_dataGrid.DataSource = null;
        }

        // This configures the Datagrid's BindingContext according to
        // whether the datagrid is in new row mode or not.
        private void SetNewRowCapable(bool newRow) {
            // A table bound through a DataSet is presented as a DataView, which is where AllowNew
            // is controlled.
            CurrencyManager manager = 
                (CurrencyManager) m_dataGrid.BindingContext[
                    m_dataGrid.DataSource,
                    m_dataGrid.DataMember
                ];

            ((DataView)manager.List).AllowNew = newRow;
        }

        private void OnDataGridYAxisChanged(object sender, DataGridValueChangedEventArgs args) {
            DataGridComboBoxColumn combo = (DataGridComboBoxColumn) sender;

            // Index 0 and index 1 follow the order of ComboBoxStrings: primary, then secondary.
            // Sorting is turned off on both the grid and the style, so args.Row still matches the
            // series index.
            switch (combo.ColumnComboBox.SelectedIndex) {
                case 1:
                    m_chart.Series[args.Row].AxisY = m_chart.AxisY2;
                    break;
                case 0:
                    m_chart.Series[args.Row].AxisY = m_chart.AxisY;
                    break;
                case 2:
                    m_chart.RandomData.Series++;
                    combo.ColumnComboBox.SelectedItem = args.OldValue;
                    m_dataGrid.CurrentCell = new System.Windows.Forms.DataGridCell(args.Row, 0);

                    UnloadState();                    
                    BuildDataSet();

                    BindDataSet();
                    LoadTableStyle();
                    break;
                default:
                    break;
            }
        }
    }

    #endregion // SeriesToYAxisPage
}
