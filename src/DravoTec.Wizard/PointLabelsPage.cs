/*
 * Edits the point-label settings shared by all series directly on the wizard's preview chart. Init
 * must run first: it takes the chart from the owner and hands it to the font and colour pickers.
 * LoadState then copies the chart's current values into the controls. Each control's change
 * handler writes its value straight back to the chart, so the preview updates as the user edits,
 * with no separate apply step. EnableDisableControls keeps the dependent controls in step with the
 * show-labels checkbox and the two colour checkboxes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.Wizard {
	#region PointLabelsPage

	[ToolboxItem(false)]
	public class PointLabelsPage : UserControl, IWizardPage {
		private AlignmentSelector m_alignmentSelector;
		private System.Windows.Forms.CheckBox m_showPointLabels;
		private System.Windows.Forms.CheckBox m_showBackground;
		private System.Windows.Forms.CheckBox m_showBorder;
		private System.Windows.Forms.Label m_labelAlignment;
		private System.Windows.Forms.Label m_alignmentText;
		private System.Windows.Forms.CheckBox m_preventCollisions;
		private FontPicker m_fontPicker;
		private ColorPicker m_borderColorPicker;
		private ColorPicker m_backColorPicker;
		private System.Windows.Forms.Label m_commandsColor;
		/// <summary>
		/// Assigned in Init and used by every handler, so no handler may run before Init.
		/// </summary>
		private DravoTec.WinForms.Chart m_chart;
		private Wizard m_wizard;

		public PointLabelsPage() {
			// The page paints its whole surface itself in OnPaint, so the background brush is the
			// only background drawn.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();
		}

		private void InitializeComponent() {
			m_showPointLabels = new System.Windows.Forms.CheckBox();
			m_showBackground = new System.Windows.Forms.CheckBox();
			m_showBorder = new System.Windows.Forms.CheckBox();
			m_labelAlignment = new System.Windows.Forms.Label();
			m_alignmentText = new System.Windows.Forms.Label();
			m_preventCollisions = new System.Windows.Forms.CheckBox();
			this.m_commandsColor = new System.Windows.Forms.Label();
			this.m_fontPicker = new FontPicker();
			this.m_borderColorPicker = new ColorPicker();
			this.m_backColorPicker = new ColorPicker();
			this.m_alignmentSelector = new AlignmentSelector();

			Label separator2 = new System.Windows.Forms.Label();
			Label separator1 = new System.Windows.Forms.Label();
			Label separator4 = new System.Windows.Forms.Label();
			Label label2 = new System.Windows.Forms.Label();

			this.SuspendLayout();

			separator2.BackColor = System.Drawing.SystemColors.ControlDark;
			separator2.Location = new System.Drawing.Point(5, 0x107);
			separator2.Name = "separator2";
			separator2.Size = new System.Drawing.Size(0x10a, 1);
			separator2.TabIndex = 13;

			separator1.BackColor = System.Drawing.SystemColors.ControlDark;
			separator1.Location = new System.Drawing.Point(4, 0x20);
			separator1.Name = "separator1";
			separator1.Size = new System.Drawing.Size(0x10a, 1);
			separator1.TabIndex = 1;

			separator4.BackColor = System.Drawing.SystemColors.ControlDark;
			separator4.Location = new System.Drawing.Point(4, 0x7f);
			separator4.Name = "separator4";
			separator4.Size = new System.Drawing.Size(0x10a, 1);
			separator4.TabIndex = 4;

			label2.BackColor = System.Drawing.SystemColors.ControlDark;
			label2.Location = new System.Drawing.Point(4, 0xb9);
			label2.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(0x10a, 1);
			label2.TabIndex = 9;

			this.m_showPointLabels.AutoSize = true;
			this.m_showPointLabels.BackColor = System.Drawing.Color.Transparent;
			this.m_showPointLabels.Location = new System.Drawing.Point(7, 9);
			this.m_showPointLabels.Name = "m_showPointLabels";
			this.m_showPointLabels.Size = new System.Drawing.Size(0x6e, 0x11);
			this.m_showPointLabels.TabIndex = 0;
			this.m_showPointLabels.Text = "&Show Point Labels";
			this.m_showPointLabels.CheckedChanged += new System.EventHandler(this.OnShowPointLabelsCheckedChanged);

			this.m_showBackground.AutoSize = true;
			this.m_showBackground.BackColor = System.Drawing.Color.Transparent;
			this.m_showBackground.Location = new System.Drawing.Point(14, 0x88);
			this.m_showBackground.Name = "m_showBackground";
			this.m_showBackground.Size = new System.Drawing.Size(0x88, 0x11);
			this.m_showBackground.TabIndex = 5;
			this.m_showBackground.Text = "Point Label &Background";
			this.m_showBackground.CheckedChanged += new System.EventHandler(this.OnBackgroundCheckedChanged);

			this.m_showBorder.AutoSize = true;
			this.m_showBorder.BackColor = System.Drawing.Color.Transparent;
			this.m_showBorder.Location = new System.Drawing.Point(14, 160);
			this.m_showBorder.Name = "m_showBorder";
			this.m_showBorder.Size = new System.Drawing.Size(0x6d, 0x11);
			this.m_showBorder.TabIndex = 7;
			this.m_showBorder.Text = "Point Label B&order";
			this.m_showBorder.CheckedChanged += new System.EventHandler(this.OnBorderCheckedChanged);

			this.m_labelAlignment.AutoSize = true;
			this.m_labelAlignment.BackColor = System.Drawing.Color.Transparent;
			this.m_labelAlignment.Location = new System.Drawing.Point(14, 193);
			this.m_labelAlignment.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
			this.m_labelAlignment.Name = "m_labelAlignment";
			this.m_labelAlignment.Size = new System.Drawing.Size(0x3a, 14);
			this.m_labelAlignment.TabIndex = 10;
			this.m_labelAlignment.Text = "&Alignment:";

			this.m_alignmentText.AutoSize = true;
			this.m_alignmentText.BackColor = System.Drawing.Color.Transparent;
			this.m_alignmentText.Location = new System.Drawing.Point(0x49, 193);
			this.m_alignmentText.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.m_alignmentText.Name = "m_alignmentText";
			this.m_alignmentText.Size = new System.Drawing.Size(0x35, 14);
			this.m_alignmentText.TabIndex = 11;
			this.m_alignmentText.Text = "alignment";

			this.m_preventCollisions.AutoSize = true;
			this.m_preventCollisions.BackColor = System.Drawing.Color.Transparent;
			this.m_preventCollisions.Location = new System.Drawing.Point(14, 272);
			this.m_preventCollisions.Name = "m_preventCollisions";
			this.m_preventCollisions.Size = new System.Drawing.Size(0x69, 0x11);
			this.m_preventCollisions.TabIndex = 14;
			this.m_preventCollisions.Text = "Prevent &Collisions";
			this.m_preventCollisions.CheckedChanged += new System.EventHandler(this.OnPreventCollisionsCheckedChanged);

			this.m_commandsColor.AutoSize = true;
			this.m_commandsColor.BackColor = System.Drawing.Color.Transparent;
			this.m_commandsColor.Location = new System.Drawing.Point(7, 0x28);
			this.m_commandsColor.Name = "m_commandsColor";
			this.m_commandsColor.Size = new System.Drawing.Size(0x56, 14);
			this.m_commandsColor.TabIndex = 2;
			this.m_commandsColor.Text = "Point Label Text";

			this.m_fontPicker.BackColor = System.Drawing.Color.Transparent;
			this.m_fontPicker.Location = new System.Drawing.Point(14, 0x3d);
			this.m_fontPicker.Name = "m_fontPicker";
			this.m_fontPicker.Size = new System.Drawing.Size(0xfe, 0x3b);
			this.m_fontPicker.TabIndex = 3;
			this.m_fontPicker.FontChanged += new System.EventHandler(this.OnFontUpdated);
			this.m_fontPicker.ValueChanged += new System.EventHandler(this.OnFontFlagsChanged);

			this.m_borderColorPicker.BackColor = System.Drawing.Color.Transparent;
			this.m_borderColorPicker.Location = new System.Drawing.Point(0xcc, 160);
			this.m_borderColorPicker.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.m_borderColorPicker.Name = "m_borderColorPicker";
			this.m_borderColorPicker.SelectedColor = System.Drawing.Color.FromArgb(0xff, 0xff, 0xff);
			this.m_borderColorPicker.Size = new System.Drawing.Size(0x3a, 0x17);
			this.m_borderColorPicker.TabIndex = 8;
			this.m_borderColorPicker.ColorChanged += new EventHandler(this.OnColorPicked);

			this.m_backColorPicker.BackColor = System.Drawing.Color.Transparent;
			this.m_backColorPicker.Location = new System.Drawing.Point(0xcc, 0x86);
			this.m_backColorPicker.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
			this.m_backColorPicker.Name = "m_backColorPicker";
			this.m_backColorPicker.SelectedColor = System.Drawing.Color.FromArgb(0xff, 0xff, 0xff);
			this.m_backColorPicker.Size = new System.Drawing.Size(0x3a, 0x17);
			this.m_backColorPicker.TabIndex = 6;
			this.m_backColorPicker.ColorChanged += new EventHandler(this.OnBackColorPicked);

			this.m_alignmentSelector.BackColor = System.Drawing.Color.Transparent;
			this.m_alignmentSelector.Location = new System.Drawing.Point(0xca, 0xc7);
			this.m_alignmentSelector.Name = "m_alignmentSelector";
			this.m_alignmentSelector.Size = new System.Drawing.Size(50, 50);
			this.m_alignmentSelector.TabIndex = 12;
			this.m_alignmentSelector.AlignmentChanged += new System.EventHandler(this.OnPointAlignedChanged);

			this.Controls.Add(this.m_fontPicker);
			this.Controls.Add(this.m_borderColorPicker);
			this.Controls.Add(this.m_backColorPicker);
			this.Controls.Add(label2);
			this.Controls.Add(this.m_commandsColor);
			this.Controls.Add(separator4);
			this.Controls.Add(this.m_preventCollisions);
			this.Controls.Add(this.m_alignmentText);
			this.Controls.Add(this.m_labelAlignment);
			this.Controls.Add(this.m_showBorder);
			this.Controls.Add(this.m_showBackground);
			this.Controls.Add(separator2);
			this.Controls.Add(separator1);
			this.Controls.Add(this.m_showPointLabels);
			this.Controls.Add(this.m_alignmentSelector);
			this.Name = "PointLabelsPage";
			this.Size = new System.Drawing.Size(0x112, 0x136);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		void IWizardPage.Init(Wizard owner, PageInfo info) {
			this.m_wizard = owner;
			this.m_chart = this.m_wizard.ComponentPreview.Chart;
			this.m_fontPicker.BindChart(this.m_chart);
			this.m_backColorPicker.InitInfo(this.m_chart);
			this.m_borderColorPicker.InitInfo(this.m_chart);
            // A bold copy of the page's own font makes the alignment description stand out from
            // its caption.
            m_alignmentText.Font = new Font(Font, FontStyle.Bold);
		}

		bool IWizardPage.LoadState(object componentState, PageInfo info) {
			this.m_alignmentSelector.HorizontalAlignment = this.m_chart.AllSeries.PointLabels.Alignment;
			this.m_alignmentSelector.VerticalAlignment = this.m_chart.AllSeries.PointLabels.LineAlignment;
			// The selector is loaded first because DescribeAlignment builds its text from the
			// selector's current horizontal and vertical values.
			this.m_alignmentText.Text = this.m_alignmentSelector.DescribeAlignment();

			this.m_fontPicker.SelectedFont = this.m_chart.AllSeries.PointLabels.Font;
			this.m_fontPicker.SelectedColor = this.m_chart.AllSeries.PointLabels.TextColor;

			// Setting Checked raises CheckedChanged only when the value changes; the handler then
			// writes the same value back to the chart.
			this.m_showPointLabels.Checked = this.m_chart.AllSeries.PointLabels.Visible;

			Color backgroundColor = this.m_chart.AllSeries.PointLabels.BackColor;
			Color borderColor = this.m_chart.AllSeries.PointLabels.BorderColor;
			
			// The pickers are loaded before the checkboxes because the background and border
			// checkbox handlers read the picker's SelectedColor back into the chart.
			this.m_backColorPicker.LoadColor(backgroundColor);
			this.m_borderColorPicker.LoadColor(borderColor);
			// An empty or Transparent colour counts as off, which matches what the checkbox
			// handlers store when a box is cleared.
			this.m_showBackground.Checked = !backgroundColor.IsEmpty && backgroundColor != Color.Transparent; 
			this.m_showBorder.Checked = !borderColor.IsEmpty && borderColor != Color.Transparent;
			// Only AutoArrange is read, although the checkbox handler sets both Enabled and
			// AutoArrange.
			this.m_preventCollisions.Checked = this.m_chart.AllSeries.PointLabelOrganizer.AutoArrange;

			// Called explicitly because none of the Checked assignments above raises an event when
			// its value is unchanged.
			this.EnableDisableControls();

			return true;
		}

		bool IWizardPage.ValidateNext() { return true; }

		IWizardPage IWizardPage.Next(ref object componentState, PageInfo info) {
			// This page ends its path, so it returns neither state nor a following page.
			componentState = null;
			return null;
		}

		protected override void OnPaint(PaintEventArgs e) {
			// The brush spans the whole client area, while only the clip rectangle is filled. The
			// finally block disposes the brush even if the fill throws.
			System.Drawing.Brush brush = Designer.ShadowedForm.CreateBackgroundBrush(ClientRectangle);
			try {
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			} finally {
				if (brush != null) {
					((IDisposable)brush).Dispose();
				}
			}
		}

		/// <summary>
		/// Every control follows the show-labels box. Each colour picker also requires its own
		/// checkbox, so a cleared background or border box keeps its picker disabled.
		/// </summary>
		private void EnableDisableControls() {
			bool enableForm = this.m_showPointLabels.Checked;
			
			this.m_showBackground.Enabled = enableForm;
			this.m_showBorder.Enabled = enableForm;
			this.m_labelAlignment.Enabled = enableForm;
			this.m_alignmentText.Enabled = enableForm;
			this.m_alignmentSelector.Enabled = enableForm;
			this.m_fontPicker.Enabled = enableForm;
			this.m_preventCollisions.Enabled = enableForm;
			this.m_commandsColor.Enabled = enableForm;
			this.m_backColorPicker.Enabled = m_showBackground.Checked && enableForm;
			this.m_borderColorPicker.Enabled = m_showBorder.Checked && enableForm;
		}

		private void OnPointAlignedChanged(object sender, System.EventArgs e) {
			this.m_chart.AllSeries.PointLabels.Alignment = this.m_alignmentSelector.HorizontalAlignment;
			this.m_chart.AllSeries.PointLabels.LineAlignment = this.m_alignmentSelector.VerticalAlignment;
			this.m_alignmentText.Text = this.m_alignmentSelector.DescribeAlignment();
		}

		private void OnFontUpdated(object sender, System.EventArgs e) {
			Font font = this.m_fontPicker.SelectedFont;

			// The chart is reassigned only when the font actually differs, so a repeated event
			// with an equal font changes nothing.
			if (!font.Equals(this.m_chart.AllSeries.PointLabels.Font)) {
				this.m_chart.AllSeries.PointLabels.Font = font;
			}
		}

		private void OnShowPointLabelsCheckedChanged(object sender, System.EventArgs e) {
			this.m_chart.AllSeries.PointLabels.Visible = this.m_showPointLabels.Checked;
			this.EnableDisableControls();
		}

		private void OnBackgroundCheckedChanged(object sender, System.EventArgs e) {
			DravoTec.WinForms.PointLabelAttributes labels = this.m_chart.AllSeries.PointLabels;

			// Clearing the box stores Transparent instead of discarding the picker's colour, so
			// checking it again restores that colour from the picker.
			labels.BackColor = m_showBackground.Checked ? m_backColorPicker.SelectedColor : Color.Transparent;
			
			this.m_backColorPicker.Enabled = m_showBackground.Checked;
		}

		private void OnBorderCheckedChanged(object sender, System.EventArgs e) {
			DravoTec.WinForms.PointLabelAttributes labels = this.m_chart.AllSeries.PointLabels;
			
			labels.BorderColor = m_showBorder.Checked ? m_borderColorPicker.SelectedColor : Color.Transparent;
			
			this.m_borderColorPicker.Enabled = m_showBorder.Checked;
		}

		private void OnColorPicked(object sender, System.EventArgs e) {
			this.m_chart.AllSeries.PointLabels.BorderColor = this.m_borderColorPicker.SelectedColor;
		}

		private void OnBackColorPicked(object sender, System.EventArgs e) {
			this.m_chart.AllSeries.PointLabels.BackColor = this.m_backColorPicker.SelectedColor;
		}

		private void OnFontFlagsChanged(object sender, System.EventArgs e) {
			this.m_chart.AllSeries.PointLabels.TextColor = this.m_fontPicker.SelectedColor;
		}

		private void OnPreventCollisionsCheckedChanged(object sender, System.EventArgs e) {
			// Both organizer flags follow the single checkbox, so they are always on or off
			// together.
			this.m_chart.AllSeries.PointLabelOrganizer.Enabled = this.m_preventCollisions.Checked;
			this.m_chart.AllSeries.PointLabelOrganizer.AutoArrange = this.m_preventCollisions.Checked;
		}
	}

	#endregion // PointLabelsPage
}
