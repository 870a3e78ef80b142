/*
 * Draws a value label beside the current data point. It picks a cached text style, moves the label
 * clear of the marker and lets the application replace the text through events. The result goes
 * either to a custom renderer or is drawn with an optional background and border. The label code
 * reads the painter's shared series, point, scale and marker state, and its centring step uses
 * m_p3DMarker, which GetPointPos fills. GetMarkerPos turns an index or X value into a pixel
 * position. ClipSegmentToRectangle and its two intersection helpers trim a line segment to a
 * rectangle.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	internal sealed partial class SeriesPainter : PaintMarkBase {
		/// <summary>
		/// Mask applied to Outside flags when testing whether both endpoints lie beyond the same
		/// side.
		/// </summary>
		const int SideMask = 12;

		public override void PaintCurrentPointLabel(Point position, bool isCaption) {
			if (!m_attributesThis.pointLabels.visible)
				return;
			// A caption belongs to the previous point, so it is checked against that point's clip
			// flags.
			if (isCaption) {
				if (m_clippedFlagsLast != 0)
					return;
			}
			else {
				if (m_clippedFlags != 0)
					return;
			}
			if (m_bDetecting)
				return;
			// Saved so that every exit, including the hidden-value one, puts the caller's point
			// index back.
			int oldPoint = m_currentPoint;
			if (isCaption)
				m_currentPoint -= m_pointSign;
			double value = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
			if (DataValues.IsHiddenValue(value)) {
				m_currentPoint = oldPoint;
				return;
			}
			Point textOffset = m_labelOffset;
			int angle = m_attributesThis.pointLabels.angle * 10;
			DrawTextStyles drawTextStyles = DrawTextStyles.NoClipping;
			if (m_attributesThis.pointLabels.richText)
				drawTextStyles |= DrawTextStyles.RichText;
			DrawText drawText;
			// Values below the baseline m_iniValue get a mirrored style: one alignment is flipped
			// and the X offset is negated.
			if (value < m_iniValue) {
				if (m_udtLabelsInvert == null) {
					StringAlignment alignmentH = m_labelsAlignment;
					StringAlignment alignmentV = m_labelsLineAlignment;
					// Orientation and angle decide which alignment flips. A vertical chart with
					// angle 0 flips the vertical alignment, and a horizontal chart with angle 0
					// flips the horizontal one.
					if (m_scaleInfo.m_bHorizontal != (angle == 0))
						alignmentV = GetOppositeAlignment(alignmentV);
					else
						alignmentH = GetOppositeAlignment(alignmentH);
					// Built on first use and cached in the field, so later points reuse it with
					// the settings captured here.
					m_udtLabelsInvert = new DrawText(m_attributesThis.pointLabels.textColor, alignmentH, alignmentV, drawTextStyles, angle);
				}
				drawText = m_udtLabelsInvert;
				textOffset.X = -textOffset.X;
			}
			else {
				if (m_udtLabels == null)
					m_udtLabels = new DrawText(m_attributesThis.pointLabels.textColor, m_labelsAlignment, m_labelsLineAlignment, drawTextStyles, angle);
				drawText = m_udtLabels;
			}

			// test if we have the markers visible, then use offset
			if (pointLabelRenderer == null && (m_dwTypeProp & GalleryProp.Marker) != 0 && m_attributesThis.markerShape != MarkerShape.None) {
				int deltaX;
				int deltaY;
				// The angle is held in tenths of a degree. With markerSize 4 and a label angle of
				// 90, deltaX is -5 and deltaY is 0.
				if (angle != 0) {
					double rad = GeometryMath.DegreesToRadians(angle / 10.0);
					deltaY = (int)(-Math.Cos(rad) * (m_attributesThis.markerSize + 1));
					deltaX = (int)(-Math.Sin(rad) * (m_attributesThis.markerSize + 1));
				}
				else {
					deltaX = 0;
					deltaY = -(m_attributesThis.markerSize + 1);
				}
				// Near moves the label away from the point by the marker size plus one and Far
				// moves it the other way. With angle 0 and markerSize 4, Near adds 5 to Y and Far
				// subtracts 5.
				if (m_labelsLineAlignment == StringAlignment.Near) {
					textOffset.Y -= deltaY;
					textOffset.X -= deltaX;
				}
				else if (m_labelsLineAlignment == StringAlignment.Far) {
					textOffset.Y += deltaY;
					textOffset.X += deltaX;
				}
			}

			string labelText;
			if (m_attributesThis.pointLabels.format != null)
				labelText = chart.GetInfoString(m_attributesThis.pointLabels.format, HitType.Point, m_currentSeries, m_currentPoint, GetInfoStringFlag.None);
			else
				labelText = m_axisY.GetValueFormat().FormatNumber(value / m_axisY.ScaleUnit);

			// if we have a listener, ask for a label
			labelText = GetPointLabelFromEvent(m_axisY, labelText, m_currentSeries, m_currentPoint);
			textOffset.Offset(m_labelOffsetUser.X, m_labelOffsetUser.Y);

			// Unconnected baseline galleries with fully centred labels put the label halfway
			// between the point and the projected zero line, on the value axis only.
			if (!m_bConnected && (m_dwTypeProp & GalleryProp.UseIniValues) != 0
				&& m_attributesThis.pointLabels.alignment == StringAlignment.Center
				&& m_attributesThis.pointLabels.lineAlignment == StringAlignment.Center) {
				Point3D point3D = default(Point3D);
				point3D.z = m_p3DMarker.z;
				Point center;
				if (m_scaleInfo.m_bHorizontal) {
					point3D.y = m_p3DMarker.y;
					point3D.x = m_xyZero;
					center = m_engine3D.Project(ref point3D);
					center.X = (position.X + center.X) / 2;
				}
				else {
					point3D.x = m_p3DMarker.x;
					point3D.y = m_xyZero;
					center = m_engine3D.Project(ref point3D);
					center.Y = (position.Y + center.Y) / 2;
				}
				position.X = center.X;
				position.Y = center.Y;
			}

			position.Y += textOffset.Y;
			position.X += textOffset.X;
			if (labelText != null)
				PaintPointLabel(drawText, labelText, position);
			// Restores the index that the caption case moved.
			m_currentPoint = oldPoint;
		}

		public override void PaintPointLabel(DrawText area, string labelString, Point origin) {
			// A custom renderer does all the drawing itself and gets the marker clearance of
			// marker size plus one, or 0 without markers.
			if (pointLabelRenderer != null) {
				int markerOffset;
				if ((m_dwTypeProp & GalleryProp.Marker) != 0 && m_attributesThis.markerShape != MarkerShape.None)
					markerOffset = m_attributesThis.markerSize + 1;
				else
					markerOffset = 0;
				pointLabelRenderer.Draw(area, labelString, origin, markerOffset, m_labelFont, labelBackBrush, labelBorderPen);
				return;
			}
			// The current object is cleared while drawing and restored afterwards, so the label is
			// not tied to the chart object being painted.
			object currentObject = graphics.CurrentObject;
			graphics.CurrentObject = null;
			if (labelBackBrush != null || labelBorderPen != null) {
				Rectangle bounds;
				// When GetTextBounds returns a polygon, background and border follow it; otherwise
				// they use the returned rectangle.
				Point[] polygon = area.GetTextBounds(graphics, m_labelFont, labelString, origin, out bounds);
				if (polygon != null) {
					if (labelBackBrush != null)
						graphics.FillPolygon(labelBackBrush, polygon);
					if (labelBorderPen != null)
						graphics.DrawPolygon(labelBorderPen, polygon);
				}
				else {
					if (labelBackBrush != null)
						graphics.FillRectangle(labelBackBrush, bounds);
					if (labelBorderPen != null)
						graphics.DrawRectangle(labelBorderPen, bounds);
				}
			}
			area.DrawString(graphics, m_labelFont, labelString, origin);
			graphics.CurrentObject = currentObject;
		}

		public override string GetPointLabelFromEvent(Axis axis, string labelRead, int series, int point) {
			// Only axes with the Notify style raise the event; otherwise the text passes through
			// unchanged.
			var plInfo = (axis.Style & AxisStyles.Notify) != 0 ? new PointLabelEventArgs(labelRead, series, point, axis) : null;
			if (plInfo != null) {
				chart.OnGetPointLabel(plInfo);
				// Handled suppresses the label, TextChanged substitutes the handler's text, and
				// otherwise the original text is kept.
				return plInfo.Handled ? null : plInfo.TextChanged ? plInfo.Text : labelRead;
			}
			return labelRead;
		}

		public override string GetAxisLabelFromEvent(Axis axis, string fmtStr) {
			var alInfo = (axis.Style & AxisStyles.Notify) != 0 ? new AxisLabelEventArgs(axis, fmtStr) : null;
			if (alInfo != null) {
				chart.OnGetAxisLabel(alInfo);
				// Unlike point labels, there is no Handled check, so an axis label can be replaced
				// but not suppressed here.
				return alInfo.TextChanged ? alInfo.Text : fmtStr;
			}
			return fmtStr;
		}

		/// <summary>
		/// Without X data the position comes from the index. With ValidatedMin 0 and pIdx 2 on a
		/// centred gallery, val is 2.5 before conversion to pixels.
		/// </summary>
		public override int GetMarkerPos(int mId, int pIdx, out double val) {
			Axis axisX = m_axisX;
			/////////////////
			// use values //
			///////////////
			if ((m_flags & PaintMarkFlags.UseXData) != 0) {
				val = m_scaleInfo.m_data.X[mId, pIdx];
			}
			else {
				//////////////////
				// use indices  //
				/////////////////
				if ((axisX.Style & AxisStyles.Inverted) == 0) {
					val = pIdx + axisX.ValidatedMin;
					if ((m_dwTypeProp & GalleryProp.Centered) != 0)
						val += .5;
				}
				else {
					// On an inverted axis the index's slot counts down from ValidatedMax, and
					// centring adds the half step as above.
					val = axisX.ValidatedMax - pIdx - 1.0;
					if ((m_dwTypeProp & GalleryProp.Centered) != 0)
						val += .5;
				}
			}
			return axisX.ValueToPixel(val);
		}

		/// <summary>
		/// Calculates marker positions for Rotated or non-Rotated charts.
		/// </summary>
		public override void GetPointPos() {
			///////////
			// swap //
			/////////
			if (m_scaleInfo.m_bHorizontal) {
				// Rotated charts put the value on x and the index on y.
				m_p3DMarker.x = m_xyValue;
				m_p3DMarker.y = m_xyIndex;
			}
			else {
				m_p3DMarker.x = m_xyIndex;
				m_p3DMarker.y = m_xyValue;
			}
		}

		/// <summary>
		/// Intersect the line specified with the specified vertical line.
		/// </summary>
		static void AddIntersectionAtX(ref RECT rect1, ref RECT rect2, ref Point[] points, ref int count, int x) {
			// At most two crossings are collected for the segment.
			if (count >= 2)
				return;
			// A segment with no horizontal extent would divide by zero, so it is skipped.
			if (rect1.right == rect1.left)
				return;
			// Interpolates Y at x along the segment. For (0,0)-(10,20) and x 5, pos is 0 +
			// MulDiv(20,5,10) = 10.
			int pos = rect1.top + ChartUtils.MulDiv(rect1.bottom - rect1.top, x - rect1.left,
				rect1.right - rect1.left);
			// The crossing counts only if it falls inside the bounds passed as rect2.
			if (pos < rect2.top || pos > rect2.bottom)
				return;
			points[count++] = new Point(x, pos);
		}

		/// <summary>
		/// Intersect the line specified with the specified horizontal line.
		/// </summary>
		static void AddIntersectionAtY(ref RECT rect1, ref RECT rect2, ref Point[] points, ref int count, int y) {
			if (count >= 2)
				return;
			// A segment with no vertical extent would divide by zero, so it is skipped.
			if (rect1.top == rect1.bottom)
				return;
			int pos = rect1.left + ChartUtils.MulDiv(rect1.right - rect1.left, y - rect1.top,
				rect1.bottom - rect1.top);
			if (pos < rect2.left || pos > rect2.right)
				return;
			points[count++] = new Point(pos, y);
		}

		/// <summary>
		/// rect1 is the clip rectangle and rect2 the segment from (left,top) to (right,bottom).
		/// Found crossings and then the segment end are appended to points, which needs room for
		/// crossCount plus one entries.
		/// </summary>
		static void ClipSegmentToRectangle(ref RECT rect1, ref RECT rect2, int xRes, int yRes, bool write1, bool write2,
			Outside outside1, Outside outside2, ref Point[] points, ref int crossCount) {
			rect1.left *= xRes;
			rect1.top *= yRes;
			rect1.right *= xRes;
			rect1.bottom *= yRes;
			rect2.left *= xRes;
			rect2.top *= yRes;
			rect2.right *= xRes;
			rect2.bottom *= yRes;
			if (write1) {
				// test for intersection 
				var outside = outside1 | outside2;
				// Both ends beyond the same side, or sharing identical flags with no vertical
				// part, cannot cross the rectangle. This returns early without appending the end
				// point.
				if ((outside & Outside.Horizontal) != 0 && ((int)outside1 & SideMask) == ((int)outside2 & SideMask))
					return;
				if (outside1 == outside2 && (outside & Outside.Vertical) == 0)
					return;
				int minY = Math.Min(rect2.top, rect2.bottom);
				int maxY = Math.Max(rect2.top, rect2.bottom);
				RECT rect = default(RECT);
				// The overlap of the clip rectangle and the segment's bounding box, with right and
				// bottom made inclusive by adding 1.
				rect.left = Math.Max(rect1.left, Math.Min(rect2.left, rect2.right));
				rect.top = Math.Max(rect1.top, minY);
				rect.right = Math.Min(rect1.right, Math.Max(rect2.left, rect2.right)) + 1;
				rect.bottom = Math.Min(rect1.bottom, maxY) + 1;
				// test for empty line (special vert./horiz. case)
				if (!rect.IsEmpty()) {
					if ((outside & Outside.Up) != 0)
						AddIntersectionAtY(ref rect2, ref rect, ref points, ref crossCount, rect1.top);
					if ((outside & Outside.Down) != 0)
						AddIntersectionAtY(ref rect2, ref rect, ref points, ref crossCount, rect1.bottom);
				}
				if (write2) {
					// Left and right crossings may lie anywhere in the segment's vertical range
					// when an end is above or below.
					if ((outside & Outside.Vertical) != 0) {
						rect.top = minY;
						rect.bottom = maxY + 1;
					}
					if ((outside & Outside.Left) != 0)
						AddIntersectionAtX(ref rect2, ref rect, ref points, ref crossCount, rect1.left);
					if ((outside & Outside.Right) != 0)
						AddIntersectionAtX(ref rect2, ref rect, ref points, ref crossCount, rect1.right);
				}
			}

			// Orders two crossings by their distance from the segment's start X.
			if (crossCount == 2 && Math.Abs(points[0].X - rect2.left) > Math.Abs(points[1].X - rect2.left))
				ChartUtils.Swap(ref points[0], ref points[1]);

			// The segment end point is always appended after any crossings.
			points[crossCount].X = rect2.right;
			points[crossCount].Y = rect2.bottom;
			crossCount++;

			// Each point is clamped into the clip rectangle and then multiplied by xRes and yRes.
			for (int i = 0; i < crossCount; i++) {
				if (points[i].X < rect1.left)
					points[i].X = rect1.left;
				else if (points[i].X > rect1.right)
					points[i].X = rect1.right;
				if (points[i].Y < rect1.top)
					points[i].Y = rect1.top;
				else if (points[i].Y > rect1.bottom)
					points[i].Y = rect1.bottom;
				points[i].X *= xRes;
				points[i].Y *= yRes;
			}
		}
	}
}
