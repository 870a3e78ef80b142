/*
 * Mirrors the chart's ConditionalAttributes collection into a freshly built DataSet with one row
 * per attribute, in collection order, and binds it to the grid. The grid's current row index is
 * then used directly as the index into that collection. Selecting a row loads that attribute's
 * label, range and colour into the editor controls. Edits in those controls write straight back to
 * the attribute. Label edits rebuild the grid so the new text shows, and from/to edits are kept
 * numeric and trigger Recalculate. Init must run before LoadState, because LoadState relies on the
 * chart and scroll bar that Init sets.
 */
namespace DravoTec.Designer.Maps
{
    using DravoTec.Designer;
    using DravoTec.Designer.Maps;
    using DravoTec.WinForms;
    using DravoTec.WinForms.Maps;
    using DravoTec.Wizard;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    [ToolboxItem(false)]
    public class ConditionalAttributesPage : UserControl, IWizardPage
    {
        private const string FieldsTableName = "Fields";
        private const int GridMargin = 7;
        private const int SelectedColumnWidth = 13;
        private Chart chart;
        private Wizard wizard;
        private Map map;
        private DataSet dataSet;
        private EmbeddedScrollBar scrollBar;
        /// <summary>
        /// Physical row height, computed once in the constructor from 20 and used for both the
        /// grid's integral height and the table style's PreferredRowHeight.
        /// </summary>
        private int rowHeight;
        private PageInfo pageInfo;
        /// <summary>
        /// Last text typed into each range box that parsed as a double. Only the text-changed
        /// handlers update these, not LoadCurrentItem.
        /// </summary>
        private string fromText;
        private string toText;
        private WizardDataGrid dataGrid;
        private TextBox txtLabel;
        private Button btnAddNew;
        private ColorPicker colorPicker;
        private TextBox txtTo;
        private TextBox txtFrom;

        public ConditionalAttributesPage()
        {
            this.InitializeComponent();
            this.rowHeight = Utils.LogicalToPhysical(20);
        }

        void IWizardPage.Init(Wizard wizard, PageInfo pageInfo)
        {
            this.wizard = wizard;
            this.pageInfo = pageInfo;
            // The chart comes from the wizard's preview, so edits to its ConditionalAttributes
            // change the preview directly.
            this.chart = this.wizard.ComponentPreview.Chart;
            this.colorPicker.InitInfo(this.chart);
            this.map = (Map) this.chart.Extensions.Find(typeof(Map));
            this.dataGrid.DrawShowSelected = true;
            this.dataGrid.MakeIntegralHeight(this.rowHeight);
            this.scrollBar = EmbeddedScrollBar.AttachToDataGrid(this.dataGrid, this, 7);
            // Mono's DataGrid takes a current cell only once it has its window, and LoadState
            // sets one before the wizard puts the page on its form.
            IntPtr gridWindow = this.dataGrid.Handle;
            this.pageInfo.NextEnabled = PageInfo.Next.Forward;
            this.pageInfo.AcceptEnabled = true;
        }

        /// <summary>
        /// Rebuilds the grid from scratch, selects the first row and loads it into the editors.
        /// CreateTableStyle must follow BindGrid, because its SetAllowNew call needs the binding's
        /// CurrencyManager.
        /// </summary>
        bool IWizardPage.LoadState(object contextInfo, PageInfo pageInfo)
        {
            base.SuspendLayout();
            this.ClearGrid();
            this.CreateDataSet();
            this.BindGrid();
            this.CreateTableStyle();
            // (an empty list has no current row: .NET's grid ignores the row and reports -1, Mono's throws)
            if (this.chart.ConditionalAttributes.Count > 0)
            {
                this.dataGrid.CurrentRowIndex = 0;
                this.LoadCurrentItem();
            }
            base.ResumeLayout();
            return true;
        }

        /// <summary>
        /// Returns no further page.
        /// </summary>
        IWizardPage IWizardPage.Next(ref object contextInfo, PageInfo pageInfo)
        {
            return null;
        }

        bool IWizardPage.ValidateNext()
        {
            return true;
        }

        /// <summary>
        /// The brush is sized to the whole client rectangle, so a partial clip still gets the
        /// matching part of the background. The using block disposes it after each paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush brush = ShadowedForm.CreateBackgroundBrush(base.ClientRectangle))
            {
                e.Graphics.FillRectangle(brush, e.ClipRectangle);
            }
        }

        private void InitializeComponent()
        {
            this.dataGrid = new WizardDataGrid();
            this.txtLabel = new TextBox();
            this.btnAddNew = new Button();
            this.colorPicker = new ColorPicker();
            this.txtTo = new TextBox();
            this.txtFrom = new TextBox();
            Label label1 = new Label();
            Label label2 = new Label();
            Label label3 = new Label();
            Label label4 = new Label();
            Label label5 = new Label();
            Label label6 = new Label();
            this.dataGrid.BeginInit();
            base.SuspendLayout();
            label1.BackColor = SystemColors.ControlDark;
            label1.Location = new Point(4, 0x9f);
            label1.Name = "label1";
            label1.Size = new Size(0x10a, 1);
            label1.TabIndex = 3;
            label2.AutoSize = true;
            label2.BackColor = Color.Transparent;
            label2.Location = new Point(10, 0xaf);
            label2.Margin = new Padding(3, 2, 3, 3);
            label2.Name = "m_lblTitle";
            label2.Size = new Size(0x24, 13);
            label2.TabIndex = 5;
            label2.Text = "&Label:";
            label3.AutoSize = true;
            label3.BackColor = Color.Transparent;
            label3.Location = new Point(10, 200);
            label3.Margin = new Padding(3, 3, 0, 3);
            label3.Name = "m_lblColor";
            label3.Size = new Size(0x22, 13);
            label3.TabIndex = 8;
            label3.Text = "&Color:";
            label4.AutoSize = true;
            label4.BackColor = Color.Transparent;
            label4.Location = new Point(10, 250);
            label4.Margin = new Padding(3, 2, 3, 3);
            label4.Name = "label2";
            label4.Size = new Size(0x21, 13);
            label4.TabIndex = 10;
            label4.Text = "&From:";
            label5.AutoSize = true;
            label5.BackColor = Color.Transparent;
            label5.Location = new Point(10, 0x117);
            label5.Margin = new Padding(3, 2, 3, 3);
            label5.Name = "label3";
            label5.Size = new Size(0x17, 13);
            label5.TabIndex = 12;
            label5.Text = "&To:";
            label6.AutoSize = true;
            label6.BackColor = Color.Transparent;
            label6.Location = new Point(0x3b, 0xe5);
            label6.Margin = new Padding(3, 3, 0, 3);
            label6.Name = "label4";
            label6.Size = new Size(0x36, 13);
            label6.TabIndex = 14;
            label6.Text = "&Condition:";
            this.dataGrid.AllowSorting = false;
            this.dataGrid.BackgroundColor = Color.Transparent;
            this.dataGrid.BorderStyle = BorderStyle.None;
            this.dataGrid.CaptionVisible = false;
            this.dataGrid.DataMember = "";
            this.dataGrid.FlatMode = true;
            this.dataGrid.HeaderForeColor = SystemColors.ControlText;
            this.dataGrid.Location = new Point(7, 0x19);
            this.dataGrid.Name = "m_dataGrid";
            this.dataGrid.ScrollPosition = 0;
            this.dataGrid.Size = new Size(0x105, 0x7e);
            this.dataGrid.TabIndex = 4;
            this.dataGrid.CurrentCellChanged += new EventHandler(this.OnCurrentCellChanged);
            this.txtLabel.Location = new Point(0x3e, 0xac);
            this.txtLabel.Margin = new Padding(3, 2, 3, 3);
            this.txtLabel.Name = "m_txtLabel";
            this.txtLabel.Size = new Size(0xcb, 20);
            this.txtLabel.TabIndex = 6;
            this.txtLabel.TextChanged += new EventHandler(this.OnLabelTextChanged);
            this.btnAddNew.Location = new Point(0x3e, 0);
            this.btnAddNew.Name = "m_btnAddNew";
            this.btnAddNew.Size = new Size(0x53, 0x17);
            this.btnAddNew.TabIndex = 7;
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.UseVisualStyleBackColor = true;
            this.btnAddNew.Click += new EventHandler(this.OnAddNewClick);
            this.colorPicker.BackColor = Color.Transparent;
            this.colorPicker.Location = new Point(0x39, 200);
            this.colorPicker.Margin = new Padding(1, 2, 3, 3);
            this.colorPicker.Name = "m_textColorPicker";
            this.colorPicker.SelectedColor = Color.FromArgb(0xff, 0xff, 0xff);
            this.colorPicker.Size = new Size(0x3b, 0x18);
            this.colorPicker.TabIndex = 9;
            this.colorPicker.ColorChanged += new EventHandler(this.OnColorChanged);
            this.txtTo.Location = new Point(0x39, 0x117);
            this.txtTo.Margin = new Padding(3, 2, 3, 3);
            this.txtTo.Name = "m_txtTo";
            this.txtTo.Size = new Size(0x8a, 20);
            this.txtTo.TabIndex = 15;
            this.txtTo.TextChanged += new EventHandler(this.OnToTextChanged);
            this.txtFrom.Location = new Point(0x39, 250);
            this.txtFrom.Margin = new Padding(3, 2, 3, 3);
            this.txtFrom.Name = "m_txtFrom";
            this.txtFrom.Size = new Size(0x8a, 20);
            this.txtFrom.TabIndex = 0x10;
            this.txtFrom.TextChanged += new EventHandler(this.OnFromTextChanged);
            base.Controls.Add(this.txtFrom);
            base.Controls.Add(this.txtTo);
            base.Controls.Add(label6);
            base.Controls.Add(label5);
            base.Controls.Add(label4);
            base.Controls.Add(label3);
            base.Controls.Add(this.colorPicker);
            base.Controls.Add(this.btnAddNew);
            base.Controls.Add(this.txtLabel);
            base.Controls.Add(label2);
            base.Controls.Add(this.dataGrid);
            base.Controls.Add(label1);
            base.Name = "ConditionalAttributesPage";
            base.Size = new Size(0x112, 310);
            this.dataGrid.EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Writes the picked colour to the attribute of the current grid row; with no current row,
        /// nothing changes.
        /// </summary>
        private void OnColorChanged(object sender, EventArgs e)
        {
            if (this.dataGrid.CurrentRowIndex == -1)
            {
                return;
            }
            ConditionalAttributes att = this.chart.ConditionalAttributes[this.dataGrid.CurrentRowIndex];
            att.Color = this.colorPicker.SelectedColor;
        }

        /// <summary>
        /// Rebuilds the grid and makes row rowIndex current. Setting CurrentCell raises
        /// CurrentCellChanged, and so LoadCurrentItem, unless the caller has detached that handler.
        /// </summary>
        private void RefreshGrid(int rowIndex)
        {
            this.ClearGrid();
            this.CreateDataSet();
            this.BindGrid();
            this.CreateTableStyle();
            this.dataGrid.CurrentCell = new DataGridCell(rowIndex, 0);
        }

        /// <summary>
        /// Accepts the box text if it parses as a double in the current culture; otherwise it puts
        /// back the last accepted text. For example, with text "1.5", typing "1.5x" resets the box
        /// to "1.5". An emptied box also fails to parse, so it refills with the last value, or
        /// stays empty if none was accepted. AppendText leaves the caret at the end. Callers detach
        /// their handler first so these writes do not re-enter.
        /// </summary>
        private void ValidateNumber(ref string text, TextBox textBox)
        {
            double value;
            if (double.TryParse(textBox.Text, out value))
            {
                text = textBox.Text;
            }
            else
            {
                textBox.Text = "";
                if (!string.IsNullOrEmpty(text))
                {
                    textBox.AppendText(text);
                }
            }
        }

        /// <summary>
        /// The CurrencyManager's list for the bound Fields member is a DataView. Turning AllowNew
        /// off hides the grid's new-row line, so rows come only from Add New.
        /// </summary>
        private void SetAllowNew(bool allowNew)
        {
            CurrencyManager manager = (CurrencyManager) this.dataGrid.BindingContext[this.dataGrid.DataSource, this.dataGrid.DataMember];
            ((DataView) manager.List).AllowNew = allowNew;
        }

        /// <summary>
        /// Handlers are detached while the controls are filled, so loading does not write values
        /// back, rebuild the grid or recalculate. An empty attribute colour leaves the picker
        /// showing whatever it held before.
        /// </summary>
        private void LoadCurrentItem()
        {
            if (this.dataGrid.CurrentRowIndex == -1)
            {
                return;
            }
            ConditionalAttributes att = this.chart.ConditionalAttributes[this.dataGrid.CurrentRowIndex];
            this.txtFrom.TextChanged -= new EventHandler(this.OnFromTextChanged);
            this.txtTo.TextChanged -= new EventHandler(this.OnToTextChanged);
            this.colorPicker.ColorChanged -= new EventHandler(this.OnColorChanged);
            this.txtLabel.TextChanged -= new EventHandler(this.OnLabelTextChanged);
            this.txtLabel.Text = att.Text;
            this.txtFrom.Text = att.Condition.From.ToString();
            this.txtTo.Text = att.Condition.To.ToString();
            Color color = att.Color;
            if (!color.IsEmpty)
            {
                this.colorPicker.LoadColor(att.Color);
            }
            this.txtLabel.TextChanged += new EventHandler(this.OnLabelTextChanged);
            this.txtFrom.TextChanged += new EventHandler(this.OnFromTextChanged);
            this.txtTo.TextChanged += new EventHandler(this.OnToTextChanged);
            this.colorPicker.ColorChanged += new EventHandler(this.OnColorChanged);
            this.InvalidateGrid();
        }

        /// <summary>
        /// Empty labels appear in the grid as "&lt;empty&gt;", as set by CreateDataSet.
        /// </summary>
        private void OnLabelTextChanged(object sender, EventArgs e)
        {
            if (this.dataGrid.CurrentRowIndex != -1)
            {
                ConditionalAttributes att = this.chart.ConditionalAttributes[this.dataGrid.CurrentRowIndex];
                att.Text = this.txtLabel.Text;
                // CurrentCellChanged is detached around the rebuild so that LoadCurrentItem does
                // not rewrite txtLabel while the user is typing in it.
                this.dataGrid.CurrentCellChanged -= new EventHandler(this.OnCurrentCellChanged);
                this.RefreshGrid(this.dataGrid.CurrentRowIndex);
                this.dataGrid.CurrentCellChanged += new EventHandler(this.OnCurrentCellChanged);
            }
        }

        private void InvalidateGrid()
        {
            this.dataGrid.Invalidate();
            base.Invalidate();
        }

        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            this.LoadCurrentItem();
        }

        /// <summary>
        /// Both the table styles and the data source are dropped so the next build starts with no
        /// old columns or bindings.
        /// </summary>
        private void ClearGrid()
        {
            this.dataGrid.TableStyles.Clear();
            this.dataGrid.DataSource = null;
        }

        /// <summary>
        /// The new attribute is last, at Count - 1. RefreshGrid selects it, and through
        /// CurrentCellChanged its default values load into the editors.
        /// </summary>
        private void OnAddNewClick(object sender, EventArgs e)
        {
            this.chart.ConditionalAttributes.Add(new ConditionalAttributes());
            this.RefreshGrid(this.chart.ConditionalAttributes.Count - 1);
        }

        /// <summary>
        /// Splits the space left after the scroll bar and the 13-pixel selection column evenly
        /// between the two text columns. For example, a grid 261 wide with a 17-pixel visible
        /// scroll bar gives 261 - 17 - 13 = 231, so each column is 231 / 2 = 115.
        /// </summary>
        private void CreateTableStyle()
        {
            int scrollBarWidth;
            if (this.scrollBar.IsVisible)
            {
                scrollBarWidth = this.scrollBar.Width;
            }
            else
            {
                scrollBarWidth = 0;
            }
            int textColumnsWidth = (this.dataGrid.Width - scrollBarWidth) - SelectedColumnWidth;
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = "Fields";
            DataGridSelectedIndexColumn selectionColumn = new DataGridSelectedIndexColumn();
            selectionColumn.MappingName = "SelectedIndex";
            selectionColumn.HeaderText = string.Empty;
            selectionColumn.Width = SelectedColumnWidth;
            selectionColumn.ReadOnly = true;
            selectionColumn.ColumnNum = 0;
            tableStyle.GridColumnStyles.Add(selectionColumn);
            ColumnStructure condAttrStructure = new ColumnStructure();
            condAttrStructure.MappingName = "CondAttr";
            condAttrStructure.HeaderText = "Cond. Attr.";
            condAttrStructure.Width = textColumnsWidth / 2;
            condAttrStructure.ControlType = typeof(DataGridLabelColumn);
            // The second argument to CreateColumnObject gives the column's position after the
            // selection column, which is 0.
            DataGridLabelColumn labelColumn = (DataGridLabelColumn) DataGridTextBoxColumnBase.CreateColumnObject(condAttrStructure, 1);
            tableStyle.GridColumnStyles.Add(labelColumn);
            ColumnStructure textStructure = new ColumnStructure();
            textStructure.MappingName = "Text";
            textStructure.HeaderText = "Label";
            textStructure.Width = textColumnsWidth / 2;
            textStructure.ControlType = typeof(DataGridLabelColumn);
            labelColumn = (DataGridLabelColumn) DataGridTextBoxColumnBase.CreateColumnObject(textStructure, 2);
            tableStyle.GridColumnStyles.Add(labelColumn);
            tableStyle.PreferredRowHeight = this.rowHeight;
            tableStyle.RowHeadersVisible = false;
            tableStyle.HeaderBackColor = SystemColors.Control;
            tableStyle.HeaderForeColor = SystemColors.WindowText;
            tableStyle.AllowSorting = false;
            tableStyle.GridLineColor = SystemColors.InactiveBorder;
            tableStyle.GridLineStyle = DataGridLineStyle.None;
            tableStyle.AlternatingBackColor = Utils.HighLightBackgroundColor;
            this.dataGrid.TableStyles.Add(tableStyle);
            // Must come after the style is added and the grid is bound, since it looks up the
            // bound list.
            this.SetAllowNew(false);
        }

        /// <summary>
        /// The handler is detached while ValidateNumber may rewrite the box. The text is then
        /// parsed again, so only a numeric value reaches Condition.To, and Recalculate refreshes
        /// the preview.
        /// </summary>
        private void OnToTextChanged(object sender, EventArgs e)
        {
            double value;
            TextBox textBox = (TextBox) sender;
            textBox.TextChanged -= new EventHandler(this.OnToTextChanged);
            this.ValidateNumber(ref this.toText, textBox);
            textBox.TextChanged += new EventHandler(this.OnToTextChanged);
            if (double.TryParse(textBox.Text, out value) && this.dataGrid.CurrentRowIndex != -1)
            {
                ConditionalAttributes att = this.chart.ConditionalAttributes[this.dataGrid.CurrentRowIndex];
                att.Condition.To = value;
                this.chart.ConditionalAttributes.Recalculate();
            }
        }

        private void BindGrid()
        {
            this.dataGrid.SetDataBinding(this.dataSet, "Fields");
        }

        /// <summary>
        /// Same flow as OnToTextChanged, applied to Condition.From and fromText.
        /// </summary>
        private void OnFromTextChanged(object sender, EventArgs e)
        {
            double value;
            TextBox textBox = (TextBox) sender;
            textBox.TextChanged -= new EventHandler(this.OnFromTextChanged);
            this.ValidateNumber(ref this.fromText, textBox);
            textBox.TextChanged += new EventHandler(this.OnFromTextChanged);
            if (double.TryParse(textBox.Text, out value) && this.dataGrid.CurrentRowIndex != -1)
            {
                ConditionalAttributes att = this.chart.ConditionalAttributes[this.dataGrid.CurrentRowIndex];
                att.Condition.From = value;
                this.chart.ConditionalAttributes.Recalculate();
            }
        }

        /// <summary>
        /// Rebuilt on every refresh from the current collection. Each row's CondAttr caption uses
        /// the zero-based position, "Cond Attr 0", "Cond Attr 1" and so on, which matches the
        /// collection index that the handlers use.
        /// </summary>
        private void CreateDataSet()
        {
            this.dataSet = new DataSet("FieldsDataSet");
            DataTable table = new DataTable("Fields");
            // SelectedIndex is never filled here; the table style maps it to the
            // DataGridSelectedIndexColumn.
            DataColumn selectedIndexColumn = new DataColumn("SelectedIndex");
            DataColumn condAttrColumn = new DataColumn("CondAttr");
            DataColumn textColumn = new DataColumn("Text");
            table.Columns.Add(condAttrColumn);
            table.Columns.Add(textColumn);
            table.Columns.Add(selectedIndexColumn);
            this.dataSet.Tables.Add(table);
            string emptyText = "<empty>";
            int index = 0;
            foreach (ConditionalAttributes attributes in this.chart.ConditionalAttributes)
            {
                DataRow row = table.NewRow();
                row["CondAttr"] = "Cond Attr " + index;
                row["Text"] = string.IsNullOrEmpty(attributes.Text) ? emptyText : attributes.Text;
                table.Rows.Add(row);
                index++;
            }
        }
    }
}
