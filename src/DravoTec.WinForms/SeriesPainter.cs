/*
 * Builds a painter for one chart and runs its paint pass. The full constructor reads scale info
 * and highlight state, and takes the global attributes from Clone. It then adjusts horizontal, 3D,
 * cluster and stacking flags to what the gallery supports, and can fit the 3D viewport. Paint
 * checks whether the chart can be drawn and lets the PrePaint handler take over. Otherwise it
 * paints axes, titles and extensions before the markers or series labels, and the late axis layers
 * and extensions after them. Last, it adds a licence line along the bottom and a watermark when
 * the licence flags ask for one.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using Font = System.Drawing.Font;

namespace DravoTec.WinForms
{
    sealed partial class SeriesPainter : PaintMarkBase
    {
        /// <summary>
        /// Sets only the graphics wrapper, the paint bar and the highlight state; chart, scale info
        /// and attributes keep their default values.
        /// </summary>
        public SeriesPainter(IGraphicsEx gx)
        {
            m_gx = gx;
            m_wPaintBar = Internal.PaintBar.Area;
            m_highlightState = HighlightState.Normal;
        }

        /// <summary>
        /// Chains to the full constructor with detection off and rounding on, so the 3D viewport
        /// gets fitted, then stores the graphics wrapper, which the chained constructor leaves
        /// unset.
        /// </summary>
        public SeriesPainter(Chart chart, IGraphicsEx gx)
            : this(chart, false, true)
        {
            m_gx = gx;
        }

        /// <summary>
        /// isDetecting switches highlighting off and later strips shadow and colour; isRounding
        /// makes the last 3D step call Fit3DViewport.
        /// </summary>
        public SeriesPainter(Chart chart, bool isDetecting, bool isRounding)
        {
            this.chart = chart;
            chartView = chart;
            m_culture = chartView.Culture;
            m_scaleInfo = chartView.ScaleInfo;
            m_engine3D = m_scaleInfo.m_engine3D;
            m_wPaintBar = Internal.PaintBar.Area;
            m_bDetecting  = isDetecting;
            
            if (m_scaleInfo.m_bUseXData)
                m_flags |= PaintMarkFlags.UseXData;

            m_nDepth = m_scaleInfo.m_nDepth;
            m_nSideBySide = m_scaleInfo.m_nSideBySide;
            m_highlightManager = chart.Highlight;
            m_highlightState = HighlightState.Normal;
            if (!isDetecting)
            {
                m_modeHighlight = m_highlightManager.Mode;
                // One SeriesPointInfo is shared by the series, point and marker queries; when
                // series highlighting is possible, the series to highlight is read back from it.
                if ((m_modeHighlight & HighlightModes.On) != 0)
                {
                    var resolver = m_highlightManager.Resolver;
                    seriesPointInfo = new SeriesPointInfo();
                    if (resolver.CanHighlight(HighlightType.Series, seriesPointInfo) != Highlightable.No)
                    {
                        m_flags |= PaintMarkFlags.HighlightSeries;
                        m_highlightedSeries = seriesPointInfo.Series;
                    }
                    if (resolver.CanHighlight(HighlightType.Point, seriesPointInfo) != Highlightable.No)
                        m_flags |= PaintMarkFlags.HighlightPoint;
                    if (resolver.CanHighlight(HighlightType.SeriesPoint, seriesPointInfo) != Highlightable.No)
                        m_flags |= PaintMarkFlags.HighlightMarker;
                }
                else
                    m_modeHighlight = HighlightModes.None;
            }
            else
                m_modeHighlight = HighlightModes.None;

            // validate flags
            m_nValidated++;
            // The counter rises on every construction, and the attribute setup below runs only
            // while it stays at one; once it is higher, the constructor returns here and the
            // attribute fields keep their defaults.
            if (m_nValidated > 1)
                return;
            
            // Later steps change this attributes object, not GlobalAttributes itself. Marker size
            // is converted to physical units, and the unchecked cast to short wraps rather than
            // throws on values above 32767.
            attributes = chartView.GlobalAttributes.Clone();
            activeAttributes = m_attributesThis = attributes;
            m_attributesThis.markerSize =  unchecked((short)m_scaleInfo.LogicalToPhysical(m_attributesThis.markerSize));
            // An empty point-label text colour falls back to the ambient element colour through
            // ResolveElementColor.
            m_attributesThis.pointLabels.textColor = ResolveElementColor(ElementColor.AxisPointLabelsText, attributes.pointLabels.textColor);
            m_nDepthVal = this.chart.View3D.Depth;
            m_rotatedView = this.chart.View3D.Rotated;
            m_dwTypeExVal = this.chart.ExtraStyle;
            multiMask = chartView.GlobalAttributes.multiMask;
            m_dwMultiMask = multiMask;
            ApplyGalleryProp(attributes.typeProp);

            // Panes are used only when the chart serializes them and the gallery has axes;
            // paneData gets one slot per pane.
            panes = chart.ShouldSerializePanes() && (m_dwTypeProp & GalleryProp.Axis) != 0 ? chart.Panes : null;
            if (panes != null)
                paneData = new PaneData[panes.Count];

            // Horizontal and Show3D are cleared when the gallery's properties do not allow them.
            if ((m_dwTypeProp & GalleryProp.Horz) == 0)
                attributes.flags &= ~AttributesFlags.Horizontal;
            if ((m_dwTypeProp & GalleryProp.No3D) != 0)
                attributes.flags &= ~AttributesFlags.Show3D;

            Attributes3D atView = chart.View3D;
            // A rotated view on a gallery that forbids 3D views is replaced by a default enabled
            // view with its own engine, and rotation is turned off.
            if ((m_dwTypeProp & GalleryProp.No3DView) != 0 && m_rotatedView)
            {
                atView = new Attributes3D(null) { Enabled = true };
                m_engine3D = new Engine3D(atView);
                m_rotatedView = false;
            }

            // Clustering is cleared for flat axis galleries or galleries that forbid it. Otherwise
            // a MustCluster gallery forces it on, unless it is a multi-gallery axis chart or any
            // stacking is in use.
            bool isMultiGallery = IsMulti(MultiFlag.Gallery);
            if ((!IsFlag(AttributesFlags.Show3D) && (m_dwTypeProp & GalleryProp.Axis) != 0)
                || (m_dwTypeProp & GalleryProp.NoCluster) != 0)
                attributes.flags &= ~AttributesFlags.Cluster;
            else if ((m_dwTypeProp & GalleryProp.MustCluster) != 0
                     && (!isMultiGallery || (m_dwTypeProp & GalleryProp.Axis) == 0)
                     && attributes.stacked == default(Stacked)
                     && !m_scaleInfo.m_multiStacked)
                attributes.flags |= AttributesFlags.Cluster;

            // Stacking survives only for multi-gallery charts or galleries that support it.
            if (!isMultiGallery && (m_dwTypeProp & GalleryProp.Stacked) == 0)
                attributes.stacked = Stacked.No;

            if ((m_dwTypeProp & GalleryProp.AlwaysHorz) != 0)
                attributes.flags |= AttributesFlags.Horizontal;

            // Contour always gets a top-down rotated view with no perspective, and 3D plus
            // clustering on. Depth comes from the aspect ratio: width 600 and height 300 give
            // MulDiv(100, 600, 300) = 200. The height check avoids dividing by zero.
            if (attributes.gallery == Gallery.Contour)
            {
                atView = new Attributes3D(null)
                {
                    Enabled = true,
                    AngleX = 90,
                    AngleY = 0,
                    Perspective = 0,
                    Rotated = m_rotatedView = true
                };
                m_engine3D = new Engine3D(atView);
                attributes.flags |= AttributesFlags.Show3D | AttributesFlags.Cluster;
                if (m_scaleInfo.m_rcControl.Height != 0) // Give Contour3D a chance on its depth
                    m_nDepthVal = ChartUtils.MulDiv(100, m_scaleInfo.m_rcControl.Width, m_scaleInfo.m_rcControl.Height);
                // needsRedraw later restricts pane axes to the Before pass.
                needsRedraw = true;
            }

            // Runs after the Contour step, so Contour keeps 3D; any other chart without Show3D
            // gets a default engine and no rotation.
            if ((attributes.flags & AttributesFlags.Show3D) == 0)
            {
                m_rotatedView = false;
                m_engine3D = Engine3D.CreateDefault();
            }

            // Detection passes drop the shadow, clear the colour multi flag and force monochrome.
            if (isDetecting)
            {
                if (m_engine3D.Shadow != Shadow.None)
                {
                    Attributes3D attributes3D1 = atView.Copy();
                    attributes3D1.Shadow = Shadow.None;
                    attributes3D1.Enabled = atView.Enabled;
                    m_engine3D = new Engine3D(attributes3D1);
                }
                m_dwMultiMask &= ~MultiFlag.Color;
                m_dwTypeExVal |= ChartStyles.Monochrome;
            }

            // Fit3DViewport itself returns at once when Show3D is off.
            if (isRounding)
                Fit3DViewport();

            m_axesStyle = chart.AxesStyle;
            m_axisX = attributes.axisX;
            m_axisY = attributes.axisY;
            // X is treated as linear unless the NonLinear flag is set.
            isLinearX = (m_axisX.Flags & AxisFlags.NonLinear) == 0;
            hasPointAttributes = (m_axisX.Flags & AxisFlags.PointAttr) != 0;
        }

        /// <summary>
        /// Returns 'true' if the chart can be painted.
        /// Returns 'false' and, when requested, an error description (a resource string) in case the chart cannot be painted.
        /// </summary>
        private bool TryGetGalleryError(bool getReason, out string reason)
        {
            reason = null;
            // The licence check comes first; its key is looked up in the string table and, when
            // CheckLicense returns an argument, formatted into the text with the chart culture.
            if (chart.HasLicenseError)
            {
                if (getReason)
                {
                    string argument;
                    string key = chart.CheckLicense(out argument);
                    reason = chartView.GetStringFromTable(key);
                    if (argument != null)
                        reason = string.Format(m_culture, reason, argument);
                }
                return false;
            }
            // A chart that is serializing, or has zero series or zero points, reports NoData.
            if (chart.IsSerializing || m_scaleInfo.m_seriesCount == 0 || m_scaleInfo.m_pointCount == 0)
            {
                if (getReason)
                    reason = chartView.GetStringFromTable("NoData");
                return false;
            }
            if ((m_scaleInfo.m_flags & ScaleFlags.InvalidGallery) != 0)
            {
                if (getReason)
                    reason = chartView.GetStringFromTable("GalleryInconsistency");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns TryGetGalleryError's result, true when the chart can be painted, without
        /// building a reason string.
        /// </summary>
        private bool HasGalleryError()
        {
            string reason;
            return TryGetGalleryError(false, out reason);
        }

        /// <summary>
        /// The main method that retrieves the chart elements in their correctly drawable state, and then proceeds to call
        /// the respective 'draw' methods for each element.
        /// </summary>
        internal void Paint(IFrame fr, out int nLen)
        {
            nLen = 0;
            string reason;
            // canPaint is found first, so the HighQuality background is painted even for a chart
            // that cannot be drawn.
            bool canPaint = TryGetGalleryError(true, out reason);
            if ((m_wPaintBar & Internal.PaintBar.HighQuality) != 0)
                PaintBar(m_wPaintBar, fr.Background, canPaint, fr.Origin);

            // PaintNoChart or an empty chart rectangle, such as right equal to left, ends the pass
            // before any drawing.
            if (IsStyle(ChartStyles.PaintNoChart))
                return;
            if (m_scaleInfo.m_rcChart.right <= m_scaleInfo.m_rcChart.left)
                return;
            if (m_scaleInfo.m_rcChart.bottom <= m_scaleInfo.m_rcChart.top)
                return;

            chartView.PrepareGraphics(m_gx);
            AxisPaint axisPaint = AxisPaint.None;
            bool usesAxes = (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0;
            bool show3D = IsFlag(AttributesFlags.Show3D);
            bool axesPainted = false;
            // InitializePaint runs only when the chart can be painted; its result decides the
            // matching ReleaseResources call below.
            bool initialized = canPaint && InitializePaint(usesAxes);

            // errorLabel is cleared when the reason is drawn in the centre, so the bottom licence
            // line is not drawn as well.
            string errorLabel = chart.License.GetErrorText();
            var customPaintArgs = new CustomPaintEventArgs(m_gx.Graphics, m_scaleInfo.m_rcControl.Width, m_scaleInfo.m_rcControl.Height);
            chart.OnPrePaint(customPaintArgs);

            // When the PrePaint handler sets Handled, all default drawing is skipped, but
            // PostPaint, the licence line and the watermark still run.
            if (!customPaintArgs.Handled)
            {
                if (canPaint)
                {
                    axisPaint = BuildAxisPaint(show3D, usesAxes);
                    axesPainted = true;
                    if (usesAxes)
                    {
                        PaintMarkers();
                        // nLen is the mark count plus the scroll position: 10 marks at scroll
                        // position 5 give 15.
                        nLen = m_scaleInfo.m_nNumMark + m_scaleInfo.m_nScrollPos;
                    }
                    else
                        PaintSeriesLabels();
                }
                else if (chart.CanPaintGraphics(m_gx) && !chart.License.HidesMessages())
                {
                    // The reason is drawn only when the graphics can be painted and the licence
                    // does not hide messages.
                    DrawCenteredText(chart.Font, reason);
                    errorLabel = null;
                }
            }

            // The late axis layers run only when BuildAxisPaint ran, so they draw over the
            // markers.
            if (axesPainted)
                PaintAxisLayers(show3D, usesAxes, axisPaint);
            if (initialized)
                ReleaseResources();

            chart.OnPostPaint(customPaintArgs);

            // The label fills a strip one font height tall at the control's bottom: a control 400
            // high with a 16-pixel font gives Y = 384.
            if (errorLabel != null && !chart.License.IsLicensed(true))
            {
                Font font = ((IAmbientDisplay)chartView).AmbientFont;
                Brush br = new SolidBrush(((IAmbientDisplay)chartView).GetElementColor(ElementColor.ErrorMessageText));
                Rectangle errRect = (Rectangle)m_scaleInfo.m_rcControl;
                int height = font.Height;
                errRect.Y = errRect.Bottom - height;
                errRect.Height = height;
                var stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Center;

                // The current object is cleared for this one draw and restored afterwards, so
                // later drawing sees the previous value.
                object prev = m_gx.CurrentObject;
                m_gx.CurrentObject = null;
                m_gx.DrawString(errorLabel, font, br, errRect, stringFormat);
                m_gx.CurrentObject = prev;
                br.Dispose();
            }

            // The watermark depends only on the licence flags, not on canPaint or Handled.
            if ((chart.License.GetFlags() & LicenseFlags.Watermark) != 0)
                DrawWatermark(m_gx, chart, 0f);
        }

        /// <summary>
        /// Draws everything that sits under the series. With needsRedraw, panes get only the Before
        /// pass, while X axes always get the full flag set. The combined flags it returns tell
        /// PaintAxisLayers whether an After pass is needed. Titles and PaintBefore extensions run
        /// even for OnlyChart or non-axis galleries.
        /// </summary>
        private AxisPaint BuildAxisPaint(bool show3D, bool usesAxes)
        {
            AxisPaint axisPaint;
            Rectangle[] leftTopRightBottom = m_scaleInfo.GetMarginsArray();
            if (usesAxes && !IsStyle(ChartStyles.OnlyChart))
            {
                chart.Panes.PaintAdornments(this, chart.PlotAreaBackground, !needsRedraw);
                chart.AxesX.InitializeAxes(this);
                AxisPaint paneFlags = needsRedraw
                    ? AxisPaint.Before
                    : AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before;
                axisPaint = chart.Panes.PaintAxes(this, leftTopRightBottom, paneFlags);
                axisPaint |= chart.AxesX.PaintAxes(this, leftTopRightBottom, AxisPaint.Axis | AxisPaint.Grid
                                        | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before);
                if (show3D && IsFlag(AttributesFlags.Cluster))
                    DrawZLabels();
                DrawGridLines(show3D, true);
            }
            else
                axisPaint = AxisPaint.None;

            if (chart.ShouldSerializeTitles())
                chart.Titles.PaintTitles(this, leftTopRightBottom);

            if (chart.ShouldSerializeExtensions())
            {
                ExtensionCollection extensions = chart.Extensions;
                // Extensions get the same argument list here as in the PaintAfter call.
                extensions.Invoke(ExtensionTarget.Paint, IPaintXMethod.PaintBefore,
                    new object[] { m_gx, (Rectangle)m_scaleInfo.m_rcControl, m_scaleInfo.IsPrinting, m_scaleInfo.m_nLogX, m_scaleInfo.m_nLogY });
            }
            return axisPaint;
        }

        /// <summary>
        /// Draws what sits over the series: the second grid-line layer, then the After axis pass
        /// when any axis asked for it. Panes get AxisPaint.None when needsRedraw is set, then the
        /// scroll markers and the PaintAfter extensions follow.
        /// </summary>
        private void PaintAxisLayers(bool show3D, bool usesAxes, AxisPaint axisPaint)
        {
            if (usesAxes)
            {
                DrawGridLines(show3D, false);
                if ((axisPaint & AxisPaint.After) != 0)
                {
                    Rectangle[] array = m_scaleInfo.GetMarginsArray();
                    chart.AxesX.PaintAxes(this, array, axisPaint);
                    chart.Panes.PaintAxes(this, array, needsRedraw ? AxisPaint.None : axisPaint);
                }
                DrawScrollMarkers();
            }

            if (chart.ShouldSerializeExtensions())
            {
                chart.Extensions.Invoke(ExtensionTarget.Paint, IPaintXMethod.PaintAfter,
                    new object[] { m_gx, (Rectangle)m_scaleInfo.m_rcControl, m_scaleInfo.IsPrinting, m_scaleInfo.m_nLogX, m_scaleInfo.m_nLogY });
            }
        }

        /// <summary>
        /// An empty given colour means none was set, so the ambient colour for that element is
        /// used.
        /// </summary>
        internal Color ResolveElementColor(ElementColor colorType, Color givenColor)
        {
            return givenColor.IsEmpty ? chartView.GetElementColor(colorType) : givenColor;
        }

        /// <summary>
        /// Resizes the 3D engine to the control rectangle over a depth from minus the wall width to
        /// zMax plus the wall width. It then widens the chart rectangle by the wall width for the
        /// floor and for the side chosen by the sign of m_x3DSig, and selects the view. With a wall
        /// width of 5 and a floor, bottom grows by 5, and left moves 5 when m_x3DSig is negative.
        /// </summary>
        public void Fit3DViewport()
        {
            if (!IsFlag(AttributesFlags.Show3D))
                return;

            int wallWidth = m_scaleInfo.LogicalToPhysical(m_scaleInfo.m_wallWidth);
            m_engine3D.Resize(ref m_scaleInfo.m_rcControl, -wallWidth, m_scaleInfo.m_zMax + wallWidth, 1);
            RECT rcChart = m_scaleInfo.m_rcChart;
            if (m_scaleInfo.HasFloor)
                rcChart.bottom = rcChart.bottom + wallWidth;
            if (m_scaleInfo.m_x3DSig < 0)
                rcChart.left = rcChart.left - wallWidth;
            else
                rcChart.right = rcChart.right + wallWidth;
            m_engine3D.SelectView(ref m_scaleInfo.m_rcControl, ref rcChart, -wallWidth, m_scaleInfo.m_zMax + wallWidth);
        }
    }

}
