/*
 * Shows a data-bound gauge (radial, horizontal, vertical or digital panel) inside the chart
 * framework that BaseInfo provides. Incoming data passes from ReadData or AddData through
 * GetValueObject into SetValue and SetGaugeValue, which write the gauge's main value; conditional
 * callbacks from the data provider are raised afterwards. CreateGauge and CreateGaugeOfType build
 * the gauge control, and it is shared with the base class through m_control. Numbered styles are
 * applied by ApplyGaugeType, which rebuilds the main scale while carrying over the current value
 * and any explicitly set Min and Max. Named palettes are paired with a background color by
 * position in the parallel tables g_paletteName and PaletteColors. Painting goes through an
 * in-memory PNG export, serialization stores the gauge's binary export as an element, and two
 * nested classes supply a chart item descriptor and ambient colors.
 */
namespace ValnoVo
{
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Text;
    using System.Windows.Forms;
    using System.IO;
    using DravoTec.WinForms.Gauge;
    using DravoTec.WinForms.Gauge.Internal;
    using DravoTec.WinForms.Gauge.Primitives;
    using DravoTec.WinForms.Gauge.HitDetection;
    using DravoTec.WinForms.Internal;
    using SysaVo.DravoTec.Base;
    using ValnoVo.Data;
    /// <summary>
    /// Adapts one gauge control to the BaseInfo presenter contract, and implements IChartInfo so
    /// the template reader can build gauge-specific objects through DeserializeMembers. After
    /// CreateGaugeOfType or AssignGauge, m_gauge and m_control refer to the same control. m_type
    /// must match the runtime class of that control, because PrepareForPaintMask and the style
    /// routines cast on the strength of it.
    /// </summary>
    internal class GaugePresenter: BaseInfo, IChartInfo
    {
        /// <summary>
        /// Windows message codes that the interactive mouse handlers pass to SendParentMouseMsg for
        /// mouse moves and left-button presses on the gauge.
        /// </summary>
        const int WM_MOUSEMOVE = 0x200;
        const int WM_LBUTTONDOWN = 0x201;
        /// <summary>
        /// Palette names that FindPaletteIndex and SetPaletteIndex work with. Positions here line
        /// up with PaletteColors and with the four color tables in AmbientDisplayAdapter, which all
        /// hold 25 entries. An entry added or moved here must be matched at the same index in every
        /// one of those tables.
        /// </summary>
        static readonly string[] g_paletteName = new string[] { "BlackForest", "HighContrast", "Professional", "EarthTones", "ModernBusiness", "NatureSky", "Mesa", "BrownSugar", "NatureAdventure", "SandAndSky", "Colorful", "BrownSugar", "DarkPastels", "Vivid", "Classic", "Autumn", "Oceanica", "Slate", "SnowyPine", "LilacsInMist", "RainyDay", "Alternate", "Simple", "Windows", "DravoTec6" };
        /// <summary>
        /// Filled on the first read of PaletteColors and returned as the same array on every later
        /// read, by any instance.
        /// </summary>
        static Color[] s_paletteColors;
        /// <summary>
        /// The gauge control currently shown. CreateGaugeOfType and AssignGauge replace it, and
        /// Close sets it to null.
        /// </summary>
        BaseGauge m_gauge;
        /// <summary>
        /// Context menu built by AddCommands and shown by OnGaugeMouseClick on a right click.
        /// </summary>
        ContextMenuStrip m_menu;
        /// <summary>
        /// Gauge kind. It selects the casts in the style and mask code, the predefined sizes, the
        /// margin height, the error offsets and the style range in MaxStyle.
        /// </summary>
        GaugeType m_type;
        /// <summary>
        /// Only stored and returned by IsInteractive; MakeInteractive hooks its handlers without
        /// reading or changing it.
        /// </summary>
        bool m_interactive;
        /// <summary>
        /// Style index, persisted under "Style" with default 0 and reapplied through Style2.
        /// AssignGauge resets it to 0 when it is not below MaxStyle for the new kind.
        /// </summary>
        int m_style;
        /// <summary>
        /// Back color saved by SupportsTransparency so that ResetTransparency can put it back;
        /// Color.Empty means nothing is saved.
        /// </summary>
        Color m_oldC;
        /// <summary>
        /// Background colors indexed in parallel with g_paletteName. SetBackColorByIndex reads them
        /// for the gauge's back color, and AmbientDisplayAdapter returns them for
        /// ElementColor.Background.
        /// </summary>
        internal static Color[] PaletteColors
        {
            get
            {
                if(s_paletteColors == null)
                {
                    s_paletteColors = new Color[] {
                        Color.FromArgb(255, 255, 255),
                        Color.FromArgb(31, 31, 31),
                        Color.FromArgb(226, 222, 214),
                        Color.FromArgb(235, 235, 202),
                        Color.FromArgb(117, 136, 221),
                        Color.FromArgb(198, 208, 218),
                        Color.FromArgb(255, 251, 231),
                        Color.FromArgb(247, 247, 222),
                        Color.FromArgb(235, 253, 222),
                        Color.FromArgb(250, 250, 210),
                        Color.FromArgb(255, 251, 214),
                        Color.FromArgb(255, 247, 231),
                        Color.FromArgb(255, 255, 255),
                        Color.FromArgb(240, 240, 240),
                        Color.FromArgb(255, 255, 255),
                        Color.FromArgb(255, 247, 231),
                        Color.FromArgb(215, 223, 239),
                        Color.FromArgb(231, 231, 255),
                        Color.FromArgb(238, 238, 238),
                        Color.FromArgb(238, 238, 238),
                        Color.FromArgb(238, 238, 238),
                        Color.FromArgb(255, 255, 255),
                        Color.FromArgb(227, 234, 235),
                        Color.FromArgb(255, 255, 255),
                        Color.FromArgb(255, 255, 255),
                    };
                }
                return s_paletteColors;
            }
        }
        /// <summary>
        /// Registers with LicenseManager and lets the base class keep the global info and data
        /// source. No gauge is created here, so m_gauge stays null until CreateControl, AssignGauge
        /// or LoadMulti runs, and m_type keeps the default value of GaugeType.
        /// </summary>
        public GaugePresenter(GlobalInfo inf, ValnoVo.Data.IDataSource dataSource)
        : base(inf, dataSource)
        {
            LicenseManager.RegisterChartLicense();
        }
        /// <summary>
        /// fileName is parsed as a GaugeType name and is not opened as a file. For example,
        /// "radial" gives GaugeType.Radial because the parse ignores case. A name that is not a
        /// member of the enum makes Enum.Parse throw, so construction fails.
        /// </summary>
        public GaugePresenter(GlobalInfo inf, ValnoVo.Data.IDataSource dataSource, string fileName)
            : this(inf, dataSource)
        {
            m_type = ParseGaugeType(fileName);
        }
        public BaseGauge Gauge
        {
            get { return m_gauge; }
        }
        /// <summary>
        /// The reader object goes through AddData unless the data source is a ChartDataSource with
        /// StrictLocks set; in that case the incoming data is not applied. The view and flags
        /// arguments are not used here.
        /// </summary>
        public override void ReadData(object dataReader, CredentialCache view, ReadFlags flags)
        {
            ChartDataSource pgds = m_dataSource as ChartDataSource;
            // A null cast result (a data source that is not a ChartDataSource) is treated like an
            // unlocked source, so data is applied.
            if(pgds == null || !pgds.StrictLocks)
                AddData(dataReader);
            // Settings are pushed to a ChartDataSource even when the data itself was skipped
            // because of StrictLocks.
            if(pgds != null)
                pgds.SetInfoSettings(this, m_gauge);
        }
        /// <summary>
        /// addToHistory only decides whether m_lastReadData is stamped with the local time; AddData
        /// passes false. Null data leaves the gauge unchanged. Only FormatException and
        /// InvalidCastException from the conversion are caught and turned into an invalid-operation
        /// flag on m_dataInfo; any other exception reaches the caller.
        /// </summary>
        internal void SetValue(object data, bool addToHistory)
        {
            // The time is stamped before the value is applied, so it is updated even when the
            // conversion below then fails.
            if(addToHistory)
                m_lastReadData = DateTime.Now;
            if(data != null)
            {
                try
                {
                    SetGaugeValue(data);
                }
                catch(FormatException)
                {
                    if(m_dataInfo != null)
                        m_dataInfo.SetInvalidOperation(true, String.Format(PresenterResources.CannotConvertToNumber, data.ToString()));
                }
                catch(InvalidCastException)
                {
                    if(m_dataInfo != null)
                        m_dataInfo.SetInvalidOperation(true, String.Format(PresenterResources.CannotConvertToNumber, data.ToString()));
                }
            }
        }
        /// <summary>
        /// Passes the data straight to GetValueObject from the base class. AddData keeps the
        /// original object separately so both forms are available.
        /// </summary>
        object GetPredefinedValueIfNeeded(object data)
        {
            return GetValueObject(data);
        }
        /// <summary>
        /// Applies a data item to the gauge and then notifies any conditional callbacks. The gauge
        /// receives the converted value, while RaiseDataHandlers receives the original object so it
        /// can test it for provider interfaces.
        /// </summary>
        public override void AddData(object data)
        {
            // Kept before conversion, because GetValueObject may return a different object that no
            // longer implements IDataProvider.
            object orig = data;
            data = GetPredefinedValueIfNeeded(data);
            SetValue(data, false);
            // Handlers are raised after the gauge value is set, and even when SetValue reported a
            // conversion error.
            RaiseDataHandlers(orig);
        }
        /// <summary>
        /// Callbacks are raised only when the original data implements both IDataProvider and
        /// IConditionalSource. BindValueGauge fills the list of callbacks. Each callback then
        /// receives this presenter as sender and one feed holding the provider's Current item, in
        /// list order.
        /// </summary>
        internal void RaiseDataHandlers(object origData)
        {
            IDataProvider dataProvider = origData as IDataProvider;
            if(dataProvider == null)
                return;
            IConditionalSource gaugeProvider = dataProvider as IConditionalSource;
            if(gaugeProvider == null)
                return;
            List<ConditionalCallback> lst = new List<ConditionalCallback>();
            gaugeProvider.BindValueGauge(null, lst);
            // Returns before any feed object is built when nothing is bound.
            if(lst.Count == 0)
                return;
            // One feed is built and shared by every callback in the list, so a callback that
            // changes it affects those that run after it.
            ChartDataFeed e = new ChartDataFeed(null, dataProvider);
            e.Add(dataProvider.Current);
            foreach(ConditionalCallback cb in lst)
                cb(this, e);
        }
        internal void SetGaugeValue(object data)
        {
            RadialGauge rg = m_gauge as RadialGauge;
            if(rg != null)
            {
                rg.MainValue = Convert.ToDouble(data);
                return;
            }
            HorizontalGauge hg = m_gauge as HorizontalGauge;
            if(hg != null)
            {
                hg.MainValue = Convert.ToDouble(data);
                return;
            }
            VerticalGauge vg = m_gauge as VerticalGauge;
            if(vg != null)
            {
                vg.MainValue = Convert.ToDouble(data);
                return;
            }
            // The panel value is assigned without conversion, so it cannot raise the conversion
            // exceptions that SetValue catches.
            DigitalPanel dp = m_gauge as DigitalPanel;
            if(dp != null)
                dp.Value = data;
        }
        /// <summary>
        /// Reads the value from the same class checks as SetGaugeValue. Main values of the needle
        /// and bar gauges come back boxed as double, and the panel value comes back as stored. The
        /// result is null when m_gauge is none of the four classes. GetDisplayTextForGauge calls
        /// ToString on this result, so it needs one of the four classes.
        /// </summary>
        internal object GetGaugeValue()
        {
            RadialGauge rg = m_gauge as RadialGauge;
            if(rg != null)
                return rg.MainValue;
            HorizontalGauge hg = m_gauge as HorizontalGauge;
            if(hg != null)
                return hg.MainValue;
            VerticalGauge vg = m_gauge as VerticalGauge;
            if(vg != null)
                return vg.MainValue;
            DigitalPanel dp = m_gauge as DigitalPanel;
            if(dp != null)
                return dp.Value;
            return null;
        }
        /// <summary>
        /// When a chart is new and the gauge is not radial, 10 pixels are taken off the bottom
        /// before painting. For example, a 180x108 horizontal gauge is painted at 180x98.
        /// </summary>
        public override void PaintToGraphics(Graphics g, Rectangle r, bool forImage, bool isNewChart)
        {
            if(isNewChart && m_type != GaugeType.Radial)
                r.Height -= 10;
            PaintGaugeToGraphics(m_gauge, g, r, forImage);
        }
        /// <summary>
        /// Paints a gauge by exporting it as PNG into memory, loading that image and drawing it
        /// unscaled at the rectangle's top-left corner. Because the gauge is first resized to the
        /// rectangle, the image matches the rectangle.
        /// </summary>
        static void PaintGaugeToGraphics(BaseGauge gauge, Graphics g, Rectangle r, bool forImage)
        {
            // Resizing only on a change avoids touching the control's Size, and the layout that
            // follows it, on every paint.
            if(gauge.Size != r.Size)
                gauge.Size = r.Size;
            MemoryStream pngStream = new MemoryStream();
            gauge.Export(ImageFormat.Png, pngStream);
            // The export leaves the stream position at its end, so it is rewound before
            // Image.FromStream reads it.
            pngStream.Position = 0;
            Image img = Image.FromStream(pngStream);
            g.DrawImageUnscaled(img, r.Location);
            img.Dispose();
            pngStream.Dispose();
        }
        /// <summary>
        /// The live gauge is resized to newSize before it is written to fileName, and it keeps that
        /// size afterwards. The next paint through PaintGaugeToGraphics sets it back to the paint
        /// rectangle.
        /// </summary>
        public override void ExportImage(bool metafile, string fileName, Size newSize)
        {
            m_gauge.Size = newSize;
            m_gauge.Export(metafile ? ImageFormat.Bmp : ImageFormat.Wmf, fileName);
        }
        /// <summary>
        /// The enum name of m_type, for example "Radial" or "Digital".
        /// </summary>
        public override string TypeName
        {
            get { return m_type.ToString(); }
        }
        /// <summary>
        /// Once the back color is Transparent, SetBackColorByIndex leaves it alone, so later
        /// palette changes do not paint over the transparency.
        /// </summary>
        public override void ForceTransparency()
        {
            m_control.BackColor = Color.Transparent;
        }
        /// <summary>
        /// A back color is swapped in only when the host is floating, newC is not empty and it
        /// differs from the current back color. For example, with a white control and a gray newC,
        /// m_oldC becomes white and the control turns gray. The method returns true in every case.
        /// </summary>
        public override bool SupportsTransparency(Color newC)
        {
            if(m_globalInfo.Floating && !newC.IsEmpty && m_control.BackColor != newC)
            {
                m_oldC = m_control.BackColor;
                m_control.BackColor = newC;
            }
            return true;
        }
        /// <summary>
        /// With no saved color, the background is worked out again from the gauge's palette;
        /// otherwise the saved color is put back. Clearing m_oldC makes a second call take the
        /// palette path. Nothing happens when the control does not exist yet.
        /// </summary>
        public override void ResetTransparency()
        {
            if(m_control != null)
            {
                // Color.Empty is the marker for "nothing saved", so a control whose saved color
                // really was Color.Empty also takes the palette path.
                if(m_oldC == Color.Empty)
                    ApplyPaletteFor(m_gauge);
                else
                {
                    m_control.BackColor = m_oldC;
                    m_oldC = Color.Empty;
                }
            }
        }
        /// <summary>
        /// The same call handles both directions, with m_style passed by reference so a load writes
        /// into it and 0 serves as the default. The style entry is handled before the base class
        /// members.
        /// </summary>
        protected override void SerializeCore(bool saving, IPersistWrapper persist, bool settingOnly, ChartItem bugi, TemplateFlags props)
        {
            persist.Serialize("Style", ref m_style, 0);
            base.SerializeCore(saving, persist, settingOnly, bugi, props);
        }
        /// <summary>
        /// The template is the gauge's own XML export, written at the stream's current position.
        /// </summary>
        protected override void ExportTemplateCore(Stream stream, TemplateFlags props)
        {
            m_gauge.Export(FileFormat.Xml, stream);
        }
        /// <summary>
        /// Returns false and leaves type unchanged when the template yields no type name. A name
        /// that is not a GaugeType member makes ParseGaugeType throw instead of returning false.
        /// </summary>
        public bool TryGetGaugeType(string templatePath, ref GaugeType type)
        {
            string typeName = GetTypeFromTemplate(templatePath, m_dataInfo);
            if(typeName == null)
                return false;
            type = ParseGaugeType(typeName);
            return true;
        }
        /// <summary>
        /// Static form of TryGetGaugeType that reads the type name from a stream with no data info,
        /// so ImportTemplateCore can use it on the stream it is importing.
        /// </summary>
        public static bool TryGetGaugeTypeFromStream(Stream stream, ref GaugeType type)
        {
            string typeName = GetTypeFromTemplate(stream);
            if(typeName == null)
                return false;
            type = ParseGaugeType(typeName);
            return true;
        }
        /// <summary>
        /// Replaces the gauge with a new one of the template's kind when ImportType is requested
        /// and the kinds differ, then imports the XML into whichever gauge is current.
        /// CreateGaugeOfType only swaps m_gauge and m_control here; no host control replacement is
        /// made in this method.
        /// </summary>
        protected override void ImportTemplateCore(Stream stream, TemplateFlags props)
        {
            if((props & TemplateFlags.ImportType) != 0)
            {
                GaugeType templateType = m_type;
                // templateType starts as the current kind, so a failed lookup or an equal kind
                // keeps the existing gauge.
                if(TryGetGaugeTypeFromStream(stream, ref templateType) && templateType != m_type)
                    CreateGaugeOfType(templateType);
            }
            try
            {
                m_gauge.Import(FileFormat.Xml, stream);
            }
            catch(InvalidOperationException exc)
            {
                // Only this exact message is turned into a plain Exception carrying the localized
                // ErrorImportingGauge text. Any other InvalidOperationException is rethrown with
                // its stack trace intact.
                if(exc.Message == "Error when importing the gauge")
                    throw new Exception(PresenterResources.ErrorImportingGauge);
                throw;
            }
            // The import can change the palette, so the background is matched to it afterwards.
            ApplyPaletteFor(m_gauge);
        }
        void ChangePaletteTo(string newp)
        {
            SetPalette(m_gauge, newp);
        }
        /// <summary>
        /// A palette name that is not in g_paletteName gives index -1, and the back color is then
        /// left as it was.
        /// </summary>
        internal static void SetPalette(BaseGauge gauge, string newp)
        {
            gauge.Palette = newp; // digital gauge - control restarts, palette must be applied last
            ApplyPaletteFor(gauge);
        }
        /// <summary>
        /// p must lie within g_paletteName, or the array access throws IndexOutOfRangeException.
        /// The same index chooses the back color; for example, p = 0 selects "BlackForest" and
        /// PaletteColors[0].
        /// </summary>
        internal static void SetPaletteIndex(BaseGauge gauge, int p)
        {
            gauge.Palette = g_paletteName[p]; // digital gauge - control restarts, palette must be applied last
            SetBackColorByIndex(gauge, p);
        }
        /// <summary>
        /// Matches the back color to whatever palette the gauge already has, by looking up its
        /// name.
        /// </summary>
        internal static void ApplyPaletteFor(BaseGauge gauge)
        {
            SetBackColorByIndex(gauge, FindPaletteIndex(gauge));
        }
        /// <summary>
        /// Indexes outside PaletteColors, including the -1 from a failed lookup, are ignored. A
        /// gauge whose back color is Transparent keeps it.
        /// </summary>
        internal static void SetBackColorByIndex(BaseGauge gauge, int i)
        {
            if(i >= 0 && i < PaletteColors.Length)
                if(gauge.BackColor != Color.Transparent)
                    gauge.BackColor = PaletteColors[i];
        }
        /// <summary>
        /// Linear, case-insensitive scan that stops at the first name that matches, so
        /// "blackforest" gives 0. Returns -1 when the palette name is absent.
        /// </summary>
        internal static int FindPaletteIndex(BaseGauge gauge)
        {
            string s = gauge.Palette.Name;
            for(int i = 0; i < g_paletteName.Length; ++i)
                if(String.Compare(s, g_paletteName[i], true) == 0)
                    return i;
            return -1;
        }
        /// <summary>
        /// For a template, a new gauge of the named kind is built with style 0 and the BlackForest
        /// palette, exported in binary form and imported over m_gauge. That path needs m_gauge to
        /// exist already and importFrom to be a GaugeType name. Otherwise the current gauge gets
        /// the BlackForest palette and style 0.
        /// </summary>
        public override void Init(bool Template, string importFrom)
        {
            if(Template)
            {
                // The temporary gauge is used only as a source of default settings; it is not kept
                // after the import.
                BaseGauge g = CreateGauge(ParseGaugeType(importFrom), 0);
                MemoryStream ms = new MemoryStream();
                g.Export(FileFormat.Binary, ms);
                ms.Position = 0;
                m_gauge.Import(FileFormat.Binary, ms);
            }
            else
            {
                // The palette is set before Style2, and assigning Style2 rebuilds the main scale
                // through ApplyGaugeType.
                ChangePaletteTo("BlackForest");
                Style2 = 0;
            }
        }
        /// <summary>
        /// addGeneralProps is ignored; the customizer is bound to the gauge that is current at the
        /// time of the call.
        /// </summary>
        public override ChartCustomizer CreateCustomizer(bool addGeneralProps)
        {
            return new GaugeStyle(m_gauge);
        }
        public override bool IsMultiValue
        {
            get { return true; }
        }
        public override bool IsFixedSize
        {
            get { return false; }
        }
        /// <summary>
        /// Plain flag for the host; assigning it does not hook or unhook any handlers, which
        /// MakeInteractive does.
        /// </summary>
        public override bool IsInteractive
        {
            get { return m_interactive; }
            set { m_interactive = value; }
        }
        /// <summary>
        /// The setter stores the value first and then reapplies styling to the live gauge with
        /// first set to false. An index outside the kind's range is stored but ignored by the guard
        /// in each ChangePalette routine; for example, 13 on a radial gauge leaves it unchanged.
        /// </summary>
        public override int Style2
        {
            get { return m_style; }
            set
            {
                m_style = value;
                // With a null m_gauge, the cast inside the style routine for the current kind
                // would fail, so this needs a created gauge.
                ApplyGaugeType(m_gauge, m_type, value, false);
            }
        }
        /// <summary>
        /// Builds a detached copy of the gauge for mask painting. CreateGauge with -1 gives an
        /// unstyled gauge of the same kind, and the binary export of m_gauge is imported over it.
        /// The copy is then made transparent, parts are hidden when a border is visible, titles are
        /// removed, and black-tinted copies of bottom-positioned bitmaps are added. The casts below
        /// rely on m_type matching the class of m_gauge. ctrl is handed to the caller and is the
        /// control that PaintForMask expects.
        /// </summary>
        public override MaskInfo PrepareForPaintMask(Rectangle rect, out Control ctrl)
        {
            BaseGauge tempGauge = CreateGauge(m_type, -1); // empty copy compatible with m_gauge
            MemoryStream ms = new MemoryStream();
            m_gauge.Export(FileFormat.Binary, ms);
            ms.Position = 0;
            tempGauge.Import(FileFormat.Binary, ms);
            // A transparent back color also stops SetBackColorByIndex from repainting the copy's
            // background.
            tempGauge.BackColor = Color.Transparent;
            switch(m_type)
            {
                case GaugeType.Digital:
                    DigitalPanel df = (DigitalPanel)tempGauge;
                    if(df.Border.Visible)
                        df.Value = ""; // otherwise digits are painted
                    break;
                case GaugeType.Horizontal:
                    HorizontalGauge hg = (HorizontalGauge)tempGauge;
                    if(hg.Border.Visible)
                        hg.MainScale.Visible = false;
                    break;
                case GaugeType.Vertical:
                    VerticalGauge vg = (VerticalGauge)tempGauge;
                    if(vg.Border.Visible)
                        vg.MainScale.Visible = false;
                    break;
                case GaugeType.Radial:
                    RadialGauge rg = (RadialGauge)tempGauge;
                    if(rg.Border.Visible)
                        rg.MainScale.Visible = false;
                    break;
            }
            // Titles are cleared on the copy only; the shown gauge keeps its titles.
            tempGauge.Titles.Clear();
            // Only bitmap images with a bottom vertical position are copied; vector images and all
            // other positions are skipped.
            foreach(BaseImage i in m_gauge.Images)
            {
                if(i.VerticalPosition != AnnotationVerticalPosition.Bottom)
                    continue;
                BitmapImage bi = i as BitmapImage;
                if(bi == null)
                    continue;
                BitmapImage bi1 = new BitmapImage();
                bi1.Angle = bi.Angle;
                // The bitmap is cloned before tinting, so the original image on the shown gauge is
                // not altered by TintOpaquePixels.
                Bitmap b = (Bitmap)bi.Image.Clone();
                Helpers.TintOpaquePixels(b, Color.Black);
                bi1.Image = b;
                bi1.Layout.Alignment = bi.Layout.Alignment;
                bi1.Layout.AnchorPoint = bi.Layout.AnchorPoint;
                bi1.Layout.Target = bi.Layout.Target;
                bi1.Size = bi.Size;
                bi1.SizeMode = bi.SizeMode;
                bi1.VerticalPosition = bi.VerticalPosition;
                bi1.Visible = bi.Visible;
                tempGauge.Images.Add(bi1);
            }
            ctrl = tempGauge;
            MaskInfo mask = new MaskInfo();
            // Fixed margin handed back with the mask; its use lies with the caller of this method.
            mask.Margin = 40;
            ms.Dispose();
            return mask;
        }
        /// <summary>
        /// Same 10-pixel bottom trim for non-radial gauges as PaintToGraphics, but it is keyed on
        /// forImage instead of a new chart. ctrl must be the BaseGauge returned by
        /// PrepareForPaintMask, or the cast throws.
        /// </summary>
        public override void PaintForMask(Graphics g, Rectangle rect, Control ctrl, Color borderColor, bool forImage)
        {
            if(forImage && m_type != GaugeType.Radial)
                rect.Height -= 10;
            BaseGauge gauge = (BaseGauge)ctrl;
            PaintGaugeToGraphics(gauge, g, rect, true);
        }
        /// <summary>
        /// While LastReadError is set, an error image is drawn after each paint and a click on it
        /// reports the error; when the error is cleared, both handlers are removed. The size
        /// category is recalculated when the error appears, so GetErrorImage picks an image that
        /// fits. Invalidate forces a repaint in both cases.
        /// </summary>
        public override void ShowErrorChanged()
        {
            if(LastReadError != null)
            {
                // Each call on this branch adds another pair of handlers; a matching removal takes
                // off one pair.
                m_gauge.PostPaint += new CustomPaintEventHandler(GaugePaint);
                m_gauge.MouseClick += new MouseEventHandler(gauge_MouseClick);
                CalcPredefined();
            }
            else
            {
                // A new delegate can remove the earlier one because delegates compare equal when
                // their target and method are the same.
                m_gauge.PostPaint -= new CustomPaintEventHandler(GaugePaint);
                m_gauge.MouseClick -= new MouseEventHandler(gauge_MouseClick);
            }
            m_gauge.Invalidate();
        }
        /// <summary>
        /// Reacts to a single left click inside the error image's column and at or below the top of
        /// that image. m_errorY comes from the last GaugePaint. For example, on a gauge 108 pixels
        /// high with an image 16 pixels high, y from 92 down and x from 0 to the image width open
        /// the error report.
        /// </summary>
        void gauge_MouseClick(object sender, MouseEventArgs e)
        {
            if(e.Button != MouseButtons.Left || e.Clicks != 1)
                return;
            Image img = GetErrorImage();
            // The image is fetched again so its width matches the one GaugePaint last drew for the
            // current size category.
            if(e.X >= 0 && e.X <= img.Width && e.Y >= m_errorY)
                Helpers.ReportError(null, m_gauge.Parent, LastReadError, PresenterResources.ErrorReadingData);
        }
        /// <summary>
        /// Maps the approximate size category to one of three error images: Large and Larger use
        /// the medium image, Medium uses the small one, and every other category uses the smallest.
        /// </summary>
        Image GetErrorImage()
        {
            switch(m_approxPredefined)
            {
                case PredefinedSize.Large: 
                case PredefinedSize.Larger:
                    return PresenterResources.ErrorMedium;
                case PredefinedSize.Medium:
                    return PresenterResources.ErrorSmall;
                default:
                    return PresenterResources.ErrorSmallest;
            }
        }
        /// <summary>
        /// Recalculates the size category when the host's client size has changed since the last
        /// calculation, then draws the error image unscaled at the bottom-left of the paint area.
        /// The top edge is stored in m_errorY for the click test.
        /// </summary>
        void GaugePaint(object sender, CustomPaintEventArgs e)
        {
            if(m_errorLastSize != m_globalInfo.ChartHolder.ClientSize)
                CalcPredefined();
            Image img = GetErrorImage();
            // Example: a paint area 108 pixels high and an image 16 pixels high give m_errorY =
            // 92.
            m_errorY = e.Height - img.Height;
            e.Graphics.DrawImageUnscaled(img, 0, m_errorY);
        }
        /// <summary>
        /// Returns fixed offsets per gauge kind. For horizontal and digital gauges, the y value
        /// depends on the arguments: 64 for an image with an orientation above 90, 17 for any other
        /// image, and 19 when image is false. A kind outside the four known ones returns
        /// Point.Empty.
        /// </summary>
        public override Point ErrorLocation(bool image, int orientation)
        {
            switch(m_type)
            {
                case GaugeType.Radial: // bottom or bottom right
                    return new Point(-3, 74);
                case GaugeType.Horizontal:
                case GaugeType.Digital: // upper right
                    return new Point(-5, image ? (orientation > 90 ? 64 : 17) : 19);
                case GaugeType.Vertical:
                    if(image)
                        return new Point(16, 70);
                    return new Point(9, 75);
            }
            return Point.Empty;
        }
        /// <summary>
        /// Maps a kind to its control class and returns null for any other value; it gives the same
        /// mapping as GetGaugeClrType.
        /// </summary>
        internal static Type GetGaugeViewType(GaugeType type)
        {
            switch(type)
            {
                case GaugeType.Radial:
                    return typeof(RadialGauge);
                case GaugeType.Digital:
                    return typeof(DigitalPanel);
                case GaugeType.Horizontal:
                    return typeof(HorizontalGauge);
                case GaugeType.Vertical:
                    return typeof(VerticalGauge);
            }
            return null;
        }
        /// <summary>
        /// Case-insensitive Enum.Parse. It also accepts numeric strings, and it throws
        /// ArgumentException for unknown names and ArgumentNullException for null.
        /// </summary>
        internal static GaugeType ParseGaugeType(string typeName)
        {
            return (GaugeType)Enum.Parse(typeof(GaugeType), typeName, true);
        }
        /// <summary>
        /// Same mapping as GetGaugeViewType, returning null for values outside the four kinds.
        /// </summary>
        internal static Type GetGaugeClrType(GaugeType type)
        {
            switch(type)
            {
                case GaugeType.Radial:
                    return typeof(RadialGauge);
                case GaugeType.Digital:
                    return typeof(DigitalPanel);
                case GaugeType.Horizontal:
                    return typeof(HorizontalGauge);
                case GaugeType.Vertical:
                    return typeof(VerticalGauge);
            }
            return null;
        }
        /// <summary>
        /// Creates a control for the kind, or returns null for an unknown kind before any palette
        /// is set. Every created gauge gets the BlackForest palette and its matching back color. A
        /// negative defStyle skips styling; PrepareForPaintMask uses -1 to get an unstyled copy
        /// before importing into it. Otherwise the style is applied with first set to true.
        /// </summary>
        internal static BaseGauge CreateGauge(GaugeType type, int defStyle)
        {
            BaseGauge gauge = null;
            switch(type)
            {
                case GaugeType.Radial:
                    gauge = new RadialGauge();
                    break;
                case GaugeType.Digital:
                    // The digital panel's character size is set to 1 before the palette and style
                    // are applied; styles 0 to 8 later overwrite it.
                    DigitalPanel dp = new DigitalPanel();
                    dp.Appearance.Size = 1;
                    gauge = dp;
                    break;
                case GaugeType.Horizontal:
                    gauge = new HorizontalGauge();
                    break;
                case GaugeType.Vertical:
                    gauge = new VerticalGauge();
                    break;
                default:
                    return null;
            }
            // The palette is applied before the style, so the style routines build their scale on
            // a gauge that already has its palette.
            SetPalette(gauge, "BlackForest");
            // A style outside the kind's range is passed on and then ignored by the guard in the
            // kind's routine.
            if(defStyle >= 0)
                ApplyGaugeType(gauge, type, defStyle, true);
            return gauge;
        }
        /// <summary>
        /// Hooks or unhooks the handlers that forward mouse moves and single left presses to the
        /// parent. Fresh delegates are built on each call, and removal still matches earlier ones
        /// by target and method. Calling with true twice adds the handlers twice.
        /// </summary>
        public override void MakeInteractive(bool interactive, bool forShape)
        {
            MouseEventHandler moveHandler = new MouseEventHandler(OnInteractiveMouseMove);
            MouseEventHandler downHandler = new MouseEventHandler(OnInteractiveMouseDown);
            if(interactive)
            {
                m_gauge.MouseMove += moveHandler;
                m_gauge.MouseDown += downHandler;
            }
            else
            {
                m_gauge.MouseMove -= moveHandler;
                m_gauge.MouseDown -= downHandler;
            }
        }
        /// <summary>
        /// Margin height is 0 for radial and vertical gauges and 63 for horizontal and digital
        /// ones. GaugeItem shares this so the item and the presenter agree.
        /// </summary>
        static int GetMarginHeight(GaugeType type)
        {
            if(type == GaugeType.Radial || type == GaugeType.Vertical)
                return 0;
            return 63;
        }
        public override int MarginHeight
        {
            get { return GetMarginHeight(m_type); }
        }
        void OnInteractiveMouseDown(object sender, MouseEventArgs e)
        {
            if(e.Button != MouseButtons.Left || e.Clicks != 1)
                return;
            // The location is in gauge client coordinates; SendParentMouseMsg takes it together
            // with m_control.
            BaseInfo.SendParentMouseMsg(m_control, WM_LBUTTONDOWN, e.Location);
        }
        /// <summary>
        /// Moves are forwarded for any button state, including no button pressed.
        /// </summary>
        void OnInteractiveMouseMove(object sender, MouseEventArgs e)
        {
            BaseInfo.SendParentMouseMsg(m_control, WM_MOUSEMOVE, e.Location);
        }
        /// <summary>
        /// Dispatches the style index to the routine for the kind. The caller must pass a gauge
        /// whose class matches type, because each routine casts to it. A kind outside the four does
        /// nothing.
        /// </summary>
        internal static void ApplyGaugeType(BaseGauge gauge, GaugeType type, int style, bool first)
        {
            switch(type)
            {
                case GaugeType.Radial:
                    ChangePaletteRG(gauge, style, first);
                    break;
                case GaugeType.Vertical:
                    ChangePaletteVG(gauge, style, first);
                    break;
                case GaugeType.Horizontal:
                    ChangePaletteHG(gauge, style, first);
                    break;
                case GaugeType.Digital:
                    ChangePaletteDP(gauge, style, first);
                    break;
            }
        }
        /// <summary>
        /// Sets m_type first, then builds a fresh gauge with the current m_style and makes it both
        /// m_gauge and m_control. The previous gauge is not detached or disposed here; LoadMulti
        /// passes old and new to ReplaceControl. If m_style is outside the new kind's range, the
        /// gauge keeps only its default scale.
        /// </summary>
        BaseGauge CreateGaugeOfType(GaugeType type)
        {
            m_type = type;
            m_gauge = CreateGauge(type, m_style);
            m_control = m_gauge;
            return m_gauge;
        }
        /// <summary>
        /// Adopts an existing gauge, marks the presenter dirty and updates GaugeKind on the current
        /// chart item so the item records the new kind. m_type is set before MaxStyle is read, so
        /// the style range checked below is the new kind's. For example, radial style 12 followed
        /// by a vertical gauge (range 10) resets the style to 0 before it is applied.
        /// </summary>
        internal void AssignGauge(BaseGauge gauge, GaugeType type)
        {
            m_type = type;
            m_gauge = gauge;
            m_control = gauge;
            Dirty = true;
            if(m_globalInfo != null)
            {
                int current = m_globalInfo.CurrentChart;
                List<ChartItem> items = m_globalInfo.Items;
                // Skips the item update when there is no item list or the current index is past
                // its end. The item is cast to GaugeItem, so the list must hold GaugeItem entries.
                if(items != null && current < items.Count)
                    ((GaugeItem)items[current]).GaugeKind = type;
            }
            // MaxStyle for digital is 9, so digital styles run from 0 to 8 after this reset.
            if(m_style >= MaxStyle)
                m_style = 0;
            ApplyGaugeType(gauge, type, m_style, false);
        }
        /// <summary>
        /// Builds a new menu on each call and hooks the right-click handler that shows it. The add
        /// argument is not read, and each call adds another click handler.
        /// </summary>
        public override void AddCommands(bool add)
        {
            m_menu = BuildMenu();
            m_gauge.MouseClick += new MouseEventHandler(OnGaugeMouseClick);
        }
        /// <summary>
        /// Shows the menu at the click point relative to the gauge for a right click; other buttons
        /// are ignored. m_menu must have been built by AddCommands first.
        /// </summary>
        void OnGaugeMouseClick(object sender, MouseEventArgs e)
        {
            if(e.Button != MouseButtons.Right)
                return;
            m_menu.Show(m_gauge, e.Location);
        }
        /// <summary>
        /// Delegates to the static table so the presenter and GaugeItem return the same sizes.
        /// </summary>
        public override Size GetPredefinedSize(PredefinedSize p)
        {
            return PredefinedSizeFor(p, m_type);
        }
        /// <summary>
        /// Radial sizes are squares, vertical sizes have width at 0.6 of the height, and horizontal
        /// and digital sizes swap that shape; for example, Medium gives 150x150, 90x150 and 150x90.
        /// Any category without a case returns Size.Empty.
        /// </summary>
        internal static Size PredefinedSizeFor(PredefinedSize p, GaugeType gaugeType)
        {
            Size size = Size.Empty;
            if(gaugeType == GaugeType.Radial)
                switch(p)
                {
                    case PredefinedSize.Larger:
                        size = new Size(200, 200);
                        break;
                    case PredefinedSize.Large:
                        size = new Size(180, 180);
                        break;
                    case PredefinedSize.Medium:
                        size = new Size(150, 150);
                        break;
                    case PredefinedSize.Small:
                        size = new Size(120, 120);
                        break;
                    case PredefinedSize.Smaller:
                        size = new Size(100, 100);
                        break;
                    case PredefinedSize.Icon:
                        size = new Size(60, 60);
                        break;
                }
            else if(gaugeType == GaugeType.Vertical)
                switch(p)
                {
                    case PredefinedSize.Larger:
                        size = new Size(120, 200);
                        break;
                    case PredefinedSize.Large:
                        size = new Size(108, 180);
                        break;
                    case PredefinedSize.Medium:
                        size = new Size(90, 150);
                        break;
                    case PredefinedSize.Small:
                        size = new Size(72, 120);
                        break;
                    case PredefinedSize.Smaller:
                        size = new Size(60, 100);
                        break;
                    case PredefinedSize.Icon:
                        // The vertical Icon size does not follow the 0.6 ratio of the other
                        // vertical sizes and is the same as the horizontal Icon size.
                        size = new Size(60, 48);
                        break;
                }
            else // Horizontal and Digital
                switch(p)
                {
                    case PredefinedSize.Larger:
                        size = new Size(200, 120);
                        break;
                    case PredefinedSize.Large:
                        size = new Size(180, 108);
                        break;
                    case PredefinedSize.Medium:
                        size = new Size(150, 90);
                        break;
                    case PredefinedSize.Small:
                        size = new Size(120, 74);
                        break;
                    case PredefinedSize.Smaller:
                        size = new Size(100, 60);
                        break;
                    case PredefinedSize.Icon:
                        size = new Size(60, 48);
                        break;
                }
            return size;
        }
        /// <summary>
        /// Returns the predefined size for the kind in every case. With ApplyProportions set,
        /// RemoveCustomizerForPredefined decides whether the size is really applied, and the
        /// presenter is marked dirty unless DontChangeDirty is set. Only an applied Larger size
        /// wraps the current customizer in an IconCustomizer of that size, with DecimalNotation
        /// taken from ForCommand.
        /// </summary>
        public override Size ApplyPredefined(PredefinedSize p, PredefinedSize lastPredefined, ApplyFlags opt)
        {
            bool applyPredefined = ((opt & ApplyFlags.ApplyProportions) != 0);
            bool forCommand = ((opt & ApplyFlags.ForCommand) != 0);
            if(applyPredefined)
            {
                // The flag is replaced by the result here, so a false result suppresses the
                // IconCustomizer below while Dirty may still be set.
                applyPredefined = RemoveCustomizerForPredefined(p, forCommand);
                if((opt & ApplyFlags.DontChangeDirty) == 0)
                    Dirty = true;
            }
            Size res = PredefinedSizeFor(p, m_type);
            // For every size other than Larger, the existing customizer is left in place.
            if(applyPredefined && p == PredefinedSize.Larger)
            {
                m_customizer = new IconCustomizer(m_globalInfo, this, m_customizer, res);
                m_customizer.DecimalNotation = forCommand;
            }
            return res;
        }
        /// <summary>
        /// The base class attaches first. Drag handlers are added only when attaching for a shape
        /// in a floating host, and removed whenever not attaching or not for a shape. Attaching for
        /// a shape in a non-floating host changes neither. When drill-down is supported and attach
        /// is true, the double-click handler is added for a shape and removed otherwise.
        /// </summary>
        public override void AttachEvents(bool attach, bool forShape)
        {
            base.AttachEvents(attach, forShape);
            // Each attaching call on this branch adds the three drag handlers again.
            if(attach && forShape && m_globalInfo.Floating)
            {
                m_gauge.MouseDown += new MouseEventHandler(gauge_MouseDown);
                m_gauge.MouseMove += new MouseEventHandler(gauge_MouseMove);
                m_gauge.MouseUp += new MouseEventHandler(gauge_MouseUp);
            }
            else if(!attach || !forShape)
            {
                // Removal uses new delegates, which match the earlier ones by target and method.
                m_gauge.MouseDown -= new MouseEventHandler(gauge_MouseDown);
                m_gauge.MouseMove -= new MouseEventHandler(gauge_MouseMove);
                m_gauge.MouseUp -= new MouseEventHandler(gauge_MouseUp);
            }
            // With attach set to false, this block is skipped, so the double-click handler is left
            // as it is.
            if(attach && SupportsDrillDown)
            {
                if(forShape)
                    m_gauge.MouseDoubleClick += new MouseEventHandler(m_chart_MouseDoubleClick);
                else
                    m_gauge.MouseDoubleClick -= new MouseEventHandler(m_chart_MouseDoubleClick);
            }
        }
        /// <summary>
        /// A hit stack of one entry or fewer returns before any drill-down starts. Otherwise the
        /// wait cursor is shown and drill-down starts with DrillDownFinished as the completion
        /// callback. A synchronous exception is routed to the same callback, so the cursor is
        /// restored on that path too.
        /// </summary>
        void m_chart_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            HitTestTargetStack hits = m_gauge.HitTest(e.Location);
            if(hits.Count <= 1) // only gauge
                return;
            try
            {
                ChangeCursor(Cursors.WaitCursor);
                // Level 0 and the gauge itself are passed as the drill-down arguments.
                m_dataSource.DrillDown(0, m_gauge, new ValnoVo.Data.ExceptionHandler(DrillDownFinished));
            }
            catch(Exception exc)
            {
                // Passing the exception on lets DrillDownFinished report it and reset the cursor,
                // just as an asynchronous failure would.
                DrillDownFinished(null, exc);
            }
        }
        /// <summary>
        /// Reports a failure against the main form, then restores the default cursor whether or not
        /// there was an error.
        /// </summary>
        void DrillDownFinished(object res, Exception exc)
        {
            if(exc != null)
                Helpers.ReportError(m_globalInfo.Form, null, exc, PresenterResources.ErrorDrillDown);
            ChangeCursor(Cursors.Default);
        }
        /// <summary>
        /// Dragging starts only on a single left press. The move and release handlers below forward
        /// every event to the global info without checking buttons.
        /// </summary>
        void gauge_MouseDown(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Left && e.Clicks == 1)
                m_globalInfo.StartDrag(e);
        }
        /// <summary>
        /// Forwarded on every move while attached; whether a drag is in progress is left to DoDrag.
        /// </summary>
        void gauge_MouseMove(object sender, MouseEventArgs e)
        {
            m_globalInfo.DoDrag(e);
        }
        void gauge_MouseUp(object sender, MouseEventArgs e)
        {
            m_globalInfo.EndDrag(e);
        }
        /// <summary>
        /// Binary save or load of the presenter settings and the gauge data between PreSerialize
        /// and PostSerialize. A missing gauge is created first, because the gauge is the factory
        /// for the binary reader or writer. The settings go through SerializeCore with settingOnly
        /// set to true. Then the gauge's own binary export travels as the "GaugeData" element.
        /// </summary>
        public override void Serialize(bool saving, Stream stream, ChartItem targetGi, SerializeFlags props)
        {
            object oldGlobal = PreSerialize(saving, false);
            // On load, the gauge is created with the current m_type before its data is read into
            // it.
            if(m_gauge == null)
                CreateControl();
            IPersistBaseFactory fctryui = m_gauge;
            IPersistBase persistui;
            if(saving)
                persistui = fctryui.CreateBinaryWriter(stream);
            else
            {
                // The reader's FileContents is set before Start.
                persistui = fctryui.CreateBinaryReader(stream);
                persistui.FileContents = 7;
            }
            // Start and End bracket every member written or read in between, so nothing may be
            // serialized after End.
            persistui.Start((object)m_gauge, "DravoTec.PS", PersFlags.DataOnDemand, null);
            PersistWrapper sui = new PersistWrapper(persistui, saving);
            if(saving)
                sui.Serialize(m_secureText);
            // Settings are handled before the gauge data, matching their order in the stream.
            SerializeCore(saving, sui, true, targetGi, 0);
            // GaugeData
            byte[] buffer = null;
            // When saving, the buffer holds the gauge's full binary export; when loading, it stays
            // null until the stored bytes are read back.
            if(saving)
            {
                MemoryStream ms = new MemoryStream();
                m_gauge.Export(FileFormat.Binary, ms);
                buffer = ms.ToArray();
            }
            // When loading, the return value carries the stored bytes; when saving, the buffer is
            // written and returned.
            buffer = (byte[])persistui.Serialize("GaugeData", buffer, null, ObjFlags.SerializeAsElement | ObjFlags.MustSerialize);
            if(!saving)
            {
                // The gauge's binary import replaces its current settings with those from the
                // stream.
                MemoryStream ms = new MemoryStream(buffer);
                m_gauge.Import(FileFormat.Binary, ms);
            }
            persistui.End();
            PostSerialize(saving, oldGlobal, false);
        }
        public override void CreateControl()
        {
            CreateGaugeOfType(m_type);
        }
        /// <summary>
        /// The copy gets no data source, the same ambient host, kind and back color, and a fresh
        /// gauge. The gauge's contents are not copied, and m_style is not copied, so the new gauge
        /// is built with style 0.
        /// </summary>
        public override BaseInfo Clone()
        {
            GaugePresenter newInf = new GaugePresenter(m_globalInfo, null);
            newInf.AmbientHost = AmbientHost;
            newInf.m_type = m_type;
            newInf.CreateControl();
            newInf.m_control.BackColor = m_control.BackColor;
            return newInf;
        }
        /// <summary>
        /// The base class closes first, then the gauge reference is dropped, so later calls that
        /// use m_gauge need CreateControl again.
        /// </summary>
        public override void Close(bool removeBinding)
        {
            base.Close(removeBinding);
            m_gauge = null;
        }
        /// <summary>
        /// Loads a chart item's kind into the presenter. Without a control, the gauge is created
        /// directly and no replacement is needed. Otherwise a new gauge is built even when the kind
        /// is unchanged, and after the base load it replaces the old control through
        /// GlobalInfo.ReplaceControl. The item must be a GaugeItem, or the cast throws.
        /// </summary>
        public override void LoadMulti(ChartItem def, int ind, LoadFlags cis)
        {
            GaugeItem gsi = (GaugeItem)def;
            BaseGauge oldg = m_gauge;
            BaseGauge newg = m_gauge;
            // newg still holds the old reference after CreateControl, so newg equals oldg and the
            // replacement below is skipped.
            if(m_control == null)
            {
                m_type = gsi.GaugeKind;
                CreateControl();
            }
            else
                newg = CreateGaugeOfType(gsi.GaugeKind);
            // The base load runs after the new gauge exists, so it works on the replacement.
            base.LoadMulti(def, ind, cis);
            // Only a newly built gauge is swapped into the host.
            if(newg != oldg)
                GlobalInfo.ReplaceControl(oldg, newg);
        }
        /// <summary>
        /// The item records the current kind and carries a null tag.
        /// </summary>
        public override ChartItem BuildMulti(string name)
        {
            return new GaugeItem(this, name, null, m_type);
        }
        /// <summary>
        /// A new adapter is created on each request, and it captures the palette index the gauge
        /// has at that moment. Every other service type yields null.
        /// </summary>
        public override object GetService(Type serviceType)
        {
            if(serviceType == typeof(IAmbientDisplay))
                return new AmbientDisplayAdapter(m_gauge);
            return null;
        }
        /// <summary>
        /// Example with value "42": an empty tooltip gives "42", and the tooltip "Speed" gives
        /// "Speed: 42". A tooltip containing "%v" on an IHitTestTarget gives the target's
        /// DisplayedToolTip. A tooltip with "%v" whose tag is not a hit target falls back to the
        /// "tooltip: value" form.
        /// </summary>
        static string GetDisplayTextAux(string type, string tt, object tag)
        {
            if(String.IsNullOrEmpty(tt))
                return type;
            IHitTestTarget htt = tag as IHitTestTarget;
            // The displayed tooltip is used only when the tag is a hit target and the text
            // contains "%v"; the formatted form covers both other cases.
            if(htt == null || !tt.Contains("%v"))
                return String.Format("{0}: {1}", tt, type);
            return htt.DisplayedToolTip;
        }
        /// <summary>
        /// Unwraps an inner gauge to its gauge control and continues the text walk on it. An inner
        /// class outside these four adds nothing.
        /// </summary>
        void GetDisplayTextForInnerGauge(InnerBaseGauge gauge, StringBuilder stb)
        {
            InnerDigitalPanel idp = gauge as InnerDigitalPanel;
            if(idp != null)
            {
                GetDisplayTextForGauge(idp.DigitalPanel, stb);
                return;
            }
            InnerRadialGauge igr = gauge as InnerRadialGauge;
            if(igr != null)
            {
                GetDisplayTextForGauge(igr.RadialGauge, stb);
                return;
            }
            InnerVerticalGauge ivg = gauge as InnerVerticalGauge;
            if(ivg != null)
            {
                GetDisplayTextForGauge(ivg.VerticalGauge, stb);
                return;
            }
            InnerHorizontalGauge ihg = gauge as InnerHorizontalGauge;
            if(ihg != null)
                GetDisplayTextForGauge(ihg.HorizontalGauge, stb);
        }
        /// <summary>
        /// An HTML line break goes before every entry except the first, so "a" then "b" builds
        /// "a&lt;br/&gt;b".
        /// </summary>
        static void Append(StringBuilder stb, string newValue)
        {
            if(stb.Length != 0)
                stb.Append("<br/>");
            stb.Append(newValue);
        }
        /// <summary>
        /// Builds the tooltip text for a gauge. A digital panel adds one line. Linear and radial
        /// gauges add one line for each indicator on each scale, in collection order. Visible inner
        /// gauges are then walked the same way. GetGaugeValue must not return null, or the ToString
        /// call fails.
        /// </summary>
        void GetDisplayTextForGauge(BaseGauge gauge, StringBuilder stb)
        {
            string objValue = GetGaugeValue().ToString();
            // The kind is taken from the runtime class: any LinearGauge, horizontal or vertical,
            // lands in the shared Vertical/Horizontal branch, and m_type is used only when no
            // class matches.
            GaugeType kind = gauge is DigitalPanel ? GaugeType.Digital : gauge is RadialGauge ? GaugeType.Radial : gauge is LinearGauge ? GaugeType.Vertical : m_type;
            switch(kind)
            {
                case GaugeType.Digital:
                    DigitalPanel dp = (DigitalPanel)gauge;
                    Append(stb, GetDisplayTextAux(objValue, dp.ToolTip, dp));
                    break;
                case GaugeType.Vertical:
                case GaugeType.Horizontal:
                    LinearGauge lg = (LinearGauge)gauge;
                    // Indicators are read from every scale, not only the main one, so scales kept
                    // by the style routines also appear.
                    foreach(LinearScale scale in lg.Scales)
                        foreach(Indicator indicator in scale.Indicators)
                            Append(stb, GetDisplayTextAux(indicator.Value.ToString(), indicator.ToolTip, indicator));
                    break;
                case GaugeType.Radial:
                    RadialGauge rg = (RadialGauge)gauge;
                    foreach(RadialScale scale in rg.Scales)
                        foreach(Indicator indicator in scale.Indicators)
                            Append(stb, GetDisplayTextAux(indicator.Value.ToString(), indicator.ToolTip, indicator));
                    break;
            }
            // Hidden inner gauges are skipped, and their own inner gauges are not visited either.
            foreach(InnerBaseGauge inner in gauge.InnerGauges)
                if(inner.Visible)
                    GetDisplayTextForInnerGauge(inner, stb);
        }
        /// <summary>
        /// The point is not used; the text always describes the whole gauge, joined with HTML line
        /// breaks.
        /// </summary>
        public override DetectResult Detect(Point loc, bool draw)
        {
            DetectResult res = new DetectResult();
            res.BinornamentalBrush = !draw;
            res.HighlightOnly = false;
            StringBuilder stb = new StringBuilder();
            GetDisplayTextForGauge(m_gauge, stb);
            res.BrushText = stb.ToString();
            return res;
        }
        /// <summary>
        /// Defaults match the Large predefined sizes of each kind; a kind outside the four falls
        /// back to the base default.
        /// </summary>
        public override Size DefaultSize
        {
            get
            {
                switch(m_type)
                {
                    case GaugeType.Horizontal:
                    case GaugeType.Digital:
                        return new Size(180, 108);
                    case GaugeType.Vertical:
                        return new Size(108, 180);
                    case GaugeType.Radial:
                        return new Size(180, 180);
                }
                return base.DefaultSize;
            }
        }
        /// <summary>
        /// Number of styles per kind, used by AssignGauge to reset m_style. The radial and linear
        /// values match the guards in ChangePaletteRG, ChangePaletteVG and ChangePaletteHG.
        /// </summary>
        internal int MaxStyle
        {
            get
            {
                switch(m_type)
                {
                    case GaugeType.Radial:
                        return 13;
                    case GaugeType.Vertical:
                        return 10;
                    case GaugeType.Horizontal:
                        return 10;
                    case GaugeType.Digital:
                        return 9;
                }
                return 0;
            }
        }
        // radial gauge
        static void ChangePaletteRG(BaseGauge gauge, int p, bool first)
        {
            // Out-of-range styles leave the gauge untouched. The main value and any explicitly set
            // Min or Max are read first, then a new scale is built, styled and swapped in for the
            // first scale, and the saved values are put back on it. For example, a scale with Min
            // 10 and Max 50 holding 30 keeps 10, 50 and 30 after any style change.
            if(p < 0 || p >= 13)
                return;
            RadialGauge rg = (RadialGauge)gauge;
            RadialScale rs = null;
            object curVal = null;
            double oldMin = Double.NaN, oldMax = Double.NaN;
            RadialScale scale;
            try
            {
                // 1. Store curren state
                if(rg.ShouldSerializeMainValue())
                    curVal = rg.MainValue;
                // Any exception while reading these values is swallowed, leaving curVal null and
                // the limits NaN, so the restyle goes ahead without restoring them.
                scale = rg.MainScale;
                if(scale.ShouldSerializeMin())
                    oldMin = scale.Min;
                if(scale.ShouldSerializeMax())
                    oldMax = scale.Max;
            }
            catch
            {
            }
            // Bar and cap start visible, so a style routine that does not hide them, such as style
            // 3, 5, 7 or 10 for the bar, keeps them shown.
            rs = new RadialScale();
            rs.Bar.Visible = true;
            rs.Cap.Visible = true;
            switch(p)
            {
                case 0:
                    ChangePaletteRG0(rg, rs, first);
                    break;
                case 1:
                    ChangePaletteRG1(rg, rs, first);
                    break;
                case 2:
                    ChangePaletteRG2(rg, rs, first);
                    break;
                case 3:
                    ChangePaletteRG3(rg, rs, first);
                    break;
                case 4:
                    ChangePaletteRG4(rg, rs, first);
                    break;
                case 5:
                    ChangePaletteRG5(rg, rs, first);
                    break;
                case 6:
                    ChangePaletteRG6(rg, rs, first);
                    break;
                case 7:
                    ChangePaletteRG7(rg, rs, first);
                    break;
                case 8:
                    ChangePaletteRG8(rg, rs, first);
                    break;
                case 9:
                    ChangePaletteRG9(rg, rs, first);
                    break;
                case 10:
                    ChangePaletteRGa(rg, rs, first);
                    break;
                case 11:
                    ChangePaletteRGb(rg, rs, first);
                    break;
                case 12:
                    ChangePaletteRGD(rg, rs, first);
                    break;
            }
            if(rs != null)
            {
                // An empty collection just receives the new scale; otherwise it is inserted at the
                // front and marked Main, and the former first scale, now at index 1, is removed.
                // Further scales are kept.
                RadialScaleCollection scales = rg.Scales;
                if(scales.Count == 0)
                    scales.AddRange(new RadialScale[] { rs });
                else
                {
                    scales.Insert(0, rs);
                    rs.Main = true;
                    scales.RemoveAt(1);
                }
            }
            // The value is put back after the swap so the needle sits on the new scale at the old
            // reading.
            if(curVal != null)
                rg.MainValue = curVal;
            // Restore scale values
            if(!Double.IsNaN(oldMax))
                rs.Max = oldMax;
            if(!Double.IsNaN(oldMin))
                rs.Min = oldMin;
        }
        /// <summary>
        /// Style 0: circular border, hidden bar, 0.15 cap, 0.9 thick needle, and major labels
        /// centered on custom-positioned tickmarks. Start and sweep angles keep the scale's
        /// defaults.
        /// </summary>
        static void ChangePaletteRG0(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("CircularBorder03");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.15f;
            rs.Cap.Style = new RadialCapStyle("Cap07");
            n.Size = 0.9f;
            n.Style = new NeedleStyle("ThickNeedle01");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Thickness = 0.22f;
            t.Label.Position = Position.Center;
            t.Position = Position.Custom;
            t.PositionCustom = 0.08f;
            t.Size = 0.5f;
            t.Style = new TickmarkStyle("Tickmark02_4");
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.08f;
            t1.Size = 0.5f;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
        }
        /// <summary>
        /// Style 1: rectangular border with both bar and cap hidden, a 1.2 needle longer than the
        /// other styles, major labels at custom offset 5, small medium tickmarks and hidden minor
        /// tickmarks.
        /// </summary>
        static void ChangePaletteRG1(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("RectangularBorder04");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.15f;
            rs.Cap.Style = new RadialCapStyle("Cap07");
            rs.Cap.Visible = false;
            n.Size = 1.2f;
            n.Style = new NeedleStyle("ThickNeedle01");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Thickness = 0.22f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 5;
            t.Position = Position.Custom;
            t.PositionCustom = 0.08f;
            t.Size = 0.5f;
            t.Style = new TickmarkStyle("Tickmark02_4");
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.08f;
            t1.Size = 0.2f;
            t1.Style = new TickmarkStyle("Tickmark10_1");
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
            t2.Visible = false;
        }
        /// <summary>
        /// Style 2: Id17 font, larger 0.3 cap, ThickNeedle08, and full-size major tickmarks with
        /// labels at offset 3.
        /// </summary>
        static void ChangePaletteRG2(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id17, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("CircularBorder17");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.3f;
            rs.Cap.Style = new RadialCapStyle("Cap06");
            n.Size = 0.9f;
            n.Style = new NeedleStyle("ThickNeedle08");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Thickness = 0.22f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 3f;
            t.Position = Position.Custom;
            t.PositionCustom = 0.08f;
            t.Size = 1;
            t.Style = new TickmarkStyle("Tickmark08_3");
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.08f;
            t1.Size = 0.3f;
            t1.Style = new TickmarkStyle("Tickmark10_1");
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_4");
        }
        /// <summary>
        /// Style 3: bar left visible and cap hidden. The smaller 0.62 radius and 0.12 thickness
        /// shrink the scale, and labels sit at offset 10. Tick positions are Custom without a
        /// custom offset, and minor tickmarks are hidden.
        /// </summary>
        static void ChangePaletteRG3(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("CircularBorder06");
            rs.Cap.Size = 0.2f;
            rs.Cap.Style = new RadialCapStyle("Cap14");
            rs.Cap.Visible = false;
            n.Size = 0.9f;
            n.Style = new NeedleStyle("ThickNeedle12");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Radius = 0.62f;
            rs.Thickness = 0.12f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 10;
            t.Position = Position.Custom;
            t.Size = 0.5f;
            t.Style = new TickmarkStyle("Tickmark02_4");
            t1.Position = Position.Custom;
            t1.Size = 0.5f;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Position = Position.Custom;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
            t2.Visible = false;
        }
        /// <summary>
        /// Style 4: StartAngle 90 with SweepAngle -360 makes the scale a full circle ending back at
        /// 90. The needle keeps its default style, and labels sit at offset -4.
        /// </summary>
        static void ChangePaletteRG4(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("CircularBorder18");
            rs.Bar.Visible = false;
            rs.Cap.Style = new RadialCapStyle("Cap13");
            n.Size = 0.9f;
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Radius = 0.87f;
            rs.StartAngle = 90;
            rs.SweepAngle = -360;
            rs.Thickness = 0.22f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -4f;
            t.Position = Position.Custom;
            t.PositionCustom = 0.08f;
            t.Size = 0.7f;
            t.Style = new TickmarkStyle("Tickmark05_4");
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.08f;
            t1.Size = 0.5f;
            t1.Style = new TickmarkStyle("Tickmark05_3");
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark05_2");
        }
        /// <summary>
        /// Style 5: Id17 font, bar visible, cap hidden, 0.8 radius and 0.2 thickness, with minor
        /// tickmarks hidden.
        /// </summary>
        static void ChangePaletteRG5(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id17, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("CircularBorder15");
            rs.Cap.Size = 0.2f;
            rs.Cap.Style = new RadialCapStyle("Cap14");
            rs.Cap.Visible = false;
            n.Size = 0.9f;
            n.Style = new NeedleStyle("ThickNeedle12");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Radius = 0.8f;
            rs.Thickness = 0.2f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 3;
            t.Position = Position.Custom;
            t.Size = 0.8f;
            t.Style = new TickmarkStyle("Tickmark02_4");
            t1.Position = Position.Custom;
            t1.Size = 0.5f;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Position = Position.Custom;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
            t2.Visible = false;
        }
        /// <summary>
        /// Style 6: another full-circle scale from 90 degrees, at radius 1 with a very small cap,
        /// Needle16 and labels at offset -8.
        /// </summary>
        static void ChangePaletteRG6(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("CircularBorder03");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.05f;
            rs.Cap.Style = new RadialCapStyle("Cap09");
            n.Size = 0.9f;
            n.Style = new NeedleStyle("Needle16");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Radius = 1;
            rs.StartAngle = 90;
            rs.SweepAngle = -360;
            rs.Thickness = 0.13f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -8;
            t.Position = Position.Custom;
            t.Size = 0.4f;
            t.Style = new TickmarkStyle("Tickmark10_2");
            t1.Position = Position.Custom;
            t1.Size = 0.5f;
            t1.Style = new TickmarkStyle("Tickmark04_2");
            t2.Position = Position.Custom;
            t2.Size = 0.08f;
            t2.Style = new TickmarkStyle("Tickmark10_1");
        }
        /// <summary>
        /// Style 7: bar visible, cap hidden, radius 1. Medium tickmarks are hidden even though
        /// their labels are set visible, and minor tickmarks are hidden too.
        /// </summary>
        static void ChangePaletteRG7(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("CircularBorder10");
            rs.Cap.Size = 0.05f;
            rs.Cap.Style = new RadialCapStyle("Cap09");
            rs.Cap.Visible = false;
            n.Size = 0.9f;
            n.Style = new NeedleStyle("ThickNeedle03");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Radius = 1;
            rs.Thickness = 0.11f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 5;
            t.Position = Position.Custom;
            t.Size = 1;
            t.Style = new TickmarkStyle("Tickmark01_2");
            t1.Label.Position = Position.Custom;
            t1.Label.PositionCustom = 5f;
            t1.Label.Visible = true;
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.1f;
            t1.Size = 0.2f;
            t1.Style = new TickmarkStyle("Tickmark04_2");
            t1.Visible = false;
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.08f;
            t2.Style = new TickmarkStyle("Tickmark10_1");
            t2.Visible = false;
        }
        /// <summary>
        /// Style 8: semicircular border, with the pivot shifted to (0, -0.03). The arc runs from
        /// 210 through -240 degrees, ending at -30, and the needle keeps its default style.
        /// </summary>
        static void ChangePaletteRG8(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("SemiCircularBorder04");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.15f;
            rs.Cap.Style = new RadialCapStyle("Cap07");
            n.Size = 0.9f;
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Radius = 0.84f;
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 210;
            rs.SweepAngle = -240;
            rs.Thickness = 0.22f;
            t.Label.Position = Position.Center;
            t.Position = Position.Custom;
            t.PositionCustom = 0.08f;
            t.Size = 0.5f;
            t.Style = new TickmarkStyle("Tickmark02_4");
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.08f;
            t1.Size = 0.5f;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
        }
        /// <summary>
        /// Style 9: rectangular border with the same 210/-240 arc and pivot as style 8, radius 1, a
        /// thin 0.07 scale, major labels at -10 and hidden minor tickmarks.
        /// </summary>
        static void ChangePaletteRG9(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("RectangularBorder02");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.18f;
            rs.Cap.Style = new RadialCapStyle("Cap16");
            n.Size = 1;
            n.Style = new NeedleStyle("ThickNeedle02");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Radius = 1;
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 210;
            rs.SweepAngle = -240;
            rs.Thickness = 0.07f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -10;
            t.Position = Position.Custom;
            t.Size = 0.8f;
            t.Style = new TickmarkStyle("Tickmark01_4");
            t1.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
            t2.Visible = false;
        }
        /// <summary>
        /// Style 10: half-circle arc from 180 through -180 degrees, ending at 0, with the bar left
        /// visible, a 0.24 cap and a shorter 0.7 needle.
        /// </summary>
        static void ChangePaletteRGa(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("SemiCircularBorder07");
            rs.Cap.Size = 0.24f;
            rs.Cap.Style = new RadialCapStyle("Cap18");
            n.Size = 0.7f;
            n.Style = new NeedleStyle("ThickNeedle06");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 180;
            rs.SweepAngle = -180;
            rs.Thickness = 0.13f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -5;
            t.Position = Position.Custom;
            t.Size = 1;
            t.Style = new TickmarkStyle("Tickmark02_4");
            t1.Position = Position.Custom;
            t1.Size = 0.6f;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Position = Position.Custom;
            t2.Size = 0.5f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
        }
        /// <summary>
        /// Style 11: arc from 250 through -320 degrees, ending at -70, with the cap hidden and
        /// Needle05 at radius 0.84.
        /// </summary>
        static void ChangePaletteRGb(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("CircularBorder19");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.21f;
            rs.Cap.Style = new RadialCapStyle("Cap14");
            rs.Cap.Visible = false;
            n.Size = 0.9f;
            n.Style = new NeedleStyle("Needle05");
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Radius = 0.84f;
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 250;
            rs.SweepAngle = -320;
            rs.Thickness = 0.22f;
            t.Label.Position = Position.Center;
            t.Position = Position.Custom;
            t.PositionCustom = 0.08f;
            t.Size = 0.5f;
            t.Style = new TickmarkStyle("Tickmark02_4");
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.08f;
            t1.Size = 0.5f;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
        }
        /// <summary>
        /// Style 12: arc from 220 through -260 degrees, ending at -40, at radius 1 and thickness
        /// 0.25. All three tickmark levels sit at custom offset -0.3 with decreasing sizes of 0.4,
        /// 0.2 and 0.1.
        /// </summary>
        static void ChangePaletteRGD(RadialGauge rg, RadialScale rs, bool first)
        {
            Needle n = new Needle();
            Tickmark t = rs.Tickmarks.Major;
            Tickmark t1 = rs.Tickmarks.Medium;
            Tickmark t2 = rs.Tickmarks.Minor;
            rg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            rg.Border.Style = new RadialBorderStyle("CircularBorder12");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.21f;
            rs.Cap.Style = new RadialCapStyle("Cap14");
            rs.Cap.Visible = false;
            n.Size = 0.9f;
            rs.Indicators.AddRange(new Indicator[] { n });
            rs.Radius = 1;
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 220;
            rs.SweepAngle = -260;
            rs.Thickness = 0.25f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 5;
            t.Position = Position.Custom;
            t.PositionCustom = -0.3f;
            t.Size = 0.4f;
            t.Style = new TickmarkStyle("Tickmark01_3");
            t1.Position = Position.Custom;
            t1.PositionCustom = -0.3f;
            t1.Size = 0.2f;
            t1.Style = new TickmarkStyle("Tickmark01_3");
            t2.Position = Position.Custom;
            t2.PositionCustom = -0.3f;
            t2.Size = 0.1f;
            t2.Style = new TickmarkStyle("Tickmark10_1");
        }
        // vertical gauge
        static void ChangePaletteVG(BaseGauge gauge, int p, bool first)
        {
            // Same save, rebuild and restore sequence as the radial routine, applied to a
            // LinearGauge, so the cast holds for vertical and horizontal gauges alike.
            // Out-of-range styles return before anything changes. Each style routine sets the font
            // and border of the gauge and configures a new scale with one indicator.
            if(p < 0 || p >= 10)
                return;
            LinearGauge vg = (LinearGauge)gauge;
            object curVal = null;
            double oldMin = Double.NaN, oldMax = Double.NaN;
            LinearScale scale;
            try
            {
                // 1. Store curren state
                if(vg.ShouldSerializeMainValue())
                    curVal = vg.MainValue;
                scale = vg.MainScale;
                if(scale.ShouldSerializeMin())
                    oldMin = scale.Min;
                if(scale.ShouldSerializeMax())
                    oldMax = scale.Max;
            }
            catch
            {
            }
            LinearScale ls = null;
            // Glare off and border visible are reset before every style, so the glare from style 0
            // or the hidden border from style 9 does not carry over into the next style chosen.
            vg.Border.Glare = false;
            vg.Border.Visible = true;
            ls = new LinearScale();
            switch(p)
            {
                case 0:
                    ChangePaletteVG0(vg, ls, first);
                    break;
                case 1:
                    ChangePaletteVG1(vg, ls, first);
                    break;
                case 2:
                    ChangePaletteVG2(vg, ls, first);
                    break;
                case 3:
                    ChangePaletteVG3(vg, ls, first);
                    break;
                case 4:
                    ChangePaletteVG4(vg, ls, first);
                    break;
                case 5:
                    ChangePaletteVG5(vg, ls, first);
                    break;
                case 6:
                    ChangePaletteVG6(vg, ls, first);
                    break;
                case 7:
                    ChangePaletteVG7(vg, ls, first);
                    break;
                case 8:
                    ChangePaletteVG8(vg, ls, first);
                    break;
                case 9:
                    ChangePaletteVG9(vg, ls, first);
                    break;
            }
            // The new scale goes in front and becomes Main, and the old first scale is removed;
            // other scales stay.
            if(ls != null)
            {
                LinearScaleCollection scales = vg.Scales;
                if(scales.Count == 0)
                    scales.AddRange(new LinearScale[] { ls });
                else
                {
                    scales.Insert(0, ls);
                    ls.Main = true;
                    scales.RemoveAt(1);
                }
            }
            // Value, Max and Min are put back only when they were read successfully and explicitly
            // set.
            if(curVal != null)
                vg.MainValue = curVal;
            // Restore scale values
            if(!Double.IsNaN(oldMax))
                ls.Max = oldMax;
            if(!Double.IsNaN(oldMin))
                ls.Min = oldMin;
        }
        /// <summary>
        /// Style 0: Filler03 bar anchored at (0.8, 0.55) with major tickmarks Ahead. It is the only
        /// vertical style that turns border glare back on after the reset.
        /// </summary>
        static void ChangePaletteVG0(LinearGauge vg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            vg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            vg.Border.Style = new LinearBorderStyle("LinearBorder18");
            f.Style = new FillerStyle("Filler03");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.8f, 0.55f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.65f;
            ls.Thickness = 0.1f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 3;
            t.Position = Position.Ahead;
            t.Style = new TickmarkStyle("Tickmark02_4");
            t1.Label.Position = Position.Custom;
            t1.Size = 1;
            t1.Style = new TickmarkStyle("Tickmark01_1");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.Size = 0.2f;
            t2.Style = new TickmarkStyle("Tickmark01_4");
            vg.Border.Glare = true;
        }
        /// <summary>
        /// Style 1: bold font, Filler05, a 0.25-thick scale anchored at (0.79, 0.5), with
        /// Tickmark02_2 on all three tickmark levels.
        /// </summary>
        static void ChangePaletteVG1(LinearGauge vg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            vg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Bold);
            vg.Border.Style = new LinearBorderStyle("LinearBorder01");
            f.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.79f, 0.5f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 1.4f;
            t.Position = Position.Custom;
            t.PositionCustom = 0.02f;
            t.Style = new TickmarkStyle("Tickmark02_2");
            t1.Label.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark02_2");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.Size = 0.5f;
            t2.Style = new TickmarkStyle("Tickmark02_2");
        }
        /// <summary>
        /// Style 2: thin 0.06 scale anchored toward the left at (0.2, 0.48), with large 2.5 major
        /// tickmarks and labels at -9.
        /// </summary>
        static void ChangePaletteVG2(LinearGauge vg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            vg.Border.Style = new LinearBorderStyle("LinearBorder12");
            vg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            f.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.2f, 0.48f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.06f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -9;
            t.Position = Position.Custom;
            t.PositionCustom = -0.02f;
            t.Size = 2.5f;
            t.Style = new TickmarkStyle("Tickmark04_1");
            t1.Label.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Label.Position = Position.Custom;
        }
        /// <summary>
        /// Style 3: bold font, Filler01, scale aligned MiddleRight at (0.89, 0.52), and hidden
        /// medium tickmarks.
        /// </summary>
        static void ChangePaletteVG3(LinearGauge vg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            vg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Bold);
            vg.Border.Style = new LinearBorderStyle("LinearBorder07");
            f.Style = new FillerStyle("Filler01");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.Alignment = ContentAlignment.MiddleRight;
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.89f, 0.52f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 1.25f;
            t.Position = Position.Custom;
            t.PositionCustom = 0.13f;
            t.Size = 0.5f;
            t.Style = new TickmarkStyle("Tickmark06_4");
            t1.Label.Position = Position.Custom;
            t1.Label.PositionCustom = -5;
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.125f;
            t1.Size = 0.3f;
            t1.Style = new TickmarkStyle("Tickmark10_1");
            t1.Visible = false;
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.125f;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
        }
        /// <summary>
        /// Style 4: bold font, Filler05, a 0.75 scale anchored at (0.24, 0.52), with labels at
        /// -3.5.
        /// </summary>
        static void ChangePaletteVG4(LinearGauge vg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            vg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Bold);
            vg.Border.Style = new LinearBorderStyle("LinearBorder12");
            f.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.24f, 0.52f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.75f;
            ls.Thickness = 0.25f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -3.5f;
            t.Position = Position.Custom;
            t.PositionCustom = -0.03f;
            t.Style = new TickmarkStyle("Tickmark03_3");
            t1.Label.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark02_2");
            t2.Label.Position = Position.Custom;
        }
        /// <summary>
        /// Style 5: Repeater05 indicator with FillerVolume 0.7 and a thin bar border. The major
        /// tickmark style is "None", and medium and minor tickmarks are hidden, leaving labels
        /// only.
        /// </summary>
        static void ChangePaletteVG5(LinearGauge vg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            vg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            vg.Border.Style = new LinearBorderStyle("LinearBorder02");
            ls.Bar.Border.Thickness = 0.01f;
            ls.FillerVolume = 0.7f;
            f.Style = new FillerStyle("Repeater05");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.79f, 0.5f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 1.4f;
            t.Style = new TickmarkStyle("None");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t1.Visible = false;
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.Visible = false;
        }
        /// <summary>
        /// Style 6: a size-7 Marker05 marker instead of a filler, with all tickmark levels at
        /// custom offset -0.15.
        /// </summary>
        static void ChangePaletteVG6(LinearGauge vg, LinearScale ls, bool first)
        {
            Marker m = new Marker();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            vg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            vg.Border.Style = new LinearBorderStyle("LinearBorder06");
            m.Size = 7;
            m.Style = new MarkerStyle("Marker05");
            ls.Indicators.AddRange(new Indicator[] { m });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.23f, 0.5f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.07f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -9;
            t.Position = Position.Custom;
            t.PositionCustom = -0.15f;
            t.Style = new TickmarkStyle("Tickmark01_3");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.PositionCustom = -0.15f;
            t1.Size = 0.6f;
            t1.Style = new TickmarkStyle("Tickmark01_4");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.PositionCustom = -0.15f;
            t2.Size = 0.5f;
            t2.Style = new TickmarkStyle("Tickmark10_1");
        }
        /// <summary>
        /// Style 7: a size-3 Marker07 marker on a 0.75 scale anchored at (0.75, 0.5), with all
        /// tickmark levels at custom offset 0.1.
        /// </summary>
        static void ChangePaletteVG7(LinearGauge vg, LinearScale ls, bool first)
        {
            Marker m = new Marker();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            vg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            vg.Border.Style = new LinearBorderStyle("LinearBorder04");
            m.Size = 3;
            m.Style = new MarkerStyle("Marker07");
            ls.Indicators.AddRange(new Indicator[] { m });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.75f, 0.5f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.75f;
            ls.Thickness = 0.07f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 2;
            t.Position = Position.Custom;
            t.PositionCustom = 0.1f;
            t.Size = 2;
            t.Style = new TickmarkStyle("Tickmark04_2");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.1f;
            t1.Style = new TickmarkStyle("Tickmark12_3");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.2f;
            t2.Style = new TickmarkStyle("Tickmark10_1");
        }
        /// <summary>
        /// Style 8: a filler with no style assigned, so it keeps the library default, on a wide 0.5
        /// scale anchored at (0.35, 0.5).
        /// </summary>
        static void ChangePaletteVG8(LinearGauge vg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            vg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            vg.Border.Style = new LinearBorderStyle("LinearBorder17");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.35f, 0.5f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Thickness = 0.5f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -2.3f;
            t.Size = 1;
            t.Style = new TickmarkStyle("Tickmark03_1");
            t1.Label.Position = Position.Custom;
            t1.Label.PositionCustom = 1.2f;
            t1.Position = Position.Custom;
            t1.Size = 0.8f;
            t1.Style = new TickmarkStyle("Tickmark03_1");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.Size = 0.5f;
        }
        /// <summary>
        /// Style 9: border hidden and all tickmarks hidden as a group. The scale takes full size 1
        /// and is centered at (0.5, 0.5), so only the filler bar shows.
        /// </summary>
        static void ChangePaletteVG9(LinearGauge vg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            vg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            vg.Border.Style = new LinearBorderStyle("LinearBorder17");
            vg.Border.Visible = false;
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.5f);
            ls.Size = 1;
            ls.Thickness = 0.5f;
            ls.Tickmarks.Visible = false;
        }
        // horizontal gauge
        static void ChangePaletteHG(BaseGauge gauge, int p, bool first)
        {
            // Horizontal counterpart of ChangePaletteVG, with the same guard, value save, glare
            // and border reset, scale swap and restore. The style routines differ mainly in anchor
            // points placed along the vertical middle of the control.
            if(p < 0 || p >= 10)
                return;
            LinearGauge hg = (LinearGauge)gauge;
            object curVal = null;
            double oldMin = Double.NaN, oldMax = Double.NaN;
            LinearScale scale;
            try
            {
                // 1. Store curren state
                if(hg.ShouldSerializeMainValue())
                    curVal = hg.MainValue;
                scale = hg.MainScale;
                if(scale.ShouldSerializeMin())
                    oldMin = scale.Min;
                if(scale.ShouldSerializeMax())
                    oldMax = scale.Max;
            }
            catch
            {
            }
            LinearScale ls = null;
            hg.Border.Glare = false;
            hg.Border.Visible = true;
            ls = new LinearScale();
            switch(p)
            {
                case 0:
                    ChangePaletteHG0(hg, ls, first);
                    break;
                case 1:
                    ChangePaletteHG1(hg, ls, first);
                    break;
                case 2:
                    ChangePaletteHG2(hg, ls, first);
                    break;
                case 3:
                    ChangePaletteHG3(hg, ls, first);
                    break;
                case 4:
                    ChangePaletteHG4(hg, ls, first);
                    break;
                case 5:
                    ChangePaletteHG5(hg, ls, first);
                    break;
                case 6:
                    ChangePaletteHG6(hg, ls, first);
                    break;
                case 7:
                    ChangePaletteHG7(hg, ls, first);
                    break;
                case 8:
                    ChangePaletteHG8(hg, ls, first);
                    break;
                case 9:
                    ChangePaletteHG9(hg, ls, first);
                    break;
            }
            if(ls != null)
            {
                LinearScaleCollection scales = hg.Scales;
                if(scales.Count == 0)
                    scales.AddRange(new LinearScale[] { ls });
                else
                {
                    scales.Insert(0, ls);
                    ls.Main = true;
                    scales.RemoveAt(1);
                }
            }
            if(curVal != null)
                hg.MainValue = curVal;
            // Restore scale values
            if(!Double.IsNaN(oldMax))
                ls.Max = oldMax;
            if(!Double.IsNaN(oldMin))
                ls.Min = oldMin;
        }
        /// <summary>
        /// Style 0: Filler03 bar anchored low at (0.5, 0.78) with major tickmarks Ahead; like
        /// vertical style 0, it turns border glare back on.
        /// </summary>
        static void ChangePaletteHG0(LinearGauge hg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder18");
            hg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            f.Style = new FillerStyle("Filler03");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.78f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.8f;
            ls.Thickness = 0.12f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 4;
            t.Position = Position.Ahead;
            t.Size = 1;
            t.Style = new TickmarkStyle("Tickmark02_4");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.Size = 1;
            t1.Style = new TickmarkStyle("Tickmark01_1");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.Size = 0.2f;
            hg.Border.Glare = true;
        }
        /// <summary>
        /// Style 1: bold font, Filler05, a 0.25-thick scale at (0.5, 0.7), and Tickmark03_2 for the
        /// medium level.
        /// </summary>
        static void ChangePaletteHG1(LinearGauge hg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder01");
            hg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Bold);
            f.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.7f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 2;
            t.Position = Position.Custom;
            t.PositionCustom = 0.035f;
            t.Style = new TickmarkStyle("Tickmark02_2");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark03_2");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.Size = 0.5f;
        }
        /// <summary>
        /// Style 2: bold Id15 font, a thin 0.08 scale anchored high at (0.5, 0.3), and large 2.5
        /// major tickmarks with labels at -4.
        /// </summary>
        static void ChangePaletteHG2(LinearGauge hg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder12");
            hg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Bold);
            f.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.3f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.08f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -4;
            t.Position = Position.Custom;
            t.PositionCustom = -0.03f;
            t.Size = 2.5f;
            t.Style = new TickmarkStyle("Tickmark03_4");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
        }
        /// <summary>
        /// Style 3: a filler with the library's default style on a wide 0.5 scale at (0.5, 0.45);
        /// the scale size is not set here.
        /// </summary>
        static void ChangePaletteHG3(LinearGauge hg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder17");
            hg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.45f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Thickness = 0.5f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -1.7f;
            t.Position = Position.Custom;
            t.Size = 1;
            t.Style = new TickmarkStyle("Tickmark03_1");
            t1.Label.Position = Position.Custom;
            t1.Label.PositionCustom = 1.2f;
            t1.Position = Position.Custom;
            t1.Size = 0.8f;
            t1.Style = new TickmarkStyle("Tickmark03_1");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.Size = 0.5f;
        }
        /// <summary>
        /// Style 4: bold font, bar border hidden, Filler01 anchored at (0.5, 0.84), and hidden
        /// medium tickmarks.
        /// </summary>
        static void ChangePaletteHG4(LinearGauge hg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder08");
            hg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Bold);
            ls.Bar.Border.Visible = false;
            f.Style = new FillerStyle("Filler01");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.84f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.22f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 5;
            t.Position = Position.Custom;
            t.PositionCustom = 0.125f;
            t.Size = 0.5f;
            t.Style = new TickmarkStyle("Tickmark06_4");
            t1.Label.Position = Position.Custom;
            t1.Label.PositionCustom = -5;
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.125f;
            t1.Size = 0.2f;
            t1.Style = new TickmarkStyle("Tickmark10_1");
            t1.Visible = false;
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.125f;
            t2.Size = 0.3f;
            t2.Style = new TickmarkStyle("Tickmark02_3");
        }
        /// <summary>
        /// Style 5: bold font, Filler05 at (0.45, 0.3) with thickness 0.25; the scale size is left
        /// at its default.
        /// </summary>
        static void ChangePaletteHG5(LinearGauge hg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder12");
            hg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Bold);
            f.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.45f, 0.3f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Thickness = 0.25f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -2.5f;
            t.Position = Position.Custom;
            t.PositionCustom = -0.02f;
            t.Style = new TickmarkStyle("Tickmark04_1");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
        }
        /// <summary>
        /// Style 6: Repeater05 indicator with FillerVolume 0.7 and major tickmark style "None";
        /// medium and minor tickmarks are hidden.
        /// </summary>
        static void ChangePaletteHG6(LinearGauge hg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder02");
            hg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Regular);
            ls.Bar.Border.Thickness = 0.01f;
            ls.FillerVolume = 0.7f;
            f.Style = new FillerStyle("Repeater05");
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.7f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 2;
            t.Position = Position.Custom;
            t.Style = new TickmarkStyle("None");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark01_2");
            t1.Visible = false;
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.Visible = false;
        }
        /// <summary>
        /// Style 7: bold font with a size-7 Marker05 marker and all tickmark levels at custom
        /// offset -0.15.
        /// </summary>
        static void ChangePaletteHG7(LinearGauge hg, LinearScale ls, bool first)
        {
            Marker m = new Marker();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder06");
            hg.Font = GetGaugeFont(GaugeFontSize.Id16, FontStyle.Bold);
            m.Size = 7;
            m.Style = new MarkerStyle("Marker05");
            ls.Indicators.AddRange(new Indicator[] { m });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.46f, 0.25f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 0.7f;
            ls.Thickness = 0.07f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = -5;
            t.Position = Position.Custom;
            t.PositionCustom = -0.15f;
            t.Style = new TickmarkStyle("Tickmark01_3");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.PositionCustom = -0.15f;
            t1.Style = new TickmarkStyle("Tickmark01_3");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.PositionCustom = -0.15f;
            t2.Size = 0.6f;
            t2.Style = new TickmarkStyle("Tickmark10_1");
        }
        /// <summary>
        /// Style 8: a size-3 Marker07 marker at (0.5, 0.7), with all tickmark levels at custom
        /// offset 0.1.
        /// </summary>
        static void ChangePaletteHG8(LinearGauge hg, LinearScale ls, bool first)
        {
            Marker m = new Marker();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder04");
            hg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            m.Size = 3;
            m.Style = new MarkerStyle("Marker07");
            ls.Indicators.AddRange(new Indicator[] { m });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.7f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Thickness = 0.07f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 3;
            t.Position = Position.Custom;
            t.PositionCustom = 0.1f;
            t.Size = 2;
            t.Style = new TickmarkStyle("Tickmark04_2");
            t1.Label.Position = Position.Custom;
            t1.Position = Position.Custom;
            t1.PositionCustom = 0.1f;
            t1.Style = new TickmarkStyle("Tickmark12_3");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.PositionCustom = 0.1f;
            t2.Size = 0.2f;
            t2.Style = new TickmarkStyle("Tickmark10_1");
        }
        /// <summary>
        /// Style 9: border hidden, major labels hidden and then all tickmarks hidden, so the
        /// full-size filler bar at the center is all that shows.
        /// </summary>
        static void ChangePaletteHG9(LinearGauge hg, LinearScale ls, bool first)
        {
            Filler f = new Filler();
            Tickmark t = ls.Tickmarks.Major;
            Tickmark t1 = ls.Tickmarks.Medium;
            Tickmark t2 = ls.Tickmarks.Minor;
            hg.Border.Style = new LinearBorderStyle("LinearBorder17");
            hg.Border.Visible = false;
            hg.Font = GetGaugeFont(GaugeFontSize.Id15, FontStyle.Regular);
            ls.Indicators.AddRange(new Indicator[] { f });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.5f);
            ls.Layout.Target = LayoutTarget.Scale;
            ls.Size = 1;
            ls.Thickness = 0.5f;
            t.Label.Position = Position.Custom;
            t.Label.PositionCustom = 1.1f;
            t.Label.Visible = false;
            t.Position = Position.Custom;
            t.Size = 1.3f;
            t.Style = new TickmarkStyle("Tickmark03_1");
            t1.Label.Position = Position.Custom;
            t1.Label.PositionCustom = -5;
            t1.Position = Position.Custom;
            t1.Style = new TickmarkStyle("Tickmark03_1");
            t2.Label.Position = Position.Custom;
            t2.Position = Position.Custom;
            t2.Size = 0.5f;
            ls.Tickmarks.Visible = false;
        }
        /// <summary>
        /// Every style font uses the UI font from Settings.FontUI; only the size identifier and
        /// FontStyle vary between styles.
        /// </summary>
        static GaugeFont GetGaugeFont(GaugeFontSize size, FontStyle style)
        {
            return new GaugeFont(Settings.FontUI, size, style);
        }
        // Digital Gauges
        static void ChangePaletteDP(BaseGauge gauge, int p, bool first)
        {
            // Digital styles change only the character appearance and border, so there is no scale
            // to rebuild. The current value is read in a try block that ignores failures, and it
            // is reassigned after styling so the displayed text survives. The guard accepts 0 to
            // 9, and the switch has cases for 0 to 8.
            if(p < 0 || p >= 10)
                return;
            DigitalPanel dp = (DigitalPanel)gauge;

            object curVal = null;
            try
            {
                curVal = dp.Value;
            }
            catch
            {
            }
            // Glare on is the baseline for every digital style; only style 1 switches it off
            // afterwards.
            dp.Border.Glare = true;
            switch(p)
            {
                case 0:
                    ChangePaletteDP0(dp, first);
                    break;
                case 1:
                    ChangePaletteDP1(dp, first);
                    break;
                case 2:
                    ChangePaletteDP2(dp, first);
                    break;
                case 3:
                    ChangePaletteDP3(dp, first);
                    break;
                case 4:
                    ChangePaletteDP4(dp, first);
                    break;
                case 5:
                    ChangePaletteDP5(dp, first);
                    break;
                case 6:
                    ChangePaletteDP6(dp, first);
                    break;
                case 7:
                    ChangePaletteDP7(dp, first);
                    break;
                case 8:
                    ChangePaletteDP8(dp, first);
                    break;
            }
            // A null value, or one that could not be read, is not reassigned.
            if(curVal != null)
                dp.Value = curVal;
        }
        /// <summary>
        /// Style 0: FourteenSegments02 characters at size 0.9 with off-digit transparency 40 and
        /// the LinearBorder18 border.
        /// </summary>
        static void ChangePaletteDP0(DigitalPanel dp, bool first)
        {
            dp.Appearance.OffDigitTransparency = 40;
            dp.Appearance.Size = 0.9f;
            dp.Appearance.Style = new DigitalCharacterStyle("FourteenSegments02");
            dp.Border.Style = new LinearBorderStyle("LinearBorder18");
        }
        /// <summary>
        /// Style 1: same characters as style 0 on LinearBorder01, and the one digital style without
        /// glare.
        /// </summary>
        static void ChangePaletteDP1(DigitalPanel dp, bool first)
        {
            dp.Appearance.OffDigitTransparency = 40;
            dp.Appearance.Size = 0.9f;
            dp.Appearance.Style = new DigitalCharacterStyle("FourteenSegments02");
            dp.Border.Style = new LinearBorderStyle("LinearBorder01");
            dp.Border.Glare = false;
        }
        /// <summary>
        /// Style 2: FourteenSegments05 at size 0.9 with off-digit transparency 15.
        /// </summary>
        static void ChangePaletteDP2(DigitalPanel dp, bool first)
        {
            dp.Appearance.OffDigitTransparency = 15;
            dp.Appearance.Size = 0.9f;
            dp.Appearance.Style = new DigitalCharacterStyle("FourteenSegments05");
            dp.Border.Style = new LinearBorderStyle("LinearBorder12");
        }
        /// <summary>
        /// Style 3: SevenSegments02 at size 0.8 with off-digit transparency 15 on LinearBorder11.
        /// </summary>
        static void ChangePaletteDP3(DigitalPanel dp, bool first)
        {
            dp.Appearance.OffDigitTransparency = 15;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("SevenSegments02");
            dp.Border.Style = new LinearBorderStyle("LinearBorder11");
        }
        /// <summary>
        /// Style 4: Led01 characters at size 0.8 with off-digit transparency 0 on LinearBorder17.
        /// </summary>
        static void ChangePaletteDP4(DigitalPanel dp, bool first)
        {
            dp.Appearance.OffDigitTransparency = 0;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("Led01");
            dp.Border.Style = new LinearBorderStyle("LinearBorder17");
        }
        /// <summary>
        /// Style 5: Led04 characters at size 0.8 with off-digit transparency 1 on LinearBorder03.
        /// </summary>
        static void ChangePaletteDP5(DigitalPanel dp, bool first)
        {
            dp.Appearance.OffDigitTransparency = 1;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("Led04");
            dp.Border.Style = new LinearBorderStyle("LinearBorder03");
        }
        /// <summary>
        /// Style 6: Led07 characters at full size 1 with off-digit transparency 0 on
        /// LinearBorder02.
        /// </summary>
        static void ChangePaletteDP6(DigitalPanel dp, bool first)
        {
            dp.Appearance.OffDigitTransparency = 0;
            dp.Appearance.Size = 1;
            dp.Appearance.Style = new DigitalCharacterStyle("Led07");
            dp.Border.Style = new LinearBorderStyle("LinearBorder02");
        }
        /// <summary>
        /// Style 7: Led02 characters at size 0.8 with off-digit transparency 30 on LinearBorder06.
        /// </summary>
        static void ChangePaletteDP7(DigitalPanel dp, bool first)
        {
            dp.Appearance.OffDigitTransparency = 30;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("Led02");
            dp.Border.Style = new LinearBorderStyle("LinearBorder06");
        }
        /// <summary>
        /// Style 8: FourteenSegments08 at size 0.8 with off-digit transparency 20 on
        /// LinearBorder04.
        /// </summary>
        static void ChangePaletteDP8(DigitalPanel dp, bool first)
        {
            dp.Appearance.OffDigitTransparency = 20;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("FourteenSegments08");
            dp.Border.Style = new LinearBorderStyle("LinearBorder04");
        }
        /// <summary>
        /// Lets the template reader turn a code string into gauge objects for four declared types.
        /// Indicator codes give a needle, marker or filler, or else a filler styled by a matching
        /// FillerStyle property. InnerBaseGauge and BaseImage codes choose the subclass to create.
        /// For plain objects, "value" and "MainValue" elements become a double when parseable and
        /// the string otherwise. Anything unmatched returns NotHandled and leaves obj as it was.
        /// </summary>
        AdornmentResult IChartInfo.DeserializeMembers(ref string sCode, Type type, string elem, ref object obj)
        {
            // The code is lowercased once for the switches below; a null sCode throws
            // NullReferenceException here.
            string lower = sCode.ToLower();
            if(type == typeof(Indicator))
                switch(lower)
                {
                    case "needle":
                        obj = new Needle();
                        return AdornmentResult.Handled;
                    case "marker":
                        obj = new Marker();
                        return AdornmentResult.Handled;
                    case "filler":
                        obj = new Filler();
                        return AdornmentResult.Handled;
                    default:
                        // Any other indicator code is compared without case against the public
                        // static properties of FillerStyle; for example, a code equal to one of
                        // those property names becomes a Filler carrying that style. The first
                        // match ends the search.
                        Type t = typeof(FillerStyle);
                        PropertyInfo[] pis = t.GetProperties(BindingFlags.Static | BindingFlags.Public);
                        foreach(PropertyInfo pi in pis)
                            if(String.Compare(pi.Name, sCode, true) == 0)
                            {
                                obj = new Filler((FillerStyle)pi.GetGetMethod().Invoke(null, null));
                                return AdornmentResult.Handled;
                            }
                        return AdornmentResult.NotHandled;
                }
            else if(type == typeof(InnerBaseGauge))
                switch(lower)
                {
                    case "radial":
                        obj = new InnerRadialGauge();
                        return AdornmentResult.Handled;
                    case "vertical":
                        obj = new InnerVerticalGauge();
                        return AdornmentResult.Handled;
                    case "horizontal":
                        obj = new InnerHorizontalGauge();
                        return AdornmentResult.Handled;
                    case "digital":
                        obj = new InnerDigitalPanel();
                        return AdornmentResult.Handled;
                    default:
                        return AdornmentResult.NotHandled;
                }
            else if(type == typeof(BaseImage))
                switch(lower)
                {
                    case "bitmap":
                        obj = new BitmapImage();
                        return AdornmentResult.Handled;
                    case "vector":
                        obj = new VectorImage();
                        return AdornmentResult.Handled;
                    default:
                        return AdornmentResult.NotHandled;
                }
            else if(type == typeof(object))
                if(String.Compare(elem, "value", true) == 0 || String.Compare(elem, "MainValue", true) == 0)
                {
                    // Double.TryParse uses the current culture here, so "42.5" becomes the double
                    // 42.5 under a culture with a dot separator and stays the string "42.5" under
                    // one that expects a comma.
                    double dblVal;
                    if(Double.TryParse(sCode, out dblVal))
                        obj = dblVal;
                    else
                        obj = sCode;
                    return AdornmentResult.Handled;
                }
            return AdornmentResult.NotHandled;
        }
        /// <summary>
        /// Chart item for a gauge that records its kind, so LoadMulti can rebuild the right control
        /// and the margin and size queries can answer without a presenter call.
        /// </summary>
        internal class GaugeItem: ChartItem
        {
            GaugeType m_type;
            /// <summary>
            /// New items start selected.
            /// </summary>
            public GaugeItem(GaugePresenter shape, string name, object tag, GaugeType type)
                : base(name, tag, shape)
            {
                m_type = type;
                m_selected = true;
            }

            /// <summary>
            /// Written by AssignGauge when a gauge is swapped in, and read by LoadMulti to choose
            /// the kind to create.
            /// </summary>
            public GaugeType GaugeKind
            {
                get { return m_type; }
                set { m_type = value; }
            }
            public override string GetViewName
            {
                get
                {
                    return m_type.ToString();
                }
            }

            /// <summary>
            /// Uses the same helper as the presenter, so an item and its presenter report the same
            /// margin for a kind.
            /// </summary>
            public override int MarginHeight
            {
                get { return GetMarginHeight(m_type); }
            }
            public override Size GetPredefinedSize2(PredefinedSize p)
            {
                return PredefinedSizeFor(p, m_type);
            }
        }
        /// <summary>
        /// Gives ambient colors and a font for the gauge's palette. The palette index is captured
        /// once in the constructor, so a later palette change needs a new adapter from GetService.
        /// The four color tables and PaletteColors are indexed in parallel with g_paletteName.
        /// </summary>
        internal class AmbientDisplayAdapter: IAmbientDisplay
        {
            BaseGauge m_gauge;
            /// <summary>
            /// Position of the gauge's palette name in g_paletteName, or -1 when the name is not
            /// listed; every color query then returns black.
            /// </summary>
            int m_paletteIndex;

            /// <summary>
            /// The index is taken at construction time from the gauge's palette name.
            /// </summary>
            internal AmbientDisplayAdapter(BaseGauge gauge)
            {
                m_gauge = gauge;
                m_paletteIndex = FindPaletteIndex(gauge);
            }

            /// <summary>
            /// Read from the gauge on each access, so a font change shows up without a new adapter.
            /// </summary>
            Font IAmbientDisplay.AmbientFont
            {
                get
                {
                    return m_gauge.Font;
                }
            }

            /// <summary>
            /// Colors returned for ElementColor.AmbientText, one per palette index.
            /// </summary>
            static Color[] lightColors = new Color[] {
Color.FromArgb(195, 200, 204),
Color.FromArgb(189, 189, 189),
Color.FromArgb(204, 204, 204),
Color.FromArgb(102, 102, 102),
Color.FromArgb(0, 0, 0),
Color.FromArgb(114, 128, 144),
Color.FromArgb(106, 117, 63),
Color.FromArgb(210, 180, 140),
Color.FromArgb(116, 145, 188),
Color.FromArgb(210, 180, 140),
Color.FromArgb(255, 200, 0),
Color.FromArgb(222, 186, 132),
Color.FromArgb(160, 160, 160),
Color.FromArgb(64, 64, 64),
Color.FromArgb(209, 221, 241),
Color.FromArgb(222, 186, 132),
Color.FromArgb(198, 198, 198),
Color.FromArgb(198, 198, 198),
Color.FromArgb(215, 239, 239),
Color.FromArgb(255, 255, 255),
Color.FromArgb(172, 168, 153),
Color.FromArgb(168, 168, 168),
Color.FromArgb(197, 187, 175),
Color.FromArgb(195, 200, 204),
Color.FromArgb(195, 200, 204),
};

            /// <summary>
            /// Colors returned for ElementColor.ToolTipText, one per palette index.
            /// </summary>
            static Color[] darkColors = new Color[] {
Color.FromArgb(215, 225, 243),
Color.FromArgb(87, 87, 87),
Color.FromArgb(255, 255, 255),
Color.FromArgb(204, 204, 153),
Color.FromArgb(86, 101, 163),
Color.FromArgb(231, 241, 251),
Color.FromArgb(255, 255, 255),
Color.FromArgb(255, 255, 255),
Color.FromArgb(239, 254, 246),
Color.FromArgb(255, 255, 255),
Color.FromArgb(255, 231, 143),
Color.FromArgb(255, 255, 255),
Color.FromArgb(227, 227, 227),
Color.FromArgb(160, 160, 160),
Color.FromArgb(168, 187, 255),
Color.FromArgb(255, 255, 255),
Color.FromArgb(255, 255, 255),
Color.FromArgb(247, 247, 247),
Color.FromArgb(255, 255, 255),
Color.FromArgb(255, 255, 255),
Color.FromArgb(255, 255, 255),
Color.FromArgb(213, 228, 247),
Color.FromArgb(255, 255, 255),
Color.FromArgb(215, 225, 243),
Color.FromArgb(215, 225, 243),
};

            /// <summary>
            /// Colors returned for ElementColor.ToolTipBorder, one per palette index.
            /// </summary>
            static Color[] negativeColors = new Color[] {
Color.FromArgb(0, 0, 0),
Color.FromArgb(189, 189, 189),
Color.FromArgb(0, 0, 0),
Color.FromArgb(0, 0, 0),
Color.FromArgb(0, 0, 0),
Color.FromArgb(65, 70, 92),
Color.FromArgb(19, 144, 159),
Color.FromArgb(0, 0, 0),
Color.FromArgb(65, 70, 92),
Color.FromArgb(0, 0, 0),
Color.FromArgb(51, 51, 51),
Color.FromArgb(165, 81, 41),
Color.FromArgb(0, 0, 0),
Color.FromArgb(64, 64, 64),
Color.FromArgb(0, 0, 0),
Color.FromArgb(51, 0, 153),
Color.FromArgb(0, 51, 153),
Color.FromArgb(74, 60, 140),
Color.FromArgb(0, 0, 102),
Color.FromArgb(0, 0, 0),
Color.FromArgb(0, 0, 0),
Color.FromArgb(102, 102, 102),
Color.FromArgb(0, 0, 0),
Color.FromArgb(0, 0, 0),
Color.FromArgb(0, 0, 0),
};

            /// <summary>
            /// Colors returned for ElementColor.ToolTipBackground, one per palette index.
            /// </summary>
            static Color[] backColors = new Color[] {
Color.FromArgb(109, 125, 138),
Color.FromArgb(0, 0, 0),
Color.FromArgb(93, 123, 157),
Color.FromArgb(200, 154, 58),
Color.FromArgb(30, 30, 133),
Color.FromArgb(114, 128, 144),
Color.FromArgb(94, 50, 46),
Color.FromArgb(195, 192, 181),
Color.FromArgb(114, 128, 144),
Color.FromArgb(210, 180, 140),
Color.FromArgb(153, 0, 0),
Color.FromArgb(222, 247, 231),
Color.FromArgb(160, 160, 160),
Color.FromArgb(105, 105, 105),
Color.FromArgb(80, 124, 209),
Color.FromArgb(236, 233, 216),
Color.FromArgb(115, 138, 156),
Color.FromArgb(198, 198, 198),
Color.FromArgb(215, 239, 239),
Color.FromArgb(255, 255, 255),
Color.FromArgb(238, 238, 238),
Color.FromArgb(199, 199, 199),
Color.FromArgb(28, 94, 85),
Color.FromArgb(109, 125, 138),
Color.FromArgb(109, 125, 138),
};

            /// <summary>
            /// Picks the table for the element and indexes it with the captured palette position;
            /// ElementColor.Background uses PaletteColors. An unknown palette or an element without
            /// a case gives black. For example, palette index 0 and AmbientText return the first
            /// entry of lightColors.
            /// </summary>
            Color IAmbientDisplay.GetElementColor(ElementColor index)
            {
                if(m_paletteIndex < 0)
                    return Color.Black;
                switch(index)
                {
                    case ElementColor.AmbientText:
                        return lightColors[m_paletteIndex];
                    case ElementColor.ToolTipText:
                        return darkColors[m_paletteIndex];
                    case ElementColor.ToolTipBorder:
                        return negativeColors[m_paletteIndex];
                    case ElementColor.ToolTipBackground:
                        return backColors[m_paletteIndex];
                    case ElementColor.Background:
                        return PaletteColors[m_paletteIndex];
                }
                return Color.Black;
            }

            /// <summary>
            /// Font units are returned unchanged, so 12 stays 12.
            /// </summary>
            int IAmbientDisplay.LogicalToPhysical(int fontUnits)
            {
                return fontUnits;
            }

            void IAmbientDisplay.RecalcLayout()
            {
            }

            void IAmbientDisplay.Repaint()
            {
            }

            void IAmbientDisplay.ShowContextMenu(Point point, IUIObject uiObject, bool forLegend)
            {
            }
        }
    }
}
