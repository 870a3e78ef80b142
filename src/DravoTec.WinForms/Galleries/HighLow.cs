/*
 * Draws high-low, high-low-close, open-high-low-close and candlestick marks. It treats each run of
 * three or four consecutive series as one group, whose values at a point form a single vertical
 * mark. GetAttr's DynamicSeries case fixes the group's bounds, flags groups that do not fit and
 * records whether the third series is not below the second. It keeps all of this in fields that
 * Paint later reads. Paint draws one segment per series, from the previous series' pixel to the
 * current one, so those fields carry state between successive calls.
 */
using System; using DravoTec.WinForms;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms.Galleries {
	/// <summary>
	/// HighLow Gallery used for financial analysis.
	/// </summary>
	public sealed class HighLow : IGalleryType, IPersistable {
		/// <summary>
		/// When true, HighLowClose groups use four series instead of three; the value is persisted
		/// under its own key.
		/// </summary>
		[Browsable(false), DefaultValue(false)]
		public bool HighLowClose4Series {
			get { return m_bHighLowClose4Series; }
			set { m_bHighLowClose4Series = value; }
		}
		public HighLow() {
			// Makes the first DynamicSeries query start a new group.
			m_bResetColumn = true;
		}
		#region IPersistable Members
		void IPersistable.Serialize(bool saving, IPersistBase pers) {
			// The same call serves both saving and loading, with false as the default.
			pers.Serialize("HiLowClose4Series", ref m_bHighLowClose4Series, false);
		}
		#endregion
		#region IGalleryType Members
		void IGalleryType.Reset() {
			// Forces the next DynamicSeries query to start a new group.
			m_bResetColumn = true;
		}
		int IGalleryType.GetNumSeries(int gallerySubType) {
			return GetNumSeriesInternal(gallerySubType);
		}
		GalleryProp IGalleryType.GetProperties(int gallerySubType) {
			return GalleryProp.Horz | GalleryProp.SideBySide | GalleryProp.Cylinder | GalleryProp.Axis;
		}
		object IGalleryType.GetAttr(int gallerySubType, GalleryAttribute attribute, object defaultValue, PaintMarkBase pmb) {
			switch (attribute) {
				case GalleryAttribute.DesignObject:
					return new HighLowRandomGalleryDesign(gallerySubType, 
						m_bHighLowClose4Series);
				case GalleryAttribute.DynamicSeries:
					// True when painting runs from a higher series index down to a lower one.
					bool clusterSeries = pmb.m_firstSeries > pmb.m_lastSeries;
					int numSeries = GetNumSeriesInternal((int)pmb.m_attributesThis.gallery);
					// Starts a group at the current series: with four series, starting at 4 gives
					// last 7 ascending, or last 1 descending; the first series is the smaller of
					// the two ends.
					if (m_bResetColumn || pmb.m_bFirst) {
						m_nCurrentSeries = pmb.m_currentSeries;
						if (clusterSeries) {
							m_nLastSeries = 
								m_nCurrentSeries - (numSeries - 1);
						}
						else {
							m_nLastSeries = 
								m_nCurrentSeries + (numSeries - 1);
						}
						m_bResetColumn = false;
						m_nFirstSeries = 
							Math.Min(m_nCurrentSeries, m_nLastSeries);
						m_bHighLow = true;
						m_bOverflow = false;
					}
					else if (pmb.m_currentSeries == m_nLastSeries &&
						(pmb.m_currentPoint == pmb.m_lastPoint || !pmb.IsFlag(AttributesFlags.Cluster))) {
						// Reaching the group's last series closes the group, on the last point
						// only when clustered, so the next query starts afresh.
						m_bResetColumn = true;
					}
					int seriesCount = pmb.m_scaleInfo.m_seriesCount;
					IData data = pmb.m_scaleInfo.m_data;
					IDataArray dataArray = data.Y;
					// With six series and a four-series group starting at 4, 4 + 4 > 6 overflows;
					// outside multi-gallery charts, a group must also start on a multiple of its
					// size.
					if (pmb.IsMulti(MultiFlag.Gallery))
						m_bOverflow = m_nFirstSeries + numSeries > seriesCount;
					else
						m_bOverflow = (m_nFirstSeries + numSeries > seriesCount) ||
							(m_nFirstSeries % numSeries != 0);
					// An overflowing group also resets, so the next series tries to start a new
					// group.
					if (m_bOverflow)
						m_bResetColumn = true;
					else
						m_bHighLow = dataArray[m_nFirstSeries + 2, pmb.m_currentPoint] >=
							dataArray[m_nFirstSeries + 1, pmb.m_currentPoint];
					// Plain HighLowClose always reports the group's first series (its overflow
					// state is still set above, so an incomplete group is not painted).
					if (gallerySubType == (int)Gallery.HighLowClose)
						return Math.Min(m_nFirstSeries, seriesCount - 1);
					// Only the body series (first + 1 descending, first + 2 otherwise) switches
					// between those two series' attributes, depending on m_bHighLow.
					int series = m_nFirstSeries;
					if (pmb.m_currentSeries == (clusterSeries ? m_nFirstSeries + 1 : m_nFirstSeries + 2))
						series = m_bHighLow ? m_nFirstSeries + 1 : m_nFirstSeries + 2;
					return Math.Min(series, seriesCount - 1);

				// Highlighting resolves point attributes as if the gallery were Bar.
				case GalleryAttribute.Highlight:
					return Chart.ResolvePointAttributes(
						Gallery.Bar, defaultValue);
				case GalleryAttribute.NumSeriesPaint:
					return null;
				
				case GalleryAttribute.DesignString:
					// Keeps the design string for ToString.
					m_string = defaultValue as string;
					return null;
			}
			return null;
		}
		void IGalleryType.Paint(int gallerySubType, PaintMarkBase pmb, out int firstSeries, out int seriesDepth) {
			// Overflowing groups paint nothing and report a single cluster.
			if (m_bOverflow) {
				pmb.m_nThisCluster = 1;
				firstSeries = 1;
				seriesDepth = 0;
				return;
			}
			IData iData = pmb.m_scaleInfo.m_data;
			IDataArray dataArrayHL = iData.Y;
			int z = 0;
			int zWidth = pmb.m_zWidth;
			int xyPos;
			if (pmb.m_hidden) {
				xyPos = pmb.m_xyIndex;
			}
			else {
				int nSeriesPaint = this.GetNumSeriesInternal((int)pmb.m_attributesThis.gallery);
				bool bBackwards = pmb.m_firstSeries > pmb.m_lastSeries;
				// The current series' offset within its group, mirrored when the paint direction
				// matches the 3D rotation.
				int reqdSeries = pmb.m_currentSeries - m_nFirstSeries;
				bool bReverse = pmb.m_bDetecting ? !bBackwards : bBackwards;
				int angle = pmb.m_scaleInfo.m_bHorizontal ? pmb.m_engine3D.AngleY : pmb.m_engine3D.AngleX;
				bool bRotated = pmb.m_engine3D.Rotated && angle > 180;
				if (bReverse == bRotated) {
					reqdSeries = nSeriesPaint - 1 - reqdSeries;
					bBackwards = !bBackwards;
				}
				int series0 = m_nFirstSeries;
				int series1 = m_nFirstSeries + 1;
				int series2 = m_nFirstSeries + 2;
				int series3;
				// With three-series HighLowClose the top two indexes shift down and offset 2
				// becomes 3, so the last series maps to the slot that four-series groups use for
				// their fourth series.
				if (pmb.m_attributesThis.gallery == Gallery.HighLowClose && !m_bHighLowClose4Series) {
					series3 = series2;
					series2 = series1;
					if (reqdSeries == 2)
						reqdSeries = 3; // use as line
				} else {
					series3 = m_nFirstSeries + 3;
				}
				bool bThin;
				// Thin segments are drawn at a third of the width; only HighLowClose's close
				// segment and the candlestick body remain full width.
				if (pmb.m_attributesThis.gallery == Gallery.HighLowClose)
					bThin = bBackwards ? reqdSeries != 1 : reqdSeries != 3;
				else
					bThin = bBackwards ? (reqdSeries & 1) == 0 : reqdSeries % 2 != 0;
				int barWidth = pmb.m_xyWidth / pmb.m_nSideBySide;
				// Clustered marks sit at the center of the slot; otherwise each side-by-side bar
				// gets its own sub-slot.
				if (pmb.IsFlag(AttributesFlags.Cluster))
					xyPos = pmb.m_xyIndex + pmb.m_scaleInfo.m_xSign * ((pmb.m_scaleInfo.m_xyDist + 1) / 2);
				else
					xyPos = pmb.m_xyIndex + pmb.m_scaleInfo.m_xSign *
						((pmb.m_scaleInfo.m_xyDist - pmb.m_xyWidth + barWidth + 1) / 2 + barWidth * pmb.m_nSide);
				// Narrows the bar and its depth to a third and moves it to the middle third of the
				// depth.
				if (bThin || pmb.m_attributesThis.gallery != Gallery.Candlestick) {
					barWidth /= 3;
					zWidth /= 3;
					z += zWidth;
				}
				bool bHighLowClose4 = pmb.m_attributesThis.gallery == Gallery.HighLowClose && m_bHighLowClose4Series;
				// Four-series HighLowClose skips offset 2 entirely, so its segment runs straight
				// from the second series to the fourth.
				if (!bHighLowClose4 || reqdSeries != 2) {
					if (bHighLowClose4)
						series1 = series2;
					// switch on series type
					switch ((OpenHighLowClose)reqdSeries) {
						// Each case takes the max or min of a pair of series, so the segment end
						// does not depend on which series of the pair holds the larger value.
						case OpenHighLowClose.Low:
							pmb.m_dValue = Math.Max(
								dataArrayHL[series3, pmb.m_currentPoint],
								dataArrayHL[series0, pmb.m_currentPoint]);
							break;
						case OpenHighLowClose.Open:
							pmb.m_dValue = Math.Max(
								dataArrayHL[series1, pmb.m_currentPoint],
								dataArrayHL[series2, pmb.m_currentPoint]);
							break;
						case OpenHighLowClose.Close:
							pmb.m_dValue = Math.Min(
								dataArrayHL[series2, pmb.m_currentPoint],
								dataArrayHL[series1, pmb.m_currentPoint]);
							break;
						case OpenHighLowClose.High:
							pmb.m_dValue = Math.Min(
								dataArrayHL[series3, pmb.m_currentPoint],
								dataArrayHL[series0, pmb.m_currentPoint]);
							break;
						// An offset with no matching case returns without updating the stored
						// previous position.
						default:
							firstSeries = 1;
							seriesDepth = 0;
							return;
					}
					bool bTruncated;
					// Clamps the value to the visible axis range and records the clamping so that
					// ticks are not drawn at a clipped end.
					if (pmb.m_dValue > pmb.m_maxY) {
						pmb.m_dValue = pmb.m_maxY;
						bTruncated = true;
					}
					else if (pmb.m_dValue < pmb.m_minY) {
						pmb.m_dValue = pmb.m_minY;
						bTruncated = true;
					}
					else {
						bTruncated = false;
					}
					// calc y pos
					int yPos = pmb.m_axisY.ValueToPixel(pmb.m_scaleInfo, pmb.m_dValue);
					// The group's starting series only records its position; every later series
					// draws from the previous pixel to its own.
					if (pmb.m_bPaint && pmb.m_currentSeries != m_nCurrentSeries) {
						int topPos = xyPos 
							- pmb.m_scaleInfo.m_xSign * barWidth / 2;
						int tickWidth = Math.Max(barWidth, pmb.m_attributesThis.markerSize);
						// Open tick: drawn on the side chosen by m_bHighLow, at the previous pixel
						// when descending.
						if (!m_bPrevTruncated && !bThin && pmb.m_attributesThis.gallery == Gallery.OpenHighLowClose) {
							int tickY = bBackwards ? m_nPrevYpos : yPos;
							Bar.DrawBar(pmb, m_bHighLow ? topPos - tickWidth : topPos + barWidth, tickY, tickWidth, tickY,
								pmb.m_p3DMarker.z + z, zWidth, 
								Face.Top | Face.Bottom);
						}
						// A zero-height thin segment is skipped unless drawn in 3D.
						if (!bThin || m_nPrevYpos != yPos || pmb.IsFlag(AttributesFlags.Show3D))
							Bar.DrawBar(pmb, topPos, yPos, barWidth, m_nPrevYpos,
								pmb.m_p3DMarker.z + z, zWidth, 
								Face.All);
						// Close tick on the opposite side; without borders its span is shortened
						// by one pixel.
						if (!bTruncated && !bThin && pmb.m_attributesThis.gallery != Gallery.Candlestick) {
							int tickBottom = bBackwards ? (pmb.m_bBorders ? yPos : yPos + 1) : m_nPrevYpos;
							int tickTop = bBackwards ? yPos : (pmb.m_bBorders ? m_nPrevYpos : m_nPrevYpos - 1);
							Bar.DrawBar(pmb, m_bHighLow ? topPos + barWidth : topPos - tickWidth, tickTop, tickWidth, tickBottom,
								pmb.m_p3DMarker.z + z, zWidth,
								Face.Top | Face.Bottom);
						}
					}
				   // prepare for next time
					m_nPrevYpos = yPos;
					// Kept for the next series' segment and ticks.
					m_bPrevTruncated = bTruncated;
				}
			}
			// continue series
			int newThisSeries = pmb.m_currentSeries;
			// Clustered groups loop back to their first series for the next point until the last
			// point is reached.
			if (pmb.IsFlag(AttributesFlags.Cluster) && newThisSeries == m_nLastSeries) {
				if (pmb.m_currentPoint != pmb.m_lastPoint) {
					pmb.m_currentSeries = 
						m_nCurrentSeries;	// restart first cluster
					pmb.m_nThisCluster = pmb.GetReqSeries(newThisSeries);
				}
				firstSeries = 0;
				seriesDepth = 1;
				return;
			}
			// restore for points not aligned with clusters...
			pmb.m_xyIndex = xyPos;
			pmb.GetPointPos();
			pmb.m_p3DMarker.z += z;
			// Non-clustered points restore the position and depth for the next series.
			firstSeries = 1;
			seriesDepth = 0;
		}
		#endregion
		#region miscellaneous
		/// <summary>
		/// Four series per group, except three for HighLowClose without the four-series option.
		/// </summary>
		int GetNumSeriesInternal(int gallerySubType) {
			if (gallerySubType != (int)Gallery.HighLowClose || m_bHighLowClose4Series)
				return 4;
			else
				return 3;
		}
		public override string ToString() {
			// Falls back to "HighLow" until a design string has been stored.
			return m_string == null ? "HighLow" : m_string;
		}
		#endregion
		int m_nFirstSeries;	// series counters
		int m_nCurrentSeries;
		int m_nLastSeries;
		bool m_bOverflow;	// number of series not divisible by 4 (OHLC)
		int m_nPrevYpos;
		bool m_bPrevTruncated;
		bool m_bResetColumn;
		bool m_bHighLow;	// third series of the group is not below the second
		bool m_bHighLowClose4Series;
		string m_string;
	}
	/// <summary>
	/// Generates sample values for design-time previews, written in the same series order that
	/// Paint reads.
	/// </summary>
	sealed internal class HighLowRandomGalleryDesign : IGalleryDesign {
		private Gallery m_gallery;
		private double m_maxY;
		private double m_minY;
		private bool m_HiLowClose4Series;
		public HighLowRandomGalleryDesign(int gallery, bool HighLowClose4Series) {
			m_gallery = (Gallery)gallery;
			m_HiLowClose4Series = HighLowClose4Series;
		}
		#region IGalleryDesign Members
		void IGalleryDesign.GetRandomData(double[] data, Random random, int dateIndex, int yIndex, int pointCount, int seriesCount) {
			int low, close;
			int high;
			int open;
			double yHi;
			double yLo;
			double yClose;
			double yOpen;
			switch (m_gallery) {
				case Gallery.HighLowClose:
				{
					// Three-series HighLowClose has no open value; -1 marks the slot so it is
					// never written.
					if (m_HiLowClose4Series != true) {
						low = 0;
						high = 2;
						open = -1;
						close = 1;
					}
					else {
						low = 0;
						high = 3;
						open = 1;
						close = 2;
					}
					break;
				}
				case Gallery.OpenHighLowClose:
				case Gallery.Candlestick:
					low = 0;
					high = 3;
					open = 1;
					close = 2;
					break;
				default:
					return;
			}
			// With range 0 to 100, low falls in [0, 25) and high in [75, 100); open lies in the
			// lower half between them and close in the upper half.
			yLo = m_minY + (m_maxY - m_minY) * random.NextDouble() / 4.0;
			yHi = m_minY + (m_maxY - m_minY) * (0.75+random.NextDouble() / 4.0);
			yOpen = yLo + random.NextDouble() * (yHi - yLo) / 2.0;
			yClose  = yHi - random.NextDouble()* (yHi - yLo) / 2.0;
			// Half the time open and close swap, so both rising and falling marks appear.
			if (random.NextDouble() < 0.5)
				ChartUtils.Swap(ref yOpen, ref yClose);

			data[low] = yLo;
			data[high] = yHi;
			data[close] = yClose;
			if (open != -1)
				data[open] = yOpen;
		}
		void IGalleryDesign.SetRange(double minY, double maxY) {
			m_maxY = maxY;
			m_minY = minY;
		}
		int IGalleryDesign.DesiredSeries {
			// -1 requests no particular series count; DesiredPoints does the same for points.
			get { return -1; }
		}
		int IGalleryDesign.DesiredPoints {
			get { return -1; }
		}
		string IGalleryDesign.GetLabel(int nSeries) {
			return null;
		}
		#endregion
	}
}
