/*
 * Configures one Y axis of the wizard's preview chart and writes each control change straight to
 * that axis, so the preview updates as the user edits. Init binds the page to the preview chart
 * and fills the format list, and LoadState then picks the axis and copies its settings into the
 * controls. LoadState uses the primary axis when it gets no state, otherwise the current item of
 * the given cursor. On the "TwoYAxes" path, Next returns this same page with the cursor moved
 * forward by one, so a single instance edits each axis in turn. The handlers assume m_currentAxis
 * is set, so LoadState must run before any user input.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms;
using DravoTec.Wizard.HelperControls;
using DravoTec.Designer;

namespace DravoTec.Wizard
{
	/// <summary>
	/// Wizard page that configures a Y axis of the chart.
	/// </summary>
	[ToolboxItem(false)]
	public class YAxisPage : System.Windows.Forms.UserControl, IWizardPage
	{
		Wizard						m_wizard;
		DravoTec.WinForms.Chart		m_chart;
		DravoTec.WinForms.Axis		m_currentAxis;
		/// <summary>
		/// Set only when LoadState receives a state, and read by Next to find the following axis.
		/// </summary>
		PageListCursor				m_currentState;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckBox m_chkAxisVisible;
		private System.Windows.Forms.Label m_lblAxisLocation;
		private System.Windows.Forms.Label m_labelLocation;
		private System.Windows.Forms.TextBox m_txtTitle;
		private System.Windows.Forms.Label m_lblTitle;
		private System.Windows.Forms.Label m_lblFormat;
		private System.Windows.Forms.ComboBox m_cmbFormat;
		private System.Windows.Forms.Label m_lblDecimals;
		private System.Windows.Forms.NumericUpDown m_numericSpinner;
		private System.Windows.Forms.Label m_lblLabel;
		private FontPicker m_fontPicker;
		private GridLinePanel m_gridLineCtrl;
		private DockedSelector m_dockSelector;

		public YAxisPage()
		{
			InitializeComponent();
			// With both styles set, the control skips the separate background erase, so the fill
			// in OnPaint is the only background drawn.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
		}

		#region IWizardPage Members

		void IWizardPage.Init(Wizard wizard, PageInfo pageInfo)
		{
			m_wizard = wizard;
			// All handlers edit axes of this chart, which is why changes show live in the preview.
			m_chart = m_wizard.ComponentPreview.Chart;
			m_fontPicker.BindChart(m_chart);
			m_labelLocation.Font = new Font( this.Font, FontStyle.Bold );

			// Get the AxisFormat enum values, and fill up the axis format combo with them
			ComboBox.ObjectCollection items = m_cmbFormat.Items;
			// Boxed enum values go into the list, so SelectedItem can be matched against
			// LabelsFormat.Format in LoadState and unboxed in OnFormatChanged.
			Array values = Enum.GetValues(typeof(AxisFormat));
			object[] objectValues = new object[values.Length];
			values.CopyTo(objectValues, 0);
			m_cmbFormat.Items.AddRange(objectValues);
		}

		bool IWizardPage.LoadState(object currentState, PageInfo pageInfo)
		{
			m_dockSelector.Icon = m_wizard.ComponentPreview.CurrentGalleryIcon;
			string title = "Y Axis";
			// A null state means the page edits only the primary axis, so there is no following
			// axis for Next.
			if  (currentState == null)
			{
				// primary Y axis
				m_currentAxis = m_chart.AxisY;
				pageInfo.NextEnabled = PageInfo.Next.No;	
			}
			else
			{
				// secondary invoke, fetch our axis and prepare
				m_currentState = (PageListCursor)currentState;
				m_currentAxis = (Axis)m_currentState.Current;
				if  (m_currentAxis == m_chart.AxisY)
				{
					title = title.Insert(0, "Primary ");
					m_chkAxisVisible.Text = "Show Primary Y Axis";
					// Next is offered only if the list holds an axis after the primary: two items
					// give Yes, one item gives No.
					pageInfo.NextEnabled = (m_currentState.Items.Count > 1) ? PageInfo.Next.Yes : PageInfo.Next.No;
				}
				else
				{
					title = title.Insert(0, "Secondary ");
					m_chkAxisVisible.Text = "Show Secondary Y Axis";
					pageInfo.NextEnabled = PageInfo.Next.No;
				}
			}

			// Enabled states are set from the axis before the checkbox, whose CheckedChanged
			// handler writes the same value back.
			AxisVisibilityChanged(m_currentAxis.Visible);
			m_gridLineCtrl.SetGrids(m_currentAxis.Grids);
			m_fontPicker.SelectedColor = m_currentAxis.TextColor;
			m_fontPicker.SelectedFont = m_currentAxis.Font;
			// Near maps to Left and every other position maps to Right.
			m_dockSelector.CurrentAnchor = (m_currentAxis.Position == AxisPosition.Near) ? DockArea.Left : DockArea.Right;

			m_labelLocation.Text = m_currentAxis.Position == AxisPosition.Near ? "Left" : "Right";

			m_cmbFormat.SelectedItem = m_currentAxis.LabelsFormat.Format;
			// NumericUpDown throws if Decimals falls outside its default range of 0 to 100.
			m_numericSpinner.Value = m_currentAxis.LabelsFormat.Decimals;
			// Setting the text raises TextChanged, so OnAxisTitleChanged also writes a default
			// such as "Secondary Y Axis" into an empty axis title.
			if  (String.IsNullOrEmpty(m_currentAxis.Title.Text))
				m_txtTitle.Text = title;
			else
				m_txtTitle.Text = m_currentAxis.Title.Text;

			m_chkAxisVisible.Checked = m_currentAxis.Visible;

			IHighlightManager d = m_chart.Highlight;
			// The highlight stays on until OnAxisVisibleChanged clears it when the page is hidden.
			d.ShowHighlightedObject( m_currentAxis, MouseButtons.Left );

			return true;
		}

		bool IWizardPage.ValidateNext()
		{
			return true;
		}

		IWizardPage IWizardPage.Next(ref object nextState, PageInfo pageInfo)
		{
			if  (pageInfo.Path.Equals("TwoYAxes"))
			{
				// Example: at Index 0 of 2 items a cursor at Index 1 is returned and LoadState
				// loads that axis; at Index 1, 2 < 2 fails and null ends the chain.
				if  (m_currentState != null && m_currentState.Index + 1 < m_currentState.Items.Count)
				{
					nextState = new PageListCursor(m_currentState.Items, m_currentState.Index + 1);
					return this;
				}
			}

			nextState = null;
			return null;
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush brush = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
		}

		private void OnAxisTitleChanged(object sender, EventArgs e)
		{
			m_currentAxis.Title.Text = m_txtTitle.Text;
		}

		void AxisVisibilityChanged(bool visible)
		{
			m_lblTitle.Enabled = m_txtTitle.Enabled = visible;
			m_gridLineCtrl.Enabled = visible;
			m_lblDecimals.Enabled = m_numericSpinner.Enabled = visible;
			m_lblAxisLocation.Enabled = m_labelLocation.Enabled = visible;
			m_lblFormat.Enabled = visible;
			m_fontPicker.Enabled = visible;
			m_dockSelector.Enabled = visible;
			m_cmbFormat.Enabled = visible;
		}

		private void OnVisibleChanged(object sender, EventArgs e)
		{
			m_currentAxis.Visible = m_chkAxisVisible.Checked;
			AxisVisibilityChanged(m_currentAxis.Visible);
		}

		private void OnTextColorChanged(object sender, EventArgs e)
		{
			m_currentAxis.TextColor = m_fontPicker.SelectedColor;
		}

		private void OnFontChanged(object sender, EventArgs e)
		{
			Font font = m_fontPicker.SelectedFont;
			// An equal font is skipped, so loading the picker from the axis does not assign the
			// axis font again.
			if  (!font.Equals(m_currentAxis.Font))
				m_currentAxis.Font = font;
		}

		private void OnAxisMovedToDockingArea(object sender, EventArgs e)
		{
			// Left maps to Near and Right to Far, the inverse of the mapping in LoadState.
			m_currentAxis.Position = (m_dockSelector.CurrentAnchor == DockArea.Left) 
									  ? AxisPosition.Near : AxisPosition.Far;
			m_labelLocation.Text = m_currentAxis.Position == AxisPosition.Near ? "Left" : "Right";
		}

		private void OnDecimalsChanged(object sender, EventArgs e)
		{
			m_currentAxis.LabelsFormat.Decimals = (int) m_numericSpinner.Value;
		}

		private void OnFormatChanged(object sender, EventArgs e)
		{
			m_currentAxis.LabelsFormat.Format = (AxisFormat)m_cmbFormat.SelectedItem;
		}

		private void OnAxisVisibleChanged(object sender, System.EventArgs e)
		{
			// When shown, focus goes to the title box; when hidden, the axis highlight set by
			// LoadState is removed.
			if  (Visible)
				this.m_txtTitle.Select();
			else
				m_chart.Highlight.ClearHighlight(m_currentAxis);
		}

		#region Windows Form Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The dock selector shows only the left and right anchors, which match the two positions
		/// handled on this page.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_chkAxisVisible = new System.Windows.Forms.CheckBox();
			this.m_lblAxisLocation = new System.Windows.Forms.Label();
			this.m_lblLabel = new System.Windows.Forms.Label();
			this.m_lblDecimals = new System.Windows.Forms.Label();
			this.m_labelLocation = new System.Windows.Forms.Label();
			this.m_txtTitle = new System.Windows.Forms.TextBox();
			this.m_lblTitle = new System.Windows.Forms.Label();
			this.m_lblFormat = new System.Windows.Forms.Label();
			this.m_cmbFormat = new System.Windows.Forms.ComboBox();
			this.m_numericSpinner = new System.Windows.Forms.NumericUpDown();
			this.m_fontPicker = new DravoTec.Wizard.FontPicker();
			this.m_gridLineCtrl = new DravoTec.Wizard.GridLinePanel();
			this.m_dockSelector = new DravoTec.Wizard.DockedSelector();
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label3;
			System.Windows.Forms.Label label4;
			System.Windows.Forms.Label label5;
			label1 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_numericSpinner)).BeginInit();
			this.SuspendLayout();
			this.m_chkAxisVisible.AutoSize = true;
			this.m_chkAxisVisible.BackColor = System.Drawing.Color.Transparent;
			this.m_chkAxisVisible.Checked = true;
			this.m_chkAxisVisible.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_chkAxisVisible.Location = new System.Drawing.Point(7, 9);
			this.m_chkAxisVisible.Name = "m_chkAxisVisible";
			this.m_chkAxisVisible.Size = new System.Drawing.Size(81, 17);
			this.m_chkAxisVisible.TabIndex = 0;
			this.m_chkAxisVisible.Text = "&Show Y Axis";
			this.m_chkAxisVisible.UseVisualStyleBackColor = false;
			this.m_chkAxisVisible.CheckedChanged += new System.EventHandler(this.OnVisibleChanged);
			label1.BackColor = System.Drawing.SystemColors.ControlDark;
			label1.Location = new System.Drawing.Point(4, 32);
			label1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			label1.Name = "separator1";
			label1.Size = new System.Drawing.Size(266, 1);
			label1.TabIndex = 1;
			this.m_lblAxisLocation.AutoSize = true;
			this.m_lblAxisLocation.BackColor = System.Drawing.Color.Transparent;
			this.m_lblAxisLocation.Location = new System.Drawing.Point(4, 76);
			this.m_lblAxisLocation.Name = "m_lblAxisLocation";
			this.m_lblAxisLocation.Size = new System.Drawing.Size(69, 13);
			this.m_lblAxisLocation.TabIndex = 5;
			this.m_lblAxisLocation.Text = "Axis Location:";
			label3.BackColor = System.Drawing.SystemColors.ControlDark;
			label3.Location = new System.Drawing.Point(5, 125);
			label3.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			label3.Name = "label2";
			label3.Size = new System.Drawing.Size(266, 1);
			label3.TabIndex = 8;
			label4.BackColor = System.Drawing.SystemColors.ControlDark;
			label4.Location = new System.Drawing.Point(5, 64);
			label4.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(266, 1);
			label4.TabIndex = 4;
			label5.BackColor = System.Drawing.SystemColors.ControlDark;
			label5.Location = new System.Drawing.Point(5, 190);
			label5.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(266, 1);
			label5.TabIndex = 10;
			this.m_lblLabel.AutoSize = true;
			this.m_lblLabel.BackColor = System.Drawing.Color.Transparent;
			this.m_lblLabel.Location = new System.Drawing.Point(7, 198);
			this.m_lblLabel.Margin = new System.Windows.Forms.Padding(3, 0, 1, 1);
			this.m_lblLabel.Name = "m_lblLabel";
			this.m_lblLabel.Size = new System.Drawing.Size(34, 13);
			this.m_lblLabel.TabIndex = 11;
			this.m_lblLabel.Text = "Labels";
			this.m_lblDecimals.AutoSize = true;
			this.m_lblDecimals.BackColor = System.Drawing.Color.Transparent;
			this.m_lblDecimals.Location = new System.Drawing.Point(167, 285);
			this.m_lblDecimals.Margin = new System.Windows.Forms.Padding(3, 1, 1, 3);
			this.m_lblDecimals.Name = "m_lblDecimals";
			this.m_lblDecimals.Size = new System.Drawing.Size(49, 13);
			this.m_lblDecimals.TabIndex = 15;
			this.m_lblDecimals.Text = "&Decimals:";
			this.m_labelLocation.AutoSize = true;
			this.m_labelLocation.BackColor = System.Drawing.Color.Transparent;
			this.m_labelLocation.Location = new System.Drawing.Point(90, 76);
			this.m_labelLocation.Margin = new System.Windows.Forms.Padding(3, 3, 2, 3);
			this.m_labelLocation.Name = "m_labelLocation";
			this.m_labelLocation.Size = new System.Drawing.Size(21, 13);
			this.m_labelLocation.TabIndex = 6;
			this.m_labelLocation.Text = "Left";
			this.m_txtTitle.Location = new System.Drawing.Point(59, 38);
			this.m_txtTitle.Margin = new System.Windows.Forms.Padding(3, 2, 3, 1);
			this.m_txtTitle.Name = "m_txtTitle";
			this.m_txtTitle.Size = new System.Drawing.Size(203, 20);
			this.m_txtTitle.TabIndex = 3;
			this.m_txtTitle.TextChanged += new System.EventHandler(this.OnAxisTitleChanged);
			this.m_lblTitle.AutoSize = true;
			this.m_lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.m_lblTitle.Location = new System.Drawing.Point(4, 41);
			this.m_lblTitle.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.m_lblTitle.Name = "m_lblTitle";
			this.m_lblTitle.Size = new System.Drawing.Size(26, 13);
			this.m_lblTitle.TabIndex = 2;
			this.m_lblTitle.Text = "&Title:";
			this.m_lblFormat.AutoSize = true;
			this.m_lblFormat.BackColor = System.Drawing.Color.Transparent;
			this.m_lblFormat.Location = new System.Drawing.Point(14, 285);
			this.m_lblFormat.Margin = new System.Windows.Forms.Padding(3, 2, 1, 3);
			this.m_lblFormat.Name = "m_lblFormat";
			this.m_lblFormat.Size = new System.Drawing.Size(38, 13);
			this.m_lblFormat.TabIndex = 13;
			this.m_lblFormat.Text = "&Format:";
			this.m_cmbFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbFormat.FormattingEnabled = true;
			this.m_cmbFormat.Location = new System.Drawing.Point(59, 282);
			this.m_cmbFormat.Margin = new System.Windows.Forms.Padding(0, 0, 3, 1);
			this.m_cmbFormat.Name = "m_cmbFormat";
			this.m_cmbFormat.Size = new System.Drawing.Size(101, 21);
			this.m_cmbFormat.TabIndex = 14;
			this.m_cmbFormat.SelectedIndexChanged += new System.EventHandler(this.OnFormatChanged);
			this.m_numericSpinner.Location = new System.Drawing.Point(223, 282);
			this.m_numericSpinner.Margin = new System.Windows.Forms.Padding(0, 1, 3, 3);
			this.m_numericSpinner.Name = "m_numericSpinner";
			this.m_numericSpinner.Size = new System.Drawing.Size(39, 20);
			this.m_numericSpinner.TabIndex = 16;
			this.m_numericSpinner.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.m_numericSpinner.ValueChanged += new System.EventHandler(this.OnDecimalsChanged);
			this.m_fontPicker.BackColor = System.Drawing.Color.Transparent;
			this.m_fontPicker.Location = new System.Drawing.Point(14, 218);
			this.m_fontPicker.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			this.m_fontPicker.Name = "m_fontPicker";
			this.m_fontPicker.Size = new System.Drawing.Size(254, 56);
			this.m_fontPicker.TabIndex = 12;
			this.m_fontPicker.FontChanged += new System.EventHandler(this.OnFontChanged);
			this.m_fontPicker.ValueChanged += new System.EventHandler(this.OnTextColorChanged);
			this.m_gridLineCtrl.Location = new System.Drawing.Point(7, 131);
			this.m_gridLineCtrl.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.m_gridLineCtrl.Name = "m_gridLineCtrl";
			this.m_gridLineCtrl.Size = new System.Drawing.Size(261, 54);
			this.m_gridLineCtrl.TabIndex = 9;
			this.m_dockSelector.Location = new System.Drawing.Point(188, 61);
			this.m_dockSelector.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
			this.m_dockSelector.Name = "m_dockSelector";
			this.m_dockSelector.Partitions = 1;
			this.m_dockSelector.Size = new System.Drawing.Size(74, 60);
			this.m_dockSelector.TabIndex = 7;
			this.m_dockSelector.VisibleAnchors = ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.m_dockSelector.SelectionChanged += new System.EventHandler(this.OnAxisMovedToDockingArea);
			this.Controls.Add(this.m_fontPicker);
			this.Controls.Add(this.m_gridLineCtrl);
			this.Controls.Add(this.m_lblLabel);
			this.Controls.Add(label4);
			this.Controls.Add(this.m_numericSpinner);
			this.Controls.Add(this.m_lblDecimals);
			this.Controls.Add(this.m_lblFormat);
			this.Controls.Add(this.m_cmbFormat);
			this.Controls.Add(this.m_txtTitle);
			this.Controls.Add(this.m_lblTitle);
			this.Controls.Add(this.m_labelLocation);
			this.Controls.Add(this.m_lblAxisLocation);
			this.Controls.Add(label5);
			this.Controls.Add(label3);
			this.Controls.Add(label1);
			this.Controls.Add(this.m_chkAxisVisible);
			this.Controls.Add(this.m_dockSelector);
			this.Location = new System.Drawing.Point(13, 13);
			this.Name = "YAxisPage";
			this.Size = new System.Drawing.Size(274, 310);
			this.VisibleChanged += new System.EventHandler(this.OnAxisVisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.m_numericSpinner)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
