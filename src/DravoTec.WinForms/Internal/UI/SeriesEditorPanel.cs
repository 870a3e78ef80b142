/*
 * Implements the Series tab of a chart editor. Bind picks the target attributes: one series from a
 * hit point or a SeriesAttributes object, otherwise AllSeries with index -1. The controls are
 * built the first time the page becomes visible, and LoadValues then copies the attributes into
 * the controls and into working fields. Gallery, fill mode, colors and border effect are kept in
 * fields updated by selection handlers, while other settings are read straight from the controls
 * when Apply writes everything back and repaints. Owner-drawn combo boxes preview patterns,
 * markers and pens from those fields, and the gallery's properties decide which groups are shown
 * and whether weight and style go to the line or the border.
 */
namespace DravoTec.WinForms.Internal.UI
{
    using DravoTec.WinForms;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Resources;
    using System.Windows.Forms;

    /// <summary>
    /// Apply reads the controls directly, so it depends on CreateControls having run when the page
    /// was first shown.
    /// </summary>
    internal sealed class SeriesEditorPanel : EditorTabPage
    {
        private GroupBox groupBorder;
        private GroupBox groupMarker;
        private CheckBox checkPointLabels;
        private Label lbMarkerShape;
        private GroupBox groupFill;
        private Label lbFillColor;
        private CheckBox checkUseBorderForLines;
        private Label lbSeries;
        private ComboBox cbBorderStyle;
        private Label lbBorderWeight;
        private ComboBox cbBorderWeight;
        private Label lbMarkerSize;
        private Label lbBorderStyle;
        private Label lbBorderColor;
        private Label lbGallery;
        private Label lbScheme;
        private Label lbPattern;
        private Label lbAlternateColor;
        private Label lbBorderEffect;
        private ComboBox cbMarkerShape;
        private ComboBox cbPattern;
        private ComboBox cbBorderEffect;
        private NumericUpDown udMarkerSize;
        private CheckBox checkBorder;
        private RadioButton radioSquare;
        private RadioButton radioCylinder;
        private RadioButton radioCone;
        private Label lbGapWidth;
        private NumericUpDown udGapWidth;
        private GroupBox groupBar;
        private CommandDropDown cbAlternateColor;
        private CommandDropDown cbFillColor;
        private CommandDropDown cbBorderColor;
        private CommandComboBox cbGallery;
        private CommandComboBox cbScheme;
        /// <summary>
        /// Resource set passed to the constructor and handed to ResourceLookup in CreateControls to
        /// set up each control by name.
        /// </summary>
        private ResourceSet resources;
        private Chart chart;
        private IAmbient ambient;
        /// <summary>
        /// Attributes being edited; when seriesIndex is -1 this is the chart's AllSeries, otherwise
        /// it belongs to a single series.
        /// </summary>
        private SeriesAttributes series;
        /// <summary>
        /// Series number, or -1 when the page edits all series at once; this value decides which
        /// fill controls are enabled and whether inherited attributes are pruned in Apply.
        /// </summary>
        private int seriesIndex;
        /// <summary>
        /// Translucent highlight used for selected owner-drawn items; it is created lazily and can
        /// be recreated after the handle is destroyed.
        /// </summary>
        private System.Drawing.Brush highlightBrush;
        /// <summary>
        /// Working gallery value. Values up to 20 are handled through AllSeries.GetGalleryType, and
        /// larger values through chart.Extensions.
        /// </summary>
        private Gallery gallery;
        /// <summary>
        /// Set from GalleryProp.OneSeries in UpdateGalleryLayout; when true it hides the bar group
        /// and disables the fill color, pattern and alternate color controls.
        /// </summary>
        private bool oneSeries;
        private BarShape barShape;
        /// <summary>
        /// Property flags of the working gallery, refreshed by UpdateGalleryProperties before each
        /// read.
        /// </summary>
        private GalleryProp galleryProps;
        /// <summary>
        /// Working copies edited by the handlers and written back in Apply; the owner-drawn
        /// previews read these values, not the attributes.
        /// </summary>
        private DravoTec.WinForms.FillMode fillMode;
        private System.Drawing.Color fillColor;
        private System.Drawing.Color alternateColor;
        private System.Drawing.Color borderColor;
        private BorderEffect borderEffect;

        public SeriesEditorPanel(ResourceSet rss)
        {
            this.resources = rss;
        }

        public override void Bind(object chartObject, IUIObject uiObject, ControlFactory factory)
        {
            SeriesAttributes attributes;
            this.chart = (Chart) chartObject;
            this.ambient = this.chart;
            base.Text = this.ambient.GetStringFromTable("Series");
            PointHitElement hit = uiObject as PointHitElement;
            if (hit != null)
            {
                // With multi flags the existing entry in chart.Series is edited; otherwise a new
                // SeriesAttributes is built for the hit series index.
                this.series = this.chart.HasMultiFlags() ? this.chart.Series[hit.SeriesIndex()] : new SeriesAttributes(this.chart, hit.SeriesIndex());
                this.seriesIndex = hit.SeriesIndex();
            }
            else if ((attributes = uiObject as SeriesAttributes) != null)
            {
                this.series = attributes;
                this.seriesIndex = attributes.Series;
            }
            else
            {
                // With no point or series to work from, the page edits the settings shared by all
                // series.
                this.series = this.chart.AllSeries;
                this.seriesIndex = -1;
            }
        }

        public override bool IsValid() => 
            true;

        protected override void OnVisibleChanged(EventArgs ev)
        {
            // The Controls.Count check makes creation run only once, on the first time the page
            // becomes visible.
            if (base.Visible && (base.Controls.Count == 0))
            {
                this.CreateControls();
            }
            base.OnVisibleChanged(ev);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            // The highlight brush is made in CreateControls and is released here when the
            // handle goes away. It is made again on the next draw if needed.
            if (this.highlightBrush != null)
            {
                this.highlightBrush.Dispose();
                this.highlightBrush = null;
            }
        }

        private void CreateControls()
        {
            if (this.highlightBrush == null)
            {
                Color highlight = SystemColors.Highlight;
                // Highlight color with alpha 0x40, so a selected item shows a light tint under its
                // preview.
                this.highlightBrush = new SolidBrush(Color.FromArgb(0x40, highlight.R, highlight.G, highlight.B));
            }
            this.SuspendLayout();
            ResourceLookup lookup = new ResourceLookup(this.resources, typeof(SeriesEditorPanel));
            CommandCollection commands = this.chart.Commands;
            this.lbBorderColor = ControlFactory.CreateLabel(lookup, "lbBorderColor");
            this.checkUseBorderForLines = ControlFactory.CreateCheckBox(lookup, "checkUseBorderForLines");
            this.lbFillColor = ControlFactory.CreateLabel(lookup, "lbFillColor");
            // Each color editor starts from the ARGB value currently held by the attributes.
            this.cbFillColor = ControlFactory.CreateCommandEditor(lookup, "cbFillColor", commands, 19, this.series.Color.ToArgb());
            this.checkPointLabels = ControlFactory.CreateCheckBox(lookup, "checkPointLabels");
            this.udMarkerSize = ControlFactory.CreateNumericUpDown(lookup, "udMarkerSize");
            this.lbMarkerSize = ControlFactory.CreateLabel(lookup, "lbMarkerSize");
            this.cbMarkerShape = ControlFactory.CreateComboBox(lookup, "cbMarkerShape");
            this.lbMarkerShape = ControlFactory.CreateLabel(lookup, "lbMarkerShape");
            this.lbGallery = ControlFactory.CreateLabel(lookup, "lbGallery");
            this.cbGallery = ControlFactory.CreateCommandComboBox(lookup, "cbGallery", commands, 27, 41, -1);
            this.cbBorderStyle = ControlFactory.CreateComboBox(lookup, "cbBorderStyle");
            this.cbBorderColor = ControlFactory.CreateCommandEditor(lookup, "cbBorderColor", commands, 19, this.series.Border.Color.ToArgb());
            this.lbBorderWeight = ControlFactory.CreateLabel(lookup, "lbBorderWeight");
            this.lbBorderStyle = ControlFactory.CreateLabel(lookup, "lbBorderStyle");
            this.cbBorderWeight = ControlFactory.CreateComboBox(lookup, "cbBorderWeight");
            this.lbSeries = ControlFactory.CreateLabel(lookup, "lbSeries");
            this.lbBorderEffect = ControlFactory.CreateLabel(lookup, "lbBorderEffect");
            this.cbBorderEffect = ControlFactory.CreateComboBox(lookup, "cbBorderEffect");
            this.lbScheme = ControlFactory.CreateLabel(lookup, "lbScheme");
            this.cbScheme = ControlFactory.CreateCommandComboBox(lookup, "cbScheme", commands, -1, 68, -1);
            this.lbPattern = ControlFactory.CreateLabel(lookup, "lbPattern");
            this.cbPattern = ControlFactory.CreateComboBox(lookup, "cbPattern");
            this.lbAlternateColor = ControlFactory.CreateLabel(lookup, "lbAlternateColor");
            this.cbAlternateColor = ControlFactory.CreateCommandEditor(lookup, "cbAlternateColor", commands, 19, this.series.AlternateColor.ToArgb());
            this.checkBorder = ControlFactory.CreateCheckBox(lookup, "checkBorder");
            this.lbGapWidth = ControlFactory.CreateLabel(lookup, "lbGapWidth");
            this.udGapWidth = ControlFactory.CreateNumericUpDown(lookup, "udGapWidth");
            this.radioSquare = ControlFactory.CreateRadioButton(lookup, "radioSquare");
            this.radioCylinder = ControlFactory.CreateRadioButton(lookup, "radioCylinder");
            this.radioCone = ControlFactory.CreateRadioButton(lookup, "radioCone");
            // A marker size of 0 cannot be entered by hand, but LoadValues lowers this minimum if
            // the stored size is smaller.
            this.udMarkerSize.Minimum = new decimal(1);
            this.udGapWidth.Increment = new decimal(10);

            this.groupFill = ControlFactory.CreateGroupBox(lookup, "groupFill", new Control[] { this.lbFillColor, this.cbFillColor, this.lbScheme, this.cbScheme, this.lbPattern, this.cbPattern, this.lbAlternateColor, this.cbAlternateColor });
            this.groupMarker = ControlFactory.CreateGroupBox(lookup, "groupMarker", new Control[] { this.udMarkerSize, this.lbMarkerSize, this.cbMarkerShape, this.lbMarkerShape, this.checkUseBorderForLines });
            this.groupBar = ControlFactory.CreateGroupBox(lookup, "groupBar", new Control[] { this.lbGapWidth, this.udGapWidth, this.radioSquare, this.radioCylinder, this.radioCone });
            this.groupBorder = ControlFactory.CreateGroupBox(lookup, "groupBorder", new Control[] { this.cbBorderStyle, this.cbBorderColor, this.lbBorderWeight, this.lbBorderStyle, this.lbBorderColor, this.cbBorderWeight, this.lbBorderEffect, this.cbBorderEffect, this.checkBorder });
            ChartUtils.FillWithEnumNames(this.cbMarkerShape, typeof(MarkerShape));
            ChartUtils.FillWithEnumNames(this.cbPattern, typeof(HatchStyle));
            ChartUtils.FillWithEnumNames(this.cbBorderStyle, typeof(DashStyle));
            // The last entry of the dash-style list is dropped; elsewhere the combo index is cast
            // directly to DashStyle, so the remaining entries must keep enum order.
            this.cbBorderStyle.Items.RemoveAt(this.cbBorderStyle.Items.Count - 1);
            // Weights 1 to 5 sit at indexes 0 to 4. A stored width of 3 selects index 2, and Apply
            // writes SelectedIndex + 1 back.
            ChartUtils.FillWithNumbers(this.cbBorderWeight, 1, 5);
            ChartUtils.FillWithEnumNames(this.cbBorderEffect, typeof(BorderEffect));
            this.cbMarkerShape.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbPattern.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbBorderStyle.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbBorderWeight.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbBorderEffect.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbMarkerShape.DrawItem += new DrawItemEventHandler(this.OnMarkerShapeDrawItem);
            this.cbPattern.DrawItem += new DrawItemEventHandler(this.OnPatternDrawItem);
            this.cbBorderStyle.DrawItem += new DrawItemEventHandler(this.OnBorderStyleDrawItem);
            this.cbBorderWeight.DrawItem += new DrawItemEventHandler(this.OnBorderWeightDrawItem);
            this.cbBorderEffect.DrawItem += new DrawItemEventHandler(this.OnBorderEffectDrawItem);
            this.cbBorderEffect.SelectionChangeCommitted += new EventHandler(this.OnBorderEffectChanged);
            this.cbScheme.SelectionChangeCommitted += new EventHandler(this.OnSchemeChanged);
            this.cbGallery.SelectionChangeCommitted += new EventHandler(this.OnGalleryChanged);
            this.cbAlternateColor.AddSelectionChanged(new EventHandler(this.OnAlternateColorChanged));
            this.cbFillColor.AddSelectionChanged(new EventHandler(this.OnFillColorChanged));
            this.cbBorderColor.AddSelectionChanged(new EventHandler(this.OnBorderColorChanged));
            // This handler is attached before LoadValues, so setting checkBorder during loading
            // already refreshes the border controls.
            this.checkBorder.CheckedChanged += new EventHandler(this.OnBorderCheckedChanged);
            base.Controls.AddRange(new Control[] { this.checkPointLabels, this.groupMarker, this.groupBar, this.groupBorder, this.groupFill, this.lbSeries, this.lbGallery, this.cbGallery });
            // LoadValues needs every control and every handler above to exist, because it sets
            // selections that other code later reads.
            this.LoadValues();
            // This handler is attached only after LoadValues, so setting the check box during
            // loading does not run UpdateGalleryLayout early.
            this.checkUseBorderForLines.CheckedChanged += new EventHandler(this.OnUseBorderForLinesChanged);
            this.ResumeLayout(false);
        }

        public override void Apply()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // For a single series the live entry in chart.Series is written, not the object
            // captured in Bind.
            SeriesAttributes attributes = (this.seriesIndex < 0) ? this.series : this.chart.Series[this.seriesIndex];
            if (attributes.Gallery != this.gallery)
            {
                // seriesIndex is passed as is, so -1 changes the gallery for all series.
                this.chart.SetSeriesGallery(this.seriesIndex, (int) this.gallery);
            }
            // Fill and alternate colors are written only for a single series; their editors are
            // also disabled for all series.
            if (this.seriesIndex >= 0)
            {
                if (attributes.Color != this.fillColor)
                {
                    attributes.Color = this.fillColor;
                }
                if (attributes.AlternateColor != this.alternateColor)
                {
                    attributes.AlternateColor = this.alternateColor;
                }
            }
            int markerShape = this.cbMarkerShape.SelectedIndex;
            // A negative index means no shape was selected, and the stored shape is left
            // unchanged.
            if (markerShape >= 0)
            {
                attributes.MarkerShape = (MarkerShape) markerShape;
            }
            attributes.FillMode = this.fillMode;
            HatchStyle pattern = (HatchStyle) this.cbPattern.SelectedIndex;
            if (attributes.Pattern != pattern)
            {
                attributes.Pattern = pattern;
            }
            // The gallery properties are refreshed from the edited gallery, so needPen reflects
            // the gallery being applied, not the one that was loaded.
            this.UpdateGalleryProperties();
            bool needPen = (this.galleryProps & GalleryProp.NeedPen) != 0;
            // For pen galleries, weight and style go to the line; they also go to the border when
            // the gallery has no pen or the border is used for lines. LoadValues reads them back
            // the same way.
            if (needPen)
            {
                attributes.Line.Width = (short)(this.cbBorderWeight.SelectedIndex + 1);
                attributes.Line.Style = (DashStyle) this.cbBorderStyle.SelectedIndex;
            }
            if (!needPen || this.checkUseBorderForLines.Checked)
            {
                attributes.Border.Width = (short)(this.cbBorderWeight.SelectedIndex + 1);
                attributes.Border.Style = (DashStyle) this.cbBorderStyle.SelectedIndex;
            }
            if (attributes.Border.Color != this.borderColor)
            {
                attributes.Border.Color = this.borderColor;
            }
            attributes.Border.Effect = this.borderEffect;
            attributes.Border.Visible = this.checkBorder.Checked;
            attributes.Border.UseForLines = this.checkUseBorderForLines.Checked;
            attributes.PointLabels.Visible = this.checkPointLabels.Checked;
            attributes.MarkerSize = Convert.ToInt16(this.udMarkerSize.Value, culture);
            // This is the inverse of LoadValues: a gap of 20 stores a volume of 80.
            attributes.Volume = (short)(100 - Convert.ToInt16(this.udGapWidth.Value, culture));
            // Any state other than Square or Cylinder is stored as Cone.
            attributes.BarShape = this.radioSquare.Checked ? BarShape.Square : (this.radioCylinder.Checked ? BarShape.Cylinder : BarShape.Cone);
            if (this.seriesIndex != -1)
            {
                // Only done for a single series, so values equal to the all-series defaults are
                // dropped again after being set above.
                this.RemoveInheritedAttributes(attributes);
            }
            // The repaint asks for the axes and the surface layout to be rethought, since the
            // gallery and bar settings can change both.
            this.chart.InvalidateChart(RepaintFlags.RethinkAxes | RepaintFlags.RethinkSurfaceLayout);
        }

        private void RemoveInheritedAttributes(SeriesAttributes attributes)
        {
            // Walks every AttributeCode from BarShape up to the value equal to the enum's member
            // count minus one; this relies on the codes being consecutive integers.
            AttributeCode code = AttributeCode.BarShape;
            AttributeCode code2 = (AttributeCode)(Enum.GetValues(typeof(AttributeCode)).Length - 1);
            SeriesAttributes allSeries = this.chart.AllSeries;
            while (code <= code2)
            {
                object attribute = allSeries.GetAttribute(code, false);
                object seriesAttribute = attributes.GetAttribute(code, false);
                // An attribute is removed only when both AllSeries and the series hold it
                // explicitly and the values are equal, so the series falls back to the shared
                // value.
                if ((attribute != null) && (seriesAttribute != null) && attribute.Equals(seriesAttribute))
                {
                    attributes.RemoveAttribute(code);
                }
                code = (AttributeCode) (((int) code) + 1);
            }
            this.chart.TryClearAttribute(AttributeCode.DelayedMultiMask);
        }

        private void LoadValues()
        {
            if (this.seriesIndex < 0)
            {
                this.lbSeries.Text = this.ambient.GetStringFromTable("AllSeries");
            }
            else
            {
                this.lbSeries.Text = this.series.ToString();
            }
            this.fillMode = this.series.FillMode;
            this.fillColor = this.series.Color;
            if (this.fillColor.IsEmpty)
            {
                // An empty series color is replaced by default series color 0, so the previews and
                // the color editor have a color to show.
                this.fillColor = this.ambient.GetDefaultSeriesColor(0);
            }
            this.alternateColor = this.series.AlternateColor;
            this.gallery = this.series.Gallery;
            this.UpdateGalleryProperties();
            bool needPen = (this.galleryProps & GalleryProp.NeedPen) != 0;
            this.checkUseBorderForLines.Checked = this.series.Border.UseForLines;
            // With a pen gallery that does not use the border for lines, the weight and style
            // shown are the line's; otherwise they are the border's.
            if (needPen && !this.series.Border.UseForLines)
            {
                this.cbBorderWeight.SelectedIndex = this.series.Line.Width - 1;
                this.cbBorderStyle.SelectedIndex = (int) this.series.Line.Style;
            }
            else
            {
                this.cbBorderWeight.SelectedIndex = this.series.Border.Width - 1;
                this.cbBorderStyle.SelectedIndex = (int) this.series.Border.Style;
            }
            this.borderEffect = this.series.Border.Effect;
            this.borderColor = this.series.Border.Color;
            this.checkBorder.Checked = this.series.Border.Visible;
            // The scheme list index equals the FillMode value; OnSchemeChanged casts it back.
            this.cbScheme.SelectedIndex = (int) this.fillMode;
            this.cbPattern.SelectedIndex = (int) this.series.Pattern;
            this.cbBorderEffect.SelectedIndex = (int) this.borderEffect;
            int galleryItem;
            // Galleries up to 20 map to item 41 + gallery - 1, so gallery 3 gives item 43. Higher
            // galleries use the command index of their ID, and OnGalleryChanged reverses both
            // mappings.
            if (((int) this.gallery) > 20)
            {
                galleryItem = ((ICommandCollection) this.chart.Commands).GetCommandIndexFromID((int) this.gallery);
            }
            else
            {
                galleryItem = ((int) this.gallery) - 1 + 41;
            }
            // Items hold integers, so IndexOf finds the row; if the value is missing the result is
            // -1 and nothing is selected.
            this.cbGallery.SelectedIndex = this.cbGallery.Items.IndexOf(galleryItem);
            this.checkPointLabels.Checked = this.series.PointLabels.Visible;
            int markerShape = (int) this.series.MarkerShape;
            // A negative marker shape leaves the combo without a selection, and Apply then keeps
            // the stored shape.
            if (markerShape >= 0)
            {
                this.cbMarkerShape.SelectedIndex = markerShape;
            }
            int markerSize = this.series.MarkerSize;
            // The allowed range is widened before Value is set, because NumericUpDown throws when
            // Value falls outside Minimum and Maximum.
            if (markerSize < this.udMarkerSize.Minimum)
            {
                this.udMarkerSize.Minimum = markerSize;
            }
            else if (markerSize > this.udMarkerSize.Maximum)
            {
                this.udMarkerSize.Maximum = markerSize;
            }
            this.udMarkerSize.Value = markerSize;
            // The gap width shown is 100 minus the volume, so a volume of 80 shows as 20.
            this.udGapWidth.Value = 100 - this.series.Volume;
            this.barShape = this.series.BarShape;
            if (this.barShape == BarShape.Square)
            {
                this.radioSquare.Checked = true;
            }
            else if (this.barShape != BarShape.Cone)
            {
                this.radioCylinder.Checked = true;
            }
            else
            {
                this.radioCone.Checked = true;
            }
            // The permission checked depends on the target: Gallery for all series, SeriesGallery
            // for a single series.
            this.cbGallery.Enabled = this.chart.IsChangeAllowed((this.seriesIndex == -1) ? AllowChanges.Gallery : AllowChanges.SeriesGallery);
            this.UpdateGalleryLayout();
            this.UpdateFillControls();
            this.UpdateBorderControls();
        }

        /// <summary>
        /// Shows or hides the marker and bar groups from the gallery's flags, and retitles the
        /// border group; it also sets oneSeries, which UpdateFillControls reads afterwards.
        /// </summary>
        private void UpdateGalleryLayout()
        {
            this.UpdateGalleryProperties();
            this.oneSeries = (this.galleryProps & GalleryProp.OneSeries) != 0;
            bool marker = (this.galleryProps & GalleryProp.Marker) != 0;
            bool cylinder = (this.galleryProps & GalleryProp.Cylinder) != 0;
            bool needPen = (this.galleryProps & GalleryProp.NeedPen) != 0;
            this.groupMarker.Visible = marker;
            this.groupBar.Visible = !this.oneSeries && cylinder;
            this.checkUseBorderForLines.Visible = needPen;
            if (needPen)
            {
                // For pen galleries checkBorder is locked, and the group is titled Line unless the
                // border is used for lines.
                this.checkBorder.Enabled = false;
                this.groupBorder.Text = this.ambient.GetStringFromTable(this.checkUseBorderForLines.Checked ? "Border" : "Line");
            }
            else
            {
                this.checkBorder.Enabled = true;
                this.groupBorder.Text = this.ambient.GetStringFromTable("Border");
            }
            this.UpdateBorderControls();
        }

        private void UpdateGalleryProperties()
        {
            IGalleryType galleryType;
            int index;
            // Built-in galleries up to 20 come from AllSeries and use their own number as the
            // index; higher ones come from the chart's extensions, which return the index
            // themselves.
            if (((int) this.gallery) <= 20)
            {
                IGalleryTypeEx extension;
                this.chart.AllSeries.GetGalleryType(this.gallery, out galleryType, out extension);
                index = (int) this.gallery;
            }
            else
            {
                galleryType = this.chart.Extensions.GetGallery((int) this.gallery, out index);
            }
            this.galleryProps = galleryType.GetProperties(index);
        }

        private void UpdateFillControls()
        {
            // Monochrome enables only the pattern; Pattern enables pattern, fill and alternate
            // colors; Gradient enables fill and alternate colors; any other mode enables only the
            // fill color. All three stay off for all series or one-series galleries.
            this.cbPattern.Enabled = (this.seriesIndex >= 0) && ((this.fillMode == DravoTec.WinForms.FillMode.Monochrome) || (this.fillMode == DravoTec.WinForms.FillMode.Pattern)) && !this.oneSeries;
            this.cbFillColor.Enabled = (this.seriesIndex >= 0) && (this.fillMode != DravoTec.WinForms.FillMode.Monochrome) && !this.oneSeries;
            this.cbAlternateColor.Enabled = (this.seriesIndex >= 0) && ((this.fillMode == DravoTec.WinForms.FillMode.Pattern) || (this.fillMode == DravoTec.WinForms.FillMode.Gradient)) && !this.oneSeries;
        }

        private void UpdateBorderControls()
        {
            // Weight and style follow only the border check. Effect and color are also off while
            // the line settings are in use, and color additionally needs the effect to be None.
            bool enabled = this.checkBorder.Checked;
            bool usesLine;
            if ((this.galleryProps & GalleryProp.NeedPen) != 0)
            {
                usesLine = !this.checkUseBorderForLines.Checked;
            }
            else
            {
                usesLine = false;
            }
            this.cbBorderEffect.Enabled = enabled && !usesLine;
            this.cbBorderColor.Enabled = enabled && !usesLine && (this.borderEffect == BorderEffect.None);
            this.cbBorderWeight.Enabled = enabled;
            this.cbBorderStyle.Enabled = enabled;
        }

        private void DrawItemBackground(object sender, DrawItemEventArgs e)
        {
            // The brush is rebuilt here if OnHandleDestroyed released it and the list is drawn
            // again.
            if (this.highlightBrush == null)
            {
                this.highlightBrush = new SolidBrush(Color.FromArgb(0x40, SystemColors.Highlight));
            }
            // Disabled lists get the control color, selected items get the translucent highlight,
            // and all other items get the window color.
            System.Drawing.Brush windowText = ((Control)sender).Enabled ? (((e.State & System.Windows.Forms.DrawItemState.Selected) != 0) ? this.highlightBrush : SystemBrushes.Window) : SystemBrushes.Control;
            e.Graphics.FillRectangle(windowText, e.Bounds);
        }

        private void OnBorderEffectDrawItem(object sender, DrawItemEventArgs e)
        {
            this.DrawItemBackground(sender, e);
            // An index below 0 means only the edit area is drawn, so the background is painted and
            // nothing else.
            if (e.Index < 0)
            {
                return;
            }
            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            // The item's enum name is used as a key into the ambient string table, and the
            // looked-up text is drawn vertically centered.
            e.Graphics.DrawString(this.ambient.GetStringFromTable(this.cbBorderEffect.Items[e.Index].ToString()), e.Font, SystemBrushes.WindowText, (RectangleF)e.Bounds, format);
            format.Dispose();
        }

        private void OnPatternDrawItem(object sender, DrawItemEventArgs e)
        {
            HatchStyle style;
            this.DrawItemBackground(sender, e);
            if (e.Index < 0)
            {
                return;
            }
            // The row index is wrapped modulo 0x35 before being used as the hatch style, so row
            // 0x36 draws style 1.
            style = (HatchStyle)(e.Index % 0x35);

            // Monochrome previews are black on white; other modes use the working fill and
            // alternate colors, so the preview follows color changes.
            System.Drawing.Brush brush = new HatchBrush(style, (this.fillMode == DravoTec.WinForms.FillMode.Monochrome) ? Color.Black : this.fillColor, (this.fillMode == DravoTec.WinForms.FillMode.Monochrome) ? Color.White : this.alternateColor);
            Rectangle bounds = e.Bounds;
            // The swatch is inset 3 pixels on each side, so a 20-pixel-high row gets a 14-pixel
            // swatch with a dark outline.
            bounds.Inflate(-3, -3);
            e.Graphics.FillRectangle(brush, bounds);
            e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, bounds);
            brush.Dispose();
        }

        private Pen CreatePen(int width, DashStyle style)
        {
            // The fill color, or black if it is empty, is used only as the base for a border
            // effect. With BorderEffect.None the pen takes the working border color instead.
            Color color = this.fillColor;
            if (color.IsEmpty)
            {
                color = Color.Black;
            }
            if (this.borderEffect == BorderEffect.None)
            {
                color = this.borderColor;
            }
            else
            {
                color = ChartUtils.GetColor(this.borderEffect, color);
            }
            Pen pen = new Pen(color, width);
            pen.DashStyle = style;
            return pen;
        }

        private void OnBorderStyleDrawItem(object sender, DrawItemEventArgs e)
        {
            this.DrawItemBackground(sender, e);
            // The preview line runs at the vertical middle of the row; bounds with Y 10 and Bottom
            // 26 give y 18, inset 2 pixels at each end.
            int num = (e.Bounds.Y + e.Bounds.Bottom) / 2;
            // The row index is cast to DashStyle, matching the enum order of the list, and drawn 2
            // pixels wide with the current border color or effect.
            Pen pen = this.CreatePen(2, (DashStyle)e.Index);
            e.Graphics.DrawLine(pen, e.Bounds.X + 2, num, e.Bounds.Right - 2, num);
            pen.Dispose();
        }

        private void OnBorderWeightDrawItem(object sender, DrawItemEventArgs e)
        {
            this.DrawItemBackground(sender, e);
            int num = (e.Bounds.Y + e.Bounds.Bottom) / 2;
            // Row index 0 draws a 1-pixel line and row 4 draws a 5-pixel line, matching the
            // weights filled in CreateControls.
            Pen pen = this.CreatePen(e.Index + 1, DashStyle.Solid);
            e.Graphics.DrawLine(pen, e.Bounds.X + 2, num, e.Bounds.Right - 2, num);
            pen.Dispose();
        }

        private void OnMarkerShapeDrawItem(object sender, DrawItemEventArgs e)
        {
            this.DrawItemBackground(sender, e);
            if (e.Index >= 0)
            {
                System.Drawing.Brush brush = new SolidBrush(this.fillColor);
                Pen pen = this.CreatePen(1, DashStyle.Solid);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // The marker is centered in the row with a size of half the row height minus 2, so
                // a 16-pixel row gives 6. It is filled with the working fill color and outlined
                // with the border pen.
                SeriesPainter.DrawMarkerShape(new GraphicsEx(e.Graphics), e.Bounds.X + (e.Bounds.Width / 2), e.Bounds.Y + (e.Bounds.Height / 2), (e.Bounds.Height / 2) - 2, (MarkerShape) e.Index, brush, pen, pen, false, null, null, this.fillColor);
                pen.Dispose();
                brush.Dispose();
            }
        }

        private void OnGalleryChanged(object sender, EventArgs e)
        {
            // Items 41 to 60 stand for built-in galleries; 43 maps back to gallery 3. Any other
            // item is a command index whose command ID becomes the gallery.
            int selectedItem = (int) this.cbGallery.SelectedItem;
            if ((selectedItem < 41) || (selectedItem > 60))
            {
                ICommandCollection commands = this.chart.Commands;
                this.gallery = (Gallery) commands.GetCommandFromIndex(selectedItem).ID;
            }
            else
            {
                this.gallery = (Gallery) ((selectedItem - 41) + 1);
            }
            // The layout is refreshed first because it sets oneSeries, which UpdateFillControls
            // reads.
            this.UpdateGalleryLayout();
            this.UpdateFillControls();
        }

        private void OnSchemeChanged(object sender, EventArgs e)
        {
            this.fillMode = (DravoTec.WinForms.FillMode)this.cbScheme.SelectedIndex;
            this.UpdateFillControls();
        }

        private void OnBorderEffectChanged(object sender, EventArgs e)
        {
            // The previews drawn with CreatePen depend on the effect, so they are repainted before
            // the enabled states are updated.
            this.borderEffect = (BorderEffect) this.cbBorderEffect.SelectedIndex;
            this.cbMarkerShape.Invalidate();
            this.cbBorderWeight.Invalidate();
            this.cbBorderStyle.Invalidate();
            this.UpdateBorderControls();
        }

        private void OnFillColorChanged(object sender, EventArgs e)
        {
            int num = this.cbFillColor.GetSelectedId();
            // A palette selection keeps the current alpha and takes the palette RGB; with no
            // palette id, the value from GetPaintMode is used as a full ARGB color.
            this.fillColor = (num >= 0) ? Color.FromArgb(this.fillColor.A, this.ambient.GetPaletteColor(num)) : Color.FromArgb(this.cbFillColor.GetPaintMode());
            // Every preview that uses the fill color is repainted: the pattern swatches, the
            // markers, and the pens when an effect derives its color from the fill.
            this.cbPattern.Invalidate();
            this.cbMarkerShape.Invalidate();
            this.cbBorderWeight.Invalidate();
            this.cbBorderStyle.Invalidate();
        }

        private void OnAlternateColorChanged(object sender, EventArgs e)
        {
            int num = this.cbAlternateColor.GetSelectedId();
            this.alternateColor = (num >= 0) ? Color.FromArgb(this.alternateColor.A, this.ambient.GetPaletteColor(num)) : Color.FromArgb(this.cbAlternateColor.GetPaintMode());
            // Only the pattern preview uses the alternate color.
            this.cbPattern.Invalidate();
        }

        private void OnBorderColorChanged(object sender, EventArgs e)
        {
            int num = this.cbBorderColor.GetSelectedId();
            this.borderColor = (num >= 0) ? Color.FromArgb(this.borderColor.A, this.ambient.GetPaletteColor(num)) : Color.FromArgb(this.cbBorderColor.GetPaintMode());
            // With BorderEffect.None the pen previews draw in the border color, so those lists are
            // repainted.
            this.cbMarkerShape.Invalidate();
            this.cbBorderWeight.Invalidate();
            this.cbBorderStyle.Invalidate();
        }

        private void OnBorderCheckedChanged(object sender, EventArgs e)
        {
            this.UpdateBorderControls();
        }

        private void OnUseBorderForLinesChanged(object sender, EventArgs e)
        {
            // A full layout refresh is needed because this check changes the border group's title
            // and which border controls are enabled.
            this.UpdateGalleryLayout();
        }
    }
}
