/*
 * Holds the window-level settings shared by every chart in a gadget, together with the list of
 * ChartItem entries that make up a multi-chart gadget and the one BaseInfo currently shown in
 * m_currBaseInfo. Loading from a PGF XML document has two steps: PreloadPGF reads the global
 * values through SerializeCore, then FinishLoadPGF builds one item per child of Items and calls
 * LoadMulti. LoadData does the same from the binary format written by SaveData, and saving runs
 * the same SerializeCore before writing each item. LoadMulti switches the current chart: it caches
 * the outgoing chart through SaveCurrentIfDirty, builds the incoming one from its item, swaps the
 * controls and reapplies settings. Property setters mark bits in m_dirty so RestoreFromOld can
 * roll back only the changed fields, and the counters m_ignoreApply and m_ignoreSize let callers
 * suppress ApplySettings work while a load is in progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>GlobalInfo contains properties that are shared by all charts</summary>
    internal partial class GlobalInfo
    {
        /// <summary>Flags to register what properties need to be saved</summary>
        [Flags()]
        private enum DirtyFlags
        {
            /// <summary>size</summary>
            Size = 1,
            /// <summary>location</summary>
            Location = 2,
            /// <summary>anchor</summary>
            Anchor = 4,
            /// <summary>floating</summary>
            Floating = 8,
            /// <summary>glass</summary>
            Glass = 16,
            /// <summary>target application</summary>
            Target = 32,
            /// <summary>modal</summary>
            Modal = 64,
            /// <summary>always on top</summary>
            TopMost = 128,
            /// <summary>caption</summary>
            Caption = 256,
            /// <summary>Sidebar location</summary>
            Sidebar = 512,
            /// <summary>slideshow</summary>
            SlideShow = 1024,
            /// <summary>gadget mode</summary>
            GadgetMode = 2048,
            /// <summary>hide from Alt+Tab</summary>
            HideFromAltTab = 4096,
        }

        /// <summary>
        /// Serves both as the constructor default and as the fallback when a loaded interval is
        /// zero; SerializeCore passes 1000 times this value as the default for SerializeTimeSpan.
        /// </summary>
        const int SlideShowDefaultSeconds = 10;

        /// <summary>position and size of window</summary>
        Size m_size;
        /// <summary>used only for Sidebar</summary>
        Point m_location;
        /// <summary>size of window when it's built</summary>
        Size m_formSize;
        /// <summary>whether this Gadget is running as Sidebar</summary>
        internal bool m_floating;
        /// <summary>whether this Gadget is running as Glass Gadget</summary>
        bool m_glass;
        /// <summary>whether TextGadget has 'glass' text background</summary>
        bool m_isGlass;
        /// <summary>Anchor: top-left, top-right, ..., center</summary>
        Anchor m_anchor;
        /// <summary>register what properties need to be saved</summary>
        DirtyFlags m_dirty;
        /// <summary>current chart</summary>
        int m_currentChart;
        /// <summary>items canned by group</summary>
        List<ChartItem> m_items;
        /// <summary>target application for this gadget</summary>
        string m_group;
        /// <summary>WPF-like modal window</summary>
        bool m_modal;
        /// <summary>always on top</summary>
        bool m_topmost;
        /// <summary>whether data may be defined</summary>
        bool m_useData;
        /// <summary>whether the gadget may be personalized</summary>
        bool m_personalizable;
        /// <summary>to ignore a few ApplySettings calls</summary>
        int m_ignoreApply;
        /// <summary>gadget size always stays in the gadget</summary>
        internal PredefinedSize m_predefSize;
        /// <summary>to ignore a few SystemChanged calls</summary>
        int m_ignoreSize;
        /// <summary>thumbnail gadget drawn in ValnoVo Viewer</summary>
        bool m_thumbnail;
        /// <summary>used to enforce certain running modes</summary>
        RunningMode m_runningMode;
        /// <summary>whether the window is hidden from Alt+Tab</summary>
        bool m_hideFromAltTab;
        /// <summary>GUID guid for this gadget</summary>
        string m_guid;
        /// <summary>popup action</summary>
        GadgetMode m_gadgetMode;
        /// <summary>text</summary>
        ISecureText m_secureText;
        /// <summary>whether everything needs to be exported</summary>
        internal bool m_allDirty;
        /// <summary>secure text on the way to m_secureText</summary>
        internal ISecureText m_nextSecureText;
        /// <summary>caption of the window</summary>
        string m_caption;
        /// <summary>current sidebar id</summary>
        string m_sidebar;
        /// <summary>name of Sidebar package</summary>
        string m_sidebarPkgName;
        /// <summary>description of Sidebar package</summary>
        string m_sidebarPkgDescription;
        /// <summary>version of Sidebar package</summary>
        string m_sidebarPkgVersion;
        /// <summary>file name of Sidebar package</summary>
        string m_sidebarPkgFile;
        /// <summary>file name of Sidebar package image</summary>
        string m_sidebarPkgImage;
        /// <summary>when set at filtering time we don't want to use previously saved Sidebar position</summary>
        Point m_forceLocation;
        /// <summary>encapsulates hosting form or user control</summary>
        ValnoVo.ChartHolder m_chartHolder;
        /// <summary>resource handler</summary>
        ValnoVo.DataHandler m_dataHandler;
        /// <summary>ChartFormMulti</summary>
        ValnoVo.IChartControl m_multiUI;
        /// <summary>timer for MultiUI</summary>
        Timer m_timerMulti;
        /// <summary>whether we configuring from Viewer or Template</summary>
        bool m_configure;
        /// <summary>whether we are shifting window immediately after building</summary>
        bool m_movingWindow;
        /// <summary>mouse position at which we start moving the window</summary>
        Point m_moveStartingPoint;
        /// <summary>time between two images</summary>
        TimeSpan m_slideShowInterval;
        /// <summary>simulation of the design host window when designing a gadget</summary>
        internal ValnoVo.DesignSite m_designSite;
        /// <summary>existing chart</summary>
        internal BaseInfo m_currBaseInfo;
        /// <summary>template's 'transparent background' is set</summary>
        internal bool m_oldTransparent;
        /// <summary>pgf file kept around in lazy load mode</summary>
        object m_xmlDocument;

        /// <summary>indicates that the size has changed</summary>
        public event EventHandler OnSizeChanged;

        /// <summary>constructor</summary>
        public GlobalInfo()
        {
            // (-1, -1) marks a location that was never set; ShouldSerializeLocation and
            // ProcessAfterTemplate test for -1, so (0, 0) stays a valid placement.
            m_location = new Point(-1, -1);
            // Uses the same -1 sentinel; the ObjectSize setter can fill it through
            // Helpers.ParseSize, and ProcessAfterTemplate applies it only when the document holds
            // no saved location.
            m_forceLocation = new Point(-1, -1);
            // Ten seconds between slides until a document or the SlideShowInterval setter supplies
            // another value.
            m_slideShowInterval = new TimeSpan(0, 0, SlideShowDefaultSeconds);
            m_useData = true;
            m_predefSize = PredefinedSize.Large;
            m_runningMode = RunningMode.Desktop;
            m_personalizable = true;
            m_designSite = null;
            // A ClearText is present from the start, so NextSecureText and SerializeCore have an
            // object to work with before any document is loaded; PrepareForLoading later disposes
            // it and sets the field to null.
            m_secureText = new ClearText();
            // Default resource handler; the PersistKey constructor replaces it with a
            // ByteArrayStorage.
            m_dataHandler = new ValnoVo.DefaultDataHandler();
        }

        /// <summary>constructor</summary>
        /// <param name="presenterAction">action</param>
        /// <param name="chartForm">form</param>
        public GlobalInfo(ValnoVo.PersistKey presenterAction, ChartForm chartForm)
            : this()
        {
            // The chained parameterless constructor has already set the defaults; the handler is
            // replaced here before Init or LoadPGF creates any item, so items built by this
            // constructor store their streams through ByteArrayStorage.
            m_dataHandler = new ValnoVo.ByteArrayStorage();
            // The Config bit sets m_configure, which changes default sizing in AdjustFormSize,
            // suppresses MultiUI creation, disables personalization and forces saving in
            // SaveCurrentIfDirty.
            m_configure = (presenterAction.Action & PresenterActions.Config) != 0;
            m_predefSize = PredefinedSize.Large;
            // Only the Interactive bit changes the running mode; otherwise it stays Desktop, as
            // set by the chained constructor.
            if ((presenterAction.Action & PresenterActions.Interactive) != 0)
                m_runningMode = RunningMode.DesktopInteractive;

            // With no Location, an empty default chart is built; otherwise the document is read
            // from the location or input stream carried by presenterAction.
            if (presenterAction.Location == null)
                this.Init();
            else
            {
                this.LoadPGF(presenterAction);
                // Queues one skipped apply: the next ApplySettings call still calls
                // m_chartHolder.a but then returns without m_currBaseInfo.ApplySettings and
                // AttachEvents.
                this.m_ignoreApply++;
            }

            // AssignForm uses m_currBaseInfo and m_items, so it runs only after Init or LoadPGF
            // has set them up.
            if (chartForm != null)
                this.AssignForm(chartForm, true, false, false);
        }

        /// <summary>adjust the form size based on the coordinates of the Anchor</summary>
        /// <param name="forceSize">force the form size</param>
        internal void AdjustFormSize(bool forceSize)
        {
            // The size is recomputed only when a dimension of m_formSize is zero or forceSize is
            // true; a form size already taken from a document or from the FormSize setter is kept.
            if (m_formSize.Width == 0 || m_formSize.Height == 0 || forceSize)
            {
                Size size;
                // forceSize takes the predefined-size route, converting from Large to
                // m_predefSize. Configure mode uses the global Settings default. Otherwise the
                // current chart's DefaultSize is used, falling back to Settings when no chart is
                // current.
                if (forceSize)
                    size = this.ApplyPredefined(m_predefSize, PredefinedSize.Large, ApplyFlags.a);
                else if (m_configure)
                    size = Settings.DefaultChartSize;
                else
                    size = m_currBaseInfo != null ? m_currBaseInfo.DefaultSize : Settings.DefaultChartSize;

                m_formSize = size;
                // Pushes the chosen size onto the chart control when one exists, so the control
                // matches m_formSize.
                if (m_currBaseInfo != null && m_currBaseInfo.m_control != null)
                    m_currBaseInfo.m_control.Size = m_formSize;
            }
        }

        /// <summary>assigns a form to this class</summary>
        /// <param name="chartForm">form</param>
        /// <param name="settings">settings</param>
        /// <param name="forceMultiUI">force MultiUI</param>
        /// <param name="forceSize">force form size for MultiUI</param>
        internal void AssignForm(ChartForm chartForm, bool settings, bool forceMultiUI, bool forceSize)
        {
            // Stored for the Form property.
            m_form = chartForm;

            // AdjustFormSize runs first, so the chart control already has the settled size when
            // BindBaseInfo attaches it to the form.
            this.AdjustFormSize(forceSize);
            chartForm.BindBaseInfo(m_currBaseInfo, settings);
            // Calls into m_currBaseInfo without a null check, so a chart must be current here.
            m_currBaseInfo.AddCommands(true);

            // Only a gadget with two or more items asks InitMultiUI for the list control, and
            // InitMultiUI still applies its own configure check because force is passed as
            // forceMultiUI.
            if (m_items.Count > 1)
                this.InitMultiUI(forceMultiUI);
        }

        /// <summary>get the chart form used to assemble the gadget</summary>
        internal ChartForm Form
        {
            get { return m_form; }
        }

        /// <summary>gets the mode the gadget is currently running in</summary>
        internal GadgetMode GadgetMode
        {
            get { return m_gadgetMode; }
            set
            {
                m_gadgetMode = value;
                // Each tracked setter ORs its bit into m_dirty; RestoreFromOld later copies back
                // from an older GlobalInfo only the fields whose bits are set.
                m_dirty |= DirtyFlags.GadgetMode;
            }
        }

        /// <summary>encapsulates hosting form or user control</summary>
        internal ChartHolder ChartHolder
        {
            get { return m_chartHolder; }
            set { m_chartHolder = value; }
        }

        /// <summary>resource handler</summary>
        public DataHandler DataHandler
        {
            get { return m_dataHandler; }
            set { m_dataHandler = value; }
        }

        /// <summary>whether charts can have external data</summary>
        internal bool UseData
        {
            get { return m_useData; }
            set { m_useData = value; }
        }

        /// <summary>whether the control panel should be shown</summary>
        internal bool Personalizable
        {
            get { return m_personalizable; }
            set { m_personalizable = value; }
        }

        /// <summary>interactive run</summary>
        internal RunningMode RunningMode
        {
            get { return m_runningMode; }
            set { m_runningMode = value; }
        }

        /// <summary>when this flag is set, the Alt+Tab function will ignore this window</summary>
        internal bool HideFromAltTab
        {
            get { return m_hideFromAltTab; }
            set
            {
                m_hideFromAltTab = value;
                // Follows the same dirty-bit pattern; HideFromAltTab is one of the fields
                // RestoreFromOld can roll back.
                m_dirty |= DirtyFlags.HideFromAltTab;
            }
        }

        /// <summary>chart should always be thumbnail</summary>
        internal bool ThumbnailOnly
        {
            get { return m_thumbnail; }
            // Besides this flag, ApplyPredefined returns Size.Empty while it is set, and LoadMulti
            // then skips applying a non-Large predefined size to the incoming chart.
            set { m_thumbnail = value; } //not to be serialized
        }

        /// <summary>GUID guid for this gadget</summary>
        internal string GadgetGuid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        /// <summary>set new GUID guid</summary>
        internal void ResetGuid()
        {
            // A fresh random GUID. SerializeCore calls this when saving without one, and
            // PersonalizedName uses the value as the settings name in interactive desktop mode.
            Guid guid = Guid.NewGuid();
            m_guid = guid.ToString();
        }

        /// <summary>name of Sidebar package</summary>
        internal string SidebarPkgName
        {
            get { return m_sidebarPkgName; }
            set { m_sidebarPkgName = value; }
        }

        /// <summary>file name of Sidebar package</summary>
        internal string SidebarPkgFile
        {
            get { return m_sidebarPkgFile; }
            set { m_sidebarPkgFile = value; }
        }

        /// <summary>description of Sidebar package</summary>
        internal string SidebarPkgDescription
        {
            get { return m_sidebarPkgDescription; }
            set { m_sidebarPkgDescription = value; }
        }

        /// <summary>version of Sidebar package</summary>
        internal string SidebarPkgVersion
        {
            // A null or empty version reads as "1.0"; the field itself stays empty and is
            // serialized as it is.
            get { return string.IsNullOrEmpty(m_sidebarPkgVersion) ? "1.0" : m_sidebarPkgVersion; }
            set { m_sidebarPkgVersion = value; }
        }

        /// <summary>file name of Sidebar package image</summary>
        internal string SidebarPkgImage
        {
            get { return m_sidebarPkgImage; }
            set { m_sidebarPkgImage = value; }
        }

        /// <summary>secure text for caller</summary>
        internal ISecureText NextSecureText
        {
            get
            {
                // When no pending secure text is queued, callers get the active one. SavePGF
                // promotes m_nextSecureText into m_secureText and clears it.
                if (m_nextSecureText == null)
                    return m_secureText;
                return m_nextSecureText;
            }
        }

        /// <summary>secure text used by the gadget</summary>
        internal ISecureText SecureText
        {
            get { return m_secureText; }
            set { m_secureText = value; }
        }

        /// <summary>gadget size always stays in the gadget</summary>
        internal PredefinedSize PredefinedSize
        {
            get { return m_predefSize; }
            set
            {
                // The previous value is captured before the field changes because m_chartHolder.a
                // receives both the new and the old size. The holder is dereferenced directly, so
                // this setter needs a chart holder to be assigned.
                PredefinedSize oldSize = m_predefSize;
                m_predefSize = value;
                m_chartHolder.a(value, oldSize, true);
            }
        }

        /// <summary>compete initialization after template was loaded</summary>
        /// <param name="foreground">foreground window</param>
        /// <param name="baseInfo">active BaseInfo object</param>
        internal void ProcessAfterTemplate(IWin32Window foreground, BaseInfo baseInfo)
        {
            // The Location setter used below marks DirtyFlags.Location. The saved flags are
            // written back at the end so that these derived defaults are not recorded as changes.
            DirtyFlags saveDirty = m_dirty;
            Size size = m_size;
            // A size is derived only when a saved dimension is zero. A fully saved m_size leaves
            // FormSize untouched.
            if (size.Width == 0 || size.Height == 0)
            {
                // rect only supplies the Settings default width and height as fallbacks; its
                // position is never used.
                Rectangle rect = new Rectangle(new Point(0, 0), Settings.DefaultChartSize);
                // Both dimensions zero: the chart's DefaultSize is used. One dimension zero: the
                // other comes from the chart's aspect ratio, for example Height 300 with ratio 1.5
                // gives Width (int)(300*1.5)=450, and Width 400 with ratio 1.5 gives Height
                // (int)(400/1.5)=266. With ratio 0 the Settings default supplies the absent
                // dimension.
                if ((size.Width == 0 && size.Height == 0))
                    size = baseInfo.DefaultSize;
                else
                {
                    double aspectRatio = baseInfo.m_aspectRatio;
                    if (size.Width == 0)
                    {
                        if (aspectRatio == 0)
                            size.Width = rect.Width;
                        else
                            size.Width = (int)(size.Height * aspectRatio);
                    }
                    else if (aspectRatio == 0)
                        size.Height = rect.Height;
                    else
                        size.Height = (int)(size.Width / aspectRatio);
                }
                // Only m_formSize receives the result; m_size keeps its zero dimension because the
                // FormSize setter does not touch it.
                this.FormSize = size;
            }

            // The forced location from ObjectSize is used only when the document had no saved
            // location. Only the X coordinates are compared against the -1 sentinel.
            if (m_location.X == -1 && m_forceLocation.X != -1)
                this.Location = m_forceLocation;

            m_dirty = saveDirty;  // restore DIRTY flags to prevent overwriting them
        }

        /// <summary>refresh chart</summary>
        internal void RefreshChart()
        {
            // Both of these thin wrappers do nothing until a chart holder has been attached.
            if (m_chartHolder != null)
                m_chartHolder.b();
        }

        /// <summary>apply title bar</summary>
        internal void ApplyFloating()
        {
            // Passes a null BaseInfo with true to the holder.
            if (m_chartHolder != null)
                m_chartHolder.a((BaseInfo)null, true);
        }

        /// <summary>apply new settings to gadget</summary>
        internal void ApplySettings()
        {
            // The holder call happens even when this apply is one of those to be skipped. Its
            // argument is true only while m_ignoreSize is zero, and LoadMulti raises that counter
            // while it switches charts.
            if (m_chartHolder != null)
                m_chartHolder.a(m_ignoreSize == 0);

            // skip the apply requests that are pending to be ignored
            if (m_ignoreApply > 0)
            {
                --m_ignoreApply;
                return;
            }
            // When nothing is skipped, the current chart reapplies its settings and AttachEvents
            // is called with true for both arguments; m_currBaseInfo must be set at this point.
            m_currBaseInfo.ApplySettings();
            m_currBaseInfo.AttachEvents(true, true);
        }

        /// <summary>remove current settings from gadget</summary>
        internal void RemoveSettings()
        {
            if (m_currBaseInfo != null)
            {
                // Mirrors ApplySettings in reverse order: the chart's settings are removed and
                // AttachEvents receives false where ApplySettings passes true, and only then is
                // the holder notified.
                m_currBaseInfo.RemoveSettings();
                m_currBaseInfo.AttachEvents(true, false);
            }
            if (m_chartHolder != null)
                m_chartHolder.a();
        }

        /// <summary>close the charts, remove temporary files</summary>
        internal void Reset()
        {
            // Order matters: cached item files are released and the list emptied first, then
            // settings are removed, and only then is the chart closed and dropped.
            CleanupFiles();
            RemoveSettings();

            if (m_currBaseInfo != null)
            {
                // LoadMulti reads m_oldTransparent when no chart is current, so the closed chart's
                // transparency still counts towards the IpcHandlers.a change flag on the next
                // load.
                m_oldTransparent = m_currBaseInfo.TransparentInSidebar;
                m_currBaseInfo.Close(true);
                m_currBaseInfo = null;
            }
        }

        /// <summary>close the charts</summary>
        internal void Close()
        {
            if (m_chartHolder != null)
                m_chartHolder.Close();
        }

        /// <summary>start dragging the window</summary>
        /// <param name="e">position of the mouse</param>
        internal void StartDrag(MouseEventArgs e)
        {
            // Stores the negated mouse offset inside the window; DoDrag hands it to the window
            // locator with each new mouse position. A press at (12, 5) stores (-12, -5).
            m_moveStartingPoint = new Point(-e.X, -e.Y);
            m_movingWindow = true;
        }

        /// <summary>callback for dragging the window</summary>
        /// <param name="e">position of the mouse</param>
        internal bool DoDrag(MouseEventArgs e)
        {
            // The window moves only while a drag started by StartDrag is active and the holder
            // implements IWindowLocator. The return value tells the caller whether a drag is in
            // progress, even if no locator was found.
            if (m_movingWindow)
            {
                IWindowLocator chartForm = m_chartHolder as IWindowLocator;
                if (chartForm != null)
                    chartForm.a(e.Location, m_moveStartingPoint);
            }

            return m_movingWindow;
        }

        /// <summary>terminate dragging the window</summary>
        /// <param name="e">position of the mouse</param>
        internal bool EndDrag(MouseEventArgs e)
        {
            // Returns false when no drag was active and true after ending one, so a caller can
            // tell whether this mouse-up finished a drag.
            if (!m_movingWindow)
                return false;

            m_movingWindow = false;
            return true;
        }

        /// <summary>serialize the global part of the PGF document</summary>
        /// <param name="saving">Indicates whether to read or write</param>
        /// <param name="pers">PersistWrapper handler</param>
        /// <param name="runTime">whether this is for a gadget</param>
        /// <param name="templateFlags">template flags</param>
        internal void SerializeCore(bool saving, IPersistWrapper pers, bool runTime, TemplateFlags templateFlags)
        {
            // When TemplateFlags.c is set, the secure-text type name and the secure text's own
            // data are neither written nor read.
            if ((templateFlags & TemplateFlags.c) == 0)
            {
                // Only the full type name of a non-ClearText secure text is written. ClearText or
                // null is stored as null, and on load a null name produces a new ClearText.
                string secureText = (saving && m_secureText != null && !(m_secureText is ClearText)) ? m_secureText.GetType().FullName : null;
                pers.Serialize("SecureText", ref secureText);
                if (!saving)
                {
                    if (secureText == null)
                        m_secureText = new ClearText();
                    else
                    {
                        // The type is resolved by its full name and created through its public
                        // parameterless constructor.
                        Type type = Type.GetType(secureText);
                        // A type name that does not resolve to an ISecureText makes the load
                        // fail.
                        if (typeof(ISecureText).IsAssignableFrom(type))
                            m_secureText = type.GetConstructor(Type.EmptyTypes).Invoke(null) as ISecureText;
                        else
                            throw new Exception("Unsupported SecureText type");
                    }
                }

                // The reader is handed the chosen secure text before the secure text's own data
                // and the remaining values are read.
                if (!saving)
                    pers.SecureText = m_secureText;

                // A secure text that also implements IPersistableWrapper reads or writes its own
                // state right here, between its type name and the Guid.
                IPersistableWrapper persist = m_secureText as IPersistableWrapper;
                if (persist != null)
                    persist.Serialize(saving, pers);
            }

            // A document saved without a GUID gets one now, so every write carries a Guid value.
            if (saving && (m_guid == null))
                this.ResetGuid();
            pers.Serialize("Guid", ref m_guid);

            // Reading and writing share this single sequence of calls, so any change here alters
            // both directions and the layout of every document this code reads or writes.
            Helpers.SerializeSize(saving, pers, "Size", ref m_size);
            Helpers.SerializePoint(saving, pers, "Location", ref m_location);
            pers.Serialize("Group", ref m_group);
            pers.Serialize("Floating", ref m_floating, false);
            pers.Serialize("Glass", ref m_glass, false);
            pers.Serialize("TopMost", ref m_topmost, false);
            // The enum overload returns the value to keep rather than taking a ref; TopLeft is the
            // default.
            m_anchor = (Anchor)pers.Serialize("Anchor", (Enum)m_anchor, (Enum)ValnoVo.Anchor.TopLeft);
            Helpers.SerializeTimeSpan(saving, pers, "SlideShowInterval", ref m_slideShowInterval, 1000 * SlideShowDefaultSeconds);
            // A zero interval becomes the 10-second default; Play assigns the interval to a
            // Windows Forms Timer, whose Interval must be at least 1.
            if (!saving && (m_slideShowInterval == TimeSpan.Zero))
                m_slideShowInterval = new TimeSpan(0, 0, SlideShowDefaultSeconds);

            m_gadgetMode = (GadgetMode)pers.Serialize("GadgetMode", m_gadgetMode, GadgetMode.Prompt);
            m_predefSize = (PredefinedSize)pers.Serialize("PredefinedSize", m_predefSize, PredefinedSize.Large);
            pers.Serialize("HideFromAltTab", ref m_hideFromAltTab, false);
            pers.Serialize("Personalizable", ref m_personalizable, true);
            pers.Serialize("Caption", ref m_caption);
            pers.Serialize("Sidebar", ref m_sidebar);
            pers.Serialize("SidebarPkgFile", ref m_sidebarPkgFile);
            pers.Serialize("SidebarPkgName", ref m_sidebarPkgName);
            pers.Serialize("SidebarPkgDescription", ref m_sidebarPkgDescription);
            pers.Serialize("SidebarPkgVersion", ref m_sidebarPkgVersion);
            pers.Serialize("SidebarPkgImage", ref m_sidebarPkgImage);

            // Outside runtime mode, FormSize is stored only with TemplateFlags.f, which SaveData
            // and LoadData pass. Without that flag a load copies m_size into m_formSize. In
            // runtime mode, FormSize, Modal and Configure are always serialized.
            if (!runTime)
            {
                if ((templateFlags & TemplateFlags.f) != 0)
                {
                    Helpers.SerializeSize(saving, pers, "FormSize", ref m_formSize);
                    // A zero-sized stored form size falls back to m_size, then to the Settings
                    // default. For example, FormSize 0x0 with Size 300x200 gives 300x200, and both
                    // zero gives Settings.DefaultChartSize.
                    if (m_formSize.Width == 0 || m_formSize.Height == 0)
                    {
                        if (m_size.Width == 0 || m_size.Height == 0)
                            m_formSize = Settings.DefaultChartSize;
                        else
                            m_formSize = m_size;
                    }
                }
                else if (!saving)
                    m_formSize = this.m_size;
            }
            else
            {
                Helpers.SerializeSize(saving, pers, "FormSize", ref m_formSize);
                pers.Serialize("Modal", ref m_modal, false);
                pers.Serialize("Configure", ref m_configure, false);
            }
        }

        /// <summary>creates a shallow copy</summary>
        internal GlobalInfo Clone()
        {
            // MemberwiseClone copies references, so the clone shares m_items, m_currBaseInfo, the
            // chart holder, the timer and the secure text objects with this instance. Only value
            // fields such as sizes, flags and m_dirty are independent copies.
            return (GlobalInfo)this.MemberwiseClone();
        }

        /// <summary>restore values modified since last write of settings</summary>
        /// <param name="globalInfoOld">old GlobalInfo</param>
        internal void RestoreFromOld(GlobalInfo globalInfoOld)
        {
            // Only fields whose dirty bit is set in this instance are reverted. A Size change
            // reverts both m_size and m_formSize because the Size setter writes both. m_dirty
            // itself is left unchanged.
            if ((m_dirty & DirtyFlags.Size) != 0)
            {
                m_size = globalInfoOld.m_size;
                m_formSize = globalInfoOld.m_formSize;
            }
            if ((m_dirty & DirtyFlags.Location) != 0)
                m_location = globalInfoOld.m_location;
            if ((m_dirty & DirtyFlags.Anchor) != 0)
                m_anchor = globalInfoOld.m_anchor;
            if ((m_dirty & DirtyFlags.Floating) != 0)
                m_floating = globalInfoOld.m_floating;
            if ((m_dirty & DirtyFlags.Glass) != 0)
                m_glass = globalInfoOld.m_glass;
            if ((m_dirty & DirtyFlags.Target) != 0)
                m_group = globalInfoOld.m_group;
            if ((m_dirty & DirtyFlags.Modal) != 0)
                m_modal = globalInfoOld.m_modal;
            if ((m_dirty & DirtyFlags.TopMost) != 0)
                m_topmost = globalInfoOld.m_topmost;
            if ((m_dirty & DirtyFlags.GadgetMode) != 0)
                m_gadgetMode = globalInfoOld.m_gadgetMode;
            if ((m_dirty & DirtyFlags.HideFromAltTab) != 0)
                m_hideFromAltTab = globalInfoOld.m_hideFromAltTab;
        }

        /// <summary>cleanup cache files</summary>
        internal void CleanupFiles()
        {
            // Does nothing before an item list exists. Each item is passed m_dataHandler through a
            // before the list is emptied. The list UI reference is dropped and the index reset to
            // 0.
            if (m_items == null)
                return;
            foreach (ChartItem multiInfo in m_items)
                multiInfo.a(m_dataHandler);
            m_items.Clear();

            m_multiUI = null;
            m_currentChart = 0;
        }

        /// <summary>the list of charts in the gadget</summary>
        internal List<ChartItem> Items
        {
            get { return m_items; }
        }

        /// <summary>get or set the currently selected chart</summary>
        internal int CurrentChart
        {
            get { return m_currentChart; }
            // Assigning goes through LoadMulti, so even the current index reloads the chart, and
            // an index at or past Count is ignored.
            set { this.LoadMulti(value, 0); }
        }

        /// <summary>change settings for a running gadget</summary>
        internal bool Configure
        {
            get { return m_configure; }
            set { m_configure = value; }
        }

        /// <summary>get number of charts</summary>
        internal int NumCharts
        {
            // Zero before any item list exists.
            get { return m_items == null ? 0 : m_items.Count; }
        }

        /// <summary>check whether data exists</summary>
        internal bool HasData
        {
            get
            {
                // With two or more items, the result is true if any item reports j(). With one
                // item or none, it comes from the current chart's DataSource, so m_currBaseInfo
                // must be set.
                if (m_items != null && m_items.Count > 1)
                {
                    for (int i = 0; i < m_items.Count; ++i)
                        if (m_items[i].j())
                            return true;

                    return false;
                }
                else
                {
                    IDataSource db = m_currBaseInfo.DataSource;
                    return db != null && db.HasData;
                }
            }
        }

        /// <summary>replace an old control with a new one</summary>
        /// <param name="oldChart">old UserControl</param>
        /// <param name="newChart">new UserControl</param>
        internal static void ReplaceControl(Control oldChart, Control newChart)
        {
            // Layout properties are copied first so the new control takes the old control's exact
            // place in its parent.
            newChart.Location = oldChart.Location;
            newChart.Size = oldChart.Size;
            newChart.Anchor = oldChart.Anchor;
            newChart.Dock = oldChart.Dock;

            Control parent = oldChart.Parent;
            if (parent != null)
            {
                Control.ControlCollection controls = parent.Controls;
                parent.SuspendLayout();
                controls.Add(newChart);
                // Add appends the new control at the end; moving it to the old control's index
                // before removing the old one keeps the child order, which Dock layout and z-order
                // follow. Layout is suspended across the swap, and the old control is disposed
                // even when it had no parent.
                controls.SetChildIndex(newChart, controls.IndexOf(oldChart));
                controls.Remove(oldChart);
                parent.ResumeLayout();
            }

            oldChart.Dispose();
        }

        /// <summary>save settings, ignore if not dirty</summary>
        internal void SaveCurrentIfDirty()
        {
            BaseInfo baseInfo = m_currBaseInfo;
            // Nothing is saved without a current chart, a valid index (RemoveItem sets -1) or an
            // item list.
            if (baseInfo == null || m_currentChart == -1 || m_items == null)
                return;

            ChartItem multiInfo = m_items[m_currentChart];
            bool forceSave = false;
            // In configure mode a save is forced when the chart has a DataSource, or when the item
            // has no h() value yet. Outside configure mode only baseInfo.Dirty triggers a save.
            if (m_configure)
            {
                if (baseInfo.DataSource != null)
                    forceSave = true;
                else
                    forceSave = multiInfo.h() == null;
            }

            if (baseInfo.Dirty || (forceSave))
            {
                // The item is handed m_dataHandler through a before new streams are attached to
                // it.
                multiInfo.a(m_dataHandler);

                // In configure mode the chart's Version goes up by one unless the item's g() is
                // true.
                if (m_configure && !multiInfo.g())
                    ++baseInfo.Version;

                // The template is exported into memory with TemplateFlags.a and h and stored on
                // the item through b, together with the chart's secure text. This happens in
                // configure mode or when the item already has an h() value.
                if (m_configure || multiInfo.h() != null)
                {
                    Stream stream = new MemoryStream();
                    baseInfo.ExportTemplate(null, stream, TemplateFlags.a | TemplateFlags.h);
                    multiInfo.b(m_dataHandler.a(stream));
                    multiInfo.b(baseInfo.SecureText);
                }
                // Data goes to a fresh temporary file through baseInfo.Save and is then handed to
                // the data handler by path. Outside configure mode this always happens; in
                // configure mode only with a DataSource or an existing d() value.
                if (!m_configure || baseInfo.DataSource != null || multiInfo.d() != null)
                {
                    string path = System.IO.Path.GetTempFileName();
                    baseInfo.Save(path, multiInfo);
                    baseInfo.SavePersonalized();
                    multiInfo.a(m_dataHandler.a(path));
                    multiInfo.a(baseInfo.SecureText);
                }
                // The item is updated from the chart, d(true) is called, and the chart's Dirty
                // flag is cleared, so the next call does nothing until the chart changes again.
                multiInfo.a(baseInfo, true);
                multiInfo.d(true);
                baseInfo.Dirty = false;
            }
        }

        /// <summary>load and apply data if it has a DataSource and code and is waiting for that</summary>
        internal void LoadDataIfNeeded()
        {
            // Refreshes only outside configure mode and only when the current chart reports that
            // it is waiting for data.
            if (!m_configure && m_currBaseInfo != null && m_currBaseInfo.IsWaitingForData)
                m_currBaseInfo.Refresh(-1, 0);
        }

        /// <summary>load multi-chart from existing steam and possibly make it current</summary>
        /// <param name="pos">index of item to be loaded; -1 means 'keep the same'</param>
        /// <param name="flags">strict</param>
        internal void LoadMulti(int pos, LoadFlags flags)
        {
            // The predefined size is captured first. Unless LoadFlags.b is given, it is put back
            // after the incoming chart has loaded, in case the chart's load changed it.
            ValnoVo.PredefinedSize oldMultiSize = m_predefSize;
            // Without an item list, or with pos at or past Count, nothing happens at all.
            if ((m_items == null) || (pos >= m_items.Count))
                return;

            if (m_chartHolder != null)
                m_chartHolder.b(false);

            // Loading the index that is already current still runs in full; only the
            // SaveCurrentIfDirty step is skipped.
            bool newChartIndex = (m_currentChart != pos);
            int oldChart = m_currentChart;
            bool oldTransparent = false;
            // Raised for the whole switch so that ApplySettings passes false to the holder; it is
            // lowered again only when there was a previous chart.
            ++m_ignoreSize;
            BaseInfo currBaseInfo = m_currBaseInfo;

            // save current item into cache
            if (currBaseInfo != null)
            {
                // The outgoing chart is returned from its predefined size to Large before it is
                // cached, so that the cached state is at full size. The step after ApplySettings
                // applies the predefined size again to the incoming chart. A size value of 0 is
                // excluded in both places.
                if ((m_predefSize != ValnoVo.PredefinedSize.Large) && ((int)m_predefSize != 0))
                    currBaseInfo.ApplyPredefined
                        (ValnoVo.PredefinedSize.Large, m_predefSize, ApplyFlags.b | ApplyFlags.d);

                oldTransparent = currBaseInfo.TransparentInSidebar;
                if (newChartIndex)
                    this.SaveCurrentIfDirty();

                // Copying the outgoing chart back into its item is best effort: any exception is
                // swallowed and the switch continues. With oldChart -1, as after RemoveItem, no
                // item receives it.
                try
                {
                    if (oldChart != -1)
                    {
                        ChartItem multiInfo = m_items[oldChart];
                        multiInfo.a(currBaseInfo);
                    }
                }
                catch { }
            }
            else
                oldTransparent = m_oldTransparent;

            // load specified item
            ChartItem item = m_items[pos];
            // The outgoing chart's settings are removed before m_currBaseInfo is replaced.
            // item.f() supplies the incoming BaseInfo, which may be the same object as the
            // outgoing one.
            this.RemoveSettings();
            m_currBaseInfo = item.f();
            // The index is updated before the chart's own LoadMulti runs, so code reached from
            // there already sees the new position.
            m_currentChart = pos;
            m_currBaseInfo.LoadMulti(item, pos, flags);
            try
            {
                // The item's data, last read data and last error are copied into the chart; any
                // failure is ignored.
                item.a(m_currBaseInfo);
                m_currBaseInfo.LastReadData = item.k();
                m_currBaseInfo.LastReadError = item.m();
            }
            catch { }

            if ((flags & ValnoVo.LoadFlags.b) == 0)
                m_predefSize = oldMultiSize;

            item.a(m_currBaseInfo, false);
            // Only when item.f() returned a different object is the new control swapped into the
            // old one's parent (ReplaceControl disposes the old control) and the old chart closed
            // with false.
            if ((object)currBaseInfo != m_currBaseInfo && currBaseInfo != null)
            {
                GlobalInfo.ReplaceControl(currBaseInfo.m_control, m_currBaseInfo.m_control);
                currBaseInfo.Close(false);
            }

            // Runs while m_ignoreSize is still raised, and may be one of the calls consumed by
            // m_ignoreApply.
            this.ApplySettings();

            if (currBaseInfo != null)
                --m_ignoreSize;

            // Thumbnail gadgets stay at Large; otherwise the incoming chart is moved from Large to
            // the predefined size.
            if (!m_thumbnail && (m_predefSize != ValnoVo.PredefinedSize.Large) && ((int)m_predefSize != 0))
                m_currBaseInfo.ApplyPredefined
                    (m_predefSize, ValnoVo.PredefinedSize.Large, ApplyFlags.b | ApplyFlags.d);
            // IpcHandlers.a is set if either the outgoing or the incoming chart is transparent in
            // the Sidebar, so switching from a transparent chart to an opaque one still reports
            // it.
            IpcHandlers changes = 0;
            if (oldTransparent || m_currBaseInfo.TransparentInSidebar)
                changes |= IpcHandlers.a;

            // The list UI and the holder both receive the change set, the new chart, the new index
            // and the old index, which is -1 when the old item was removed.
            if (m_multiUI != null)
                m_multiUI.a(changes, m_currBaseInfo, pos, oldChart);

            if (m_chartHolder != null)
                m_chartHolder.a(changes, m_currBaseInfo, pos, oldChart);
        }

        /// <summary>advance the slideshow to the next chart</summary>
        void OnPlayTimer(object sender, EventArgs e)
        {
            // Each tick advances by one; MoveCurrent wraps from the last item back to the first.
            this.MoveCurrent(1);
        }

        /// <summary>Start a slide show</summary>
        internal void Play()
        {
            // Creates a new timer on each call. PlayPause calls Play only when m_timerMulti is
            // null, and IsPlaying reports whether the field is set. The interval is truncated to
            // whole milliseconds, so 10 seconds becomes 10000.
            m_timerMulti = new Timer();
            m_timerMulti.Interval = (int)m_slideShowInterval.TotalMilliseconds;
            m_timerMulti.Tick += new EventHandler(OnPlayTimer);
            m_timerMulti.Start();
        }

        /// <summary>cleanup current slide show</summary>
        internal void Pause()
        {
            // Expects a timer to exist. Setting the field to null afterwards is what IsPlaying and
            // PlayPause test.
            m_timerMulti.Stop();
            m_timerMulti.Dispose();
            m_timerMulti = null;
        }

        /// <summary>start or stop slide show</summary>
        internal void PlayPause()
        {
            if (m_timerMulti == null)
                this.Play();
            else
                this.Pause();
        }

        /// <summary>returns a bool indicating whether the slideshow is active</summary>
        internal bool IsPlaying
        {
            get { return m_timerMulti != null; }
        }

        /// <summary>returns true is multiple gadgets are assembled into one UI</summary>
        internal bool IsMultiUI
        {
            get { return m_multiUI != null; }
        }

        /// <summary>name for personalized saving</summary>
        internal string PersonalizedName
        {
            get
            {
                // There is no name in configure mode or when personalization is off. Interactive
                // desktop mode uses the GUID, and every other mode uses the group name, which may
                // be null; a null name makes LoadPersonalized return early.
                if (m_configure || !m_personalizable)
                    return null;

                if (m_runningMode == RunningMode.DesktopInteractive)
                    return m_guid;

                return m_group;
            }
        }

        /// <summary>check whether this Gadget is a group</summary>
        internal bool IsGroup
        {
            get
            {
                // A gadget counts as a group with more than one chart, or in plain Desktop mode
                // with a non-empty Group. SavePersonalized repeats this same test inline.
                if (this.NumCharts > 1)
                    return true;
                if (m_runningMode == RunningMode.Desktop && !string.IsNullOrEmpty(m_group))
                    return true;
                return false;
            }
        }

        /// <summary>personalization load</summary>
        internal void LoadPersonalized()
        {
            string path = PersonalizedName;
            if (path == null)
                return;

            // The chart maps the name to a file path with TemplateFlags.c. Settings are read only
            // if that file exists, so the first run keeps the document's values.
            path = m_currBaseInfo.FixTemplatePath(path, TemplateFlags.c);
            if (File.Exists(path))
                m_currBaseInfo.SerializeWindowSettings(false, path);
        }

        /// <summary>personalized close</summary>
        /// <param name="forceDirty">force dirty</param>
        internal void SavePersonalized(bool forceDirty)
        {
            if (m_configure || !m_personalizable)
                return;

            // For a group, the chart's personalization is saved only when it is dirty. forceDirty
            // also writes window settings to the group path, between calls to the customizer's
            // c(false) and b(false). A non-group gadget saves through the chart when forced or
            // dirty.
            if ((this.NumCharts > 1) || ((m_runningMode == RunningMode.Desktop) && !string.IsNullOrEmpty(m_group)))
            {
                if (m_currBaseInfo.Dirty)
                    m_currBaseInfo.SavePersonalized();
                if (forceDirty)
                {
                    string path = m_currBaseInfo.FixTemplatePath(PersonalizedName, TemplateFlags.c);
                    if (m_currBaseInfo.m_customizer != null)
                        m_currBaseInfo.m_customizer.c(false);
                    m_currBaseInfo.SerializeWindowSettings(true, path);
                    if (m_currBaseInfo.m_customizer != null)
                        m_currBaseInfo.m_customizer.b(false);
                }
            }
            else if (forceDirty || m_currBaseInfo.Dirty)
                m_currBaseInfo.SavePersonalized();
        }

        /// <summary>save data or settings on exit</summary>
        /// <param name="forceDirty">force dirty</param>
        /// <param name="location">current position</param>
        /// <param name="size">current size</param>
        internal void OnClose(bool forceDirty, Point location, Size size)
        {
            // Only with forceDirty are the live window bounds recorded; otherwise the stored size
            // and location stay as they were.
            if (forceDirty)
            {
                m_size = size;
                m_location = location;

                // store adjusted location
                Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
                // For right or bottom anchors the location is stored as the distance from the
                // primary screen's working-area edge. With the working area's right edge at 1920,
                // a window at X 1500 and a width of 300, X is stored as 1920-(1500+300)=120. The
                // test is a bitwise AND with the anchor values.
                if ((m_anchor & Anchor.TopRight) != 0)
                    m_location.X = workingArea.Right - (m_location.X + size.Width);
                if ((m_anchor & Anchor.BottomLeft) != 0)
                    m_location.Y = workingArea.Bottom - (m_location.Y + size.Height);
            }

            // Personalization is saved before the slideshow timer is torn down. The teardown
            // matches Pause but tolerates the case where no timer is running.
            SavePersonalized(forceDirty);
            if (m_timerMulti != null)
            {
                m_timerMulti.Stop();
                m_timerMulti.Dispose();
                m_timerMulti = null;
            }
        }

        /// <summary>move to another item in list</summary>
        /// <param name="delta">number of positions</param>
        /// <returns>new position</returns>
        internal int MoveCurrent(int delta)
        {
            // With no list or a single item, the position is returned unchanged and nothing is
            // reloaded.
            if (m_items == null)
                return m_currentChart;

            int count = m_items.Count;
            if (count <= 1)
                return m_currentChart;

            // Wraps a step that lands one past either end. With 3 items, current 2 and delta 1
            // gives 3, which becomes 0; current 0 and delta -1 gives -1, which becomes 2.
            int newChart = m_currentChart + delta;
            if (newChart == count)
                newChart = 0;
            else if (newChart < 0)
                newChart = count - 1;

            this.LoadMulti(newChart, 0);
            return newChart;
        }

        /// <summary>check whether we need to assign a new 'default' name and do it</summary>
        /// <param name="modelessName">modelessName</param>
        internal string FixModelessName(string modelessName, int delta)
        {
            // A null or empty name is replaced by PresenterResources.ItemNo formatted with the
            // item count plus delta; with 2 items and delta 1 the number is 3, and with no list it
            // is 1. A non-empty name is returned unchanged.
            if (string.IsNullOrEmpty(modelessName))
            {
                int newChart;
                if (m_items == null)
                    newChart = 1;
                else
                    newChart = m_items.Count + delta;
                return string.Format(ValnoVo.PresenterResources.ItemNo, newChart);
            }
            return modelessName;
        }

        /// <summary>initialize left-hand UI</summary>
        /// <param name="force">force for Sidebar</param>
        internal void InitMultiUI(bool force)
        {
            // force creates the list UI even in configure mode or when one already exists.
            // Otherwise it is created only when there is none and the gadget is not being
            // configured. Either way m_chartHolder must be set.
            if (force || (m_multiUI == null && !m_configure))
                this.MultiUI = (IChartControl)m_chartHolder.c();
        }

        /// <summary>get or set MultiUI object</summary>
        internal ValnoVo.IChartControl MultiUI
        {
            get { return m_multiUI; }
            set
            {
                // The old list UI gets a() before it is replaced. The new one receives the
                // holder's client rectangle by reference and may shrink it. The holder is then
                // given what remains, or the full client area when the value is null.
                if (m_multiUI != null)
                    m_multiUI.a();
                m_multiUI = value;
                Rectangle clientRect = new Rectangle(new Point(0, 0), m_chartHolder.ClientSize);
                if (m_multiUI != null)
                    m_multiUI.a(ref clientRect);

                m_chartHolder.a((Control)null, clientRect);
            }
        }

        /// <summary>add new gadget at a specified position</summary>
        /// <param name="presenterAction">action</param>
        /// <param name="multiInfo">where to store the result</param>
        /// <returns>added item index</returns>
        internal int AddFile(ValnoVo.PersistKey presenterAction, ChartItem multiInfo)
        {
            // Three routes decide where the new item goes. A Reset action replaces item 0. An
            // unnamed item added with Add gets a default name and is appended. An unnamed item
            // without Add replaces the first item whose e() is false, or is appended with a
            // default name if there is none. A named item replaces the item with the same name or
            // is appended.
            bool scratch = true;
            bool newItem = false;
            bool replaced = false;
            int replacedIndex = 0;

            if ((presenterAction.Action & PresenterActions.Reset) == 0)
            {
                // The current chart's pending changes are stored into its item before the list is
                // searched or changed.
                this.SaveCurrentIfDirty();
                if (string.IsNullOrEmpty(presenterAction.Name))
                {
                    scratch = false;
                    newItem = true;
                    if ((presenterAction.Action & PresenterActions.Add) != 0)
                    {
                        presenterAction.Name = this.FixModelessName(presenterAction.Name, 1);
                        replaced = false;
                    }
                    else
                    {
                        // replacedIndex counts the items before the first one whose e() is false;
                        // for e() values [true, true, false] it ends at 2.
                        foreach (ChartItem item in m_items)
                        {
                            if (!item.e())
                            {
                                replaced = true;
                                break;
                            }
                            ++replacedIndex;
                        }
                        if (!replaced)
                            presenterAction.Name = this.FixModelessName(presenterAction.Name, 1);
                    }
                }
            }
            else
            {
                newItem = true;
                replaced = true;
            }

            {
                // The chart is built for the requested type, and its item is given the location
                // stream, an optional output stream, the secure text and the scratch flag. scratch
                // stays true only for named items and the Reset route.
                BaseInfo baseInfo = BaseInfo.BuildSpecific(this, presenterAction.Identifier, null);
                multiInfo = baseInfo.BuildMulti(presenterAction.Name);
                multiInfo.a(m_dataHandler.a(presenterAction.Location));
                if (presenterAction.OutputStream != null)
                    multiInfo.b(m_dataHandler.a(presenterAction.OutputStream));
                multiInfo.a(baseInfo.SecureText);
                multiInfo.c(scratch);
                multiInfo.a(baseInfo, false);

                // The name search runs only for a named item, and replacedIndex is still 0 here
                // because the scan above is limited to unnamed items.
                if (!newItem)
                {
                    foreach (ChartItem item in m_items)
                    {
                        if (item.l() == presenterAction.Name)
                        {
                            replaced = true;
                            break;
                        }
                        ++replacedIndex;
                    }
                }

                // The replaced item is passed m_dataHandler through a and then overwritten in
                // place; m_currentChart is not changed.
                if (replaced)
                {
                    ChartItem item = m_items[replacedIndex];
                    item.a(m_dataHandler);
                    m_items[replacedIndex] = multiInfo;
                }
                else
                {
                    m_items.Add(multiInfo);
                    // Appending the second item is what first requests the list UI.
                    if (m_items.Count == 2)
                        this.InitMultiUI(false);
                    replacedIndex = m_items.Count - 1;
                }

                // The holder and the list UI are both told about the holder's current size after
                // the list changes.
                if (m_chartHolder != null)
                    m_chartHolder.a(m_chartHolder.Size);

                if (m_multiUI != null)
                    m_multiUI.a(m_chartHolder.Size);

                return replacedIndex;
            }
        }

        /// <summary>remove an item from the multi-list</summary>
        /// <param name="i">index of file to be removed</param>
        internal void RemoveItem(int i)
        {
            // The last remaining item is never removed, and with no list the count is treated as
            // 1, so the call simply returns. Out-of-range indices are ignored.
            int count = m_items == null ? 1 : m_items.Count;
            if (count == 1)
                return;
            if ((i < 0) || (i >= count))
                return;

            m_items.RemoveAt(i);
            // When the current item is removed, the index is set to -1 so LoadMulti neither saves
            // nor caches into the removed slot. It then loads the item that moved into position i,
            // or the previous one when the last was removed: with 3 items, removing 2 loads 1 and
            // removing 0 loads the former item 1.
            if (i == m_currentChart)
            {
                m_currentChart = -1;
                if ((i + 1) < count)
                    this.LoadMulti(i, 0);
                else
                    this.LoadMulti(i - 1, 0);
            }
            else if (i < m_currentChart)
                --m_currentChart;
        }

        /// <summary>apply Gadget size to form</summary>
        /// <param name="actions">PresenterActions</param>
        internal Size ApplyPredefined(PredefinedSize newSize, PredefinedSize oldSize, ApplyFlags actions)
        {
            Size size = Size.Empty;
            // Thumbnail mode returns Size.Empty without touching any chart.
            if (m_thumbnail)
                return size;

            // ApplyFlags.c is always added; ApplyFlags.e in the caller's flags keeps the extra
            // space below from being added.
            actions |= ApplyFlags.c;
            bool keepIconText = (actions & ApplyFlags.e) != 0;

            // With a single item, the size comes from the current chart. With several items, the
            // width and height are each the largest over all items, so items of 200x100 and
            // 150x180 give 200x180. The current chart is still resized, but its returned size is
            // not used.
            if (m_items == null || m_items.Count <= 1)
                size = m_currBaseInfo.ApplyPredefined(newSize, oldSize, actions);
            else
            {
                foreach (ChartItem multiInfo in m_items)
                {
                    Size size2 = multiInfo.GetPredefinedSize2(newSize);
                    size.Width = Math.Max(size2.Width, size.Width);
                    size.Height = Math.Max(size2.Height, size.Height);
                }
                m_currBaseInfo.ApplyPredefined(newSize, oldSize, actions);
                if (((int)newSize == 0) && !keepIconText)
                {
                    // For a size value of 0 without ApplyFlags.e, the combined size gains 28 in
                    // height and is at least 72 wide, so 200x180 becomes 200x208.
                    size.Height += 28;
                    size.Width = Math.Max(size.Width, 72);
                }
            }

            if (((int)newSize == 0) && !keepIconText)
                size.Height = size.Height;

            // Custom always returns m_formSize, whatever was computed above.
            if (newSize == PredefinedSize.Custom)
                size = m_formSize;
            return size;
        }

        /// <summary>init item list from current base info</summary>
        /// <param name="force">whether to force new items</param>
        /// <param name="modelessName">optional item name</param>
        internal void InitMultiItems(bool force, string modelessName)
        {
            // An existing list is kept unless force is set; a new list holds one item built from
            // the current chart, which becomes index 0.
            if (!force && m_items != null)
                return;
            m_items = new List<ChartItem>();
            m_items.Add(m_currBaseInfo.BuildMulti(modelessName));
            m_currentChart = 0;
        }

        /// <summary>save data</summary>
        /// <param name="path">path of file to write data to</param>
        /// <param name="persistentName">name for personalized save</param>
        internal void SaveData(string path, string persistentName)
        {
            // Binary layout: the global block written with TemplateFlags.f, then the item count,
            // each item's view name followed by its own data, the combined transparency flag, the
            // current index and the personalized name. LoadData reads them back in the same order.
            ValnoVo.BinaryPersistWriter pers = new BinaryPersistWriter(path);
            SerializeCore(true, pers, false, TemplateFlags.f);

            // The current chart's pending changes go into its item after the global block and
            // before the items are written.
            this.SaveCurrentIfDirty();

            bool transparentBackground = false;
            int numItems = m_items.Count;
            pers.Serialize(null, ref numItems, 0);
            string type;
            foreach (ChartItem item in m_items)
            {
                type = item.GetViewName();
                pers.Serialize(null, ref type);
                item.a(true, pers);
                // True if any item reports n().
                transparentBackground |= item.n();
            }
            pers.Serialize(null, ref transparentBackground, false);
            pers.Serialize(null, ref m_currentChart, 0);
            pers.Serialize(null, ref persistentName);
            pers.Close();
        }

        /// <summary>load multi-chart from existing ValnoVo Document or stream</summary>
        /// <param name="path">pathname of the file</param>
        /// <param name="stream">alternative single binary stream</param>
        /// <returns>new name of personalized settings</returns>
        internal string LoadData(string path, Stream stream)
        {
            ValnoVo.BinaryPersistReader pers;
            // A path takes precedence; the stream is used only when path is null.
            if (path != null)
                pers = new BinaryPersistReader(path);
            else
                pers = new BinaryPersistReader(stream);

            int chart = 0;
            string persistentName = null;
            try
            {
            // Reading follows SaveData's order exactly. The reader is closed in finally even when
            // a read throws, and the exception still propagates, so LoadMulti runs only after a
            // complete read.
            this.SerializeCore(false, pers, false, TemplateFlags.f);

            // get size of list
            int numItems = 0;
            pers.Serialize(null, ref numItems, 0);

            // read list of charts
            BaseInfo baseInfo = null;
            m_items = new List<ChartItem>();
            string type;
            ChartItem item;
            for (int i = 0; i < numItems; ++i)
            {
                type = null;
                pers.Serialize(null, ref type);

                // Each item's BaseInfo is built with the previous one passed in.
                baseInfo = BaseInfo.BuildSpecific(this, type, baseInfo);
                item = baseInfo.BuildMulti(null);
                item.a(false, pers);

                m_items.Add(item);
            }

            // read items
            pers.Serialize(null, ref m_oldTransparent, false);
            pers.Serialize(null, ref chart, 0);
            pers.Serialize(null, ref persistentName);
            }
            finally
            {
                pers.Close();
            }

            // Loads the stored current index, which LoadMulti ignores if it is at or past the item
            // count.
            this.LoadMulti(chart, 0);

            return persistentName;
        }

        /// <summary>save PGF (serialize structure to file)</summary>
        /// <param name="path">pathname of the file</param>
        internal void SavePGF(string path)
        {
            // Writes a UTF-8, indented file through the XmlWriter overload.
            XmlTextWriter xmlWriter = new XmlTextWriter(path, Encoding.UTF8);
            xmlWriter.Formatting = Formatting.Indented;
            this.SavePGF(xmlWriter);
            xmlWriter.Close();
        }

        /// <summary>save PGF (serialize to string)</summary>
        /// <returns>serialized string</returns>
        internal string SavePGF()
        {
            StringWriter stringWriter = new StringWriter();
            // The writer is flushed before the StringWriter is read so no buffered output is lost.
            XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
            this.SavePGF(xmlWriter);
            xmlWriter.Flush();
            return stringWriter.ToString();
        }

        /// <summary>save PGF (serialize structure into XML writer)</summary>
        /// <param name="xmlWriter">serialized XML writer</param>
        internal void SavePGF(XmlWriter xmlWriter)
        {
            // A pending secure text becomes the active one at save time and is used for the whole
            // document.
            if (m_nextSecureText != null)
            {
                m_secureText = m_nextSecureText;
                m_nextSecureText = null;
            }

            // m_group is captured here and written back at the end, so any change made to it
            // during item export does not persist.
            string savedGroup = m_group;

            // The global part goes into a scratch XmlDocument rooted at "ValnoVo.File". With flags
            // 0 the secure-text block is included, and FormSize is not written because this is
            // neither runtime nor TemplateFlags.f.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateElement("ValnoVo.File"));
            IPersistWrapper pers = new ValnoVo.XmlPersistWriter(xmlDoc, xmlDoc.DocumentElement);
            pers.SecureText = m_secureText;
            SerializeCore(true, pers, false, (TemplateFlags)0);

            // export every item as it is (template or data)
            ChartItem item = m_items[m_currentChart];
            // The current chart is exported into its item first when it is dirty or the item has
            // no d() value, and its Dirty flag is cleared.
            if (m_currBaseInfo.Dirty || item.d() == null)
            {
                item.a(m_dataHandler);
                MemoryStream stream = new MemoryStream();
                m_currBaseInfo.ExportTemplate(null, stream, TemplateFlags.a | TemplateFlags.h);
                item.b(stream.ToArray());
                item.a(m_currBaseInfo, true);
                m_currBaseInfo.Dirty = false;
            }

            // The output root takes the scratch root's name, and the global values are copied in
            // as its content.
            xmlWriter.WriteStartElement(xmlDoc.DocumentElement.LocalName);
            xmlDoc.DocumentElement.WriteContentTo(xmlWriter);

            xmlWriter.WriteStartElement("Items");

            bool transparentBackground = false;
            PredefinedSize oldMultiSize = m_predefSize;
            int chart = 0;
            foreach (ChartItem multiInfo in m_items)
            {
                // Each item's template stream comes from the data handler. When there is none, or
                // m_allDirty is set, the item is rebuilt: other items get a temporary chart with a
                // control, while the current item uses the live chart.
                Stream stream = m_dataHandler.a(multiInfo.h());
                if (stream == null || m_allDirty)
                {
                    BaseInfo baseInfo;

                    // don't export if the gadget is already loaded
                    if (chart != m_currentChart)
                    {
                        // create and initialize chart
                        baseInfo = ValnoVo.BaseInfo.BuildSpecific(this, multiInfo.GetViewName(), null);
                        baseInfo.CreateControl();
                    }
                    else
                        baseInfo = m_currBaseInfo;

                    // stream chart from data or code
                    Stream dataStream = m_dataHandler.a(multiInfo.d());
                    // The chart's and the gadget's secure texts are set aside. The item's own
                    // secure text (i() when reading data, o() when reading the template, with
                    // ClearText as the fallback) is installed for the read, and both are put back
                    // before the re-export.
                    ISecureText saveSecureText = baseInfo.SecureText;
                    ISecureText saveSecureText2 = m_secureText;
                    if (dataStream != null)
                    {
                        m_secureText = multiInfo.i();
                        if (m_secureText == null)
                            m_secureText = new ClearText();
                        baseInfo.SecureText = m_secureText;
                        baseInfo.Serialize(false, dataStream, multiInfo, 0);
                        dataStream.Close();
                    }
                    else
                    {
                        m_secureText = multiInfo.o();
                        if (m_secureText == null)
                            m_secureText = new ClearText();
                        baseInfo.SecureText = m_secureText;
                        Stream templateStream = m_dataHandler.a(multiInfo.h());
                        baseInfo.ImportTemplate(templateStream, TemplateFlags.a | TemplateFlags.h, null);
                        templateStream.Close();
                    }

                    baseInfo.SecureText = saveSecureText;
                    m_secureText = saveSecureText2;

                    // The re-exported template, written with the gadget's secure text, replaces
                    // the item's stored template; temporary charts are closed afterwards.
                    stream = new MemoryStream();
                    baseInfo.SecureText = m_secureText;
                    baseInfo.ExportTemplate(null, stream, TemplateFlags.a | TemplateFlags.h);
                    multiInfo.b(m_dataHandler.a(stream));
                    multiInfo.b(m_secureText);

                    // clean up if it wasn't open before
                    if (chart != m_currentChart)
                        baseInfo.Close(true);
                }

                XmlDocument xmlDoc2 = new XmlDocument();
                // Each item's XML is parsed with XmlResolver null, so no external DTDs or entities
                // are fetched while loading it.
                xmlDoc2.XmlResolver = null;
                stream.Position = 0;
                xmlDoc2.Load(stream);
                XmlElement xmlNode = xmlDoc2.DocumentElement;

                // possibly add 'Name' attribute
                if (multiInfo.e())
                {
                    XmlAttribute attr = xmlDoc2.CreateAttribute("Name");
                    attr.Value = multiInfo.l();
                    xmlNode.Attributes.Append(attr);
                }

                // possibly add 'HasData' attribute
                if (multiInfo.j())
                {
                    XmlAttribute attrHasData = xmlDoc2.CreateAttribute("HasData");
                    attrHasData.Value = "true";
                    xmlNode.Attributes.Append(attrHasData);
                }

                // True if any item reports n().
                transparentBackground |= multiInfo.n();

                xmlNode.WriteTo(xmlWriter);
                ++chart;
            }
            // Restored after the loop because building and importing charts can change
            // m_predefSize.
            m_predefSize = oldMultiSize;
            xmlWriter.WriteEndElement();    // Items

            // saving hints
            xmlWriter.WriteStartElement("Hints");
            // bool.ToString yields "True" or "False", which bool.TryParse in FinishLoadPGF
            // accepts.
            xmlWriter.WriteAttributeString("Transparent", transparentBackground.ToString());
            xmlWriter.WriteEndElement();    // Hints

            // end of pgf
            xmlWriter.WriteEndElement(); // PG root
            m_group = savedGroup;
            // Clearing m_allDirty means the next save re-exports only items that lack a template
            // stream.
            m_allDirty = false;
        }

        /// <summary>finish ValnoVo Document loading</summary>
        /// <param name="xmlDoc">XML document to work with</param>
        void FinishLoadPGF(XmlDocument xmlDoc)
        {
            // A document without an Items child is rejected with an exception.
            XmlElement itemsNode = xmlDoc.DocumentElement["Items"];
            if (itemsNode == null)
                throw new Exception("File is not a valid PGF");

            BaseInfo baseInfo = null;

            m_items = new List<ChartItem>();
            foreach (XmlNode node in itemsNode.ChildNodes)
            {
                // Each child of Items becomes one item. Its type comes from the tag name and its
                // name from the optional Name attribute, and each BaseInfo is built with the
                // previous one passed in.
                string itemType = ValnoVo.BaseInfo.GetTypeFromTagName(node.Name);
                string modelessName = null;

                XmlAttribute modelessAttr = node.Attributes["Name"];
                if (modelessAttr != null)
                    modelessName = modelessAttr.Value;

                baseInfo = BaseInfo.BuildSpecific(this, itemType, baseInfo);

                ChartItem multiInfo = baseInfo.BuildMulti(modelessName);
                // Each item node is re-serialized into a UTF-8 MemoryStream, rewound and stored as
                // the item's template, together with the document's secure text.
                baseInfo.SecureText = this.m_secureText;
                MemoryStream stream = new MemoryStream();
                XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
                node.WriteTo(writer);
                writer.Flush();
                stream.Position = 0;
                multiInfo.b(m_dataHandler.a(stream));
                multiInfo.b(baseInfo.SecureText);

                // restore already loaded data
                XmlAttribute hasData = node.Attributes["HasData"];
                bool hasDataB;
                // An absent or unparsable HasData leaves the item as BuildMulti created it.
                if ((hasData != null) && bool.TryParse(hasData.Value, out hasDataB))
                    multiInfo.b(hasDataB);

                m_items.Add(multiInfo);
            }

            // get old transparency flag from template
            XmlElement hintsNode = xmlDoc.DocumentElement["Hints"];
            // Hints is optional; when it or its attribute is absent, m_oldTransparent keeps its
            // previous value.
            if (hintsNode != null)
            {
                XmlAttribute transparentAttr = hintsNode.Attributes["Transparent"];
                if (transparentAttr != null)
                    bool.TryParse(transparentAttr.Value, out m_oldTransparent);
            }

            // load chart from item list
            this.LoadMulti(0, LoadFlags.a | LoadFlags.b);

            // Secure-text errors are reported once, after the first item has been loaded. The
            // message box title comes from the holder when it is a ChartForm.
            if (m_secureText.Errors)
                MessageBox.Show(m_secureText.TextInfo.Error, ValnoVo.ChartForm.GetDisplayTitle(m_chartHolder as ValnoVo.ChartForm));
        }

        /// <summary>cleanup for new loading</summary>
        internal void PrepareForLoading()
        {
            // The current chart's settings are removed and the secure text is disposed and set to
            // null. The next SerializeCore read creates a new secure text, so it has to run before
            // anything uses m_secureText.
            this.RemoveSettings();
            if (m_secureText != null)
            {
                m_secureText.Dispose();
                m_secureText = null;
            }
        }

        /// <summary>read everything but clartext definition from file or stream</summary>
        /// <param name="fileName">fileName</param>
        /// <param name="stream">Alternative binary stream</param>
        XmlDocument PreloadPGF(string fileName, Stream stream)
        {
            // Only the global part is read here, and the document is returned so FinishLoadPGF can
            // build the items later or immediately.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            if (fileName != null)
                xmlDoc.Load(fileName);
            else
                xmlDoc.Load(stream);
            IPersistWrapper pers = new ValnoVo.XmlPersistReader(xmlDoc, xmlDoc.DocumentElement, true);
            SerializeCore(false, pers, false, (TemplateFlags)0);

            return xmlDoc;
        }

        /// <summary>simulate Config press if delayed loading is on</summary>
        internal void FinishLoading()
        {
            // Acts only when a document is being held. The field is cleared so a second call does
            // nothing, and the chart control is then resized to m_formSize.
            if (this.m_xmlDocument == null)
                return;

            this.FinishLoadPGF((XmlDocument)m_xmlDocument);
            this.m_xmlDocument = null;
            if (m_currBaseInfo != null && m_currBaseInfo.m_control != null)
                m_currBaseInfo.m_control.Size = this.m_formSize;
        }

        /// <summary>load chart from file or stream, template or data</summary>
        /// <param name="fileName">fileName</param>
        /// <param name="stream">Alternative binary stream</param>
        /// <param name="throwExceptions">whether to throw exceptions if a problem occurs</param>
        /// <returns>the loaded document, or null on failure</returns>
        internal XmlDocument LoadPGF(string fileName, Stream stream, bool throwExceptions)
        {
            // m_currBaseInfo is cleared so LoadMulti sees no previous chart: it skips caching and
            // control replacement and uses m_oldTransparent. When throwExceptions is false, any
            // failure returns null.
            this.PrepareForLoading();
            m_currBaseInfo = null;

            try
            {
                XmlDocument result = PreloadPGF(fileName, stream);
                FinishLoadPGF(result);
                return result;

            }
            catch
            {
                if (throwExceptions)
                    throw;
            }
            return null;
        }

        /// <summary>load ValnoVo.Document</summary>
        /// <param name="presenterAction">action</param>
        internal void LoadPGF(ValnoVo.PersistKey presenterAction)
        {
            this.PrepareForLoading();

            // The global part is read right away. Without the Config bit, either DelayLoad or a
            // non-empty Sidebar value read from the document holds the document in m_xmlDocument
            // for FinishLoading; in configure mode the items are always built now.
            XmlDocument heldDocument = PreloadPGF(presenterAction.Location, presenterAction.InputStream);

            bool configure = (presenterAction.Action & PresenterActions.Config) != 0;
            bool delayed = (presenterAction.Action & PresenterActions.DelayLoad) != 0;

            if (!configure)
                if (delayed || !string.IsNullOrEmpty(this.m_sidebar))
                {
                    this.m_xmlDocument = heldDocument;
                    return;
                }

            FinishLoadPGF(heldDocument);
        }

        /// <summary>get default empty chart</summary>
        internal void Init()
        {
            // The default is a ChartInfo of type "Chart" with its control created; it becomes the
            // current chart and the only item.
            ChartInfo internalFxInfo = new ChartInfo(this, null);
            internalFxInfo.CreateControl();
            internalFxInfo.Init(false, "Chart");
            m_currBaseInfo = internalFxInfo;

            this.InitMultiItems(true, null);
        }

        /// <summary>get empty chart</summary>
        /// <param name="gadgetType">type like Chart/Gadget/...</param>
        /// <param name="dataSource">optional IDataSource</param>
        internal void Init(string gadgetType, object dataSource)
        {
            // The chart is built for the requested type. An object that is not an IDataSource
            // becomes a null DataSource. The floating, top-most, gadget-mode and group fields are
            // reset directly without dirty bits, and the chart becomes the only item.
            BaseInfo baseInfo = BaseInfo.BuildSpecific(this, gadgetType, null);
            baseInfo.CreateControl();
            baseInfo.Init(false, gadgetType);
            baseInfo.DataSource = dataSource as IDataSource;
            this.m_floating = false;
            this.m_topmost = false;
            this.m_gadgetMode = GadgetMode.Prompt;
            this.m_group = null;
            m_currBaseInfo = baseInfo;

            this.InitMultiItems(true, null);
        }

        /// <summary>properties are exposed as an array to be compatible with .NET 1.1</summary>
        internal object[] ObjectSize
        {
            get { return ValnoVo.Helpers.SizeToArray(m_size); }
            set
            {
                // Icon is the starting value that ParseSize may replace; it can also fill
                // m_forceLocation. A non-empty size goes through the Size setter, which marks it
                // dirty and raises OnSizeChanged. Otherwise only the predefined-size field
                // changes, without the holder call that the PredefinedSize property makes.
                ValnoVo.PredefinedSize size = ValnoVo.PredefinedSize.Icon;
                Size newSize = ValnoVo.Helpers.ParseSize(value, ref m_forceLocation, ref size);

                if (!newSize.IsEmpty)
                    this.Size = newSize;
                else
                    this.m_predefSize = size;
            }
        }

        /// <summary>copy a chart to the clipboard</summary>
        internal void Copy()
        {
            // The clipboard receives the chart's own formats plus the whole gadget as a PGF string
            // in a CustomGroup. Any failure building the PGF is swallowed so the chart data is
            // still copied. Passing true asks the clipboard to keep the data after the application
            // exits.
            IDataObject dataObject = new DataObject();
            m_currBaseInfo.CopyData(dataObject);
            try
            {
                CustomGroup group = new CustomGroup(this.SavePGF());
                dataObject.SetData(CustomGroup.DataFormat.Name, group);
            }
            catch { }

            Clipboard.SetDataObject(dataObject, true);
        }

        #region Exported properties

        /// <summary>size of window</summary>
        [Category("Window")]
        public Size Size
        {
            get { return m_size; }
            set
            {
                // Writes both m_size and m_formSize, marks Size dirty and raises OnSizeChanged.
                // The FormSize setter changes only the form size and does none of this.
                m_size = value;
                m_formSize = value;
                m_dirty |= DirtyFlags.Size;
                if (this.OnSizeChanged != null)
                    this.OnSizeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Found by name through the component model's ShouldSerialize convention; the size counts
        /// as set unless both dimensions are zero.
        /// </summary>
        public bool ShouldSerializeSize()
        {
            return (m_size.Width != 0 || m_size.Height != 0);
        }

        /// <summary>base gadget size</summary>
        internal Size FormSize
        {
            get { return m_formSize; }
            set { m_formSize = value; }
        }


        /// <summary>location of window</summary>
        [Category("Window")]
        public Point Location
        {
            get { return m_location; }
            set
            {
                // Only this setter marks Location dirty; ProcessAfterTemplate restores m_dirty
                // after using it.
                m_location = value;
                m_dirty |= DirtyFlags.Location;
            }
        }

        /// <summary>optional caption</summary>
        [Category("Window")]
        public string Caption
        {
            // A null caption reads as "ValnoVo".
            get { return m_caption == null ? "ValnoVo" : m_caption; }
            set
            {
                // An explicit null stored here also reads as the default text.
                m_caption = value;
                m_dirty |= DirtyFlags.Caption;
            }
        }

        /// <summary>
        /// Returns the caption to its default without marking it dirty.
        /// </summary>
        public void ResetCaption()
        {
            this.m_caption = null;
        }

        public bool ShouldSerializeCaption()
        {
            return m_caption != null;
        }

        public bool ShouldSerializeLocation()
        {
            // The location counts as set when either coordinate differs from the -1 sentinel.
            return (m_location.X != -1 || m_location.Y != -1);
        }

        /// <summary>whether Gadget is floating instead of a window</summary>
        [DefaultValue(false)]
        [Category("Window")]
        public bool Floating
        {
            get { return m_floating; }
            set
            {
                m_floating = value;
                m_dirty |= DirtyFlags.Floating;
            }
        }

        /// <summary>whether Gadget has a 'glass' background</summary>
        [DefaultValue(false)]
        [Category("Window")]
        public bool Glass
        {
            get { return m_glass; }
            set
            {
                m_glass = value;
                m_dirty |= DirtyFlags.Glass;
            }
        }

        /// <summary>Anchor: top-left, top-right, ..., center</summary>
        [DefaultValue(ValnoVo.Anchor.TopLeft)]
        [Category("Window")]
        public ValnoVo.Anchor Anchor
        {
            get { return m_anchor; }
            set
            {
                m_anchor = value;
                m_dirty |= DirtyFlags.Anchor;
            }
        }

        /// <summary>target application for the gadget</summary>
        [DefaultValue(null)]
        [Category("Window")]
        public string Group
        {
            get { return m_group; }
            set
            {
                m_group = value;
                // Changing Group also switches Modal off, without marking Modal dirty.
                m_modal = false;
                m_dirty |= DirtyFlags.Target;
            }
        }

        public void ResetGroup()
        {
            // Clears only the group, leaving m_modal and the dirty bits untouched.
            this.m_group = null;
        }

        /// <summary>modal dialog</summary>
        [DefaultValue(false)]
        [Category("Window")]
        public bool Modal
        {
            get { return m_modal; }
            set
            {
                m_modal = value;
                m_dirty |= DirtyFlags.Modal;
            }
        }

        /// <summary>window always on top</summary>
        [Category("Window")]
        [DefaultValue(false)]
        public bool TopMost
        {
            get { return m_topmost; }
            set
            {
                m_topmost = value;
                m_dirty |= DirtyFlags.TopMost;
            }
        }

        /// <summary>current Sidebar position</summary>
        [DefaultValue(null)]
        [Category("Window")]
        public string Sidebar
        {
            get { return m_sidebar; }
            set
            {
                // A non-empty Sidebar value read from a document makes LoadPGF hold the items for
                // FinishLoading outside configure mode.
                m_sidebar = value;
                m_dirty |= DirtyFlags.Sidebar;
            }
        }

        /// <summary>time between two images</summary>
        public TimeSpan SlideShowInterval
        {
            get { return m_slideShowInterval; }
            set
            {
                // Play reads the interval when it creates the timer, so a running slideshow keeps
                // its old interval until it is restarted.
                m_slideShowInterval = value;
                m_dirty |= DirtyFlags.SlideShow;
            }
        }

        /// <summary>deprecated</summary>
        internal int Width
        {
            // Both read m_size, so they are 0 while no size is stored.
            get { return m_size.Width; }
        }

        /// <summary>deprecated</summary>
        internal int Height
        {
            get { return m_size.Height; }
        }

        /// <summary>whether TextGadget has 'glass' text background</summary>
        internal bool IsGlass
        {
            get { return m_isGlass; }
            set
            {
                // Not serialized by SerializeCore and not tracked in m_dirty.
                m_isGlass = value;
            }
        }
        #endregion
    }
}
