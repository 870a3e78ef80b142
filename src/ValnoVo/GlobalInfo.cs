/*
 * Holds the window-level state of a chart gadget (size, location, anchor, floating, glass, group,
 * modal, topmost, sidebar package fields, slide-show interval) along with a list of DataItem
 * entries, one per chart, where m_currentChart indexes the item whose BaseInfo is live. Loading
 * goes either through SerializeCore and FinishLoadPGF for the XML form or through LoadData for the
 * binary form. Both rebuild m_items and end in LoadMulti, which saves the outgoing item, swaps its
 * control for the incoming one and reapplies settings. SavePGF and SaveData write the same state
 * back. Property setters set DirtyFlags bits, and RestoreFromOld reads them to copy selected
 * values from an older instance. Two counters, m_ignoreApply and m_ignoreSize, suppress parts of
 * ApplySettings during loads and switches.
 */
using System;
using ValnoVo.Data;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Timer = System.Windows.Forms.Timer;

namespace ValnoVo
{
    internal partial class GlobalInfo
    {
        /// <summary>
        /// Seconds used for the initial slide-show interval, and again whenever a loaded interval
        /// comes back as zero.
        /// </summary>
        private const int SlideShowDefaultSeconds = 10;

        /// <summary>
        /// One bit per window property, set by that property's setter; Target belongs to the Group
        /// setter. RestoreFromOld copies a value back from an older instance only when its bit is
        /// set here.
        /// </summary>
        [Flags]
        enum DirtyFlags : int
        {
            Size = 1,
            Location = 2,
            Anchor = 4,
            Floating = 8,
            Glass = 0x10,
            Target = 0x20,
            Modal = 0x40,
            TopMost = 0x80,
            Caption = 0x100,
            Sidebar = 0x200,
            SlideShow=0x400,
            GadgetMode=0x800,
            HideFromAltTab = 0x1000,
        }

        /// <summary>
        /// Persisted as "Size". A zero width or height means the value was not given, and
        /// ProcessAfterTemplate derives the missing part.
        /// </summary>
        private System.Drawing.Size m_size;
        private Point m_location;
        /// <summary>
        /// Size pushed onto the current item's control. The Size setter overwrites it too, and a
        /// zero component lets AdjustFormSize choose a default.
        /// </summary>
        private Size m_formSize;
        internal bool m_floating;
        private bool m_glass;
        /// <summary>
        /// Kept apart from m_glass: it is only read and written through IsGlass and is not
        /// serialized here.
        /// </summary>
        private bool m_isGlass;
        private Anchor m_anchor;
        private DirtyFlags m_dirty;
        /// <summary>
        /// Index into m_items of the live item. RemoveItem sets it to -1 briefly so that
        /// SaveCurrentIfDirty and LoadMulti skip the removed entry.
        /// </summary>
        private int m_currentChart;
        private List<DataItem> m_items;
        private string m_group;
        private bool m_modal;
        private bool m_topmost;
        private bool m_useData;
        private bool m_personalizable = true;
        /// <summary>
        /// Skip counter: while positive, each ApplySettings call decrements it and returns before
        /// touching the current BaseInfo.
        /// </summary>
        private int m_ignoreApply;
        internal PredefinedSize m_predefSize = PredefinedSize.Large;
        /// <summary>
        /// Raised for the duration of LoadMulti; while nonzero, ApplySettings tells the chart
        /// holder to disable itself.
        /// </summary>
        private int m_ignoreSize;
        private bool m_thumbnail;
        private RunningMode m_runningMode = RunningMode.Desktop;
        private bool m_hideFromAltTab;
        private string m_guid;
        private GadgetMode m_gadgetMode;
        /// <summary>
        /// Secure text used while serializing. Starts as ClearText, is disposed and nulled by
        /// PrepareForLoading, and is recreated by SerializeCore on load.
        /// </summary>
        private ISecureText m_secureText = new ClearText();
        /// <summary>
        /// When set, SavePGF rebuilds every item's template instead of reusing cached ones; SavePGF
        /// clears it at the end.
        /// </summary>
        internal bool m_allDirty;
        /// <summary>
        /// Pending secure text. SavePGF moves it into m_secureText, and until then NextSecureText
        /// returns it.
        /// </summary>
        internal ISecureText m_nextSecureText;
        private string m_caption;
        private string m_sidebar;
        private string m_sidebarPkgName;
        private string m_sidebarPkgDescription;
        private string m_sidebarPkgVersion;
        private string m_sidebarPkgFile;
        private string m_sidebarPkgImage;
        /// <summary>
        /// (-1, -1) means no forced location. The ObjectSize setter may fill it in, and
        /// ProcessAfterTemplate applies it only while Location is unset.
        /// </summary>
        private Point m_forceLocation = new Point(-1, -1);
        private IGadgetPresenter m_chartHolder;
        private ChartForm m_form;
        /// <summary>
        /// Converts between streams, files and the stored payloads kept on DataItem (Tag,
        /// CachedData). The PresenterSpec constructor swaps in ByteArrayStreamSource.
        /// </summary>
        private ISerializer m_dataHandler = new FileStreamAdapter();

        private IPanelLayout m_multiUI;
        /// <summary>
        /// Non-null exactly while a slide show is running; IsPlaying and PlayPause test it.
        /// </summary>
        private Timer m_timerMulti;

        private bool m_configure;
        private bool m_movingWindow;
        /// <summary>
        /// Negated press position within the window, handed to the drag handler on every move.
        /// </summary>
        private Point m_moveStartingPoint;
        private TimeSpan m_slideShowInterval = new TimeSpan(0,0, SlideShowDefaultSeconds);

        internal ISwitchable m_designSite;
        internal BaseInfo m_currBaseInfo;
        internal bool m_oldTransparent;
        /// <summary>
        /// Parsed PGF document kept when loading is delayed; FinishLoading completes the load and
        /// clears it.
        /// </summary>
        private object m_xmlDocument;

        public GlobalInfo()
        {
            // An X of -1 marks the location as unset; ShouldSerializeLocation and
            // ProcessAfterTemplate test for it.
            m_location = new Point(-1, -1);
            m_useData = true;
            m_designSite = null;
        }

        /// <summary>
        /// Reads the action flags first, then either loads the PGF named by the spec or builds a
        /// default single chart. A form, when given, is bound last so that it sees the finished
        /// state.
        /// </summary>
        public GlobalInfo(PresenterSpec presenterAction, ChartForm chartForm)
            : this()
        {
            // Payloads of this instance are held in memory through ByteArrayStreamSource rather
            // than the default handler.
            m_dataHandler = new ByteArrayStreamSource();
            m_configure = (presenterAction.Actions & PresenterActions.Config) != 0;
            m_predefSize = PredefinedSize.Large;

            if ((presenterAction.Actions & PresenterActions.Interactive) != 0)
                m_runningMode = RunningMode.DesktopInteractive;
            if ((presenterAction.Actions & PresenterActions.NoData) != 0)
                m_useData = false;

            if (presenterAction.Source != null)
            {
                LoadPGF(presenterAction);
                // Loading already ran ApplySettings inside LoadMulti. This increment makes the
                // next ApplySettings call, typically from the form binding, skip re-applying the
                // current item.
                m_ignoreApply++;
            }
            else
            {
                Init();
            }

            if (chartForm != null)
                AssignForm(chartForm, true, false, false);
        }

        /// <summary>
        /// Keeps a form size whose two components are both nonzero unless forceSize is set. When
        /// forced, the size comes from ApplyPredefined converting Large to m_predefSize. Otherwise
        /// configure mode takes Settings.DefaultChartSize, and normal mode takes the current item's
        /// DefaultSize, or the setting when no item exists. The result is also written to the
        /// current control.
        /// </summary>
        internal void AdjustFormSize(bool forceSize)
        {
            if (m_formSize.Width != 0 && m_formSize.Height != 0 && !forceSize)
                return;

            if (forceSize)
            {
                m_formSize = ApplyPredefined(m_predefSize, PredefinedSize.Large, ViewFlags.None);
            }
            else
            {
                if (m_configure)
                    m_formSize = Settings.DefaultChartSize;
                else
                    m_formSize = (m_currBaseInfo != null)
                        ? m_currBaseInfo.DefaultSize
                        : Settings.DefaultChartSize;
            }

            if (m_currBaseInfo != null && m_currBaseInfo.m_control != null)
            {
                m_currBaseInfo.m_control.Size = m_formSize;
            }
        }

        /// <summary>
        /// Order matters: the form is stored and sized before ApplyInfo so that it applies a
        /// settled size, and commands are added afterwards. m_currBaseInfo and m_items must already
        /// exist. The multi-item layout is created only when there are at least two items.
        /// </summary>
        internal void AssignForm(ChartForm chartForm, bool settings, bool forceMultiUI, bool forceSize)
        {
            m_form = chartForm;
            AdjustFormSize(forceSize);
            chartForm.ApplyInfo(m_currBaseInfo, settings);
            m_currBaseInfo.AddCommands(true);
            if (m_items.Count > 1)
                InitMultiUI(forceMultiUI);
        }

        internal ChartForm Form { get { return m_form; } }

        /// <summary>
        /// The setter marks GadgetMode dirty; SerializeCore writes the field directly and leaves
        /// the flag untouched.
        /// </summary>
        internal GadgetMode GadgetMode
        {
            get
            {
                return m_gadgetMode;
            }
            set
            {
                m_gadgetMode = value;
                m_dirty |= DirtyFlags.GadgetMode;
            }
        }

        internal IGadgetPresenter ChartHolder { get { return m_chartHolder; } set { m_chartHolder = value; } }
        public ISerializer DataHandler { get { return m_dataHandler; } set { m_dataHandler = value; } }
        internal bool UseData { get { return m_useData; } set { m_useData = value; } }
        internal bool Personalizable { get { return m_personalizable; } set { m_personalizable = value; } }
        internal RunningMode RunningMode { get { return m_runningMode; } set { m_runningMode = value; } }
        /// <summary>
        /// Marks HideFromAltTab dirty so RestoreFromOld can copy it back from an older instance.
        /// </summary>
        internal bool HideFromAltTab
        {
            get { return m_hideFromAltTab; }
            set
            {
                m_hideFromAltTab = value;
                m_dirty |= DirtyFlags.HideFromAltTab;
            }
        }
        internal bool ThumbnailOnly { get { return m_thumbnail; } set { m_thumbnail = value; } }

        internal string GadgetGuid
        {
            get
            {
                return m_guid;
            }
            set
            {
                m_guid = value;
            }
        }

        /// <summary>
        /// Called by SerializeCore when saving with no GUID, so every saved file carries one. In
        /// DesktopInteractive mode PersonalizedName uses it as the settings name.
        /// </summary>
        internal void ResetGuid()
        {
            m_guid = Guid.NewGuid().ToString();
        }

        internal string SidebarPkgName
        {
            get { return m_sidebarPkgName; }
            set { m_sidebarPkgName = value; }
        }

        internal string SidebarPkgFile
        {
            get { return m_sidebarPkgFile; }
            set { m_sidebarPkgFile = value; }
        }

        internal string SidebarPkgDescription
        {
            get { return m_sidebarPkgDescription; }
            set { m_sidebarPkgDescription = value; }
        }
        
        /// <summary>
        /// An empty or missing version reads as "1.0", while the raw field, possibly null, is what
        /// SerializeCore persists.
        /// </summary>
        internal string SidebarPkgVersion
        {
            get { return string.IsNullOrEmpty(m_sidebarPkgVersion) ? "1.0" : m_sidebarPkgVersion; }
            set { m_sidebarPkgVersion = value; }
        }

        internal string SidebarPkgImage
        {
            get { return m_sidebarPkgImage; }
            set { m_sidebarPkgImage = value; }
        }

        /// <summary>
        /// Returns the pending secure text if one is set, otherwise the current one.
        /// </summary>
        internal ISecureText NextSecureText
        {
            get { return (m_nextSecureText == null) ? m_secureText : m_nextSecureText; }
        }

        internal ISecureText SecureText
        {
            get { return m_secureText; }
            set { m_secureText = value; }
        }

        /// <summary>
        /// The setter passes both the new and the previous size to the chart holder, which must be
        /// set before this property is written.
        /// </summary>
        internal PredefinedSize PredefinedSize
        {
            get { return m_predefSize; }
            set
            {
                PredefinedSize oldSize = m_predefSize;
                m_predefSize = value;
                m_chartHolder.Resize(value, oldSize, true);
            }
        }

        /// <summary>
        /// Fills in a size whose width or height is zero. Both zero takes the item's default size.
        /// Otherwise the known side is scaled by the aspect ratio, e.g. width 400 with ratio 2.0
        /// gives height 200, and a zero ratio falls back to Settings.DefaultChartSize. The dirty
        /// mask is saved first and restored at the end, so the Location setter below does not count
        /// these derived values as user changes.
        /// </summary>
        internal void ProcessAfterTemplate(IWin32Window foreground, BaseInfo baseInfo)
        {
            DirtyFlags flags = m_dirty;
            Size size = m_size;
            if (size.Width == 0 || size.Height == 0)
            {
                Rectangle bounds = new Rectangle(new Point(0, 0), Settings.DefaultChartSize);
                if (size.Width == 0 && size.Height == 0)
                {
                    size = baseInfo.DefaultSize;
                }
                else
                {
                    double aspectRatio = baseInfo.m_aspectRatio;
                    if (size.Width != 0)
                    {
                        if (aspectRatio != 0)
                            size.Height = (int)(size.Width / aspectRatio);
                        else
                            size.Height = bounds.Height;
                    }
                    else
                    {
                        if (aspectRatio != 0)
                            size.Width = (int)(size.Height * aspectRatio);
                        else
                            size.Width = bounds.Width;
                    }
                }

                FormSize = size;
            }

            // A forced location from ObjectSize wins only when no location was set, so an explicit
            // Location is never overridden.
            if (m_location.X == -1 && m_forceLocation.X != -1)
                Location = m_forceLocation;

            m_dirty = flags;
        }

        internal void RefreshChart()
        {
            if (m_chartHolder != null)
                m_chartHolder.Reset();
        }

        internal void ApplyFloating()
        {
            if (m_chartHolder != null)
            {
                m_chartHolder.ApplyInfo(null, true);
            }
        }

        /// <summary>
        /// The holder is enabled only when no LoadMulti is in progress. The skip counter is checked
        /// after that, so the holder state is updated even on a skipped call.
        /// </summary>
        internal void ApplySettings()
        {
            if (m_chartHolder != null)
                m_chartHolder.SetEnabledState(m_ignoreSize == 0);

            if (m_ignoreApply > 0)
            {
                m_ignoreApply--;
                return;
            }

            m_currBaseInfo.ApplySettings();
            m_currBaseInfo.AttachEvents(true, true);
        }

        /// <summary>
        /// Undoes ApplySettings: the current item drops its settings and detaches its events, then
        /// the holder is reinitialised. Both steps tolerate missing objects.
        /// </summary>
        internal void RemoveSettings()
        {
            if (m_currBaseInfo != null)
            {
                m_currBaseInfo.RemoveSettings();
                m_currBaseInfo.AttachEvents(true, false);
            }

            if (m_chartHolder != null)
                m_chartHolder.Initialize();
        }

        /// <summary>
        /// Hands every item back through CleanupFiles before detaching. The current item's sidebar
        /// transparency is stored in m_oldTransparent, where the next LoadMulti finds it when no
        /// item is live.
        /// </summary>
        internal void Reset()
        {
            CleanupFiles();
            RemoveSettings();
            if (m_currBaseInfo != null)
            {
                m_oldTransparent = m_currBaseInfo.TransparentInSidebar;
                m_currBaseInfo.Close(true);
                m_currBaseInfo = null;
            }
        }

        internal void Close()
        {
            if (m_chartHolder != null)
                m_chartHolder.Close();
        }

        /// <summary>
        /// Pressing at (5, 8) stores (-5, -8). Every later DoDrag passes the new mouse location
        /// together with this offset to the holder.
        /// </summary>
        internal void StartDrag(MouseEventArgs e)
        {
            m_moveStartingPoint = new Point(-e.X, -e.Y);
            m_movingWindow = true;
        }

        /// <summary>
        /// Moves the window only when the holder implements IDragHandler. Returns true whenever a
        /// drag is active, even without a handler.
        /// </summary>
        internal bool DoDrag(MouseEventArgs e)
        {
            if (m_movingWindow)
            {
                IDragHandler handler = m_chartHolder as IDragHandler;
                if (handler != null)
                    handler.Drag(e.Location, m_moveStartingPoint);
            }

            return m_movingWindow;
        }

        /// <summary>
        /// Returns true only when a drag was actually in progress, letting the caller tell whether
        /// this release ended one.
        /// </summary>
        internal bool EndDrag(MouseEventArgs e)
        {
            if (!m_movingWindow)
                return false;
            m_movingWindow = false;
            return true;
        }

        /// <summary>
        /// One routine both saves and loads, so save and load always visit the keys in the same
        /// order. Secure-text handling is skipped when the flags include Settings. runTime stores
        /// FormSize, Modal and Configure and stops there. Without Hints, a load copies Size into
        /// FormSize. With Hints, FormSize is persisted and falls back to Size, then to the default,
        /// whenever either component is zero.
        /// </summary>
        internal void SerializeCore(bool saving, IPersistWrapper pers, bool runTime, SerializeFlags templateFlags)
        {
            if ((templateFlags & SerializeFlags.Settings) == 0)
            {
                string name = null;
                // Only a secure text other than ClearText writes its type name, so a null name on
                // load means ClearText.
                if (saving && m_secureText != null && !(m_secureText is ClearText))
                    name = m_secureText.GetType().FullName;
                pers.Serialize("SecureText", ref name);

                if (!saving)
                {
                    if (name != null)
                    {
                        // The stored name must resolve to a type that implements ISecureText and
                        // has a public parameterless constructor; otherwise loading throws before
                        // any further key is read.
                        Type type = Type.GetType(name);
                        if (type == null || !typeof(ISecureText).IsAssignableFrom(type))
                            throw new Exception("Unsupported SecureText type");
                        m_secureText = type.GetConstructor(Type.EmptyTypes).Invoke(null) as ISecureText;
                    }
                    else
                        m_secureText = new ClearText();

                    // Handing the new secure text to the reader means that values read later pass
                    // through it.
                    pers.SecureText = m_secureText;
                }

                // A secure text that is itself persistable stores its own state right after the
                // type name.
                IPersistableWrapper persist = m_secureText as IPersistableWrapper;
                if (persist != null)
                    persist.Serialize(saving, pers);
            }

            // A save never writes a null GUID; one is generated on first save.
            if (saving && m_guid == null)
                ResetGuid();

            pers.Serialize("Guid", ref m_guid);
            AppHelpers.SerializeSize(saving, pers, "Size", ref m_size);
            AppHelpers.SerializePoint(saving, pers, "Location", ref m_location);
            pers.Serialize("Group", ref m_group);
            pers.Serialize("Floating", ref m_floating, false);
            pers.Serialize("Glass", ref m_glass, false);
            pers.Serialize("TopMost", ref m_topmost, false);
            m_anchor = (Anchor)pers.Serialize("Anchor", m_anchor, Anchor.TopLeft);
            // A stored value of 0 ms, or one that reads as zero, is replaced by the 10-second
            // default, so a Play interval never comes from a zero interval.
            AppHelpers.SerializeTimeSpan(saving, pers, "SlideShowInterval", ref m_slideShowInterval, 10000 /* msec */);
            if (!saving && m_slideShowInterval == TimeSpan.Zero)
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

            // Runtime state also keeps the modal and configure switches, which template saves
            // leave out.
            if (runTime)
            {
                AppHelpers.SerializeSize(saving, pers, "FormSize", ref m_formSize);
                pers.Serialize("Modal", ref m_modal, false);
                pers.Serialize("Configure", ref m_configure, false);
                return;
            }

            if ((templateFlags & SerializeFlags.Hints) == 0)
            {
                if (!saving)
                    m_formSize = m_size;
                return;
            }

            // Example: FormSize reads as (0, 0) while Size is (300, 200), so the form uses (300,
            // 200). With both at zero it uses Settings.DefaultChartSize.
            AppHelpers.SerializeSize(saving, pers, "FormSize", ref m_formSize);
            if (m_formSize.Width != 0 && m_formSize.Height != 0)
                return;

            if (m_size.Width != 0 && m_size.Height != 0)
                m_formSize = m_size;
            else
                m_formSize = Settings.DefaultChartSize;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares m_items, m_currBaseInfo, the form, the
        /// holder and the timer with this instance.
        /// </summary>
        internal GlobalInfo Clone()
        {
            return (GlobalInfo) MemberwiseClone();
        }

        /// <summary>
        /// For each property whose dirty bit is set on this instance, the older instance's value is
        /// copied back. A Size bit restores both the window and form sizes, and the Target bit
        /// restores the group. Bits not tested here, such as Caption, Sidebar and SlideShow, keep
        /// this instance's values.
        /// </summary>
        internal void RestoreFromOld(GlobalInfo globalInfoOld)
        {
            if ((m_dirty & DirtyFlags.Size) != 0)
            {
                m_size = globalInfoOld.m_size;
                m_formSize = globalInfoOld.m_formSize;
            }

            if ((m_dirty & DirtyFlags.Location) != 0)
                 m_location = globalInfoOld.m_location;

            if ((m_dirty & DirtyFlags.Target) != 0)
                m_group = globalInfoOld.m_group;

            if ((m_dirty & DirtyFlags.Modal)!=0)
            {
                m_modal = globalInfoOld.m_modal;
            }

            if ((m_dirty & DirtyFlags.TopMost) != 0)
                m_topmost = globalInfoOld.m_topmost;

            if ((m_dirty & DirtyFlags.Floating) != 0)
                m_floating = globalInfoOld.m_floating;

            if ((m_dirty & DirtyFlags.Glass) != 0)
                m_glass = globalInfoOld.m_glass;

            if ((m_dirty & DirtyFlags.Anchor) != 0)
                m_anchor = globalInfoOld.m_anchor;

            if ((m_dirty & DirtyFlags.GadgetMode) != 0)
                m_gadgetMode = globalInfoOld.m_gadgetMode;

            if ((m_dirty & DirtyFlags.HideFromAltTab) != 0)
                m_hideFromAltTab = globalInfoOld.m_hideFromAltTab;

        }

        /// <summary>
        /// Passes each item to WriteTo with the data handler, as the code does before any item's
        /// payload is dropped or replaced, then empties the list. It also forgets the multi-item
        /// layout and points back at index 0. Does nothing when no list exists.
        /// </summary>
        internal void CleanupFiles()
        {
            if (m_items == null)
                return;

            foreach (DataItem setInfo in m_items)
                setInfo.WriteTo(m_dataHandler);
            m_items.Clear();
            m_multiUI = null;
            m_currentChart = 0;
        }

        internal List<DataItem> Items { get { return m_items; } }

        /// <summary>
        /// Setting this loads the item through LoadMulti, which ignores an index at or past the end
        /// of the list.
        /// </summary>
        internal int CurrentChart { get { return m_currentChart; } set { LoadMulti(value, 0); } }

        internal bool Configure { get { return m_configure; } set { m_configure = value; } }

        internal int NumCharts { get { return m_items == null ? 0 : m_items.Count; } }

        /// <summary>
        /// With several items, returns true if any item reports data. With one item or none, it
        /// asks the current item's data source, so m_currBaseInfo must be set on that path, and a
        /// missing source counts as no data.
        /// </summary>
        internal bool HasData
        {
            get
            {
                if (m_items != null && m_items.Count > 1)
                {
                    for (int i = 0; i < m_items.Count; i++)
                        if (m_items[i].HasData)
                            return true;
                    return false;
                }

                IDataSource dataSource = m_currBaseInfo.DataSource;
                if (dataSource == null)
                    return false;
                return dataSource.HasData;
            }
        }

        /// <summary>
        /// Copies the layout properties, then inserts the new control at the old one's z-order
        /// index before removing the old one, inside one SuspendLayout/ResumeLayout pair. Without a
        /// parent the new control is not added anywhere, but the old one is still disposed.
        /// </summary>
        internal static void ReplaceControl(Control oldControl, Control newControl)
        {
            newControl.Location = oldControl.Location;
            newControl.Size = oldControl.Size;
            newControl.Anchor = oldControl.Anchor;
            newControl.Dock = oldControl.Dock;
            Control parent = oldControl.Parent;
            if (parent != null)
            {
                Control.ControlCollection controlCollection = parent.Controls;
                parent.SuspendLayout();
                controlCollection.Add(newControl);
                controlCollection.SetChildIndex(newControl, controlCollection.IndexOf(oldControl));
                controlCollection.Remove(oldControl);
                parent.ResumeLayout();
            }
            oldControl.Dispose();
        }

        /// <summary>
        /// Stores the live item's state back into its DataItem. The call is skipped when no item is
        /// live, the index is -1 or there is no list. Outside configure mode it saves only when the
        /// item is Dirty. In configure mode it also saves when there is a data source or no cached
        /// template yet.
        /// </summary>
        internal void SaveCurrentIfDirty()
        {
            BaseInfo baseInfo = m_currBaseInfo;
            if (baseInfo == null)
                return;

            if (m_currentChart == -1)
                return;

            if (m_items == null)
                return;

            DataItem setInfo = m_items[m_currentChart];
            bool needsSave = false;
            if (m_configure)
            {
                if (baseInfo.DataSource != null)
                    needsSave = true;
                else
                    needsSave = setInfo.CachedData == null;
            }

            if (!baseInfo.Dirty && !needsSave)
                return;

            // The item's old payloads are handed back before being overwritten. In configure mode,
            // an item not already waiting for refresh also gets its Version increased.
            setInfo.WriteTo(m_dataHandler);
            if (m_configure && !setInfo.NeedsRefresh)
                baseInfo.Version++;

            // The template (data only, full size) is cached with the secure text it was written
            // under, so SavePGF can later re-import it.
            if (m_configure || setInfo.CachedData != null)
            {
                MemoryStream newStream = new MemoryStream();
                baseInfo.ExportTemplate(null, newStream, SerializeFlags.DataOnly | SerializeFlags.FullSize);
                setInfo.CachedData = m_dataHandler.LoadStream(newStream);
                setInfo.EncryptedBackup = baseInfo.SecureText;
            }

            // Full settings go through a fresh temp file into Tag, with the secure text stored as
            // EncryptedValue. Path.GetTempFileName creates a new file on every call.
            if (!m_configure || baseInfo.DataSource != null || setInfo.Tag != null)
            {
                string tempFileName = Path.GetTempFileName();
                baseInfo.Save(tempFileName, setInfo);
                baseInfo.SavePersonalized();
                setInfo.Tag = m_dataHandler.LoadText(tempFileName);
                setInfo.EncryptedValue = baseInfo.SecureText;
            }

            // Marks the item as needing a refresh and clears Dirty, so a second call does nothing
            // until the item changes again.
            setInfo.ApplyInfo(baseInfo, true);
            setInfo.NeedsRefresh = true;
            baseInfo.Dirty = false;
        }

        /// <summary>
        /// In normal mode, an item still waiting for data refreshes now; configure mode never
        /// fetches here.
        /// </summary>
        internal void LoadDataIfNeeded()
        {
            if (m_configure)
                return;

            if (m_currBaseInfo != null && m_currBaseInfo.IsWaitingForData)
                m_currBaseInfo.Refresh(-1, 0);
        }

        /// <summary>
        /// Switches the live item to pos and returns early when there is no list or pos is past the
        /// end. The outgoing item is restored to Large, saved if the index changes, and its state
        /// copied into its DataItem. The new item is then loaded, its control replaces the old one,
        /// settings are reapplied, the predefined size is reapplied and both the layout and the
        /// holder position it.
        /// </summary>
        internal void LoadMulti(int pos, ToolFlags flags)
        {
            // Captured so that it can be put back after the new item loads, unless the flags
            // include Secondary, in which case the value left by the load stays.
            PredefinedSize predefSize = m_predefSize;

            if (m_items == null)
                return;

            if (pos >= m_items.Count)
                return;

            if (m_chartHolder != null)
                m_chartHolder.IsDocked = false;

            bool movePersonalized = m_currentChart != pos;
            int oldPos = m_currentChart;
            bool transparent = false;
            ++m_ignoreSize;
            BaseInfo oldInfo = m_currBaseInfo;

            if (oldInfo == null)
            {
                transparent = m_oldTransparent;
            }
            else
            {
                // With a predefined size other than Large or 0, the outgoing item is first
                // converted back to Large, so the state saved below is the full-size one. The
                // incoming item is reduced to m_predefSize again near the end.
                if (m_predefSize != PredefinedSize.Large && m_predefSize != 0)
                    oldInfo.ApplyPredefined(PredefinedSize.Large, m_predefSize, ViewFlags.Gridlines | ViewFlags.Tooltip);

                transparent = oldInfo.TransparentInSidebar;

                // Saving happens only when the index changes. Reloading the same index keeps the
                // unsaved state in the live BaseInfo.
                if (movePersonalized)
                    SaveCurrentIfDirty();

                // Failures while copying the outgoing item are ignored. An index of -1 means
                // RemoveItem already deleted that entry, so nothing is copied.
                try
                {
                    if (oldPos != -1)
                        m_items[oldPos].LoadFromInfo(oldInfo);
                }
                catch
                {
                }
            }

            DataItem setInfoService = m_items[pos];

            // Settings are removed while m_currBaseInfo still points at the outgoing item, so its
            // events are the ones detached.
            RemoveSettings();
            m_currBaseInfo = setInfoService.Info;
            m_currentChart = pos;

            m_currBaseInfo.LoadMulti(setInfoService, pos, flags);

            try
            {
                // Copy failures are ignored so that the switch still completes; the last read time
                // and error move onto the BaseInfo.
                setInfoService.LoadFromInfo(m_currBaseInfo);
                m_currBaseInfo.LastReadData = setInfoService.LastRead;
                m_currBaseInfo.LastReadError = setInfoService.LastError;
            }
            catch
            {
            }

            if ((flags & ToolFlags.Secondary) == 0)
                m_predefSize = predefSize;

            setInfoService.ApplyInfo(m_currBaseInfo, false);

            // The swap happens only when the items use different BaseInfo objects: the new control
            // takes the old one's place and the old info is closed.
            if (oldInfo != m_currBaseInfo && oldInfo != null)
            {
                // move old control
                ReplaceControl(oldInfo.m_control, m_currBaseInfo.m_control);
                oldInfo.Close(false);
            }

            // m_ignoreSize is still raised here, so this call disables the holder; the next
            // ApplySettings after the switch enables it again.
            ApplySettings();

            // The counter is lowered only when a previous item existed; on a first load it stays
            // raised.
            if (oldInfo != null)
                --m_ignoreSize;

            if (!m_thumbnail && m_predefSize != PredefinedSize.Large && m_predefSize != 0)
                m_currBaseInfo.ApplyPredefined(m_predefSize, PredefinedSize.Large, ViewFlags.Gridlines | ViewFlags.Tooltip);

            // The item is placed as a gadget when either the outgoing item or the incoming one is
            // transparent in the sidebar; with no outgoing item, m_oldTransparent supplies the
            // first part.
            ItemKind kind = 0;
            if (transparent || m_currBaseInfo.TransparentInSidebar)
                kind |= ItemKind.Gadget;

            // Both the layout and the holder receive the new and previous indexes so that they can
            // update their positioning.
            if (m_multiUI != null)
                m_multiUI.Place(kind, m_currBaseInfo, pos, oldPos);

            if (m_chartHolder != null)
                m_chartHolder.PositionItem(kind, m_currBaseInfo, pos, oldPos);
        }

        /// <summary>
        /// Starts a WinForms timer that advances one item per tick. The interval is the slide-show
        /// interval truncated to whole milliseconds, so 10 s gives 10000.
        /// </summary>
        internal void Play()
        {
            m_timerMulti = new Timer();
            m_timerMulti.Interval = (int)m_slideShowInterval.TotalMilliseconds;
            m_timerMulti.Tick += new EventHandler(OnPlayTimer);
            m_timerMulti.Start();
        }

        /// <summary>
        /// Requires a running timer; PlayPause and IsPlaying rely on the field being null
        /// afterwards.
        /// </summary>
        internal void Pause()
        {
            m_timerMulti.Stop();
            m_timerMulti.Dispose();
            m_timerMulti = null;
        }

        internal void PlayPause()
        {
            if (m_timerMulti==null)
            {
                Play();
                return;
            }
            Pause();

        }

        internal bool IsPlaying { get { return m_timerMulti != null; } }
        internal bool IsMultiUI { get { return m_multiUI!=null; } }

        /// <summary>
        /// Moving by one wraps from the last item back to the first, so the show loops.
        /// </summary>
        private void OnPlayTimer(object sender, EventArgs e)
        {
            MoveCurrent(1);
        }

        /// <summary>
        /// No name is returned in configure mode or when personalization is off. DesktopInteractive
        /// keys settings by GUID, every other mode by group, which may itself be null.
        /// </summary>
        internal string PersonalizedName
        {
            get
            {
                if (m_configure)
                    return null;
                if (!m_personalizable)
                    return null;
                if (m_runningMode == RunningMode.DesktopInteractive)
                    return m_guid;
                return m_group;
            }
        }

        /// <summary>
        /// More than one item always makes a group. A single item counts as one only in Desktop
        /// mode with a non-empty group name.
        /// </summary>
        internal bool IsGroup
        {
            get
            {
                if (NumCharts > 1)
                    return true;
                if (m_runningMode != RunningMode.Desktop)
                    return false;
                if (!string.IsNullOrEmpty(m_group))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Reads window settings from the personalized template path, and only when that file
        /// already exists.
        /// </summary>
        internal void LoadPersonalized()
        {
            string name = PersonalizedName;
            if (name == null)
                return;

            string path = m_currBaseInfo.FixTemplatePath(name, SerializeFlags.Settings);
            if (!File.Exists(path))
                return;

            m_currBaseInfo.SerializeWindowSettings(false, path);
        }

        /// <summary>
        /// Neither configure mode nor a non-personalizable gadget saves anything. The first
        /// branch's condition is exactly IsGroup being false; there only the item's own settings
        /// are saved, when forced or Dirty. For a group the item saves when Dirty, and window
        /// settings are written only when forced, with the customizer disabled before the write and
        /// hidden after it.
        /// </summary>
        internal void SavePersonalized(bool forceDirty)
        {
            if (m_configure)
                return;

            if (!m_personalizable)
                return;

            if (NumCharts <= 1 && (m_runningMode != RunningMode.Desktop || string.IsNullOrEmpty(m_group)))
            {
                if (forceDirty || m_currBaseInfo.Dirty)
                    m_currBaseInfo.SavePersonalized();
                return;
            }

            if (m_currBaseInfo.Dirty)
                m_currBaseInfo.SavePersonalized();

            if (!forceDirty)
                return;

            string path = m_currBaseInfo.FixTemplatePath(PersonalizedName, SerializeFlags.Settings);

            if (m_currBaseInfo.m_customizer != null)
                m_currBaseInfo.m_customizer.SetEnabled(false);

            m_currBaseInfo.SerializeWindowSettings(true, path);

            if (m_currBaseInfo.m_customizer != null)
            {
                m_currBaseInfo.m_customizer.SetVisible(false);
            }
        }

        /// <summary>
        /// When forced, records the final bounds. For an anchor sharing a bit with TopRight, X is
        /// converted to the gap from the working area's right edge. Example: right 1920, X 1500,
        /// width 300 stores 120. BottomLeft treats Y the same way against the bottom edge. It then
        /// saves personalization and stops any slide show.
        /// </summary>
        internal void OnClose(bool forceDirty, Point location, Size size)
        {
            if (forceDirty)
            {
                m_size = size;
                m_location = location;
                Rectangle rect = Screen.PrimaryScreen.WorkingArea;
                if ((m_anchor & Anchor.TopRight) != 0)
                    m_location.X = rect.Right - (m_location.X + size.Width);
                if ((m_anchor & Anchor.BottomLeft) != 0)
                    m_location.Y = rect.Bottom - (m_location.Y + size.Height);
            }

            SavePersonalized(forceDirty);
            
            if (m_timerMulti != null)
            {
                m_timerMulti.Stop();
                m_timerMulti.Dispose();
                m_timerMulti = null;
            }
        }

        /// <summary>
        /// Wraps by one step: with 3 items, index 2 plus 1 gives 0, and index 0 minus 1 gives 2.
        /// Returns the index handed to LoadMulti, or the current index when there are fewer than
        /// two items.
        /// </summary>
        internal int MoveCurrent(int delta)
        {
            if (m_items == null)
                return m_currentChart;

            int count = m_items.Count;
            if (count <= 1)
                return m_currentChart;

            delta += m_currentChart;

            if (delta==count)
                delta = 0;
            else if (delta<0)
                delta = count - 1;

            LoadMulti(delta, 0);
            return delta;
        }

        /// <summary>
        /// An empty name is replaced by Resources.ItemNo formatted with the item count plus delta;
        /// e.g. 2 items with delta 1 give 3, and a missing list gives 1.
        /// </summary>
        internal string FixModelessName(string modelessName, int delta)
        {
            if (string.IsNullOrEmpty(modelessName))
            {
                int count;
                if (m_items!=null)
                    count = m_items.Count + delta;
                else
                    count = 1;
                modelessName = string.Format(Resources.ItemNo, count);
            }
            return modelessName;
        }

        /// <summary>
        /// Unless forced, no layout is built in configure mode or when one already exists. The
        /// chart holder must be set, since it supplies the layout.
        /// </summary>
        internal void InitMultiUI(bool force)
        {
            if (!force)
            {
                if (m_configure)
                    return;
                if (m_multiUI != null)
                    return;
            }

            MultiUI = m_chartHolder.GetLayout();
        }

        /// <summary>
        /// The old layout gets Apply before it is replaced. The holder's client area is then
        /// narrowed by the new layout's ApplyBounds, and what is left is passed to PlaceControl.
        /// </summary>
        internal IPanelLayout MultiUI
        {
            get
            {
                return m_multiUI;
            }
            set
            {
                if (m_multiUI != null)
                    m_multiUI.Apply();
                m_multiUI = value;
                Rectangle bounds = new Rectangle(new Point(0, 0), m_chartHolder.ClientSize);
                if (m_multiUI != null)
                    m_multiUI.ApplyBounds(ref bounds);
                m_chartHolder.PlaceControl(null, bounds);
            }
        }

        /// <summary>
        /// Chooses the target slot, builds the item from the spec, then stores it and returns its
        /// index. Reset replaces slot 0. An unnamed spec is not Included: with Add it is appended
        /// under a generated name, otherwise it replaces the first non-included item, or is
        /// appended under a generated name if there is none. A named spec replaces the item with
        /// the same name, or is appended.
        /// </summary>
        internal int AddFile(PresenterSpec presenterAction, DataItem multiInfo)
        {
            bool included = true;
            bool positioned = false;
            bool replace = false;
            int pos = 0;

            if ((presenterAction.Actions & PresenterActions.Reset) != 0)
            {
                positioned = true;
                replace = true;
            }
            else
            {
                // The live item is saved first so its pending changes are not lost when the list
                // changes.
                SaveCurrentIfDirty();

                if (string.IsNullOrEmpty(presenterAction.Name))
                {
                    included = false;
                    positioned = true;

                    if ((presenterAction.Actions & PresenterActions.Add) != 0)
                    {
                        presenterAction.Name = FixModelessName(presenterAction.Name, 1);
                    }
                    else
                    {
                        foreach (DataItem s in m_items)
                        {
                            if (!s.Included)
                            {
                                replace = true;
                                break;
                            }
                            pos++;
                        }

                        if (!replace)
                            presenterAction.Name = FixModelessName(presenterAction.Name, 1);
                    }
                }
            }

            // The new item keeps its settings text in Tag and, when an export stream is given, its
            // template in CachedData, together with the secure text they were written with.
            BaseInfo baseControl = BaseInfo.BuildSpecific(this, presenterAction.Identifier, null);
            multiInfo = baseControl.BuildMulti(presenterAction.Name);
            multiInfo.Tag = m_dataHandler.LoadText(presenterAction.Source);
            if (presenterAction.ExportStream != null)
                multiInfo.CachedData = m_dataHandler.LoadStream(presenterAction.ExportStream);

            multiInfo.EncryptedValue = baseControl.SecureText;
            multiInfo.Included = included;
            multiInfo.ApplyInfo(baseControl, false);

            if (!positioned)
            {
                foreach (DataItem s in m_items)
                {
                    if (s.Name == presenterAction.Name)
                    {
                        replace = true;
                        break;
                    }
                    pos++;
                }
            }

            // A replaced item's payloads are handed back before the slot is overwritten. Appending
            // a second item creates the multi-item layout.
            if (replace)
            {
                m_items[pos].WriteTo(m_dataHandler);
                m_items[pos] = multiInfo;
            }
            else
            {
                m_items.Add(multiInfo);
                if (m_items.Count == 2)
                    InitMultiUI(false);
                pos = m_items.Count - 1;
            }

            if (m_chartHolder != null)
                m_chartHolder.Resize(m_chartHolder.Size);

            if (m_multiUI != null)
                m_multiUI.SetSize(m_chartHolder.Size);

            return pos;
        }

        /// <summary>
        /// Ignored when there are fewer than two items or the index is out of range. Removing an
        /// item before the current one shifts the index down by one. Removing the current one sets
        /// -1 so LoadMulti neither saves nor copies it, then loads the item that slid into its
        /// place, or the previous one when the last was removed (3 items, remove 2, load 1).
        /// </summary>
        internal void RemoveItem(int i)
        {
            int size = m_items == null ? 1 : m_items.Count;
            if (size == 1)
                return;

            if (i < 0)
                return;

            if (i >= size)
                return;

            m_items.RemoveAt(i);
            if (i != m_currentChart)
            {
                if (i < m_currentChart)
                    m_currentChart--;
                return;
            }

            m_currentChart = -1;
            if (i + 1 >= size)
            {
                LoadMulti(i - 1, 0);
                return;
            }
            LoadMulti(i, 0);
        }

        /// <summary>
        /// A thumbnail always returns Size.Empty, and Legend is always added to the actions. With
        /// several items the size is the maximum of their preferred sizes, e.g. (200, 100) and
        /// (150, 120) give (200, 120); for size 0 without a border that becomes (200, 148). A
        /// single item reports its own size, and Custom always returns m_formSize.
        /// </summary>
        internal Size ApplyPredefined(PredefinedSize newSize, PredefinedSize oldSize, ViewFlags actions)
        {
            Size size = Size.Empty;
            if (m_thumbnail)
                return size;

            actions |= ViewFlags.Legend;

            bool border = (actions & ViewFlags.Border) != 0;
            if (m_items != null && m_items.Count > 1)
            {
                foreach (DataItem s in m_items)
                {
                    Size bounds = s.GetPreferredSize(newSize);
                    size.Width = Math.Max(bounds.Width, size.Width);
                    size.Height = Math.Max(bounds.Height, size.Height);
                }

                m_currBaseInfo.ApplyPredefined(newSize, oldSize, actions);

                if (newSize == 0 && !border)
                {
                    size.Height += 28;
                    size.Width = Math.Max(size.Width, 72);
                }
            }
            else
            {
                size = m_currBaseInfo.ApplyPredefined(newSize, oldSize, actions);
            }

            if (newSize == PredefinedSize.Custom)
                size = m_formSize;

            return size;
        }

        /// <summary>
        /// Unless forced, an existing list is kept. m_currBaseInfo must be set, since it builds the
        /// only entry.
        /// </summary>
        internal void InitMultiItems(bool force, string modelessName)
        {
            // init for single chart project
            if (!force)
            {
                if (m_items != null)
                    return;
            }

            m_items = new List<DataItem>();
            m_items.Add(m_currBaseInfo.BuildMulti(modelessName));
            m_currentChart = 0;
        }

        /// <summary>
        /// Binary layout, read back in the same order by LoadData: header fields, item count,
        /// caption and state for each item, the OR of their transparency, current index, then
        /// persistentName. The live item is saved first so its newest state is included.
        /// </summary>
        internal void SaveData(string filePath, string persistentName)
        {
            BinaryPersistWriter persist = new BinaryPersistWriter(filePath);

            // save current form settings
            SerializeCore(true, persist, false, SerializeFlags.Hints);

            // save current item as template
            SaveCurrentIfDirty();

            bool transparent = false;
            int count = m_items.Count;
            persist.Serialize(null, ref count, 0);

            // save actual data of 'm_items' gadget collection
            foreach (DataItem setInfo in m_items)
            {
                string name = setInfo.Caption;
                persist.Serialize(null, ref name);
                setInfo.SerializeState(true, persist, m_dataHandler);
                transparent |= setInfo.IsTransparent;
            }
            persist.Serialize(null, ref transparent, false);
            persist.Serialize(null, ref m_currentChart, 0);
            persist.Serialize(null, ref persistentName);

            persist.Close();
        }

        /// <summary>
        /// Reads the SaveData layout, building each item's BaseInfo from its stored caption and
        /// passing the previous one along. The reader is closed even when reading fails. Afterwards
        /// the saved index is loaded and the saved name returned; an empty file loads nothing,
        /// because LoadMulti ignores an index past the end.
        /// </summary>
        internal string LoadData(string filePath, Stream stream)
        {
            BinaryPersistReader persist;
            if (filePath != null)
                persist = new BinaryPersistReader(filePath);
            else
                persist = new BinaryPersistReader(stream);

            int newPos = 0;
            string newName = null;
            try
            {
            SerializeCore(false, persist, false, SerializeFlags.Hints);

            int numCharts = 0;
            persist.Serialize(null, ref numCharts, 0);

            BaseInfo baseControl = null;
            m_items = new List<DataItem>();

            for (int i = 0; i < numCharts; i++)
            {
                string name = null;
                persist.Serialize(null, ref name);

                baseControl = BaseInfo.BuildSpecific(this, name, baseControl);
                DataItem setInfo = baseControl.BuildMulti(null);
                setInfo.SerializeState(false, persist, m_dataHandler);

                m_items.Add(setInfo);
            }
            // keep this sequence:
            persist.Serialize(null, ref m_oldTransparent, false);
            persist.Serialize(null, ref newPos, 0);
            persist.Serialize(null, ref newName);
            }
            finally
            {
                persist.Close();
            }

            LoadMulti(newPos, 0);
            return newName;
        }

       /// <summary>
       /// Writes the PGF as indented UTF-8 to the file and closes the writer.
       /// </summary>
       internal void SavePGF(string filePath)
       {
           XmlTextWriter xmlWriter = new XmlTextWriter(filePath, Encoding.UTF8);
           xmlWriter.Formatting = Formatting.Indented;
           SavePGF(xmlWriter);
           xmlWriter.Close();
       }

       /// <summary>
       /// Flushing before reading the StringWriter ensures that all buffered XML ends up in the
       /// returned string.
       /// </summary>
       internal string SavePGF()
       {
           StringWriter stringWriter = new StringWriter();
           XmlWriter xmlWriter = new XmlTextWriter(stringWriter);
           SavePGF(xmlWriter);
           xmlWriter.Flush();
           return stringWriter.ToString();
       }

       /// <summary>
       /// Writes a root element holding the header from SerializeCore, an Items element with one
       /// template per item, and a Hints element. m_group and m_predefSize are captured here and
       /// set back once the items are written.
       /// </summary>
       internal void SavePGF(XmlWriter xmlWriter)
        {
            // A pending secure text replaces the current one only at save time, so NextSecureText
            // returns the pending value until a save commits it. The current item writes its
            // template below with it too, as each item's template names the secure text it holds.
            if (m_nextSecureText != null)
            {
                m_secureText = m_nextSecureText;
                m_nextSecureText = null;
                m_currBaseInfo.SecureText = m_secureText;
            }

            string saveGroup = m_group;

            // The header is built in a scratch document so that SerializeCore can use the XML
            // writer wrapper; only its child content is then copied under the root element.
            XmlDocument headerDoc = new XmlDocument();
            headerDoc.AppendChild(headerDoc.CreateElement("ValnoVo.File"));
            IPersistWrapper persist = new XmlPersistWriter(headerDoc, headerDoc.DocumentElement);
            persist.SecureText = m_secureText;
            SerializeCore(true, persist, false, 0);

            // The live item's cached template is refreshed when it is Dirty or has no Tag, so the
            // loop below writes current data for it.
            DataItem current = m_items[m_currentChart];
            if (m_currBaseInfo.Dirty || current.Tag == null)
            {
                current.WriteTo(m_dataHandler);
                MemoryStream newStream = new MemoryStream();
                m_currBaseInfo.ExportTemplate(null, newStream, SerializeFlags.DataOnly | SerializeFlags.FullSize);
                current.CachedData = m_dataHandler.LoadStream(newStream);
                current.ApplyInfo(m_currBaseInfo, true);
                m_currBaseInfo.Dirty = false;
            }

            xmlWriter.WriteStartElement(headerDoc.DocumentElement.LocalName);
            headerDoc.DocumentElement.WriteContentTo(xmlWriter);
            xmlWriter.WriteStartElement("Items");

            bool transparent = false;
            PredefinedSize predefSize = m_predefSize;

            int savePos = 0;
            // Items with no cached template, or all items when m_allDirty is set, are rebuilt. The
            // live BaseInfo serves the current index, and a temporary one, closed afterwards,
            // serves the others. State comes from Tag under EncryptedValue when present, otherwise
            // from the cached template under EncryptedBackup, with null meaning ClearText.
            foreach (DataItem i in m_items)
            {
                Stream templateStream = m_dataHandler.ReadStream(i.CachedData);
                if (templateStream == null || m_allDirty)
                {
                    BaseInfo baseInfo;
                    if (savePos == m_currentChart)
                    {
                        baseInfo = m_currBaseInfo;
                    }
                    else
                    {
                        baseInfo = BaseInfo.BuildSpecific(this, i.Caption, null);
                        baseInfo.CreateControl();
                    }

                    Stream streamSettings = m_dataHandler.ReadStream(i.Tag);
                    ISecureText savedInfoSecureText = baseInfo.SecureText;
                    ISecureText savedSecureText = m_secureText;
                    if (streamSettings != null)
                    {
                        m_secureText = i.EncryptedValue;
                        if (m_secureText == null)
                            m_secureText = new ClearText();
                        baseInfo.SecureText = m_secureText;
                        baseInfo.Serialize(false, streamSettings, i, 0);
                        streamSettings.Close();
                    }
                    else
                    {
                        m_secureText = i.EncryptedBackup;
                        if (m_secureText == null)
                            m_secureText = new ClearText();
                        baseInfo.SecureText = m_secureText;
                        Stream oldTemplate = m_dataHandler.ReadStream(i.CachedData);
                        baseInfo.ImportTemplate(oldTemplate,
                                                SerializeFlags.DataOnly | SerializeFlags.FullSize, null);
                        oldTemplate.Close();
                    }

                    // restore to correct secure values
                    baseInfo.SecureText = savedInfoSecureText;
                    m_secureText = savedSecureText;

                    templateStream = new MemoryStream();
                    baseInfo.SecureText = m_secureText;
                    baseInfo.ExportTemplate(null, templateStream, SerializeFlags.DataOnly | SerializeFlags.FullSize);
                    i.CachedData = m_dataHandler.LoadStream(templateStream);
                    i.EncryptedBackup = m_secureText;

                    if (savePos != m_currentChart)
                        baseInfo.Close(true);
                }

                // Each template is written as a child of Items. Included items get a Name
                // attribute and items with data get HasData="true"; FinishLoadPGF reads both back.
                XmlDocument xmlDoc = new XmlDocument();
                templateStream.Position = 0;
                xmlDoc.Load(templateStream);
                XmlElement element = xmlDoc.DocumentElement;
                XmlAttribute attr;
                if (i.Included)
                {
                    attr = xmlDoc.CreateAttribute("Name");
                    attr.Value = i.Name;
                    element.Attributes.Append(attr);
                }
                if (i.HasData)
                {
                    attr = xmlDoc.CreateAttribute("HasData");
                    attr.Value = "true";
                    element.Attributes.Append(attr);                        
                }

                transparent |= i.IsTransparent;
                element.WriteTo(xmlWriter);
                savePos++;
            }
            m_predefSize = predefSize;

            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("Hints");
            // True when any item is transparent; FinishLoadPGF reads it into m_oldTransparent.
            xmlWriter.WriteAttributeString("Transparent", transparent.ToString());
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
            m_group = saveGroup;
            m_allDirty = false;
        }

        /// <summary>
        /// Requires an Items element, otherwise it throws. Each child's tag name picks the BaseInfo
        /// type, and the previous one is passed along. The child element itself, serialized as
        /// UTF-8, becomes the item's cached template, backed up under the file's secure text.
        /// m_secureText must already be recreated by PreloadPGF, since PrepareForLoading nulls it.
        /// </summary>
        private void FinishLoadPGF(XmlDocument xmlDoc)
        {
            XmlElement root = xmlDoc.DocumentElement;
            XmlElement items = root["Items"];
            if (items == null)
                throw new Exception("File is not a valid PGF");

            BaseInfo setWindow = null;
            m_items = new List<DataItem>();
            foreach (XmlNode element in items.ChildNodes)
            {
                string type = BaseInfo.GetTypeFromTagName(element.Name);
                string name = null;
                XmlAttribute nameAttr = element.Attributes["Name"];
                if (nameAttr != null)
                    name = nameAttr.Value;
                setWindow = BaseInfo.BuildSpecific(this, type, setWindow);
                DataItem s = setWindow.BuildMulti(name);

                setWindow.SecureText = m_secureText;
                MemoryStream stringStream = new MemoryStream();
                XmlTextWriter xmlWriter = new XmlTextWriter(stringStream, Encoding.UTF8);
                element.WriteTo(xmlWriter);
                xmlWriter.Flush();
                stringStream.Position = 0;
                s.CachedData = m_dataHandler.LoadStream(stringStream);
                s.EncryptedBackup = setWindow.SecureText;
                // A HasData value that does not parse is ignored and the item keeps its default.
                XmlAttribute hasDataAttr = element.Attributes["HasData"];
                if (hasDataAttr != null)
                {
                    bool hasData;
                    if (bool.TryParse(hasDataAttr.Value, out hasData))
                        s.HasData = hasData;
                }

                m_items.Add(s);
            }

            XmlElement hints = root["Hints"];
            if (hints != null)
            {
                XmlAttribute attr = hints.Attributes["Transparent"];
                if (attr != null)
                    bool.TryParse(attr.Value, out m_oldTransparent);
            }

            // Secondary keeps whatever predefined size the load set instead of restoring the
            // earlier value. Secure-text errors are reported once, after the first item is live.
            LoadMulti(0, ToolFlags.Primary | ToolFlags.Secondary);

            if (m_secureText.Errors)
            {
                MessageBox.Show(m_secureText.TextInfo.Error, ChartForm.DescribeChart(m_chartHolder as ChartForm));
            }
        }

        /// <summary>
        /// Detaches the live item and disposes the secure text. m_secureText stays null until
        /// SerializeCore reads a header, so a header must be read before anything uses it.
        /// </summary>
        internal void PrepareForLoading()
        {
            RemoveSettings();
            if (m_secureText != null)
            {
                m_secureText.Dispose();
                m_secureText = null;
            }
        }

        /// <summary>
        /// XmlResolver is null, so external resources referenced by the document are not resolved.
        /// Only the header fields are read here; the items wait for FinishLoadPGF.
        /// </summary>
        private XmlDocument PreloadPGF(string fileName, Stream stream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            if (fileName == null)
                xmlDoc.Load(stream);
            else
                xmlDoc.Load(fileName);

            IPersistWrapper structuredSerializer;
            structuredSerializer = new XmlPersistReader(xmlDoc, xmlDoc.DocumentElement, true);
            SerializeCore(false, structuredSerializer, false, 0);
            return xmlDoc;
        }


        /// <summary>
        /// Completes a delayed PGF load, then sizes the live control to the form size read from the
        /// header.
        /// </summary>
        internal void FinishLoading()
        {
            if (m_xmlDocument != null)
            {
                FinishLoadPGF((XmlDocument)m_xmlDocument);
                m_xmlDocument = null;

                if (m_currBaseInfo != null)
                {
                    if (m_currBaseInfo.m_control != null)
                    {
                        m_currBaseInfo.m_control.Size = m_formSize;
                    }
                }
            }
        }

        [Category("Window"), DefaultValue(false)]
        public bool Glass { get { return m_glass; } set { m_glass = value; m_dirty |= DirtyFlags.Glass; } }

        /// <summary>
        /// m_currBaseInfo is cleared, so the following LoadMulti has no outgoing item to save or
        /// replace and takes transparency from the file's hints. On failure it rethrows when asked,
        /// otherwise it returns null.
        /// </summary>
        internal XmlDocument LoadPGF(string fileName, Stream stream, bool throwExceptions)
        {
            PrepareForLoading();
            m_currBaseInfo = null;

            try
            {
                XmlDocument xmlDoc = PreloadPGF(fileName, stream);
                FinishLoadPGF(xmlDoc);
                return xmlDoc;
            }
            catch
            {
                if (throwExceptions)
                    throw;
            }
            return null;
        }

        /// <summary>
        /// Loading is delayed when the spec asks for it or a sidebar name was read, but never in
        /// configure mode. A delayed document waits in m_xmlDocument until FinishLoading.
        /// </summary>
        internal void LoadPGF(PresenterSpec presenterAction)
        {
            PrepareForLoading();
            
            bool configure = (presenterAction.Actions & PresenterActions.Config) != 0;
           
            XmlDocument xmlDoc = PreloadPGF(presenterAction.Source, presenterAction.DataStream);
            bool delayLoad = (presenterAction.Actions & PresenterActions.DelayLoad) != 0;
            if (!configure)
            {
                if (!string.IsNullOrEmpty(m_sidebar))
                    delayLoad = true;
            }
            else
            {
                delayLoad = false;
            }
            if (!delayLoad)
                FinishLoadPGF(xmlDoc);
            else
                m_xmlDocument = xmlDoc;
        }

        /// <summary>
        /// Builds a default chart item and a one-entry item list around it.
        /// </summary>
        internal void Init()
        {
            BaseInfo baseControl = new ChartInfo(this, null);
            baseControl.CreateControl();
            baseControl.Init(false, "Chart");
            m_currBaseInfo = baseControl;
            InitMultiItems(true, null);
        }

        /// <summary>
        /// A dataSource that is not an IDataSource yields null. Window fields are reset directly,
        /// so no dirty bits are set.
        /// </summary>
        internal void Init(string gadgetType, object dataSource)
        {
            BaseInfo baseControl = BaseInfo.BuildSpecific(this, gadgetType, null);
            baseControl.CreateControl();
            baseControl.Init(false, gadgetType);
            baseControl.DataSource = dataSource as IDataSource;

            m_floating = false;
            m_topmost = false;
            m_gadgetMode = GadgetMode.Prompt;
            m_group = null;
            m_currBaseInfo = baseControl;
            InitMultiItems(true, null);
        }

        /* serialization */
        internal object[] ObjectSize
        {
            get { return AppHelpers.SizeToArray(m_size); }
            // Parsing may also set m_forceLocation. A non-empty size goes through the Size setter,
            // which marks it dirty and raises OnSizeChanged. An empty size instead takes the
            // predefined size parsed from the value, starting from Icon, written to the field so
            // the holder is not resized.
            set
            {
                PredefinedSize predefSize = PredefinedSize.Icon;
                Size newSize = AppHelpers.ParseSize(value, ref m_forceLocation, ref predefSize);
                if (!newSize.IsEmpty)
                {
                    Size = newSize;
                    return;
                }
                m_predefSize = predefSize;
            }
        }

        /// <summary>
        /// Puts the current item's own clipboard data and a PGF copy of the whole gadget into one
        /// data object. A failed PGF save is ignored so the item data is still copied. Passing true
        /// keeps the data on the clipboard after the application exits.
        /// </summary>
        internal void Copy()
        {
            IDataObject dataObject = new DataObject();
            m_currBaseInfo.CopyData(dataObject);
            try
            {
                CustomGroup group = new CustomGroup(SavePGF());
                dataObject.SetData(CustomGroup.DataFormat.Name, group);
            }
            catch
            {
            }

            Clipboard.SetDataObject(dataObject, true);
        }

        public event EventHandler OnSizeChanged;

        /// <summary>
        /// Setting the size also resets the form size, marks Size dirty and notifies OnSizeChanged
        /// subscribers.
        /// </summary>
        [Category("Window")]
        public Size Size
        {
            get { return m_size; }
            set
            {
                m_size = value;
                m_formSize = value;
                m_dirty |= DirtyFlags.Size;
                if (OnSizeChanged != null)
                    OnSizeChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Returns false only when both dimensions are zero, which is the not-given state.
        /// </summary>
        public bool ShouldSerializeSize()
        {
            return m_size.Width!=0 || m_size.Height!=0;
        }

        /// <summary>
        /// Unlike Size, this sets no dirty bit and raises no event, which lets ProcessAfterTemplate
        /// change it silently.
        /// </summary>
        internal Size FormSize
        {
            get { return m_formSize; }
            set { m_formSize = value; }
        }

        [Category("Window")]
        public Point Location
        {
            get { return m_location; }
            set
            {
                m_location = value;
                m_dirty |= DirtyFlags.Location;
            }
        }

        [Category("Window")]
        public string Caption
        {
            // Without a caption of its own the gadget shows its current item's (Out-Chart -Caption)
            get { return m_caption == null ? (m_currBaseInfo != null ? m_currBaseInfo.Caption : "ValnoVo") : m_caption; }
            set
            {
                m_caption = value;
                m_dirty |= DirtyFlags.Caption;
            }
        }

        /// <summary>
        /// Clears the caption, so the getter falls back to the current item's caption; no dirty bit
        /// is set.
        /// </summary>
        public void ResetCaption()
        {
            m_caption = null;
        }

        public bool ShouldSerializeCaption()
        {
            return (m_caption != null);
        }

        /// <summary>
        /// Returns false only for the unset location (-1, -1).
        /// </summary>
        public bool ShouldSerializeLocation()
        {
            if (m_location.X == -1)
            {
                if (m_location.Y == -1)
                    return false;
            }
            return true;
        }

        [Category("Window"), DefaultValue(false)]
        public bool Floating { get { return m_floating; } set { m_floating = value; m_dirty |= DirtyFlags.Floating; } }

        [Category("Window"), DefaultValue(Anchor.TopLeft)]
        public Anchor Anchor { get { return m_anchor; } set { m_anchor = value; m_dirty |= DirtyFlags.Anchor; } }

        /// <summary>
        /// Setting a group also switches Modal off, without setting the Modal dirty bit.
        /// </summary>
        [Category("Window"), DefaultValue(null)]
        public string Group
        {
            get { return m_group; }
            set
            {
                m_group = value;
                m_modal = false;
                m_dirty |= DirtyFlags.Target;
            }
        }

        /// <summary>
        /// Unlike the setter, this leaves Modal and the dirty bits unchanged.
        /// </summary>
        public void ResetGroup()
        {
            m_group = null;
        }

        [Category("Window"), DefaultValue(false)]
        public bool Modal { get { return m_modal; } set { m_modal = value; m_dirty |= DirtyFlags.Modal; } }

        [Category("Window"), DefaultValue(false)]
        public bool TopMost { get { return m_topmost; } set { m_topmost = value; m_dirty |= DirtyFlags.TopMost; } }

        [Category("Window"), DefaultValue(null)]
        public string Sidebar
        {
            get { return m_sidebar; }
            set { m_sidebar = value; m_dirty |= DirtyFlags.Sidebar; }
        }

        /// <summary>
        /// A running timer keeps its interval; the new value takes effect at the next Play.
        /// </summary>
        public TimeSpan SlideShowInterval
        {
            get { return m_slideShowInterval; }
            set { m_slideShowInterval = value; m_dirty |= DirtyFlags.SlideShow; }
        }

        internal int Width { get { return Size.Width; } }
        internal int Height { get { return Size.Height; } }

        /// <summary>
        /// Separate from Glass: it has no dirty bit and is not written by SerializeCore.
        /// </summary>
        internal bool IsGlass { get { return m_isGlass; } set { m_isGlass = value; } }
    }
}
