/*
 * Wraps a DravoTec Chart as a gadget. It saves and loads the chart and its extra state through one
 * persistence writer. Each data provider passed to ReadData or AddData is bound to the chart, and
 * a crosstab provider is put in front of it when both row and column heading fields exist.
 * Per-point handlers built by GetAttrSpecs fill values and tooltips as InvokeDataHandlers walks
 * the provider, and the conditional color buckets they select feed the
 * ConditionalAttributesCallback. When the data source's flags ask for it, drill-down pushes binary
 * snapshots of the chart on a stack that the Back command pops. Mouse handlers forward clicks to
 * the parent, drag floating gadgets and show the read error when its icon is clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms.Maps;

using ValnoVo.Data;

namespace ValnoVo {
  /// <summary>
  /// Chart gadget backed by a DravoTec control: persists settings, binds pipeline data to the chart
  /// or map, handles drill-down with a back stack, real-time appends, error display and dragging of
  /// floating gadgets.
  /// </summary>
  internal partial class ChartInfo : BaseInfo, IPathResolver {
    /// <summary>
    /// Win32 mouse message codes that SendParentMouseMsg sends to the parent, so the host sees
    /// moves and left clicks made over the chart.
    /// </summary>
    const int WM_MOUSEMOVE = 0x200;
    const int WM_LBUTTONDOWN = 0x201;
    /// <summary>
    /// Bit tested against DataSourceSettings.Style in ApplyCrosstab; when it is set, the crosstab
    /// provider gets CrosstabRowHeadings.
    /// </summary>
    const int CrosstabStyle = 2048;

    /// <summary>
    /// ChartObjFlags is used when writing the point attributes and the chart object; InlineObjFlags
    /// is used only for the ConfigReset byte array.
    /// </summary>
    const ObjFlags ChartObjFlags = ObjFlags.NoType | ObjFlags.Reuse;
    const ObjFlags InlineObjFlags = ObjFlags.NoType | ObjFlags.Array;
    const PersFlags VersionFlags = (PersFlags)1;
    /// <summary>
    /// BinaryFormat is used for every in-memory copy of the chart: the default template, the reset
    /// stream, the mask chart and drill-down snapshots. TemplateFormat is used for template import
    /// and export, and PngFormat or GifFormat is chosen by ExportImage.
    /// </summary>
    const FileFormat BinaryFormat = FileFormat.Binary;
    const FileFormat TemplateFormat = FileFormat.Xml;
    const FileFormat PngFormat = (FileFormat)4;
    const FileFormat GifFormat = (FileFormat)5;
    /// <summary>
    /// ExportTemplateCore ORs these into TemplateContents for the export, adding CapabilityContents
    /// only when HasGalleryCapability holds, and also adds SeriesContents to FileContents.
    /// </summary>
    const FileContents TemplateExtraContents = FileContents.Titles | FileContents.DockableBars;
    const FileContents CapabilityContents = (FileContents)64;
    const FileContents SeriesContents = FileContents.SeriesAttributes;
    const PaintStyles PlainPaint = PaintStyles.None;
    /// <summary>
    /// PaintToGraphics uses BackgroundPaint unless asked for no background; the mask chart is
    /// always painted with PlainPaint.
    /// </summary>
    const PaintStyles BackgroundPaint = PaintStyles.Background | PaintStyles.Titles;
    const ChartStyles BackgroundStyle = ChartStyles.BackgroundDefault;
    const ChartStyles Flat3DStyle = (ChartStyles)2;
    const ChartStyles DefaultExtraStyle = (ChartStyles)134217728;
    const HitType PointHit = HitType.Point;
    const HitType BetweenHit = HitType.Between;
    const HitType ToolBarHit = HitType.ToolBar;
    const SimpleBorderType NoBorder = SimpleBorderType.None;
    const SimpleBorderType ColorBorder = SimpleBorderType.Color;
    const BorderEffect NoBorderEffect = BorderEffect.None;
    const CommandStyles ToggleStyle = CommandStyles.Toggle;
    /// <summary>
    /// Command looked up in AddCommands and OnCommandUI's helpers; its SubCommands collection is
    /// the menu that receives the float, refresh, size, close and back entries.
    /// </summary>
    const CommandId SubMenuId = (CommandId)29474;
    const RealTimeAction AppendAction = RealTimeAction.Append;
    /// <summary>
    /// ReadData sets RealTime.Mode to this value when a real-time batch arrives without a
    /// realtime_mode attribute.
    /// </summary>
    const RealTimeMode NoRealTime = 0;
    const RowHeadingSettings CrosstabRowHeadings = (RowHeadingSettings)1;
    const ExplodingMode NoExploding = ExplodingMode.None;

    /// <summary>
    /// Binary export of the first chart built by CreateControl, shared by every instance. It is
    /// filled while empty, and all reads go through SetPointAttrStreamThreadSafe, which locks the
    /// stream and rewinds it.
    /// </summary>
    static readonly MemoryStream s_defaultTemplate;
    internal static readonly string[] PaletteNames;
    internal static readonly int[] PaletteOrder;

    internal Chart m_chart;
    PointAttributes m_pointAttributes;
    /// <summary>
    /// Binary export of the chart taken by GetPointAttributesStream on the first Init. Init reloads
    /// it on recreate, and Serialize stores it as ConfigReset only in configure mode when the
    /// Visible load flag is clear.
    /// </summary>
    MemoryStream m_resetStream;
    internal SmartSettings m_supportedOptions;
    bool m_labelTimeCount;
    DravoTec.WinForms.Internal.IDataProvider m_dataProvider;
    /// <summary>
    /// Series index of the last hit found by Detect; -1, together with m_lastClick at -1, means
    /// that no point is tracked for highlighting.
    /// </summary>
    int m_lastSeries;
    /// <summary>
    /// Point index of the last hit found by Detect, or -1. UpdateHighlight re-highlights the pair,
    /// and clearing the highlight resets both fields.
    /// </summary>
    int m_lastClick;
    /// <summary>
    /// ChangeMask stores here the series count it last saw for a pie or doughnut. The constructor
    /// starts it at 3, so the first check with a different count reports a change.
    /// </summary>
    int m_maxY2Usage;
    /// <summary>
    /// Series list saved by WaitingForData before it clears the data; ReadData adds it back on the
    /// first read after waiting and then drops it.
    /// </summary>
    ArrayList m_savedSeries;
    /// <summary>
    /// True while AttachEvents has DoMouseDown, DoMouseMove and DoMouseUp attached, so the drag
    /// handlers are detached at most once per attach.
    /// </summary>
    bool m_vista3DEnabled;
    Control m_container;
    /// <summary>
    /// X-axis label format captured after each template import; ReadData puts it back whenever new
    /// markers arrive.
    /// </summary>
    AxisFormat m_originalTooltipFmt;
    Command m_back;
    Command m_floatCmd;
    /// <summary>
    /// Created on the first drill-down that needs it. DrillDownPoint pushes a snapshot when the
    /// data source has UpOnError, and DoDrillDown pops the newest one to go back.
    /// </summary>
    Stack<ChartSnapshot> m_drillDownBack;
    /// <summary>
    /// Series and point counts read from the live chart at save time and persisted, so that
    /// FakeLastKnownData can size an empty chart like the last saved one.
    /// </summary>
    int m_supportedSeries;
    int m_supportedPoints;
    bool m_isMap;
    ColorMapSettings m_colorMapSettings;
    /// <summary>
    /// Set once the conditional attributes callback is hooked, so that InitAmbientData adds the
    /// handler only once.
    /// </summary>
    bool m_conditionTransparent;
    /// <summary>
    /// For each point index, the conditional attributes bucket chosen by the data handlers. It is
    /// persisted as CountCondition and read by OnConditionalAttributesCallback.
    /// </summary>
    List<int> m_conditionalColors;
    /// <summary>
    /// Built on the first AddData call together with m_dataHandlers; both are reused by every later
    /// append.
    /// </summary>
    ChartPointArgs m_pointArgs;
    List<ItemChangedHandler> m_dataHandlers;

    /// <summary>
    /// SmartSettings here matches the default that SerializeCore uses when the stream has no value;
    /// -1 in both hit fields means that nothing is highlighted.
    /// </summary>
    public ChartInfo(GlobalInfo info, ValnoVo.Data.IDataSource ids) : base(info, ids) {
      m_supportedOptions = SmartSettings.AxisY | SmartSettings.Decimals | SmartSettings.AxisLabels;
      m_labelTimeCount = false;
      m_lastClick = -1;
      m_lastSeries = -1;
      m_maxY2Usage = 3;
    }

    /// <summary>
    /// The template stream starts empty; the first CreateControl call exports its chart into it.
    /// </summary>
    static ChartInfo() {
      s_defaultTemplate = new MemoryStream();
      PaletteNames = new string[] { "Default", "HighContrast.HighContrast", "Schemes.Professional", "DravoTec6.EarthTones", "DravoTec6.ModernBusiness", "Nature.Sky", "Mesa.Mesa", "Schemes4.Mocha", "Nature.Adventure", "Schemes3.Sand & Sky", "Schemes.Colorful", "Schemes2.Brown Sugar", "DarkPastels.Pastels", "Vivid", "Schemes.Classic", "Schemes2.Autumn", "Schemes2.Oceanica", "Schemes2.Slate", "Schemes3.Snowy Pine", "Schemes3.Lilacs in Mist", "Schemes3.Rainy Day", "DravoTec6.Alternate", "Schemes.Simple", "DravoTec6.Win", "DravoTec6.Web" };
      PaletteOrder = new int[] { -1, 1, 0, 2, 4, 3, 5, 19, 10, 13, 18, 11, 15, 6, 16, 8, 14, 12, 17, 7, 9 };
    }

    /// <summary>
    /// Resolved lazily from the chart's first child control and cached. ReplaceControl clears the
    /// cache, so the next read picks up the new chart's child.
    /// </summary>
    Control Container {
      get {
        if (m_container == null) {
          m_container = m_chart.Controls[0];
        }
        return m_container;
      }
    }

    /// <summary>
    /// Loading reads in the same sequence that saving writes: base data through SerializeCore,
    /// PointAttr, an optional ConfigReset, CountCondition with its entries, Chart, IsMap, and then
    /// the map settings. Any change to this sequence or to a condition that guards a step makes
    /// save and load disagree on the stream layout.
    /// </summary>
    public override void Serialize(bool save, Stream stream, DataItem formatReader, LoadFlags flags) {
      // An enabled load drops the Back command reference; AddCommands creates a new one when
      // drill-down is supported.
      if (!save && (flags & LoadFlags.Enabled) != 0) {
        m_back = null;
      }
      // With showErrors false, PreSerialize returns null and leaves the font alone, so this path
      // stores the chart font exactly as it is.
      object persistence = PreSerialize(save, false);
      IContainerX container = m_chart;
      IPersistBase writer;
      if (save) {
        // When the flag is set, the pending layout is finished before the chart is written.
        if (m_labelTimeCount) {
          m_chart.UpdateSizeNow();
        }
        writer = container.CreateBinaryWriter(stream);
        writer.FileContents = (int)m_chart.FileContents;
      } else {
        writer = container.CreateBinaryReader(stream);
      }
      writer.Start(m_chart, "DravoTec.PS", VersionFlags);
      PersistBaseWrapper wp = new PersistBaseWrapper(writer, save);
      if (save) {
        ((IPersistWrapper)wp).SecureText = m_secureText;
      }
      SerializeCore(save, wp, true, formatReader, default(SerializeFlags));
      // On load, the point attributes start fresh and the chart is reset to the default template
      // before PointAttr and Chart are read, so reading starts from the template state rather than
      // from what was on screen.
      if (!save) {
        m_pointAttributes = new PointAttributes();
        SetPointAttrStreamThreadSafe(s_defaultTemplate);
      }
      writer.Serialize("PointAttr", m_pointAttributes, null, ChartObjFlags);
      // The ConfigReset block exists only in configure mode without the Visible flag, so saving
      // and loading have to be made under the same conditions for the following fields to line up.
      if (m_globalInfo.Configure && (flags & LoadFlags.Visible) == 0) {
        byte[] resetByteArray;
        if (m_resetStream != null) {
          resetByteArray = m_resetStream.ToArray();
        } else {
          resetByteArray = null;
        }
        // The same call writes the array on save and returns the array read on load; a null result
        // on load keeps the current reset stream.
        resetByteArray = (byte[])writer.Serialize("ConfigReset", resetByteArray, null, InlineObjFlags);
        if (!save && resetByteArray != null) {
          m_resetStream = new MemoryStream(resetByteArray);
        }
      }
      int count;
      // On load, count starts at 0 and the stored value replaces it; saving with no conditional
      // colors writes 0 and no entries.
      if (save && m_conditionalColors != null) {
        count = m_conditionalColors.Count;
      } else {
        count = 0;
      }
      writer.Serialize("CountCondition", ref count, 0);
      if (count != 0) {
        if (!save) {
          // Loading a non-zero count also hooks the conditional attributes callback, so the
          // restored buckets color the points without a fresh data read.
          m_conditionalColors = new List<int>(count);
          InitAmbientData();
        }
        for (int i = 0; i < count; ++i) {
          // Entries are written without names, one per point, in point order.
          int attrIndex = save ? m_conditionalColors[i] : 0;
          writer.Serialize(null, ref attrIndex, 0);
          if (!save) {
            m_conditionalColors.Add(attrIndex);
          }
        }
      }
      writer.Serialize("Chart", m_chart, null, ChartObjFlags);
      // The flag is written true only when map mode has settings to go with it. On load, true
      // creates the settings if needed and false clears both the settings and the mode.
      bool isMap = m_isMap && (m_colorMapSettings != null);
      writer.Serialize("IsMap", ref isMap, false);
      if (!save) {
        if (isMap) {
          if (m_colorMapSettings == null) {
            m_colorMapSettings = new ColorMapSettings(this);
          }
          m_isMap = true;
        } else {
          m_colorMapSettings = null;
          m_isMap = false;
        }
      }
      // Map settings follow IsMap in the stream and are present only when the flag is true.
      if (isMap) {
        m_colorMapSettings.SerializeSettings(save, wp, formatReader, flags);
      }
      writer.Dispose();
      PostSerialize(save, persistence, false);
    }
    
    /// <summary>
    /// When saving with showErrors, a chart font equal to the UI default at 8 points, regular, is
    /// cleared so that it is not stored. A copy of it is returned as the cookie that PostSerialize
    /// uses to restore it.
    /// </summary>
    protected override object PreSerialize(bool save, bool showErrors) {
      base.PreSerialize(save, showErrors);
      if (save && showErrors) {
        Font ext = m_chart.Font;
        if (ext.Name == Settings.FontUI && ext.SizeInPoints == 8f && ext.Style == FontStyle.Regular) {
          m_chart.Font = null;
          return new Font(ext, ext.Style);
        }
      }
      return null;
    }

    /// <summary>
    /// The base always receives null as its cookie; the font cookie is consumed here.
    /// </summary>
    protected override void PostSerialize(bool save, object persistence, bool showErrors) {
      base.PostSerialize(save, null, showErrors);
      if (!showErrors) {
        return;
      }
      // After a save, the default font removed by PreSerialize is put back. After a load, a chart
      // without a custom font gets the UI default font at 8 points.
      if (save) {
        Font oldFont = (Font)persistence;
        if (oldFont != null) {
          m_chart.Font = oldFont;
        }
      } else {
        bool customFont = m_chart.ShouldSerializeFont();
        if (!customFont) {
          Font currFont = m_chart.Font;
          // A font that is not Microsoft Sans Serif 8.25 regular counts as custom even if DravoTec
          // says it need not be serialized.
          customFont = currFont.Name != "Microsoft Sans Serif" || currFont.Size != 8.25 || currFont.Style != FontStyle.Regular;
        }
        if (!customFont) {
          m_chart.Font = new Font(Settings.FontUI, 8f);
        }
      }
    }

    /// <summary>
    /// The sequence is SmartSettings, Series, Points and then the base data. On save the counts
    /// come from the live chart; on load they land in the fields that FakeLastKnownData reads.
    /// </summary>
    protected override void SerializeCore(bool save, ValnoVo.Data.IPersistWrapper wrapper, bool onlyMain, DataItem formatReader, SerializeFlags flags) {
      m_supportedOptions = (SmartSettings)wrapper.Serialize("SmartSettings", m_supportedOptions, SmartSettings.AxisY | SmartSettings.Decimals | SmartSettings.AxisLabels);
      if (save) {
        m_supportedSeries = m_chart.Data.Series;
        m_supportedPoints = m_chart.Data.Points;
      }
      wrapper.Serialize("Series", ref m_supportedSeries, 0);
      wrapper.Serialize("Points", ref m_supportedPoints, 0);

      base.SerializeCore(save, wrapper, onlyMain, formatReader, flags);
    }

    /// <summary>
    /// Both counts must be non-zero, so a chart saved while empty leaves the current data size
    /// unchanged.
    /// </summary>
    public override void FakeLastKnownData() {
      if (m_supportedSeries != 0 && m_supportedPoints != 0) {
        m_chart.Data.Series = m_supportedSeries;
        m_chart.Data.Points = m_supportedPoints;
      }
    }

    /// <summary>
    /// Resizes the live chart to the target bounds before painting it onto the given Graphics;
    /// noBackground selects PlainPaint instead of background and titles.
    /// </summary>
    public override void PaintToGraphics(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, bool noBackground, bool ExtendPaint) {
      m_chart.Size = bounds.Size;
      m_chart.Paint(graphics, bounds, noBackground ? PlainPaint : BackgroundPaint);
    }

    /// <summary>
    /// The export size and the control size are both set to the requested size before the file is
    /// written.
    /// </summary>
    public override void ExportImage(bool isPng, string filename, System.Drawing.Size size) {
      m_chart.ExportImageSize = size;
      m_chart.Size = size;
      m_chart.Export(isPng ? PngFormat : GifFormat, filename);
    }

    /// <summary>
    /// Without glass, it only reports IsMultiUI and changes nothing. With glass, it returns true; a
    /// floating gadget with a non-empty color also paints page and back in that color and removes
    /// the background bit and Flat3DStyle from ExtraStyle.
    /// </summary>
    public override bool SupportsTransparency(System.Drawing.Color color) {
      if (!m_globalInfo.Glass) {
        return m_globalInfo.IsMultiUI;
      }
      if (m_globalInfo.Floating && !color.IsEmpty) {
        m_chart.PageColor = color;
        m_chart.BackColor = color;
        m_chart.ExtraStyle &= ~BackgroundStyle;
        m_chart.ExtraStyle &= ~Flat3DStyle;
      }
      return true;
    }

    public override void ResetTransparency() {
    }

    public override IToolbarState CreateCustomizer(bool firstCreation) {
      return new ChartStateSnapshot(this, m_chart, firstCreation);
    }

    /// <summary>
    /// Delegates made from the same instance method compare equal, so the fresh delegates used for
    /// removal take off the ones an earlier interactive call added. The toolbar is shown only at
    /// Medium size or larger when requested, and making the chart non-interactive does not hide it.
    /// </summary>
    public override void MakeInteractive(bool interactive, bool displayToolBar) {
      HitTestEventHandler mouseMoveHandler = new HitTestEventHandler(this.HandleMouseMoveForward);
      HitTestEventHandler mouseDownHandler = new HitTestEventHandler(this.HandleMouseDownForward);
      if (interactive) {
        if ((m_globalInfo.PredefinedSize >= PredefinedSize.Medium) && displayToolBar) {
          m_chart.ToolBar.Visible = true;
        }
        m_chart.MouseMove += mouseMoveHandler;
        m_chart.MouseDown += mouseDownHandler;
      } else {
        m_chart.MouseMove -= mouseMoveHandler;
        m_chart.MouseDown -= mouseDownHandler;
      }
    }

    /// <summary>
    /// Only single left clicks are forwarded, and clicks on the toolbar stay with the chart, so
    /// toolbar buttons keep working.
    /// </summary>
    private void HandleMouseDownForward(object sender, HitTestEventArgs e) {
      if (e.Button != MouseButtons.Left || e.Clicks != 1) {
        return;
      }
      if (e.HitType == ToolBarHit && e.Object == m_chart.ToolBar) {
        return;
      }
      SendParentMouseMsg(m_control, WM_LBUTTONDOWN, e.AbsoluteLocation);
    }
    
    /// <summary>
    /// Every move over the chart is forwarded unfiltered, at the absolute location of the hit.
    /// </summary>
    private void HandleMouseMoveForward(object sender, HitTestEventArgs e)
    {
      SendParentMouseMsg(m_control, WM_MOUSEMOVE, e.AbsoluteLocation);
    }

    /// <summary>
    /// False when there is no chart, when the gallery is excluded by its property bits, or for
    /// Radar; any other gallery can be drawn transparent in the sidebar.
    /// </summary>
    public override bool TransparentInSidebar {
      get {
        if (m_chart == null) {
          return false;
        }
        Gallery gal = m_chart.Gallery;
        if (IsGalleryExcluded(m_chart)) {
          return false;
        }
        return gal != Gallery.Radar;
      }
    }

    /// <summary>
    /// For a gallery that can be transparent, builds a separate chart from a binary copy of this
    /// one. Its points are painted white with black borders and its conditional colors black, and
    /// the chart is handed back as maskControl for PaintForMask. The live chart is not changed, and
    /// the cookie value is the same in both branches.
    /// </summary>
    public override Cookie PrepareForPaintMask(Rectangle bounds, out Control maskControl) {
      if (!TransparentInSidebar) {
        maskControl = null;
        return new Cookie { Value = 30 };
      }
      Chart chart = NewChartWithDefaultAxes();
      MemoryStream stream = new MemoryStream();
      m_chart.Export(BinaryFormat, stream);
      stream.Position = 0;
      chart.Import(BinaryFormat, stream);
      chart.Size = bounds.Size;
      chart.AllSeries.Border.BetweenSegments = true;
      for (int i = 0; i < chart.Data.Points; ++i) {
        chart.Points[i].Color = Color.White;
        chart.Points[i].Border.Effect = NoBorderEffect;
        chart.Points[i].Border.Color = Color.Black;
      }
      foreach (ConditionalAttributes ca in chart.ConditionalAttributes) {
        ca.Color = Color.Black;
      }
      // Recalculate makes the conditional points pick up the new black color before the mask is
      // painted.
      chart.ConditionalAttributes.Recalculate();
      maskControl = chart;
      return new Cookie { Value = 30 };
    }

    /// <summary>
    /// Does nothing when the gallery cannot be transparent; otherwise maskControl must be the chart
    /// returned by PrepareForPaintMask.
    /// </summary>
    public override void PaintForMask(Graphics g, Rectangle bounds, Control maskControl, Color color, bool highlight) {
      if (!TransparentInSidebar) {
        return;
      }
      Chart chart = (Chart)maskControl;
      chart.Paint(g, bounds, PlainPaint);
    }

    /// <summary>
    /// The offset depends only on large; index is not used.
    /// </summary>
    public override Point ErrorLocation(bool large, int index) {
      if (large) {
        return new Point(-3, 62);
      }
      return new Point(-2, 65);
    }

    /// <summary>
    /// Only pies and doughnuts can report a change, and reading this property updates m_maxY2Usage.
    /// For example, with 2 series while the stored count is 3, it returns true and stores 2; a
    /// second read with 2 series, no exploding mode and no separated slice returns false.
    /// </summary>
    public override bool ChangeMask {
      get {
        if (m_chart.Gallery != Gallery.Pie && m_chart.Gallery != Gallery.Doughnut) {
          return false;
        }
        int seriesCount = m_chart.Series.Count;
        if (m_maxY2Usage != seriesCount) {
          m_maxY2Usage = seriesCount;
          return true;
        }
        Pie pie = (Pie)m_chart.GalleryAttributes;
        if (pie.ExplodingMode != NoExploding) {
          return true;
        }
        for (int i = 0; i < m_chart.Data.Points; ++i) {
          if (m_chart.Points[i].SeparateSlice != 0) {
            return true;
          }
        }
        return false;
      }
    }

    public override bool Dirty {
      get {
        return m_chart.Dirty;
      }
      set {
        m_chart.Dirty = value;
      }
    }
    
    /// <summary>
    /// Looks up the property bits of the current gallery. A gallery without IGalleryType counts as
    /// excluded, as does one whose bits include 4096.
    /// </summary>
    internal static bool IsGalleryExcluded(Chart chart) {
      IGalleryType galleryType = chart.GalleryAttributes as IGalleryType;
      return galleryType == null || ((long)galleryType.GetProperties((int)chart.Gallery) & 4096L) != 0L;
    }
    
    /// <summary>
    /// Same lookup, testing the lowest bit; without IGalleryType the answer is false.
    /// </summary>
    internal static bool HasGalleryCapability(Chart chart) {
      IGalleryType galleryType = chart.GalleryAttributes as IGalleryType;
      if (galleryType != null) {
        return ((long)galleryType.GetProperties((int)chart.Gallery) & 1L) != 0L;
      }
      return false;
    }

    /// <summary>
    /// The multi item carries only the unique id and the map flag of this gadget.
    /// </summary>
    public override DataItem BuildMulti(string uniqueId) {
      MultiChartInfo copy = new MultiChartInfo(this, uniqueId, null);
      copy.SetMapMode(IsMapEnabled);
      return copy; 
    }

    /// <summary>
    /// Only IAmbientDisplay is served, as the control cast to it (null if the control does not
    /// implement it); any other type gives null.
    /// </summary>
    public override object GetService(Type serviceType) {
      if (serviceType == typeof(IAmbientDisplay)) {
        return m_control as IAmbientDisplay;
      } else {
        return null;
      }
    }

    /// <summary>
    /// With removeHighlights, clears the chart's highlight and forgets the tracked hit. Otherwise
    /// it re-highlights the tracked series and point, and does nothing when either index is -1.
    /// </summary>
    public override void UpdateHighlight(bool removeHighlights) {
      if (removeHighlights) {
        m_chart.Highlight.ClearHighlight(null);
        m_lastClick = -1;
        m_lastSeries = -1;
        return;
      }
      if (m_lastClick == -1 || m_lastSeries == -1) {
        return;
      }
      IHighlightManager mgr = m_chart.Highlight;
      HighlightEventArgs args = new HighlightEventArgs();
      args.Resolver = new SeriesPointResolver(m_chart, m_lastSeries, m_lastClick);
      mgr.HighlightItem(null, args);
    }
    
    /// <summary>
    /// A hit on or between points returns the expanded tooltip format with newlines turned into
    /// &lt;br/&gt; and records the hit. A tooltip request for the same hit as last time returns an
    /// empty title without expanding again. A miss after a tracked hit clears the highlight once
    /// and returns IsDefault settings; later misses, and misses that are not tooltip requests,
    /// return null.
    /// </summary>
    public override ItemSettings Detect(Point detectionPoint, bool forTooltip) {
      if (m_chart == null) return null;
      HitTestEventArgs hit = m_chart.HitTest(detectionPoint.X, detectionPoint.Y, true);
      ItemSettings settings;
      if ((hit.HitType == BetweenHit) || (hit.HitType == PointHit)) {
        settings = new ItemSettings();
        if (forTooltip && (m_lastClick == hit.Point) && (m_lastSeries == hit.Series)) {
          settings.Title = string.Empty;
          return settings;
        }
        m_lastClick = hit.Point;
        m_lastSeries = hit.Series;
        string s = m_chart.ExpandMacros(m_chart.ToolTipFormat, hit.Series, hit.Point, hit.HitType == BetweenHit);
        settings.Title = s.Replace("\n", "<br/>");
        settings.IsEnabled = false;
        if (forTooltip) {
          // Only tooltip detection moves the highlight; a plain detection just records the hit.
          UpdateHighlight(false);
        }
        return settings;
      }
      if (!forTooltip || (m_lastClick == -1 && m_lastSeries == -1)) {
        return null;
      }
      m_chart.Highlight.ClearHighlight(null);
      m_lastClick = -1;
      m_lastSeries = -1;
      settings = new ItemSettings();
      settings.IsDefault = true;
      return settings;
    }

    /// <summary>
    /// Both content settings are widened only for the export and restored after it. The export's
    /// FileContents is built from the old TemplateContents plus series attributes, not from the old
    /// FileContents.
    /// </summary>
    protected override void ExportTemplateCore(Stream output, SerializeFlags options) {
      FileContents oldTemplateContents = m_chart.TemplateContents;
      FileContents oldFileContents = m_chart.FileContents;
      FileContents exportContents = TemplateExtraContents;
      if (HasGalleryCapability(m_chart)) {
        exportContents |= CapabilityContents;
      }
      m_chart.TemplateContents = oldTemplateContents | exportContents;
      m_chart.FileContents = oldTemplateContents | exportContents | SeriesContents;
      m_chart.Export(TemplateFormat, output);
      m_chart.TemplateContents = oldTemplateContents;
      m_chart.FileContents = oldFileContents;
    }

    // make quasi-atomic
    private void SetPointAttrStreamThreadSafe(MemoryStream value) {
      // Locking the stream object serializes rewind and import among callers that share
      // s_defaultTemplate, whose single position would otherwise be moved by another import during
      // a read.
      lock(value) {
        value.Position = 0;
        m_chart.Import(BinaryFormat, value);
      }
    }

    internal void ReloadDefaultTemplate() {
      SetPointAttrStreamThreadSafe(s_defaultTemplate);
    }
    
    /// <summary>
    /// With Reset, the chart first returns to the default template, so only the template's contents
    /// override the defaults. The X-axis label format is then captured for ReadData to restore.
    /// </summary>
    protected override void ImportTemplateCore(Stream input, SerializeFlags options) {
      if ((options & SerializeFlags.Reset) != 0) {
        SetPointAttrStreamThreadSafe(s_defaultTemplate);
      }
      m_chart.Import(TemplateFormat, input);
      m_originalTooltipFmt = m_chart.AxisX.LabelsFormat.Format;
    }
    
    public bool SupportsAmbientData {
      get {
        return true;
      }
    }

    /// <summary>
    /// Replaces any previous reset stream with a fresh binary export of the current chart.
    /// </summary>
    internal void GetPointAttributesStream() {
      m_resetStream = new MemoryStream();
      m_chart.Export(BinaryFormat, m_resetStream);
    }

    /// <summary>
    /// On recreate, the chart reloads the reset stream if one exists, else the default template.
    /// Border, font and the Bar gallery are then set, and the first Init captures that state as the
    /// reset stream, so later recreates return to it. The gallery name Map also attaches a map with
    /// its default source.
    /// </summary>
    public override void Init(bool recreate, string gallery) {
      if (recreate) {
        if (m_resetStream != null) {
          SetPointAttrStreamThreadSafe(m_resetStream);
        } else {
          SetPointAttrStreamThreadSafe(s_defaultTemplate);
        }
      }
      m_chart.Border = new SimpleBorder(ColorBorder, Color.Empty);
      m_chart.Font = new Font(Settings.FontUI, 8f);
      m_chart.Gallery = Gallery.Bar;
      if (m_resetStream == null) {
        GetPointAttributesStream();
      }
      if (gallery == "Map") {
        GetOrCreateMap(m_chart, true);
      }
    }

    /// <summary>
    /// X-axis labels get a MaxSizePercentage of 20 and are trimmed at word boundaries with an
    /// ellipsis. With the AxisLabels smart option, OnGetAxisLabel is hooked and both Y axes notify,
    /// so large steps get K or M labels.
    /// </summary>
    private Chart NewChartWithDefaultAxes() {
      Chart chart = new Chart();
      chart.AxisX.MaxSizePercentage = 20;
      chart.AxisX.LabelTrimming = StringTrimming.EllipsisWord;
      if ((m_supportedOptions & SmartSettings.AxisLabels) != 0) {
        chart.GetAxisLabel += OnGetAxisLabel;
        chart.AxisY.Notify = true;
        chart.AxisY2.Notify = true;
      }
      return chart;
    }

    /// <summary>
    /// Two decimals in the style of the axis format: N2 for number, C2 for currency, P2 for
    /// percentage and f2 otherwise, always with the axis culture.
    /// </summary>
    private static string FormatWithTwoDecimals(ValueFormat fmt, double dVal) {
      string format;
      switch (fmt.Format) {
        case AxisFormat.Number:
          format = "N2";
          break;
        case AxisFormat.Currency:
          format = "C2";
          break;
        case AxisFormat.Percentage:
          format = "P2";
          break;
        default:
          format = "f2";
          break;
      }
      return dVal.ToString(format, fmt.Culture);
    }

    /// <summary>
    /// value, usually the axis step, picks the unit, and intValue is the label's own number. For
    /// example, a step of 2500 with the label 7500 gives 7.5, which is not whole, so with zero
    /// decimals on a number format it becomes 7.50K. A step of 5000000 with the label 15000000
    /// gives 15M. Below 1000, add is returned when it is given.
    /// </summary>
    internal static string FormatAxisLabel(Axis axis, double value, double intValue, string add) {
      ValueFormat format = axis.LabelsFormat;
      if (value >= 1000000d) {
        intValue /= 1000000d;
        string text;
        // Whole values, or a format with explicit decimals, use the axis format; otherwise
        // FormatWithTwoDecimals adds two decimals so something like 1.5K does not show as a rounded 2K.
        if ((format.Decimals != 0) || (intValue == (int)intValue)) {
          text = format.FormatNumber(intValue);
        } else {
          text = FormatWithTwoDecimals(format, intValue);
        }
        return text + "M";
      } else if (value >= 1000d) {
        intValue /= 1000d;
        string text;
        if ((format.Decimals != 0) || (intValue == (int)intValue)) {
          text = format.FormatNumber(intValue);
        } else {
          text = FormatWithTwoDecimals(format, intValue);
        }
        return text + "K";
      } else if (add != null) {
        return add;
      }
      return format.FormatNumber(intValue);
    }

    /// <summary>
    /// Negative steps count by their magnitude. The step is read with the design site switched off
    /// and switched back on afterwards. Example: a step of -2000 gives 2000, so the label text is
    /// parsed with the axis format and shortened with K.
    /// </summary>
    private void OnGetAxisLabel(object sender, AxisLabelEventArgs e) {
      Axis axis = e.Axis;
      ISwitchable designSite = m_globalInfo.m_designSite;
      double value;
      if (designSite != null) {
        designSite.IsOn = false;
        value = Math.Abs(axis.Step);
        designSite.IsOn = true;
      } else {
        value = Math.Abs(axis.Step);
      }
      // Steps under 1000 keep DravoTec's own label; larger ones are shortened with K or M.
      if (value < 1000) {
        return;
      }

      double intValue = axis.LabelsFormat.Parse(e.Text);
      e.Text = FormatAxisLabel(axis, value, intValue, e.Text);
    }

    /// <summary>
    /// Returns at once when a chart already exists. Pie is selected briefly so that pie shadows are
    /// set on its gallery attributes, then Lines becomes the gallery. The first chart created fills
    /// the shared default template, which therefore holds these creation defaults.
    /// </summary>
    public override void CreateControl() {
      if (m_chart != null) {
        return;
      }
      m_chart = NewChartWithDefaultAxes();
      m_chart.Font = new Font(Settings.FontUI, 8f);
      m_chart.ExtraStyle |= DefaultExtraStyle;
      m_chart.Gallery = Gallery.Pie;
      ((Pie)m_chart.GalleryAttributes).Shadows = true;
      m_chart.Gallery = Gallery.Lines;
      m_control = m_chart;
      if (s_defaultTemplate.Length == 0) {
        lock (s_defaultTemplate) {
          m_chart.Export(BinaryFormat, s_defaultTemplate);
        }
      }
    }

    /// <summary>
    /// control must be a Chart; the cached container child is dropped so that Container resolves it
    /// again from the new chart.
    /// </summary>
    public override Control ReplaceControl(Control control) {
      m_chart = (Chart)control;
      m_container = null;
      return base.ReplaceControl(control);
    }

    /// <summary>
    /// The clone has no data source. It shares global info and ambient host, gets a new chart from
    /// CreateControl and copies the map flag; chart settings and data are not copied.
    /// </summary>
    public override BaseInfo Clone() {
      ChartInfo clone = new ChartInfo(m_globalInfo, null);
      clone.AmbientHost = AmbientHost;
      clone.CreateControl();
      clone.SetMapEnabled(IsMapEnabled);
      return clone;
    }

    /// <summary>
    /// The Back command and chart references are dropped after the base close, so any later use of
    /// the chart needs CreateControl or ReplaceControl.
    /// </summary>
    public override void Close(bool dispose) {
      base.Close(dispose);
      m_back = null;
      m_chart = null;
    }

    /// <summary>
    /// Creates the chart first when no control exists yet, so base loading always has a control to
    /// work on.
    /// </summary>
    public override void LoadMulti(DataItem multiInfo, int galleryIndex, ToolFlags flags) {
      if (m_control == null) {
        CreateControl();
      }
      base.LoadMulti(multiInfo, galleryIndex, flags);
    }

    public override string Identifier {
      get {
        if (!m_isMap) {
          return "Chart";
        } else {
          return "Map";
        }
      }
    }

    /// <summary>
    /// Only a map whose settings have MapAttributes reacts, by running the same handling as a user
    /// change on the chart.
    /// </summary>
    public override void OnModified(Control control) {
      if (IsMapEnabled && m_colorMapSettings.MapAttributes) {
        OnChangedByUser(control, new ChangedByUserEventArgs());
      }
    }

    protected Map GetMap() {
      return (Map)m_chart.Extensions.Find(typeof(Map));
    }

    /// <summary>
    /// Reuses the chart's Map extension or creates one that is attached by setting its Chart. Every
    /// call resets the base path to the maps folder, and the default source is applied only when
    /// asked.
    /// </summary>
    internal static Map GetOrCreateMap(Chart chart, bool applyDefaultSource) {
      object found = chart.Extensions.Find(typeof(Map));
      Map map;
      if (found != null) {
        map = (Map)found;
      } else {
        map = new Map();
        map.Chart = chart;
      }
      map.MapSourceBasePath = Settings.MapsPath;
      if (applyDefaultSource) {
        map.MapSource = "US\\Continental-USA-StatesAbrev.svg";
      }
      return map;
    }

    /// <summary>
    /// The flag is only set true in this method, so the handler stays attached for the rest of the
    /// chart's life.
    /// </summary>
    private void InitAmbientData() {
      if (!m_conditionTransparent) {
        m_conditionTransparent = true;
        m_chart.ConditionalAttributesCallback += new ConditionalAttributesEventHandler(OnConditionalAttributesCallback);
      }
    }

    /// <summary>
    /// Walks the provider from the start, with Position -1 followed by MoveNext, and calls every
    /// handler once per row with Value set to the row and Index counting from 0. Example: 3 rows
    /// and 2 handlers give 6 calls, with Index 0, 1 and 2. Afterwards any SelectedIndices become
    /// the conditional colors and the chart recalculates. An empty handler list returns without
    /// touching the provider or the colors.
    /// </summary>
    internal void InvokeDataHandlers(ChartPointArgs args, List<ItemChangedHandler> handlers) {
      if (handlers.Count == 0) return;

      m_dataProvider.Position = -1;
      args.Index = 0;
      while (m_dataProvider.MoveNext()) {
        args.Value = m_dataProvider.Current;
        foreach (ItemChangedHandler del in handlers) {
          del(this, args);
        }
        args.Index = args.Index + 1;
      }
      m_conditionalColors = args.SelectedIndices;
      if (m_conditionalColors != null) {
        InitAmbientData();
        m_chart.ConditionalAttributes.Recalculate();
      }
    }

    /// <summary>
    /// Picks the bucket stored for this point; points or buckets out of range leave the attributes
    /// unchanged. A bucket bound to a series applies only to that series, and -1 means every
    /// series. Example: with colors [2, 0] and bucket 2 having Series -1, point 0 of every series
    /// gets bucket 2.
    /// </summary>
    private void OnConditionalAttributesCallback(object sender, ConditionalAttributesEventArgs e) {
      if (m_conditionalColors == null || e.Point >= m_conditionalColors.Count) {
        return;
      }
      int bucket = m_conditionalColors[e.Point];
      if (bucket >= m_chart.ConditionalAttributes.Count) {
        return;
      }
      int series = m_chart.ConditionalAttributes[bucket].Series;
      if (series == -1 || series == e.Series) {
        e.Attributes = bucket;
      }
    }

    /// <summary>
    /// Rebuilds the field map from scratch. From and value lists of equal length interleave as
    /// FromValue, Value per pair; for example, from [a, b] and values [x, y] give a, x, b, y. If
    /// the lengths differ, the from fields are dropped. X values, label and key label follow in
    /// that order.
    /// </summary>
    protected override void ApplyDataSettings(string[] valueFields, string labelField,
                                              string[] seriesGroupFields, string keyLabelField, string[] xValueFields,
                                              string[] fromValueFields) {
      if (m_chart == null) {
        return;
      }
      FieldMapCollection fields = m_chart.DataSourceSettings.Fields;
      fields.Clear();
      if (fromValueFields != null && valueFields != null && fromValueFields.Length == valueFields.Length) {
        for (int i = 0; i < valueFields.Length; ++i) {
          fields.Add(new FieldMap(fromValueFields[i], FieldUsage.FromValue));
          fields.Add(new FieldMap(valueFields[i], FieldUsage.Value));
        }
      } else if (valueFields != null) {
        foreach (string s in valueFields) {
          fields.Add(new FieldMap(s, FieldUsage.Value));
        }
      }
      if (xValueFields != null) {
        foreach (string s in xValueFields) {
          fields.Add(new FieldMap(s, FieldUsage.XValue));
        }
      }
      if (labelField != null) {
        fields.Add(new FieldMap(labelField, FieldUsage.Label));
      }
      if (keyLabelField != null) {
        fields.Add(new FieldMap(keyLabelField, FieldUsage.KeyLabel));
      }
    }
    
    /// <summary>
    /// Handlers run in this order: the label binder if given, the tooltip formatter if tip fields
    /// exist, and then whatever the provider adds through IChartPointFormatter using the current
    /// point attributes.
    /// </summary>
    private List<ItemChangedHandler> GetAttrSpecs(ChartPointArgs nameTable, string[] tip, ItemChangedHandler labelSpec) {
      List<ItemChangedHandler> handlers = new List<ItemChangedHandler>();
      if (labelSpec != null) {
        handlers.Add(labelSpec);
      }
      if ((tip != null) && (tip.Length != 0)) {
        TooltipFormatter tipFormatter = new TooltipFormatter(nameTable, tip);
        handlers.Add(new ItemChangedHandler(tipFormatter.FormatTooltip));
      }
      IChartPointFormatter formatter = m_dataProvider as IChartPointFormatter;
      if (formatter != null) {
        formatter.Format(m_pointAttributes, handlers);
      }
      return handlers;
    }

    /// <summary>
    /// Appends one real-time batch between BeginAddData and EndAddData. A non-provider argument
    /// keeps the previous m_dataProvider, which InvokeDataHandlers walks. Level is the point count
    /// before the append, so a chart holding 12 points gets Level 12.
    /// </summary>
    public override void AddData(object data) {
      DravoTec.WinForms.Internal.IDataProvider provider = data as DravoTec.WinForms.Internal.IDataProvider;
      if (provider != null) {
        m_dataProvider = provider;
      }
      int points = m_chart.Data.Points;
      m_chart.RealTime.BeginAddData(1, AppendAction);
      // The point arguments and handlers are built only on the first call, with the provider
      // passed then; later appends reuse them.
      if (m_pointArgs == null) {
        m_pointArgs = new ChartPointArgs(m_chart, provider);
        DataFieldBinder binder = new DataFieldBinder(m_pointArgs, this);
        ItemChangedHandler handler = new ItemChangedHandler(binder.FillDataValues);
        m_dataHandlers = GetAttrSpecs(m_pointArgs, m_tipFields, handler);
      }
      m_pointArgs.Timestamp = LastReadData;
      m_pointArgs.Level = points;
      InvokeDataHandlers(m_pointArgs, m_dataHandlers);
      m_chart.RealTime.EndAddData(true, true);
    }

    /// <summary>
    /// Shows the waiting text and saves the series list before clearing the data, so that ReadData
    /// can put the series back after the first read.
    /// </summary>
    public override void WaitingForData() {
      base.WaitingForData();
      m_chart.SetMessageText("NoData", "Waiting for data...");
      m_savedSeries = new ArrayList();
      m_savedSeries.AddRange(m_chart.Series);
      m_chart.Data.Clear();
    }

    /// <summary>
    /// Wraps the current provider in a crosstab provider and makes it the chart's source. When
    /// fieldMaps is given, it is rebuilt from the row heading, column heading and value field
    /// arrays, whose loops need all three set; null keeps the existing field maps.
    /// </summary>
    private void ApplyCrosstab(DataSourceSettings settings, FieldMapCollection fieldMaps) {
      CrosstabDataProvider crosstab = new CrosstabDataProvider();
      if (((int)settings.Style & CrosstabStyle) != 0) {
        crosstab.RowHeadingSettings = CrosstabRowHeadings;
      }
      if (fieldMaps != null) {
        fieldMaps.Clear();
        foreach (string s in m_rowHeadingFields) {
          fieldMaps.Add(new FieldMap(s, FieldUsage.RowHeading));
        }
        foreach (string s in m_colHeadingFields) {
          fieldMaps.Add(new FieldMap(s, FieldUsage.ColumnHeading));
        }
        foreach (string s in m_valueFields) {
          fieldMaps.Add(new FieldMap(s, FieldUsage.Value));
        }
      }
      crosstab.DataSource = m_dataProvider;
      settings.DataSource = crosstab;
    }

    /// <summary>
    /// The parts flags steer each step: Markers marks new data and restores the label format,
    /// Labels or Markers clear the old data, Ticks recomputes used fields, Titles applies smart
    /// axis settings, Shadows suppresses Browse, and Bands triggers map colors. A null stream
    /// changes nothing.
    /// </summary>
    public override void ReadData(object newDataStream, NamedValueList attrs, ChartParts parts) {
      if (newDataStream == null) {
        return;
      }
      if ((parts & ChartParts.Markers) != 0) {
        m_chart.AxisX.LabelsFormat.Format = m_originalTooltipFmt;
      }
      IDataSourceBinding binding = m_dataSource as IDataSourceBinding;
      // The first read after WaitingForData restores the saved series and clears the waiting
      // message.
      if (IsWaitingForData) {
        if (m_savedSeries != null) {
          m_chart.Series.AddRange((SeriesAttributes[])m_savedSeries.ToArray(typeof(SeriesAttributes)));
          m_savedSeries = null;
        }
        m_waitingForData = false;
        m_chart.SetMessageText("NoData", null);
      }
      if ((parts & ChartParts.Ticks) != 0) {
        CalculateUsedFields();
      }
      DravoTec.WinForms.Internal.IDataProvider provider = newDataStream as DravoTec.WinForms.Internal.IDataProvider;
      // The provider is used without a null check, so newDataStream must be a DravoTec data provider.
      int count = provider.Count;
      bool newData = (parts & ChartParts.Markers) != 0;
      // An empty result clears old points only when the source reports data; in either case
      // nothing is bound.
      if (count == 0) {
        if (m_dataSource.HasData) {
          m_chart.Data.Clear();
        }
        return;
      }
      if ((parts & (ChartParts.Labels | ChartParts.Markers)) != 0) {
        m_chart.Data.Clear();
        // Point attributes are also cleared unless the gallery has the capability bit.
        if (!HasGalleryCapability(m_chart)) {
          m_chart.Points.Clear();
        }
      }
      string[] tipFields = m_tipFields;
      // The NoTooltips drill-down flag drops the tooltip handler for this read only.
      if ((m_dataSource.DrillDownFlags & ValnoVo.Data.DrillDownFlags.NoTooltips) != 0) {
        tipFields = null;
      }
      // New markers or a different provider update the read time and the provider; re-reading the
      // same provider without new markers disables the binding instead.
      if (newData || m_dataProvider != provider) {
        m_lastReadData = DateTime.Now;
        m_dataProvider = provider;
      } else if (binding != null) {
        binding.SetEnabled(false);
      }

      DataSourceSettings settings = m_chart.DataSourceSettings;
      // Real-time append turns on for a single-row result or when attrs carry realtime_mode, and
      // nothing in this method turns it off again. Mode and buffer size fall back to no real-time
      // mode and 20 when attrs do not name them.
      if (newData && RefreshEnabled && (RefreshInterval != TimeSpan.Zero)) {
        if (count == 1) {
          m_addData = true;
        } else if (attrs != null && attrs.ContainsKey("realtime" + '_' + "mode")) {
          m_addData = true;
        }
        if (m_addData) {
          if (attrs == null || !attrs.ContainsKey("realtime" + '_' + "mode")) {
            m_chart.RealTime.Mode = NoRealTime;
          }
          if (attrs == null || !attrs.ContainsKey("realtime" + '_' + "buffersize")) {
            m_chart.RealTime.BufferSize = 20;
          }
        }
      }

      FieldMapCollection fields = settings.Fields;
      // Crosstab is chosen from the configured heading field arrays; failing that, heading usages
      // already present in the field map select it while keeping that map unchanged.
      if (m_rowHeadingFields != null && m_rowHeadingFields.Length != 0 &&
          m_colHeadingFields != null && m_colHeadingFields.Length != 0) {
        ApplyCrosstab(settings, fields);
      } else {
        bool hasRowHeading = false, hasColHeading = false;
        foreach (FieldMap f in fields) {
          if (f.Usage == FieldUsage.RowHeading) {
            hasRowHeading = true;
          } else if (f.Usage == FieldUsage.ColumnHeading) {
            hasColHeading = true;
          }
        }
        if (hasRowHeading && hasColHeading) {
          ApplyCrosstab(settings, null);
        } else {
          settings.DataSource = m_dataProvider;
        }
      }

      // For a real-time batch without value fields, the schema fills the field map and its Value
      // entries become m_valueFields. For example, if the schema marks Sales and Cost as values,
      // m_valueFields becomes [Sales, Cost].
      if (newData && m_addData) {
        if (m_valueFields == null) {
          fields.FillFromSchema();
          StringCollection strArray = new StringCollection();
          foreach (FieldMap fm in fields) {
            if (fm.Usage == FieldUsage.Value) {
              strArray.Add(fm.Name);
            }
          }
          m_valueFields = new string[strArray.Count];
          strArray.CopyTo(m_valueFields, 0);
        }
        // if no label field we use labels
        if (String.IsNullOrEmpty(m_chart.Data.Labels[0]) && (m_labelField == null)) {
          m_chart.Data.Labels[0] = FormatTimeUsingRefresh(DateTime.Now);
        }
      }

      if ((parts & ChartParts.Titles) != 0) {
        AxisAdjuster.ApplySmartSettings(m_chart, m_supportedOptions, (parts & ChartParts.Ticks) != 0);
      }
      ChartPointArgs args = new ChartPointArgs(m_chart, m_dataProvider);
      List<ItemChangedHandler> specs = GetAttrSpecs(args, tipFields, null);
      InvokeDataHandlers(args, specs);
      if (binding != null && (parts & ChartParts.Shadows) == 0) {
        binding.Browse(this, m_chart);
      }

      // Reading ChangeMask updates m_maxY2Usage, so the previous count is saved and put back
      // around the check; a change starts the chart holder.
      int lastSeriesCount = m_maxY2Usage;
      if (ChangeMask && m_globalInfo.ChartHolder != null) {
        m_globalInfo.ChartHolder.Start();
      }
      m_maxY2Usage = lastSeriesCount;
      // Map colors are reapplied in configure mode or when the Bands part is present.
      if (IsMapEnabled && (m_globalInfo.Configure || (parts & ChartParts.Bands) != 0)) {
        m_colorMapSettings.ApplyConditionalColors(m_chart, true, false);
      }
    }

    /// <summary>
    /// With a read error, the error icon's paint and mouse-up handlers are added and the predefined
    /// size estimate is refreshed; without one they are removed. The whole control tree is
    /// invalidated in both cases.
    /// </summary>
    public override void ShowErrorChanged() {
      if (IsWaitingForData) {
        m_chart.SetMessageText("NoData", null);
      }
      if (LastReadError != null) {
        m_chart.PostPaint += new CustomPaintEventHandler(PaintErrorImage);
        m_chart.MouseUp += new HitTestEventHandler(HandleErrorIconMouseUp);
        CalcPredefined();
        m_chart.View3D.Enabled = m_chart.View3D.Enabled;
      } else {
        m_chart.PostPaint -= new CustomPaintEventHandler(PaintErrorImage);
        m_chart.MouseUp -= new HitTestEventHandler(HandleErrorIconMouseUp);
      }
      m_chart.Invalidate(true);
    }

    /// <summary>Shows the read error when the user clicks on the error icon.</summary>
    void HandleErrorIconMouseUp(object sender, HitTestEventArgs h) {
      if ((h.Button != MouseButtons.Left) || (h.Clicks != 1)) {
        return;
      }
      Image img = GetErrorImg();
      // The hit area runs from the left edge across the icon's width and from m_errorY to the
      // bottom, as set by the last PaintErrorImage.
      if ((h.X >= 0) && (h.X <= img.Width) && (h.Y >= m_errorY)) {
        h.Handled = true;
        AppHelpers.ShowError(null, m_chart.Parent, LastReadError, Resources.ErrorReadingData);
      }
    }

    /// <summary>
    /// Large maps to the medium icon and Larger to the large one; every other size uses the small
    /// icon.
    /// </summary>
    Image GetErrorImg() {
      switch (m_approxPredefined) {
        case PredefinedSize.Large:
          return Resources.ErrorMedium;
        case PredefinedSize.Larger:
          return Resources.ErrorLarge;
      }
      return Resources.ErrorSmall;
    }

    /// <summary>Paints the error icon at the bottom of the chart when the data could not be read.</summary>
    void PaintErrorImage(object sender, CustomPaintEventArgs e) {
      // The size estimate is recomputed when the holder's client size differs from the one last
      // measured; m_errorY records where the icon was drawn for the click test.
      if (m_errorLastSize != m_globalInfo.ChartHolder.ClientSize) {
        CalcPredefined();
      }
      Image errImg = GetErrorImg();
      m_errorY = e.Height - errImg.Height;
      e.Graphics.DrawImageUnscaled(errImg, 0, m_errorY);
    }

    internal Command AddCommandByKind(string caption, CommandKind kind, bool start) {
      return AddCommand(caption, (int)kind, start);
    }

    /// <summary>
    /// Dirty tracking is suppressed only if it was on, and restored only in that case, so a caller
    /// that already set IgnoreDirty keeps it set. With start, the command becomes a toggle.
    /// </summary>
    internal Command AddCommand(string caption, int buttonIndex, bool start) {
      CommandCollection c = m_chart.Commands;
      ICommandCollection ic = c;
      bool changedIgnore = false;
      if (!ic.IgnoreDirty) {
        changedIgnore = true;
        ic.IgnoreDirty = true;
      }
      Command cmd = new Command(buttonIndex);
      cmd.ImageIndex = -1;
      cmd.Text = caption;
      if (start) {
        cmd.Style = ToggleStyle;
      }
      c.Add(cmd);
      if (changedIgnore) {
        ic.IgnoreDirty = false;
      }
      return cmd;
    }

    /// <summary>
    /// A command with ID 5 already present means the commands were added before, so the call
    /// returns. Image indexes count up from the appended strip: refresh, then close, then back.
    /// Close's slot is skipped even when it is hidden, so if AppendImage returns 40, back always
    /// uses 42.
    /// </summary>
    public override void AddCommands(bool start) {
      ICommandCollection commands = m_chart.Commands;
      if (commands.GetCommandIndexFromID(5) != -1) {
        return;
      }
      commands.IgnoreDirty = true;
      // Load the image list
      int index = m_chart.Commands.AppendImage(Resources.Icons);
      Command cmdMenu = m_chart.Commands[SubMenuId];
      SubCommandCollection subCommands = cmdMenu.SubCommands;
      // Entry 10 of the submenu is removed and -1 is added before the gadget's own entries.
      subCommands.RemoveAt(10);
      subCommands.Add(-1);
      if ((m_globalInfo.ChartHolder.Mode & Visibility.Collapsed) != 0) {
        m_floatCmd = AddCommandByKind(Resources.Floating, CommandKind.Float, true);
        if (m_globalInfo.Floating) {
          m_floatCmd.Checked = true;
        }
        subCommands.Add(m_floatCmd.ID);
      }
      Command cmdRefresh = AddCommandByKind(Resources.Refresh, CommandKind.Refresh, false);
      cmdRefresh.ImageIndex = index++;
      subCommands.Add(cmdRefresh.ID);
      Command cmdSize = AddCommandByKind(Resources.Size, CommandKind.Size, false);
      subCommands.Add(cmdSize.ID);

      ResourceManager resourceManager = Resources.ResourceManager;
      SubCommandCollection sizeCommands = cmdSize.SubCommands;
      CommandKind kind = CommandKind.SizeLarger;
      PredefinedSize minSize = PredefinedSize.Icon;
      if (m_globalInfo.RunningMode == RunningMode.SidebarMagnify) {
        minSize = PredefinedSize.Smaller;
      }
      // Walks from Larger down to minSize, pairing each size with a CommandKind that counts down
      // from SizeLarger, so the two enums have to stay in step. Each caption comes from the
      // resource named Size plus the enum name; in SidebarMagnify the walk stops at Smaller,
      // leaving out Icon.
      for (PredefinedSize pSize = PredefinedSize.Larger; pSize >= minSize; pSize--) {
        string name = resourceManager.GetString("Size" + pSize.ToString());
        Command cmd = AddCommandByKind(name, kind, false);
        sizeCommands.Add(cmd.ID);
        kind--;
      }
      if ((m_globalInfo.ChartHolder.Mode & Visibility.Shown) != 0) {
        Command closeCommand = AddCommandByKind(Resources.Close, CommandKind.Close, false);
        closeCommand.ImageIndex = index++;
        subCommands.Add(closeCommand.ID);
      } else {
        index++;
      }
      int backImage = index++;
      if (SupportsDrillDown) {
        m_back = new Command(1);
        m_back.Text = Resources.Back;
        m_back.Enabled = false;
        m_back.ImageIndex = backImage;
        m_chart.Commands.Add(m_back);
        m_chart.Commands[SubMenuId].SubCommands.Add(m_back.ID);
      }
      commands.IgnoreDirty = false;
    }

    /// <summary>
    /// The inner container gets the cursor too, since it covers the chart's surface.
    /// </summary>
    public override void ChangeCursor(Cursor cursor) {
      base.ChangeCursor(cursor);
      Container.Cursor = cursor;
    }

    /// <summary>
    /// full adds or removes the command and double-click handlers. Drag handlers are attached for
    /// floating gadgets other than Icon, and detached only when they are attached and the call is
    /// partial or a detach. The Float command calls this with full false after toggling, so turning
    /// floating off detaches them.
    /// </summary>
    public override void AttachEvents(bool full, bool attach) {
      base.AttachEvents(full, attach);
      if (full) {
        if (attach) {
          m_chart.UserCommand += new CommandUIEventHandler(OnCommandUI);
          if (SupportsDrillDown) {
            m_chart.MouseDoubleClick += new HitTestEventHandler(MouseDoubleClick);
          }
        } else {
          m_chart.UserCommand -= new CommandUIEventHandler(OnCommandUI);
          if (SupportsDrillDown) {
            m_chart.MouseDoubleClick -= new HitTestEventHandler(MouseDoubleClick);
          }
        }
      }
      bool isMap = IsMapEnabled;
      if (attach && m_globalInfo.Floating) {
        if (m_globalInfo.PredefinedSize != PredefinedSize.Icon) {
          m_chart.MouseDown += new HitTestEventHandler(DoMouseDown);
          m_chart.MouseMove += new HitTestEventHandler(DoMouseMove);
          m_chart.MouseUp += new HitTestEventHandler(DoMouseUp);
          m_vista3DEnabled = true;
        }
      } else if ((!full || !attach) && m_vista3DEnabled) {
        m_vista3DEnabled = false;
        m_chart.MouseDown -= new HitTestEventHandler(DoMouseDown);
        m_chart.MouseMove -= new HitTestEventHandler(DoMouseMove);
        m_chart.MouseUp -= new HitTestEventHandler(DoMouseUp);
      }
      // The map change handler follows MapAttributes of the current map settings.
      if (isMap && m_colorMapSettings.MapAttributes) {
        if (attach) {
          m_chart.ChangedByUser += new ChangedByUserEventHandler(OnChangedByUser);
        } else {
          m_chart.ChangedByUser -= new ChangedByUserEventHandler(OnChangedByUser);
        }
      }
    }

    /// <summary>Handle user changes coming from DravoTec.</summary>
    void OnChangedByUser(object sender, ChangedByUserEventArgs e) {
      Chart chart;
      chart = sender as Chart;
      if (chart == null) {
        chart = m_chart;
      }
      // Colors are reapplied only when the first series' color no longer matches the map color, so
      // at least one series is needed.
      Color c = chart.Series[0].Color;
      if (c != m_colorMapSettings.MapColor) {
        m_colorMapSettings.ApplyConditionalColors(chart, false, false);
      }
    }

    /// <summary>Occurs after this instance performed a drill-down action.</summary>
    /// <param name="drillError">If an error occured, this argument is != null.</param>
    void OnAfterDrillDown(object sender, Exception drillError) {
      // On error with UpOnError, the snapshot pushed for this drill-down is discarded, since the
      // chart did not move; the cursor is reset in every case.
      if (drillError != null) {
        AppHelpers.ShowError(m_globalInfo.Form, null, drillError, Resources.ErrorDrillDown);
        if ((m_dataSource.DrillDownFlags & ValnoVo.Data.DrillDownFlags.UpOnError) != 0) {
          m_drillDownBack.Pop();
        }
      }
      ChangeCursor(Cursors.Default);
    }

    private void DoMouseDown(object obj, HitTestEventArgs h) {
      if ((h.Button != MouseButtons.Left) || (h.Clicks != 1)) {
        return;
      }
      // Clicks on a floating gadget's toolbar are left to the toolbar instead of starting a drag.
      if ((m_globalInfo != null) && m_globalInfo.Floating && (h.HitType == ToolBarHit) && (h.Object == m_chart.ToolBar)) {
        return;
      }
      // Single left clicks elsewhere start a drag and are marked handled; moves and the release
      // report whether the drag consumed them.
      m_globalInfo.StartDrag(h);
      h.Handled = true;
    }

    private void DoMouseMove(object obj, HitTestEventArgs h) {
      if (m_globalInfo.DoDrag(h)) {
        h.Handled = true;
      }
    }
    
    private void DoMouseUp(object obj, HitTestEventArgs h) {
      if ((m_globalInfo != null) && m_globalInfo.Floating && (h.HitType == ToolBarHit) && (h.Object == m_chart.ToolBar)) {
        return;
      }
      if (m_globalInfo.EndDrag(h)) {
        h.Handled = true;
      }
    }

    /// <summary>
    /// On a map, only the deepest detail level drills, and the index comes from the clicked
    /// region's point; regions without a point (-1) are ignored.
    /// </summary>
    private void MouseDoubleClick(object sender, HitTestEventArgs h) {
      if (!SupportsDrillDown) {
        return;
      }
      if ((h.HitType != BetweenHit) && (h.HitType != PointHit)) {
        return;
      }
      int index = h.Point;
      if (IsMapEnabled) {
        Map map = GetMap();
        if (map.DetailLevel != map.MaxDetailLevel) {
          return;
        }
        MapRegion mapRegion = h.Object as MapRegion;
        if ((mapRegion == null) || (mapRegion.Point == -1)) {
          return;
        }
        index = mapRegion.Point;
      }
      DrillDownPoint(index);
    }

    /// <summary>Drills down into the data behind a point, as a double click on it does (the gadget
    /// server drills with the values a mobile client sends).</summary>
    internal void DrillDownPoint(int index) {
      ValnoVo.Data.DrillDownFlags drillFlags = m_dataSource.DrillDownFlags;
      // With UpOnError, the current chart and data blob are saved before drilling, so Back or an
      // error can return to them.
      if ((drillFlags & ValnoVo.Data.DrillDownFlags.UpOnError) != 0) {
        ChartSnapshot snapshot = new ChartSnapshot(this);
        if (m_drillDownBack == null) {
          m_drillDownBack = new Stack<ChartSnapshot>();
        }
        m_drillDownBack.Push(snapshot);
      }
      object drillDownData = null;
      try {
        ChangeCursor(Cursors.WaitCursor);
        // Errors reach OnAfterDrillDown either through the callback or through the catch; a null
        // result ends here.
        drillDownData = m_dataSource.DrillDown(index, m_chart, new ValnoVo.Data.ExceptionHandler(OnAfterDrillDown));
      } catch (Exception ex) {
        OnAfterDrillDown(null, ex);
      }
      if (drillDownData == null) {
        return;
      }
      // Data, axes, series, legend items and field maps are cleared, so that ReadData rebuilds the
      // chart from the drilled data with titles and ticks only and no attributes.
      m_chart.Data.Clear();
      m_chart.AxesY.Clear();
      m_chart.Series.Clear();
      m_chart.AxesY.Clear();
      m_chart.LegendBox.ItemAttributes.Clear();
      m_chart.DataSourceSettings.Fields.Clear();
      CalculateUsedFields();
      ReadData(drillDownData, null, ChartParts.Titles | ChartParts.Ticks);
      m_chart.LegendBox.SizeToFit();
      // a gadget drawn without a window (the gadget server's page) has no back command
      if (m_back != null) m_back.Enabled = true;
      ChangeCursor(Cursors.Default);
    }

    /// <summary>
    /// The default ResultKind value means going back one drill-down level; every other value goes
    /// to the base.
    /// </summary>
    public override void DoCommand(ResultKind command) {
      if (command == default(ResultKind)) {
        DoDrillDown();
        return;
      }
      base.DoCommand(command);
    }

    /// <summary>
    /// Restores the newest snapshot, then calls AddCommands, which returns early when the commands
    /// exist. Back stays enabled only while snapshots remain.
    /// </summary>
    private void DoDrillDown() {
      if ((m_drillDownBack == null) || (m_drillDownBack.Count <= 0)) {
        return;
      }
      m_drillDownBack.Pop().RestoreChart(this);
      AddCommands(true);
      if (m_back != null) {
        m_back.Enabled = m_drillDownBack.Count > 0;
      }
    }

    /// <summary>
    /// Layout sub commands give the layout index as the sub command ID minus 100, and size commands
    /// give the PredefinedSize as the command ID minus 7, so those enums have to stay aligned.
    /// </summary>
    private void OnCommandUI(object src, CommandUIEventArgs args) {
      switch ((CommandKind)args.CommandId) {
        case CommandKind.Back:
          DoDrillDown();
          break;
        case CommandKind.Float:
          m_globalInfo.Floating = !m_globalInfo.Floating;
          AttachEvents(false, true);
          m_globalInfo.ApplyFloating();
          break;
        case CommandKind.Close:
          m_globalInfo.Close();
          break;
        case CommandKind.Layout:
          m_globalInfo.LoadMulti(args.SubCommandId - 100, default(ToolFlags));
          break;
        case CommandKind.Refresh:
          Refresh(-1, AccessFlags.Execute);
          break;
        case CommandKind.SizeIcon:
        case CommandKind.SizeSmaller:
        case CommandKind.SizeSmall:
        case CommandKind.SizeMedium:
        case CommandKind.SizeLarge:
        case CommandKind.SizeLarger:
          m_globalInfo.PredefinedSize = (PredefinedSize)(args.CommandId - 7);
          break;
      }
    }

    public override System.Drawing.Size GetPredefinedSize(PredefinedSize size) {
      return SizeForPredefined(size);
    }

    /// <summary>
    /// Shared with MultiChartInfo; values not listed return Size.Empty.
    /// </summary>
    internal static Size SizeForPredefined(PredefinedSize size) {
      Size s = Size.Empty;
      switch (size) {
        case PredefinedSize.Icon:
          s = new Size(120, 90);
          break;
        case PredefinedSize.Smaller:
          s = new Size(243, 150);
          break;
        case PredefinedSize.Small:
          s = new Size(324, 200);
          break;
        case PredefinedSize.Medium:
          s = new Size(405, 250);
          break;
        case PredefinedSize.Large:
          s = new Size(518, 320);
          break;
        case PredefinedSize.Larger:
          s = new Size(648, 400);
          break;
      }
      return s;
    }

    /// <summary>
    /// ViewFlags bits are read here as sizing options: Gridlines asks for a customizer change,
    /// Legend sets its visibility and Tooltip keeps the gadget from being marked dirty. Icon gets a
    /// sidebar panel and Smaller or Small get a size manager, each wrapping the previous
    /// customizer; any size other than Icon also makes the current control visible.
    /// </summary>
    public override System.Drawing.Size ApplyPredefined(PredefinedSize newSize, PredefinedSize oldSize, ViewFlags actions) {
      bool bSizing = ((actions & ViewFlags.Gridlines) != 0);
      bool bSubsequent = ((actions & ViewFlags.Legend) != 0);
      if (bSizing) {
        bSizing = RemoveCustomizerForPredefined(newSize, bSubsequent);
        if ((actions & ViewFlags.Tooltip) == 0) {
          Dirty = true;
        }
      }
      Size size = GetPredefinedSize(newSize);
      if (bSizing) {
        switch (newSize) {
          case PredefinedSize.Icon:
            m_customizer = new SidebarChartPanel(m_globalInfo, this, m_customizer, size);
            m_customizer.SetVisible(bSubsequent);
            break;
          case PredefinedSize.Smaller:
          case PredefinedSize.Small:
            m_customizer = new ChartSizeManager(m_chart, m_customizer, newSize);
            m_customizer.SetVisible(bSubsequent);
            break;
        }
        if (newSize != PredefinedSize.Icon) {
          Control uic = m_globalInfo.m_currBaseInfo.m_control;
          if (!uic.Visible) {
            uic.Visible = true;
          }
        }
      }
      return size;
    }

    internal bool IsMapEnabled {
      get { return m_isMap; }
    }

    /// <summary>
    /// Settings are created lazily when map mode turns on and are kept when it turns off.
    /// </summary>
    internal void SetMapEnabled(bool value) {
      m_isMap = value;
      if (m_isMap && m_colorMapSettings == null) {
        m_colorMapSettings = new ColorMapSettings(this);
      }
    }

    internal ColorMapSettings MapStateInstance {
      get { return m_colorMapSettings; }
    }

    /// <summary>
    /// Border strings image, simple and none map to adornments; any other string is parsed as an
    /// ImageBorderType name ignoring case, and a failed parse, including a null value, gives Low.
    /// Backgrounds know only solid and gradient. Panes and the axes named AxisX or AxisY report
    /// High.
    /// </summary>
    LookupKind IPathResolver.Load(ref string value, Type type, string name, ref object result) {
      if (type == typeof(IBorderAdornment)) {
        string border = value;
        if (border != null) {
          if (border == "image") {
            result = new ImageBorder();
            return LookupKind.Medium;
          }
          if (border == "simple") {
            result = new SimpleBorder();
            return LookupKind.Medium;
          }
          if (border == "none") {
            result = new SimpleBorder(NoBorder);
            return LookupKind.Medium;
          }
        }
        try {
          ImageBorderType borderType = (ImageBorderType)Enum.Parse(typeof(ImageBorderType), value, true);
          result = new ImageBorder(borderType);
          return LookupKind.Medium;
        } catch {
          return LookupKind.Low;
        }
      }
      if (type == typeof(IBackgroundAdornment)) {
        string background = value;
        if (background == "solid") {
          result = new SolidBackground();
          return LookupKind.Medium;
        }
        if (background == "gradient") {
          result = new GradientBackground();
          return LookupKind.Medium;
        }
      }
      if (type == typeof(Pane)) {
        return LookupKind.High;
      }
      if (type == typeof(AxisY) && name == "AxisY") {
        return LookupKind.High;
      }
      if (type == typeof(AxisX) && name == "AxisX") {
        return LookupKind.High;
      }
      return LookupKind.Low;
    }

    /// <summary>
    /// Palette changes on a map run OnModified but return false; Border and Background changes
    /// return true; a null member or any other member returns false.
    /// </summary>
    public override bool OnComponentChanged(MemberDescriptor member, object oldValue, object newValue) {
      if (member == null) {
        return false;
      }
      if (m_isMap && member.Name == "Palette") {
        OnModified(null);
        return false;
      }
      if (member.Name == "Border" || member.Name == "Background") {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Pairs a binary export of the chart with the data source's data blob. RestoreChart imports
    /// both back and then looks m_back up by its ID in the chart's commands, so m_back must be set
    /// when a snapshot is restored.
    /// </summary>
    internal class ChartSnapshot {
      MemoryStream m_stream;
      object m_dataBlob;

      public ChartSnapshot(ChartInfo info) {
        m_stream = new MemoryStream();
        info.m_chart.Export(BinaryFormat, m_stream);
        m_dataBlob = info.m_dataSource.DataBlob;
      }

      public void RestoreChart(ChartInfo info) {
        m_stream.Position = 0;
        info.m_chart.Import(BinaryFormat, m_stream);
        info.m_dataSource.DataBlob = m_dataBlob;
        info.m_back = info.m_chart.Commands[info.m_back.ID];
      }
    }

    /// <summary>
    /// The caption follows the map flag set through SetMapMode, and preferred sizes come from the
    /// same table the gadget uses.
    /// </summary>
    internal class MultiChartInfo : DataItem {
      bool m_isMap;

      public MultiChartInfo(ChartInfo info, string uniqueId, object state) : base(uniqueId, state, info) {
      }

      internal bool IsMapMode {
        get { return m_isMap; }
      }

      internal void SetMapMode(bool value) {
        m_isMap = value;
      }

      public override string Caption {
        get {
          if (!m_isMap) {
            return "Chart";
          }
          return "Map";
        }
      }

      public override Size GetPreferredSize(PredefinedSize size) {
        return ChartInfo.SizeForPredefined(size);
      }
    }
  }
}
