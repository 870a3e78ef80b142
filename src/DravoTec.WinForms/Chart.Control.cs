/*
 * Implements the Windows Forms side of the chart control. It sets up the control and its child
 * drawing surface, and decides which properties the designer writes out. It saves and restores the
 * chart as binary data, both for .NET serialization and for the Base64 Template property.
 * ApplyRepaintFlags turns a mask of RepaintFlags into repaints of the surface and the docked bars:
 * the legend, the data grid and the two toolbars. Layout is recalculated when the control becomes
 * visible. The control tracks font changes and double-buffering styles, and it builds error
 * message boxes that follow the right-to-left setting inherited from parent controls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Security.Permissions;
using System.Data;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
    public partial class Chart : System.Windows.Forms.Control, Internal.IFrameClient, Internal.IAdornmentHost, Internal.IContainerX,
        Internal.IDualData, Internal.IDataAmbient, Internal.IPaintDCHost, Internal.IPersistable, ISupportInitialize,
        ISerializable, IDeserializationCallback, IChartControl
    {
        /// <summary>
        /// Highest gallery value treated as built-in; galleries above it get extra handling in
        /// RefreshLayout and ShouldSerializeGalleryAttributes.
        /// </summary>
        private const int LastBuiltInGallery = 20;

        #region Type serialization
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePoint()
        {
            return pointAttributes != null && pointAttributes.Count > 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTitles()
        {
            return titles != null && titles.Count > 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeConditionalAttributes()
        {
            return conditionalAttributes != null && conditionalAttributes.Count > 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeCommands()
        {
            return commands != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePanes()
        {
            // Panes are written only when there are at least two, so a chart with just its default
            // pane leaves nothing in designer output.
            return panes.Count > 1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeLegendBox()
        {
            return legend != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDataGrid()
        {
            return dataGrid != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeToolBar()
        {
            return mainToolBar != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeMenuBar()
        {
            return secondaryToolBar != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePlotAreaMargin()
        {
            // Margins are written only when the plot area is not sized automatically.
            return ! margins.Auto;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPlotAreaMargin()
        {
            margins.Reset();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeExtensions()
        {
            return extensionItems != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeGallery()
        {
            return globalAttributes.ShouldSerializeGallery();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeGalleryAttributes()
        {
            // Gallery attributes are saved only when they exist, can persist themselves, and
            // belong to a built-in gallery (value 20 or less); attributes of a gallery numbered 21
            // or higher are never written.
            if (GalleryAttributes == null)
                return false;
            if (!(GalleryAttributes is Internal.IPersistable))
                return false;
            return (int)globalAttributes.Gallery <= LastBuiltInGallery;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePalette()
        {
            return Internal.Palette.IsCustomName(this.Palette);
        }
        #endregion

        #region Constructors
        public Chart()
        {
            InitializeResources();
            SuspendLayout();
            // LicenseManager.Validate throws when no valid license is found, so construction stops
            // before any component is created; the returned license is kept for RecalculateLayout.
            licenseChecker = (Internal.LicenseChecker)System.ComponentModel.LicenseManager.Validate(typeof(Chart), this);
            InitializeComponents();
            CompleteInitialization();
            ResumeLayout();
        }

        /// <summary>
        /// Runs the default constructor first, so Import replaces a fully built chart's state with
        /// the bytes GetObjectData stored under "Data".
        /// </summary>
        protected Chart(SerializationInfo info, StreamingContext context) : this()
        {
            byte[] buffer = (byte[])info.GetValue("Data", typeof(byte[]));
            MemoryStream ms = new MemoryStream(buffer, false);
            this.Import(FileFormat.Binary, ms);
        }
        #endregion

        #region Misc (private)
        /// <summary>
        /// With the Conditional attribute, calls to this method are kept only in callers built with
        /// the NEVER symbol, so it has no effect; the same holds for the other NEVER methods below.
        /// </summary>
        [Conditional("NEVER")]
        static void TraceUiObject(Internal.IUIObject obj)
        {
        }

        bool AllowEvents
        {
            get { return true; }
        }

        void RefreshLayout()
        {
            // Custom galleries (above 20) also need their shape data rebuilt before the layout
            // pass.
            if ((int)globalAttributes.Attributes.gallery > LastBuiltInGallery)
                Repaint(RepaintFlags.SHADOW_SHAPE);

            this.PerformLayout();
            // Refreshes the drawing surface after layout so it picks up the new bounds.
            hitTestRoot.RefreshSurface();
        }

        internal bool IsInitializingFromDesignerOutput
        {
            // True while at least one BeginInit has no matching EndInit; nested calls simply raise
            // the counter.
            get { return pendingChanges != 0; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Serializes the object data.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stores the whole chart as one binary blob under "Data", the key the serialization
            // constructor reads back.
            MemoryStream ms = new MemoryStream();
            this.Export(FileFormat.Binary, ms);
            byte[] buffer = ms.ToArray();
            info.AddValue("Data", buffer);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GetObjectData(info, context);
        }

        #endregion

        #region Events

        [Conditional("NEVER")]
        internal static void SetPersistState(Internal.IPersistBase entity, bool abtOrDefault)
        {
        }

        [Conditional("NEVER")]
        internal static void SavePersistState(bool write, Internal.IPersistBase entity, string storage, Internal.LicenseFlags dummy)
        {
        }

        [Conditional("NEVER")]
        internal static void ApplyDebugFlag(bool v)
        {
        }

        #endregion

        #region IAdornmentHost
        internal bool CanPaintGraphics(Internal.IGraphicsEx gr)
        {
            return true;
        }

        [Conditional("NEVER")]
        internal void ApplyPendingChanges() { }

        [Conditional("NEVER")]
        internal void TraceLink(Internal.ILink adr)
        {
        }

        internal void RaiseChangedByUser()
        {
            // notify the user that the state of this control has been changed interactively
            OnChangedByUser(new ChangedByUserEventArgs());
        }
        #endregion

        #region IChart members
        internal string UniqueID
        {
            get
            {
                // Builds "ParentName.ChartName", falling back to "Chart1" for an unnamed control;
                // e.g. an unnamed chart on a form named Form1 yields "Form1.Chart1", and one with
                // no parent yields "Chart1".
                string n = null;
                string r = this.Name;

                if (this.Parent != null)
                    n = this.Parent.Name;
                if (string.IsNullOrEmpty(r))
                    r = "Chart1";
                if (n != null)
                    r = n + "." + r;
                return r;
            }
        }
        #endregion

        #region Control
        protected override Size DefaultSize
        {
            get
            {
                // Designer default of 375 by 250 pixels.
                return new Size(DefaultWidth, DefaultHeight);
            }
        }

        /// <summary>
        /// Claims navigation keys so the control receives them instead of the form using them to
        /// move focus; the switch matches the exact key value, so these keys combined with
        /// modifiers fall through to false unless the base call accepts them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (base.IsInputKey(keyData))
                return true;

            switch (keyData)
            {
                case Keys.End:
                case Keys.Next:
                case Keys.Down:
                case Keys.Right:
                    return true;

                case Keys.Home:
                case Keys.Left:
                case Keys.Prior:
                case Keys.Up:
                    return true;
            }

            return false;
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            // Rebinds the data provider before the base raises BindingContextChanged, so handlers
            // see the rebound data.
            this.DataSourceSettings.RebindDataProvider();
            base.OnBindingContextChanged(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            // If the frame has not been given a size yet, the resize logic runs once so the layout
            // has valid bounds when the handle exists.
            if (!this.frame.HasSize)
                this.OnResize(e);
            base.OnHandleCreated(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Layout is recalculated only when it is not suspended, a layout update is still
            // pending, and the control has just become visible; a hidden control postpones this
            // work.
            if ((this.internalFlags & ChartFlags.LayoutSuspended) == 0 &&
                (scaleInfo.m_pendingUpdates & RepaintFlags.SHADOW_LAYOUT) != 0 &&
                this.Visible)
            {
                // A temporary graphics context is created for measuring and released right after
                // the layout pass.
                Internal.IGraphicsEx gr = CreateGraphicsEx();
                RecalculateLayout(gr, false);
                gr.Dispose();
            }
            // Docked bars are told about the new visibility in every case, whether or not layout
            // ran.
            this.frame.SendBarEvent(Internal.BarEvent.ParentVisible, this.Visible);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // In design mode the base handler is skipped, so the EnabledChanged event is not
            // raised and the control is not greyed out on the design surface.
            if (!this.IsDesignMode)
                base.OnEnabledChanged(e);
        }
        #endregion

        #region IContainerX
        void Internal.IContainerX.NavigateToHyperlink(Internal.ILink adr, bool osTradit)
        {
        }
        #endregion

        #region ILinkHost
        string Internal.ILinkHost.ResolveUrl(string url)
        {
            // Desktop links need no rewriting, so URLs are returned unchanged; the post-back
            // members below have no meaning here and return null.
            return url;
        }

        string Internal.ILinkHost.GetCrossPostUrl(string target, string callback)
        {
            return null;
        }

        string Internal.ILinkHost.GetPostBackUrl(string target, bool dotNet)
        {
            return null;
        }
        #endregion

        #region ISupportInitialize

        void ISupportInitialize.BeginInit()
        {
            pendingChanges++;
        }

        void ISupportInitialize.EndInit()
        {
            pendingChanges--;
        }
        #endregion

        public override Font Font
        {
            get
            {
                // A font set through SetChartFont takes precedence over the inherited ambient
                // font.
                if (chartFont != null)
                    return chartFont;
                return base.Font;
            }
            set
            {
                // The chart's own font is stored first, then the base property is set so normal
                // Control font change handling still runs.
                this.SetChartFont(value);
                base.Font = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string Template
        {
            get
            {
                // An unmodified chart has no template to write, so null is returned.
                if (!this.Dirty)
                    return null;
                MemoryStream s = new MemoryStream();
                this.Export(FileFormat.BinaryTemplate, s);
                s.Flush();
                byte[] buffer = s.ToArray();

                // The template travels as a Base64 string so it can be data bound or stored as
                // text.
                string r = System.Convert.ToBase64String(buffer);
                s.Close();
                return r;
            }
            set
            {
                // A null value is ignored, leaving the current state untouched.
                if (value == null)
                    return;
                byte[] buffer = System.Convert.FromBase64String(value);
                MemoryStream s = new MemoryStream(buffer);
                this.Import(FileFormat.BinaryTemplate, s);
                s.Close();
            }
        }

        /// <summary>
        /// Gets a Boolean value indicating whether the font property has been modified.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFont()
        {
            // Only a font the user has changed is written by the designer.
            return (this.internalFlags & ChartFlags.FontChanged) != 0;
        }

        /// <summary>
        /// Resets the font property
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ResetFont()
        {
            // Drops the chart's own font so the getter falls back to the ambient font, then clears
            // the changed flag and requests a new layout because text sizes may change.
            DravoTec.WinForms.ChartUtils.ReleaseFont(ref chartFont, true);
            internalFlags &= ~ChartFlags.FontChanged;
            this.ApplyRepaintFlags(RepaintFlags.SHADOW_LAYOUT);
        }

        /// <summary>
        /// Initializes winform object
        /// </summary>
        private void InitializeDrawPanel()
        {
            // Starts from the ambient back color before any chart settings are applied.
            BackColor = ambientBackColor.Get(this);
            // UserPaint, Opaque and AllPaintingInWmPaint together mean the control paints
            // everything itself and the background is not erased separately.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.Opaque |
                ControlStyles.Selectable |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);

            // The drawing surface is a child control that covers the chart area; GetClientBounds
            // and DrawWindow both refer to it.
            hitTestRoot = new ChartSurface(this);
            Controls.Add(hitTestRoot);
        }

        void AttachDrawPanel(bool del)
        {
            // The frame clears its children, passing the surface so it can be treated separately;
            // with del set, the surface is not added back.
            if (frame != null)
                frame.DeleteAll(del, hitTestRoot);
            if (del)
                return;
            Controls.Add(hitTestRoot);
        }

        internal void ApplyRepaintFlags(RepaintFlags mask)
        {
            // Gives MergeRepaintFlags the chance to adjust the mask before any bit is checked.
            MergeRepaintFlags(ref mask);
            // While repainting is deferred nothing is acted on here; the merge above is the only
            // effect.
            if ((internalFlags & ChartFlags.RepaintDeferred) != 0)
                return;

            // In the size branch, sizeArg is 1 when the client area itself changed, telling the
            // legend and data grid that their SizeChanged notice involves the client.
            bool client = (mask & RepaintFlags.SHADOW_CLIENT) != 0;
            if ((mask & RepaintFlags.SHADOW_SIZE) != 0)
            {
                int sizeArg = client ? 1 : 0;
                if (hitTestRoot != null && client)
                    hitTestRoot.Invalidate(true);
                // The legend gets a size notice when all bars, the legend drawing or the client
                // area is affected; the data grid check below works the same way with its own
                // drawing flag.
                if ((mask & (RepaintFlags.SHADOW_BARS | RepaintFlags.SHADOW_LEGENDBOX_DRAW | RepaintFlags.SHADOW_CLIENT)) != 0)
                {
                    if (legend != null)
                        ((Internal.IDockableBar)legend).BarEvent(Internal.BarEvent.SizeChanged, sizeArg);
                }
                if ((mask & (RepaintFlags.SHADOW_BARS | RepaintFlags.SHADOW_DATA_EDITOR_DRAW | RepaintFlags.SHADOW_CLIENT)) != 0)
                {
                    if (dataGrid != null)
                        ((Internal.IDockableBar)dataGrid).BarEvent(Internal.BarEvent.SizeChanged, sizeArg);
                }
            }
            else
            {
                // Surface invalidation can be blocked by the IgnoreInvalDraw scale flag.
                if (client && hitTestRoot != null && (scaleInfo.m_flags & Internal.ScaleFlags.IgnoreInvalDraw) == 0)
                    hitTestRoot.Invalidate();
                // When both client and bars are flagged, one Repaint event to all bars replaces
                // the per-bar checks in the else branch.
                if (client && (mask & RepaintFlags.SHADOW_BARS) != 0)
                {
                    if (frame != null)
                        frame.SendBarEvent(Internal.BarEvent.Repaint, null);
                }
                else
                {
                    if ((mask & RepaintFlags.SHADOW_LEGENDBOX_DRAW) != 0)
                    {
                        if (legend != null)
                            legend.Repaint();
                    }
                    if ((mask & RepaintFlags.SHADOW_DATA_EDITOR_DRAW) != 0)
                    {
                        if (dataGrid != null)
                            dataGrid.Repaint();
                    }
                    if ((mask & RepaintFlags.SHADOW_TOOLBAR_DRAW) != 0)
                    {
                        if (mainToolBar != null)
                            mainToolBar.Repaint();
                    }
                    if ((mask & RepaintFlags.SHADOW_MENUBAR_DRAW) != 0)
                    {
                        if (secondaryToolBar != null)
                            secondaryToolBar.Repaint();
                    }
                }
                if ((mask & RepaintFlags.SHADOW_INVALIDATE) != 0)
                {
                    Invalidate();
                }
            }
            // A layout change invalidates the control and all of its children, whichever branch
            // ran above.
            if ((mask & RepaintFlags.SHADOW_LAYOUT) != 0)
            {
                Invalidate(true);
            }
            // Changes to GDI objects, shape, palette or attributes need more than invalidation, so
            // the full mask is passed on to Repaint.
            if ((mask & (RepaintFlags.SHADOW_GDI_OBJECTS | RepaintFlags.SHADOW_SHAPE | RepaintFlags.SHADOW_PALETTE | RepaintFlags.SHADOW_ATTRIBUTES)) != 0)
            {
                Repaint(mask);
            }
        }

        void UpdateDoubleBufferStyle()
        {
            bool doubleBuffer = false;
            // With the DoubleBuffer style on, the border adornment decides; if there is no border
            // the control is double buffered.
            if ((chartStyles & ChartStyles.DoubleBuffer) != 0)
            {
                Internal.IAdornment adornment = frame.Border;
                if (adornment != null)
                    doubleBuffer = (adornment.Flags & Internal.AdornmentFlags.DoubleBuffer) != 0;
                else
                    doubleBuffer = true;
            }

            SetStyle(ControlStyles.OptimizedDoubleBuffer, doubleBuffer);
        }

        void ApplyDoubleBuffering()
        {
            bool doubleBuffer = (chartStyles & ChartStyles.DoubleBuffer) != 0;
            // The surface is double buffered only when the DoubleBuffer style is set and
            // CacheImage is not; the bars and the control itself are updated to match.
            hitTestRoot.SetControlStyle(ControlStyles.OptimizedDoubleBuffer, doubleBuffer && !this.HasChartStyle(ChartStyles.CacheImage));
            frame.SendBarEvent(Internal.BarEvent.SetDoubleBuffer, doubleBuffer);
            UpdateDoubleBufferStyle();
        }

        bool InteractiveImage
        {
            get
            {
                return false;
            }
        }

        void RecalculateLayout(Internal.IGraphicsEx gr, bool dummy)
        {
            // Scale information is brought up to date before the frame lays out, and the pending
            // layout and text-size bits are cleared so the same work is not queued again.
            scaleInfo.Update();
            scaleInfo.m_pendingUpdates &= ~(RepaintFlags.SHADOW_LAYOUT | RepaintFlags.SHADOW_TEXT_GRAPHICS_SIZE | RepaintFlags.SHADOW_INVALIDATE);

            Internal.LayoutFlag lf = Internal.LayoutFlag.Interactive;
            // The IgnoreBars layout flag depends on the license state checked in the constructor,
            // and FullLayout is added when dummy is true.
            if (licenseChecker.IsActivated())
                lf |= Internal.LayoutFlag.IgnoreBars;
            if (dummy)
                lf |= Internal.LayoutFlag.FullLayout;

            frame.RecalcLayout(gr, lf);
        }

        Rectangle GetClientBounds()
        {
            // Bounds come from the drawing surface, not from the whole control.
            return this.hitTestRoot.ClientRectangle;
        }

        internal string GetInfoString(string customInfo, HitType ht, int pointIdx, int legendIdx, DravoTec.WinForms.Internal.GetInfoStringFlag gif)
        {
            return this.FormatInfoString(customInfo, ht, pointIdx, legendIdx, gif, null);
        }

        internal bool IsDesignMode
        {
            get { return this.DesignMode; }
        }

        internal ChartSurface DrawWindow
        {
            get
            {
                return hitTestRoot;
            }
        }

        internal MessageBoxOptions GetMessageBoxOptions()
        {
            RightToLeft rt;
            try
            {
                Control c = this;
                // Walks up the parent chain: Yes gives right-aligned right-to-left reading, No
                // stops the search, and Inherit moves on to the parent.
                for ( ; c != null; c = c.Parent)
                {
                    rt = c.RightToLeft;
                    if (rt == RightToLeft.Yes)
                        return MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
                    if (rt == RightToLeft.No)
                        break;
                }
            }
            catch (System.Security.SecurityException)
            {
            }
            // Zero means no extra options, which is also the result when reading a parent throws
            // SecurityException.
            return 0;
        }

        internal void ShowErrorMessage(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, this.GetMessageBoxOptions());
        }

        internal bool TryEnableUnmanagedCode()
        {
            try
            {
                // Demand throws SecurityException when the callers lack unmanaged code permission;
                // the UnmanagedCode flag records the outcome either way.
                new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
                this.internalFlags |= ChartFlags.UnmanagedCode;
                return true;
            }
            catch (System.Security.SecurityException)
            {
                this.internalFlags &= ~ChartFlags.UnmanagedCode;
                return false;
            }
        }
    }
}
