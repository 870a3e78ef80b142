/*
 * Paints a chart's series either as one combined plot or as a grid of small panes with one series
 * per pane, and keeps the per-point and per-series state that painting uses. PaintSeriesLabels
 * drives the grid. CalculateGridColumns picks a column count, and LayoutPane then sets m_rcChart
 * and the 3D depth for each cell. Suspend3DEngine and Restore3DEngine wrap every PaintGallery
 * call. ComputeMarkerValue stacks Y values into the running totals m_dAcumMax and m_dAcumMin,
 * which ResetAccumulators and ApplyPaneLayout zero. The series-attribute methods replace
 * m_attributesThis and the axes, so they must run before a series' values are computed.
 */
using System;
using System.Text;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
internal sealed partial class SeriesPainter : PaintMarkBase {
        /// <summary>
        /// Sets the marker's base (m_iniValue) and top (m_dValue) for the current point. The base
        /// is the YFrom value when the gallery uses initial values; otherwise it is the running
        /// positive or negative total, chosen by the sign of Y. For example, with m_dAcumMax at 10
        /// and a stacked value of 5, m_iniValue becomes 10 and m_dValue becomes 15.
        /// </summary>
        private void ComputeMarkerValue() {
            double yFrom = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
            if (m_scaleInfo.m_data.YFrom.HasData && (m_dwTypeProp & GalleryProp.UseIniValues) != 0) {
                m_iniValue = m_scaleInfo.m_data.YFrom[m_currentSeries, m_currentPoint];
            }
            else if (yFrom >= 0d) {
                m_iniValue = m_dAcumMax;
                // When nothing has been stacked yet, the base starts at the zero line m_fZero
                // instead of 0.
                if (m_dAcumMax == 0d) {
                    m_iniValue += m_fZero;
                }
            }
            else {
                m_iniValue = m_dAcumMin;
                // m_iniValue is 0 here, so this also gives m_fZero.
                if (m_dAcumMin == 0d) {
                    m_iniValue = m_fZero - m_iniValue;
                }
            }

            // Only the base is clamped to the visible Y range; the stacked m_dValue computed below
            // is not.
            if (m_iniValue > m_maxY) {
                m_iniValue = m_maxY;
            }
            else if (m_iniValue < m_minY) {
                m_iniValue = m_minY;
            }

            if ((m_flags & PaintMarkFlags.UseXData) != 0) {
                m_dXValue = m_scaleInfo.m_data.X[m_currentSeries, m_currentPoint];
            }

            // Without accumulation, m_dValue is the raw Y value, and m_dMarkerValue and the totals
            // are left untouched.
            if (m_nAccumulate == 0) {
                m_dValue = yFrom;
                return;
            }

            m_dMarkerValue = DataValues.ZeroIfHidden(yFrom);
            // Percentage galleries stack absolute values, so every point lands in the positive
            // total.
            if ((m_dwTypeProp & GalleryProp.Percentage) != 0) {
                m_dMarkerValue = Math.Abs(m_dMarkerValue);
            }

            // The value becomes a fraction of the total, so 25 out of 200 gives 0.125; a zero
            // total leaves the value unchanged.
            if ((m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0 && m_dTotalValue != 0d) {
                m_dMarkerValue /= m_dTotalValue;
            }

            // Negative values stack downward into m_dAcumMin and all others upward into
            // m_dAcumMax; m_dValue is the new running total.
            if (m_dMarkerValue < 0d) {
                m_dAcumMin += m_dMarkerValue;
                m_dValue = m_dAcumMin;
            }
            else {
                m_dAcumMax += m_dMarkerValue;
                m_dValue = m_dAcumMax;
            }
        }

        /// <summary>
        /// Sets UseXData only when the gallery is XY and X data exist. If the gallery is marked
        /// No3D while Show3D is on, the current engine is saved and swapped for Engine3D.a(), and
        /// Show3D is cleared. savedEngine3D stays null otherwise, which tells Restore3DEngine there
        /// is nothing to undo.
        /// </summary>
        private void Suspend3DEngine() {
            savedEngine3D = null;
            if (m_scaleInfo.m_data.X.HasData && (m_dwTypeProp & GalleryProp.XY) != 0) {
                m_flags |= PaintMarkFlags.UseXData;
            }
            else {
                m_flags &= ~PaintMarkFlags.UseXData;
            }

            if ((m_dwTypeProp & GalleryProp.No3D) != 0 && IsFlag(AttributesFlags.Show3D)) {
                savedEngine3D = m_engine3D;
                m_engine3D = Engine3D.CreateDefault();
                m_attributesThis.flags &= ~AttributesFlags.Show3D;
            }
        }

        /// <summary>
        /// Show3D is turned back on because Suspend3DEngine saved an engine only when that flag was
        /// set.
        /// </summary>
        private void Restore3DEngine() {
            if (savedEngine3D != null) {
                m_attributesThis.flags |= AttributesFlags.Show3D;
                m_engine3D = savedEngine3D;
            }
        }

        /// <summary>
        /// Grid mode applies when more than one series is visible and the gallery is OneSeries or
        /// the gallery is multi. In grid mode, each series that is not hidden gets its own cell, is
        /// painted there, and gets its name centred in the strip of height dy above the plot.
        /// Otherwise the whole chart area is painted once at full size.
        /// </summary>
        public void PaintSeriesLabels() {
            if (m_scaleInfo.m_visibleSeriesCount == 0) {
                return;
            }
            ILabelCollection sLabelArray = null;
            // Series names are read only when chart.HasMultiFlags() holds; if it doesn't, no captions are
            // drawn.
            if (chart.HasMultiFlags()) {
                sLabelArray = chart.Series;
            }
            Color dwColor;
            if (IsStyle(ChartStyles.Monochrome)) {
                dwColor = Color.Black;
            }
            else {
                dwColor = ResolveElementColor(ElementColor.BarColor, Color.Empty);
            }
            DrawText dt = new DrawText(dwColor, System.Drawing.StringAlignment.Center, System.Drawing.StringAlignment.Center);
            if (m_scaleInfo.m_visibleSeriesCount > 1 &&
                ((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsMulti(MultiFlag.Gallery))) {
                int columns = CalculateGridColumns();
                int position = 0;
                // The loop steps by GetReqSeries, and position advances only for series that are
                // shown, so hidden series leave no empty cells.
                for (m_currentSeries = m_scaleInfo.m_firstSeries; m_currentSeries <= m_scaleInfo.m_lastSeries; m_currentSeries += m_attributesThis.GetReqSeries()) {
                    // Limits the painting range to this single series.
                    m_lastSeries = m_firstSeries = m_currentSeries;
                    SelectSeries(m_currentSeries);
                    if (IsFlag(AttributesFlags.HideSeries)) {
                        continue;
                    }
                    int dy = LayoutPane(columns, position, m_attributesThis.volume);
                    Suspend3DEngine();
                    int side; int cluster;
                    PaintGallery(out side, out cluster);
                    Restore3DEngine();
                    if (sLabelArray != null && sLabelArray.Count != 0) {
                        String sText = sLabelArray[m_currentSeries];
                        Rectangle rc = new Rectangle(m_rcChart.X, m_rcChart.Y - dy, m_rcChart.Width, dy);
                        dt.DrawString(graphics, m_labelFont, sText, ref rc);
                    }
                    position++;
                }
            }
            else {
                m_firstSeries = m_currentSeries = m_scaleInfo.m_firstSeries;
                m_lastSeries = m_scaleInfo.m_lastSeries;
                LayoutPane(1, -1, 100);
                SelectSeries(m_currentSeries);
                Suspend3DEngine();
                int side; int cluster;
                PaintGallery(out side, out cluster);
                Restore3DEngine();
            }
            // Clears any selection object that painting set, so nothing drawn later carries it.
            graphics.CurrentObject = null;
            dt.Dispose();
        }

        /// <summary>
        /// Chooses a column count so the cells roughly follow the chart's aspect ratio, then
        /// removes columns while the rows still hold every series. For example, 5 series in a
        /// 400×200 area give a ratio of 2 and ceil(sqrt(10)) = 4 columns, which needs 2 rows. Since
        /// 2×3 ≥ 5, the count drops to 3; since 2×2 &lt; 5, it stops at 3 columns.
        /// </summary>
        private int CalculateGridColumns() {
            double rectChartRatio = m_scaleInfo.m_rcChart.Width / (double) m_scaleInfo.m_rcChart.Height;
            int numSeriesTotal = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
            int width = (int)Math.Ceiling(Math.Sqrt(numSeriesTotal * rectChartRatio));
            int height = (numSeriesTotal + width - 1) / width;

            while (height * (width - 1) >= numSeriesTotal) {
                width--;
            }
            return width;
        }

        /// <summary>
        /// A negative position uses the whole control and chart rectangles. Otherwise the cell at
        /// (position % columns, position / columns) is cut from m_scaleInfo.m_rcChart and inset by
        /// sizePercent. The method then sets the 3D depth and refreshes m_minY and m_maxY from the
        /// Y axis. It returns the vertical inset, which the caller uses as the caption height.
        /// </summary>
        private int LayoutPane(int columns, int position, int sizePercent) {
            int nOffsetY = 0;
            RECT rBounds = new RECT();
            int nReqSeries = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
            if (position < 0) {
                rBounds = m_scaleInfo.m_rcControl;
                m_rcChart = (Rectangle) m_scaleInfo.m_rcChart;
            }
            else {
                int nNumH = (nReqSeries + columns - 1) / columns;
                // A position past the grid is placed in the last cell instead of outside the
                // chart.
                if (position >= columns * nNumH) {
                    position = columns * nNumH - 1;
                }
                int nWidth = m_scaleInfo.m_rcChart.Width;
                int nHeight = m_scaleInfo.m_rcChart.Height;
                int nColumn = position % columns;
                int nRow = position / columns;
                int nOffsetX = ChartUtils.MulDiv(nWidth, 100 - sizePercent, 200 * columns);
                nOffsetY = ChartUtils.MulDiv(nHeight, 100 - sizePercent, 200 * nNumH);
                rBounds = new RECT(
                    m_scaleInfo.m_rcChart.left + ChartUtils.MulDiv(nWidth, nColumn, columns),
                    m_scaleInfo.m_rcChart.top + ChartUtils.MulDiv(nHeight, nRow, nNumH),
                    m_scaleInfo.m_rcChart.left + ChartUtils.MulDiv(nWidth, nColumn + 1, columns),
                    m_scaleInfo.m_rcChart.top + ChartUtils.MulDiv(nHeight, nRow + 1, nNumH)
                    );
                m_rcChart = (Rectangle) rBounds;
                m_rcChart.Inflate(-nOffsetX, -nOffsetY);
            }
            // m_zDesp is reset on every call, so flat charts and rotated views get no depth
            // offset.
            m_scaleInfo.m_zDesp = 0;
            if (IsFlag(AttributesFlags.Show3D)) {
                m_scaleInfo.m_zMax = ChartUtils.MulDiv(m_rcChart.Width, m_nDepthVal, 100);
                if (!m_engine3D.Rotated) {
                    // With an unrotated view, part of the depth is moved into the m_zDesp offset.
                    m_scaleInfo.m_zMax = (int) (m_scaleInfo.m_zMax / 1.35355);
                    m_scaleInfo.m_zDesp = (int) (m_scaleInfo.m_zMax * 0.35355);
                }
                RECT rSource = new RECT(m_rcChart.Left, m_rcChart.Top, m_rcChart.Right, m_rcChart.Bottom);
                m_engine3D.SelectView(ref rBounds, ref rSource, 0, m_scaleInfo.m_zMax);
            }
            else {
                m_scaleInfo.m_zMax = 0;
            }
            m_axisY.GetValueBounds(out m_minY, out m_maxY, true);
            return nOffsetY;
        }

        /// <summary>
        /// Prepares the shared StringBuilder and the number format, for example "f2" for 2
        /// decimals. It then measures a sample 100% label with no point, so no category text is
        /// included. When the legend is hidden, szSize's width is added to leave room for category
        /// text.
        /// </summary>
        public override void InitPercentageLabel(out PercLabelInfo info) {
            info = new PercLabelInfo();
            info.m_sb = new StringBuilder(128);
            info.m_sFormat = "f" + m_axisY.GetValueFormat().Decimals;
            info.m_pLabel = m_axisX.GetActiveLabels();
            info.m_nLabelCount = info.m_pLabel.Count;
            InitPointLabels(true);
            if (m_attributesThis.pointLabels.visible) {
                info.m_szSizeLabel = graphics.MeasureString(FormatPercentageLabel(info, 1.0, -1), m_labelFont).ToSize();
                if (!IsLegendVisible()) {
                    Size szSize = System.Drawing.Size.Empty;
                    if (info.m_nLabelCount != 0) {
                        bool hasPercentage;
                        szSize = info.m_pLabel.GetTextExtent(graphics, m_labelFont, false, out hasPercentage);
                    }
                    else if (m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared) {
                        szSize = m_axisX.MeasureLabelArea(graphics, m_labelFont, true);
                    }
                    info.m_szSizeLabel.Width += szSize.Width;
                }
            }
        }

        /// <summary>
        /// A custom point-label format takes precedence and is built from m_currentSeries and
        /// m_currentPoint, not from value. Otherwise the category text (point label or shared X
        /// value) is prefixed when point ≥ 0 and the legend is hidden. For example, "Q1: 12.50%"
        /// comes from 0.125 with "f2".
        /// </summary>
        private string FormatPercentageLabel(PercLabelInfo info, double value, int point) {
            if (m_attributesThis.pointLabels.format != null) {
                return chart.GetInfoString(this.m_attributesThis.pointLabels.format, HitType.PointLabel, m_currentSeries, m_currentPoint, GetInfoStringFlag.None);
            }
            StringBuilder sbLabel = info.m_sb;
            // The builder in info is reused, so it is cleared on every call.
            sbLabel.Length = 0;
            if (point >= 0 && !IsLegendVisible()) {
                if (info.m_nLabelCount != 0) {
                    sbLabel.Append(info.m_pLabel[point]);
                }
                else if (m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared) {
                    sbLabel.Append(m_axisX.GetValueFormat().FormatNumber(m_scaleInfo.m_data.X[0, point]));
                }
            }
            if (m_attributesThis.pointLabels.visible) {
                if (sbLabel.Length != 0) {
                    sbLabel.Append(": ");
                }
                value *= 100.0;
                sbLabel.Append(value.ToString(info.m_sFormat, m_culture));
                sbLabel.Append("%");
            }
            return sbLabel.ToString();
        }

        public override String GetPercentageLabel(PercLabelInfo info, double value) {
            return FormatPercentageLabel(info, value, m_currentPoint);
        }

        /// <summary>
        /// Only per-series accumulation resets the totals; otherwise stacks carry on from one
        /// series to the next.
        /// </summary>
        private void ResetAccumulators() {
            if ((m_nAccumulate & ACCUMFLAG.PerSeries) != 0) {
                m_dAcumMax = m_dAcumMin = 0;
                m_dTotalSeries = m_scaleInfo.m_data.GetSeriesTotal(m_currentSeries, out m_dTotalSeriesP, out m_dTotalSeriesN);
            }
        }

        /// <summary>
        /// Adopts the cloned attributes only when ApplyAttributesAt reports that per-series
        /// settings were applied, then resets the accumulators.
        /// </summary>
        private void PrepareSeriesAttributes(int series) {
            if (chart.HasMultiFlags()) {
                activeAttributes = attributes.Clone();
                if (chart.Series.ApplyAttributesAt(series, activeAttributes)) {
                    m_attributesThis = activeAttributes;
                    ApplyGalleryProp(m_attributesThis.typeProp);
                }
            }
            ResetAccumulators();
        }

        /// <summary>
        /// Builds the drawing attributes for one series. The palette index comes from the series'
        /// position unless EachBar is set. The marker size is converted to physical units, and
        /// stacking is cleared for galleries that are not stacked. The axes and merged multi mask
        /// are set last from the result.
        /// </summary>
        private void SelectSeriesAttributes(int series) {
            // Saved before activeAttributes is replaced, so the merged mask also keeps the
            // previous flags.
            MultiFlag multiBack = activeAttributes.multiMask;
            bool bOrgAsPalette = !IsFlag(AttributesFlags.EachBar);

            if (chart.HasMultiFlags()) {
                activeAttributes = attributes.Clone();
                if (bOrgAsPalette) {
                    SeriesAttributesCollection seriesList = chart.Series;
                    int pos = series;
                    if (seriesList.Count > 0) {
                        // When the collection has entries, the palette follows the series'
                        // OriginalPosition rather than its index.
                        pos = chart.GetSeriesAttributes(series).OriginalPosition;
                    }
                    ApplyIndexedStyle(activeAttributes, pos);
                }
                chart.Series.ApplyAttributesAt(series, activeAttributes);
                activeAttributes.markerSize = (short) m_scaleInfo.LogicalToPhysical(activeAttributes.markerSize);
                if ((activeAttributes.typeProp & GalleryProp.Stacked) == 0) {
                    activeAttributes.stacked = Stacked.No;
                }
            }
            else {
                // Without highlighting, the current activeAttributes is changed in place instead
                // of cloned.
                if ((m_flags & PaintMarkFlags.HighlightSeries) != 0) {
                    activeAttributes = attributes.Clone();
                }
                if (bOrgAsPalette) {
                    ApplyIndexedStyle(activeAttributes, series);
                }
            }
            ApplyMonochromeStyle(activeAttributes);
            m_attributesThis = activeAttributes;
            m_attributesThis.seriesIndex = series;
            if ((m_flags & PaintMarkFlags.HighlightSeries) != 0) {
                DimOrHighlight(series, -2, false);
            }
            ApplyGalleryProp(m_attributesThis.typeProp);
            m_axisX = m_attributesThis.axisX;
            m_axisY = m_attributesThis.axisY;
            accumulatedMultiMask = multiBack | activeAttributes.multiMask;
            this.m_currentSeriesAttributes = series;
        }

        /// <summary>
        /// Stores the side and cluster counters of the previous pane. When the Y axis belongs to a
        /// different pane, the method resets the stacking totals and loads that pane's depth and
        /// side-by-side counts (at least 1). It also loads the pane's counters, offsets the pixel
        /// range along ySign, and clips to the pane. It does nothing when paneData is null.
        /// </summary>
        private void ApplyPaneLayout(int previousPane) {
            if (paneData != null) {
                paneData[previousPane].side = m_nSide;
                paneData[previousPane].cluster = m_nCluster;
                int iPaneIndex = m_axisY.GetPane().Index;
                if (iPaneIndex != previousPane) {
                    m_dAcumMax = m_dAcumMin = 0;
                    m_nDepth = Math.Max(m_scaleInfo.m_paneInfo[iPaneIndex].depth, 1);
                    m_nSideBySide = Math.Max(m_scaleInfo.m_paneInfo[iPaneIndex].sideBySide, 1);
                    m_nSide = paneData[iPaneIndex].side;
                    m_nCluster = paneData[iPaneIndex].cluster;
                    m_minYPix = m_scaleInfo.m_minYPix + m_scaleInfo.m_ySign * panes[iPaneIndex].OffsetFromMin;
                    m_maxYPix = m_scaleInfo.m_maxYPix - m_scaleInfo.m_ySign * panes[iPaneIndex].OffsetFromMax;
                    m_rcThisPane = m_scaleInfo.m_paneInfo[iPaneIndex].bounds;
                    SetClipRegion(m_rcThisPane);
                }
            }
        }

        /// <summary>
        /// This overload selects no object.
        /// </summary>
        public override void SelectSeriesPointUIObject(int series, int point) {
        }

        public override void SelectSeriesPointUIObject(int series, int point, bool inBetween) {
            SeriesPointIndex hl = new SeriesPointIndex(series, point);
            hl.inBetween = inBetween;
            graphics.CurrentObject = hl;
        }

        /// <summary>
        /// CurrentObject is left unchanged when no series object is found.
        /// </summary>
        public override void SelectSeriesUIObject(int series) {
            Object hlObject = null;
            if (chart.HasMultiFlags()) {
                hlObject = chart.Series.ItemAt(series);
            }
            if (hlObject == null) {
                return;
            }
            graphics.CurrentObject = hlObject;
        }

        public override void SelectPointUIObject(int point) {
            Object hlObject = null;
            // The point index is mapped through GetPointIndex before the lookup.
            point = m_scaleInfo.m_data.GetPointIndex(point);
            if (chart.ShouldSerializePoint()) {
                hlObject = chart.Points.Find(-1, point);
            }
            if (hlObject == null) {
                return;
            }
            graphics.CurrentObject = hlObject;
        }
    }
}
