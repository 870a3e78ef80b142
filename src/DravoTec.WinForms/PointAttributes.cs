/*
 * Stores per-point overrides of how one chart data point is drawn and resolves any value that is
 * not overridden from the chart's global attributes or from the ambient's defaults. All overrides
 * live in one lazily created Hashtable keyed by AttributeCode, which property setters write
 * through SetAttribute and getters read through GetAttribute, with ResolveAttribute supplying the
 * fallback. Every override also sets a flag in the fallback attributes' multiMask; when no ambient
 * is attached yet, those flags wait in the table under DelayedMultiMask and are merged by
 * SetAmbient. SetAmbient also turns link and axis placeholders left by loading into live objects,
 * so a layout must be loaded before the ambient is attached. SerializeAttributes saves and loads
 * the table in a binary form (count, then code and value pairs) or an XML form (one element per
 * code name), using the static attributeTypes table to know each value's type.
 */
namespace DravoTec.WinForms {
    using System;
    using System.Globalization;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using DravoTec.WinForms.Internal;

    /// <summary>
    /// Represents a ChartPoint that identifies a data point in the chart.
    /// </summary>
    public class PointAttributes : MarshalByRefObject, IPersistable, IRequiresAmbient, IDisposable, IUIObject {
        /// <summary>
        /// Used only as the modulus when a default pattern is derived from the series index in
        /// ResolveAttribute.
        /// </summary>
        internal const int AttributeCodeCount = 53;


        /// <summary>
        /// Null until the first override is set, and set back to null by RemoveAttribute when the
        /// last entry goes. Besides real overrides it can hold the DelayedMultiMask entry and,
        /// after a load, SeriesPointIndex axis placeholders.
        /// </summary>
        private Hashtable attributesTable;
        private IAmbient ambient;
        /// <summary>
        /// Series and point indices of this data point; they pick the default color and pattern and
        /// form the command string and hit-test context.
        /// </summary>
        private int series;
        private int point;
        private PointLabelAttributes pointLabelAttributes;
        private BorderAttributes borderAttributes;
        private LineAttributes lineAttributes;
        /// <summary>
        /// Maps (int)AttributeCode to the value type used for persistence; built once by the static
        /// constructor.
        /// </summary>
        private static System.Type[] attributeTypes;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointAttributes() {
            // -1 marks a point that is not yet bound to any series or point.
            this.series = -1;
            this.point = -1;
        }

        /// <summary>
        /// Binds the ambient right away, so SetAttribute updates the fallback mask directly. Series
        /// and point keep the int default 0 until set through Series and Point.
        /// </summary>
        internal PointAttributes(IAmbient ambient) {
            this.ambient = ambient;
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient) {
            SetAmbient(ambient);
        }

        /// <summary>
        /// The order of steps matters: the ambient is stored first, because the merge and the link
        /// and axis resolution below all read it.
        /// </summary>
        protected void SetAmbient(IAmbient ambient) {
            this.ambient = ambient;
            if (this.attributesTable != null) {
                // Flags collected while no ambient was attached are merged into the fallback mask,
                // then the entry is removed so later saves and Apply calls don't carry it.
                object delayedMultiMask = this.attributesTable[AttributeCode.DelayedMultiMask];
                if (delayedMultiMask != null) {
                    this.FallBackAttributes.multiMask |= (MultiFlag)delayedMultiMask;
                    this.attributesTable.Remove(AttributeCode.DelayedMultiMask);
                }
                // A link loaded or set before the ambient existed is rebound to this point and to
                // the ambient, which must implement ILinkHost.
                Link link = (Link)GetAttribute(AttributeCode.Link, false);
                if (link != null) {
                    link.Init(this, (ILinkHost)ambient);
                }
                // A loaded AxisY is still a SeriesPointIndex holding pane and axis index. For
                // example, SeriesPointIndex(1, 2) becomes Panes[1].Axes[2]. The cast requires the
                // ambient to be a Chart.
                SeriesPointIndex index = GetAttribute(AttributeCode.AxisY, false) as SeriesPointIndex;
                if (index != null) {
                    SetAttribute(AttributeCode.AxisY, ((Chart)this.ambient).Panes[index.series].Axes[index.point]);
                }
                // An AxisX placeholder uses only its axis index, since AxesX isn't split by pane;
                // pane was saved as 0.
                index = GetAttribute(AttributeCode.AxisX, false) as SeriesPointIndex;
                if (index != null) {
                    SetAttribute(AttributeCode.AxisX, ((Chart)this.ambient).AxesX[index.point]);
                }
            }
        }

        protected internal IAmbient Ambient {
            get {
                return this.ambient;
            }
        }

        /// <summary>
        /// Null while no ambient is attached. Any path that resolves a fallback value reads it and
        /// the ambient, so both must be set at that point.
        /// </summary>
        internal AttributesBase FallBackAttributes {
            get {
                return ambient != null ? ambient.GlobalAttributes : null;
            }
        }

        /// <summary>
        /// Disposes each stored value through ChartUtils.Dispose, such as a Picture or Font. The
        /// table itself is left in place.
        /// </summary>
        protected virtual void Dispose() {
            if (this.attributesTable != null) {
                foreach (DictionaryEntry i in this.attributesTable) {
                    ChartUtils.Dispose(i.Value);
                }
            }
        }

        void IDisposable.Dispose() {
            Dispose();
        }

        HitType IHitTestElement.HitType {
            get {
                return HitType.Elem;
            }
        }

        object IHitTestElement.ContextData {
            get {
                // A new index pair is built on each call, so callers get a copy of series and
                // point rather than a live reference.
                return new SeriesPointIndex(series, point);
            }
        }

        object IUIObject.GetValue(UIValue value) {
            switch (value) {
            case UIValue.PointIndex:
                return point;
            case UIValue.SeriesIndex:
                return series;
            case UIValue.Link:
            return Link;
            }
            return null;
        }

        string IUIObject.GetString(UIString strId) {
            if (strId == UIString.CommandItem) {
                // For series 2 and point 5 this yields "P,2,5". Invariant culture keeps the digits
                // the same on every locale.
                return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'P', series, point);
            }
            return null;
        }

        bool IUIObject.MouseTrack(int pixels, int points) {
            return false;
        }

        int IUIObject.GetCommandMenu() {
            return -1;
        }

        void IUIObject.OnCommandEvent(object sender, CommandsEventArgs args, ref bool handled) {
        }

        /// <summary>
        /// Ors the flag of every key in the table into the fallback mask. It does nothing while no
        /// ambient is attached; SetAttribute's delayed mask covers that case.
        /// </summary>
        internal void MergeMultiFlags() {
            if (FallBackAttributes == null) {
                return;
            }
            if (this.attributesTable != null) {
                foreach (AttributeCode ac in this.attributesTable.Keys) {
                    MultiFlag flag = AttributesBase.AttributeCodeToMultiFlag(ac);
                    FallBackAttributes.multiMask |= flag;
                }
            }
        }

        /// <summary>
        /// A null value removes the override instead of storing null, so the table never holds null
        /// values and GetAttribute can treat null as "not set". Always returns true.
        /// </summary>
        protected internal virtual bool SetAttribute(AttributeCode attributeCode, object attributeValue) {
            if (attributeValue == null) {
                RemoveAttribute(attributeCode);
                return true;
            }
            if (this.attributesTable == null) {
                this.attributesTable = new Hashtable();
            }
            this.attributesTable[attributeCode] = attributeValue;
            // Records in the fallback mask that some point overrides this attribute. Without a
            // fallback the flag is or-ed into the value stored under DelayedMultiMask. For
            // example, setting Color and then Pattern before an ambient exists leaves both flags
            // there, and SetAmbient merges them later.
            MultiFlag attributeCodeToMultiFlag = AttributesBase.AttributeCodeToMultiFlag(attributeCode);
            if (FallBackAttributes != null) {
                FallBackAttributes.multiMask |= attributeCodeToMultiFlag;
            }
            else {
                object o = this.attributesTable[AttributeCode.DelayedMultiMask];
                if (o != null) {
                    attributeCodeToMultiFlag |= (MultiFlag)o;
                }
                this.attributesTable[AttributeCode.DelayedMultiMask] = attributeCodeToMultiFlag;
            }
            // Only a view update is requested here. Property setters request their own broader
            // repaint afterwards.
            Repaint(RepaintFlags.UpdateView);
            
            return true;
        }

        /// <summary>
        /// The local table wins. With fallback true, a missing entry is resolved from the global
        /// attributes using this point's series and point, so the getters never see null for a
        /// value that has a default. With fallback false, null means there is no local override.
        /// </summary>
        protected internal virtual object GetAttribute(AttributeCode attributeCode, bool fallback) {
            object value = null;
            if ((this.attributesTable != null) &&
                (value = this.attributesTable[attributeCode]) != null) {
                return value;
            }
            if (fallback) {
                return ResolveAttribute(attributeCode, series, point, this);
            }
            return value;
        }

        /// <summary>
        /// Returns true when no table exists or the removal emptied it, in which case the table is
        /// dropped. Returns false while other entries, including DelayedMultiMask, remain.
        /// </summary>
        protected internal virtual bool RemoveAttribute(AttributeCode attributeCode) {
            if (this.attributesTable == null) {
                return true;
            }
            this.attributesTable.Remove(attributeCode);
            if (this.attributesTable.Count == 0) {
                this.attributesTable = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first index chooses the default color in multi-series charts and always chooses the
        /// default pattern. The second index chooses the default color when each bar is colored on
        /// its own or there is a single series. The picker becomes the owner of a resolved link.
        /// </summary>
        internal object ResolveAttribute(AttributeCode attribute, int indexForGlobalFill, int indexForGlobalMarker, IUIObject picker) {
            switch (attribute) {
            case AttributeCode.Color:
                // An empty global color means "use the default palette". For series 2 and point 5
                // this is palette entry 2 in a plain multi-series chart, and palette entry 5 when
                // IsEachBarOrSingleSeries is true.
                if (FallBackAttributes.color.IsEmpty) {
                    return this.ambient.GetDefaultSeriesColor(IsEachBarOrSingleSeries() ? indexForGlobalMarker : indexForGlobalFill);
                }
                return FallBackAttributes.color;
            case AttributeCode.MarkerFont:
                if (FallBackAttributes.markerFont != null) {
                    return FallBackAttributes.markerFont;
                }
                return this.ambient.AmbientFont;
            case AttributeCode.AlternateColor:
                // Without a global alternate color, the opposite-effect shade of the same default
                // series color is used, so the two stay paired.
                if (FallBackAttributes.alternateColor.IsEmpty) {
                    return ChartUtils.GetColor(BorderEffect.Opposite, this.ambient.GetDefaultSeriesColor(IsEachBarOrSingleSeries() ? indexForGlobalMarker : indexForGlobalFill));
                }
                return FallBackAttributes.alternateColor;
            case AttributeCode.Border_Color:
                if (FallBackAttributes.border.color.IsEmpty) {
                    return this.ambient.GetElementColor(ElementColor.Border);
                }
                return FallBackAttributes.border.color;
            case AttributeCode.PointLabels_TextColor:
                if (FallBackAttributes.pointLabels.textColor.IsEmpty) {
                    return this.ambient.GetElementColor(ElementColor.PointLabel);
                }
                return FallBackAttributes.pointLabels.textColor;
            case AttributeCode.PointLabels_Font:
                if (FallBackAttributes.pointLabels.font != null) {
                    return FallBackAttributes.pointLabels.font;
                }
                return this.ambient.AmbientFont;
            case AttributeCode.Pattern:
                // A negative global pattern means unset. The default then cycles with the series
                // index: series 55 gets 55 % 53 = 2, series 3 gets 3.
                if (FallBackAttributes.pattern >= 0) {
                    return FallBackAttributes.pattern;
                }
                return (short)(indexForGlobalFill % AttributeCodeCount);
            case AttributeCode.Link:
                // A fresh link is built on each resolve; it is a clone of the series link if one
                // exists.
                return GetLink(picker, FallBackAttributes.link);
            }
            // Every other code goes straight to the global attributes' own lookup.
            return FallBackAttributes.GetAttribute(attribute);
        }

        /// <summary>
        /// Returns true when the gallery type is single-series, otherwise when the EachBar flag is
        /// set.
        /// </summary>
        internal bool IsEachBarOrSingleSeries() {
            AttributesBase fallBackAttributes = FallBackAttributes;
            if ((fallBackAttributes.typeProp & GalleryProp.OneSeries) == 0) {
                return ((fallBackAttributes.flags & AttributesFlags.EachBar) != 0);
            }
            return true;
        }

        /// <summary>
        /// Without a series link, a new link is created whose last argument is true only when an
        /// ambient exists and reports HasEvent. Otherwise the series link is cloned for the picker
        /// so the two don't share one object.
        /// </summary>
        private Link GetLink(IUIObject picker, Link seriesLink) {
            if (seriesLink == null) {
                return new Link(picker, (ILinkHost)this.ambient, (this.ambient != null) && this.ambient.HasEvent);
            }
            return seriesLink.CloneFor(picker, (ILinkHost)this.ambient);
        }

        /// <summary>
        /// Copies each local override into the given attributes and flags it in their mask, with
        /// this object recorded as the source. When nothing is overridden it returns false without
        /// touching the target, and source is left unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool Apply(AttributesBase attributes) {
            if (this.attributesTable == null) {
                return false;
            }
            bool applied = false;
            attributes.source = this;
            foreach (DictionaryEntry dictionaryEntry in this.attributesTable) {
                AttributeCode attributeCode = (AttributeCode)dictionaryEntry.Key;
                object value = dictionaryEntry.Value;
                attributes.SetAttribute(attributeCode, value);
                attributes.multiMask |= AttributesBase.AttributeCodeToMultiFlag(attributeCode);
                applied = true;
            }
            return applied;
        }

        void IPersistable.Serialize(bool saving, IPersistBase persistence) {
            SerializeAttributes(saving, persistence);
        }

        protected void SerializeAttributes(bool saving, IPersistBase persistence) {
            int attributesCount = 0;
            object value = null;
            AttributeCode attributeCode = AttributeCode.BarShape;
            string name = null;
            // The XmlName flag selects the format: binary writes a count and then code and value
            // pairs, while XML writes one named element per attribute with no count.
            bool xml = 0 != (persistence.Flags & PersFlags.XmlName);
            if (saving) {
                if (!xml) {
                    if (this.attributesTable != null) {
                        attributesCount = this.attributesTable.Count;
                    }
                    // The count written includes every key, even codes without a type entry. Their
                    // code is still written below, so a binary reader consumes the same number of
                    // pairs.
                    persistence.Serialize(null, ref attributesCount, 0);
                }
                if (this.attributesTable == null) {
                    return;
                }
                foreach (DictionaryEntry de in this.attributesTable) {
                    attributeCode = (AttributeCode)de.Key;
                    value = de.Value;
                    if (xml) {
                        // XML element names are the enum names with underscores turned into dots,
                        // so a code such as PointLabels_Font gets a dotted name.
                        name = attributeCode.ToString().Replace('_', '.');
                    }
                    else {
                        persistence.Serialize(null, attributeCode, null);
                    }
                    // Codes past the end of attributeTypes (43 entries) have no known type, so
                    // only their code, in binary, is written for them and no value.
                    if ((int)attributeCode >= attributeTypes.Length) {
                        continue;
                    }
                    SerializeAttr(saving, persistence, name, ref value, attributeTypes[(int) attributeCode]);
                }
            }
            else {
                // Loading replaces all overrides: the existing table is cleared, not merged.
                if (this.attributesTable != null) {
                    this.attributesTable.Clear();
                }
                else {
                    this.attributesTable = new Hashtable();
                }
                attributesCount = 0;
                if (xml) {
                    // XML has no count, so every code with a type entry is probed by name.
                    // SerializeAttr returns true only for codes found in the input.
                    attributesCount = attributeTypes.Length;
                }
                else {
                    persistence.Serialize(null, ref attributesCount, 0);
                }
                for (int i = 0; i < attributesCount; i++) {
                    attributeCode = AttributeCode.BarShape;
                    value = null;
                    if (xml) {
                        attributeCode = (AttributeCode)i;
                        name = attributeCode.ToString().Replace('_', '.');
                        if (SerializeAttr(saving, persistence, name, ref value, attributeTypes[i])) {
                            if (value == null) {
                                RemoveAttribute(attributeCode);
                            }
                            else {
                                // XML loads go through SetAttribute and RemoveAttribute, so mask
                                // flags are set, or delayed while no ambient is attached, and
                                // repaints are requested.
                                SetAttribute(attributeCode, value);
                            }
                        }
                    }
                    else {
                        // Binary loads read the code from the stream and write the value straight
                        // into the table. This bypasses SetAttribute, so no mask flags or repaints
                        // result; MergeMultiFlags can add the flags later. A code without a type
                        // entry is read and then dropped.
                        attributeCode = (AttributeCode)persistence.Serialize(null, attributeCode, null);
                        if ((int)attributeCode < attributeTypes.Length) {
                            SerializeAttr(saving, persistence, null, ref value, attributeTypes[(int) attributeCode]);
                            this.attributesTable[attributeCode] = value;
                        }
                    }
                }
                if (this.attributesTable != null && this.attributesTable.Count == 0) {
                    this.attributesTable = null;
                }
            }
        }

        /// <summary>
        /// Serializes one value in either direction, with its shape chosen by attributeType. When
        /// loading it returns whether a value was read, and on success it replaces value. Callers
        /// pass the current value when saving and null when loading.
        /// </summary>
        private static bool SerializeAttr(bool saving, IPersistBase persistence, string name, ref object value, Type attributeType) {
            bool result = false;
            if (attributeType == typeof(short)) {
                short value2 = saving ? (short)value : (short)0;
                // The default argument is always one more than the value, so it never equals the
                // value being saved.
                result = persistence.Serialize(name, ref value2, (short)(value2 + 1));
                if (result) {
                    value = value2;
                }
                return result;
            }
            if (attributeType == typeof(bool)) {
                bool value2 = saving ? (bool)value : false;
                // Negating the value likewise makes the default always differ from it.
                result = persistence.Serialize(name, ref value2, !value2);
                if (result) {
                    value = value2;
                }
                return result;
            }
            if (attributeType == typeof(Color)) {
                Color value2 = saving ? (Color)value : Color.Black;
                result = persistence.Serialize(name, ref value2);
                if (result) {
                    value = value2;
                }
                return result;
            }
            if (attributeType == typeof(string)) {
                string value2 = saving ? (string)value : null;
                result = persistence.Serialize(name, ref value2);
                if (result) {
                    value = value2;
                }
                return result;
            }
            if (attributeType == typeof(Image)) {
                Image value2 = saving ? (Image)value : null;
                result = persistence.Serialize(name, ref value2);
                if (result) {
                    value = value2;
                }
                return result;
            }
            if (attributeType == typeof(Font)) {
                Font value2 = saving ? (Font)value : null;
                result = persistence.Serialize(name, ref value2);
                if (result) {
                    value = value2;
                }
                return result;
            }
            if (attributeType == typeof(System.Drawing.Point)) {
                System.Drawing.Point value2 = saving ? (System.Drawing.Point)value : System.Drawing.Point.Empty;
                result = persistence.Serialize(name, ref value2);
                if (result) {
                    value = value2;
                }
                return result;
            }
            if (attributeType.IsEnum) {
                Enum value2;
                if (saving) {
                    value2 = (Enum)value;
                }
                else {
                    // When loading, the starting value is the enum's first declared member, and
                    // Unset is passed as the default. The result counts as read only when a
                    // non-null object is returned that is not the instance passed in.
                    value2 = (Enum)Enum.Parse(attributeType, Enum.GetNames(attributeType)[0]);
                }
                value = persistence.Serialize(name, value2, SerializeSentinel.Unset);
                return value != null && value2 != value;
            }
            if (attributeType == typeof(object)) {
                // A value typed object is stored as its ToString text, so after a load it comes
                // back as a string, not as the original object.
                string value2 = saving ? value.ToString() : null;
                result = persistence.Serialize(name, ref value2);
                if (result) {
                    value = value2;
                }
                return result;
            }
            // In binary form every remaining type, including links and axes, is handed to the
            // object serializer as a whole.
            if (0 == (persistence.Flags & PersFlags.XmlName)) {
                value = persistence.Serialize(name, value, null, ObjFlags.XmlName);
                return true;
            }
            // In XML, non-axis objects such as links are also serialized whole, but with flags 0.
            if (!attributeType.IsSubclassOf(typeof(Axis))) {
                value = persistence.Serialize(name, value, null, 0);
                return true;
            }
            // Axes can't be stored as objects in XML, so only their index and, for AxisY, the pane
            // index are written. An AxisX keeps pane 0.
            int index = 0;
            int pane = 0;
            if (saving) {
                Axis axis = (Axis)value;
                index = axis.Index;
                AxisY axisY = axis as AxisY;
                if (axisY != null) {
                    pane = axisY.Pane.Index;
                }
            }
            bool found = persistence.Serialize(name, ref index, 0);
            // Only an AxisY writes a pane, so its pane also shows a saved override at index 0.
            found |= persistence.Serialize("Pane", ref pane, 0) && attributeType == typeof(AxisY);
            if (!saving) {
                if (!found) {
                    return false;
                }
                // The loaded placeholder puts the pane in the series slot and the axis index in
                // the point slot. SetAmbient later swaps it for the real axis.
                value = new SeriesPointIndex(pane, index);
            }
            return true;
        }

        protected internal int Series {
            get { return this.series; }
            set { this.series = value; }
        }

        internal int Point {
            get { return this.point; }
            set { this.point = value; }
        }

        internal void Repaint(RepaintFlags flags) {
            if (this.ambient != null) {
                this.ambient.Repaint(flags);
            }
        }

        /// <summary>
        /// Created on first access with this object as owner, so border settings are read and
        /// written through this point's attribute table.
        /// </summary>
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BorderAttributes Border {
            get {
                if (this.borderAttributes == null) {
                    this.borderAttributes = new BorderAttributes(this);
                }
                return this.borderAttributes;
            }
        }

        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LineAttributes Line {
            get {
                if (this.lineAttributes == null) {
                    this.lineAttributes = new LineAttributes(this);
                }
                return this.lineAttributes;
            }
        }

        /// <summary>
        /// Controls the shape used to render a data series.  Bar charts can be rendered in the following ways:
        /// <UL>
        /// <LI><B>Bar </B>
        /// - (Default) renders the chart data as vertical bars.</LI>
        /// <LI><B>Cylinder </B>
        /// - Renders the chart data as cylinders.</LI>
        /// <LI><B>Pyramid </B>
        /// - Renders the chart data as pyramids.</LI>
        /// <LI><B>Cone </B>
        /// - Renders the chart data as cones.</LI>
        /// <LI><B>Thermometer </B> - Renders the chart data as vertical bars with a round end. </LI>
        /// <LI><B>Funnel</B> - Renders the chart data in funnels. </LI>
        /// <LI><B>CandleLight</B> - Used only in financial charts, renders the chart data as interchanging light "sticks."  </LI>
        /// <LI><B>CandleDark</B> - Used only in financial charts, renders the chart data as interchanging dark "sticks." </LI>
        /// </UL>
        /// </summary>
        [NotifyParentProperty(true)]
        public BarShape BarShape {
            get {
                return (BarShape)GetAttribute(AttributeCode.BarShape, true);
            }
            set {
                SetAttribute(AttributeCode.BarShape, value);
                // The setter's repaint comes on top of SetAttribute's view update.
                Repaint(RepaintFlags.UpdateData);
            }
        }

        [NotifyParentProperty(true)]
        public FillMode FillMode {
            get {
                return (FillMode)GetAttribute(AttributeCode.FillMode, true);
            }
            set {
                SetAttribute(AttributeCode.FillMode, value);
                Repaint(RepaintFlags.SwitchMode | RepaintFlags.UpdateData);
            }
        }
        /// <summary>
        /// Controls the shape used to render a data series in a LineMarker chart.  LineMarker charts support all
        /// <A href="vclrfMarkerShape.htm">MarkerShape</A> types.
        /// </summary>
        [NotifyParentProperty(true)]
        public MarkerShape MarkerShape {
            get {
                return (MarkerShape)GetAttribute(AttributeCode.MarkerShape, true);
            }
            set {
                SetAttribute(AttributeCode.MarkerShape, value);
                Repaint(RepaintFlags.SwitchMode | RepaintFlags.UpdateData);
            }
        }

        /// <summary>
        /// Controls the size used to render a LineMarker.  The default value of this property is 4.
        /// </summary>
        [NotifyParentProperty(true)]
        public short MarkerSize {
            get {
                return (short)GetAttribute(AttributeCode.MarkerSize, true);
            }
            set {
                SetAttribute(AttributeCode.MarkerSize, value);
                Repaint(RepaintFlags.UpdateData);
            }
        }

        [NotifyParentProperty(true)]
        public short Volume {
            get {
                return (short)GetAttribute(AttributeCode.Volume, true);
            }
            set {
                // Clamped to 0..100 before storing: 150 is stored as 100 and -5 as 0.
                SetAttribute(AttributeCode.Volume, Math.Max((short) 0, Math.Min(value, (short) 100)));
                Repaint(RepaintFlags.UpdateData);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image Picture {
            get {
                return (Image)GetAttribute(AttributeCode.Picture, true);
            }
            set {
                // Disposes the previous local picture, never a fallback one, before replacing it,
                // so an image set earlier must not be used by its caller afterwards.
                ChartUtils.Dispose(GetAttribute(AttributeCode.Picture, false));
                SetAttribute(AttributeCode.Picture, value);
                Repaint(RepaintFlags.SwitchMode | RepaintFlags.UpdateData);
            }
        }

        [NotifyParentProperty(true)]
        public virtual Color Color {
            get {
                return (Color)GetAttribute(AttributeCode.Color, true);
            }
            set {
                // Assigning Color.Empty removes the override, so the point returns to the global
                // or palette color.
                SetAttribute(AttributeCode.Color, value.IsEmpty ? null : value);
                Repaint(RepaintFlags.SwitchMode | RepaintFlags.UpdateData);
            }
        }

        [NotifyParentProperty(true)]
        public Color AlternateColor {
            get {
                return (Color)GetAttribute(AttributeCode.AlternateColor, true);
            }
            set {
                // As with Color, an empty value clears the override and the paired default shade
                // applies again.
                SetAttribute(AttributeCode.AlternateColor, value.IsEmpty ? null : value);
                Repaint(RepaintFlags.SwitchMode | RepaintFlags.UpdateData);
            }
        }

        /// <summary>
        /// Controls the pattern of a data series.  
        /// <UL>
        /// <LI><B>ForwardDiagonal </B> - (default for multiple series charts) fills the bars with a forward falling diagonal line. </LI>
        /// <LI><B>BackwardDiagonal </B>- fills the bars with a backward falling diagonal line.</LI>
        /// <LI><B>LargeConfetti </B>- fills the bars with a large confetti pattern.</LI>
        /// <LI><B>SmallConfetti </B>- fills the bars with a small confetti pattern.</LI>
        /// <LI><B>Horizontal </B>- fills the bars with a horizontal line, top to bottom.</LI>
        /// <LI><B>Vertical </B>- fills the bars with a vertical line, left to right.</LI>
        /// <LI><B>None </B>- fills the bars with the series' color.</LI>
        /// <LI><B>Dots </B>- fills the bars with a dotted pattern.</LI>
        /// <LI><B>Dashes </B>- fills the bars with a dashed pattern.</LI>
        /// </UL>
        /// </summary>
        [NotifyParentProperty(true)]
        public HatchStyle Pattern {
            get {
                // The pattern is stored as a short locally; the resolved default may come back
                // as the enum itself, so the value is converted rather than unboxed.
                return (HatchStyle) Convert.ToInt32(GetAttribute(AttributeCode.Pattern, true));
            }
            set {
                // The cast through int and then short matches the short unboxing in the getter;
                // storing a boxed HatchStyle would make that unboxing fail.
                SetAttribute(AttributeCode.Pattern, (short) (int) value);
                Repaint(RepaintFlags.SwitchMode | RepaintFlags.UpdateData);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Link Link {
            get {
                // The first read creates and stores a link, which counts as an override: it sets
                // the mask flag, makes ShouldSerializeLink true and requests a repaint.
                Link link = (Link)GetAttribute(AttributeCode.Link, false);
                if (link == null) {
                    link = GetLink(this, FallBackAttributes != null ? FallBackAttributes.link : null);
                    SetAttribute(AttributeCode.Link, link);
                }
                return link;
                
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public short SeparateSlice {
            get {
                return (short)GetAttribute(AttributeCode.SeparateSlice, true);
            }
            set {
                SetAttribute(AttributeCode.SeparateSlice, value);
                Repaint(RepaintFlags.UpdateData);
            }
        }

        [NotifyParentProperty(true)]
        public string Text {
            get {
                // No fallback is used: null means no text was ever set for this point.
                return (string)GetAttribute(AttributeCode.Text, false);
            }
            set {
                // Null becomes an empty string, so assigning null keeps an override instead of
                // clearing it; it stores an empty text.
                if (value == null) {
                    value = string.Empty;
                }
                SetAttribute(AttributeCode.Text, value);
                Repaint(RepaintFlags.UpdateText | RepaintFlags.UpdateData);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object Tag {
            get {
                return GetAttribute(AttributeCode.Tag, true);
            }
            set {
                SetAttribute(AttributeCode.Tag, value);
                Repaint(RepaintFlags.UpdateData);
            }
        }

        /// <summary>
        /// Provides access to <A href="Crfx7PointLabelAttributes.htm">PointLabelAttributes</A>, which provide more control over how data values within a Series are displayed.
        /// </summary>
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PointLabelAttributes PointLabels {
            get {
                if (this.pointLabelAttributes == null) {
                    this.pointLabelAttributes = new PointLabelAttributes(this);
                }
                return this.pointLabelAttributes;
            }
        }

        /// <summary>
        /// The designer writes a property only when a local override exists; inherited or default
        /// values are not serialized.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeBarShape() {
            return GetAttribute(AttributeCode.BarShape, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeMarkerShape() {
            return GetAttribute(AttributeCode.MarkerShape, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeMarkerSize() {
            return GetAttribute(AttributeCode.MarkerSize, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializePattern() {
            return GetAttribute(AttributeCode.Pattern, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeFillMode() {
            return GetAttribute(AttributeCode.FillMode, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeVolume() {
            return GetAttribute(AttributeCode.Volume, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeAlternateColor() {
            return GetAttribute(AttributeCode.AlternateColor, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeColor() {
            return GetAttribute(AttributeCode.Color, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeText() {
            return GetAttribute(AttributeCode.Text, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeLink() {
            return GetAttribute(AttributeCode.Link, false) != null;
        }

        /// <summary>
        /// Entry i gives the type for (int)AttributeCode i, so its order must match the enum. Codes
        /// beyond the last entry are skipped when saving and dropped when loading.
        /// </summary>
        static PointAttributes() {
            attributeTypes = new System.Type[] {
                typeof(BarShape), typeof(MarkerShape), typeof(short), typeof(Image), typeof(short),
                typeof(short), typeof(DashStyle), typeof(short), typeof(DashStyle), typeof(Color), 
                typeof(StringAlignment), typeof(short), typeof(FillMode), typeof(BorderEffect), 
                typeof(Color), typeof(Color), typeof(Link), typeof(short), typeof(Stacked), typeof(AxisY), typeof(AxisX), 
                typeof(Gallery), typeof(short), typeof(bool), typeof(bool), typeof(bool), typeof(short), 
                typeof(Color), typeof(Color), typeof(Color), typeof(short), typeof(Font), typeof(object), 
                typeof(string), typeof(LineCap), typeof(LineCap), typeof(bool), typeof(Font), typeof(StringAlignment), 
                typeof(System.Drawing.Point), typeof(string), typeof(bool), typeof(bool) };
        }

        /// <summary>
        /// Its -1 member is passed as the default in enum serialization and never appears as an
        /// attribute value.
        /// </summary>
        private enum SerializeSentinel {
            Unset = -1,
        }

    }
}
