/*
 * A WinForms window that hosts one chart control taken from a BaseInfo, with its size, position,
 * border and transparency driven by a shared GlobalInfo. The public ApplyInfo sizes and places the
 * window, then runs the explicit IGadgetPresenter.ApplyInfo for border, glass and transparency,
 * and finally PlaceControl, which hands layout to a ChartPaintHandler. The IGadgetPresenter
 * members let the GlobalInfo side switch items, resize to predefined sizes and close the window,
 * while IDragHandler moves it. The moved flag is set by moves and resizes while visible and is
 * reported on closing when PipedData is set; consoleInit holds back predefined resizing until the
 * form first changes visibility.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo
{
    internal class ChartForm : Form, IGadgetPresenter, IDragHandler
    {
        /// <summary>
        /// Gray used as both BackColor and TransparencyKey in floating mode, so pixels painted in
        /// it become see-through.
        /// </summary>
        static readonly Color controlBackground = Color.FromArgb(127, 128, 132);

        Control control;
        BaseInfo bi;
        GlobalInfo info;
        /// <summary>
        /// Set only while Visible, so positioning done during setup before the form shows does not
        /// count as a user move.
        /// </summary>
        bool moved;
        /// <summary>
        /// True for the parameterless and PresenterSpec constructors and false when a GlobalInfo is
        /// passed in; OnClosing saves position and removes settings only when it is true.
        /// </summary>
        bool PipedData;
        IPanelLayout layout;
        Visibility displayMode;
        /// <summary>
        /// Latch that makes the glass decision once until the public ApplyInfo clears it again.
        /// </summary>
        bool glassChecked;
        ChartPaintHandler paintHandler;
        bool addAutomationHelper;
        AutomationStrip automationStrip;
        /// <summary>
        /// False until the first visibility change; the predefined Resize returns early while it is
        /// false.
        /// </summary>
        bool consoleInit;

        /// <summary>
        /// User painting with double buffering lets the paint handler draw everything; the handler
        /// gets its globalInfo from the other constructors or from ApplyInfo.
        /// </summary>
        public ChartForm()
        {
            Icon = AppHelpers.GetMainIcon();
            
            const ControlStyles paintStyle = ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer;
            SetStyle(paintStyle, true);

            PipedData = true;
            displayMode = Visibility.Auto;
            paintHandler = new ChartPaintHandler(this);
        }

        public ChartForm(PresenterSpec inInfo) : this()
        {
            info = new GlobalInfo(inInfo, this);
            paintHandler.globalInfo = info;

            PipedData = true;
        }

        /// <summary>
        /// Reuses the caller's GlobalInfo, and PipedData false means closing will not save or
        /// remove its settings.
        /// </summary>
        public ChartForm(GlobalInfo inInfo) : this()
        {
            info = inInfo;
            paintHandler.globalInfo = info;

            PipedData = false;
        }

        public GlobalInfo GetGlobalInfo()
        {
            return info;
        }

        /// <summary>
        /// Mirrors SetLayoutEnabled; PlaceControl creates the automation strip only if this was
        /// true before it ran.
        /// </summary>
        public bool ChartCommands
        {
            get
            {
                return addAutomationHelper;
            }
        }

        public void SetLayoutEnabled(bool value)
        {
            addAutomationHelper = value;
        }

        internal static string DescribeChart(ChartForm form)
        {
            return form == null ? "ValnoVo Creator" : form.ActiveLayout;
        }

        public virtual string ActiveLayout
        {
            get
            {
                return "ValnoVo";
            }
        }

        /// <summary>
        /// True only with a visible border and Aero enabled; passed to the paint handler when
        /// arranging.
        /// </summary>
        bool HasSystemBorder
        {
            get
            {
                return FormBorderStyle != FormBorderStyle.None && AppHelpers.IsAeroEnabled();
            }
        }

        /// <summary>
        /// The automation strip is created once and added to Controls; later calls reuse it before
        /// arranging.
        /// </summary>
        protected virtual void PlaceControl(Control control, Rectangle r)
        {
            if (addAutomationHelper)
            {
                if (automationStrip == null)
                {
                    automationStrip = new AutomationStrip(this);
                    Controls.Add(automationStrip);
                }
            }
            paintHandler.ArrangeControl(bi, control, r, HasSystemBorder);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // info stays null only when the parameterless constructor was used and ApplyInfo has
            // not run.
            if (info != null)
            {
                info.LoadDataIfNeeded();
            }
        }

        protected override void OnMove(EventArgs e)
        {
            if (Visible) moved = true;
            base.OnMove(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Forces the window to the foreground, then focuses the hosted control so keyboard
            // input reaches the chart.
            NativeMethods.SetForegroundWindow(this.Handle);
            if (bi != null && bi.m_control != null)
            {
                bi.m_control.Focus();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // If a handler cancelled the close, nothing is saved.
            if (e.Cancel) return;
            if (PipedData && info != null)
            {
                info.OnClose(moved, Location, ClientSize);
                info.RemoveSettings();
            }
        }

        const int WM_APPCOMMAND = 0x0319;
        const int APPCOMMAND_BROWSER_BACKWARD = 1;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_APPCOMMAND)
            {
                // WM_APPCOMMAND carries the command in the high word of lParam; the mask drops the
                // top four device bits, so a high word of 0x8001 gives 1, browser backward.
                int command = AppHelpers.GetHighWord(m.LParam) & 0xfff;
                if (command == APPCOMMAND_BROWSER_BACKWARD)
                {
                    if (info != null && info.m_currBaseInfo != null)
                    {
                        info.m_currBaseInfo.DoCommand(ResultKind.Default);
                    }
                }
            }
            // Base processing runs for every message, including the handled back command.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Order matters: size first because the anchored location uses Width and Height, then
        /// location, then border and transparency, then PlaceControl on the resulting
        /// ClientRectangle, and ApplySettings last.
        /// </summary>
        public void ApplyInfo(BaseInfo baseInfo, bool inPipedData)
        {
            bi = baseInfo;
            info = baseInfo.GlobalInfo;
            paintHandler.globalInfo = info;
            info.ChartHolder = this;
            this.control = baseInfo.m_control;

            // Configure mode uses a fixed 800x600 outer size; with a nonzero aspect ratio the
            // saved FormSize is used as is; otherwise a FormSize with any zero dimension, such as
            // 0x300, falls back to DefaultSize.
            if (info.Configure)
            {
                Size = new Size(800, 600);
            }
            else if (bi.m_aspectRatio != 0d)
            {
                ClientSize = info.FormSize;
            }
            else
            {
                Size useSize = info.FormSize;
                if (useSize.Width == 0 || useSize.Height == 0)
                {
                    useSize = baseInfo.DefaultSize;
                }
                ClientSize = useSize;
            }

            Point location = info.Location;
            // A location of (-1,-1) means none saved, leaving the default start position; any
            // other value is applied.
            if (location.X != -1 || location.Y != -1)
            {
                Rectangle screen = Screen.PrimaryScreen.WorkingArea;
                // Anchor flags measure offsets from the right or bottom of the primary working
                // area: Right 1920, X 10 and Width 300 give X = 1610.
                if ((info.Anchor & ValnoVo.Anchor.TopRight) != 0)
                {
                    location.X = screen.Right - location.X - this.Width;
                }
                if ((info.Anchor & ValnoVo.Anchor.BottomLeft) != 0)
                {
                    location.Y = screen.Bottom - location.Y - this.Height;
                }
                Location = location;
                // Manual start position keeps the assigned Location when the form is shown.
                StartPosition = FormStartPosition.Manual;
            }

            // IsGlass is cleared here and then worked out again in the explicit ApplyInfo. Because
            // glassChecked is reset as well, every call here recomputes it.
            info.IsGlass = false;
            glassChecked = false;
            if (!info.Configure)
            {
                // Configure mode leaves TopMost untouched.
                TopMost = info.TopMost;
            }

            ((IGadgetPresenter)this).ApplyInfo(null, false);
            PlaceControl(this.control, this.ClientRectangle);

            if (inPipedData)
            {
                info.ApplySettings();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            if (Visible)
            {
                moved = true;
            }
            base.OnResize(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!consoleInit)
            {
                consoleInit = true;
                // consoleInit is set before the call because Resize returns early while it is
                // false.
                if (info != null && info.PredefinedSize != PredefinedSize.Large)
                {
                    ((IGadgetPresenter)this).Resize(info.PredefinedSize, PredefinedSize.Large, true);
                }
            }
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            if (info != null)
            {
                if (info.IsGlass)
                {
                    // Extends glass by half the outer size on each side, as the explicit ApplyInfo
                    // does; a 400x300 window gets margins 200 and 150, covering it fully.
                    int x = Width / 2;
                    int y = Height / 2;
                    AppHelpers.ExtendGlassFrame(this, x, y, x, y);
                }
            }
        }

        Size IGadgetPresenter.Size
        {
            get
            {
                return ClientSize;
            }
            set
            {
                ClientSize = value;
            }
        }

        void IGadgetPresenter.PlaceControl(Control control, Rectangle r)
        {
            // A null control means the one currently hosted.
            if (control == null) control = this.control;
            PlaceControl(control, r);
        }

        void ResetTransparency(BaseInfo baseInfo)
        {
            baseInfo.ResetTransparency();
            // Before Vista the TransparencyKey is also cleared, in addition to resetting the
            // BaseInfo.
            if (!AppHelpers.IsVistaOrLater())
            {
                TransparencyKey = Color.Empty;
            }
        }

        /// <summary>
        /// Skipped in Configure mode. Docked windows get a sizable border and default colors;
        /// floating ones lose the border and then use glass, the multi-chart gray key, or the gray
        /// key if the BaseInfo accepts it. A null baseInfo falls back to the current one.
        /// </summary>
        void IGadgetPresenter.ApplyInfo(BaseInfo baseInfo, bool arrange)
        {
            if (info.Configure) return;

            ControlBox = !info.Floating;
            Color color = controlBackground;

            if (baseInfo == null) baseInfo = bi;

            if (!info.Floating)
            {
                FormBorderStyle = FormBorderStyle.Sizable;
                ResetBackColor();
                ResetTransparency(baseInfo);
            }
            else
            {
                FormBorderStyle = FormBorderStyle.None;

                // Glass support is checked only once per call of the public ApplyInfo. A later
                // change to info.Glass has no effect until that runs again.
                if (!glassChecked)
                {
                    glassChecked = true;
                    // Glass needs the Glass setting, BaseInfo support for transparency and Aero
                    // all at once.
                    info.IsGlass = info.Glass && baseInfo.SupportsTransparency(Color.Empty) && AppHelpers.IsAeroEnabled();
                }

                if (info.IsGlass)
                {
                    int x = Size.Width / 2;
                    int y = Size.Height / 2;
                    AppHelpers.ExtendGlassFrame(this, x, y, x, y);
                    FormBorderStyle = FormBorderStyle.SizableToolWindow;
                    this.BackColor = Color.Black;
                    // Tells the BaseInfo to use black, matching the black back color behind the
                    // glass; the result is not checked.
                    baseInfo.SupportsTransparency(Color.Black);
                }
                else if (info.NumCharts > 1 && info.PredefinedSize != default(PredefinedSize))
                {
                    this.BackColor = color;
                    ResetTransparency(baseInfo);
                    TransparencyKey = color;
                }
                else if (baseInfo.SupportsTransparency(color))
                {
                    this.BackColor = color;
                    TransparencyKey = color;
                }
            }

            if (arrange)
            {
                paintHandler.ArrangeToClient(bi, HasSystemBorder);
            }

            // MultiUI is cleared after every application of settings.
            if (info.MultiUI != null)
            {
                info.MultiUI.Clear();
            }
        }

        IPanelLayout IGadgetPresenter.ActiveLayout
        {
            get
            {
                return layout;
            }
            set
            {
                layout = value;
            }
        }

        IPanelLayout IGadgetPresenter.GetLayout()
        {
            if (layout != null)
            {
                return layout;
            }
            // A new PaginationControl is built on each call when no layout is set; it is not
            // stored.
            return new PaginationControl(info, this);
        }

        void IGadgetPresenter.SetEnabledState(bool enabled)
        {
            if (info.Configure) return;

            Text = info.Caption;

            // Enabling resizes to the predefined size unless it is already Large.
            if (enabled && info.PredefinedSize != PredefinedSize.Large)
            {
                ((IGadgetPresenter)this).Resize(info.PredefinedSize, PredefinedSize.Large, true);
            }
        }

        void IGadgetPresenter.Resize(PredefinedSize wanted, PredefinedSize existing, bool use)
        {
            if (!consoleInit) return;
            if (info.Configure) return;

            paintHandler.OnSizeChanged(wanted, existing, use);
            // Tooltip is always requested and Gridlines only when use is true; the size
            // ApplyPredefined returns becomes the client size.
            ViewFlags flags = ViewFlags.Tooltip;
            if (use)
            {
                flags |= ViewFlags.Gridlines;
            }
            Size size = info.ApplyPredefined(wanted, existing, flags);
            ClientSize = size;
        }

        void IGadgetPresenter.Initialize()
        {
        }

        void IGadgetPresenter.Reset()
        {
            // Repaints only when no predefined size is chosen.
            if (info.PredefinedSize == default(PredefinedSize))
            {
                Invalidate();
            }
        }

        void IGadgetPresenter.PositionItem(ItemKind kind, BaseInfo baseInfo, int index, int previousIndex)
        {
            // The outgoing item's error display is refreshed through the old bi before bi is
            // replaced; previousIndex -1 means there was no previous item.
            if (!info.Configure && previousIndex != -1 && info.Items[previousIndex].LastError != null)
            {
                bi.ShowErrorChanged();
            }

            bi = baseInfo;
            this.control = bi.m_control;
            paintHandler.ArrangeDefault(baseInfo);

            if (bi != null && bi.m_control != null)
            {
                bi.m_control.Focus();
            }

            // The strip is marked ready when the new item has no data source or its source has no
            // data.
            if (automationStrip != null && (baseInfo.DataSource == null || !baseInfo.DataSource.HasData))
            {
                automationStrip.SetReady(true);
            }

            // In Configure mode the new item's error display and MultiUI are left alone.
            if (info.Configure) return;

            if (info.Items[index].LastError != null)
            {
                bi.ShowErrorChanged();
            }

            // With at most one item the multi-item UI is dropped.
            if (info.Items.Count <= 1)
            {
                info.MultiUI = null;
            }
        }

        void IGadgetPresenter.Resize(Size s)
        {
            // Only grows the window: each dimension is raised to the predefined minimum, so a
            // minimum of 200x150 turns 180x300 into 200x300; a size already large enough leaves
            // ClientSize unchanged.
            Size minimum = info.ApplyPredefined(info.PredefinedSize, PredefinedSize.Large, ViewFlags.None);
            if (minimum.Width > s.Width || minimum.Height > s.Height)
            {
                s.Width = Math.Max(minimum.Width, s.Width);
                s.Height = Math.Max(minimum.Height, s.Height);
                ClientSize = s;
            }
        }

        void IGadgetPresenter.Stop()
        {
            if (!info.Configure)
            {
                bi.ShowErrorChanged();
            }
        }

        public Visibility GetDisplayMode()
        {
            return displayMode;
        }

        Visibility IGadgetPresenter.Mode
        {
            get { return GetDisplayMode(); }
        }

        public void SetDisplayMode(Visibility mode)
        {
            displayMode = mode;
        }

        Control IGadgetPresenter.Canvas
        {
            get
            {
                return this;
            }
        }

        void IGadgetPresenter.Start()
        {
        }

        #region Automation
        bool IGadgetPresenter.IsDocked
        {
            get
            {
                // Without a strip IsDocked reads false and setting it does nothing.
                if (automationStrip == null)
                {
                    return false;
                }
                return automationStrip.IsReady();
            }
            set
            {
                if (automationStrip != null)
                {
                    automationStrip.SetReady(value);
                }
            }
        }
        #endregion

        void IDragHandler.Drag(Point origin, Point offset)
        {
            // origin is in client coordinates; after conversion to screen coordinates the offset
            // is added and the sum becomes the window position.
            Point position = PointToScreen(origin);
            position.Offset(offset);
            Location = position;
        }

        void IGadgetPresenter.Close()
        {
            Close();
        }

        Size IGadgetPresenter.ClientSize
        {
            get
            {
                return ClientSize;
            }
        }

        /// <summary>
        /// Exposes a button named Ready whose Enabled state carries the ready flag; placed at
        /// (-50,-50) with no docking or anchoring, so it lies outside the visible client area.
        /// </summary>
        internal class AutomationStrip : ToolStrip
        {
            ChartForm owner;
            ToolStripButton readyButton;

            public AutomationStrip(ChartForm form)
            {
                owner = form;
                this.Location = new Point(-50, -50);
                this.AccessibleName = "AutomationHelper";
                this.Dock = DockStyle.None;
                this.Anchor = AnchorStyles.None;
                GripStyle = ToolStripGripStyle.Hidden;
                readyButton = new ToolStripButton();
                readyButton.AccessibleName = "Ready";
                // Starts not ready until SetReady(true) is called.
                readyButton.Enabled = false;
                Items.Add(readyButton);
            }

            public bool IsReady()
            {
                return readyButton.Enabled;
            }

            public void SetReady(bool ready)
            {
                readyButton.Enabled = ready;
            }
        }
    }
}
