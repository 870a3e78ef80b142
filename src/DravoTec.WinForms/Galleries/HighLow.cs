using System; using DravoTec.WinForms;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms.Galleries {
	/// <summary>
	/// HighLow Gallery used for financial analysis.
	/// </summary>
	public sealed class HighLow : IGalleryType, IPersistable {
		[Browsable(false), DefaultValue(false)]
		public bool HighLowClose4Series {
			get { return m_bHighLowClose4Series; }
			set { m_bHighLowClose4Series = value; }
		}
		public HighLow() {
			m_bResetColumn = true;
		}
		#region IPersistable Members
		void IPersistable.Serialize(bool A_0, IPersistBase A_1) {
			A_1.Serialize("HiLowClose4Series", ref m_bHighLowClose4Series, false);
		}
		#endregion
		#region IGalleryType Members
		void IGalleryType.Reset() {
			m_bResetColumn = true;
		}
		int IGalleryType.GetNumSeries(int A_0) {
			return GetNumSeriesInternal(A_0);
		}
		GalleryProp IGalleryType.GetProperties(int A_0) {
			return GalleryProp.Horz | GalleryProp.SideBySide | GalleryProp.Cylinder | GalleryProp.Axis;
		}
		object IGalleryType.GetAttr(int A_0, GalleryAttribute A_1, object A_2, PaintMarkBase A_3) {
			switch (A_1) {
				case GalleryAttribute.DesignObject:
					return new RandomGalleryDesign2(A_0, 
						m_bHighLowClose4Series);
				case GalleryAttribute.DynamicSeries:
					// The series are walked in descending order, so the group extends downward
					// from the current series.
					bool clusterSeries = A_3.m_firstSeries > A_3.m_lastSeries;
					int numSeries = GetNumSeriesInternal((int)A_3.m_attributesThis.gallery);
					// A new group begins on the first call or after the previous group finished.
					// The group's last series is the current one plus or minus (size - 1).
					if (m_bResetColumn || A_3.m_bFirst) {
						m_nCurrentSeries = A_3.m_currentSeries;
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
					else if (A_3.m_currentSeries == m_nLastSeries &&
						(A_3.m_currentPoint == A_3.m_lastPoint || !A_3.IsFlag(AttributesFlags.Cluster))) {
						m_bResetColumn = true;
					}
					int seriesCount = A_3.m_scaleInfo.m_seriesCount;
					IData data = A_3.m_scaleInfo.m_data;
					IDataArray dataArray = data.Y;
					if (A_3.IsMulti(MultiFlag.Gallery))
						m_bOverflow = m_nFirstSeries + numSeries > seriesCount;
					else
						m_bOverflow = (m_nFirstSeries + numSeries > seriesCount) ||
							(m_nFirstSeries % numSeries != 0);
					// An overflowing group is not drawn, and the next call starts a new group.
					// Otherwise the direction is set by comparing the third series of the group
					// with the second.
					if (m_bOverflow)
						m_bResetColumn = true;
					else
						m_bHighLow = dataArray[m_nFirstSeries + 2, A_3.m_currentPoint] >=
							dataArray[m_nFirstSeries + 1, A_3.m_currentPoint];
					// Plain HighLowClose always reports the group's first series (its overflow
					// state is still set above, so an incomplete group is not painted).
					if (A_0 == (int)Gallery.HighLowClose)
						return Math.Min(m_nFirstSeries, seriesCount - 1);
					int series = m_nFirstSeries;
					// For the middle slot, the series is picked by m_bHighLow, so the slot gets
					// whichever of the two inner series fits the drawing direction.
					if (A_3.m_currentSeries == (clusterSeries ? m_nFirstSeries + 1 : m_nFirstSeries + 2))
						series = m_bHighLow ? m_nFirstSeries + 1 : m_nFirstSeries + 2;
					return Math.Min(series, seriesCount - 1);

				case GalleryAttribute.Highlight:
					return Chart.ResolvePointAttributes(
						Gallery.Bar, A_2);
				case GalleryAttribute.NumSeriesPaint:
					return null;
				
				case GalleryAttribute.DesignString:
					m_string = A_2 as string;
					return null;
			}
			return null;
		}
		void IGalleryType.Paint(int A_0, PaintMarkBase A_1, out int A_2, out int A_3) {
			// An overflowing group takes one slot and draws nothing.
			if (m_bOverflow) {
				A_1.m_nThisCluster = 1;
				A_2 = 1;
				A_3 = 0;
				return;
			}
			IData iData = A_1.m_scaleInfo.m_data;
			IDataArray dataArrayHL = iData.Y;
			int z = 0;
			int zWidth = A_1.m_zWidth;
			int xyPos;
			if (A_1.m_hidden) {
				xyPos = A_1.m_xyIndex;
			}
			else {
				int nSeriesPaint = this.GetNumSeriesInternal((int)A_1.m_attributesThis.gallery);
				bool bBackwards = A_1.m_firstSeries > A_1.m_lastSeries;
				int reqdSeries = A_1.m_currentSeries - m_nFirstSeries;
				bool bReverse = A_1.m_bDetecting ? !bBackwards : bBackwards;
				int angle = A_1.m_scaleInfo.m_bHorizontal ? A_1.m_engine3D.AngleY : A_1.m_engine3D.AngleX;
				bool bRotated = A_1.m_engine3D.Rotated && angle > 180;
				// Painting order is flipped when direction and rotation agree. This keeps segments
				// stacked from one end of the group in both normal and rotated 3D views.
				if (bReverse == bRotated) {
					reqdSeries = nSeriesPaint - 1 - reqdSeries;
					bBackwards = !bBackwards;
				}
				int series0 = m_nFirstSeries;
				int series1 = m_nFirstSeries + 1;
				int series2 = m_nFirstSeries + 2;
				int series3;
				// With three series, High is moved into slot 3 and Close into slot 2. Slot 2 is
				// then painted as slot 3, the line.
				if (A_1.m_attributesThis.gallery == Gallery.HighLowClose && !m_bHighLowClose4Series) {
					series3 = series2;
					series2 = series1;
					if (reqdSeries == 2)
						reqdSeries = 3; // use as line
				} else {
					series3 = m_nFirstSeries + 3;
				}
				bool bThin;
				if (A_1.m_attributesThis.gallery == Gallery.HighLowClose)
					bThin = bBackwards ? reqdSeries != 1 : reqdSeries != 3;
				else
					bThin = bBackwards ? (reqdSeries & 1) == 0 : reqdSeries % 2 != 0;
				int barWidth = A_1.m_xyWidth / A_1.m_nSideBySide;
				if (A_1.IsFlag(AttributesFlags.Cluster))
					xyPos = A_1.m_xyIndex + A_1.m_scaleInfo.m_xSign * ((A_1.m_scaleInfo.m_xyDist + 1) / 2);
				else
					xyPos = A_1.m_xyIndex + A_1.m_scaleInfo.m_xSign *
						((A_1.m_scaleInfo.m_xyDist - A_1.m_xyWidth + barWidth + 1) / 2 + barWidth * A_1.m_nSide);
				// Thin segments and all non-candlestick segments use a third of the width and
				// depth. The z offset centres them in the slot.
				if (bThin || A_1.m_attributesThis.gallery != Gallery.Candlestick) {
					barWidth /= 3;
					zWidth /= 3;
					z += zWidth;
				}
				bool bHighLowClose4 = A_1.m_attributesThis.gallery == Gallery.HighLowClose && m_bHighLowClose4Series;
				if (!bHighLowClose4 || reqdSeries != 2) {
					if (bHighLowClose4)
						series1 = series2;
					// switch on series type
					switch ((OpenHighLowClose)reqdSeries) {
						// Each case clamps to the outer pair or the inner pair of the group.
						// Segments still stack in order if the data is out of order.
						case OpenHighLowClose.Low:
							A_1.m_dValue = Math.Max(
								dataArrayHL[series3, A_1.m_currentPoint],
								dataArrayHL[series0, A_1.m_currentPoint]);
							break;
						case OpenHighLowClose.Open:
							A_1.m_dValue = Math.Max(
								dataArrayHL[series1, A_1.m_currentPoint],
								dataArrayHL[series2, A_1.m_currentPoint]);
							break;
						case OpenHighLowClose.Close:
							A_1.m_dValue = Math.Min(
								dataArrayHL[series2, A_1.m_currentPoint],
								dataArrayHL[series1, A_1.m_currentPoint]);
							break;
						case OpenHighLowClose.High:
							A_1.m_dValue = Math.Min(
								dataArrayHL[series3, A_1.m_currentPoint],
								dataArrayHL[series0, A_1.m_currentPoint]);
							break;
						default:
							A_2 = 1;
							A_3 = 0;
							return;
					}
					bool bTruncated;
					// The value is clamped to the visible axis range. bTruncated stops ticks from
					// being drawn at a clipped end.
					if (A_1.m_dValue > A_1.m_maxY) {
						A_1.m_dValue = A_1.m_maxY;
						bTruncated = true;
					}
					else if (A_1.m_dValue < A_1.m_minY) {
						A_1.m_dValue = A_1.m_minY;
						bTruncated = true;
					}
					else {
						bTruncated = false;
					}
					// calc y pos
					int yPos = A_1.m_axisY.ValueToPixel(A_1.m_scaleInfo, A_1.m_dValue);
					// Each segment runs from the previous slot's y to this y. The group's first
					// series only records its y, because there is nothing below it yet.
					if (A_1.m_bPaint && A_1.m_currentSeries != m_nCurrentSeries) {
						int topPos = xyPos 
							- A_1.m_scaleInfo.m_xSign * barWidth / 2;
						int tickWidth = Math.Max(barWidth, (int)A_1.m_attributesThis.markerSize);
						// The open tick is drawn on the side away from the close tick, as set by
						// m_bHighLow.
						if (!m_bPrevTruncated && !bThin && A_1.m_attributesThis.gallery == Gallery.OpenHighLowClose) {
							int tickY = bBackwards ? m_nPrevYpos : yPos;
							Bar.DrawBar(A_1, m_bHighLow ? topPos - tickWidth : topPos + barWidth, tickY, tickWidth, tickY,
								A_1.m_p3DMarker.z + z, zWidth, 
								Face.Top | Face.Bottom);
						}
						if (!bThin || m_nPrevYpos != yPos || A_1.IsFlag(AttributesFlags.Show3D))
							Bar.DrawBar(A_1, topPos, yPos, barWidth, m_nPrevYpos,
								A_1.m_p3DMarker.z + z, zWidth, 
								Face.All);
						if (!bTruncated && !bThin && A_1.m_attributesThis.gallery != Gallery.Candlestick) {
							// Without borders, the tick is extended by one pixel so it stays
							// visible.
							int tickBottom = bBackwards ? (A_1.m_bBorders ? yPos : yPos + 1) : m_nPrevYpos;
							int tickTop = bBackwards ? yPos : (A_1.m_bBorders ? m_nPrevYpos : m_nPrevYpos - 1);
							Bar.DrawBar(A_1, m_bHighLow ? topPos + barWidth : topPos - tickWidth, tickTop, tickWidth, tickBottom,
								A_1.m_p3DMarker.z + z, zWidth,
								Face.Top | Face.Bottom);
						}
					}
				   // prepare for next time
					m_nPrevYpos = yPos;
					m_bPrevTruncated = bTruncated;
				}
			}
			// continue series
			int newThisSeries = A_1.m_currentSeries;
			// When a cluster reaches its last series, painting jumps back to the group's first
			// series for the next point. Otherwise the point position is restored and advances
			// normally.
			if (A_1.IsFlag(AttributesFlags.Cluster) && newThisSeries == m_nLastSeries) {
				if (A_1.m_currentPoint != A_1.m_lastPoint) {
					A_1.m_currentSeries = 
						m_nCurrentSeries;	// restart first cluster
					A_1.m_nThisCluster = A_1.GetReqSeries(newThisSeries);
				}
				A_2 = 0;
				A_3 = 1;
				return;
			}
			// restore for points not aligned with clusters...
			A_1.m_xyIndex = xyPos;
			A_1.GetPointPos();
			A_1.m_p3DMarker.z += z;
			A_2 = 1;
			A_3 = 0;
		}
		#endregion
		#region miscellaneous
		/// <summary>
		/// Returns 4 for OHLC, Candlestick and four-series HighLowClose. Plain HighLowClose returns
		/// 3.
		/// </summary>
		int GetNumSeriesInternal(int A_0) {
			if (A_0 != (int)Gallery.HighLowClose || m_bHighLowClose4Series)
				return 4;
			else
				return 3;
		}
		public override string ToString() {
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
	sealed internal class RandomGalleryDesign2 : IGalleryDesign {
		private Gallery m_gallery;
		private double m_maxY;
		private double m_minY;
		private bool m_HiLowClose4Series;
		public RandomGalleryDesign2(int gallery, bool HighLowClose4Series) {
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
					// In three-series HighLowClose there is no open, and -1 makes the open value
					// be skipped.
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
			// With a range of 0 to 100, low falls in [0, 25) and high in [75, 100). Open lies in
			// the lower half between them and close in the upper half, and the two are swapped
			// half the time. For example, lo 10 and hi 90 give open in [10, 50).
			yLo = m_minY + (m_maxY - m_minY) * random.NextDouble() / 4.0;
			yHi = m_minY + (m_maxY - m_minY) * (0.75+random.NextDouble() / 4.0);
			yOpen = yLo + random.NextDouble() * (yHi - yLo) / 2.0;
			yClose  = yHi - random.NextDouble()* (yHi - yLo) / 2.0;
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
