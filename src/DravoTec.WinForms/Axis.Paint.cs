/*
 * Paints one axis and hit-tests it; PaintAxis is the single entry point, and FindSectionAt and the
 * private flag constants serve it. In detection mode PaintAxis returns early at the first hit:
 * scroll bar, then axis section, then the axis area. Otherwise it draws the scroll bar, axis line,
 * section labels, tick labels, title and custom grid, and returns AxisPaint flags describing what
 * was painted or hit. The ref RepaintFlags value is shared across axes, so call order decides
 * which axis counts as first in its group.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms {
    /// <summary>
    /// Represents the base-class for the chart's axes.
    /// </summary>
    public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable {
        #region Members
        /// <summary>
        /// Bits tested in the shared RepaintFlags value; a set bit means an axis of that
        /// orientation and rank has already been painted.
        /// </summary>
        private const int PrimaryVerticalFlag = 1;
        private const int SecondaryHorizontalFlag = 2;
        private const int SecondaryVerticalFlag = 4;
        private const int PrimaryHorizontalFlag = 8;
        #endregion

        /// <summary>
        /// Scans from the last section to the first, so a later section wins where ranges overlap;
        /// returns null when there are no sections or nothing is hit.
        /// </summary>
        private AxisSection FindSectionAt(SeriesPainter painter, int x, int y) {
            if (this.sections == null) {
                return null;
            }
            // In 3D each section's range is filled through the painter, and DetectCheck reports
            // whether that fill covered the detection point.
            if (painter.IsFlag(AttributesFlags.Show3D)) {
                int index = this.sections.Count - 1;
                while (index >= 0) {
                    AxisSection section = this.sections[index];
                    painter.FillAxisRange(painter.m_brushFill, painter.m_attributesThis.color, section.From, section.To, this);
                    if (painter.DetectCheck()) {
                        return section;
                    }
                    index--;
                }
                return null;
            }
            // In 2D only the coordinate along the axis matters; both bounds are inclusive, so a
            // value of 20 with sections 10–20 and 20–30 resolves to the later one.
            int pixel = IsHorizontal(painter.m_scaleInfo) ? x : y;
            double value = this.PixelToValue(pixel);
            int current = this.sections.Count - 1;
            while (current >= 0) {
                AxisSection section = this.sections[current];
                if (value >= section.From && value <= section.To) {
                    return section;
                }
                current--;
            }
            return null;
        }

        internal AxisPaint PaintAxis(SeriesPainter context, Rectangle[] outers, ref RepaintFlags flg, AxisPaint filter, out AxisSection section) {
            section = null;
            // A zero step leaves nothing to lay out, so the axis reports None just as when hidden.
            if (!this.IsVisible() || this.step == 0d) {
                return AxisPaint.None;
            } else {
                // A hit test leaves the view that SetScrollView keeps for the next layout.
                if (!context.m_bDetecting) {
                    this.isInitialized = false;
                }
                DravoTec.WinForms.Internal.ScaleInfoBase scaleInfo = context.m_scaleInfo;
                DravoTec.WinForms.Internal.IGraphicsEx gx = context.m_gx;
                bool show3D = context.IsFlag(AttributesFlags.Show3D);
                AxisPaintInfo info = this.BuildPaintInfo(scaleInfo, gx, show3D, outers);
                // In detection a scroll bar hit returns Before at once; when no scroll bar is
                // shown the stale instance is dropped.
                if (info.scrollBarVisible) {
                    if (context.m_bDetecting) {
                        if (this.scrollBar.IsHit(context.m_xDetect, context.m_yDetect)) {
                            return AxisPaint.Before;
                        }
                    } else {
                        this.PaintScrollBar(context, outers[5], ref info);
                    }
                } else {
                    this.scrollBar = null;
                }
                HighlightState stateGrid = HighlightState.Normal;
                // Section hits are checked before area hit-testing, and only for points inside the
                // chart rectangle.
                if (context.m_bDetecting && this.sections != null && context.m_rcChart.Contains(context.m_xDetect, context.m_yDetect)) {
                    section = this.FindSectionAt(context, context.m_xDetect, context.m_yDetect);
                    if (section != null) {
                        section.highlightSuppressed = false;
                        return AxisPaint.Detected;
                    }
                }
                // Area hit-testing needs the DetectArea style and a non-rotated view; otherwise
                // drawing happens only when the filter asks for grid or labels.
                if (context.m_bDetecting && !context.m_rotatedView && (this.axisStyles & AxisStyles.DetectArea) != 0) {
                    info.axisPaintRet = this.HitTest(context, ref info, ref section);
                } else if ((filter & (AxisPaint.Grid | AxisPaint.Labels)) != 0) {
                    if (info.bHorz) {
                        // First in group means the group's bit is still clear, e.g. a secondary
                        // horizontal axis with flg = 8 sees 8 & 2 == 0 and is first.
                        info.bFirstInGroup = (((int)flg & SecondaryHorizontalFlag) == 0 && info.bAxis2) || (((int)flg & PrimaryHorizontalFlag) == 0 && !info.bAxis2);
                    } else {
                        info.bFirstInGroup = (((int)flg & SecondaryVerticalFlag) == 0 && info.bAxis2) || (((int)flg & PrimaryVerticalFlag) == 0 && !info.bAxis2);
                    }
                    // The axis line is drawn only when there is no scroll bar and another axis of
                    // the group was already painted.
                    if (!info.scrollBarVisible && !info.bFirstInGroup) {
                        this.DrawAxisLine(context, outers, ref info);
                    }

                    // Monochrome forces black; baseColor keeps this color for the tick labels
                    // because ComputeLabelRect may change labelColor through ref.
                    Color labelColor = context.IsStyle(ChartStyles.Monochrome) ? Color.Black : this.TextColor;
                    Color baseColor = labelColor;
                    Color interlacedColor = this.Grids.InterlacedColor;
                    stateGrid = this.ComputeLabelRect(context, ref labelColor, ref interlacedColor);
                    info.highlightGridState = stateGrid;
                    // A Highlighted grid is drawn as Normal, while stateGrid keeps the original
                    // state for the title.
                    if (info.highlightGridState == HighlightState.Highlighted) {
                        info.highlightGridState = HighlightState.Normal;
                    }

                    DrawTextStyles textStyles;
                    int angle = this.ComputeLabelAngle(context, outers, ref info, out textStyles);
                    Size labelSize = this.ComputeLabelSize(this.step, info.clipped, info.bHorz, info.useTwoLevels, info.szLabel);
                    info.rcLabel = ComputeAlignedRect(info.alignment, info.lineAlignment, labelSize);

                    // Labels stay on one line for the SingleLine style, with no labels, or with
                    // two-level labels; word breaking is used only when clipped.
                    if ((this.axisStyles & AxisStyles.SingleLine) != 0 || !info.hasLabels || info.useTwoLevels) {
                        textStyles |= DrawTextStyles.SingleLine;
                    } else if (info.clipped) {
                        textStyles |= DrawTextStyles.WordBreak;
                    }
                    if (!info.clipped) {
                        textStyles |= DrawTextStyles.NoClipping;
                    }
                    if (info.hasLabels && (this.axisStyles & AxisStyles.FixRightAligned) != 0) {
                        textStyles |= DrawTextStyles.RightAlignBug;
                    }

                    // With GridFront the back pass reports Grid and After, so the grid is drawn in
                    // the front pass.
                    info.back = (filter & AxisPaint.Before) != 0;
                    if (info.back && (this.axisStyles & AxisStyles.GridFront) != 0) {
                        info.axisPaintRet |= AxisPaint.Grid | AxisPaint.After;
                    }

                    double min, max;
                    this.GetValueBounds(out min, out max, true);
                    SectionAttributes attributes = default(SectionAttributes);
                    attributes.drawText = new DrawText(labelColor, info.alignment, info.lineAlignment, textStyles, angle);
                    attributes.drawText.Trimming = this.labelTrimming;
                    attributes.font = this.ambientFont.Get(this.Ambient);
                    attributes.colorInterlaced = interlacedColor;
                    attributes.interlaced = this.Grids.Interlaced;
                    this.PaintSectionLabels(context, outers, flg, filter, ref attributes, ref info, min, max);
                    // PaintSectionLabels may record the section it hit in info.axisSection, and
                    // that becomes the out value.
                    section = info.axisSection;
                    // Section labels may use the adjusted color, while the tick label is drawn
                    // with the unmodified color.
                    attributes.drawText.Color = baseColor;
                    this.PaintTickLabel(context, ref info, ref attributes, info.xAct, info.yAct);
                    attributes.drawText.Dispose();
                }
                // A detection hit returns before label bounds, repaint flags and the title are
                // touched.
                if (context.m_bDetecting && (info.axisPaintRet & AxisPaint.Detected) != 0) {
                    return info.axisPaintRet;
                }
                this.ReserveLabelArea(outers, ref info);
                // Merges this axis's flags so axes painted afterwards see its group as taken.
                flg |= this.repaintFlags;
                if ((filter & AxisPaint.Title) != 0) {
                    this.PaintTitle(context, this.paintBounds, ref info, stateGrid);
                }

                gx.CurrentObject = null;
                this.PaintCustomGrid(context, filter, ref info);
                return info.axisPaintRet;
            }
        }
    }
}
