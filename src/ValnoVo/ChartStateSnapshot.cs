/*
 * Switches a chart into a compact thumbnail look and back again. The constructor records the
 * chart's fonts, titles, margins, marker size, one highlight attribute, border, panel visibility,
 * axis settings, antialiasing and extra style, and it already swaps in a simple border and turns
 * the axes style off. The public SetEnabled, also reached through IToolbarState.SetVisible,
 * applies the thumbnail settings and subscribes a post-paint handler. The explicit
 * IToolbarState.SetEnabled writes the recorded values back and unsubscribes that handler. The
 * nested AxisState carries one axis's values through that round trip, and OnPostPaint draws the Y
 * axes' maximum labels on gallery-excluded charts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

using DravoTec.WinForms.Adornments;
using DravoTec.WinForms;
using ValnoVo.Data;

namespace ValnoVo
{
    internal partial class ChartStateSnapshot : IToolbarState
    {
        /// <summary>
        /// Lets the reflection lookups below find the highlight attribute methods whether they are
        /// declared public or not.
        /// </summary>
        private const BindingFlags MemberFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
        private const DravoTec.WinForms.Internal.AttributeCode HighlightAttribute = (DravoTec.WinForms.Internal.AttributeCode)2;
        private const SimpleBorderType FramedBorderType = SimpleBorderType.Color;
        /// <summary>
        /// ORed into ExtraStyle in thumbnail mode; restoring the recorded ExtraStyle removes it
        /// again.
        /// </summary>
        private const ChartStyles ThumbnailStyle = (ChartStyles)0x40000000;
        /// <summary>
        /// X coordinate that the secondary Y axis label is right-aligned against, with a 5 pixel
        /// gap.
        /// </summary>
        private const int SecondaryLabelRight = 120;

        private Font savedFont;
        private Font savedTitleFont;
        private int marginLeft;
        private int marginTop;
        private int marginRight;
        private int marginBottom;
        private short markerSize;
        private IBorderAdornment border;
        private bool legendVisible;
        private bool dataGridVisible;
        private bool toolBarVisible;
        private AxesStyle axesStyle;
        private List<AxisState> axesX;
        private List<AxisState> axesY;
        private Chart chart;
        private ChartInfo info;
        /// <summary>
        /// Titles after the first one; null when the chart had one title or none. Thumbnail mode
        /// removes them, and the restore appends them back in the recorded order.
        /// </summary>
        private Title[] extraTitles;
        private bool antialiasing;
        private ChartStyles extraStyle;
        private bool thumbnail;
        private HitFlags flags;
        /// <summary>
        /// Result of the reflective read in the constructor. Null makes the restore remove the
        /// attribute instead of setting it.
        /// </summary>
        private object highlightAttribute;
        /// <summary>
        /// 6.75 point font reused across thumbnail calls and disposed by the restore.
        /// </summary>
        private Font thumbnailFont;
        /// <summary>
        /// Last 8 point title font made in thumbnail mode, kept so that the next call can dispose
        /// it.
        /// </summary>
        private Font titleFont;

        /// <summary>
        /// Must run while the chart still has its normal look, because every value recorded here is
        /// what the restore writes back. It also already changes the border and the axes style.
        /// </summary>
        public ChartStateSnapshot(ChartInfo info, Chart chart, bool thumbnail)
        {
            this.chart = chart;
            this.info = info;
            // Thumbnail-only charts count as thumbnails even when the caller passes false. This
            // flag changes the margins and the border that SetEnabled picks.
            this.thumbnail = this.info.GlobalInfo.ThumbnailOnly || thumbnail;
            // Records a separate Font built from the chart's font, and the restore assigns that
            // object to the chart.
            this.savedFont = new Font(chart.Font, chart.Font.Style);
            int titleCount = chart.Titles.Count;
            if (titleCount > 0)
            {
                Title title = chart.Titles[0];
                // A title font that is only inherited is recorded as null, so the restore assigns
                // null instead of fixing a concrete font.
                if (title.ShouldSerializeFont())
                {
                    this.savedTitleFont = title.Font;
                }
                else
                {
                    this.savedTitleFont = null;
                }
                if (titleCount > 1)
                {
                    this.extraTitles = new Title[titleCount - 1];
                    for (int index = 1; index < titleCount; index++)
                    {
                        this.extraTitles[index - 1] = chart.Titles[index];
                    }
                }
            }
            Margins margins = this.chart.PlotAreaMargin;
            this.marginLeft = margins.Left;
            this.marginTop = margins.Top;
            this.marginRight = margins.Right;
            this.marginBottom = margins.Bottom;
            this.markerSize = chart.AllSeries.MarkerSize;
            PointAttributes highlight = chart.Highlight.PointAttributes;
            Type highlightType = highlight.GetType();
            MethodInfo getAttribute = highlightType.GetMethod("GetAttribute", MemberFlags);
            // Reads the attribute with false as the second argument. The result, which may be
            // null, decides whether the restore sets or removes it.
            this.highlightAttribute = getAttribute.Invoke(highlight, new object[] { HighlightAttribute, false });
            this.border = chart.Border;
            chart.Border = new SimpleBorder(FramedBorderType);
            this.legendVisible = chart.LegendBox.Visible;
            this.dataGridVisible = chart.DataGrid.Visible;
            this.toolBarVisible = chart.ToolBar.Visible;
            this.axesStyle = chart.AxesStyle;
            chart.AxesStyle = AxesStyle.None;
            this.axesX = new List<AxisState>();
            foreach (AxisX axis in chart.AxesX)
            {
                // Only non-null axes are recorded, in enumeration order. The restore pairs them up
                // again by that order, so it relies on the same non-null axes being present then.
                if (axis != null)
                {
                    this.axesX.Add(new AxisState(axis));
                }
            }
            this.axesY = new List<AxisState>();
            foreach (AxisY axis in chart.AxesY)
            {
                if (axis != null)
                {
                    this.axesY.Add(new AxisState(axis));
                }
            }
            this.antialiasing = this.chart.Antialiasing;
            this.extraStyle = this.chart.ExtraStyle;
        }

        /// <summary>
        /// Writes back every value the constructor recorded; the enabled argument is ignored.
        /// </summary>
        void IToolbarState.SetEnabled(bool enabled)
        {
            this.chart.Font = this.savedFont;
            if (this.thumbnailFont != null)
            {
                this.thumbnailFont.Dispose();
                this.thumbnailFont = null;
            }
            if (this.chart.Titles.Count > 0)
            {
                Title title = this.chart.Titles[0];
                // Disposes the 8 point font that thumbnail mode put on the first title, then puts
                // back the recorded one, or null if it was inherited.
                title.Font.Dispose();
                title.Font = this.savedTitleFont;
                if (this.extraTitles != null)
                {
                    Title[] titles = this.extraTitles;
                    for (int index = 0; index < titles.Length; index++)
                    {
                        // Add appends, so the extra titles return after the first title in their
                        // recorded order, once thumbnail mode has removed them.
                        this.chart.Titles.Add(titles[index]);
                    }
                }
            }
            Margins margins = this.chart.PlotAreaMargin;
            margins.Left = this.marginLeft;
            margins.Top = this.marginTop;
            margins.Right = this.marginRight;
            margins.Bottom = this.marginBottom;
            this.chart.AllSeries.MarkerSize = this.markerSize;
            PointAttributes highlight = this.chart.Highlight.PointAttributes;
            Type highlightType = highlight.GetType();
            if (this.highlightAttribute != null)
            {
                MethodInfo setAttribute = highlightType.GetMethod("SetAttribute", MemberFlags);
                setAttribute.Invoke(highlight, new object[] { HighlightAttribute, this.highlightAttribute });
            }
            else
            {
                MethodInfo removeAttribute = highlightType.GetMethod("RemoveAttribute", MemberFlags);
                removeAttribute.Invoke(highlight, new object[] { HighlightAttribute });
            }
            this.chart.Border = this.border;
            this.chart.LegendBox.Visible = this.legendVisible;
            this.chart.DataGrid.Visible = this.dataGridVisible;
            this.chart.ToolBar.Visible = this.toolBarVisible;
            this.chart.AxesStyle = this.axesStyle;
            int axisIndex = 0;
            foreach (AxisX axis in this.chart.AxesX)
            {
                if (axis != null)
                {
                    // The index advances only on non-null axes, the same way the constructor
                    // skipped nulls when it built the list.
                    this.axesX[axisIndex++].Restore(axis);
                }
            }
            axisIndex = 0;
            foreach (AxisY axis in this.chart.AxesY)
            {
                if (axis != null)
                {
                    this.axesY[axisIndex++].Restore(axis);
                }
            }
            this.chart.Antialiasing = this.antialiasing;
            // Removes the subscription of the corner-label painter. The public SetEnabled keeps at
            // most one subscribed.
            this.chart.PostPaint -= new CustomPaintEventHandler(this.OnPostPaint);
            // Assigning the recorded value also clears the ThumbnailStyle bit that thumbnail mode
            // added.
            this.chart.ExtraStyle = this.extraStyle;
        }

        /// <summary>
        /// Applies the thumbnail look; the argument is ignored. Repeat calls reuse or dispose the
        /// fonts made by earlier calls.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            bool excluded = ChartInfo.IsGalleryExcluded(this.chart);
            // The cached font is rebuilt only when the chart's font name no longer matches it.
            // Otherwise the same 6.75 point font is reused.
            if (this.thumbnailFont != null && this.thumbnailFont.Name != this.chart.Font.Name)
            {
                this.thumbnailFont.Dispose();
                this.thumbnailFont = null;
            }
            if (this.thumbnailFont == null)
            {
                this.thumbnailFont = new Font(this.chart.Font.Name, 6.75F);
            }
            this.chart.Font = this.thumbnailFont;
            int titleCount = this.chart.Titles.Count;
            if (titleCount > 0)
            {
                Title title = this.chart.Titles[0];
                Font previousTitleFont = title.Font;
                Font newTitleFont = new Font(previousTitleFont.Name, 8F);
                title.Font = newTitleFont;
                // The replaced title font is disposed only when it is the one the previous call
                // made and not the recorded original. So only fonts created here get disposed.
                if (previousTitleFont == this.titleFont && previousTitleFont != this.savedTitleFont)
                {
                    previousTitleFont.Dispose();
                }
                this.titleFont = newTitleFont;
                // Removes titles from the end down to index 1, so the remaining indexes stay valid
                // and only the first title is left.
                for (int index = titleCount - 1; index > 0; index--)
                {
                    this.chart.Titles.RemoveAt(index);
                }
            }
            // Gallery-excluded charts get 8 pixels at top and bottom and others get 1. A
            // non-excluded chart that is not a thumbnail gets 2 at the bottom.
            int verticalMargin = excluded ? 8 : 1;
            Margins margins = this.chart.PlotAreaMargin;
            margins.Left = 1;
            margins.Top = verticalMargin;
            margins.Right = 1;
            margins.Bottom = verticalMargin;
            if (!excluded && !this.thumbnail)
            {
                margins.Bottom = verticalMargin + 1;
            }
            // Caps the marker size at 1. A recorded size of 5 gives 1 with a highlight size of 2,
            // and a recorded 0 stays 0 with a highlight size of 1.
            this.chart.AllSeries.MarkerSize = Math.Min((short)1, this.markerSize);
            this.chart.Highlight.PointAttributes.MarkerSize = (short)(this.chart.AllSeries.MarkerSize + 1);
            // The coloured simple border stays unless the chart is a thumbnail that is not
            // gallery-excluded; such a chart gets no border.
            SimpleBorderType borderType = FramedBorderType;
            if (!excluded && this.thumbnail)
            {
                borderType = SimpleBorderType.None;
            }
            this.chart.Border = new SimpleBorder(borderType);
            this.chart.LegendBox.Visible = false;
            this.chart.DataGrid.Visible = false;
            this.chart.ToolBar.Visible = false;
            this.chart.AxesStyle = AxesStyle.None;
            // Marks the first non-null axis in each direction for PrepareThumbnailAxis, which
            // keeps grids only on the first Y axis.
            bool first = true;
            foreach (AxisX axis in this.chart.AxesX)
            {
                if (axis != null)
                {
                    AxisState.PrepareThumbnailAxis(axis, first);
                    first = false;
                }
            }
            first = true;
            foreach (AxisY axis in this.chart.AxesY)
            {
                if (axis != null)
                {
                    AxisState.PrepareThumbnailAxis(axis, first);
                    first = false;
                }
            }
            // Delegates made from the same method and target compare equal, so this removal is
            // what keeps the addition below from stacking a second handler.
            this.chart.PostPaint -= new CustomPaintEventHandler(this.OnPostPaint);
            this.chart.PostPaint += new CustomPaintEventHandler(this.OnPostPaint);
            this.chart.Zoom = false;
            // Antialiasing is switched off only for map-enabled charts, and the restore writes the
            // recorded value back.
            if (this.info.IsMapEnabled)
            {
                this.chart.Antialiasing = false;
            }
            this.chart.ExtraStyle |= ThumbnailStyle;
        }

        /// <summary>
        /// Forwards to the public SetEnabled, so making the state visible applies the thumbnail
        /// look.
        /// </summary>
        void IToolbarState.SetVisible(bool visible)
        {
            this.SetEnabled(visible);
        }

        /// <summary>
        /// Recomputes the step of each non-null Y axis from its current range through
        /// AxisState.ResetStep.
        /// </summary>
        void IToolbarState.Apply()
        {
            foreach (AxisY axis in this.chart.AxesY)
            {
                if (axis != null)
                {
                    AxisState.ResetStep(axis);
                }
            }
        }

        HitFlags IToolbarState.Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }

        /// <summary>
        /// Draws the maximum of the primary and the secondary Y axis as text. It runs only for
        /// gallery-excluded charts that are not waiting for data and whose primary axis Max exceeds
        /// Min.
        /// </summary>
        private void OnPostPaint(object sender, CustomPaintEventArgs e)
        {
            if (!ChartInfo.IsGalleryExcluded(this.chart))
            {
                return;
            }
            if (this.info.IsWaitingForData)
            {
                return;
            }
            AxisY axisY = this.chart.AxisY;
            double value = axisY.Max;
            if (value <= axisY.Min)
            {
                return;
            }
            Font font = this.chart.Font;
            Graphics graphics = e.Graphics;
            string label;
            // When the AxisLabels option is supported, the label goes through
            // ChartInfo.FormatAxisLabel with the value passed twice. Otherwise the axis number
            // format is used.
            if ((this.info.m_supportedOptions & SmartSettings.AxisLabels) != 0)
            {
                label = ChartInfo.FormatAxisLabel(axisY, value, value, null);
            }
            else
            {
                label = axisY.LabelsFormat.FormatNumber(value);
            }
            Size size = graphics.MeasureString(label, font).ToSize();
            // Places the text 5 pixels from the left, centred on the pixel of the maximum and
            // shifted one pixel down. A 14 pixel high label at pixel 40 starts at y 34.
            Point location = new Point(5, axisY.ValueToPixel(value) - size.Height / 2 + 1);
            Brush brush = new SolidBrush(axisY.TextColor);
            graphics.DrawString(label, font, brush, location);
            brush.Dispose();

            AxisY axisY2 = this.chart.AxisY2;
            value = axisY2.Max;
            // The secondary label is skipped unless its Max exceeds its Min. The primary label has
            // already been drawn by this point.
            if (!(value > axisY2.Min))
            {
                return;
            }
            if ((this.info.m_supportedOptions & SmartSettings.AxisLabels) != 0)
            {
                label = ChartInfo.FormatAxisLabel(axisY2, value, value, null);
            }
            else
            {
                label = axisY2.LabelsFormat.FormatNumber(value);
            }
            size = graphics.MeasureString(label, font).ToSize();
            // Keeps the primary label's y and right-aligns the text 5 pixels left of
            // SecondaryLabelRight. A 30 pixel wide label starts at x 85.
            location.X = SecondaryLabelRight - size.Width - 5;
            brush = new SolidBrush(axisY2.TextColor);
            graphics.DrawString(label, font, brush, location);
            brush.Dispose();
        }

        /// <summary>
        /// Holds one axis's separation, style, step, visibility and grid settings, so thumbnail
        /// mode can change them and Restore can write them back.
        /// </summary>
        private class AxisState
        {
            private const AxisStyles ThumbnailAxisStyles = (AxisStyles)0x4001;

            private int separation;
            private AxisStyles style;
            private bool visible;
            private TickMark majorTickMark;
            private TickMark minorTickMark;
            private bool majorGridVisible;
            private bool minorGridVisible;
            private double step;

            public AxisState(Axis axis)
            {
                this.separation = axis.Separation;
                this.style = axis.Style;
                this.step = axis.Step;
                this.visible = axis.Visible;
                this.majorTickMark = axis.Grids.Major.TickMark;
                this.majorGridVisible = axis.Grids.Major.Visible;
                this.minorTickMark = axis.Grids.Minor.TickMark;
                this.minorGridVisible = axis.Grids.Minor.Visible;
            }

            public void Restore(Axis axis)
            {
                axis.Separation = this.separation;
                axis.Step = this.step;
                axis.Style = this.style;
                // Only X axis visibility is written back, which matches PrepareThumbnailAxis,
                // since that method hides only X axes.
                if (axis is AxisX)
                {
                    axis.Visible = this.visible;
                }
                axis.Grids.Major.TickMark = this.majorTickMark;
                axis.Grids.Major.Visible = this.majorGridVisible;
                axis.Grids.Minor.TickMark = this.minorTickMark;
                axis.Grids.Minor.Visible = this.minorGridVisible;
            }

            /// <summary>
            /// Sets the step to a quarter of the current range. Min 0 and Max 100 give a step of
            /// 25, and an empty range gives 0.
            /// </summary>
            public static void ResetStep(Axis axis)
            {
                axis.Step = (axis.Max - axis.Min) / 4d;
            }

            /// <summary>
            /// Clears separation and tick marks on every axis it is given. X axes are hidden, and Y
            /// axes other than the first lose their major and minor grids.
            /// </summary>
            public static void PrepareThumbnailAxis(Axis axis, bool first)
            {
                axis.Separation = 0;
                // The thumbnail bits are ORed in, so the axis keeps its other style flags. Restore
                // writes back the full recorded style.
                axis.Style |= ThumbnailAxisStyles;
                if (axis is AxisX)
                {
                    axis.Visible = false;
                }
                else if (!first)
                {
                    axis.Grids.Major.Visible = false;
                    axis.Grids.Minor.Visible = false;
                }
                axis.Grids.Major.TickMark = TickMark.None;
                axis.Grids.Minor.TickMark = TickMark.None;
            }
        }
    }
}
