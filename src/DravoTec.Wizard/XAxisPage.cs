/*
 * Binds the page's controls to the X axis of the wizard's preview chart, so each edit is written
 * to the chart as it happens. Init stores the wizard, takes its preview chart and fills the format
 * list. LoadState must come after Init, since it reads AxisX into the xAxis field that every
 * handler writes to. Setting controls in LoadState raises their change events, so loading also
 * writes values back into the axis. Choosing a format rebuilds the interval list, and the compact
 * controls call Compact and UndoCompact on the chart data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoTec.WinForms;
using System.ComponentModel;
using DravoTec.Designer;
using System.Drawing;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public sealed class XAxisPage : UserControl, IWizardPage
	{
		/// <summary>
		/// Entry in the compaction interval list, with the interval measured in days: "12 Hours" is
		/// 0.5 and "Week" is 7.0.
		/// </summary>
		private class CompactItem
		{
			private double compactedBy;
			private string label;
			public CompactItem(string label, double compactedBy)
			{
				this.label = label;
				this.compactedBy = compactedBy;
			}
			public override int GetHashCode()
			{
				return label.GetHashCode();
			}
			/// <summary>
			/// Equality compares only the interval, so a probe built as new CompactItem(null, x)
			/// selects the listed entry whose interval equals x.
			/// </summary>
			public override bool Equals(object obj)
			{
				CompactItem item = obj as CompactItem;
				return item != null && item.compactedBy == compactedBy;
			}
			public string GetLabel()
			{
				return label;
			}
			public override string ToString()
			{
				return GetLabel();
			}
			public double GetCompactedBy()
			{
				return compactedBy;
			}
		}

		private Wizard wizard;

		internal Chart previewChart;

		internal Axis xAxis;

		private IContainer components;

		private CheckBox showAxisCheckBox;

		private CheckBox compactCheckBox;

		private ComboBox compactByComboBox;

		private Label titleLabel;

		private TextBox titleTextBox;

		private Label labelsLabel;

		private ComboBox formatComboBox;

		private Label formatLabel;

		private FontPicker fontPicker;

		private LabelLayoutPanel labelLayoutPanel;

		private GridLinePanel gridLinePanel;

		public XAxisPage()
		{
			this.InitializeComponent();
			// Works with OnPaint so that the page paints its whole background itself.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Brush brush = ShadowedForm.CreateBackgroundBrush(this.ClientRectangle);
			try
			{
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}
			finally
			{
				// The brush is disposed in finally, so a failing fill still releases it.
				if (brush != null)
				{
					((IDisposable)brush).Dispose();
				}
			}
		}

		private void XAxisPage_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				this.titleTextBox.Select();
			}
		}

		void IWizardPage.Init(Wizard wizard, PageInfo pageInfo)
		{
			this.wizard = wizard;
			this.previewChart = this.wizard.ComponentPreview.Chart;
			this.fontPicker.BindChart(this.previewChart);
			// The list holds the AxisFormat values themselves, so LoadState's SelectedItem and the
			// handler's cast work on enum values directly.
			Array formats = Enum.GetValues(typeof(AxisFormat));
			object[] items = new object[formats.Length];
			formats.CopyTo(items, 0);
			this.formatComboBox.Items.AddRange(items);
		}

		bool IWizardPage.LoadState(object state, PageInfo pageInfo)
		{
			this.previewChart.UpdateSizeNow();
			this.xAxis = this.previewChart.AxisX;
			// Called directly as well, because assigning the same Checked value later raises no
			// CheckedChanged.
			this.EnableControls(this.xAxis.Visible);
			this.gridLinePanel.SetGrids(this.xAxis.Grids);
			this.labelLayoutPanel.SetAxis(this.xAxis);
			this.fontPicker.SelectedColor = this.xAxis.TextColor;
			this.fontPicker.SelectedFont = this.xAxis.Font;
			// If the format changes, this raises FormatComboBox_SelectedIndexChanged, which
			// refreshes the compact controls and the interval list.
			this.formatComboBox.SelectedItem = this.xAxis.LabelsFormat.Format;
			this.compactCheckBox.Checked = (this.previewChart.Data.CompactedBy != 0.0);
			this.compactByComboBox.SelectedItem = new CompactItem(null, this.previewChart.Data.CompactedBy);
			// An empty title is shown as "X Axis". TextChanged then copies that text into the axis
			// title, so the default reaches the chart.
			if (string.IsNullOrEmpty(this.xAxis.Title.Text))
			{
				this.titleTextBox.Text = "X Axis";
			}
			else
			{
				this.titleTextBox.Text = this.xAxis.Title.Text;
			}
			this.showAxisCheckBox.Checked = this.xAxis.Visible;
			return true;
		}

		bool IWizardPage.ValidateNext()
		{
			return true;
		}

		IWizardPage IWizardPage.Next(ref object state, PageInfo pageInfo)
		{
			state = null;
			return null;
		}

		private void FillCompactItems()
		{
			ComboBox.ObjectCollection objectCollection = this.compactByComboBox.Items;
			objectCollection.Clear();
			// Formats that are not dates get intervals shorter than a day, and date formats get
			// intervals of a day or more.
			if (!this.xAxis.LabelsFormat.IsDate)
			{
				objectCollection.Add(new CompactItem("12 Hours", 0.5));
				objectCollection.Add(new CompactItem("6 Hours", 0.25));
				objectCollection.Add(new CompactItem("1 Hour", 0.041666666666666664));
				objectCollection.Add(new CompactItem("30 Minutes", 0.020833333333333332));
				objectCollection.Add(new CompactItem("15 Minutes", 0.010416666666666666));
				objectCollection.Add(new CompactItem("10 Minutes", 0.006944444444444444));
				objectCollection.Add(new CompactItem("5 Minutes", 0.003472222222222222));
				objectCollection.Add(new CompactItem("1 Minute", 0.0006944444444444444));
			}
			else
			{
				objectCollection.Add(new CompactItem("Day", 1.0));
				objectCollection.Add(new CompactItem("Week", 7.0));
				objectCollection.Add(new CompactItem("Bi-Weekly", 15.0));
				objectCollection.Add(new CompactItem("Month", 30.0));
				objectCollection.Add(new CompactItem("Quarter", 90.0));
				objectCollection.Add(new CompactItem("Year", 365.0));
			}
			// Selects the chart's current interval again in the new list, using CompactItem's
			// equality.
			this.compactByComboBox.SelectedItem = new CompactItem(null, this.previewChart.Data.CompactedBy);
		}

		private void ShowAxisCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.xAxis.Visible = this.showAxisCheckBox.Checked;
			this.EnableControls(this.xAxis.Visible);
		}

		private void EnableControls(bool enabled)
		{
			this.titleLabel.Enabled = (this.titleTextBox.Enabled = enabled);
			this.gridLinePanel.Enabled = enabled;
			this.labelLayoutPanel.Enabled = enabled;
			this.labelsLabel.Enabled = enabled;
			this.formatLabel.Enabled = (this.formatComboBox.Enabled = enabled);
			this.fontPicker.Enabled = enabled;
		}

		private void FormatComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.xAxis.LabelsFormat.Format = (AxisFormat)this.formatComboBox.SelectedItem;
			// Compaction is offered only for date-time formats when the chart has X data, and the
			// interval box also needs the check box ticked.
			this.compactCheckBox.Enabled = (this.xAxis.LabelsFormat.IsDateTime && this.previewChart.Data.X.HasData);
			this.compactByComboBox.Enabled = (this.compactCheckBox.Enabled && this.compactCheckBox.Checked);
			this.FillCompactItems();
		}

		private void FontPicker_FontChanged(object sender, EventArgs e)
		{
			Font font = this.fontPicker.SelectedFont;
			if (!font.Equals(this.xAxis.Font))
			{
				this.xAxis.Font = font;
			}
		}

		private void FontPicker_ValueChanged(object sender, EventArgs e)
		{
			this.xAxis.TextColor = this.fontPicker.SelectedColor;
		}

		private void TitleTextBox_TextChanged(object sender, EventArgs e)
		{
			this.xAxis.Title.Text = this.titleTextBox.Text;
		}

		/// <summary>
		/// Ticking the box applies the selected interval through the combo handler, and unticking
		/// it restores the data with UndoCompact.
		/// </summary>
		private void CompactCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.compactByComboBox.Enabled = this.compactCheckBox.Checked;
			if (this.compactCheckBox.Checked)
			{
				this.CompactByComboBox_SelectedIndexChanged(this.compactByComboBox, e);
				return;
			}
			this.previewChart.Data.UndoCompact();
		}

		private void CompactByComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			CompactItem item = (CompactItem)this.compactByComboBox.SelectedItem;
			// A selection made while the box is disabled never compacts the data.
			if (!this.compactByComboBox.Enabled)
			{
				return;
			}
			if (item == null)
			{
				return;
			}
			// Compact runs only for a new interval: choosing "Week" when CompactedBy is already
			// 7.0 does nothing.
			if (this.previewChart.Data.CompactedBy != item.GetCompactedBy())
			{
				this.previewChart.Data.Compact(item.GetCompactedBy());
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Attaches the change handlers used during LoadState; the four local labels are
		/// 1-pixel-high separator lines.
		/// </summary>
		private void InitializeComponent()
		{
			this.showAxisCheckBox = new System.Windows.Forms.CheckBox();
			this.compactCheckBox = new System.Windows.Forms.CheckBox();
			this.compactByComboBox = new System.Windows.Forms.ComboBox();
			this.titleLabel = new System.Windows.Forms.Label();
			this.titleTextBox = new System.Windows.Forms.TextBox();
			this.labelsLabel = new System.Windows.Forms.Label();
			this.formatComboBox = new System.Windows.Forms.ComboBox();
			this.formatLabel = new System.Windows.Forms.Label();
			this.fontPicker = new DravoTec.Wizard.FontPicker();
			this.labelLayoutPanel = new DravoTec.Wizard.LabelLayoutPanel();
			this.gridLinePanel = new DravoTec.Wizard.GridLinePanel();
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.showAxisCheckBox.AutoSize = true;
			this.showAxisCheckBox.BackColor = System.Drawing.Color.Transparent;
			this.showAxisCheckBox.Checked = true;
			this.showAxisCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.showAxisCheckBox.Location = new System.Drawing.Point(7, 9);
			this.showAxisCheckBox.Name = "m_chkShowXAxis";
			this.showAxisCheckBox.Size = new System.Drawing.Size(81, 17);
			this.showAxisCheckBox.TabIndex = 0;
			this.showAxisCheckBox.Text = "&Show X Axis";
			this.showAxisCheckBox.UseVisualStyleBackColor = false;
			this.showAxisCheckBox.CheckedChanged += new System.EventHandler(this.ShowAxisCheckBox_CheckedChanged);
			label.BackColor = System.Drawing.SystemColors.ControlDark;
			label.Location = new System.Drawing.Point(4, 32);
			label.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			label.Name = "separator1";
			label.Size = new System.Drawing.Size(266, 1);
			label.TabIndex = 1;
			label2.BackColor = System.Drawing.SystemColors.ControlDark;
			label2.Location = new System.Drawing.Point(4, 129);
			label2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(266, 1);
			label2.TabIndex = 6;
			label3.BackColor = System.Drawing.SystemColors.ControlDark;
			label3.Location = new System.Drawing.Point(5, 64);
			label3.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(266, 1);
			label3.TabIndex = 4;
			label4.BackColor = System.Drawing.SystemColors.ControlDark;
			label4.Location = new System.Drawing.Point(4, 277);
			label4.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(266, 1);
			label4.TabIndex = 12;
			this.compactCheckBox.AutoSize = true;
			this.compactCheckBox.BackColor = System.Drawing.Color.Transparent;
			this.compactCheckBox.Location = new System.Drawing.Point(14, 285);
			this.compactCheckBox.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
			this.compactCheckBox.Name = "m_chkBoxCompactData";
			this.compactCheckBox.Size = new System.Drawing.Size(105, 17);
			this.compactCheckBox.TabIndex = 13;
			this.compactCheckBox.Text = "&Compact data by:";
			this.compactCheckBox.UseVisualStyleBackColor = false;
			this.compactCheckBox.CheckedChanged += new System.EventHandler(this.CompactCheckBox_CheckedChanged);
			this.compactByComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.compactByComboBox.FormattingEnabled = true;
			this.compactByComboBox.Location = new System.Drawing.Point(141, 283);
			this.compactByComboBox.Margin = new System.Windows.Forms.Padding(1, 1, 3, 3);
			this.compactByComboBox.Name = "m_cmbCompactBy";
			this.compactByComboBox.Size = new System.Drawing.Size(121, 21);
			this.compactByComboBox.TabIndex = 14;
			this.compactByComboBox.SelectedIndexChanged += new System.EventHandler(this.CompactByComboBox_SelectedIndexChanged);
			this.titleLabel.AutoSize = true;
			this.titleLabel.BackColor = System.Drawing.Color.Transparent;
			this.titleLabel.Location = new System.Drawing.Point(7, 41);
			this.titleLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.titleLabel.Name = "m_lblTitle";
			this.titleLabel.Size = new System.Drawing.Size(26, 13);
			this.titleLabel.TabIndex = 2;
			this.titleLabel.Text = "&Title:";
			this.titleTextBox.Location = new System.Drawing.Point(59, 38);
			this.titleTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.titleTextBox.Name = "m_txtTitle";
			this.titleTextBox.Size = new System.Drawing.Size(203, 20);
			this.titleTextBox.TabIndex = 3;
			this.titleTextBox.TextChanged += new System.EventHandler(this.TitleTextBox_TextChanged);
			this.labelsLabel.AutoSize = true;
			this.labelsLabel.BackColor = System.Drawing.Color.Transparent;
			this.labelsLabel.Location = new System.Drawing.Point(7, 137);
			this.labelsLabel.Margin = new System.Windows.Forms.Padding(3, 2, 1, 3);
			this.labelsLabel.Name = "m_lblLabel";
			this.labelsLabel.Size = new System.Drawing.Size(66, 13);
			this.labelsLabel.TabIndex = 7;
			this.labelsLabel.Text = "X Axis Labels";
			this.formatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.formatComboBox.FormattingEnabled = true;
			this.formatComboBox.Location = new System.Drawing.Point(59, 221);
			this.formatComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.formatComboBox.MaxDropDownItems = 10;
			this.formatComboBox.Name = "m_cmbFormat";
			this.formatComboBox.Size = new System.Drawing.Size(101, 21);
			this.formatComboBox.TabIndex = 10;
			this.formatComboBox.SelectedIndexChanged += new System.EventHandler(this.FormatComboBox_SelectedIndexChanged);
			this.formatLabel.AutoSize = true;
			this.formatLabel.BackColor = System.Drawing.Color.Transparent;
			this.formatLabel.Location = new System.Drawing.Point(14, 223);
			this.formatLabel.Margin = new System.Windows.Forms.Padding(3, 2, 1, 3);
			this.formatLabel.Name = "m_lblFormat";
			this.formatLabel.Size = new System.Drawing.Size(38, 13);
			this.formatLabel.TabIndex = 9;
			this.formatLabel.Text = "&Format:";
			this.fontPicker.BackColor = System.Drawing.Color.Transparent;
			this.fontPicker.Location = new System.Drawing.Point(14, 157);
			this.fontPicker.Name = "m_fontPicker";
			this.fontPicker.Size = new System.Drawing.Size(251, 61);
			this.fontPicker.TabIndex = 8;
			this.fontPicker.FontChanged += new System.EventHandler(this.FontPicker_FontChanged);
			this.fontPicker.ValueChanged += new System.EventHandler(this.FontPicker_ValueChanged);
			this.labelLayoutPanel.Location = new System.Drawing.Point(14, 252);
			this.labelLayoutPanel.Name = "m_labelLayoutCtrl";
			this.labelLayoutPanel.Size = new System.Drawing.Size(256, 22);
			this.labelLayoutPanel.TabIndex = 11;
			this.gridLinePanel.Location = new System.Drawing.Point(7, 70);
			this.gridLinePanel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
			this.gridLinePanel.Name = "m_gridLineCtrl";
			this.gridLinePanel.Size = new System.Drawing.Size(267, 54);
			this.gridLinePanel.TabIndex = 5;
			this.Controls.Add(this.fontPicker);
			this.Controls.Add(this.labelLayoutPanel);
			this.Controls.Add(this.gridLinePanel);
			this.Controls.Add(this.formatLabel);
			this.Controls.Add(this.formatComboBox);
			this.Controls.Add(this.labelsLabel);
			this.Controls.Add(this.titleTextBox);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.compactByComboBox);
			this.Controls.Add(this.compactCheckBox);
			this.Controls.Add(label4);
			this.Controls.Add(label3);
			this.Controls.Add(label2);
			this.Controls.Add(label);
			this.Controls.Add(this.showAxisCheckBox);
			this.Location = new System.Drawing.Point(13, 13);
			this.Name = "XAxisPage";
			this.Size = new System.Drawing.Size(274, 310);
			this.VisibleChanged += new System.EventHandler(this.XAxisPage_VisibleChanged);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
