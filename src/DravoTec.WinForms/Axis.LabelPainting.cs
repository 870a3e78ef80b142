/*
 * Paints the labels, tick tooltip and line of one axis, with every step reading and writing the
 * same AxisPaintInfo passed by reference. ComputeLabelAngle returns the label angle in tenths of a
 * degree and stores the text alignment in AxisPaintInfo. ReserveLabelArea takes the label strip
 * out of a wall rectangle and keeps it in paintBounds. PaintLabelText reads that alignment to
 * place each label, skipping a label that would overlap the last one drawn. PaintTickLabel draws
 * an extra tick and a tooltip at the highlighted axis value, and DrawAxisLine draws the axis line.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;
using Highlight = DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	public abstract partial class Axis
	{
		private void PaintTickLabel(SeriesPainter painter, ref AxisPaintInfo apiParam, ref SectionAttributes saParam, int nXorig, int nYorig)
		{
			// Runs only when highlighting is on, and draws only when the axis is Highlighted and
			// the resolver lets its values be highlighted.
			if ((painter.m_modeHighlight & Highlight.HighlightModes.On) != 0)
			{
				var gx = painter.m_gx;
				var axisValue = new Highlight.AxisValue(this);
				var resolver = painter.m_highlightManager.Resolver;
				var highlightable = false;
				if (resolver.GetState(Highlight.HighlightType.Axis, axisValue) == HighlightState.Highlighted)
				{
					highlightable = resolver.CanHighlight(Highlight.HighlightType.AxisValue, axisValue) != Highlight.Highlightable.No;
				}
				if (highlightable)
				{
					Size tipSizeF;
					// Loads the major grid tick-mark settings into saParam, so the extra tick is
					// drawn with the major tick style.
					saParam.ReadLineInfo(painter, Grids.Major, Grids.Major.TickMark, true, HighlightState.Always);
					var value = axisValue.Value;
					var pos = ValueToPixel(value + apiParam.gridOffset);
					// Smoothing is turned off for a dashed tick and then restored, so later
					// drawing keeps the caller's smoothing mode.
					var smooth = gx.Smooth;
					if (saParam.dashLine)
						gx.Smooth = SmoothFlags.None;
					if (apiParam.bHorz)
					{
						nXorig = pos;
						DrawOppositeTickMarks(painter, ref apiParam, nXorig, ref saParam, apiParam.nTick);
					}
					else
					{
						nYorig = pos;
						DrawTickMarks(painter, ref apiParam, nYorig, ref saParam, apiParam.nTick);
					}
					if (saParam.dashLine)
						gx.Smooth = smooth;

					// In the back pass only the tick is drawn: Grid and After are added to
					// axisPaintRet and the method returns before the tooltip.
					if (apiParam.back)
					{
						apiParam.axisPaintRet |= AxisPaint.Grid | AxisPaint.After;
						return;
					}

					// The tick position adds gridOffset, while the tooltip text adds labelOffset
					// and dataOffset.
					var text = scaleInfo.FormatLabel(value + apiParam.labelOffset + apiParam.dataOffset, GetValueFormat());
					var sizeF = apiParam.gx.MeasureString(text, Font);
					tipSizeF = sizeF.ToSize();
					// Example: a tip 40x12 on a primary horizontal axis moves 6 px right and 18 px
					// up, above and to the right of the tick; on a secondary axis it moves 46 px
					// left and 6 px down.
					if (apiParam.bHorz)
					{
						if (apiParam.bAxis2)
						{
							nXorig -= tipSizeF.Width + 6;
							nYorig += 6;
						}
						else
						{
							nXorig += 6;
							nYorig -= tipSizeF.Height + 6;
						}
					}
					else
					{
						if (apiParam.bAxis2)
						{
							nXorig -= tipSizeF.Width + 6;
						}
						else
						{
							nXorig += 6;
						}
						nYorig += 4;
					}

					var tipRect = new Rectangle(new Point(nXorig, nYorig), tipSizeF);
					// Inflating by 2,1 pads the filled box, and deflating restores the text
					// origin.
					tipRect.Inflate(2, 1);
					apiParam.gx.FillRectangle(SystemBrushes.Info, tipRect);
					apiParam.gx.DrawRectangle(Pens.Black, tipRect);
					tipRect.Inflate(-2, -1);
					apiParam.gx.DrawString(text, Font, Brushes.Black, tipRect.X, tipRect.Y, StringFormat.GenericDefault);
				}
			}
		}

		private void PaintLabelText(SeriesPainter painter, ref AxisPaintInfo apiParam, int nXOrigin, int nYOrigin, ref SectionAttributes saParam, double pos, int nLabel, int nPos,
			ref int iPutX, ref int iPutY, bool drawLabels, double gridOffset, double textValue, bool checkOverlap)
		{
			Point pt;
			Point3D pt3D;
			ScaleInfoBase scale;
			bool interleaved;
			String text;
			int i;
			Size sizeF;
			Rectangle rectLabel;

			// If this label's gridOffset differs from the axis-wide offset, the origin is
			// recomputed from the value instead of taken from the caller.
			if (gridOffset != apiParam.gridOffset)
			{
				int pixel = ValueToPixel(pos + gridOffset);
				if (apiParam.bHorz)
					nXOrigin = pixel;
				else
					nYOrigin = pixel;
			}

			nXOrigin -= apiParam.xGap;
			nYOrigin += apiParam.yGap;

			// In 3D the point lies on the zAxis plane, moved nWall along m_zSig when that plane is
			// the wall, then projected to 2D.
			if (apiParam.is3D)
			{
				pt3D = new Point3D();
				pt3D.x = nXOrigin;
				pt3D.y = nYOrigin;
				pt3D.z = apiParam.zAxis;
				scale = painter.m_scaleInfo;
				if (apiParam.zAxis == scale.m_zWall)
					pt3D.z = pt3D.z + scale.m_zSig * apiParam.nWall;
				pt = painter.m_engine3D.Project(ref pt3D);
			}
			else
			{
				pt = new Point(nXOrigin, nYOrigin);
			}

			// Two-level labels alternate rows: with labelOffset 0, labels 0, 2, 4 move one label
			// height (horizontal) or width (vertical) in the iDir direction.
			interleaved = apiParam.useTwoLevels && (nLabel & 1) == (apiParam.labelOffset & 1);
			if (interleaved)
			{
				if (apiParam.bHorz)
					pt.Y += apiParam.iDir * apiParam.szLabel.Height;
				else
					pt.X -= apiParam.iDir * apiParam.szLabel.Width;
			}

			if (apiParam.rightAligned && apiParam.alignment == StringAlignment.Far)
				pt.X += apiParam.szLabel.Width;

			text = string.Empty;
			// Example: pos 5, paintMin 1, dataOffset 0, labelValue 2 gives 4/2 + 0.1 = 2.1, so
			// index 2. The +0.1 keeps a value just under a whole step from falling to the previous
			// index.
			i = (int)GeometryMath.FloorWithTolerance((pos - apiParam.paintMin + apiParam.dataOffset) / labelValue + 0.1);
			if (apiParam.hasLabels)
			{
				// The label at lastLabelIndex is left empty.
				if (i != apiParam.lastLabelIndex)
					text = apiParam.pLabel[i];
			}
			else
			{
				text = scaleInfo.FormatLabel(textValue, valueFormat);

				// iPutX and iPutY hold the position of the last label drawn on each row. Example:
				// if that label is 30 px away and the rotated text is 40 px wide, the text is
				// cleared; otherwise nPos becomes the new reference.
				if ((!apiParam.clipped && checkOverlap) || drawLabels)
				{
					int distance = Math.Abs(nPos - (interleaved ? iPutY : iPutX));
					sizeF = apiParam.gx.MeasureString(text, saParam.font).ToSize();
					if (labelAngle != 0)
						ApplyRotation(apiParam.bHorz, ref sizeF, labelAngle);

					if (apiParam.bHorz ? sizeF.Width > distance : sizeF.Height > distance)
						text = string.Empty;
					else if (interleaved)
						iPutY = nPos;
					else
						iPutX = nPos;
				}
			}

			rectLabel = new Rectangle(apiParam.rcLabel.Left + pt.X, apiParam.rcLabel.Top + pt.Y, apiParam.rcLabel.Width, apiParam.rcLabel.Height);

			// While m_bDetecting, the label rectangle is filled solid black instead of drawing
			// text.
			if (painter.m_bDetecting)
			{
				apiParam.gx.FillRectangle(Brushes.Black, rectLabel);
				return;
			}

			// This runs after the overlap check, so a skipped label passes empty text.
			text = painter.GetAxisLabelFromEvent(this, text);

			if (apiParam.clipped)
			{
				// When wrapping is allowed, the rectangle grows to adjustedSize so wrapped lines
				// stay inside the clip.
				if ((saParam.drawText.FormatFlags & StringFormatFlags.NoWrap) == 0)
					rectLabel.Height = apiParam.adjustedSize;
				saParam.drawText.DrawString(apiParam.gx, saParam.font, text, ref rectLabel);
			}
			else
			{
				saParam.drawText.DrawString(apiParam.gx, saParam.font, text, pt);
			}
		}

		/// <summary>
		/// Takes a strip up to adjustedSize thick, capped by the wall's size, from one side of
		/// rcWall[nRectangleIndex]. Example: height 300 and adjustedSize 40 on a primary horizontal
		/// axis give the top 40 px to paintBounds and leave Y+40 and height 260.
		/// </summary>
		private void ReserveLabelArea(Rectangle[] rcWall, ref AxisPaintInfo apiParam)
		{
			Rectangle rect = rcWall[apiParam.nRectangleIndex];

			int length;

			if (apiParam.bHorz)
			{
				length = Math.Min(apiParam.adjustedSize, rect.Height);
				if (apiParam.bAxis2)
				{
					paintBounds = new Rectangle(rect.Left, rect.Bottom - length, rect.Width, length);
				}
				else
				{
					paintBounds = new Rectangle(rect.Left, rect.Top, rect.Width, length);
					rect.Y += length;
				}
				rect.Height -= length;
				// Horizontal bounds are inset from the left by startPadding, but vertical ones
				// from the top by endPadding, so the start padding is at the bottom.
				paintBounds.X += startPadding;
				paintBounds.Width -= startPadding + endPadding;
			}
			else
			{
				length = Math.Min(apiParam.adjustedSize, rect.Width);
				if (apiParam.bAxis2)
				{
					paintBounds = new Rectangle(rect.Left, rect.Top, length, rect.Height);
					rect.X += length;
				}
				else
				{
					paintBounds = new Rectangle(rect.Right - length, rect.Top, length, rect.Height);
				}
				rect.Width -= length;
				paintBounds.Y += endPadding;
				paintBounds.Height -= startPadding + endPadding;
			}

			// Rectangle is a struct, so the shrunk copy must be written back to the array.
			rcWall[apiParam.nRectangleIndex] = rect;
		}

		/// <summary>
		/// Returns the axis highlight state: Never with highlighting off, Normal if the axis cannot
		/// be highlighted. For Dimmed, both colors are replaced by their dimmed versions.
		/// </summary>
		private HighlightState ComputeLabelRect(SeriesPainter painter, ref Color clrDest, ref Color bordDest)
		{
			HighlightState result = HighlightState.Never;
			if (painter.m_modeHighlight != Highlight.HighlightModes.None)
			{
				var toColorize = false;
				var toBorder = false;
				var value = new Highlight.AxisValue(this);
				var resolver = painter.m_highlightManager.Resolver;
				if (resolver.CanHighlight(Highlight.HighlightType.Axis, value) != Highlight.Highlightable.No)
				{
					value.Axis = this;
					result = resolver.GetState(Highlight.HighlightType.Axis, value);
					if (result == HighlightState.Dimmed)
						toBorder = toColorize = true;
				}
				else
					result = HighlightState.Normal;
				if (toBorder)
					bordDest = painter.DimmedColor(bordDest);
				if (toColorize)
					clrDest = painter.DimmedColor(clrDest);
			}
			return result;
		}

		private int ComputeLabelAngle(SeriesPainter painter, Rectangle[] rcWall, ref AxisPaintInfo apiParam, out DrawTextStyles style)
		{
			// The angle is kept in tenths of a degree: labelAngle 45 gives 450.
			int iAngle = labelAngle * 10;
			bool centered = apiParam.bHorz;

			if (painter.m_rotatedView)
			{
				if (apiParam.bHorz && (axisStyles & AxisStyles.RotateText) != 0)
				{
					Point3D p = new Point3D();
					Point3D q = new Point3D();
					// Adds the on-screen slope of a line from the centre to the right edge of
					// rcWall[5] after the 3D transform. For AngleY between 90 and 270 the x and y
					// differences are reversed.
					int midx = (rcWall[5].Right + rcWall[5].Left) / 2;
					int midy = (rcWall[5].Bottom + rcWall[5].Top) / 2;
					p.x = midx;
					p.y = midy;
					p.z = 0;
					painter.m_engine3D.Transform(ref p);
					q.x = rcWall[5].Right;
					q.y = midy;
					q.z = 0;
					painter.m_engine3D.Transform(ref q);

					if (painter.m_engine3D.AngleY < 270 && painter.m_engine3D.AngleY > 90)
						iAngle += (int)(GeometryMath.RadiansToDegrees(Math.Atan2(q.y - (double)p.y, p.x - (double)q.x)) * 10d);
					else
						iAngle += (int)(GeometryMath.RadiansToDegrees(Math.Atan2(p.y - (double)q.y, q.x - (double)p.x)) * 10d);
				}
				else
				{
					// Other axes in a rotated view are not centred and keep two-level labels only
					// when vertical.
					centered = false;
					apiParam.useTwoLevels = apiParam.useTwoLevels && !apiParam.bHorz;
				}
			}

			StringAlignment labelAlign = StringAlignment.Far;
			StringAlignment altLabelAlign = StringAlignment.Near;
			StringAlignment lineAlign = StringAlignment.Near;
			StringAlignment altLineAlign = StringAlignment.Far;
			StringAlignment midAlign = StringAlignment.Center;

			if (labelAngle != 0 && !painter.m_bDetecting)
			{
				// Example: labelAngle 90 on a primary vertical axis gives alignFar true and
				// vertical true, so the labels are centred and midAlign is Far.
				bool alignFar = labelAngle <= 180;
				bool vertical = labelAngle == 90 || labelAngle == 270;
				centered = false;
				lineAlign = altLineAlign = StringAlignment.Center;
				if (vertical && !apiParam.bHorz)
				{
					labelAlign = altLabelAlign = StringAlignment.Center;
					midAlign = (apiParam.bAxis2 == alignFar) ? StringAlignment.Near : StringAlignment.Far;
				}
				else if (!alignFar && apiParam.bHorz)
				{
					labelAlign = StringAlignment.Near;
					altLabelAlign = StringAlignment.Far;
				}
			}

			style = DrawTextStyles.None;
			if (apiParam.bHorz)
			{
				apiParam.lineAlignment = apiParam.bAxis2 ? altLineAlign : lineAlign;
				if (centered)
				{
					apiParam.alignment = StringAlignment.Center;
				}
				else
				{
					// sameSide is true when m_zSig matches m_x3DSig, inverted when there is no
					// floor. On a primary axis true picks altLabelAlign, which is Near unless the
					// angle is above 180.
					bool sameSide = painter.m_scaleInfo.m_zSig == painter.m_scaleInfo.m_x3DSig;
					if (!painter.m_scaleInfo.HasFloor)
						sameSide = !sameSide;
					if (apiParam.bAxis2)
						apiParam.alignment = sameSide ? labelAlign : altLabelAlign;
					else
						apiParam.alignment = sameSide ? altLabelAlign : labelAlign;
					style |= DrawTextStyles.SingleLine;
				}
			}
			else
			{
				apiParam.lineAlignment = midAlign;
				if (labelAngle != 0)
					apiParam.alignment = apiParam.bAxis2 ? altLabelAlign : labelAlign;
				else
					apiParam.alignment = (axisStyles & AxisStyles.LeftAligned) != 0 ? altLabelAlign : labelAlign;
			}

			return iAngle;
		}

		private void DrawAxisLine(SeriesPainter painter, Rectangle[] rcWall, ref AxisPaintInfo apiParam)
		{
			// The pen is disposed in finally even if drawing throws.
			Pen pen = painter.CreatePen(axisLine, ElementColor.Black);
			try
			{
				// The line is offset one iDir step from xyAxis, runs along the wall edge, and is
				// inset by the paddings, with an extra pixel at the right or top end.
				if (apiParam.bHorz)
					painter.m_engine3D.DrawLine(painter.m_gx, pen, rcWall[apiParam.nRectangleIndex].Left + startPadding, apiParam.xyAxis - apiParam.iDir, apiParam.zAxis, rcWall[apiParam.nRectangleIndex].Right - endPadding - 1, apiParam.xyAxis - apiParam.iDir, apiParam.zAxis);
				else
					painter.m_engine3D.DrawLine(painter.m_gx, pen, apiParam.xyAxis + apiParam.iDir, rcWall[apiParam.nRectangleIndex].Top + endPadding + 1, apiParam.zAxis, apiParam.xyAxis + apiParam.iDir, rcWall[apiParam.nRectangleIndex].Bottom - startPadding, apiParam.zAxis);
			}
			finally
			{
				if (pen != null)
					pen.Dispose();
			}
		}
	}
}
