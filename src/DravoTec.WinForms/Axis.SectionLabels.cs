/*
 * The label pass of an axis and small helpers other parts call. PaintSectionLabels walks the
 * label positions of the visible range: interlaced bands, grid lines and tick marks at each major
 * position (minor ones at the minor step), and the label text. Positions come from the scale:
 * categorical axes put a label on every point (or every step-th point), logarithmic axes on the
 * powers of the base, date axes and axes with custom steps follow their scale (DateTimeAxisScale,
 * CyclicAxisTransform) and numeric axes are multiples of the step. Inside an axis section the
 * section's grid and text colour are used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public abstract partial class Axis
	{
		/// <summary>
		/// Upper bound on the positions of one pass, so a degenerate step cannot hang painting.
		/// </summary>
		private const int MaxLabelPositions = 10000;

		private void PaintSectionLabels(SeriesPainter painter, Rectangle[] outers, RepaintFlags flg, AxisPaint filter,
			ref SectionAttributes attributes, ref AxisPaintInfo info, double min, double max)
		{
			if (max < min)
			{
				double t = min;
				min = max;
				max = t;
			}
			bool back = info.back;
			bool gridFront = (axisStyles & AxisStyles.GridFront) != 0;
			// The grid belongs to the back pass unless GridFront moves it to the front pass; ticks
			// and labels are drawn with the labels.
			// While detecting only the labels are drawn, so a hit on a grid line is not taken for
			// a hit on the axis.
			bool drawGrid = (filter & AxisPaint.Grid) != 0 && (back != gridFront) && !painter.m_bDetecting;
			bool drawLabels = (filter & AxisPaint.Labels) != 0 && back;
			bool drawText = drawLabels && (axisStyles & AxisStyles.HideText) == 0;
			if (!drawGrid && !drawLabels)
				return;

			List<double> positions = GetLabelPositions(painter.m_scaleInfo, min, max);
			bool categorical = ShouldScroll(painter.m_scaleInfo.m_bUseXData);
			Color axisTextColor = attributes.drawText.Color;

			// interlaced bands between every other pair of major positions
			if (drawGrid && attributes.interlaced && !painter.m_bDetecting && positions.Count > 0)
			{
				Color bandColor = attributes.colorInterlaced;
				if (bandColor.A != 0)
				{
					using (Brush band = new SolidBrush(bandColor))
					{
						double half = categorical ? 0.5 : 0.0;
						for (int i = 0; i < positions.Count; i += 2)
						{
							double from = positions[i] - half;
							double to = i + 1 < positions.Count ? positions[i + 1] - half : max;
							painter.FillAxisRange(band, bandColor, from, to, this);
						}
					}
				}
			}

			// minor grid and ticks
			GridLine minor = this.Grids.Minor;
			double minorValue = Math.Abs(minorStep);
			if (logBase == 0 && minorValue > 0 && minor != null && (minor.Visible || minor.TickMark != TickMark.None)
				&& (max - min) / minorValue < MaxLabelPositions)
			{
				SectionAttributes minorAttributes = attributes;
				minorAttributes.ReadGridInfo(painter, minor, info.highlightGridState);
				minorAttributes.showGrid = minorAttributes.showGrid && drawGrid;
				if (!drawLabels || painter.m_bDetecting)
					minorAttributes.tickMark = TickMark.None;
				int tickLength = info.nTick / 2;
				double first = Math.Ceiling(min / minorValue - 1e-9) * minorValue;
				for (double value = first; value <= max + minorValue * 1e-9; value += minorValue)
					DrawMark(painter, ref info, ref minorAttributes, value, tickLength);
				minorAttributes.penGrid.Dispose();
			}

			// major grid, ticks and labels
			AxisSection currentSection = null;
			SectionAttributes major = attributes;
			ReadMajor(painter, ref major, this.Grids, ref info, drawGrid, drawLabels);
			int putX = int.MinValue / 2;
			int putY = int.MinValue / 2;
			double gridShift = categorical ? -0.5 : 0.0;
			for (int n = 0; n < positions.Count; n++)
			{
				double value = positions[n];
				AxisSection section = FindSectionAtValue(value);
				if (section != currentSection)
				{
					major.penGrid.Dispose();
					currentSection = section;
					ReadMajor(painter, ref major, section != null ? section.Grids : this.Grids, ref info, drawGrid, drawLabels);
					Color text = section != null && !section.TextColor.IsEmpty ? section.TextColor : axisTextColor;
					if (painter.IsStyle(ChartStyles.Monochrome))
						text = Color.Black;
					major.drawText.Color = text;
				}
				double gridValue = value + gridShift;
				if (!categorical || gridValue > min)
					DrawMark(painter, ref info, ref major, gridValue, info.nTick);
				if (drawText)
				{
					int pixel = ValueToPixel(value + info.gridOffset);
					int x, y;
					int offset = info.nTick + info.nGap;
					if (info.bHorz)
					{
						x = pixel;
						y = info.xyAxis + offset;
					}
					else
					{
						x = info.xyAxis - offset;
						y = pixel;
					}
					PaintLabelText(painter, ref info, x, y, ref major, value, n, pixel, ref putX, ref putY, false,
						info.gridOffset, value + info.labelOffset, true);
					if (painter.m_bDetecting && painter.DetectCheck())
					{
						info.axisPaintRet |= AxisPaint.Detected;
						info.axisSection = section;
						break;
					}
				}
			}
			// the closing grid line after the last point of a categorical axis
			if (categorical && positions.Count > 0)
			{
				double last = positions[positions.Count - 1] + 0.5;
				if (last <= max + 1e-9)
					DrawMark(painter, ref info, ref major, last, info.nTick);
			}
			major.penGrid.Dispose();
			attributes.drawText.Color = axisTextColor;
		}

		private void ReadMajor(SeriesPainter painter, ref SectionAttributes target, Grids grids, ref AxisPaintInfo info, bool drawGrid, bool drawTicks)
		{
			target.ReadGridInfo(painter, grids.Major, info.highlightGridState);
			target.showGrid = target.showGrid && drawGrid;
			if (!drawTicks || painter.m_bDetecting)
				target.tickMark = TickMark.None;
		}

		/// <summary>
		/// Tick mark (and grid line, when the attributes ask for it) at value.
		/// </summary>
		private void DrawMark(SeriesPainter painter, ref AxisPaintInfo info, ref SectionAttributes attributes, double value, int tickLength)
		{
			if (!attributes.showGrid && attributes.tickMark == TickMark.None)
				return;
			int pixel = ValueToPixel(value + info.gridOffset);
			// Grid lines are antialiased only when the smoothing asks for grids (SmoothFlags.Grid);
			// dashed 3D grid lines never are.
			SmoothFlags smooth = painter.m_gx.Smooth;
			if (attributes.dashLine)
				painter.m_gx.Smooth = SmoothFlags.None;
			else if ((smooth & SmoothFlags.Grid) == 0)
				painter.m_gx.Smooth = smooth & ~SmoothFlags.Antialiasing;
			if (info.bHorz)
				DrawOppositeTickMarks(painter, ref info, pixel, ref attributes, tickLength);
			else
				DrawTickMarks(painter, ref info, pixel, ref attributes, tickLength);
			painter.m_gx.Smooth = smooth;
		}

		/// <summary>
		/// The section holding value strictly inside it (a line on a section's edge keeps the
		/// axis style); the later of two overlapping sections wins.
		/// </summary>
		private AxisSection FindSectionAtValue(double value)
		{
			if (this.sections == null)
				return null;
			for (int i = this.sections.Count - 1; i >= 0; i--)
			{
				AxisSection section = this.sections[i];
				double from = Math.Min(section.From, section.To);
				double to = Math.Max(section.From, section.To);
				if (value > from && value < to)
					return section;
			}
			return null;
		}

		/// <summary>
		/// The values that get a label between min and max.
		/// </summary>
		private List<double> GetLabelPositions(ScaleInfoBase scaleInfo, double min, double max)
		{
			List<double> positions = new List<double>();
			double stepValue = Math.Abs(step);
			if (logBase != 0)
			{
				// powers of the base, and the multiples between them when asked for
				bool intermediate = (axisStyles & AxisStyles.ShowIntermediateLogLabels) != 0;
				if (max <= 0)
					return positions;
				double low = min > 0 ? min : Math.Pow(logBase, Math.Floor(ToScale(max)) - 1);
				int first = (int)Math.Floor(Math.Log(low, logBase) - 1e-9);
				int last = (int)Math.Ceiling(Math.Log(max, logBase) + 1e-9);
				for (int e = first; e <= last && positions.Count < MaxLabelPositions; e++)
				{
					double power = Math.Pow(logBase, e);
					if (power >= min * (1 - 1e-9) && power <= max * (1 + 1e-9))
						positions.Add(power);
					if (intermediate)
					{
						for (int k = 2; k < logBase; k++)
						{
							double v = power * k;
							if (v > min && v < max)
								positions.Add(v);
						}
					}
				}
				positions.Sort();
				return positions;
			}
			if (stepValue == 0 || double.IsNaN(stepValue) || (max - min) / stepValue > MaxLabelPositions)
				return positions;
			if (ShouldScroll(scaleInfo.m_bUseXData))
			{
				// one label per point (points sit on whole values), every step-th point
				int every = Math.Max(1, (int)Math.Round(stepValue));
				for (double v = Math.Floor(min) + 1; v < max && positions.Count < MaxLabelPositions; v += every)
					positions.Add(v);
				return positions;
			}
			if (this.scaleInfo is DateTimeAxisScale || this.scaleInfo is CyclicAxisTransform)
			{
				// calendar steps (months, quarters, years) of the date scale, or the custom steps
				bool aligned = false;
				double position = 0;
				double current = min + this.scaleInfo.GetFirstLabel(min, min, stepValue, ref aligned);
				while (current <= max + 1e-9 && positions.Count < MaxLabelPositions)
				{
					positions.Add(current);
					bool enabled, show;
					double next = this.scaleInfo.GetNextLabel(current, max, out enabled, out show, ref position);
					if (next <= 0)
						break;
					current += next;
				}
				return positions;
			}
			double start = Math.Ceiling(min / stepValue - 1e-9) * stepValue;
			for (int i = 0; ; i++)
			{
				double v = start + i * stepValue;
				if (v > max + stepValue * 1e-9)
					break;
				// values that should be zero come out as tiny remainders
				if (Math.Abs(v) < stepValue * 1e-9)
					v = 0;
				positions.Add(v);
			}
			return positions;
		}

		/// <summary>
		/// True when the axis scrolls by a fixed extent: AutoScroll, or the extent a zoom left (HasZoomRange).
		/// </summary>
		private bool UsesScrollExtent(ScaleInfoBase scaleInfo)
		{
			return HasZoomRange(scaleInfo);
		}

		/// <summary>
		/// Only the first X axis, which walks the points of the data, can compact them.
		/// </summary>
		private bool CanCompact()
		{
			return IsPrimaryAxis();
		}

		/// <summary>
		/// Exchanges the fixed minimum and maximum (used when the axis is inverted).
		/// </summary>
		private void SwapMinMax()
		{
			double t = scaleMinimum;
			scaleMinimum = scaleMaximum;
			scaleMaximum = t;
		}

		/// <summary>
		/// A line at zero is drawn when zero lies inside the visible range of a linear axis.
		/// </summary>
		internal bool HasBaseLine()
		{
			if (logBase != 0 || !IsVisible())
				return false;
			double min, max;
			GetValueBounds(out min, out max, true);
			return min < 0 && max > 0;
		}
	}
}
