/*
 * Hosts a chart gadget for a sidebar host as a COM-visible Control. With no parent it paints a
 * snapshot into a host-supplied HDC; with a parent it docks the current chart's own control into
 * that parent. Loads run from CreateGadget, LoadData or LoadPersistentName through Apply,
 * TryApplyCharts and LoadChartState, which create the shared GlobalInfo, choose the current
 * BaseInfo and hand it to the GadgetPanel in m_windowTemplate for rendering. The loader's Reset
 * and PositionItem callbacks come back through the IGadgetPresenter members, and m_inLoadCount
 * holds back their display work while a load runs. The m_currentPGF, m_originalPGF and m_dirty
 * fields track which file persists the gadget, and events tell the host when to repaint, resize or
 * save. The designer and desktop windows borrow the live chart, and CaptureThumbnail and
 * RestoreThumbnail freeze it as a bitmap in the meantime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ValnoVo.Configuration;

namespace ValnoVo
{
    /// <summary>
    /// AutoDispatch with ComVisible exposes the public members to the COM host through IDispatch
    /// late binding.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch), ComVisible(true)]
    public class SidebarPresenter : Control, IGadgetPresenter, IPanelLayout
    {
        /// <summary>
        /// Win32 ids of the standard arrow and wait cursors; ShowDefaultCursor maps host indexes 0
        /// and 1 to them.
        /// </summary>
        private const int IDC_ARROW = 32512;
        private const int IDC_WAIT = 32514;

        /// <summary>
        /// The chart now shown. Loads, ReloadSource, NewPGF and PositionItem replace it, and most
        /// members dereference it without a null check.
        /// </summary>
        BaseInfo m_baseInfo;
		/// <summary>
		/// Created lazily by LoadChartState. Most public members read it unchecked, so CreateGadget
		/// must run before them.
		/// </summary>
		internal GlobalInfo globalInfo;
        /// <summary>
        /// True when CreateGadget received a non-null parent; it picks docked-control mode over
        /// HDC-painting mode throughout.
        /// </summary>
        bool m_interactive;

        /// <summary>
        /// Built by DisplayInit from the current chart and set as the panel's overlay; PositionItem
        /// sets it again on the panel after each switch.
        /// </summary>
        IToolbarState m_customizer;
		/// <summary>
		/// Set by every OnGadgetDirtyChanged call. MaskUrl returns an empty string until it is true
		/// again, then clears it. It starts true, so the first MaskUrl read returns a URL.
		/// </summary>
		bool m_maskChanged = true;
		/// <summary>
		/// Static, so every presenter in the process shares one registry. The first CreateGadget
		/// with usePipes creates it, and OnDock locks on it.
		/// </summary>
		private static SidebarRegistry m_registry;
        private GadgetPanel m_windowTemplate = new GadgetPanel();
        /// <summary>
        /// Incremented and decremented around file loads in LoadChartState; Reset and PositionItem
        /// test it.
        /// </summary>
        private int m_inLoadCount;
        /// <summary>
        /// File the gadget persists to, usually the per-group copy from LocalPGF. GetPersistentName
        /// writes it when m_dirty is set.
        /// </summary>
        private string m_currentPGF;
        /// <summary>
        /// File the user picked or was given; Apply copies it into m_currentPGF when storing a file
        /// name.
        /// </summary>
        private string m_originalPGF;
        /// <summary>
        /// Last hit-test result from Detect; DetectUsesImage reads it.
        /// </summary>
        private ItemSettings m_detector;
        /// <summary>
        /// When true, GetPersistentName saves the charts to m_currentPGF before returning that
        /// path.
        /// </summary>
        private bool m_dirty;
        /// <summary>
        /// Result of the static constructor's check. Null selects the normal load path; any other
        /// value is exposed as LicenseError and makes loads use LicenseErrorGadgetInfo.
        /// </summary>
        private static string m_assemblyState;
        /// <summary>
        /// Non-null only between CaptureThumbnail and RestoreThumbnail; PaintGadget then draws this
        /// frozen image instead of the live panel.
        /// </summary>
        private Bitmap m_outBitmap;
        /// <summary>
        /// Parent from CreateGadget; in interactive mode each chart's control is docked into it.
        /// </summary>
        private Control m_container;
        private RecentFilesMenu m_pgfMRU;
        private GadgetNameMode m_gadgetNameMode = GadgetNameMode.Unnamed;
        private bool m_usePipes;
        internal bool restoreGroup;
        private bool m_isError;
        /// <summary>
        /// Region under the mouse from the panel's hit test; -1 means none. GadgetMouseUp treats 0,
        /// 1 and 2 as previous, play/pause and next.
        /// </summary>
        private int m_hoveringIndex = -1;
        /// <summary>
        /// Set through ActiveLayout; GetLayout returns it before any other layout.
        /// </summary>
        private IPanelLayout m_hoverHandler;
        private string m_flyoutResult;
        private bool m_isDisabled;
        /// <summary>
        /// Created only in interactive mode, so PlaceControl and PositionItem check it for null.
        /// </summary>
        private ChartPaintHandler m_layout;
        /// <summary>
        /// While set, Apply skips copying the picked file to the local copy; clearing it marks the
        /// gadget dirty so the next save writes that copy.
        /// </summary>
        private bool m_ignoreLocal;
        /// <summary>
        /// Cached delegate over ApplyDefault, so ApplyOnUiThread does not allocate one per call.
        /// </summary>
        private ApplyHandler m_applyHandler;

        public event EventHandler GadgetDirty;
        public event EventHandler MultiUIChanged;
        public event EventHandler GadgetVisible;
        public event EventHandler PersistSettings;
        public event EventHandler ErrorChanged;
        public event EventHandler GadgetResize;

        /// <summary>
        /// Runs once, before the first use of the type, so one check result governs every presenter
        /// in the process.
        /// </summary>
        static SidebarPresenter()
		{
            m_assemblyState = ChartLicense.EnsureLicensed(false);
		}

        internal static string LicenseError
        {
            get { return m_assemblyState; }
        }

        /// <summary>
        /// Two paths. If the panel shows its placeholder or the spec asks for Reset, the whole
        /// chart set is replaced through TryApplyCharts. Otherwise the spec is appended as a new
        /// item and becomes current. After that the placeholder is cleared, the docked control is
        /// swapped if the chart object changed, and data is loaded.
        /// </summary>
        internal void Apply(PresenterSpec info, bool persist, bool storeFileName)
        {
            // Captured before loading so the control swap below can tell whether the chart object
            // changed.
            Control oldControl = m_baseInfo == null ? null : m_baseInfo.m_control;

            // Read before anything changes; it chooses replace over append and decides whether
            // GadgetVisible fires.
            bool wasEmpty = m_windowTemplate.GetShowPlaceholder();
            if (m_assemblyState == null)
            {
                // Loading can change Group, which is the gadget's name and the basis of LocalPGF;
                // the saved value is put back for file loads and when restoreGroup is set.
                string curGroup = globalInfo.Group;
                if (wasEmpty || (info.Actions & PresenterActions.Reset) != 0)
                {
                    // On failure the placeholder is shown again and the method returns, so no
                    // persist, visibility event or data load happens.
                    if (!TryApplyCharts(info))
                    {
                        m_windowTemplate.SetShowPlaceholder(true);
                        return;
                    }
                    if (info.Identifier == "File")
                    {
                        globalInfo.Group = curGroup;
                        if (storeFileName)
                        {
                            // Example: picking a file with Group "Gadget2" makes m_originalPGF
                            // that file and m_currentPGF "Gadget2.pgf" under CustomizedPgfPath;
                            // the copy overwrites any earlier one.
                            m_originalPGF = info.Source;
                            m_gadgetNameMode = GadgetNameMode.Named;
                            m_currentPGF = LocalPGF;
                            if (!m_ignoreLocal)
                                System.IO.File.Copy(m_originalPGF, m_currentPGF, true);
                            AddToPGFMRU(m_originalPGF);
                        }
                        // The local copy now matches the source, so nothing needs saving yet.
                        m_dirty = false;
                        OnMultiUIChanged();
                    }
                    else
                    {
                        //dynamic type
                        m_dirty = true;
                        // For an unnamed dynamic chart both paths point at the local file, so no
                        // separate original exists.
                        if ((info.Actions & PresenterActions.Unnamed) != 0)
                        {
                            m_gadgetNameMode = GadgetNameMode.Unnamed;
                            m_originalPGF = m_currentPGF;
                        }
                    }
                }
                else
                {
                    // a gadget shown empty (ShowEmpty) holds its chart outside the items until now
                    globalInfo.InitMultiItems(false, null);
                    // AddFile returns the new item's zero-based index, and LoadMulti makes it
                    // current.
                    int index = globalInfo.AddFile(info, null);
                    globalInfo.LoadMulti(index, 0);
                    // Index 1 is the second item, the point where the set first holds more than
                    // one chart, so listeners rebuild their multi-chart UI just once.
                    if (index == 1)
                        OnMultiUIChanged();
                    m_dirty = true;
                }
                if (restoreGroup)
                    globalInfo.Group = curGroup;
            }
            else
                OnGadgetDirtyChanged(true);

            m_windowTemplate.SetShowPlaceholder(false);
            if (wasEmpty && GadgetVisible != null)
                GadgetVisible(null, EventArgs.Empty);

            // Persisting is skipped in the error state, so an error gadget does not overwrite
            // settings.
            if (persist && m_assemblyState == null)
                OnPersistSettings();
            if (m_interactive)
            {
                Control newControl = m_baseInfo.m_control;
                // Only a different chart object needs re-parenting; Dock Fill makes the new
                // control take the whole container.
                if (oldControl != newControl)
                {
                    if (oldControl != null)
                        m_container.Controls.Remove(oldControl);
                    newControl.Dock = DockStyle.Fill;
                    m_container.Controls.Add(newControl);
                }
            }
            globalInfo.LoadDataIfNeeded();
        }

        /// <summary>
        /// Persists and records the file name; ApplyOnUiThread marshals to this overload.
        /// </summary>
        internal void ApplyDefault(PresenterSpec info)
        {
            Apply(info, true, true);
        }

        private void OnPersistSettings()
        {
            if (PersistSettings != null)
                PersistSettings(this, EventArgs.Empty);
        }

        internal void ApplyOnUiThread(PresenterSpec info)
        {
            // Control.Invoke needs a window handle; without one the call runs directly on the
            // caller's thread. With one, Invoke blocks until the UI thread has run ApplyDefault.
            if (IsHandleCreated)
            {
                if (m_applyHandler == null)
                    m_applyHandler = new ApplyHandler(ApplyDefault);
                Invoke(m_applyHandler, info);
                return;
            }
            ApplyDefault(info);
        }

        internal bool TryApplyCharts(PresenterSpec info)
        {
            // This reads globalInfo before the null check below, so on a first call with
            // globalInfo still null it throws. LoadChartState creates globalInfo only after this line.
            int oldNumCharts = globalInfo.NumCharts;
            if (globalInfo != null)
                globalInfo.Reset();

            // Collapses the multi-chart view first; PositionItem expands it again when the loaded
            // set is a group of more than one chart.
            m_windowTemplate.SetExpanded(false);
			if (!LoadChartState(info))
				return false;
            int numCharts = globalInfo.NumCharts;
            OnGadgetDirtyChanged(true);

            // Fires only when the count crosses between one and more than one: 1→3 and 2→1 fire,
            // 3→2 does not.
            if ((numCharts > 1 && oldNumCharts <= 1) || (oldNumCharts > 1 && numCharts <= 1))
                OnMultiUIChanged();

			return true;
        }

        void OnGadgetDirtyChanged(bool maskChanged)
        {
            // Stored before the event fires, so handlers that read MaskUrl see whether the mask
            // changed.
            m_maskChanged = maskChanged;
            if (GadgetDirty != null)
            {
                if (InvokeRequired)
                    Invoke(GadgetDirty);
                else
                    GadgetDirty(this, EventArgs.Empty);
            }
        }

        void OnGadgetResize()
        {
            if (GadgetResize != null)
            {
                if (InvokeRequired)
                    Invoke(GadgetResize);
                else
                    GadgetResize(this, EventArgs.Empty);
            }
        }

        void OnMultiUIChanged()
        {
            if (MultiUIChanged != null)
            {
                if (InvokeRequired)
                    Invoke(MultiUIChanged);
                else
                    MultiUIChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads the spec into globalInfo and sets m_baseInfo and the panel's info. It returns
        /// false only when a file load fails; in the error state it installs LicenseErrorGadgetInfo
        /// instead.
        /// </summary>
        private bool LoadChartState(PresenterSpec info)
        {
            if (globalInfo == null)
            {
                globalInfo = new GlobalInfo();
                globalInfo.Personalizable = false;
                // Interactive gadgets run undocked with full charts; painted ones keep thumbnails
                // only.
                globalInfo.RunningMode = m_interactive ? RunningMode.SidebarUndocked : RunningMode.Sidebar;
                globalInfo.ThumbnailOnly = !m_interactive;
            }
            // This line can only clear UseData; nothing in this method sets it back to true.
            if ((info.Actions & PresenterActions.NoData) != 0)
                globalInfo.UseData = false;

            if (m_assemblyState == null)
            {
                string file = info.Source;
                if (info.Identifier == "File")
                {
                    // While the count is above zero, Reset and PositionItem callbacks raised by
                    // the loader are ignored. Each load triggers those callbacks repeatedly, and
                    // acting on every one would be wasted work.
                    m_inLoadCount++;
                    bool ok;
                    // Binary specs load saved data directly, so the current chart is taken from
                    // globalInfo here. LoadPGF returns null on failure.
                    if ((info.Actions & PresenterActions.Binary) != 0)
                    {
                        ok = true;
                        globalInfo.LoadData(info.Source, info.DataStream);
                        globalInfo.ChartHolder = this;
                        m_baseInfo = globalInfo.m_currBaseInfo;
                        m_windowTemplate.SetInfo(m_baseInfo);
                    }
                    else
                        ok = globalInfo.LoadPGF(info.Source, info.DataStream, false) != null;
                    // Decremented before the failure check, so a failed load does not leave later
                    // callbacks suppressed.
                    m_inLoadCount--;
                    if (!ok)
                        return false;

                    // Multi-chart UI is set up only when the loaded set has more than one item.
                    if (globalInfo.Items != null && globalInfo.Items.Count > 1)
                        globalInfo.InitMultiUI(false);
                }
                else
                {
                    // BuildSpecific receives the previous chart, which it may reuse or replace.
                    m_baseInfo = BaseInfo.BuildSpecific(globalInfo, info.Identifier, m_baseInfo);
                    m_baseInfo.CreateControl();
                    globalInfo.m_currBaseInfo = m_baseInfo;
                    globalInfo.ChartHolder = this;
                    m_windowTemplate.SetInfo(m_baseInfo);
                    if (!String.IsNullOrEmpty(file) || info.DataStream != null)
                    {
                        //not null
                        string curGroup = globalInfo.Group;
                        // Preview specs from CreateImage carry a template stream, which is
                        // imported rather than loaded from a file.
                        if ((info.Actions & PresenterActions.Preview) != 0)
                            m_baseInfo.ImportTemplate(info.DataStream, SerializeFlags.None, null);
                        else
                            m_baseInfo.Load(file, info.DataStream, info.Name, true, true);
                        string nowGroup = globalInfo.Group;
                        // Only a case-only change is undone: "Sales" becoming "SALES" is restored
                        // to "Sales", while "Sales" becoming "Other" is kept.
                        if (nowGroup != curGroup && String.Compare(nowGroup, curGroup, true) == 0)
                            globalInfo.Group = curGroup;
                    }
                    else
                    {
                        //init dynamic type
                        m_baseInfo.Init(false, "Chart");
                    }
                }

                // Painted gadgets need the customizer overlay; interactive ones show the chart's
                // own control instead.
                if (!m_interactive)
                    DisplayInit(false);

                globalInfo.ApplySettings();
                if (!m_interactive)
                    m_baseInfo.AddCommands(true);
            }
            else
            {
                m_baseInfo = new LicenseErrorGadgetInfo(globalInfo);
                globalInfo.m_currBaseInfo = m_baseInfo;
                m_windowTemplate.SetInfo(m_baseInfo);
            }

            // Every successful branch ends with a fresh snapshot for painting.
            m_windowTemplate.UpdateSnapshot();
            return true;
        }

        internal void RefreshRenderer()
        {
            m_windowTemplate.UpdateSnapshot();
        }

		/// <summary>
		/// Used after a chart was built elsewhere, as in NewPGF: it rebinds the panel to
		/// m_baseInfo, rebuilds the overlay if asked, and refreshes the snapshot.
		/// </summary>
		internal void RefreshAfterLoad(bool uiChanged)
		{
            m_windowTemplate.SetInfo(m_baseInfo);
            if (uiChanged && !m_interactive)
            {
                DisplayInit(false);
            }
            m_windowTemplate.UpdateSnapshot();
		}

        private void DisplayInit(bool modify)
        {
            // In painted mode the chart keeps a reference to the customizer; CaptureThumbnail
            // later enables it and drops that reference.
            m_customizer = m_baseInfo.CreateCustomizer( false );
            m_customizer.SetVisible(true);
            if (!m_interactive)
                m_baseInfo.m_customizer = m_customizer;
            if (m_windowTemplate != null) m_windowTemplate.SetOverlay(m_customizer);
            if (modify)
                OnGadgetDirtyChanged(true);
        }

        /// <summary>
        /// Makes the chart being entered (thisInfo; its index is otherIndex, or the current chart
        /// when -1) interactive. When the item being left (thisIndex) was interactive, thisInfo's
        /// handlers are first removed so they are not added twice. otherInfo, the chart being
        /// left, is not touched: GlobalInfo.LoadMulti has already closed it, and Close sets its
        /// m_chart to null. The second argument tells MakeInteractive whether this is the first
        /// time for that item.
        /// </summary>
        private void SetInfos(BaseInfo otherInfo, BaseInfo thisInfo, int otherIndex, int thisIndex)
        {
            if (m_interactive)
            {
                if (otherInfo != null && thisIndex >= 0)
                {
                    DataItem item = globalInfo.Items[thisIndex];
                    if (item.m_interactive)
                        thisInfo.MakeInteractive(false, false);
                }
                if (thisInfo != null)
                {
                    if (otherIndex == -1)
                        otherIndex = globalInfo.CurrentChart;
                    DataItem item = globalInfo.Items[otherIndex];
                    thisInfo.MakeInteractive(true, !item.m_interactive);
                    // Marked only after the call, so the first-time argument above reflects the
                    // item's earlier state.
                    item.m_interactive = true;
                }
            }
        }

        #region ICOM/PLUGIN

        /// <summary>
        /// Host entry point. It parses the load string, loads the charts and, in interactive mode,
        /// lays the chart's control out in the parent.
        /// </summary>
        public void CreateGadget(Control parent, string loadGadget, bool usePipes)
        {
            m_usePipes = usePipes;
            if (m_usePipes)
            {
                if (m_registry == null)
                    m_registry = new SidebarRegistry();
            }
            m_container = parent;
            // A null parent means the host paints the gadget through PaintGadget.
            m_interactive = parent != null;
            PresenterSpec info = PresenterSpec.Parse(loadGadget);
            LoadChartState(info);
            if (m_interactive)
            {
                m_layout = new ChartPaintHandler( parent );
                m_layout.globalInfo = globalInfo;
            }
            // Skipped under a license error, because LicenseErrorGadgetInfo may not supply a control to
            // lay out.
            if (m_assemblyState == null && parent != null)
            {
                BaseInfo curr = globalInfo.m_currBaseInfo;
                Control control = curr.m_control;
                m_layout.ArrangeControl(curr, control, parent.ClientRectangle, false);

                // Creating both handles lets InvokeRequired, Invoke and ApplyOnUiThread marshal to
                // this thread.
                control.CreateControl();
                CreateControl();
            }
        }

        /// <summary>
        /// Paints a gadget at a specified location in a specified hdc.
        /// </summary>
        /// <param name="hdc">HDC to paint into</param>
        /// <param name="x">x location in the hdc</param>
        /// <param name="y">y location in the hdc</param>
        /// <param name="w">width of the display rect</param>
        /// <param name="h">height of the display rect</param>
        /// <param name="flags">painting flags</param>
        public void PaintGadget(IntPtr hdc, int x, int y, int w, int h, int flags)
        {
            // While the placeholder is shown, the host gets nothing painted.
            if (m_windowTemplate == null || m_windowTemplate.GetShowPlaceholder())
                return;

            if (DisableMultiUI)
            {
                // Centres a shorter image vertically: with h 200 and an image height of 150, y
                // moves down 25 and h becomes 150.
                int imageHeight = m_windowTemplate.CalculateHeight();
                if (h > imageHeight)
                {
                    y += (h - imageHeight) / 2;
                    h = imageHeight;
                }
            }
            Graphics g = Graphics.FromHdc(hdc);
            try
            {
                // Set while the designer or desktop window owns the live chart.
                if (m_outBitmap != null)
                {
                    g.DrawImageUnscaled(m_outBitmap, x, y);
                }
                else
                {
                    m_windowTemplate.Paint(g, new Rectangle(x, y, w, h), flags, globalInfo.IsPlaying, m_hoveringIndex);
                }
            }
            catch
            {
            }
            g.Dispose();
        }

        /// <summary>
        /// Sets the owner of this gadget.
        /// </summary>
        /// <param name="ownerHandle">Handle of the owner.</param>
        public void SetOwner(IntPtr ownerHandle)
        {
            // FromHandle returns null for a window that no managed Control wraps, and Parent is
            // then cleared.
            Control owner = Control.FromHandle(ownerHandle);
            Parent = owner;
            CreateHandle();
        }

        public int GadgetMouseDown(int x, int y)
        {
            // Only records the region; the action happens on mouse-up.
            m_hoveringIndex = m_windowTemplate.ComputeLabelWidth(x, y);
            return m_hoveringIndex;
        }

        public int GadgetMouseUp(int x, int y)
        {
            m_hoveringIndex = m_windowTemplate.ComputeLabelWidth(x, y);
            // Any other result, such as -1 for no region, does nothing.
            switch (m_hoveringIndex)
            {
                case 0:
                    globalInfo.MoveCurrent(-1);
                    break;
                case 1:
                    globalInfo.PlayPause();
                    // Play/pause changes only the appearance, so the repaint keeps the mask
                    // unchanged.
                    OnGadgetDirtyChanged(false);
                    break;
                case 2:
                    globalInfo.MoveCurrent(1);
                    break;
            }
            return m_hoveringIndex;
        }

        void SetHovering(int value)
        {
            // Repaints only when the region changes, so moves within one region cost nothing.
            if (m_hoveringIndex != value)
            {
                m_hoveringIndex = value;
                OnGadgetDirtyChanged(false);
            }
        }

        public int GadgetMouseMove(int x, int y)
        {
            int retVal = m_windowTemplate.ComputeLabelWidth(x, y);
            SetHovering(retVal);
            return retVal;
        }

        public void GadgetMouseOut()
        {
            SetHovering(-1);
        }

        public bool IsMultiUI
        {
            get { return globalInfo.IsMultiUI; }
        }

        public bool IsError
        {
            get { return m_isError; }
        }

        public void CloseGadget()
        {
            // Releases files, closes the chart and clears the panel cache before leaving the
            // shared registry.
            globalInfo.CleanupFiles();
            if (m_baseInfo != null)
                m_baseInfo.Close(true);
            m_windowTemplate.ClearCache();
            if (m_registry != null)
                m_registry.Unregister(this);
		}

        public string Detect(int x, int y, bool isHovering)
        {
            if (m_baseInfo == null)
                return null;
            Point pt = m_windowTemplate.GetLocation();
            // Converts host coordinates to panel coordinates: with the panel at (5,10), a point
            // (40,30) becomes (35,20).
            Point origPt = new Point(x - pt.X, y - pt.Y);
            m_detector = m_baseInfo.Detect( origPt, isHovering);
            if (m_detector == null)
                return null;
            // A null title means no tooltip; the default item still asks for a repaint while
            // hovering.
            if (m_detector.Title == null)
            {
                if (isHovering && m_detector.IsDefault)
                    OnGadgetDirtyChanged(false);
                return null;
            }
            // An empty title is returned as it is, without a repaint.
            if (isHovering && m_detector.Title != string.Empty)
                OnGadgetDirtyChanged(false);
            return m_detector.Title;
        }

        public void PostFlyout( bool clear )
        {
            m_baseInfo.UpdateHighlight(true);
        }

        public bool DetectUsesImage
        {
            get
            {
                return m_detector != null && m_detector.IsEnabled;
            }
        }

		public bool ViewerOnly
		{
			// The same test that makes ShowConfig open the viewer instead of the designer.
			get { return ChartLicense.IsLicensed(); }
		}

        public string FlyoutResult
        {
            get { return m_flyoutResult; }
            set { m_flyoutResult = value; }
        }

        public string GadgetName
        {
            get { return globalInfo.Group; }
            set
            {
                // Setting the same name does nothing, which also avoids needless registry churn.
                if (globalInfo.Group == value)
                    return;
                // With pipes in interactive mode, the old registration goes first so the registry
                // never keeps the stale name; an empty old name was never registered here.
                if (m_usePipes && m_interactive && !string.IsNullOrEmpty(globalInfo.Group))
                    m_registry.Unregister(this);
                globalInfo.Group = value;
                if (m_usePipes && m_interactive)
                    m_registry.Register(this);
            }
        }

        public bool IgnoreLocal
        {
            get { return m_ignoreLocal; }
            set
            {
                // Clearing the flag marks the gadget dirty, so the local copy that Apply skipped
                // gets written on the next save.
                if (m_ignoreLocal && !value)
                    m_dirty = true;
                m_ignoreLocal = value;
            }
        }

        #endregion

        #region IPGF Methods

        /// <summary>
        /// Saves data of the gadget.
        /// Returns the type of gadget persisted, which can be passed as creation parameter.
        /// </summary>
        public string SaveData()
        {
            // GetTempFileName creates a unique empty file, which SaveData then fills.
            string pgdFile = Path.GetTempFileName();
            globalInfo.SaveData(pgdFile, m_currentPGF);
            // The Binary action makes a later load of this spec go through GlobalInfo.LoadData
            // rather than LoadPGF.
            return PresenterSpec.Serialize(globalInfo, null, pgdFile, PresenterActions.Binary);
        }

        public void LoadData(string name)
        {
            PresenterSpec info = PresenterSpec.Parse(name);
            ReloadSource(info);
        }

        /// <summary>
        /// Reloads in place. File specs load saved data and take the current chart from globalInfo;
        /// other specs rebuild one chart, dock or display it, and mark item 0 interactive. Both
        /// paths then repaint, refreshing the snapshot if transparency was involved before or
        /// after.
        /// </summary>
        internal void ReloadSource(PresenterSpec info)
        {
            bool prevTransparent;
            if (info.Identifier == "File")
            {
                // LoadData returns the file path, which becomes the current file and sets the name
                // mode through PrepareFile.
                string s = globalInfo.LoadData(info.Source, info.DataStream);
                if (m_interactive)
                    globalInfo.ApplyPredefined(globalInfo.PredefinedSize, globalInfo.PredefinedSize, ViewFlags.Gridlines | ViewFlags.Tooltip );
                PrepareFile(s);
                m_currentPGF = s;
                m_baseInfo = globalInfo.m_currBaseInfo;
                prevTransparent = globalInfo.m_oldTransparent;
                if (globalInfo.Items.Count > 1)
                    globalInfo.InitMultiUI( true );
                // Fires even for a single chart, so hosts rebuild their UI after any file reload.
                OnMultiUIChanged();
            }
            else
            {
                // A null m_baseInfo counts as not transparent.
                prevTransparent = m_baseInfo != null && m_baseInfo.TransparentInSidebar;
                Control oldControl = m_baseInfo == null ? null : m_baseInfo.m_control;
                m_baseInfo = BaseInfo.BuildSpecific(globalInfo, info.Identifier, m_baseInfo);
                m_baseInfo.Load(info.Source, null, null, true, true);
                m_baseInfo.AddCommands(true);
                if (m_interactive)
                {
                    Control newControl = m_baseInfo.m_control;
                    if (oldControl != newControl)
                    {
                        if (oldControl != null)
                            m_container.Controls.Remove(oldControl);
                        newControl.Dock = DockStyle.Fill;
                        m_container.Controls.Add(newControl);
                    }
                }
                else
                {
                    if (m_baseInfo != m_windowTemplate.GetInfo())
                        m_windowTemplate.SetInfo(m_baseInfo);
                    DisplayInit( false );
                }
                // Null otherInfo and thisIndex -1 skip handler removal; otherIndex 0 marks item 0
                // interactive.
                SetInfos(null, m_baseInfo, 0, -1);
            }

            m_windowTemplate.SetShowPlaceholder(false);
            // A transparent chart on either side changes the mask, so the snapshot is rebuilt and
            // the mask reported.
            if (prevTransparent || m_baseInfo.TransparentInSidebar)
            {
                m_windowTemplate.UpdateSnapshot();
                OnGadgetDirtyChanged(true);
            }
            else
                OnGadgetDirtyChanged(false);
            // The source is handed back to Shell once it has been read.
            Shell.ReleaseFile(info.Source);
        }

        public string UndockedSizeInfo
        {
            get
            {
                // Returns "width,height,CSS width,CSS height,mask path,isGroup" for the undocked
                // view.
                PredefinedSize ps = globalInfo.PredefinedSize;
				bool oldThumbnailOnly = globalInfo.ThumbnailOnly;
				// Measures at full size; ThumbnailOnly is put back right after.
				globalInfo.ThumbnailOnly = false;
				Size imageSize = globalInfo.ApplyPredefined( ps, ps, ViewFlags.None );
				globalInfo.ThumbnailOnly = oldThumbnailOnly;
                string masksFolder = Path.Combine(Settings.AppPath, "Sidebar\\Masks");
				// Example: Icon size with 3 charts measuring 48x48 gives mask
				// "UndockedGroup48x48.png", and the result "64,48,80px,98px,<path>,True", since
				// height is 48+17+33 and width is raised to 64.
				bool isGroup = ps == PredefinedSize.Icon && globalInfo.NumCharts > 1;
				string adjust = isGroup ? "Group" : "";
				string maskName = String.Format("Undocked{0}{1}x{2}.png", adjust, imageSize.Width, imageSize.Height);
				string path = Path.Combine(masksFolder, maskName);
				// Forward slashes make the path usable from the host's markup.
				path = path.Replace(@"\", "/");
				// Custom sizes have no matching mask, so the path is empty.
				if (ps == PredefinedSize.Custom)
					path = String.Empty;
                int undockHeight = imageSize.Height + 17;
                if (isGroup)
                {
                    undockHeight += 33;
                    imageSize.Width = Math.Max(imageSize.Width, 64);
                }
                string resStr = "{0},{1},{2}px,{3}px,{4},{5}";
				return String.Format(resStr,
                    imageSize.Width, imageSize.Height, 16 + imageSize.Width, undockHeight,
                    path, isGroup);
            }
        }

        public string MaskUrl
        {
			get 
			{
				// Reports each mask change once; later reads return an empty string until
				// OnGadgetDirtyChanged(true) sets the flag again.
				if (!m_maskChanged)
					return "";
				string s = m_windowTemplate.GetTempImagePath();
                // Without a generated image, a stock mask is chosen: an error while expanded gives
                // "AxisBorder1Error-Multi.png".
                if (s == null)
                {
                    string masksFolder = Path.Combine(Settings.AppPath, "Sidebar\\Masks");
                    string multi = m_windowTemplate.IsExpanded() ? "-Multi" : "";
                    string error = m_baseInfo.LastReadError != null ? "Error" : "";
                    s = Path.Combine(masksFolder, String.Format("AxisBorder1{0}{1}.png", error, multi));
                }
                m_maskChanged = false;
                return "url('file://" + s.Replace(@"\", "/") + "')";
			}
        }

        public string GadgetIdentifier
        {
            get { return m_baseInfo.Identifier; }
        }

        public IntPtr GadgetObject
        {
            get
            {
                // GetIDispatchForObject returns a pointer whose reference count is incremented, so
                // the COM caller must release it.
                return Marshal.GetIDispatchForObject(m_baseInfo.m_control);
            }
        }

        public string RequiredHeight
        {
            get { return m_windowTemplate.GetHeight() + "px"; }
        }

        public void ShowEmpty()
        {
            // Clearing the placeholder makes the next Apply take the append branch, since wasEmpty
            // will be false.
            m_windowTemplate.SetShowPlaceholder(false);
        }

        public bool PaintMask
        {
            get { return m_windowTemplate.GetHighlighted(); }
            set { m_windowTemplate.SetHighlighted(value); }
        }

        public bool ParentShouldPaint
        {
            // The host paints the frame itself only for a single chart at Icon size.
            get { return globalInfo.PredefinedSize == PredefinedSize.Icon && globalInfo.NumCharts <= 1; }
        }

        public void OnDock(string name)
        {
            // With no name given and none set, a name is generated: if other presenters are named
            // "Gadget1", "gadget4" and "Notes", the result is "Gadget5". The prefix test ignores
            // case, and "Gadget" with no number is skipped because the parse fails.
            if (name == null && globalInfo.Group == null)
            {
                int next = 1;
                // m_registry must already exist (CreateGadget with usePipes creates it); lock and
                // Register are both called on it unchecked.
                lock (m_registry)
                {
                    List<SidebarPresenter> presenters = m_registry.GetPresenters();
                    foreach (SidebarPresenter presenter in presenters)
                    {
                        if (presenter.globalInfo != null)
                        {
                            string group = presenter.globalInfo.Group;
                            int number;
                            if (group != null && group.ToLowerInvariant().StartsWith("gadget") && int.TryParse(group.Substring(6), out number))
                                next = Math.Max(next, number + 1);
                        }
                    }
                    globalInfo.Group = "Gadget" + next.ToString();
                    m_registry.Register(this);
                }
                return;
            }
            if (name != null)
                globalInfo.Group = name;
            m_registry.Register(this);
        }

        public void OnModified()
        {
            // Marks both the chart and the presenter dirty, so GetPersistentName writes the
            // change.
            m_baseInfo.OnModified(null);
            m_baseInfo.Dirty = true;
            m_dirty = true;
        }

        public bool IsInteractive
        {
            get { return m_interactive; }
        }

        public string CurrentFile
        {
            get { return m_currentPGF; }
        }

        public string OriginalFile
        {
            get { return m_originalPGF; }
            set
            {
                m_originalPGF = value;
                if (!string.IsNullOrEmpty(value))
                    m_gadgetNameMode = GadgetNameMode.Named;
            }
        }

        private string LocalPGF
        {
            // Example: Group "Gadget3" maps to "Gadget3.pgf" under CustomizedPgfPath.
            get { return Path.Combine(Settings.CustomizedPgfPath, globalInfo.Group + ".pgf"); }
        }

        private bool IsLocalPGF(string file)
        {
            // Case-insensitive prefix test; file must not be null.
            return file.StartsWith(Settings.CustomizedPgfPath, StringComparison.OrdinalIgnoreCase);
        }

        public string GetEmbeddedPGF(string path)
        {
            string file = Path.Combine(path, "_Embedded.pgf");
            try
            {
                // Returns the path of "_Embedded.pgf" in the folder if it exists; any exception
                // from the check is treated as missing.
                if (!File.Exists(file))
                    return null;
            }
            catch
            {
                return null;
            }
            return file;
        }

        public string GetPersistentName()
        {
            // First use assigns the per-group local path.
            if (m_currentPGF == null)
                m_currentPGF = LocalPGF;
            if (m_dirty)
                globalInfo.SavePGF(m_currentPGF);
            return m_currentPGF;
        }

        private void PrepareFile(string file)
        {
            // Local copies are Unnamed; any other file makes the gadget Named.
            if (IsLocalPGF(file))
            {
                m_gadgetNameMode = GadgetNameMode.Unnamed;
                return;
            }
            m_gadgetNameMode = GadgetNameMode.Named;
        }

        /// <summary>
        /// Loads a persisted gadget. An empty name during init falls back to originalFile and
        /// returns false if both are empty. With no originalFile, an outside file is stored as
        /// Named and a local copy is loaded as Unnamed. With both given, a missing name falls back
        /// to originalFile. When storeFileName ends up true, Apply replaces m_currentPGF with the
        /// local path and copies the file there.
        /// </summary>
        public bool LoadPersistentName(string name, string originalFile, bool initGadget)
        {
            bool storeFileName = false;
            m_gadgetNameMode = GadgetNameMode.Named;
            if (initGadget && string.IsNullOrEmpty(name))
            {
                if (string.IsNullOrEmpty(originalFile))
                    return false;
                m_originalPGF = originalFile;
                name = originalFile;
                storeFileName = true;
            }
            else if (string.IsNullOrEmpty(originalFile))
            {
                if (!IsLocalPGF(name))
                    storeFileName = true;
                else
                    m_gadgetNameMode = GadgetNameMode.Unnamed;
            }
            else
            {
                m_originalPGF = originalFile;
                bool nameExists = !string.IsNullOrEmpty(name) && File.Exists(name);
                if (!nameExists || !File.Exists(originalFile))
                {
                    if (!nameExists)
                    {
                        name = originalFile;
                        storeFileName = true;
                    }
                }
            }
            m_currentPGF = name;
            bool wasPlaying = false;
            // Playback is paused across the reload so the slideshow does not advance mid-load,
            // then resumed.
            if (globalInfo.IsPlaying)
            {
                wasPlaying = true;
                globalInfo.PlayPause();
            }
            PresenterSpec request = new PresenterSpec();
            request.Source = name;
            request.Identifier = "File";
            request.Actions = PresenterActions.Reset;
            Apply(request, false, storeFileName);
            if (wasPlaying)
                globalInfo.PlayPause();
            // Both indexes -1 target the current chart and skip handler removal.
            SetInfos(null, m_baseInfo, -1, -1);
            return true;
        }

        public void PlayPause()
        {
            globalInfo.PlayPause();
        }

        public bool IsPlaying
        {
            get { return globalInfo.IsPlaying; }
        }

        public bool IsGadgetGroup
        {
            get { return globalInfo.NumCharts > 1; }
        }

        /// <summary>
        /// Renders a PNG preview into an HGlobal block that the caller must free, and returns
        /// IntPtr.Zero on any error. A non-zero nSize first loads a template from the native
        /// buffer; zero renders the current chart. Bit 2 of flags clear means opaque; bit 1 set
        /// omits the arrows.
        /// </summary>
        public IntPtr CreateImage(short flags, IntPtr data, int nSize)
        {
            try
            {
                bool opaque = (flags & 2) == 0;
                if (nSize != 0)
                {
                    // A second preview while one is shown prepares globalInfo for a new load
                    // first.
                    if (m_windowTemplate.GetHighlighted())
                        globalInfo.PrepareForLoading();
                    m_windowTemplate.SetHighlighted(true);
                    m_windowTemplate.SetVisible(opaque);
                    globalInfo.RunningMode = RunningMode.Preview;
                    byte[] buffer = new byte[nSize];
                    Marshal.Copy(data, buffer, 0, nSize);
                    MemoryStream stream = new MemoryStream(buffer);
                    PresenterSpec request = new PresenterSpec();
                    request.Identifier = BaseInfo.GetTypeFromTemplate(stream);
                    // GetTypeFromTemplate reads the stream, so it is rewound before Apply reads it
                    // again.
                    stream.Position = 0;
                    request.DataStream = stream;
                    // Reset takes the replace path, Preview imports the template, and NoData skips
                    // loading data.
                    request.Actions = PresenterActions.Reset | PresenterActions.Preview | PresenterActions.NoData;
                    Apply(request, false, false);
                }
                m_baseInfo.FakeLastKnownData();
                int paintFlags = 1;
                if (opaque)
                {
                    m_baseInfo.ResetTransparency();
                    paintFlags |= 4;
                }
                else if (!m_baseInfo.TransparentInSidebar)
                {
                    paintFlags |= 4;
                    m_windowTemplate.SetVisible(true);
                }
                // Arrows widen the bitmap around a fixed 130-pixel chart: if each arrow were 12
                // wide, the bitmap would be 154 wide with the chart drawn from x 12.
                int chartWidth = 130;
                int width = chartWidth;
                int prevWidth = 0;
                int arrowTop = 0;
                int height = m_windowTemplate.CalculateHeight();
                int nextWidth = 0;
                int numCharts = globalInfo.NumCharts;
                if (numCharts > 1 && (flags & 1) == 0)
                {
                    prevWidth = Resources.GadgetPrev.Width;
                    nextWidth = Resources.GadgetNext.Width;
                    // Centres the arrows vertically against the chart height.
                    arrowTop = (height - Resources.GadgetPrev.Height) / 2;
                    width += prevWidth + nextWidth;
                }
                Bitmap bitmap = new Bitmap(width, height);
                Graphics g = Graphics.FromImage(bitmap);
                if (width != chartWidth)
                {
                    int current = globalInfo.CurrentChart;
                    // Disabled images mark the ends: with 3 charts, current 0 disables previous
                    // and current 2 disables next.
                    g.DrawImageUnscaled(current != 0 ? Resources.GadgetPrev : Resources.GadgetPrevDisabled, 0, arrowTop);
                    g.DrawImageUnscaled(current < numCharts - 1 ? Resources.GadgetNext : Resources.GadgetNextDisabled, width - nextWidth, arrowTop);
                }
                m_windowTemplate.Paint(g, new Rectangle(prevWidth, 0, chartWidth, height), paintFlags, globalInfo.IsPlaying, -1);
                g.Dispose();
                MemoryStream output = new MemoryStream();
                bitmap.Save(output, ImageFormat.Png);
                byte[] bytes = output.ToArray();
                bitmap.Dispose();
                IntPtr result = Marshal.AllocHGlobal(bytes.Length);
                Marshal.Copy(bytes, 0, result, bytes.Length);
                return result;
            }
            catch
            {
                return IntPtr.Zero;
            }
        }

        public int MoveCurrent(int delta)
        {
            return globalInfo.MoveCurrent(delta);
        }

        public void SetCurrent(int index)
        {
            // Out-of-range indexes are ignored.
            if (index >= 0 && index < globalInfo.NumCharts)
                globalInfo.LoadMulti(index, 0);
        }

        public int ItemsCount
        {
            get { return globalInfo.NumCharts; }
        }

        public SidebarItem Item(int pos)
        {
            return new SidebarItem(globalInfo, globalInfo.Items[pos]);
        }

        public SidebarCurrentItem CurrentItem
        {
            get { return m_baseInfo.BuildSidebarItem(this); }
        }

        public int CurrentIndex
        {
            get { return globalInfo.CurrentChart; }
            set { globalInfo.LoadMulti(value, 0); }
        }

        public bool RemoveCurrent()
        {
            // Keeps at least one chart; returns false with one or none.
            if (globalInfo.NumCharts <= 1)
                return false;
            globalInfo.RemoveItem(globalInfo.CurrentChart);
            return true;
        }

        public void MakeEmpty()
        {
            // Showing the placeholder makes the next Apply take the replace branch, and both paths
            // are forgotten.
            m_windowTemplate.SetShowPlaceholder(true);
            Shell.ReleaseFile(m_currentPGF);
            m_currentPGF = null;
            m_originalPGF = null;
            m_gadgetNameMode = GadgetNameMode.Unnamed;
        }

        public int SlideShowSeconds
        {
            // The cast truncates, so 2.7 seconds reads as 2.
            get { return (int)globalInfo.SlideShowInterval.TotalSeconds; }
            set
            {
                globalInfo.SlideShowInterval = TimeSpan.FromSeconds(value);
                m_baseInfo.Dirty = true;
                m_dirty = true;
            }
        }

        public bool DisableMultiUI
        {
            // PaintGadget centres the image vertically while this is set.
            get { return m_windowTemplate.GetHovered(); }
            set { m_windowTemplate.SetHovered(value); }
        }

        /// <summary>
        /// Freezes the gadget for a dialog. The chart is painted into m_outBitmap for PaintGadget,
        /// this presenter is detached as ChartHolder, and the customizer is re-enabled and dropped.
        /// Pending changes are saved, the control is recreated, and ThumbnailOnly and
        /// m_currBaseInfo are cleared so the next LoadMulti builds a full chart for the dialog.
        /// RestoreThumbnail must follow.
        /// </summary>
        private ThumbnailState CaptureThumbnail()
        {
            ThumbnailState state = new ThumbnailState();
            state.wasTransparent = m_baseInfo.TransparentInSidebar;
            state.chartIndex = globalInfo.CurrentChart;
            globalInfo.ChartHolder = null;
            Size size = new Size(130, m_windowTemplate.GetHeight());
            m_outBitmap = new Bitmap(size.Width, size.Height);
            Graphics g = Graphics.FromImage(m_outBitmap);
            m_windowTemplate.Paint(g, new Rectangle(new Point(0, 0), size), 1, false, -1);
            g.Dispose();
            BaseInfo current = globalInfo.m_currBaseInfo;
            if (current.m_customizer != null)
            {
                current.m_customizer.SetEnabled(true);
                current.m_customizer = null;
            }
            globalInfo.SaveCurrentIfDirty();
            current.Close(true);
            current.CreateControl();
            globalInfo.m_currBaseInfo = null;
            globalInfo.ThumbnailOnly = false;
            return state;
        }

        private void RestoreThumbnail(ThumbnailState state)
        {
            // Undoes CaptureThumbnail after the dialog: drops the bitmap, saves the dialog's edits
            // by forcing Dirty, reattaches this presenter, recreates the control and reloads the
            // current chart as a thumbnail.
            BaseInfo current = globalInfo.m_currBaseInfo;
            globalInfo.ThumbnailOnly = true;
            m_outBitmap.Dispose();
            m_outBitmap = null;
            globalInfo.m_currBaseInfo.Dirty = true;
            globalInfo.SaveCurrentIfDirty();
            globalInfo.ChartHolder = this;
            current.Close(true);
            current.CreateControl();
            globalInfo.m_currBaseInfo.Dirty = false;
            globalInfo.LoadMulti(globalInfo.CurrentChart, 0);
            // A changed chart index or transparency on either side needs a new snapshot and mask;
            // otherwise a plain repaint is enough.
            if (state.chartIndex != globalInfo.CurrentChart || state.wasTransparent || m_baseInfo.TransparentInSidebar)
            {
                RefreshRenderer();
                OnGadgetDirtyChanged(true);
                return;
            }
            OnGadgetDirtyChanged(false);
        }

        public void ShowConfig(string gadgetName, string fileName)
        {
            if (ChartLicense.IsLicensed())
            {
                AppHelpers.ShowViewer(this);
                return;
            }
            // Ensures an items list exists before the capture, even for a single chart.
            globalInfo.InitMultiItems(false, null);
            ThumbnailState state = CaptureThumbnail();
            globalInfo.LoadMulti(globalInfo.CurrentChart, 0);
            // Configure is on only while the designer is open, then restored.
            bool oldConfigure = globalInfo.Configure;
            globalInfo.Configure = true;
            bool named = gadgetName != null;
            // the designer of the gadget; the first-gadget prompt only for a gadget that shows none
            GadgetDesignerForm form = new GadgetDesignerForm(globalInfo, m_windowTemplate.GetShowPlaceholder());
            if (named)
                form.Text = gadgetName;
            else
                form.Text = Path.GetFileNameWithoutExtension(fileName);
            form.Load += new EventHandler(OnDesignerLoad);
            form.ShowDialog();
            globalInfo.Configure = oldConfigure;
            RestoreThumbnail(state);
            globalInfo.m_currBaseInfo.Dirty = true;
            if (gadgetName != null)
            {
                string localPGF = LocalPGF;
                globalInfo.SavePGF(localPGF);
                m_currentPGF = localPGF;
                m_dirty = false;
            }
            m_dirty = true;
        }

        /// <summary>
        /// A read still running when the designer opens was cancelled by the capture (the item's
        /// Close); the designer reads the data again once it has its window, as the desktop view's
        /// form does on load (LoadDataIfNeeded, which reads nothing in configure mode).
        /// </summary>
        private void OnDesignerLoad(object sender, EventArgs e)
        {
            if (globalInfo.m_currBaseInfo.IsWaitingForData)
                globalInfo.m_currBaseInfo.Refresh(-1, 0);
        }

        public void OpenDesktop()
        {
            ThumbnailState state = CaptureThumbnail();
            RunningMode oldMode = globalInfo.RunningMode;
            PredefinedSize oldSize = globalInfo.PredefinedSize;
            // Icon size is shown as Smaller in the desktop window and set back afterwards only if
            // the user left it at Smaller; choosing Large keeps Large.
            if (oldSize == PredefinedSize.Icon)
                globalInfo.m_predefSize = PredefinedSize.Smaller;
            globalInfo.m_floating = false;
            ChartForm form;
            if (globalInfo.HideFromAltTab)
                form = new ToolWindowForm(globalInfo);
            else
                form = new ChartForm(globalInfo);
            globalInfo.Configure = false;
            globalInfo.RunningMode = RunningMode.SidebarMagnify;
            globalInfo.ChartHolder = form;
            globalInfo.LoadMulti(globalInfo.CurrentChart, 0);
            globalInfo.AssignForm(form, false, true, true);
            // The size is fixed by the predefined sizes, so resizing is turned off (after
            // AssignForm, whose ApplyInfo gives a docked form the sizable border).
            if (form.FormBorderStyle == FormBorderStyle.Sizable)
                form.FormBorderStyle = FormBorderStyle.FixedSingle;
            // Shows the size customizer on the form (SidebarChartPanel/ChartSizeManager).
            IToolbarState actions = globalInfo.m_currBaseInfo.m_customizer;
            if (actions != null)
                actions.SetVisible(true);
            form.ShowDialog();
            // The mouse has left the gadget during the dialog, so no region stays highlighted.
            m_hoveringIndex = -1;
            globalInfo.Configure = false;
            globalInfo.RunningMode = oldMode;
            if (oldSize == PredefinedSize.Icon && globalInfo.PredefinedSize == PredefinedSize.Smaller)
                globalInfo.m_predefSize = PredefinedSize.Icon;
            // Writes pending changes to the persisted file before the thumbnail is restored.
            GetPersistentName();
            RestoreThumbnail(state);
        }

        public bool IsDisabled
        {
            get { return m_isDisabled; }
            set
            {
                // Settings are removed or reapplied only when the value actually changes.
                if (m_isDisabled != value)
                {
                    m_isDisabled = value;
                    if (m_isDisabled)
                        m_baseInfo.RemoveSettings();
                    else
                        m_baseInfo.ApplySettings();
                }
            }
        }

        private void LoadPGFMRU()
        {
            if (m_pgfMRU == null)
                m_pgfMRU = new RecentFilesMenu(5, Settings.RegistryKeyName + "\\SidebarGadgets");
        }

        private void AddToPGFMRU(string file)
        {
            // Local copies are kept out of the recent list; each addition is saved right away.
            if (IsLocalPGF(file))
                return;
            LoadPGFMRU();
            m_pgfMRU.AddFile(file);
            m_pgfMRU.SaveToRegistry();
        }

        public bool BrowseForPGF()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Settings.GadgetFilter;
            dialog.InitialDirectory = AppHelpers.GetExistingFolderOrDefault(AppHelpers.ReadUserSettingOrNull("GadgetPath", null));
            if (dialog.ShowDialog() != DialogResult.OK)
                return false;
            string name = dialog.FileName;
            AppHelpers.WriteUserSettingOrNull("GadgetPath", Path.GetDirectoryName(name));
            
            AddToPGFMRU(name);
            // Loading can rename Group, which would change LocalPGF, so the old name is restored
            // first.
            string oldGroup = globalInfo.Group;
            globalInfo.LoadPGF(name, null, false);
            m_dirty = false;
            globalInfo.Group = oldGroup;
            m_currentPGF = LocalPGF;
            m_originalPGF = name;
            RefreshRenderer();
            OnGadgetDirtyChanged(true);
            return true;
        }

        public bool SaveAsPGF()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = Settings.GadgetFilter;
            dialog.InitialDirectory = AppHelpers.GetExistingFolderOrDefault(AppHelpers.ReadUserSettingOrNull("GadgetPath", null));
            if (dialog.ShowDialog() != DialogResult.OK)
                return false;
            string name = dialog.FileName;
            AppHelpers.WriteUserSettingOrNull("GadgetPath", Path.GetDirectoryName(name));
            AddToPGFMRU(name);
            globalInfo.SavePGF(name);
            m_gadgetNameMode = GadgetNameMode.Named;
            m_currentPGF = name;
            m_dirty = true;
            return true;
        }

        public bool NewPGF()
        {
            string oldGroup = globalInfo.Group;
            // False when the dialog is cancelled; nothing is changed then.
            if (!GadgetDesignerForm.ShowGadgetDialog(this, globalInfo, "Build a new gadget", true, false))
                return false;
            globalInfo.Group = oldGroup;
            m_baseInfo = globalInfo.m_currBaseInfo;
            m_gadgetNameMode = GadgetNameMode.Unnamed;
            // A new gadget has no outside file, so both paths are the local copy, and m_dirty
            // makes the next GetPersistentName write it.
            m_currentPGF = LocalPGF;
            m_originalPGF = m_currentPGF;
            m_dirty = true;
            RefreshAfterLoad(true);
            return true;
        }

        public int FilesMRUCount
        {
            get 
            {
				LoadPGFMRU();
                return m_pgfMRU.GetCount();
			}
        }
        /// <summary>
        /// Returns last known good assigned file name.
        /// </summary>
        public string FileName
        {
            get { return m_currentPGF; }
        }

        public string FilesMRU(int index)
        {
			LoadPGFMRU();
            return m_pgfMRU.GetFileAt(index);
        }

        public GadgetNameMode NameMode
        {
            get { return m_gadgetNameMode; }
        }

        #endregion

        public void RefreshGadget()
        {
            globalInfo.RefreshChart();
        }

        bool m_refreshSuspended;

        public void StopRefresh()
        {
            // Remembers whether playback was running, so StartRefresh resumes only what
            // StopRefresh paused.
            m_refreshSuspended = globalInfo.IsPlaying;
            if (m_refreshSuspended)
                globalInfo.Pause();
            globalInfo.m_currBaseInfo.RemoveSettings();
        }

        public void StartRefresh()
        {
            if (m_refreshSuspended)
                globalInfo.Play();
            globalInfo.m_currBaseInfo.ApplySettings();
        }

        public void ShowDefaultCursor(int cursorIndex)
        {
            // 0 and 1 map to arrow and wait; any other value is passed to LoadCursor as a system
            // cursor id, with a null instance handle.
            if (cursorIndex == 0)
                cursorIndex = IDC_ARROW;
            else if (cursorIndex == 1)
                cursorIndex = IDC_WAIT;
            IntPtr cursor = NativeMethods.LoadCursor(IntPtr.Zero, new IntPtr(cursorIndex));
            NativeMethods.SetCursor(cursor);
        }

        #region IGadgetPresenter Members

        void IGadgetPresenter.Initialize()
        {
        }

        void IGadgetPresenter.SetEnabledState(bool flyoutMode)
        {
            if (!m_interactive)
                return;
            // Entering flyout mode shows the current chart at Large size; globalInfo's own size
            // setting is not changed.
            if (flyoutMode)
            {
                PredefinedSize ps = globalInfo.PredefinedSize;
                if (ps != PredefinedSize.Large)
                    globalInfo.m_currBaseInfo.ApplyPredefined(ps, PredefinedSize.Large, ViewFlags.Gridlines | ViewFlags.Tooltip);
            }
        }

        void IGadgetPresenter.Resize(PredefinedSize oldSize, PredefinedSize newSize, bool dirty)
        {
            // Resizes every chart, then repaints before GadgetResize fires.
            globalInfo.ApplyPredefined(oldSize, newSize, dirty ? ViewFlags.Gridlines : ViewFlags.None);

            OnGadgetDirtyChanged(false);

			OnGadgetResize();
        }

        void IGadgetPresenter.PlaceControl(Control container, Rectangle rect)
        {
           if (m_layout != null)
                m_layout.ArrangeControl(m_baseInfo, container, rect, false);
        }

        void IGadgetPresenter.ApplyInfo(BaseInfo baseInfo, bool flyout)
        {
        }

        void IGadgetPresenter.Close()
        {
        }

        IPanelLayout IGadgetPresenter.GetLayout()
        {
            if (m_interactive)
            {
                // Order: the active handler, then a new PaginationControl for sizes other than
                // Icon, then this presenter, whose IPanelLayout members do nothing.
                if (m_hoverHandler != null)
                    return m_hoverHandler;
                if( (globalInfo.PredefinedSize != PredefinedSize.Icon) )
                {
                    return new PaginationControl( globalInfo, m_container );
                }
            }
            return this;
        }

        IPanelLayout IGadgetPresenter.ActiveLayout
        {
            get { return m_hoverHandler; }
            set { m_hoverHandler = value; }
        }

        Size IGadgetPresenter.Size
        {
            get 
            {
                // Interactive gadgets report the container's size; painted ones report the
                // panel's. The setter ignores its value.
                return m_interactive ? m_container.Size : m_windowTemplate.GetPanelSize();
            }
            set { }
        }

        Size IGadgetPresenter.ClientSize
        {
            get
            {
                return m_interactive ? m_container.ClientSize : m_windowTemplate.GetPanelSize();
            }
        }

        void IGadgetPresenter.Reset()
        {
			// Ignored during loads (LoadChartState counts the loads running in m_inLoadCount).
			if (m_inLoadCount > 0)
				return;
			// ChangeMask decides whether the host refreshes the mask along with the repaint.
			OnGadgetDirtyChanged(m_baseInfo.ChangeMask);
        }

        void IGadgetPresenter.Resize(Size value)
        {
        }

        void IGadgetPresenter.PositionItem(ItemKind flags, BaseInfo thisInfo, int otherIndex, int thisIndex)
        {
            // Runs before m_baseInfo is replaced, so the chart being left is passed as otherInfo.
            SetInfos(m_baseInfo, thisInfo, otherIndex, thisIndex);
            if (m_layout != null)
                m_layout.ArrangeDefault(thisInfo);
            m_baseInfo = thisInfo;
            if (m_windowTemplate != null)
            {
                m_windowTemplate.SetInfo(m_baseInfo);
                m_windowTemplate.SetOverlay(m_customizer);
            }
            bool isGroup = (flags & ItemKind.Gadget) != 0;
            if (isGroup && globalInfo.NumCharts > 1)
                m_windowTemplate.SetExpanded(true);
			// m_baseInfo and the panel are updated above even during a load; only the display work
			// below is held back.
			if (m_inLoadCount > 0)
				return;
            if (!m_interactive)
            {
                // For a single item DisplayInit raises the repaint itself; for a group the
                // snapshot is rebuilt and the mask reported.
                DisplayInit(!isGroup);
                if (isGroup)
                {
                    m_windowTemplate.UpdateSnapshot();
                    OnGadgetDirtyChanged(true);
                }
            }
        }

        void IGadgetPresenter.Stop()
        {
            if (m_interactive)
            {
                // Interactive charts report errors themselves, except while the designer is
                // configuring.
                if (!globalInfo.Configure)
                    m_baseInfo.ShowErrorChanged();
                return;
            }

            bool isError = m_baseInfo.LastReadError != null;
            // The snapshot is rebuilt only when the error state flips, but ErrorChanged fires on
            // each non-interactive Stop.
            if (isError != m_isError)
            {
                m_isError = isError;
                m_windowTemplate.UpdateSnapshot();
                OnGadgetDirtyChanged(true);
            }

            if (ErrorChanged != null)
                ErrorChanged(this, EventArgs.Empty);
        }

        Visibility IGadgetPresenter.Mode
        {
            get
            {
                return default(Visibility);
            }
        }

        Control IGadgetPresenter.Canvas
        {
            get { return this; }
        }

        void IGadgetPresenter.Start()
        {
            RefreshRenderer();
        }

        bool IGadgetPresenter.IsDocked
        {
            get { return true; }
            set { }
        }
        #endregion

        #region IPanelLayout Members

        void IPanelLayout.SetSize(Size value)
        {
        }

        void IPanelLayout.Place(ItemKind flags, BaseInfo thisInfo, int otherIndex, int thisIndex)
        {
        }

        void IPanelLayout.ApplyBounds(ref Rectangle bounds)
        {
        }

        void IPanelLayout.Apply()
        {
        }

        void IPanelLayout.Clear()
        {
        }

        #endregion

        /// <summary>
        /// Carries the transparency and chart index from CaptureThumbnail to RestoreThumbnail,
        /// which compares them with the state after the dialog.
        /// </summary>
        private struct ThumbnailState
        {
            public bool wasTransparent;
            public int chartIndex;
        }

        /// <summary>
        /// Matches ApplyDefault, so ApplyOnUiThread can pass it to Control.Invoke.
        /// </summary>
        private delegate void ApplyHandler(PresenterSpec info);
    }
}
