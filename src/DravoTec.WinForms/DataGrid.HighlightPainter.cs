/*
 * Paints one data grid cell with the chart's highlight state and releases the drawing resources
 * used for it. The constructor captures the owner's font, the painter's monochrome style and the
 * margins, and creates a HighlightRenderState only when the owner's highlight manager has the On
 * mode flag. DrawHighlightedText asks that manager for the state of a series point, styles the
 * cell, draws text and an optional marker, and then restores the font and color when they were
 * changed. Release must be called last to dispose the render state and the text objects.
 */
namespace DravoTec.WinForms
{
    #region Imported namespaces

    using System.ComponentModel;
    using System.Drawing;


    #endregion

    public sealed partial class DataGrid : DockableBar, Internal.IRequiresAmbient, Internal.IPersistable, Internal.IUIObject, Internal.IScrollBarContainer, Internal.IDockableBarMouse, Internal.IHitTest,
        Internal.Highlight.IHighlightSource, IHighlightTarget
    {
        /// <summary>
        /// Because this is a struct, the font and color changed during a draw live in this copy
        /// only, so callers should keep one variable and call its methods on it.
        /// </summary>
        private struct HighlightPainter
        {
            internal SeriesPainter painter;
            internal Internal.IGraphicsEx graphics;
            internal Font font;
            internal Font defaultFont;
            internal Color textColor;
            internal DataGrid owner;
            internal bool monochrome;
            internal int verticalMargin;
            internal int horizontalMargin;
            internal HighlightRenderState renderState;
            internal Internal.Highlight.SeriesPointInfo pointInfo;
            internal Internal.DrawText highlightText;
            internal Internal.DrawText normalText;
            internal Internal.Highlight.HighlightType highlightType;

            public HighlightPainter(DataGrid owner, SeriesPainter painter, Internal.IGraphicsEx graphics)
            {
                this.painter = painter;

                this.graphics = graphics;
                this.font = owner.Font;
                // Kept so that a per-cell font change can be undone at the end of each draw.
                this.defaultFont = this.font;
                this.textColor = Color.Empty;
                this.owner = owner;
                this.monochrome = painter.IsStyle(ChartStyles.Monochrome);
                // Margins are given in logical units and scaled to physical pixels: 2 vertically
                // and 1 horizontally.
                this.verticalMargin = painter.m_scaleInfo.LogicalToPhysical(2);
                this.horizontalMargin = painter.m_scaleInfo.LogicalToPhysical(1);
                // Highlighting counts as off when either the owner's highlight object or its
                // manager is null.
                Internal.Highlight.HighlightModes mode = (owner.highlight == null) ? Internal.Highlight.HighlightModes.None : ((owner.highlight.HighlightManager == null) ? Internal.Highlight.HighlightModes.None : owner.highlight.HighlightManager.Mode);
                // With no On flag, renderState stays null and every cell is drawn as Normal.
                this.renderState = ((mode & Internal.Highlight.HighlightModes.On) != 0) ? new HighlightRenderState(owner.highlight.HighlightManager) : null;
                if (this.renderState != null)
                {
                    this.renderState.font = this.font;
                    owner.highlight.ApplyToRenderState(this.renderState);
                }
                this.pointInfo = new Internal.Highlight.SeriesPointInfo();
                this.pointInfo.ForcePoint = true;
                this.highlightText = null;
                this.normalText = null;
                this.highlightType = Internal.Highlight.HighlightType.SeriesPoint;
            }

            /// <summary>
            /// Returns the point's highlight state. The bounds are shrunk for drawing and then
            /// restored, so the caller gets back the rectangle it passed in.
            /// </summary>
            internal HighlightState DrawHighlightedText(bool hasMarker, int series, int point, int column, int row, ref Rectangle bounds, string text, ref GridAxis axis, bool useHighlightText, bool selected)
            {
                bool resetStyle = false;
                bool dimmed = false;
                HighlightState result = HighlightState.Normal;
                if (this.renderState != null)
                {
                    this.pointInfo.Series = series;
                    this.pointInfo.Point = point;
                    // The shared pointInfo is reused for every cell, so its series and point are
                    // overwritten before each query.
                    result = this.renderState.highlightManager.GetState(this.highlightType, this.pointInfo);
                    if (result == HighlightState.Highlighted)
                    {
                        resetStyle = true;
                        // Highlighted cells are painted from the render state, which may replace
                        // the font and text color for this draw.
                        DataGrid.PaintCell(this.graphics, bounds, ref this.font, ref this.textColor, this.renderState);
                    }
                    else
                    {
                        if ((result == HighlightState.Dimmed) && this.renderState.dimText)
                        {
                            resetStyle = true;
                            dimmed = true;
                        }
                    }
                }
                if (result != HighlightState.Highlighted)
                {
                    // Every cell that is not highlighted, including a dimmed one, gets its cell
                    // style painted here. Its return value can also require that the font and color
                    // are restored afterwards.
                    resetStyle |= this.owner.PaintCellStyle(this.graphics, column, row, bounds, ref this.font, ref this.textColor);
                }
                if (text != null)
                {
                    Rectangle rectangle = bounds;
                    // Each side shrinks by its margin. For example, a 100×20 cell with margins 1
                    // and 2 becomes 98×16.
                    bounds.Inflate(-this.horizontalMargin, -this.verticalMargin);
                    if (hasMarker)
                    {
                        // This leaves room for the marker. With padding 10, the text starts 9
                        // pixels further right and is 10 pixels narrower.
                        bounds.X += axis.padding - 1;
                        bounds.Width -= axis.padding;
                    }
                    if (useHighlightText)
                    {
                        if (dimmed)
                        {
                            // A dimmed cell takes a faded form of the text object's own color
                            // instead of the style color.
                            this.textColor = this.painter.DimmedColor(this.highlightText.Color);
                        }
                        this.highlightText.DrawString(this.graphics, this.font, text, ref bounds, this.textColor);
                    }
                    else
                    {
                        if (dimmed)
                        {
                            this.textColor = this.painter.DimmedColor(this.normalText.Color);
                        }
                        this.normalText.DrawString(this.graphics, this.font, text, ref bounds, this.textColor);
                    }
                    // Marker painting uses the full cell rectangle, not the text area.
                    bounds = rectangle;
                    if (hasMarker)
                    {
                        if (axis.padding != 0)
                        {
                            // A padding of zero means no marker room was reserved, so no marker is
                            // drawn.
                            this.owner.PaintMarker(this.painter, bounds, this.horizontalMargin, selected);
                        }
                        // The graphics object's current object is cleared after the marker step.
                        this.painter.m_gx.CurrentObject = null;
                    }
                }
                // Restoring these keeps one cell's style from carrying over to the next cell drawn
                // with this painter.
                if (resetStyle)
                {
                    this.textColor = Color.Empty;
                    this.font = this.defaultFont;
                }
                return result;
            }

            /// <summary>
            /// Prepares the painter for one group of cells: which highlight type their states are
            /// asked for, and the text objects for normal and alternate (interlaced) rows. Without
            /// an alternate color, or in monochrome, both rows use the same text object.
            /// </summary>
            internal void SetStyle(Internal.Highlight.HighlightType type, Color textColor, Color alternateColor, StringAlignment alignment)
            {
                this.ReleaseFonts();
                this.highlightType = type;
                this.normalText = new Internal.DrawText(this.monochrome ? Color.Black : textColor, alignment, StringAlignment.Center, Internal.DrawTextStyles.SingleLine);
                if (this.monochrome || alternateColor.IsEmpty)
                    this.highlightText = this.normalText;
                else
                    this.highlightText = new Internal.DrawText(alternateColor, alignment, StringAlignment.Center, Internal.DrawTextStyles.SingleLine);
            }

            /// <summary>
            /// Disposes the text drawing objects and sets the fields to null, so a second call does
            /// nothing.
            /// </summary>
            private void ReleaseFonts()
            {
                if (this.normalText != null)
                {
                    this.normalText.Dispose();
                }
                if (this.highlightText != null)
                {
                    if (!object.ReferenceEquals(this.highlightText, this.normalText))
                    {
                        this.highlightText.Dispose();
                    }
                    this.highlightText = null;
                }
                this.normalText = null;
            }

            /// <summary>
            /// The render state is disposed before the text objects, and both may be null if
            /// highlighting was off or no text was set up.
            /// </summary>
            public void Release()
            {
                if (this.renderState != null)
                {
                    this.renderState.Dispose();
                }
                this.ReleaseFonts();
            }
        }
    }
}
