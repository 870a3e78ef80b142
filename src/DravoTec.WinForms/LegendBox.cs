/*
 * Lays out legend entries from the ambient's item collections as a grid of rows and columns inside
 * a dockable bar, paints each entry's text with its marker, line or key, and maps mouse positions
 * back to entries for hit testing and highlighting. CalcLayout measures the font and every visible
 * group through CalcItemLayout, totals the lines, and lets CalcNumLines choose rows and columns
 * for the dock side. Paint and PaintGroup walk the groups in Series() order cell by cell, and
 * FindSerie repeats that walk to turn a point into an entry. The Layout bit in m_recalcFlags marks
 * a stale layout: bar events and setters raise it, and layout clears it. Layout, painting and hit
 * testing need the ambient set first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using System.Windows.Forms;

using DravoTec.WinForms.Internal;
using Highlighting = DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	#region LegendBox
	/// <summary>
	/// Implements the host's bar, persistence, hit-test, highlight and UI-command interfaces, so
	/// mouse, command and save/load traffic for the legend is routed here.
	/// </summary>
	[ToolboxItem(false), TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class LegendBox : DockableBar, IRequiresAmbient, IPersistable, IDisposable, IUIObject, IHitTest, IUIObjPaint, IDockableBarMouse, Highlighting.IHighlightSource, IHighlightTarget
	{
		#region Design Constants
		/// <summary>
		/// Default padding in logical units; each is doubled for the two opposite sides before
		/// scaling to physical pixels.
		/// </summary>
		private const int kMarginX = 5;
		private const int kMarginY = 7;
		/// <summary>
		/// Also used as the bar's external gap.
		/// </summary>
		private const int kTextGap = 10;
		#endregion

		#region Fields
		private IAmbient	m_ambient;
		/// <summary>
		/// Number of legend cells needed: the sum of NLines over every group Series() returns,
		/// rebuilt by CalcLayout.
		/// </summary>
		private	int			m_totalLines;
		/// <summary>
		/// Width of the marker or key column, the widest over all groups plus half of
		/// m_textLineWidth.
		/// </summary>
		private	int			m_markerWidth;
		/// <summary>
		/// Grid size from the last CalcLayout; when either is zero, Paint draws nothing and
		/// FindSerie finds nothing.
		/// </summary>
		private	int			m_columns;
		private	int			m_rows;
		/// <summary>
		/// Cell width after CalcLayout: the widest text plus m_markerWidth.
		/// </summary>
		private int			m_textRowWidth;
		/// <summary>
		/// Row pitch after CalcLayout: the tallest text plus one font height of spacing.
		/// </summary>
		private int			m_textRowHeight;
		/// <summary>
		/// Font height; it is both the gap between rows and the slack used in partial-row tests.
		/// </summary>
		private	int			m_textHeight;
		/// <summary>
		/// Width of "o" in the current font, at least 8 pixels, used as a spacing unit around
		/// markers and between columns.
		/// </summary>
		private	int			m_textLineWidth;
		/// <summary>
		/// Half the font height; it sets the marker size and the vertical offset of legend lines.
		/// </summary>
		private	int			m_circleRadius;
		private LegendBoxStyles		m_styles;

		private AmbientColor m_textColor;
		private AmbientFont	 m_font;
		private ContentLayout m_contentLayout;

		/// <summary>
		/// Layout means rows, columns and cell sizes must be recomputed; ClientChanged makes the
		/// next ChangeClient event force a layout.
		/// </summary>
		private LegendDirtyFlags	m_recalcFlags;
		/// <summary>
		/// Content area after margins, saved by the last Paint so that FindSerie can test points
		/// against it.
		/// </summary>
		private Rectangle			m_rectText;
		private CustomLegendItemCollection	m_customItems;
		private LegendItemAttributesCollection	m_itemAttrs;

		private int		m_marginX;
		private int		m_marginY;

		/// <summary>
		/// Set by HitTest; null means the last point hit no entry.
		/// </summary>
		private SeriesPointIndex		m_hightlightIndex;

		private HighlightLegendAttributes m_highlight;

		#endregion Fields
		#region Constructors
		public LegendBox()
			: this(null)
		{}

		/// <summary>
		/// A null ambient is allowed; ApplyAmbient then waits for IRequiresAmbient.SetAmbient, so
		/// m_highlight stays null until that runs.
		/// </summary>
		internal LegendBox(IAmbient ambient)
			: base(ElementColor.LegendBoxBack)
		{
			m_ambient = ambient;
			m_styles = LegendBoxStyles.ShowMenu;
			m_contentLayout = ContentLayout.Center;
			m_textColor = new AmbientColor(ElementColor.LegendBoxText);
			m_font = new AmbientFont();
			// Starts dirty so the first paint lays out the grid.
			m_recalcFlags = LegendDirtyFlags.Layout;

			if (m_ambient != null)
				ApplyAmbient();

			PlotAreaOnly = true;
			AutoSize = true;
			Dock = DockArea.Right;
			Compact = true;
			Border = DockBorder.Rectangle;
			ExternalGap = kTextGap;
			// Lets the bar host titles, which the Titles property exposes.
			Flags |= BarFlags.SupportTitles;
			m_marginX = kMarginX;
			m_marginY = kMarginY;
			ZOrder = 30;
		}
		#endregion Constructors

		#region For Internal Use
		/// <summary>
		/// Retargets the highlight object, passes the new ambient to the attribute and custom-item
		/// collections, and marks the layout stale because fonts and colors may now come from a
		/// different ambient.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;

			ApplyAmbient();

			AmbientUtils.SetAmbient(m_itemAttrs, ambient);
			AmbientUtils.SetAmbient(m_customItems, ambient);

			m_recalcFlags |= LegendDirtyFlags.Layout;
		}

		/// <summary>
		/// One routine both saves and loads: each s.Serialize call returns the value to keep, the
		/// stored one when loading and the current one when saving.
		/// </summary>
		void IPersistable.Serialize(bool save, IPersistBase s)
		{
			Serialize(save, s);

			m_font.Serialize("Font", s);
			m_contentLayout = (ContentLayout)s.Serialize("ContentLayout", m_contentLayout,
				ContentLayout.Center);
			m_styles = (LegendBoxStyles)s.Serialize("Flags", m_styles, LegendBoxStyles.ShowMenu);
			m_textColor.Serialize("TextColor", s);
			m_highlight = (HighlightLegendAttributes)s.Serialize("Highlight", m_highlight,
				"HighlightLegendAttributes", ObjFlags.None);

			s.Serialize("MarginX", ref m_marginX, kMarginX);
			s.Serialize("MarginY", ref m_marginY, kMarginY);

			m_itemAttrs = (LegendItemAttributesCollection)s.Serialize("ItemAttributes",
				m_itemAttrs, "LegendItemAttributesCollection", ObjFlags.NewSection);

			// Custom items exist only from file version 3 and PlotAreaOnly only from version 4;
			// older files keep the current values.
			if (s.FileVersion >= 3)
			{
				m_customItems = (CustomLegendItemCollection)s.Serialize("CustomItems",
					m_customItems, "CustomLegendItemCollection", ObjFlags.NewSection);
			}

			if (s.FileVersion >= 4)
			{
				// A property cannot be passed by ref, so it goes through a local and is written
				// back only when loading.
				bool plotAreaOnly = this.PlotAreaOnly;
				s.Serialize("PlotAreaOnly", ref plotAreaOnly, true);
				if (!save)
					this.PlotAreaOnly = plotAreaOnly;
			}

			// Compact is not stored; it is derived again from ContentLayout, as the ContentLayout
			// setter does.
			if (!save)
				Compact = m_contentLayout != ContentLayout.Spread;
		}
		#endregion For Internal Use
	    
		#region Private Members
		/// <summary>
		/// Creates the highlight helper on first use and retargets it otherwise, then hands it the
		/// ambient and the bar's control. The mouse handlers below dereference m_highlight, so this
		/// must have run before mouse input arrives.
		/// </summary>
		private void ApplyAmbient()
		{
			if (m_highlight == null)
				m_highlight = new HighlightLegendAttributes(this);
			else
				m_highlight.Target = this;

			AmbientUtils.SetAmbient(m_highlight, m_ambient);
			m_highlight.Control = Control;
		}

		/// <summary>
		/// Releases the owned font and the custom items after the base bar.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			m_font.Dispose();
			ChartUtils.DisposeObject(m_customItems);
		}

		private void Repaint(RepaintFlags repaintFlags)
		{
			if (m_ambient != null)
				m_ambient.Repaint(repaintFlags);
		}

		/// <summary>
		/// Keeps the dirty flags in step with dock, client and size changes, and answers size
		/// queries. Every event returns 0.
		/// </summary>
		protected override int OnBarEvent(BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
			case BarEvent.Init:
			case BarEvent.SetDoubleBuffer:
			case BarEvent.ShowContextMenu:
			case BarEvent.ParentVisible:
			case BarEvent.ChangeColors:
			case BarEvent.Repaint:
				break;
			case BarEvent.ChangeDock:
				// A dock change sets ClientChanged so that the next ChangeClient relays out even
				// when its param is false.
				m_recalcFlags |= LegendDirtyFlags.Layout | LegendDirtyFlags.ClientChanged;
				break;
			case BarEvent.ChangeClient:
				if ((bool)param || (m_recalcFlags & LegendDirtyFlags.ClientChanged) != 0)
				{
					m_recalcFlags |= LegendDirtyFlags.Layout;
					m_recalcFlags &= ~LegendDirtyFlags.ClientChanged;
				}
				break;
			case BarEvent.SizeChanged:
				// A nonzero param asks for an immediate repaint; the layout is marked stale either
				// way.
				if ((int)param != 0)
					Repaint();
				m_recalcFlags |= LegendDirtyFlags.Layout;
				break;
			// Lays out in the offered area, then recounts rows and columns without clamping them
			// to what fits, and returns the frame that grid needs. CalcLayout stored the clamped
			// grid, so a difference means the entries do not fit and the layout is marked stale.
			// Example: 10 lines with room for 4 rows and 2 columns on a vertical dock give an
			// unclamped 3×4 but a stored 2×4.
			case BarEvent.BestSize:
			{
				BarBestSize bbs = (BarBestSize)(param);
				Size sizeAvail = bbs.sizeAvail;
				Rectangle dispRect = new Rectangle(0, 0, sizeAvail.Width, sizeAvail.Height);

				CalcLayout(bbs.gx, ref dispRect, bbs.printing);

				// m_ambient is dereferenced with no null test, so this event needs the ambient
				// set.
				int marginX = m_ambient.ScaleInfo.LogicalToPhysical(m_marginX*2);
				int marginY = m_ambient.ScaleInfo.LogicalToPhysical(m_marginY*2);
				sizeAvail.Width -= marginX;
				sizeAvail.Height -= marginY;

				int rows, columns;
				CalcNumLines(bbs.nDockPos, ref sizeAvail, out rows, out columns, false);
				bbs.size = CalcFrame(columns, rows);
				if (rows != m_rows || columns != m_columns)
					m_recalcFlags |= LegendDirtyFlags.Layout;
				break;
			}
			case BarEvent.PrepareGraphics:
				if (m_ambient != null)
					m_ambient.PrepareGraphics(param as IGraphicsEx);
				break;
			case BarEvent.VisibleChanged:
				if (m_highlight != null)
					m_highlight.SetControlVisible((bool)param);
				Repaint(RepaintFlags.RecalcLayout);
				break;
			}
			
			return 0;
		}

		/// <summary>
		/// Lays out again only when the layout is stale and the caller asked for calculation; print
		/// and export passes measure in printing mode.
		/// </summary>
		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
		{
			IGraphicsEx gx = paintInfo.gx;
			bool printing = (paint & (PaintBar.Print | PaintBar.Export)) != 0;
			Rectangle rClient = paintInfo.rClient;

			if ((m_recalcFlags & LegendDirtyFlags.Layout) != 0 && (paint & PaintBar.Calc) != 0)
				CalcLayout(gx, ref rClient, printing, ref paintInfo.rMain);

			return Paint(gx, rClient);
		}
		
		protected override Size GetCompactDisplaySizeAndLayout(
			IGraphicsEx gx, Rectangle r, out ContentLayout layout)
		{
			// Measured in the area the frame offers, as BestSize does: a layout made while painting
			// fitted the items into the bar's old size (items added since then were cut off).
			CalcLayout(gx, ref r, false);

			layout = m_contentLayout;
			return CalcFrame(m_columns, m_rows);
		}

		/// <summary>
		/// Frame size for a grid. Example at 1:1 scale, margins 5 and 7, 2 columns of 80 and 3 rows
		/// of pitch 26 with font height 13: width 2*80+10+1 = 171, height 3*26+14-13+1 = 80.
		/// Subtracting m_textHeight drops the spacing after the last row.
		/// </summary>
		private Size CalcFrame(int linesX, int linesY)
		{
			int marginX = m_ambient.ScaleInfo.LogicalToPhysical(m_marginX * 2);
			int marginY = m_ambient.ScaleInfo.LogicalToPhysical(m_marginY * 2);

			return new Size(linesX * m_textRowWidth + marginX + 1,
				linesY * m_textRowHeight + marginY - m_textHeight + 1);
		}

		#region Implementation of IDockableBarMouse
		/// <summary>
		/// No handler claims the mouse event; each returns false so the host keeps processing it.
		/// </summary>
		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e)
		{
			return false;
		}

		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e)
		{
			m_highlight.HandleMouseMove(e, this);
			return false;
		}

		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e)
		{
			m_highlight.HandleMouseClick(e, this);
			return false;
		}

		void IDockableBarMouse.OnMouseLeave()
		{
			m_highlight.HandleMouseLeave(this);
		}

		void IDockableBarMouse.OnMouseEnter()
		{
			m_highlight.HandleMouseEnter(this);
		}

		void IDockableBarMouse.OnMouseHover()
		{
			m_highlight.HandleMouseHover(this);
		}

		void IDockableBarMouse.OnCancel()
		{
		}

		#endregion Implementation of IDockableBarMouse

		#region Implementation of IHighlightSource

		/// <summary>
		/// True only when a legend cell lies under pos and its collection fills in the highlight
		/// arguments.
		/// </summary>
		bool Highlighting.IHighlightSource.IsHighlight(Chart chart, Point pos,
			Highlighting.HighlightEventArgs args)
		{
			ILegendItemCollection itemCollection;
			ILegendBoxItem item;
			int numberIndex;

			return FindSerie(pos, out itemCollection, out item, out numberIndex)
				&& itemCollection.GetHighlightArgs(chart, numberIndex, args);
		}

		void Highlighting.IHighlightSource.ResetMouse()
		{
			ResetMouseEventArgs();
		}
		#endregion Implementation of IHighlightSource

		#region Implementation of IHighlightTarget

		/// <summary>
		/// A global change only updates the highlight mode; other events repaint unless they are
		/// transitions.
		/// </summary>
		void IHighlightTarget.OnHighlight(object sender, Highlighting.HighlightEventArgs e)
		{
			Highlighting.HighlightModes mode = e.Mode;

			if ((mode & Highlighting.HighlightModes.GlobalChange) != 0)
			{
				m_highlight.SetMode(mode);
				return;
			}

			if ((mode & Highlighting.HighlightModes.Transition) == 0)
				Repaint();
		}
		#endregion Implementation of IHighlightTarget

		// IUIObjPaint implementation

		void IUIObjPaint.GetPaintLocation(out Object holder, out Rectangle posRect)
		{
			holder	=	Control;
			posRect	=	PaintRectangle;
		}

		/// <summary>
		/// Returns the bar itself in every case; whether anything was hit is reported through
		/// HitType and ContextData, which read m_hightlightIndex.
		/// </summary>
		IHitTestElement IHitTest.HitTest(int x, int y)
		{
			m_hightlightIndex = null;

			ILegendItemCollection itemCollection;
			ILegendBoxItem item;
			int numberIndex;
			if (FindSerie(new Point(x, y), out itemCollection, out item, out numberIndex))
				m_hightlightIndex = new SeriesPointIndex(numberIndex, 0);

			return this;
		}

		HitType IHitTestElement.HitType
		{
			get
			{
				return m_hightlightIndex == null ? HitType.None : HitType.LegendSerieValue;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return m_hightlightIndex;
			}
		}

		// IUIObject implementation

		int IUIObject.GetCommandMenu()
		{
			CommandId commandId = CommandId.ToolTop + (int)Dock;
			ICommand command = m_ambient.GetCommand(commandId);
			command.Checked = true;

			return 99;
		}

		/// <summary>
		/// Font opens a font editor and may set dirty; ToolLeft stands for the whole dock group,
		/// with the chosen side in nID2.
		/// </summary>
		void IUIObject.OnCommandEvent(object param, CommandsEventArgs args, ref bool dirty)
		{
			CommandId id = (CommandId)args.nID;

			if (id == CommandId.Font)
				Font = ChartUtils.EditFont(Font, ref dirty);
			else if (id == CommandId.ToolLeft)
				Dock = (DockArea)args.nID2;
		}

		string IUIObject.GetString(UIString code)
		{
			switch (code)
			{
			case UIString.Name:
				return GetId();
			}

			return null;
		}

		object IUIObject.GetValue(UIValue code)
		{
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}
		#endregion

		#region Painting

		/// <summary>
		/// Returns true without drawing when the grid is empty, otherwise draws every group and
		/// returns false.
		/// </summary>
		private bool Paint(IGraphicsEx g, Rectangle layout)
		{
			if (m_rows == 0 || m_columns == 0)
				return true;

			Rectangle bounds = layout;
			ScaleInfoBase scaleInfo = m_ambient.ScaleInfo;
			// m_rectText keeps this padded area for later hit tests.
			layout.Inflate(-scaleInfo.LogicalToPhysical(m_marginX), -scaleInfo.LogicalToPhysical(m_marginY)); // padding
			m_rectText = layout;

			SeriesPainter pM = new SeriesPainter(m_ambient as Chart, g);
			pM.AttributesGlobal.markerSize = (short)m_circleRadius;

			Rectangle r = Rectangle.Empty;
			r.X = layout.X;
			r.Y = layout.Y;
			// r is the text cell and r2 the marker or key cell; both are passed by ref so each
			// group continues in the grid where the previous one stopped.
			Rectangle r2 = r;

			int columnWidth;
			int rowHeight;
			GetCellSize(layout, out columnWidth, out rowHeight);

			DrawTextStyles style = DrawTextStyles.None;
			if ((m_styles & LegendBoxStyles.Wordbreak) != 0)
				style |= DrawTextStyles.WordBreak;
			else
				style |= DrawTextStyles.SingleLine;

			// With Spread, rows can be taller than the text; single-line text is centered.
			// Example: rowHeight 40 and pitch 26 shift it down by 7.
			if (m_contentLayout == ContentLayout.Spread && (m_styles & LegendBoxStyles.Wordbreak) == 0)
				r.Y += (rowHeight - m_textRowHeight) / 2; // center the text in the row

			// In left-to-right order, text starts after the marker column.
			if (!IsRightToLeft)
				r.X += m_markerWidth;

			int currentRow = 0;
			int currentColumn = 0;

			foreach (ILegendItemCollection group in Series())
			{
				PaintGroup(pM, group, layout, ref r, ref r2, ref currentRow, ref currentColumn,
					columnWidth, rowHeight, style, ref bounds);
			}

			pM.ReleaseResources();
			return false;
		}

		/// <summary>
		/// Draws one group's entries, moving through the shared grid row by row. With the painter
		/// in detection mode it fills shapes instead of drawing and returns true once a hit is
		/// found. Fonts made from attributes are owned here and disposed before returning.
		/// </summary>
		private bool PaintGroup(SeriesPainter pM, ILegendItemCollection itemCollection,
			Rectangle layout, ref Rectangle outputRect, ref Rectangle markerOutputRect,
			ref int currentRow, ref int currentColumn, int columnWidth, int rowHeight,
			DrawTextStyles style, ref Rectangle bounds)
		{
			bool detected = false;
			bool hasLine = false;
			int lineHeight = 0;
			int bottom = bounds.Bottom;

			Font font = Font;
			Font groupFont = font;
			bool groupFontCreated = false;
			// Monochrome charts use black text regardless of TextColor.
			Color groupColor = pM.IsStyle(ChartStyles.Monochrome) ? Color.Black : TextColor;
			bool inverted = false;

			if (m_itemAttrs != null)
			{
				LegendItemAttributes groupAttr = m_itemAttrs.GetAttributes(itemCollection);
				if (groupAttr != null)
				{
					GetColorAndFont(groupAttr, ref groupColor, ref font);
					if (font != groupFont)
					{
						groupFontCreated = true;
						groupFont = font;
					}
					inverted = groupAttr.Inverted;
				}
			}

			StringAlignment alignment = IsRightToLeft ? StringAlignment.Far : StringAlignment.Near;
			StringAlignment lineAlignment = StringAlignment.Near;
			pM.InitLegend(false);
			itemCollection.BeforeLoop(pM, inverted, true, ref hasLine);
			if (hasLine)
				lineHeight = rowHeight;

			// The cell height is clipped to the bar's bottom.
			outputRect.Height = Math.Min(rowHeight, bottom - outputRect.Y);

			// With HidePartial, a group whose first row would be cut is skipped; AfterLoop still
			// runs to pair with BeforeLoop.
			if ((m_styles & LegendBoxStyles.HidePartial) != 0 &&
				outputRect.Y + rowHeight - m_textHeight > bottom)
			{
				itemCollection.AfterLoop(pM);
				pM.ReleaseResources();
				if (groupFontCreated)
					groupFont.Dispose();
				return detected;
			}

			DrawText textDrawer = new DrawText(groupColor, alignment, lineAlignment, style);
			DrawText keyDrawer = new DrawText(groupColor, StringAlignment.Near, StringAlignment.Near);
			pM.m_flags |= PaintMarkFlags.NoHighlightAttr;
			IGraphicsEx gx = pM.m_gx;

			string name;
			string text;
			ILegendBoxItem item;
			int index;

			while (itemCollection.NextItem(pM, false, out name, out text, out item, out index))
			{
				// Entries without text take no cell, matching what FindSerie skips.
				if (string.IsNullOrEmpty(text))
					continue;

				if (outputRect.Y > layout.Bottom)
					break;

				Color color = groupColor;
				if (m_itemAttrs != null)
				{
					LegendItemAttributes attr = m_itemAttrs.GetAttributes(itemCollection, index);
					if (attr != null)
					{
						// Hidden entries also take no cell, in line with NLines, which does not
						// count them.
						if (!attr.Visible)
							continue;
						GetColorAndFont(attr, ref color, ref font);
					}
				}

				// Left-to-right text is the column minus the marker width; right-to-left text
				// gives up the marker width on its far side. Both are clipped at the right edge.
				if (alignment != StringAlignment.Far)
					outputRect.Width = Math.Min(columnWidth - m_markerWidth, layout.Right - outputRect.X) + 1;
				else
					outputRect.Width = Math.Min(columnWidth, layout.Right - outputRect.X) - m_markerWidth + 1;

				if (pM.m_highlightState == HighlightState.Dimmed)
					color = pM.DimmedColor(color);

				if (!pM.m_bDetecting)
					textDrawer.DrawString(gx, font, text, ref outputRect, color);
				else
				{
					Size textSize = gx.MeasureString(text, font).ToSize();
					Rectangle r = ChartUtils.AlignRectangle(ref outputRect, ref textSize, alignment,
						lineAlignment, false, alignment == StringAlignment.Far);
					gx.FillRectangle(pM.m_brushFill, r);
				}

				// Key legends put the name with a colon in the marker column, the colon facing the
				// text.
				if (itemCollection.HasKeyLegends)
				{
					if (alignment != StringAlignment.Far)
						name += ":";
					else
						name = ":" + name;

					if (alignment != StringAlignment.Far)
					{
						markerOutputRect.X = outputRect.Left - m_markerWidth + m_textLineWidth / 4;
						markerOutputRect.Width = Math.Min(m_markerWidth, layout.Right - markerOutputRect.X) - 1;
					}
					else
					{
						markerOutputRect.X = outputRect.Right + m_textLineWidth;
						markerOutputRect.Width = Math.Min(m_markerWidth, layout.Right - markerOutputRect.X) - 1
							- m_textLineWidth / 4;
					}

					if (!pM.m_bDetecting)
						keyDrawer.DrawString(gx, font, name, ref markerOutputRect, color);
					else
					{
						Size keySize = gx.MeasureString(name, font).ToSize();
						Rectangle r = ChartUtils.AlignRectangle(ref markerOutputRect, ref keySize, StringAlignment.Near,
							StringAlignment.Near, false, alignment == StringAlignment.Far);
						gx.FillRectangle(pM.m_brushFill, r);
					}
				}
				else if ((m_styles & LegendBoxStyles.NoColor) == 0)
				{
					int xLine;
					if (alignment != StringAlignment.Far)
						xLine = outputRect.X - (m_markerWidth + m_textLineWidth / 2) / 2;
					else
						xLine = Math.Max(outputRect.Right + m_textLineWidth, layout.X) + m_circleRadius
							- m_textLineWidth / 4;

					pM.DrawLegendLine(xLine, outputRect.Y + m_circleRadius, m_circleRadius, lineHeight,
						itemCollection.DrawLine(pM));
				}

				// A font made for this one entry is disposed, and the group font is restored for
				// the next entry.
				if (font != groupFont)
				{
					font.Dispose();
					font = groupFont;
				}

				if (pM.m_bDetecting && pM.DetectCheck())
				{
					detected = true;
					break;
				}

				// Moves to the next column, or wraps to the first column of the next row; rows
				// after the last one are not drawn.
				currentColumn++;
				if (currentColumn < m_columns)
				{
					outputRect.X += columnWidth;
					continue;
				}

				outputRect.X = layout.X;
				if (alignment != StringAlignment.Far)
					outputRect.X += m_markerWidth;
				outputRect.Y += rowHeight;

				// With HidePartial, stops before a row whose text would be cut at the bottom.
				if ((m_styles & LegendBoxStyles.HidePartial) != 0 && outputRect.Bottom - m_textHeight > bottom)
					break;

				outputRect.Height = Math.Min(rowHeight, bottom - outputRect.Y);
				markerOutputRect.Y = outputRect.Y;
				markerOutputRect.Height = outputRect.Height;
				currentColumn = 0;
				currentRow++;

				if (currentRow >= m_rows)
					break;
			}

			itemCollection.AfterLoop(pM);
			pM.ReleaseResources();
			textDrawer.Dispose();
			keyDrawer.Dispose();

			if (groupFontCreated)
				groupFont.Dispose();

			gx.CurrentObject = null;
			return detected;
		}

		private void CalcLayout(IGraphicsEx g, ref Rectangle r, bool printing)
		{
			Rectangle mainRect = Rectangle.Empty;
			CalcLayout(g, ref r, printing, ref mainRect);
		}

		/// <summary>
		/// Measures every visible group and settles the grid. Returns early without clearing the
		/// flag when there is no ambient. A graphics object is created and disposed here when none
		/// is passed, and an empty r means the bar's display rectangle.
		/// </summary>
		private void CalcLayout(IGraphicsEx g, ref Rectangle r, bool printing, ref Rectangle mainRect)
		{
			if (m_ambient == null)
				return;

			m_ambient.UpdateScaleInfo(g, printing, mainRect);
			ScaleInfoBase scaleInfo = m_ambient.ScaleInfo;
			// Cleared before measuring, so a change made during measurement must raise the flag
			// again.
			m_recalcFlags &= ~LegendDirtyFlags.Layout;

			bool ownGraphics = false;
			if (g == null)
			{
				g = CreateGraphics();
				ownGraphics = true;
			}

			Rectangle disp = r.IsEmpty ? DisplayRectangle : r;
			int marginX = scaleInfo.LogicalToPhysical(MarginX * 2);
			int marginY = scaleInfo.LogicalToPhysical(MarginY * 2);

			Size dispSize = new Size(disp.Width - marginX, disp.Height - marginY);

			Font font = Font;
			int b = (int)g.GetFontHeight(font);
			// Rows start at the font height; CalcItemLayout raises that to the tallest group, and
			// one more font height is added after the loop. Example: font 13 and tallest text 15
			// give a pitch of 28.
			m_textHeight = m_textRowHeight = b;
			m_circleRadius = b / 2;
			Size s = g.MeasureString("o", font).ToSize();
			m_textLineWidth = Math.Max(s.Width, 8);

			m_totalLines = 0;
			m_textRowWidth = 0;
			m_markerWidth = 0;

			foreach (ILegendItemCollection itemCollection in Series())
				CalcItemLayout(itemCollection, g, printing);

			// A cell holds the widest text plus the widest marker, so every column lines up across
			// groups.
			m_textRowWidth += m_markerWidth;
			m_textRowHeight += m_textHeight;

			CalcNumLines(Dock, ref dispSize, out m_rows, out m_columns, true);

			if (ownGraphics)
				g.Dispose();
		}

		/// <summary>
		/// Widens the shared cell and marker sizes to fit one group and adds its lines to the
		/// total; groups with no lines are ignored.
		/// </summary>
		private void CalcItemLayout(ILegendItemCollection itemCollection, IGraphicsEx g, bool printing)
		{
			int lines = NLines(itemCollection);
			if (lines == 0)
				return;

			bool physical;
			Size keySize;
			Size textSize = itemCollection.GetTextExtent(g, Font, out physical, out keySize);
			int textWidth = textSize.Width;
			int keyWidth = 0;

			if (itemCollection.HasKeyLegends)
				keyWidth = keySize.Width + m_textLineWidth;

			// When printing, measurements the collection reports as logical are scaled to physical
			// pixels.
			if (printing && !physical)
			{
				ScaleInfoBase scaleInfo = m_ambient.ScaleInfo;
				textWidth = scaleInfo.LogicalToPhysical(textWidth);
				keyWidth = scaleInfo.LogicalToPhysical(keyWidth);
			}

			// Horizontal bars leave a spacing unit between columns.
			if (IsHorizontal)
				textWidth += m_textLineWidth;

			// The marker column fits the key text or three radii, plus half a spacing unit.
			// Example: radius 6 and spacing 8 give 18+4 = 22.
			int markerWidth = itemCollection.HasKeyLegends ? keyWidth : m_circleRadius * 3;
			markerWidth += m_textLineWidth / 2;

			m_totalLines += lines;
			m_textRowWidth = Math.Max(m_textRowWidth, textWidth);
			m_markerWidth = Math.Max(m_markerWidth, markerWidth);
			m_textRowHeight = Math.Max(m_textRowHeight, textSize.Height);
		}

		/// <summary>
		/// Chooses rows and columns for m_totalLines cells in dispSize. Vertical docks fill rows
		/// first and take as many columns as needed; horizontal docks do the reverse. When equal is
		/// true both are clamped to what fits; otherwise they may exceed it.
		/// </summary>
		private void CalcNumLines(DockArea dock, ref Size dispSize,
			out int rows, out int columns, bool equal)
		{
			if (m_totalLines == 0)
			{
				rows = columns = 0;
				return;
			}

			int lenAvail;
			if ((m_styles & LegendBoxStyles.HidePartial) == 0)
				lenAvail = dispSize.Height + m_textHeight;
			else
				lenAvail = dispSize.Height + m_marginY - ExternalGap;

			int maxColumns = Math.Min(m_totalLines, dispSize.Width / m_textRowWidth);
			int maxRows = Math.Min(m_totalLines, lenAvail / m_textRowHeight);

			if (ChartUtils.IsVertical(dock))
			{
				if (maxRows == 0)
				{
					rows = columns = 0;
					return;
				}

				// Example: 10 lines with room for 4 rows give 3 columns; if 3 columns fit, rows
				// become ceil(10/3) = 4, otherwise rows stay 4.
				columns = (m_totalLines + maxRows - 1) / maxRows;
				if (columns == 0)
				{
					rows = 0;
					return;
				}

				if (columns > maxColumns)
					rows = Math.Min(m_totalLines, maxRows);
				else
					rows = (m_totalLines + columns - 1) / columns;
			}
			else
			{
				if (maxColumns == 0)
				{
					rows = columns = 0;
					return;
				}

				rows = (m_totalLines + maxColumns - 1) / maxColumns;
				if (rows == 0)
				{
					columns = 0;
					return;
				}

				if (rows > maxRows)
					columns = Math.Min(m_totalLines, maxColumns);
				else
					columns = (m_totalLines + rows - 1) / rows;
			}

			if (equal)
			{
				rows = Math.Min(rows, maxRows);
				columns = Math.Min(columns, maxColumns);
			}

			// At least one column is kept unless HidePartial is set without Wordbreak.
			if (columns == 0 && ((m_styles & LegendBoxStyles.Wordbreak) != 0 ||
				(m_styles & LegendBoxStyles.HidePartial) == 0))
				columns = 1;
		}

		/// <summary>
		/// Cells stretch to fill the bar along the dock's long axis, or in both directions with
		/// Spread. m_rows and m_columns must be nonzero; both callers check this.
		/// </summary>
		private void GetCellSize(Rectangle r, out int width, out int height)
		{
			height = m_textRowHeight;
			if (ChartUtils.IsHorizontal(Dock) || m_contentLayout == ContentLayout.Spread)
				height = Math.Max(height, r.Height / m_rows);

			width = m_textRowWidth;
			if (ChartUtils.IsVertical(Dock) || m_contentLayout == ContentLayout.Spread)
				width = Math.Max(width, r.Width / m_columns);
		}
	    
		/// <summary>
		/// Right-to-left when the ambient says so or the RightAlign style is set.
		/// </summary>
		private bool IsRightToLeft
		{
			get
			{
				if (m_ambient.RightToLeft)
					return true;
				return (m_styles & LegendBoxStyles.RightAlign) != 0;
			}
		}

		/// <summary>
		/// Gives the groups shown in the legend: those marked ShowInLegend and not hidden by group
		/// attributes, in the attribute order. Layout, painting and FindSerie all depend on this
		/// same order.
		/// </summary>
		private ICollection Series()
		{
			ILegendItemCollection[] sl = m_ambient.LegendBoxItems;
			ArrayList list = new ArrayList();

			foreach (ILegendItemCollection itemCollection in sl)
			{
				if (!itemCollection.ShowInLegend)
					continue;
				if (m_itemAttrs != null)
				{
					LegendItemAttributes attr = m_itemAttrs.GetAttributes(itemCollection);
					if (attr != null && attr.Visible == false)
					{
						continue;
					}
				}
				list.Add(itemCollection);
			}

			if (m_itemAttrs != null)
				list.Sort(m_itemAttrs.CreateOrderComparer());

			return list;
		}

		/// <summary>
		/// Visible item count minus labeled items whose attributes hide them; items with empty
		/// labels are not subtracted. Example: 5 visible with 2 hidden labels gives 3.
		/// </summary>
		private int NLines(ILegendItemCollection itemCollection)
		{
			int totalLines = itemCollection.CountVisible();

			if (m_itemAttrs == null)
				return totalLines;

			ILabelCollection labels = itemCollection.Labels;
			if (labels != null)
			{
				for (int i = 0; i < labels.Count; i++)
				{
					if (string.IsNullOrEmpty(labels[i]))
						continue;

					LegendItemAttributes attr = m_itemAttrs.GetAttributes(itemCollection, i);

					if (attr == null || attr.Visible)
						continue;
					--totalLines;
				}
			}
			
			return totalLines;
		}

		/// <summary>
		/// An empty color keeps the current one, and FontStyle -1 keeps the current font. Otherwise
		/// a new Font is created, which the caller must dispose.
		/// </summary>
		private static void GetColorAndFont(LegendItemAttributes attr, ref Color color, ref Font font)
		{
			Color c = attr.TextColor;
			if (!c.IsEmpty)
				color = attr.TextColor;

			if (attr.FontStyle != (FontStyle)(-1))
				font = new Font(font, attr.FontStyle);
		}

		/// <summary>
		/// Turns a point into the group, item and number of the entry drawn there by replaying the
		/// paint order.
		/// </summary>
		private bool FindSerie(Point pt, out ILegendItemCollection itemCollection, out ILegendBoxItem item,
			out int numberIndex)
		{
			itemCollection = null;
			item = null;
			numberIndex = -1;

			if (m_rows == 0 || m_columns == 0)
				return false;

			if (!m_rectText.Contains(pt))
				return false;

			int columnWidth;
			int rowHeight;
			GetCellSize(m_rectText, out columnWidth, out rowHeight);

			// Example: 3 columns, point in row 1, column 2 gives entry 1*3+2 = 5.
			int column = 0;
			if (m_columns > 1)
				column = (pt.X - m_rectText.Left) / columnWidth;

			int row = 0;
			if (m_rows > 1)
				row = (pt.Y - m_rectText.Top) / rowHeight;

			int entry = row * m_columns + column;

			// Subtracts each group's line count until the entry falls inside one. Example: groups
			// of 4 and 6 lines put entry 5 at position 1 of the second group.
			foreach (ILegendItemCollection ila in Series())
			{
				int lines = NLines(ila);
				if (lines > entry)
				{
					itemCollection = ila;
					break;
				}
				entry -= lines;
			}

			if (itemCollection == null)
				return false;

			bool inverted = false;
			if (m_itemAttrs != null)
			{
				LegendItemAttributes attr = m_itemAttrs.GetAttributes(itemCollection);
				if (attr != null)
					inverted = attr.Inverted;
			}

			// A detecting painter with no real graphics target steps through the items with the
			// same skipping rules as PaintGroup.
			SeriesPainter pm = new SeriesPainter(m_ambient as Chart, new GraphicsEx(null));
			pm.m_bDetecting = true;
			pm.InitLegend(false);

			bool hasLine = false;
			itemCollection.BeforeLoop(pm, inverted, true, ref hasLine);

			string name;
			string text;
			ILegendBoxItem current;
			int seriesNum;

			while (itemCollection.NextItem(pm, false, out name, out text, out current, out seriesNum))
			{
				if (string.IsNullOrEmpty(text))
					continue;

				if (m_itemAttrs != null)
				{
					LegendItemAttributes attr = m_itemAttrs.GetAttributes(itemCollection, seriesNum);
					if (attr != null && !attr.Visible)
						continue;
				}

				if (entry == 0)
					break;
				entry--;
			}

			numberIndex = seriesNum;
			itemCollection.AfterLoop(pm);
			item = current;
			pm.ReleaseResources();
			return true;
		}
		#endregion

		#region Public Members
		protected override DockBorder DefaultDockBorder
		{
			get { return DockBorder.Rectangle; }
		}
		
		protected override DockArea DefaultDock
		{
			get { return DockArea.Right; }
		}

        protected override bool DefaultVisible
        {
            get { return true; }
        }

        public override string ToString()
		{
			// Fixed display name for designers and lists.
			return "Legend Box";
		}

        #region Properties

        /// <summary>
		/// Gets / sets the color of the legend toolbar text.
		/// </summary>
		[NotifyParentProperty(true)]
		public Color TextColor
		{
            get { return m_textColor.Get(m_ambient); }
            set
            {
                m_textColor.Set(value);
                this.Repaint();
            }
		}

		/// <summary>
		/// Gets / sets the font used by this <see cref="LegendBox"/>.
		/// </summary>
		[Browsable(false)]
		public Font Font
		{
			get { return m_font.Get(m_ambient); }
			set
			{
				m_font.Set(value);
				// A new font changes text sizes, so the frame is recomputed, not just repainted.
				RecalcFrameLayout(true);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public LegendBoxStyles Style
		{
			get { return m_styles; }
			set
			{
				m_styles = value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets / sets the ContentLayout used by the <see cref="LegendBox"/>
		/// </summary>
		[DefaultValue(ContentLayout.Center), NotifyParentProperty(true)]
		[EldevexDescription("LegendBox.ContentLayout")]
		public ContentLayout ContentLayout
		{
			get { return m_contentLayout; }
			set
			{
				m_contentLayout = value;
				// Spread stretches cells to fill the bar, so compact sizing is turned off for it.
				Compact = m_contentLayout != ContentLayout.Spread;
				m_recalcFlags |= LegendDirtyFlags.Layout;
				Repaint();
			}
		}

		/// <summary>
		/// Invokes the resizing of this <see cref="LegendBox"/>
		/// </summary>
		public void SizeToFit()
		{
			// Asks the ambient to recompute the design-time client and layout, which sizes the bar
			// to its content.
			m_ambient.Repaint(RepaintFlags.UpdateDesigntimeClient | RepaintFlags.DesignTimeLayout);
		}

		/// <summary>
		/// Gets a value indicating if <see cref="Font"/> has changed from the default value
		/// </summary>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			// Standard designer hook: the font is serialized only when set here rather than taken
			// from the ambient.
			return !m_font.IsFromAmbient;
		}

		/// <summary>
		/// Gets a value indicating if <see cref="TextColor"/> has changed from the default value
		/// </summary>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			return !m_textColor.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCustomItems()
		{
			// Serialized only once the collection has been created.
			return m_customItems != null;
		}

		[DefaultValue(true), NotifyParentProperty(true)]
		[EldevexDescription("LegendBox.PlotAreaOnly")]
		public new bool PlotAreaOnly
		{
			get {return base.PlotAreaOnly;}
			set {base.PlotAreaOnly = value;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int MarginX
		{
			get { return m_marginX; }
			set
			{
				m_marginX = value;
				RecalcFrameLayout(true);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int MarginY
		{
			get { return m_marginY; }
			set
			{
				m_marginY = value;
				RecalcFrameLayout(true);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public HighlightLegendAttributes Highlight
		{
			get { return m_highlight; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public CustomLegendItemCollection CustomItems
		{
			get
			{
				// Created lazily with the current ambient; SetAmbient updates it later.
				if (m_customItems == null)
					m_customItems = new CustomLegendItemCollection(m_ambient);

				return m_customItems;
			}
		}

		/// <summary>
		/// A collection of <see cref="LegendItemAttributes"/> for each legend of a series
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public LegendItemAttributesCollection ItemAttributes
		{
			get
			{
				if (m_itemAttrs == null)
					m_itemAttrs = new LegendItemAttributesCollection(m_ambient);

				return m_itemAttrs;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		[Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.2755.19355", typeof(UITypeEditor))]
		[EldevexDescription("LegendBox.Titles")]
		public new TitleCollection Titles
		{
			get { return base.Titles; }
		}
        #endregion Properties
		#endregion Public Members

    }
	#endregion LegendBox

}
