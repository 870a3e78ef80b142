using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValnoVo.IPC;
namespace ValnoVo
{
    internal class ChartForm : Form, ChartHolder, IWindowLocator
    {
        private const int WM_APPCOMMAND = 0x319;
        private const int APPCOMMAND_BROWSER_BACKWARD = 1;

        public ChartForm()
        {
            this.Icon = Helpers.MainIcon;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            canExitProcess = true;
            m_predefinedSizeOptions = DisplayMode.Standard;
            helper = new FormLayout(this);
        }

        public ChartForm(PersistKey persistKey)
            : this()
        {
            globalInfo = new GlobalInfo(persistKey, this);
            helper.GlobalInfo = globalInfo;
            canExitProcess = true;
        }

        public ChartForm(GlobalInfo globalInfo)
            : this()
        {
            this.globalInfo = globalInfo;
            helper.GlobalInfo = globalInfo;
            canExitProcess = false;
        }

        public GlobalInfo GetInfo()
        {
            return globalInfo;
        }

        public bool GetAutomationEnabled()
        {
            return useConfigureDesigner;
        }

        public void SetAutomationEnabled(bool value)
        {
            useConfigureDesigner = value;
        }

        internal static string GetDisplayTitle(ChartForm form)
        {
            if (form != null)
                return form.GetAppName();
            else
                return "ValnoVo Presenter";
        }

        public virtual string GetAppName()
        {
            return "ValnoVo";
        }

        private bool IsResizable
        {
            get
            {
                return !(FormBorderStyle == FormBorderStyle.None) && Helpers.IsCompositionEnabled();
            }
        }

        protected virtual void RenderChart(Control control, System.Drawing.Rectangle controlRectangle)
        {
            if (GetAutomationEnabled() && wrapper == null)
            {
                wrapper = new AutomationStrip(this);
                this.Controls.Add(wrapper);
            }
            helper.ApplyAutomationProperties(baseInfo, control, controlRectangle, IsResizable);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (globalInfo != null)
                globalInfo.LoadDataIfNeeded();
        }

        protected override void OnMove(EventArgs e)
        {
            // Moves and resizes before the window is shown come from restoring saved bounds, not
            // from the user, so only visible changes mark the location as user-chosen.
            if (this.Visible)
                m_calculateLocationFlag = true;
            base.OnMove(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (baseInfo != null && baseInfo.m_control != null)
                baseInfo.m_control.Focus();
        }

        /// <summary>
        /// Position and size are saved only when the form owns the process lifetime (built from a
        /// PersistKey) and the close was not cancelled; forms sharing another GlobalInfo never
        /// write settings.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel && canExitProcess && globalInfo != null)
            {
                globalInfo.OnClose(m_calculateLocationFlag, Location, ClientSize);
                globalInfo.RemoveSettings();
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_APPCOMMAND)
            {
                // WM_APPCOMMAND carries the command in the high word of lParam; the top four bits
                // of that word hold the input device, so they are masked off before comparing. For
                // example a high word of 0x8001 leaves 1, the browser-back command.
                int xy = Helpers.GetHighWord(m.LParam) & 0x0fff;
                if (xy == APPCOMMAND_BROWSER_BACKWARD && globalInfo != null && globalInfo.m_currBaseInfo != null)
                    globalInfo.m_currBaseInfo.DoCommand(ChartCommand.Back);
            }
            // The message is still passed on after handling, so default processing of app commands
            // is kept.
            base.WndProc(ref m);
        }

        public void BindBaseInfo(BaseInfo info, bool show)
        {
            baseInfo = info;
            globalInfo = info.GlobalInfo;
            helper.GlobalInfo = globalInfo;
            globalInfo.ChartHolder = this;
            control = info.m_control;
            if (globalInfo.Configure)
                Size = new Size(800, 600);
            else
            {
                if (baseInfo.m_aspectRatio == 0)
                {
                    // A zero width or height in the saved size means no usable size was stored, so
                    // the chart's default size is used instead.
                    var size = globalInfo.FormSize;
                    if (size.Width == 0 || size.Height == 0)
                        size = info.DefaultSize;
                    ClientSize = size;
                }
                else
                    ClientSize = globalInfo.FormSize;
            }
            // A saved location of (-1, -1) means none was stored, and the default start position
            // is kept.
            if (globalInfo.Location.X != -1 || globalInfo.Location.Y != -1)
            {
                Point point = globalInfo.Location;
                System.Drawing.Rectangle work_area = Screen.PrimaryScreen.WorkingArea;
                // With a right or bottom anchor the stored coordinate is a distance from that edge
                // of the primary work area. For example with a work area right edge of 1920,
                // stored X 20 and width 300, the form is placed at X 1600.
                if ((globalInfo.Anchor & ValnoVo.Anchor.TopRight) != 0)
                    point.X = work_area.Right - point.X - Width;
                if ((globalInfo.Anchor & ValnoVo.Anchor.BottomLeft) != 0)
                    point.Y = work_area.Bottom - point.Y - Height;
                Location = point;
                StartPosition = FormStartPosition.Manual;
            }
            // Glass is cleared before RefreshTransparency, which decides it again;
            // m_isFloatingChanged keeps that decision to the first floating refresh.
            globalInfo.IsGlass = false;
            m_isFloatingChanged = false;
            if (!globalInfo.Configure)
                TopMost = globalInfo.TopMost;
            ((ChartHolder)this).RefreshTransparency(null, false);
            // Sizing, location and transparency must be settled before the chart is laid out
            // against ClientRectangle.
            RenderChart(control, ClientRectangle);
            if (show)
                globalInfo.ApplySettings();
        }

        protected override void OnResize(EventArgs e)
        {
            if (this.Visible)
                m_calculateLocationFlag = true;
            base.OnResize(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Runs only on the first visibility change; later hide and show cycles do not re-apply
            // the size preset.
            if (!m_isVisible)
            {
                m_isVisible = true;
                if (globalInfo != null && globalInfo.PredefinedSize != PredefinedSize.Large)
                    ((ChartHolder)this).OnTransitionFinished(globalInfo.PredefinedSize, PredefinedSize.Large, true);
            }
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            if (globalInfo != null && globalInfo.IsGlass)
            {
                // Half the size on every side extends the glass margins across the whole window,
                // and they must be recomputed after each resize.
                int halfWidth = Width / 2;
                int halfHeight = Height / 2;
                Helpers.ExtendFrame(this, halfWidth, halfHeight, halfWidth, halfHeight);
            }
        }

        Size ChartHolder.Size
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

        void ChartHolder.RenderChart(Control control, Rectangle controlRectangle)
        {
            if (control == null)
                control = this.control;
            RenderChart(control, controlRectangle);
        }

        private void ResetTransparency(BaseInfo baseInfo)
        {
            baseInfo.ResetTransparency();
            // The color key is cleared only on older systems; on newer ones it is left as it was.
            if (!Helpers.IsVistaOrLater())
                TransparencyKey = Color.Empty;
        }

        /// <summary>
        /// Configure mode keeps the standard window frame and skips every floating and transparency
        /// change.
        /// </summary>
        void ChartHolder.RefreshTransparency(BaseInfo info, bool predefinedSizeChanged)
        {
            if (globalInfo.Configure)
                return;
            ControlBox = !globalInfo.Floating;
            Color transparentColor = m_chartTransparentBackgroundRemainder;
            if (info == null)
                info = baseInfo;
            if (globalInfo.Floating)
            {
                FormBorderStyle = FormBorderStyle.None;
                if (!m_isFloatingChanged)
                {
                    m_isFloatingChanged = true;
                    // Glass needs three things: the setting, a chart that accepts transparency,
                    // and desktop composition being on.
                    globalInfo.IsGlass = globalInfo.Glass && info.SupportsTransparency(Color.Empty) && Helpers.IsCompositionEnabled();
                }
                if (globalInfo.IsGlass)
                {
                    int halfWidth = Width / 2;
                    int halfHeight = Height / 2;
                    Helpers.ExtendFrame(this, halfWidth, halfHeight, halfWidth, halfHeight);
                    // A sizable tool window border is needed for the extended frame to draw as
                    // glass even while floating.
                    FormBorderStyle = FormBorderStyle.SizableToolWindow;
                    BackColor = Color.Black;
                    info.SupportsTransparency(Color.Black);
                }
                else
                {
                    // With several charts below the Large preset, the color key is applied without
                    // asking the chart, and its own transparency is reset.
                    if (globalInfo.NumCharts > 1 && globalInfo.PredefinedSize != PredefinedSize.Large)
                    {
                        BackColor = transparentColor;
                        ResetTransparency(info);
                        TransparencyKey = transparentColor;
                    }
                    else if (info.SupportsTransparency(transparentColor))
                    {
                        BackColor = transparentColor;
                        TransparencyKey = transparentColor;
                    }
                }
            }
            else
            {
                FormBorderStyle = FormBorderStyle.Sizable;
                ResetBackColor();
                ResetTransparency(info);
            }
            if (predefinedSizeChanged)
                helper.RecreateTransparentZOrderingHelpers(baseInfo, IsResizable);
            if (globalInfo.MultiUI != null)
                globalInfo.MultiUI.SetVisible();
            ShowInTaskbar = !globalInfo.Floating;
        }

        /// <summary>
        /// Pixels of exactly this color become see-through when it is used as TransparencyKey, so
        /// charts must not draw it as content.
        /// </summary>
        static Color m_chartTransparentBackgroundRemainder = Color.FromArgb(127, 128, 132);

        IChartControl ChartHolder.SimpleDialog
        {
            get
            {
                return simpleDialog;
            }
            set
            {
                simpleDialog = value;
            }
        }

        IChartControl ChartHolder.GetSimpleDialog()
        {
            if (simpleDialog != null)
                return simpleDialog;
            return new TabBarControl(globalInfo, this);
        }

        void ChartHolder.SetFixedCaption(bool disableMove)
        {
            if (!globalInfo.Configure)
            {
                Text = globalInfo.Caption;
                if (disableMove && globalInfo.PredefinedSize != PredefinedSize.Large)
                    ((ChartHolder)this).OnTransitionFinished(globalInfo.PredefinedSize, PredefinedSize.Large, true);
            }
        }

        void ChartHolder.OnTransitionFinished(PredefinedSize from, PredefinedSize to, bool fromSizeChange)
        {
            // Preset transitions are ignored until the form has been shown once; OnVisibleChanged
            // replays the pending one.
            if (!m_isVisible)
                return;
            if (!globalInfo.Configure)
            {
                helper.SetResizingOptions(from, to, fromSizeChange);
                ApplyFlags options = ApplyFlags.Transition;
                if (fromSizeChange)
                    options |= ApplyFlags.SizeChanged;
                Size newSize = globalInfo.ApplyPredefined(from, to, options);
                ClientSize = newSize;
            }
        }

        void ChartHolder.EnsurePosition()
        {
        }

        void ChartHolder.AfterShowRefresh()
        {
            if (globalInfo.PredefinedSize == PredefinedSize.Large)
                Invalidate();
        }

        void ChartHolder.RefreshAccessibleName(IpcHandlers handling, BaseInfo newbaseInfo, int count, int currentIndex)
        {
            if (!globalInfo.Configure)
            {
                // currentIndex of -1 means no item was previously selected, so there is no earlier
                // error to refresh.
                if (currentIndex != -1 && globalInfo.Items[currentIndex].m_error != null)
                    baseInfo.ShowErrorChanged();
            }
            baseInfo = newbaseInfo;
            control = baseInfo.m_control;
            helper.NewBaseInfo(newbaseInfo);
            if (baseInfo != null && baseInfo.m_control != null)
                baseInfo.m_control.Focus();
            if (wrapper != null)
            {
                // A chart with no data source or no data will never signal readiness by loading,
                // so the automation marker is set ready at once.
                if (newbaseInfo.DataSource == null || !newbaseInfo.DataSource.HasData)
                    wrapper.SetHelperReady(true);
            }
            if (!globalInfo.Configure)
            {
                // count is used directly as an index into Items, so it must be a valid index
                // there.
                if (globalInfo.Items[count].m_error != null)
                    baseInfo.ShowErrorChanged();
                // One chart or fewer needs no multi-chart UI.
                if (globalInfo.Items.Count <= 1)
                    globalInfo.MultiUI = null;
            }
        }

        void ChartHolder.EnsureResizable(Size minimumSize)
        {
            // The window grows to at least the size the Large preset would give, but never shrinks
            // below the given minimum.
            Size predefinedSize = globalInfo.ApplyPredefined(globalInfo.PredefinedSize, PredefinedSize.Large, ApplyFlags.Default);
            if (predefinedSize.Width > minimumSize.Width || predefinedSize.Height > minimumSize.Height)
            {
                minimumSize.Width = Math.Max(predefinedSize.Width, minimumSize.Width);
                minimumSize.Height = Math.Max(predefinedSize.Height, minimumSize.Height);
                ClientSize = minimumSize;
            }
        }

        void ChartHolder.OnSelectedBaseInfoChanged()
        {
            if (!globalInfo.Configure)
                baseInfo.ShowErrorChanged();
        }

        DisplayMode ChartHolder.GetDisplayMode()
        {
            return this.GetDisplayMode();
        }

        public void SetDisplayMode(DisplayMode value)
        {
            m_predefinedSizeOptions = value;
        }

        public DisplayMode GetDisplayMode()
        {
            return m_predefinedSizeOptions;
        }

        Control ChartHolder.FormControl
        {
            get
            {
                return this;
            }
        }

        void ChartHolder.RefreshAccessibleName()
        {
        }

        bool ChartHolder.HelperReady
        {
            get
            {
                if (wrapper == null)
                    return false;
                return wrapper.IsHelperReady();
            }
            set
            {
                if (wrapper != null)
                    wrapper.SetHelperReady(value);
            }
        }

        void IWindowLocator.OnDragReady(Point locationOfPointOnScreen, Point delta)
        {
            // The point is converted from client to screen coordinates, then shifted by the drag
            // delta.
            Point newLocation = this.PointToScreen(locationOfPointOnScreen);
            newLocation.Offset(delta);
            Location = newLocation;
        }

        void ChartHolder.Close()
        {
            Close();
        }

        Size ChartHolder.ClientSize
        {
            get
            {
                return ClientSize;
            }
        }

        Control control;
        BaseInfo baseInfo;
        GlobalInfo globalInfo;
        bool m_calculateLocationFlag;
        bool canExitProcess;
        IChartControl simpleDialog;
        DisplayMode m_predefinedSizeOptions;
        bool m_isFloatingChanged;
        FormLayout helper;
        bool m_isVisible;
        bool useConfigureDesigner;
        AutomationStrip wrapper;

        /// <summary>
        /// A disabled or enabled "Ready" button, placed off-screen, that UI automation can poll to
        /// learn when the chart has finished loading.
        /// </summary>
        internal class AutomationStrip : ToolStrip
        {
            private ChartForm form;
            private ToolStripButton button;

            public AutomationStrip(ChartForm form)
            {
                this.form = form;

                // The negative location keeps the strip outside the visible client area.
                Location = new Point(-50, -50);
                AccessibleName = "AutomationHelper";
                Dock = DockStyle.None;
                Anchor = AnchorStyles.None;
                GripStyle = ToolStripGripStyle.Hidden;
                button = new ToolStripButton();
                button.AccessibleName = "Ready";
                button.Enabled = false;
                Items.Add(button);
            }

            public bool IsHelperReady()
            {
                return button.Enabled;
            }

            public void SetHelperReady(bool isReady)
            {
                this.button.Enabled = isReady;
            }
        }
    }

    /// <summary>
    /// Hidden host window that receives chart requests from other processes and forwards them to
    /// the UI thread.
    /// </summary>
    internal class IpcHostForm : ChartForm, IIpcClient
    {
        private IpcCallback addToChartHolders;

        public IpcHostForm(IpcCallback addToChartHolders)
        {
            this.addToChartHolders = addToChartHolders;
            Visible = false;
            WindowState = FormWindowState.Minimized;
            ShowInTaskbar = false;
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Size = new Size(0, 0);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Any attempt to show this form is reverted at once, so it never appears on screen.
            if (Visible)
                Visible = false;
        }

        string IIpcClient.NewChart(string configuration)
        {
            // IPC calls arrive on another thread, and Invoke runs the callback on the form's UI
            // thread and waits for its result.
            return (string)Invoke(addToChartHolders, configuration);
        }

        void IIpcClient.Close()
        {
            // An empty configuration string is how Close is passed through the same callback.
            Invoke(addToChartHolders, "");
        }
    }

    internal class ToolWindowForm : ChartForm
    {
        public ToolWindowForm()
        {
        }

        public ToolWindowForm(GlobalInfo info)
            : base(info)
        {
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Clears the app-window extended style (0x40000) so the window is not forced onto
                // the taskbar.
                cp.ExStyle &= ~0x40000;
                // Adds the tool-window extended style (0x80).
                cp.ExStyle |= 0x80;
                return cp;
            }
        }
    }
}
