/*
 * Implements the axis page of a chart editor dialog: it shows grid, scale and label settings for
 * one chart axis and writes the user's choices back to that axis. Bind picks the axis, and the
 * controls are built the first time the page becomes visible. LoadValues copies axis state into
 * the controls and into a private clone of the label format. The owner-drawn combos and change
 * handlers edit only that clone and the gridColor field. Apply pushes everything back to the axis
 * and repaints the chart.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Resources;

namespace DravoTec.WinForms.Internal.UI {
    /// <summary>
    /// Base page for editor tabs; its Apply and Bind do nothing and IsValid accepts every state, so
    /// a page overrides only what it needs.
    /// </summary>
    internal class EditorTabPage : TabPage {

        public virtual void Apply () {
        }


        public virtual bool IsValid () {
            return true;
        }


        public virtual void Bind (object ui, IUIObject obj, ControlFactory state) {
        }
    }

	#region class AxisEditorPage
	/// <summary>
	/// Edits one Axis; chart and ambient are the same object seen through two types.
	/// </summary>
	internal sealed class AxisEditorPage : EditorTabPage {
		private Chart chart;
		private IAmbient ambient;
		private Axis axis;
		private System.Resources.ResourceSet resources;
		public AxisEditorPage (System.Resources.ResourceSet resources)	{
			this.resources = resources;
		}
		/// <summary>
		/// The ui argument must be a Chart; when obj is not an Axis the page falls back to the
		/// chart's Y axis, and the tab caption comes from the string table.
		/// </summary>
		public override void Bind (object ui, IUIObject obj, ControlFactory state) {
			Axis selected = (obj as Axis);
			chart = (Chart)ui;
			ambient = chart;
			if (selected == null)
				selected = chart.AxisY;
			axis = selected;
			Text = ambient.GetStringFromTable (axis.YAxis ? "YAxis" : "XAxis");
		}
		public override bool IsValid () {
			return true;
		}
		/// <summary>
		/// Controls are built lazily, once, on the first time the page is shown; later Apply calls
		/// read those controls, so the page is expected to have been shown before Apply runs.
		/// </summary>
		protected override void OnVisibleChanged (EventArgs ev) {
			base.OnVisibleChanged (ev);
			if (Visible)
				if (Controls.Count == 0)
					CreateControls ();
		}
		/// <summary>
		/// The highlight brush is released with the handle; DrawItemBackground recreates it if
		/// drawing happens again.
		/// </summary>
		protected override void OnHandleDestroyed (EventArgs e) {
			base.OnHandleDestroyed (e);
			if (highlightBrush != null) {
				highlightBrush.Dispose ();
				highlightBrush = null;
			}
		}
		private GroupBox gridlinesGroup;
		private Label tickmarkLabel;
		private Label gridColorLabel;
		private Label gridStyleLabel;
		private Label gridWeightLabel;
		private CommandDropDown gridColorCombo;
		private ComboBox tickmarkCombo;
		private ComboBox gridStyleCombo;
		private ComboBox gridWeightCombo;
		private CheckBox gridlinesCheck;
		private TextBox stepText;
		private Label stepLabel;
		private Label minLabel;
		private TextBox minText;
		private Label maxLabel;
		private TextBox maxText;
		private Label decimalsLabel;
		private NumericUpDown decimalsUpDown;
		private Label formatLabel;
		private ComboBox formatCombo;
		private CheckBox interlacedCheck;
		private CheckBox twoLevelsCheck;
		private ComboBox labelAngleCombo;
		private Label labelAngleLabel;
		private CheckBox logCheck;
		private CommandDropDown interlacedColorCombo;
		private GroupBox labelsGroup;
		private Label interlacedColorLabel;
		private GroupBox scaleGroup;
		/// <summary>
		/// Every control is looked up by a resource key, then placed in one of three group boxes;
		/// combos are filled and owner-drawn before LoadValues sets their selections.
		/// </summary>
		private void CreateControls () {
			ResourceLookup lookup = new ResourceLookup (resources, typeof (AxisEditorPage));
			CommandCollection cc = chart.Commands;
			this.SuspendLayout ();
			Control[] scales;
			this.tickmarkLabel = ControlFactory.CreateLabel (lookup, "lbTickmark");
			this.gridColorLabel = ControlFactory.CreateLabel (lookup, "lbGridColor");
			this.gridStyleLabel = ControlFactory.CreateLabel (lookup, "lbGridStyle");
			this.gridWeightLabel = ControlFactory.CreateLabel (lookup, "lbGridWeight");
			this.tickmarkCombo = ControlFactory.CreateComboBox (lookup, "cbTickmark");
			this.gridColorCombo = ControlFactory.CreateCommandEditor (lookup, "cbGridColor", cc, 19, axis.Grids.Major.Color.ToArgb ());
			this.gridStyleCombo = ControlFactory.CreateComboBox (lookup, "cbGridStyle");
			this.gridWeightCombo = ControlFactory.CreateComboBox (lookup, "cbGridWeight");
			this.gridlinesCheck = ControlFactory.CreateCheckBox (lookup, "checkGridlines");
			this.interlacedCheck= ControlFactory.CreateCheckBox (lookup, "checkInterlaced");
			this.interlacedColorLabel = ControlFactory.CreateLabel (lookup, "lbInterlacedColor");
			this.interlacedColorCombo = ControlFactory.CreateCommandEditor (lookup, "cbInterlacedColor", cc, 19, axis.Grids.InterlacedColor.ToArgb ());
			this.gridlinesGroup = ControlFactory.CreateGroupBox (lookup, "groupGridlines", gridlinesCheck, tickmarkLabel, tickmarkCombo, gridColorLabel, gridColorCombo, this.gridStyleLabel, gridStyleCombo, gridWeightLabel, this.gridWeightCombo, this.interlacedCheck, interlacedColorLabel, interlacedColorCombo);
			this.stepLabel = ControlFactory.CreateLabel (lookup, "lbStep");
			this.minLabel = ControlFactory.CreateLabel (lookup, "lbMin");
			this.maxLabel = ControlFactory.CreateLabel (lookup, "lbMax");
			this.formatLabel = ControlFactory.CreateLabel (lookup, "lbFormat");
			this.decimalsLabel = ControlFactory.CreateLabel (lookup, "lbDecimals");
			this.stepText = ControlFactory.CreateTextBox (lookup, "textStep");
			this.minText = ControlFactory.CreateTextBox (lookup, "textMin");
			this.maxText = ControlFactory.CreateTextBox (lookup, "textMax");
			this.decimalsUpDown = ControlFactory.CreateNumericUpDown (lookup, "udDecimals");
			this.formatCombo = ControlFactory.CreateComboBox (lookup, "cbFormat");
			this.logCheck = ControlFactory.CreateCheckBox (lookup, "checkLog");
			this.scaleGroup = ControlFactory.CreateGroupBox (lookup, "groupScale", stepLabel, stepText, minLabel, minText, maxLabel, maxText, decimalsLabel, decimalsUpDown, formatLabel, formatCombo, logCheck);
			this.twoLevelsCheck = ControlFactory.CreateCheckBox (lookup, "check2Levels");
			this.labelAngleCombo = ControlFactory.CreateComboBox (lookup, "cbLabelAngle");
			this.labelAngleLabel = ControlFactory.CreateLabel (lookup, "lbLabelAngle");
			this.labelsGroup = ControlFactory.CreateGroupBox (lookup, "groupLabels", twoLevelsCheck, labelAngleLabel, labelAngleCombo);

			ChartUtils.FillWithEnumNames (gridStyleCombo, typeof (DashStyle));
			// The last DashStyle name is Custom, which a preview line cannot show, so it is
			// dropped and a combo index equals the DashStyle value (0 Solid through 4 DashDotDot).
			gridStyleCombo.Items.RemoveAt (gridStyleCombo.Items.Count - 1);
			// Widths 1 to 5 sit at indexes 0 to 4, so width is index + 1 both here and in Apply.
			ChartUtils.FillWithNumbers (gridWeightCombo, 1, 5);
			ChartUtils.FillWithEnumNames (tickmarkCombo, typeof (TickMark));
			ChartUtils.FillFromStringTable (labelAngleCombo, ambient, "Label{0}", 3);
			gridStyleCombo.DrawMode = gridWeightCombo.DrawMode = formatCombo.DrawMode = labelAngleCombo.DrawMode = tickmarkCombo.DrawMode = DrawMode.OwnerDrawFixed;
			gridStyleCombo.DrawItem += new DrawItemEventHandler (OnDrawGridStyleItem);
			gridWeightCombo.DrawItem += new DrawItemEventHandler (OnDrawGridWeightItem);
			formatCombo.DrawItem += new DrawItemEventHandler (OnDrawFormatItem);
			formatCombo.SelectedIndexChanged += new EventHandler (OnFormatChanged);
			labelAngleCombo.DrawItem += new DrawItemEventHandler (OnDrawLabelAngleItem);
			tickmarkCombo.DrawItem += new DrawItemEventHandler (OnDrawTickmarkItem);
			gridColorCombo.AddSelectionChanged (new EventHandler (OnGridColorChanged));
			interlacedCheck.CheckedChanged += new EventHandler (OnInterlacedChanged);
			decimalsUpDown.ValueChanged += new EventHandler (OnDecimalsChanged);
			// Translucent highlight (alpha 64) so the owner-drawn preview stays visible on the
			// selected row.
			if (highlightBrush == null)
				highlightBrush = new SolidBrush (Color.FromArgb (64, SystemColors.Highlight.R, SystemColors.Highlight.G, SystemColors.Highlight.B));
			Controls.AddRange (scales = new Control[] {gridlinesGroup, scaleGroup, labelsGroup});
			LoadValues ();
			ResumeLayout (false);
		}
		/// <summary>
		/// Writes the edited state back to the axis; grid color and interlaced color are assigned
		/// only when they differ from the current value.
		/// </summary>
		public override void Apply () {
			Color col;
			if (gridColor != axis.Grids.Major.Color) {
				axis.Grids.Major.Color = gridColor;
			}
			// A non-negative id is a palette entry, taken with the current alpha kept; otherwise
			// the editor's paint mode value is used as a raw ARGB color.
			int palIndex = interlacedColorCombo.GetSelectedId ();
			if (palIndex >= 0)
				col = Color.FromArgb (axis.Grids.InterlacedColor.A, ambient.GetPaletteColor (palIndex));
			else
				col = Color.FromArgb (interlacedColorCombo.GetPaintMode ());
			if (col != axis.Grids.InterlacedColor)
				axis.Grids.InterlacedColor = col;
			GridLine g = axis.Grids.Major;
			g.TickMark = (TickMark)tickmarkCombo.SelectedIndex;
			g.Style = (DashStyle)gridStyleCombo.SelectedIndex;
			g.Width = (short)(gridWeightCombo.SelectedIndex + 1);
			g.Visible = gridlinesCheck.Checked;
			axis.Grids.Interlaced = interlacedCheck.Checked;
			axis.Staggered = twoLevelsCheck.Checked;

			// labelFormat is the working clone; only its decimals and format reach the axis, here.
			ValueFormat f = axis.LabelsFormat;
			f.Decimals = labelFormat.Decimals;
			f.Format = labelFormat.Format;
			ApplyScale ();
			// Indeterminate means the axis had a log base other than 0 or 10, and it is left
			// untouched.
			if (logCheck.CheckState != CheckState.Indeterminate)
				axis.LogBase = logCheck.CheckState == CheckState.Checked ? 10 : 0;
			// Index 0 maps to 0 degrees, 1 to 90 and 2 to 45, mirroring LoadValues.
			short angle = (short)labelAngleCombo.SelectedIndex;
			axis.LabelAngle = (short)(angle == 1 ? 90 : (angle == 0 ? 0 : 45));
			chart.InvalidateChart (RepaintFlags.FullRepaint & ~RepaintFlags.UpdateStateArea & ~RepaintFlags.UpdateLegend);
		}
		/// <summary>
		/// Fills the controls from the axis; the label format is cloned so edits stay off the axis
		/// until Apply.
		/// </summary>
		private void LoadValues () {
			GridLine g = axis.Grids.Major;
			gridColor = g.Color;
			tickmarkCombo.SelectedIndex = (int)g.TickMark;
			gridStyleCombo.SelectedIndex = (int)g.Style;
			gridWeightCombo.SelectedIndex = g.Width - 1;
			gridlinesCheck.Checked = g.Visible;
			interlacedCheck.Checked = axis.Grids.Interlaced;
			twoLevelsCheck.Checked = axis.Staggered;
			labelFormat = axis.LabelsFormat.Clone ();
			bool isDateTime = labelFormat.IsDateTime;
			// Date-time formats use entries 5 to 8 and the others 0 to 4, so a date-time format of
			// 6 selects index 1.
			if (isDateTime)
				ChartUtils.FillWithNumbers (formatCombo, 5, 8);
			else
				ChartUtils.FillWithNumbers (formatCombo, 0, 4);

			// The handler is detached while the initial selection is set, so SetFormat does not
			// run and reparse the still empty text boxes.
			formatCombo.SelectedIndexChanged -= new EventHandler (OnFormatChanged);
			formatCombo.SelectedIndex = isDateTime ? (int)labelFormat.Format - 5 : (int)labelFormat.Format;
			formatCombo.SelectedIndexChanged += new EventHandler (OnFormatChanged);
			ShowScale ();
			decimalsUpDown.Enabled = !isDateTime;
			decimalsUpDown.Value = labelFormat.Decimals;
			logCheck.Enabled = chart.IsChangeAllowed (AllowChanges.LogarithmicScale);
			// A log base of 0 shows unchecked and 10 checked; any other base, for example 2, shows
			// indeterminate, and only then can the user cycle through three states.
			logCheck.CheckState = axis.LogBase == 0 ? CheckState.Unchecked : axis.LogBase == 10 ? CheckState.Checked : CheckState.Indeterminate;
            logCheck.ThreeState = (logCheck.CheckState == CheckState.Indeterminate);
			short angle = axis.LabelAngle;
			// Any angle other than 0 or 90 shows as the third entry, so an angle of 30 would be
			// saved back as 45.
			labelAngleCombo.SelectedIndex = angle == 90 ? 1 : (angle == 0 ? 0 : 2);
			stepText.Enabled = chart.IsChangeAllowed (AllowChanges.AxisStep);
			bool allowedRange = chart.IsChangeAllowed (AllowChanges.AxisScale);
			minText.Enabled = allowedRange;
			maxText.Enabled = allowedRange;
			UpdateInterlacedColor ();
		}

		/// <summary>
		/// Starts from sentinels; Compute overwrites only what it could parse, and a value still at
		/// its sentinel leaves that axis property unchanged.
		/// </summary>
		private void ApplyScale () {
			double min = double.MaxValue, max = -double.MaxValue, step = double.MaxValue;
			Compute (ref min, ref max, ref step);
			if (step != double.MaxValue)
				axis.Step = step;
			if (min != double.MaxValue)
				axis.Min = min;
			if (max != -double.MaxValue)
				axis.Max = max;
		}

		/// <summary>
		/// Reads the three text boxes into axis units: each typed value is multiplied by ScaleUnit,
		/// so with a ScaleUnit of 1000 the text 5 becomes 5000. Text equal to the localized Auto
		/// word, compared case-insensitively in the format's culture, counts as automatic; a
		/// FormatException leaves that value as it was.
		/// </summary>
		private void Compute (ref double min, ref double max, ref double step) {
			string AUTO = ambient.GetStringFromTable ("Auto");
			double scale = axis.ScaleUnit;
			string text;
			try {
				text = this.stepText.Text;
				// An empty or Auto step sets step to 0; date-time steps are parsed as a TimeSpan
				// in days for time formats, otherwise as a whole number.
				if (text.Length != 0 && string.Compare (text, AUTO, true, labelFormat.Culture) != 0)
					if (labelFormat.IsDateTime)
						step = (labelFormat.IsTime ? (double)System.TimeSpan.Parse (text).TotalDays : int.Parse (text, labelFormat.Culture)) * scale;
					else 
						step = labelFormat.Parse (text) * scale;
				else
					step = 0;
			} catch (FormatException) {
			}
			try {
				text = this.minText.Text;
				if (text.Length != 0 && string.Compare (text, AUTO, true, labelFormat.Culture) != 0)
					min = labelFormat.Parse (text) * scale;
			} catch (FormatException) {
			}
			try {
				text = this.maxText.Text;
				if (text.Length != 0 && string.Compare (text, AUTO, true, labelFormat.Culture) != 0)
					max = labelFormat.Parse (text) * scale;
			} catch (FormatException) {
				return;
			}
		}
		/// <summary>
		/// With AutoScale on, min and max are passed as sentinels so both boxes show Auto.
		/// </summary>
		private void ShowScale () {
			bool autoScale = axis.AutoScale;
			double min = (autoScale ? double.MaxValue : axis.Min), max = (autoScale ? -double.MaxValue : axis.Max);
			Refresh (min, max, axis.Step);
		}

		/// <summary>
		/// Shows values in display units; a step of 0 or less, or a sentinel min or max, is shown
		/// as Auto.
		/// </summary>
		private void Refresh (double min, double max, double step) {
			if (labelFormat.IsDateTime) {
				if (step <= 0)
					stepText.Text = this.FormatValue (0, true, null);
				else if (labelFormat.IsTime)
					stepText.Text = new System.TimeSpan ((long)(step * 24 * 3600 * 10000000)).ToString ();
				else
					stepText.Text = ((int)step).ToString (chart.Culture);
			} else
				stepText.Text = this.FormatValue (System.Math.Abs (step), (step <= 0), labelFormat);
			minText.Text = this.FormatValue (min, min == double.MaxValue, labelFormat);
			maxText.Text = this.FormatValue (max, max == -double.MaxValue, labelFormat);
		}

		/// <summary>
		/// Working copy of the axis label format, created by LoadValues.
		/// </summary>
		ValueFormat labelFormat;

		/// <summary>
		/// Parses the boxes with the old format, switches the format and redisplays, so typed
		/// values survive a format change; an unparsable step comes back as Auto because step
		/// starts at 0 here.
		/// </summary>
		private void SetFormat (AxisFormat newFormat) {
			double min = double.MaxValue, max = -double.MaxValue, step = 0;
			Compute (ref min, ref max, ref step);
			labelFormat.Format = newFormat;
			Refresh (min, max, step);
		}
		private void UpdateInterlacedColor () {
			interlacedColorCombo.Enabled = interlacedCheck.Checked;
		}
		/// <summary>
		/// Converts back from axis units by dividing by ScaleUnit; the format argument is only used
		/// when auto is false.
		/// </summary>
		private string FormatValue (double value, bool auto, DravoTec.WinForms.ValueFormat valueFormat) {
			if (!auto)
				return valueFormat.FormatForEdit (value / axis.ScaleUnit);
			return ambient.GetStringFromTable ("Auto");
		}
		/// <summary>
		/// Disabled combos get the control color, the selected row the translucent highlight, and
		/// other rows the window color.
		/// </summary>
		private void DrawItemBackground (object sender, DrawItemEventArgs e) {
			if (highlightBrush == null)
				highlightBrush = new SolidBrush (Color.FromArgb (64, SystemColors.Highlight.R, SystemColors.Highlight.G, SystemColors.Highlight.B));
			e.Graphics.FillRectangle (((Control)sender).Enabled ? ((e.State & DrawItemState.Selected) != 0 ? highlightBrush : SystemBrushes.Window) : SystemBrushes.Control, e.Bounds);
		}

		/// <summary>
		/// The item index is the DashStyle to preview, drawn as a 2-pixel line in the current grid
		/// color across the row's middle.
		/// </summary>
		private void OnDrawGridStyleItem (object sender, DrawItemEventArgs e) {
			this.DrawItemBackground (sender, e);
			Pen p = new Pen (gridColor, 2);
			p.DashStyle = (System.Drawing.Drawing2D.DashStyle)e.Index;
			int y;
			y = (e.Bounds.Y + e.Bounds.Bottom) / 2;
			e.Graphics.DrawLine (p, e.Bounds.X + 2, y, e.Bounds.Right - 2, y);
			p.Dispose ();
		}
		private void OnDrawGridWeightItem (object sender, DrawItemEventArgs e) {
			this.DrawItemBackground (sender, e);
			// Pen width is index + 1, matching the width Apply stores.
			Pen p = new Pen (gridColor, e.Index + 1);
			int y;
			y = (e.Bounds.Y + e.Bounds.Bottom) / 2;
			e.Graphics.DrawLine (p, e.Bounds.X + 2, y, e.Bounds.Right - 2, y);
			p.Dispose ();
		}

        /// <summary>
        /// Shared by all owner-drawn combos; created in CreateControls or on first draw, disposed
        /// with the handle.
        /// </summary>
        Brush highlightBrush;

		/// <summary>
		/// Grid color as currently chosen in the editor, used for previews and compared against the
		/// axis in Apply.
		/// </summary>
		Color gridColor;

		/// <summary>
		/// Recomputes the color the same way Apply does for the interlaced color, then repaints
		/// both preview combos in it.
		/// </summary>
		private void OnGridColorChanged (object sender, EventArgs e) {
			int index = gridColorCombo.GetSelectedId ();
			gridColor = index < 0 ? Color.FromArgb (gridColorCombo.GetPaintMode ()) : Color.FromArgb (gridColor.A, ambient.GetPaletteColor (index));
			gridWeightCombo.Invalidate ();
			gridStyleCombo.Invalidate ();
		}
		private void OnDrawFormatItem (object sender, DrawItemEventArgs e) {
			this.DrawItemBackground (sender, e);
			StringFormat q = new StringFormat ();
			q.LineAlignment = StringAlignment.Center;
			// A negative index means no item, so only the background is drawn.
			if (e.Index < 0)
				return;
			AxisFormat format = (AxisFormat)formatCombo.Items[e.Index];
			e.Graphics.DrawString (ambient.GetStringFromTable (format.ToString ()), e.Font, SystemBrushes.WindowText, e.Bounds, q);
			q.Dispose ();
		}
		private void OnDrawLabelAngleItem (object sender, DrawItemEventArgs e) {
			this.DrawItemBackground (sender, e);
			StringFormat q = new StringFormat ();
			q.LineAlignment = StringAlignment.Center;
			e.Graphics.DrawString (labelAngleCombo.Items[e.Index].ToString (), e.Font, SystemBrushes.WindowText, e.Bounds, q);
			q.Dispose ();
		}
		private void OnDrawTickmarkItem (object sender, DrawItemEventArgs e) {
			this.DrawItemBackground (sender, e);
			StringFormat q = new StringFormat ();
			q.LineAlignment = StringAlignment.Center;
			e.Graphics.DrawString (ambient.GetStringFromTable (tickmarkCombo.Items[e.Index].ToString ()), e.Font, SystemBrushes.WindowText, e.Bounds, q);
			q.Dispose ();
		}
		private void OnInterlacedChanged (object sender, EventArgs e) {
			UpdateInterlacedColor ();
		}
		/// <summary>
		/// Stores the new decimals in the working format and reformats the boxes with the unchanged
		/// format.
		/// </summary>
		private void OnDecimalsChanged (object sender, EventArgs e) {
			labelFormat.Decimals = System.Convert.ToInt16 (decimalsUpDown.Value, chart.Culture);
			SetFormat (labelFormat.Format);
		}
		/// <summary>
		/// The combo item itself is cast to the AxisFormat value to apply.
		/// </summary>
		private void OnFormatChanged (object sender, EventArgs e) {
			SetFormat ((AxisFormat)formatCombo.Items[formatCombo.SelectedIndex]);
		}
	}
	#endregion class AxisEditorPage

}
