/*
 * Shows the values of the host chart's data in a bar docked beside the chart, with one grid
 * direction holding series and the other holding points. ComputeLayout reads the ambient's scale
 * info into two GridAxis states, one per screen direction, plus cellWidth, rowHeight, dataArea and
 * bounds. Painting, hit testing, highlighting and the in-place editor all read that shared state.
 * Any setting that changes counts or sizes sets layoutDirty, so the next paint or size query runs
 * ComputeLayout before using it. The path from a screen cell to a series and point goes through
 * HitTestCell, then ComputeCellRange and GetAxisPosition, which skip hidden series. Edits made in
 * the TextBox return through SetCellValue into the X or Y data, or into the header labels.
 */
namespace DravoTec.WinForms {
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.ComponentModel;
	using System.Windows.Forms;

	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;

	/// <summary>
	/// The data grid window
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public sealed partial class DataGrid : DockableBar, IRequiresAmbient, IPersistable, IUIObject, IScrollBarContainer, IDockableBarMouse, IHitTest, IHighlightSource, IHighlightTarget {
		private const int MinimumDataColumns		= 2;
		private const int SingleStep				= 1;
		/// <summary>
		/// Default cap, in percent of the chart's total size, that the BestSize event applies to
		/// the grid; zero turns the cap off.
		/// </summary>
		private const int DefaultMaxSizePercentage	= 25;
		private const int DataGridZOrder			= 20;
		/// <summary>
		/// Menu id returned by GetCommandMenu.
		/// </summary>
		private const int DataGridMenu				= 99;
		/// <summary>
		/// Added to the current Dock value to form the id of the dock command that GetCommandMenu
		/// marks as checked.
		/// </summary>
		private const int DockCommandBase			= 29540;
		/// <summary>
		/// Value written into the data when an edited cell or shared X label is left empty.
		/// </summary>
		private const double HiddenValue			= 1e+108;
		private IAmbient			ambient;
		/// <summary>
		/// Chart data the grid shows, either raw or processed, chosen in ComputeLayout and cleared
		/// on Dispose; OnEditorLostFocus does nothing while it is null.
		/// </summary>
		private IDataEx				data;
		/// <summary>
		/// Set whenever counts, fonts or sizes change, and cleared by ComputeLayout; painting and
		/// compact sizing recompute the layout while it is set.
		/// </summary>
		private bool				layoutDirty;
		/// <summary>
		/// Per-direction layout state: horizontalScroll describes screen columns and verticalScroll
		/// screen rows, whichever of series or points they hold after SwapScrollState.
		/// </summary>
		private GridAxis			horizontalScroll;
		private GridAxis			verticalScroll;
		private bool				hasTextExtent;
		/// <summary>
		/// True when the shown data is the raw data; double-click editing is allowed only then.
		/// </summary>
		private bool				usesRawDataSource;
		/// <summary>
		/// True when columns are aligned with the chart's plot marks, so cell width, scroll
		/// position and visible count come from the chart's scale info instead of from the grid.
		/// </summary>
		private bool				chartSizeActive;
		/// <summary>
		/// Extra pixels left over after dividing the data width by the visible column count;
		/// GetCellBounds and SetDataArea spread them across the columns.
		/// </summary>
		private int					pixelRemainder;
		/// <summary>
		/// True when series run along columns and points along rows; the GridAxis roles are swapped
		/// to match.
		/// </summary>
		private bool				isVertical;
		/// <summary>
		/// True when X values are shown per series, giving each series two rows (X then Y) along
		/// the series direction.
		/// </summary>
		private bool				useLabelAxis;
		/// <summary>
		/// True when one shared set of X values replaces the point header labels.
		/// </summary>
		private bool				xValuesShared;
		private int					cellWidth;
		private int					rowHeight;
		/// <summary>
		/// Cell width before chart alignment or spreading widens it; GetContentSize uses it for the
		/// preferred size.
		/// </summary>
		private int					baseCellWidth;
		/// <summary>
		/// Area of the data cells only, below the header row and right of the header column; bounds
		/// is the whole grid area.
		/// </summary>
		private Rectangle			dataArea;
		private Rectangle			bounds;
		private AmbientFont			ambientFont;
		private AmbientColor		backColorDataAmbient, textColorDataAmbient;
		private AmbientColor		backColorAlternateAmbient, textColorAlternateAmbient;
		private AmbientColor		backColorHeaderAmbient, textColorHeaderAmbient;
		private AmbientColor		verticalGridAmbient, horizontalGridAmbient;
		private bool				showMarkers;
		private Interlaced			interlaced;
		private bool				showHeader;
		private ContentLayout		contentLayout;
		private bool				showHiddenSeries;
		private short				maxSizePercentage;
		private bool				hideXValues;
		private bool				useRawData;
		private bool				xValuesAsHeaders;
		private bool				readOnly;
		private CellAttributesCollection cells;
		/// <summary>
		/// Series and point under the cursor from the last hit test, returned as the hit context
		/// data.
		/// </summary>
		private SeriesPointIndex	hitIndex;
		private HighlightDataGridAttributes highlight;
		/// <summary>
		/// Text loaded into the editor; it is compared with the edited text to detect changes, and
		/// restored after a Tab key-up.
		/// </summary>
		private string				editText;
		/// <summary>
		/// Embedded scroll bar being dragged, from a left mouse down on it until mouse up or
		/// cancel; highlighting is suppressed meanwhile.
		/// </summary>
		private EmbeddedScrollBar	trackingScrollBar;
		/// <summary>
		/// Editor handlers kept so the same delegates can be detached when the editor closes.
		/// </summary>
		private EventHandler		lostFocusHandler;
		private KeyEventHandler		keyDownHandler, keyUpHandler;

		/// <summary>
		/// Initializes a new instance of DataGrid
		/// </summary>
		public DataGrid() : this(null) {
		}

		internal DataGrid(IAmbient ambient) : base(ElementColor.Control) {
			this.ambient			= ambient;
			showMarkers				= true;
			showHeader				= true;
			interlaced				= Interlaced.None;
			// A visible count of -1 marks an axis that has not been laid out yet.
			verticalScroll.visibleCount	= horizontalScroll.visibleCount = -1;
			xValuesAsHeaders		= true;
			// A selected index of -1 means no cell is being edited; the mouse and highlight
			// handlers only act while both stay at -1.
			verticalScroll.selectedIndex	= horizontalScroll.selectedIndex = -1;
			maxSizePercentage		= DefaultMaxSizePercentage;

			backColorDataAmbient		= new AmbientColor(ElementColor.BackColorData);
			textColorDataAmbient		= new AmbientColor(ElementColor.TextColorData);
			backColorAlternateAmbient	= new AmbientColor(ElementColor.BackColorDataAlt);
			textColorAlternateAmbient	= new AmbientColor(ElementColor.TextColorDataAlt);
			backColorHeaderAmbient		= new AmbientColor(ElementColor.BackColorHeader);
			textColorHeaderAmbient		= new AmbientColor(ElementColor.TextColorHeader);
			verticalGridAmbient			= new AmbientColor(ElementColor.GridLines);
			horizontalGridAmbient		= new AmbientColor(ElementColor.GridLines);
			ambientFont				= new AmbientFont();
			readOnly				= true;
			contentLayout			= ContentLayout.Spread;

			layoutDirty			= true;
			AutoSize			= true;
			Dock				= DockArea.Bottom;
			Flags				|= BarFlags.PaintBackground;
			Border				= DockBorder.None;
			ExternalGap			= 5;
			ZOrder				= DataGridZOrder;

			// Without an ambient the highlight attributes are created later, when SetAmbient
			// supplies one.
			if (this.ambient != null)
				EnsureHighlightAttributes();
		}

		/// <summary>
		/// Runs on BarEvent.Init so the bar's compact flag matches the content layout before the
		/// first size request.
		/// </summary>
		private void InitializeLayout() {
			ApplyCompactMode();
		}

		/// <summary>
		/// Used to clean up resources
		/// </summary>
		protected override void Dispose(bool disposing) {
			// The ambient font is disposed after the base cleanup, and the data reference is
			// dropped so a late LostFocus from the editor exits early.
			base.Dispose(disposing);

			ambientFont.Dispose();

			data = null;
		}

		/// <summary>
		/// Attaching to a chart spreads the ambient to the cell styles and highlight attributes and
		/// forces a fresh layout, since fonts, colors and data all come from it.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
			AmbientUtils.SetAmbient(cells, ambient);

			EnsureHighlightAttributes();
			layoutDirty = true;
		}

		/// <summary>
		/// Reads or writes the persisted settings under fixed key names; each default passed here
		/// is not stored when the value matches it. After loading, the orientation is read again
		/// and the compact flag is re-applied so the restored layout setting takes effect.
		/// </summary>
		void IPersistable.Serialize(bool loading, IPersistBase persist) {
			base.Serialize(loading, persist);

			ambientFont.Serialize("Font", persist);
			contentLayout		= (ContentLayout)persist.Serialize("ContentLayout", contentLayout, ContentLayout.Spread);
			interlaced			= (Interlaced)persist.Serialize("Interlaced", interlaced, Interlaced.None);
			backColorDataAmbient.Serialize("BackColorData", persist);
			textColorDataAmbient.Serialize("TextColorData", persist);
			backColorAlternateAmbient.Serialize("BackColorDataAlternate", persist);
			textColorAlternateAmbient.Serialize("TextColorDataAlternate", persist);
			verticalGridAmbient.Serialize("VerticalGridColor", persist);
			horizontalGridAmbient.Serialize("HorizontalGridColor", persist);
			backColorHeaderAmbient.Serialize("BackColorHeader", persist);
			textColorHeaderAmbient.Serialize("TextColorHeader", persist);
			persist.Serialize("ShowMarkers", ref showMarkers, true);
			persist.Serialize("ShowHeader", ref showHeader, true);
			persist.Serialize("ShowHiddenSeries", ref showHiddenSeries, false);
			persist.Serialize("MaxSizePercentage", ref maxSizePercentage, DefaultMaxSizePercentage);
			persist.Serialize("ReadOnly", ref readOnly, true);
			persist.Serialize("UseRawData", ref useRawData, false);
			persist.Serialize("XValuesAsHeaders", ref xValuesAsHeaders, true);
			cells			= (CellAttributesCollection)persist.Serialize("Cells", cells, "CellAttributesCollection", ObjFlags.Create);
			highlight		= (HighlightDataGridAttributes)persist.Serialize("Highlight", highlight, "HighlightDataGridAttributes", ObjFlags.None);

			// Scroll positions persist as the first visible column and row; ComputeScrollRanges
			// later clamps them to the real range.
			persist.Serialize("FirstColumn", ref horizontalScroll.scrollOffset, 0);
			persist.Serialize("FirstRow", ref verticalScroll.scrollOffset, 0);

			isVertical			= IsVertical;
			ApplyCompactMode();
		}

		/// <summary>
		/// Does nothing while the grid has no ambient.
		/// </summary>
		private void RepaintWithFlags(RepaintFlags flags) {
			if (ambient != null)
				ambient.Repaint(flags);
		}

		/// <summary>
		/// Keeps highlight attributes that already exist, for example loaded by Serialize, and
		/// points them back at this grid; otherwise it creates new ones. In both cases they get the
		/// current ambient and control.
		/// </summary>
		private void EnsureHighlightAttributes() {
			IHighlightTarget target = this;
			if (highlight != null)
				highlight.Target	= target;
			else
				highlight				= new HighlightDataGridAttributes(target);

			AmbientUtils.SetAmbient(highlight, ambient);
			highlight.Control			= Control;
		}

		/// <summary>
		/// Called by an embedded scroll bar while it moves; the new position becomes the first
		/// visible row or column, and the grid repaints at once.
		/// </summary>
		void IScrollBarContainer.UpdateScrollPosition(EmbeddedScrollBar scrollbar) {
			if (scrollbar.Horizontal)
				horizontalScroll.scrollOffset	= scrollbar.Position;
			else
				verticalScroll.scrollOffset		= scrollbar.Position;

			Repaint();
		}

		/// <summary>
		/// Decides whether the cell under the cursor starts a chart highlight and which series and
		/// point it stands for. Nothing is highlighted while a scroll bar is being dragged or
		/// outside the cells. Header cells yield a series or a point of -1 and always highlight.
		/// Data cells refuse immediate mode and then follow the DataCells style: None refuses,
		/// Series drops the point, and Auto drops the point unless the gallery type is a one-series
		/// type.
		/// </summary>
		bool IHighlightSource.IsHighlight(Chart chart, Point cursor, HighlightEventArgs e) {
			if(trackingScrollBar!=null)
				return false;

			int row, column;
			if (!HitTestCell(cursor.X, cursor.Y, out row, out column))
				return false;

			int nSeries, nPoint;
			ComputeCellRange(row, column, out nSeries, out nPoint);
			if (nSeries != -1 && nPoint != -1) {
				if ((e.Mode & HighlightModes.Immediate) != 0)
					return false;

				switch (highlight.DataCells) {
					case DataGridHighlightStyle.None:
						return false;
					case DataGridHighlightStyle.Auto:
						if ((ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries) == 0)
							nPoint = -1;
						break;
					case DataGridHighlightStyle.Series:
						nPoint = -1;
						break;
				}
			}

			// Immediate mode is requested only after the data-cell checks above, which refuse a
			// request that already carries it.
			if (highlight.Immediate)
				e.Mode |= HighlightModes.Immediate;

			// The connected flag comes from the series' own type when a series is known, and from
			// the global attributes for a whole-point highlight.
			GalleryProp dwTypeProp;
			if (nSeries >= 0)
				dwTypeProp = chart.Series[nSeries].TypeProp;
			else
				dwTypeProp = ambient.GlobalAttributes.typeProp;

			bool bConnected = (dwTypeProp & GalleryProp.Connected) != 0;
			e.Resolver = new SeriesPointResolver(chart, nSeries, nPoint, null, false, bConnected);
			return true;
		}

		void IHighlightSource.ResetMouse() {
			ResetMouseEventArgs();
		}

		/// <summary>
		/// Turns a pixel position into grid row and column, where column 0 is the header column
		/// and, when shown, row 0 is the header row. Example: headerSize 60, cellWidth 50 and
		/// rowHeight 20 put x = 135, y = 45 at column (75 / 50) + 1 = 2 and row 2. Positions past
		/// the visible cells give -1, -1 and false; the header corner is also rejected. Scroll
		/// offsets are added last, so data indices are absolute while the header row and column
		/// stay 0.
		/// </summary>
		private bool HitTestCell(int x, int y, out int row, out int column) {
			x -= bounds.X;
			y -= bounds.Y;

			if (x < verticalScroll.headerSize)
				column = 0;
			else
				column = (x - verticalScroll.headerSize) / cellWidth + 1;
			row = y / rowHeight;

			if (verticalScroll.totalCount == 0 || horizontalScroll.totalCount == 0)
				return false;

			// The header row takes one extra row on screen beyond the visible data rows.
			int rowCount = showHeader ? verticalScroll.visibleCount + 1 : verticalScroll.visibleCount;
			if (column > horizontalScroll.visibleCount || row >= rowCount) {
				if (column + row > 0 || !showHeader) {
					column = row = -1;
					return false;
				}
			}

			if (!showHeader || row > 0)
				row += verticalScroll.scrollOffset;
			if (column > 0)
				column += horizontalScroll.scrollOffset;

			return row != 0 || column != 0 || !showHeader;
		}

		/// <summary>
		/// Inverse of HitTestCell: absolute row and column become a screen rectangle, with the
		/// header column at the left edge and row 0 at the top. The one-pixel inset leaves the grid
		/// lines uncovered. The remainder shift spreads leftover pixels the way the painting code
		/// does; for example, a remainder of 6 over 4 visible columns moves the second visible
		/// column right by 3 pixels.
		/// </summary>
		private Rectangle GetCellBounds(int row, int column) {
			Rectangle r = bounds;
			if (column == 0)
				r.Width		= verticalScroll.headerSize - 1;
			else {
				r.X			+= verticalScroll.headerSize + (column - 1 - horizontalScroll.scrollOffset) * cellWidth + 1;
				r.Width		= cellWidth - 1;
			}
			if (row != 0)
				r.Y			+= (row - verticalScroll.scrollOffset) * rowHeight + 1;

			r.Height = rowHeight - 1;
			r.Offset(pixelRemainder * (column - horizontalScroll.scrollOffset) / horizontalScroll.visibleCount, 0);
			return r;
		}

		/// <summary>
		/// Returns the editable text of the selected cell. The header column gives the row label,
		/// the header row gives the column label, and a data cell gives its value in edit format
		/// divided by the axis scale unit. With paired X/Y rows two rows share one series label,
		/// hence the step of 2. A missing text becomes an empty string, so editText is never null
		/// when SetCellValue compares it.
		/// </summary>
		private string GetLabelText(out Axis axis) {
			string text;

			axis = null;
			if (horizontalScroll.selectedIndex == 0) {
				int step = (useLabelAxis && !isVertical) ? 2 : 1;
				ILabelCollection labels = GetLabels(!isVertical);
				text = labels[GetAxisPosition(showHeader ? verticalScroll.selectedIndex - 1 : verticalScroll.selectedIndex, true) / step];
			}
			else if (verticalScroll.selectedIndex == 0 && showHeader) {
				int step = (useLabelAxis && isVertical) ? 2 : 1;
				ILabelCollection labels = GetLabels(isVertical);
				text = labels[GetAxisPosition(horizontalScroll.selectedIndex - 1, false) / step];
			}
			else {
				double markValue = GetValueAt(showHeader ? verticalScroll.selectedIndex - 1 : verticalScroll.selectedIndex, horizontalScroll.selectedIndex - 1, out axis, true);
				if (DataValues.IsHiddenValue(markValue))
					text = null;
				else
					text = axis.GetValueFormat().FormatForEdit(markValue / axis.ScaleUnit);
			}

			if (text != null)
				return text;
			return string.Empty;
		}

		/// <summary>
		/// The vertical argument is relative to the orientation, so it picks the series or the
		/// point collection whichever screen direction holds it. Shared X values on the point axis
		/// are offered as a collection over the X data, so header edits go straight into the X
		/// values.
		/// </summary>
		private ILabelCollection GetLabels(bool vertical) {
			ILegendItemCollection items;
			if (vertical != isVertical)
				items = verticalScroll.labels;
			else
				items = horizontalScroll.labels;

			if (xValuesShared && items is AxisX)
				return new XValueLabelCollection(items as Axis, data);
			return items.Labels;
		}

		/// <summary>
		/// Arrows and Tab move the editor to another cell. Escape clears the selection before focus
		/// leaves, so the LostFocus commit finds no selection and the typed text is dropped. Return
		/// only moves focus away, and the LostFocus handler commits the text.
		/// </summary>
		private void OnEditorKeyDown(object sender, KeyEventArgs e) {
			TextBox txtBox = (TextBox)sender;
			Keys keyCode = e.KeyCode;

			if((keyCode >= Keys.Left && keyCode <= Keys.Down) || keyCode == Keys.Tab)
				e.Handled = NavigateCell(txtBox, e.KeyCode, e.Modifiers);
			else if(keyCode == Keys.Escape) {
				e.Handled = true;
				if (verticalScroll.selectedIndex != -1)
					highlight.LockHighlight(-1);
				verticalScroll.selectedIndex = horizontalScroll.selectedIndex = -1;
				ambient.SetFocus();
			} else if(keyCode == Keys.Return) {
				e.Handled = true;
				ambient.SetFocus();
			}
		}

		/// <summary>
		/// Runs on key-up, after Tab has already moved the editor. Because the multiline box
		/// accepts tabs, the keystroke may have typed a tab character; resetting to the loaded text
		/// removes it.
		/// </summary>
		private void OnEditorTabKey(object sender, KeyEventArgs e) {
			if(e.KeyCode == Keys.Tab) {
				TextBox tb = (TextBox)sender;
				tb.Text = editText;
				tb.SelectAll();
				e.Handled = true;
			} else
				e.Handled = false;
		}

		/// <summary>
		/// Moves the editor one cell and returns whether the key was consumed. Row is made
		/// header-inclusive even without a header, and column is 1-based. Left and Right need
		/// Control (Tab supplies it), so plain arrows keep moving the caret inside the text. Left
		/// from column 1 wraps to the last column of the previous row: with 5 columns, dH = 4 and
		/// dV = -1. Right wraps the other way, and Right or Down from a header cell does not move.
		/// A move out of range still consumes the key but leaves the editor in place. A valid move
		/// commits the current text, scrolls one step if the new cell is off screen, and loads the
		/// new cell's text.
		/// </summary>
		private bool NavigateCell(TextBox txtBox, Keys keyCode, Keys modifiers) {
			int row = verticalScroll.selectedIndex, column = horizontalScroll.selectedIndex;
			if (!showHeader)
				row++;

			int startRow = row, startColumn = column;
			int dH = 0, dV = 0;

			if (keyCode == Keys.Tab) {
				modifiers |= Keys.Control;
				keyCode = (modifiers & Keys.Shift) != 0 ? Keys.Left : Keys.Right;
			}

			switch(keyCode) {
				case Keys.Left:
					if ((modifiers & Keys.Control) == 0)
						return false;
					dH = -1;
					if (column == 1) {
						dH = horizontalScroll.totalCount - 1;
						dV = -1;
					}
					break;
				case Keys.Up:
					dV = -1;
					break;
				case Keys.Right:
					if ((modifiers & Keys.Control) == 0)
						return false;
					if (horizontalScroll.selectedIndex > 0) {
						dH = 1;
						if (column == horizontalScroll.totalCount) {
							dH = -(horizontalScroll.totalCount - 1);
							dV = 1;
						}
					}
					break;
				case Keys.Down:
					if (verticalScroll.selectedIndex > 0 || !showHeader)
						dV = 1;
					break;
				default:
					return false;
			}

			row += dV;
			column += dH;
			// Row 0 or below is refused only when the move would change row, so editing may stay
			// on the header row but never move onto it.
			if (row < 1 && row != startRow)
				return true;
			if (row > verticalScroll.totalCount)
				return true;
			if (column < 1 && column != startColumn)
				return true;
			if (column > horizontalScroll.totalCount)
				return true;

			SetCellValue(txtBox.Text);
			verticalScroll.selectedIndex += dV;
			horizontalScroll.selectedIndex += dH;

			// Scrolls only when the new cell falls outside the window, and by one step, clamped
			// between 0 and total minus visible.
			if (dV != 0 && (row <= verticalScroll.scrollOffset || row > verticalScroll.scrollOffset + verticalScroll.visibleCount)) {
				verticalScroll.scrollOffset += dV;
				verticalScroll.scrollOffset = Math.Max(verticalScroll.scrollOffset, 0);
				verticalScroll.scrollOffset = Math.Min(verticalScroll.scrollOffset, verticalScroll.totalCount - verticalScroll.visibleCount);
				Repaint();
			}

			if (dH != 0 && (column <= horizontalScroll.scrollOffset || column > horizontalScroll.scrollOffset + horizontalScroll.visibleCount)) {
				horizontalScroll.scrollOffset += dH;
				horizontalScroll.scrollOffset = Math.Max(horizontalScroll.scrollOffset, 0);
				horizontalScroll.scrollOffset = Math.Min(horizontalScroll.scrollOffset, horizontalScroll.totalCount - horizontalScroll.visibleCount);
				Repaint();
			}

			// fetch data
			Axis axis;
			editText = GetLabelText(out axis);
			txtBox.Text = editText;
			PositionEditor(txtBox);
			txtBox.SelectAll();
			UpdateEditorHighlight(true);
			return true;
		}

		/// <summary>
		/// Leaves the editor where it is when the selection lies outside the grid, for example
		/// while it is -1 after an Escape.
		/// </summary>
		private void PositionEditor(TextBox txtBox) {
			if (verticalScroll.selectedIndex < 0 || verticalScroll.selectedIndex > verticalScroll.totalCount ||
				horizontalScroll.selectedIndex < 0 || horizontalScroll.selectedIndex > horizontalScroll.totalCount)
				return;

			Rectangle rect = GetCellBounds(verticalScroll.selectedIndex, horizontalScroll.selectedIndex);
			txtBox.Location = rect.Location;
			txtBox.Size = rect.Size;
		}

		/// <summary>
		/// Closes the editor: commits the text, which does nothing if Escape already cleared the
		/// selection, drops the highlight, releases the lock taken in BeginCellEdit, clears the
		/// selection and detaches the handlers before returning focus to the chart. Security
		/// exceptions from the detaching or removing are caught so the remaining steps still run.
		/// </summary>
		private void OnEditorLostFocus(object sender, EventArgs e) {
			if (data == null)
				return;

			TextBox txtBox = (TextBox)sender;
			SetCellValue(txtBox.Text);
			UpdateEditorHighlight(false);

			// Tells the highlight manager to ignore this grid as a source.
			highlight.HighlightManager.Ignore(this);
			if (verticalScroll.selectedIndex != -1)
				highlight.LockHighlight(-1);
			verticalScroll.selectedIndex = horizontalScroll.selectedIndex = -1;
			try {
				txtBox.LostFocus -= lostFocusHandler;
				txtBox.KeyDown -= keyDownHandler;
				txtBox.KeyUp -= keyUpHandler;
			} catch(System.Security.SecurityException) {}
			ambient.SetFocus();
			try {
				txtBox.Hide();
				txtBox.Parent.Controls.Remove(txtBox);
				txtBox.Dispose();
			} catch(System.Security.SecurityException) {}
		}

		/// <summary>
		/// Does nothing when the chart's highlighting is disabled; otherwise it highlights the
		/// series and point of the edited cell, or clears the highlight when the editor closes.
		/// </summary>
		private void UpdateEditorHighlight(bool on) {
			if (!ambient.HighlightManager.Enabled)
				return;

			if (!on) {
				highlight.ClearHighlight();
				return;
			}

			int series, point;
			ComputeCellRange(verticalScroll.selectedIndex, horizontalScroll.selectedIndex, out series, out point);
			highlight.HighlightSeriesPoint(ambient as Chart, series, point);
		}

		/// <summary>
		/// Opens a borderless TextBox over the selected cell and returns false when nothing is
		/// selected or the editor cannot be wired. The highlight lock taken here is released by
		/// Escape or LostFocus. The header row uses header colors, while the header column and data
		/// cells use data colors. The edit back color is applied only when opaque.
		/// </summary>
		private bool BeginCellEdit() {
			if (verticalScroll.selectedIndex < 0 || horizontalScroll.selectedIndex < 0)
				return false;

			highlight.LockHighlight(1);
			TextBox txtBox = new TextBox();
			Axis axis;
			editText = GetLabelText(out axis);
			txtBox.Text = editText;
			txtBox.BorderStyle = BorderStyle.None;

			Color backColor, textColor;
			if (verticalScroll.selectedIndex == 0 && showHeader) {
				backColor = BackColorHeader;
				textColor = TextColorHeader;
			} else {
				textColor = TextColorData;
				backColor = BackColorData;
			}

			Color editBackColor, editOtherColor;
			ChartUtils.GetEditColors(backColor, out editBackColor, out editOtherColor);
			txtBox.CausesValidation = false;
			txtBox.ForeColor = textColor;
			if (editBackColor.A == 255)
				txtBox.BackColor = editBackColor;

			txtBox.Multiline = true;
			txtBox.WordWrap = false;
			txtBox.Font = Font;
			PositionEditor(txtBox);
			txtBox.Parent = Control;
			txtBox.Show();
			lostFocusHandler = new EventHandler(OnEditorLostFocus);
			keyDownHandler = new KeyEventHandler(OnEditorKeyDown);
			keyUpHandler = new KeyEventHandler(OnEditorTabKey);
			try {
				txtBox.LostFocus += lostFocusHandler;
				txtBox.KeyDown += keyDownHandler;
				txtBox.KeyUp += keyUpHandler;
				txtBox.AcceptsTab = true;
				txtBox.Focus();
				txtBox.SelectAll();
			} catch(System.Security.SecurityException) {
				txtBox.Dispose();
				return false;
			}

			UpdateEditorHighlight(true);
			return true;
		}

		/// <summary>
		/// Inverse of ComputeCellRange: turns a series and point into a header-inclusive grid row
		/// and column. Hidden series before this one are subtracted first, then paired X/Y rows
		/// double the index. Example: series 3 with series 1 hidden, paired rows and a header,
		/// point 7: series becomes 2, then 4; row = 5 and column = 8 (rows and columns swap when
		/// vertical).
		/// </summary>
		private void ComputeColumnOffsets(int series, int point, out int row, out int column) {
			if (HasHiddenSeries) {
				int count = series;
				for (int i = 0; i < count; i++)
					if (!IsSeriesShown(i))
						series--;
			}

			if (useLabelAxis)
				series *= 2;

			if (isVertical)
				ChartUtils.Swap(ref point, ref series);

			column = point + 1;
			row = showHeader ? series + 1 : series;
		}

		/// <summary>
		/// Turns a header-inclusive grid row and column into a series and point: the header is
		/// removed, hidden series are skipped, the values are swapped for vertical grids and paired
		/// rows are folded. Example with paired rows and a header, row 4: position 3 becomes series
		/// 3 / 2 = 1, its Y row. The series &gt; 0 test keeps a -1 header marker as -1, since
		/// integer division of -1 by 2 gives 0.
		/// </summary>
		private void ComputeCellRange(int row, int column, out int series, out int point) {
			series = GetAxisPosition(showHeader ? row - 1 : row, true);
			point = GetAxisPosition(column - 1, false);

			if (isVertical)
				ChartUtils.Swap(ref point, ref series);

			if (useLabelAxis && series > 0)
				series = series / 2;
		}

		/// <summary>
		/// Writes the editor text back, and does nothing when no cell is selected or the text did
		/// not change. Header cells, with a series or point of -1, go to the chart's data-changed
		/// event first and, if it does not handle them, into the label collection of the axis that
		/// is not -1. The layout is then rebuilt, since label widths may change. Data cells reread
		/// the old value to learn the axis, pass the text to the same event, and parse it with the
		/// axis format.
		/// </summary>
		private void SetCellValue(string text) {
			if (verticalScroll.selectedIndex < 0 || horizontalScroll.selectedIndex < 0)
				return;

			if (editText.Equals(text))
				return;

			int series, point;
			ComputeCellRange(verticalScroll.selectedIndex, horizontalScroll.selectedIndex, out series, out point);
			if (series == -1 || point == -1) {
				if (WriteEditedValue(ref text, series, point, null))
					return;

				ILabelCollection labels = GetLabels(point == -1);
				// The index that is not -1 is the label to change: a series label when point is
				// -1, a point label when series is -1.
				labels[Math.Max(series, point)] = text;
				layoutDirty = true;
				Repaint();
				return;
			}

			Axis axis;
			double oldValue = GetValueAtCell(showHeader ? verticalScroll.selectedIndex - 1 : verticalScroll.selectedIndex, horizontalScroll.selectedIndex - 1, out axis, out series, out point, true);
			if (WriteEditedValue(ref text, series, point, axis))
				return;

			double newValue;
			// Empty text stores the hidden value; unparseable text is dropped without any message,
			// and an unchanged value is not written.
			if (text.Length == 0)
				newValue = HiddenValue;
			else {
				try {
					newValue = axis.GetValueFormat().Parse(text);
					if (newValue == oldValue)
						return;
				} catch(FormatException) {
					return;
				}
			}

			// The axis returned for the cell decides whether the X or the Y array receives the
			// value; CommitChanges then publishes the edit.
			if (axis.YAxis)
				data.Y[series, point] = newValue;
			else
				data.X[series, point] = newValue;

			data.CommitChanges();
		}

		/// <summary>
		/// Offers the edit to the chart's user data-change event. Returns true when a handler took
		/// over, so the caller stops. A handler may replace the text, and the caller then uses the
		/// new text. Without a chart host the caller always writes the value itself.
		/// </summary>
		private bool WriteEditedValue(ref string text, int series, int point, Axis axis) {
			Chart chart = ambient as Chart;
			if (chart == null)
				return false;

			PointLabelEventArgs args = new PointLabelEventArgs(text, series, point, axis);
			chart.OnDataChangedByUser(args);
			if (args.Handled)
				return true;

			if (args.TextChanged)
				text = args.Text;
			return false;
		}

		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e) {
			// Focus moves to the chart first, so an open editor loses focus and commits before a
			// new click acts.
			ambient.SetFocus();
			int nX = e.X, nY = e.Y;
			if(e.Button != MouseButtons.Left)
				return false;

			int clicks = ChartUtils.GetClickCount(e);
			// A single left click starts dragging a scroll bar under the cursor and always reports
			// the click as handled.
			if (clicks == 1) {
				if (horizontalScroll.scrollBar != null && horizontalScroll.scrollBar.IsHit(nX, nY)) {
					trackingScrollBar = horizontalScroll.scrollBar;
					trackingScrollBar.BeginTrack(nX, nY);
				} else if (verticalScroll.scrollBar != null && verticalScroll.scrollBar.IsHit(nX, nY)) {
					trackingScrollBar = verticalScroll.scrollBar;
					trackingScrollBar.BeginTrack(nX, nY);
				}
				return true;
			}

			// A double click opens the editor only when the grid is editable and shows raw data;
			// the hit test writes the clicked row and column straight into the selection fields.
			if (clicks == 2 && !readOnly && usesRawDataSource &&
				HitTestCell(nX, nY, out verticalScroll.selectedIndex, out horizontalScroll.selectedIndex))
				return BeginCellEdit();

			return false;
		}

		/// <summary>
		/// Drives an active scroll-bar drag; otherwise the move reaches the highlight logic, but
		/// only while no cell is being edited.
		/// </summary>
		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e) {
			if (trackingScrollBar != null)
				trackingScrollBar.Track(e.X, e.Y);
			else if (verticalScroll.selectedIndex == -1)
				highlight.HandleMouseMove(e, this);
			return false;
		}

		/// <summary>
		/// Mouse up ends any scroll-bar drag; the click reaches the highlight logic only while no
		/// cell is being edited.
		/// </summary>
		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e) {
			if(e.Button == MouseButtons.Left) {
				if(trackingScrollBar != null) {
					trackingScrollBar.EndTrack();
					trackingScrollBar = null;
				}

				if(verticalScroll.selectedIndex == -1)
					highlight.HandleMouseClick(e, this);
			}

			return false;
		}

		void IDockableBarMouse.OnMouseLeave() {
			if (trackingScrollBar == null && verticalScroll.selectedIndex == -1)
				highlight.HandleMouseLeave(this);
		}

		void IDockableBarMouse.OnMouseEnter() {
			if (verticalScroll.selectedIndex == -1)
				highlight.HandleMouseEnter(this);
		}

		void IDockableBarMouse.OnMouseHover() {
			if (verticalScroll.selectedIndex == -1)
				highlight.HandleMouseHover(this);
		}

		/// <summary>
		/// Ends a scroll-bar drag when the mouse interaction is cancelled.
		/// </summary>
		void IDockableBarMouse.OnCancel() {
			if(trackingScrollBar != null) {
				trackingScrollBar.EndTrack();
				trackingScrollBar = null;
			}
		}

		/// <summary>
		/// Handles the Data Grid events
		/// </summary>
		/// <param name="barEvent">reason of this call</param>
		/// <param name="param">eventual parameter. depends on event value</param>
		/// <returns></returns>
		protected override int OnBarEvent(BarEvent barEvent, object param) {
			// Always returns 0. Init applies the compact mode; client or size changes mark the
			// layout dirty, and a nonzero size parameter also repaints. VisibleChanged passes
			// visibility to the highlight attributes and asks for a chart relayout.
			switch(barEvent) {
				case BarEvent.Init:
					InitializeLayout();
					break;
				case BarEvent.ChangeClient:
					if ((bool)param)
						layoutDirty = true;
					break;
				case BarEvent.SizeChanged:
					layoutDirty = true;
					if ((int)param != 0)
						Repaint();
					break;
				// Computes the preferred size. The cross-dock dimension is capped by
				// maxSizePercentage of the total; example: 800 x 600 at 25% gives 200 x 150, so a
				// bottom-docked grid measures against the full available width and 150 pixels of
				// height. A trial layout runs in that rectangle, and 8 pixels are added per needed
				// scroll bar. Layout is marked dirty again, since the trial rectangle is not the
				// final one.
				case BarEvent.BestSize: {
					BarBestSize bs = (BarBestSize)param;
					bool bHorizontal = ChartUtils.IsHorizontalDock(bs.nDockPos);
					bool bVertical = ChartUtils.IsVerticalDock(bs.nDockPos);
					int cx = bs.rTotal.Width;
					int cy = bs.rTotal.Height;

					if (maxSizePercentage != 0) {
						cx = cx * maxSizePercentage / 100;
						cy = cy * maxSizePercentage / 100;
					}

					Rectangle r;
					if (bHorizontal)
						r = new Rectangle(0, 0, bs.sizeAvail.Width, cy);
					else if (bVertical)
						r = new Rectangle(0, 0, cx, bs.sizeAvail.Height);
					else
						r = new Rectangle(0, 0, bs.sizeAvail.Width, bs.sizeAvail.Height);

					ApplyLayout(bs.gx, ref r, bs.printing);
					bs.size = GetContentSize();
					if (CanScrollHorizontally())
						bs.size.Height += 8;
					if (CanScrollVertically())
						bs.size.Width += 8;
					layoutDirty = true;
					break;
				}
				case BarEvent.PrepareGraphics:
					if (ambient != null)
						ambient.PrepareGraphics(param as IGraphicsEx);
					break;
				case BarEvent.VisibleChanged:
					if (highlight != null)
						highlight.SetControlVisible((bool)param);
					RepaintWithFlags(RepaintFlags.Layout);
					break;
			}
			return 0;
		}

		/// <summary>
		/// Computes the size of the data grid in compact mode.
		/// </summary>
		/// <param name="gx">reference to a graphics</param>
		/// <param name="r">remaining space</param>
		/// <param name="layout">chart layout</param>
		/// <returns>size of the datagrid</returns>
		protected override Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout) {
			// Lays out against the remaining space only when dirty, and reports the content size
			// plus 8 pixels for each scroll bar, along with the configured content layout.
			if(layoutDirty)
				ApplyLayout(gx, ref r, false);

			Size sz = GetContentSize();
			if (CanScrollVertically())
				sz.Width += 8;
			if (CanScrollHorizontally())
				sz.Height += 8;

			layout = contentLayout;
			return sz;
		}

		/// <summary>
		/// Paints the content of the data grid.
		/// </summary>
		/// <param name="paint">type of painting requested</param>
		/// <param name="paintInfo">where to paint it</param>
		/// <returns>false= repaint the content of the bar</returns>
		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo) {
			// Client or legend painting counts as forced output. It skips the scroll bars and
			// leaves the layout dirty, so the next normal paint recomputes it.
			bool bForceOutput = (((int)paint & ((int)PaintBar.Client | (int)PaintBar.Legend)) != 0);

			SeriesPainter painter = new SeriesPainter(ambient as Chart, paintInfo.gx);
			painter.InitializePaint(false);

			if (layoutDirty)
				ComputeLayout(paintInfo.gx, ref paintInfo.rClient, bForceOutput, ref paintInfo.rMain);

			PaintContent(painter, paintInfo.rClient, bForceOutput);
			painter.ReleaseResources();
			return true;
		}

		// Utility
		private Size GetContentSize() {
			// Width is the header column plus the unstretched cells plus one closing grid line;
			// height counts the header row when shown. Example: header 60, base width 50 and 4
			// visible columns give 261; 5 visible rows of 20 with a header give 121.
			int cx = verticalScroll.headerSize + baseCellWidth * horizontalScroll.visibleCount + 1;
			int cy;

			if (showHeader)
				cy = rowHeight * (verticalScroll.visibleCount + 1);
			else
				cy = rowHeight * verticalScroll.visibleCount;
			return new Size(cx, cy + 1);
		}

		/// <summary>
		/// Returns the object that will handle the hit test.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		IHitTestElement IHitTest.HitTest(int x, int y) {
			// Records the series and point of the cell under the position and returns this grid as
			// the hit element, with the pair as context data.
			int row, column;
			if (!HitTestCell(x, y, out row, out column)) {
				hitIndex = null;
				return this;
			}
			int series, point;
			ComputeCellRange(row, column, out series, out point);
			hitIndex = new SeriesPointIndex(series, point);
			return this;
		}

		HitType IHitTestElement.HitType {
			get {
				return hitIndex != null ? HitType.DataElement : HitType.ClientRect;
			}
		}

		object IHitTestElement.ContextData {
			get {
				return hitIndex;
			}
		}

		// ************* IUIObject

		int IUIObject.GetCommandMenu() {
			// Marks the dock command that matches the current dock position as checked before the
			// menu shows.
			CommandId cmd = (CommandId)(DockCommandBase + (int)Dock);

			ICommand command = ambient.GetCommand(cmd);
			command.Checked = true;

			return DataGridMenu;
		}

		/// <summary>
		/// ToolLeft carries the target dock area in the second id; Font opens a font editor and
		/// applies the result.
		/// </summary>
		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool fUpdateMenus) {
			CommandId cmd = (CommandId)e.nID;

			switch(cmd) {
				case CommandId.ToolLeft:
					Dock = (DockArea)e.nID2;
					break;
				case CommandId.Font:
					Font = ChartUtils.EditFont(Font, ref fUpdateMenus);
					break;
			}
		}

		string IUIObject.GetString(UIString which) {
			switch(which) {
				case UIString.Name:
					return GetId();
				default:
					return null;
			}
		}

		object IUIObject.GetValue(UIValue which) {
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y) {
			return false;
		}

		/// <summary>
		/// Paints in a fixed order: background, horizontal then vertical grid lines and stripes,
		/// row labels, column labels, then cells, so later layers draw over earlier ones.
		/// Antialiasing and grid smoothing are turned off so one-pixel lines stay sharp, and the
		/// previous setting is restored afterwards.
		/// </summary>
		private void PaintContent(SeriesPainter painter, Rectangle rectangle, bool bForce) {
			SetDataArea(rectangle);
			IGraphicsEx gx = painter.m_gx;
			painter.m_flags |= PaintMarkFlags.NoHighlightAttr;
			PaintBackground(painter);

			HighlightPainter drawing = new HighlightPainter(this, painter, gx);

			SmoothFlags smooth = gx.Smooth;
			gx.Smooth = smooth & ~(SmoothFlags.Antialiasing | SmoothFlags.Grid);

			PaintInterlacedRows(painter.m_gx, ref drawing);
			PaintInterlacedColumns(painter.m_gx, ref drawing);
			PaintRowLabels(painter, ref drawing);
			if (showHeader)
				PaintColumnLabels(painter, ref drawing);

			PaintCells(ref drawing);
			gx.Smooth = smooth;
			drawing.Release();

			if (bForce) {
				layoutDirty = true;
				return;
			}

			PaintScrollBars(gx);
		}

		/// <summary>
		/// Monochrome output draws only a top line. Otherwise the header row is filled with the
		/// header color and the header column plus data cells with the data color.
		/// </summary>
		private void PaintBackground(SeriesPainter painter) {
			if (painter.IsStyle(ChartStyles.Monochrome)) {
				painter.m_gx.DrawLine(System.Drawing.Pens.Black, dataArea.X, bounds.Y, dataArea.Right, bounds.Y);
				return;
			}

			Brush brush;
			if(showHeader) {
				brush = new SolidBrush(BackColorHeader);

				Rectangle tit = new Rectangle(dataArea.X, bounds.Y, dataArea.Width, rowHeight);
				painter.m_gx.FillRectangle(brush, tit);

				brush.Dispose();
			}

			brush = new SolidBrush(BackColorData);
			painter.m_gx.FillRectangle(brush, bounds.X, dataArea.Y, dataArea.Width + verticalScroll.headerSize, dataArea.Height);
			brush.Dispose();
		}

		/// <summary>
		/// Draws one grid line at the top of each visible row and at the data bottom, shading odd
		/// rows when interlacing is horizontal. Row edges come from MulDiv, so rounding spreads
		/// evenly: a data height of 100 over 3 rows puts the edges at 33, 66 and 100. The stripe
		/// parity uses the absolute row, so stripes stay with their data while scrolling.
		/// </summary>
		private void PaintInterlacedRows(IGraphicsEx g, ref HighlightPainter drawing) {
			Brush gridBrush = new SolidBrush(drawing.monochrome ? Color.Black : HorizontalGridColor);
			Brush alternateBrush = null;

			if (interlaced == Interlaced.Horizontal)
				alternateBrush = new SolidBrush(drawing.monochrome ? Color.LightGray : BackColorDataAlternate);

			Rectangle r = new Rectangle(bounds.X, 0, dataArea.Width + (dataArea.X - bounds.X), 1);
			Rectangle r2 = new Rectangle(bounds.X, dataArea.Y, verticalScroll.headerSize, rowHeight);

			if (showHeader)
				g.FillRectangle(gridBrush, dataArea.X, bounds.Y, dataArea.Width, 1);

			for (int nLine = 0; nLine < verticalScroll.visibleCount; nLine++) {
				r2.Height = dataArea.Y + ChartUtils.MulDiv(nLine + 1, dataArea.Height, verticalScroll.visibleCount) - r2.Y;
				r.Y = r2.Y;

				// Odd absolute rows are shaded.
				bool bDraw = interlaced == Interlaced.Horizontal && (nLine + verticalScroll.scrollOffset) % 2 == 1;
				if (bDraw)
					g.FillRectangle(alternateBrush, r.X + 1, r.Y + 1, r.Width - 1, rowHeight);

				g.FillRectangle(gridBrush, r);
				r2.Y = r2.Bottom;
			}

			r.Y = dataArea.Bottom;
			g.FillRectangle(gridBrush, r);
			gridBrush.Dispose();
			if (alternateBrush != null)
				alternateBrush.Dispose();
		}

		/// <summary>
		/// Draws the left border and a grid line at the left of each visible column, shading
		/// columns with an even absolute index when interlacing is vertical, plus a closing line at
		/// the right edge. Column edges are spread with MulDiv like the rows.
		/// </summary>
		private void PaintInterlacedColumns(IGraphicsEx g, ref HighlightPainter drawing) {
			Brush gridBrush = new SolidBrush(drawing.monochrome ? Color.Black : VerticalGridColor);
			Brush alternateBrush = null;

			if (interlaced == Interlaced.Vertical)
				alternateBrush = new SolidBrush(drawing.monochrome ? Color.LightGray : BackColorDataAlternate);

			Rectangle r = new Rectangle(bounds.X, dataArea.Y, 1, dataArea.Height + 1);
			g.FillRectangle(gridBrush, r);

			r.Y = bounds.Y;
			r.Height = dataArea.Height + (dataArea.Y - bounds.Y);
			Rectangle r2 = new Rectangle(dataArea.X, bounds.Y, cellWidth, rowHeight);

			for (int nLine = 0; nLine < horizontalScroll.visibleCount; nLine++) {
				r2.Width = dataArea.X + ChartUtils.MulDiv(nLine + 1, dataArea.Width, horizontalScroll.visibleCount) - r2.X;
				r.X = r2.X;

				if (interlaced == Interlaced.Vertical && (nLine + horizontalScroll.scrollOffset) % 2 == 0)
					g.FillRectangle(alternateBrush, r.X + 1, dataArea.Y + 1, cellWidth, dataArea.Height - 1);

				g.FillRectangle(gridBrush, r);
				r2.X = r2.Right;
			}

			// When the window reaches past the last column, a line is also drawn after the last
			// drawn column.
			if (horizontalScroll.scrollOffset + horizontalScroll.visibleCount > horizontalScroll.totalCount) {
				r.X = r2.X;
				g.FillRectangle(gridBrush, r);
			}

			r.X = dataArea.Right;
			r.Height += 1;
			g.FillRectangle(gridBrush, r);
			gridBrush.Dispose();
			if (alternateBrush != null)
				alternateBrush.Dispose();
		}

		/// <summary>
		/// Draws the header column labels, with markers, through the label collection's own loop.
		/// The painter's current index is advanced past rows scrolled off the top, with skip being
		/// the absolute series or point position. With paired X/Y rows only every other row draws a
		/// label, so (skip + 1) / 2 converts rows to series: skip 3 advances 2 series. The loop
		/// stops early when the collection has no more items. Hidden series are passed over unless
		/// they are shown or the rows hold points.
		/// </summary>
		private void PaintRowLabels(SeriesPainter painter, ref HighlightPainter drawing) {
			bool paired = useLabelAxis && !isVertical;
			int nLineCount = verticalScroll.scrollOffset + verticalScroll.visibleCount;
			nLineCount = Math.Min(nLineCount, verticalScroll.totalCount);
			int skip = GetAxisPosition(verticalScroll.scrollOffset, true);
			if (paired)
				skip = (skip + 1) / 2;

			bool loopFlag = false;
			verticalScroll.labels.BeforeLoop(painter, false, false, ref loopFlag);
			bool drawLine = verticalScroll.labels.DrawLine(painter);

			StringAlignment alignment = ambient.RightToLeft ? StringAlignment.Far : StringAlignment.Near;
			Color alternateColor = interlaced == Interlaced.Horizontal ? TextColorDataAlternate : Color.Empty;
			drawing.SetStyle(isVertical ? HighlightType.Point : HighlightType.Series, TextColorData, alternateColor, alignment);

			if (isVertical)
				painter.m_currentPoint += painter.m_pointSign * skip;
			else
				painter.m_currentSeries += painter.m_seriesSign * skip;

			Rectangle r = new Rectangle(bounds.X, dataArea.Y, verticalScroll.headerSize, rowHeight);
			for (int nLine = verticalScroll.scrollOffset; nLine < nLineCount; nLine++, r.Y = r.Bottom) {
				// Row height is recomputed for every row, including skipped paired rows, so the
				// rectangle keeps advancing.
				r.Height = dataArea.Y + ChartUtils.MulDiv(nLine - verticalScroll.scrollOffset + 1, dataArea.Height, verticalScroll.visibleCount) - r.Y;

				if (paired && (nLine & 1) != 0)
					continue;

				string primaryText, secondaryText;
				ILegendBoxItem item;
				int index;
				if (!verticalScroll.labels.NextItem(painter, showHiddenSeries || isVertical, out primaryText, out secondaryText, out item, out index))
					break;

				string sMark = (hasTextExtent && isVertical) ? primaryText : secondaryText;
				bool alternate = interlaced == Interlaced.Horizontal && nLine % 2 == 1;

				drawing.DrawHighlightedText(true, index, index, nLine, -1, ref r, sMark, ref verticalScroll, alternate, drawLine);
			}

			verticalScroll.labels.AfterLoop(painter);
		}

		/// <summary>
		/// Column counterpart of PaintRowLabels: draws the header row labels centered, with the
		/// same skip and pairing rules applied along the columns.
		/// </summary>
		private void PaintColumnLabels(SeriesPainter painter, ref HighlightPainter drawing) {
			bool paired = useLabelAxis && isVertical;
			int nLineCount = horizontalScroll.scrollOffset + horizontalScroll.visibleCount;
			nLineCount = Math.Min(nLineCount, horizontalScroll.totalCount);
			int skip = GetAxisPosition(horizontalScroll.scrollOffset, false);
			if (paired)
				skip = (skip + 1) / 2;

			bool loopFlag = false;
			horizontalScroll.labels.BeforeLoop(painter, false, false, ref loopFlag);
			bool drawLine = horizontalScroll.labels.DrawLine(painter);

			drawing.SetStyle(isVertical ? HighlightType.Series : HighlightType.Point, TextColorHeader, Color.Empty, StringAlignment.Center);

			if (isVertical)
				painter.m_currentSeries += painter.m_seriesSign * skip;
			else
				painter.m_currentPoint += painter.m_pointSign * skip;

			Rectangle r = new Rectangle(dataArea.X, bounds.Y, cellWidth, rowHeight);
			for (int nLine = horizontalScroll.scrollOffset; nLine < nLineCount; nLine++, r.X = r.Right) {
				r.Width = dataArea.X + ChartUtils.MulDiv(nLine - horizontalScroll.scrollOffset + 1, dataArea.Width, horizontalScroll.visibleCount) - r.X;

				if (paired && (nLine & 1) != 0)
					continue;

				string primaryText, secondaryText;
				ILegendBoxItem item;
				int index;
				if (!horizontalScroll.labels.NextItem(painter, showHiddenSeries || !isVertical, out primaryText, out secondaryText, out item, out index))
					break;

				string sMark = (hasTextExtent && !isVertical) ? primaryText : secondaryText;

				drawing.DrawHighlightedText(true, index, index, -1, nLine, ref r, sMark, ref horizontalScroll, false, drawLine);
			}

			horizontalScroll.labels.AfterLoop(painter);
		}

		/// <summary>
		/// Draws every visible data cell, right-aligned, skipping rows and columns that fall
		/// outside bounds. Row and column positions are translated to absolute series or point
		/// indices once, then incremented, and hidden series are stepped over on the series axis.
		/// The value is fetched untranslated, since the indices are already absolute. Hidden values
		/// draw as empty cells, and other values are formatted after dividing by the axis scale
		/// unit.
		/// </summary>
		private void PaintCells(ref HighlightPainter drawing) {
			int width = dataArea.Width;
			int height = dataArea.Height;
			int lastColumn = Math.Min(horizontalScroll.scrollOffset + horizontalScroll.visibleCount, horizontalScroll.totalCount);
			int firstColumnIndex = GetAxisPosition(horizontalScroll.scrollOffset, false);
			int lastRow = Math.Min(verticalScroll.scrollOffset + verticalScroll.visibleCount, verticalScroll.totalCount);
			int rowIndex = GetAxisPosition(verticalScroll.scrollOffset, true);

			Color alternateColor = interlaced != Interlaced.None ? TextColorDataAlternate : Color.Empty;
			drawing.SetStyle(HighlightType.SeriesPoint, TextColorData, alternateColor, StringAlignment.Far);

			Rectangle r = dataArea;
			for (int row = verticalScroll.scrollOffset; row < lastRow; row++, rowIndex++, r.Y = r.Bottom) {
				r.Height = dataArea.Y + ChartUtils.MulDiv(row - verticalScroll.scrollOffset + 1, height, verticalScroll.visibleCount) - r.Y;
				if (r.Bottom < bounds.Y)
					continue;
				if (r.Y > bounds.Bottom)
					return;

				if (!isVertical && HasHiddenSeries) {
					int step = useLabelAxis ? 2 : 1;
					// Steps whole series at a time, by 2 in paired mode, until a shown series is
					// reached.
					while (!IsSeriesShown(rowIndex / step))
						rowIndex += step;
				}

				int columnIndex = firstColumnIndex;
				r.X = dataArea.X;
				for (int column = horizontalScroll.scrollOffset; column < lastColumn; column++, columnIndex++, r.X = r.Right) {
					r.Width = dataArea.X + ChartUtils.MulDiv(column - horizontalScroll.scrollOffset + 1, width, horizontalScroll.visibleCount) - r.X;
					if (r.Right < bounds.X)
						continue;
					if (r.X > bounds.Right)
						break;

					if (isVertical && HasHiddenSeries) {
						int step = useLabelAxis ? 2 : 1;
						while (!IsSeriesShown(columnIndex / step))
							columnIndex += step;
					}

					Axis axis;
					int series, point;
					double value = GetValueAtCell(rowIndex, columnIndex, out axis, out series, out point, false);
					string sMark;
					if (!DataValues.IsHiddenValue(value))
						sMark = axis.GetValueFormat().FormatNumber(value / axis.ScaleUnit);
					else
						sMark = null;

					bool alternate = (interlaced == Interlaced.Horizontal && row % 2 != 0) ||
						(interlaced == Interlaced.Vertical && column % 2 != 0);

					drawing.DrawHighlightedText(false, series, point, row, column, ref r, sMark, ref horizontalScroll, alternate, false);
				}
			}
		}

		/// <summary>
		/// Hidden series only matter when they are not being shown; then they exist exactly when
		/// the chart's visible series count differs from its total series count.
		/// </summary>
		private bool HasHiddenSeries {
			get {
				if(!showHiddenSeries)
					return ambient.ScaleInfo.m_seriesCount != ambient.ScaleInfo.m_visibleSeriesCount;

				return false;
			}
		}

		/// <summary>
		/// Maps a visible index along one grid direction to an absolute position, skipping hidden
		/// series. The points direction is returned unchanged. Example with step 1 and series 1
		/// hidden, index 1: series 0 counts 1, series 2 counts 2 and ends the loop, giving 2.
		/// Paired example, index 3: series 0 counts 2, series 2 counts 4, giving 2 * 2 + 3 % 2 = 5,
		/// the Y row of series 2.
		/// </summary>
		private int GetAxisPosition(int index, bool rows) {
			if (rows == isVertical)
				return index;

			if (!HasHiddenSeries)
				return index;

			int count = 0;
			int series = -1;
			int step = useLabelAxis ? 2 : 1;

			while (count <= index) {
				series++;
				if (IsSeriesShown(series))
					count += step;
			}

			return series * step + index % step;
		}

		/// <summary>
		/// Scroll-bar objects are dropped when not needed, so the mouse-down hit test ignores them.
		/// </summary>
		private void PaintScrollBars(IGraphicsEx g) {
			g.CurrentObject = this;

			if (CanScrollHorizontally())
				PaintHorizontalScrollBar(g);
			else
				horizontalScroll.scrollBar = null;

			if (CanScrollVertically())
				PaintVerticalScrollBar(g);
			else
				verticalScroll.scrollBar = null;

			g.CurrentObject = null;
		}

		/// <summary>
		/// A direction scrolls only when some columns are hidden. When the grid is aligned with the
		/// chart, the point direction follows the chart's own scrolling and gets no bar of its own.
		/// </summary>
		private bool CanScrollHorizontally() {
			if (horizontalScroll.visibleCount >= horizontalScroll.totalCount)
				return false;
			if (isVertical)
				return true;
			return !chartSizeActive;
		}

		private bool CanScrollVertically() {
			if (verticalScroll.visibleCount >= verticalScroll.totalCount)
				return false;
			if (!isVertical)
				return true;
			return !chartSizeActive;
		}

		private void PaintHorizontalScrollBar(IGraphicsEx g) {
			Rectangle r = new Rectangle(dataArea.X, dataArea.Bottom, dataArea.Width, 8);
			horizontalScroll.scrollBar.Paint(g, BackColorData, HorizontalGridColor, ref r);
		}

		private void PaintVerticalScrollBar(IGraphicsEx g) {
			Rectangle r = new Rectangle(dataArea.Right, dataArea.Y, 8, dataArea.Height);
			verticalScroll.scrollBar.Paint(g, BackColorData, VerticalGridColor, ref r);
		}

		/// <summary>
		/// Applies the cell style that matches row and column over defaults of a one-pixel border
		/// in the horizontal grid color, and returns false when no style matches. A border pen is
		/// made only when the color is set or the width differs from 1. The text color and font are
		/// replaced only when the style sets them, and a new font is created only for a non-regular
		/// style.
		/// </summary>
		private bool PaintCellStyle(IGraphicsEx g, int row, int column, Rectangle r, ref Font font, ref Color textColor) {
			CellAttributes attributes = new CellAttributes();
			attributes.BorderWidth = 1;
			attributes.BorderColor = HorizontalGridColor;

			if (cells == null || !cells.ApplyTo(attributes, row, column))
				return false;

			Pen pen = null;
			Brush brush = null;
			if (attributes.BorderColor != Color.Empty || attributes.BorderWidth != 1)
				pen = new Pen(attributes.BorderColor, attributes.BorderWidth);

			if (attributes.BackColor != Color.Empty)
				brush = new SolidBrush(attributes.BackColor);

			PaintCellFrame(g, r, brush, pen);

			if (brush != null)
				brush.Dispose();
			if (pen != null)
				pen.Dispose();

			if (attributes.TextColor != Color.Empty)
				textColor = attributes.TextColor;

			if (attributes.FontStyle != FontStyle.Regular && attributes.FontStyle != (FontStyle)(-1))
				font = new Font(font, attributes.FontStyle);

			return true;
		}

		/// <summary>
		/// Takes the font, text color, fill and border from a prepared highlight render state.
		/// </summary>
		private static void PaintCell(IGraphicsEx g, Rectangle r, ref Font font, ref Color textColor, HighlightRenderState state) {
			font = state.font;
			textColor = state.textColor;
			PaintCellFrame(g, r, state.fillBrush, state.borderPen);
		}

		/// <summary>
		/// Fills inside the one-pixel border and outlines the full rectangle, so the fill never
		/// covers the frame.
		/// </summary>
		private static void PaintCellFrame(IGraphicsEx g, Rectangle r, Brush brush, Pen pen) {
			Rectangle frame = r;
			r.X += 1;
			r.Y += 1;
			r.Height -= 1;
			r.Width -= 1;

			if (brush != null)
				g.FillRectangle(brush, r);

			if (pen != null)
				g.DrawRectangle(pen, frame);
		}

		/// <summary>
		/// Marker size is a third of the row height, and it is centered vertically. Example:
		/// rowHeight 21 gives size 7, drawn 14 pixels right of the left edge plus the offset.
		/// </summary>
		private void PaintMarker(SeriesPainter painter, Rectangle r, int offset, bool bBackMarker) {
			int size = rowHeight / 3;
			painter.m_attributesThis.markerSize = (short)size;
			painter.DrawSeriesMarker(r.Left + offset + (rowHeight + size) / 2,
				(r.Top + r.Bottom) / 2, size, 0, bBackMarker);
		}

		private double GetValueAt(int row, int column, out Axis axis, bool translate) {
			int series, point;
			return GetValueAtCell(row, column, out axis, out series, out point, translate);
		}

		/// <summary>
		/// Reads the value shown in a data cell; translate first skips hidden series when the
		/// indices are visible ones. Example, paired and not vertical: row 3 becomes series 1 with
		/// an odd row, so it is the Y value read through the series' Y axis; row 2 is the X value
		/// of the same series.
		/// </summary>
		private double GetValueAtCell(int row, int column, out Axis axis, out int series, out int point, bool translate) {
			if (translate) {
				row = GetAxisPosition(row, true);
				column = GetAxisPosition(column, false);
			}

			series = row;
			point = column;
			if (isVertical)
				ChartUtils.Swap(ref series, ref point);

			bool xValue = false;
			if (useLabelAxis) {
				xValue = (series & 1) == 0;
				series = series / 2;
			}

			AxisX axisX;
			AxisY axisY;
			ambient.GetSeriesAxes(series, out axisX, out axisY);

			if (useLabelAxis && xValue) {
				axis = axisX;
				return data.X[series, point];
			}

			axis = axisY;
			return data.Y[series, point];
		}

		/// <summary>
		/// Runs the layout without a plot rectangle for the scale update, as used for size queries.
		/// </summary>
		private void ApplyLayout(IGraphicsEx graphics, ref Rectangle rect, bool printing) {
			Rectangle rectangle = Rectangle.Empty;
			ComputeLayout(graphics, ref rect, printing, ref rectangle);
		}

		/// <summary>
		/// Rebuilds every size and count and clears layoutDirty, and does nothing without an
		/// ambient. The order matters: the scale info is updated first; the counts are set by
		/// series and point; cell sizes are measured; label collections are taken; then, if
		/// vertical, the two axes swap roles. Header widths are measured only after the swap,
		/// because MeasureLabels reads the state by screen direction. Chart alignment needs those
		/// widths, and the scroll ranges need all of it. When no graphics is passed, one is created
		/// and disposed here.
		/// </summary>
		private void ComputeLayout(IGraphicsEx graphics, ref Rectangle rect, bool printing, ref Rectangle rP) {
			if (ambient == null)
				return;

			ambient.UpdateScaleInfo(graphics, printing, rP);
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;

			data = (IDataEx)(useRawData ? scaleInfo.m_dataRaw : scaleInfo.m_data);
			usesRawDataSource = data == scaleInfo.m_dataRaw;
			layoutDirty = false;
			Font rFont = Font;
			bool bDisposeG = false;
			if (graphics == null) {
				graphics = CreateGraphics();
				bDisposeG = true;
			}

			isVertical = IsVertical;
			bool showXValues = data.X.HasData && !hideXValues;
			// Shared X values become the point header labels; otherwise X values present and not
			// hidden give each series an extra X row.
			xValuesShared = xValuesAsHeaders && showXValues && data.X.Shared;
			useLabelAxis = showXValues && !xValuesShared;

			int seriesCount = showHiddenSeries ? data.Series : scaleInfo.m_visibleSeriesCount;
			int pointCount = data.Points;

			verticalScroll.totalCount = seriesCount;
			if (useLabelAxis)
				verticalScroll.totalCount *= 2;
			horizontalScroll.totalCount = pointCount;

			MeasureCellSizes(graphics, rFont, scaleInfo, seriesCount);
			verticalScroll.labels = GetItemCollection(true);
			horizontalScroll.labels = GetItemCollection(false);
			if (isVertical)
				SwapScrollState();

			MeasureLabels(graphics, scaleInfo, rFont);
			ReadScaleInfo(scaleInfo);

			if (bDisposeG)
				graphics.Dispose();

			ComputeScrollRanges(scaleInfo, ref rect);
		}

		/// <summary>
		/// Cell width comes from the widest value labels of the shown series, including X labels
		/// when paired; the loop ends after count shown series. Row height is the font height plus
		/// the margins; for example, font 13 with margins of 2 gives 13 + 4 + 1 = 18. When markers
		/// are shown, their space goes beside the series labels, or beside the point labels for
		/// one-series or each-bar types.
		/// </summary>
		private void MeasureCellSizes(IGraphicsEx g, Font rFont, ScaleInfoBase scaleInfo, int count) {
			Size size = new Size(0, 0);

			for (int series = 0, shown = 0; shown < count; series++) {
				if (!IsSeriesShown(series))
					continue;

				AxisX axisX;
				AxisY axisY;
				ambient.GetSeriesAxes(series, out axisX, out axisY);
				ChartUtils.MaxSize(axisY.MeasureLabelArea(g, rFont, true), ref size);
				if (useLabelAxis)
					ChartUtils.MaxSize(axisX.MeasureLabelArea(g, rFont, true), ref size);
				shown++;
			}

			int verticalMargin = scaleInfo.LogicalToPhysical(2);
			int horizontalMargin = scaleInfo.LogicalToPhysical(1);
			int fontHeight = (int)g.GetFontHeight(rFont);
			cellWidth = size.Width + horizontalMargin * 2 + 1;
			rowHeight = fontHeight + verticalMargin * 2 + 1;

			if (!showMarkers) {
				horizontalScroll.padding = verticalScroll.padding = 0;
				return;
			}

			bool eachBar = (scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || scaleInfo.IsFlag(AttributesFlags.EachBar);
			int markSize = rowHeight + horizontalMargin + rowHeight / 3;
			verticalScroll.padding = !eachBar ? markSize : 0;
			horizontalScroll.padding = eachBar ? markSize : 0;
		}

		/// <summary>
		/// The header column width comes from the row labels; the column label width sets a minimum
		/// cell width, but only when the header row is shown. Both get their marker padding plus
		/// four margins.
		/// </summary>
		private void MeasureLabels(IGraphicsEx g, ScaleInfoBase scaleInfo, Font rFont) {
			int margin = scaleInfo.LogicalToPhysical(1);
			bool found;
			Size textSize;

			Size size = horizontalScroll.labels.GetTextExtent(g, rFont, out found, out textSize);
			hasTextExtent = !textSize.IsEmpty;
			// When the labels report a text extent, that extent sets the column width, and the
			// painting code then shows the primary text.
			if (hasTextExtent)
				size = textSize;

			int columnWidth = size.Width;
			size = verticalScroll.labels.GetTextExtent(g, rFont, out found, out textSize);
			verticalScroll.headerSize = size.Width;
			columnWidth += horizontalScroll.padding + margin * 4;
			verticalScroll.headerSize += verticalScroll.padding + margin * 4;

			if (showHeader)
				cellWidth = Math.Max(columnWidth, cellWidth);
		}

		/// <summary>
		/// Chart alignment is used only for processed data in spread layout on an axis chart that
		/// is not horizontal and uses no X data, with a horizontal grid whose header column fits in
		/// the chart's left margin. It then takes the chart's mark spacing as the cell width, and
		/// the chart's left margin as the header width, provided the spacing is not narrower than
		/// the cells need.
		/// </summary>
		private void ReadScaleInfo(ScaleInfoBase scaleInfo) {
			baseCellWidth = cellWidth;
			pixelRemainder = 0;

			if (data != scaleInfo.m_data ||
				contentLayout != ContentLayout.Spread ||
				(scaleInfo.m_dwTypeProp & GalleryProp.Axis) == 0 ||
				scaleInfo.m_bUseXData)
				chartSizeActive = false;
			else if (isVertical || scaleInfo.m_bHorizontal)
				chartSizeActive = false;
			else
				chartSizeActive = verticalScroll.headerSize <= scaleInfo.m_rcChart.left - scaleInfo.m_rcControl.left;

			if (!chartSizeActive)
				return;

			if (scaleInfo.m_xyDist >= cellWidth) {
				pixelRemainder = scaleInfo.m_nRemainder;
				verticalScroll.headerSize = scaleInfo.m_rcChart.left - scaleInfo.m_rcControl.left + 1;
				cellWidth = scaleInfo.m_xyDist;
			}
			else
				chartSizeActive = false;
		}

		/// <summary>
		/// Derives visible counts from the space left after headers. Example: width 400, header 60,
		/// cellWidth 50 and 10 columns give (560 - 400) / 50 = 3.2, so 4 columns are hidden and 6
		/// shown. The loop runs twice at most: the second pass removes 8 pixels for each scroll bar
		/// the first pass found needed. When aligned with the chart, the count and offset along the
		/// point direction are taken from the chart.
		/// </summary>
		private void ComputeScrollRanges(ScaleInfoBase scaleInfo, ref Rectangle rect) {
			bool adjusted = false;
			int width = rect.Width;
			int height = rect.Height;

			for (;;) {
				int rowCount = showHeader ? verticalScroll.totalCount + 1 : verticalScroll.totalCount;
				double hiddenColumns = (horizontalScroll.totalCount * cellWidth + verticalScroll.headerSize- (double)width) / cellWidth;
				double hiddenRows = (rowCount * rowHeight- (double)height) / rowHeight;
				hiddenColumns = Math.Max(hiddenColumns, 0d);
				hiddenRows = Math.Max(hiddenRows, 0d);

				int columnsOut = (int)Math.Ceiling(hiddenColumns);
				// Scroll offsets are clamped so a restored or previous position never scrolls past
				// the hidden count.
				horizontalScroll.scrollOffset = Math.Min(columnsOut, horizontalScroll.scrollOffset);
				horizontalScroll.visibleCount = horizontalScroll.totalCount - columnsOut;
				int rowsOut = (int)Math.Ceiling(hiddenRows);
				verticalScroll.scrollOffset = Math.Min(rowsOut, verticalScroll.scrollOffset);
				verticalScroll.visibleCount = verticalScroll.totalCount - rowsOut;

				if (chartSizeActive) {
					if (isVertical) {
						verticalScroll.visibleCount = scaleInfo.m_nNumMark;
						verticalScroll.scrollOffset = scaleInfo.m_nScrollPos;
					}
					else {
						horizontalScroll.visibleCount = scaleInfo.m_nNumMark;
						horizontalScroll.scrollOffset = scaleInfo.m_nScrollPos;
					}
					break;
				}

				if (adjusted)
					break;

				// scroll bar padding
				adjusted = true;
				if (CanScrollHorizontally())
					height -= 8;
				if (CanScrollVertically())
					width -= 8;
			}

			// At least one row and column stay visible; several divisions by the visible counts
			// rely on it.
			verticalScroll.visibleCount = Math.Max(1, verticalScroll.visibleCount);
			horizontalScroll.visibleCount = Math.Max(1, horizontalScroll.visibleCount);

			// Spread layout stretches the cells to fill the width and keeps the leftover pixels:
			// (400 - 60 - 1) / 6 gives width 56 with remainder 3.
			if (!chartSizeActive && contentLayout == ContentLayout.Spread) {
				cellWidth = Math.Max(cellWidth, (width - verticalScroll.headerSize - 1) / horizontalScroll.visibleCount);
				pixelRemainder = (width - verticalScroll.headerSize - 1) % horizontalScroll.visibleCount;
			}

			SetDataArea(rect);

			if (CanScrollHorizontally())
				horizontalScroll.InitializeScrollBar(this, dataArea.Width, EmbeddedScrollBar.Flags.Horz | EmbeddedScrollBar.Flags.DrawBox);

			if (CanScrollVertically())
				verticalScroll.InitializeScrollBar(this, dataArea.Height, EmbeddedScrollBar.Flags.DrawBox | EmbeddedScrollBar.Flags.Top2Bottom);
		}

		/// <summary>
		/// Starts from the whole rectangle, then moves the data area below the header row and right
		/// of the header column, sized from the visible counts, with the pixel remainder added to
		/// the width.
		/// </summary>
		private void SetDataArea(Rectangle rectangle) {
			bounds = dataArea = rectangle;
			if (showHeader)
				dataArea.Y += rowHeight;
			dataArea.Height = verticalScroll.visibleCount * rowHeight;
			dataArea.X += verticalScroll.headerSize;
			dataArea.Width = horizontalScroll.visibleCount * cellWidth + pixelRemainder;
		}

		/// <summary>
		/// Row labels come from the series attributes and column labels from the X axis, before any
		/// swap for vertical grids.
		/// </summary>
		private ILegendItemCollection GetItemCollection(bool series) {
			if (series)
				return ambient.ScaleInfo.m_data.GetSeriesAttributes();
			return ambient.GlobalAttributes.axisX;
		}

		/// <summary>
		/// Hidden series count as shown when the grid is set to show them.
		/// </summary>
		private bool IsSeriesShown(int series) {
			return showHiddenSeries || ambient.IsSeriesVisible(series);
		}

		/// <summary>
		/// Only the padding, totals and label collections change places; header size and visible
		/// counts are computed afterwards by screen direction.
		/// </summary>
		private void SwapScrollState() {
			ChartUtils.Swap(ref horizontalScroll.padding, ref verticalScroll.padding);
			ChartUtils.Swap(ref horizontalScroll.totalCount, ref verticalScroll.totalCount);
			ILegendItemCollection tmpEl = verticalScroll.labels;
			verticalScroll.labels = horizontalScroll.labels;
			horizontalScroll.labels = tmpEl;
		}

		/// <summary>
		/// Used to discover if the data grid is aligned with the chart's plot area.
		/// </summary>
		internal bool UseChartSize {
			get {
				return chartSizeActive;
			}
		}

		/// <summary>
		/// Every layout other than Spread puts the bar in compact mode.
		/// </summary>
		private void ApplyCompactMode() {
			Compact = contentLayout != ContentLayout.Spread;
		}

		/// <summary>
		/// layout (see super class)
		/// </summary>
		protected override DockBorder DefaultDockBorder {
			get {
				return DockBorder.None;
			}
		}

		/// <summary>
		/// layout (see super class)
		/// </summary>
		protected override DockArea DefaultDock {
			get {
				return DockArea.Bottom;
			}
		}

		/// <summary>
		/// Gets the name of the data grid
		/// </summary>
		/// <returns>The name of the data grid</returns>
		public override string ToString() {
			return "Data Grid";
		}

		// properties
		/// <summary>
		/// Font used by the data grid.
		/// </summary>
		[Browsable(false)]
		public Font Font {
			get {
				// Comes from the ambient unless set explicitly; setting it recalculates the frame
				// layout, since row heights depend on it.
				return ambientFont.Get(ambient);
			}
			set {
				ambientFont.Set(value);
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// BackgroundColor used by the data cells.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("DataGrid.BackColorData")]
		public Color BackColorData {
			get {
				// Colors fall back to the ambient's element color unless set; changing one only
				// repaints, because no size depends on it.
				return backColorDataAmbient.Get(ambient);
			}
			set {
				backColorDataAmbient.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// Color of the text used by the data cells.
		/// </summary>
		[EldevexDescription("DataGrid.TextColorData")]
		[NotifyParentProperty(true)]
		public Color TextColorData {
			get {
				return textColorDataAmbient.Get(ambient);
			}
			set {
				textColorDataAmbient.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// BackgroundColor used by alternate data cells (applicable when Interlaced != None).
		/// </summary>
		[EldevexDescription("DataGrid.BackColorDataAlternate")]
		[NotifyParentProperty(true)]
		public Color BackColorDataAlternate {
			get {
				return backColorAlternateAmbient.Get(ambient);
			}
			set {
				backColorAlternateAmbient.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// Color of the text used by alternate data cells (applicable when Interlaced != None).
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("DataGrid.TextColorDataAlternate")]
		public Color TextColorDataAlternate {
			get {
				return textColorAlternateAmbient.Get(ambient);
			}
			set {
				textColorAlternateAmbient.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// BackgroundColor used by the header cells.
		/// </summary>
		[EldevexDescription("DataGrid.BackColorHeader")]
		[NotifyParentProperty(true)]
		public Color BackColorHeader {
			get {
				return backColorHeaderAmbient.Get(ambient);
			}
			set {
				backColorHeaderAmbient.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// Color of the text used by the header cells.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("DataGrid.TextColorHeader")]
		public Color TextColorHeader {
			get {
				return textColorHeaderAmbient.Get(ambient);
			}
			set {
				textColorHeaderAmbient.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// Color of the vertical grid used into the data grid.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("DataGrid.VerticalGridColor")]
		public Color VerticalGridColor {
			get {
				return verticalGridAmbient.Get(ambient);
			}
			set {
				verticalGridAmbient.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// Color of the horizontal grid used into the data grid.
		/// </summary>
		[EldevexDescription("DataGrid.HorizontalGridColor")]
		[NotifyParentProperty(true)]
		public Color HorizontalGridColor {
			get {
				return horizontalGridAmbient.Get(ambient);
			}
			set {
				horizontalGridAmbient.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// Sets the ContentLayout to be used by the data grid (spread by default).
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("DataGrid.ContentLayout")]
		[DefaultValue(ContentLayout.Spread)]
		public ContentLayout ContentLayout {
			get {
				return contentLayout;
			}
			// Switching the layout changes the compact flag and forces a new layout.
			set {
				contentLayout = value;
				ApplyCompactMode();
				layoutDirty = true;
				Repaint();
			}
		}
		/// <summary>
		/// Sets the kind of Interlaced to be used by the data cells (None by default).
		/// </summary>
		[DefaultValue(Interlaced.None)]
		[EldevexDescription("DataGrid.Interlaced")]
		[NotifyParentProperty(true)]
		public Interlaced Interlaced {
			get {
				return interlaced;
			}
			set {
				interlaced = value;
				Repaint();
			}
		}
		/// <summary>
		/// Boolean value used to enable/disable the display of the markers.
		/// </summary>
		[EldevexDescription("DataGrid.ShowMarkers")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool ShowMarkers {
			get {
				return showMarkers;
			}
			set {
				showMarkers = value;
				layoutDirty = true;
				Repaint();
			}
		}
		/// <summary>
		/// Boolean value used to enable/disable the display of the headers.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[EldevexDescription("DataGrid.ShowHeader")]
		public bool ShowHeader {
			get {
				return showHeader;
			}
			set {
				showHeader = value;
				RecalcFrameLayout(true);
			}
		}
		/// <summary>
		/// Boolean value used to enable/disable the display of the hidden series.
		/// </summary>
		[EldevexDescription("DataGrid.ShowHiddenSeries")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool ShowHiddenSeries {
			get {
				return showHiddenSeries;
			}
			set {
				showHiddenSeries = value;
				RecalcFrameLayout(true);
			}
		}
		/// <summary>
		/// Scroll position of the data grid along its data direction.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EldevexDescription("DataGrid.ScrollPosition")]
		[Browsable(false)]
		public int ScrollPosition {
			// Reads and writes the offset of whichever direction holds the points.
			get {
				if(isVertical)
					return verticalScroll.scrollOffset;
				else
					return horizontalScroll.scrollOffset;
			}
			set {
				if(isVertical)
					verticalScroll.scrollOffset = value;
				else
					horizontalScroll.scrollOffset = value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets the totals of marks to be scrolled.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EldevexDescription("DataGrid.ScrollSize")]
		public int ScrollSize {
			// Refreshes the chart's scale info before reporting how many points lie outside the
			// window along the point direction.
			get {
				ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				if(isVertical)
					return verticalScroll.totalCount - verticalScroll.visibleCount;
				else
					return horizontalScroll.totalCount - horizontalScroll.visibleCount;
			}
		}

		/// <summary>
		/// Maximum percentage of the available space the data grid may take.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EldevexDescription("DataGrid.MaxSizePercentage")]
		public short MaxSizePercentage {
			get {
				return maxSizePercentage;
			}
			// Only repaints; the new cap is used at the next best-size request.
			set {
				maxSizePercentage = value;
				Repaint();
			}
		}

		/// <summary>
		/// Hides the X values in the data grid.
		/// </summary>
		[Browsable(false)]
		[EldevexDescription("DataGrid.HideXValues")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HideXValues {
			get {
				return hideXValues;
			}
			set {
				hideXValues = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Uses the X values as headers of the data grid.
		/// </summary>
		[Browsable(false)]
		[EldevexDescription("DataGrid.XValuesAsHeaders")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool XValuesAsHeaders {
			get {
				return xValuesAsHeaders;
			}
			set {
				xValuesAsHeaders = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Highlight attributes of the data grid.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HighlightDataGridAttributes Highlight {
			get {
				return highlight;
			}
		}

		/// <summary>
		/// Shows the raw data instead of the processed data.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool UseRawData {
			get {
				return useRawData;
			}
			set {
				useRawData = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// The Data Grid lets the user change data values.
		/// If you don't want the user to change data values, set this
		/// property to True.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[EldevexDescription("DataGrid.ReadOnly")]
		public bool ReadOnly {
			get {
				return readOnly;
			}
			set {
				readOnly = value;
			}
		}

		/// <summary>
		/// Attributes applied to individual cells.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CellAttributesCollection Cells {
			// Created on first access, bound to the current ambient.
			get {
				if (cells == null)
					cells = new CellAttributesCollection(ambient);
				return cells;
			}
		}

		/// <summary>
		/// Designer serialization keeps only the values set on the grid itself, not ones inherited
		/// from the ambient.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont() {
			return !ambientFont.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorData() {
			return !backColorDataAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorData() {
			return !textColorDataAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorDataAlternate() {
			return !backColorAlternateAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorDataAlternate() {
			return !textColorAlternateAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorHeader() {
			return !backColorHeaderAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorHeader() {
			return !textColorHeaderAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVerticalGridColor() {
			return !verticalGridAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeHorizontalGridColor() {
			return !horizontalGridAmbient.IsFromAmbient;
		}

		/// <summary>
		/// Reacts to highlight changes from the chart. Global changes only update the mode.
		/// Otherwise it asks the current resolver, or the event's resolver during a transition,
		/// which series and point are highlighted, forcing a point answer. If the answer is
		/// unknown, the whole grid repaints. If the highlighted cell is off screen, the grid
		/// scrolls it into view and repaints fully. Otherwise only that cell is invalidated, or the
		/// rest of its row or column when the series or point is -1.
		/// </summary>
		void IHighlightTarget.OnHighlight(object sender, HighlightEventArgs e) {
			HighlightModes mode = e.Mode;
			if ((mode & HighlightModes.GlobalChange) != 0) {
				highlight.SetMode(mode);
				return;
			}

			IHighlightResolver resolver = highlight.HighlightManager.Resolver;
			if ((e.Mode & HighlightModes.Transition) != 0)
				resolver = e.Resolver;

			SeriesPointInfo info = new SeriesPointInfo();
			info.Series = -1;
			info.Point = -1;
			info.ForcePoint = true;
			Highlightable result = resolver.CanHighlight(HighlightType.SeriesPoint, info);
			bool known;
			// When the series-point question is refused, the answer still counts as known if the
			// series or point question alone gives a known result.
			if (result == Highlightable.No) {
				known = (resolver.CanHighlight(HighlightType.Series, info) & Highlightable.Unknown) == 0;
				if ((resolver.CanHighlight(HighlightType.Point, info) & Highlightable.Unknown) == 0)
					known = true;
			}
			else
				known = (result & Highlightable.Unknown) == 0;

			bool update = false;
			if (!known)
				Repaint();
			else {
				int row, column;
				ComputeColumnOffsets(info.Series, info.Point, out row, out column);

				if (info.Series != -1 || info.Point != -1) {
					int dx = AlignWithinRange(horizontalScroll.scrollOffset, horizontalScroll.visibleCount, horizontalScroll.totalCount, column);
					int dy = AlignWithinRange(verticalScroll.scrollOffset, verticalScroll.visibleCount, verticalScroll.totalCount, row);
					if (dx != 0 || dy != 0) {
						horizontalScroll.scrollOffset += dx;
						verticalScroll.scrollOffset += dy;
						Repaint();
						return;
					}
				}

				Rectangle r = GetCellBounds(row, column);
				// A whole-point highlight extends the invalid area to the bottom or right edge
				// along the series direction; a whole-series highlight extends it along the point
				// direction. The grid is then updated at once.
				if (info.Series == -1) {
					if (isVertical)
						r.Width = Width - r.Left;
					else
						r.Height = Height - r.Top;
					update = true;
				}
				else if (info.Point == -1) {
					if (isVertical)
						r.Height = Height - r.Top;
					else
						r.Width = Width - r.Left;
					update = true;
				}

				// Widens the area by a pixel on each side so the cell borders are redrawn too.
				r.X -= 1;
				r.Width += 1;
				r.Inflate(1, 1);

				// In paired mode a series covers two rows or columns, so the area is doubled.
				if (useLabelAxis) {
					if (isVertical)
						r.Width *= 2;
					else
						r.Height *= 2;
				}

				Repaint(r);
			}

			if (update)
				Control.Update();
		}

		/// <summary>
		/// Returns how far to scroll so index falls in the window; indices are 1-based, so first
		/// &lt; index &lt;= first + visible is visible. Otherwise the index is brought toward the
		/// middle and clamped to the range. Example: first 10, visible 5, total 30, index 20 gives
		/// 20 - 15 + 2 = 7, a new first of 17. Index 3 gives 3 - 10 - 1 - 2 = -10, which lands
		/// exactly on 0.
		/// </summary>
		private static int AlignWithinRange(int first, int visible, int total, int index) {
			int end = first + visible;

			if ((index > first || first <= 0) && index <= end)
				return 0;

			int delta;
			if (index <= first)
				delta = index - first - 1;
			else
				delta = index - end;

			if (index <= end) {
				delta -= visible / 2;
				if (delta + first < 0)
					delta = -first;
			}
			else {
				delta += visible / 2;
				if (delta + first + visible > total)
					delta = total - first - visible;
			}

			return delta;
		}

		/// <summary>
		/// Layout state for one screen direction. It is a value type, so the grid always changes it
		/// through its fields or by reference, never through a copy.
		/// </summary>
		internal struct GridAxis {
			public int totalCount;
			public int scrollOffset;
			public int visibleCount;
			public int headerSize;
			public ILegendItemCollection labels;
			public int padding;
			public EmbeddedScrollBar scrollBar;
			public int selectedIndex;

			/// <summary>
			/// Creates the embedded bar once and then reinitializes it on each layout with the
			/// current offset, the visible fraction and a range of total minus visible.
			/// </summary>
			public void InitializeScrollBar(IScrollBarContainer parent, int width, EmbeddedScrollBar.Flags flags) {
				if (scrollBar == null) {
					scrollBar = new EmbeddedScrollBar(parent);
				}
				scrollBar.Position = scrollOffset;
				scrollBar.Initialize(width, visibleCount / (double)totalCount, totalCount - visibleCount, flags);
			}
		}

		/// <summary>
		/// Label collection over the shared X values, formatted with the axis format, so header
		/// edits change the X data itself.
		/// </summary>
		private class XValueLabelCollection : ILabelCollection {
			private IData				data;
			private ValueFormat			format;

			public XValueLabelCollection(Axis axis, IData data) {
				format = axis.GetValueFormat();
				this.data = data;
			}

			/// <summary>
			/// Gets or sets the value of a label
			/// </summary>
			string ILabelCollection.this[int idx] {
				// Hidden X values read as empty labels.
				get {
					double value = data.X[idx];
					if(!DataValues.IsHiddenValue(value))
						return format.FormatNumber(value);
					return String.Empty;
				}
				set {
					// A negative index -n is read as n - 1, so -1 is label 0 and -3 is label 2.
					if(idx < 0) {
						idx = -(idx + 1);
					}
					double newValue;
					try {
						double oldValue = data.X[idx];
						// Empty text stores the hidden value; unparseable or unchanged text leaves
						// the data alone.
						if(!string.IsNullOrEmpty(value))
							newValue = format.Parse(value);
						else
							newValue = HiddenValue;
						if(newValue == oldValue)
							return;
					} catch(FormatException) {
						return;
					}
					data.X[idx] = newValue;
				}
			}

			/// <summary>
			/// Gets the count of not empty labels
			/// </summary>
			int ILabelCollection.CountNotEmpty {
				get {
					return data.Points;
				}
			}

			/// <summary>
			/// Gets the count of labels
			/// </summary>
			int ILabelCollection.Count {
				get {
					return data.Points;
				}
			}

			bool ILabelCollection.IsEmpty {
				get {
					return false;
				}
			}

			public Size GetTextExtent(IGraphicsEx gx, Font rFont, bool bExact, out bool found) {
				found = false;
				return Size.Empty;
			}

			/// <summary>
			/// Removes all the labels
			/// </summary>
			public void Clear() { }
		}
	}
}
