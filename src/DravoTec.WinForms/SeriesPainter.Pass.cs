/*
 * Prepares a series painter for one paint or hit-detection pass, walks it point by point, and
 * tears it down afterwards. InitializePaint makes a working copy of the attributes, fixes the
 * range of series and points to visit and the direction of travel, and creates per-pass objects.
 * BeginLoop is then called at each series/point position to refresh per-point state such as marker
 * visibility, pixel distances and hidden-value suppression. ReleaseResources must follow to
 * dispose what the pass created and to end the 3D engine paint begun in InitializePaint. The
 * highlight methods change only the working copy of the attributes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesPainter : PaintMarkBase
	{
		/// <summary>
		/// axis selects axis-based painting. Without it, every series and the points from 0 to
		/// m_nNumMark-1 are visited forward, and true is returned without checking any counts. With
		/// it, false is returned when there are no marks or no visible series.
		/// </summary>
		public bool InitializePaint(bool axis)
		{
			int num;
			if (m_engine3D != null)
			{
				m_engine3D.BeginPaint();
			}
			// Cloning lets the highlight dimming below change colours for this pass only, leaving
			// the shared attributes untouched.
			m_attributesThis = attributes.Clone();
			activeAttributes = m_attributesThis;
			if (m_modeHighlight != HighlightModes.None)
			{
				// Highlighting can change colours per point, so colour is flagged as varying.
				multiMask |= MultiFlag.Color;
			}
			ApplyGalleryProp(attributes.typeProp);
			m_bAxis = axis;
			m_rcChart = (Rectangle)m_scaleInfo.m_rcChart;
			m_rcThisPane = m_rcChart;
			m_bFirst = true;
			m_previousSeries = (m_previousPoint = -1);
			if (!axis)
			{
				m_firstSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				m_firstPoint = 0;
				m_lastPoint = m_scaleInfo.m_nNumMark - 1;
				m_pointSign = 1;
				m_seriesSign = 1;
				return true;
			}
			if (m_scaleInfo.m_nNumMark == 0 || m_scaleInfo.m_visibleSeriesCount == 0)
			{
				return false;
			}
			// num is the number of points visible from the scroll position, capped at the marks
			// per screen. For example, 10 points, scroll 7 and 5 marks on a forward axis give
			// min(5, 10-7) = 3.
			num = Math.Min(m_scaleInfo.m_nNumMark, chart.AxisX.Inverted ? (m_scaleInfo.m_pointCount + m_scaleInfo.m_nScrollPos) : (m_scaleInfo.m_pointCount - m_scaleInfo.m_nScrollPos));
			m_firstSeries = m_scaleInfo.m_firstSeries;
			m_lastSeries = m_scaleInfo.m_lastSeries;
			// Both ends are clamped to the visible count and shifted by the scroll position.
			// Continuing the example with a first point of 0 and a last point of 4, the range
			// becomes 7 to min(4,2)+7 = 9.
			m_firstPoint = Math.Min(m_scaleInfo.m_firstPoint, num - 1) + m_scaleInfo.m_nScrollPos;
			m_lastPoint = Math.Min(m_scaleInfo.m_lastPoint, num - 1) + m_scaleInfo.m_nScrollPos;
			if (chart.AxisX.Inverted)
			{
				// On an inverted axis the range is also shifted by the points that are not
				// visible, pointCount - num.
				m_firstPoint += m_scaleInfo.m_pointCount - num;
				m_lastPoint += m_scaleInfo.m_pointCount - num;
			}
			m_pointSign = m_scaleInfo.m_pointSign;
			m_seriesSign = m_scaleInfo.m_seriesSign;
			// A detection pass walks the points in reverse. Series order is reversed only when the
			// chart is unstacked and not multi-stacked.
			if (m_bDetecting)
			{
				ChartUtils.Swap(ref m_firstPoint, ref m_lastPoint);
				m_pointSign = -m_pointSign;
				if (m_attributesThis.stacked == Stacked.No && !m_scaleInfo.m_multiStacked)
				{
					m_seriesSign = -m_seriesSign;
					ChartUtils.Swap(ref m_firstSeries, ref m_lastSeries);
				}
			}
			// The cluster and side counters start at the end matching the direction of travel: the
			// first slot when moving forward, the last when moving backward.
			m_nCluster = ((m_seriesSign > 0) ? 0 : (m_nDepth - 1));
			m_nSide = ((m_seriesSign > 0) ? 0 : (m_nSideBySide - 1));
			m_nThisCluster = GetReqSeries(m_firstSeries);
			if (paneData != null)
			{
				for (int i = 0; i < paneData.Length; i++)
				{
					// Each pane keeps its own counters, initialised the same way from that pane's
					// depth and side-by-side count.
					paneData[i].cluster = ((m_seriesSign > 0) ? 0 : (m_scaleInfo.m_paneInfo[i].depth - 1));
					paneData[i].side = ((m_seriesSign > 0) ? 0 : (m_scaleInfo.m_paneInfo[i].sideBySide - 1));
				}
			}
			m_currentSeries = m_firstSeries;
			m_currentPoint = m_firstPoint;
			m_xyValue = (m_xyIndex = -1);
			m_brushClipped = new SolidBrush(Color.Gray);
			m_nValues = num * m_scaleInfo.m_visibleSeriesCount;
			m_minYPix = m_scaleInfo.m_minYPix;
			m_maxYPix = m_scaleInfo.m_maxYPix;
			m_minXPix = m_scaleInfo.m_minXPix;
			m_maxXPix = m_scaleInfo.m_maxXPix;
			pointLabelOrganizer = chart.AllSeries.PointLabelOrganizer;
			// The organizer is kept only when it is enabled, and it is reset for this pass.
			// Otherwise it is nulled, which ReleaseResources checks.
			if (pointLabelOrganizer.Enabled)
			{
				pointLabelOrganizer.Reset();
			}
			else
			{
				pointLabelOrganizer = null;
			}
			borderInfo = default(LineInfo);
			brushColorFrom = Color.Empty;
			brushColorTo = Color.Empty;
			return m_nValues > 0;
		}

		/// <summary>
		/// Each object is disposed and then nulled, so a repeated call is harmless. During
		/// detection passes the fill brush, marker font, pens and labels are kept. EndPaint pairs
		/// with the BeginPaint in InitializePaint.
		/// </summary>
		public void ReleaseResources()
		{
			if (m_brushClipped != null)
			{
				m_brushClipped.Dispose();
				m_brushClipped = null;
			}
			if (!m_bDetecting)
			{
				if (m_brushFill != null)
				{
					m_brushFill.Dispose();
					m_brushFill = null;
				}
				if (m_markerFont != null)
				{
					m_markerFont.Dispose();
					m_markerFont = null;
				}
				if (m_penBorder != null)
				{
					m_penBorder.Dispose();
					m_penBorder = null;
				}
				if (m_penMarker != null)
				{
					m_penMarker.Dispose();
					m_penMarker = null;
				}
				if (m_udtLabels != null)
				{
					m_udtLabels.Dispose();
					m_udtLabels = null;
				}
				if (m_udtLabelsInvert != null)
				{
					m_udtLabelsInvert.Dispose();
					m_udtLabelsInvert = null;
				}
			}
			if (m_bitmapDetect != null)
			{
				m_bitmapDetect.Dispose();
				m_bitmapDetect = null;
			}
			if (m_gxUtil != null)
			{
				m_gxUtil.Dispose();
				m_gxUtil = null;
			}
			if (m_engine3D != null)
			{
				m_engine3D.EndPaint();
			}
			if (cachedPen != null)
			{
				cachedPen.Dispose();
				cachedPen = null;
			}
			if (cachedBrush != null)
			{
				cachedBrush.Dispose();
				cachedBrush = null;
			}
			if (pointLabelOrganizer != null)
			{
				pointLabelOrganizer.Clear();
				pointLabelOrganizer = null;
			}
		}

		public bool IsHighlightActive
		{
			get
			{
				return m_modeHighlight != HighlightModes.None;
			}
		}

		/// <summary>
		/// Highlighted delegates to the highlight manager unless the NoHighlightAttr flag is set.
		/// Dimmed acts only when dimmed mode is on: it dims the series and point-label colours and
		/// flags them as varying.
		/// </summary>
		public override void ApplyHighlight(HighlightState state)
		{
			m_highlightState = state;
			if (state == HighlightState.Highlighted)
			{
				if ((PaintMarkFlags.NoHighlightAttr & m_flags) == 0)
				{
					m_highlightManager.ApplyHighlight(m_attributesThis);
				}
			}
			else if ((HighlightModes.Dimmed & m_modeHighlight) != 0 && state == HighlightState.Dimmed)
			{
				m_attributesThis.color = DimmedColor(m_attributesThis.color);
				m_attributesThis.alternateColor = DimmedColor(m_attributesThis.alternateColor);
				m_attributesThis.pointLabels.textColor = DimmedColor(m_attributesThis.pointLabels.textColor);
				m_attributesThis.pointLabels.backColor = DimmedColor(m_attributesThis.pointLabels.backColor);
				m_attributesThis.pointLabels.borderColor = DimmedColor(m_attributesThis.pointLabels.borderColor);
				m_attributesThis.multiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.PointLabelTextColor | MultiFlag.PointLabelBackColor | MultiFlag.PointLabelBorderColor;
			}
		}

		public override bool DimOrHighlight(int series, int point, bool inBetween)
		{
			HighlightState state = GetHighlightState(series, point, inBetween);
			ApplyHighlight(state);
			return state != HighlightState.Normal;
		}

		/// <summary>
		/// series encodes the target: -3 is always Normal and -2 always Highlighted. -1 means point
		/// point across series. Any other value is a series index, narrowed to point point when point
		/// &gt;= 0. highlightArgs is reused, so fields that a branch does not set keep their
		/// earlier values.
		/// </summary>
		private HighlightState GetHighlightState(int series, int point, bool inBetween)
		{
			HighlightType type;
			if (series == -3)
			{
				return HighlightState.Normal;
			}
			if (series == -2)
			{
				return HighlightState.Highlighted;
			}
			if (series == -1)
			{
				type = HighlightType.Point;
				highlightArgs.Point = point;
			}
			else if (point >= 0)
			{
				type = HighlightType.SeriesPoint;
				highlightArgs.Series = series;
				highlightArgs.Point = point;
				highlightArgs.InBetween = inBetween;
			}
			else
			{
				type = HighlightType.Series;
				highlightArgs.Series = series;
			}
			return m_highlightManager.GetState(type, highlightArgs);
		}

		public Color ResolveHighlightColor(Color color, HighlightState state)
		{
			if ((HighlightModes.Dimmed & m_modeHighlight) != 0)
			{
				// When dimmed mode is on, the Never state is dimmed as well.
				if (state == HighlightState.Dimmed || state == HighlightState.Never)
				{
					color = DimmedColor(color);
				}
			}
			return color;
		}

		public override Color DimmedColor(Color original)
		{
			if (original.IsEmpty)
			{
				return original;
			}
			GalleryProp typeProp = attributes.typeProp;
			Color color;
			// Single-series galleries darken by 96, all others by 32.
			if ((GalleryProp.OneSeries & typeProp) != 0)
			{
				color = ChartUtils.Darken(96, original);
			}
			else
			{
				color = ChartUtils.Darken(32, original);
			}
			// For galleries without transparency, the colour is painted over white on a 1x1 bitmap
			// and read back, which yields the composited opaque colour. The bitmap and its
			// graphics are created once and disposed in ReleaseResources.
			if ((GalleryProp.NoTransparency & typeProp) != 0)
			{
				if (m_bitmapDetect == null)
				{
					m_bitmapDetect = new Bitmap(1, 1);
					m_gxUtil = new GraphicsEx(Graphics.FromImage(m_bitmapDetect));
				}
				m_bitmapDetect.SetPixel(0, 0, Color.White);
				using (SolidBrush brush = new SolidBrush(color))
				{
					m_gxUtil.FillRectangle(brush, 0, 0, 4, 4);
				}
				color = m_bitmapDetect.GetPixel(0, 0);
			}
			return color;
		}

		public override AttributesBase Attributes
		{
			get
			{
				return attributes;
			}
		}

		public override void BeginLoop()
		{
			m_dwMultiMask = multiMask;
			accumulatedMultiMask = 0;
			int currentSeries = m_currentSeries;
			if (m_currentSeries != m_previousSeries)
			{
				// A new series resets the clipping flags and the hidden-run counter, and applies
				// its pane layout.
				m_clippedFlags = (m_clippedFlagsLast = 0);
				m_hiddenCount = 0;
				int index = m_axisY.GetPane().Index;
				currentSeries = SelectSeries(m_currentSeries);
				ApplyPaneLayout(index);
			}
			if (!m_bConnected || m_currentPoint != m_firstPoint)
			{
				// Connected galleries moving forward select the previous point, except at the
				// first point.
				SelectPoint(currentSeries, (m_bConnected && m_pointSign > 0) ? (m_currentPoint - 1) : m_currentPoint, true);
			}
			else if ((m_modeHighlight & HighlightModes.On) != 0)
			{
				SelectPoint(currentSeries, m_currentPoint, true);
			}
			// The original shape is saved before the marker step may clear it.
			m_nOriginalMarkerShape = m_attributesThis.markerShape;
			int num = m_currentPoint;
			int num2 = 0;
			// A negative step uses its magnitude and shifts the count by step-1. For example, with
			// step -3, point 1 becomes 3, and 3%3 == 0 keeps the marker. Unconnected galleries
			// with step 3 show markers on points 2, 5 and so on.
			if (m_attributesThis.markerStep < 0)
			{
				num2 = -m_attributesThis.markerStep;
				num += num2 - 1;
			}
			else
			{
				num2 = Math.Max(m_attributesThis.markerStep, (short)1);
			}
			if (m_bConnected && (m_clippedFlags != 0 || num % num2 != 0))
			{
				m_attributesThis.markerShape = MarkerShape.None;
			}
			else if (!m_bConnected && (num + 1) % num2 != 0)
			{
				m_attributesThis.markerShape = MarkerShape.None;
			}
			m_bPaint = true;
			if (!m_bAxis)
			{
				ComputeMarkerValue();
				return;
			}
			m_xyDist = m_scaleInfo.m_xyDist;
			if (isLinearX)
			{
				bool flag;
				// When there is a remainder, slot widths are uneven. With PixelsPerUnit 2.5, a
				// distance of 2 and point 1, the slot starts at 2 and 2+2 = 4 differs from
				// (int)5.5 = 5, so the distance becomes 3.
				if (m_scaleInfo.m_nRemainder != 0)
				{
					flag = (int)(m_currentPoint * chart.AxisX.PixelsPerUnit) + m_xyDist != (int)((m_currentPoint + 1) * chart.AxisX.PixelsPerUnit + 0.5);
				}
				else
				{
					flag = false;
				}
				if (flag)
				{
					m_xyDist++;
				}
			}
			else
			{
				m_xyDist = m_axisX.GetDistance(m_xyDist, m_currentPoint);
			}
			// Volume is a percentage of the slot, so distance 20 and volume 80 give a width of 16.
			m_xyWidth = m_xyDist * m_attributesThis.volume / 100;
			// Accumulators and point totals are recomputed only when the point changes, so series
			// sharing a point reuse them.
			if (m_currentPoint != m_previousPoint)
			{
				m_dAcumMax = (m_dAcumMin = 0.0);
				if ((ACCUMFLAG.PerValue & m_nAccumulate) != 0)
				{
					m_dTotalValue = m_scaleInfo.m_data.GetPointTotal(m_currentPoint, out m_dTotalValueP, out m_dTotalValueN);
					if ((ACCUMFLAG.ReplacePercentage & m_nAccumulate) != 0 && !attributes.axisY.LabelsFormat.IsPercentage)
					{
						m_dTotalValue /= 100.0;
					}
				}
			}
			ComputeMarkerValue();
			m_xyZero = m_axisY.ValueToPixel(m_scaleInfo, m_iniValue);
			m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);
			// The counter drops by one at each position and suppresses painting until it reaches
			// zero.
			if (m_hiddenCount > 0)
			{
				m_hiddenCount--;
			}
			if (m_scaleInfo.m_data.IsHidden(m_currentSeries, m_currentPoint))
			{
				m_hidden = true;
				m_xyValue = m_minYPix;
				if (m_bConnected && m_hiddenCount == 0)
				{
					// In connected galleries, a first hidden value starts the count at 1 when
					// interpolating, otherwise at 2. Each further hidden value adds one.
					m_hiddenCount = (m_scaleInfo.m_data.InterpolateHidden ? 1 : 2);
				}
				else
				{
					m_hiddenCount++;
				}
			}
			else
			{
				m_xyValue = m_axisY.ValueToPixel(m_scaleInfo, m_dValue);
				m_hidden = false;
			}
			m_bPaint = m_bPaint && m_hiddenCount == 0;
			// The marker is centred in its cluster slot. For example, cluster 1, zDist 10 and
			// zWidth 6 give z = 10 + 2 = 12.
			m_p3DMarker.z = m_nCluster * m_zDist + (m_zDist - m_zWidth) / 2;
		}
	}
}
