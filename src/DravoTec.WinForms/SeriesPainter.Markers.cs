/*
 * Paints every data marker by looping until m_nValues reaches zero: BeginLoop and CreateGDIObjects
 * prepare the current point, PaintPointMarker clips and draws it, and EndLoop moves the series and
 * point cursor. The sweep flags the gallery returns decide whether series or points advance
 * fastest. UpdateClusterAndSide shifts the cluster and side-by-side slots and resets stacking
 * totals when a new group starts. Pixel positions and clip flags carry over between calls in
 * fields, so each marker depends on the one painted before it.
 */
using DravoTec.WinForms.Internal;
using Highlight = DravoTec.WinForms.Internal.Highlight;
using System.Drawing;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesPainter : PaintMarkBase
	{
		/// <summary>
		/// Saves the cursor as the previous position before moving it. With firstSweep set, series
		/// advance fastest and wrap to the first series while stepping the point; with lastSweep
		/// set, points advance fastest and then move to the next series.
		/// </summary>
		public override void EndLoop(int firstSweep, int lastSweep)
		{
			m_previousSeries = m_currentSeries;
			m_previousPoint = m_currentPoint;
			if (firstSweep != 0)
			{
				bool wrapped = false;
				int startCluster = m_nCluster;
				bool found;
				do
				{
					int previousSeries = m_currentSeries;
					bool advanced = false;
					if (m_currentSeries != m_lastSeries)
					{
						advanced = true;
						m_currentSeries += m_seriesSign;
					}
					else
					{
						m_currentSeries = m_firstSeries;
						if (m_currentPoint != m_lastPoint)
						{
							wrapped = true;
							UpdateClusterAndSide(previousSeries);
							// The slots restart at the end the walk begins from; for example,
							// m_seriesSign of -1 with m_nDepth 3 starts at cluster 2.
							m_nCluster = (m_seriesSign > 0) ? 0 : (m_nDepth - 1);
							m_nSide = (m_seriesSign > 0) ? 0 : (m_nSideBySide - 1);
							m_currentPoint += m_pointSign;
							m_nThisCluster = GetReqSeries(m_currentSeries);
						}
					}
					SeriesAttributes seriesAttributes = chart.GetSeriesAttributes(m_currentSeries);
					Gallery gallery = seriesAttributes.Gallery;
					// Hidden series are skipped only when the Visible multi flag or panes are set;
					// otherwise they are visited like any other.
					if (!seriesAttributes.Visible && (IsMulti(MultiFlag.Visible) || panes != null))
					{
						found = false;
						continue;
					}
					if (advanced)
					{
						UpdateClusterAndSide(previousSeries);
					}
					if (!IsMulti(MultiFlag.Gallery))
					{
						found = true;
					}
					else if (m_attributesThis.gallery != gallery)
					{
						found = false;
					}
					else
					{
						found = (startCluster == m_nCluster);
					}
					// Ends the search at the last point when no matching series was found and no
					// wrap happened, rewinding the point to the first.
					if (!found && !wrapped && m_currentPoint == m_lastPoint)
					{
						m_currentPoint = m_firstPoint;
						break;
					}
				}
				while (!found);
			}
			if (lastSweep != 0)
			{
				if (m_currentPoint != m_lastPoint)
				{
					m_currentPoint += m_pointSign;
				}
				else if (m_currentSeries != m_lastSeries)
				{
					m_currentPoint = m_firstPoint;
					int previousSeries = m_currentSeries;
					bool visible;
					do
					{
						m_currentSeries += m_seriesSign;
						// Stops at m_lastSeries even if that series is hidden.
						visible = chartView.IsSeriesVisible(m_currentSeries);
					}
					while (m_currentSeries != m_lastSeries && (IsMulti(MultiFlag.Visible) || panes != null) && !visible);
					UpdateClusterAndSide(previousSeries);
				}
			}
			// One value fewer remains for the PaintMarkers loop.
			m_nValues--;
			m_attributesThis.markerShape = m_nOriginalMarkerShape;
			graphics.CurrentObject = null;
		}

		/// <summary>
		/// m_nThisCluster counts down the series left in the current group, and only the call that
		/// brings it to zero does any work. For example, with RequiredSeries 2 the first call drops
		/// it to 1 and returns, and the next call reaches 0 and decides whether a new group starts.
		/// </summary>
		private void UpdateClusterAndSide(int previousSeries)
		{
			if (--m_nThisCluster != 0)
			{
				return;
			}
			SeriesAttributes previousAttributes = chart.GetSeriesAttributes(previousSeries);
			Gallery previousGallery = previousAttributes.Gallery;
			GalleryProp previousProp = previousAttributes.TypeProp;
			SeriesAttributes currentAttributes = chart.GetSeriesAttributes(m_currentSeries);
			Gallery currentGallery = currentAttributes.Gallery;
			GalleryProp currentProp = currentAttributes.TypeProp;
			bool newGroup;
			if (!m_scaleInfo.m_multiStacked)
			{
				newGroup = (m_attributesThis.stacked == Stacked.No);
			}
			else
			{
				// With several stacked groups, a stack continues only if both series are stacked
				// and share a gallery. The series whose Stacked setting is checked depends on the
				// walk direction.
				bool currentStacked = chart.GetSeriesAttributes(m_currentSeries).Stacked && (currentProp & GalleryProp.Stacked) != 0;
				if (m_seriesSign >= 0)
				{
					newGroup = !currentStacked || (previousProp & GalleryProp.Stacked) == 0 || previousGallery != currentGallery;
				}
				else
				{
					bool previousStacked = chart.GetSeriesAttributes(previousSeries).Stacked && (previousProp & GalleryProp.Stacked) != 0;
					newGroup = !previousStacked || (currentProp & GalleryProp.Stacked) == 0 || previousGallery != currentGallery;
				}
			}
			if (newGroup)
			{
				// Clears the stacking totals so the next stack starts from zero.
				m_dAcumMin = (m_dAcumMax = 0.0);
			}
			m_nThisCluster = currentAttributes.RequiredSeries;
			if (!newGroup)
			{
				return;
			}
			if (IsFlag(AttributesFlags.Cluster))
			{
				m_nCluster += m_seriesSign;
				// Wraps the slot: with m_nDepth 3 and sign +1, cluster 2 becomes 3 and wraps to 0.
				bool clusterOutOfRange = (m_seriesSign > 0) ? (m_nCluster >= m_nDepth) : (m_seriesSign < 0 && m_nCluster < 0);
				if (clusterOutOfRange)
				{
					m_nCluster = (m_seriesSign > 0) ? 0 : (m_nDepth - 1);
				}
				return;
			}
			// With mixed galleries, the side slot only moves on after a side-by-side gallery.
			if (IsMulti(MultiFlag.Gallery) && (previousProp & GalleryProp.SideBySide) == 0)
			{
				return;
			}
			m_nSide += m_seriesSign;
			bool sideOutOfRange = (m_seriesSign > 0) ? (m_nSide >= m_nSideBySide) : (m_seriesSign < 0 && m_nSide < 0);
			if (sideOutOfRange)
			{
				m_nSide = (m_seriesSign > 0) ? 0 : (m_nSideBySide - 1);
			}
		}

		private void SetClipRegion(Rectangle bounds)
		{
			// Grows the rectangle by the depth offset to the right and upward while its bottom
			// stays the same: (10,20,100,50) with offset 5 becomes (10,15,105,55), whose bottom is
			// still 70.
			bounds.Width += m_scaleInfo.m_zDesp;
			bounds.Height += m_scaleInfo.m_zDesp;
			bounds.Y -= m_scaleInfo.m_zDesp;
			if (m_regionClip != null)
			{
				m_regionClip.Dispose();
			}
			m_regionClip = new Region(bounds);
		}

		public void PaintMarkers()
		{
			m_bDetecting = false;
			// The incoming clip is kept and restored once all markers are painted.
			m_regionFull = graphics.Clip;
			SetClipRegion(new Rectangle(m_rcChart.X, m_rcChart.Y, m_rcChart.Width, m_rcChart.Height));
			bool noHighlight = m_modeHighlight == Highlight.HighlightModes.None;
			while (m_nValues != 0)
			{
				int firstSweep;
				int lastSweep;
				BeginLoop();
				CreateGDIObjects(noHighlight);
				PaintPointMarker(out firstSweep, out lastSweep);
				EndLoop(firstSweep, lastSweep);
			}
			if (connectedMarkerPainter != null)
			{
				connectedMarkerPainter.PaintMarkers(graphics, m_bConnected);
			}
			graphics.Clip = m_regionFull;
			if (m_regionFull != null)
			{
				m_regionFull.Dispose();
			}
			m_regionClip.Dispose();
			m_regionClip = null;
			m_regionFull = null;
			graphics.CurrentObject = null;
		}

		/// <summary>
		/// Flags which side of the axis limits the value lies on. It clips the segment from the
		/// previous point and paints extra gallery calls at clip points before painting the point
		/// itself.
		/// </summary>
		public void PaintPointMarker(out int firstSweep, out int lastSweep)
		{
			Outside outside = Outside.None;
			int clipCount = 0;
			Point[] clipPoints = new Point[3];
			if (!m_hidden)
			{
				// With percentage replacement, a 0.0001 margin keeps values sitting on a limit
				// from counting as outside.
				double tolerance = ((m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0) ? 0.0001 : 0.0;
				if (m_dValue + tolerance < m_minY)
				{
					// Sides are in screen terms, so a negative PixelsPerUnit flips them.
					outside |= (m_axisY.PixelsPerUnit < 0.0) ? Outside.Down : Outside.Up;
				}
				if (m_dValue > m_maxY + tolerance)
				{
					outside |= (m_axisY.PixelsPerUnit < 0.0) ? Outside.Up : Outside.Down;
				}
				if (m_scaleInfo.m_bUseXData)
				{
					double xValue = m_scaleInfo.m_data.X[m_currentSeries, m_currentPoint];
					if (xValue < m_minX)
					{
						outside |= (m_axisX.PixelsPerUnit < 0.0) ? Outside.Right : Outside.Left;
					}
					if (xValue > m_maxX)
					{
						outside |= (m_axisX.PixelsPerUnit < 0.0) ? Outside.Left : Outside.Right;
					}
				}
				if ((m_dwTypeProp & GalleryProp.NoClip) == 0)
				{
					RECT bounds = new RECT(m_minXPix, m_minYPix, m_maxXPix, m_maxYPix);
					RECT segment = new RECT(m_xyLastIndex, m_xyLastValue, m_xyIndex, m_xyValue);
					bool connected = m_bConnected
						&& m_currentPoint != m_firstPoint
						&& m_attributesThis.stacked == Stacked.No
						&& !m_scaleInfo.m_multiStacked
						&& (m_dwTypeProp & GalleryProp.ClipStraight) == 0
						&& !m_hiddenLast;
					ClipSegmentToRectangle(ref bounds, ref segment, m_scaleInfo.m_xSign, m_scaleInfo.m_ySign, connected, m_scaleInfo.m_bUseXData, outside, m_clippedFlags, ref clipPoints, ref clipCount);
				}
			}
			// Saves the unclipped position before clip points overwrite m_xyIndex and m_xyValue.
			m_xyLastValue = m_xyValue;
			m_xyLastIndex = m_xyIndex;
			m_clippedFlagsLast = m_clippedFlags;
			int savedFirstPoint = m_firstPoint;
			// The segment crosses the plot edge. Extra gallery calls are painted at the clip
			// points with m_dValue at MaxValue and m_lastPoint pushed one step past its end.
			// m_firstPoint is pushed one step the other way and restored after the point is
			// painted.
			if (clipCount > 1)
			{
				double savedValue = m_dValue;
				m_dValue = double.MaxValue;
				int savedLastPoint = m_lastPoint;
				m_lastPoint += (m_lastPoint > m_firstPoint) ? 1 : -1;
				bool savedPaint = m_bPaint;
				m_bPaint = m_bPaint && (m_clippedFlags & Outside.Horizontal) == 0;
				m_xyIndex = clipPoints[0].X;
				m_xyValue = clipPoints[0].Y;
				GetPointPos();
				int sweepFirst;
				int sweepLast;
				PaintGallery(out sweepFirst, out sweepLast);
				m_firstPoint += (m_lastPoint > m_firstPoint) ? -1 : 1;
				m_bPaint = savedPaint;
				m_clippedFlagsLast = Outside.Up;
				m_hiddenLast = m_hidden;
				if (clipCount > 2)
				{
					m_clippedFlags = Outside.None;
					m_xyIndex = clipPoints[1].X;
					m_xyValue = clipPoints[1].Y;
					GetPointPos();
					PaintGallery(out sweepFirst, out sweepLast);
				}
				m_dValue = savedValue;
				m_lastPoint = savedLastPoint;
			}
			// The last clip point becomes the drawn position. An unclipped point outside the
			// limits is not painted unless the gallery ignores clipping.
			if (clipCount != 0)
			{
				m_xyIndex = clipPoints[clipCount - 1].X;
				m_xyValue = clipPoints[clipCount - 1].Y;
			}
			else if (outside != Outside.None && (m_dwTypeProp & GalleryProp.NoClip) == 0)
			{
				m_bPaint = false;
			}
			m_clippedFlags = outside;
			bool raiseEvents = IsStyle(ChartStyles.PaintMarker) && !m_bDetecting && !m_hidden;
			GetPointPos();
			if (raiseEvents)
			{
				Point prePaintPoint = m_engine3D.Project(ref m_p3DMarker);
				PaintMarkerEventArgs prePaintArgs = new PaintMarkerEventArgs(graphics.Graphics, m_currentSeries, m_currentPoint, prePaintPoint);
				chart.OnPrePaintMarker(prePaintArgs);
				// A handled pre-paint event suppresses the gallery paint, but the post-paint event
				// is still raised.
				if (prePaintArgs.Handled)
				{
					m_bPaint = false;
				}
			}
			PaintGallery(out firstSweep, out lastSweep);
			m_firstPoint = savedFirstPoint;
			m_hiddenLast = m_hidden;
			// Restores the unclipped position so the next segment starts from the real point
			// rather than a clip point.
			m_xyIndex = m_xyLastIndex;
			m_xyValue = m_xyLastValue;
			Point markerPoint = m_engine3D.Project(ref m_p3DMarker);
			if (!m_bConnected && !m_hidden && m_bPaint)
			{
				PaintCurrentPointLabel(markerPoint, false);
			}
			if (raiseEvents)
			{
				chart.OnPaintMarker(new PaintMarkerEventArgs(graphics.Graphics, m_currentSeries, m_currentPoint, markerPoint));
			}
		}

		private void PaintGallery(out int firstSweep, out int lastSweep)
		{
			m_attributesThis.galleryType.Paint(m_attributesThis.galleryIndex, this, out firstSweep, out lastSweep);
			// m_bFirst is cleared after the first gallery paint.
			m_bFirst = false;
		}

		/// <summary>
		/// Swaps Near and Far and returns Center unchanged.
		/// </summary>
		private static StringAlignment GetOppositeAlignment(StringAlignment alignment)
		{
			if (alignment == StringAlignment.Near)
			{
				return StringAlignment.Far;
			}
			if (alignment == StringAlignment.Far)
			{
				return StringAlignment.Near;
			}
			return alignment;
		}
	}
}
