using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using DravoTec.WinForms.Internal;

namespace ValnoVo
{
    /// <summary>
    /// Tab strip docked at the bottom of the parent: 68 px of previous, play/pause and next
    /// buttons, numbered tabs before the current one, the labelled current tab with a close box,
    /// then numbered tabs after it.
    /// </summary>
    internal class TabBarControl : Control, ITabBarHost
    {
        const int intWidthLeftControls = 20;
        const int intWidthIconSize = 16;
        const int intItemCloseButton = 12;
        const int intWidthButton = 68;
        const int intHeightTabBar = 19;
        const int intShadowHeight = 10;
        const int intSideShadowWidth = 4;
        System.ComponentModel.IContainer components;

        private int MaxWidth;
        private int MaxWidthWithLabels;
        private int MinWidthWithLabel;
        private int MaxWidthItemSizes;
        private GlobalInfo info;
        private Color colorButton;
        private Color colorBackground;
        private Color colorText;
        private Color colorSelectedBackground;
        private Color colorBorder;
        private bool bNeedsInit;
        private bool bIncludeLabels;
        private bool bIncludeItemDescriptions;
        private ToolTip theToolTip;
        private string sCurrentTooltip;
        private Control parent;
        private bool bIncludeTopBorder;
        private int BarWidth;
        private int selectedIndex;
        private bool bCompressed;
        private bool HoveringOverClose;
        private int ItemTabsWithoutLabel;
        private int ItemTabsWIdth;
        private int MaxWidthIncludingMaxCharts;
        private int MaxWidthIncludingMaxLabels;

        private bool m_AeroAvailable;
        private Color m_AeroBgBase;
        private Color m_AeroHighlight;

        public TabBarControl(GlobalInfo info, Control parent)
        {
            this.parent = parent;
            this.components = new System.ComponentModel.Container();

            this.info = info;

            this.selectedIndex = -1;
            this.m_AeroAvailable = false;

            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.theToolTip = new ToolTip(this.components);
            this.theToolTip.SetToolTip(this, "Test");
            this.theToolTip.AutoPopDelay = 2000;

            this.AccessibleName = "PaginationControl";
            
            this.Init();
        }

        private void MeasureItems()
        {
            int numCharts = this.info.NumCharts;
            // Width with number-only tabs. For 5 charts: 68 + 5*16 + 12 = 160.
            this.MaxWidth = intWidthButton + numCharts * intWidthIconSize + intItemCloseButton;

            Graphics graphics = this.CreateGraphics();
            double maxLabelWidth = 0d;
            Font font = this.Font;
            foreach (ChartItem item in this.info.Items)
            {
                string text = item.Text;
                SizeF size = graphics.MeasureString(text, font);
                maxLabelWidth = Math.Max(maxLabelWidth, (double)size.Width);
            }

            // Widest label plus 8 px of padding, never less than one icon width. With a 52 px
            // label this gives 60.
            this.MaxWidthItemSizes = Math.Max((int)maxLabelWidth + 8, intWidthIconSize);
            // The current tab grows from 16 px to the label width. Continuing the example: 160 +
            // 60 - 16 = 204.
            this.MaxWidthWithLabels = this.MaxWidth + this.MaxWidthItemSizes - intWidthIconSize;
            // Buttons plus only the labelled tab, with no numbered tabs: 60 + 68 = 128.
            this.MinWidthWithLabel = this.MaxWidthItemSizes + intWidthButton;
            graphics.Dispose();
        }

        private GlobalInfo Info
        {
            get
            {
                return this.info;
            }
        }

        /// <summary>
        /// Colors are read again from the ambient display on every paint, so theme changes show up
        /// without restyling.
        /// </summary>
        private void GetEffectiveBaseInfo()
        {
            IAmbientDisplay display = (IAmbientDisplay)this.info.m_currBaseInfo.GetService(typeof(IAmbientDisplay));
            this.colorButton = display.GetElementColor((ElementColor)4);
            this.colorBackground = display.GetElementColor((ElementColor)1);
            this.colorText = display.GetElementColor((ElementColor)8);
            this.colorSelectedBackground = display.GetElementColor((ElementColor)3);
            this.colorBorder = display.GetElementColor((ElementColor)0);

            if (this.m_AeroAvailable)
            {
                HsbColor hsb = HsbColor.FromColor(this.m_AeroBgBase);
                // Folds the DWM color's alpha into its saturation before making it opaque, so a
                // very transparent glass color gives a nearly gray tab.
                hsb.Saturation = hsb.Saturation * hsb.Alpha / 255d;
                hsb.Alpha = 255;

                HsbColor dark = hsb;
                dark.Brightness = dark.Brightness / 2d;
                this.colorSelectedBackground = dark.ToColor();

                HsbColor light = hsb;
                light.Saturation = light.Saturation / 2d;
                // Brightness is raised by a fixed 10 after halving the saturation; it is not
                // clamped here.
                light.Brightness = light.Brightness + 10d;
                this.m_AeroHighlight = light.ToColor();
            }

            // A transparent background is replaced by the control color, because BackColor cannot
            // be transparent on this control.
            if (this.colorBackground == Color.Transparent)
            {
                this.colorBackground = SystemColors.Control;
            }
            this.BackColor = this.colorBackground;
        }

        /// <summary>
        /// Picks a layout from four tiers and sets the label flags and the current tab width. The
        /// bar may use up to 75% of the width: an 800 px window gives 600.
        /// </summary>
        private int GetSizeOfButtons(Size area)
        {
            float ratio = 0.75f;
            int available = (int)(ratio * area.Width);

            this.bIncludeLabels = true;
            this.bIncludeItemDescriptions = true;
            this.bCompressed = false;

            // Tier 1: everything fits at full label width.
            if (this.MaxWidthWithLabels < available)
            {
                this.ItemTabsWIdth = this.MaxWidthItemSizes + intItemCloseButton;
                return this.MaxWidthWithLabels;
            }

            if (this.MaxWidth < available)
            {
                // Tier 2: stretch the current tab into the free space, but only when at least 30
                // px are left over; otherwise show the current tab with a number and a fixed 28 px
                // width.
                if (available - this.MaxWidth > 30)
                {
                    this.ItemTabsWIdth = available - this.MaxWidth + intWidthIconSize;
                    return available;
                }

                this.bIncludeLabels = false;
                this.ItemTabsWIdth = 28;
                return this.MaxWidth;
            }

            // From here on the numbered tabs are dropped and only the buttons and the current tab
            // are drawn.
            this.bIncludeItemDescriptions = false;
            if (this.MinWidthWithLabel < available)
            {
                this.ItemTabsWIdth = this.MaxWidthItemSizes;
                return this.MinWidthWithLabel;
            }

            // Last tier: the current tab gets whatever is left after the buttons and can shrink to
            // zero or less; the label is then cut with an ellipsis.
            this.bCompressed = true;
            this.ItemTabsWIdth = available - intWidthButton;
            return available;
        }

        private static ImageAttributes createColorImageAttributes(Color color)
        {
            return createColorImageAttributes(color, -1);
        }

        /// <summary>
        /// Scales the R, G and B channels of a white mask by the color, which tints it. An alpha of
        /// -1 keeps the image's own alpha.
        /// </summary>
        private static ImageAttributes createColorImageAttributes(Color color, int alpha)
        {
            ImageAttributes attributes = new ImageAttributes();
            ColorMatrix matrix = new ColorMatrix();
            matrix.Matrix00 = color.R / 255f;
            matrix.Matrix11 = color.G / 255f;
            matrix.Matrix22 = color.B / 255f;
            if (alpha != -1)
            {
                matrix.Matrix33 = alpha / 255f;
            }
            attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            return attributes;
        }

        private static void drawTransparentImage(Graphics graphics, int x, int y, Bitmap mask, Image effect, ImageAttributes attributes)
        {
            // Works on a clone so that MakeTransparent does not change the shared resource bitmap.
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
        /// Tiles the mask across length pixels and crops the last tile. It is a do-while, so at
        /// least one tile is drawn even when length is 0 or negative.
        /// </summary>
        private static void drawTransparentImage(Graphics graphics, int x, int y, int length, Bitmap mask, Image effect, ImageAttributes attributes)
        {
            mask = (Bitmap)mask.Clone();
            mask.MakeTransparent(Color.Black);
            int tileWidth = mask.Width;
            int tileHeight = mask.Height;
            int end = x + length;

            do
            {
                int drawWidth = Math.Min(tileWidth, end - x);
                graphics.DrawImage(mask, new Rectangle(x, y, drawWidth, tileHeight), 0, 0, drawWidth, tileHeight, GraphicsUnit.Pixel, attributes);
                if (effect != null)
                {
                    if (drawWidth != tileWidth)
                    {
                        // A partial tile draws the effect cropped to the same width, so it never
                        // spills past the end.
                        graphics.DrawImage(effect, new Rectangle(x, y, drawWidth, tileHeight), 0, 0, drawWidth, tileHeight, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        graphics.DrawImageUnscaled(effect, x, y);
                    }
                }
                x += tileWidth;
            }
            while (x < end);

            mask.Dispose();
        }

        /// <summary>
        /// Painting also stores ItemTabsWithoutLabel and MaxWidthIncludingMaxCharts, which Hit
        /// uses; hit testing reflects the layout of the last paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs ev)
        {
            base.OnPaint(ev);

            this.GetEffectiveBaseInfo();

            Graphics graphics = ev.Graphics;

            if (this.m_AeroAvailable)
            {
                Brush b = new SolidBrush(this.colorBackground);
                graphics.FillRectangle(b, this.ClientRectangle);
                b.Dispose();
            }

            Pen pen = new Pen(this.colorSelectedBackground);
            Pen pen2 = new Pen(this.colorBorder);

            Pen bevelwhiteHighlight = null;

            int width = base.Width;
            // The bar is right-aligned in the control: buttons start BarWidth px from the right
            // edge, and the tabs start 68 px after that.
            int buttonsLeft = width - this.BarWidth;
            int tabsLeft = buttonsLeft + intWidthButton;
            int height = base.Height;

            Bitmap shadow = PresenterResources.TabArea_ShadowTop;
            int shadowOfsX = 1;

            if (this.m_AeroAvailable)
            {
                bevelwhiteHighlight = new Pen(this.m_AeroHighlight);
            }

            //Playpause stuff in the buttons
            SidebarPresenter.DrawSliderBar(graphics, buttonsLeft + 10, 0, intWidthButton, 0, false, this.info.IsPlaying, this.selectedIndex, true, true, this.colorText, ValnoVo.TabBarControl.intHeightTabBar);

            //Right edge of the tab bar
            int currPos = buttonsLeft;
            if (this.m_AeroAvailable)
            {
                graphics.DrawLine(bevelwhiteHighlight, currPos, 1, currPos, height - 1);
                currPos++;
            }
            graphics.DrawLine(pen, currPos, 0, currPos, height - 1);

            int selectedTabsSegment;

            int left;
            int shadowWidth;
            int pos;
            // When docked, the shadow runs across the full width; when floating, only across the
            // bar.
            if (!this.info.Floating)
            {
                left = 0;
                shadowWidth = this.Width;
            }
            else
            {
                left = buttonsLeft;     // condensed floating view
                shadowWidth = this.Width - buttonsLeft;

            }
            Helpers.DrawTiledImage(graphics, shadow, shadowOfsX, left, shadowWidth);

            //=========================================================
            // Draw the unselected tabs (as numbers) to the left of the selection
            int currentChart = info.CurrentChart;
            int numCharts = info.NumCharts;
            Font font = this.Font;
            Brush textBrush = new SolidBrush(this.colorText);

            StringFormat fmtCenter = new StringFormat();
            fmtCenter.Alignment = StringAlignment.Center;
            fmtCenter.LineAlignment = StringAlignment.Center;
            Rectangle rectText = new Rectangle(tabsLeft, 2, ValnoVo.TabBarControl.intWidthIconSize, height);

            // Numbered tabs are skipped when the layout dropped descriptions, so tabsLeft stays at
            // the end of the buttons.
            if (this.bIncludeItemDescriptions)
            {
                for (int passNum = 0; passNum < currentChart; passNum++)
                {
                    string text = (passNum + 1).ToString();
                    graphics.DrawString(text, font, textBrush, rectText, fmtCenter);

                    tabsLeft += intWidthIconSize;
                    rectText.X = tabsLeft;
                }
            }

            //========================================================
            // Top edge of the tab bar

            pos = 0;
            if (this.m_AeroAvailable)
            {
                graphics.DrawLine(pen2, 0, 0, width, 0);
                pos++;
            }
            graphics.DrawLine(pen, 0, pos, tabsLeft, pos);

            //=============================================================
            // The currently selected tab
            Bitmap sideShadow = PresenterResources.TabArea_ShadowSides;
            selectedTabsSegment = this.ItemTabsWIdth;

            Brush b2 = new SolidBrush(this.colorBorder);
            SmoothingMode mode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.None;
            // Antialiasing is off so the filled tab body keeps crisp edges against the masks drawn
            // over it.
            graphics.FillRectangle(b2, tabsLeft + 1, 0, (selectedTabsSegment - 1), height - 3);
            graphics.SmoothingMode = mode;
            b2.Dispose();

            
            // Start of the current tab; Hit reads it to separate the numbered tabs from the
            // current one.
            this.ItemTabsWithoutLabel = tabsLeft;
            graphics.DrawImageUnscaled(sideShadow, tabsLeft - sideShadow.Width, 0);

            // And then draw them over it
            ImageAttributes attributes = ValnoVo.TabBarControl.createColorImageAttributes(this.colorSelectedBackground);
            ValnoVo.TabBarControl.drawTransparentImage(graphics, tabsLeft, 0, PresenterResources.ActiveTab_LeftMask, PresenterResources.ActiveTab_LeftEffect, attributes);
            ValnoVo.TabBarControl.drawTransparentImage(graphics, tabsLeft + 4, height - 3, selectedTabsSegment - 5, PresenterResources.ActiveTab_BottomMask, PresenterResources.ActiveTab_BottomEffect, attributes);
            ValnoVo.TabBarControl.drawTransparentImage(graphics, tabsLeft + selectedTabsSegment - 1, 0, PresenterResources.ActiveTab_RightMask, PresenterResources.ActiveTab_RightEffect, attributes);
            attributes.Dispose();

            // Draw the close box
            if (!this.HoveringOverClose)
            {
                Image closebtn = PresenterResources.CloseTab;
                ImageAttributes closeButtonAttributes = createColorImageAttributes(this.colorText, 96);
                // Drawn in the text color at alpha 96, so it looks faded until hovered.
                graphics.DrawImage(closebtn, new Rectangle(tabsLeft + selectedTabsSegment - intItemCloseButton - 1, 4, closebtn.Width, closebtn.Height),
                  0, 0, closebtn.Width, closebtn.Height, GraphicsUnit.Pixel, closeButtonAttributes);

                closeButtonAttributes.Dispose();
            }
            else
            {
                graphics.DrawImageUnscaled(PresenterResources.CloseTabHover, tabsLeft + selectedTabsSegment - intItemCloseButton - 1, 4);
            }

            graphics.DrawImageUnscaled(sideShadow, tabsLeft + selectedTabsSegment + 1, 0);

            //Put all this in the selected tab

            string itemDescription;
            rectText.Y = -1;
            rectText.Height += 2;
            rectText.Width = selectedTabsSegment;

            // Draw the description
            if (this.bIncludeLabels)
            {
                // An empty label falls back to the 1-based chart number.
                itemDescription = this.info.Items[this.info.CurrentChart].Text;
                if (String.IsNullOrEmpty(itemDescription))
                {
                    itemDescription = (currentChart + 1).ToString();
                }
            }
            else
            {
                itemDescription = (currentChart + 1).ToString();
            }
            fmtCenter.Trimming = StringTrimming.EllipsisCharacter;
            fmtCenter.FormatFlags = fmtCenter.FormatFlags | StringFormatFlags.NoWrap;
            // Leaves 12 px on the right for the close box, then restores the width for the tabs
            // that follow.
            rectText.Width = rectText.Width - 12;
            graphics.DrawString(itemDescription, font, textBrush, rectText, fmtCenter);
            rectText.Width = rectText.Width + 12;
            // The shared StringFormat is reset so the numbered tabs after the current one are
            // neither trimmed nor left unwrapped.
            fmtCenter.FormatFlags = fmtCenter.FormatFlags & ~StringFormatFlags.NoWrap;
            fmtCenter.Trimming = StringTrimming.None;

            //==============================================================
            // Bottom edge of our widget
            if (this.bIncludeTopBorder)
            {
                pos = height - 1;
                int leftEdge = width - this.BarWidth;
                int rightEdge = this.Width - 1;

                if (this.m_AeroAvailable)
                {
                    graphics.DrawLine(bevelwhiteHighlight, leftEdge, pos, this.Width - 1, pos);
                    graphics.DrawLine(bevelwhiteHighlight, rightEdge, 0, rightEdge, pos);

                    pos--; leftEdge++; rightEdge--;
                }
                graphics.DrawLine(pen, leftEdge, pos, rightEdge, pos);
                graphics.DrawLine(pen, rightEdge, 0, rightEdge, pos);
            }

            // The extra pixel skips the right side shadow of the current tab.
            tabsLeft += selectedTabsSegment + 1;

            //==========================================================
            // Top edge of the tab bar, continued
            // Across the unselected tabs (as numbers) to the right of the highlight

            pos = 0;
            if (this.m_AeroAvailable)
            {
                graphics.DrawLine(pen2, 0, pos, width, pos);
                pos++;
            }
            graphics.DrawLine(pen, tabsLeft, pos, width, pos);

            if (this.bIncludeItemDescriptions)
            {
                rectText.X = tabsLeft;
                rectText.Width = intWidthIconSize;
                rectText.Y = 2;
                rectText.Height -= 2;

                for (int num5 = currentChart + 1; num5 < numCharts; num5++)
                {
                    string text3 = (num5 + 1).ToString();
                    graphics.DrawString(text3, font, textBrush, rectText, fmtCenter);

                    tabsLeft += intWidthIconSize;
                    rectText.X = tabsLeft;
                }
            }
            //========================================================

            this.MaxWidthIncludingMaxCharts = tabsLeft;
            this.MaxWidthIncludingMaxLabels = tabsLeft;

            pen.Dispose();
            pen2.Dispose();
            if (bevelwhiteHighlight != null)
            {
                bevelwhiteHighlight.Dispose();
            }
            textBrush.Dispose();
            fmtCenter.Dispose();
        }
        private void GoToItem(int index)
        {
            base.Cursor = Cursors.WaitCursor;

            // The argument is a relative step: +1 for next, -1 for previous.
            this.info.MoveCurrent(index);

            base.Cursor = Cursors.Default;
        }
        private void PlayPause()
        {
            this.info.PlayPause();

            // Playbutton is drawn into the tab bar. Need to redraw it.
            base.Invalidate(new Rectangle(base.Width - this.BarWidth, 0, ValnoVo.TabBarControl.intWidthButton, base.Height));
            base.Update();
        }
        private void ReplaceMainChartWithItem(int passedId)
        {
            base.Cursor = Cursors.WaitCursor;

            this.info.LoadMulti(passedId, LoadFlags.None);

            base.Cursor = Cursors.Default;
        }
        protected override void OnMouseClick(MouseEventArgs ev)
        {
            base.OnMouseClick(ev);

            int indexClicked;

            ValnoVo.TabBarControl.TabRegion hit = this.Hit(ev.X, ev.Y, out indexClicked);

            switch (hit)
            {
                case TabRegion.Tab:
                    this.ReplaceMainChartWithItem(indexClicked);
                    break;
                case TabRegion.Next:
                    // Next and Previous move relative to the current chart, while a tab click
                    // loads the clicked chart by index.
                    this.GoToItem(1);
                    break;
                case TabRegion.Previous:
                    this.GoToItem(-1);
                    break;
                case TabRegion.PlayPause:
                    this.PlayPause();
                    break;
                case TabRegion.CloseButton:
                    this.info.RemoveItem(indexClicked);
                    break;
                case TabRegion.Group:
                case TabRegion.Empty:
                    // Do nothing here.
                    break;
            }
        }
        /// <summary>
        /// Only the button area is repainted, and only when the hovered button changes.
        /// </summary>
        private void SelectedIndex(int index)
        {
            if (index != this.selectedIndex)
            {
                this.selectedIndex = index;
                this.Invalidate(new Rectangle(this.Width - this.BarWidth, 0, this.BarWidth, this.Height));
            }
        }
        private Rectangle GetClosingRectangle()
        {
            // Must match where OnPaint draws the close image; both use the current tab's start and
            // width.
            return new Rectangle(this.ItemTabsWithoutLabel + this.ItemTabsWIdth - intItemCloseButton - 1, 4, intItemCloseButton - 1, intShadowHeight);
        }
        protected override void OnMouseMove(MouseEventArgs ev)
        {
            base.OnMouseMove(ev);

            int indexHovering;

            // Keeps the old hover state so the close box is repainted only on a change.
            bool hoverClose = this.HoveringOverClose;
            HoveringOverClose = false;

            TabRegion hit = Hit(ev.X, ev.Y, out indexHovering);

            if (hit == ValnoVo.TabBarControl.TabRegion.CloseButton)
            {
                HoveringOverClose = true;
            }
            if (hoverClose != HoveringOverClose)
            {
                Invalidate(GetClosingRectangle());
            }

            int sel = -1;
            // Relies on TabRegion.Previous, PlayPause and Next being 0, 1 and 2, the same numbers
            // as the button indexes used by the slider bar.
            if (((int)hit) >= 0 && ((int)hit) <= 2)  //For previous/next/playpause
                sel = (int)hit;
            SelectedIndex(sel);

            String text = GetToolTip(hit, indexHovering);

            // The tooltip is set again only when its text changes, so it does not flicker while
            // the mouse moves.
            if (text != sCurrentTooltip)
            {
                this.sCurrentTooltip = text;
                this.theToolTip.SetToolTip(this, text);
            }
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (HoveringOverClose)
            {
                Invalidate(GetClosingRectangle());
            }
            SelectedIndex(-1);
        }
        private String GetToolTip(ValnoVo.TabBarControl.TabRegion state, int id)
        {
            switch (state)
            {
                case TabRegion.Tab:
                    return this.info.Items[id].Text;

                case ValnoVo.TabBarControl.TabRegion.Next:
                    return "Next Item";

                case ValnoVo.TabBarControl.TabRegion.Previous:
                    return "Previous Item";

                case ValnoVo.TabBarControl.TabRegion.PlayPause:
                    return "Play/Pause";

                case ValnoVo.TabBarControl.TabRegion.CloseButton:
                    return "Close Tab (Ctrl-W)";

                case ValnoVo.TabBarControl.TabRegion.Group:
                    // When the current tab shows only a number, the tooltip adds the chart text
                    // that the tab cannot show.
                    if (!this.bIncludeLabels || (this.bCompressed && !this.bIncludeItemDescriptions))
                    {
                        return this.info.Items[id].Text + "\r\nGroup:" + this.info.Group;
                    }
                    else
                    {
                        return "Group:" + this.info.Group;
                    }

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the region under a point. visIndex is the chart index for tabs and the close
        /// box, and -1 otherwise.
        /// </summary>
        private ValnoVo.TabBarControl.TabRegion Hit(int X, int Y, out int visIndex)
        {
            visIndex = -1;

            int ButtonBegin = this.Width - this.BarWidth;
            if (X < ButtonBegin)
            {
                return ValnoVo.TabBarControl.TabRegion.Empty;
            }

            int TabsBegin = ButtonBegin + intWidthButton;
            int num;

            //Try to hit previous-next-playpause
            if (X < TabsBegin)
            {
                num = SidebarPresenter.HitTestSegment(X, ButtonBegin + 10, Y, 0, intHeightTabBar);
                // Only the first three segments are buttons; anything else counts as empty.
                if (num == -1 || num > 2)
                {
                    return ValnoVo.TabBarControl.TabRegion.Empty;
                }

                return (ValnoVo.TabBarControl.TabRegion)(num);   // index of hit in numeric order of buttons
            }

            // Numbered tabs to the left of the selected one
            if (X < this.ItemTabsWithoutLabel)
            {
                // For 16 px tabs, a point 40 px into the tab area maps to chart 2.
                visIndex = (X - TabsBegin) / ValnoVo.TabBarControl.intWidthIconSize;
                return ValnoVo.TabBarControl.TabRegion.Tab;
            }

            //Now goes the item descriptor!
            int naturalWidth = this.ItemTabsWithoutLabel + this.ItemTabsWIdth;
            if (X < naturalWidth)
            {
                visIndex = info.CurrentChart;

                if (this.GetClosingRectangle().Contains(X, Y))
                {
                    return ValnoVo.TabBarControl.TabRegion.CloseButton;
                }
                return TabRegion.Group;
            }

            if (X < this.MaxWidthIncludingMaxCharts)
            {
                // Counts numbered tabs after the current one; a point past the last chart gives
                // Empty.
                visIndex = info.CurrentChart + 1 + (X - naturalWidth) / intWidthIconSize;

                if (visIndex < info.NumCharts)
                {
                    return TabRegion.Tab;
                }
                visIndex = -1;
            }
            return ValnoVo.TabBarControl.TabRegion.Empty;
        }

        void ITabBarHost.Restyle(Size displayArea)
        {
            this.bNeedsInit = true;
            this.Init();
        }

        void ITabBarHost.PropertiesChanged(IpcHandlers theInfoWindow, BaseInfo theBaseInfo, int userChange, int value)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Runs on every parent resize. The layout is recomputed and applied only when the bar
        /// width changes.
        /// </summary>
        private void ForceReposition(object sender, EventArgs e)
        {
            if (this.bNeedsInit)
            {
                this.MeasureItems();
            }

            Size newSize = this.parent.ClientSize;

            int newWidth = this.GetSizeOfButtons(newSize);

            // Adds the side shadow width to the button area.
            newWidth += intSideShadowWidth;     // now will be the width of us
            if (this.BarWidth != newWidth)
            {
                this.parent.SuspendLayout();

                this.Top = newSize.Height - base.Height;
                // Floating or Aero bars are right-anchored at their own width; otherwise the
                // control spans the whole parent and only the bar area is drawn.
                if (this.info.Floating || this.m_AeroAvailable)
                {
                    int pos = newSize.Width - newWidth;
                    if (this.m_AeroAvailable)
                    {
                        // Aero layouts keep a 16 px gap from the right edge, matching Setup.
                        pos -= 16;
                    }
                    this.Left = pos;
                    base.Width = newWidth;
                    this.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
                }
                else
                {
                    this.Left = 0;
                    this.Width = newSize.Width;
                    this.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
                }

                this.parent.ResumeLayout();
                this.BarWidth = newWidth;
            }
        }
        void ITabBarHost.Prepare()
        {
            this.Init();
        }
        /// <summary>
        /// Adds the bar to the parent and shrinks the bounds height by the bar height minus 1, so
        /// the content overlaps the bar by one pixel.
        /// </summary>
        void ITabBarHost.Setup(ref Rectangle bounds)
        {
            int newSize = intHeightTabBar + 1;
            // The font must be set before MeasureItems, which measures labels with this.Font.
            Font = new Font(Settings.FontUI, 8f);

            if (!this.info.Floating && this.m_AeroAvailable)
            {
                int colorization;
                int bIsOpaque;
                NativeMethods.DwmGetColorizationColor(out colorization, out bIsOpaque);
                // The Aero base color is read only for docked windows; a floating bar keeps its
                // previous value.
                this.m_AeroBgBase = Color.FromArgb(colorization);
            }

            this.GetEffectiveBaseInfo();
            this.MeasureItems();

            int buttonWidth = this.GetSizeOfButtons(bounds.Size);
            buttonWidth = buttonWidth + intSideShadowWidth;

            int pos = bounds.Height - newSize;

            if (this.info.Floating || this.m_AeroAvailable)
            {
                int width = bounds.Width - buttonWidth;
                if (this.m_AeroAvailable)
                {
                    width -= 16;
                }

                this.Location = new Point(width, pos);
                base.Size = new Size(buttonWidth, newSize);
                this.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            }
            else
            {
                this.Location = new Point(0, pos);
                base.Size = new Size(bounds.Width, newSize);
                this.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            }

            this.BarWidth = buttonWidth;
            bounds.Height -= (base.Height - 1);

            Control.ControlCollection controls = this.parent.Controls;
            this.parent.SuspendLayout();
            controls.Add(this);
            // Child index 0 puts the bar on top of the content in z-order.
            controls.SetChildIndex(this, 0);

            if (!this.info.Floating && this.m_AeroAvailable)
            {
                // Extends the glass frame over the bottom bar; the black parent background is what
                // lets the glass show through.
                Helpers.ExtendFrame(this.parent, 0, 0, 0, newSize - 1);
                this.parent.BackColor = Color.Black;
            }

            this.parent.ResumeLayout();

            // ShutDown must remove this same handler; otherwise the parent keeps a reference to
            // this control.
            this.parent.Resize += new EventHandler(this.ForceReposition);

            if (this.m_AeroAvailable)
            {
                bounds.Height += 1;
            }
        }
        void ITabBarHost.ShutDown()
        {
            this.parent.Controls.Remove(this);
            this.parent.Resize -= new EventHandler(this.ForceReposition);
        }

        public void Init()
        {
            if (this.info.RunningMode == RunningMode.SidebarUndocked)
            {
                this.bIncludeTopBorder = true;
            }
            else if (this.m_AeroAvailable)
            {
                this.bIncludeTopBorder = true;
            }
            else
            {
                this.bIncludeTopBorder = this.info.Floating || !Helpers.IsCompositionEnabled();
            }

            // A zero width never equals a real width (at least 4), so the following
            // ForceReposition always applies the layout.
            this.BarWidth = 0;      // to keep us from drawing

            ForceReposition(null, EventArgs.Empty);
        }
        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return new TabBarAccessibleObject(this);
        }


        /// <summary>
        /// The children are the three buttons followed by one entry per chart. The count is fixed
        /// when created and does not follow later added or removed charts.
        /// </summary>
        internal class TabBarAccessibleObject : Control.ControlAccessibleObject
        {
            private ValnoVo.TabBarControl m_owner;

            private Control.ControlAccessibleObject[] uiAccObj;

            internal TabBarAccessibleObject(ValnoVo.TabBarControl owner)
                : base(owner)
            {
                m_owner = owner;
                this.uiAccObj = new Control.ControlAccessibleObject[m_owner.Info.NumCharts + 3];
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
                return uiAccObj.Length;
            }
            public override AccessibleObject GetChild(int index)
            {
                if (index < 0 || index >= this.GetChildCount())
                    return null;

                // Child objects are created on first request and cached.
                AccessibleObject ao = uiAccObj[index];
                if (ao == null)
                {
                    ao = new TabButtonAccessibleObject(m_owner, index, this);
                    uiAccObj[index] = (Control.ControlAccessibleObject)ao;
                }
                return ao;
            }
        }

        internal class TabButtonAccessibleObject : Control.ControlAccessibleObject
        {
            private ValnoVo.TabBarControl owner;
            private int cid;
            private TabBarControl.TabBarAccessibleObject parent;

            internal TabButtonAccessibleObject(ValnoVo.TabBarControl owner, int cid, TabBarControl.TabBarAccessibleObject parent) : base(owner)
            {
                this.owner = owner;
                this.cid = cid;
                this.parent = parent;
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
                    switch (this.cid)
                    {
                        case 0:
                            return "Previous";

                        case 1:
                            return "PlayPause";

                        case 2:
                            return "Next";
                    }

                    // Tab names are zero-based: child 3 is "Tab 0".
                    return "Tab " + (this.cid - 3).ToString();
                }
                set
                {
                }
            }
            public override void Select(AccessibleSelection flags)
            {
                switch (this.cid)
                {
                    case 0:
                        this.owner.GoToItem(-1);
                        break;

                    case 1:
                        this.owner.PlayPause();
                        break;

                    case 2:
                        this.owner.GoToItem(1);
                        break;

                    default:
                        // Children from index 3 on map to chart cid - 3.
                        this.owner.ReplaceMainChartWithItem(this.cid - 3);
                        break;
                }
            }
        }

        /// <summary>
        /// The order of the first three members must match the button indexes from
        /// SidebarPresenter.
        /// </summary>
        private enum TabRegion
        {
            Previous,
            PlayPause,
            Next,
            Tab,
            Group,
            Empty,
            CloseButton,
        };
    }
}
