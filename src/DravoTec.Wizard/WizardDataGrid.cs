/*
 * Paints a DataGrid with its own background, column separator lines and an outline around the
 * current row, and builds the column objects that fill it. WizardDataGrid keeps its drawing
 * options as bits in one flags field. Each column's Paint calls PaintBackgroundIfNeeded, which
 * fills the cell according to those bits and, for the current row, hands the cell to
 * PaintRowBackground so the grid gathers the row's bounds. OnPaint runs the base painting first,
 * then draws separators and outlines the gathered rectangle, so cell painting must happen before
 * the outline. CreateColumn turns a ColumnStructure's control type into a configured column and
 * copies its header, mapping name, width and index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public sealed class WizardDataGrid : DataGrid
	{
		/// <summary>
		/// Header height in physical pixels, scaled once from 20 logical units; VisibleDataHeight,
		/// OnPaint and MakeIntegralHeight all use it to place the header line and size the grid.
		/// </summary>
		public static int ColumnHeaderHeight	= Utils.LogicalToPhysical(20);

		/// <summary>
		/// Union of the current row's cell rectangles, grown by PaintRowBackground while cells
		/// paint and outlined at the end of OnPaint; it keeps its last value between paints.
		/// </summary>
		private Rectangle selectedRowBounds;
		
		/// <summary>
		/// Bits stored in flags; each Draw property sets or clears one of them, and the two
		/// gradient setters keep GradientAll and GradientAlternating from being on together.
		/// </summary>
		[Flags]
		private enum DrawFlags
		{
			None				= 0x000,
			GradientAll			= 0x001,
			GradientAlternating	= 0x002,
			ColumnSeparators		= 0x004,
			Transparent			= 0x008,
			ShowSelected	= 0x010,
			BackgroundAlternating = 0x20,
			SelectedRow         = 0x40,
		}
		
		/// <summary>
		/// These defaults match the DefaultValue attributes: whole-background fill, separators and
		/// transparency on, everything else off.
		/// </summary>
		private DrawFlags	flags  = DrawFlags.GradientAll | DrawFlags.ColumnSeparators | DrawFlags.Transparent;

		/// <summary>
		/// Constructor.
		/// </summary>
		public WizardDataGrid()
		{
			// Double buffering lets the layered painting in OnPaint (background, base grid, lines,
			// outline) reach the screen in one step.
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			BorderStyle = BorderStyle.None;
			CaptionVisible = false;
			FlatMode = true;
			AllowSorting = false;
			BackgroundColor = Color.Transparent;
		}

		#region Override members

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Delta is 120 per notch, so one forward notch with 3 scroll lines gives 120 * 3 /
			// -120 = -3, scrolling up three rows; multiplying before dividing keeps a small delta
			// such as 40 from truncating to zero (40 * 3 / -120 = -1).
			ScrollPosition += e.Delta * SystemInformation.MouseWheelScrollLines / -120;
			base.OnMouseWheel (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			HitTestInfo hti = HitTest(e.X, e.Y);
			// Moves over a column or row border never reach the base grid, so it gets no chance to
			// react to a resize position.
			if (
				hti.Type == HitTestType.ColumnResize
				||
				hti.Type == HitTestType.RowResize
				)
				return;
			else
				base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			HitTestInfo hti = HitTest(e.X, e.Y);
			// Same test as in OnMouseMove: a press on a border is swallowed, so no resize drag can
			// start.
			if (
				hti.Type == HitTestType.ColumnResize
				||
				hti.Type == HitTestType.RowResize
				)
				return;
			// Columns that fill the cells exactly are one too wide for Mono's grid: it scrolls a
			// press on the last column to that column's start through a horizontal bar it never
			// ranged (ArgumentOutOfRangeException). The last column gives up a pixel.
			DataGridTableStyle style = TableStyles.Count > 0 ? TableStyles[0] : null;
			if (style != null && style.GridColumnStyles.Count > 0)
			{
				int width = 0;
				foreach (DataGridColumnStyle column in style.GridColumnStyles)
					width += column.Width;
				if (width == ClientSize.Width - (style.RowHeadersVisible ? style.RowHeaderWidth : 0))
					style.GridColumnStyles[style.GridColumnStyles.Count - 1].Width--;
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Height of the painted rows plus header, capped one pixel short of the control so the
		/// bottom line stays inside it. Example: 5 rows of 18 pixels and a 20-pixel header give
		/// 110, which becomes 99 in a 100-pixel control; with no data source or a non-positive sum
		/// it is 0.
		/// </summary>
		internal int VisibleDataHeight
		{
		    get
		    {
		        int dataHeight = VisibleRowCount * PreferredRowHeight
		            + (ColumnHeadersVisible ? ColumnHeaderHeight : 0);
		        if (dataHeight <= 0 || DataSource == null)
		            dataHeight = 0;
		        else
		            dataHeight = Math.Min(dataHeight, Height - 1);
		        return dataHeight;
		    }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			int dataHeight = VisibleDataHeight;
			// The area below the rows is filled from 2 pixels above dataHeight; base.OnPaint then
			// paints the rows over the overlap.
			if ((flags & DrawFlags.Transparent) != 0)
			{
				Brush backgroundBrush = DravoTec.Designer.ShadowedForm.CreateBackgroundBrush(ClientRectangle);
				try
				{
					e.Graphics.FillRectangle(backgroundBrush, new Rectangle(0, dataHeight - 2, 
						Width, Height - dataHeight + 2));
				}
				finally
				{
					backgroundBrush.Dispose();
				}
			}

			// With no table style there are no columns to paint, so only the background is shown.
			if (TableStyles.Count > 0)
				base.OnPaint (e);

			if (DrawColumnSeparators && TableStyles.Count > 0)
			{
				// x walks the left edge of each column, giving a vertical line at every column
				// start; after the loop x-- puts the right border on the last column's final
				// pixel. Example: widths 50 and 70 draw lines at 0 and 50 and the right border at
				// 119.
				int x = 0;
				Pen gridLinePen = new Pen(TableStyles[0].GridLineColor);
				try
				{
					foreach (DataGridColumnStyle column in TableStyles[0].GridColumnStyles)
					{
						e.Graphics.DrawLine(gridLinePen, new Point(x, 0), new Point(x, dataHeight));
						x += column.Width;
					}
					x--;
					e.Graphics.DrawLine(gridLinePen, new Point(0, 0), new Point(x, 0));
					e.Graphics.DrawLine(gridLinePen, new Point(0, 0), new Point(0, dataHeight));
					e.Graphics.DrawLine(gridLinePen, new Point(x, 0), new Point(x, dataHeight));
					if (ColumnHeadersVisible)
						e.Graphics.DrawLine (gridLinePen, new Point (0, ColumnHeaderHeight - 1), new Point (x, ColumnHeaderHeight - 1));
					e.Graphics.DrawLine (gridLinePen, new Point (0, dataHeight), new Point (x, dataHeight));
				}
				finally
				{
					gridLinePen.Dispose();
				}

				// Anything right of the last column is covered with the background brush, from x +
				// 1 to the control's right edge.
				if ((flags & DrawFlags.Transparent) != 0 && x + 1 < Width)
				{
					Brush fillBrush = DravoTec.Designer.ShadowedForm.CreateBackgroundBrush(ClientRectangle);
					try
					{
						e.Graphics.FillRectangle(fillBrush, new Rectangle(x + 1, 0, Width - x - 1, Height - 1));
					}
					finally
					{
						fillBrush.Dispose();
					}
				}
			}

			// The outline is drawn only when bounds have been collected and the current row is in
			// view; with ScrollPosition 10 and VisibleRowCount 5 the test accepts rows 10 to 14.
			// The row index goes into the columnNum parameter, which the outline branch does not
			// read.
			if (DrawShowSelected && !selectedRowBounds.IsEmpty)
			{
				int currentRow = CurrentRowIndex;
				if (currentRow >= ScrollPosition && currentRow < (ScrollPosition + VisibleRowCount))
					PaintRowBackground (e.Graphics, CurrentRowIndex, selectedRowBounds, false);
			}
		}

		/// <summary>
		/// Serves two phases: with fillCell true, PaintBackgroundIfNeeded calls it for each cell to
		/// fill the current row's cell and grow selectedRowBounds; with fillCell false, OnPaint
		/// calls it once to outline that union.
		/// </summary>
		internal void PaintRowBackground(Graphics g, int columnNum, Rectangle bounds, bool fillCell)
		{
			if (fillCell)
			{
				// Fill the cell of the current row and collect the row bounds.
				DataGridTableStyle table = TableStyles[0];
				Color backColor;
				// DrawSelectedRow picks the highlight colour; otherwise the table's alternating
				// colour marks the current row.
				if (DrawSelectedRow)
					backColor = Utils.HighLightBackgroundColor;
				else
					backColor = table.AlternatingBackColor;
				SolidBrush backBrush = new SolidBrush (backColor);
				g.FillRectangle (backBrush, bounds);
				backBrush.Dispose ();
				// Column 0 restarts the union so bounds from an earlier row or paint do not carry
				// over, and later columns extend it. Example: (0,40,50,18) and (50,40,70,18) give
				// (0,40,120,18).
				if (columnNum != 0)
					selectedRowBounds = Rectangle.Union (selectedRowBounds, bounds);
				else
					selectedRowBounds = bounds;
			}
			else
			{
				// Paint the selected row rectangle.
				bounds.X = 0;
				// DrawRectangle covers one pixel past the given size, so width and height shrink
				// by one: (0,40,120,18) outlines pixels 0 to 119 across and 40 to 57 down.
				bounds.Width -= 1;
				bounds.Height -= 1;
				Pen highlightPen = new Pen (Utils.HighLightBorderColor, 1);
				try
				{
					g.DrawRectangle (highlightPen, bounds);
				}
				finally
				{
					highlightPen.Dispose ();
				}
			}
		}

		protected override void GridVScrolled(object sender, ScrollEventArgs e)
		{
			base.GridVScrolled (sender, e);
			// Repainting the whole control after a scroll redraws the separators and outline at
			// the new position.
			Invalidate ();
		}

		#endregion

		#region Public methods

		public void MakeIntegralHeight (int rowHeight)
		{
			PreferredRowHeight = rowHeight;
			// Integer division drops any partial row: Height 120 with a 20-pixel header and
			// 18-pixel rows gives 100 / 18 * 18 + 20 = 110.
			Height = (Height - ColumnHeaderHeight) / rowHeight * rowHeight + ColumnHeaderHeight;
		}

		#endregion

		#region Properties

		[DefaultValue(true)]
		public bool DrawTransparent
		{
			get { return ((flags & DrawFlags.Transparent) != 0); }
			set 
			{ 
				if (value)
					flags |= DrawFlags.Transparent;
				else
					flags &= ~DrawFlags.Transparent;
			}
		}

		[DefaultValue(true)]
		public bool DrawGradientBackgroundAll
		{
			get { return ((flags & DrawFlags.GradientAll) != 0); }
			set 
			{ 
				if (value)
				{
					flags |= DrawFlags.GradientAll;
					// The other setter is called with false and only clears its own bit, so the
					// two setters never call each other in a loop.
					DrawGradientBackgroundAlternating = false;
				}
				else
					flags &= ~DrawFlags.GradientAll;
			}
		}

		[DefaultValue(false)]
		public bool DrawGradientBackgroundAlternating
		{
			get { return ((flags & DrawFlags.GradientAlternating) != 0); }
			set 
			{ 
				if (value)
				{
					flags |= DrawFlags.GradientAlternating;
					DrawGradientBackgroundAll = false;
				}
				else
					flags &= ~DrawFlags.GradientAlternating;
			}
		}

		[DefaultValue(true)]
		public bool DrawColumnSeparators
		{
			get { return ((flags & DrawFlags.ColumnSeparators) != 0); }
			set 
			{ 
				if (value)
					flags |= DrawFlags.ColumnSeparators;
				else
					flags &= ~DrawFlags.ColumnSeparators;
			}
		}

		[DefaultValue(false)]
		public bool DrawShowSelected
		{
			get { return ((flags & DrawFlags.ShowSelected) != 0); }
			set 
			{ 
				if (value)
					flags |= DrawFlags.ShowSelected;
				else
					flags &= ~DrawFlags.ShowSelected;
			}
		}

		[DefaultValue(false)]
		public bool DrawSelectedRow
		{
			get { return ((flags & DrawFlags.SelectedRow) != 0); }
			set 
			{ 
				if (value)
					flags |= DrawFlags.SelectedRow;
				else
					flags &= ~DrawFlags.SelectedRow;
			}
		}

		[DefaultValue(false)]
		public bool DrawBackgoundAlternating
		{
			get { return ((flags & DrawFlags.BackgroundAlternating) != 0); }
			set 
			{ 
				if (value)
					flags |= DrawFlags.BackgroundAlternating;
				else
					flags &= ~DrawFlags.BackgroundAlternating;
			}
		}

		public int ScrollPosition
		{
			get { return VertScrollBar.Value; }
			// Writing goes through GridVScrolled, which also invalidates, as if the scroll bar had
			// moved to the value.
			set { GridVScrolled (this, new ScrollEventArgs (ScrollEventType.SmallIncrement, value)); }
		}

		internal int ColumnCount
		{
			// Needs at least one table style to be present.
			get { return TableStyles[0].GridColumnStyles.Count; }
		}

		#endregion
	}

	/// <summary>
	/// Carries a cell's position and its values before and after a change; Row is fixed once built,
	/// while the others can be reassigned.
	/// </summary>
	public class DataGridValueChangedEventArgs : EventArgs
	{
		int _row, _col;
		object _oldValue, _newValue;
		public DataGridValueChangedEventArgs (int row, int column, object oldValue, object newValue)
		{
			_row = row;
			_col = column;
			_oldValue = oldValue;
			_newValue = newValue;
		}

		public int Column
		{
			get { return _col; }
			set { _col = value; }
		}

		public object OldValue
		{
			get { return _oldValue; }
			set { _oldValue = value; }
		}

		public object NewValue
		{
			get { return _newValue; }
			set { _newValue = value; }
		}

		public int Row
		{
			get { return _row; }
		}
	}

	public abstract class DataGridTextBoxColumnBase : DataGridTextBoxColumn
	{
		private DataGridValueChangedEventHandler DataGridValueChangedEvent;
		public event DataGridValueChangedEventHandler DataGridValueChanged
		{
			add
			{
				// Adding and removing handlers take the same lock, so concurrent subscriptions do
				// not lose a handler.
				lock (this)
				{
					DataGridValueChangedEvent += value;
				}
			}
			remove
			{
				lock (this)
				{
					DataGridValueChangedEvent -= value;
				}
			}
		}

		/// <summary>
		/// Constructor. 
		/// </summary>
		public DataGridTextBoxColumnBase()
		{
		}

		protected void OnValueChangedEvent (int changingRow, int changingColumn,  object oldValue, object newValue)
		{
			// With no subscribers nothing is raised and no event arguments are created.
			if (DataGridValueChangedEvent !=  null)
				DataGridValueChangedEvent(this, new DravoTec.Wizard.DataGridValueChangedEventArgs (changingRow, changingColumn, oldValue, newValue));
		}

		/// <summary>
		/// Attribute number linked to this column.
		/// </summary>
		public int ColumnNum
		{
			get {return columnNum;}
			set {columnNum = value;}
		}
		/// <summary>
		/// Stays -1 until CreateColumn assigns the index; PaintRowBackground treats 0 as the first
		/// column of a row.
		/// </summary>
		private int columnNum = -1;

		#region Reserved

		protected CurrencyManager Source
		{
			get { return source; }
			set { source = value; }
		}
		private CurrencyManager source;

		#endregion

		#region Protected methods

		protected void PaintBackgroundIfNeeded (Graphics g, Rectangle clientRect, Rectangle bounds, int rowNum)
		{
			// The cast requires the column to belong to a WizardDataGrid.
			WizardDataGrid owner = (WizardDataGrid)DataGridTableStyle.DataGrid;
			Brush backBrush = null;
			bool sel = owner.CurrentRowIndex == rowNum;
			// One fill per cell: the shared background for every row; or for even rows only, with
			// AlternatingBackColor on odd rows; or AlternatingBackColor for the current row alone;
			// otherwise BackColor.
			if (owner.DrawGradientBackgroundAll)
			{
				backBrush = DravoTec.Designer.ShadowedForm.CreateBackgroundBrush(clientRect);
			}
			else
				if (owner.DrawGradientBackgroundAlternating)
			{
				if (rowNum % 2 == 0)
				{
					backBrush = DravoTec.Designer.ShadowedForm.CreateBackgroundBrush(clientRect);
				}
				else
				{
					backBrush = new SolidBrush (DataGridTableStyle.AlternatingBackColor);
				}
			}
			else
				if (owner.DrawBackgoundAlternating && sel)
			{
				backBrush = new SolidBrush (DataGridTableStyle.AlternatingBackColor);
			}
			else
			{
				backBrush = new SolidBrush (DataGridTableStyle.BackColor);
			}
			if (backBrush != null)
			{
				g.FillRectangle(backBrush, bounds);
				backBrush.Dispose();
			}
			// The current row's cell is passed on so its bounds join the outline drawn at the end
			// of OnPaint.
			if (owner.DrawShowSelected && sel)
				owner.PaintRowBackground (g, ColumnNum, bounds, true);
		}

		public static DataGridTextBoxColumnBase CreateColumnObject (ColumnStructure column, int colNum)
		{
			// No command collection is passed, so a CommandComboColumn built this way receives
			// null commands.
			return CreateColumn (column, colNum, null, false);
		}
		internal static DataGridTextBoxColumnBase CreateColumn (ColumnStructure column, int colNum, WinForms.CommandCollection commands, bool isObj)
		{
			DataGridTextBoxColumnBase gridColumn = null;
			System.Type cellType = column.ControlType;
			if (cellType == typeof(DataGridLabelColumn))
				gridColumn = new DataGridLabelColumn ();
			else
				if (cellType == typeof(EditableTextColumn))
			{
				gridColumn = new EditableTextColumn ();
				EditableTextColumn cell = (EditableTextColumn)gridColumn;
				cell.TextBox.BorderStyle = BorderStyle.Fixed3D;
			}
			else
				if (cellType == typeof(SeriesEditableColumn))
			{
				gridColumn = new SeriesEditableColumn ();
				SeriesEditableColumn numCell = (SeriesEditableColumn) gridColumn;
				numCell.TextBox.BorderStyle = BorderStyle.Fixed3D;
			}
			else
				if (cellType == typeof(SeriesColumn))
			{
				gridColumn = new SeriesColumn ();
			}
			else
				if (cellType == typeof(CommandComboColumn))
			{
				gridColumn = new CommandComboColumn (commands, isObj);
			}
			else
				if (cellType == typeof(DataGridComboBoxColumn))
			{
				DataGridComboBoxColumn combo = new DataGridComboBoxColumn ();
				ComboBox box = combo.ColumnComboBox;
				// Clearing first leaves only this structure's choices, and DropDownList limits the
				// user to them.
				box.Items.Clear ();
				box.Items.AddRange (column.ComboBoxStrings);
				box.DropDownStyle = ComboBoxStyle.DropDownList;
				gridColumn = combo;
			}
			else
				return null;
			gridColumn.HeaderText = column.HeaderText;
			gridColumn.MappingName = column.MappingName;
			gridColumn.Width = column.Width;
			gridColumn.ColumnNum = colNum;
			return gridColumn;
		}

		#endregion

		/// <summary>
		/// Centres an editor of the given height, with 3-pixel side margins; cells no taller than
		/// height + 2 use a fixed 2-pixel top offset. Example: rect (10,20,100,30) and height 20
		/// give (13,25,94,19).
		/// </summary>
		internal static Rectangle GetEditorBounds (Rectangle rect, int height)
		{
			int y = rect.Y + 2;
			if (rect.Height > height + 2)
				y = rect.Y + (rect.Height - height) / 2;
			return new Rectangle (rect.X + 3, y, rect.Width - 6, height - 1);
		}
	}
}
