/*
 * A Windows Forms bar docked to the bottom of a host control. It shows previous, play/pause and
 * next buttons, a numbered cell for each chart, and a wider active tab holding the current chart's
 * name and a close glyph. MeasureLabels and CalculateWidth turn the chart names and the host width
 * into one of four layouts, and OnHostResize or ApplyBounds then place the bar. OnPaint draws that
 * layout and records the active tab's left edge and the tabs' right end, which HitTest reads to
 * turn mouse positions into clicks, hover state and tooltips. Accessibility objects expose the
 * three buttons and each tab as selectable children.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ValnoVo
{
    /// <summary>
    /// Acts as an IPanelLayout: ApplyBounds inserts the bar into the host, reserves its height and
    /// subscribes to host resizes, and Apply removes it and unsubscribes.
    /// </summary>
    internal class PaginationControl : Control, IPanelLayout
    {
        /// <summary>
        /// Height the bar is given in ApplyBounds.
        /// </summary>
        private const int BarHeight = 20;

        /// <summary>
        /// Width of each numbered chart cell; it is also the smallest width a label can get.
        /// </summary>
        private const int TabWidth = 16;

        /// <summary>
        /// Extra width given to a labelled active tab; OnPaint takes it back off the text rectangle
        /// so the name stays clear of the close glyph.
        /// </summary>
        private const int TabPadding = 12;

        /// <summary>
        /// Horizontal space reserved for the three-button group, to the left of the first tab.
        /// </summary>
        private const int ButtonsWidth = 68;

        private const int ButtonsHeight = 19;

        /// <summary>
        /// Offset of the button frame from the left edge of the drawn region, used by both painting
        /// and hit testing.
        /// </summary>
        private const int ButtonsOffset = 10;

        /// <summary>
        /// Added to every computed width before it is stored in currentWidth.
        /// </summary>
        private const int WidthMargin = 4;

        private IContainer components;

        /// <summary>
        /// Buttons, every numbered cell and padding, with no name shown; for 5 charts this is 68 +
        /// 5*16 + 12 = 160.
        /// </summary>
        private int fullWidth;

        /// <summary>
        /// Width of fullWidth after the active cell is widened to the longest measured name.
        /// </summary>
        private int labeledWidth;

        /// <summary>
        /// Width of the buttons plus a labelled tab, with no numbered cells.
        /// </summary>
        private int labelOnlyWidth;

        /// <summary>
        /// Width of the longest item name plus 8 pixels, never below TabWidth.
        /// </summary>
        private int labelWidth;

        private GlobalInfo globalInfo;

        private Color accentColor;

        private Color backgroundColor;

        private Color textColor;

        private Color lineColor;

        private Color activeTabColor;

        /// <summary>
        /// Set by SetSize so that the next host resize re-measures the labels before laying out.
        /// </summary>
        private bool sizeChanged;

        private bool showLabel;

        private bool showTabs;

        private ToolTip toolTip;

        private string toolTipText;

        private Control host;

        private bool drawFrame;

        /// <summary>
        /// Width of the right-aligned region holding buttons and tabs, margin included; painting
        /// and hit testing both measure from Width minus this value.
        /// </summary>
        private int currentWidth;

        /// <summary>
        /// -1 when no button is hot, otherwise 0 to 2 in the same order as the first three
        /// TabHitArea values.
        /// </summary>
        private int hotButton;

        /// <summary>
        /// True in the narrowest layout, where the active tab gets whatever space is left after the
        /// buttons.
        /// </summary>
        private bool labelOnly;

        private bool closeHover;

        /// <summary>
        /// Set only while painting, so HitTest and CloseButtonBounds use the position from the last
        /// paint.
        /// </summary>
        private int activeTabLeft;

        /// <summary>
        /// Chosen by CalculateWidth for the current layout.
        /// </summary>
        private int activeTabWidth;

        /// <summary>
        /// Right end of the last numbered cell after the active tab; HitTest ignores positions at
        /// or past it.
        /// </summary>
        private int tabsRight;

        private int tabsEnd;

        /// <summary>
        /// The constructor sets this false; when true, colors come from the desktop colorization
        /// and the bar is inset and framed.
        /// </summary>
        private bool isGlass;

        /// <summary>
        /// Read from DwmGetColorizationColor in ApplyBounds and turned into line and glow colors by
        /// UpdateColors.
        /// </summary>
        private Color colorizationColor;

        private Color glowColor;

        /// <summary>
        /// Owned by this control; ApplyBounds disposes the previous font each time it creates a new
        /// one.
        /// </summary>
        private Font uiFont;

        public PaginationControl(GlobalInfo info, Control hostControl)
        {
            this.host = hostControl;
            this.components = new Container();
            this.globalInfo = info;
            this.hotButton = -1;
            this.isGlass = false;
            // Painting is done entirely in OnPaint with double buffering, and ResizeRedraw
            // repaints the whole bar on each size change.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.toolTip = new ToolTip(this.components);
            // Placeholder text; OnMouseMove replaces it with text for the area under the cursor.
            this.toolTip.SetToolTip(this, "Test");
            this.toolTip.AutoPopDelay = 2000;
            base.AccessibleName = "PaginationControl";
            // UpdateDockState zeroes currentWidth and calls OnHostResize, so the bar is already
            // positioned against the host's client size when construction ends.
            this.UpdateDockState();
        }

        /// <summary>
        /// Recomputes the three layout widths from the chart count and the widest item name.
        /// Example with 5 charts and a longest name measuring 90.4 px: fullWidth 160, labelWidth
        /// 98, labeledWidth 160 + 98 - 16 = 242, labelOnlyWidth 98 + 68 = 166.
        /// </summary>
        private void MeasureLabels()
        {
            int numCharts = this.globalInfo.NumCharts;
            this.fullWidth = ButtonsWidth + numCharts * TabWidth + TabPadding;
            // A temporary Graphics for measuring only; it is disposed at the end of the method.
            Graphics graphics = base.CreateGraphics();
            double maxWidth = 0.0;
            Font font = this.Font;
            foreach (DataItem item in this.globalInfo.Items)
            {
                string name = item.Name;
                SizeF size = graphics.MeasureString(name, font);
                maxWidth = Math.Max(maxWidth, (double)size.Width);
            }
            // The cast drops the fraction and 8 pixels are added as margin; with no items, or only
            // very short names, the floor keeps the label at 16, so labeledWidth equals fullWidth.
            this.labelWidth = Math.Max((int)maxWidth + 8, TabWidth);
            // The active chart's numbered cell is replaced by the label, so one TabWidth is taken
            // back out.
            this.labeledWidth = this.fullWidth + this.labelWidth - TabWidth;
            this.labelOnlyWidth = this.labelWidth + ButtonsWidth;
            graphics.Dispose();
        }

        private GlobalInfo Info
        {
            get
            {
                return this.globalInfo;
            }
        }

        /// <summary>
        /// Runs before every paint and during ApplyBounds, so changes in the ambient colors show on
        /// the next repaint.
        /// </summary>
        private void UpdateColors()
        {
            IAmbientDisplay display = (IAmbientDisplay)this.globalInfo.m_currBaseInfo.GetService(typeof(IAmbientDisplay));
            this.accentColor = display.GetElementColor(ElementColor.AxesAndGridlines);
            this.backgroundColor = display.GetElementColor(ElementColor.AlternateBackground);
            this.textColor = display.GetElementColor(ElementColor.AxisLabels);
            this.lineColor = display.GetElementColor(ElementColor.Border);
            this.activeTabColor = display.GetElementColor(ElementColor.Background);
            if (this.isGlass)
            {
                // In glass mode the border and glow colors come from the colorization color
                // instead of the ambient display.
                HsvColor baseColor = HsvColor.FromColor(this.colorizationColor);
                // Folds the colorization alpha into saturation before making the color opaque; an
                // alpha of 128 leaves about half the saturation.
                baseColor.Saturation = baseColor.Saturation * baseColor.Alpha / 255.0;
                baseColor.Alpha = 255;
                HsvColor darkColor = baseColor;
                // The border is the same hue at half brightness; the glow halves the saturation
                // and adds 10 to the brightness.
                darkColor.Brightness = darkColor.Brightness / 2.0;
                this.lineColor = darkColor.ToColor();
                HsvColor lightColor = baseColor;
                lightColor.Saturation = lightColor.Saturation / 2.0;
                lightColor.Brightness = lightColor.Brightness + 10.0;
                this.glowColor = lightColor.ToColor();
            }
            // The constructor does not set the SupportsTransparentBackColor style, and WinForms
            // rejects a transparent BackColor on such a control, so the system control color is
            // used instead.
            if (this.backgroundColor == Color.Transparent)
            {
                this.backgroundColor = SystemColors.Control;
            }
            this.BackColor = this.backgroundColor;
        }

        /// <summary>
        /// Picks one of four layouts against 75% of the host width and returns the width it needs;
        /// the flags are reset first so OnPaint and GetToolTipText always see the latest choice.
        /// With the widths from the MeasureLabels example and a 400 px host, available is 300:
        /// labeledWidth 242 fits, so the active tab gets 98 + 12 = 110 and 242 is returned.
        /// </summary>
        private int CalculateWidth(Size clientSize)
        {
            float ratio = 0.75f;
            int available = (int)(ratio * clientSize.Width);
            this.showLabel = true;
            this.showTabs = true;
            this.labelOnly = false;
            if (this.labeledWidth < available)
            {
                this.activeTabWidth = this.labelWidth + TabPadding;
                return this.labeledWidth;
            }
            // Numbered cells fit but the full label does not; with a 300 px host, available is 225
            // and 65 px are left over.
            if (this.fullWidth < available)
            {
                // With 30 px or less to spare the name is dropped and a 28 px tab shows only the
                // number; for a 250 px host, available 187 leaves 27.
                if (available - this.fullWidth <= 30)
                {
                    this.showLabel = false;
                    this.activeTabWidth = 28;
                    return this.fullWidth;
                }
                // The active tab takes all the spare space plus its own numbered cell's width: 65
                // + 16 = 81 for the 300 px host, and the name is then ellipsis-trimmed in OnPaint.
                this.activeTabWidth = available - this.fullWidth + TabWidth;
                return available;
            }
            // Even the numbered cells don't fit, so only the buttons and the active tab are drawn.
            this.showTabs = false;
            if (this.labelOnlyWidth < available)
            {
                this.activeTabWidth = this.labelWidth;
                return this.labelOnlyWidth;
            }
            // Narrowest case: the tab gets what is left of the available width after the buttons.
            this.labelOnly = true;
            this.activeTabWidth = available - ButtonsWidth;
            return available;
        }

        /// <summary>
        /// Tints with the given color and leaves alpha unchanged.
        /// </summary>
        private static ImageAttributes CreateTintAttributes(Color color)
        {
            return PaginationControl.CreateTintAttributes(color, -1);
        }

        /// <summary>
        /// Starts from the identity matrix and scales R, G and B by the given color, so white mask
        /// pixels come out exactly that color and grey ones a darker shade; an alpha other than -1
        /// also scales opacity, so 96 gives about 38%.
        /// </summary>
        private static ImageAttributes CreateTintAttributes(Color color, int alpha)
        {
            ImageAttributes imageAttributes = new ImageAttributes();
            ColorMatrix colorMatrix = new ColorMatrix();
            colorMatrix.Matrix00 = color.R / 255f;
            colorMatrix.Matrix11 = color.G / 255f;
            colorMatrix.Matrix22 = color.B / 255f;
            if (alpha != -1)
            {
                colorMatrix.Matrix33 = alpha / 255f;
            }
            imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            return imageAttributes;
        }

        /// <summary>
        /// Draws a mask tinted through attributes, with black treated as transparent, then draws
        /// the optional effect image unscaled at the same spot.
        /// </summary>
        private static void DrawMaskedImage(Graphics graphics, int x, int y, Bitmap mask, Image effect, ImageAttributes attributes)
        {
            // MakeTransparent alters pixels in place, so it works on a clone and leaves the
            // caller's bitmap unchanged.
            mask = (Bitmap)mask.Clone();
            mask.MakeTransparent(Color.Black);
            graphics.DrawImage(mask, new Rectangle(x, y, mask.Width, mask.Height), 0, 0, mask.Width, mask.Height, GraphicsUnit.Pixel, attributes);
            mask.Dispose();
            if (effect != null)
            {
                graphics.DrawImageUnscaled(effect, x, y);
            }
        }

        /// <summary>
        /// Tiles a tinted mask across width pixels, clipping the last tile; a 4 px tile over 10 px
        /// draws 4, 4 and then 2 pixels. The loop body runs once before the test, and the effect
        /// image is clipped the same way as the mask.
        /// </summary>
        private static void DrawMaskedStrip(Graphics graphics, int x, int y, int width, Bitmap mask, Image effect, ImageAttributes attributes)
        {
            mask = (Bitmap)mask.Clone();
            mask.MakeTransparent(Color.Black);
            int tileWidth = mask.Width;
            int tileHeight = mask.Height;
            int right = x + width;
            do
            {
                int drawWidth = Math.Min(tileWidth, right - x);
                graphics.DrawImage(mask, new Rectangle(x, y, drawWidth, tileHeight), 0, 0, drawWidth, tileHeight, GraphicsUnit.Pixel, attributes);
                if (effect != null)
                {
                    if (drawWidth == tileWidth)
                    {
                        graphics.DrawImageUnscaled(effect, x, y);
                    }
                    else
                    {
                        graphics.DrawImage(effect, new Rectangle(x, y, drawWidth, tileHeight), 0, 0, drawWidth, tileHeight, GraphicsUnit.Pixel);
                    }
                }
                x += tileWidth;
            }
            while (x < right);
            mask.Dispose();
        }

        /// <summary>
        /// Paints from left to right: the button group, separator and shadow, the numbered cells
        /// before the current chart, the active tab with its edges, close glyph and label, the
        /// frame, and then the cells after the current chart. Along the way it records
        /// activeTabLeft and tabsRight for HitTest.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.UpdateColors();
            Graphics graphics = e.Graphics;
            if (this.isGlass)
            {
                Brush backBrush = new SolidBrush(this.backgroundColor);
                graphics.FillRectangle(backBrush, base.ClientRectangle);
                backBrush.Dispose();
            }
            Pen linePen = new Pen(this.lineColor);
            Pen activePen = new Pen(this.activeTabColor);
            Pen glowPen = null;
            int width = base.Width;
            // Content is right-aligned within the control; at width 500 with currentWidth 246, the
            // buttons start at 254 and the first cell at 322.
            int buttonsLeft = width - this.currentWidth;
            int x = buttonsLeft + ButtonsWidth;
            int height = base.Height;
            Bitmap shadowTop = Resources.TabArea_ShadowTop;
            int shadowOffset = 1;
            if (this.isGlass)
            {
                glowPen = new Pen(this.glowColor);
            }
            GadgetPanel.DrawCellFrame(graphics, buttonsLeft + ButtonsOffset, 0, ButtonsWidth, 0, false, this.globalInfo.IsPlaying, this.hotButton, true, true, this.textColor, ButtonsHeight);
            int separatorX = buttonsLeft;
            // In glass mode a one-pixel glow is drawn first and the separator moves one pixel
            // right of it.
            if (this.isGlass)
            {
                graphics.DrawLine(glowPen, separatorX, 1, separatorX, height - 1);
                separatorX++;
            }
            graphics.DrawLine(linePen, separatorX, 0, separatorX, height - 1);
            int tileLeft;
            int tileWidth;
            // A floating bar shades only the right-aligned region; a docked bar shades its full
            // width.
            if (this.globalInfo.Floating)
            {
                tileLeft = buttonsLeft;
                tileWidth = base.Width - buttonsLeft;
            }
            else
            {
                tileLeft = 0;
                tileWidth = base.Width;
            }
            AppHelpers.DrawTiledImage(graphics, shadowTop, shadowOffset, tileLeft, tileWidth);
            int current = this.globalInfo.CurrentChart;
            int count = this.globalInfo.NumCharts;
            Font font = this.Font;
            Brush textBrush = new SolidBrush(this.textColor);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            Rectangle cell = new Rectangle(x, 2, TabWidth, height);
            // Draws "1" up to the current chart's own number for the charts before it, leaving x
            // at the active tab's left edge; for CurrentChart 2 it draws "1" and "2", so x ends 32
            // px later.
            if (this.showTabs)
            {
                for (int index = 0; index < current; index++)
                {
                    graphics.DrawString((index + 1).ToString(), font, textBrush, cell, format);
                    x += TabWidth;
                    cell.X = x;
                }
            }
            int lineY = 0;
            if (this.isGlass)
            {
                graphics.DrawLine(activePen, 0, 0, width, 0);
                lineY++;
            }
            // The top border is drawn in two parts, stopping here at the active tab and resuming
            // after it, so the active tab has no top line.
            graphics.DrawLine(linePen, 0, lineY, x, lineY);
            Bitmap shadowSides = Resources.TabArea_ShadowSides;
            int tabWidth = this.activeTabWidth;
            Brush tabBrush = new SolidBrush(this.activeTabColor);
            SmoothingMode smoothingMode = graphics.SmoothingMode;
            // Anti-aliasing is turned off so the fill keeps pixel-exact edges against the masks,
            // and the previous mode is put back afterwards.
            graphics.SmoothingMode = SmoothingMode.None;
            graphics.FillRectangle(tabBrush, x + 1, 0, tabWidth - 1, height - 3);
            graphics.SmoothingMode = smoothingMode;
            tabBrush.Dispose();
            this.activeTabLeft = x;
            graphics.DrawImageUnscaled(shadowSides, x - shadowSides.Width, 0);
            // Masks tinted with the border color draw the tab's left, bottom and right outline.
            ImageAttributes imageAttributes = PaginationControl.CreateTintAttributes(this.lineColor);
            PaginationControl.DrawMaskedImage(graphics, x, 0, Resources.ActiveTab_LeftMask, Resources.ActiveTab_LeftEffect, imageAttributes);
            PaginationControl.DrawMaskedStrip(graphics, x + 4, height - 3, tabWidth - 5, Resources.ActiveTab_BottomMask, Resources.ActiveTab_BottomEffect, imageAttributes);
            PaginationControl.DrawMaskedImage(graphics, x + tabWidth - 1, 0, Resources.ActiveTab_RightMask, Resources.ActiveTab_RightEffect, imageAttributes);
            imageAttributes.Dispose();
            if (this.closeHover)
            {
                // The close glyph sits 13 px from the tab's right edge at y 4, the same place
                // CloseButtonBounds tests.
                graphics.DrawImageUnscaled(Resources.CloseTabHover, x + tabWidth - 13, 4);
            }
            else
            {
                Image image = Resources.CloseTab;
                // Without hover the glyph takes the text color at alpha 96.
                ImageAttributes closeAttributes = PaginationControl.CreateTintAttributes(this.textColor, 96);
                graphics.DrawImage(image, new Rectangle(x + tabWidth - 13, 4, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, closeAttributes);
                closeAttributes.Dispose();
            }
            graphics.DrawImageUnscaled(shadowSides, x + tabWidth + 1, 0);
            // The text cell now spans the whole tab, shifted up one pixel and two pixels taller.
            cell.Y = -1;
            cell.Height += 2;
            cell.Width = tabWidth;
            string text;
            // The name of the current chart is shown when the layout allows it, otherwise its
            // one-based number; an empty name also falls back to the number, so CurrentChart 2
            // shows "3".
            if (this.showLabel)
            {
                text = this.globalInfo.Items[this.globalInfo.CurrentChart].Name;
                if (string.IsNullOrEmpty(text))
                {
                    text = (current + 1).ToString();
                }
            }
            else
            {
                text = (current + 1).ToString();
            }
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.FormatFlags |= StringFormatFlags.NoWrap;
            // Narrowed by TabPadding so the trimmed text stops short of the close glyph, then
            // widened again.
            cell.Width -= TabPadding;
            graphics.DrawString(text, font, textBrush, cell, format);
            cell.Width += TabPadding;
            // Turns wrapping and trimming back off so the remaining numbered cells are drawn as
            // before.
            format.FormatFlags &= ~StringFormatFlags.NoWrap;
            format.Trimming = StringTrimming.None;
            // Draws the bottom and right edges of the frame; in glass mode the glow takes the
            // outer pixels and the border line moves one pixel inward.
            if (this.drawFrame)
            {
                int frameY = height - 1;
                int frameLeft = buttonsLeft;
                int frameRight = width - 1;
                if (this.isGlass)
                {
                    graphics.DrawLine(glowPen, frameLeft, frameY, width - 1, frameY);
                    graphics.DrawLine(glowPen, frameRight, 0, frameRight, frameY);
                    frameY--;
                    frameLeft++;
                    frameRight--;
                }
                graphics.DrawLine(linePen, frameLeft, frameY, frameRight, frameY);
                graphics.DrawLine(linePen, frameRight, 0, frameRight, frameY);
            }
            // The cells after the active tab start one pixel past its right edge.
            x += tabWidth + 1;
            lineY = 0;
            if (this.isGlass)
            {
                graphics.DrawLine(activePen, 0, lineY, width, lineY);
                lineY++;
            }
            graphics.DrawLine(linePen, x, lineY, width, lineY);
            if (this.showTabs)
            {
                cell.X = x;
                cell.Width = TabWidth;
                cell.Y = 2;
                // Brings the cell back to y 2 and the control's height, undoing the earlier
                // two-pixel enlargement.
                cell.Height -= 2;
                for (int index = current + 1; index < count; index++)
                {
                    graphics.DrawString((index + 1).ToString(), font, textBrush, cell, format);
                    x += TabWidth;
                    cell.X = x;
                }
            }
            // Records where the last cell ends, so HitTest treats anything to the right of it as
            // empty.
            this.tabsRight = x;
            this.tabsEnd = x;
            linePen.Dispose();
            activePen.Dispose();
            if (glowPen != null)
            {
                glowPen.Dispose();
            }
            textBrush.Dispose();
            format.Dispose();
        }

        /// <summary>
        /// Shows a wait cursor while the chart selection moves by delta.
        /// </summary>
        private void MoveBy(int delta)
        {
            base.Cursor = Cursors.WaitCursor;
            this.globalInfo.MoveCurrent(delta);
            base.Cursor = Cursors.Default;
        }

        private void TogglePlay()
        {
            this.globalInfo.PlayPause();
            // Only the button region is invalidated, and Update repaints it straight away so the
            // play/pause glyph changes at once.
            Invalidate(new Rectangle(base.Width - this.currentWidth, 0, ButtonsWidth, base.Height));
            Update();
        }

        private void SelectTab(int index)
        {
            base.Cursor = Cursors.WaitCursor;
            // Loads the chosen chart with default ToolFlags, under a wait cursor.
            this.globalInfo.LoadMulti(index, default(ToolFlags));
            base.Cursor = Cursors.Default;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int index;
            // Clicks go through the same HitTest as hover; Outside and Nothing do nothing.
            PaginationControl.TabHitArea area = this.HitTest(e.X, e.Y, out index);
            switch (area)
            {
                case PaginationControl.TabHitArea.PreviousButton:
                    this.MoveBy(-1);
                    return;
                case PaginationControl.TabHitArea.PlayPauseButton:
                    this.TogglePlay();
                    return;
                case PaginationControl.TabHitArea.NextButton:
                    this.MoveBy(1);
                    return;
                case PaginationControl.TabHitArea.TabItem:
                    this.SelectTab(index);
                    return;
                case PaginationControl.TabHitArea.CloseButton:
                    // For the close button HitTest returns CurrentChart as the index, so the
                    // active chart is removed.
                    this.globalInfo.RemoveItem(index);
                    break;
            }
        }

        /// <summary>
        /// Repaints the button region only when the hot button actually changes, not on every mouse
        /// move.
        /// </summary>
        private void SetHotButton(int button)
        {
            if (button != this.hotButton)
            {
                this.hotButton = button;
                this.Invalidate(new Rectangle(this.Width - this.currentWidth, 0, this.currentWidth, this.Height));
            }
        }

        /// <summary>
        /// An 11 x 10 box matching where OnPaint draws the close glyph, taken from the last painted
        /// tab position.
        /// </summary>
        private Rectangle CloseButtonBounds
        {
            get
            {
                return new Rectangle(this.activeTabLeft + this.activeTabWidth - 13, 4, 11, 10);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool wasHover = this.closeHover;
            this.closeHover = false;
            int index;
            PaginationControl.TabHitArea area = this.HitTest(e.X, e.Y, out index);
            if (area == PaginationControl.TabHitArea.CloseButton)
            {
                this.closeHover = true;
            }
            if (wasHover != this.closeHover)
            {
                // Only the glyph area is repainted, and only when the hover state flips.
                this.Invalidate(this.CloseButtonBounds);
            }
            int button = -1;
            // Relies on the first three TabHitArea values being 0 to 2, the same indices hotButton
            // uses.
            if (area >= PaginationControl.TabHitArea.PreviousButton && area <= PaginationControl.TabHitArea.NextButton)
            {
                button = (int)area;
            }
            this.SetHotButton(button);
            string text = this.GetToolTipText(area, index);
            // The tooltip is reassigned only when its text changes.
            if (text != this.toolTipText)
            {
                this.toolTipText = text;
                this.toolTip.SetToolTip(this, text);
            }
        }

        /// <summary>
        /// Clears close-glyph hover and the hot button so nothing stays highlighted after the
        /// pointer leaves.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.closeHover)
            {
                this.closeHover = false;
                this.Invalidate(this.CloseButtonBounds);
            }
            this.SetHotButton(-1);
        }

        /// <summary>
        /// Outside means the body of the active tab, with index set to CurrentChart; the full name
        /// is added to the group text when the tab shows only a number or sits in the narrowest
        /// layout.
        /// </summary>
        private string GetToolTipText(PaginationControl.TabHitArea area, int index)
        {
            switch (area)
            {
                case PaginationControl.TabHitArea.PreviousButton:
                    return "Previous Item";
                case PaginationControl.TabHitArea.PlayPauseButton:
                    return "Play/Pause";
                case PaginationControl.TabHitArea.NextButton:
                    return "Next Item";
                case PaginationControl.TabHitArea.TabItem:
                    return this.globalInfo.Items[index].Name;
                case PaginationControl.TabHitArea.Outside:
                    if (!this.showLabel || (this.labelOnly && !this.showTabs))
                    {
                        return this.globalInfo.Items[index].Name + "\r\nGroup:" + this.globalInfo.Group;
                    }
                    return "Group:" + this.globalInfo.Group;
                case PaginationControl.TabHitArea.CloseButton:
                    return "Close Tab (Ctrl-W)";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps a point to an area and a chart index by walking left to right through the regions
        /// recorded at the last paint; index stays -1 unless a chart is hit. The vertical position
        /// only matters for the buttons and the close glyph.
        /// </summary>
        private PaginationControl.TabHitArea HitTest(int x, int y, out int index)
        {
            index = -1;
            int buttonsLeft = base.Width - this.currentWidth;
            if (x < buttonsLeft)
            {
                return PaginationControl.TabHitArea.Nothing;
            }
            int tabsLeft = buttonsLeft + ButtonsWidth;
            if (x < tabsLeft)
            {
                // The button index comes from GadgetPanel and is cast straight to the enum, so
                // only 0 to 2 are accepted.
                int button = GadgetPanel.ComputeFittedWidth(x, buttonsLeft + ButtonsOffset, y, 0, ButtonsHeight);
                if (button == -1 || button > 2)
                {
                    return PaginationControl.TabHitArea.Nothing;
                }
                return (PaginationControl.TabHitArea)button;
            }
            if (x < this.activeTabLeft)
            {
                // A cell before the active tab: with tabsLeft 322, x = 340 gives index 1, the
                // second chart. When the cells are hidden, activeTabLeft equals tabsLeft and this
                // branch never matches.
                index = (x - tabsLeft) / TabWidth;
                return PaginationControl.TabHitArea.TabItem;
            }
            int activeTabRight = this.activeTabLeft + this.activeTabWidth;
            if (x < activeTabRight)
            {
                index = this.globalInfo.CurrentChart;
                Rectangle closeBounds = this.CloseButtonBounds;
                if (!closeBounds.Contains(x, y))
                {
                    return PaginationControl.TabHitArea.Outside;
                }
                return PaginationControl.TabHitArea.CloseButton;
            }
            if (x >= this.tabsRight)
            {
                return PaginationControl.TabHitArea.Nothing;
            }
            // A cell after the active tab: with CurrentChart 2, activeTabRight 460 and x 470, the
            // index is 3 + 10/16 = 3; an index past the last chart gives Nothing.
            index = this.globalInfo.CurrentChart + 1 + (x - activeTabRight) / TabWidth;
            if (index >= this.globalInfo.NumCharts)
            {
                index = -1;
                return PaginationControl.TabHitArea.Nothing;
            }
            return PaginationControl.TabHitArea.TabItem;
        }

        /// <summary>
        /// Marks the labels for re-measuring and lays the bar out again; OnHostResize sees the flag
        /// and calls MeasureLabels.
        /// </summary>
        void IPanelLayout.SetSize(Size size)
        {
            this.sizeChanged = true;
            this.UpdateDockState();
        }

        void IPanelLayout.Place(ItemKind kind, BaseInfo info, int column, int row)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Recomputes the layout width for the host's current size and moves the bar only when that
        /// width changes. The bar always sits on the host's bottom edge. Floating or glass bars are
        /// only as wide as their content and anchored right, with glass inset a further 16 px;
        /// docked bars span the host.
        /// </summary>
        private void OnHostResize(object sender, EventArgs e)
        {
            if (this.sizeChanged)
            {
                this.MeasureLabels();
            }
            Size clientSize = this.host.ClientSize;
            int newWidth = this.CalculateWidth(clientSize);
            newWidth += WidthMargin;
            if (this.currentWidth == newWidth)
            {
                return;
            }
            this.host.SuspendLayout();
            this.Top = clientSize.Height - this.Height;
            if (this.globalInfo.Floating || this.isGlass)
            {
                int left = clientSize.Width - newWidth;
                if (this.isGlass)
                {
                    left -= 16;
                }
                this.Left = left;
                this.Width = newWidth;
                this.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            }
            else
            {
                this.Left = 0;
                this.Width = clientSize.Width;
                this.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            }
            this.host.ResumeLayout();
            this.currentWidth = newWidth;
        }

        /// <summary>
        /// Decides whether the right and bottom frame is drawn: always when undocked from the
        /// sidebar or in glass mode, otherwise when floating or when Aero is off. Zeroing
        /// currentWidth then forces OnHostResize to relayout, because the width it computes always
        /// includes the 4 px margin and so cannot match.
        /// </summary>
        public void UpdateDockState()
        {
            if (this.globalInfo.RunningMode == RunningMode.SidebarUndocked)
            {
                this.drawFrame = true;
            }
            else if (this.isGlass)
            {
                this.drawFrame = true;
            }
            else
            {
                this.drawFrame = this.globalInfo.Floating || !AppHelpers.IsAeroEnabled();
            }
            this.currentWidth = 0;
            this.OnHostResize(null, EventArgs.Empty);
        }

        void IPanelLayout.Clear()
        {
            this.UpdateDockState();
        }

        /// <summary>
        /// Sets up the bar inside bounds: refreshes the font, colors and measurements, places the
        /// bar at the bottom, inserts it at the front of the host's children and subscribes to
        /// resizes. The bounds given back lose the bar's height less one pixel, so a 300 px area
        /// becomes 281 px (282 in glass mode), overlapping the bar by one pixel.
        /// </summary>
        void IPanelLayout.ApplyBounds(ref Rectangle bounds)
        {
            int height = BarHeight;
            if (!this.globalInfo.Floating && this.isGlass)
            {
                int color;
                int opaque;
                // A docked glass bar takes its colors from the current desktop colorization.
                NativeMethods.DwmGetColorizationColor(out color, out opaque);
                this.colorizationColor = Color.FromArgb(color);
            }
            Font previousFont = this.uiFont;
            // A new 8 pt font in the configured UI face; the previous one is disposed only after
            // the replacement is assigned.
            this.uiFont = new Font(Settings.FontUI, 8f);
            this.Font = this.uiFont;
            if (previousFont != null)
            {
                previousFont.Dispose();
            }
            this.UpdateColors();
            this.MeasureLabels();
            int width = this.CalculateWidth(bounds.Size);
            width += WidthMargin;
            int top = bounds.Height - height;
            if (this.globalInfo.Floating || this.isGlass)
            {
                int left = bounds.Width - width;
                if (this.isGlass)
                {
                    left -= 16;
                }
                this.Location = new Point(left, top);
                this.Size = new Size(width, height);
                this.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            }
            else
            {
                this.Location = new Point(0, top);
                this.Size = new Size(bounds.Width, height);
                this.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            }
            this.currentWidth = width;
            bounds.Height -= this.Height - 1;
            Control.ControlCollection controls = this.host.Controls;
            this.host.SuspendLayout();
            controls.Add(this);
            // Child index 0 puts the bar on top of the host's other controls in the z-order.
            controls.SetChildIndex(this, 0);
            if (!this.globalInfo.Floating && this.isGlass)
            {
                // Extends the glass frame up from the bottom by the bar's height less one, and
                // makes the host black.
                AppHelpers.ExtendGlassFrame(this.host, 0, 0, 0, height - 1);
                this.host.BackColor = Color.Black;
            }
            this.host.ResumeLayout();
            // Apply removes this handler again.
            this.host.Resize += this.OnHostResize;
            if (this.isGlass)
            {
                bounds.Height += 1;
            }
        }

        /// <summary>
        /// Reverses ApplyBounds by removing the bar from the host and stopping resize tracking.
        /// </summary>
        void IPanelLayout.Apply()
        {
            this.host.Controls.Remove(this);
            this.host.Resize -= this.OnHostResize;
        }

        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return new PaginationControl.ToolbarAccessibleObject(this);
        }

        /// <summary>
        /// Exposes the bar as a toolbar whose children are the three buttons followed by one entry
        /// per chart. The child count is fixed from NumCharts when this object is created, and
        /// children are built on first request and cached.
        /// </summary>
        internal class ToolbarAccessibleObject : Control.ControlAccessibleObject
        {
            private PaginationControl owner;

            private Control.ControlAccessibleObject[] children;

            internal ToolbarAccessibleObject(PaginationControl control) : base(control)
            {
                this.owner = control;
                this.children = new Control.ControlAccessibleObject[this.owner.Info.NumCharts + 3];
            }

            public override AccessibleRole Role
            {
                get
                {
                    return AccessibleRole.ToolBar;
                }
            }

            public override int GetChildCount()
            {
                return this.children.Length;
            }

            public override AccessibleObject GetChild(int index)
            {
                // An out-of-range index returns null instead of throwing.
                if (index < 0 || index >= this.GetChildCount())
                {
                    return null;
                }
                Control.ControlAccessibleObject child = this.children[index];
                if (child == null)
                {
                    child = new PaginationControl.TabAccessibleObject(this.owner, index, this);
                    this.children[index] = child;
                }
                return child;
            }
        }

        /// <summary>
        /// One accessible child: indices 0 to 2 are the previous, play/pause and next buttons, and
        /// each index from 3 up is the chart index plus 3. Selecting a child runs the same action
        /// as clicking it.
        /// </summary>
        internal class TabAccessibleObject : Control.ControlAccessibleObject
        {
            private PaginationControl owner;

            private int index;

            private PaginationControl.ToolbarAccessibleObject parent;

            internal TabAccessibleObject(PaginationControl control, int itemIndex, PaginationControl.ToolbarAccessibleObject toolbar) : base(control)
            {
                this.owner = control;
                this.index = itemIndex;
                this.parent = toolbar;
            }

            public override AccessibleRole Role
            {
                get
                {
                    return AccessibleRole.PushButton;
                }
            }

            public override AccessibleObject Parent
            {
                get
                {
                    return this.parent;
                }
            }

            public override string Name
            {
                get
                {
                    switch (this.index)
                    {
                        case 0:
                            return "Previous";
                        case 1:
                            return "PlayPause";
                        case 2:
                            return "Next";
                        default:
                            // The tab number here is the zero-based chart index, while the painted
                            // cells show one-based numbers.
                            return "Tab " + (this.index - 3).ToString();
                    }
                }
                // Assigned names are ignored; the name always comes from the index.
                set
                {
                }
            }

            public override void Select(AccessibleSelection flags)
            {
                switch (this.index)
                {
                    case 0:
                        this.owner.MoveBy(-1);
                        return;
                    case 1:
                        this.owner.TogglePlay();
                        return;
                    case 2:
                        this.owner.MoveBy(1);
                        return;
                    default:
                        this.owner.SelectTab(this.index - 3);
                        return;
                }
            }
        }

        /// <summary>
        /// The order matters: the first three values double as button indices for GadgetPanel
        /// results, hotButton and the accessible children.
        /// </summary>
        private enum TabHitArea
        {
            PreviousButton,
            PlayPauseButton,
            NextButton,
            TabItem,
            Outside,
            Nothing,
            CloseButton
        }
    }
}
