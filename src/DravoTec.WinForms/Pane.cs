/*
 * Lays out, paints and persists one pane of a chart that can be split into several panes. Layout
 * runs in two steps: ComputeLayoutSize measures the strip kept for the title and separation, then
 * UpdateOffsets turns the proportions and that strip into offsets from both ends of the chart
 * rectangle. GetPaneBounds, GetRectangleWithMargins, axis painting and hit testing all read those
 * offsets. Painting picks a 2D or 3D background by the chart's Show3D flag, draws the title before
 * the axes, and may trigger axis initialization for the last pane. Property setters ask the
 * ambient chart to repaint; with no ambient yet, nothing happens.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Globalization;

	using DravoTec.WinForms.Internal;
	using Highlight = DravoTec.WinForms.Internal.Highlight;
	using DravoTec.WinForms.Adornments;
	using System.Windows.Forms;

	//
	/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane"]/*' />
	/// <devdoc>
	///     Represents a drawing pane of the Chart.
	/// </devdoc>
	[
	TypeConverter(typeof(InstanceDescriptorConverter))
	]
	public class Pane : MarshalByRefObject, IRequiresAmbient, IRequiresIndex, IPersistable, IUIObject, IDisposable
	{
		/// <summary>
		/// Gap added below a title when Separation is left at its automatic value of -1.
		/// </summary>
		private const int LABEL_TOP_OFFSET = 4;
		/// <summary>
		/// Strip kept in vertical layout when there is no title and Separation is automatic.
		/// </summary>
		private const int LABEL_BOTTOM_OFFSET = 15;
		private IAmbient m_ambient;
		private AmbientColor m_backColor;
		private Title m_title;
		/// <summary>
		/// Offsets from the two ends of the chart rectangle. UpdateOffsets sets them and
		/// ResetOffsets clears them. In vertical layout, Max is the distance from the top and Min
		/// the distance from the bottom. In horizontal layout, Min is measured from the left and
		/// Max from the right.
		/// </summary>
		private int m_nOffsetFromMin;
		private int m_nOffsetFromMax;
		/// <summary>
		/// Relative share of the chart area. It is divided by the sum over all panes, so only
		/// ratios matter.
		/// </summary>
		private double m_proportion;
		/// <summary>
		/// A negative value means automatic: ComputeLayoutSize then adds LABEL_TOP_OFFSET or
		/// LABEL_BOTTOM_OFFSET instead.
		/// </summary>
		private int m_separation;
		/// <summary>
		/// Thickness of the title and separation strip. It stays -1 until ComputeLayoutSize runs,
		/// and UpdateOffsets and GetRectangleWithMargins depend on it.
		/// </summary>
		private int m_nBoundaryMargin;
		private AxisYCollection m_oAxes;
		/// <summary>
		/// Optional custom background. When it is set, it replaces the adornment the caller passes
		/// to PaintPane.
		/// </summary>
		private IAdornment m_insideAdornment;
		private int m_index;
		private bool m_visible;

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Pane"]/*' />
		/// <devdoc>
		///     Created a new instance of the Pane class.
		/// </devdoc>
		public
		Pane()
			: this(null)
		{
		}

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Pane1"]/*' />
		/// <devdoc>
		///     Creates new Pane with given index.
		/// </devdoc>
		public
		Pane(int index)
			: this(null)
		{
			// The ambient stays null here, so Repaint does nothing until
			// IRequiresAmbient.SetAmbient attaches the pane.
			this.m_index = index;
		}

		/// <summary>
		/// Sets the defaults: index -1 (so ToString gives "Pane #0"), automatic separation,
		/// proportion 1, and a boundary margin not yet computed. The axis collection is created
		/// now, so Axes and AxisY never find it null.
		/// </summary>
		internal
		Pane(IAmbient ambient)
		{
			this.m_ambient = ambient;
			this.m_index = -1;
			this.m_separation = -1;
			this.m_proportion = 1;
			this.m_nBoundaryMargin = -1;
			this.m_oAxes = new AxisYCollection(ambient, this);
			this.m_backColor = new AmbientColor(ElementColor.PaneBackground);
			this.m_visible = true;
		}


		#region IRequiresAmbient Members

		/// <summary>
		/// Passes the new ambient down to the axes and the title so they repaint and resolve colors
		/// through the same chart. A title that already exists is reset to near alignment, the same
		/// default that the lazy Title getter uses.
		/// </summary>
		void
		IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.m_ambient = ambient;
			AmbientUtils.SetAmbient(this.m_oAxes, ambient);
			AmbientUtils.SetAmbient(this.m_title, ambient);
			
			if (this.m_title != null)
			{
				this.m_title.AlignmentDefault = StringAlignment.Near;
			}
		}

		#endregion

		#region IRequiresIndex Members

		void
		IRequiresIndex.SetIndex(int index)
		{
			this.m_index = index;
		}

		#endregion

		/// <summary>
		/// One method handles both reading and writing. Each field goes through persist and gets
		/// the result back, either by ref or by assignment. Colors and the custom background are
		/// handled only when FileContents includes ColorsAndStyles, and the title only when it
		/// includes Titles. Axes are always handled and may be created when read (CanCreate |
		/// CanNew).
		/// </summary>
		void
		IPersistable.Serialize(bool bWrite, IPersistBase persist)
		{
			FileContents fileContents = (FileContents)persist.FileContents;

			persist.Serialize("Index", ref this.m_index, 0);
			persist.Serialize("Proportion", ref this.m_proportion, 1.0);
			persist.Serialize("Separation", ref this.m_separation, -1);

			if ((fileContents & FileContents.ColorsAndStyles) != 0)
			{
				m_backColor.Serialize("BackColor",persist);
				this.m_insideAdornment = (IAdornment) persist.Serialize("InsideBackground", this.m_insideAdornment, null, ObjFlags.Extensible);
			}

			this.m_oAxes = (AxisYCollection) persist.Serialize("Axes", m_oAxes,
							"AxisYCollection", ObjFlags.CanCreate|ObjFlags.CanNew);

			if ((fileContents & FileContents.Titles) != 0)
			{
				m_title = (Title)persist.Serialize("Title",
				    m_title, "Title", ObjFlags.None);
			}

			persist.Serialize("Visible", ref this.m_visible, true);
		}

		#region IDisposable Members

		/// <summary>
		/// The title is created lazily, so it is disposed only if it exists.
		/// </summary>
		void
		IDisposable.Dispose()
		{
			((IDisposable) m_oAxes).Dispose();
			if (this.m_title != null)
			{
				((IDisposable) m_title).Dispose();
			}
		}

		#endregion

		/// <summary>
		/// Requests a data update repaint. The overload below does the same with explicit flags.
		/// Both do nothing while the pane has no ambient.
		/// </summary>
		private void Repaint() 
		{
			if (this.m_ambient != null)
			{
				this.m_ambient.Repaint(RepaintFlags.UpdateData);
			}
		}

		private void Repaint(RepaintFlags repaintFlags) 
		{
			if (this.m_ambient != null)
			{
				this.m_ambient.Repaint(repaintFlags);
			}
		}

		/// <summary>
		/// Computes the strip thickness, stores it in m_nBoundaryMargin and returns it. Examples: a
		/// title 12 pixels high with automatic separation gives 12 + 4 = 16. A title 12 high with
		/// Separation 5 gives 17. No title with automatic separation gives 15 when vertical and 0
		/// when horizontal.
		/// </summary>
		internal int
		ComputeLayoutSize(IGraphicsEx gra, bool bHorizontal)
		{
			int nBorder=0;

			if (m_title != null)
			{
				nBorder = m_title.GetTextHeight(gra);
			}

			if (m_separation >= 0)
			{
				nBorder += m_separation;
			}
			else if (nBorder > 0)
			{
				nBorder += LABEL_TOP_OFFSET;
			}
			else if (bHorizontal == false)
			{
				nBorder += LABEL_BOTTOM_OFFSET;
			}

			this.m_nBoundaryMargin = nBorder;
			return this.m_nBoundaryMargin;
		}

		/// <summary>
		/// Returns at once for a hidden pane. The rectangle is passed by ref, so the axis
		/// collection's layout may change it for the caller.
		/// </summary>
		internal void
		PaintAxes(ScaleInfoBase scaleInfo, IGraphicsEx gx, RepaintFlags repaintFlags, ref Rectangle rectangle)
		{
			if (this.m_visible == false)
			{
				return;
			}

			this.m_oAxes.LayoutAxes(scaleInfo,gx, repaintFlags, ref rectangle);
		}

		/// <summary>
		/// Each axis is painted with this pane's offsets, so it spans only this pane's part of the
		/// chart rectangle.
		/// </summary>
		internal void PaintAxesInRange(ScaleInfoBase scaleInfo, IGraphicsEx gx, int xMargins, int yMargins)
		{
			if (this.m_visible == false)
			{
				return;
			}

			foreach (Axis axis in this.m_oAxes)
			{
				axis.PaintAxis(scaleInfo, gx, xMargins, yMargins, this.m_nOffsetFromMin, this.m_nOffsetFromMax);
			}
		}

		/// <summary>
		/// A hidden pane paints nothing and reports AxisPaint.None. When the Before flag is set,
		/// the title is drawn before the axes. The result from the axis collection is passed back
		/// to the caller.
		/// </summary>
		internal AxisPaint
		ResolveAxisPaint(SeriesPainter chart, Rectangle[] clips, AxisPaint axesPaint)
		{
			if (this.m_visible == false)
			{
				return AxisPaint.None;
			}

			if ((axesPaint & AxisPaint.Before) != 0)
			{
				this.PaintOutsideDecorations(chart);
			}

			axesPaint = this.m_oAxes.PaintAxes(chart, clips, axesPaint);

			return axesPaint;
		}

		/// <summary>
		/// Chooses the 3D or 2D background by the chart's Show3D flag. Only the call for the last
		/// pane initializes the axes.
		/// </summary>
		internal void
		PaintPane(SeriesPainter chart, IAdornment adornment, bool isLast)
		{
			if (this.m_visible == false)
			{
				return;
			}

			if (chart.IsFlag(AttributesFlags.Show3D))
			{
				this.PaintBackground3D(chart);
			}
			else
			{
				this.PaintBackground(chart, adornment);
			}

			if (isLast)
			{
				this.m_oAxes.InitializeAxes(chart);
			}
		}

		/// <summary>
		/// In monochrome the color is forced to transparent, so the area is filled only when a
		/// custom background exists. The fill also needs bit 2 of m_wPaintBar. The frame step that
		/// follows depends on the axes style. None stops here. Frame3D in color draws a filled
		/// border and stops. Frame3D in monochrome, Math and FlatFrame go on to draw straight axis
		/// lines. Any other style stops.
		/// </summary>
		private void 
		PaintBackground(PaintMarkBase chart, IAdornment customBackground)
		{
			Color color;
			bool bFill;
			Rectangle rc;

			if (chart.IsStyle(ChartStyles.Monochrome))
			{
				color = Color.Transparent;
			}
			else
			{
				color = this.BackColor;
			}

			if (this.Background != null)
			{
				customBackground = this.m_insideAdornment;
			}

			if (color != Color.Transparent)
			{
				bFill = true;
			}
			else
			{
				bFill = (customBackground != null);
			}

			rc = this.GetPaneBounds(chart.m_scaleInfo);

			// CurrentObject marks this pane as the owner of the fill while it is drawn, and is
			// cleared right after.
			if (bFill && (((int) chart.m_wPaintBar & 2) != 0))
			{
				chart.m_gx.CurrentObject = this;
				ChartUtils.PaintAdornment(chart.m_gx, ref rc, customBackground, color);
				chart.m_gx.CurrentObject = null;
			}

			switch (chart.m_axesStyle)
			{
				case AxesStyle.None:
					return;
				case AxesStyle.Frame3D:
					if (!chart.IsStyle(ChartStyles.Monochrome))
					{
						// Grows the rectangle by one pixel each way before the edge is drawn. A
						// fully transparent back color is replaced by the axis line color, so the
						// frame stays visible.
						rc.Width += 1;
						rc.Height += 1;

						Color edgeColor = this.BackColor;
						if (edgeColor.A == 0)
						{
							edgeColor = this.Ambient.GetElementColor(ElementColor.AxisLine);
						}

						SimpleBorderCore.DrawEdge(chart.m_gx, ref rc, BorderCoreType.Fill | BorderCoreType.RoundEdge, BorderCoreFlag.Left | BorderCoreFlag.Top | BorderCoreFlag.Right | BorderCoreFlag.Bottom, edgeColor, false);
						return;
					}
					break;
				case AxesStyle.Math:
				case AxesStyle.FlatFrame:
					break;
				default:
					return;
			}

			bool left;
			bool right;
			bool top;
			bool bottom;

			// Only the Math style limits the frame to the sides the scale marks as used margins.
			// When the chart is horizontal, the roles swap: the bottom margin feeds the left line,
			// the top margin the right line, the left margin the bottom line and the right margin
			// the top line.
			if (chart.m_axesStyle != AxesStyle.Math)
			{
				left = right = top = bottom = true;
			}
			else
			{
				UsedMargins leftMargin;
				UsedMargins rightMargin;
				UsedMargins bottomMargin;
				UsedMargins topMargin;

				if (chart.m_scaleInfo.m_bHorizontal)
				{
					leftMargin = UsedMargins.Bottom;
					rightMargin = UsedMargins.Top;
					bottomMargin = UsedMargins.Left;
					topMargin = UsedMargins.Right;
				}
				else
				{
					leftMargin = UsedMargins.Left;
					rightMargin = UsedMargins.Right;
					bottomMargin = UsedMargins.Bottom;
					topMargin = UsedMargins.Top;
				}

				left = ((chart.m_scaleInfo.m_usedMargins & leftMargin) != 0);
				right = ((chart.m_scaleInfo.m_usedMargins & rightMargin) != 0);
				bottom = ((chart.m_scaleInfo.m_usedMargins & bottomMargin) != 0);
				top = ((chart.m_scaleInfo.m_usedMargins & topMargin) != 0);
			}

			Color axisColor;
			// Monochrome forces black lines. Otherwise Color.Empty is passed on to the axis line's
			// CreatePen.
			if (chart.IsStyle(ChartStyles.Monochrome))
			{
				axisColor = Color.Black;
			}
			else
			{
				axisColor = Color.Empty;
			}

			Axis axis = chart.m_axisY;
			using (Pen pen = axis.Line.CreatePen(axisColor))
			{
				// Inversion only reverses the order of the endpoints. It never changes which sides
				// are drawn. The Y axis pen draws the vertical sides.
				bool inverted = ((axis.Style & AxisStyles.Inverted) != 0);

				if (left)
				{
					if (inverted)
					{
						chart.m_gx.DrawLine(pen, rc.Left, rc.Top, rc.Left, rc.Bottom);
					}
					else
					{
						chart.m_gx.DrawLine(pen, rc.Left, rc.Bottom, rc.Left, rc.Top);
					}
				}

				if (right)
				{
					if (inverted)
					{
						chart.m_gx.DrawLine(pen, rc.Right, rc.Top, rc.Right, rc.Bottom);
					}
					else
					{
						chart.m_gx.DrawLine(pen, rc.Right, rc.Bottom, rc.Right, rc.Top);
					}
				}
			}

			// The X axis pen draws the horizontal sides, under the same inversion rule.
			axis = chart.m_axisX;
			using (Pen pen = axis.Line.CreatePen(axisColor))
			{
				bool inverted = ((axis.Style & AxisStyles.Inverted) != 0);

				if (top)
				{
					if (inverted)
					{
						chart.m_gx.DrawLine(pen, rc.Right, rc.Top, rc.Left, rc.Top);
					}
					else
					{
						chart.m_gx.DrawLine(pen, rc.Left, rc.Top, rc.Right, rc.Top);
					}
				}

				if (bottom)
				{
					if (inverted)
					{
						chart.m_gx.DrawLine(pen, rc.Right, rc.Bottom, rc.Left, rc.Bottom);
					}
					else
					{
						chart.m_gx.DrawLine(pen, rc.Left, rc.Bottom, rc.Right, rc.Bottom);
					}
				}
			}
		}
		
		/// <summary>
		/// Math style draws three axis lines in 3D space and stops. Frame3D and FlatFrame build
		/// walls as cuboids: a side wall, a back wall and, when the scale has a floor, a floor
		/// slab. A fully transparent color in non-monochrome mode is replaced by the axis line
		/// color.
		/// </summary>
		private void PaintBackground3D(PaintMarkBase chart) 
		{
			ScaleInfoBase scaleInfo = chart.m_scaleInfo;
			bool bFloorPresent = scaleInfo.HasFloor;
			Color bkColor;

			if (chart.IsStyle(ChartStyles.Monochrome))
			{ 
				bkColor = Color.Transparent;
			}
			else
			{
				bkColor = this.BackColor;
			}

			// The wall width is converted from logical to physical units once, then reused for
			// every cuboid below.
			int lWallWidth = chart.m_scaleInfo.LogicalToPhysical(scaleInfo.m_wallWidth);
			Rectangle rectangle = this.GetPaneBounds(scaleInfo);
			chart.m_gx.CurrentObject = null;

			switch (chart.m_axesStyle)
			{
				case AxesStyle.None:
					return;
				case AxesStyle.Frame3D:
				case AxesStyle.FlatFrame:
					break;
				case AxesStyle.Math:
				{
					Color colorAxes;
					if (chart.IsStyle(ChartStyles.Monochrome))
					{
						colorAxes = Color.Black;
					}
					else
					{
						colorAxes = Color.Empty;
					}

					Axis axis = chart.m_axisY;
					Pen pen = axis.Line.CreatePen(colorAxes);
					// The first line is vertical at the side wall's x. It starts one pixel above
					// the pane top.
					chart.m_engine3D.DrawLine(chart.m_gx, pen, scaleInfo.m_xWall, rectangle.Y - 1, 0, scaleInfo.m_xWall, rectangle.Bottom, 0);
					pen.Dispose();

					axis = chart.m_axisX;
					pen = axis.Line.CreatePen(colorAxes);
					// The bottom line runs across the pane at depth 0, then continues along the
					// depth axis from 0 to m_zMax at the side wall's x.
					chart.m_engine3D.DrawLine(chart.m_gx, pen, rectangle.Left, rectangle.Bottom, 0, rectangle.Right + 1, rectangle.Bottom, 0);
					chart.m_engine3D.DrawLine(chart.m_gx, pen, scaleInfo.m_xWall, rectangle.Bottom, 0, scaleInfo.m_xWall, rectangle.Bottom, scaleInfo.m_zMax);
					pen.Dispose();
					return;
				}
				default:
					return;
			}

			if (!chart.IsStyle(ChartStyles.Monochrome) && bkColor.A == 0)
			{
				bkColor = this.Ambient.GetElementColor(ElementColor.AxisLine);
			}

			bool borderFilled;
			Pen borderPen = chart.CreateBorderPen(bkColor, BorderEffect.Opposite, out borderFilled);
			Brush brush = new SolidBrush(bkColor);
			chart.m_engine3D.SelectColor(chart.m_gx, brush, bkColor, BorderEffect.None);

			// With scrolling active and the matching axis set to AutoScroll, a wall is at least 8
			// units thick. For example, a wall width of 3 becomes 8, while 10 stays 10.
			bool bScroll = scaleInfo.IsStyle(ChartStyles.ScrollBars) && scaleInfo.IsStyle(ChartStyles.AllowScroll);

			int xWallOffset = lWallWidth;
			if (bScroll && chart.m_axisY.AutoScroll)
			{
				xWallOffset = System.Math.Max(lWallWidth, 8);
			}

			int zWallOffset = lWallWidth;
			if (bScroll && chart.m_axisX.AutoScroll)
			{
				zWallOffset = System.Math.Max(lWallWidth, 8);
			}

			chart.m_gx.CurrentObject = this;

			Point3D p1 = new Point3D();
			Point3D p2 = new Point3D();

			// The side wall grows away from m_xWall in the direction of m_x3DSig. It extends down
			// by the floor thickness when a floor exists. Its depth covers 0 to m_zMax plus a wall
			// width on whichever side m_zSig points away from.
			p1.x = scaleInfo.m_xWall;
			p2.x = scaleInfo.m_xWall + xWallOffset * scaleInfo.m_x3DSig;
			p1.y = rectangle.Y;
			p2.y = rectangle.Bottom + (bFloorPresent ? zWallOffset : 0);
			p1.z = scaleInfo.m_zSig > 0 ? 0 : -lWallWidth;
			p2.z = scaleInfo.m_zSig > 0 ? scaleInfo.m_zMax + lWallWidth : scaleInfo.m_zMax;
			chart.m_engine3D.Cuboid(chart.m_gx, p1, p2, brush, borderPen, null, Face.All, Flag3D.None);

			// The back wall reuses the y range set for the side wall. Its thickness of lWallWidth
			// extends from m_zWall in the direction of m_zSig.
			p1.x = rectangle.Left;
			p2.x = rectangle.Right;
			p1.z = scaleInfo.m_zWall;
			p2.z = scaleInfo.m_zWall + lWallWidth * scaleInfo.m_zSig;
			chart.m_engine3D.Cuboid(chart.m_gx, p1, p2, brush, borderPen, null, Face.All, Flag3D.None);

			if (bFloorPresent)
			{
				// The floor is a slab zWallOffset thick under the pane bottom, spanning the full
				// depth from 0 to m_zMax.
				p1.x = rectangle.Left;
				p2.x = rectangle.Right;
				p1.y = rectangle.Bottom;
				p2.y = rectangle.Bottom + zWallOffset;
				p1.z = 0;
				p2.z = scaleInfo.m_zMax;
				chart.m_engine3D.Cuboid(chart.m_gx, p1, p2, brush, borderPen, null, Face.All, Flag3D.None);
			}

			brush.Dispose();
			if (borderFilled)
			{
				borderPen.Dispose();
			}
			chart.m_gx.CurrentObject = null;
		}
		
		/// <summary>
		/// Draws the title in the strip from GetRectangleWithMargins. The highlight state is looked
		/// up only when a highlight mode is active; otherwise it is Never.
		/// </summary>
		private void PaintOutsideDecorations(SeriesPainter chart)
		{
			ScaleInfoBase scaleInfo = chart.m_scaleInfo;
			if (!this.IsTitleVisible(chart))
			{
				return;
			}

			Rectangle rc = this.GetRectangleWithMargins(scaleInfo);
			HighlightState highlightState = HighlightState.Never;
			if (chart.m_modeHighlight != 0)
			{
				highlightState = chart.m_highlightManager.Resolver.GetState(Highlight.HighlightType.Pane, this);
			}
			this.m_title.Draw(chart, null, ref rc, true, highlightState);
		}

		/// <summary>
		/// A title is never drawn or hit tested in a rotated view, even when it exists.
		/// </summary>
		private bool IsTitleVisible(PaintMarkBase chart)
		{
			return this.m_title != null && !chart.m_rotatedView;
		}

		/// <summary>
		/// The order sets priority: axes first, then the pane body, then the title strip. The pane
		/// body is returned only when test is false. In test mode, only axes and the title can
		/// match.
		/// </summary>
		internal IUIObject
		HitTest(SeriesPainter chart, Rectangle[] clips, int x, int y, bool test)
		{
			IUIObject uiobject = this.m_oAxes.HitTestAxes(chart, clips, x, y, test);
			if (uiobject != null)
			{
				return uiobject;
			}

			if (!test && this.GetPaneBounds(chart.m_scaleInfo).Contains(x, y))
			{
				return this;
			}

			if (this.IsTitleVisible(chart) && this.GetRectangleWithMargins(chart.m_scaleInfo).Contains(x, y))
			{
				return this.m_title;
			}

			return null;
		}

		/// <summary>
		/// A hidden pane has empty bounds. For example, with a vertical chart rectangle starting at
		/// y 0 and 200 high, m_nOffsetFromMax 100 and m_nOffsetFromMin 0 give y 100 and height 100.
		/// </summary>
		internal Rectangle GetPaneBounds(ScaleInfoBase scaleInfo)
		{
			if (this.m_visible == false)
			{
				return Rectangle.Empty;
			}

			if (scaleInfo.m_bHorizontal)
			{
				Rectangle rc = scaleInfo.m_rcChart;
				rc.X += this.m_nOffsetFromMin;
				rc.Width -= this.m_nOffsetFromMin + this.m_nOffsetFromMax;
				return rc;
			}
			else
			{
				Rectangle rc = scaleInfo.m_rcChart;
				rc.Y += this.m_nOffsetFromMax;
				rc.Height -= this.m_nOffsetFromMin + this.m_nOffsetFromMax;
				return rc;
			}
		}

		/// <summary>
		/// Shifts the chart rectangle up and right by m_zDesp to follow the 3D depth. It then cuts
		/// a strip m_nBoundaryMargin thick beside the pane. In horizontal layout the strip starts
		/// one pixel left of the pane's right edge. In vertical layout it ends one pixel below the
		/// pane's top edge.
		/// </summary>
		private Rectangle GetRectangleWithMargins(ScaleInfoBase scaleInfo)
		{
			Rectangle rc = scaleInfo.m_rcChart;
			rc.Y -= scaleInfo.m_zDesp;
			rc.X += scaleInfo.m_zDesp;

			int size = this.m_nBoundaryMargin;

			if (scaleInfo.m_bHorizontal)
			{
				rc.X = rc.Right - this.m_nOffsetFromMax - 1;
				rc.Width = size;
			}
			else
			{
				rc.Y += this.m_nOffsetFromMax - size + 1;
				rc.Height = size;
			}

			return rc;
		}

		/// <summary>
		/// The dock side follows the strip from GetRectangleWithMargins: bottom for horizontal
		/// charts, right for vertical ones.
		/// </summary>
		internal void
		UpdateTitleDock(ScaleInfoBase scaleInfo)
		{
			if (this.m_title != null)
			{
				this.m_title.Dock = (scaleInfo.m_bHorizontal ? DockArea.Bottom : DockArea.Right);
			}
		}

		/// <summary>
		/// The two ref values carry running totals between panes, and each call adds this pane's
		/// margin. Example: margin 0, proportion 1, m_proportion 1, totalProportions 2, nMaxOffset
		/// 200, refs at 0. Then Min = 0 * 200 / 2 + 0 = 0 and Max = 1 * 200 / 2 + 0 = 100. Casting
		/// to int cuts off any fraction.
		/// </summary>
		internal void
		UpdateOffsets(int nMaxOffset, double proportion, double totalProportions, ref int nOffsetMin,  ref int nOffsetMax)
		{
			nOffsetMin += this.m_nBoundaryMargin;
			nOffsetMax -= this.m_nBoundaryMargin;
			this.m_nOffsetFromMin = (int)(((proportion - this.m_proportion) * nMaxOffset / totalProportions) + nOffsetMax);
			this.m_nOffsetFromMax = (int)(((totalProportions - proportion) * nMaxOffset / totalProportions) + nOffsetMin);
		}

		internal int
		OffsetFromMin
		{
			get
			{
				return this.m_nOffsetFromMin;
			}
		}

		internal int
		OffsetFromMax
		{
			get
			{
				return this.m_nOffsetFromMax;
			}
		}

		/// <summary>
		/// Clears the offsets so the pane again covers the whole chart rectangle in GetPaneBounds.
		/// </summary>
		internal void
		ResetOffsets()
		{
			this.m_nOffsetFromMin = this.m_nOffsetFromMax = 0;
		}

		internal int
		Index
		{
			get
			{
				return this.m_index;
			}
		}

		internal IAmbient
		Ambient
		{
			get
			{
				return this.m_ambient;
			}
		} 

		#region IHitTestElement Members

		/// <summary>
		/// Tells hit-test consumers that the object found is a pane. No extra context data comes
		/// with it.
		/// </summary>
		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.Pane;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region IUIObject Members

		/// <summary>
		/// Editing the title is enabled only when title changes are allowed and the title is not
		/// rich text. The field is read directly, so an absent title is not created here. The pane
		/// always shows the chart background menu.
		/// </summary>
		int IUIObject.GetCommandMenu()
		{
			ICommand commandEditTitle = this.m_ambient.GetCommand(CommandId.EditTitle);
			
			commandEditTitle.Enabled = 
				this.m_ambient.ScaleInfo.IsChangeAllowed(AllowChanges.Titles) &&
				(this.m_title == null || !this.m_title.RichText);

			return (int) GraphObjMenus.ChartBackground;
		}

		/// <summary>
		/// EditTitle goes through the Title property, so it creates a title when none exists. For
		/// Color: a fully transparent pane recolors the chart's BackColor instead. A color
		/// inherited from the ambient changes the chart's PlotAreaColor. An explicit color is
		/// replaced, but its alpha is kept. Other commands set bContinue so they are passed on.
		/// </summary>
		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool cancel)
		{
			switch ((CommandId) e.nID)
			{
				case CommandId.EditTitle:
					cancel = false;
					this.Title.BeginEdit(); 
					break;
				case CommandId.Color:
				{
					Color bkColor = this.BackColor;
					Color paletteColor = this.m_ambient.GetPaletteColor(e.nID2);
					if (bkColor.A == 0)
					{
						((Chart) this.m_ambient).BackColor = paletteColor;
					}
					else if (this.m_backColor.IsFromAmbient == true)
					{
						Chart ctl = ((Chart) this.m_ambient); // Still preserve the transparent color, but change visible part of it
						ctl.PlotAreaColor = ChartUtils.ApplyAlpha(ctl.PlotAreaColor.A, this.m_ambient.GetPaletteColor(e.nID2));
					}
					else
					{
						Color currentColor = this.m_backColor.Get(null);
						this.BackColor = ChartUtils.ApplyAlpha(currentColor.A, paletteColor);
					}
					break;
				}
				default:
					e.bContinue = true;
					break;
			}
		}


		/// <summary>
		/// ItemID is "B," followed by the index, so a pane with index 2 gives "B,2". Text is the
		/// title text, or empty when there is no title.
		/// </summary>
		string IUIObject.GetString(UIString uiString)
		{
			switch (uiString)
			{
				case UIString.Text:
				{
					if (this.m_title != null)
					{
						return this.m_title.Text;
					}
					else
					{
						return string.Empty;
					}
				}
				case UIString.ItemID:
				{
					return string.Format(CultureInfo.InvariantCulture, "{0},{1}", 'B', this.m_index);
				}
				default:
				{
					return string.Empty;
				}
			}
		}


		/// <summary>
		/// Only GradientBackground is answered, with the resolved BackColor. Every other value
		/// returns null.
		/// </summary>
		object IUIObject.GetValue(UIValue uiValue)
		{
			switch (uiValue)
			{
				case UIValue.GradientBackground:
				{
					return this.BackColor;
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Panes never track mouse movement, so the answer is always false.
		/// </summary>
		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		#endregion

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.ToString"]/*' />
		/// <devdoc>
		///     Returns the string representation of the Pane element.
		/// </devdoc>
		public override string
		ToString()
		{
			// Numbers panes from 1: index 0 shows as "Pane #1".
			return "Pane #" + (this.m_index + 1).ToString(CultureInfo.InvariantCulture);
		}

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Visible"]/*' />
		/// <devdoc>
		///     Gets or sets a value indicating whether pane is visible.
		/// </devdoc>
		[
			NotifyParentProperty(true),
		DefaultValue(true),
		EldevexDescription("Pane.Visible")
		]
		public bool
		Visible
		{
			get
			{
				return this.m_visible;
			}

			set
			{
				this.m_visible = value;
				// Changing visibility repaints only the area. A hidden pane has empty bounds and
				// paints nothing.
				Repaint(RepaintFlags.Area);
			}
		}

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Axes"]/*' />
		/// <devdoc>
		///     Gets access to Axes of this Pane.
		/// </devdoc>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public AxisYCollection
		Axes
		{
			get
			{
				return this.m_oAxes;
			}

		}

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.AxisY"]/*' />
		/// <devdoc>
		///     Gets access to the first AxisY of Axes of this Pane.
		/// </devdoc>
		[
		EldevexDescription("Pane.AxisY"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public AxisY
		AxisY
		{
			get
			{
				// Returns the first axis of the collection.
				return this.m_oAxes[0];
			}	
		}

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Proportion"]/*' />
		/// <devdoc>
		///     Gets or sets a value representing the proportion of this pane.
		/// </devdoc>
		[
		DefaultValue(1.0),
		NotifyParentProperty(true),
		EldevexDescription("Pane.Proportion")
		]
		public double
		Proportion
		{
			get
			{
				return this.m_proportion;
			}

			set
			{
				this.m_proportion = value;
				// Proportion changes the layout, so the data is prepared again before painting.
				Repaint(RepaintFlags.PrepareData|RepaintFlags.PaintPrepared);
			}
		}

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Separation"]/*' />
		/// <devdoc>
		///     Gets or sets a value representing the separation of the pane from its neighbours.
		/// </devdoc>
		[
		DefaultValue(-1),
		NotifyParentProperty(true),
		EldevexDescription("Pane.Separation")
		]
		public int
		Separation
		{
			get
			{
				return this.m_separation;
			}

			set
			{
				this.m_separation = value;
				Repaint(RepaintFlags.PrepareData|RepaintFlags.PaintPrepared);
			}
		}

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Title"]/*' />
		/// <devdoc>
		///     Gets or sets title of the pane.
		/// </devdoc>
		[
		EldevexDescription("Pane.Title"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		NotifyParentProperty(true),
		TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))
		]
		public Title
		Title
		{
			// Reading this property creates an empty title with near alignment when none exists.
			// After such a read, ShouldSerializeTitle returns true.
			get
			{
				if (this.m_title == null)
				{
					this.m_title = new Title();
					this.m_title.Alignment = this.m_title.AlignmentDefault = StringAlignment.Near;

					AmbientUtils.SetAmbient(this.m_title, this.m_ambient);
				}

				return this.m_title;
			}

			set
			{
				this.m_title = value;
				AmbientUtils.SetAmbient(this.m_title, this.m_ambient);
				Repaint(RepaintFlags.PrepareData|RepaintFlags.PaintPrepared);
			}
		}

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.Background"]/*' />
		/// <devdoc>
		///     Gets or sets a value representing the background of the pane.
		/// </devdoc>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public IAdornment
		Background
		{
			get
			{
				return this.m_insideAdornment;
			}

			set
			{
				// A new adornment gets the ambient as its host, when the ambient is an
				// IAdornmentHost. Setting null just drops the custom background.
				this.m_insideAdornment = value;
				if (this.m_insideAdornment != null)
				{
					this.m_insideAdornment.Host = this.Ambient as IAdornmentHost;
				}

				this.Repaint();
			}
		}
		//
		/// <include file='Pane.uex' path='docs/doc[@for="SML.BackColor"]/*' />
		/// <devdoc>
		///     Gets or sets the color color of the pane of chart.
		/// </devdoc>
		[
		EldevexDescription("Pane.BackColor")
		]
		public Color
		BackColor
		{
			get
			{
				// Resolved through the ambient, so an inherited color follows the chart's pane
				// background element color.
				return this.m_backColor.Get(this.m_ambient);
			}

			set
			{
				this.m_backColor.Set(value);
				this.Repaint();
			}
		}

		//
		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.BoundingRectangle"]/*' />
		/// <devdoc>
		///     Gets value representing the rectangle around the pane.
		/// </devdoc>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Rectangle
		BoundingRectangle
		{
			get
			{
				// Refreshes the scale information first, so the bounds reflect the current layout.
				// This needs an attached ambient.
				this.m_ambient.UpdateScaleInfo(null, false, Rectangle.Empty);

				return this.GetPaneBounds(this.m_ambient.ScaleInfo);
			}
		}
		//
		/// <include file='Pane.uex' path='docs/doc[@for="SML.ShouldSerializeBackColor"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool
		ShouldSerializeBackColor()
		{
			// Saved only when the color was set explicitly rather than inherited from the ambient.
			return (this.m_backColor.IsFromAmbient == false);
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.ResetBackColor"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void
		ResetBackColor()
		{
			this.m_backColor.Set(Color.Empty);
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.ShouldSerializeTitle"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool
		ShouldSerializeTitle()
		{
			// Checks the field rather than the property, so an untouched pane does not create and
			// save a title.
			return (this.m_title != null);
		}

		/// <include file='doc\Pane.uex' path='docs/doc[@for="Pane.ShouldSerializeAxisY"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool
		ShouldSerializeAxisY()
		{
			// The first axis is saved through AxisY only for panes after the first one.
			return (this.m_index > 0);
		}
	}
}
