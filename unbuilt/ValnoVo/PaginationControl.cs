using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;

using DravoTec.WinForms.Internal;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Bottom bar made of play buttons, numbered tabs and an active tab with its title. Measure
    /// adds it to the host and Arrange removes it.
    /// </summary>
    class PaginationControl : Control, ILayoutNode
    {
        private const int BarHeight = 20;
        private const int ToolSize = 16;
        private const int TabPadding = 12;
        private const int ItemWidth = 68;
        private const int TabWidth = 19;
        private const int ButtonOffset = 10;
        private const int OverlapShadow = 4;

        private IContainer components;

        private int normalSize;
        private int fullSize;
        private int hoverSize;
        private int compactSize;
        private GlobalInfo info;
        private Color tabColor;
        private Color background;
        private Color fontColor;
        private Color borderColor;
        private Color darkBack;
        private bool measureTabs;
        private bool tabVisible;
        private bool tabNumbersVisible;
        private ToolTip toolTip;
        private string tooltip;
        private Control childForm; // host control the bar is added to
        private bool paletteMode;
        private int currToolWidth;
        private int tabHover;
        private bool compactMode;
        private bool closeHover;
        private int dockFillTabsLeft;
        private int tabSectionWidth;
        private int dockFillTabsRight;
        private int tabsRight;
        private bool forceHalfTransparent;
        private Color glassColor;
        private Color glassMidColor;
        private Font uiFont;

        public PaginationControl(GlobalInfo info, Control childForm)
        {
            this.childForm = childForm;
            this.components = new System.ComponentModel.Container();
            
            this.info = info;
            tabHover = -1;
            forceHalfTransparent = false;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            toolTip = new ToolTip(components);
            toolTip.SetToolTip(this, "Test");
            toolTip.AutoPopDelay = 2000;
            this.AccessibleName = "PaginationControl";

            UpdateVisibility();
        }

        /// <summary>
        /// Worked numbers with 3 charts and a 50px widest title: normal=68+48+12=128, compact=58,
        /// full=128+58-16=170, hover=58+68=126.
        /// </summary>
        private void CalcNormalTabsWidth()
        {
            int charts = info.NumCharts;

            normalSize = ItemWidth + charts * ToolSize + TabPadding;
            Graphics g = CreateGraphics();
            double maxItemSize = 0.0;
            Font font = this.Font;

            foreach (GadgetMultiInfo item in info.Items)
            {
                string s = item.GetTabTitle();
                SizeF size = g.MeasureString(s, font);
                maxItemSize = Math.Max(maxItemSize, size.Width);
            }

            // Never narrower than one tab button; the +8 leaves room around the text.
            compactSize = Math.Max((int)maxItemSize + 8, ToolSize);

            // Overlap the regular tabs somewhat, we want to use that space as well
            // for the compact view
            fullSize = normalSize + compactSize - ToolSize;

            hoverSize = compactSize + ItemWidth;

            g.Dispose();
        }

        private GlobalInfo GlobalInfo
        {
            get { return info; }
        }

        private void SetColor()
        {
            IAmbientDisplay display = (IAmbientDisplay)info.m_currBaseInfo.GetService(typeof(IAmbientDisplay));
            this.tabColor = display.GetElementColor(ElementColor.ObjectBackground);
            this.background = display.GetElementColor(ElementColor.HeadBackground);
            this.fontColor = display.GetElementColor(ElementColor.TabText);
            this.borderColor = display.GetElementColor(ElementColor.FootBackground);
            this.darkBack = display.GetElementColor(ElementColor.PlotBackground);

            if (forceHalfTransparent)
            {
                ColorModel glass = ColorModel.FromColor(glassColor);
                // Premultiplies luminance by alpha, so a faint glass tint gives a darker, opaque
                // base colour.
                glass.Luminance = glass.Luminance * glass.Alpha / 255d;
                glass.Alpha = 255;

                ColorModel border = glass;
                border.Saturation = border.Saturation / 2d;
                borderColor = border.ToColor();

                ColorModel mid = glass;
                mid.Luminance = mid.Luminance / 2d;
                mid.Saturation = mid.Saturation + 10d;
                glassMidColor = mid.ToColor();
            }

            // A transparent head background would paint nothing, so the system control colour is
            // used instead.
            if (background == System.Drawing.Color.Transparent)
            {
                background = System.Drawing.SystemColors.Control;
            }

            this.BackColor = this.background;
        }

        /// <summary>
        /// Uses 75% of the panel width. It tries, in order, full titles with numbers, a stretched
        /// active tab, a narrow active tab, then hover size, and falls back to compact mode. Sets
        /// tabSectionWidth as a side effect.
        /// </summary>
        private int CalculateWidth(Size panelSize)
        {
            float w = 0.75f;
            int tabSpace = (int)(w*panelSize.Width);
            tabVisible = true;
            tabNumbersVisible = true;
            compactMode = false;

            // Now check whether we still have enough space
            if (fullSize < tabSpace)
            {
                tabSectionWidth = compactSize + TabPadding;
                return fullSize;
            }

            if (normalSize < tabSpace)
            {
                // Stretches the active tab only when more than 30px are spare; otherwise the title
                // is hidden and the tab shows just its number.
                if (tabSpace - normalSize > 30)
                {
                    tabSectionWidth = tabSpace - normalSize + ToolSize;
                    return tabSpace;
                }

                tabVisible = false;
                tabSectionWidth = 28;
                return normalSize;
            }

            tabNumbersVisible = false;
            if (hoverSize < tabSpace)
            {
                tabSectionWidth = compactSize;
                return hoverSize;
            }

            compactMode = true;
            tabSectionWidth = tabSpace - ItemWidth;
            return tabSpace;
        }

        static ImageAttributes MakeTintingEffect(Color clr)
        {
            return MakeTintingEffect(clr, -1);
        }
        static ImageAttributes MakeTintingEffect(Color tintClr, int alpha)
        {
            ImageAttributes ia = new ImageAttributes();
            ColorMatrix cm = new ColorMatrix();
            cm.Matrix00 = tintClr.R/255.0f;
            cm.Matrix11 = tintClr.G/255.0f;
            cm.Matrix22 = tintClr.B/255.0f;
            // An alpha of -1 keeps the matrix's default opacity.
            if (alpha != -1) cm.Matrix33 = alpha/255.0f;
            ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            return ia;
        }

        static void DrawMaskedImage(Graphics g, int x, int y, Bitmap mask, Image effect, ImageAttributes ia)
        {
            // Works on a clone so MakeTransparent does not change the shared resource bitmap.
            mask = (Bitmap)mask.Clone();
            mask.MakeTransparent(Color.Black);
            g.DrawImage(mask, new Rectangle(x, y, mask.Width, mask.Height), 0, 0, mask.Width, mask.Height, GraphicsUnit.Pixel, ia);
            mask.Dispose();
            if (effect != null) g.DrawImageUnscaled(effect, x, y);
        }

        /// <summary>
        /// Tiles the mask across the given width; the last tile is clipped. Example: width 25 with
        /// a 10px mask draws 10, 10, 5. At least one tile is always drawn.
        /// </summary>
        static void DrawMaskedImage(Graphics g, int x, int y, int width, Bitmap mask, Image effect, ImageAttributes ia)
        {
            mask = (Bitmap)mask.Clone();
            mask.MakeTransparent(Color.Black);
            int maskWidth = mask.Width;
            int h = mask.Height;

            int realWidth = x + width;
            do
            {
                int w = Math.Min(maskWidth, realWidth - x);
                g.DrawImage(mask, new Rectangle(x, y, w, h), 0, 0, w, h, GraphicsUnit.Pixel, ia);
                if (effect != null)
                    if(w != maskWidth)
                        g.DrawImage(effect, new Rectangle(x, y, w, h), 0, 0, w, h, GraphicsUnit.Pixel);
                    else
                        g.DrawImageUnscaled(effect, x, y);
                x += maskWidth;
            } while (x < realWidth);

            mask.Dispose();
        }

        #region Painting

        /// <summary>
        /// Recomputes the colours on each paint, so theme changes show without a re-layout.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            SetColor();
            Graphics g = e.Graphics;
            Brush bg;

            if (forceHalfTransparent)
            {
                bg = new SolidBrush(background);
                g.FillRectangle(bg, ClientRectangle);
                bg.Dispose();
            }
           
            Pen bg2 = new Pen(borderColor);
            Pen white = new Pen(darkBack);
            Pen upp2 = null;
            
            int w = Width;
            // The bar's drawn area starts at Width - currToolWidth; everything left of it is
            // empty.
            int tbtw = w - currToolWidth;	// Width of tool bar
            int tabsStart = tbtw + ItemWidth;
            int h = Height;
            Bitmap shadow = Resources.TabArea_ShadowTop;
            int th = 1;

            if (forceHalfTransparent)
            {
                upp2 = new Pen(glassMidColor);
            }

            ControlRenderer.DrawButtons(g, tbtw + ButtonOffset, 0, ItemWidth, 0, false, info.IsPlaying, tabHover, true, true, fontColor, TabWidth);

            int xl = tbtw;
            if (forceHalfTransparent)
            {
                g.DrawLine(upp2, xl, 1, xl, h - 1);
                xl++;
            }
            g.DrawLine(bg2, xl, 0, xl, h - 1);

            // Extend top shadow/line to bottom shadow
            int fix;
            int x1, x2;
            if (!info.Floating) {
                x1 = 0;
                x2 = Width;
            } else {
                x1 = tbtw;
                x2 = Width - tbtw;
            }
            AppSettings.DrawSkinPart2(g, shadow, th, x1, x2);

            // Tab button section
            int charts = info.CurrentChart;
            int numCharts = info.NumCharts;

            // Normal tab button drawing
            Font font = Font;
            Brush fc = new SolidBrush(fontColor);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            Rectangle strRect = new Rectangle(tabsStart, 2, ToolSize, h);

            if (tabNumbersVisible)
            {
                // Numbers the tabs before the current chart. Here charts holds the current index,
                // not a count.
                for (int i = 0; i < charts; i++)
                {
                    int n = i + 1;
                    string s = n.ToString();
                    g.DrawString(s, font, fc, strRect, sf);
                    tabsStart += ToolSize;
                    strRect.X = tabsStart;
                }
            }

            // Border on top
            fix = 0;
            if (forceHalfTransparent)
            {
                g.DrawLine(white, 0, 0, w, 0);
                fix++;
            }

			g.DrawLine(bg2, 0, fix, tabsStart, fix);
			Bitmap tabShadow = Resources.TabArea_ShadowSides;

            // Active tab
			int ctabw = tabSectionWidth;	// current tabs width
			Brush dbw = new SolidBrush(darkBack);
            SmoothingMode sm = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.None; // Draw very thin line
			// Drawn with no smoothing so its edges stay crisp against the 1px border lines.
			g.FillRectangle(dbw, tabsStart + 1, 0, ctabw - 1, h-3);
			g.SmoothingMode = sm;
			dbw.Dispose();

			// Recorded for hit-testing; WhichButton and CloseButtonRect read these values, which
			// are only correct after a paint.
			dockFillTabsLeft = tabsStart;
			g.DrawImageUnscaled (tabShadow, tabsStart-tabShadow.Width, 0);
					
            ImageAttributes ia = MakeTintingEffect(borderColor);

			DrawMaskedImage(g, tabsStart, 0, Resources.ActiveTab_LeftMask, Resources.ActiveTab_LeftEffect, ia);
			DrawMaskedImage(g, tabsStart + 4, h - 3, ctabw - 5, Resources.ActiveTab_BottomMask, Resources.ActiveTab_BottomEffect, ia);
			DrawMaskedImage(g, tabsStart + ctabw - 1, 0, Resources.ActiveTab_RightMask, Resources.ActiveTab_RightEffect, ia);

            ia.Dispose();

            if (!closeHover)
            {
                Image closeTab = Resources.CloseTab;
                ImageAttributes ca = MakeTintingEffect(this.fontColor, 96);
                g.DrawImage(closeTab, new Rectangle(tabsStart + ctabw - 13, 4, closeTab.Width, closeTab.Height), 0, 0, closeTab.Width, closeTab.Height, GraphicsUnit.Pixel, ca);
                ca.Dispose();
            }
			else
			{
				g.DrawImageUnscaled(Resources.CloseTabHover, tabsStart + ctabw - 13, 4);
            }

			g.DrawImageUnscaled (tabShadow, tabsStart + ctabw + 1, 0);
			
            // Now draw tab label
            strRect.Y = -1;
            strRect.Height += 2;
            strRect.Width = ctabw;
            string s2;
            
            if (tabVisible)
            {
                s2 = info.Items[info.CurrentChart].GetTabTitle();
                if (String.IsNullOrEmpty(s2))
                {
                    // With an empty or hidden title the tab shows its 1-based number.
                    int n = charts + 1;
                    s2 = n.ToString();
                }
            }
            else
            {
                int n = charts + 1;
                s2 = n.ToString();
            }

            sf.Trimming = StringTrimming.EllipsisCharacter;
            sf.FormatFlags |= StringFormatFlags.NoWrap;
            // Shrinks the label width by 12 so the text stays clear of the close glyph, then
            // restores it for later use.
            strRect.Width -= 12;
            g.DrawString(s2, font, fc, strRect, sf);
            strRect.Width += 12;
            sf.FormatFlags &= (~StringFormatFlags.NoWrap);
            sf.Trimming = StringTrimming.None;


            // Bottom and right border of the palette
            if (paletteMode)
            {
                fix = h - 1;
                int xs = tbtw;
                int right = w - 1;

                if (forceHalfTransparent)
                {
                    g.DrawLine(upp2, xs, fix, w - 1, fix);
                    g.DrawLine(upp2, right, 0, right, fix);
                    fix--;
                    xs++;
                    right--;
                }
                g.DrawLine(bg2, xs, fix, right, fix);
                g.DrawLine(bg2, right, 0, right, fix);
            }


            // Border on top, right of the active tab
            tabsStart += ctabw + 1;
            fix = 0;
            if (forceHalfTransparent)
            {
                g.DrawLine(white, 0, fix, w, fix);
                fix++;
            }
            g.DrawLine(bg2, tabsStart, fix, w, fix);

			
            // Normal tab button drawing
            if (tabNumbersVisible)
            {
                strRect.X = tabsStart;
                strRect.Width = ToolSize;
                strRect.Y = 2;
                strRect.Height -= 2;

                // Numbers the tabs after the current one, up to NumCharts.
                for (int i = charts + 1; i < numCharts; i++)
                {
                    string s1 = (i + 1).ToString();
                    g.DrawString(s1, font, fc, strRect, sf);
                    tabsStart += ToolSize;
                    strRect.X = tabsStart;
                }
            }
			dockFillTabsRight = tabsStart;
            tabsRight = tabsStart;

            bg2.Dispose();
            white.Dispose();
            if (upp2 != null) upp2.Dispose();
            fc.Dispose();
            sf.Dispose();
        }
        #endregion

        private void MoveCurrentChart(int delta)
        {
            Cursor = Cursors.WaitCursor;
            info.MoveCurrent(delta);
            Cursor = Cursors.Default;
        }

        private void TogglePlay()
        {
            info.PlayPause();
            // Repaints only the button strip that holds the play icon.
            this.Invalidate(new Rectangle(this.Width - currToolWidth, 0, ItemWidth, Height));
            this.Update();
        }

        private void SelectChart(int pos)
        {
            Cursor = Cursors.WaitCursor;
            info.LoadMulti(pos, default(DrawFlags));
            Cursor = Cursors.Default;
        }

        #region Mouse events

        protected override void OnMouseClick(MouseEventArgs mea)
        {
            base.OnMouseClick(mea);

            int item;
            PaginationHitArea btn = WhichButton(mea.X, mea.Y, out item);

            switch (btn)
            {
                case PaginationHitArea.Tab:
                    SelectChart(item);
                    break;
                case PaginationHitArea.Next:
                    MoveCurrentChart(1);
                    break;
                case PaginationHitArea.Previous:
                    MoveCurrentChart(-1);
                    break;
                case PaginationHitArea.PlayPause:
                    TogglePlay();
                    break;
                case PaginationHitArea.CloseButton:
                    info.RemoveItem(item);
                    break;
            }
        }

        #region TabHover animation

        private void NotifyHover(int idx)
        {
            if (idx != tabHover)
            {
                tabHover = idx;
                // Repaints the whole bar area so the old and new hover highlights both update.
                Invalidate(new Rectangle(Width - currToolWidth, 0, currToolWidth, Height));
            }
        }

        private Rectangle CloseButtonRect
        {
            // Must match the close glyph drawn at tabsStart + ctabw - 13 in OnPaint.
            get { return new Rectangle(dockFillTabsLeft + tabSectionWidth - 13, 4, 11, 10); }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            int item;
            bool lastCloseBtnHover=closeHover;
            closeHover=false;

            PaginationHitArea btn = WhichButton(e.X, e.Y, out item);
            if (btn == PaginationHitArea.CloseButton)
            {
                closeHover = true;
            }

            if (lastCloseBtnHover != closeHover)
            {
                Invalidate(CloseButtonRect);
            }

            int ti=-1;

            switch (btn)
            {
                case PaginationHitArea.Previous:
                case PaginationHitArea.PlayPause:
                case PaginationHitArea.Next:
                    // Only the three buttons get a hover index; their enum values 0-2 match the
                    // button indices ControlRenderer uses.
                    ti = (int)btn;
                    break;
            }

            NotifyHover(ti);

            string s = this.GetToolText(btn, item);
            // Resets the tooltip only when the text changes, so moving the mouse does not restart
            // its timer.
            if (s != tooltip)
            {
                tooltip = s;
                toolTip.SetToolTip(this, s);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (closeHover)
            {
                Invalidate(CloseButtonRect);
            }
            NotifyHover(-1);
        }
        #endregion

        string GetToolText(PaginationHitArea btn, int item)
        {
            switch (btn)
            {
                case PaginationHitArea.Tab:
                    return info.Items[item].GetTabTitle();
                case PaginationHitArea.Next:
                    return "Next Item";
                case PaginationHitArea.Previous:
                    return "Previous Item";
                case PaginationHitArea.PlayPause:
                    return "Play/Pause";
                case PaginationHitArea.CloseButton:
                    return "Close Tab (Ctrl-W)";
                case PaginationHitArea.Group:
					// The full title is added only when the tab itself cannot show it.
					if(!tabVisible || (compactMode && !tabNumbersVisible))
						return info.Items[item].GetTabTitle() + "\r\nGroup:" + info.Group;
					else 
						return "Group:" + info.Group;
                default:
                    return string.Empty;
            }
        }

        PaginationHitArea WhichButton(int x, int y, out int item)
        {
            item = -1;

            int start = this.Width - currToolWidth;
            if (x < start)
                return PaginationHitArea.None;

            int end = start + ItemWidth;
            if (x < end)
            {
                int ret = ControlRenderer.GetButtonIndex(x, start + ButtonOffset, y, 0, TabWidth);
                // Button indices outside 0-2 fall in the gaps between buttons.
                if (ret == -1 || ret > 2)
                    return PaginationHitArea.None;
                return (PaginationHitArea)ret;
            }

            if (x < dockFillTabsLeft)
            {
                item = (x - end) / ToolSize;
                return PaginationHitArea.Tab;
            }

            int tabEnd = dockFillTabsLeft + tabSectionWidth;
            if (x < tabEnd)
            {
                item = this.info.CurrentChart;

                return CloseButtonRect.Contains(x, y) ? PaginationHitArea.CloseButton : PaginationHitArea.Group;
            }

            if (x < dockFillTabsRight)
            {
                // Tabs to the right of the active one are numbered from CurrentChart + 1;
                // positions past the last chart hit nothing.
                item = this.info.CurrentChart + 1 + (x - tabEnd) / ToolSize;

                if (item < this.info.NumCharts)
                    return PaginationHitArea.Tab;
                else
                    item = -1;
            }

            return PaginationHitArea.None;
        }
        #endregion

		#region ILayoutNode
        /// <summary>
        /// The given size is ignored; it only flags that the tab widths must be measured again.
        /// </summary>
        void ILayoutNode.SetSize(Size s)
		{
            measureTabs = true;
            UpdateVisibility();
		}

        void ILayoutNode.Place(PlacementMode mode, BaseInfo bi, int fl1, int fl2)
        {
            this.Invalidate();
        }
        #endregion

        private void OnParentResize(Object src, EventArgs e)
        {
            if (measureTabs)
            {
                CalcNormalTabsWidth();
            }

            // Repositions only when the width class changes; currToolWidth is reset to 0 elsewhere
            // to force this.
            Size parentSize = childForm.ClientSize;
            int fixedWidth = CalculateWidth(parentSize);
            fixedWidth += OverlapShadow;

            if (currToolWidth != fixedWidth)
            {
                childForm.SuspendLayout();

                Top = parentSize.Height - Height;

                if (info.Floating || forceHalfTransparent)
                {
                    int toLeft = parentSize.Width - fixedWidth;
                    if(forceHalfTransparent)
                        toLeft -= 16;
                    Left = toLeft;
                    Width = fixedWidth;
                    Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
                }
                else
                {
                    Left = 0;
                    Width = parentSize.Width;
                    Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
                }

                childForm.ResumeLayout();
                currToolWidth = fixedWidth;
            }
        }

        public void UpdateVisibility()
        {
            if (info.RunningMode == RunningMode.SidebarUndocked)
            {
                paletteMode = true;
            }
            else if (forceHalfTransparent)
            {
                paletteMode = true;
            }
            else
            {
                paletteMode = info.Floating || !AppSettings.IsGlassEnabled();
            }

            // Zeroing the width forces OnParentResize to lay out again.
            currToolWidth = 0;
            OnParentResize(null, EventArgs.Empty);
        }

		void ILayoutNode.Update2()
		{
            UpdateVisibility();
		}

		void ILayoutNode.Measure(ref Rectangle clientRect)
		{
			// Measures, places and attaches the bar, then shrinks clientRect by its height minus
			// the 1px overlap.
			int h = BarHeight;

			// We can't DwmGetColorizationColor just once, because it can change
			// during execution.
            if (!info.Floating && forceHalfTransparent)
			{
				int col, opaque;
				CertificateInterop.DwmGetColorizationColor(out col, out opaque);
                glassColor = Color.FromArgb(col);
			}

            Font oldFont = uiFont;
            uiFont = new Font(Settings.FontUI, 8.0f);
            Font = uiFont;
            if (oldFont != null)
                oldFont.Dispose();
            SetColor();

			CalcNormalTabsWidth();
			int fixedWidth = CalculateWidth(clientRect.Size);
			fixedWidth += OverlapShadow;
            int toplf = clientRect.Height - h;

            if (info.Floating || forceHalfTransparent)
			{
				int toLeft = clientRect.Width - fixedWidth;
				if(forceHalfTransparent)
					toLeft -= 16;
				this.Location = new Point(toLeft, toplf);
				this.Size = new Size(fixedWidth, h);
				this.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			}
			else
			{
				this.Location = new Point(0, toplf);
				this.Size = new Size(clientRect.Width, h);
				this.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			}

            currToolWidth = fixedWidth;
            clientRect.Height -= Height - 1;

            ControlCollection cc = childForm.Controls;
            childForm.SuspendLayout();
            cc.Add(this);
            // Index 0 puts the bar on top of the other host controls in the z-order.
            cc.SetChildIndex(this, 0);

			if (!info.Floating && forceHalfTransparent)
			{
                AppSettings.ExtendWinFromClientArea(childForm, 0, 0, 0, h-1);
                // Black marks the extended frame area so the glass shows through.
                childForm.BackColor = Color.Black;
			}

            childForm.ResumeLayout();

            // Subscribes on every Measure; Arrange removes one handler, so the two calls have to
            // stay paired.
            childForm.Resize += new EventHandler(OnParentResize);

            if (forceHalfTransparent)
            {
                clientRect.Height += 1;
            }
		}

        void ILayoutNode.Arrange()
        {
            childForm.Controls.Remove(this);
            childForm.Resize -= new EventHandler(OnParentResize);
        }

        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return new PaginationAccessibleObject(this);
        }

        internal class PaginationAccessibleObject : ControlAccessibleObject
        {
            private PaginationControl control;
            private ControlAccessibleObject[] children; // Create them lazily

            // GlobalInfo.NumCharts
            internal PaginationAccessibleObject(PaginationControl control)
                : base(control)
            {
                this.control = control;
                // Three button children come first, then one child per chart counted when this
                // object is built; charts added later are not covered.
                this.children = new ControlAccessibleObject[control.GlobalInfo.NumCharts + 3];
            }

            public override System.Windows.Forms.AccessibleRole Role
            {
                get
                {
                    return System.Windows.Forms.AccessibleRole.ToolBar;
                }
            }

            public override int GetChildCount()
            {
                return children.Length;
            }

            public override AccessibleObject GetChild(int index)
            {
                if (index >= 0 && index < GetChildCount())
                {
                    ControlAccessibleObject child = children[index];
                    if (child == null)
                    {
                        child = new TabAccessibleObject(control, index, this);
                        children[index] = child;
                    }

                    return child;
                }

                return null;
            }
        }

        internal class TabAccessibleObject : ControlAccessibleObject
        {
            private PaginationControl owner;
            private int childId;
            private PaginationAccessibleObject parentObject;
            
            internal TabAccessibleObject(PaginationControl owner, int childId, PaginationAccessibleObject parentObject)
                : base(owner)
            {
                this.owner = owner;
                this.childId = childId;
                this.parentObject=parentObject;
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
                    return parentObject;
                }
            }

            public override string Name
            {
                get
                {
                    switch (childId)
                    {
                        case 0:
                            return "Previous";
                        case 1:
                            return "PlayPause";
                        case 2:
                            return "Next";
                        default:
                            // Tab children start at index 3, so the name and selection use childId
                            // - 3 as the chart index.
                            return "Tab " + (childId-3).ToString();
                    }
                }
                set
                {
                }
            }

            public override void Select(AccessibleSelection flags)
            {
                switch (childId)
                {
                    case 0:
                        owner.MoveCurrentChart(-1);
                        break;
                    case 1:
                        owner.TogglePlay();
                        break;
                    case 2:
                        owner.MoveCurrentChart(1);
                        break;
                    default:
                        owner.SelectChart(childId-3);
                        break;
                }
            }
        }

        /// <summary>
        /// The first three values must stay 0-2 to match the button indices and the accessible
        /// child ids.
        /// </summary>
        private enum PaginationHitArea
        {
            Previous,
            PlayPause,
            Next,
            Tab,
            Group,
            None,
            CloseButton
        }
    }
}
