/*
 * Provides the shared base for gadget views, where BuildSpecific picks a chart, map or gauge
 * subclass and the subclasses supply painting, control creation and their own serialization
 * through the abstract members. Window settings (caption, name, refresh interval) and the data
 * field mappings live here. Data loading runs in a loop: Refresh fills one shared LoadState,
 * ThreadWorker fetches data on a background thread, and ProcessData applies the result on the UI
 * thread, either through Invoke or after Refresh blocks on the worker. ApplySettings starts a
 * timer that calls Refresh periodically, and RemoveSettings stops that timer and cancels the
 * worker. Templates and personalization files are XML documents whose root is "ValnoVo." plus a
 * type identifier. ExportTemplate and ImportTemplate run the subclass core serialization and then
 * SerializeTemplate's "Window" element, with PreSerialize before and PostSerialize after.
 */
namespace ValnoVo {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;

    using ValnoVo.Data;

    internal abstract partial class BaseInfo : IDataSourceHost {
        /// <summary>
        /// Null means no caption was set: the Caption getter then returns a default text and
        /// ShouldSerializeCaption returns false.
        /// </summary>
        private string m_caption;
        /// <summary>
        /// Backs the Name property; SerializeCore stores it under "Name" except for group settings,
        /// and PersonalizedName builds file names from it.
        /// </summary>
        private string m_modelessName;
        /// <summary>
        /// Zero disables the timer in ApplySettings; under TriState.Auto, ShouldKeepConnection also
        /// compares this value against one minute.
        /// </summary>
        private TimeSpan m_refreshInterval;
        private bool m_refreshEnabled;
        protected GlobalInfo m_globalInfo;
        /// <summary>
        /// Filled by CalculateUsedFields and handed to the data source through
        /// IDataSourceHost.UsedFields.
        /// </summary>
        internal string[] m_usedFields;
        /// <summary>
        /// GetValueObject reads only the first entry, and when it finds no entry it may store one
        /// itself. IDataSourceHost lets the data source replace the whole array.
        /// </summary>
        internal string[] m_valueFields;
        internal string[] m_fromFields;
        internal string[] m_xvalueFields;
        internal string m_labelField;
        internal string m_keyLabelField;
        internal string[] m_tipFields;
        internal string[] m_rowHeadingFields;
        internal string[] m_colHeadingFields;
        /// <summary>
        /// When true, ProcessData passes each result to AddData instead of ReadData.
        /// </summary>
        internal bool m_addData;
        /// <summary>
        /// After a runtime load that is not a template, PostSerialize starts a blocking read when
        /// this is set.
        /// </summary>
        internal bool m_refreshOnLoad;
        /// <summary>
        /// True until the first result reaches ReadData, which then also requests the Markers part.
        /// A runtime load clears it, so a restored gadget skips that part.
        /// </summary>
        private bool m_firstData;
        internal IDataSource m_dataSource;
        /// <summary>
        /// The same object as m_dataSource cast to IDataLabel, or null. It receives error labels
        /// and supplies the base folder for FixPath.
        /// </summary>
        internal IDataLabel m_dataInfo;
        internal double m_aspectRatio;
        internal string m_template;
        internal Control m_control;
        /// <summary>
        /// Each window setter ORs in one bit: Hidden for the caption, Locked for the name, Pinned
        /// for the refresh settings. A KeepModified load in SerializeTemplate restores the fields
        /// whose bits are set.
        /// </summary>
        private DisplayFlags m_dirtyFlags;
        internal IToolbarState m_customizer;
        private IWarningSink m_ambientHost;
        /// <summary>
        /// Set when the data source changes or RefreshOnLoad fires; the next ReadData then also
        /// requests Titles and Ticks, and the flag is cleared.
        /// </summary>
        protected bool m_newData;
        protected bool m_waitingForData;
        /// <summary>
        /// Auto defers to the refresh settings in ShouldKeepConnection. True and False force the
        /// answer.
        /// </summary>
        private TriState m_keepConnection;
        protected Size m_errorLastSize;
        protected PredefinedSize m_approxPredefined;
        protected int m_errorY;
        /// <summary>
        /// CheckTemplateVersion compares this against a personalization file's GadgetVersion and
        /// skips files with a lower number.
        /// </summary>
        private int m_version;
        protected ISecureText m_secureText;
        /// <summary>
        /// A WinForms timer, so OnTimer runs on the UI thread. ApplySettings creates it lazily and
        /// RemoveSettings disposes it.
        /// </summary>
        private System.Windows.Forms.Timer m_timer;
        /// <summary>
        /// Time of the last successful load. ApplySettings uses it to shorten the first tick so
        /// refreshes stay on schedule.
        /// </summary>
        protected DateTime m_lastReadData;
        private Exception m_lastError;
        /// <summary>
        /// True while the timer runs a shortened first interval; OnTimer restores the full interval
        /// on the first tick and clears this.
        /// </summary>
        private bool m_timerModified;
        /// <summary>
        /// Together with m_dataEvent and m_dataState, this is shared between Refresh,
        /// RemoveSettings and the worker thread. The worker keeps its own captured copies.
        /// </summary>
        private Thread m_dataThread;
        private ManualResetEvent m_dataEvent;
        private LoadState m_dataState;
        public abstract void ReadData(object data, NamedValueList properties, ChartParts flags);
        public abstract void AddData(object data);
        public abstract void Serialize(bool saving, Stream stream, DataItem multiInfo, LoadFlags flags);
        public abstract void PaintToGraphics(Graphics g, Rectangle r, bool transparent, bool error);
        public abstract bool SupportsTransparency(Color clr);
        public abstract void ResetTransparency();
        protected abstract void ExportTemplateCore(Stream stream, SerializeFlags templateFlags);
        protected abstract void ImportTemplateCore(Stream stream, SerializeFlags templateFlags);
        public abstract void AddCommands(bool main);
        public abstract void Init(bool reset, string gadgetType);
        public abstract void CreateControl();
        public abstract IToolbarState CreateCustomizer(bool thumbnail);
        public abstract bool TransparentInSidebar { get; }
        public abstract Cookie PrepareForPaintMask(Rectangle r, out Control control);
        public abstract void PaintForMask(Graphics g, Rectangle r, Control control, Color clrTransparent, bool error);
        public abstract Point ErrorLocation(bool multiUI, int requiredHeight);
        public abstract void ExportImage(bool bitmap, string target, Size size);
        public abstract bool ChangeMask { get; }
        public abstract bool Dirty { get; set; }
        public abstract string Identifier { get; }
        public abstract BaseInfo Clone();
        public abstract DataItem BuildMulti(string modelessName);
        public abstract ItemSettings Detect(Point pt, bool isHovering);
        public abstract object GetService(Type type);
        public abstract Size ApplyPredefined(PredefinedSize predefSize, PredefinedSize oldSize, ViewFlags action);
        public abstract Size GetPredefinedSize(PredefinedSize predefSize);

        public abstract void ShowErrorChanged();

        /// <summary>
        /// dataSource may be null, as BuildSpecific passes it; m_dataInfo is then null as well, and
        /// error labels are not shown.
        /// </summary>
        public BaseInfo(GlobalInfo globalInfo, IDataSource dataSource) {
            m_globalInfo = globalInfo;
            m_dataSource = dataSource;
            m_dataInfo = dataSource as IDataLabel;
            m_secureText = globalInfo.SecureText;
            m_firstData = true;
            m_aspectRatio = 0.0;
            m_customizer = null;
            m_xvalueFields = null;
        }

        internal IWarningSink AmbientHost {
            get {
                return m_ambientHost;
            }
            set {
                m_ambientHost = value;
            }
        }
        
        /// <summary>
        /// The control is created first, and only then is the map fetched or created for the
        /// instance's m_chart member.
        /// </summary>
        internal static void BuildSpecificMap(ChartInfo chartInfo) {
            chartInfo.CreateControl();
            ChartInfo.GetOrCreateMap(chartInfo.m_chart, true);
        }
        
        /// <summary>
        /// Null, empty, "Chart" and "Map" (any case) give a ChartInfo, and any other string gives a
        /// GaugeInfo. currInfo is returned when it can be reused, so callers compare the result
        /// with currInfo to see whether a new instance was built.
        /// </summary>
        internal static BaseInfo BuildSpecific(GlobalInfo globalInfo, string gadgetType, BaseInfo currInfo) {
            if (!string.IsNullOrEmpty(gadgetType)
                && string.Compare(gadgetType, "Chart", true) != 0
                && string.Compare(gadgetType, "Map", true) != 0) {
                // Only an instance whose exact type is GaugeInfo is reused; a derived type or a
                // chart gets a new gauge.
                if (currInfo == null || currInfo.GetType() != typeof(GaugeInfo)) {
                    return new GaugeInfo(globalInfo, null, gadgetType);
                }
                GaugeInfo gaugeInfo = (GaugeInfo)currInfo;
                GaugeType gaugeType = GaugeInfo.ParseGaugeType(gadgetType);
                // The gauge control is rebuilt only when the parsed gauge type differs, so
                // repeating the same type keeps the existing control.
                if (gaugeType != gaugeInfo.gaugeType) {
                    gaugeInfo.gaugeType = gaugeType;
                    gaugeInfo.CreateControl();
                }
                return currInfo;
            }
            ChartInfo chartInfo;
            // This reuse test uses ordinal, case-sensitive equality with Identifier, unlike the
            // case-insensitive Compare calls above. A ChartInfo whose Identifier differs in case
            // from gadgetType is therefore replaced.
            if (currInfo != null && currInfo.GetType() == typeof(ChartInfo) && currInfo.Identifier == gadgetType) {
                chartInfo = (ChartInfo)currInfo;
            } else {
                chartInfo = new ChartInfo(globalInfo, null);
            }
            // Map mode is set on reused and new instances alike, so switching between "Chart" and
            // "Map" can keep the same ChartInfo.
            chartInfo.SetMapEnabled(string.Compare(gadgetType, "Map", true) == 0);
            if (chartInfo.IsMapEnabled) {
                BuildSpecificMap(chartInfo);
            }
            return chartInfo;
        }

        public GlobalInfo GlobalInfo {
            get {
                return m_globalInfo;
            }
        }

        [Category("Window")]
        public string Caption {
            get {
                // A null caption reads as "ValnoVo" but is not serialized.
                if (m_caption == null) {
                    return "ValnoVo";
                }
                return m_caption;
            }
            set {
                // Marks the caption as changed in this session, so a KeepModified personalization
                // load puts this value back.
                m_caption = value;
                m_dirtyFlags |= DisplayFlags.Hidden;
            }
        }
        
        public bool ShouldSerializeCaption() {
            return !(m_caption == null);
        }

        [Category("Window")]
        [DefaultValue((string) null)]
        public string Name {
            get {
                return m_modelessName;
            }
            set {
                m_modelessName = value;
                // Marks the name as changed, so SerializeTemplate restores it after a KeepModified
                // load.
                m_dirtyFlags |= DisplayFlags.Locked;
            }
        }
        
        [Category("Window")]
        public TimeSpan RefreshInterval {
            get {
                return m_refreshInterval;
            }
            set {
                m_refreshInterval = value;
                // Interval and enabled state share the Pinned bit and are restored together.
                m_dirtyFlags |= DisplayFlags.Pinned;
            }
        }

        [Category("Window")]
        public bool RefreshEnabled {
            get {
                return m_refreshEnabled;
            }
            set {
                m_refreshEnabled= value;
                m_dirtyFlags |= DisplayFlags.Pinned;
            }
        }
        
        [Category("Appearance")]
        public virtual int Style {
            get {
                return 0;
            }
            set {
            }
        }

        /// <summary>
        /// Follows the ShouldSerialize naming pattern that component designers and property grids
        /// look for; a zero interval counts as default.
        /// </summary>
        public bool ShouldSerializeRefreshInterval() {
            return m_refreshInterval != System.TimeSpan.Zero;
        }
        
        public virtual IDataBinder BuildUI(IMenuBuilder host) {
            return null;
        }

        public virtual void DoCommand(ResultKind cmd) {
        }

        public virtual void FakeLastKnownData() {
        }
        
        internal int Version {
            get {
                return m_version;
            }
            set {
                m_version = value;
            }
        }
        
        /// <summary>
        /// Walks down from Larger and returns the largest predefined size whose width and height
        /// both fit inside size. If nothing above Icon fits, the result is Icon. This relies on the
        /// enum values being ordered with Icon lowest. Example: if Larger is bigger than size in
        /// either dimension but the next smaller one fits, that next one is returned.
        /// </summary>
        protected PredefinedSize FindApproximatePredefined(Size size) {
            PredefinedSize predefined = PredefinedSize.Larger;
            while (predefined > PredefinedSize.Icon) {
                Size predefinedSize = GetPredefinedSize(predefined);
                if (size.Width >= predefinedSize.Width && size.Height >= predefinedSize.Height) {
                    return predefined;
                }
                predefined = predefined - 1;
            }
            return PredefinedSize.Icon;
        }

        protected void CalcPredefined() {
            // Reads the presenter's client size, so ChartHolder must be set before this is called.
            m_errorLastSize = m_globalInfo.ChartHolder.ClientSize;
            m_approxPredefined = this.FindApproximatePredefined(m_errorLastSize);
        }

        /// <summary>
        /// Every attach must be paired with a detach. Removal works because a new delegate for the
        /// same instance method compares equal, but attaching twice adds the handler twice.
        /// </summary>
        public virtual void AttachEvents(bool main, bool attach) {
            if (attach) {
                m_control.KeyDown += new KeyEventHandler(this.OnKeyDown);
            } else {
                m_control.KeyDown -= new KeyEventHandler(this.OnKeyDown);
            }
        }

        public virtual void ChangeCursor(Cursor cursor) {
            m_control.Cursor = cursor;
        }

        /// <summary>
        /// F5 works without modifiers, and the other keys need Ctrl. The Execute flag shows the
        /// wait cursor, and the call does not block unless the host has no window handle.
        /// </summary>
        internal void OnKeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.F5) {
                this.Refresh(-1, AccessFlags.Execute);
                return;
            }
            if (!e.Control) {
                return;
            }
            if (e.KeyCode == Keys.Right) {
                m_globalInfo.MoveCurrent(1);
            } else if (e.KeyCode == Keys.Left) {
                m_globalInfo.MoveCurrent(-1);
            } else if (e.KeyCode >= Keys.D1 && e.KeyCode <= Keys.D9) {
                // Ctrl+1 through Ctrl+9 map to item indexes 0 through 8; for example Ctrl+3 gives
                // 3 minus 1, which is 2.
                m_globalInfo.LoadMulti((int) e.KeyCode - (int) Keys.D1, 0);
            } else if (e.KeyCode == Keys.Home) {
                m_globalInfo.LoadMulti(0, 0);
            } else if (e.KeyCode == Keys.End) {
                m_globalInfo.LoadMulti(m_globalInfo.Items.Count - 1, 0);
            } else if (e.KeyCode == Keys.W) {
                // Ctrl+W leaves the last remaining item in place.
                if (m_globalInfo.Items.Count > 1) {
                    m_globalInfo.RemoveItem(m_globalInfo.CurrentChart);
                }
            } else if (e.KeyCode == Keys.C) {
                m_globalInfo.Copy();
            } else if (e.KeyCode == Keys.A) {
                // Only Ctrl+Shift+A opens the dialog; Ctrl+A alone does nothing.
                if (e.Shift) {
                    AboutForm aboutForm = new AboutForm();
                    aboutForm.ShowDialog(m_control.Parent);
                }
            }
        }
        
        public virtual void OnModified(Control control) {
        }
        
        /// <summary>
        /// With a template name, the output goes to a private memory stream and SerializeTemplate
        /// then writes the final file at the resolved path, so the stream argument is ignored. With
        /// a null template, the result is written back into the caller's stream.
        /// </summary>
        public void ExportTemplate(string template, Stream stream, SerializeFlags templateFlags) {
            MemoryStream memoryStream = null;
            if (template != null) {
                // saving is true, so an unresolved name without an extension gets ".pgt" for the
                // new file.
                template = FixTemplatePath(template, templateFlags, m_dataInfo, true);
                memoryStream = new MemoryStream();
                stream = memoryStream;
            }
            // The state from PreSerialize is handed unchanged to PostSerialize, which lets
            // subclasses carry data between the two.
            object state = PreSerialize(true, true);
            ExportTemplateCore(stream, templateFlags);
            // SerializeTemplate rereads from position 0 what ExportTemplateCore wrote, so the core
            // output must be a complete XML document; if it does not parse, nothing more is
            // written.
            SerializeTemplate(true, stream, template, templateFlags);
            PostSerialize(true, state, true);
            if (memoryStream != null) {
                memoryStream.Dispose();
            }
        }
        
        public bool ImportTemplate(string template, SerializeFlags templateFlags) {
            return ImportTemplate(template, templateFlags, null);
        }
        
        /// <summary>
        /// Returns false only when the resolved file is missing. A template of another type is
        /// skipped, and a failed load is shown on the label unless Silent is set, but both still
        /// return true.
        /// </summary>
        public bool ImportTemplate(string template, SerializeFlags templateFlags, EventHandler preProcess) {
            string path = this.FixTemplatePath(template, templateFlags);
            if (!File.Exists(path)) {
                if ((templateFlags & SerializeFlags.Silent) == 0 && m_dataInfo != null) {
                    m_dataInfo.SetLabel(true, string.Format(Resources.TemplateNotFound, path));
                }
                return false;
            }
            FileStream fileStream = File.OpenRead(path);
            try {
                try {
                    // The root tag must name this instance's Identifier; GetTypeFromTemplate
                    // restores the stream position, so the import starts at the beginning.
                    if (GetTypeFromTemplate(fileStream) == Identifier) {
                        ImportTemplate(fileStream, templateFlags, preProcess);
                    }
                } catch (Exception exc) {
                    if ((templateFlags & SerializeFlags.Silent) == 0 && m_dataInfo != null) {
                        // For an InvalidOperationException with an inner exception, the inner
                        // exception's message is shown instead.
                        if (exc is InvalidOperationException && exc.InnerException != null) {
                            exc = exc.InnerException;
                        }
                        m_dataInfo.SetLabel(true, exc.Message);
                    }
                }
            } finally {
                if (fileStream != null) {
                    fileStream.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false only when Window/GadgetVersion exists and holds a number lower than
        /// m_version. A missing element counts as compatible. Example: m_version 3 with a stored 2
        /// gives false, and the import is skipped. A non-numeric value makes int.Parse throw.
        /// </summary>
        private bool CheckTemplateVersion(Stream stream) {
            XmlDocument document = new XmlDocument();
            // With no resolver, the document cannot pull in external DTDs or entities while
            // loading.
            document.XmlResolver = null;
            document.Load(stream);
            XmlElement window = document.DocumentElement["Window"];
            if (window == null) {
                return true;
            }
            XmlElement versionElement = window["GadgetVersion"];
            if (versionElement == null) {
                return true;
            }
            int version = int.Parse(versionElement.InnerText.Trim());
            if (version >= m_version) {
                return true;
            }
            return false;
        }
        
        public void ImportTemplate(Stream stream, SerializeFlags templateFlags, EventHandler preProcess) {
            if ((templateFlags & SerializeFlags.Personalization) != 0) {
                // The caller's position is saved because the version check reads the whole stream.
                // It is restored in finally, so the core import starts where the caller left it,
                // even after a parse error.
                long position = stream.Position;
                try {
                    if (!CheckTemplateVersion(stream)) {
                        return;
                    }
                } catch {
                } finally {
                    stream.Position = position;
                }
            }
            if (preProcess != null) {
                // preProcess runs before PreSerialize and before any content is read.
                preProcess(this, EventArgs.Empty);
            }
            object state = PreSerialize(false, true);
            ImportTemplateCore(stream, templateFlags);
            // The Window element is applied when globals are included or data is requested. A
            // group personalization load that has neither skips it.
            if ((templateFlags & SerializeFlags.ExcludeGlobal) == 0 || (templateFlags & SerializeFlags.IncludeData) != 0) {
                IDataSource dataSource = m_dataSource;
                SerializeTemplate(false, stream, null, templateFlags);
                // SerializeData nulls m_dataSource when the document names no data type, so the
                // previous source is put back instead of being lost.
                if (m_dataSource == null) {
                    m_dataSource = dataSource;
                }
            }
            PostSerialize(false, state, true);
        }
        
        /// <summary>
        /// Zero for either dimension falls back to the form size and then to the control size. The
        /// caller owns the returned bitmap.
        /// </summary>
        public Bitmap PaintToBitmap(int width, int height, bool error) {
            if (width == 0) {
                width = m_globalInfo.FormSize.Width;
                if (width == 0 && m_control != null) {
                    width = m_control.Width;
                }
            }
            if (height == 0) {
                height = m_globalInfo.FormSize.Height;
                if (height == 0 && m_control != null) {
                    height = m_control.Height;
                }
            }
            Bitmap bitmap = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(bitmap);
            PaintToGraphics(graphics, new Rectangle(0, 0, width, height), false, error);
            graphics.Dispose();
            return bitmap;
        }

        /// <summary>
        /// The bitmap is placed first. Any failure while building the template text is swallowed,
        /// so the clipboard still gets the picture.
        /// </summary>
        public void CopyData(IDataObject dataObject) {
            Bitmap bitmap = PaintToBitmap(m_control.Width, m_control.Height, false);
            dataObject.SetData(DataFormats.Bitmap, bitmap);
            try {
                MemoryStream stream = new MemoryStream();
                // With a null template, ExportTemplate writes into this memory stream, and
                // SerializeTemplate rewrites and truncates it in place. It is therefore rewound
                // before reading.
                ExportTemplate(null, stream, SerializeFlags.IncludeData);
                stream.Position = 0;
                StreamReader reader = new StreamReader(stream);
                string text = reader.ReadToEnd();
                dataObject.SetData(CustomItem.DataFormat.Name, new CustomItem(text));
            } catch {
            }
        }
        
        public virtual void ForceTransparency() {
        }

        public virtual void MakeInteractive(bool enable, bool modifyItem) {
        }

        public virtual void Close(bool dispose) {
            // The timer and worker are shut down only when the control is disposed; the field is
            // always cleared.
            if (dispose && m_control != null) {
                m_control.Dispose();
                RemoveSettings();
            }
            m_control = null;
        }

        /// <summary>
        /// Returns the previous control and does not dispose it; the caller decides what happens to
        /// it.
        /// </summary>
        public virtual Control ReplaceControl(Control control) {
            Control oldControl = m_control;
            m_control = control;
            return oldControl;
        }

        public virtual int SnapshotHeight {
            get {
                return 0;
            }
        }

        public bool IsWaitingForData {
            get {
                return m_waitingForData;
            }
        }

        public virtual void WaitingForData() {
            m_waitingForData = true;
        }
        
        internal ISecureText SecureText {
            get {
                return m_secureText;
            }
            set {
                m_secureText = value;
            }
        }

        /// <summary>
        /// Loads one multi-chart item from one of three sources. Tag holds a full serialized
        /// gadget, CachedData holds a template with data, and with neither the instance is reset
        /// from the item's caption. Field mappings are cleared first so that none carry over from
        /// the previous item. The Floating setting is saved here and restored at the end because
        /// loading can change it.
        /// </summary>
        public virtual void LoadMulti(DataItem multiInfo, int pos, ToolFlags flags) {
            CleanupDataFields();
            bool floating = m_globalInfo.Floating;
            if (multiInfo.Tag != null) {
                Stream stream = m_globalInfo.DataHandler.ReadStream(multiInfo.Tag);
                ISecureText secureText = m_secureText;
                // The item's own secure text replaces the instance's during the load and is put
                // back in finally, even when Serialize throws.
                m_secureText = multiInfo.EncryptedValue;
                try {
                    Serialize(false, stream, multiInfo, 0);
                } finally {
                    m_secureText = secureText;
                    stream.Close();
                }
            } else if (multiInfo.CachedData != null) {
                Stream stream = m_globalInfo.DataHandler.ReadStream(multiInfo.CachedData);
                ISecureText secureText = m_secureText;
                m_secureText = multiInfo.EncryptedBackup;
                try {
                    // ExcludeGlobal keeps shared settings, Reset and IncludeData make the template
                    // replace the chart and its data source.
                    ImportTemplate(stream, SerializeFlags.ExcludeGlobal | SerializeFlags.Reset | SerializeFlags.IncludeData, null);
                } finally {
                    m_secureText = secureText;
                    stream.Close();
                }
                if (m_globalInfo.RunningMode == RunningMode.DesktopInteractive) {
                    LoadPersonalized(true);
                }
                if (m_dataSource != null && m_dataSource.HasData) {
                    // A non-primary item is refreshed with a blocking Read. A primary one is only
                    // marked as waiting, outside Preview, so its data arrives later.
                    if ((flags & ToolFlags.Primary) == 0) {
                        try {
                            Refresh(pos, AccessFlags.Read);
                        } catch (Exception exc) {
                            // In configuration mode a read error is shown to the user; otherwise
                            // it propagates to the caller of LoadMulti.
                            if (m_globalInfo.Configure) {
                                AppHelpers.ShowError(m_globalInfo.Form, null, exc, Resources.ErrorReadingData);
                            } else {
                                throw;
                            }
                        }
                    } else if (m_globalInfo.RunningMode != RunningMode.Preview) {
                        WaitingForData();
                    }
                }
            } else {
                // The item's caption is passed as the gadgetType argument, and InitializeMembers
                // then clears the name, the refresh settings and the data source.
                Init(true, multiInfo.Caption);
                InitializeMembers();
            }
            m_globalInfo.Floating = floating;
            // Commands are rebuilt only when a presenter exists.
            if (m_globalInfo.ChartHolder != null) {
                AddCommands(false);
            }
        }

        public virtual bool OnComponentChanged(MemberDescriptor member, object oldValue, object newValue) {
            return false;
        }

        /// <summary>
        /// No timer is started when the interval is zero, refresh is disabled or there is no data.
        /// If a previous read time is known, the first tick is shortened to keep the schedule.
        /// Example: a 5-minute interval with the last read 2 minutes ago gives a first tick after 3
        /// minutes, and OnTimer then restores 5 minutes. A read older than the interval ticks after
        /// 100 milliseconds.
        /// </summary>
        public void ApplySettings() {
            if (RefreshInterval == TimeSpan.Zero || !RefreshEnabled) {
                return;
            }
            if (m_dataSource == null || !m_dataSource.HasData) {
                return;
            }
            if (m_timer == null) {
                m_timer = new System.Windows.Forms.Timer();
                m_timer.Tick += new EventHandler(this.OnTimer);
            }
            // TotalMilliseconds is truncated to an int because Timer.Interval takes whole
            // milliseconds.
            m_timer.Interval = (int) m_refreshInterval.TotalMilliseconds;
            if (m_lastReadData != DateTime.MinValue) {
                TimeSpan elapsed = DateTime.Now - m_lastReadData;
                if (elapsed > m_refreshInterval) {
                    m_timer.Interval = 100;
                } else {
                    TimeSpan remaining = m_refreshInterval - elapsed;
                    m_timer.Interval = (int) remaining.TotalMilliseconds;
                }
                // Tells OnTimer to put back the full interval after this first, shortened tick.
                m_timerModified = true;
            } else {
                m_timerModified = false;
            }
            m_timer.Enabled = true;
        }
        
        /// <summary>
        /// Cancels the worker by setting IsCancelled and signalling the event, so ThreadWorker
        /// wakes, leaves its loop and closes its captured data source. The fields are then cleared,
        /// so the next Refresh creates a new thread, event and LoadState. Exceptions here are
        /// swallowed.
        /// </summary>
        public void RemoveSettings() {
            if (m_timer != null) {
                m_timer.Stop();
                m_timer.Enabled = false;
                m_timer.Tick -= new EventHandler(this.OnTimer);
                m_timer.Dispose();
                m_timer = null;
            }
            try {
                if (m_dataState != null) {
                    m_dataState.IsCancelled = true;
                    m_dataState = null;
                }
                if (m_dataEvent != null) {
                    m_dataEvent.Set();
                    m_dataEvent = null;
                }
                m_dataThread = null;
            } catch {
            }
        }
        
        /// <summary>
        /// Called on the worker thread through OnRefreshWorkerProcess and reads m_dataSource at
        /// that moment.
        /// </summary>
        public object GetData() {
            if (m_dataSource == null) {
                return null;
            }
            return m_dataSource.GetData(null);
        }

        /// <summary>
        /// Clears the mappings that a new data source could invalidate. The key label and the row
        /// and column heading fields are kept.
        /// </summary>
        private void CleanupDataFields() {
            m_valueFields = null;
            m_usedFields = null;
            m_tipFields = null;
            m_xvalueFields = null;
            m_labelField = null;
            m_fromFields = null;
        }

        public IDataSource DataSource {
            get {
                return m_dataSource;
            }
            // Resets the flags so the next load counts as both new and first, then refreshes
            // without Read. The refresh runs in the background unless the host has no window
            // handle.
            set {
                m_dataSource = value;
                m_newData = true;
                m_firstData = true;
                m_addData = false;
                CleanupDataFields();
                Refresh(-1, 0);
            }
        }

        public Exception LastReadError {
            get {
                return m_lastError;
            }
            set {
                m_lastError = value;
            }
        }
        
        public DateTime LastReadData {
            get {
                return m_lastReadData;
            }
            set {
                m_lastReadData = value;
            }
        }
        
        /// <summary>
        /// Seconds are added when the interval is under a minute, zero included. "hh" is the
        /// 12-hour clock, so 14:05:09 with a 30-second interval formats as "02:05:09".
        /// </summary>
        internal string FormatTimeUsingRefresh(DateTime dateTime) {
            string tstring = "hh:mm";
            if (m_refreshInterval.TotalMinutes < 1) 
            {
                tstring = "hh:mm:ss";
            }
            return dateTime.ToString(tstring);
        }

        private void OnTimer(object sender, EventArgs args) {
            if (m_timerModified) {
                m_timerModified = false;
                try {
                    // A failure to restore the interval is ignored, and the refresh still runs.
                    m_timer.Interval = (int) m_refreshInterval.TotalMilliseconds;
                } catch {
                }
            }
            Refresh(-1, 0);
        }

        /// <summary>
        /// Starts a data load for a chart index, where -1 means the current chart. The work is done
        /// on the background thread. ProcessData ignores a result if the current chart or the
        /// control type has changed in the meantime. The Read flag, or a host without a created
        /// handle, makes this call block until the data has been processed. The Read flag gets a
        /// new worker thread: the running one may be waiting in Invoke for this thread, which
        /// cannot take the call while it blocks here.
        /// </summary>
        public void Refresh(int currentItem, AccessFlags flags) {
            // Refresh does nothing while data is globally turned off, or when there is no control
            // or no data source.
            if (!m_globalInfo.UseData) {
                return;
            }
            if (m_control == null || m_dataSource == null) {
                return;
            }
            if (currentItem == -1) {
                currentItem = m_globalInfo.CurrentChart;
            }
            // The running worker is ended as RemoveSettings ends it, and ProcessData drops the
            // result it may still hand over.
            if ((flags & AccessFlags.Read) != 0 && m_dataThread != null) {
                m_dataState.IsCancelled = true;
                m_dataEvent.Set();
                m_dataState = null;
                m_dataEvent = null;
                m_dataThread = null;
            }
            // One LoadState is reused across calls, and the worker thread captured it at creation.
            // It must therefore be updated in place and not replaced while the thread serves it.
            if (m_dataState == null) {
                m_dataState = new LoadState();
            }
            // Attempts holds the chart index, and ProcessData compares it with the current chart
            // to drop results for a chart the user has left.
            m_dataState.Attempts = currentItem;
            // Recording the control type lets ProcessData drop a result that arrives after the
            // control was replaced by one of another type.
            m_dataState.SourceType = m_control.GetType();
            m_dataState.Loader = flags;
            // IsLoaded tells ProcessData to put the cursor back to default, even when the result
            // itself is dropped.
            if ((flags & AccessFlags.Execute) != 0) {
                ChangeCursor(Cursors.WaitCursor);
                m_dataState.IsLoaded = true;
            } else {
                m_dataState.IsLoaded = false;
            }
            IGadgetPresenter chartHolder = m_globalInfo.ChartHolder;
            if (chartHolder != null) {
                m_dataState.HostControl = chartHolder.Canvas;
            }
            // Invoke needs a created window handle, so without a host handle the call takes the
            // blocking path, where the worker signals CompletedEvent instead.
            m_dataState.IsCompleted = (flags & AccessFlags.Read) != 0
                || m_dataState.HostControl == null
                || !m_dataState.HostControl.IsHandleCreated;
            if (m_dataEvent == null) {
                m_dataEvent = new ManualResetEvent(false);
            }
            // Each blocking call gets a fresh event, which is closed and cleared after the wait.
            if (m_dataState.IsCompleted) {
                m_dataState.CompletedEvent = new ManualResetEvent(false);
            }
            // A live worker is only woken. Otherwise a new thread starts, and it captures the
            // current event, state and source.
            if (m_dataThread != null) {
                m_dataEvent.Set();
            } else {
                m_dataThread = new Thread(new ThreadStart(this.ThreadWorker));
                m_dataThread.Start();
            }
            if (m_dataState.IsCompleted) {
                m_dataState.CompletedEvent.WaitOne();
                m_dataState.CompletedEvent.Close();
                m_dataState.CompletedEvent = null;
                // On the blocking path, the result is applied on the calling thread after the
                // worker has signalled.
                ProcessData(m_dataState, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs on the data thread. It captures the event, load state and source once, so this loop
        /// keeps serving the same LoadState object that Refresh reuses and mutates on later calls.
        /// RemoveSettings, or Refresh for a read that waits, sets IsCancelled, signals the event and
        /// then nulls the fields, and this loop sees the captured objects.
        /// </summary>
        private void ThreadWorker() {
            ManualResetEvent dataEvent = m_dataEvent;
            LoadState state = m_dataState;
            IDataSource dataSource = m_dataSource;
            // Each pass fetches data, hands it to the UI thread, then blocks until Refresh or
            // RemoveSettings signals the event. A single thread serves every refresh until it is
            // cancelled.
            do {
                // Fetches the data into the shared state; errors are stored in state.Error rather
                // than thrown.
                OnRefreshWorkerProcess(state);
                if (state.IsCancelled) {
                    break;
                }
                // The non-blocking path marshals ProcessData to the UI thread and waits for it to
                // finish. Exceptions, for example from a destroyed handle, are swallowed.
                if (!state.IsCompleted) {
                    try {
                        state.HostControl.Invoke(new EventHandler(this.ProcessData), new object[] {
                                                                               state,
                                                                               EventArgs.Empty
                                                                           });
                    } catch (Exception) {
                    }
                } else {
                    try {
                        state.CompletedEvent.Set();
                    } catch (Exception) {
                    }
                }
                // The event is manual-reset, so it is reset after each wake; without that, the
                // next WaitOne would return at once and the loop would spin.
                dataEvent.WaitOne();
                dataEvent.Reset();
            } while (!state.IsCancelled);
            // This closes the source captured when the thread started, which may no longer be
            // m_dataSource.
            if (dataSource != null) {
                dataSource.Close();
            }
        }

        private void OnRefreshWorkerProcess(object state) {
            LoadState loadState = (LoadState)state;
            try {
                // On an exception Result keeps its previous value, but ProcessData checks Error
                // first and does not use it.
                loadState.Result = GetData();
                loadState.Error = null;
            } catch (Exception exc) {
                loadState.Error = exc;
            }
            if (loadState.Result != null) {
                // After a non-null result, the current data source is re-enabled when it supports
                // the binding interface.
                IDataSourceBinding binding = m_dataSource as IDataSourceBinding;
                if (binding != null) {
                    binding.SetEnabled(true);
                }
            }
        }

        /// <summary>
        /// Stops the presenter whenever the error state flips; m_globalInfo may be null here.
        /// </summary>
        private void OnErrorChanged() {
            if (m_globalInfo == null) {
                return;
            }
            IGadgetPresenter chartHolder = m_globalInfo.ChartHolder;
            if (chartHolder != null) {
                chartHolder.Stop();
            }
        }
        
        /// <summary>
        /// Applies a finished load on the UI thread. Results of a cancelled worker, for a chart that
        /// is no longer current, or for a control of another type, are dropped, although the wait
        /// cursor is still reset.
        /// OnErrorChanged fires only on a transition between the success and failure states.
        /// </summary>
        private void ProcessData(object state, EventArgs args) {
            LoadState loadState = (LoadState) state;
            if (loadState.IsLoaded) {
                ChangeCursor(Cursors.Default);
            }
            // Attempts carries the chart index captured in Refresh.
            if (loadState.IsCancelled || m_globalInfo.CurrentChart != loadState.Attempts) {
                return;
            }
            if (m_control == null || m_control.GetType() != loadState.SourceType) {
                return;
            }
            // The previous error decides whether the success or failure path crosses a state
            // boundary.
            Exception previousError = m_lastError;
            if (loadState.Error == null) {
                m_lastReadData = DateTime.Now;
                m_lastError = null;
                try {
                    List<DataItem> items = m_globalInfo.Items;
                    // The index check and the catch guard against the item list changing under the
                    // current chart index.
                    if (items != null && m_globalInfo.CurrentChart < items.Count) {
                        items[m_globalInfo.CurrentChart].LastError = null;
                        items[m_globalInfo.CurrentChart].LastRead = m_lastReadData;
                    }
                } catch {
                }
                if (previousError != null) {
                    OnErrorChanged();
                }
            } else {
                m_lastError = loadState.Error;
                try {
                    List<DataItem> items = m_globalInfo.Items;
                    if (items != null && m_globalInfo.CurrentChart < items.Count) {
                        items[m_globalInfo.CurrentChart].LastError = m_lastError;
                    }
                } catch {
                }
                if (previousError == null) {
                    OnErrorChanged();
                }
                // A failed load keeps the previously shown data and skips the dirty flag, the
                // chart refresh and the connection handling below.
                return;
            }
            object data = loadState.Result;
            if (m_addData) {
                AddData(data);
            } else {
                // Builds the parts to read. Example: new data, a first load and the Admin flag
                // give Labels|Titles|Ticks, then Titles|Bands after the Admin mask, then
                // Titles|Bands|Markers.
                ChartParts parts = ChartParts.Labels;
                if (m_newData) {
                    parts |= ChartParts.Titles | ChartParts.Ticks;
                    m_newData = false;
                }
                if ((loadState.Loader & AccessFlags.Admin) != 0) {
                    parts &= ~(ChartParts.Labels | ChartParts.Ticks);
                    parts |= ChartParts.Bands;
                }
                if (m_firstData) {
                    m_firstData = false;
                    parts |= ChartParts.Markers;
                }
                ReadData(data, null, parts);
            }
            if (!m_globalInfo.Configure) {
                // Outside configuration mode, each applied load marks the gadget as modified.
                Dirty = true;
            }
            // The Write flag suppresses the chart redraw after the data is applied.
            if ((loadState.Loader & AccessFlags.Write) == 0) {
                m_globalInfo.RefreshChart();
            }
            if (!ShouldKeepConnection() && m_dataSource != null) {
                // The connection is closed after each load unless ShouldKeepConnection asks to
                // keep it.
                m_dataSource.Close();
            }
            if (m_globalInfo.ChartHolder != null) {
                m_globalInfo.ChartHolder.IsDocked = true;
            }
        }

        /// <summary>
        /// Setting it marks the gadget dirty through the abstract Dirty property.
        /// </summary>
        internal TriState KeepConnection {
            get {
                return m_keepConnection;
            }
            set {
                m_keepConnection = value;
                this.Dirty = true;
            }
        }

        /// <summary>
        /// An explicit setting wins. Under Auto, the connection is kept only while timed refresh is
        /// enabled with an interval of at most one minute. Examples: 30 seconds gives true, exactly
        /// 1 minute gives true, and 5 minutes gives false.
        /// </summary>
        internal bool ShouldKeepConnection() {
            if (m_keepConnection != TriState.Auto) {
                return m_keepConnection == TriState.True;
            }
            if (m_refreshEnabled) {
                return m_refreshInterval <= new TimeSpan(0, 1, 0);
            }
            return false;
        }

        /// <summary>
        /// Reduces the data to one value from its first row. With no rows, the first value field is
        /// read as a literal number: "42" gives int 42, "4.5" gives a double, and other text gives
        /// 0. A scalar first row is returned as is, and a DateTime is returned only when no value
        /// field is set. Otherwise a property supplies the value.
        /// </summary>
        internal object GetValueObject(object data) {
            if (data == null) {
                return null;
            }
            DravoTec.WinForms.Internal.IDataProvider provider = data as DravoTec.WinForms.Internal.IDataProvider;
            bool hasValueFields = m_valueFields != null && m_valueFields.Length != 0;
            if (!provider.MoveNext()) {
                if (!hasValueFields) {
                    return null;
                }
                string field = m_valueFields[0];
                int intValue;
                if (int.TryParse(field, out intValue)) {
                    return intValue;
                }
                double doubleValue;
                if (double.TryParse(field, out doubleValue)) {
                    return doubleValue;
                }
                return 0;
            }
            object item = provider.Current;
            IDataSourceBinding binding = m_dataSource as IDataSourceBinding;
            object value = item;
            if (binding != null) {
                value = binding.GetValue(item);
            }
            TypeCode typeCode = Type.GetTypeCode(value.GetType());
            // A value whose TypeCode is not Object is already a plain value and needs no property
            // lookup.
            if (typeCode != TypeCode.Object && (typeCode != TypeCode.DateTime || !hasValueFields)) {
                return value;
            }
            PropertyDescriptor property = null;
            if (hasValueFields) {
                if (binding == null) {
                    PropertyDescriptorCollection properties = provider.GetItemProperties();
                    property = properties[m_valueFields[0]];
                }
            } else if (binding != null) {
                // With a binding and no value field, the binding receives this host and the item.
                // Null is returned if m_valueFields is still null afterwards.
                binding.Apply(this, item);
            } else {
                PropertyDescriptorCollection properties = provider.GetItemProperties();
                // Without a value field, the first integral-typed property is chosen, and failing
                // that the first property. Its name is stored in m_valueFields, so later calls
                // reuse it.
                foreach (PropertyDescriptor descriptor in properties) {
                    if (AppHelpers.IsIntegralType(descriptor.PropertyType)) {
                        property = descriptor;
                        break;
                    }
                }
                if (property == null && properties.Count != 0) {
                    property = properties[0];
                }
                if (property == null) {
                    return null;
                }
                m_valueFields = new string[] { property.Name };
            }
            if (m_valueFields == null) {
                return null;
            }
            object result;
            if (binding != null) {
                result = binding.GetValue(item, m_valueFields[0]);
            } else if (property != null) {
                result = property.GetValue(item);
            } else {
                return null;
            }
            // Arrays and nulls give no value.
            if (result == null || result.GetType().IsArray) {
                return null;
            }
            TypeCode resultCode = Type.GetTypeCode(result.GetType());
            // Both 64-bit integer types are returned as double.
            if (resultCode == TypeCode.Int64) {
                return (double) (long) result;
            }
            if (resultCode == TypeCode.UInt64) {
                return (double) (ulong) result;
            }
            return result;
        }

        public string FixTemplatePath(string template, SerializeFlags templateFlags) {
            return FixTemplatePath(template, templateFlags, m_dataInfo, false);
        }

        /// <summary>
        /// A null name gives null, and a rooted path is used as is. Other templates are resolved by
        /// FixPath against the data host folder and then the user's documents folder, with ".pgt"
        /// as the default extension. Personalization files live in a "Personalization" folder under
        /// Settings.UserPath, which is created on demand. There ".pgt" is appended unless the
        /// extension already matches exactly: "abc" becomes "abc.pgt" in that folder.
        /// </summary>
        public static string FixTemplatePath(string template, SerializeFlags templateFlags, IDataLabel dataHost, bool saving) {
            if (template == null) {
                return null;
            }
            if (Path.IsPathRooted(template)) {
                return template;
            }
            if ((templateFlags & SerializeFlags.Personalization) == 0) {
                string basePath;
                return FixPath(template, ".pgt", Environment.GetFolderPath(Environment.SpecialFolder.Personal), dataHost, saving, out basePath);
            }
            string folder = Path.Combine(Settings.UserPath, "Personalization");
            if (!Directory.Exists(folder)) {
                Directory.CreateDirectory(folder);
            }
            string extension = Path.GetExtension(template);
            if (extension == ".pgt") {
                return Path.Combine(folder, template);
            }
            return Path.Combine(folder, template + ".pgt");
        }

        public string FixPath(string fileName, string defaultExtension, string defaultFolder) {
            string basePath;
            return FixPath(fileName, defaultExtension, defaultFolder, m_dataInfo, false, out basePath);
        }

        /// <summary>
        /// Resolution order: a rooted name unchanged; the data host's label folder (or the current
        /// directory when the label is null), first as given and then with the default extension if
        /// the name has none; then defaultFolder the same way. Example: "sales" with label folder L
        /// tries L\sales and L\sales.pgt, then the default folder. basePath reports the folder
        /// tried last.
        /// </summary>
        public static string FixPath(string fileName, string defaultExtension, string defaultFolder, IDataLabel dataHost, bool saving, out string basePath) {
            if (Path.IsPathRooted(fileName)) {
                basePath = null;
                return fileName;
            }
            if (dataHost != null) {
                basePath = dataHost.Label;
                if (basePath == null) {
                    basePath = Directory.GetCurrentDirectory();
                }
                string path = Path.Combine(basePath, fileName);
                if (File.Exists(path)) {
                    return path;
                }
                if (string.IsNullOrEmpty(Path.GetExtension(path))) {
                    path = Path.ChangeExtension(path, defaultExtension);
                    if (File.Exists(path)) {
                        return path;
                    }
                }
            } else {
                basePath = null;
            }
            // With no default folder, the original relative name comes back when the host lookup
            // failed.
            if (defaultFolder == null) {
                return fileName;
            }
            basePath = defaultFolder;
            fileName = Path.Combine(basePath, fileName);
            if (File.Exists(fileName)) {
                return fileName;
            }
            if (string.IsNullOrEmpty(Path.GetExtension(fileName))) {
                string withExtension = Path.ChangeExtension(fileName, defaultExtension);
                if (File.Exists(withExtension)) {
                    return withExtension;
                }
                // When nothing exists, loading gets the name without an extension and saving gets
                // it with the default extension, so a new file is created with that extension.
                if (saving) {
                    fileName = withExtension;
                }
            }
            return fileName;
        }
        
        /// <summary>
        /// Stores a count under name + "Count" and each entry under name + index. For "ValueField"
        /// that is ValueFieldCount, ValueField0, ValueField1 and so on. On load, a count of 0 gives
        /// null rather than an empty array.
        /// </summary>
        private static void SerializeArray(string name, bool saving, IPersistWrapper pers, ref string[] items) {
            int count = items == null ? 0 : items.Length;
            pers.Serialize(name + "Count", ref count, 0);
            if (!saving) {
                items = count == 0 ? null : new string[count];
            }
            for (int i = 0; i < count; i++) {
                string item = saving ? items[i] : null;
                pers.Serialize(name + i.ToString(), ref item);
                if (!saving) {
                    items[i] = item;
                }
            }
        }
        
        private static void SerializeDate(bool saving, IPersistWrapper pers, string name, ref DateTime dateTime) {
            string format = "YYYY:MM:dd:hh:mm:ss:fffffff:tt";
            // The current value is formatted even when loading, so the reader gets it as the
            // default text. On load the stored text is parsed back with the same format string.
            string text = dateTime.ToString(format);
            pers.Serialize(name, ref text);
            if (!saving) {
                dateTime = DateTime.ParseExact(text, format, null);
            }
        }

        /// <summary>
        /// When saving, a stub document whose root is ValnoVo.Group is the input, and
        /// SerializeTemplate writes the real file at path. When loading, the file at path is read.
        /// Field mappings are left out.
        /// </summary>
        internal void SerializeWindowSettings(bool saving, string path) {
            Stream stream = null;
            try {
                if (saving) {
                    stream = new MemoryStream();
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ValnoVo.Group/>");
                    writer.Flush();
                } else {
                    stream = File.OpenRead(path);
                }
                SerializeTemplate(saving, stream, path, SerializeFlags.GroupSettings | SerializeFlags.NoFields);
            } finally {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Reads or writes the "Window" element of a template document and writes the result back
        /// under a root named "ValnoVo." plus the type identifier, or "Group" for group
        /// settings. With KeepModified, a personalization load may not overwrite window properties
        /// that have been changed in this session. Those are restored afterwards from a memberwise
        /// snapshot, according to m_dirtyFlags.
        /// </summary>
        internal void SerializeTemplate(bool saving, Stream stream, string path, SerializeFlags templateFlags) {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            try {
                // The whole stream is read from the start regardless of its position, and
                // unparsable content ends the call silently.
                stream.Position = 0;
                document.Load(stream);
            } catch {
                return;
            }
            BaseInfo oldInfo = null;
            GlobalInfo oldGlobalInfo = null;
            bool full = (templateFlags & SerializeFlags.ExcludeGlobal) == 0;
            bool includeData = (templateFlags & SerializeFlags.IncludeData) != 0;
            // The Window element is touched when globals or data are included, or for a
            // personalization that is not group settings. Example: a group SavePersonalized passes
            // Personalization|NoFields|ExcludeGlobal, so only GadgetVersion is written.
            if (full || includeData
                || (templateFlags & (SerializeFlags.Personalization | SerializeFlags.GroupSettings)) == SerializeFlags.Personalization) {
                string tagName = "Window";
                bool serializeCore = full || includeData;
                IPersistWrapper pers;
                if (saving) {
                    XmlElement element = document.CreateElement(tagName);
                    document.DocumentElement.AppendChild(element);
                    pers = new XmlPersistWriter(document, element);
                    pers.SecureText = m_secureText;
                    if (!serializeCore) {
                        // GadgetVersion is written here only when SerializeCore does not run,
                        // since SerializeCore writes it itself.
                        pers.Serialize("GadgetVersion", ref m_version, 0);
                    }
                } else {
                    XmlElement element = document.DocumentElement[tagName];
                    if (element == null) {
                        return;
                    }
                    if (full && (templateFlags & SerializeFlags.KeepModified) != 0) {
                        // This is a shallow snapshot. Only the caption, name and refresh fields
                        // are copied back from it afterwards, and the global state is restored
                        // separately.
                        oldInfo = (BaseInfo) MemberwiseClone();
                        oldGlobalInfo = m_globalInfo.Clone();
                    }
                    // The Reset flag is passed to the reader.
                    pers = new XmlPersistReader(document, element, (templateFlags & SerializeFlags.Reset) != 0);
                    pers.SecureText = m_secureText;
                }
                if (serializeCore) {
                    SerializeCore(saving, pers, false, null, templateFlags);
                }
            }
            if (saving) {
                // Group settings are written under "ValnoVo.Group"; everything else uses the
                // instance's Identifier, which GetTypeFromTemplate later reads back.
                string tagName = (templateFlags & SerializeFlags.GroupSettings) != 0 ? "Group" : Identifier;
                XmlTextWriter writer;
                if (path != null) {
                    try {
                        writer = new XmlTextWriter(path, Encoding.UTF8);
                    } catch {
                        return;
                    }
                } else {
                    stream.Position = 0;
                    // Without a path, the result replaces the stream's contents from position 0.
                    writer = new XmlTextWriter(stream, Encoding.UTF8);
                }
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("ValnoVo." + tagName);
                // Only the children of the loaded root are copied, so the root element is renamed
                // while its content is kept.
                document.DocumentElement.WriteContentTo(writer);
                writer.WriteEndElement();
                writer.Flush();
                if (path != null) {
                    writer.Close();
                } else {
                    // Truncates leftover bytes when the new document is shorter than the old
                    // contents.
                    stream.SetLength(stream.Position);
                }
            }
            if (oldInfo != null) {
                m_globalInfo.RestoreFromOld(oldGlobalInfo);
                if ((m_dirtyFlags & DisplayFlags.Hidden) != 0) {
                    m_caption = oldInfo.m_caption;
                }
                if ((m_dirtyFlags & DisplayFlags.Locked) != 0) {
                    m_modelessName = oldInfo.m_modelessName;
                }
                if ((m_dirtyFlags & DisplayFlags.Pinned) != 0) {
                    m_refreshInterval = oldInfo.m_refreshInterval;
                    m_refreshEnabled = oldInfo.m_refreshEnabled;
                }
            }
        }

        /// <summary>
        /// Stores the data source's full type name under "Data". On load, an instance is created
        /// through the parameterless constructor, and creation failures are wrapped in
        /// DataSourceLoadException. The source's own settings follow when it implements
        /// IPersistableWrapper, and a loaded source gets this instance as its Host.
        /// </summary>
        protected void SerializeData(bool saving, IPersistWrapper pers, SerializeFlags templateFlags) {
            string typeName = null;
            if (saving && m_dataSource != null) {
                typeName = m_dataSource.GetType().FullName;
            }
            pers.Serialize("Data", ref typeName);
            if (!saving) {
                if (typeName == null) {
                    m_dataSource = null;
                } else {
                    Type type = Type.GetType(typeName);
                    try {
                        // A named type that is not an IDataSource leaves no data source at all.
                        if (type != null && !typeof(IDataSource).IsAssignableFrom(type)) {
                            m_dataSource = null;
                        } else {
                            m_dataSource = type.GetConstructor(Type.EmptyTypes).Invoke(null) as IDataSource;
                        }
                    } catch (Exception exc) {
                        // For this one source type, a FileNotFoundException is replaced by a
                        // message saying PowerShell is not installed.
                        if (typeName == "ValnoVo.Commands.PowershellSource" && exc is System.IO.FileNotFoundException) {
                            exc = new Exception(Resources.PowerShellNotInstalled);
                        }
                        throw new DataSourceLoadException(typeName, exc);
                    }
                }
            }
            IPersistableWrapper wrapper = m_dataSource as IPersistableWrapper;
            if (wrapper != null) {
                // PersistData sets the Save flag only while the wrapper serializes, so later
                // entries are written without it.
                if ((templateFlags & SerializeFlags.PersistData) != 0) {
                    pers.Flags |= PersWrapperFlags.Save;
                }
                wrapper.Serialize(saving, pers);
                if ((templateFlags & SerializeFlags.PersistData) != 0) {
                    pers.Flags &= ~PersWrapperFlags.Save;
                }
            }
            if (!saving && m_dataSource != null) {
                m_dataSource.Host = this;
            }
        }
        
        /// <summary>
        /// Sends the message to the native parent of the control's parent window. lParam packs x
        /// into the low 16 bits and y into the high bits: (10, 20) gives 10 + 20 × 65536 = 1310730.
        /// </summary>
        protected static void SendParentMouseMsg(Control control, int message, Point p) {
            IntPtr handle = control.Parent.Handle;
            handle = NativeMethods.GetParent(handle);
            IntPtr lParam = new IntPtr(p.X + (p.Y << 16));
            NativeMethods.SendMessage(handle, message, IntPtr.Zero, lParam);
        }

        /// <summary>
        /// The caption and the field mappings are left unchanged.
        /// </summary>
        internal void InitializeMembers() {
            m_modelessName = null;
            m_refreshInterval = TimeSpan.Zero;
            m_refreshEnabled = false;
            m_dataSource = null;
        }
        
        /// <summary>
        /// One method serves both directions through ref parameters and defaults. Globals are
        /// included unless excluded, and group settings skip the version and the name. NoFields
        /// skips the field mappings. runTime adds template, flags, data source and last read time;
        /// otherwise IncludeData adds just the data source.
        /// </summary>
        protected virtual void SerializeCore(bool saving, IPersistWrapper pers, bool runTime, DataItem multiInfo, SerializeFlags templateFlags) {
            if ((templateFlags & SerializeFlags.ExcludeGlobal) == 0) {
                m_globalInfo.SerializeCore(saving, pers, runTime, templateFlags);
            }
            if ((templateFlags & SerializeFlags.GroupSettings) == 0) {
                pers.Serialize("GadgetVersion", ref m_version, 0);
            }
            pers.Serialize("Caption", ref m_caption);
            if ((templateFlags & SerializeFlags.GroupSettings) == 0) {
                pers.Serialize("Name", ref m_modelessName);
            }
            AppHelpers.SerializeTimeSpan(saving, pers, "RefreshInterval", ref m_refreshInterval, 0);
            pers.Serialize("RefreshEnabled", ref m_refreshEnabled, false);
            // This overload returns the value instead of using ref, so the result is cast back to
            // TriState.
            m_keepConnection = (TriState) pers.Serialize("KeepConnection", m_keepConnection, TriState.Auto);
            if ((templateFlags & SerializeFlags.NoFields) == 0) {
                SerializeArray("UsedField", saving, pers, ref m_usedFields);
                SerializeArray("ValueField", saving, pers, ref m_valueFields);
                SerializeArray("ToolTipFields", saving, pers, ref m_tipFields);
                pers.Serialize("Label", ref m_labelField);
                pers.Serialize("KeyLabel", ref m_keyLabelField);
                SerializeArray("RowHeadingField", saving, pers, ref m_rowHeadingFields);
                SerializeArray("ColHeadingField", saving, pers, ref m_colHeadingFields);
                SerializeArray("FromValueField", saving, pers, ref m_fromFields);
            }
            if (runTime) {
                if (!saving) {
                    // A runtime load restores a gadget that has already seen data, so the first
                    // data load does not add Markers.
                    m_firstData = false;
                }
                pers.Serialize("Template", ref m_template);
                pers.Serialize("AddData", ref m_addData, false);
                pers.Serialize("RefreshOnLoad", ref m_refreshOnLoad, false);
                SerializeData(saving, pers, templateFlags);
                SerializeDate(saving, pers, "LastReadData", ref m_lastReadData);
            } else if ((templateFlags & SerializeFlags.IncludeData) != 0) {
                SerializeData(saving, pers, templateFlags);
            }
        }

        /// <summary>
        /// The base disables the customizer before saving and returns no state.
        /// </summary>
        protected virtual object PreSerialize(bool saving, bool template) {
            if (saving && m_customizer != null) {
                m_customizer.SetEnabled(false);
            }
            return null;
        }

        /// <summary>
        /// After saving, the customizer is hidden. After a non-template load with RefreshOnLoad, a
        /// blocking Admin read runs, and with m_newData set the parts become Titles|Bands plus any
        /// Markers.
        /// </summary>
        protected virtual void PostSerialize(bool saving, object obj, bool template) {
            if (saving) {
                if (m_customizer != null) {
                    m_customizer.SetVisible(false);
                }
                return;
            }
            if (m_refreshOnLoad && !template) {
                m_newData = true;
                Refresh(-1, AccessFlags.Read | AccessFlags.Admin);
            }
        }

        public void Save(string fileName, DataItem multiInfo) {
            FileStream stream = null;
            try {
                // FileMode.Create replaces an existing file.
                stream = File.Open(fileName, FileMode.Create);
                Serialize(true, stream, multiInfo, 0);
            } finally {
                if (stream != null) {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// The stream parameter is used only when fileName is empty, and it is not closed in that
        /// case. For a main load, InitMultiItems first creates the item, and the last entry in
        /// Items is taken as its target. After loading, the file text and the secure text are
        /// stored on the item.
        /// </summary>
        public void Load(string fileName, Stream stream, string modelessName, bool main, bool fixName) {
            string name = modelessName;
            if (main) {
                if (fixName) {
                    name = m_globalInfo.FixModelessName(modelessName, 0);
                }
                m_globalInfo.InitMultiItems(true, name);
            }
            DataItem item = m_globalInfo.Items[m_globalInfo.Items.Count - 1];
            LoadFlags loadFlags = 0;
            if (main) {
                loadFlags |= LoadFlags.Enabled;
            }
            bool fromFile = !string.IsNullOrEmpty(fileName);
            try {
                if (fromFile) {
                    stream = File.OpenRead(fileName);
                }
                Serialize(false, stream, item, loadFlags);
            } finally {
                if (fromFile && stream != null) {
                    stream.Close();
                }
            }
            if (!main) {
                return;
            }
            if (fromFile) {
                item.Tag = m_globalInfo.DataHandler.LoadText(fileName);
                item.EncryptedValue = m_secureText;
            }
            item.Name = name;
            item.ApplyInfo(this, false);
            // With no name requested, the item takes the name stored in the file.
            if (string.IsNullOrEmpty(modelessName) && !string.IsNullOrEmpty(m_modelessName)) {
                item.Name = m_modelessName;
                return;
            }
            // A name changed by FixModelessName marks the item as not included and becomes the
            // instance's name.
            if (name != modelessName) {
                item.Included = false;
                m_modelessName = name;
            }
        }

        /// <summary>
        /// Returns null when personalization does not apply. In interactive desktop mode the prefix
        /// is the gadget GUID, and one chart gives "&lt;guid&gt;.pgt". Otherwise the prefix is the
        /// group; a single chart without a group uses "&lt;name&gt;.pgt" if the current item is
        /// included. Other cases give "&lt;prefix&gt;.&lt;name&gt;.pgt", with the chart index
        /// standing in for an empty name: group "G", no name and chart 2 give "G.2.pgt".
        /// </summary>
        private string PersonalizedName {
            get {
                if (m_globalInfo.Configure || !m_globalInfo.Personalizable) {
                    return null;
                }
                int numCharts = m_globalInfo.NumCharts;
                string name = Name;
                string prefix;
                if (m_globalInfo.RunningMode == RunningMode.DesktopInteractive) {
                    prefix = m_globalInfo.GadgetGuid;
                    if (string.IsNullOrEmpty(prefix)) {
                        return null;
                    }
                    if (numCharts <= 1) {
                        return prefix + ".pgt";
                    }
                } else {
                    prefix = m_globalInfo.Group;
                    if (numCharts <= 1 && string.IsNullOrEmpty(prefix)) {
                        if (string.IsNullOrEmpty(name)) {
                            return null;
                        }
                        List<DataItem> items = m_globalInfo.Items;
                        if (items != null && m_globalInfo.CurrentChart < items.Count && !items[m_globalInfo.CurrentChart].Included) {
                            return null;
                        }
                        return name + ".pgt";
                    }
                }
                if (string.IsNullOrEmpty(prefix)) {
                    return null;
                }
                if (string.IsNullOrEmpty(name)) {
                    name = m_globalInfo.CurrentChart.ToString();
                }
                return string.Format("{0}.{1}{2}", prefix, name, ".pgt");
            }
        }

        public void SavePersonalized() {
            string name = PersonalizedName;
            if (name == null) {
                return;
            }
            // Personalization files hold no field mappings, and in a group they also skip the
            // global settings.
            SerializeFlags flags = SerializeFlags.Personalization | SerializeFlags.NoFields;
            if (m_globalInfo.IsGroup) {
                flags |= SerializeFlags.ExcludeGlobal;
            }
            ExportTemplate(name, null, flags);
        }
        
        /// <summary>
        /// Checks only that the file exists, not that it can be loaded.
        /// </summary>
        public bool IsPersonalized() {
            string name = PersonalizedName;
            if (name == null) {
                return false;
            }
            string path = this.FixTemplatePath(name, SerializeFlags.Reset | SerializeFlags.Personalization | SerializeFlags.Silent | SerializeFlags.NoFields);
            return File.Exists(path);
        }
        
        public void LoadPersonalized(bool reset) {
            string name = PersonalizedName;
            if (name == null) {
                return;
            }
            // KeepModified protects settings changed in this session, and Silent suppresses the
            // missing-file message on first use.
            SerializeFlags flags = SerializeFlags.Personalization | SerializeFlags.KeepModified | SerializeFlags.Silent | SerializeFlags.NoFields;
            if (reset) {
                flags |= SerializeFlags.Reset;
            }
            if (m_globalInfo.IsGroup) {
                flags |= SerializeFlags.ExcludeGlobal;
            }
            ImportTemplate(name, flags);
        }

        public static string GetTypeFromTemplate(string template, IDataLabel dataHost) {
            // Flags 0 means a non-personalization lookup with the ".pgt" default extension.
            string path = FixTemplatePath(template, 0, dataHost, false);
            if (path == null || !File.Exists(path)) {
                return null;
            }
            FileStream stream = File.OpenRead(path);
            try {
                return GetTypeFromTemplate(stream);
            } finally {
                if (stream != null) {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Reads only up to the root element and then restores the stream position, since the
        /// reader may have consumed more of the stream. Example: root "ValnoVo.Chart" gives
        /// "Chart".
        /// </summary>
        public static string GetTypeFromTemplate(Stream stream) {
            long position = stream.Position;
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            reader.MoveToContent();
            string type = GetTypeFromTagName(reader.LocalName);
            stream.Position = position;
            return type;
        }
        
        public static string GetTypeFromTagName(string tagName) {
            // The prefix check is case-sensitive, and any other root gives null.
            if (!tagName.StartsWith("ValnoVo.")) {
                return null;
            }
            return tagName.Substring("ValnoVo.".Length);
        }
        
        protected virtual void ApplyDataSettings(string[] valueFields, string labelField, string[] tipFields, string keyLabelField, string[] xvalueFields, string[] fromFields) {
        }

        public virtual void UpdateHighlight(bool clear) {
        }

        public virtual bool HasBorder {
            get {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the list from the current mappings; StringCollection keeps duplicates, so a
        /// field used twice appears twice.
        /// </summary>
        internal void CalculateUsedFields() {
            if (m_dataSource == null) {
                return;
            }
            StringCollection usedFields = new StringCollection();
            SetupDataSettings(usedFields);
            m_usedFields = new string[usedFields.Count];
            usedFields.CopyTo(m_usedFields, 0);
        }

        /// <summary>
        /// The data source may fill in mappings through ApplyKnowledge, which works on local
        /// copies. Only tip fields that changed, and value and label fields that were null, are
        /// written back to the members. usedFields may be null, in which case the settings are only
        /// applied. m_dataSource must not be null.
        /// </summary>
        internal void SetupDataSettings(StringCollection usedFields) {
            string[] valueFields = m_valueFields;
            string labelField = m_labelField;
            string[] tipFields = m_tipFields;
            string keyLabelField = m_keyLabelField;
            string[] xvalueFields = m_xvalueFields;
            string[] fromFields = m_fromFields;
            m_dataSource.ApplyKnowledge(ref valueFields, ref labelField, ref tipFields, ref keyLabelField);
            if (tipFields != null && tipFields != m_tipFields) {
                m_tipFields = tipFields;
            }
            if (usedFields != null) {
                if (valueFields != null) {
                    if (m_valueFields == null) {
                        m_valueFields = valueFields;
                    }
                    foreach (string field in valueFields) {
                        usedFields.Add(field);
                    }
                }
                if (fromFields != null) {
                    foreach (string field in fromFields) {
                        usedFields.Add(field);
                    }
                }
                if (xvalueFields != null) {
                    foreach (string field in xvalueFields) {
                        usedFields.Add(field);
                    }
                }
                if (labelField != null) {
                    if (m_labelField == null) {
                        m_labelField = labelField;
                    }
                    usedFields.Add(labelField);
                }
                if (keyLabelField != null) {
                    usedFields.Add(keyLabelField);
                }
                if (tipFields != null) {
                    foreach (string field in tipFields) {
                        usedFields.Add(field);
                    }
                }
                if (m_rowHeadingFields != null) {
                    foreach (string field in m_rowHeadingFields) {
                        usedFields.Add(field);
                    }
                }
                if (m_colHeadingFields != null) {
                    foreach (string field in m_colHeadingFields) {
                        usedFields.Add(field);
                    }
                }
            }
            // Subclasses receive the values that include what the data source supplied, even those
            // not stored on this instance.
            ApplyDataSettings(valueFields, labelField, tipFields, keyLabelField, xvalueFields, fromFields);
        }

        public virtual Size DefaultSize {
            get {
                return new Size(518, 320);
            }
        }
        #region GPAN

        /// <summary>
        /// Builds the context menu. It holds a Floating toggle when the presenter mode has the
        /// Collapsed bit (disabled on glass), Refresh, a Size submenu, and Close when the Shown bit
        /// is set. Icons come from one image strip: index 0 for Refresh and 1 for Close.
        /// </summary>
        internal ToolStripDropDownMenu BuildMenu() {
            ToolStripDropDownMenu menu = new ToolStripDropDownMenu();
            ToolStripItemCollection items = menu.Items;
            ImageList images = new ImageList();
            images.ImageSize = new Size(16, 16);
            images.Images.AddStrip(Resources.Icons);
            if ((m_globalInfo.ChartHolder.Mode & Visibility.Collapsed) != 0) {
                string floatingText = Resources.Floating;
                ToolStripMenuItem floatingItem = new ToolStripMenuItem(floatingText, null, new EventHandler(this.OnFloating));
                floatingItem.Name = floatingText;
                items.Add(floatingItem);
                if (m_globalInfo.Floating) {
                    floatingItem.Checked = true;
                }
                if (m_globalInfo.IsGlass) {
                    floatingItem.Enabled = false;
                }
            }
            items.Add(Resources.Refresh, images.Images[0], new EventHandler(this.OnRefresh));
            ToolStripMenuItem sizeItem = new ToolStripMenuItem(Resources.Size);
            items.Add(sizeItem);
            ToolStripItemCollection sizeItems = sizeItem.DropDownItems;
            sizeItem.DropDownOpening += new EventHandler(this.OnSizeOpening);
            ResourceManager resourceManager = Resources.ResourceManager;
            EventHandler onSize = new EventHandler(this.OnSize);
            PredefinedSize smallest = PredefinedSize.Icon;
            // In SidebarMagnify mode the sizes below Smaller are left out.
            if (m_globalInfo.RunningMode == RunningMode.SidebarMagnify) {
                smallest = PredefinedSize.Smaller;
            }
            for (PredefinedSize predefined = PredefinedSize.Larger; predefined >= smallest; predefined = predefined - 1) {
                // Each menu text is read from the resource named "Size" plus the enum member name,
                // and the member itself is kept in Tag for OnSize.
                string text = resourceManager.GetString("Size" + predefined.ToString());
                ToolStripMenuItem item = new ToolStripMenuItem(text, null, onSize);
                item.Tag = predefined;
                sizeItems.Add(item);
            }
            if ((m_globalInfo.ChartHolder.Mode & Visibility.Shown) != 0) {
                items.Add(Resources.Close, images.Images[1], new EventHandler(this.OnClose));
            }
            images.Dispose();
            return menu;
        }

        /// <summary>
        /// Checks the entry matching the current size each time the submenu opens, so the check
        /// marks follow size changes made elsewhere.
        /// </summary>
        private void OnSizeOpening(object sender, EventArgs e) {
            ToolStripMenuItem menuItem = (ToolStripMenuItem) sender;
            PredefinedSize predefinedSize = m_globalInfo.PredefinedSize;
            foreach (ToolStripMenuItem item in menuItem.DropDownItems) {
                item.Checked = (PredefinedSize) item.Tag == predefinedSize;
            }
        }

        private void OnSize(object sender, EventArgs e) {
            m_globalInfo.PredefinedSize = (PredefinedSize) ((ToolStripMenuItem) sender).Tag;
        }   

        private void OnClose(object sender, EventArgs e) {
            m_globalInfo.Close();
        }

        private void OnRefresh(object sender, EventArgs e) {
            this.Refresh(-1, AccessFlags.Execute);
        }

        /// <summary>
        /// Handles both MenuItem and ToolStripMenuItem senders. It re-attaches events on the
        /// non-main path before the new floating state is applied.
        /// </summary>
        private void OnFloating(object sender, EventArgs e) {
            m_globalInfo.Floating = !m_globalInfo.Floating;
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null) {
                menuItem.Checked = m_globalInfo.Floating;
            }
            ToolStripMenuItem toolStripItem = sender as ToolStripMenuItem;
            if (toolStripItem != null) {
                toolStripItem.Checked = m_globalInfo.Floating;
            }
            this.AttachEvents(false, true);
            m_globalInfo.ApplyFloating();
        }
        #endregion GPAN

        /// <summary>
        /// Returns true when no customizer is present and false when the present one already
        /// targets newSize. Otherwise the customizer is disabled with the visual flag, replaced by
        /// its owner, and true is returned.
        /// </summary>
        protected bool RemoveCustomizerForPredefined(PredefinedSize newSize, bool visual) {
            CustomizerBase customizer = m_customizer as CustomizerBase;
            if (customizer == null) {
                return true;
            }
            if (customizer.Apply == newSize) {
                return false;
            }
            ((IToolbarState) customizer).SetEnabled(visual);
            m_customizer = customizer.Owner;
            return true;
        }

        protected bool SupportsDrillDown {
            get {
                // True only when a data source exists and its DrillDownFlags include Enabled.
                return m_dataSource != null && (m_dataSource.DrillDownFlags & DrillDownFlags.Enabled) != 0;
            }
        }

        #region IDataSourceHost Members

        string[] IDataSourceHost.UsedFields {
            get { return m_usedFields; }
        }

        string[] IDataSourceHost.ValueFields {
            get { return m_valueFields; }
            set { m_valueFields = value; }
        }

        /// <summary>
        /// Warnings are dropped when no ambient host is set.
        /// </summary>
        void IDataSourceHost.WriteWarning(string message) {
            if (m_ambientHost != null) {
                m_ambientHost.WriteWarning(message);
            }
        }

        #endregion
    }

}
