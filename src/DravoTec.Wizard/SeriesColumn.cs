/*
 * Grid column styles for the wizard's tables, each overriding Paint to draw its cells and Edit to
 * show, or skip, an in-place editor. Text and combo columns place a shared editor control over the
 * cell in Edit, write its text back on Commit or when it loses focus, and report changes through
 * OnValueChangedEvent. Each editor's own change event is detached while Edit loads the cell value
 * into it, so loading never counts as a user edit. The check box column changes values only on
 * mouse-up and needs an earlier Edit call to have set Source.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;

using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Resources;
using DravoTec.WinForms;

namespace DravoTec.Wizard {
	/// <summary>
	/// Shows a series symbol followed by the cell's text; its empty Edit keeps the cell from ever
	/// opening an editor.
	/// </summary>
	internal class SeriesColumn : SeriesSymbolColumnBase {
		public SeriesAttributesCollection GetSeriesAttributes () {
			return seriesAttributes;
		}
		public void SetSeriesAttributes (SeriesAttributesCollection attributes) {
			seriesAttributes = attributes;
		}

		public SeriesColumn () {
		}

		protected override void Edit (
			CurrencyManager source,
			int rowNum,
			Rectangle bounds,
			bool readOnly,
			string instantText,
			bool cellIsVisible ) {
		}

		protected override void Paint (
			Graphics g,
			Rectangle bounds,
			CurrencyManager source,
			int rowNum,
			Brush backBrush,
			Brush foreBrush,
			bool alignToRight ) {
				System.Windows.Forms.DataGrid dataGrid = this.DataGridTableStyle.DataGrid;
				this.PaintBackgroundIfNeeded (g, dataGrid.ClientRectangle, bounds, rowNum);
				object value = this.GetColumnValueAtRow(source, rowNum);
				// The text rectangle is computed first so DrawSeriesSymbol can move it past the
				// symbol through the ref parameter.
				Rectangle textRect = DataGridTextBoxColumnBase.GetEditorBounds (bounds, bounds.Height);
				this.DrawSeriesSymbol (g, ref bounds, rowNum, ref textRect);
				if(value != null) {
					string text = ((string)value);
					if(!string.IsNullOrEmpty(text)) {
						SolidBrush brush = new SolidBrush (dataGrid.ForeColor);
						SizeF textSize = g.MeasureString (text, dataGrid.Font);
						// Centres the text vertically; for a 20-pixel row and 13-pixel text the
						// offset is (20 - 13) / 2 = 3.
						textRect.Y = bounds.Y + (int)((bounds.Height - textSize.Height) / 2);
						StringFormat format = new StringFormat (StringFormatFlags.NoWrap);
						g.DrawString (text, dataGrid.Font, brush, textRect, format);
						brush.Dispose();
						format.Dispose();
					}
				}
		}

	}

	/// <summary>
	/// Carries one integer index for event handlers, read back through GetIndex.
	/// </summary>
	internal class IndexEventArgs : EventArgs {
		int index;
		public IndexEventArgs (int index) {
			this.index = index;
		}

		public int GetIndex () {
			return index;
		}
	}

	public class DataGridCheckBoxColumn : DataGridTextBoxColumnBase {
		int editRow;
		/// <summary>
		/// When set, a click anywhere in a row toggles that row's value, not only a click in this
		/// column.
		/// </summary>
		bool anyColumnClick;
		/// <summary>
		/// When set, a click writes the toggled value itself; when clear, only the change event is
		/// raised and listeners decide.
		/// </summary>
		bool autoCheck;
		public DataGridCheckBoxColumn (int columnNum) {
			ColumnNum = columnNum;
		}

		public bool AnyColumnClick {
			get {
				return anyColumnClick;
			}
			set {
				anyColumnClick = value;
			}
		}

		public bool AutoCheck {
			get {
				return autoCheck;
			}
			set {
				autoCheck = value;
			}
		}

		/// <summary>
		/// Bool values are taken as they are; any other value counts as checked only if its text is
		/// exactly "1". isBool tells the caller which form to write back.
		/// </summary>
		bool ParseValue (object value, out bool isBool) {
			if (value is bool) {
				isBool = true;
				return (bool)value;
			} else {
				isBool = false;
				return value.ToString ().Equals ("1");
			}
		}

		bool IsChecked (CurrencyManager source, int rowNum) {
			bool isBool;
			return this.ParseValue(GetColumnValueAtRow(source, rowNum), out isBool);
		}

		/// <summary>
		/// Keeps the stored type: true becomes false, "1" becomes "0", and any other text,
		/// including "0" or "", becomes "1".
		/// </summary>
		object ToggleValue (object value) {
			bool isBool;
			bool isChecked = this.ParseValue (value, out isBool);
			if (isBool)
				return !isChecked;
			if (isChecked)
				return "0";
			return "1";
		}

		/// <summary>
		/// Ignores clicks outside this column (unless AnyColumnClick is set), clicks above the
		/// first row (negative Row), and clicks made before Edit has set Source.
		/// </summary>
		public void HandleMouseUp (object sender, MouseEventArgs e) {
				System.Windows.Forms.DataGrid dataGrid = this.DataGridTableStyle.DataGrid;
				System.Windows.Forms.DataGrid.HitTestInfo hitInfo = dataGrid.HitTest (new Point (e.X, e.Y));
				if (!anyColumnClick && hitInfo.Column != ColumnNum)
					return;
				if (hitInfo.Row < 0)
					return;
				if (Source == null)
					return;
				int row = hitInfo.Row;
				object oldValue = this.GetColumnValueAtRow (Source, row);
				object newValue = this.ToggleValue(oldValue);
				if (autoCheck) {
					this.SetColumnValueAtRow (Source, row, newValue);
					this.Invalidate ();
				}
				// Raised even when AutoCheck is off, with the hit column, which may differ from
				// ColumnNum when AnyColumnClick is set.
				OnValueChangedEvent (row, hitInfo.Column, oldValue, newValue);
		}

		protected override void Edit (
			CurrencyManager source,
			int rowNum,
			Rectangle bounds,
			bool readOnly,
			string instantText,
			bool cellIsVisible) {
				// Edit shows no editor; it only records the source so later mouse-ups can toggle
				// values.
				Source = source;
				editRow = rowNum;
		}

		protected override void Paint (Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight) {
				WizardDataGrid grid =  (WizardDataGrid) this.DataGridTableStyle.DataGrid;
				// Rows other than the current one are filled with the first table style's header
				// colour. The current row gets the grid's row highlight only when DrawSelectedRow
				// is set.
				if(!grid.DrawSelectedRow || grid.CurrentRowIndex != rowNum) {
					DataGridTableStyle tableStyle = grid.TableStyles [0];
					using(SolidBrush brush = new SolidBrush (tableStyle.HeaderBackColor))
						g.FillRectangle (brush, bounds);
				} else {
					grid.PaintRowBackground (g, ColumnNum, bounds, true);
				}
				bool isChecked = this.IsChecked (source, rowNum);
				CheckBoxState state = !isChecked ? CheckBoxState.UncheckedNormal : CheckBoxState.CheckedNormal;
				// A disabled grid keeps the checked state but draws the greyed glyph.
				if(!grid.Enabled)
					state = isChecked ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled;
				Size glyphSize = CheckBoxRenderer.GetGlyphSize (g, state);
				// (X + Right - width) / 2 equals X + (Width - width) / 2; for X = 40, Width = 20
				// and a 13-pixel glyph, x = (40 + 60 - 13) / 2 = 43.
				int x = (bounds.X + bounds.Right - glyphSize.Width) / 2;
				int y = (bounds.Y + bounds.Bottom - glyphSize.Height) / 2;
				CheckBoxRenderer.DrawCheckBox (g, new Point (x, y), state);
		}


	}


	/// <summary>
	/// Marks the grid's current row with a small arrow and never opens an editor.
	/// </summary>
	public class DataGridSelectedIndexColumn : DataGridTextBoxColumnBase {
		public DataGridSelectedIndexColumn () {
		}

		protected override void Edit (
			CurrencyManager source,
			int rowNum,
			Rectangle bounds,
			bool readOnly,
			string instantText,
			bool cellIsVisible
			) {
		}

		protected override void Paint (
			Graphics g,
			Rectangle bounds,
			CurrencyManager source,
			int rowNum,
			Brush backBrush,
			Brush foreBrush,
			bool alignToRight) {
				System.Windows.Forms.DataGrid dataGrid = this.DataGridTableStyle.DataGrid;
				bool lineToRight = dataGrid.CurrentRowIndex == rowNum;

				PaintBackgroundIfNeeded (g, dataGrid.ClientRectangle, bounds, rowNum);
				if (lineToRight) {
					var gpath = new System.Drawing.Drawing2D.GraphicsPath ();
					// Centres an 8-pixel-tall shape; for a 20-pixel cell, hgt = (20 - 8) / 2 = 6.
					int hgt = (bounds.Height - 8) / 2;
					int left = bounds.X + 1;
					int top = bounds.Y + hgt;
					// The three lines close a right-pointing triangle 4 pixels wide and 8 tall,
					// set 4 pixels in from the cell's left edge.
					gpath.AddLine (left + 3, top + 0, left + 7, top + 4);
					gpath.AddLine (left + 7, top + 4, left + 3, top + 8);
					gpath.AddLine (left + 3, top + 8, left + 3, top + 0);
					g.FillPath (SystemBrushes.ControlText, gpath);
					g.DrawPath (SystemPens.ControlText, gpath);
					gpath.Dispose ();
				}
		}
	}


	/// <summary>
	/// Text column edited through its own NoKeyUpTextBox; editing is true only between Edit and the
	/// next Commit or loss of focus, so each edit is written back once.
	/// </summary>
	internal class EditableTextColumn : SeriesSymbolColumnBase {
		protected const int RowHeight = 20;
		int editRow;
		protected NoKeyUpTextBox editor;
		bool editing;
		public EditableTextColumn () {
			editor = new NoKeyUpTextBox ();
			// Leaving the editor saves its text and hides it, so an edit is kept even if the grid
			// never calls Commit.
			editor.Leave += new EventHandler (this.OnEditorLeave);
		}

		protected override void Paint (
			Graphics g,
			Rectangle bounds,
			CurrencyManager source,
			int rowNum,
			Brush backBrush,
			Brush foreBrush,
			bool alignToRight) {
				System.Windows.Forms.DataGrid dataGrid = this.DataGridTableStyle.DataGrid;
				string text = this.GetColumnValueAtRow(source, rowNum).ToString();
				PaintBackgroundIfNeeded (g, dataGrid.ClientRectangle, bounds, rowNum);
				Rectangle textRect = DataGridTextBoxColumnBase.GetEditorBounds(bounds, RowHeight);
				this.DrawSeriesSymbol (g, ref bounds, rowNum, ref textRect);
				// Only the current row gets a text box frame, so it looks editable before Edit is
				// called.
				if (dataGrid.CurrentRowIndex == rowNum)
					Utils.DrawTextBoxFrame (g, textRect);
				SolidBrush brush = new SolidBrush (dataGrid.ForeColor);
				SizeF textSize = g.MeasureString (text, dataGrid.Font);
				// Shifts the text 4 pixels inside the frame and centres it vertically within the
				// cell.
				textRect = new Rectangle (textRect.X + 4, bounds.Y + (int)((bounds.Height - textSize.Height) / 2), textRect.Width - 4, textRect.Height);
				StringFormat format = new StringFormat ();
				format.FormatFlags |= StringFormatFlags.NoWrap;
				g.DrawString (text, dataGrid.Font, brush, textRect, format);
				brush.Dispose();
				format.Dispose();
		}

		protected override void Edit (
			CurrencyManager source,
			int rowNum,
			Rectangle bounds,
			bool readOnly,
			string instantText,
			bool cellIsVisible) {
				// Detached before Text is loaded below, so loading the cell value raises no change
				// event. Removing it first also stops a second subscription after repeated edits.
				editor.TextChanged -= new EventHandler (this.OnEditorTextChanged);
				Source = source;
				editing = true;
				editRow = rowNum;
				Rectangle editorRect = DataGridTextBoxColumnBase.GetEditorBounds(bounds, RowHeight);
				// With series attributes set, the editor moves 30 pixels right to leave the symbol
				// visible; a 100-pixel editor at X = 10 becomes 70 pixels wide at X = 40.
				if (this.seriesAttributes != null) {
					editorRect.Width -= 30;
					editorRect.Location = new Point (editorRect.X + 30, editorRect.Y);
				}
				editor.Text = this.GetColumnValueAtRow (source, rowNum).ToString();
				// Sharing the parent of the base column's TextBox places the editor on the same
				// surface as the grid's own editing control.
				editor.Parent = TextBox.Parent;
				editor.Bounds = editorRect;
				editor.Visible = true;
				editor.BringToFront ();
				editor.Select ();

				editor.TextChanged += new EventHandler (this.OnEditorTextChanged);
		}

		/// <summary>
		/// Always reports success. It writes only when an edit is still open, so a commit after
		/// OnEditorLeave has already saved does nothing.
		/// </summary>
		protected override bool Commit (CurrencyManager dataSource, int rowNum) {
			if (editing) {
				editing = false;
				this.SetColumnValueAtRow (dataSource, rowNum, editor.Text);
				this.Invalidate ();
			}
			return true;
		}

		void OnEditorTextChanged (object sender, EventArgs e) {
			// Fires on every keystroke with column -1 and no old value; the row is written only at
			// commit or leave.
			OnValueChangedEvent (editRow, -1, null, editor.Text);
		}

		void OnEditorLeave (object sender, EventArgs e) {
			if (editing) {
				this.SetColumnValueAtRow (Source, editRow, editor.Text);
				editing = false;
				this.Invalidate();
			}
			editor.Hide();
		}

	}

	/// <summary>
	/// Adds access to the series attributes and ties GetEnabled/SetEnabled to useHighlight.
	/// </summary>
	internal class SeriesEditableColumn : EditableTextColumn {
		public SeriesAttributesCollection GetSeriesAttributes () {
			return seriesAttributes;
		}
		public void SetSeriesAttributes (SeriesAttributesCollection attributes) {
			seriesAttributes = attributes;
		}
		public bool GetEnabled () {
			return useHighlight;
		}
		public void SetEnabled (bool enabled) {
			useHighlight = enabled;
		}

		public SeriesEditableColumn () {
		}
	} 
	/// <summary>
	/// Drop-down column. rowIndex and Source record the cell being edited so the combo's events
	/// know which row to update.
	/// </summary>
	public class DataGridComboBoxColumn : DataGridTextBoxColumnBase {
		protected const int ComboHeight = 22;
		protected NoKeyUpCombo comboBox;
		protected int rowIndex;
		bool editing;
		public DataGridComboBoxColumn () {
			comboBox = new NoKeyUpCombo ();
			comboBox.Leave += new EventHandler (this.OnComboLeave);
			comboBox.SelectedIndexChanged += new System.EventHandler(ComboIndexChanged);
			comboBox.SelectionChangeCommitted += new System.EventHandler(ComboStartEditing);
		}
		/// <summary>
		/// Leaves comboBox unset so a subclass can supply its own control through PrepareComboBox.
		/// That must happen before any Edit or Paint uses it.
		/// </summary>
		protected DataGridComboBoxColumn (bool noCombo) {
		}

		protected void PrepareComboBox (NoKeyUpCombo combo) {
			comboBox = combo;
			comboBox.Leave += new EventHandler (this.OnComboLeave);
			comboBox.SelectedIndexChanged += new System.EventHandler(ComboIndexChanged);
			comboBox.SelectionChangeCommitted += new System.EventHandler(ComboStartEditing);
		}
		public ComboBox ColumnComboBox {
			get { return comboBox; }
		}

		/// <summary>
		/// SelectionChangeCommitted fires only on user choices, so only those open an edit and
		/// notify the grid that editing has begun.
		/// </summary>
		protected void ComboStartEditing (object sender, EventArgs e) {
			editing = true;
			base.ColumnStartedEditing ((Control)sender);
		}

		/// <summary>
		/// Compares the cell's current text with the combo's and acts only when they differ,
		/// raising the change event before writing the new text to the row.
		/// </summary>
		protected void ComboIndexChanged (object sender, EventArgs e) {
			string oldValue = this.GetColumnValueAtRow(Source, rowIndex).ToString();
			if (!oldValue.Equals (comboBox.Text)) {
				OnValueChangedEvent (rowIndex, ColumnNum, oldValue, comboBox.Text);
				this.SetColumnValueAtRow (Source, rowIndex, comboBox.Text);
			}
		}

		void OnComboLeave (object sender,EventArgs e) {
			if (editing) {
				this.SetColumnValueAtRow (Source, rowIndex, comboBox.Text);
				editing = false;
				this.Invalidate();
			}
			comboBox.Hide ();
		}
		protected override void Edit (
			CurrencyManager source,
			int rowNum,
			Rectangle bounds,
			bool readOnly,
			string instantText,
			bool cellIsVisible) {
				rowIndex = rowNum;
				Source = source;

				// Unhooked while AssignComboValue loads the cell value, so loading is not mistaken
				// for a user selection and written back.
				comboBox.SelectedIndexChanged -= new System.EventHandler(ComboIndexChanged);
				comboBox.Visible = false;
				comboBox.Parent = TextBox.Parent;
				Rectangle comboRect = DataGridTextBoxColumnBase.GetEditorBounds(bounds, ComboHeight);
				comboBox.Bounds = comboRect;

				AssignComboValue (rowNum);

				comboBox.SelectedIndexChanged += new System.EventHandler(ComboIndexChanged);

				comboBox.Visible = true;
				comboBox.BringToFront ();
				comboBox.Focus ();
				// Opens the list at once, so one click on the cell shows its choices.
				comboBox.DroppedDown = true;
		}
		/// <summary>
		/// Subclasses override this to map the stored value onto a combo item instead of plain
		/// text.
		/// </summary>
		protected virtual void AssignComboValue (int rowNum) {
			comboBox.Text = this.GetColumnValueAtRow(Source, rowNum).ToString();
		}
		protected override bool Commit (CurrencyManager dataSource, int rowNum) {
			if (editing) {
				editing = false;
				this.SetColumnValueAtRow (dataSource, rowNum, comboBox.Text);
			}
			return true;
		}

		protected override void Paint (
			Graphics g,
			Rectangle bounds,
			CurrencyManager source,
			int rowNum,
			Brush backBrush,
			Brush foreBrush,
			bool alignToRight) {
				System.Windows.Forms.DataGrid dataGrid = this.DataGridTableStyle.DataGrid;
				string str = this.GetColumnValueAtRow(source, rowNum).ToString();
				PaintBackgroundIfNeeded (g, dataGrid.ClientRectangle, bounds, rowNum);
				Rectangle cellRect = DataGridTextBoxColumnBase.GetEditorBounds(bounds, ComboHeight);
				Utils.DrawTextBoxFrame (g, cellRect);
				// The 17-pixel button sits 18 pixels in from the right edge; in a 100-pixel cell
				// at X = 0 it spans 82 to 99.
				Utils.DrawDropDownButton (g, new Rectangle (cellRect.Right-18, cellRect.Y + 1, 17,19));
				// Shrinks by one pixel on each side, then removes 20 pixels of width for the
				// button and shifts the text one more pixel right and down. A 100-pixel cell
				// leaves text from 2 to 80.
				cellRect.Inflate (-1, -1);
				cellRect.Width -= 20;
				cellRect.Y += 1;
				cellRect.X += 1;
				SolidBrush br = new SolidBrush (DataGridTableStyle.ForeColor);
				StringFormat format = new StringFormat (StringFormatFlags.NoWrap);
				format.LineAlignment = StringAlignment.Center;
				g.DrawString (str, dataGrid.Font, br, cellRect, format);
				format.Dispose ();
				br.Dispose ();
		}

	}

	/// <summary>
	/// Combo column whose cells hold the integer text of a command and are drawn as that command's
	/// picture.
	/// </summary>
	internal class CommandComboColumn : DataGridComboBoxColumn {
		public CommandComboColumn (CommandCollection commands, bool showText) : base (true) {
				// Builds the list from the fixed item range 27 to 41 with no initial selection,
				// then wires it through PrepareComboBox in place of the default combo.
				NoKeyUpCombo combo = CreateCommandComboBox (commands, 27, 41, -1, showText);
				PrepareComboBox (combo);
		}

		internal static CommandComboBox CreateCommandComboBox (CommandCollection commands, int first, int last, int selected, bool showText) {
				CommandComboBox combo = new CommandComboBox (commands);
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
				// The drop-down width is set to 121 only when the combo is not suspending
				// selection.
				if (!combo.GetSuspendSelection ()) {
					combo.DropDownWidth = 121;
				}
				combo.SyncItems (first, last, selected, showText);
				return combo;
		}

		protected override void AssignComboValue (int rowNum) {
			string value = this.GetColumnValueAtRow(Source, rowNum).ToString();
			// Selects the item equal to the parsed integer, so the stored text must be a whole
			// number.
			base.comboBox.SelectedItem = System.Int32.Parse(value);
		}

		protected override void Paint (
			Graphics g,
			Rectangle bounds,
			CurrencyManager source,
			int rowNum,
			Brush backBrush,
			Brush foreBrush,
			bool alignToRight) {
				System.Windows.Forms.DataGrid dataGrid = this.DataGridTableStyle.DataGrid;
				string value = this.GetColumnValueAtRow(source, rowNum).ToString();
				PaintBackgroundIfNeeded (g, dataGrid.ClientRectangle, bounds, rowNum);
				Rectangle cellRect = DataGridTextBoxColumnBase.GetEditorBounds(bounds, ComboHeight);
				bool isCurrent = dataGrid.CurrentRowIndex == rowNum;
				if (isCurrent)
					Utils.DrawTextBoxFrame (g, cellRect);

				// The cast holds because the constructor always installs a CommandComboBox.
				CommandComboBox commandCombo = (CommandComboBox)comboBox;
				Bitmap image = commandCombo.GetCommandImage (System.Int32.Parse (value));
				g.DrawImage (image, new Point (cellRect.X + 4, cellRect.Y + 3));

				// The frame and the drop-down button appear only on the current row, so other rows
				// show just the picture.
				if (isCurrent)
					Utils.DrawDropDownButton (g, new Rectangle (cellRect.Right - 18, cellRect.Y + 1, 17, 19));
		}
	}

	/// <summary>
	/// Swallows WM_KEYUP before the base handler sees it, so key-up handling in the text box never
	/// runs.
	/// </summary>
	[ToolboxItem (false)]
	internal class NoKeyUpTextBox : TextBox {
		const int WM_KEYUP = 0x101;
		protected override void WndProc (ref Message m) {
			if (m.Msg == WM_KEYUP)
				return;

			base.WndProc (ref m);
		}
	}

	/// <summary>
	/// Combo counterpart of NoKeyUpTextBox: every WM_KEYUP message is discarded and all other
	/// messages pass through unchanged.
	/// </summary>
	[ToolboxItem (false)]
	public class NoKeyUpCombo : ComboBox {
		private const int WM_KEYUP = 0x101;
		protected override void WndProc (ref Message m) {
			if (m.Msg == WM_KEYUP)
				return;
			base.WndProc (ref m);
		}
	}
}
