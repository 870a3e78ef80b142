/*
 * Holds the state behind a sidebar chart item and draws one item's chart directly onto the parent
 * of that item's control. DataItem keeps an item's name, binding, cached data and read status,
 * copies them to and from a BaseInfo, and persists them through SerializeState, where writing and
 * reading must follow the same call order. SidebarChartPanel is switched on through SetEnabled
 * (IToolbarState.SetVisible). That hides the item's control and hooks paint, resize and mouse
 * events on the parent. It is switched off through Deactivate (IToolbarState.SetEnabled), which
 * unhooks them and restores the earlier multi-item layout, while Place swaps the item shown.
 * TooltipFormatter resolves property descriptors once and then builds tooltip text for each chart
 * point.
 */
namespace ValnoVo
{
    using System;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Only public fields and no methods, so nothing here signals CompletedEvent or keeps
    /// IsCompleted, IsLoaded and Error in step; that rests with the code that fills the fields.
    /// </summary>
    internal class LoadState
    {
        public int Attempts;
        public Type SourceType;
        public object Result;
        public Control HostControl;
        public Exception Error;
        public bool IsCompleted;
        public ManualResetEvent CompletedEvent;
        public bool IsCancelled;
        public bool IsLoaded;
        public AccessFlags Loader;
    }
}
namespace ValnoVo
{
    using ValnoVo.Data;
    using System;
    using System.Drawing;
    using System.IO;

    internal abstract partial class DataItem
    {
        /// <summary>
        /// Object bound to the item, exposed as Tag; SerializeState persists it in preference to
        /// m_CachedData when it is non-null.
        /// </summary>
        private object m_objBinding;
        private string m_Name;
        private BaseInfo info;
        /// <summary>
        /// Backs Included; it is true after construction, and ApplyInfo with copyName sets it to
        /// whether the copied name is non-empty.
        /// </summary>
        private bool isDefNameVisible;
        private object m_CachedData;
        protected bool isTransparent;
        private bool hasData;
        private DateTime lastReadData;
        private Exception lastReadError;
        /// <summary>
        /// Round-tripped only by LoadFromInfo and SaveToInfo; the virtual Version property does not
        /// read it.
        /// </summary>
        private int iVersion;
        private bool needsRefresh;
        /// <summary>
        /// Exposed as EncryptedValue and EncryptedBackup; SerializeState writes neither of these
        /// two slots.
        /// </summary>
        private ISecureText _dataAuthInfo;
        private ISecureText _configAuthInfo;

        public abstract string Caption { get; }

        public abstract Size GetPreferredSize(PredefinedSize size);

        /// <summary>
        /// The info passed here is the only way to set Info, which has no setter; data flags,
        /// cached data and read status keep their defaults until ApplyInfo, LoadFromInfo or
        /// SerializeState fills them.
        /// </summary>
        public DataItem(string name, object objBinding, BaseInfo info)
        {
            this.m_Name = name;
            this.m_objBinding = objBinding;
            this.info = info;
            this.isDefNameVisible = true;
        }

        public virtual string Name
        {
            get
            {
                return this.m_Name;
            }
            set
            {
                this.m_Name = value;
            }
        }

        public bool Included
        {
            get
            {
                return this.isDefNameVisible;
            }
            set
            {
                this.isDefNameVisible = value;
            }
        }

        public object Tag
        {
            get
            {
                return this.m_objBinding;
            }
            set
            {
                this.m_objBinding = value;
            }
        }

        public object CachedData
        {
            get
            {
                return this.m_CachedData;
            }
            set
            {
                this.m_CachedData = value;
            }
        }

        public ISecureText EncryptedValue
        {
            get
            {
                return this._dataAuthInfo;
            }

            set
            {
                this._dataAuthInfo = value;
            }
        }

        public ISecureText EncryptedBackup
        {
            get
            {
                return this._configAuthInfo;
            }

            set
            {
                this._configAuthInfo = value;
            }
        }

        public BaseInfo Info
        {
            get
            {
                return this.info;
            }
        }

        public bool IsTransparent
        {
            get
            {
                return this.isTransparent;
            }
        }

        public bool HasData
        {
            get
            {
                return this.hasData;
            }
            set
            {
                this.hasData = value;
            }
        }

        public Exception LastError
        {
            get
            {
                return this.lastReadError;
            }
            set
            {
                this.lastReadError = value;
            }
        }

        public DateTime LastRead
        {
            get
            {
                return this.lastReadData;
            }
            set
            {
                this.lastReadData = value;
            }
        }

        public bool NeedsRefresh
        {
            get
            {
                return this.needsRefresh;
            }
            set
            {
                this.needsRefresh = value;
            }
        }

        /// <summary>
        /// Copies display settings from baseInfo without replacing Info. Example: copyName with an
        /// empty baseInfo.Name sets Name to empty and Included to false. HasData becomes false
        /// whenever baseInfo has no DataSource, whatever it was before.
        /// </summary>
        public void ApplyInfo(BaseInfo baseInfo, bool copyName)
        {
            this.isTransparent = baseInfo.TransparentInSidebar;
            if (copyName)
            {
                this.m_Name = baseInfo.Name;
                this.isDefNameVisible = !string.IsNullOrEmpty(baseInfo.Name);
            }

            this.hasData = baseInfo.DataSource != null && baseInfo.DataSource.HasData;
        }

        /// <summary>
        /// Writes only the binding; name, flags and cached data are handled by SerializeState.
        /// </summary>
        public virtual void WriteTo(ISerializer wnd)
        {
            wnd.WriteStream(this.m_objBinding);
        }

        public virtual int Version
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// One method both writes and reads. Each archive.Serialize call takes its field by ref,
        /// writing it when storing and overwriting it on load, so the call order here is the stream
        /// format: name, transparency, hasData, binding flag, then one byte block. Adding or
        /// reordering a call breaks reading archives written earlier.
        /// </summary>
        internal void SerializeState(bool storing, IPersistWrapperEx archive, ISerializer handler)
        {
            byte[] data;
            archive.Serialize(null, ref this.m_Name);
            archive.Serialize(null, ref this.isTransparent, false);
            archive.Serialize(null, ref this.hasData, false);
            // When storing, this flag is computed from the live binding; when loading, the
            // archived value replaces it and decides whether the byte block restores the binding
            // or the cached data.
            bool fHasBinding = this.m_objBinding != null;
            archive.Serialize(null, ref fHasBinding, false);
            if (storing)
            {
                // Only one of binding and cached data is persisted: the binding when present,
                // otherwise the cached data, read through the gadget's data handler (bytes, or
                // temporary files in the sidebar).
                object source = fHasBinding ? this.m_objBinding : this.m_CachedData;
                data = null;
                // A null stream from the handler leaves data null, and reading that archive back
                // restores a null object.
                using (Stream stream = handler.ReadStream(source))
                    if (stream != null)
                    {
                        MemoryStream bytes = new MemoryStream();
                        stream.CopyTo(bytes);
                        data = bytes.ToArray();
                    }
            }
            else
            {
                // Starts null so the shared Serialize call below can fill it from the archive.
                data = null;
            }

            archive.Serialize(null, ref data);
            if (!storing)
            {
                // The bytes go back to the same handler that produced them, so its ReadStream and
                // LoadStream must agree on the format.
                object value = data == null ? null : handler.LoadStream(new MemoryStream(data));
                if (fHasBinding)
                {
                    this.m_objBinding = value;
                }
                else
                {
                    this.m_CachedData = value;
                }
            }
        }

        /// <summary>
        /// SaveToInfo writes these same three values back, so calling the pair round-trips read
        /// time, error and version through a BaseInfo.
        /// </summary>
        public void LoadFromInfo(BaseInfo paramInfo)
        {
            this.lastReadData = paramInfo.LastReadData;
            this.lastReadError = paramInfo.LastReadError;
            this.iVersion = paramInfo.Version;
        }

        public void SaveToInfo(BaseInfo paramInfo)
        {
            paramInfo.LastReadData = this.lastReadData;
            paramInfo.LastReadError = this.lastReadError;
            paramInfo.Version = this.iVersion;
        }
    }

    internal class ItemSettings
    {
        public string Title;
        public bool IsEnabled;
        public bool IsDefault;
    }
}
namespace ValnoVo
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// isSuspended is false after this constructor runs; subclasses read it to decide whether to
    /// build and hook their UI.
    /// </summary>
    internal abstract class CustomizerBase
    {
        private IToolbarState owner;
        protected bool isSuspended;
        private HitFlags flags;

        /// <summary>
        /// SidebarChartPanel reports Icon here.
        /// </summary>
        public abstract PredefinedSize Apply { get; }

        protected CustomizerBase(IToolbarState owner)
        {
            this.owner = owner;
            this.isSuspended = false;
        }

        public IToolbarState Owner
        {
            get
            {
                return this.owner;
            }
        }

        public HitFlags Flags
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
    }

    /// <summary>
    /// When it is the primary chart and the sidebar is docked, it adds a strip of cells at the
    /// bottom of the parent, where cells 0 and 2 step the current item back and forward.
    /// </summary>
    internal class SidebarChartPanel : CustomizerBase, IToolbarState, IPanelLayout
    {
        internal const int DefaultIndex = 0;
        /// <summary>
        /// Created from the item's info and replaced in Place; while not suspended, its Flags carry
        /// HitFlags.Selected.
        /// </summary>
        private IToolbarState customizer;
        private GadgetPanel panel;
        /// <summary>
        /// globalInfo.Floating as it was at construction. Activate and Deactivate change
        /// globalInfo.Floating only when this is false, so a panel that found the UI already
        /// floating leaves it floating.
        /// </summary>
        private bool _bFloating;
        protected GlobalInfo globalInfo;
        protected BaseInfo info;
        /// <summary>
        /// MultiUI installed before Activate replaced it; Deactivate puts it back.
        /// </summary>
        private IPanelLayout previousLayout;
        private Size _preferredSize;
        private ToolStripDropDownMenu _contextMenu;
        /// <summary>
        /// Strip cell under the mouse, or -1 for none; OnMouseMove updates it and OnParentPaint
        /// draws with it.
        /// </summary>
        private int _lastHotCell;
        private Control parent;
        /// <summary>
        /// Set when Activate makes this panel the MultiUI or when SetSize is called. It turns on
        /// the bottom strip, its hit testing and the back/forward clicks.
        /// </summary>
        private bool primarySidebarChart;

        /// <summary>
        /// Captures the parent of the item's control, which receives all painting and mouse
        /// handlers later, so the control must already have a parent.
        /// </summary>
        public SidebarChartPanel(GlobalInfo globalInfo, BaseInfo info, IToolbarState owner, Size size) : base(owner)
        {
            this.globalInfo = globalInfo;
            this.info = info;
            this._bFloating = this.globalInfo.Floating;
            this._preferredSize = size;
            this._lastHotCell = -1;
            this.parent = this.info.m_control.Parent;
            this.customizer = info.CreateCustomizer(false);
            if (this.isSuspended)
            {
                if (!this.globalInfo.ThumbnailOnly)
                {
                    this.isSuspended = false;
                }
            }

            // Builds the GadgetPanel that does the drawing, with the customizer as overlay and the
            // item info attached. It then marks the customizer selected and repaints the parent.
            if (!this.isSuspended)
            {
                this.panel = new GadgetPanel();
                this.panel.SetLocked(true);
                this.panel.SetHighlighted(true);
                this.panel.SetOverlay(this.customizer);
                this.panel.SetInfo(this.info);
                this.panel.SetShowPlaceholder(false);
                this.panel.SetSelected(true);
                IToolbarState client = this.customizer;
                client.Flags = client.Flags | HitFlags.Selected;
                this.parent.Invalidate();
            }
        }

        public override PredefinedSize Apply
        {
            get
            {
                return PredefinedSize.Icon;
            }
        }

        protected static void Reset()
        {
        }

        /// <summary>
        /// The item's control is hidden and the menu and mouse handlers are attached before the
        /// suspended check. A suspended panel therefore still takes mouse input and must be paired
        /// with Deactivate, which detaches them.
        /// </summary>
        private void Activate(bool applyLayout)
        {
            Control control = this.info.m_control;
            control.Visible = false;
            this.BuildContextMenu();
            if (this.isSuspended)
            {
                return;
            }

            if (!this._bFloating)
            {
                this.globalInfo.Floating = true;
            }

            if (!applyLayout)
            {
                return;
            }

            this.globalInfo.ChartHolder.ApplyInfo(null, false);
            Reset();
            if (!this.globalInfo.Configure)
            {
                this.parent.Paint += this.OnParentPaint;
                this.parent.Resize += this.OnParentResize;
            }

            // The earlier MultiUI is saved before anything replaces it. If one existed, or
            // configure mode has more than one item, this panel becomes primary and the MultiUI;
            // otherwise it becomes ChartHolder.ActiveLayout and stays non-primary, so no strip is
            // drawn.
            this.previousLayout = this.globalInfo.MultiUI;
            if (this.previousLayout != null || (this.globalInfo.Configure && this.globalInfo.Items.Count > 1))
            {
                this.primarySidebarChart = true;
                this.globalInfo.MultiUI = this;
                return;
            }

            this.globalInfo.ChartHolder.ActiveLayout = this;
        }

        /// <summary>
        /// Sets the customizer's visibility and then runs Activate with the same flag, so
        /// SetEnabled(false) still hides the item's control and attaches mouse handlers but skips
        /// taking over the layout.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            this.customizer.SetVisible(enabled);
            this.Activate(enabled);
        }

        /// <summary>
        /// Through this interface, SetVisible leads to Activate while SetEnabled below leads to
        /// Deactivate.
        /// </summary>
        void IToolbarState.SetVisible(bool visible)
        {
            this.SetEnabled(visible);
        }

        /// <summary>
        /// Example, docked and primary, parent client 300x200, preferred size 130x100: strip width
        /// 70, anchor ((300-70)/2, 200-24) = (115, 176), available height 200-28 = 172, origin
        /// ((300-130)/2, (172-100)/2) = (85, 36). When the preferred size is not smaller than the
        /// space, that coordinate stays 0. Undocked, the item fills the client area from (0,0).
        /// </summary>
        private SidebarLayout ComputeLayout()
        {
            SidebarLayout layout = default(SidebarLayout);
            int height = this.parent.ClientSize.Height;
            int width = this.parent.ClientSize.Width;
            int availableHeight = height;
            layout.Width = 70;
            if (this.primarySidebarChart && this.globalInfo.RunningMode != RunningMode.SidebarUndocked)
            {
                layout.Anchor = new Point((width - layout.Width) / 2, height - 24);
                availableHeight -= 28;
            }
            else
            {
                layout.Anchor = Point.Empty;
            }

            int x = 0;
            int y = 0;
            if (this.globalInfo.RunningMode == RunningMode.SidebarUndocked)
            {
                layout.ItemSize = new Size(width, height);
            }
            else
            {
                if (this._preferredSize.Width < width)
                {
                    x = (width - this._preferredSize.Width) / 2;
                }

                if (this._preferredSize.Height < availableHeight)
                {
                    y = (availableHeight - this._preferredSize.Height) / 2;
                }

                layout.ItemSize = this._preferredSize;
            }

            layout.Origin = new Point(x, y);
            // These no-hit defaults are what HitTest overrides.
            layout.HitIndex = -1;
            layout.IsHit = false;
            return layout;
        }

        /// <summary>
        /// When the strip is shown, any point at or below its top edge counts as a hit on the strip,
        /// whatever its x position. The cell index comes from MeasureText, offset 4 pixels from the strip's left
        /// edge.
        /// </summary>
        private SidebarLayout HitTest(Point pt)
        {
            // Outside the strip the result keeps HitIndex -1, which matches neither the back nor
            // the forward case in OnMouseUp.
            SidebarLayout layout = this.ComputeLayout();
            if (this.primarySidebarChart && this.globalInfo.RunningMode != RunningMode.SidebarUndocked && pt.Y >= layout.Anchor.Y)
            {
                layout.IsHit = true;
                layout.HitIndex = GadgetPanel.MeasureText(pt.X - layout.Anchor.X + 4, 10, pt.Y, layout.Anchor.Y);
            }

            return layout;
        }

        /// <summary>
        /// Same panel drawing as OnParentPaint, but into caller-supplied bounds, with false where
        /// OnParentPaint passes IsPlaying, and without the strip.
        /// </summary>
        internal void Draw(Graphics graphics, Rectangle bounds)
        {
            this.panel.Paint(graphics, bounds, 5, false, -1);
        }

        private void OnParentPaint(object sender, PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            bool isPlaying = this.globalInfo.IsPlaying;
            SidebarLayout layout = this.ComputeLayout();
            Rectangle bounds = new Rectangle(layout.Origin, layout.ItemSize);
            // Skips the chart when only some other region is invalid, such as the 20-pixel strip
            // band that OnMouseMove invalidates.
            if (bounds.IntersectsWith(e.ClipRectangle))
            {
                this.panel.Paint(graphics, bounds, 5, isPlaying, -1);
            }

            // The strip is drawn only for a primary chart in docked mode, which is also the only
            // case where HitTest reports hits.
            if (!this.primarySidebarChart || this.globalInfo.RunningMode == RunningMode.SidebarUndocked)
            {
                return;
            }

            this.panel.DrawCell(graphics, layout.Anchor.X, layout.Anchor.Y, layout.Width, isPlaying, this._lastHotCell);
        }

        /// <summary>
        /// Layout depends on the client size, so any resize needs a full repaint.
        /// </summary>
        private void OnParentResize(object sender, EventArgs e)
        {
            this.parent.Invalidate();
        }

        /// <summary>
        /// Undoes Activate step by step. Floating is reset only if it was off at construction,
        /// paint and resize handlers are removed outside configure mode, MultiUI gets back the
        /// saved layout, and with more than one item the multi-item UI is rebuilt. Mouse handlers
        /// are detached and the control shown even when suspended.
        /// </summary>
        public void Deactivate(bool applyLayout)
        {
            Control control = this.info.m_control;
            if (!this.isSuspended)
            {
                if (!this._bFloating)
                {
                    this.globalInfo.Floating = false;
                }

                if (applyLayout)
                {
                    if (!this.globalInfo.Configure)
                    {
                        this.parent.Paint -= this.OnParentPaint;
                        this.parent.Resize -= this.OnParentResize;
                    }

                    this.globalInfo.ChartHolder.ApplyInfo(null, false);
                    Reset();
                    this.globalInfo.MultiUI = this.previousLayout;
                    this.globalInfo.ChartHolder.ActiveLayout = null;
                    if (this.globalInfo.Items != null && this.globalInfo.Items.Count > 1)
                    {
                        this.globalInfo.InitMultiUI(false);
                    }
                }
            }

            // Outside configure mode this needs an earlier BuildContextMenu call from Activate;
            // otherwise there is no menu to dispose.
            this.DetachMouseEvents();
            this.customizer.SetEnabled(applyLayout);
            control.Visible = true;
        }

        void IToolbarState.SetEnabled(bool enabled)
        {
            this.Deactivate(enabled);
        }

        public void Initialize()
        {
        }

        void IToolbarState.Apply()
        {
            this.Initialize();
        }

        /// <summary>
        /// In configure mode no menu is built and no mouse handlers attached; DetachMouseEvents
        /// checks the same flag, so attach and detach stay balanced.
        /// </summary>
        internal void BuildContextMenu()
        {
            if (this.globalInfo.Configure)
            {
                return;
            }

            this._contextMenu = this.info.BuildMenu();
            // The string indexer looks the item up by Name and gives null when it is absent. The
            // floating entry is shown checked and disabled because Activate has already set the UI
            // floating.
            ToolStripMenuItem item = (ToolStripMenuItem)this._contextMenu.Items[Resources.Floating];
            if (item != null)
            {
                item.Enabled = false;
                item.Checked = true;
            }

            this.parent.MouseClick += this.OnMouseClick;
            this.parent.MouseMove += this.OnMouseMove;
            this.parent.MouseDown += this.OnMouseDown;
            this.parent.MouseUp += this.OnMouseUp;
        }

        internal void DetachMouseEvents()
        {
            if (this.globalInfo.Configure)
            {
                return;
            }

            this._contextMenu.Dispose();
            this.parent.MouseClick -= this.OnMouseClick;
            this.parent.MouseMove -= this.OnMouseMove;
            this.parent.MouseDown -= this.OnMouseDown;
            this.parent.MouseUp -= this.OnMouseUp;
        }

        /// <summary>
        /// A right click anywhere on the parent opens the item's menu at the cursor.
        /// </summary>
        private void OnMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }

            this._contextMenu.Show(this.parent, e.Location);
        }

        /// <summary>
        /// The strip band, 20 pixels tall from the anchor across the parent width, is repainted
        /// only when the hot cell changes. Movement over the strip is kept from drag handling; all
        /// other movement goes to DoDrag.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (this.primarySidebarChart)
            {
                SidebarLayout layout = this.HitTest(e.Location);
                if (this._lastHotCell != layout.HitIndex)
                {
                    this._lastHotCell = layout.HitIndex;
                    this.parent.Invalidate(new Rectangle(0, layout.Anchor.Y, this.parent.Width, 20));
                }

                if (layout.IsHit)
                {
                    return;
                }
            }

            this.globalInfo.DoDrag(e);
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Double clicks and other buttons are ignored, so a drag starts only on a single left
            // press outside the strip.
            if (e.Button != MouseButtons.Left || e.Clicks != 1)
            {
                return;
            }

            if (this.primarySidebarChart && this.HitTest(e.Location).IsHit)
            {
                return;
            }

            this.globalInfo.StartDrag(e);
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.Clicks != 1)
            {
                return;
            }

            if (this.primarySidebarChart)
            {
                SidebarLayout layout = this.HitTest(e.Location);
                // Example: releasing over cell 0 calls MoveCurrent(-1) and over cell 2 calls
                // MoveCurrent(1). Any other strip cell does nothing, but the release still stops
                // here because IsHit is set.
                switch (layout.HitIndex)
                {
                    case 0:
                        this.globalInfo.MoveCurrent(-1);
                        break;
                    case 2:
                        this.globalInfo.MoveCurrent(1);
                        break;
                }

                if (layout.IsHit)
                {
                    return;
                }
            }

            // A release outside the strip completes the drag begun in OnMouseDown.
            this.globalInfo.EndDrag(e);
        }

        void IPanelLayout.Clear()
        {
        }

        void IPanelLayout.ApplyBounds(ref Rectangle bounds)
        {
        }

        void IPanelLayout.Apply()
        {
        }

        /// <summary>
        /// Makes this the primary chart, which enables the strip, and resizes the chart holder with
        /// Icon and Large.
        /// </summary>
        void IPanelLayout.SetSize(Size size)
        {
            this.primarySidebarChart = true;
            this.globalInfo.ChartHolder.Resize(PredefinedSize.Icon, PredefinedSize.Large, false);
        }

        /// <summary>
        /// Switches the panel to another item. The outgoing customizer is disabled and unlinked
        /// from its info before a new one is created. The new info then points back at this panel
        /// as its customizer, and its own control and customizer are hidden because the panel draws
        /// it.
        /// </summary>
        void IPanelLayout.Place(ItemKind kind, BaseInfo item, int column, int row)
        {
            if (this.info != null)
            {
                this.customizer.SetEnabled(false);
                this.customizer = null;
                this.info.m_customizer = null;
            }

            this.info = item;
            this._preferredSize = this.info.ApplyPredefined(PredefinedSize.Icon, PredefinedSize.Large, ViewFlags.None);
            this.customizer = this.info.CreateCustomizer(false);
            if (!this.isSuspended)
            {
                IToolbarState client = this.customizer;
                client.Flags = client.Flags | HitFlags.Selected;
            }

            this.info.m_customizer = this;
            this.customizer.SetVisible(false);
            this.info.m_control.Visible = false;
            this.globalInfo.ChartHolder.ApplyInfo(item, false);
            this.panel.SetOverlay(this.customizer);
            this.panel.SetInfo(this.info);
            this.parent.Invalidate();
        }

        /// <summary>
        /// Result of ComputeLayout: Origin and ItemSize place the chart, Anchor and Width place the
        /// strip, and HitIndex and IsHit carry HitTest results.
        /// </summary>
        internal struct SidebarLayout
        {
            public Point Origin;
            public Point Anchor;
            public int Width;
            public int HitIndex;
            public bool IsHit;
            public Size ItemSize;
        }
    }
}
namespace ValnoVo
{
    using System;
    using System.Windows.Forms;

    internal class DataSourceLoadException : Exception
    {
        private string dataSourceName;

        /// <summary>
        /// The message prefixes the source name; the name stays readable through DataSourceName and
        /// the cause through InnerException.
        /// </summary>
        public DataSourceLoadException(string dataSourceName, Exception innerException) : base("Failed to load data source " + dataSourceName, innerException)
        {
            this.dataSourceName = dataSourceName;
        }

        public string DataSourceName
        {
            get
            {
                return this.dataSourceName;
            }
        }
    }

    /// <summary>
    /// Descriptors are resolved once per field list and then reused for every point formatted.
    /// </summary>
    internal class TooltipFormatter
    {
        private System.ComponentModel.PropertyDescriptor[] descriptors;
        private System.Text.StringBuilder sb;
        private string[] fields;

        /// <summary>
        /// descriptors[i] pairs with fields[i] by index, so the resolved array must be no longer
        /// than fields.
        /// </summary>
        public TooltipFormatter(ChartPointArgs info, string[] fields)
        {
            this.fields = fields;
            this.descriptors = info.ResolveDescriptors(fields);
            this.sb = new System.Text.StringBuilder();
            info.Chart.ToolTipFormat = "%s: %v\n%L";
        }

        public void FormatTooltip(object f, ChartPointArgs info)
        {
            // Resetting Length reuses the one builder, so text from the previous point does not
            // carry over.
            this.sb.Length = 0;
            object sourceRecord = info.Value;
            for (int i = 0; i < this.descriptors.Length; i++)
            {
                if (this.descriptors[i] == null)
                {
                    continue;
                }

                // Newlines go only between entries. Example: fields Open and Close with values 10
                // and 12 give "Open: 10", a newline, then "Close: 12"; if Open did not resolve,
                // only "Close: 12" remains.
                if (this.sb.Length > 0)
                {
                    this.sb.Append("\n");
                }

                this.sb.AppendFormat("{0}: {1}", this.fields[i], this.descriptors[i].GetValue(sourceRecord));
            }

            // Text is set on the point at Index plus Level, replacing that point's earlier text.
            info.Points[info.Index + info.Level].Text = this.sb.ToString();
        }
    }
}
