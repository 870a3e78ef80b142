/*
 * Derives a series' connection and accumulation flags from its gallery properties, and paints the
 * grid parts of the plot: axis base lines and value bands filled across every pane. DrawGridLines
 * picks the axes for the current front or back pass and calls DrawAxisLine. DrawAxisLine maps a
 * value to a pixel, rejects it if it falls outside the chart rectangle, and hands it to the
 * horizontal or vertical pane-line routine. FillAxisRange clamps a value range to the axis bounds
 * and passes its pixel extent to a band filler. All paths share m_scaleInfo, m_engine3D, m_gx and
 * the pane list.
 */
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using System.Drawing;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesPainter : PaintMarkBase
	{
		private void ApplyGalleryProp(GalleryProp typeProp)
		{
			m_dwTypeProp = typeProp;
			m_bConnected = ((m_dwTypeProp & GalleryProp.Connected) != 0L);
			bool flag = this.m_bConnected;
			if (flag)
			{
				// Markers count as connected only when both the Connected and Marker bits are set.
				flag = ((this.m_dwTypeProp & GalleryProp.Marker) != 0L);
			}
			this.m_connectedMarkers = flag;
			bool accumulatePerValue = 0 != (this.m_dwTypeProp & (GalleryProp.Stacked | GalleryProp.Percentage));
			// Either Stacked or Percentage makes values accumulate per value. The checks below
			// only OR more bits onto this.
			base.m_nAccumulate = (accumulatePerValue ? ACCUMFLAG.PerValue : ACCUMFLAG.NONE);
			bool stacked100 = this.m_attributesThis != null && this.m_attributesThis.stacked == Stacked.Stacked100;
			// Stacked100 on either this series' own attributes or the shared attributes also turns
			// on ReplacePercentage.
			if (stacked100 || this.attributes.stacked == Stacked.Stacked100)
			{
				base.m_nAccumulate |= (ACCUMFLAG.PerValue | ACCUMFLAG.ReplacePercentage);
			}
			if ((this.m_dwTypeProp & GalleryProp.AcumSeries) != 0L)
			{
				this.m_nAccumulate |= (ACCUMFLAG.Accumulate | ACCUMFLAG.PerSeries);
			}
			// Cones and pyramids accumulate per value even under Normal stacking.
			if (this.m_attributesThis != null && this.m_attributesThis.stacked == Stacked.Normal)
			{
				if (this.m_attributesThis.barShape == BarShape.Cone || this.m_attributesThis.barShape == BarShape.Pyramid)
				{
					this.m_nAccumulate |= ACCUMFLAG.PerValue;
				}
			}
			// The highlight arguments only take the marker setting while a highlight mode is
			// active.
			if (this.m_modeHighlight != HighlightModes.None)
			{
				this.highlightArgs.ConnectedMarkers = this.m_connectedMarkers;
			}
		}

		private void DrawGridLines(bool always, bool front)
		{
			// Without GridFront an axis belongs to the back pass. With always false, a front pass
			// therefore draws only the axes that have GridFront set.
			bool yGridBack = (this.m_axisY.Style & AxisStyles.GridFront) == 0;
			if ((always || front == yGridBack) && this.m_axisY.HasBaseLine())
			{
				this.DrawAxisLine(front, 0.0, this.m_axisY, this.m_scaleInfo.m_bHorizontal, this.m_axisX.Line, true, HighlightState.Always);
			}
			// The X base line is considered only when X data is in use.
			if (!this.m_scaleInfo.m_bUseXData)
			{
				return;
			}
			bool xGridBack = (this.m_axisX.Style & AxisStyles.GridFront) == 0;
			if ((always || front == xGridBack) && this.m_axisX.HasBaseLine())
			{
				this.DrawAxisLine(front, 0.0, this.m_axisX, !this.m_scaleInfo.m_bHorizontal, this.m_axisY.Line, true, HighlightState.Always);
			}
		}

		/// <summary>
		/// Returns the line's pixel, or -1 when it lies outside the chart rectangle. With draw
		/// false, nothing is painted and only the pixel is returned. For example, with left 10 and
		/// right 200, a pixel of 205 gives -1.
		/// </summary>
		public int DrawAxisLine(bool front, double value, Axis axis, bool vertical, Line line, bool draw, HighlightState highlight)
		{
			Pen pen = this.CreatePenWithDimming(line, highlight);
			int num = axis.ValueToPixel(value);
			if (vertical)
			{
				if (num < this.m_scaleInfo.m_rcChart.left || num > this.m_scaleInfo.m_rcChart.right)
				{
					num = -1;
				}
				else if (draw)
				{
					this.DrawPaneVerticalLines(pen, num, front);
				}
			}
			else
			{
				if (num < this.m_scaleInfo.m_rcChart.top || num > this.m_scaleInfo.m_rcChart.bottom)
				{
					num = -1;
				}
				else if (draw)
				{
					this.DrawPaneHorizontalLines(pen, num, front);
				}
			}
			// The pen is created per call, so it is disposed here on both the drawn and the
			// rejected paths.
			pen.Dispose();
			return num;
		}

		public void DrawPaneHorizontalLines(Pen pen, int y, bool front)
		{
			// In the front pass the depth edge goes on the right side when m_x3DSig is
			// non-negative, and on the left otherwise.
			bool rightSide = (this.m_scaleInfo.m_x3DSig >= 0) ? front : !front;
			PaneRectangleEnumerator panes = new PaneRectangleEnumerator(this.m_scaleInfo.m_bHorizontal ? this.panes : null, this.m_scaleInfo);
			foreach (Rectangle rectangle in panes)
			{
				if (!this.IsFlag(AttributesFlags.Show3D))
				{
					this.m_gx.DrawLine(pen, rectangle.Left, y, rectangle.Right, y);
				}
				else
				{
					int z;
					if (front)
					{
						z = this.m_scaleInfo.m_zWall;
					}
					else
					{
						// The back pass uses the z extreme opposite the wall: zMax if the wall
						// sits at 0, else 0.
						z = (this.m_scaleInfo.m_zWall == 0) ? this.m_scaleInfo.m_zMax : 0;
					}
					this.m_engine3D.DrawLine(this.m_gx, pen, rectangle.Left, y, z, rectangle.Right - 1, y, z);
					int x = rightSide ? (rectangle.Right - 1) : rectangle.Left;
					// Joins the line to the full depth, from z 0 to zMax, along one pane edge.
					this.m_engine3D.DrawLine(this.m_gx, pen, x, y, 0, x, y, this.m_scaleInfo.m_zMax);
				}
			}
		}

		public void DrawPaneVerticalLines(Pen pen, int x, bool front)
		{
			PaneRectangleEnumerator panes = new PaneRectangleEnumerator(this.m_scaleInfo.m_bHorizontal ? null : this.panes, this.m_scaleInfo);
			foreach (Rectangle rectangle in panes)
			{
				if (!this.IsFlag(AttributesFlags.Show3D))
				{
					this.m_gx.DrawLine(pen, x, rectangle.Top, x, rectangle.Bottom);
				}
				else
				{
					int z;
					if (front)
					{
						z = this.m_scaleInfo.m_zWall;
					}
					else
					{
						z = (this.m_scaleInfo.m_zWall == 0) ? this.m_scaleInfo.m_zMax : 0;
					}
					this.m_engine3D.DrawLine(this.m_gx, pen, x, rectangle.Bottom, z, x, rectangle.Top, z);
					// With a floor, the front pass draws the depth edge at the pane bottom.
					bool bottomSide = this.m_scaleInfo.HasFloor ? front : !front;
					int y = bottomSide ? rectangle.Bottom : rectangle.Top;
					this.m_engine3D.DrawLine(this.m_gx, pen, x, y, 0, x, y, this.m_scaleInfo.m_zMax);
				}
			}
		}

		public void FillAxisRange(Brush brush, Color color, double from, double to, Axis axis)
		{
			double min;
			double max;
			// Clamping keeps the band inside the axis. For example, with bounds 0..100, a range of
			// -20..50 becomes 0..50. A range that collapses to one value paints nothing.
			axis.GetValueBounds(out min, out max, true);
			from = ChartUtils.Clamp(from, min, max);
			to = ChartUtils.Clamp(to, min, max);
			if (from != to)
			{
				this.m_engine3D.SelectColor(this.m_gx, brush, color, BorderEffect.None);
				// to maps to the first pixel and from to the last one, stopping one pixel short of
				// from's pixel.
				int first = axis.ValueToPixel(to);
				int last = axis.ValueToPixel(from) - 1;
				if (axis.IsHorizontal(this.m_scaleInfo))
				{
					this.FillVerticalBand(brush, first, last);
				}
				else
				{
					this.FillHorizontalBand(brush, first, last);
				}
			}
		}

		private void FillHorizontalBand(Brush brush, int top, int bottom)
		{
			Point3D[] wall = new Point3D[4];
			Point3D[] side = new Point3D[4];
			int zWall = this.m_scaleInfo.m_zWall;
			// The wall quad lies flat at the wall's z. The side quad stands at the wall's x and
			// spans depth 0 to zMax.
			wall[3].z = (wall[2].z = (wall[1].z = (wall[0].z = zWall)));
			int xWall = this.m_scaleInfo.m_xWall;
			side[3].x = (side[2].x = (side[1].x = (side[0].x = xWall)));
			side[1].z = (side[2].z = 0);
			side[0].z = (side[3].z = this.m_scaleInfo.m_zMax);
			side[0].y = (side[1].y = (wall[0].y = (wall[1].y = top)));
			side[2].y = (side[3].y = (wall[2].y = (wall[3].y = bottom)));
			using (Pen pen = new Pen(brush))
			{
				PaneRectangleEnumerator panes = new PaneRectangleEnumerator(this.m_scaleInfo.m_bHorizontal ? this.panes : null, this.m_scaleInfo);
				foreach (Rectangle rectangle in panes)
				{
					// Each pane's quad is inset one pixel at both ends.
					wall[0].x = (wall[3].x = rectangle.Left + 1);
					wall[1].x = (wall[2].x = rectangle.Right - 1);
					this.m_engine3D.Polygon3D(this.m_gx, wall, 4, brush, pen);
				}
			}
			// The side plane is drawn only in 3D.
			if (this.IsFlag(AttributesFlags.Show3D))
			{
				this.m_engine3D.Plane(this.m_gx, side, 4, brush, null);
			}
		}
	}
}
