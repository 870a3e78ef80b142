/*
 * Acts as the abstract base for a displayed presenter: BuildSpecific creates a ChartInfo (chart or
 * map) or a GaugePresenter. It holds the window settings, the chosen field names and the data
 * source, and it drives how data is fetched and applied. Refresh fills one shared DataRequestState
 * and either starts a long-lived worker thread or wakes it. The worker calls GetData and hands the
 * result to ProcessData, either by signalling a thread that waits or through Control.Invoke;
 * ProcessData then passes the data to the subclass's ReadData or AddData. Templates and
 * personalization files are XML: the subclass writes or reads its own part, and SerializeTemplate
 * adds or reads a Window element through SerializeCore. An optional timer started by ApplySettings
 * repeats Refresh at the refresh interval.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Subclasses supply painting, their own serialization and data reading, while this base keeps
    /// the shared fields and the refresh pipeline. A GlobalInfo is required at construction,
    /// because the constructor reads its SecureText straight away.
    /// </summary>
    abstract class BaseInfo : IDataSourceHost
    {
        // Members serialized inside of GlobalInfo
        private string m_caption;
        /// <summary>
        /// Exposed as Name and persisted under "Name" by SerializeCore, except in group saves.
        /// Setting it through the property marks DirtyFlags2.Name, so a KeepChanges import later
        /// puts the user's value back.
        /// </summary>
        private string m_modelessName;
        /// <summary>
        /// Zero means no timed refresh: ApplySettings starts the timer only for a nonzero interval,
        /// and ShouldSerializeRefreshInterval reports false for zero. Below one minute,
        /// FormatTimeUsingRefresh adds seconds to displayed times, and a KeepConnection of Auto
        /// keeps the source open.
        /// </summary>
        private TimeSpan m_refreshInterval;
        private bool m_refreshEnabled;

        // Members not serialized
        protected GlobalInfo m_globalInfo;

        /// <summary>
        /// Holds every field name the current settings touch. CalculateUsedFields rebuilds it
        /// through SetupDataSettings, and the data source reads it through
        /// IDataSourceHost.UsedFields.
        /// </summary>
        internal string[] m_usedFields;
        /// <summary>
        /// GetValueObject reads only the first entry. When no entry is set, GetValueObject may
        /// choose a property itself and store it here for later calls.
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
        /// When true, ProcessData hands each result to AddData instead of ReadData. Assigning
        /// DataSource clears it, and runtime serialization stores it as "AddData".
        /// </summary>
        internal bool m_addData;
        internal bool m_refreshOnLoad;
        /// <summary>
        /// Stays true until the first ReadData after construction or after a new source, so that
        /// call receives ReadFlags.FirstTime. A runtime load clears it, because the restored
        /// presenter already had data.
        /// </summary>
        private bool m_firstData;
        internal IDataSource m_dataSource;
        /// <summary>
        /// Set once in the constructor to the source cast to DataHost, or null. It supplies the
        /// base path for resolving template paths and the target for error messages. The DataSource
        /// setter does not change it.
        /// </summary>
        internal DataHost m_dataInfo;
        internal double m_aspectRatio;
        internal string m_template;

        internal Control m_control;
        /// <summary>
        /// Records which window settings were assigned through their properties. After a
        /// KeepChanges import, SerializeTemplate uses these flags to decide which settings revert
        /// to the values held before the import.
        /// </summary>
        private DirtyFlags2 m_dirtyFlags;
        internal ChartCustomizer m_customizer;
        private IAmbientHost m_ambientHost;
        /// <summary>
        /// Set when a new source is assigned, or before a refresh-on-load. The next ReadData then
        /// also gets Highlight and ResetData, and ProcessData clears the flag at that point.
        /// </summary>
        protected bool m_newData;
        protected bool m_waitingForData;
        /// <summary>
        /// Holds Auto, True or False. ShouldKeepConnection turns Auto into a decision from the
        /// refresh settings, and ProcessData closes the source after each read unless the answer is
        /// true.
        /// </summary>
        private TriState m_keepConnection;

        // Members for IsError()
        protected Size m_errorLastSize;
        /// <summary>
        /// The largest predefined size that fits inside m_errorLastSize, computed by CalcPredefined
        /// through FindApproximatePredefined.
        /// </summary>
        protected PredefinedSize m_approxPredefined;
        protected int m_errorY;
        /// <summary>
        /// Written as GadgetVersion. For personalization imports, CheckTemplateVersion rejects a
        /// file whose stored GadgetVersion is lower than this value.
        /// </summary>
        private int m_version;

        // Members for SafeString
        protected ISecureText m_secureText;

        // Members for Refresh
        private Timer m_timer;
        /// <summary>
        /// Time of the last successful read; it is DateTime.MinValue until a read happens.
        /// ApplySettings uses it to shorten the first timer tick so that ticks stay one interval
        /// apart from the last read.
        /// </summary>
        protected DateTime m_lastReadData;
        private Exception m_lastError;
        /// <summary>
        /// True while the timer runs on a shortened first interval. OnTimer puts back the full
        /// interval on the first tick and then clears the flag.
        /// </summary>
        private bool m_timerModified;

        // Members and subroutines for Threading
        private System.Threading.Thread m_dataThread;
        /// <summary>
        /// Wakes the worker thread for another request. Refresh sets it once the thread exists.
        /// RemoveSettings sets it after raising Shutdown, so the thread leaves its wait and can
        /// end.
        /// </summary>
        private System.Threading.ManualResetEvent m_dataEvent;

        /// <summary>
        /// The single request object shared with the worker thread. Refresh overwrites its fields
        /// in place for each request, so the worker and ProcessData always see the latest item,
        /// flags and target control rather than a queue of requests.
        /// </summary>
        private DataRequestState m_dataState;

        #region Abstract
        /// <summary>
        /// Called by ProcessData with the fetched data and flags that say why it was read. The base
        /// always passes null for properties.
        /// </summary>
        public abstract void ReadData(
            Object data,
            CredentialCache properties,
            ReadFlags flags);
        /// <summary>
        /// Used instead of ReadData whenever m_addData is set; no ReadFlags are passed on this
        /// path.
        /// </summary>
        public abstract void AddData(Object data);
        public abstract void Serialize(
            Boolean saving,
            Stream stream,
            ChartItem multiInfo,
            SerializeFlags flags);
        public abstract void PaintToGraphics(
            Graphics g,
            Rectangle r,
            Boolean transparent,
            Boolean error);
        public abstract Boolean SupportsTransparency(Color clr);
        public abstract void ResetTransparency();
        protected abstract void ExportTemplateCore(
            Stream stream,
            TemplateFlags templateFlags);
        protected abstract void ImportTemplateCore(
            Stream stream,
            TemplateFlags templateFlags);
        public abstract void AddCommands(Boolean main);
        public abstract void Init(Boolean reset, string gadgetType);
        public abstract void CreateControl();
        public abstract ChartCustomizer CreateCustomizer(Boolean thumbnail);
        public abstract Boolean TransparentInSidebar { get; }
        public abstract MaskInfo PrepareForPaintMask(
            Rectangle r,
            out Control control);
        public abstract void PaintForMask(
            Graphics g,
            Rectangle r,
            Control control,
            Color clrTransparent,
            Boolean error);
        public abstract Point ErrorLocation(Boolean multiUI, int requiredHeight);
        public abstract void ExportImage(Boolean bitmap, string target, Size size);
        public abstract Boolean ChangeMask { get; }
        public abstract Boolean Dirty { get; set; }
        /// <summary>
        /// Compared with the type taken from a template's root tag, so a template imports only into
        /// a matching presenter. It also names the saved root tag ValnoVo.&lt;Identifier&gt;, and
        /// BuildSpecific compares it with the requested gadget type.
        /// </summary>
        public abstract string Identifier { get; }
        public abstract BaseInfo Clone();
        public abstract ChartItem BuildMulti(string modelessName);
        public abstract DetectResult Detect(Point pt, Boolean isHovering);
        public abstract Object GetService(Type type);
        public abstract Size ApplyPredefined(
            PredefinedSize predefSize,
            PredefinedSize oldSize,
            ApplyFlags action);
        /// <summary>
        /// FindApproximatePredefined calls this for each candidate to test whether that predefined
        /// size fits.
        /// </summary>
        public abstract Size GetPredefinedSize(PredefinedSize predefSize);
        public abstract void ShowErrorChanged();
        #endregion Abstract

        #region Construction
        /// <summary>
        /// globalInfo must not be null, since its SecureText is read here. dataSource may be null;
        /// m_dataInfo is set only when the source is also a DataHost. The aspect ratio starts at 0
        /// and no customizer exists yet.
        /// </summary>
        public BaseInfo(GlobalInfo globalInfo, IDataSource dataSource)
        {
            m_globalInfo = globalInfo;
            m_dataSource = dataSource;
            m_dataInfo = dataSource as DataHost;
            m_secureText = globalInfo.SecureText;
            m_firstData = true;
            m_aspectRatio = 0;
            m_customizer = null;
            m_xvalueFields = null;
        }

        internal IAmbientHost AmbientHost
        {
            get { return m_ambientHost; }
            set { m_ambientHost = value; }
        }

        static internal void BuildSpecificMap(ChartInfo chartInfo)
        {
            chartInfo.CreateControl();
            ChartInfo.ConfigureMap(chartInfo.m_map, true);
        }

        /// <summary>
        /// Returns the presenter for a gadget type string, reusing currInfo when it already fits. A
        /// null or empty string, or "Chart" or "Map" in any case, yields a ChartInfo. Any other
        /// string yields a GaugePresenter, whose gauge type comes from ParseGaugeType. For example,
        /// a current GaugePresenter asked for a different gauge type is kept, but its control is
        /// rebuilt; asked for the same type, it is returned untouched.
        /// </summary>
        static internal BaseInfo BuildSpecific(GlobalInfo globalInfo, string gadgetType, BaseInfo currInfo)
        {
            if (String.IsNullOrEmpty(gadgetType) ||
                String.Compare(gadgetType, "Chart", true) == 0 ||
                String.Compare(gadgetType, "Map", true) == 0)
            {
                // The reuse test compares Identifier with the requested string by ordinary,
                // case-sensitive equality, unlike the case-insensitive checks above. An exact
                // ChartInfo type is also required, so a subclass of ChartInfo is replaced.
                ChartInfo chartInfo; if (currInfo != null
                    && currInfo.GetType() == typeof(ChartInfo)
                    && currInfo.Identifier == gadgetType)
                {
                    chartInfo = (ChartInfo)currInfo;
                }
                else
                {
                    chartInfo = new ChartInfo(globalInfo, null);
                }

                // Map mode is set on every path, including a reused ChartInfo, from whether the
                // type equals "Map" in any case. An empty type therefore means chart mode.
                chartInfo.SetMapMode(String.Compare(gadgetType, "Map", true) == 0);

                if (chartInfo.IsMapMode())
                {
                    BuildSpecificMap(chartInfo);
                }

                return chartInfo;
            }
            else
            {
                // An exact type check, so a subclass of GaugePresenter is never reused and a new
                // GaugePresenter replaces it.
                if (currInfo != null && currInfo.GetType() == typeof(GaugePresenter))
                {
                    GaugePresenter gaugeInfo = (GaugePresenter)currInfo;
                    GaugeType type = GaugePresenter.ParseGaugeType(gadgetType);
                    if (type != gaugeInfo.m_type)
                    {
                        gaugeInfo.m_type = type;
                        gaugeInfo.CreateControl();
                    }

                    return currInfo;
                }
                else
                {
                    return new GaugePresenter(globalInfo, null, gadgetType);
                }
            }
        }

        public GlobalInfo GlobalInfo
        {
            get { return m_globalInfo; }
        }

        /// <summary>
        /// Reads "ValnoVo" while no caption has been set. ShouldSerializeCaption is true only after
        /// an explicit assignment, so the fallback text is never reported as a set value. Each
        /// assignment marks DirtyFlags2.Caption.
        /// </summary>
        [Category("Window")]
        public string Caption
        {
            get
            {
                if (m_caption == null)
                    return "ValnoVo";
                return m_caption;
            }
            set
            {
                m_caption = value;
                m_dirtyFlags |= DirtyFlags2.Caption;
            }
        }
        public Boolean ShouldSerializeCaption()
        {
            return m_caption != null;
        }

        [Category("Window"), DefaultValue(null)]
        public string Name
        {
            get
            {
                return m_modelessName;
            }
            set
            {
                m_modelessName = value;
                m_dirtyFlags |= DirtyFlags2.Name;
            }
        }


        [Category("Window")]
        public TimeSpan RefreshInterval
        {
            get
            {
                return m_refreshInterval;
            }
            set
            {
                m_refreshInterval = value;
                m_dirtyFlags |= DirtyFlags2.Refresh;
            }
        }

        [Category("Window")]
        public Boolean RefreshEnabled
        {
            get
            {
                return m_refreshEnabled;
            }
            set
            {
                m_refreshEnabled = value;
                m_dirtyFlags |= DirtyFlags2.Refresh;
            }
        }

        /// <summary>
        /// The base version always reads 0 and ignores writes; a subclass overrides it when it has
        /// styles.
        /// </summary>
        [Category("Appearance")]
        public virtual int Style
        {
            get
            {
                return 0;
            }

            set
            {
                // No-Op
            }
        }

        public Boolean ShouldSerializeRefreshInterval()
        {
            return m_refreshInterval != TimeSpan.Zero;
        }

        public virtual GadgetUI BuildUI(IGadgetHost host)
        {
            return null;
        }

        public virtual void DoCommand(ChartCommand cmd)
        {
        }

        public virtual void FakeLastKnownData()
        {
        }

        internal int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        // IsError APIS
        protected PredefinedSize FindApproximatePredefined(Size size)
        {
            // Steps down one integer value at a time from Larger to Icon and returns the first
            // size whose predefined width and height both fit inside size, which is the largest
            // that fits. Example: if Larger needs 600x400 and the next smaller size needs 300x200,
            // a size of 350x250 returns the smaller one. When nothing fits, the loop ends and Icon
            // is returned anyway.
            for (PredefinedSize predefSize = PredefinedSize.Larger;
                (int)predefSize >= (int)PredefinedSize.Icon;
                predefSize = (PredefinedSize)((int)predefSize - 1))
            {
                Size predefinedSize = this.GetPredefinedSize(predefSize);
                if (size.Width < predefinedSize.Width)
                    continue;
                if (size.Height < predefinedSize.Height)
                    continue;
                return predefSize;
            }

            return PredefinedSize.Icon; // No other choices
        }

        protected void CalcPredefined()
        {
            // Caches the holder's client size together with its matching predefined size for the
            // error display. ChartHolder must be non-null when this runs.
            m_errorLastSize = m_globalInfo.ChartHolder.ClientSize;
            m_approxPredefined = FindApproximatePredefined(m_errorLastSize);
        }

        #endregion Construction

        #region Workspace methods
        /// <summary>
        /// Wires only the keyboard shortcut handler, and m_control must exist. Each call with
        /// attach true adds one more subscription, and each detach removes one.
        /// </summary>
        public virtual void AttachEvents(Boolean main, Boolean attach)
        {
            if (attach)
            {
                m_control.KeyDown += this.OnKeyDown;
            }
            else
            {
                m_control.KeyDown -= this.OnKeyDown;
            }
        }

        public virtual void ChangeCursor(Cursor cursor)
        {
            m_control.Cursor = cursor;
        }

        /// <summary>
        /// F5 refreshes the current item with a wait cursor, whatever modifiers are held. The other
        /// shortcuts need Ctrl: Right and Left move to the next or previous item, Home and End load
        /// the first and last item, W removes the current item unless it is the only one, C copies,
        /// and Ctrl+Shift+A opens the options dialog modally over the control's parent.
        /// </summary>
        internal void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                Refresh(-1, RefreshFlags.Cursor);
                return;
            }

            if (!e.Control)
                return;

            if (e.KeyCode == Keys.Right)
            {
                m_globalInfo.MoveCurrent(+1);
            }
            else if (e.KeyCode == Keys.Left)
            {
                m_globalInfo.MoveCurrent(-1);
            }
            else if (e.KeyCode >= Keys.D1 && e.KeyCode <= Keys.D9)
            {
                // Keys.D1 through Keys.D9 are consecutive key codes, so Ctrl+1 loads index 0 and
                // Ctrl+3 loads index 2.
                m_globalInfo.LoadMulti((int)e.KeyCode - (int)Keys.D1, LoadFlags.None);
            }
            else if (e.KeyCode == Keys.Home)
            {
                m_globalInfo.LoadMulti(0, LoadFlags.None);
            }
            else if (e.KeyCode == Keys.End)
            {
                m_globalInfo.LoadMulti(m_globalInfo.Items.Count - 1, LoadFlags.None);
            }
            else if (e.KeyCode == Keys.W)
            {
                if (m_globalInfo.Items.Count > 1)
                    m_globalInfo.RemoveItem(m_globalInfo.CurrentChart);
            }
            else if (e.KeyCode == Keys.C)
            {
                m_globalInfo.Copy();
            }
            else if (e.KeyCode == Keys.A && e.Shift)
            {
                OptionsDialog dialog = new OptionsDialog();
                dialog.ShowDialog(m_control.Parent);
            }
        }

        /// <summary>
        /// Called when something is changed internally 
        /// and the Chart has to be updated
        /// </summary>
        /// <param name="control">Chart</param>
        public virtual void OnModified(Control control)
        {
        }

        /// <summary>
        /// With a template name, the path is resolved for saving, and the output is built in a
        /// private MemoryStream; SerializeTemplate then writes the final XML to the file at that
        /// path, and the stream argument is not used. With a null name, everything is written into
        /// the given stream. That stream must be readable, writable and seekable, since
        /// SerializeTemplate reloads it from position 0 and rewrites it in place.
        /// </summary>
        public void ExportTemplate(
            string template,
            Stream stream,
            TemplateFlags templateFlags)
        {
            MemoryStream memoryStream = null;
            if (template != null)
            {
                template = FixTemplatePath(template, templateFlags, m_dataInfo, true);

                memoryStream = new MemoryStream();
                stream = memoryStream;
            }

            // The object PreSerialize returns is passed back unchanged to PostSerialize, so an
            // override can carry state across the export.
            object obj = this.PreSerialize(true, true);

            // The subclass writes its own XML first. SerializeTemplate then loads that XML,
            // appends a Window element with the shared settings, and rewrites the whole document
            // under a ValnoVo.<Identifier> root.
            ExportTemplateCore(stream, templateFlags);
            SerializeTemplate(true, stream, template, templateFlags);

            this.PostSerialize(true, obj, true);

            if (memoryStream != null)
            {
                memoryStream.Dispose();
            }
        }

        public Boolean ImportTemplate(
            string template,
            TemplateFlags templateFlags)
        {
            return ImportTemplate(template, templateFlags, null);
        }

        /// <summary>
        /// Returns false only when the resolved file does not exist, reporting it unless HideErrors
        /// is set. A file of another presenter type is skipped without a message. Errors while
        /// importing are reported through m_dataInfo unless HideErrors is set, and the result is
        /// still true in those cases.
        /// </summary>
        public Boolean ImportTemplate(
            string template,
            TemplateFlags templateFlags,
            EventHandler preProcess)
        {
            string path = this.FixTemplatePath(template, templateFlags);

            if (!File.Exists(path))
            {

                if ((templateFlags & TemplateFlags.HideErrors) == 0 && m_dataInfo != null)
                {
                    m_dataInfo.Message(
                        true,
                        String.Format(
                            PresenterResources.TemplateNotFound, path));
                }
                return false;
            }

            FileStream fileStream = File.OpenRead(path);
            try
            {
                try
                {
                    // The root tag decides the type. GetTypeFromTemplate restores the stream
                    // position, so the import below starts at the beginning of the file.
                    if (GetTypeFromTemplate(fileStream) == this.Identifier)
                    {
                        ImportTemplate(fileStream, templateFlags, preProcess);

                    }
                }
                catch (Exception ex)
                {
                    if ((templateFlags & TemplateFlags.HideErrors) == 0 && m_dataInfo != null)
                    {
                        // For an InvalidOperationException that has an inner exception, the inner
                        // exception's message is shown instead of the wrapper's.
                        if (ex is InvalidOperationException)
                        {
                            if (ex.InnerException != null)
                                ex = ex.InnerException;
                        }

                        m_dataInfo.Message(
                            true,
                            ex.Message);
                    }
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the whole stream as XML with external resolution turned off. It returns false only
        /// when Window/GadgetVersion exists and parses to a number below m_version; a missing
        /// element counts as current. For example, a file at version 2 with m_version 3 returns
        /// false. A non-numeric version makes int.Parse throw, and the caller then goes on with the
        /// import.
        /// </summary>
        Boolean CheckTemplateVersion(Stream stream)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(stream);
            XmlElement element = doc.DocumentElement["Window"];
            if (element != null)
            {
                XmlElement verElement = element["GadgetVersion"];
                if (verElement != null)
                {
                    int version = int.Parse(verElement.InnerText.Trim());
                    if (version < m_version)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only personalization imports check the version. The stream must be seekable, because its
        /// position is saved and restored around the check so the later readers start where the
        /// caller left it. If the check throws, the import still continues.
        /// </summary>
        public void ImportTemplate(Stream stream,
            TemplateFlags templateFlags,
            EventHandler preProcess)
        {
            if ((templateFlags & TemplateFlags.Personalize) != 0)
            {
                long pos = stream.Position;
                try
                {
                    if (!CheckTemplateVersion(stream))
                    {
                        return;
                    }
                }
                catch { }
                finally
                {
                    stream.Position = pos;
                }
            }

            // preProcess runs after the version check and before anything is read, so it is
            // skipped when an outdated personalization file is rejected.
            if (preProcess != null)
                preProcess(this, EventArgs.Empty);

            object obj = this.PreSerialize(false, true);

            this.ImportTemplateCore(stream, templateFlags);

            // The shared Window settings are read unless NoSource is set without CopyData. If
            // reading them leaves no source (SerializeData clears it when the Data entry is
            // empty), the previous source is put back; a non-null replacement read from the
            // template is kept.
            if ((templateFlags & TemplateFlags.NoSource) == 0
                || (templateFlags & TemplateFlags.CopyData) != 0)
            {
                IDataSource saved = this.m_dataSource;

                SerializeTemplate(false, stream, null, templateFlags);

                if (this.m_dataSource == null)
                    this.m_dataSource = saved;
            }

            this.PostSerialize(false, obj, true);
        }

        /// <summary>
        /// A zero width or height falls back to the form size, then to the current control's size.
        /// Example: PaintToBitmap(0, 200, false) with a form 400 wide gives a 400x200 bitmap. If
        /// both fallbacks are also zero, the Bitmap constructor throws ArgumentException. The
        /// caller owns the returned bitmap.
        /// </summary>
        public Bitmap PaintToBitmap(int width, int height, Boolean error)
        {
            if (width == 0)
            {
                Size formSize = m_globalInfo.FormSize;
                width = formSize.Width;
                if (width == 0 && m_control != null)
                {
                    width = m_control.Width;
                }
            }

            if (height == 0)
            {
                height = m_globalInfo.FormSize.Height;
                if (height == 0 && m_control != null)
                {
                    height = m_control.Height;
                }
            }


            Bitmap bmp = new Bitmap(width, height);

            Graphics g = Graphics.FromImage(bmp);
            PaintToGraphics(g, new Rectangle(0, 0, width, height), false, error);
            g.Dispose();
            return bmp;
        }

        /// <summary>
        /// Puts a bitmap of the current control on the data object first. It then tries to add the
        /// exported template, including data-source settings since CopyData is set, as a
        /// CustomItem. Any failure in that second step is swallowed, leaving just the bitmap.
        /// m_control must be non-null.
        /// </summary>
        public void CopyData(IDataObject dataObject)
        {
            Bitmap bmp = this.PaintToBitmap(m_control.Width, m_control.Height, false);
            dataObject.SetData(DataFormats.Bitmap, bmp);
            try
            {
                MemoryStream memStream = new MemoryStream();
                ExportTemplate(
                    null,
                    memStream,
                    TemplateFlags.CopyData);

                // ExportTemplate leaves the stream positioned at the end of the XML it wrote, so
                // the stream is rewound before its text is read.
                memStream.Position = 0;

                StreamReader reader = new StreamReader(memStream);
                string text = reader.ReadToEnd();

                CustomItem item = new CustomItem(text);
                dataObject.SetData(CustomItem.DataFormat.Name, item);
            }
            catch
            {
            }
        }

        public virtual void ForceTransparency()
        {
        }

        public virtual void MakeInteractive(Boolean enable, Boolean modifyItem)
        {
        }

        /// <summary>
        /// The control is disposed and the timer and worker are stopped only when dispose is true
        /// and a control exists. The control reference is dropped in every case.
        /// </summary>
        public virtual void Close(Boolean dispose)
        {
            if (dispose && m_control != null)
            {
                m_control.Dispose();
                this.RemoveSettings();
            }

            m_control = null;
        }

        /// <summary>
        /// Swaps in the new control without disposing the old one or detaching its events; the
        /// caller receives the old control and is responsible for it.
        /// </summary>
        public virtual Control ReplaceControl(Control control)
        {
            Control oldControl = m_control;
            m_control = control;
            return oldControl;
        }

        public virtual int SnapshotHeight
        {
            get
            {
                return 0;
            }
        }

        public Boolean IsWaitingForData
        {
            get
            {
                return m_waitingForData;
            }
        }

        public virtual void WaitingForData()
        {
            m_waitingForData = true;
        }

        internal ISecureText SecureText
        {
            get
            {
                return m_secureText;
            }
            set
            {
                m_secureText = value;
            }
        }

        /// <summary>
        /// Reloads this presenter from a stored ChartItem, choosing by what the item holds. A Clsid
        /// stream is deserialized fully with Serialize. A Template stream is imported as a
        /// template, after which personalization and data are loaded. Otherwise the presenter is
        /// reset to defaults for the item's view name. Field names are cleared first, so no field
        /// list from the previous item survives, and the Floating setting read at the start is
        /// written back at the end.
        /// </summary>
        public virtual void LoadMulti(ChartItem multiInfo, int pos, LoadFlags flags)
        {
            CleanupDataFields();
            Boolean floating = m_globalInfo.Floating;
            if (multiInfo.Clsid != null)
            {
                Stream textStream = m_globalInfo.DataHandler.Stream(multiInfo.Clsid);
                // Each stored stream has its own secure-text context. It is swapped in only for
                // the read and restored in finally, together with closing the stream, even if
                // deserialization throws.
                ISecureText oldText = this.m_secureText;
                this.m_secureText = multiInfo.ClsidText;
                try
                {
                    Serialize(false, textStream, multiInfo, 0);
                }
                finally
                {
                    this.m_secureText = oldText;
                    textStream.Close();
                }
            }
            else if (multiInfo.Template != null)
            {
                Stream templateStream = m_globalInfo.DataHandler.Stream(multiInfo.Template);
                ISecureText oldText = this.m_secureText;
                this.m_secureText = multiInfo.TemplateText;
                try
                {
                    // NoSource together with CopyData still makes SerializeTemplate read the
                    // Window settings, including the data source. CheckSource is handed to the XML
                    // reader.
                    ImportTemplate(templateStream, TemplateFlags.NoSource | TemplateFlags.CheckSource | TemplateFlags.CopyData, null);
                }
                finally
                {
                    this.m_secureText = oldText;
                    templateStream.Close();
                }
                if (m_globalInfo.RunningMode == RunningMode.DesktopInteractive)
                    LoadPersonalized(true);
                if (m_dataSource != null && m_dataSource.HasData)
                {
                    // A delayed load only marks the presenter as waiting, and not even that in
                    // Preview mode. Otherwise the data is read synchronously, so the item is
                    // complete when this returns. In configure mode a read error is shown to the
                    // user; outside it the exception reaches the caller.
                    if ((flags & LoadFlags.Delayed) != 0)
                    {
                        if (m_globalInfo.RunningMode != RunningMode.Preview)
                            WaitingForData();
                    }
                    else
                    {
                        try
                        {
                            Refresh(pos, RefreshFlags.Synchronous);
                        }
                        catch (Exception e)
                        {
                            if (m_globalInfo.Configure)
                            {
                                Helpers.ReportError(m_globalInfo.Form, null, e, PresenterResources.ErrorReadingData);
                            }
                            else
                                throw;
                        }
                    }
                }
            }
            else
            {
                // Init runs first with reset true; InitializeMembers then clears the name, the
                // refresh settings and the source.
                Init(true, multiInfo.GetViewName());
                this.InitializeMembers();
            }

            m_globalInfo.Floating = floating;

            // Commands are added, with main false, only when a holder exists.
            if (m_globalInfo.ChartHolder != null)
            {
                AddCommands(false);
            }
        }

        public virtual Boolean OnComponentChanged(MemberDescriptor member, object oldValue, object newValue)
        {
            return false;
        }

        /// <summary>
        /// Starts or retimes the refresh timer when a nonzero interval is enabled and the source
        /// has data; it does not stop an existing timer when these conditions fail. After an
        /// earlier read, the first tick is placed one interval after that read. For a 60-second
        /// interval and a read 45 seconds ago, it comes in 15 seconds; if the interval has already
        /// passed, it comes in 100 ms. OnTimer then restores the full interval.
        /// </summary>
        public void ApplySettings()
        {
            if (RefreshInterval != TimeSpan.Zero
                && RefreshEnabled
                && m_dataSource != null
                && m_dataSource.HasData)
            {
                if (m_timer == null)
                {
                    m_timer = new Timer();
                    m_timer.Tick += OnTimer;
                }
                m_timer.Interval = (int)m_refreshInterval.TotalMilliseconds;
                if (m_lastReadData != DateTime.MinValue)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan diff = now - m_lastReadData;
                    if (diff > m_refreshInterval)
                    {
                        m_timer.Interval = 100;
                    }
                    else
                    {
                        TimeSpan remain = m_refreshInterval - diff;
                        m_timer.Interval = (int)remain.TotalMilliseconds;
                    }
                    m_timerModified = true;
                }
                else
                {
                    m_timerModified = false;
                }
                m_timer.Enabled = true;
            }
        }

        /// <summary>
        /// Disposes the timer, then asks the worker to stop. Shutdown is set on the shared state
        /// before the wake event fires, so the woken worker sees it and leaves its loop. The
        /// references are dropped without waiting for the thread to finish, and exceptions from
        /// this part are ignored.
        /// </summary>
        public void RemoveSettings()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
                m_timer.Enabled = false;
                m_timer.Tick -= new EventHandler(OnTimer);
                m_timer.Dispose();
                m_timer = null;
            }

            try
            {
                if (m_dataState != null)
                {
                    m_dataState.Shutdown = true;
                    m_dataState = null;
                }

                if (m_dataEvent != null)
                {
                    m_dataEvent.Set();
                    m_dataEvent = null;
                }

                m_dataThread = null;
            }
            catch { };
        }

        /// <summary>
        /// Runs on the worker thread for asynchronous refreshes. It returns null when there is no
        /// source.
        /// </summary>
        public Object GetData()
        {
            if (m_dataSource == null)
                return null;

            return m_dataSource.GetData(null);
        }

        private void CleanupDataFields()
        {
            m_valueFields = null;
            m_usedFields = null;
            m_tipFields = null;
            m_xvalueFields = null;
            m_labelField = null;
            m_fromFields = null;
        }

        /// <summary>
        /// Assigning a source resets the first-read and new-data flags, turns off add mode, forgets
        /// the field choices and starts a refresh with no flags. A running worker fetches from the
        /// new source on its next pass, but on shutdown it closes the source that was current when
        /// it started.
        /// </summary>
        public IDataSource DataSource
        {
            get
            {
                return m_dataSource;
            }
            set
            {
                m_dataSource = value;

                m_newData = true;
                m_firstData = true;
                m_addData = false;
                CleanupDataFields();
                Refresh(-1, 0);
            }
        }

        public Exception LastReadError
        {
            get { return m_lastError; }
            set { m_lastError = value; }
        }

        public DateTime LastReadData
        {
            get { return m_lastReadData; }
            set { m_lastReadData = value; }
        }

        /// <summary>
        /// Intervals under one minute, including zero, show seconds. "hh" is the 12-hour clock, so
        /// 14:05 is shown as 02:05.
        /// </summary>
        internal string FormatTimeUsingRefresh(DateTime dateTime)
        {
            string format = "hh:mm";
            if (m_refreshInterval.TotalMinutes < 1)
                format = "hh:mm:ss";

            return dateTime.ToString(format);
        }

        /// <summary>
        /// On the first tick after ApplySettings shortened the interval, the full refresh interval
        /// is restored. Errors while setting it are ignored so the refresh below still runs.
        /// </summary>
        private void OnTimer(object sender, EventArgs args)
        {
            if (m_timerModified)
            {
                m_timerModified = false;
                try
                {
                    m_timer.Interval = (int)m_refreshInterval.TotalMilliseconds;
                }
                catch
                {
                }
            }

            Refresh(-1, 0);
        }

        /// <summary>
        /// Issues a data request for an item, where -1 means the current chart. It does nothing
        /// when data use is off globally or when there is no control or source. The request is
        /// synchronous when asked for, or when there is no holder control with a window handle to
        /// marshal back to. In that case this thread blocks until the worker has fetched, and
        /// ProcessData runs here. Otherwise the worker calls ProcessData through Invoke on the
        /// holder control.
        /// </summary>
        public void Refresh(int currentItem, RefreshFlags flags)
        {
            if (!GlobalInfo.UseData)
            {
                return;
            }

            if (m_control == null || m_dataSource == null)
                return;

            if (currentItem == -1)
                currentItem = m_globalInfo.CurrentChart;

            // Created once and reused. A request made while the worker is still fetching
            // overwrites the same object, so only the newest request's item and flags take effect.
            if (m_dataState == null)
                m_dataState = new DataRequestState();

            m_dataState.CurrentItem = currentItem;
            // The control's type is recorded so ProcessData can drop a result when the control was
            // replaced by another kind while the read ran.
            m_dataState.Type = m_control.GetType();
            m_dataState.Flags = flags;

            if ((flags & RefreshFlags.Cursor) != 0)
            {
                ChangeCursor(Cursors.WaitCursor);
                m_dataState.UseWait = true;
            }
            else
            {
                m_dataState.UseWait = false;
            }

            ChartHolder holder = m_globalInfo.ChartHolder;
            if (holder != null)
                m_dataState.Ctrl = holder.GetControl();

            m_dataState.Synchronous = (flags & RefreshFlags.Synchronous) != 0 ||
                (m_dataState.Ctrl == null || !m_dataState.Ctrl.IsHandleCreated);

            if (m_dataEvent == null)
                m_dataEvent = new System.Threading.ManualResetEvent(false);

            // A new event for each synchronous request; it is closed and cleared after the wait
            // below.
            if (m_dataState.Synchronous)
                m_dataState.SynchronousEvent = new System.Threading.ManualResetEvent(false);

            // The thread starts on the first request and fetches at once; later requests wake it
            // through m_dataEvent instead of starting another thread.
            if (m_dataThread == null)
            {
                System.Threading.ThreadStart threadStart = new System.Threading.ThreadStart(ThreadWorker);
                m_dataThread = new System.Threading.Thread(threadStart);
                m_dataThread.Start();
            }
            else
            {
                m_dataEvent.Set();
            }

            if (m_dataState.Synchronous)
            {
                m_dataState.SynchronousEvent.WaitOne();
                m_dataState.SynchronousEvent.Close();
                m_dataState.SynchronousEvent = null;
                ProcessData(m_dataState, EventArgs.Empty);
            }
        }

        void ThreadWorker()
        {
            // Make a shallow copy anything we use so they're constant
            System.Threading.ManualResetEvent dataEvent = m_dataEvent;
            // The loop runs for the life of the presenter: fetch, deliver, wait to be woken,
            // repeat. Delivery either signals the synchronous event or invokes ProcessData on the
            // holder control, and delivery errors are swallowed so the thread survives. The thread
            // leaves when Shutdown is set, right after a fetch or after being woken, and then
            // closes the source captured here.
            DataRequestState state = m_dataState;

            IDataSource source = m_dataSource;

            do
            {
                OnRefreshWorkerProcess(state);
                if (state.Shutdown)
                {
                    break;
                }
                if (state.Synchronous)
                {
                    try
                    {
                        state.SynchronousEvent.Set();
                    }
                    catch (Exception)
                    {
                        // Don't let the exception kill the worker thread
                    }
                }
                else
                {
                    try
                    {
                        state.Ctrl.Invoke(new EventHandler(ProcessData), new object[] { state, EventArgs.Empty });
                    }
                    catch (Exception)
                    {
                        // Don't let the exception kill the worker thread
                    }
                }
                // WaitOne is followed by Reset. A Set that arrives while a fetch is running leaves
                // the event signalled, so that request is not lost; several Sets during one fetch
                // collapse into a single further fetch.
                dataEvent.WaitOne();
                dataEvent.Reset();
            } while (!state.Shutdown);

            if (source != null)
            {
                source.Close();
            }
        }

        // It's also called on the main thread
        void OnRefreshWorkerProcess(Object state)
        {
            // Stores either the data or the exception in the request. An error leaves Data as it
            // was, and ProcessData looks at Error first. When Data is non-null and the source is a
            // ChartDataSource, EndBulk(true) is called on it.
            DataRequestState info = (DataRequestState)state;
            try
            {
                info.Data = GetData();
                info.Error = null;
            }
            catch (Exception e)
            {
                info.Error = e;
            }
            if (info.Data != null)
            {
                ChartDataSource sdp = m_dataSource as ChartDataSource;
                if (sdp != null)
                {
                    sdp.EndBulk(true);
                }
            }
        }

        /// <summary>
        /// Redraws the holder's client area so the error display appears or disappears; it does
        /// nothing without a GlobalInfo or a holder.
        /// </summary>
        void OnErrorChanged()
        {
            if (m_globalInfo == null)
                return;

            ChartHolder holder = m_globalInfo.ChartHolder;
            if (holder != null)
                holder.RefreshClient();
        }

        /// <summary>
        /// Applies one fetched result on the thread that owns the controls. The result is dropped
        /// if the user has moved to another item, or the control was removed or replaced by another
        /// type, since the request. An error is recorded on the presenter and the current item. A
        /// success records the read time, clears the error, passes the data to AddData or ReadData
        /// and refreshes the chart. The view is redrawn only when the error state flips.
        /// </summary>
        void ProcessData(Object state, EventArgs args)
        {
            DataRequestState info = (DataRequestState)state;

            // The wait cursor is reset before the staleness check, so it is turned off even for a
            // dropped result.
            if (info.UseWait)
                ChangeCursor(Cursors.Default);

            if (m_globalInfo.CurrentChart != info.CurrentItem
                || m_control == null
                || m_control.GetType() != info.Type)
            {

                return;
            }

            Exception oldError = m_lastError;

            if (info.Error != null)
            {
                m_lastError = info.Error;

                try
                {
                    List<ChartItem> multiItems = m_globalInfo.Items;
                    // Guarded against a missing or shorter Items list; any exception while
                    // recording the error is ignored.
                    if (multiItems != null && m_globalInfo.CurrentChart < multiItems.Count)
                        multiItems[m_globalInfo.CurrentChart].LastError = m_lastError;
                }
                catch { }



                if (oldError == null)
                {
                    OnErrorChanged();
                }

                return;
            }

            m_lastReadData = DateTime.Now;
            m_lastError = null;
            try
            {
                List<ChartItem> multiItems = m_globalInfo.Items;
                if (multiItems != null && m_globalInfo.CurrentChart < multiItems.Count)
                {
                    multiItems[m_globalInfo.CurrentChart].LastError = null;
                    multiItems[m_globalInfo.CurrentChart].LastReadData = m_lastReadData;
                }
            }
            catch { }

            if (oldError != null)
            {
                OnErrorChanged();
            }

            Object data = info.Data;


            if (m_addData)
            {
                AddData(data);
            }
            else
            {
                // Example of building the flags: the first refresh after a new source, with
                // RefreshAll, starts as DataSource|Highlight|ResetData. RefreshAll then removes
                // DataSource and ResetData and adds RefreshAll, and FirstTime is added, ending as
                // Highlight|RefreshAll|FirstTime.
                ReadFlags readFlags = ReadFlags.DataSource;
                if (m_newData)
                {
                    readFlags |= ReadFlags.Highlight | ReadFlags.ResetData;
                    m_newData = false;
                }

                if ((info.Flags & RefreshFlags.RefreshAll) != 0)
                {
                    readFlags &= ~(ReadFlags.DataSource | ReadFlags.ResetData);
                    readFlags |= ReadFlags.RefreshAll;
                }

                if (m_firstData)
                {
                    m_firstData = false;
                    readFlags |= ReadFlags.FirstTime;
                }

                ReadData(data, null, readFlags);
            }

            // Outside configure mode, every applied read marks the presenter dirty.
            if (!m_globalInfo.Configure)
                Dirty = true;

            if ((info.Flags & RefreshFlags.DoNotApplyLocalSet) == 0)
                m_globalInfo.RefreshChart();

            // Closing here makes the next fetch reopen the source. ShouldKeepConnection keeps it
            // open for frequent refreshes.
            if (!ShouldKeepConnection())
            {
                if (m_dataSource != null)
                    m_dataSource.Close();
            }

            // Runs even when the connection was just closed above.
            if (m_globalInfo.ChartHolder != null)
                m_globalInfo.ChartHolder.DefaultDataView(true);

        }

        #region Always keep connection
        /// <summary>
        /// Each assignment also marks the presenter dirty; SerializeCore persists the value with
        /// Auto as its default.
        /// </summary>
        internal TriState KeepConnection
        {
            get
            {
                return m_keepConnection;
            }

            set
            {
                m_keepConnection = value;
                Dirty = true;
            }
        }

        /// <summary>
        /// Auto keeps the connection only for an enabled refresh of at most one minute: a 30-second
        /// enabled refresh keeps it, while a 5-minute one, or any disabled refresh, does not. True
        /// and False are taken as set.
        /// </summary>
        internal Boolean ShouldKeepConnection()
        {
            if (m_keepConnection == TriState.Auto)
            {
                if (!m_refreshEnabled)
                    return false;

                return m_refreshInterval <= new TimeSpan(0, 1, 0);
            }

            return m_keepConnection == TriState.True;
        }
        #endregion Always keep connection

        /// <summary>
        /// Extracts a single value: the provider's first item, narrowed to one field when the item
        /// is not a simple value. With no items, it parses the first value-field name itself as a
        /// number, int before double and otherwise 0, or returns null when no field is set. For
        /// example, an empty provider with m_valueFields {"42"} returns 42, and with {"Sales"}
        /// returns 0. Int64 and UInt64 field values come back as double.
        /// </summary>
        internal object GetValueObject(Object data)
        {
            if (data == null)
                return null;

            DravoTec.WinForms.Internal.IDataProvider dataProvider = data as DravoTec.WinForms.Internal.IDataProvider;

            Boolean gotField = m_valueFields != null && m_valueFields.Length > 0;

            if (!dataProvider.MoveNext())
            {
                if (!gotField)
                    return null;

                String str = m_valueFields[0];
                int iValue;
                if (Int32.TryParse(str, out iValue))
                    return iValue;

                double dValue;
                if (Double.TryParse(str, out dValue))
                    return dValue;

                return 0;
            }

            Object current = dataProvider.Current;
            ChartDataSource hostWithInterface = m_dataSource as ChartDataSource;

            object converted = current;
            if (hostWithInterface != null)
            {
                converted = hostWithInterface.QueryValue(current);
            }

            TypeCode typeCode = Type.GetTypeCode(converted.GetType());
            // Objects are narrowed to a field, and so are dates when a field is named. A plain
            // number or string from the source, or a date with no field set, is returned as it is
            // after the source's QueryValue.
            if (typeCode == TypeCode.Object ||
                (typeCode == TypeCode.DateTime && gotField)) // Dump dates
            {
                PropertyDescriptor property = null;

                // With a ChartDataSource, the source is asked to set the first value field through
                // this host. Otherwise the first numeric property is chosen, or else the first
                // property, and it is stored in m_valueFields for later calls.
                if (!gotField)
                {
                    if (hostWithInterface != null)
                    {
                        hostWithInterface.GetFirstValueField(this, current);
                    }
                    else
                    {
                        PropertyDescriptorCollection properties = dataProvider.GetItemProperties();
                        foreach (PropertyDescriptor pd in properties)
                        {
                            if (Helpers.IsAnyNumericType(pd.PropertyType))
                            {
                                property = pd;
                                break;
                            }
                        }

                        if (property == null && properties.Count > 0)
                            property = properties[0];

                        if (property != null)
                            m_valueFields = new String[] { property.Name };
                        else
                            return null;
                    }
                }
                else if (hostWithInterface == null)
                {
                    PropertyDescriptorCollection properties = dataProvider.GetItemProperties();
                    property = properties[m_valueFields[0]];
                }

                // Still null here when the ChartDataSource did not set a field.
                if (m_valueFields == null)
                    return null;

                Object value;
                if (hostWithInterface != null)
                {
                    value = hostWithInterface.QueryValue(current, m_valueFields[0]);
                }
                else
                {
                    if (property == null)
                        return null;

                    value = property.GetValue(current);
                }

                if (value == null)
                    return null;

                // An array is not a single value, so null is returned for it.
                if (value is Array)
                    return null;

                TypeCode typeCode2 = Type.GetTypeCode(value.GetType());
                if (typeCode2 == TypeCode.Int64)
                    return (Double)(long)value;

                if (typeCode2 == TypeCode.UInt64)
                    return (Double)(ulong)value;

                return value;
            }

            return converted;
        }

        public string FixTemplatePath(string template, TemplateFlags templateFlags)
        {
            // Uses this presenter's data host for the base path and resolves for reading, so no
            // extension is forced onto a name that does not exist.
            return FixTemplatePath(template, templateFlags, m_dataInfo, false);
        }

        /// <summary>
        /// Null and rooted paths pass through unchanged. Personalization names go into a
        /// Personalization folder under the user settings path, which is created on demand, and get
        /// ".pgt" unless that is already the extension: "abc" becomes
        /// &lt;UserPath&gt;\Personalization\abc.pgt. Other names are resolved by FixPath against
        /// the data host's base path, then the user's documents folder.
        /// </summary>
        public static string FixTemplatePath(
            string template,
            TemplateFlags templateFlags,
            DataHost dataHost,
            Boolean saving)
        {
            if (template == null)
                return null;

            if (Path.IsPathRooted(template))
                return template;

            string pathRoot;


            if ((templateFlags & TemplateFlags.Personalize) != 0)
            {
                pathRoot = Path.Combine(ValnoVo.Settings.UserPath, "Personalization");
                if (!Directory.Exists(pathRoot))
                {
                    Directory.CreateDirectory(pathRoot);
                }
                string extension = Path.GetExtension(template);
                // The extension test is case sensitive, so "x.PGT" becomes "x.PGT.pgt".
                if (extension == ".pgt")
                {
                    return Path.Combine(pathRoot, template);
                }
                else
                {
                    return Path.Combine(pathRoot, template + ".pgt");
                }
            }

            string basePath;
            return FixPath(
                template,
                ".pgt",
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                dataHost,
                saving,
                out basePath);
        }

        public string FixPath(string fileName, string defaultExtension, string defaultFolder)
        {
            string basePath;
            return FixPath(fileName, defaultExtension, defaultFolder, m_dataInfo, false, out basePath);
        }

        /// <summary>
        /// Tries, in order, the name under the data host's base path (or under the current
        /// directory when the host gives none), then that path with the default extension if the
        /// name had none, then the same two under defaultFolder; the first file that exists wins.
        /// If none exists, it returns the name combined with defaultFolder, adding the extension
        /// only when saving. Example: "report" with the documents folder and saving true gives
        /// Documents\report.pgt. basePath reports the last folder tried, or null for rooted names.
        /// </summary>
        public static string FixPath(string fileName, string defaultExtension, string defaultFolder,
            DataHost dataHost, Boolean saving, out string basePath)
        {
            if (!Path.IsPathRooted(fileName))
            {
                if (dataHost != null)
                {
                    basePath = dataHost.GetBasePath();
                    if (basePath == null)
                        basePath = Directory.GetCurrentDirectory();
                    string file = Path.Combine(basePath, fileName);
                    if (File.Exists(file))
                        return file;

                    if (String.IsNullOrEmpty(Path.GetExtension(file))) // no extension
                    {
                        file = Path.ChangeExtension(file, defaultExtension);
                        if (File.Exists(file))
                            return file;
                    }
                }
                else
                {
                    basePath = null;
                }

                if (defaultFolder != null)
                {
                    basePath = defaultFolder;
                    fileName = Path.Combine(basePath, fileName);
                    if (File.Exists(fileName))
                        return fileName;

                    if (String.IsNullOrEmpty(Path.GetExtension(fileName))) // no extension
                    {
                        string withExtension = Path.ChangeExtension(fileName, defaultExtension);
                        if (File.Exists(withExtension))
                            return withExtension;

                        if (saving)
                            fileName = withExtension;
                    }
                }
            }
            else
            {
                basePath = null;
            }

            return fileName;
        }


        /// <summary>
        /// Stores an array as &lt;name&gt;Count plus &lt;name&gt;0, &lt;name&gt;1 and so on. Saving
        /// writes the count (0 for null) and each element; loading replaces the array with a new
        /// one of the read length, filled entry by entry. Example: {"A","B"} under "ValueField"
        /// writes ValueFieldCount=2, ValueField0=A and ValueField1=B.
        /// </summary>
        static void SerializeArray(string name, Boolean saving, IPersistWrapper pers,
            ref string[] items)
        {
            int count = items == null ? 0 : items.Length;
            pers.Serialize(name + "Count", ref count, 0);
            if (count == 0 && !saving)
            {
                items = null;
            }

            if (!saving)
                items = new string[count];

            for (int i = 0; i < count; i++)
            {
                string s = saving ? items[i] : null;
                pers.Serialize(name + i.ToString(), ref s);
                if (!saving)
                    items[i] = s;
            }
        }

        /// <summary>
        /// Saving formats the current value first, because the persistence call takes the string by
        /// reference. Loading parses the stored text with ParseExact and the same format string,
        /// which throws FormatException when the text does not match it.
        /// </summary>
        static void SerializeDate(Boolean saving, IPersistWrapper pers, string name, ref DateTime dateTime)
        {
            String format = "YYYY:MM:dd:hh:mm:ss:fffffff:tt";
            String dateStr = dateTime.ToString(format);
            pers.Serialize(name, ref dateStr);
            if (!saving)
            {
                dateTime = DateTime.ParseExact(dateStr, format, null);
            }
        }

        /// <summary>
        /// Handles group settings. Saving builds an empty ValnoVo.Group document in memory and lets
        /// SerializeTemplate add the Window element and write the result to path; loading reads
        /// from path. SaveGroup leaves out the version and name, and NoFields leaves out the field
        /// lists. The stream is closed in every case.
        /// </summary>
        internal void SerializeWindowSettings(Boolean saving, String path)
        {
            Stream stream = null;
            try
            {
                if (saving)
                {
                    stream = new MemoryStream();
                    StreamWriter sw = new StreamWriter(stream);
                    sw.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ValnoVo.Group/>");
                    sw.Flush();
                }
                else
                {
                    stream = File.OpenRead(path);
                }

                this.SerializeTemplate(saving, stream, path, TemplateFlags.SaveGroup | TemplateFlags.NoFields);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Reloads the stream from position 0 as XML and does nothing if it will not parse. When
        /// data settings or CopyData are involved, or for a personalization that is not a group
        /// save, the Window element is written or read through SerializeCore. A save then rewrites
        /// the document under a ValnoVo.&lt;Identifier&gt; or ValnoVo.Group root, either back into
        /// stream or to the file at path. After a KeepChanges read, settings the user had changed
        /// are restored from a snapshot.
        /// </summary>
        internal void SerializeTemplate(
            Boolean saving,
            Stream stream,
            string path,
            TemplateFlags templateFlags)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                stream.Position = 0;
                doc.Load(stream);
            }
            catch
            {
                return;
            }

            XmlElement element;
            BaseInfo oldInfo = null;
            GlobalInfo oldGlobalInfo = null;

            // Despite its name, onlySource is true whenever data-source settings are wanted, that
            // is, when NoSource is clear. onlyTemplate is true when CopyData is set.
            Boolean onlySource = (templateFlags & TemplateFlags.NoSource) == 0;
            Boolean onlyTemplate = ((templateFlags & TemplateFlags.CopyData) != 0);


            if (onlyTemplate || onlySource || (templateFlags & (TemplateFlags.Personalize | TemplateFlags.SaveGroup)) == TemplateFlags.Personalize)
            {
                string rootName = "Window";
                // gadgetVer is false only for a personalization with NoSource and without
                // CopyData. A save then writes only GadgetVersion into Window, and a load reads
                // nothing from it.
                Boolean gadgetVer = onlySource ? true : onlyTemplate;

                IPersistWrapper pers;
                if (saving)
                {
                    element = doc.CreateElement(rootName);
                    doc.DocumentElement.AppendChild(element);
                    pers = new XmlPersistWriter(doc, element);
                    pers.SecureText = this.m_secureText;
                    if (!gadgetVer)
                        pers.Serialize("GadgetVersion", ref m_version, 0);
                }
                else
                {
                    element = doc.DocumentElement[rootName];
                    if (element == null)
                        return;

                    // The snapshot is a shallow copy of this object plus a clone of the global
                    // settings. It is taken before reading so that the chosen settings can be put
                    // back afterward.
                    if (onlySource && (templateFlags & TemplateFlags.KeepChanges) != 0)
                    {
                        oldInfo = (BaseInfo)this.MemberwiseClone();
                        oldGlobalInfo = m_globalInfo.Clone();
                    }

                    pers = new XmlPersistReader(doc, element, (templateFlags & TemplateFlags.CheckSource) != 0);
                    pers.SecureText = this.m_secureText;
                }

                if (gadgetVer)
                {
                    SerializeCore(saving, pers, false, null, templateFlags);
                }
            }

            if (saving)
            {
                // Group saves use the root tag ValnoVo.Group, and all other saves use
                // ValnoVo. followed by the Identifier.
                string name = (templateFlags & TemplateFlags.SaveGroup) != 0 ? "Group" : this.Identifier;

                XmlTextWriter writer;
                if (path == null)
                {
                    // Use the passed in stream
                    stream.Position = 0;
                    // Writing starts at position 0, over the text that was loaded. SetLength below
                    // trims leftover bytes when the new XML is shorter.
                    writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);

                }
                else
                {
                    try
                    {
                        // A file that cannot be opened for writing ends the save without any
                        // message.
                        writer = new XmlTextWriter(path, System.Text.Encoding.UTF8);
                    }
                    catch
                    {
                        return;
                    }
                }

                writer.Formatting = System.Xml.Formatting.Indented;
                writer.WriteStartElement("ValnoVo." + name);
                // Only the children of the loaded root are copied, so the root's tag is replaced
                // by the new name.
                doc.DocumentElement.WriteContentTo(writer);
                writer.WriteEndElement();
                writer.Flush();
                if (path == null)
                {
                    stream.SetLength(stream.Position);
                }
                else
                {
                    writer.Close();
                }
            }

            if (oldInfo != null)
            {
                // The global settings are restored whole through RestoreFromOld. Of this object's
                // settings, only those whose dirty flag is set (caption, name, and the refresh
                // pair) revert; everything else keeps the imported values.
                m_globalInfo.RestoreFromOld(oldGlobalInfo);
                if ((m_dirtyFlags & DirtyFlags2.Caption) != 0)
                {
                    this.m_caption = oldInfo.m_caption;
                }
                if ((m_dirtyFlags & DirtyFlags2.Name) != 0)
                {
                    this.m_modelessName = oldInfo.m_modelessName;
                }
                if ((m_dirtyFlags & DirtyFlags2.Refresh) != 0)
                {
                    this.m_refreshInterval = oldInfo.m_refreshInterval;
                    this.m_refreshEnabled = oldInfo.m_refreshEnabled;
                }
            }
        }

        /// <summary>
        /// Persists the data source by its full type name, followed by the source's own settings.
        /// On load, a null name clears the source. Otherwise the type is created through its
        /// parameterless constructor; any failure, an unknown type name included, becomes a
        /// DataSourceException naming the type. A missing PowerShell assembly is reported as not
        /// installed, and a type that is not an IDataSource gives no source.
        /// </summary>
        protected void SerializeData(Boolean saving, IPersistWrapper pers, TemplateFlags templateFlags)
        {
            string dataType = saving && m_dataSource != null ? m_dataSource.GetType().FullName : null;

            pers.Serialize("Data", ref dataType);

            if (!saving)
            {
                if (dataType == null)
                {
                    m_dataSource = null;
                }
                else
                {
                    Type s = Type.GetType(dataType);
                    try
                    {
                        if (s != null && !typeof(IDataSource).IsAssignableFrom(s))
                            m_dataSource = null;
                        else
                            m_dataSource = s.GetConstructor(Type.EmptyTypes).Invoke(null) as IDataSource;
                    }
                    catch (Exception e)
                    {
                        if (dataType == "ValnoVo.Commands.PowershellSource" && e is FileNotFoundException)
                        {
                            e = new Exception(PresenterResources.PowerShellNotInstalled);
                        }

                        throw new DataSourceException(dataType, e);
                    }
                }
            }

            IPersistableWrapper persistable = m_dataSource as IPersistableWrapper;
            if (persistable != null)
            {
                // With CopyDate set, NeverNull is switched on only while the source serializes
                // itself and is cleared again afterward.
                if ((templateFlags & TemplateFlags.CopyDate) != 0)
                {
                    pers.Flags |= ValnoVo.Data.PersWrapperFlags.NeverNull;
                }
                persistable.Serialize(saving, pers);
                if ((templateFlags & TemplateFlags.CopyDate) != 0)
                {
                    pers.Flags &= ~ValnoVo.Data.PersWrapperFlags.NeverNull;
                }
            }

            if (!saving && m_dataSource != null)
            {
                // A loaded source is given this object as its host, which lets it read the field
                // lists through IDataSourceHost.
                m_dataSource.Host = this;
            }
        }

        /// <summary>
        /// Sends a window message to the parent window of the control's parent. The point is packed
        /// into lParam with x in the low 16 bits and y in the high bits: (10, 20) gives 10 + 20 *
        /// 65536 = 1310730.
        /// </summary>
        protected static void SendParentMouseMsg(Control control, int message, Point p)
        {
            IntPtr hWnd = control.Parent.Handle;
            hWnd = NativeMethods.GetParent(hWnd);
            IntPtr lParam = (IntPtr)(p.X + (p.Y << 16));
            NativeMethods.SendMessage(hWnd, message, IntPtr.Zero, lParam);
        }

        /// <summary>
        /// Resets the name, the refresh settings and the source to defaults. The caption, the field
        /// lists and the dirty flags are left unchanged.
        /// </summary>
        internal void InitializeMembers()
        {
            m_modelessName = null;
            m_refreshInterval = TimeSpan.Zero;
            m_refreshEnabled = false;
            m_dataSource = null;
        }

        /// <summary>
        /// Reads or writes the shared settings in a fixed order: global settings (unless NoSource),
        /// GadgetVersion and Name (unless SaveGroup), Caption, the refresh pair, KeepConnection,
        /// and the field lists (unless NoFields). For templates (runTime false) the data source
        /// follows only with CopyData. Runtime saves add the template name, the add-data and
        /// refresh-on-load flags, the data source and the last read time.
        /// </summary>
        protected virtual void SerializeCore(Boolean saving, IPersistWrapper pers,
            Boolean runTime, ChartItem multiInfo,
            TemplateFlags templateFlags)
        {
            if ((templateFlags & TemplateFlags.NoSource) == 0)
            {
                m_globalInfo.SerializeCore(saving, pers, runTime, templateFlags);
            }


            if ((templateFlags & TemplateFlags.SaveGroup) == 0)
            {
                pers.Serialize("GadgetVersion", ref m_version, 0);
            }

            pers.Serialize("Caption", ref m_caption);
            if ((templateFlags & TemplateFlags.SaveGroup) == 0)
            {
                pers.Serialize("Name", ref m_modelessName);
            }

            Helpers.SerializeTimeSpan(saving, pers, "RefreshInterval", ref m_refreshInterval, 0);
            pers.Serialize("RefreshEnabled", ref m_refreshEnabled, false);

            // This overload returns the value rather than taking it by reference, hence the cast;
            // Auto is used as the default.
            m_keepConnection = (TriState)pers.Serialize(
                "KeepConnection",
                m_keepConnection,
                TriState.Auto);

            if ((templateFlags & TemplateFlags.NoFields) == 0)
            {
                SerializeArray("UsedField", saving, pers, ref m_usedFields);
                SerializeArray("ValueField", saving, pers, ref m_valueFields);
                SerializeArray("ToolTipFields", saving, pers, ref m_tipFields);
                pers.Serialize("Label", ref m_labelField);
                pers.Serialize("KeyLabel", ref m_keyLabelField);

                SerializeArray("RowHeadingField", saving, pers, ref m_rowHeadingFields);
                SerializeArray("ColHeadingField", saving, pers, ref m_colHeadingFields);

                SerializeArray("FromValueField", saving, pers, ref m_fromFields);
            }

            if (runTime == false)
            {
                if ((templateFlags & TemplateFlags.CopyData) != 0)
                    SerializeData(saving, pers, templateFlags);

                return;
            }

            // A runtime load restores a presenter that already had data, so its next read is not
            // marked FirstTime.
            if (!saving)
                m_firstData = false;

            pers.Serialize("Template", ref m_template);
            pers.Serialize("AddData", ref m_addData, false);
            pers.Serialize("RefreshOnLoad", ref m_refreshOnLoad, false);

            SerializeData(saving, pers, templateFlags);

            SerializeDate(saving, pers, "LastReadData", ref m_lastReadData);
        }

        /// <summary>
        /// Before saving, the customizer, if any, is told to prepare. The base returns null, so it
        /// has no state for PostSerialize.
        /// </summary>
        protected virtual object PreSerialize(
            bool saving,
            bool template)
        {
            if (saving)
            {
                if (m_customizer != null)
                    m_customizer.OnPreSerialize(false);
            }

            return null;
        }

        /// <summary>
        /// After a runtime load (template false) with RefreshOnLoad set, a synchronous full refresh
        /// runs with m_newData set, so that read also highlights. Template loads never trigger it.
        /// </summary>
        protected virtual void PostSerialize(Boolean saving, Object obj, Boolean template)
        {
            if (saving)
            {
                if (m_customizer != null)
                {
                    m_customizer.OnPostSerialize(false);
                }
            }
            else
            {
                if (m_refreshOnLoad && !template)
                {
                    m_newData = true;
                    Refresh(-1, RefreshFlags.Synchronous | RefreshFlags.RefreshAll);
                }
            }
        }


        /// <summary>
        /// FileMode.Create overwrites an existing file, and the stream is closed even if Serialize
        /// throws.
        /// </summary>
        public void Save(string fileName, ChartItem multiInfo)
        {
            FileStream fs = null;
            try
            {
                fs = File.Open(fileName, FileMode.Create);

                Serialize(true, fs, multiInfo, 0);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Loads a full saved presenter into the last ChartItem. With main, the item list is set up
        /// first, with the name made unique when fixName is set. The file is then recorded as the
        /// item's template, and the item's name is settled: no requested name uses the name stored
        /// in the file, and a name changed by FixModelessName marks the item as not unique and
        /// becomes this presenter's name.
        /// </summary>
        public void Load(string fileName, Stream stream, string modelessName, Boolean main, Boolean fixName)
        {
            string newName = modelessName;

            if (main)
            {
                if (fixName)
                {
                    newName = m_globalInfo.FixModelessName(modelessName, 0);
                }
                m_globalInfo.InitMultiItems(true, newName);
            }

            // Items must not be empty here; when main is true, the last entry is the one
            // InitMultiItems just prepared.
            ChartItem multiInfo = m_globalInfo.Items[m_globalInfo.Items.Count - 1];

            SerializeFlags flags = 0;

            if (main)
                flags |= SerializeFlags.Main;

            bool fileSpecified = !String.IsNullOrEmpty(fileName);

            try
            {
                // The stream is opened here, and later closed, only when fileName is given;
                // otherwise the caller's stream is read and left open.
                if (fileSpecified)
                    stream = File.OpenRead(fileName);

                Serialize(false, stream, multiInfo, flags);
            }
            finally
            {
                if (fileSpecified)
                {
                    if (stream != null)
                        stream.Close();
                }
            }

            if (main)
            {
                if (fileSpecified)
                {
                    multiInfo.Template = m_globalInfo.DataHandler.Inflate(fileName);
                    multiInfo.TemplateText = this.m_secureText;
                }
                multiInfo.Name = newName;
                multiInfo.StoreInfoFromGlobalInfo(this, false);
                if (String.IsNullOrEmpty(modelessName) && !String.IsNullOrEmpty(m_modelessName))
                {
                    multiInfo.Name = m_modelessName;
                }
                else if (newName != modelessName)
                {
                    multiInfo.SetUnique(false);
                    m_modelessName = newName;
                }
            }
        }

        /// <summary>
        /// Builds the personalization file name, or null when personalization does not apply. In
        /// interactive desktop mode the name is keyed by the gadget GUID: &lt;guid&gt;.pgt for one
        /// chart, otherwise &lt;guid&gt;.&lt;name&gt;.pgt. In other modes, one chart with no group
        /// gives &lt;caption&gt;.pgt, but only when the name is set and the current item is unique;
        /// otherwise &lt;group&gt;.&lt;name&gt;.pgt. A missing name falls back to the current chart
        /// index, so group "G" and chart 2 give G.2.pgt.
        /// </summary>
        private String PersonalizedName
        {
            get
            {
                if (m_globalInfo.Configure)
                    return null;

                if (!m_globalInfo.Personalizable)
                    return null;

                String ext;
                int numCharts = m_globalInfo.NumCharts;
                String caption = this.Name;

                if (m_globalInfo.RunningMode == RunningMode.DesktopInteractive)
                {
                    ext = m_globalInfo.GadgetGuid;
                    if (String.IsNullOrEmpty(ext))
                        return null;

                    if (numCharts <= 1)
                    {
                        return ext + ".pgt";
                    }
                }
                else
                {
                    ext = m_globalInfo.Group;

                    if (numCharts <= 1 && String.IsNullOrEmpty(ext))
                    {
                        if (String.IsNullOrEmpty(caption))
                            return null;

                        List<ChartItem> items = m_globalInfo.Items;
                        if (items != null && m_globalInfo.CurrentChart < (int)items.Count
                            && !items[m_globalInfo.CurrentChart].Unique)
                        {
                            return null;
                        }

                        return caption + ".pgt";
                    }
                }

                if (String.IsNullOrEmpty(ext))
                    return null;

                if (string.IsNullOrEmpty(caption))
                {
                    caption = m_globalInfo.CurrentChart.ToString();
                }

                return string.Format("{0}.{1}{2}", ext, caption, ".pgt");
            }
        }

        /// <summary>
        /// Saves without field lists into the personalization folder; inside a group the
        /// data-source settings are left out too.
        /// </summary>
        public void SavePersonalized()
        {
            String fileName = this.PersonalizedName;
            if (fileName == null)
                return;

            TemplateFlags flags = TemplateFlags.Personalize | TemplateFlags.NoFields;
            if (m_globalInfo.IsGroup)
                flags |= TemplateFlags.NoSource;

            ExportTemplate(fileName, null, flags);
        }

        /// <summary>
        /// Resolving a personalization path creates the Personalization folder when it is missing,
        /// even though this only checks whether the file exists.
        /// </summary>
        public Boolean IsPersonalized()
        {
            String fileName = this.PersonalizedName;
            if (fileName == null)
                return false;

            string path = FixTemplatePath(fileName,
                TemplateFlags.CheckSource | TemplateFlags.Personalize |
                TemplateFlags.HideErrors | TemplateFlags.NoFields);

            return File.Exists(path);
        }

        /// <summary>
        /// With KeepChanges, settings the user has already changed win over the saved ones, and
        /// with HideErrors a missing file is skipped silently. reset adds CheckSource for the XML
        /// reader, and inside a group the source settings are left out.
        /// </summary>
        public void LoadPersonalized(bool reset)
        {
            String fileName = this.PersonalizedName;
            if (fileName == null)
                return;

            TemplateFlags flags = TemplateFlags.Personalize | TemplateFlags.KeepChanges |
                TemplateFlags.HideErrors | TemplateFlags.NoFields;

            if (reset)
                flags |= TemplateFlags.CheckSource;

            if (m_globalInfo.IsGroup)
                flags |= TemplateFlags.NoSource;

            ImportTemplate(fileName, flags);
        }

        /// <summary>
        /// Returns null when the template cannot be resolved or the file does not exist; the file
        /// is closed in every case.
        /// </summary>
        public static String GetTypeFromTemplate(String template, DataHost dataHost)
        {
            string path = FixTemplatePath(template, 0, dataHost, false);
            if (path == null || !File.Exists(path))
                return null;

            FileStream fileStream = File.OpenRead(path);
            try
            {
                return GetTypeFromTemplate(fileStream);
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Reads only as far as the root element and restores the stream position, so callers can
        /// read the whole document afterward. The reader is not closed, because closing an
        /// XmlTextReader also closes its stream.
        /// </summary>
        public static String GetTypeFromTemplate(Stream stream)
        {
            long pos = stream.Position;
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stream);
            reader.XmlResolver = null;
            reader.MoveToContent();
            string type = GetTypeFromTagName(reader.LocalName);
            stream.Position = pos;

            return type;
        }

        /// <summary>
        /// Tags without the case-sensitive "ValnoVo." prefix give null.
        /// </summary>
        public static String GetTypeFromTagName(String tagName)
        {
            if (!tagName.StartsWith("ValnoVo."))
                return null;

            // Thirteen is the length of "ValnoVo.", so this returns the rest of the tag. For
            // example, "ValnoVo.Chart" gives "Chart".
            return tagName.Substring(13);
        }

        protected virtual void ApplyDataSettings(string[] valueFields, string labelField, string[] tipFields, string keyLabelField, string[] xvalueFields, string[] fromFields)
        {
        }

        public virtual void UpdateHighlight(Boolean clear)
        {
        }

        public virtual Boolean HasBorder
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds m_usedFields through SetupDataSettings. StringCollection keeps duplicates, so a
        /// field used twice is listed twice. Without a source nothing changes.
        /// </summary>
        internal void CalculateUsedFields()
        {
            if (m_dataSource == null)
                return;

            System.Collections.Specialized.StringCollection allFields = new System.Collections.Specialized.StringCollection();
            SetupDataSettings(allFields);

            m_usedFields = new String[allFields.Count];
            allFields.CopyTo(m_usedFields, 0);
        }

        /// <summary>
        /// Lets the data source adjust copies of the value, label, tip and key-label fields through
        /// ApplyKnowledge; the x-value and from fields are not offered to it. Unset members are
        /// then filled from the adjusted copies, every field name is gathered into usedFields when
        /// one is given, and the adjusted values go to ApplyDataSettings. m_dataSource must be
        /// non-null.
        /// </summary>
        internal void SetupDataSettings(System.Collections.Specialized.StringCollection usedFields)
        {
            string[] saveValueFields = m_valueFields;
            string saveLabelField = m_labelField;
            string[] saveTipFields = m_tipFields;
            string saveKeyLabelField = m_keyLabelField;
            string[] saveXValueFields = m_xvalueFields;
            string[] saveFromFields = m_fromFields;

            m_dataSource.ApplyKnowledge(
                ref saveValueFields,
                ref saveLabelField,
                ref saveTipFields,
                ref saveKeyLabelField);

            // This is a reference comparison, so any different non-null array returned by
            // ApplyKnowledge replaces m_tipFields, even with equal contents.
            if (saveTipFields != null && saveTipFields != m_tipFields)
            {
                m_tipFields = saveTipFields;
            }

            // With usedFields null, only the tip fields are updated and ApplyDataSettings still
            // runs; the value, from and label members are filled only in this collecting branch.
            if (usedFields != null)
            {
                // Add Indivual Fields

                if (saveValueFields != null)
                {
                    if (m_valueFields == null)
                    {
                        m_valueFields = saveValueFields;
                    }
                    foreach (string str in saveValueFields)
                    {
                        usedFields.Add(str);
                    }
                }

                if (saveFromFields != null)
                {
                    if (m_fromFields == null)
                    {
                        m_fromFields = saveFromFields;
                    }
                    foreach (string str in saveFromFields)
                    {
                        usedFields.Add(str);
                    }
                }

                if (saveXValueFields != null)
                {
                    foreach (string str in saveXValueFields)
                    {
                        usedFields.Add(str);
                    }
                }

                if (saveLabelField != null)
                {
                    if (m_labelField == null)
                    {
                        m_labelField = saveLabelField;
                    }
                    usedFields.Add(saveLabelField);
                }

                if (saveKeyLabelField != null)
                {
                    usedFields.Add(saveKeyLabelField);
                }

                if (saveTipFields != null)
                {
                    if (m_tipFields == null)
                    {
                        m_tipFields = saveTipFields;
                    }
                    foreach (string str in saveTipFields)
                    {
                        usedFields.Add(str);
                    }
                }

                if (m_rowHeadingFields != null)
                {
                    foreach (string str in m_rowHeadingFields)
                    {
                        usedFields.Add(str);
                    }
                }

                if (m_colHeadingFields != null)
                {
                    foreach (string str in m_colHeadingFields)
                    {
                        usedFields.Add(str);
                    }
                }
            }

            ApplyDataSettings(
                saveValueFields,
                saveLabelField,
                saveTipFields,
                saveKeyLabelField,
                saveXValueFields,
                saveFromFields);
        }

        /// <summary>
        /// The base size is 518x320; subclasses may override it.
        /// </summary>
        public virtual Size DefaultSize
        {
            get
            {
                return new Size(518, 320);
            }
        }
        #endregion Workspace methods

        #region Workspace Menu
        /// <summary>
        /// Builds the context menu. It contains Floating (when floating is allowed; checked while
        /// floating, disabled on glass), Refresh, a Size submenu listing predefined sizes from
        /// largest down, and Close when allowed. Size items carry their PredefinedSize in Tag, and
        /// their labels come from resources named Size&lt;enum name&gt;. In sidebar magnify mode
        /// the size list stops at Smaller instead of Icon. ChartHolder must be non-null.
        /// </summary>
        internal ToolStripDropDownMenu BuildMenu()
        {
            ToolStripDropDownMenu Menu = new ToolStripDropDownMenu();
            ToolStripItemCollection items = Menu.Items;
            System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();
            imageList.ImageSize = new Size(16, 16);
            // The icon strip is cut into 16x16 images; image 0 is used for Refresh and image 1 for
            // Close.
            imageList.Images.AddStrip(PresenterResources.Icons);


            if ((m_globalInfo.ChartHolder.AllowedButtons & DisplayMode.Float) != 0)
            {
                string floating = PresenterResources.Floating;
                ToolStripMenuItem item = new ToolStripMenuItem(floating, null, new EventHandler(OnFloating));
                item.Name = floating;
                items.Add(item);
                if (m_globalInfo.Floating)
                {
                    item.Checked = true;
                }

                if (m_globalInfo.IsGlass)
                {
                    item.Enabled = false;
                }
            }

            items.Add(PresenterResources.Refresh, imageList.Images[0], new EventHandler(OnRefresh));

            ToolStripMenuItem sizeMenu = new ToolStripMenuItem(PresenterResources.Size);
            items.Add(sizeMenu);

            ToolStripItemCollection sizeMenuItems = sizeMenu.DropDownItems;
            sizeMenu.DropDownOpening += this.OnSizeOpening;

            System.Resources.ResourceManager rm = PresenterResources.ResourceManager;
            EventHandler eh = new EventHandler(this.OnSize);


            PredefinedSize minSize = PredefinedSize.Icon;
            if (m_globalInfo.RunningMode == RunningMode.SidebarMagnify)
                minSize = PredefinedSize.Smaller;

            for (PredefinedSize size = PredefinedSize.Larger;
                (int)size >= (int)minSize;
                size = (PredefinedSize)((int)size - 1))
            {
                string resName = "Size" + size.ToString();
                string name = rm.GetString(resName);

                ToolStripMenuItem newItem = new ToolStripMenuItem(name, null, eh);
                newItem.Tag = size;
                sizeMenuItems.Add(newItem);
            }

            if ((m_globalInfo.ChartHolder.AllowedButtons & DisplayMode.Close) != 0)
            {
                items.Add(PresenterResources.Close, imageList.Images[1], new EventHandler(OnClose));
            }

            imageList.Dispose();
            return Menu;
        }

        /// <summary>
        /// Each time the submenu opens, only the item whose Tag matches the current predefined size
        /// is checked.
        /// </summary>
        private void OnSizeOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            PredefinedSize predefSize = m_globalInfo.PredefinedSize;

            foreach (ToolStripMenuItem child in item.DropDownItems)
            {
                child.Checked = (PredefinedSize)child.Tag == predefSize;
            }
        }

        /// <summary>
        /// Assigning the predefined size on GlobalInfo is all the menu does here; the resizing
        /// itself happens there.
        /// </summary>
        private void OnSize(object sender, EventArgs e)
        {
            PredefinedSize predefSize = (PredefinedSize)((ToolStripMenuItem)sender).Tag;
            m_globalInfo.PredefinedSize = predefSize;
        }


        private void OnClose(object sender, System.EventArgs e)
        {
            m_globalInfo.Close();
        }

        private void OnRefresh(object sender, System.EventArgs e)
        {
            Refresh(-1, RefreshFlags.Cursor);
        }

        /// <summary>
        /// Accepts either a MenuItem or a ToolStripMenuItem as sender and updates the check mark of
        /// whichever it is. Events are attached with main false before the floating layout is
        /// applied.
        /// </summary>
        private void OnFloating(object sender, System.EventArgs e)
        {
            m_globalInfo.Floating = !m_globalInfo.Floating;
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                menuItem.Checked = m_globalInfo.Floating;
            }

            ToolStripMenuItem toolMenuItem = sender as ToolStripMenuItem;
            if (toolMenuItem != null)
            {
                toolMenuItem.Checked = m_globalInfo.Floating;
            }

            this.AttachEvents(false, true);
            m_globalInfo.ApplyFloating();
        }

        /// <summary>
        /// Returns false when the current predefined customizer already serves newSize. Otherwise a
        /// predefined customizer is told to prepare and is replaced by its DataChartCustomizer. The
        /// result is also true when there was no predefined customizer.
        /// </summary>
        protected Boolean RemoveCustomizerForPredefined(
            PredefinedSize newSize,
            Boolean visual)
        {
            PredefinedCustomizer sizer = m_customizer as PredefinedCustomizer;
            if (sizer != null)
            {
                if (sizer.Size == newSize)
                    return false;

                sizer.OnPreSerialize(visual);
                m_customizer = sizer.DataChartCustomizer;
            }

            return true;
        }

        /// <summary>
        /// True only when a source exists and its drill-down flags include KnowAbout.
        /// </summary>
        protected Boolean SupportsDrillDown
        {
            get
            {
                return m_dataSource != null
                    && (m_dataSource.DrillDownFlags & DataDrillDownFlags.KnowAbout) != 0;
            }
        }
        #endregion Workspace Menu

        #region IDataSourceHost implements
        string[] IDataSourceHost.UsedFields
        {
            get { return m_usedFields; }
        }
        string[] IDataSourceHost.ValueFields
        {
            get { return m_valueFields; }
            set { m_valueFields = value; }
        }
        /// <summary>
        /// Warnings are dropped when no ambient host is set.
        /// </summary>
        void IDataSourceHost.WriteWarning(string message)
        {
            if (m_ambientHost != null)
            {
                m_ambientHost.WriteWarning(message);
            }
        }
        #endregion
    }
}
