/*
 * Hosts a gadget control in a custom-painted panel and defines two fixed colour themes, each of
 * which returns constant colours and its own set of resource images. ControlHostPanel centres the
 * hosted control in the upper space. Below it the panel can draw a settings strip holding a
 * thumbnail, prev/next arrows and an item counter, plus a data-source area when the panel is
 * data-bound and the configuration has data. The thumbnail renders a private clone of
 * m_cfg.m_currBaseInfo, which SynchronizeInfo keeps current by round-tripping the live object
 * through a reused memory stream. LayoutControl must compute the rectangles before OnPaint uses
 * them, and the arrow rectangles the mouse handlers test are only set while painting in wizard
 * mode.
 */
namespace ValnoVo.Configuration
{
    using System;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using ValnoVo.Data;

    /// <summary>
    /// A blue color theme.
    /// </summary>
    internal class BlueTheme : ThemeBase
    {
        /// <summary>
        /// Each colour getter builds a new Color from fixed RGB components on every call; in this
        /// theme BorderColor and TextBorderColor use identical values.
        /// </summary>
        public override Color BorderColor
        {
            get
            {
                return Color.FromArgb(117, 144, 186);
            }
        }
        public override Color HeaderLightColor
        {
            get
            {
                return Color.FromArgb(215, 229, 247);
            }
        }
        public override Color GradientMidColor
        {
            get
            {
                return Color.FromArgb(164, 197, 237);
            }
        }
        public override Color TextBorderColor
        {
            get
            {
                return Color.FromArgb(117, 144, 186);
            }
        }
        public override Color TextColor
        {
            get
            {
                return Color.FromArgb(87, 87, 87);
            } 
        }
        public override Color AccentColor
        {
            get
            {
                return Color.FromArgb(49, 106, 197);
            }
        }
        public override Color BackgroundColor
        {
            get
            {
                return Color.FromArgb(250, 249, 244);
            }
        }
        public override Color HighlightColor
        {
            get
            {
                return Color.FromArgb(159, 190, 231);
            }
        }
        public override Color PressedColor
        {
            get
            {
                return Color.FromArgb(92, 130, 180);
            }
        }
        public override Color LightColor
        {
            get
            {
                return Color.FromArgb(227, 235, 247);
            }
        }
        public override Color ControlFaceColor
        {
            get
            {
                return Color.FromArgb(217, 224, 244);
            }
        }
        public override Color SurfaceColor
        {
            get
            {
                return Color.FromArgb(205, 218, 240);
            } 
        }
        /// <summary>
        /// The image getters hand back the Blue_-prefixed resources, one per image slot the base
        /// theme asks for.
        /// </summary>
        public override Image WizardImage
        {
            get
            {
                return Resources.Blue_Wizard;
            }
        }
        public override Image SettingsImage
        {
            get
            {
                return Resources.Blue_Settings;
            }
        }
        public override Image WizardBottomImage
        {
            get
            {
                return Resources.Blue_WizardGradientBottom;
            }
        }
        public override Image GadgetAreaImage
        {
            get
            {
                return Resources.Blue_GadgetArea;
            }
        }
        public override Image ConnectionAreaImage
        {
            get
            {
                return Resources.Blue_ConnectionArea;
            }
        }
        public override Image ConnectionTopImage
        {
            get
            {
                return Resources.Blue_ConnectionTop;
            }
        }
    }

    /// <summary>
    /// A brown color theme.
    /// </summary>
    internal class BrownTheme : ThemeBase
    {
        /// <summary>
        /// Same members as BlueTheme with brown values; TextColor, AccentColor and BackgroundColor
        /// match the blue theme exactly.
        /// </summary>
        public override Color BorderColor
        {
            get
            {
                return Color.FromArgb(153, 149, 136);
            }
        }
        public override Color HeaderLightColor
        {
            get
            {
                return Color.FromArgb(237, 235, 230);
            }
        }
        public override Color GradientMidColor
        {
            get
            {
                return Color.FromArgb(204, 199, 186); // CC C7 BA
            }
        }
        public override Color TextBorderColor
        {
            get
            {
                return Color.FromArgb(172, 168, 153);
            }
        }
        public override Color TextColor
        {
            get
            {
                return Color.FromArgb(87, 87, 87);
            } 
        }
         public override Color AccentColor
        {
            get
            {
                return Color.FromArgb(49, 106, 197);
            }
        }
         public override Color BackgroundColor
         { //#FAF9F4
             get
             {
                 return Color.FromArgb(250, 249, 244);
             }
         }
         /// <summary>
         /// HighlightColor, GradientMidColor and SurfaceColor all return the same RGB triple in
         /// this theme.
         /// </summary>
         public override Color HighlightColor
        {
            get
            {
                return Color.FromArgb(204, 199, 186);
            }
        }
        public override Color PressedColor
        {
            get
            {
                return Color.FromArgb(101, 98, 88);
            }
        }
        /// <summary>
        /// LightColor repeats the BackgroundColor value here, unlike the blue theme.
        /// </summary>
        public override Color LightColor
        {
             get
             {
                 return Color.FromArgb(250, 249, 244);
             }
        }
        public override Color ControlFaceColor
        {
            get
            {
                return Color.FromArgb(227, 224, 215);
            }
        }
        public override Color SurfaceColor
        {
            get
            {
                return Color.FromArgb(204, 199, 186);
            } 
        }
        /// <summary>
        /// The image getters mirror the blue theme but return the Brown_-prefixed resources.
        /// </summary>
        public override Image WizardImage
        {
            get
            {
                return Resources.Brown_Wizard;
            }
        }
        public override Image SettingsImage
        {
            get
            {
                return Resources.Brown_Settings;
            }
        }
        public override Image WizardBottomImage
        {
            get
            {
                return Resources.Brown_WizardGradientBottom;
            }
        }
        public override Image GadgetAreaImage
        {
            get
            {
                return Resources.Brown_GadgetArea;
            }
        }
        public override Image ConnectionAreaImage
        {
            get
            {
                return Resources.Brown_ConnectionArea;
            }
        }
        public override Image ConnectionTopImage
        {
            get
            {
                return Resources.Brown_ConnectionTop;
            }
        }
    }

    /// <summary>
    /// The layout of the area that shows gadget settings.
    /// </summary>
    internal partial class ControlHostPanel : Panel
    {
        /// <summary>
        /// Extra height for the data-source editor area; connected layout subtracts it from the
        /// control space, adds it to the connection height and uses it as the editor rectangle
        /// height.
        /// </summary>
        private const int c_connPartHeight = 114;

        private Control m_control;
        private GlobalInfo m_cfg;
        private ColorScheme m_colors;

        private bool m_panelVisible;

        /// <summary>
        /// Private clone of the current base info that exists only to feed the thumbnail;
        /// RefreshCopyInfo replaces it when the hosted control type changes.
        /// </summary>
        private BaseInfo m_copyInfo;
        private IChartAnimator m_copyCustomizer;
        private ControlRenderer m_copyThumbnailView;

        private Size m_copySize;

        /// <summary>
        /// Reused buffer for SynchronizeInfo; its position is reset to 0 before each write and each
        /// read.
        /// </summary>
        private System.IO.MemoryStream m_memStream;

        private Rectangle m_thumbnailRect;

        /// <summary>
        /// True from construction until the first DrawThumbnail, which then performs a one-off
        /// offscreen render.
        /// </summary>
        private bool m_init;
        /// <summary>
        /// Raised while RefreshCopyInfo swaps the clone; OnPaint returns early whenever it is above
        /// zero.
        /// </summary>
        private int m_chartImageDepth;
        /// <summary>
        /// Arrow hit rectangles written by DrawSettingsArea and read by the click and move
        /// handlers.
        /// </summary>
        private Rectangle m_prevImageRect;
        private Rectangle m_nextImageRect;
        private bool m_connected;
        private IDataSourceEditor m_editor;

        /// <summary>
        /// An arrow is Normal only when moving in its direction is possible; otherwise it is
        /// Disabled and ignores the mouse.
        /// </summary>
        private ImageState m_prevState;
        private ImageState m_nextState;

        /// <summary>
        /// Rectangle of the arrow currently drawn highlighted; a width of 0 means none is
        /// highlighted.
        /// </summary>
        private Rectangle m_mouseIn;
        /// <summary>
        /// Top of the gadget strip as last painted, used by DrawMouse to repaint the strip behind
        /// an arrow.
        /// </summary>
        private int m_imageAreaTop;

        /// <summary>
        /// When set, its Length replaces the default 10-pixel adjustment to the thumbnail top in
        /// LayoutControl.
        /// </summary>
        internal IDocumentSource sidebarLayout;
        private Rectangle m_sizeRect;
        /// <summary>
        /// Set by QueueRedraw; the next thumbnail paint consumes it by starting a delayed
        /// resynchronisation.
        /// </summary>
        private bool m_visibleTimerHack;

        public ControlHostPanel(BaseDesignerForm wizardControl, ColorScheme colors, GlobalInfo cfg, Control control)
        {
            m_wizardControl = wizardControl;
            m_cfg = cfg;
            m_control = control;
            m_colors = colors;
            m_panelVisible = true;
            m_connected = false;

            // UserPaint with AllPaintingInWmPaint puts all drawing in OnPaint with double
            // buffering, and ResizeRedraw repaints the whole panel after any size change.
            SetStyle (ControlStyles.UserPaint |
                  ControlStyles.ResizeRedraw |
                  ControlStyles.AllPaintingInWmPaint |
                  ControlStyles.OptimizedDoubleBuffer,
                  true);

            // Keeps the hosted control sized to the configuration; see OnSizeChanged.
            m_cfg.OnSizeChanged += new EventHandler(OnSizeChanged);

            Controls.Add (m_control);   

            // ForceTransparency runs before Clone, so the clone is taken from the already adjusted
            // base info.
            m_cfg.m_currBaseInfo.ForceTransparency();
            m_copyInfo = m_cfg.m_currBaseInfo.Clone();
            m_copyCustomizer = m_copyInfo.CreateCustomizer(true);
            m_copyCustomizer.SetActive(true);

            m_copyThumbnailView = new ControlRenderer();
            m_copyThumbnailView.SkipThumbnail = true;
            m_copyThumbnailView.SkipThumbnailIfTransparent = true;
            m_copyThumbnailView.SetGadget(m_copyCustomizer);
            m_copyThumbnailView.SetBaseInfo(m_copyInfo);
            m_copyThumbnailView.SetResizable(false);
            // The clone's control is pinned to 120x90 regardless of the real control's size.
            m_copySize = new Size(120, 90);
            m_copyInfo.m_control.Size = m_copySize;
            m_memStream = new System.IO.MemoryStream();

            m_init = true;

            AllowDrop = true;

            // Passing false skips the invalidation calls, since nothing has been laid out yet.
            SynchronizeInfo(false);
        }

        /// <summary>
        /// Layout first so the rectangles are current, then let the wizard form resize, then
        /// repaint the whole panel.
        /// </summary>
        internal void RefreshLayout()
        {
            LayoutControl();
            m_wizardControl.WizardForm_Resize();
            Invalidate();
        }

        /// <summary>
        /// Invalidating the thumbnail triggers the paint that sees the flag and starts the 100 ms
        /// timer.
        /// </summary>
        internal void QueueRedraw()
        {
            m_visibleTimerHack = true;
            RedrawCopyInfo();
        }

        public bool GetSidebarVisible()
        {
            return m_panelVisible;
        }

        /// <summary>
        /// Only a real change triggers relayout; setting the same value does nothing.
        /// </summary>
        public void SetSidebarVisible(bool visible)
        {
            if (m_panelVisible != visible)
            {
                m_panelVisible = visible;
                RefreshLayout();
            }
        }

        public bool GetDataBound()
        {
            return m_connected;
        }

        /// <summary>
        /// On change the current editor's controls are removed; a new editor is attached only by a
        /// later UpdateDataEditor call.
        /// </summary>
        public void SetDataBound(bool visible)
        {
            if (m_connected != visible)
            {
                m_connected = visible;
                HandleDataSourceEditorChanged();
                RefreshLayout();
            }
        }

        /// <summary>
        /// Counts as connected only when the bound flag is set and the configuration reports
        /// HasData.
        /// </summary>
        private bool IsWizardConnected()
        {
            bool connected = m_connected;
            if (connected == false)
                return connected;

            return m_cfg.HasData;
        }

        /// <summary>
        /// After subscribing, every designer component change resynchronises the thumbnail clone
        /// and redraws it.
        /// </summary>
        public void SubscribeComponentChanges(IComponentChangeService service)
        {
            service.ComponentChanged += new System.ComponentModel.Design.ComponentChangedEventHandler(OnComponentChanged);
        }

        private void OnComponentChanged(object s, System.ComponentModel.Design.ComponentChangedEventArgs e)
        {
            SynchronizeInfo(true);
        }

        /// <summary>
        /// Swaps the given control into the live base info just long enough for SynchronizeInfo to
        /// serialise it, then puts the previous control back; the restore must come after the sync.
        /// </summary>
        public void ReplaceHostedControl(Control control)
        {
            Control oldControl = m_cfg.m_currBaseInfo.ReplaceControl(control);
            SynchronizeInfo(true);
            m_cfg.m_currBaseInfo.ReplaceControl(oldControl);
        }

        /// <summary>
        /// Copies the live base info into the clone: the first Serialize call with true fills the
        /// stream, then the second with false applies it to the clone from position 0. Returns at
        /// once if the two objects differ in type.
        /// </summary>
        public void SynchronizeInfo(bool widthHeight)
        {
            if (m_cfg.m_currBaseInfo.GetType() != m_copyInfo.GetType())
                return;

            // Both the live object and the global config temporarily share one new DpapiText;
            // their own secure texts are saved here and restored after the copy.
            bool oldSavedTransparent = m_copyInfo.TransparentInSidebar;
            ISecureText oldSecureText = m_cfg.SecureText;
            ISecureText currSecureText = m_cfg.m_currBaseInfo.SecureText;
            ISecureText memSecureText = new DpapiText();
            m_cfg.m_currBaseInfo.SecureText = memSecureText;
            m_cfg.SecureText = memSecureText;
            m_memStream.Position = 0;
            m_cfg.m_currBaseInfo.Serialize(true, m_memStream, null, PropertyBagWrapper.Instance);

            // If the hosted control type changed, the clone is rebuilt first so the stream is
            // applied to a matching object.
            if (m_cfg.m_currBaseInfo.m_control.GetType() != m_copyInfo.m_control.GetType())
                RefreshCopyInfo();

            // The clone and its GlobalInfo get the same DpapiText instance that was used while
            // writing, so protected values can be read back.
            m_copyInfo.SecureText = memSecureText;
            m_copyInfo.GlobalInfo.SecureText = memSecureText;
            m_memStream.Position = 0;
            m_copyInfo.Serialize(false, m_memStream, null, PropertyBagWrapper.Instance);
            m_copyInfo.OnModified(null);
            m_copyCustomizer.SetActive(true);

            m_cfg.m_currBaseInfo.SecureText = currSecureText;
            m_cfg.SecureText = oldSecureText;

            bool newSavedTransparent = m_copyInfo.TransparentInSidebar;
            // The thumbnail is redrawn if either state was transparent; layout is redone only when
            // the state flipped. Example: false then true redraws, invalidates and relayouts,
            // while true then true only redraws.
            if (oldSavedTransparent || newSavedTransparent)
            {
                m_copyThumbnailView.RedrawThumbnail();
                if (oldSavedTransparent != newSavedTransparent)
                {
                    if (widthHeight)
                        this.Invalidate (m_thumbnailRect);
                    LayoutControl();
                }
            }

            if (widthHeight)
                RedrawCopyInfo();
        }

        /// <summary>
        /// The custom-size rectangle is invalidated too, because OnPaint draws the control
        /// background there in custom mode.
        /// </summary>
        private void RedrawCopyInfo()
        {
            Invalidate (m_thumbnailRect);

            if (m_cfg.PredefinedSize == PredefinedSize.Custom)
                Invalidate (m_sizeRect);
        }

        /// <summary>
        /// Rebuilds the clone from the live base info. The depth counter stops OnPaint from drawing
        /// while the old clone is closed and the renderer is rewired to the new one.
        /// </summary>
        private void RefreshCopyInfo()
        {
            m_chartImageDepth++;

            m_copyInfo.Close(false);
            m_copyInfo = m_cfg.m_currBaseInfo.Clone();
            m_copyCustomizer = m_copyInfo.CreateCustomizer(true);
            m_copyCustomizer.SetActive(true);
            m_copyThumbnailView.SetBaseInfo(m_copyInfo);
            m_copyThumbnailView.SetGadget(m_copyCustomizer);

            m_copyThumbnailView.RefreshThumbnail();

            m_chartImageDepth--;
        }

        /// <summary>
        /// Detaches the current editor's controls from this panel and forgets the editor.
        /// </summary>
        private void HandleDataSourceEditorChanged()
        {
            if (m_editor != null)
            {
                m_editor.RemoveControls(this);
                m_editor = null;
            }
        }

        /// <summary>
        /// With no connection the editor is dropped. If the data source still yields the same
        /// editor it only refreshes its controls; otherwise the old one is removed and the new one
        /// is placed below the title label.
        /// </summary>
        public void UpdateDataEditor()
        {
            if (IsWizardConnected() == false)
            {
                HandleDataSourceEditorChanged();
                return;
            }

            // Switch the data source editor.
            IDataSourceEditor editor = null;
            IDataSource dataSource = m_cfg.m_currBaseInfo.DataSource;
            if (dataSource != null)
                editor = dataSource.Editor;
            if (editor == m_editor)
            {
                if (m_editor != null)
                    m_editor.UpdateControls();
                return;
            }

            if (m_editor != null)
                m_editor.RemoveControls(this);

            m_editor = editor;

            if (m_editor != null)
                m_editor.AddControls(this, GetDataSourceEditorRect(true));
        }

        /// <summary>
        /// The new control is laid out via OnResize, then added and shown before the old one is
        /// hidden and removed. A new control with zero width or height takes the old control's
        /// size.
        /// </summary>
        public void SetHostedControl(Control control)
        {
            if (control != m_control)
            {
                m_cfg.m_currBaseInfo.ForceTransparency();

                Control oldControl = m_control;
                m_control = control;
                this.OnResize(EventArgs.Empty);
                Controls.Add (m_control);
                m_control.Visible = true;
                oldControl.Visible = false;
                Controls.Remove(oldControl);

                Size newControlSize = control.Size;
                if (newControlSize.Width == 0 || control.Size.Height == 0)
                    control.Size = oldControl.Size;
            }

            // These run even when the control is unchanged, so the clone, layout and editor are
            // refreshed on every call.
            RefreshCopyInfo();
            RefreshContent();
            UpdateDataEditor();
        }

        /// <summary>
        /// Rebuilds the clone only on a control-type mismatch, then relayouts and resynchronises
        /// with invalidation.
        /// </summary>
        public void RefreshContent()
        {
            if (m_cfg.m_currBaseInfo.m_control.GetType() != m_copyInfo.m_control.GetType())
                RefreshCopyInfo();

            OnResize(EventArgs.Empty);
            this.SynchronizeInfo (true);
        }

        /// <summary>
        /// Acts only when sizes differ, so the resize it triggers does not repeat when the event
        /// fires again with the same size.
        /// </summary>
        private void OnSizeChanged(object s, EventArgs e)
        {
            if (m_control.Size != m_cfg.Size)
            {
                m_control.Size = m_cfg.Size;
                this.m_wizardControl.WizardForm_Resize ();
                this.OnResize (e);
            }
        }

        /// <summary>
        /// Computes the control's centred position, the custom-size rectangle and the thumbnail
        /// rectangle. Example: Height 600, ConnectionTop 20, GadgetArea 80, sidebar visible and not
        /// connected gives 600-20-80-68 = 432 of control space.
        /// </summary>
        private void LayoutControl()
        {
            int controlSpaceHeight = this.Height;
            bool connected = IsWizardConnected();

            if (m_panelVisible || connected)
                controlSpaceHeight -= m_colors.ConnectionTop.Height;
            if (m_panelVisible)
            {
                controlSpaceHeight -= m_colors.GadgetArea.Height;
                controlSpaceHeight -= (44 + 24);
            }

            int connectionStart = 138;
            int connectionHeight = 126;
            if (connected)
            {
                connectionHeight += ControlHostPanel.c_connPartHeight;
                controlSpaceHeight -= ControlHostPanel.c_connPartHeight;
            }

            // Center
            int controlWidth = m_control.Width;
            int controlHeight = m_control.Height;
            // In custom-size mode the centring uses the size returned by ApplyPredefined(Icon,
            // Large), which also sizes m_sizeRect.
            if (m_cfg.PredefinedSize == PredefinedSize.Custom)
            {
                Size sz = m_cfg.m_currBaseInfo.ApplyPredefined(PredefinedSize.Icon, PredefinedSize.Large);
                controlWidth = sz.Width;
                controlHeight = sz.Height;

                m_sizeRect.Size = sz;
            }

            // A control larger than the space sticks to 0. Example: width 500, control 300x200,
            // space 432 gives (100, 116).
            int deltax = controlWidth < this.Width ? (this.Width - controlWidth) / 2 : 0;
            int deltay = controlHeight < controlSpaceHeight ? (controlSpaceHeight - controlHeight) / 2 : 0;
            m_control.Location = new Point(deltax, deltay);

            // This checks the base info's own PredefinedSize rather than the configuration's, so
            // the location is set only when the base info is in custom mode.
            if (m_cfg.m_currBaseInfo.PredefinedSize == PredefinedSize.Custom)
                m_sizeRect.Location = new Point(deltax, deltay);

            // Example: Width 500, Height 600, not connected and no sidebarLayout gives left
            // 500-138-12 = 350 and top 600-126-34+10 = 450; when connected the connection height
            // is 240.
            int thumbnailLeft = this.Width - connectionStart - 12;
            int thumbnailTop = this.Height - connectionHeight;
            thumbnailTop -= 34;
            if (this.sidebarLayout != null)
                thumbnailTop += sidebarLayout.Length;
            else
                thumbnailTop += 10;
            m_thumbnailRect = new Rectangle(thumbnailLeft, thumbnailTop, 130, m_copyThumbnailView.GetThumbnailHeight());
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutControl();
        }

        /// <summary>
        /// Tiles the image at its natural width from left until right is reached, so the last tile
        /// may overhang; width 100 with right 250 draws at 0, 100 and 200.
        /// </summary>
        private static void DrawSidebarPanel(Graphics g, Image img, int teetop, int left, int right)
        {
            int width = img.Width;
            while (left < right)
            {
                g.DrawImageUnscaled(img, left, teetop);
                left += width;
            }
        }

        /// <summary>
        /// The first call renders the clone once into a thumbnail-sized bitmap that is then
        /// discarded, before the real draw below.
        /// </summary>
        private void DrawThumbnail(Graphics g, Rectangle rect, int border)
        {
            if (m_init)
            {
                m_init = false;
                Bitmap bm = new Bitmap(m_thumbnailRect.Width, m_thumbnailRect.Height);
                Graphics gm = Graphics.FromImage(bm);
                m_copyThumbnailView.Draw(gm, new Rectangle(Point.Empty, bm.Size), 1, false, -1);
                gm.Dispose();

                bm.Dispose();
            }

            // Starts a one-shot 100 ms timer whose tick resynchronises the clone after this paint
            // finishes.
            if (m_visibleTimerHack)
            {
                m_visibleTimerHack = false;
                Timer t = new Timer();
                t.Interval = 100;
                t.Tick += new EventHandler(OnTimer);
                t.Start();
            }

            m_copyThumbnailView.Draw(g, rect, border, false, -1);
        }

        /// <summary>
        /// Stops, unhooks and disposes the timer so it fires once, then resyncs and calls Update to
        /// flush the invalidated areas immediately.
        /// </summary>
        private void OnTimer(object s, EventArgs e)
        {
            Timer t = s as Timer;
            if (t != null)
            {
                t.Stop();
                t.Tick -= new EventHandler(OnTimer);
                t.Dispose();
            }

            SynchronizeInfo(true);
            this.Update();
        }

        /// <summary>
        /// The strip top is Height minus the GadgetArea and ConnectionTop heights, minus 114 more
        /// when connected; the connection-top strip is tiled directly under the gadget strip.
        /// </summary>
        private void DrawSettingsArea(Graphics g, bool connected)
        {
            Image settingsImage = m_colors.GadgetArea;
            int settingsTop = this.Height - settingsImage.Height;

            Image connTopImage = m_colors.ConnectionTop;
            settingsTop -= connTopImage.Height;
            if (connected)
                settingsTop -= ControlHostPanel.c_connPartHeight;

            m_imageAreaTop = settingsTop;

            DrawSidebarPanel (g, settingsImage, settingsTop, 0, this.Width);

            DrawSidebarPanel (g, connTopImage, settingsTop + settingsImage.Height, 0, this.Width);

            Rectangle thumbnailRect = m_thumbnailRect;
            // The shadow sits 12 pixels left of the thumbnail, 4 below the strip top.
            g.DrawImageUnscaled(Resources.ThumbnailShadow, thumbnailRect.X - 12, settingsTop + 4);
            DrawThumbnail(g, thumbnailRect, 1);

            // Draw arrows.
            if (m_wizardControl.EditMode == EditMode.Wizard)
            {
                int count = m_cfg.NumCharts;
                int sel = m_cfg.CurrentChart;
                // Example: with 3 charts, selection 0 gives prev Disabled and next Normal, and
                // selection 2 gives the reverse; a single chart disables both.
                m_prevState = count > 1 ? ((sel > 0) ? ImageState.Normal : ImageState.Disabled) : ImageState.Disabled;
                m_nextState = count > 1 ? ((sel < (count - 1)) ? ImageState.Normal : ImageState.Disabled) : ImageState.Disabled;

                int y = settingsTop + 3;

                // Prev sits 2 pixels left of the thumbnail and next starts at its right edge; both
                // rectangles are stored for hit testing.
                Image prev = m_colors.GadgetPrev(m_prevState);
                int left = thumbnailRect.Left - prev.Width - 2;
                m_prevImageRect = new Rectangle(new Point(left, y), prev.Size);
                g.DrawImageUnscaled(prev, m_prevImageRect.Location);

                Image next = m_colors.GadgetNext(m_nextState);
                m_nextImageRect = new Rectangle(new Point(thumbnailRect.Right, y), next.Size);
                g.DrawImageUnscaled(next, m_nextImageRect.Location);

                // Draw count.
                Font font = new Font (Settings.FontUI, 8.0f);

                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Far;

                // Shows the 1-based current index and the total, right-aligned via
                // StringAlignment.Far so it ends 8 pixels left of the prev arrow.
                string tstr = string.Format (Resources.ItemOf, m_cfg.CurrentChart + 1, count);

                g.DrawString(tstr, font, Brushes.White, left - 8, settingsTop + 10, format);

                format.Dispose();
                font.Dispose();
            }
        }

        /// <summary>
        /// Editor area starts 14 pixels above the connection image's top, dropping by the font
        /// height when room for the title label is wanted, inset 8 pixels each side and 114 high.
        /// The caller must dispose the returned font.
        /// </summary>
        private Rectangle GetDataSourceEditorRect(bool addLabelHeight, out Font dataSourceFont)
        {
            int dtop = this.Height - m_colors.ConnectionArea.Height;
            dtop -= 14;

            dataSourceFont = new Font (Settings.FontUI, 12.0f);
            if (addLabelHeight)
                dtop += (int)dataSourceFont.GetHeight();

            Rectangle dataRect = new Rectangle(8, dtop, this.Width - 16, ControlHostPanel.c_connPartHeight);

            return dataRect;
        }

        /// <summary>
        /// Convenience overload that disposes the measuring font itself.
        /// </summary>
        private Rectangle GetDataSourceEditorRect(bool addLabelHeight)
        {
            Font f;
            Rectangle r = GetDataSourceEditorRect(addLabelHeight, out f);
            f.Dispose();
            return r;
        }

        /// <summary>
        /// The title is drawn at the rectangle without label height, so it sits just above the
        /// editor controls, which UpdateDataEditor places with label height.
        /// </summary>
        private void DrawDataSource(Graphics g)
        {
            Font dataSourceFont;
            Rectangle dataSourceRect = GetDataSourceEditorRect(false, out dataSourceFont);

            Image dataSourceImage = m_colors.ConnectionArea;
            int dataSourceTop = this.Height - dataSourceImage.Height;
            // With the sidebar hidden DrawSettingsArea does not run, so the connection-top strip
            // is drawn here above the data area instead.
            if (this.m_panelVisible == false)
            {
                Image connTopImage = m_colors.ConnectionTop;
                DrawSidebarPanel(g, connTopImage, dataSourceTop - connTopImage.Height, 0, this.Width);                
            }

            DrawSidebarPanel (g, dataSourceImage, dataSourceTop, 0, this.Width);

            String title;
            if (m_editor != null)
                title = m_editor.Title;
            else
                title = "Not Connected to Data";

            g.DrawString(title, dataSourceFont, Brushes.White, dataSourceRect.X, dataSourceRect.Y);

            dataSourceFont.Dispose();
        }

        /// <summary>
        /// Paint order is background, corner image, settings strip, data area, top border line,
        /// then the custom-size background drawn last on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_chartImageDepth > 0)
                return;

            bool connected = IsWizardConnected();

            Graphics g = e.Graphics;

            Rectangle hostControlRect;

            // Draw background.
            using (LinearGradientBrush brush = new LinearGradientBrush (new Point (0, 0), new Point (0, this.Height), m_colors.HostControlFrom, m_colors.HostControlTo))
            {
                // The gradient stops 114 pixels short of the bottom when connected, leaving that
                // band to the data-source images.
                int controlSpaceHeight = this.Height;
                if (connected)
                    controlSpaceHeight -= ControlHostPanel.c_connPartHeight;

                hostControlRect = new Rectangle (0, 0, this.Width, this.Height);
                hostControlRect.Height = controlSpaceHeight;
                g.FillRectangle(brush, hostControlRect);
            }

            g.DrawImageUnscaled (Resources.TopLeftHostControl, 0, 0);

            if (m_panelVisible)
                DrawSettingsArea(g, connected);

            if (connected)
                DrawDataSource(g);

            // Draw border.
            using (Pen pen = new Pen (m_colors.OuterBorder, 1f))
            {
                g.DrawLine (pen, 0, 0, this.Width, 0);
            }

            if (m_cfg.PredefinedSize == PredefinedSize.Custom)
            {
                CustomizerPainter painter = m_cfg.m_currBaseInfo.m_customizer as CustomizerPainter;
                if (painter != null)
                    painter.PaintControlBackground(g, m_sizeRect);
            }
        }

        /// <summary>
        /// Arrow clicks work only while the sidebar is visible and the arrow is Normal; the hit
        /// rectangles are those from the last wizard-mode paint.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (this.m_panelVisible)
            {
                if (m_prevState == ImageState.Normal && m_prevImageRect.Contains(e.Location))
                {
                    m_cfg.MoveCurrent(-1);
                }
                else if (m_nextState == ImageState.Normal && m_nextImageRect.Contains(e.Location))
                {
                    m_cfg.MoveCurrent(1);
                }
            }
        }

        /// <summary>
        /// Draws outside OnPaint: repaints a slice of the gadget background under the arrow, draws
        /// the highlighted icon, records it in m_mouseIn and shows a hand cursor.
        /// </summary>
        private void DrawMouse(Image icon, Rectangle rect)
        {
            Graphics g = this.CreateGraphics();

            Image back = m_colors.GadgetArea;
            g.DrawImage(back, new Rectangle(rect.X, m_imageAreaTop, rect.Width, back.Height), new Rectangle(0, 0, rect.Width, back.Height), GraphicsUnit.Pixel);
            g.DrawImageUnscaled(icon, rect);

            g.Dispose();

            m_mouseIn = new Rectangle(rect.Location, icon.Size);

            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Leaving an arrow restores the default cursor and repaints its area at once via
        /// Invalidate plus Update, then clears m_mouseIn so this runs only once per exit.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.m_panelVisible)
            {
                if (m_prevState == ImageState.Normal && m_prevImageRect.Contains(e.Location))
                    DrawMouse(m_colors.GadgetPrev(ImageState.Highlighted), m_prevImageRect);
                else if (m_nextState == ImageState.Normal && m_nextImageRect.Contains(e.Location))
                    DrawMouse(m_colors.GadgetNext(ImageState.Highlighted), m_nextImageRect);
                else if (m_mouseIn.Width != 0)
                {
                    this.Cursor = Cursors.Default;
                    this.Invalidate(m_mouseIn);
                    this.Update();
                    m_mouseIn = Rectangle.Empty;
                }
            }
        }
    }
}
