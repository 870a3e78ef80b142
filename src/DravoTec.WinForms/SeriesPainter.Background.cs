/*
 * Paints the chart's plot furniture: the back walls and the floor, the depth-axis series labels,
 * the loop marker for live data, a version and serial watermark, and pattern and gradient fill
 * brushes. Geometry comes from the shared m_scaleInfo. Points are projected through m_engine3D,
 * and painting goes to the shared graphics target. DrawScrollMarkers and HitTest also write marker
 * state (m_currentPoint, m_currentSeries, m_penBorder, m_brushFill) that other mark-painting
 * methods read. HitTest finds the element under the pointer by painting in black onto a one-pixel
 * detect bitmap, then reading that pixel back through ResetDetect and DetectCheck.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Drawing.Design;
using System.Security.Cryptography;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using System.Diagnostics.CodeAnalysis;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
    internal sealed partial class SeriesPainter : DravoTec.WinForms.Internal.PaintMarkBase
    {
        #region Methods

        #region Public

        /// <summary>
        /// Draws one back-wall quad per pane at depth m_zWall, spanning left to right. In 3D views
        /// with a floor, it then draws a floor quad along the chart bottom from depth 0 to m_zMax.
        /// Both shapes use the same brush.
        /// </summary>
        private void DrawWallPlanes(Brush brush, int left, int right)
        {
            Point3D[] wall;
            Point3D[] floor;
            Pen pen;
            Rectangle rectangle;
            IEnumerator enumerator;
            wall = new Point3D[4];
            floor = new Point3D[4];
            // Every wall corner shares one depth, so the wall is a flat plane. Its y values are
            // filled in per pane inside the loop below.
            wall[0].z = wall[1].z = wall[2].z = wall[3].z = m_scaleInfo.m_zWall;
            floor[0].y = floor[1].y = floor[2].y = floor[3].y = m_rcChart.Bottom;
            // The floor's front edge sits at z 0 and its back edge at m_zMax. With x set below,
            // the corners run front-left, front-right, back-right, back-left.
            floor[0].z = floor[1].z = 0;
            floor[2].z = floor[3].z = m_scaleInfo.m_zMax;
            floor[0].x = floor[3].x = wall[0].x = wall[3].x = left;
            floor[1].x = floor[2].x = wall[1].x = wall[2].x = right;
            pen = new Pen(brush);
            try
            {
                // Horizontal charts pass null instead of the pane list. Which rectangles the
                // enumerator then yields is decided by PaneRectangleEnumerator.
                enumerator = new PaneRectangleEnumerator(m_scaleInfo.m_bHorizontal ? null : panes, m_scaleInfo).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        rectangle = (Rectangle)enumerator.Current;
                        // The wall is inset one pixel at the pane's top and bottom. For a pane
                        // from y 100 to 200, the wall covers 101 to 199.
                        wall[0].y = wall[1].y = rectangle.Top + 1;
                        wall[2].y = wall[3].y = rectangle.Bottom - 1;
                        m_engine3D.Polygon3D(graphics, wall, 4, brush, pen);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                pen.Dispose();
            }
            // The floor is drawn after all the walls and without an outline pen.
            if (IsFlag(AttributesFlags.Show3D) && m_scaleInfo.HasFloor)
            {
                m_engine3D.Plane(graphics, floor, 4, brush, null);
            }
        }

        public override int GetReqSeries(int series)
        {
            return chart.GetSeriesAttributes(series).RequiredSeries;
        }

        /// <summary>
        /// Draws text word-wrapped and centred in the whole control area, coloured from the
        /// plot-area element colour or the point-label text colour.
        /// </summary>
        public void DrawCenteredText(Font font, string text)
        {
            Rectangle rectangle;
            DrawText drawText;
            rectangle = (Rectangle)m_scaleInfo.m_rcControl;
            // A negative horizontal and a positive vertical amount narrow the box and make it
            // taller. For example, 400x300 becomes 380x320, moved 10 pixels left and up.
            rectangle.Inflate(-10, 10);
            drawText = new DrawText(ResolveElementColor(ElementColor.m_ecPlotArea, m_attributesThis.pointLabels.textColor), StringAlignment.Center, StringAlignment.Center, DrawTextStyles.WordBreak);
            drawText.DrawString(graphics, font, text, ref rectangle);
            // DrawText holds resources, so it is disposed right after its single use.
            drawText.Dispose();
        }

        public override Color PrimaryElementColor()
        {
            // Monochrome charts always get white. Otherwise the colour comes from the view's axis
            // element colour.
            return !IsStyle(ChartStyles.Monochrome)
                ? chartView.GetElementColor(ElementColor.m_ecAxis)
                : Color.White;
        }

        public override Color SecondaryElementColor()
        {
            return !IsStyle(ChartStyles.Monochrome)
                ? chartView.GetElementColor(ElementColor.m_ecGridMajor)
                : Color.White;
        }

        /// <summary>
        /// Paints the control background, then has the 3D engine erase with BackColor. The erase
        /// runs even when BackColor is transparent and no painting happened.
        /// </summary>
        public void PaintBar(PaintBar paintBar, IAdornment adornment, bool paintBackground, Point offset)
        {
            Rectangle rectangle;
            Color color;
            // The strip painting below applies only when a background is wanted, the chart is not
            // OnlyChart, the gallery has axes, the chart rectangle is not empty and no adornment
            // is given.
            bool paintStrips = paintBackground
                && !IsStyle(ChartStyles.OnlyChart)
                && (m_dwTypeProp & GalleryProp.Axis) != 0
                && !m_scaleInfo.m_rcChart.IsEmpty()
                && adornment == null;
            color = BackColor;
            if (color != Color.Transparent)
            {
                rectangle = (Rectangle)m_scaleInfo.m_rcControl;
                Color insideColor = InsideColor;
                // In 2D with an opaque inside colour that differs from BackColor, only the four
                // strips around the plot rectangle are filled. This leaves the plot area for the
                // inside colour. In every other case the whole control rectangle goes to
                // PaintBackground.
                if (paintStrips && !IsFlag(AttributesFlags.Show3D) && insideColor.A == 255 && color != insideColor)
                {
                    Brush brush = new SolidBrush(color);
                    // The top strip runs from the control top down to the chart top plus one
                    // pixel. For a control top of 0 and a chart top of 30, the height is 31, so it
                    // overlaps the chart's first row.
                    rectangle.Height = m_scaleInfo.m_rcChart.top - m_scaleInfo.m_rcControl.top + 1;
                    graphics.FillRectangle(brush, rectangle);
                    rectangle.Y = m_scaleInfo.m_rcChart.bottom;
                    rectangle.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcChart.bottom;
                    graphics.FillRectangle(brush, rectangle);
                    rectangle.Y = m_scaleInfo.m_rcControl.top;
                    rectangle.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcControl.top;
                    // The right strip spans the full control height, from the chart's right edge
                    // to the control's right edge.
                    rectangle.X = m_scaleInfo.m_rcChart.right;
                    rectangle.Width = m_scaleInfo.m_rcControl.right - m_scaleInfo.m_rcChart.right;
                    graphics.FillRectangle(brush, rectangle);
                    rectangle.X = m_scaleInfo.m_rcControl.left;
                    // The left strip also takes one extra pixel, like the top strip, so it meets
                    // the chart's left edge.
                    rectangle.Width = m_scaleInfo.m_rcChart.left - m_scaleInfo.m_rcControl.left + 1;
                    graphics.FillRectangle(brush, rectangle);
                    brush.Dispose();
                }
                else
                {
                    PaintInfo paintInfo = default(PaintInfo);
                    paintInfo.gx = graphics;
                    paintInfo.adornmentInfo.ptOffset = offset;
                    paintInfo.adornmentInfo.host = chart;
                    paintInfo.paintBar = paintBar;
                    ChartUtils.PaintBackground(ref paintInfo, ref rectangle, adornment, color);
                }
            }
            m_engine3D.EraseBkgnd(graphics, BackColor);
        }

        #endregion

        #region Protected

        private bool IsLegendVisible()
        {
            if (chart.ShouldSerializeLegendBox() && chart.LegendBox.Visible)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the series collection as depth-axis labels, or null whenever they should not be
        /// shown. Null is returned when the chart is not clustered, has one depth slot or fewer,
        /// has HideZLabels set, or shows a legend box. It is also null when HasMultiFlags is false
        /// or the collection is empty.
        /// </summary>
        internal ILabelCollection GetZLabels()
        {
            ILabelCollection labelCollection = null;
            if (!IsFlag(AttributesFlags.Cluster) || m_scaleInfo.m_nDepth <= 1 || IsStyle(ChartStyles.HideZLabels) || this.IsLegendVisible())
            {
                return null;
            }
            if (chart.HasMultiFlags())
            {
                labelCollection = chart.Series;
            }
            if (labelCollection == null || labelCollection.Count == 0)
            {
                return null;
            }
            return labelCollection;
        }

        /// <summary>
        /// Writes each visible series' label at the left or right wall edge, at the bottom of the
        /// chart, at the depth of that series' slot.
        /// </summary>
        private void DrawZLabels()
        {
            ILabelCollection iLabelCollection = GetZLabels();
            if (iLabelCollection == null)
            {
                return;
            }
            Point3D point3D;
            int wallWidth;
            int slot;
            StringFormat stringFormat;
            Font font;
            Brush brush;
            int i;
            int seriesCount;
            Point point;
            wallWidth = m_scaleInfo.LogicalToPhysical(m_scaleInfo.m_wallWidth);
            // The label sits one wall width beyond the chart edge. It goes to the right side when
            // m_x3DSig is negative and to the left side otherwise.
            point3D.x = m_scaleInfo.m_x3DSig < 0 ? m_scaleInfo.m_rcChart.right + wallWidth : m_scaleInfo.m_rcChart.left - wallWidth;
            point3D.y = m_scaleInfo.m_rcChart.bottom;
            point3D.z = 0;
            bool connectedDepth = (m_dwTypeProp & GalleryProp.ConnectedZAxis) != 0;
            // Depth is split into equal slots, one per depth step. For example, m_zMax 300 and
            // m_nDepth 3 give slots of 100.
            slot = m_scaleInfo.m_zMax / m_scaleInfo.m_nDepth;
            stringFormat = new StringFormat();
            // In rotated views where the depth and x signs match, text is right-aligned so it
            // grows away from the wall.
            stringFormat.Alignment = (m_rotatedView && m_scaleInfo.m_zSig == m_scaleInfo.m_x3DSig) ? StringAlignment.Far : StringAlignment.Near;
            stringFormat.LineAlignment = (connectedDepth && m_engine3D.AngleX == 90) ? StringAlignment.Center : StringAlignment.Near;
            font = m_axisX.Font;
            brush = new SolidBrush(this.ResolveElementColor(ElementColor.m_ecAxisLabel, Color.Empty));
            seriesCount = m_scaleInfo.m_data.Series;
            // The loop counts over every series but skips hidden ones. Depth still uses the raw
            // index i, so a hidden series leaves an empty slot.
            for (i = 0; i < seriesCount; i++)
            {
                if (!chart.GetSeriesAttributes(i).Visible)
                {
                    continue;
                }
                string value = iLabelCollection[i];
                // Connected-depth galleries take the offset from GetZOffset. Otherwise the label
                // sits at the slot centre. With slots of 100, series 1 lands at z 150.
                point3D.z = connectedDepth ? slot * i + ChartUtils.GetZOffset(slot, i, seriesCount) : (slot * i + slot / 2);
                point = m_engine3D.Project(ref point3D);
                graphics.DrawString(value, font, brush, point.X, point.Y, stringFormat);
            }
            brush.Dispose();
            stringFormat.Dispose();
        }

        /// <summary>
        /// In loop real-time mode, when not printing, draws a line through every pane at the point
        /// just before the real-time head. This marks where the newest data was written.
        /// </summary>
        private void DrawScrollMarkers()
        {
            if (!m_scaleInfo.IsPrinting && chart.RealTime.Mode == RealTimeMode.Loop)
            {
                int markerPoint;
                // A head position of 0 means the newest point wrapped to the end. With 50 points,
                // the marker goes at point 49.
                if (m_scaleInfo.m_data.RealTimeHeadPosition == 0)
                {
                    markerPoint = m_scaleInfo.m_pointCount - 1;
                }
                else
                {
                    markerPoint = m_scaleInfo.m_data.RealTimeHeadPosition - 1;
                }
                // Nothing is drawn when the marker point lies outside the visible window. For
                // scroll position 40 and 10 visible marks, only points 40 to 49 are drawn.
                if (markerPoint < m_scaleInfo.m_nScrollPos || markerPoint - m_scaleInfo.m_nScrollPos >= m_scaleInfo.m_nNumMark)
                {
                    return;
                }
                // GetMarkerPos reads the current point and series from these shared fields. They
                // are set here and left set after the call returns.
                m_currentPoint = markerPoint;
                m_currentSeries = 0;
                m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);
                if ((m_scaleInfo.m_dwTypeProp & GalleryProp.Centered) == 0)
                {
                    // In non-centred galleries, the line moves half a point spacing in the x
                    // direction so it falls between points.
                    m_xyIndex += m_scaleInfo.m_xSign * m_scaleInfo.m_xyDist / 2;
                }
                Pen pen;
                pen = CreatePen(chart.RealTime.LoopMarker, ElementColor.m_ecEventsMarker);
                if (m_scaleInfo.m_bHorizontal)
                {
                    DrawPaneHorizontalLines(pen, m_xyIndex, false);
                }
                else
                {
                    DrawPaneVerticalLines(pen, m_xyIndex, false);
                }
                pen.Dispose();
            }
        }

        /// <summary>
        /// Draws the watermark image centred in the chart area. Below it goes a framework and Chart
        /// FX version line, aligned bottom-right in the control area. The serial number is aligned
        /// top-right. Text alpha follows opacity, so 0.5 gives 127.
        /// </summary>
        public static void DrawWatermark(IGraphicsEx graphicsEx, Chart chartControl, float opacity)
        {
            Image image;
            IAmbient iAmbient;
            ScaleInfoBase scaleInfoBase;
            Rectangle rectangle;
            Version version;
            string text;
            string text2;
            DrawText drawText;
            string value;
            // The image is loaded once into a static field and shared by all charts. If the
            // resource is missing, nothing at all is drawn.
            if (watermarkImage == null)
            {
                watermarkImage = (Image)Chart.GetResource("Watermark.png", true);
            }
            image = watermarkImage;
            if (image != null)
            {
                iAmbient = chartControl;
                scaleInfoBase = iAmbient.ScaleInfo;
                rectangle = (Rectangle)scaleInfoBase.m_rcChart;
                ChartUtils.DrawImage(graphicsEx, ref rectangle, image, ChartUtils.ImagePosition.Center, chartControl.PlotAreaColor, opacity);
                version = ChartUtils.GetVersion();
                text = string.Format(iAmbient.Culture, "DravoTec {0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
                version = Environment.Version;
                text2 = string.Format(iAmbient.Culture, "Framework {0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
                rectangle = (Rectangle)scaleInfoBase.m_rcControl;
                drawText = new DrawText(ChartUtils.FromArgb((int)(opacity * 255f), 0, 0, 0), StringAlignment.Far, StringAlignment.Far);
                drawText.DrawString(graphicsEx, ((IAmbientDisplay)iAmbient).AmbientFont, text2 + " - " + text, ref rectangle);
                drawText.Dispose();
                // The string-table entry is used as a format string. The licence serial fills its
                // first placeholder.
                value = iAmbient.GetStringFromTable("Serial");
                value = string.Format(iAmbient.Culture, value, chartControl.License.ComputeSerial());
                drawText = new DrawText(ChartUtils.FromArgb((int)(opacity * 255f), 0, 0, 0), StringAlignment.Far, StringAlignment.Near);
                drawText.DrawString(graphicsEx, ((IAmbientDisplay)iAmbient).AmbientFont, value, ref rectangle);
                drawText.Dispose();
            }
        }

        /// <summary>
        /// Reports a hit when the single detect pixel is no longer pure white, meaning the hit-test
        /// painting reached it. The alpha channel is ignored.
        /// </summary>
        public override bool DetectCheck()
        {
            Color pixel = m_bitmapDetect.GetPixel(0, 0);
            return pixel.R != 255 || pixel.G != 255 || pixel.B != 255;
        }

        /// <summary>
        /// Must run before each hit-test paint so that a stale hit does not carry over.
        /// </summary>
        public override void ResetDetect()
        {
            m_bitmapDetect.SetPixel(0, 0, Color.White);
        }

        /// <summary>
        /// Uses the series image as a texture when one is set. Otherwise it makes a hatch brush
        /// from the pattern value. A negative pattern picks a hatch by series index, so successive
        /// series get different hatches.
        /// </summary>
        private Brush CreateFillBrush(Color foreColor, Color backColor)
        {
            Image image;
            int hatch;
            image = m_attributesThis.image;
            if (image != null)
            {
                return new TextureBrush(image);
            }
            hatch = (int)m_attributesThis.pattern;
            if (hatch < 0)
            {
                hatch = m_currentSeries;
            }
            // HatchStyle values run from 0 to 52, and the modulo keeps the index in that range.
            // For example, series 55 gets hatch 2.
            return new HatchBrush((HatchStyle)(hatch % 53), foreColor, backColor);
        }

        /// <summary>
        /// Builds a linear gradient over the bounds. It runs horizontally for horizontal charts and
        /// vertically otherwise.
        /// </summary>
        private Brush CreateGradientBrush(Color startColor, Color endColor, System.Drawing.Rectangle bounds, bool inflate)
        {
            Point3D point3D;
            Point point;
            int num;
            if (inflate)
            {
                // Inflating by one pixel on each side keeps the gradient's edge colour from
                // showing a seam at the shape border.
                bounds.Inflate(1, 1);
                if (IsFlag(AttributesFlags.Show3D) && !m_rotatedView)
                {
                    point3D.x = 0;
                    point3D.y = 0;
                    // In unrotated 3D, the bounds move to the projected depth of the current
                    // cluster. They are then widened and raised by a fraction of the depth width
                    // so the gradient also covers the shape's top and side faces.
                    point3D.z = this.m_nCluster * this.m_zDist;
                    point = m_engine3D.Project(ref point3D);
                    bounds.Offset(point.X, point.Y);
                    num = (int)(this.m_zWidth * 0.35355);
                    bounds.Width += num;
                    bounds.Y -= num;
                    bounds.Height += num;
                }
            }
            if (endColor.IsEmpty)
            {
                endColor = this.m_attributesThis.alternateColor;
            }
            return new LinearGradientBrush(bounds, startColor, endColor, m_scaleInfo.m_bHorizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical);
        }

        /// <summary>
        /// Finds the chart element under (x, y). It repaints marks in black onto the detect target
        /// and reports the mark whose painting reaches the point. hitType becomes Between when the
        /// point is inside the plot area of an axis gallery and no more specific result is set.
        /// </summary>
        public IUIObject HitTest(int x, int y, out HitType hitType)
        {
            Rectangle rectangle;
            bool result;
            IUIObject gpMarkInstance = null;
            hitType = HitType.Other;
            if (!HasGalleryError())
            {
                return null;
            }
            // The plot rectangle is stretched right and up by the 3D depth shift so it covers the
            // projected back of the chart. For example, 10,20 at 100x80 with a shift of 15 becomes
            // 10,5 at 115x95.
            rectangle = new Rectangle(m_scaleInfo.m_rcChart.left, m_scaleInfo.m_rcChart.top, m_scaleInfo.m_rcChart.Width, m_scaleInfo.m_rcChart.Height);
            rectangle.Width += m_scaleInfo.m_zDesp;
            rectangle.Height += m_scaleInfo.m_zDesp;
            rectangle.Y -= m_scaleInfo.m_zDesp;
            result = rectangle.Contains(x, y);
            this.CreateDetectGraphics(x, y);
            if (result && (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0)
            {
                hitType = HitType.Between;
            }
            if (InitializePaint(true))
            {
                // The border pen is at least 3 pixels wide so thin borders are easy to hit. All
                // fills and pens are black so any painted pixel counts as a hit.
                m_penBorder = ChartUtils.CreatePen(Color.Black, Math.Max(3, (int)attributes.border.width));
                m_brushFill = Brushes.Black;
                m_penMarker = Pens.Black;
                m_penMarkerLeft = Pens.Black;
                if ((m_dwTypeProp & GalleryProp.Axis) != 0)
                {
                    // Axis galleries test individual markers. Other galleries test by series.
                    gpMarkInstance = HitTestMarker(result, x, y);
                }
                else
                {
                    gpMarkInstance = this.HitTestSeries(result, x, y);
                }
                // Only the border pen is created here. The other brushes and pens are shared
                // system objects, so they must not be disposed.
                m_penBorder.Dispose();
            }
            // Resources are released whether or not InitializePaint succeeded.
            this.ReleaseResources();
            return gpMarkInstance;
        }

        #endregion
        #endregion
    }
}
