/*
 * A panel that shows a hosted gadget control centered above a bottom strip holding a thumbnail
 * preview, previous/next buttons and, when secured data exists, a data connection area. The
 * preview is a separate clone of the current gadget. It is kept in step by serializing the gadget
 * into one reused memory stream and reading that stream back into the clone. The clone is rebuilt
 * whenever the control types differ. UpdateLayout computes the rectangles on resize and state
 * changes, and OnPaint draws with them. The mouse handlers hit-test the button bounds and states
 * that the last navigation paint recorded.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using ValnoVo.Data;

namespace ValnoVo.Configuration
{
    /// <summary>
    /// Hosts the gadget control together with its thumbnail preview,
    /// the data connection area and the navigation between gadgets.
    /// </summary>
    internal class GadgetConfigPanel : Panel
    {
        /// <summary>
        /// Height reserved for the data connection area when editable data exists: subtracted from
        /// the centering height, added to the thumbnail's bottom offset, and used as the height of
        /// the title bounds.
        /// </summary>
        private const int ConnectionAreaHeight = 114;

        /// <summary>
        /// NormalState is the only state the click and move handlers treat as a usable button.
        /// </summary>
        private const ImageState NormalState = ImageState.Normal;
        private const ImageState DisabledState = ImageState.Disabled;
        private const ImageState HoverState = ImageState.Hover;

        private Control hostedControl;

        private GlobalInfo globalInfo;

        private ConfigHost host;

        private ColorScheme colorScheme;

        // Should the sidebar draw itself?
        private bool active;

        // Copy of the current gadget used for the preview
        private BaseInfo previewInfo;
        /// <summary>
        /// Overlay built from previewInfo; replaced together with it in RebuildPreview.
        /// </summary>
        private IToolbarState previewCustomizer;

        // Preview always rendered at this size
        private Size previewSize;

        // Used to copy the settings into the preview
        private MemoryStream syncStream;

        // Area of the thumbnail preview
        private Rectangle thumbnailBounds;

        /// <summary>
        /// Renders the preview; locked and highlighted once in the constructor and reused across
        /// rebuilds.
        /// </summary>
        private GadgetPanel previewPanel;
        /// <summary>
        /// Cleared by the first DrawPreview after one extra offscreen paint of the preview.
        /// </summary>
        private bool firstPaint;
        /// <summary>
        /// Raised while RebuildPreview swaps the preview; OnPaint draws nothing while it is above
        /// zero.
        /// </summary>
        private int updateDepth;

        // Navigation with mouse
        private Rectangle previousBounds;
        /// <summary>
        /// Set by DrawNavigation and hit-tested by the click and move handlers, together with the
        /// matching state fields.
        /// </summary>
        private Rectangle nextBounds;

        /// <summary>
        /// Starts from host.IsSecured(); HasEditableData returns false while it is false.
        /// </summary>
        private bool secured;

        // Datasource editor
        private IDataSourceEditor dataSourceEditor;

        /// <summary>
        /// Disabled unless moving in that direction is possible; recomputed on every navigation
        /// paint.
        /// </summary>
        private ImageState previousState;
        private ImageState nextState;

        /// <summary>
        /// Button currently drawn in its hover image; a zero width means no hover is shown.
        /// </summary>
        private Rectangle hoverBounds;

        // Top of the gadget area, used when drawing the hover effect
        private int gadgetAreaTop;

        /// <summary>
        /// When set, its GetCount() is added to the thumbnail's Y position in place of the fixed
        /// 10.
        /// </summary>
        internal IDataBinder gadgetLayout;
        /// <summary>
        /// Updated only while PredefinedSize is 0; the sidebar panel draws into it in OnPaint.
        /// </summary>
        private Rectangle previewBounds;
        /// <summary>
        /// Set by ScheduleRender and consumed by the next DrawPreview, which starts the delayed
        /// resync.
        /// </summary>
        private bool loadingPending;

        /// <summary>
        /// Create a new instance of this class.
        /// </summary>
        public GadgetConfigPanel(ConfigHost host, ColorScheme colorScheme, GlobalInfo globalInfo, Control control)
        {
            this.host = host;
            this.globalInfo = globalInfo;
            hostedControl = control;
            this.colorScheme = colorScheme;
            active = true;

            // Initial secured flag; later changes go through the Secured property so the editor
            // and layout follow.
            secured = host.IsSecured();

            // The whole surface is painted in OnPaint, so user painting with double buffering is
            // used, and ResizeRedraw repaints after every resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            this.globalInfo.OnSizeChanged += new EventHandler(OnGlobalSizeChanged);
            Controls.Add(hostedControl);

            // Remove all transparency for sidebar
            this.globalInfo.m_currBaseInfo.ForceTransparency();
            // Cloned after ForceTransparency, so the preview starts from the gadget as it is after
            // that call.
            previewInfo = this.globalInfo.m_currBaseInfo.Clone();

            previewCustomizer = previewInfo.CreateCustomizer(true);
            previewCustomizer.SetVisible(true);

            previewPanel = new GadgetPanel();
            previewPanel.SetLocked(true);
            previewPanel.SetHighlighted(true);

            previewPanel.SetOverlay(previewCustomizer);
            previewPanel.SetInfo(previewInfo);
            previewPanel.SetShowPlaceholder(false);

            // The preview control is always sized to 120 by 90, independent of the hosted control.
            previewSize = new Size(120, 90);
            previewInfo.m_control.Size = previewSize;

            // One stream is reused by every SyncSettings call for both writing and reading.
            syncStream = new MemoryStream();
            firstPaint = true;

            AllowDrop = true;
            // Fills the preview right away without invalidating anything.
            SyncSettings(false);
        }

        /// <summary>
        /// Recomputes the rectangles, tells the host the layout changed, then repaints the whole
        /// panel.
        /// </summary>
        internal void RefreshLayout()
        {
            UpdateLayout();
            host.OnLayoutChanged();
            Invalidate();
        }

        // Show loading symbol
        internal void ScheduleRender()
        {
            // The next DrawPreview starts a 100 ms timer whose tick resyncs and repaints.
            loadingPending = true;
            InvalidatePreview();
        }

        // Is the sidebar enabled
        public bool Active
        {
            get { return active; }
            set
            {
                // Assigning the same value does nothing, so no layout pass happens.
                if (active != value)
                {
                    active = value;
                    RefreshLayout();
                }
            }
        }

        public bool Secured
        {
            get { return secured; }
            set
            {
                if (secured != value)
                {
                    secured = value;
                    // The editor is bound or removed before relayout, because both depend on
                    // HasEditableData, which reads the new flag.
                    BindEditor();
                    RefreshLayout();
                }
            }
        }

        // Does host control provide editable data connection
        private bool HasEditableData()
        {
            // Editable data needs both the secured flag and data on globalInfo; either one missing
            // hides the connection area.
            if (!secured)
                return false;
            return globalInfo.HasData;
        }

        /// <summary>
        /// Detect changes to the underlaying control
        /// </summary>
        public void SubscribeChanges(IComponentChangeService changeService)
        {
            // Every designer component change triggers a full sync with repaint.
            changeService.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
        }

        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            SyncSettings(true);
        }

        /// <summary>
        /// Temporarily replace the underlaying control in the current gadget
        /// and update the preview from it.
        /// </summary>
        public void SwapControl(Control control)
        {
            // ReplaceControl returns the old control, which is put back after the sync, so only
            // the preview reflects the given control.
            Control previous = globalInfo.m_currBaseInfo.ReplaceControl(control);
            SyncSettings(true);
            globalInfo.m_currBaseInfo.ReplaceControl(previous);
        }

        /// <summary>
        /// Copy the settings of the current gadget into the preview
        /// </summary>
        public void SyncSettings(bool repaint)
        {
            // Settings only round-trip between identical BaseInfo types; otherwise the call
            // returns early and the preview stays unchanged.
            if (globalInfo.m_currBaseInfo.GetType() != previewInfo.GetType())
                return;

            // Transparency is read before loading so a change can be detected afterwards.
            bool wasTransparent = previewInfo.TransparentInSidebar;
            // The original secure text objects are kept here and restored at the end.
            ISecureText globalText = globalInfo.SecureText;
            ISecureText infoText = globalInfo.m_currBaseInfo.SecureText;

            // One new DpapiText is set on the writing side here and on the preview below, so the
            // write and the read of the round trip share one object.
            ISecureText secureText = new DpapiText();
            globalInfo.m_currBaseInfo.SecureText = secureText;
            globalInfo.SecureText = secureText;

            // The reused stream is rewound before writing.
            syncStream.Position = 0;
            globalInfo.m_currBaseInfo.Serialize(true, syncStream, null, LoadFlags.Visible);

            // When the control types differ, the preview is recloned first so it has the same
            // control type before reading the settings.
            if (globalInfo.m_currBaseInfo.m_control.GetType() != previewInfo.m_control.GetType())
                RebuildPreview();

            previewInfo.SecureText = secureText;
            previewInfo.GlobalInfo.SecureText = secureText;
            // Rewind again to read back exactly what was just written.
            syncStream.Position = 0;
            previewInfo.Serialize(false, syncStream, null, LoadFlags.Visible);
            previewInfo.OnModified(null);

            previewCustomizer.SetVisible(true);

            // Restores the gadget's and globalInfo's own secure text objects after the temporary
            // one was used.
            globalInfo.m_currBaseInfo.SecureText = infoText;
            globalInfo.SecureText = globalText;

            bool isTransparent = previewInfo.TransparentInSidebar;

            // The snapshot is refreshed if transparency was on before or after loading. If it
            // flipped, UpdateLayout runs again and rereads the thumbnail height from
            // CalculateHeight.
            if (wasTransparent || isTransparent)
            {
                previewPanel.UpdateSnapshot();
                if (wasTransparent != isTransparent)
                {
                    if (repaint)
                        Invalidate(thumbnailBounds);
                    UpdateLayout();
                }
            }

            if (repaint)
                InvalidatePreview();
        }

        // Re-render all or parts of sidebar
        private void InvalidatePreview()
        {
            // The thumbnail is always invalidated. previewBounds is only maintained and drawn
            // while PredefinedSize is 0.
            Invalidate(thumbnailBounds);
            if (globalInfo.PredefinedSize == 0)
                Invalidate(previewBounds);
        }

        // Layout in customizer has probably changed,
        // so move texts/editors to new positions
        private void RebuildPreview()
        {
            // Blocks OnPaint while the old preview is closed and the new clone and overlay are
            // installed.
            updateDepth++;

            previewInfo.Close(false);
            previewInfo = globalInfo.m_currBaseInfo.Clone();

            previewCustomizer = previewInfo.CreateCustomizer(true);
            previewCustomizer.SetVisible(true);

            previewPanel.SetInfo(previewInfo);
            previewPanel.SetOverlay(previewCustomizer);

            // Move controls to where they belong
            previewPanel.Invalidate();

            updateDepth--;
        }

        /// <summary>
        /// Remove DataSource editor from cache
        /// </summary>
        private void RemoveEditor()
        {
            // Removes the cached editor's controls from this panel and forgets it; does nothing
            // without an editor.
            if (dataSourceEditor != null)
            {
                dataSourceEditor.RemoveControls(this);
                dataSourceEditor = null;
            }
        }

        /// <summary>
        /// Update datasource editor
        /// </summary>
        public void BindEditor()
        {
            // Without editable data any editor is removed. Otherwise the editor comes from the
            // data source, or is null when there is no data source. A different editor replaces
            // the cached one and gets its controls placed below the title, while the same editor
            // is only refreshed.
            if (!HasEditableData())
            {
                RemoveEditor();
                return;
            }

            IDataSourceEditor editor = null;
            IDataSource dataSource = globalInfo.m_currBaseInfo.DataSource;
            if (dataSource != null)
                editor = dataSource.Editor;

            if (editor != dataSourceEditor)
            {
                if (dataSourceEditor != null)
                    dataSourceEditor.RemoveControls(this);

                dataSourceEditor = editor;
                if (dataSourceEditor != null)
                    dataSourceEditor.AddControls(this, GetTitleBounds(true));
            }
            else if (dataSourceEditor != null)
                dataSourceEditor.UpdateControls();
        }

        /// <summary>
        /// Replace the hosted control with a new one and update the preview.
        /// </summary>
        public void SetHostedControl(Control control)
        {
            // Passing the current control skips the swap but still rebuilds, resyncs and rebinds.
            if (control != hostedControl)
            {
                globalInfo.m_currBaseInfo.ForceTransparency();

                Control previous = hostedControl;
                hostedControl = control;

                // hostedControl already points at the new control, so this layout pass positions
                // it.
                OnResize(EventArgs.Empty);

                Controls.Add(hostedControl);
                hostedControl.Visible = true;
                // The old control is hidden and removed from this panel but not disposed here.
                previous.Visible = false;
                Controls.Remove(previous);

                // A zero-sized control takes the previous size. The layout above used the zero
                // size, and ResyncControl's resize call recenters it.
                if (control.Size.Width == 0 || control.Size.Height == 0)
                    control.Size = previous.Size;
            }

            RebuildPreview();
            ResyncControl();
            BindEditor();
        }

        /// <summary>
        /// Rebuild the preview if the control type changed, then update
        /// the layout and the preview.
        /// </summary>
        public void ResyncControl()
        {
            // Recloned only on a control type mismatch. The resize then positions the control, and
            // the sync refreshes the preview with repaint.
            if (globalInfo.m_currBaseInfo.m_control.GetType() != previewInfo.m_control.GetType())
                RebuildPreview();

            OnResize(EventArgs.Empty);
            SyncSettings(true);
        }

        /// <summary>
        /// Keep the hosted control at the size of the gadget.
        /// </summary>
        private void OnGlobalSizeChanged(object sender, EventArgs e)
        {
            // Acts only on a real change, avoiding redundant host notifications and layouts.
            if (hostedControl.Size != globalInfo.Size)
            {
                hostedControl.Size = globalInfo.Size;
                host.OnLayoutChanged();

                OnResize(e);
            }
        }

        /// <summary>
        /// Update locations...
        /// </summary>
        private void UpdateLayout()
        {
            // availableHeight is the height above the bottom strips, used to center the control
            // vertically. For example, Height 600 with a 20-pixel connection top and a 40-pixel
            // gadget area, active and not editable, gives 600-20-40-68 = 472. A 200-pixel-high
            // control then gets top (472-200)/2 = 136.
            int availableHeight = Height;
            bool editable = HasEditableData();

            if (active || editable)
                availableHeight -= colorScheme.ConnectionTop.Height;

            if (active)
            {
                availableHeight -= colorScheme.GadgetArea.Height;
                availableHeight -= 68;
            }

            // Offsets of the thumbnail from the right and bottom edges. With Width 500 the
            // thumbnail X is 500-138-12 = 350. Without gadgetLayout and not editable, Y is
            // Height-126-34+10 = Height-150.
            int reservedWidth = 138;
            int reservedHeight = 126;
            if (editable)
            {
                reservedHeight += ConnectionAreaHeight;
                availableHeight -= ConnectionAreaHeight;
            }

            int controlWidth = hostedControl.Width;
            int controlHeight = hostedControl.Height;
            // With PredefinedSize 0, the centered size comes from ApplyPredefined rather than the
            // hosted control, and it is stored as the size of previewBounds.
            if (globalInfo.PredefinedSize == 0)
            {
                Size size = globalInfo.m_currBaseInfo.ApplyPredefined(PredefinedSize.Icon, PredefinedSize.Large, ViewFlags.None);
                controlWidth = size.Width;
                controlHeight = size.Height;
                previewBounds.Size = size;
            }

            int left;
            // Controls at least as wide as the panel are pinned to the left edge instead of
            // getting a negative X; the same rule applies to height below.
            if (controlWidth < Width)
                left = (Width - controlWidth) / 2;
            else
                left = 0;

            int top;
            if (controlHeight < availableHeight)
                top = (availableHeight - controlHeight) / 2;
            else
                top = 0;

            hostedControl.Location = new Point(left, top);
            if (globalInfo.PredefinedSize == 0)
                previewBounds.Location = new Point(left, top);

            int thumbnailX = Width - reservedWidth - 12;
            int thumbnailY = Height - reservedHeight;
            thumbnailY -= 34;

            if (gadgetLayout != null)
                thumbnailY += gadgetLayout.GetCount();
            else
                thumbnailY += 10;

            // The thumbnail is always 130 wide; its height comes from the preview panel.
            thumbnailBounds = new Rectangle(thumbnailX, thumbnailY, 130, previewPanel.CalculateHeight());
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateLayout();
        }

        /// <summary>
        /// Draw area
        /// </summary>
        /// <param name="graphics">Where</param>
        /// <param name="image">The image</param>
        /// <param name="top">Height start</param>
        /// <param name="left">Width start</param>
        /// <param name="right">Width max</param>
        private static void TileImage(Graphics graphics, Image image, int top, int left, int right)
        {
            // Repeats the image left to right from left until right is reached; the last tile may
            // extend past right.
            int width = image.Width;
            while (left < right)
            {
                graphics.DrawImageUnscaled(image, left, top);
                left += width;
            }
        }

        /// <summary>
        /// Draw the preview
        /// </summary>
        private void DrawPreview(Graphics graphics, Rectangle bounds, int mode)
        {
            // The first paint renders the preview once into a throwaway bitmap of the thumbnail
            // size before the visible paint below.
            if (firstPaint)
            {
                firstPaint = false;

                Bitmap bitmap = new Bitmap(thumbnailBounds.Width, thumbnailBounds.Height);
                Graphics bitmapGraphics = Graphics.FromImage(bitmap);
                previewPanel.Paint(bitmapGraphics, new Rectangle(Point.Empty, bitmap.Size), 1, false, -1);

                bitmapGraphics.Dispose();
                bitmap.Dispose();
            }

            // Each pending render starts its own 100 ms timer, and the flag is cleared so later
            // paints do not start more.
            if (loadingPending)
            {
                loadingPending = false;
                Timer timer = new Timer();
                timer.Interval = 100;
                timer.Tick += new EventHandler(OnLoadingTimerTick);
                timer.Start();
            }

            previewPanel.Paint(graphics, bounds, mode, false, -1);
        }

        // Hide "loading" and update the view 
        private void OnLoadingTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped, unhooked and disposed so it fires once. Update then paints the
            // areas the sync invalidated immediately.
            Timer timer = sender as Timer;
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= new EventHandler(OnLoadingTimerTick);
                timer.Dispose();
            }

            SyncSettings(true);
            Update();
        }

        // Draw the gadget area with the preview and the navigation
        private void DrawNavigation(Graphics graphics, bool editable)
        {
            // The strip's top is Height minus the gadget area and connection top heights, and
            // minus ConnectionAreaHeight when editable. It is stored for DrawHover, and the
            // connection top is tiled directly below the gadget area.
            Image gadgetArea = colorScheme.GadgetArea;
            int top = Height - gadgetArea.Height;
            Image connectionTop = colorScheme.ConnectionTop;
            top -= connectionTop.Height;

            if (editable)
                top -= ConnectionAreaHeight;

            gadgetAreaTop = top;
            TileImage(graphics, gadgetArea, top, 0, Width);
            TileImage(graphics, connectionTop, top + gadgetArea.Height, 0, Width);

            Rectangle thumbnail = thumbnailBounds;
            // The shadow sits 12 pixels left of the thumbnail; the preview itself is drawn at
            // thumbnailBounds from UpdateLayout.
            graphics.DrawImageUnscaled(Resources.ThumbnailShadow, thumbnail.X - 12, top + 4);
            DrawPreview(graphics, thumbnail, 1);

            // Show navigation box..
            if (!host.ShowsNavigation())
                return;

            int chartCount = globalInfo.NumCharts;
            int current = globalInfo.CurrentChart;
            previousState = DisabledState;
            nextState = DisabledState;

            // Example: 3 charts with current 2 enable previous and disable next; with 0 or 1
            // charts both stay disabled.
            if (current > 0)
                previousState = NormalState;
            if (current < chartCount - 1)
                nextState = NormalState;

            int buttonTop = top + 3;
            Image previousImage = colorScheme.GadgetPrev(previousState);
            // The previous button sits 2 pixels left of the thumbnail and the next button starts
            // at its right edge, both 3 pixels below the strip top.
            int previousLeft = thumbnailBounds.Left - previousImage.Width - 2;
            previousBounds = new Rectangle(new Point(previousLeft, buttonTop), previousImage.Size);
            graphics.DrawImageUnscaled(previousImage, previousBounds.Location);

            Image nextImage = colorScheme.GadgetNext(nextState);
            nextBounds = new Rectangle(new Point(thumbnailBounds.Right, buttonTop), nextImage.Size);
            graphics.DrawImageUnscaled(nextImage, nextBounds.Location);

            Font font = new Font(Settings.FontUI, 8);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Far;

            // The counter is 1-based and right-aligned to end 8 pixels left of the previous
            // button; chart 0 of 3 passes 1 and 3.
            string text = string.Format(Resources.ItemOf, globalInfo.CurrentChart + 1, chartCount);
            graphics.DrawString(text, font, Brushes.White, previousLeft - 8, top + 10, format);

            format.Dispose();
            font.Dispose();
        }

        // Rectangle of the connection title
        private Rectangle GetTitleBounds(bool belowTitle, out Font font) 
        {
            // Returns bounds 8 pixels in from each side, starting 14 pixels above the connection
            // area image. With belowTitle the top moves down by one line of the 12-point font so
            // editor controls sit under the title. The caller must dispose the returned font.
            int top = Height - colorScheme.ConnectionArea.Height;
            top -= 14;
            font = new Font(Settings.FontUI, 12);

            if (belowTitle)
                top += (int)font.GetHeight();

            return new Rectangle(8, top, Width - 16, ConnectionAreaHeight);
        }

        /// <summary>
        /// Convenience overload that disposes the font itself.
        /// </summary>
        private Rectangle GetTitleBounds(bool belowTitle)
        {
            Font font;
            Rectangle bounds = GetTitleBounds(belowTitle, out font);
            font.Dispose();
            return bounds;
        }

        /// <summary>
        /// Draw the data connection area with its title.
        /// </summary>
        private void DrawConnectionArea(Graphics graphics)
        {
            Font font;
            Rectangle bounds = GetTitleBounds(false, out font);

            Image connectionArea = colorScheme.ConnectionArea;
            int top = Height - connectionArea.Height;

            // When inactive, DrawNavigation does not run, so the connection top strip is drawn
            // here above the area.
            if (!active)
            {
                Image connectionTop = colorScheme.ConnectionTop;
                TileImage(graphics, connectionTop, top - connectionTop.Height, 0, Width);
            }

            TileImage(graphics, connectionArea, top, 0, Width);

            string title;
            if (dataSourceEditor != null)
                title = dataSourceEditor.Title;
            else
                title = "Not Connected to Data";

            graphics.DrawString(title, font, Brushes.White, bounds.X, bounds.Y);
            font.Dispose();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Nothing is drawn while RebuildPreview is swapping the preview.
            if (updateDepth > 0)
                return;

            bool editable = HasEditableData();

            Graphics graphics = e.Graphics;

            // The gradient spans the full height, but the fill stops above the connection area
            // when it is shown.
            LinearGradientBrush brush = new LinearGradientBrush(new Point(0, 0),
                new Point(0, Height), colorScheme.HostControlFrom, colorScheme.HostControlTo);

            int height = Height;
            if (editable)
                height -= ConnectionAreaHeight;

            graphics.FillRectangle(brush, new Rectangle(0, 0, Width, height));
            brush.Dispose();
            graphics.DrawImageUnscaled(Resources.TopLeftHostControl, 0, 0);

            // Drawing order: background, navigation strip, connection area, top border line, then
            // the sidebar overlay last.
            if (active)
                DrawNavigation(graphics, editable);

            if (editable)
                DrawConnectionArea(graphics);

            Pen pen = new Pen(colorScheme.OuterBorder, 1);
            graphics.DrawLine(pen, 0, 0, Width, 0);
            pen.Dispose();

            if (globalInfo.PredefinedSize == 0)
            {
                // The sidebar is drawn only when PredefinedSize is 0 and the gadget's customizer
                // is a SidebarChartPanel.
                SidebarChartPanel sidebar = globalInfo.m_currBaseInfo.m_customizer as SidebarChartPanel;
                if (sidebar != null)
                    sidebar.Draw(graphics, previewBounds);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (!active)
                return;

            // Clicks are ignored on disabled buttons. A hit on previous returns before next is
            // checked.
            if (previousState == NormalState && previousBounds.Contains(e.Location))
            {
                globalInfo.MoveCurrent(-1);
                return;
            }

            if (nextState == NormalState && nextBounds.Contains(e.Location))
                globalInfo.MoveCurrent(1);
        }

        // Draws the hover effect for a navigation button
        private void DrawHover(Image image, Rectangle bounds)
        {
            // Draws straight onto the control outside OnPaint: first covers the button with a
            // slice of the gadget area image, then draws the hover image.
            Graphics graphics = CreateGraphics();

            Image gadgetArea = colorScheme.GadgetArea;
            graphics.DrawImage(gadgetArea, new Rectangle(bounds.X, gadgetAreaTop, bounds.Width, gadgetArea.Height), 
                new Rectangle(0, 0, bounds.Width, gadgetArea.Height), GraphicsUnit.Pixel);
            graphics.DrawImageUnscaled(image, bounds);
            graphics.Dispose();

            // Recording the bounds lets OnMouseMove repaint the normal button once the pointer
            // leaves.
            hoverBounds = new Rectangle(bounds.Location, image.Size);
            Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Detect mouse over to enable the navigation.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!active)
                return;

            if (previousState == NormalState && previousBounds.Contains(e.Location))
            {
                DrawHover(colorScheme.GadgetPrev(HoverState), previousBounds);
                return;
            }

            if (nextState == NormalState && nextBounds.Contains(e.Location))
            {
                DrawHover(colorScheme.GadgetNext(HoverState), nextBounds);
                return;
            }

            // On leaving both buttons the hovered area is invalidated and painted immediately, and
            // hoverBounds is cleared so this happens only once.
            if (hoverBounds.Width != 0)
            {
                Cursor = Cursors.Default;
                Invalidate(hoverBounds);
                Update();
                hoverBounds = Rectangle.Empty;
            }
        }
    }
}
