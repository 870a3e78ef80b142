/*
 * Wraps one gauge control as a chart gadget: it feeds incoming values into the gauge, paints it
 * through an in-memory PNG export, and saves it as the gauge's native export inside a binary
 * section. Presets swap in a new main scale, then restore any explicitly set value and range.
 * Palette names and several colour tables share one index, so a palette's position picks its back
 * and ambient colours. Nested types store per-item gauge types, build the style and type menus and
 * supply ambient colours. Members that touch the control need CreateControl, ChangeType,
 * AssignGauge or LoadMulti to have run first, because the constructors build none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Drawing.Imaging;

using DravoTec.WinForms.Gauge;
using DravoTec.WinForms.Gauge.Primitives;
using DravoTec.WinForms.Gauge.HitDetection;
using DravoTec.WinForms.Gauge.Internal;
using DravoTec.WinForms.Internal;
using SysaVo.DravoTec.Base;

using ValnoVo.Configuration;
using ValnoVo.Data;
using ValnoVo.Properties;

namespace ValnoVo
{
    #region GaugeInfo

    /// <summary>
    /// Besides the gadget behaviour inherited from BaseInfo, the class implements IPathResolver:
    /// its Load method turns short names such as "needle" or "radial" into new gauge objects and
    /// turns text into numbers for value properties. The control is held twice, as m_gaugeControl
    /// for gauge-specific calls and m_control for the base class, and ChangeType and AssignGauge
    /// always set both together.
    /// </summary>
    internal class GaugeInfo : BaseInfo, IPathResolver
    {
        /// <summary>
        /// Standard Windows mouse message numbers. The MouseMove and MouseDown handlers hand them,
        /// with the event location and m_control, to SendParentMouseMsg.
        /// </summary>
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;

        /// <summary>
        /// Background colour for each palette, at the same index as its name in ms_paletteNames;
        /// both hold 25 entries. ApplyBackColor and AmbientDisplay read it by the index that
        /// FindPaletteIndex returns. The array is built on first access and the same instance is
        /// returned afterwards, so writing to an element would change the colour for every caller.
        /// </summary>
        internal static Color[] PaletteColors
        {
            get
            {
                if (ms_paletteColors == null)
                {
                    ms_paletteColors = new Color[] {
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0x1f, 0x1f, 0x1f),
                        Color.FromArgb(0xe2, 0xde, 0xd6),
                        Color.FromArgb(0xeb, 0xeb, 0xca),
                        Color.FromArgb(0x75, 0x88, 0xdd),
                        Color.FromArgb(0xc6, 0xd0, 0xda),
                        Color.FromArgb(0xff, 0xfb, 0xe7),
                        Color.FromArgb(0xf7, 0xf7, 0xde),
                        Color.FromArgb(0xeb, 0xfd, 0xde),
                        Color.FromArgb(0xfa, 0xfa, 0xd2),
                        Color.FromArgb(0xff, 0xfb, 0xd6),
                        Color.FromArgb(0xff, 0xf7, 0xe7),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xf0, 0xf0, 0xf0),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xff, 0xf7, 0xe7),
                        Color.FromArgb(0xd7, 0xdf, 0xef),
                        Color.FromArgb(0xe7, 0xe7, 0xff),
                        Color.FromArgb(0xee, 0xee, 0xee),
                        Color.FromArgb(0xee, 0xee, 0xee),
                        Color.FromArgb(0xee, 0xee, 0xee),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xe3, 0xea, 0xeb),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xff, 0xff, 0xff),
                    };
                }
                return ms_paletteColors;
            }
        }

        /// <summary>
        /// Sets up the base with the host and data source and calls LicenseState.SetLicenseKey on
        /// every construction, Clone included. No control is created here and the gauge type keeps
        /// the enum's default value, so CreateControl, LoadMulti or AssignGauge has to run before
        /// any member that touches the control.
        /// </summary>
        public GaugeInfo(
            GlobalInfo globalInfo,
            IDataSource dataSource)
            : base(globalInfo, dataSource)
        {
            LicenseState.SetLicenseKey();
        }

        /// <summary>
        /// Parses the type name case-insensitively through ParseGaugeType; an unknown name throws
        /// from Enum.Parse and stops construction. Only the type is stored, so the control still
        /// has to be created afterwards.
        /// </summary>
        public GaugeInfo(
            GlobalInfo globalInfo,
            IDataSource dataSource,
            string type)
            : this(globalInfo, dataSource)
        {
            m_gaugeType = ParseGaugeType(type);
        }

        /// <summary>
        /// Null until a control is created, and null again after Close clears it.
        /// </summary>
        public BaseGauge Gauge
        {
            get
            {
                return m_gaugeControl;
            }
        }

        /// <summary>
        /// When the source is not an ISqlDataProvider, or is one that is not open, the raw data
        /// goes through AddData into the gauge. Any ISqlDataProvider, open or not, then gets Apply
        /// with this gadget and the control. A closed SQL provider therefore receives both the
        /// direct value and the Apply call, while an open one receives only Apply.
        /// </summary>
        public override void ReadData(
            object realData,
            IReadContext tag,
            ExportFormat filter)
        {
            ISqlDataProvider dbSource = m_dataSource as ISqlDataProvider;
            if (dbSource == null || !dbSource.IsOpen())
                AddData(realData);
            if (dbSource != null)
                dbSource.Apply(this, m_gaugeControl);
        }

        /// <summary>
        /// Writes one value into the gauge and reports conversion failures instead of throwing.
        /// Passing transform as true stamps m_lastReadData with the local time first, even when the
        /// value is null; AddData passes false and leaves the stamp alone. A null value changes
        /// nothing on the gauge.
        /// </summary>
        internal void SetValue(object value, bool transform)
        {
            if (transform)
                m_lastReadData = DateTime.Now;
            if (value != null)
            {
                try
                {
                    SetGaugeValue(value);
                }
                catch (FormatException)
                {
                    if (m_dataInfo != null)
                        m_dataInfo.GenerateDataError(true, string.Format(Resources.CannotConvertToNumber, value.ToString()));
                }
                catch (InvalidCastException)
                {
                    if (m_dataInfo != null)
                        m_dataInfo.GenerateDataError(true, string.Format(Resources.CannotConvertToNumber, value.ToString()));
                }
            }
        }

        /// <summary>
        /// Delegates to GetValueObject from the base class, so whatever value extraction the base
        /// performs happens before the gauge sees the value.
        /// </summary>
        private object Transform(object value)
        {
            return GetValueObject(value);
        }

        /// <summary>
        /// The untransformed object is kept because the data handlers need it as an IDataProvider,
        /// while the gauge receives the transformed value. The gauge is updated first and the
        /// handlers run after it, so a handler that reads the gauge sees the new value.
        /// </summary>
        public override void AddData(object value)
        {
            object oldValue = value;
            value = Transform(value);
            SetValue(value, false);
            InvokeDataHandlers(oldValue);
        }

        /// <summary>
        /// Runs the point-selected handlers attached to a data element. Only an object that is both
        /// IDataProvider and IPointRenderer qualifies; any other value returns at once. Otherwise
        /// one mapper is filled from the provider's Current and passed, together with this gadget,
        /// to every collected handler in list order.
        /// </summary>
        internal void InvokeDataHandlers(object value)
        {
            IDataProvider dataProvider = value as IDataProvider;
            if (dataProvider == null)
                return;
            IPointRenderer element = dataProvider as IPointRenderer;
            if (element == null)
                return;

            List<PointSelectedHandler> annotations = new List<PointSelectedHandler>();
            // Render is called with a null first argument here only to collect handlers into the
            // list; an element that adds none ends the method before any mapping work is done.
            element.Render(null, annotations);

            if (annotations.Count == 0)
                return;

            // One mapper, filled once from the provider's current record, is shared by every
            // handler in the loop below.
            DataMapper borrower = new DataMapper(null, dataProvider);
            borrower.Fill(dataProvider.Current);

            foreach (PointSelectedHandler annotation in annotations)
                annotation.Invoke(this, borrower);
        }

        internal void SetGaugeValue(object value)
        {
            RadialGauge radialGauge = m_gaugeControl as RadialGauge;
            if (radialGauge != null)
            {
                radialGauge.MainValue = Convert.ToDouble(value);
                return;
            }

            HorizontalGauge horizontalGauge = m_gaugeControl as HorizontalGauge;

            if (horizontalGauge != null)
            {
                horizontalGauge.MainValue = Convert.ToDouble(value);
                return;
            }

            VerticalGauge verticalGauge = m_gaugeControl as VerticalGauge;

            if (verticalGauge != null)
            {
                verticalGauge.MainValue = Convert.ToDouble(value);
                return;
            }

            DigitalPanel digitalPanel = m_gaugeControl as DigitalPanel;

            if (digitalPanel != null)
            {
                digitalPanel.Value = value;
                return;
            }
        }

        /// <summary>
        /// Mirrors SetGaugeValue: a boxed double from the three needle and linear gauge classes,
        /// the panel's raw Value for a digital panel, and null for anything else. GetInfo calls
        /// ToString on the result.
        /// </summary>
        internal object GetGaugeValue()
        {
            RadialGauge radialGauge = m_gaugeControl as RadialGauge;
            if (radialGauge != null)
            {
                return radialGauge.MainValue;
            }

            HorizontalGauge horizontalGauge = m_gaugeControl as HorizontalGauge;

            if (horizontalGauge != null)
            {
                return horizontalGauge.MainValue;
            }

            VerticalGauge verticalGauge = m_gaugeControl as VerticalGauge;

            if (verticalGauge != null)
            {
                return verticalGauge.MainValue;
            }

            DigitalPanel digitalPanel = m_gaugeControl as DigitalPanel;

            if (digitalPanel != null)
            {
                return digitalPanel.Value;
            }
            return null;
        }

        /// <summary>
        /// For a floating metafile every type except Radial loses 10 pixels of height before
        /// painting, so a 180 by 108 area becomes 180 by 98. Rectangle is a struct, so the caller's
        /// bounds stay unchanged. PaintForMask applies the same reduction, which keeps the mask and
        /// the picture the same size.
        /// </summary>
        public override void PaintToGraphics(
            System.Drawing.Graphics graphics,
            Rectangle bounds,
            bool xmetafile,
            bool floatingMetafile)
        {
            if (floatingMetafile && m_gaugeType != GaugeType.Radial)
                bounds.Height -= 10;

            PaintToGraphics(m_gaugeControl, graphics, bounds, xmetafile);
        }

        /// <summary>
        /// Renders by round trip: the live control is resized to the target size if needed,
        /// exported as PNG into memory, decoded and drawn without scaling at the top-left of
        /// bounds. Only the control's size carries the target size into the picture, so the resize
        /// must come before Export. The new size stays in effect on the control afterwards.
        /// </summary>
        private static void PaintToGraphics(
            BaseGauge gaugeControl,
            System.Drawing.Graphics graphics,
            Rectangle bounds,
            bool xmetafile)
        {
            // The size is assigned only when it differs, which avoids resizing the live control on
            // every paint of the same area.
            if (gaugeControl.Size != bounds.Size)
            {
                gaugeControl.Size = bounds.Size;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                gaugeControl.Export(ImageFormat.Png, ms);
                // Export leaves the stream at its end and Image.FromStream reads from the current
                // position, so the stream is rewound first. The image is disposed inside the
                // stream's using block because a GDI+ image decoded from a stream needs that
                // stream open while the image is in use.
                ms.Position = 0;
                using (Image img = Image.FromStream(ms))
                {
                    graphics.DrawImageUnscaled(img, bounds.Location);
                }
            }
        }

        /// <summary>
        /// Resizes the live control to the requested size, which it keeps afterwards, then writes a
        /// BMP file when bitmap is true and a WMF file otherwise to the given path.
        /// </summary>
        public override void ExportImage(bool bitmap, string fileName, Size size)
        {
            m_gaugeControl.Size = size;
            m_gaugeControl.Export(bitmap ? ImageFormat.Bmp : ImageFormat.Wmf, fileName);
        }

        /// <summary>
        /// The enum name of the current type, for example "Radial"; GaugeItem answers the same way
        /// from its own stored type.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return m_gaugeType.ToString();
            }
        }

        /// <summary>
        /// A Transparent back colour also shields the control from later palette changes, because
        /// ApplyBackColor skips controls whose BackColor is Transparent.
        /// </summary>
        public override void ForceTransparency()
        {
            m_control.BackColor = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// Back colour saved by SupportsTransparency so that ResetTransparency can restore it;
        /// Color.Empty means nothing is saved.
        /// </summary>
        private Color m_oldBackColor = Color.Empty;
        /// <summary>
        /// Only for a floating host with a non-empty key does this swap the back colour for the
        /// key, saving the old colour first. A second call with the same key finds the key already
        /// in place and keeps the first saved colour rather than saving the key itself. The answer
        /// is true in every case.
        /// </summary>
        public override bool SupportsTransparency(Color transparencyKey)
        {
            if (m_globalInfo.Floating
                && !transparencyKey.IsEmpty
                && m_control.BackColor != transparencyKey)
            {
                m_oldBackColor = m_control.BackColor;
                m_control.BackColor = transparencyKey;
            }
            return true;
        }

        /// <summary>
        /// Restores the colour saved by SupportsTransparency and clears the saved value. With
        /// nothing saved it recomputes the back colour from the control's palette instead, which
        /// changes nothing for a Transparent control or one on an unlisted palette. Does nothing
        /// while the control is null.
        /// </summary>
        public override void ResetTransparency()
        {
            if (m_control != null)
            {
                if (m_oldBackColor == Color.Empty)
                    ApplyPaletteFromGauge(m_gaugeControl);
                else
                {
                    m_control.BackColor = m_oldBackColor;
                    m_oldBackColor = Color.Empty;
                }
            }
        }

        /// <summary>
        /// Passes the style field by ref under the key "Style" with default 0 to the wrapper, then
        /// lets the base handle its part. Because the field itself is passed, a value read lands in
        /// it directly without going through the Style setter, so loading applies no preset; the
        /// look comes from the gauge data stored separately.
        /// </summary>
        protected override void SerializeCore(
            bool writing,
            IPersistWrapper data,
            bool writeVersion,
            GadgetMultiInfo dataSource,
            ImportFlags persistenceState)
        {
            data.Serialize("Style", ref m_style, 0);

            base.SerializeCore(writing, data, writeVersion, dataSource, persistenceState);
        }

        /// <summary>
        /// Writes the whole gauge in the library's Template format to the caller's stream.
        /// </summary>
        protected override void ExportTemplateCore(Stream stream, ImportFlags persistenceState)
        {
            m_gaugeControl.Export(DravoTec.WinForms.Gauge.FileFormat.Template, stream);
        }

        /// <summary>
        /// Reads the type name stored in a template file. When none is found the method returns
        /// false and leaves the caller's type as it was, which is why type is passed by ref; a name
        /// that does not parse as a GaugeType throws from ParseGaugeType rather than returning
        /// false.
        /// </summary>
        public bool TryParseTemplateType(string path, ref GaugeType type)
        {
            string strType = GetTypeFromTemplate(path, m_dataInfo);
            if (strType == null)
                return false;
            type = ParseGaugeType(strType);
            return true;
        }

        /// <summary>
        /// Stream form of TryParseTemplateType with the same contract, static because it needs no
        /// gadget state.
        /// </summary>
        public static bool TryParseTemplateStream(Stream stream, ref GaugeType type)
        {
            string strType = GetTypeFromTemplate(stream);
            if (strType == null)
                return false;
            type = ParseGaugeType(strType);
            return true;
        }

        /// <summary>
        /// With the Property flag set, a template of a different gauge type first replaces the
        /// control: the local oldType receives the template's type, ChangeType builds a new control
        /// of that type with the current style, and ReplaceControl swaps it in for the old one. The
        /// template is then imported into whichever control is current. Without the flag the
        /// template is imported into the existing control whatever its type.
        /// </summary>
        protected override void ImportTemplateCore(Stream stream, ImportFlags persistenceState)
        {
            if ((persistenceState & ImportFlags.Property) != 0)
            {
                GaugeType oldType = m_gaugeType;
                if (TryParseTemplateStream(stream, ref oldType) && oldType != m_gaugeType)
                {
                    BaseGauge oldGauge = m_gaugeControl;
                    // From this point m_gaugeControl is the newly built control, so the import
                    // below fills it rather than the one just swapped out.
                    ValnoVo.GlobalInfo.ReplaceControl(oldGauge, ChangeType(oldType));
                }
            }
            try
            {
                m_gaugeControl.Import(DravoTec.WinForms.Gauge.FileFormat.Template, stream);
            }
            catch (InvalidOperationException ex)
            {
                // The library's exception with this exact message becomes an exception carrying
                // the localized ErrorImportingGauge text; any other InvalidOperationException is
                // rethrown with its original stack. Exceptions of other types pass through
                // untouched, and in every failing case the palette step below does not run.
                if (ex.Message == "Error when importing the gauge")
                    throw new Exception(Resources.ErrorImportingGauge);
                else
                    throw;
            }
            // An imported template may carry a different palette, so the back colour is derived
            // again from the palette now on the control.
            ApplyPaletteFromGauge(m_gaugeControl);
        }

        private void ApplyPalette(string palette)
        {
            ApplyPaletteName(m_gaugeControl, palette);
        }

        /// <summary>
        /// Sets the palette through the library's explicit conversion from a name and then matches
        /// the back colour to it. A name missing from ms_paletteNames gives index -1, so the back
        /// colour is left as it was.
        /// </summary>
        internal static void ApplyPaletteName(BaseGauge gaugeControl, string palette)
        {
            gaugeControl.Palette = (Palette)palette;
            ApplyPaletteFromGauge(gaugeControl);
        }

        /// <summary>
        /// Here the index is a palette position, not a preset style: 0 selects BlackForest. Callers
        /// must keep it between 0 and the palette list's length minus one, since the array access
        /// throws outside that range.
        /// </summary>
        internal static void ApplyPaletteByIndex(BaseGauge gaugeControl, int style)
        {
            gaugeControl.Palette = (Palette)ms_paletteNames[style];
            ApplyBackColor(gaugeControl, style);
        }

        /// <summary>
        /// Finds the current palette by name and applies its back colour; an unlisted palette gives
        /// -1 and changes nothing.
        /// </summary>
        internal static void ApplyPaletteFromGauge(BaseGauge gaugeControl)
        {
            ApplyBackColor(gaugeControl, FindPaletteIndex(gaugeControl));
        }

        /// <summary>
        /// Changes the back colour only for an index inside PaletteColors and only when the control
        /// is not Transparent. Index 4 sets PaletteColors[4]; index -1 or 25 changes nothing; a
        /// control made Transparent by ForceTransparency or by PrepareForPaintMask keeps its
        /// transparency.
        /// </summary>
        internal static void ApplyBackColor(BaseGauge gaugeControl, int index)
        {
            if (index >= 0 && index < PaletteColors.Length
                && gaugeControl.BackColor != Color.Transparent)
            {
                gaugeControl.BackColor = PaletteColors[index];
            }
        }

        /// <summary>
        /// Case-insensitive search of ms_paletteNames for the palette's name, returning the first
        /// matching position or -1. For example "blackforest" gives 0, and a palette name not in
        /// the list gives -1.
        /// </summary>
        internal static int FindPaletteIndex(BaseGauge gaugeControl)
        {
            string strName = gaugeControl.Palette.Name;
            for (int i = 0; i < ms_paletteNames.Length; i++)
                if (string.Compare(strName, ms_paletteNames[i], true) == 0)
                    return i;
            return -1;
        }

        /// <summary>
        /// With empty set, primaryKey is read as a gauge type name: a throwaway control of that
        /// type is exported in native format and imported into the existing control, loading the
        /// fresh state into the same control object without replacing it. The existing control must
        /// already exist. Otherwise the current control gets the BlackForest palette and style 0
        /// through the Style setter, which applies preset 0.
        /// </summary>
        public override void Init(bool empty, string primaryKey)
        {
            if (empty)
            {
                // Passing 0 applies preset 0 to the throwaway control before its state is copied
                // over.
                BaseGauge gaugeControl = CreateGauge(ParseGaugeType(primaryKey), 0);
                MemoryStream ms = new MemoryStream();
                gaugeControl.Export(DravoTec.WinForms.Gauge.FileFormat.Native, ms);
                // The export leaves the stream at its end; rewinding lets Import read from the
                // start.
                ms.Position = 0;
                m_gaugeControl.Import(DravoTec.WinForms.Gauge.FileFormat.Native, ms);
            }
            else
            {
                ApplyPalette("BlackForest");
                Style = 0;
            }
        }

        /// <summary>
        /// Each call returns a new customizer bound to the control current at that moment; a later
        /// control replacement is not seen by customizers already handed out.
        /// </summary>
        public override IChartAnimator CreateCustomizer(bool designTime)
        {
            return new GaugeCustomizer(m_gaugeControl);
        }

        public override bool IsTransparencyAllowed
        {
            get
            {
                return true;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override bool IsEmbedded
        {
            get
            {
                return m_embedded;
            }
            set
            {
                m_embedded = value;
            }
        }

        /// <summary>
        /// The setter stores any number and applies the matching preset for the current type
        /// without force. There is no range check here: a value past the type's preset count is
        /// stored, while the preset builders' own range checks make it change nothing, as with 20
        /// on a radial gauge. AssignGauge resets such a stored value to 0.
        /// </summary>
        public override int Style
        {
            get
            {
                return m_style;
            }
            set
            {
                m_style = value;
                ApplyPreset(m_gaugeControl, m_gaugeType, value, false);
            }
        }

        /// <summary>
        /// Builds a second gauge to paint a mask from. It receives the current gauge's full state
        /// through a native export and import and a Transparent background. When the border is
        /// visible, digital text is emptied or the main scale hidden; titles are removed and black
        /// copies of bitmap images above the scale are added. The caller owns the returned control
        /// and passes it back to PaintForMask.
        /// </summary>
        public override Marker2 PrepareForPaintMask(
            Rectangle pressedInsideBounds,
            out Control painter)
        {
            // Style -1 skips the preset and applies only the palette, since the full state is
            // imported over the new control right after.
            BaseGauge tempGauge = CreateGauge(m_gaugeType, -1);
            using (MemoryStream ms = new MemoryStream())
            {
                m_gaugeControl.Export(DravoTec.WinForms.Gauge.FileFormat.Native, ms);

                // Rewound so the import reads the export from its first byte; the stream is
                // disposed once the import has read it.
                ms.Position = 0;
                tempGauge.Import(DravoTec.WinForms.Gauge.FileFormat.Native, ms);
                tempGauge.BackColor = Color.Transparent;
                // The cast in each case relies on CreateGauge having built the class that matches
                // m_gaugeType; each change applies only when the imported border is visible.
                switch (m_gaugeType)
                {
                    case GaugeType.Digital:
                        DigitalPanel dp = (DigitalPanel)tempGauge;
                        if (dp.Border.Visible)
                            dp.Value = "";
                        break;
                    case GaugeType.Horizontal:
                        HorizontalGauge hg = (HorizontalGauge)tempGauge;
                        if (hg.Border.Visible)
                            hg.MainScale.Visible = false;
                        break;
                    case GaugeType.Vertical:
                        VerticalGauge vg = (VerticalGauge)tempGauge;
                        if (vg.Border.Visible)
                            vg.MainScale.Visible = false;
                        break;
                    case GaugeType.Radial:
                        RadialGauge rg = (RadialGauge)tempGauge;
                        if (rg.Border.Visible)
                            rg.MainScale.Visible = false;
                        break;
                }
                tempGauge.Titles.Clear();
                // Only BitmapImage entries positioned above the scale are copied; vector images
                // and other positions are left as imported. Each copy repeats angle, layout
                // alignment, anchor, target, size, size mode, vertical position and visibility, so
                // it lands where the original does.
                foreach (BaseImage img in m_gaugeControl.Images)
                {
                    if (img.VerticalPosition == AnnotationVerticalPosition.AboveScale)
                    {
                        BitmapImage bimg = img as BitmapImage;
                        if (bimg != null)
                        {
                            BitmapImage newBitmap = new BitmapImage();
                            newBitmap.Angle = bimg.Angle;
                            // The bitmap is cloned so that AppSettings.Recolor paints the copy
                            // black and not the image on the live gauge.
                            Bitmap b2 = (Bitmap)bimg.Image.Clone();
                            AppSettings.Recolor(b2, Color.Black);
                            newBitmap.Image = b2;
                            newBitmap.Layout.Alignment = bimg.Layout.Alignment;
                            newBitmap.Layout.AnchorPoint = bimg.Layout.AnchorPoint;
                            newBitmap.Layout.Target = bimg.Layout.Target;
                            newBitmap.Size = bimg.Size;
                            newBitmap.SizeMode = bimg.SizeMode;
                            newBitmap.VerticalPosition = bimg.VerticalPosition;
                            newBitmap.Visible = bimg.Visible;
                            tempGauge.Images.Add(newBitmap);
                        }
                    }
                }

                painter = tempGauge;
            }
            return new Marker2 { Index = 40 };
        }

        /// <summary>
        /// Paints the control from PrepareForPaintMask with the same 10-pixel height reduction as
        /// PaintToGraphics, so the mask lines up with the picture. The painter must be a BaseGauge,
        /// or the cast throws InvalidCastException.
        /// </summary>
        public override void PaintForMask(
            Graphics graphics,
            Rectangle bounds,
            Control painter,
            Color backColor,
            bool floatingMetafile)
        {
            if (floatingMetafile && m_gaugeType != GaugeType.Radial)
                bounds.Height -= 10;
            BaseGauge gauge = (BaseGauge)painter;
            PaintToGraphics(gauge, graphics, bounds, true);
        }

        /// <summary>
        /// While LastReadError is set, PostPaint draws an error icon in the bottom-left corner and
        /// a click on it shows the error. Clearing the error removes both handlers; removal works
        /// with new delegate objects because delegates with the same target and method compare
        /// equal. Invalidate forces a repaint either way.
        /// </summary>
        public override void ShowErrorChanged()
        {
            if (LastReadError != null)
            {
                // CalcPredefined runs before the next paint so that GetErrorImage has a current
                // size class to pick the icon from in both handlers.
                m_gaugeControl.PostPaint += new CustomPaintEventHandler(gauge_PostPaint);
                m_gaugeControl.MouseClick += new MouseEventHandler(gauge_ErrorMouseClick);
                CalcPredefined();
            }
            else
            {
                m_gaugeControl.PostPaint -= new CustomPaintEventHandler(gauge_PostPaint);
                m_gaugeControl.MouseClick -= new MouseEventHandler(gauge_ErrorMouseClick);
            }
            m_gaugeControl.Invalidate();
        }

        /// <summary>
        /// Reacts only to a single left click. The hit area spans the icon's width from the left
        /// edge and everything from m_errorY down, the top of the icon as placed by the last
        /// PostPaint. For example, on a control 108 pixels high with an icon 16 pixels high,
        /// m_errorY is 92, and a click at (10, 100) shows the error dialog parented to the
        /// control's parent.
        /// </summary>
        private void gauge_ErrorMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.Clicks != 1)
                return;
            Image errorImage = GetErrorImage();
            if (e.X >= 0 && e.X <= errorImage.Width
                && e.Y >= m_errorY)
            {
                AppSettings.ShowErrorMessage(null, m_gaugeControl.Parent, LastReadError, Resources.ErrorReadingData);
            }
        }

        /// <summary>
        /// Large and Larger use the medium image, Medium uses the small one, and every other size
        /// class, Small, Smaller and Icon included, uses the smallest.
        /// </summary>
        private Image GetErrorImage()
        {
            switch (m_approxPredefined)
            {
                case PredefinedSize.Large:
                case PredefinedSize.Larger:
                    return Resources.ErrorMedium;
                case PredefinedSize.Medium:
                    return Resources.ErrorSmall;
                default:
                    return Resources.ErrorSmallest;
            }
        }

        /// <summary>
        /// Recomputes the size class when the chart holder's client area differs from
        /// m_errorLastSize, then draws the icon. The top edge is kept in m_errorY for the click
        /// test, so a click before the first paint is tested against the field's earlier value.
        /// </summary>
        private void gauge_PostPaint(object source, CustomPaintEventArgs args)
        {
            if (m_errorLastSize != m_globalInfo.ChartHolder.ClientSize)
                CalcPredefined();
            Image errorImage = GetErrorImage();
            // The icon sits flush with the bottom edge of the paint area: a paint area 150 pixels
            // high and an icon 24 pixels high put its top at 126.
            m_errorY = args.Height - errorImage.Height;
            args.Graphics.DrawImageUnscaled(errorImage, 0, m_errorY);
        }

        /// <summary>
        /// Fixed error icon offsets per gauge type; paintMask picks the offsets used while painting
        /// a mask. Types outside the four give Point.Empty.
        /// </summary>
        public override Point ErrorLocation(bool paintMask, int width)
        {
            switch (m_gaugeType)
            {
                case GaugeType.Radial:
                    {
                        return new Point(-3, 74);
                    }
                case GaugeType.Horizontal:
                case GaugeType.Digital:
                    {
                        // The nested conditional reads as paintMask ? (width > 90 ? 64 : 17) : 19.
                        // A mask 180 wide gives (-5, 64), a mask 60 wide gives (-5, 17), and any
                        // non-mask call gives (-5, 19).
                        return new Point(-5, paintMask ? width > 90 ? 64 : 17 : 19);
                    }
                case GaugeType.Vertical:
                    {
                        if (paintMask)
                            return new Point(16, 70);
                        else
                            return new Point(9, 75);
                    }
                default:
                    return Point.Empty;
            }
        }

        /// <summary>
        /// Maps each of the four gauge types to its control class; any other value gives null.
        /// </summary>
        internal static Type GetGaugeClass(GaugeType gaugeType)
        {
            switch (gaugeType)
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
        /// Case-insensitive Enum.Parse, so "radial" and "RADIAL" both give Radial. Enum.Parse also
        /// accepts numeric text such as "2", and throws ArgumentException for an unknown name and
        /// ArgumentNullException for null.
        /// </summary>
        internal static GaugeType ParseGaugeType(string type)
        {
            return (GaugeType)Enum.Parse(typeof(GaugeType), type, true);
        }

        /// <summary>
        /// Returns the same class per type as GetGaugeClass, and null for any other value.
        /// </summary>
        internal static Type GetGaugeClassForStyle(GaugeType gaugeType)
        {
            switch (gaugeType)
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
        /// Creates a control of the requested type, or returns null for any other type without
        /// applying a palette. Every created control gets BlackForest, position 0, so its back
        /// colour becomes PaletteColors[0]. A digital panel first gets appearance size 1, which
        /// digital presets 0 to 8 overwrite. A style of 0 or more applies that preset with force;
        /// -1 skips presets. For example CreateGauge(Radial, 3) yields a radial gauge with
        /// BlackForest and radial preset 3.
        /// </summary>
        internal static BaseGauge CreateGauge(GaugeType type, int style)
        {
            BaseGauge gaugeControl = null;
            switch (type)
            {
                case GaugeType.Radial:
                    {
                        RadialGauge rg = new RadialGauge();
                        gaugeControl = rg;
                    }
                    break;
                case GaugeType.Digital:
                    {
                        DigitalPanel dp = new DigitalPanel();
                        dp.Appearance.Size = 1;
                        gaugeControl = dp;
                    }
                    break;
                case GaugeType.Horizontal:
                    {
                        HorizontalGauge hg = new HorizontalGauge();
                        gaugeControl = hg;
                    }
                    break;
                case GaugeType.Vertical:
                    {
                        VerticalGauge vg = new VerticalGauge();
                        gaugeControl = vg;
                    }
                    break;
                default:
                    return null;
            }
            ApplyPaletteName(gaugeControl, "BlackForest");

            if (style >= 0)
                ApplyPreset(gaugeControl, type, style, true);
            return gaugeControl;
        }

        /// <summary>
        /// Adds or removes the handlers that pass gauge mouse moves and left presses on to the
        /// parent. Removal works with freshly built delegates because delegates for the same
        /// instance method on the same object compare equal.
        /// </summary>
        public override void MakeInteractive(bool add, bool designTime)
        {
            MouseEventHandler moveHandler = new MouseEventHandler(gauge_MouseMove);

            MouseEventHandler downHandler = new MouseEventHandler(gauge_MouseDown);

            if (add)
            {
                m_gaugeControl.MouseMove += moveHandler;
                m_gaugeControl.MouseDown += downHandler;
            }
            else
            {
                m_gaugeControl.MouseMove -= moveHandler;
                m_gaugeControl.MouseDown -= downHandler;
            }
        }

        /// <summary>
        /// Radial and Vertical give 0 and every other type gives 63; both GetNeedleSpacing
        /// properties read this, so a GaugeItem and its gadget agree without needing a control.
        /// </summary>
        private static int GetAngularOffset(GaugeType type)
        {
            if (type == GaugeType.Radial || type == GaugeType.Vertical)
                return 0;
            else
                return 63;
        }

        public override int GetNeedleSpacing
        {
            get
            {
                return GetAngularOffset(m_gaugeType);
            }
        }

        /// <summary>
        /// Only the first press of a left click is forwarded, so the second press of a double
        /// click, with Clicks equal to 2, is not. The location is in the gauge's own coordinates,
        /// as MouseEventArgs gives it.
        /// </summary>
        private void gauge_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.Clicks != 1)
                return;
            BaseInfo.SendParentMouseMsg(m_control, WM_LBUTTONDOWN, e.Location);
        }

        /// <summary>
        /// Every mouse move is forwarded, whatever the button state.
        /// </summary>
        private void gauge_MouseMove(object sender, MouseEventArgs e)
        {
            BaseInfo.SendParentMouseMsg(m_control, WM_MOUSEMOVE, e.Location);
        }

        /// <summary>
        /// Dispatches to the preset builder for the type; each builder checks its own index range,
        /// and an unlisted type does nothing.
        /// </summary>
        internal static void ApplyPreset(BaseGauge gaugeControl, GaugeType type, int style, bool force)
        {
            switch (type)
            {
                case GaugeType.Radial:
                    SetRadialColors(gaugeControl, style, force);
                    break;
                case GaugeType.Vertical:
                    SetVerticalLinearColors(gaugeControl, style, force);
                    break;
                case GaugeType.Horizontal:
                    SetHorizontalLinearColors(gaugeControl, style, force);
                    break;
                case GaugeType.Digital:
                    SetDigitalColors(gaugeControl, style, force);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces the control with a new one of the given type built with the current style, and
        /// points both control fields at it. The old control is only dropped from the fields;
        /// callers such as ImportTemplateCore and LoadMulti swap it out with ReplaceControl. A
        /// style beyond the new type's count leaves the new control with only the BlackForest
        /// palette, because the preset builder's range check returns early.
        /// </summary>
        private BaseGauge ChangeType(GaugeType type)
        {
            m_gaugeType = type;
            m_gaugeControl = CreateGauge(m_gaugeType, m_style);
            m_control = m_gaugeControl;
            return m_gaugeControl;
        }

        /// <summary>
        /// Adopts a control built elsewhere and marks the gadget dirty. The current multi item,
        /// when its index is below the list's count, gets the new type so the item list agrees with
        /// the gadget; the items are cast to GaugeItem. A style past the new count drops to 0:
        /// style 12 taken from a radial gauge onto a digital panel, with 9 presets, becomes 0
        /// before the preset is applied without force.
        /// </summary>
        internal void AssignGauge(BaseGauge gaugeControl, GaugeType type)
        {
            m_gaugeType = type;
            m_gaugeControl = gaugeControl;
            m_control = gaugeControl;
            Dirty = true;
            if (m_globalInfo != null)
            {
                int index = m_globalInfo.CurrentChart;
                List<GadgetMultiInfo> items = m_globalInfo.Items;
                if (items != null && index < items.Count)
                    ((GaugeItem)items[index]).SetGaugeType(type);
            }
            // GetStyleCount now counts presets for the new type, because m_gaugeType was assigned
            // at the top of this method.
            if (m_style >= GetStyleCount())
                m_style = 0;
            ApplyPreset(gaugeControl, type, m_style, false);
        }

        /// <summary>
        /// Context menu from BuildMenu, created by AddCommands and shown by a right click on the
        /// gauge.
        /// </summary>
        private ContextMenuStrip m_gaugeCommands;

        /// <summary>
        /// Each call builds a new menu and attaches one more click handler to the current control.
        /// </summary>
        public override void AddCommands(bool designTime)
        {
            m_gaugeCommands = BuildMenu();
            m_gaugeControl.MouseClick += new MouseEventHandler(gauge_MouseClick);
        }

        /// <summary>
        /// Only the right button opens the menu, at the click position relative to the gauge.
        /// </summary>
        private void gauge_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            m_gaugeCommands.Show(m_gaugeControl, e.Location);
        }

        public override Size GetPredefinedSize(PredefinedSize type)
        {
            return GetPredefinedSizeFor(type, m_gaugeType);
        }

        /// <summary>
        /// Radial sizes are square, vertical sizes tall, and the rest, horizontal and digital
        /// included, wide. Larger, Large, Medium and Smaller swap width and height between vertical
        /// and wide, as 90 by 150 against 150 by 90 for Medium; Small is 72 by 120 against 120 by
        /// 74, and Icon is 60 by 48 for both. A size class not listed leaves Size.Empty.
        /// </summary>
        internal static Size GetPredefinedSizeFor(PredefinedSize type, GaugeType gaugeType)
        {
            Size size = Size.Empty;
            if (gaugeType == GaugeType.Radial)
            {
                switch (type)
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
            }
            else
                if (gaugeType == GaugeType.Vertical)
                {
                    switch (type)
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
                            size = new Size(60, 48);
                            break;
                    }
                }
                else
                {
                    switch (type)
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
                }
            return size;
        }

        /// <summary>
        /// With the Labels flag the customizer for the old size is removed; Dirty is set unless the
        /// Grid flag is also present. The new size comes from the per-type table. Only when a
        /// customizer is due and the new class is Large does a BorderCustomizer wrap the previous
        /// one with that size, activated by the Legend flag. The size is returned to the caller;
        /// this method does not set the control's Size.
        /// </summary>
        public override Size ApplyPredefined(
            PredefinedSize oldPredefined,
            PredefinedSize newPredefined,
            ChartOptions options)
        {
            bool remove = (options & ChartOptions.Labels) != 0;
            bool showTitle = (options & ChartOptions.Legend) != 0;

            if (remove)
            {
                // The removal's result decides whether a new customizer is installed below; false
                // skips it even when the new class is Large.
                remove = RemoveCustomizerForPredefined(oldPredefined, showTitle);
                if ((options & ChartOptions.Grid) == 0)
                    Dirty = true;
            }

            Size newSize = GetPredefinedSizeFor(newPredefined, m_gaugeType);

            if (remove && newPredefined == PredefinedSize.Large)
            {
                m_customizer = new BorderCustomizer(
                    m_globalInfo,
                    this,
                    m_customizer,
                    newSize);
                m_customizer.SetActive(showTitle);
            }

            return newSize;
        }

        /// <summary>
        /// Base handlers come first. Preview in a floating host attaches the drag handlers;
        /// otherwise they are removed unless this is a design-time preview, so a design-time
        /// preview outside a floating host keeps whatever drag handlers it already had.
        /// Double-click drill-down is wired only at design time when drill-down is supported:
        /// attached for a preview, removed otherwise.
        /// </summary>
        public override void AttachEvents(
            bool designTime,
            bool preview)
        {
            base.AttachEvents(designTime, preview);
            if (preview && m_globalInfo.Floating)
            {
                m_control.MouseDown += new
                    MouseEventHandler(control_MouseDown);
                m_control.MouseMove += new
                    MouseEventHandler(control_MouseMove);
                m_control.MouseUp += new
                    MouseEventHandler(control_MouseUp);
            }
            else
                if (!designTime || !preview)
                {
                    m_control.MouseDown -= new
                        MouseEventHandler(control_MouseDown);
                    m_control.MouseMove -= new
                        MouseEventHandler(control_MouseMove);
                    m_control.MouseUp -= new
                        MouseEventHandler(control_MouseUp);
                }
            if (designTime && SupportsDrillDown)
            {
                if (preview)
                    m_gaugeControl.MouseDoubleClick += new MouseEventHandler(m_gaugeControl_MouseDoubleClick);
                else
                    m_gaugeControl.MouseDoubleClick -= new MouseEventHandler(m_gaugeControl_MouseDoubleClick);
            }
        }

        /// <summary>
        /// A hit stack of one entry or none ends the method without drilling. Otherwise a wait
        /// cursor shows and the data source drills from index 0, calling back when finished. A
        /// synchronous exception goes to the same callback, so the error is shown and the cursor
        /// restored either way.
        /// </summary>
        private void m_gaugeControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            HitTestTargetStack targetStack = m_gaugeControl.HitTest(e.Location);
            if (targetStack.Count <= 1)
                return;
            try
            {
                ChangeCursor(Cursors.WaitCursor);
                m_dataSource.DrillDown(0, m_gaugeControl, new ValnoVo.Data.ExceptionHandler(m_dataSource_DrillDownComplete));
            }
            catch (Exception e1)
            {
                m_dataSource_DrillDownComplete(null, e1);
            }
        }

        /// <summary>
        /// Shows any error over the main form with the drill-down message, and resets the cursor
        /// whether or not an error occurred.
        /// </summary>
        private void m_dataSource_DrillDownComplete(object sender, Exception exception)
        {
            if (exception != null)
            {
                AppSettings.ShowErrorMessage(m_globalInfo.Form, null, exception, Resources.ErrorDrillDown);
            }
            ChangeCursor(Cursors.Default);
        }

        /// <summary>
        /// A single left press starts a drag in the host; moves and releases below are forwarded
        /// unconditionally, leaving the host to decide whether a drag is under way.
        /// </summary>
        private void control_MouseDown(object sender, MouseEventArgs args)
        {
            if (args.Button != MouseButtons.Left || args.Clicks != 1)
                return;
            m_globalInfo.StartDrag(args);
        }

        private void control_MouseMove(object sender, MouseEventArgs args)
        {
            m_globalInfo.DoDrag(args);
        }

        private void control_MouseUp(object sender, MouseEventArgs args)
        {
            m_globalInfo.EndDrag(args);
        }

        /// <summary>
        /// Saves or loads the gadget in one binary section created by the gauge control. A missing
        /// control is created first so there is something to read into. Within the section the
        /// wrapper handles SerializeCore, preceded by the secure text when writing; then the
        /// gauge's native export is stored as one byte array under "GaugeData". When reading, that
        /// array is imported into the control after the stored fields are read.
        /// </summary>
        public override void Serialize(
            bool writing,
            Stream stream,
            GadgetMultiInfo dataSource,
            ResizeEdges persistenceState)
        {
            // The returned gadget state is held until PostSerialize, which runs after the section
            // is closed.
            object oldGadget = PreSerialize(writing, false);
            if (m_gaugeControl == null)
                CreateControl();
            IPersistBaseFactory factory = m_gaugeControl;
            IPersistBase stm;
            if (writing)
                stm = factory.CreateBinaryWriter(stream);
            else
            {
                stm = factory.CreateBinaryReader(stream);
                // Readers are set to accept every content kind before the section is opened.
                stm.FileContents = ObjFlags.All;
            }
            // Start opens the section bound to the control under a fixed name; End below closes it
            // after the gauge data has been handled.
            stm.Start(m_gaugeControl, "DravoTec.PS", PersFlags.Verify, null);

            PersistWriter wrapper = new PersistWriter(stm, writing);
            if (writing)
                wrapper.WriteSecureText(m_secureText);
            SerializeCore(writing, wrapper, true, dataSource, ImportFlags.None);
            byte[] gaugeData = null;
            if (writing)
            {
                // ToArray copies the whole buffer regardless of the stream position, so no rewind
                // is needed here.
                MemoryStream memoryStream = new MemoryStream();
                m_gaugeControl.Export(DravoTec.WinForms.Gauge.FileFormat.Native, memoryStream);
                gaugeData = memoryStream.ToArray();
            }
            // The same call writes the array when writing and returns the stored array when
            // reading, which is why its result is assigned back.
            gaugeData = (byte[])stm.Serialize("GaugeData", gaugeData, null, ObjFlags.ValueNotPtr | ObjFlags.Always);

            if (!writing)
            {
                MemoryStream memoryStream = new MemoryStream(gaugeData);
                // A stream built over the byte array starts at position 0, so Import reads it
                // directly.
                m_gaugeControl.Import(DravoTec.WinForms.Gauge.FileFormat.Native, memoryStream);
            }
            stm.End();
            PostSerialize(writing, oldGadget, false);
        }

        /// <summary>
        /// Builds a fresh control for the current type and style through ChangeType, replacing any
        /// control already held.
        /// </summary>
        public override void CreateControl()
        {
            ChangeType(m_gaugeType);
        }

        /// <summary>
        /// The clone has no data source and copies only the ambient host, the gauge type and the
        /// back colour. Its style field keeps its default of 0, so CreateControl builds it with
        /// preset 0; other gauge settings are not copied.
        /// </summary>
        public override BaseInfo Clone()
        {
            GaugeInfo clone = new GaugeInfo(m_globalInfo, null);
            clone.AmbientHost = AmbientHost;
            clone.m_gaugeType = m_gaugeType;
            clone.CreateControl();
            clone.m_control.BackColor = m_control.BackColor;
            return clone;
        }

        /// <summary>
        /// Base cleanup runs while the control is still referenced; afterwards Gauge returns null.
        /// </summary>
        public override void Close(bool final)
        {
            base.Close(final);
            m_gaugeControl = null;
        }

        /// <summary>
        /// Loads one multi item. With an existing control, ChangeType always builds a new one, even
        /// for the same type, so after the base has loaded into the new control ReplaceControl
        /// swaps the old one out.
        /// </summary>
        public override void LoadMulti(GadgetMultiInfo item, int itemIndex, DrawFlags data)
        {
            GaugeItem gaugeItem = (GaugeItem)item;
            BaseGauge ret = m_gaugeControl;
            BaseGauge newGaugeControl = m_gaugeControl;
            if (m_control == null)
            {
                // A first load takes the type from the item and CreateControl builds with the
                // current style; both locals still hold the earlier reference, so no swap follows.
                m_gaugeType = gaugeItem.GetGaugeType();
                CreateControl();
            }
            else
                newGaugeControl = ChangeType(gaugeItem.GetGaugeType());
            base.LoadMulti(item, itemIndex, data);
            // True only on the ChangeType path, since both locals start equal and only that path
            // replaces one of them.
            if (newGaugeControl != ret)
                ValnoVo.GlobalInfo.ReplaceControl(ret, newGaugeControl);
        }

        /// <summary>
        /// The item remembers the current type so its name, sizes and spacing can be answered
        /// without a control.
        /// </summary>
        public override GadgetMultiInfo BuildMulti(string title)
        {
            return new GaugeItem(this, title, null, m_gaugeType);
        }

        /// <summary>
        /// Only IAmbientDisplay is served, with a new object per request that captures the palette
        /// index at that moment; every other service type gives null.
        /// </summary>
        public override object GetService(Type serviceType)
        {
            if (typeof(IAmbientDisplay) == serviceType)
            {
                return new AmbientDisplay(m_gaugeControl);
            }
            return null;
        }

        /// <summary>
        /// Builds one line of hover text. No tooltip gives the bare value. A tooltip containing
        /// "%v" on a sender that is an IHitTestTarget returns the target's DisplayedToolTip. Any
        /// other tooltip is prefixed: tooltip "Speed" with value "42" gives "Speed: 42", and "%v
        /// km/h" on a sender that is not a hit target gives "%v km/h: 42".
        /// </summary>
        private static string GetExecutionResultWithToolTip(string str, string toolTip, object sender)
        {
            if (string.IsNullOrEmpty(toolTip))
                return str;
            else
            {
                IHitTestTarget target = sender as IHitTestTarget;
                if (target != null && toolTip.Contains("%v"))
                    return target.DisplayedToolTip;
            }

            return string.Format("{0}: {1}", toolTip, str);
        }

        /// <summary>
        /// Unwraps an inner gauge to the control it wraps and continues with the BaseGauge
        /// overload; an inner type outside the four adds nothing.
        /// </summary>
        private void GetInfo(InnerBaseGauge gauge, StringBuilder builder)
        {
            if (gauge is InnerDigitalPanel)
            {
                GetInfo(((InnerDigitalPanel)gauge).DigitalPanel, builder);
            }
            else if (gauge is InnerRadialGauge)
            {
                GetInfo(((InnerRadialGauge)gauge).RadialGauge, builder);
            }
            else if (gauge is InnerVerticalGauge)
            {
                GetInfo(((InnerVerticalGauge)gauge).VerticalGauge, builder);
            }
            else if (gauge is InnerHorizontalGauge)
            {
                GetInfo(((InnerHorizontalGauge)gauge).HorizontalGauge, builder);
            }
        }

        /// <summary>
        /// Separates entries with an HTML line break and puts none before the first: appending "a"
        /// then "b" gives "a&lt;br/&gt;b".
        /// </summary>
        private static void Append(StringBuilder builder, string s)
        {
            if (builder.Length != 0)
            {
                builder.Append("<br/>");
            }
            builder.Append(s);
        }

        /// <summary>
        /// Collects hover text for a gauge and its visible inner gauges. strVal comes from the
        /// top-level control through GetGaugeValue whichever gauge is passed in, and only the
        /// digital branch uses it; the linear and radial branches list every indicator's own value
        /// on every scale.
        /// </summary>
        private void GetInfo(BaseGauge gauge, StringBuilder builder)
        {
            string strVal = GetGaugeValue().ToString();
            // Any LinearGauge, horizontal ones included, maps to Vertical, which shares its branch
            // with Horizontal. A gauge of none of the three classes falls back to the stored type,
            // and that branch's cast must then succeed for it.
            switch (gauge is RadialGauge ? GaugeType.Radial : gauge is LinearGauge ? GaugeType.Vertical : gauge is DigitalPanel ? GaugeType.Digital : m_gaugeType)
            {
                case GaugeType.Digital:
                     {
                         DigitalPanel dp = (DigitalPanel)gauge;
                         Append(builder, GetExecutionResultWithToolTip(strVal, dp.ToolTip, gauge));
                         break;
                     }
                case GaugeType.Vertical:
                case GaugeType.Horizontal:
                     {
                         LinearGauge lg = (LinearGauge)gauge;
                         foreach (LinearScale scale in lg.Scales)
                             foreach (Indicator indicator in scale.Indicators)
                             {
                                 Append(builder, GetExecutionResultWithToolTip(indicator.Value.ToString(), indicator.ToolTip, indicator));
                             }
                         break;
                     }
                case GaugeType.Radial:
                     {
                         RadialGauge gauge1 = (RadialGauge)gauge;
                         foreach (RadialScale scale in gauge1.Scales)
                             foreach (Indicator indicator in scale.Indicators)
                             {
                                 Append(builder, GetExecutionResultWithToolTip(indicator.Value.ToString(), indicator.ToolTip, indicator));
                             }
                         break;
                     }
            }
            // Inner gauges are visited after the gauge's own entries, depth first; hidden ones and
            // everything inside them are skipped.
            foreach (InnerBaseGauge iGauge in gauge.InnerGauges)
            {
                if (iGauge.Visible)
                    GetInfo(iGauge, builder);
            }
        }

        /// <summary>
        /// The hover text covers the whole gauge as built by GetInfo; the bounding rectangle is
        /// shown only when not drawing, and highlighting stays off.
        /// </summary>
        public override HitInfo Detect(Point point, bool draw)
        {
            HitInfo info = new HitInfo();
            info.ShowBoundingRectangle = ! draw;
            info.Highlight = false;
            StringBuilder builder = new StringBuilder();
            GetInfo(m_gaugeControl, builder);
            info.Text = builder.ToString();
            return info;
        }

        /// <summary>
        /// Matches the Large row of the predefined size table for each type, with digital using the
        /// wide shape. Any other type defers to the base.
        /// </summary>
        public override Size DefaultSize
        {
            get
            {
                switch (m_gaugeType)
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
        /// The builder is created once and reused; Init rebinds it to this gadget and the given
        /// manager on every call, which must happen before Attach uses them.
        /// </summary>
        public override IDocumentSource BuildUI(IMenuBuilder uiManager)
        {
            if (m_menuBuilder == null)
                m_menuBuilder = new GaugeMenuBuilder();

            m_menuBuilder.Init(this, uiManager);
            return m_menuBuilder;
        }

        /// <summary>
        /// Number of presets per type, used by the Style menu, the "n of m" label, the previous and
        /// next buttons and AssignGauge's reset. Radial has 13, vertical and horizontal 10 each,
        /// digital 9, and any other type 0.
        /// </summary>
        internal int GetStyleCount()
        {
            switch (m_gaugeType)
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

        #region RadialGauge

        /// <summary>
        /// Applies radial preset 0 to 12 and returns with no change outside that range. The value,
        /// minimum and maximum are captured first; a new scale is configured by the preset,
        /// installed as the main scale, and then given back whatever was captured.
        /// </summary>
        private static void SetRadialColors(BaseGauge gaugeControl, int index, bool force)
        {
            if (index < 0 || index >= 13)
                return;
            RadialGauge radialGauge = (RadialGauge)gaugeControl;
            RadialScale rs = null;
            object value = null;
            double max = double.NaN, min = double.NaN;
            try
            {
                // ShouldSerialize methods report true for properties holding a non-default value,
                // so library defaults are not copied onto the new scale. Any exception while
                // reading leaves the remaining items uncaptured, null or NaN, and they are not
                // restored.
                if (radialGauge.ShouldSerializeMainValue())
                    value = radialGauge.MainValue;
                RadialScale main = radialGauge.MainScale;
                if (main.ShouldSerializeMin())
                    min = main.Min;
                if (main.ShouldSerializeMax())
                    max = main.Max;
            }
            catch
            {
            }
            // The bar and cap start visible on every new scale; presets that do not want them
            // switch them off.
            rs = new RadialScale();
            rs.Bar.Visible = true;
            rs.Cap.Visible = true;
            switch (index)
            {
                case 0:
                    SetRadialColors0(radialGauge, rs, force);
                    break;
                case 1:
                    SetRadialColors1(radialGauge, rs, force);
                    break;
                case 2:
                    SetRadialColors2(radialGauge, rs, force);
                    break;
                case 3:
                    SetRadialColors3(radialGauge, rs, force);
                    break;
                case 4:
                    SetRadialColors4(radialGauge, rs, force);
                    break;
                case 5:
                    SetRadialColors5(radialGauge, rs, force);
                    break;
                case 6:
                    SetRadialColors6(radialGauge, rs, force);
                    break;
                case 7:
                    SetRadialColors7(radialGauge, rs, force);
                    break;
                case 8:
                    SetRadialColors8(radialGauge, rs, force);
                    break;
                case 9:
                    SetRadialColors9(radialGauge, rs, force);
                    break;
                case 10:
                    SetRadialColors10(radialGauge, rs, force);
                    break;
                case 11:
                    SetRadialColors11(radialGauge, rs, force);
                    break;
                case 12:
                    SetRadialColors12(radialGauge, rs, force);
                    break;
            }
            // With no scales the new one is simply added. Otherwise it is inserted at 0, marked
            // main, and the former first scale, now at position 1, is removed while later scales
            // stay. Scales [A, B] become [N, A, B] and then [N, B].
            if (rs != null)
            {
                RadialScaleCollection scales = radialGauge.Scales;
                if (scales.Count == 0)
                    scales.AddRange(new RadialScale[1] { rs });
                else
                {
                    scales.Insert(0, rs);
                    rs.Main = true;
                    scales.RemoveAt(1);
                }
            }
            // The value is restored after the new scale is in place so it lands on the new main
            // scale; the captured range goes onto the new scale directly, maximum before minimum.
            if (value != null)
                radialGauge.MainValue = value;
            if (!double.IsNaN(max))
                rs.Max = max;
            if (!double.IsNaN(min))
                rs.Min = min;
        }

        /// <summary>
        /// Preset 0. Like every radial preset it adds one needle to the new scale and sets the
        /// gauge font and border, with style names taken from the library catalogue. Here the bar
        /// is hidden and all three tick levels stay visible.
        /// </summary>
        private static void SetRadialColors0(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("CircularBorder03");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.15f;
            rs.Cap.Style = new RadialCapStyle("Cap07");
            needle1.Size = 0.9f;
            needle1.Style = new NeedleStyle("ThickNeedle01");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Thickness = 0.22f;
            major.Label.Position = Position.Center;
            major.Position = Position.Custom;
            major.PositionCustom = 0.08f;
            major.Size = 0.5f;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.08f;
            medium.Size = 0.5f;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
        }

        /// <summary>
        /// Preset 1: bar, cap and minor ticks hidden, and the longest needle of the radial presets
        /// at 1.2.
        /// </summary>
        private static void SetRadialColors1(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("RectangularBorder04");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.15f;
            rs.Cap.Style = new RadialCapStyle("Cap07");
            rs.Cap.Visible = false;
            needle1.Size = 1.2f;
            needle1.Style = new NeedleStyle("ThickNeedle01");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Thickness = 0.22f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 5;
            major.Position = Position.Custom;
            major.PositionCustom = 0.08f;
            major.Size = 0.5f;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.08f;
            medium.Size = 0.2f;
            medium.Style = new TickmarkStyle("Tickmark10_1");
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
            minor.Visible = false;
        }

        /// <summary>
        /// Preset 2: large font, bar hidden, cap size 0.3, all three tick levels visible.
        /// </summary>
        private static void SetRadialColors2(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Large, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("CircularBorder17");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.3f;
            rs.Cap.Style = new RadialCapStyle("Cap06");
            needle1.Size = 0.9f;
            needle1.Style = new NeedleStyle("ThickNeedle08");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Thickness = 0.22f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 3;
            major.Position = Position.Custom;
            major.PositionCustom = 0.08f;
            major.Size = 1f;
            major.Style = new TickmarkStyle("Tickmark08_3");
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.08f;
            medium.Size = 0.3f;
            medium.Style = new TickmarkStyle("Tickmark10_1");
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_4");
        }

        /// <summary>
        /// Preset 3: the bar stays visible, the cap and minor ticks are hidden, and the scale
        /// radius is set to 0.62.
        /// </summary>
        private static void SetRadialColors3(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("CircularBorder06");
            rs.Cap.Size = 0.2f;
            rs.Cap.Style = new RadialCapStyle("Cap14");
            rs.Cap.Visible = false;
            needle1.Size = 0.9f;
            needle1.Style = new NeedleStyle("ThickNeedle12");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Radius = 0.62f;
            rs.Thickness = 0.12f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 10;
            major.Position = Position.Custom;
            major.Size = 0.5f;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Position = Position.Custom;
            medium.Size = 0.5f;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Position = Position.Custom;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
            minor.Visible = false;
        }

        /// <summary>
        /// Preset 4: no needle style is set, so the needle keeps the library default; the bar is
        /// hidden and start and sweep angles are set.
        /// </summary>
        private static void SetRadialColors4(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("CircularBorder18");
            rs.Bar.Visible = false;
            rs.Cap.Style = new RadialCapStyle("Cap13");
            needle1.Size = 0.9f;
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Radius = 0.87f;
            rs.StartAngle = 90;
            rs.SweepAngle = -360;
            rs.Thickness = 0.22f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -4;
            major.Position = Position.Custom;
            major.PositionCustom = 0.08f;
            major.Size = 0.7f;
            major.Style = new TickmarkStyle("Tickmark05_4");
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.08f;
            medium.Size = 0.5f;
            medium.Style = new TickmarkStyle("Tickmark05_3");
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark05_2");
        }

        /// <summary>
        /// Preset 5: large font; bar visible, cap and minor ticks hidden.
        /// </summary>
        private static void SetRadialColors5(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Large, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("CircularBorder15");
            rs.Cap.Size = 0.2f;
            rs.Cap.Style = new RadialCapStyle("Cap14");
            rs.Cap.Visible = false;
            needle1.Size = 0.9f;
            needle1.Style = new NeedleStyle("ThickNeedle12");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Radius = 0.8f;
            rs.Thickness = 0.2f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 3;
            major.Position = Position.Custom;
            major.Size = 0.8f;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Position = Position.Custom;
            medium.Size = 0.5f;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Position = Position.Custom;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
            minor.Visible = false;
        }

        /// <summary>
        /// Preset 6: small font, bar hidden, and the same start and sweep angles as preset 4, with
        /// a different needle and tick styles.
        /// </summary>
        private static void SetRadialColors6(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("CircularBorder03");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.05f;
            rs.Cap.Style = new RadialCapStyle("Cap09");
            needle1.Size = 0.9f;
            needle1.Style = new NeedleStyle("Needle16");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Radius = 1f;
            rs.StartAngle = 90;
            rs.SweepAngle = -360;
            rs.Thickness = 0.13f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -8;
            major.Position = Position.Custom;
            major.Size = 0.4f;
            major.Style = new TickmarkStyle("Tickmark10_2");
            medium.Position = Position.Custom;
            medium.Size = 0.5f;
            medium.Style = new TickmarkStyle("Tickmark04_2");
            minor.Position = Position.Custom;
            minor.Size = 0.08f;
            minor.Style = new TickmarkStyle("Tickmark10_1");
        }

        /// <summary>
        /// Preset 7: bar visible, cap hidden, and both medium and minor ticks hidden, so medium
        /// labels are switched on for ticks that do not show.
        /// </summary>
        private static void SetRadialColors7(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("CircularBorder10");
            rs.Cap.Size = 0.05f;
            rs.Cap.Style = new RadialCapStyle("Cap09");
            rs.Cap.Visible = false;
            needle1.Size = 0.9f;
            needle1.Style = new NeedleStyle("ThickNeedle03");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Radius = 1f;
            rs.Thickness = 0.11f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 5;
            major.Position = Position.Custom;
            major.Size = 1f;
            major.Style = new TickmarkStyle("Tickmark01_2");
            medium.Label.Position = Position.Custom;
            medium.Label.PositionCustom = 5;
            medium.Label.Visible = true;
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.1f;
            medium.Size = 0.2f;
            medium.Style = new TickmarkStyle("Tickmark04_2");
            medium.Visible = false;
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.08f;
            minor.Style = new TickmarkStyle("Tickmark10_1");
            minor.Visible = false;
        }

        /// <summary>
        /// Preset 8: default needle style, bar hidden, a pivot offset and its own start and sweep
        /// angles.
        /// </summary>
        private static void SetRadialColors8(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("SemiCircularBorder04");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.15f;
            rs.Cap.Style = new RadialCapStyle("Cap07");
            needle1.Size = 0.9f;
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Radius = 0.84f;
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 210;
            rs.SweepAngle = -240;
            rs.Thickness = 0.22f;
            major.Label.Position = Position.Center;
            major.Position = Position.Custom;
            major.PositionCustom = 0.08f;
            major.Size = 0.5f;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.08f;
            medium.Size = 0.5f;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
        }

        /// <summary>
        /// Preset 9: bar and minor ticks hidden; the medium ticks keep their default size.
        /// </summary>
        private static void SetRadialColors9(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("RectangularBorder02");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.18f;
            rs.Cap.Style = new RadialCapStyle("Cap16");
            needle1.Size = 1f;
            needle1.Style = new NeedleStyle("ThickNeedle02");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Radius = 1f;
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 210;
            rs.SweepAngle = -240;
            rs.Thickness = 0.07f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -10;
            major.Position = Position.Custom;
            major.Size = 0.8f;
            major.Style = new TickmarkStyle("Tickmark01_4");
            medium.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
            minor.Visible = false;
        }

        /// <summary>
        /// Preset 10: bar and cap both left visible, small font, pivot offset, start and sweep
        /// angles set.
        /// </summary>
        private static void SetRadialColors10(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("SemiCircularBorder07");
            rs.Cap.Size = 0.24f;
            rs.Cap.Style = new RadialCapStyle("Cap18");
            needle1.Size = 0.7f;
            needle1.Style = new NeedleStyle("ThickNeedle06");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 180;
            rs.SweepAngle = -180;
            rs.Thickness = 0.13f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -5;
            major.Position = Position.Custom;
            major.Size = 1f;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Position = Position.Custom;
            medium.Size = 0.6f;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Position = Position.Custom;
            minor.Size = 0.5f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
        }

        /// <summary>
        /// Preset 11: bar and cap hidden, needle style Needle05, pivot offset and angles set.
        /// </summary>
        private static void SetRadialColors11(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("CircularBorder19");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.21f;
            rs.Cap.Style = new RadialCapStyle("Cap14");
            rs.Cap.Visible = false;
            needle1.Size = 0.9f;
            needle1.Style = new NeedleStyle("Needle05");
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Radius = 0.84f;
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 250;
            rs.SweepAngle = -320;
            rs.Thickness = 0.22f;
            major.Label.Position = Position.Center;
            major.Position = Position.Custom;
            major.PositionCustom = 0.08f;
            major.Size = 0.5f;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.08f;
            medium.Size = 0.5f;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
        }

        /// <summary>
        /// Preset 12: default needle style, bar and cap hidden; all three tick levels share the
        /// custom position -0.3.
        /// </summary>
        private static void SetRadialColors12(RadialGauge gauge, RadialScale rs, bool force)
        {
            Needle needle1 = new Needle();
            Tickmark major = rs.Tickmarks.Major, medium = rs.Tickmarks.Medium, minor = rs.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            gauge.Border.Style = new RadialBorderStyle("CircularBorder12");
            rs.Bar.Visible = false;
            rs.Cap.Size = 0.21f;
            rs.Cap.Style = new RadialCapStyle("Cap14");
            rs.Cap.Visible = false;
            needle1.Size = 0.9f;
            rs.Indicators.AddRange(new Indicator[1] { needle1 });
            rs.Radius = 1;
            rs.SerializablePivot = new GfxPointF(0, -0.03f);
            rs.StartAngle = 220;
            rs.SweepAngle = -260;
            rs.Thickness = 0.25f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 5;
            major.Position = Position.Custom;
            major.PositionCustom = -0.3f;
            major.Size = 0.4f;
            major.Style = new TickmarkStyle("Tickmark01_3");
            medium.Position = Position.Custom;
            medium.PositionCustom = -0.3f;
            medium.Size = 0.2f;
            medium.Style = new TickmarkStyle("Tickmark01_3");
            minor.Position = Position.Custom;
            minor.PositionCustom = -0.3f;
            minor.Size = 0.1f;
            minor.Style = new TickmarkStyle("Tickmark10_1");
        }
        #endregion

        #region Linear

        #region HorizontalLinear

        /// <summary>
        /// Applies horizontal preset 0 to 9 the same way as the radial builder: capture explicitly
        /// set value and range, build a new main scale, swap it in, restore. Before each preset the
        /// border's glare is turned off and the border made visible, so a preset that wants glare
        /// or no border sets it itself, as presets 0 and 9 do.
        /// </summary>
        private static void SetHorizontalLinearColors(
            BaseGauge gaugeControl,
            int index,
            bool force)
        {
            if (index < 0 || index >= 10)
                return;
            // The cast requires a LinearGauge; a digital panel or radial gauge here throws
            // InvalidCastException.
            LinearGauge lineExp = (LinearGauge)gaugeControl;
            object value = null;
            double max = double.NaN, min = double.NaN;
            try
            {
                if (lineExp.ShouldSerializeMainValue())
                    value = lineExp.MainValue;
                LinearScale main = lineExp.MainScale;
                if (main.ShouldSerializeMin())
                    min = main.Min;
                if (main.ShouldSerializeMax())
                    max = main.Max;
            }
            catch
            {
            }
            LinearScale lsh = null;
            lineExp.Border.Glare = false;
            lineExp.Border.Visible = true;
            lsh = new LinearScale();
            switch (index)
            {
                case 0:
                    SetHorizontalColors0(lineExp, lsh, force);
                    break;
                case 1:
                    SetHorizontalColors1(lineExp, lsh, force);
                    break;
                case 2:
                    SetHorizontalColors2(lineExp, lsh, force);
                    break;
                case 3:
                    SetHorizontalColors3(lineExp, lsh, force);
                    break;
                case 4:
                    SetHorizontalColors4(lineExp, lsh, force);
                    break;
                case 5:
                    SetHorizontalColors5(lineExp, lsh, force);
                    break;
                case 6:
                    SetHorizontalColors6(lineExp, lsh, force);
                    break;
                case 7:
                    SetHorizontalColors7(lineExp, lsh, force);
                    break;
                case 8:
                    SetHorizontalColors8(lineExp, lsh, force);
                    break;
                case 9:
                    SetHorizontalColors9(lineExp, lsh, force);
                    break;
            }
            // Same swap as for radial scales: the former first scale is replaced and any later
            // ones remain.
            if (lsh != null)
            {
                LinearScaleCollection scales = lineExp.Scales;
                if (scales.Count == 0)
                    scales.AddRange(new LinearScale[1] { lsh });
                else
                {
                    scales.Insert(0, lsh);
                    lsh.Main = true;
                    scales.RemoveAt(1);
                }
            }
            if (value != null)
                lineExp.MainValue = value;
            if (!double.IsNaN(max))
                lsh.Max = max;
            if (!double.IsNaN(min))
                lsh.Min = min;
        }

        /// <summary>
        /// Preset 0: Filler03 filler, scale anchored at a fixed point relative to the gauge, and
        /// the border's glare switched back on.
        /// </summary>
        private static void SetHorizontalColors0(LinearGauge gauge, LinearScale ls, bool force)
        {
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new LinearBorderStyle("LinearBorder18");
            Filler filler = new Filler();
            filler.Style = new FillerStyle("Filler03");
            ls.Indicators.AddRange(new Indicator[1] { filler });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.8f, .55f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.65f;
            ls.Thickness = 0.1f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 3;
            major.Position = Position.Outside;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Label.Position = Position.Custom;
            medium.Size = 1f;
            medium.Style = new TickmarkStyle("Tickmark01_1");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.Size = 0.2f;
            minor.Style = new TickmarkStyle("Tickmark01_4");
            gauge.Border.Glare = true;
        }

        /// <summary>
        /// Preset 1: bold font; all three tick levels use the same tick style.
        /// </summary>
        private static void SetHorizontalColors1(LinearGauge gauge, LinearScale ls, bool force)
        {
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Bold);
            gauge.Border.Style = new LinearBorderStyle("LinearBorder01");
            Filler filler = new Filler();
            filler.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[1] { filler });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.79f, .5f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 1.4f;
            major.Position = Position.Custom;
            major.PositionCustom = 0.02f;
            major.Style = new TickmarkStyle("Tickmark02_2");
            medium.Label.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark02_2");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.Size = 0.5f;
            minor.Style = new TickmarkStyle("Tickmark02_2");
        }

        #region Media

        /// <summary>
        /// Preset 2: thin scale at 0.06 with major ticks of size 2.5 at a negative custom position.
        /// </summary>
        private static void SetHorizontalColors2(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder12");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            filler1.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.2f, .48f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.06f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -9;
            major.Position = Position.Custom;
            major.PositionCustom = -0.02f;
            major.Size = 2.5f;
            major.Style = new TickmarkStyle("Tickmark04_1");
            medium.Label.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Label.Position = Position.Custom;
        }

        /// <summary>
        /// Preset 3: the only horizontal preset that sets layout alignment; medium ticks are
        /// hidden.
        /// </summary>
        private static void SetHorizontalColors3(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder07");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Bold);
            filler1.Style = new FillerStyle("Filler01");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.Alignment = System.Drawing.ContentAlignment.MiddleRight;
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.89f, .52f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 1.25f;
            major.Position = Position.Custom;
            major.PositionCustom = 0.13f;
            major.Size = 0.5f;
            major.Style = new TickmarkStyle("Tickmark06_4");
            medium.Label.Position = Position.Custom;
            medium.Label.PositionCustom = -5f;
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.125f;
            medium.Size = 0.3f;
            medium.Style = new TickmarkStyle("Tickmark10_1");
            medium.Visible = false;
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.125f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
        }

        /// <summary>
        /// Preset 4: bold font, Filler05, and a negative custom position for major ticks and their
        /// labels.
        /// </summary>
        private static void SetHorizontalColors4(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Bold);
            gauge.Border.Style = new LinearBorderStyle("LinearBorder12");
            filler1.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.24f, .52f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.75f;
            ls.Thickness = 0.25f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -3.5f;
            major.Position = Position.Custom;
            major.PositionCustom = -0.03f;
            major.Style = new TickmarkStyle("Tickmark03_3");
            medium.Label.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark02_2");
            minor.Label.Position = Position.Custom;
        }

        /// <summary>
        /// Preset 5: the indicator uses the Repeater05 style with FillerVolume 0.7; major ticks use
        /// the "None" style and medium and minor ticks are hidden.
        /// </summary>
        private static void SetHorizontalColors5(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new LinearBorderStyle("LinearBorder02");
            ls.Bar.Border.Thickness = 0.01f;
            ls.FillerVolume = 0.7f;
            filler1.Style = new FillerStyle("Repeater05");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.79f, .5f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 1.4f;
            major.Style = new TickmarkStyle("None");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            medium.Visible = false;
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.Visible = false;
        }

        /// <summary>
        /// Preset 6: a size 7 marker instead of a filler; all tick levels share the custom position
        /// -0.15.
        /// </summary>
        private static void SetHorizontalColors6(LinearGauge gauge, LinearScale ls, bool force)
        {
            Marker marker1 = new Marker();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            gauge.Border.Style = new LinearBorderStyle("LinearBorder06");
            marker1.Size = 7f;
            marker1.Style = new MarkerStyle("Marker05");
            ls.Indicators.AddRange(new Indicator[1] { marker1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.23f, 0.5f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.07f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -9;
            major.Position = Position.Custom;
            major.PositionCustom = -0.15f;
            major.Style = new TickmarkStyle("Tickmark01_3");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.PositionCustom = -0.15f;
            medium.Size = 0.6f;
            medium.Style = new TickmarkStyle("Tickmark01_4");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.PositionCustom = -0.15f;
            minor.Size = 0.5f;
            minor.Style = new TickmarkStyle("Tickmark10_1");
        }

        /// <summary>
        /// Preset 7: a size 3 Marker07 marker and small font; all tick levels share the custom
        /// position 0.1.
        /// </summary>
        private static void SetHorizontalColors7(LinearGauge gauge, LinearScale ls, bool force)
        {
            Marker marker1 = new Marker();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            gauge.Border.Style = new LinearBorderStyle("LinearBorder04");
            marker1.Size = 3f;
            marker1.Style = new MarkerStyle("Marker07");
            ls.Indicators.AddRange(new Indicator[1] { marker1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.75f, .5f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.75f;
            ls.Thickness = 0.07f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 2f;
            major.Position = Position.Custom;
            major.PositionCustom = 0.1f;
            major.Size = 2f;
            major.Style = new TickmarkStyle("Tickmark04_2");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.1f;
            medium.Style = new TickmarkStyle("Tickmark12_3");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.2f;
            minor.Style = new TickmarkStyle("Tickmark10_1");
        }

        /// <summary>
        /// Preset 8: a filler without a style, so it keeps the library default, and the scale size
        /// left at its default.
        /// </summary>
        private static void SetHorizontalColors8(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder17");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.35f, 0.5f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Thickness = 0.5f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -2.3f;
            major.Size = 1f;
            major.Style = new TickmarkStyle("Tickmark03_1");
            medium.Label.Position = Position.Custom;
            medium.Label.PositionCustom = 1.2f;
            medium.Position = Position.Custom;
            medium.Size = 0.8f;
            medium.Style = new TickmarkStyle("Tickmark03_1");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.Size = 0.5f;
        }

        /// <summary>
        /// Preset 9: border and all tickmarks hidden, scale at full size; it is the only horizontal
        /// preset that does not set the layout target.
        /// </summary>
        private static void SetHorizontalColors9(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            gauge.Border.Style = new LinearBorderStyle("LinearBorder17");
            gauge.Border.Visible = false;
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.5f);
            ls.Size = 1f;
            ls.Thickness = 0.5f;
            ls.Tickmarks.Visible = false;
        }

        #endregion Media

        #endregion HorizontalLinear

        #region VerticalLinear

        /// <summary>
        /// Vertical counterpart of the horizontal builder with its own ten presets; the same glare
        /// and border reset runs first, and the same scale swap and restore follow.
        /// </summary>
        private static void SetVerticalLinearColors(
            BaseGauge gaugeControl,
            int index,
            bool force)
        {
            if (index < 0 || index >= 10)
                return;
            LinearGauge lineExp = (LinearGauge)gaugeControl;
            object value = null;
            double max = double.NaN, min = double.NaN;
            try
            {
                if (lineExp.ShouldSerializeMainValue())
                    value = lineExp.MainValue;
                LinearScale main = lineExp.MainScale;
                if (main.ShouldSerializeMin())
                    min = main.Min;
                if (main.ShouldSerializeMax())
                    max = main.Max;
            }
            catch
            {
            }
            LinearScale lsh = null;
            lineExp.Border.Glare = false;
            lineExp.Border.Visible = true;
            lsh = new LinearScale();
            switch (index)
            {
                case 0:
                    SetVerticalLinearColors0(lineExp, lsh, force);
                    break;
                case 1:
                    SetVerticalLinearColors1(lineExp, lsh, force);
                    break;
                case 2:
                    SetVerticalLinearColors2(lineExp, lsh, force);
                    break;
                case 3:
                    SetVerticalLinearColors3(lineExp, lsh, force);
                    break;
                case 4:
                    SetVerticalLinearColors4(lineExp, lsh, force);
                    break;
                case 5:
                    SetVerticalLinearColors5(lineExp, lsh, force);
                    break;
                case 6:
                    SetVerticalLinearColors6(lineExp, lsh, force);
                    break;
                case 7:
                    SetVerticalLinearColors7(lineExp, lsh, force);
                    break;
                case 8:
                    SetVerticalLinearColors8(lineExp, lsh, force);
                    break;
                case 9:
                    SetVerticalLinearColors9(lineExp, lsh, force);
                    break;
            }
            if (lsh != null)
            {
                LinearScaleCollection scales = lineExp.Scales;
                if (scales.Count == 0)
                    scales.AddRange(new LinearScale[1] { lsh });
                else
                {
                    scales.Insert(0, lsh);
                    lsh.Main = true;
                    scales.RemoveAt(1);
                }
            }
            if (value != null)
                lineExp.MainValue = value;
            if (!double.IsNaN(max))
                lsh.Max = max;
            if (!double.IsNaN(min))
                lsh.Min = min;
        }

        /// <summary>
        /// Every preset builds its font here, so gauges follow the UI font from Settings.FontUI
        /// with only the size class and style chosen per preset.
        /// </summary>
        private static GaugeFont SetGaugeFont(GaugeFontSize size, FontStyle style)
        {
            return new GaugeFont(Settings.FontUI, size, style);
        }

        /// <summary>
        /// Preset 0: Filler03 and glare switched back on; the minor tick style is left at the
        /// scale's default.
        /// </summary>
        private static void SetVerticalLinearColors0(
            LinearGauge gauge,
            LinearScale ls,
            bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder18");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            filler1.Style = new FillerStyle("Filler03");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.5f, 0.78f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.8f;
            ls.Thickness = 0.12f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 4f;
            major.Position = Position.Outside;
            major.Size = 1f;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.Size = 1f;
            medium.Style = new TickmarkStyle("Tickmark01_1");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.Size = 0.2f;
            gauge.Border.Glare = true;
        }

        /// <summary>
        /// Preset 1: bold font and Filler05, with major ticks at the small custom position 0.035.
        /// </summary>
        private static void SetVerticalLinearColors1(
            LinearGauge gauge,
            LinearScale ls,
            bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder01");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Bold);
            filler1.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.5f, 0.7f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 2f;
            major.Position = Position.Custom;
            major.PositionCustom = 0.035f;
            major.Style = new TickmarkStyle("Tickmark02_2");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark03_2");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.Size = 0.5f;
        }

        #region Media

        /// <summary>
        /// Preset 2: small bold font and a thin scale with major ticks of size 2.5 at a negative
        /// custom position.
        /// </summary>
        private static void SetVerticalLinearColors2(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder12");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Bold);
            filler1.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.5f, .3f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.08f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -4;
            major.Position = Position.Custom;
            major.PositionCustom = -0.03f;
            major.Size = 2.5f;
            major.Style = new TickmarkStyle("Tickmark03_4");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
        }

        /// <summary>
        /// Preset 3: a filler without a style and the scale size left at default; medium labels sit
        /// at a positive offset and major labels at a negative one.
        /// </summary>
        private static void SetVerticalLinearColors3(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder17");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.5f, .45f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Thickness = 0.5f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -1.7f;
            major.Position = Position.Custom;
            major.Size = 1f;
            major.Style = new TickmarkStyle("Tickmark03_1");
            medium.Label.Position = Position.Custom;
            medium.Label.PositionCustom = 1.2f;
            medium.Position = Position.Custom;
            medium.Size = 0.8f;
            medium.Style = new TickmarkStyle("Tickmark03_1");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.Size = 0.5f;
        }

        /// <summary>
        /// Preset 4: the bar's border is hidden and so are the medium ticks.
        /// </summary>
        private static void SetVerticalLinearColors4(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder08");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Bold);
            ls.Bar.Border.Visible = false;
            filler1.Style = new FillerStyle("Filler01");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.5f, .84f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.22f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 5f;
            major.Position = Position.Custom;
            major.PositionCustom = 0.125f;
            major.Size = 0.5f;
            major.Style = new TickmarkStyle("Tickmark06_4");
            medium.Label.Position = Position.Custom;
            medium.Label.PositionCustom = -5f;
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.125f;
            medium.Size = 0.2f;
            medium.Style = new TickmarkStyle("Tickmark10_1");
            medium.Visible = false;
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.125f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
        }

        /// <summary>
        /// Preset 5: scale size left at default, Filler05, and major ticks at a negative custom
        /// position.
        /// </summary>
        private static void SetVerticalLinearColors5(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder12");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Bold);
            filler1.Style = new FillerStyle("Filler05");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.45f, .3f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Thickness = 0.25f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -2.5f;
            major.Position = Position.Custom;
            major.PositionCustom = -0.02f;
            major.Style = new TickmarkStyle("Tickmark04_1");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
        }

        /// <summary>
        /// Preset 6: Repeater05 indicator with FillerVolume 0.7, major tick style "None", medium
        /// and minor ticks hidden, matching horizontal preset 5.
        /// </summary>
        private static void SetVerticalLinearColors6(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder02");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Regular);
            ls.Bar.Border.Thickness = 0.01f;
            ls.FillerVolume = 0.7f;
            filler1.Style = new FillerStyle("Repeater05");
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.5f, .7f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.25f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 2f;
            major.Position = Position.Custom;
            major.Style = new TickmarkStyle("None");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            medium.Visible = false;
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.Visible = false;
        }

        /// <summary>
        /// Preset 7: a size 7 Marker05 marker and bold font, with all tick levels at custom
        /// position -0.15 as in horizontal preset 6.
        /// </summary>
        private static void SetVerticalLinearColors7(LinearGauge gauge, LinearScale ls, bool force)
        {
            Marker marker1 = new Marker();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder06");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Medium, FontStyle.Bold);
            marker1.Size = 7f;
            marker1.Style = new MarkerStyle("Marker05");
            ls.Indicators.AddRange(new Indicator[1] { marker1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.46f, .25f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 0.7f;
            ls.Thickness = 0.07f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = -5f;
            major.Position = Position.Custom;
            major.PositionCustom = -0.15f;
            major.Style = new TickmarkStyle("Tickmark01_3");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.PositionCustom = -0.15f;
            medium.Style = new TickmarkStyle("Tickmark01_3");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.PositionCustom = -0.15f;
            minor.Size = 0.6f;
            minor.Style = new TickmarkStyle("Tickmark10_1");
        }

        /// <summary>
        /// Preset 8: a Marker07 marker as in horizontal preset 7, with the scale size left at
        /// default.
        /// </summary>
        private static void SetVerticalLinearColors8(LinearGauge gauge, LinearScale ls, bool force)
        {
            Marker marker1 = new Marker();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder04");
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            marker1.Size = 3f;
            marker1.Style = new MarkerStyle("Marker07");
            ls.Indicators.AddRange(new Indicator[1] { marker1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.5f, .7f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Thickness = 0.07f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 3f;
            major.Position = Position.Custom;
            major.PositionCustom = 0.1f;
            major.Size = 2f;
            major.Style = new TickmarkStyle("Tickmark04_2");
            medium.Label.Position = Position.Custom;
            medium.Position = Position.Custom;
            medium.PositionCustom = 0.1f;
            medium.Style = new TickmarkStyle("Tickmark12_3");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.2f;
            minor.Style = new TickmarkStyle("Tickmark10_1");
        }

        /// <summary>
        /// Preset 9: border, major labels and all tickmarks hidden, scale at full size; the tick
        /// settings here take effect only if tickmarks are shown again.
        /// </summary>
        private static void SetVerticalLinearColors9(LinearGauge gauge, LinearScale ls, bool force)
        {
            Filler filler1 = new Filler();
            Tickmark major = ls.Tickmarks.Major, medium = ls.Tickmarks.Medium, minor = ls.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder17");
            gauge.Border.Visible = false;
            gauge.Font = SetGaugeFont(DravoTec.WinForms.Gauge.GaugeFontSize.Small, FontStyle.Regular);
            ls.Indicators.AddRange(new Indicator[1] { filler1 });
            ls.Layout.SerializableAnchorPoint = new GfxPointF(.5f, .5f);
            ls.Layout.Target = LayoutTarget.FixedRelativeToGauge;
            ls.Size = 1f;
            ls.Thickness = 0.5f;
            major.Label.Position = Position.Custom;
            major.Label.PositionCustom = 1.1f;
            major.Label.Visible = false;
            major.Position = Position.Custom;
            major.Size = 1.3f;
            major.Style = new TickmarkStyle("Tickmark03_1");
            medium.Label.Position = Position.Custom;
            medium.Label.PositionCustom = -5f;
            medium.Position = Position.Custom;
            medium.Style = new TickmarkStyle("Tickmark03_1");
            minor.Label.Position = Position.Custom;
            minor.Position = Position.Custom;
            minor.Size = 0.5f;
            ls.Tickmarks.Visible = false;
        }

        #endregion Media

        #endregion VerticalLinear

        #endregion Linear

        #region DigitalPanel

        /// <summary>
        /// Keeps the panel's current value, turns glare on, applies the preset, and writes the
        /// value back when one was read. Values below 0 or from 10 up return without change.
        /// </summary>
        private static void SetDigitalColors(
            BaseGauge gaugeControl,
            int index,
            bool force)
        {
            if (index < 0 || index >= 10)
                return;
            DigitalPanel dp = (DigitalPanel)gaugeControl;
            object value = null;
            try
            {
                // Reading Value is wrapped so that an exception there cannot stop the preset; the
                // value then stays null and is not restored.
                value = dp.Value;
            }
            catch
            {
            }
            dp.Border.Glare = true;
            switch (index)
            {
                case 0:
                    SetDigitalColors0(dp, force);
                    break;
                case 1:
                    SetDigitalColors1(dp, force);
                    break;
                case 2:
                    SetDigitalColors2(dp, force);
                    break;
                case 3:
                    SetDigitalColors3(dp, force);
                    break;
                case 4:
                    SetDigitalColors4(dp, force);
                    break;
                case 5:
                    SetDigitalColors5(dp, force);
                    break;
                case 6:
                    SetDigitalColors6(dp, force);
                    break;
                case 7:
                    SetDigitalColors7(dp, force);
                    break;
                case 8:
                    SetDigitalColors8(dp, force);
                    break;
            }
            if (value != null)
                dp.Value = value;
        }

        /// <summary>
        /// Digital preset 0. Like every digital preset it sets OffDigitTransparency, the appearance
        /// size and character style, and the border style; glare stays on from the dispatcher.
        /// </summary>
        private static void SetDigitalColors0(DigitalPanel dp, bool force)
        {
            dp.Appearance.OffDigitTransparency = 40;
            dp.Appearance.Size = 0.9f;
            dp.Appearance.Style = new DigitalCharacterStyle("FourteenSegments02");
            dp.Border.Style = new LinearBorderStyle("LinearBorder18");
        }

        /// <summary>
        /// Preset 1 is the only digital preset that turns glare back off.
        /// </summary>
        private static void SetDigitalColors1(DigitalPanel dp, bool force)
        {
            dp.Appearance.OffDigitTransparency = 40;
            dp.Appearance.Size = 0.9f;
            dp.Appearance.Style = new DigitalCharacterStyle("FourteenSegments02");
            dp.Border.Style = new LinearBorderStyle("LinearBorder01");
            dp.Border.Glare = false;
        }

        /// <summary>
        /// Preset 2: fourteen-segment characters with off-digit transparency 15.
        /// </summary>
        private static void SetDigitalColors2(DigitalPanel dp, bool force)
        {
            dp.Appearance.OffDigitTransparency = 15;
            dp.Appearance.Size = 0.9f;
            dp.Appearance.Style = new DigitalCharacterStyle("FourteenSegments05");
            dp.Border.Style = new LinearBorderStyle("LinearBorder12");
        }

        /// <summary>
        /// Preset 3: seven-segment characters at size 0.8.
        /// </summary>
        private static void SetDigitalColors3(DigitalPanel dp, bool force)
        {
            dp.Appearance.OffDigitTransparency = 15;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("SevenSegments02");
            dp.Border.Style = new LinearBorderStyle("LinearBorder11");
        }

        /// <summary>
        /// Preset 4: LED characters with off-digit transparency 0.
        /// </summary>
        private static void SetDigitalColors4(DigitalPanel dp, bool force)
        {
            dp.Appearance.OffDigitTransparency = 0;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("Led01");
            dp.Border.Style = new LinearBorderStyle("LinearBorder17");
        }

        /// <summary>
        /// Preset 5: LED characters with off-digit transparency 1.
        /// </summary>
        private static void SetDigitalColors5(DigitalPanel dp, bool force)
        {
            dp.Appearance.OffDigitTransparency = 1;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("Led04");
            dp.Border.Style = new LinearBorderStyle("LinearBorder03");
        }

        /// <summary>
        /// Preset 6: the only digital preset with character size 1.
        /// </summary>
        private static void SetDigitalColors6(DigitalPanel dp, bool force)
        {
            dp.Appearance.OffDigitTransparency = 0;
            dp.Appearance.Size = 1f;
            dp.Appearance.Style = new DigitalCharacterStyle("Led07");
            dp.Border.Style = new LinearBorderStyle("LinearBorder02");
        }

        /// <summary>
        /// Preset 7: LED characters with off-digit transparency 30.
        /// </summary>
        private static void SetDigitalColors7(DigitalPanel dp, bool force)
        {
            dp.Appearance.OffDigitTransparency = 30;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("Led02");
            dp.Border.Style = new LinearBorderStyle("LinearBorder06");
        }

        /// <summary>
        /// Preset 8: fourteen-segment characters with off-digit transparency 20.
        /// </summary>
        private static void SetDigitalColors8(DigitalPanel dp, bool force)
        {
            dp.Appearance.OffDigitTransparency = 20;
            dp.Appearance.Size = 0.8f;
            dp.Appearance.Style = new DigitalCharacterStyle("FourteenSegments08");
            dp.Border.Style = new LinearBorderStyle("LinearBorder04");
        }

        #endregion DigitalPanel

        /// <summary>
        /// Resolves a name while gauge data is loaded. For Indicator, needle, marker and filler
        /// give default objects, and otherwise a public static FillerStyle property matching the
        /// name gives a Filler in that style. Inner gauge and image names map to new objects the
        /// same way. For an object-typed property named value or MainValue, numeric text becomes a
        /// double and other text stays a string. Whenever value is supplied the result is
        /// LoadResult.NotFound; when nothing matches it is LoadResult.Succeeded with value
        /// untouched.
        /// </summary>
        LoadResult IPathResolver.Load(ref string name, Type type, string propertyName, ref object value)
        {
            // Lowercasing lets the switches match "Needle" or "NEEDLE" as well as "needle"; the
            // FillerStyle comparison below uses the original name with ignoreCase instead.
            string lowerName = name.ToLower();
            if (type == typeof(Indicator))
            {
                switch (lowerName)
                {
                    case "needle":
                        value = new Needle();
                        return LoadResult.NotFound;
                    case "marker":
                        value = new Marker();
                        return LoadResult.NotFound;
                    case "filler":
                        value = new Filler();
                        return LoadResult.NotFound;
                }
                // Reflection over FillerStyle's public static properties lets every predefined
                // filler style be named directly; the first property whose name matches is used
                // and its getter invoked without an instance.
                PropertyInfo[] properties = typeof(FillerStyle).GetProperties(BindingFlags.Static | BindingFlags.Public);
                foreach (PropertyInfo property in properties)
                {
                    if (string.Compare(property.Name, name, true) == 0)
                    {
                        value = new Filler((FillerStyle)property.GetGetMethod().Invoke(null, null));
                        return LoadResult.NotFound;
                    }
                }
                return LoadResult.Succeeded;
            }
            if (type == typeof(InnerBaseGauge))
            {
                switch (lowerName)
                {
                    case "radial":
                        value = new InnerRadialGauge();
                        return LoadResult.NotFound;
                    case "vertical":
                        value = new InnerVerticalGauge();
                        return LoadResult.NotFound;
                    case "horizontal":
                        value = new InnerHorizontalGauge();
                        return LoadResult.NotFound;
                    case "digital":
                        value = new InnerDigitalPanel();
                        return LoadResult.NotFound;
                }
                return LoadResult.Succeeded;
            }
            if (type == typeof(BaseImage))
            {
                switch (lowerName)
                {
                    case "bitmap":
                        value = new BitmapImage();
                        return LoadResult.NotFound;
                    case "vector":
                        value = new VectorImage();
                        return LoadResult.NotFound;
                }
                return LoadResult.Succeeded;
            }
            if (type == typeof(object))
            {
                // double.TryParse uses the current culture, so "12.5" becomes 12.5 where the
                // decimal separator is a point; text that does not parse, such as "High", is kept
                // as a string.
                if (string.Compare(propertyName, "value", true) == 0 || string.Compare(propertyName, "MainValue", true) == 0)
                {
                    double number;
                    if (double.TryParse(name, out number))
                        value = number;
                    else
                        value = name;
                    return LoadResult.NotFound;
                }
            }
            return LoadResult.Succeeded;
        }

        /// <summary>
        /// Same object as m_control once a control exists; ChangeType and AssignGauge set both, and
        /// Close clears only this one.
        /// </summary>
        private BaseGauge m_gaugeControl;
        private GaugeType m_gaugeType;
        private bool m_embedded;
        /// <summary>
        /// Preset index for the current type; the Style setter stores it unchecked, AssignGauge
        /// resets it to 0 when it is past the type's count, and SerializeCore persists it under
        /// "Style".
        /// </summary>
        private int m_style;
        /// <summary>
        /// Created on the first BuildUI call and reused afterwards.
        /// </summary>
        private GaugeMenuBuilder m_menuBuilder;
        private static Color[] ms_paletteColors;
        /// <summary>
        /// Palette names by position: the index found here selects PaletteColors and the
        /// AmbientDisplay tables, and ApplyPaletteByIndex converts the name at an index back into a
        /// palette.
        /// </summary>
        private static string[] ms_paletteNames = new string[] {
            "BlackForest", "HighContrast", "Professional", "EarthTones", "ModernBusiness",
            "NatureSky", "Mesa", "BrownSugar", "NatureAdventure", "SandAndSky",
            "Colorful", "BrownSugar", "DarkPastels", "Vivid", "Classic",
            "Autumn", "Oceanica", "Slate", "SnowyPine", "LilacsInMist",
            "RainyDay", "Alternate", "Simple", "Windows", "DravoTec6" };

        #region GaugeItem

        /// <summary>
        /// Multi-item entry that records a gauge type. LoadMulti reads it to rebuild the control
        /// and AssignGauge writes it when the control's type changes, so DisplayName, needle
        /// spacing and predefined sizes can be answered from the item alone.
        /// </summary>
        internal class GaugeItem : GadgetMultiInfo
        {
            public GaugeItem(GaugeInfo gadget, string title, object description, GaugeType type)
                : base(title, description, gadget)
            {
                m_gaugeType = type;
                isEnabled = true;
            }

            public GaugeType GetGaugeType()
            {
                return m_gaugeType;
            }

            public void SetGaugeType(GaugeType type)
            {
                m_gaugeType = type;
            }

            public override string DisplayName
            {
                get
                {
                    return m_gaugeType.ToString();
                }
            }

            public override int GetNeedleSpacing
            {
                get
                {
                    return GaugeInfo.GetAngularOffset(m_gaugeType);
                }
            }

            public override Size GetPredefinedSize(PredefinedSize type)
            {
                return GaugeInfo.GetPredefinedSizeFor(type, m_gaugeType);
            }

            private GaugeType m_gaugeType;
        }
        #endregion


        #region GaugeMenuBuilder

        /// <summary>
        /// Supplies the gauge toolbar and menus: a style label with previous and next buttons, a
        /// Type menu and an Appearance menu. The items are built on the first Attach and reused;
        /// every handler acts on the gadget and manager given to Init, so Init must run before
        /// Attach.
        /// </summary>
        internal class GaugeMenuBuilder : IDocumentSource
        {
            public GaugeMenuBuilder()
            {
            }

            public void Init(GaugeInfo gadget, IMenuBuilder uiManager)
            {
                m_gadget = gadget;
                m_uiManager = uiManager;
            }

            /// <summary>
            /// Fills the Colors submenu: one type list from MenuBuilderHelper goes directly into it
            /// and a second into an Other submenu. The counter is passed by ref to both Add calls,
            /// so numbering continues across them. Clicking an item asks the manager to add it;
            /// opening the submenu lets the manager add entries of its own.
            /// </summary>
            private void Add_MenuItem(ToolStripMenuItem item)
            {
                item.DropDownOpening += new
                    EventHandler(gadgets_DropDownOpening);
                ToolStripItemCollection coll = item.DropDownItems;

                int nIndex = 0;
                EventHandler handler = new EventHandler(type_DropDouwnItemClick);

                Configuration.MenuBuilderHelper.Add(
                    coll,
                    Configuration.MenuBuilderHelper.GaugeTypes,
                    handler,
                    false,
                    ref nIndex);

                ToolStripMenuItem itemOther = new ToolStripMenuItem();
                itemOther.Text = Resources.Other;
                Configuration.MenuBuilderHelper.Add(
                    itemOther.DropDownItems,
                    Configuration.MenuBuilderHelper.GaugeOtherTypes,
                    handler,
                    false,
                    ref nIndex);
                coll.Add(itemOther);
            }

            /// <summary>
            /// m_insertedItem is passed by ref here and in the opening handler, so the manager can
            /// replace the reference between calls.
            /// </summary>
            void type_DropDouwnItemClick(object sender, EventArgs e)
            {
                m_uiManager.AddItem(sender, ref m_insertedItem);
            }

            void gadgets_DropDownOpening(object sender, EventArgs e)
            {
                m_uiManager.AddItems(((ToolStripMenuItem)sender).DropDownItems, ref m_insertedItem);
            }

            /// <summary>
            /// Builds the Type and Appearance menus once. The Type array holds exactly four items,
            /// one per GaugeType value in Enum.GetValues order, so more than four values would
            /// overflow it. The Appearance items keep fixed positions, scale labels at 2, shadow at
            /// 3 and glare at 4, which appearance_DropDownOpening relies on.
            /// </summary>
            private void Add_Items()
            {
                ImageList icons = Settings.ToolIcons;

                m_menuType = new ToolStripMenuItem("&Type");
                m_menuType.DropDownOpening += new
                    EventHandler(type_DropDownOpening);
                int index = 0;
                ToolStripMenuItem[] types = new ToolStripMenuItem[4];
                EventHandler handler = new EventHandler(type_Click);
                ToolStripMenuItem item;
                foreach (GaugeType type in Enum.GetValues(typeof(GaugeType)))
                {
                    // The item text is the enum name and the Tag the enum value that type_Click
                    // reads back.
                    item = new ToolStripMenuItem(type.ToString(), null, handler);
                    item.Tag = type;
                    types[index++] = item;
                }
                m_menuType.DropDownItems.AddRange(types);
                m_menuAppearance = new ToolStripMenuItem("&Appearance");
                m_menuAppearance.DropDownOpening += new
                    EventHandler(appearance_DropDownOpening);
                ToolStripMenuItem menuStyle = new ToolStripMenuItem("Style");
                menuStyle.DropDownOpening += new EventHandler(OnStyleDropDownOpening);
                m_handler = new EventHandler(OnStyleClick);
                // Only "Style 1" exists at first; the remaining entries are added when the submenu
                // opens, once the current type's preset count is known.
                menuStyle.DropDownItems.Add(
                            "Style 1",
                            null,
                            m_handler).Tag = 0;

                ToolStripMenuItem menuColors = new ToolStripMenuItem("Colors", icons.Images[16]);

                Add_MenuItem(menuColors);

                ToolStripMenuItem[] subAppearance = new ToolStripMenuItem[5];
                subAppearance[0] = menuStyle;
                subAppearance[1] = menuColors;
                subAppearance[2] = new ToolStripMenuItem("Scale Labels", null, new
                    EventHandler(ShowSelectionScales));
                subAppearance[3] = new ToolStripMenuItem("Shadow", null, new
                    EventHandler(ShowSelectionChanged));
                subAppearance[4] = new ToolStripMenuItem("Glare", null, new
                    EventHandler(ShowSelectionGlare));
                m_menuAppearance.DropDownItems.AddRange(subAppearance);
            }

            /// <summary>
            /// Refreshes check marks from the gauge: position 2 shows major scale labels and
            /// position 4 glare; the shadow item at position 3 is not checked here.
            /// </summary>
            private void appearance_DropDownOpening(object sender, EventArgs e)
            {
                ToolStripItemCollection coll = m_menuAppearance.DropDownItems;

                bool glare, showScalesLabels;
                GetCurrentAppearance(out glare, out showScalesLabels);

                ((ToolStripMenuItem)coll[2]).Checked = showScalesLabels;
                ((ToolStripMenuItem)coll[4]).Checked = glare;
            }

            /// <summary>
            /// Checks the item whose position equals the current type's integer value. This relies
            /// on GaugeType having the values 0 to 3, since Enum.GetValues lists values in
            /// ascending order and the menu was filled in that order.
            /// </summary>
            private void type_DropDownOpening(object sender, EventArgs e)
            {
                ToolStripItemCollection coll = m_menuType.DropDownItems;
                int currentType = (int)m_gadget.m_gaugeType;
                for (int i = 0; i < 4; i++)
                {
                    ToolStripMenuItem item = (ToolStripMenuItem)coll[i];
                    item.Checked = (i == currentType);
                }
            }

            /// <summary>
            /// Resizes the style list to the current type's preset count, then checks the current
            /// style. On first opening for a radial gauge the list grows from 1 to 13, adding
            /// "Style 2" to "Style 13" tagged 1 to 12. Switching to a digital panel then shrinks 13
            /// to 9 by removing at index 9 four times, because each removal shifts the later items
            /// down.
            /// </summary>
            private void OnStyleDropDownOpening(object sender, EventArgs e)
            {
                ToolStripItemCollection coll =
                    ((ToolStripMenuItem)sender).DropDownItems;
                int numStyles = m_gadget.GetStyleCount();
                int count = coll.Count;
                if (numStyles > count)
                {
                    for (int i = count; i < numStyles; i++)
                    {
                        ToolStripMenuItem newItem = new ToolStripMenuItem("Style " + (i + 1), null, m_handler);
                        newItem.Tag = i;
                        coll.Add(newItem);
                    }
                }
                else
                {
                    for (int i = numStyles; i < count; i++)
                    {
                        coll.RemoveAt(numStyles);
                    }
                }

                for (int i = 0; i < numStyles; i++)
                {
                    ToolStripMenuItem item = (ToolStripMenuItem)coll[i];
                    item.Checked = m_gadget.Style == i;
                }
            }

            /// <summary>
            /// The Tag holds the preset index as a boxed int, set when the item was created.
            /// </summary>
            private void OnStyleClick(object sender, EventArgs e)
            {
                ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
                SetStyle((int)menuItem.Tag);
            }

            /// <summary>
            /// The type change is handed to the manager with the gadget and the GaugeType stored in
            /// the item's Tag.
            /// </summary>
            private void type_Click(object sender, EventArgs e)
            {
                ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
                m_uiManager.ChangeGaugeType(m_gadget, (GaugeType)menuItem.Tag);
            }

            /// <summary>
            /// Creates the toolbar items and menus on the first call only, then on every call
            /// inserts the style controls at the head and the two menus at the tail of the given
            /// strip, and refreshes the label text and type selection through Init. The initial "1
            /// of 13" text is replaced by Init before it is seen.
            /// </summary>
            void IDocumentSource.Attach(ToolStripInserter uiManager)
            {
                if (m_label == null)
                {
                    m_label = new ToolStripLabel("Style:");
                    m_buttonPrev = new ToolStripButton();
                    m_buttonPrev.DisplayStyle = ToolStripItemDisplayStyle.Image;
                    m_buttonPrev.ImageIndex = 46;
                    m_buttonPrev.Size = new Size(23, 22);
                    m_buttonPrev.Text = "Previous Style";
                    m_buttonPrev.Click += new
                        EventHandler(OnPrevNextClick);
                    m_labelStyle = new ToolStripLabel("1 of 13");
                    m_buttonNext = new ToolStripButton();
                    m_buttonNext.DisplayStyle = ToolStripItemDisplayStyle.Image;
                    m_buttonNext.ImageIndex = 45;
                    m_buttonNext.Size = new Size(23, 22);
                    m_buttonNext.Text = "Next Style";
                    m_buttonNext.Click += new
                        EventHandler(OnPrevNextClick);
                    m_buttonAddSection = new ToolStripButton();
                    m_buttonAddSection.DisplayStyle = ToolStripItemDisplayStyle.Image;
                    m_buttonAddSection.ImageIndex = 48;
                    m_buttonAddSection.Text = "Add Section";
                    m_buttonAddSection.Click += new EventHandler(OnAddSection);
                    Add_Items();
                }
                uiManager.InsertAtHead(m_label);
                uiManager.InsertAtHead(m_buttonPrev);
                uiManager.InsertAtHead(m_labelStyle);
                uiManager.InsertAtHead(m_buttonNext);
                uiManager.InsertAtTail(m_menuType);
                uiManager.InsertAtTail(m_menuAppearance);
                Init();
            }

            /// <summary>
            /// Position is the palette index: reading finds it by name, -1 for an unlisted palette;
            /// writing applies the palette and its back colour and rebuilds the manager's UI.
            /// </summary>
            int IDocumentSource.Position
            {
                get
                {
                    return GaugeInfo.FindPaletteIndex(m_gadget.Gauge);
                }
                set
                {
                    // Values at or beyond the palette count are ignored without feedback.
                    if (value >= GaugeInfo.ms_paletteNames.Length)
                        return;
                    GaugeInfo.ApplyPaletteByIndex(m_gadget.Gauge, value);
                    m_uiManager.Rebuild();
                }
            }

            /// <summary>
            /// Non-zero only for horizontal and digital gauges.
            /// </summary>
            int IDocumentSource.Length
            {
                get
                {
                    if (m_gadget.m_gaugeType == GaugeType.Horizontal || m_gadget.m_gaugeType == GaugeType.Digital)
                        return 52;
                    return 0;
                }
            }

            bool IDocumentSource.IsSupported(string info)
            {
                return false;
            }

            /// <summary>
            /// Shows the style as one-based "n of m": style 0 on a radial gauge passes 1 and 13 to
            /// the ItemOf resource format. An owner that is a GaugeTypeSelector gets its selection
            /// set to the type's integer value.
            /// </summary>
            public void Init()
            {
                int count;
                count = m_gadget.Style + 1;
                m_labelStyle.Text = string.Format(Resources.ItemOf, count, m_gadget.GetStyleCount());
                GaugeTypeSelector list = m_uiManager.Owner as GaugeTypeSelector;
                if (list != null)
                {
                    list.SelectedIndex = (int)m_gadget.m_gaugeType;
                }
            }

            void IDocumentSource.Reset()
            {
                Init();
            }

            /// <summary>
            /// The Style setter applies the preset before the label and the manager's UI are
            /// refreshed.
            /// </summary>
            private void SetStyle(int style)
            {
                m_gadget.Style = style;
                m_labelStyle.Text = string.Format(
                    Resources.ItemOf,
                    style + 1,
                    m_gadget.GetStyleCount());
                m_uiManager.Rebuild();
            }

            /// <summary>
            /// Steps through presets with wraparound: on a radial gauge with 13 presets, previous
            /// from 0 gives 12 and next from 12 gives 0. When the step lands on the current style,
            /// as with a single preset, nothing is applied.
            /// </summary>
            private void OnPrevNextClick(object sender, EventArgs e)
            {
                int currStyle = m_gadget.Style;
                int style;
                int numStyles = m_gadget.GetStyleCount();
                if (sender == m_buttonPrev)
                {
                    style = currStyle - 1;
                    if (style < 0)
                        style = numStyles - 1;
                }
                else
                {
                    style = currStyle + 1;
                    if (style >= numStyles)
                        style = 0;
                }
                if (style != currStyle)
                    SetStyle(style);
            }

            private void OnAddSection(object sender, EventArgs e)
            {
                MessageBox.Show("TODO", "ValnoVo Creator");
            }

            /// <summary>
            /// Toggles shadow for linear and radial gauges: None becomes Full, and any other value
            /// becomes None. A digital panel is left unchanged, but the UI is rebuilt in every
            /// case.
            /// </summary>
            private void ShowSelectionChanged(object sender, EventArgs e)
            {
                BaseGauge gaugeControl = m_gadget.m_gaugeControl;
                switch (m_gadget.m_gaugeType)
                {
                    case GaugeType.Vertical:
                    case GaugeType.Horizontal:
                        {
                            LinearGauge lg = (LinearGauge)gaugeControl;
                            lg.Shadow = lg.Shadow == ShadowEffect.None ? ShadowEffect.Full : ShadowEffect.None;
                        }
                        break;
                    case GaugeType.Radial:
                        {
                            RadialGauge rg = (RadialGauge)gaugeControl;
                            rg.Shadow = rg.Shadow == ShadowEffect.None ? ShadowEffect.Full : ShadowEffect.None;
                        }
                        break;
                    default:
                        break;
                }
                m_uiManager.Rebuild();
            }

            /// <summary>
            /// Flips border glare on whichever gauge class the stored type names, then rebuilds the
            /// UI.
            /// </summary>
            private void ShowSelectionGlare(object sender, EventArgs e)
            {
                BaseGauge gaugeControl = m_gadget.m_gaugeControl;
                switch (m_gadget.m_gaugeType)
                {
                    case GaugeType.Digital:
                        {
                            DigitalPanel dp = (DigitalPanel)gaugeControl;
                            dp.Border.Glare = !dp.Border.Glare;
                        }
                        break;
                    case GaugeType.Vertical:
                    case GaugeType.Horizontal:
                        {
                            LinearGauge lg = (LinearGauge)gaugeControl;
                            lg.Border.Glare = !lg.Border.Glare;
                        }
                        break;
                    case GaugeType.Radial:
                        {
                            RadialGauge rg = (RadialGauge)gaugeControl;
                            rg.Border.Glare = !rg.Border.Glare;
                        }
                        break;
                    default:
                        break;
                }
                m_uiManager.Rebuild();
            }

            /// <summary>
            /// Reports glare and whether major labels show on the main scale; a digital panel
            /// always reports no scale labels, and an unknown type reports false for both.
            /// </summary>
            private void GetCurrentAppearance(out bool glare, out bool showScalesLabels)
            {
                BaseGauge gaugeControl = m_gadget.m_gaugeControl;
                glare = false;
                showScalesLabels = false;
                switch (m_gadget.m_gaugeType)
                {
                    case GaugeType.Digital:
                        {
                            DigitalPanel dp = (DigitalPanel)gaugeControl;
                            glare = dp.Border.Glare;
                            showScalesLabels = false;
                            break;
                        }
                    case GaugeType.Vertical:
                    case GaugeType.Horizontal:
                        {
                            LinearGauge lg = (LinearGauge)gaugeControl;
                            glare = lg.Border.Glare;
                            showScalesLabels = lg.MainScale.Tickmarks.Major.Label.Visible;
                            break;
                        }
                    case GaugeType.Radial:
                        {
                            RadialGauge rg = (RadialGauge)gaugeControl;
                            glare = rg.Border.Glare;
                            showScalesLabels = rg.MainScale.Tickmarks.Major.Label.Visible;
                            break;
                        }
                    default:
                        break;
                }
            }

            /// <summary>
            /// Flips major label visibility on the main scale only; other scales keep theirs, and
            /// digital panels are left unchanged.
            /// </summary>
            private void ShowSelectionScales(object sender, EventArgs e)
            {
                BaseGauge gaugeControl = m_gadget.m_gaugeControl;
                switch (m_gadget.m_gaugeType)
                {
                    case GaugeType.Vertical:
                    case GaugeType.Horizontal:
                        {
                            LinearGauge lg = (LinearGauge)gaugeControl;
                            lg.MainScale.Tickmarks.Major.Label.Visible = !lg.MainScale.Tickmarks.Major.Label.Visible;
                        }
                        break;
                    case GaugeType.Radial:
                        {
                            RadialGauge rg = (RadialGauge)gaugeControl;
                            rg.MainScale.Tickmarks.Major.Label.Visible = !rg.MainScale.Tickmarks.Major.Label.Visible;
                        }
                        break;
                    default:
                        break;
                }
                m_uiManager.Rebuild();
            }

            private GaugeInfo m_gadget;
            private IMenuBuilder m_uiManager;
            private ToolStripLabel m_label;
            private ToolStripLabel m_labelStyle;
            private ToolStripButton m_buttonPrev;
            private ToolStripButton m_buttonNext;
            private ToolStripButton m_buttonAddSection;
            private ToolStripMenuItem m_menuType;
            private ToolStripMenuItem m_menuAppearance;
            private ToolStripMenuItem m_insertedItem;
            /// <summary>
            /// One shared OnStyleClick delegate, so style items added later in
            /// OnStyleDropDownOpening use the same handler as the first one.
            /// </summary>
            private EventHandler m_handler;
        }
        #endregion


        #region AmbientDisplay
        /// <summary>
        /// Answers ambient colour and font requests for a gauge from five 25-entry tables indexed
        /// by the palette position captured at construction.
        /// </summary>
        internal class AmbientDisplay : IAmbientDisplay
        {
            /// <summary>
            /// Border colours, one per palette position in ms_paletteNames order.
            /// </summary>
            static Color[] arrColors2 = {
                        Color.FromArgb(195, 200, 204),
                        Color.FromArgb(0xbd, 0xbd, 0xbd),
                        Color.FromArgb(0xcc, 0xcc, 0xcc),
                        Color.FromArgb(0x66, 0x66, 0x66),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(114, 128, 144),
                        Color.FromArgb(0x6a, 0x75, 0x3f),
                        Color.FromArgb(210, 180, 140),
                        Color.FromArgb(0x74, 0x91, 0xbc),
                        Color.FromArgb(210, 180, 140),
                        Color.FromArgb(255, 200, 0),
                        Color.FromArgb(0xde, 0xba, 0x84),
                        Color.FromArgb(0xa0, 0xa0, 0xa0),
                        Color.FromArgb(0x40, 0x40, 0x40),
                        Color.FromArgb(0xd1, 0xdd, 0xf1),
                        Color.FromArgb(0xde, 0xba, 0x84),
                        Color.FromArgb(0xc6, 0xc6, 0xc6),
                        Color.FromArgb(0xc6, 0xc6, 0xc6),
                        Color.FromArgb(0xd7, 0xef, 0xef),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xac, 0xa8, 0x99),
                        Color.FromArgb(0xa8, 0xa8, 0xa8),
                        Color.FromArgb(0xc5, 0xbb, 0xaf),
                        Color.FromArgb(195, 200, 204),
                        Color.FromArgb(195, 200, 204),
                    };

            /// <summary>
            /// Background text colours, one per palette position in ms_paletteNames order.
            /// </summary>
            static Color[] arrColors3 = {
                        Color.FromArgb(0xd7, 0xe1, 0xf3),
                        Color.FromArgb(0x57, 0x57, 0x57),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xcc, 0xcc, 0x99),
                        Color.FromArgb(0x56, 0x65, 0xa3),
                        Color.FromArgb(0xe7, 0xf1, 0xfb),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xef, 0xfe, 0xf6),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xff, 0xe7, 0x8f),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xe3, 0xe3, 0xe3),
                        Color.FromArgb(0xa0, 0xa0, 0xa0),
                        Color.FromArgb(0xa8, 0xbb, 0xff),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xf7, 0xf7, 0xf7),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xd5, 0xe4, 0xf7),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xd7, 0xe1, 0xf3),
                        Color.FromArgb(0xd7, 0xe1, 0xf3),
                    };

            /// <summary>
            /// Front text colours, one per palette position in ms_paletteNames order.
            /// </summary>
            static Color[] arrColors4 = {
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0xbd, 0xbd, 0xbd),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0x41, 0x46, 0x5c),
                        Color.FromArgb(0x13, 0x90, 0x9f),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0x41, 0x46, 0x5c),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0x33, 0x33, 0x33),
                        Color.FromArgb(0xa5, 0x51, 0x29),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0x40, 0x40, 0x40),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0x33, 0, 0x99),
                        Color.FromArgb(0, 0x33, 0x99),
                        Color.FromArgb(0x4a, 60, 140),
                        Color.FromArgb(0, 0, 102),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0x66, 0x66, 0x66),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0, 0, 0),
                    };

            /// <summary>
            /// Faded colours, one per palette position in ms_paletteNames order.
            /// </summary>
            static Color[] arrColors5 = {
                        Color.FromArgb(0x6d, 0x7d, 0x8a),
                        Color.FromArgb(0, 0, 0),
                        Color.FromArgb(0x5d, 0x7b, 0x9d),
                        Color.FromArgb(200, 154, 58),
                        Color.FromArgb(30, 30, 0x85),
                        Color.FromArgb(114, 128, 144),
                        Color.FromArgb(0x5e, 50, 0x2e),
                        Color.FromArgb(0xc3, 0xc0, 0xb5),
                        Color.FromArgb(114, 128, 144),
                        Color.FromArgb(210, 180, 140),
                        Color.FromArgb(0x99, 0, 0),
                        Color.FromArgb(0xde, 0xf7, 0xe7),
                        Color.FromArgb(0xa0, 0xa0, 0xa0),
                        Color.FromArgb(0x69, 0x69, 0x69),
                        Color.FromArgb(80, 0x7c, 0xd1),
                        Color.FromArgb(0xec, 0xe9, 0xd8),
                        Color.FromArgb(0x73, 0x8a, 0x9c),
                        Color.FromArgb(0xc6, 0xc6, 0xc6),
                        Color.FromArgb(0xd7, 0xef, 0xef),
                        Color.FromArgb(0xff, 0xff, 0xff),
                        Color.FromArgb(0xee, 0xee, 0xee),
                        Color.FromArgb(0xc7, 0xc7, 0xc7),
                        Color.FromArgb(0x1c, 0x5e, 0x55),
                        Color.FromArgb(0x6d, 0x7d, 0x8a),
                        Color.FromArgb(0x6d, 0x7d, 0x8a),
                    };

            internal AmbientDisplay(BaseGauge control)
            {
                m_Gauge = control;
                // The index is captured once at construction, so a later palette change needs a
                // new AmbientDisplay. GetService builds one per request. A palette not in the list
                // gives -1, which falls back to the first entry of the tables.
                m_paletteIndex = GaugeInfo.FindPaletteIndex(control);
                if (m_paletteIndex < 0)
                    m_paletteIndex = 0;
            }

            /// <summary>
            /// Reads the control's font on each request, so font changes made after construction
            /// are reflected; the cast requires the gauge to be a Control.
            /// </summary>
            Font IAmbientDisplay.AmbientFont
            {
                get
                {
                    Control ctrl = (Control)m_Gauge;
                    return ctrl.Font;
                }
            }

            /// <summary>
            /// Border, Background, FrontText, Faded and BackgroundText each read their table at the
            /// captured index, with Background coming from GaugeInfo.PaletteColors; any other
            /// element gets black. A control on the Slate palette, position 17, gets
            /// PaletteColors[17] as its background.
            /// </summary>
            Color IAmbientDisplay.GetElementColor(
                DravoTec.WinForms.Internal.ElementColor colorType)
            {
                switch (colorType)
                {
                    case ElementColor.Border:
                        return arrColors2[m_paletteIndex];
                    case ElementColor.Background:
                        return GaugeInfo.PaletteColors[m_paletteIndex];
                    case ElementColor.FrontText:
                        return arrColors4[m_paletteIndex];
                    case ElementColor.Faded:
                        return arrColors5[m_paletteIndex];
                    case ElementColor.BackgroundText:
                        return arrColors3[m_paletteIndex];
                    default:
                        return Color.Black;
                }
            }

            /// <summary>
            /// Identity mapping: logical and physical units are treated as the same.
            /// </summary>
            int IAmbientDisplay.LogicalToPhysical(int val)
            {
                return val;
            }

            void IAmbientDisplay.RecalcLayout()
            {
            }
            void IAmbientDisplay.Repaint()
            {
            }

            void IAmbientDisplay.ShowContextMenu(
                Point pt,
                IUIObject uiElement,
                bool mayCallUndoStack)
            {
            }

            private BaseGauge m_Gauge;
            private int m_paletteIndex;
        }
        #endregion
    }

    #endregion
}
