namespace DravoTec.WinForms {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using DravoTec.WinForms.Internal;

    /// <summary>
    /// Attributes of one series. Values not set on the series fall back to the chart's global
    /// attributes (Chart.AllSeries); the series may also carry its own gallery type.
    /// </summary>
    public class SeriesAttributes : PointAttributes, ILegendBoxItem, ILegendItem, ICollectionBinding, IRequiresIndex {
        private int originalPosition;
        private int collectionIndex;
        private ConditionalAttributesCollection2 labelsCollection;
        private IGalleryType galleryType;
        private IGalleryTypeEx galleryTypeEx;
        private int galleryIndex;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesAttributes() {
            this.collectionIndex = -1;
        }

        internal SeriesAttributes(IAmbient ambient, int series) : base(ambient) {
            this.Series = series;
            this.Point = -1;
            this.originalPosition = series;
            this.collectionIndex = -1;
        }

        void IRequiresIndex.SetIndex(int index) {
            this.collectionIndex = index;
        }

        void ICollectionBinding.SetLabelsItemsCollection(ConditionalAttributesCollection2 labelCollection) {
            this.labelsCollection = labelCollection;
        }

        PointAttributes ILegendItem.Attributes {
            get { return this; }
        }

        /// <summary>
        /// Called by the series collection after the item got its ambient and index: the item
        /// then stands for the series at that index.
        /// </summary>
        internal void UpdateFromCollection() {
            // A new item stands for the series at its index; an item moved inside the collection
            // keeps its series, so the chart sees the new drawing order.
            if (this.collectionIndex >= 0 && this.Series < 0) {
                this.Series = this.collectionIndex;
                this.originalPosition = this.collectionIndex;
            }
            this.Point = -1;
        }

        /// <summary>
        /// The index the series had when it was added; the series order can be changed and reset
        /// back to it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int OriginalPosition {
            get { return this.originalPosition; }
            set { this.originalPosition = value; }
        }

        private bool IsGlobal {
            get { return this is GlobalAttributes; }
        }

        protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue) {
            // Text changes are passed on to the collection, which keeps the legend sizes.
            if (attributeCode == AttributeCode.Text && this.labelsCollection != null) {
                this.labelsCollection.AssignTo(this.collectionIndex, (string)attributeValue);
            }
            if (attributeCode == AttributeCode.Gallery && !IsGlobal) {
                // A new gallery value needs its gallery type looked up again.
                this.galleryType = null;
                this.galleryTypeEx = null;
            }
            return base.SetAttribute(attributeCode, attributeValue);
        }

        protected internal override bool RemoveAttribute(AttributeCode attributeCode) {
            if (attributeCode == AttributeCode.Gallery && !IsGlobal) {
                this.galleryType = null;
                this.galleryTypeEx = null;
            }
            return base.RemoveAttribute(attributeCode);
        }

        /// <summary>
        /// Resolves a value from this series' overrides and, failing those, from the global
        /// attributes, using the given indices for palette defaults.
        /// </summary>
        protected internal object GetAttribute(AttributeCode attributeCode, int indexForGlobalFill, int indexForGlobalMarker, IUIObject picker) {
            object value = GetAttribute(attributeCode, false);
            if (value != null) {
                return value;
            }
            return ResolveAttribute(attributeCode, indexForGlobalFill, indexForGlobalMarker, picker);
        }

        /// <summary>
        /// Copies the overrides and, when the series has its own gallery, its gallery type.
        /// </summary>
        public override bool Apply(AttributesBase attributes) {
            bool applied = base.Apply(attributes);
            if (!IsGlobal && GetAttribute(AttributeCode.Gallery, false) != null) {
                IGalleryType gt = this.GalleryType;
                if (gt != null) {
                    attributes.galleryType = gt;
                    attributes.galleryTypeEx = this.GalleryTypeEx;
                    attributes.galleryIndex = this.GalleryIndex;
                    attributes.typeProp = gt.GetProperties(attributes.galleryIndex);
                }
            }
            return applied;
        }

        /// <summary>
        /// Stores the gallery type used by this series (or, for the global attributes, by the
        /// chart).
        /// </summary>
        internal void SetGalleryType(Gallery gallery, int galleryOrder, IGalleryType gt, IGalleryTypeEx gEx) {
            if (IsGlobal) {
                // Without a given type the chart's default type object for the gallery is used.
                if (gt == null) {
                    ((GlobalAttributes)this).GetGalleryType(gallery, out gt, out gEx);
                }
                this.SetAttribute(AttributeCode.Gallery, gallery);
            }
            else {
                // Without a given type the series looks the type up when it is first needed.
                base.SetAttribute(AttributeCode.Gallery, gallery);
            }
            this.galleryType = gt;
            this.galleryTypeEx = gEx;
            this.galleryIndex = galleryOrder;
        }

        private void ResolveGalleryType() {
            if (this.galleryType != null || IsGlobal) {
                return;
            }
            object gallery = GetAttribute(AttributeCode.Gallery, false);
            if (gallery == null) {
                return;
            }
            GlobalAttributes global = FallBackAttributes != null ? FallBackAttributes.source as GlobalAttributes : null;
            if (global == null) {
                return;
            }
            Gallery g = (Gallery)gallery;
            IGalleryType gt = null;
            IGalleryTypeEx gtEx = null;
            int order = (int)g;
            if (g > Gallery.Gantt) {
                // Extension galleries are found by their gallery value among the extensions.
                Chart chart = Ambient as Chart;
                if (chart != null && chart.ShouldSerializeExtensions()) {
                    gt = chart.Extensions.GetGallery((int)g, out order);
                    gtEx = gt as IGalleryTypeEx;
                }
                if (gt == null) {
                    return;
                }
            }
            else {
                global.GetGalleryType(g, out gt, out gtEx);
            }
            this.galleryType = gt;
            this.galleryTypeEx = gtEx;
            this.galleryIndex = order;
        }

        internal IGalleryType GalleryType {
            get {
                if (IsGlobal) {
                    return this.galleryType;
                }
                ResolveGalleryType();
                if (this.galleryType != null || FallBackAttributes == null) {
                    return this.galleryType;
                }
                return FallBackAttributes.galleryType;
            }
        }

        internal IGalleryTypeEx GalleryTypeEx {
            get {
                if (IsGlobal) {
                    return this.galleryTypeEx;
                }
                ResolveGalleryType();
                if (this.galleryType != null || FallBackAttributes == null) {
                    return this.galleryTypeEx;
                }
                return FallBackAttributes.galleryTypeEx;
            }
        }

        internal int GalleryIndex {
            get {
                if (IsGlobal) {
                    return this.galleryIndex;
                }
                ResolveGalleryType();
                if (this.galleryType != null || FallBackAttributes == null) {
                    return this.galleryIndex;
                }
                return FallBackAttributes.galleryIndex;
            }
        }

        internal GalleryProp TypeProp {
            get {
                IGalleryType gt = this.GalleryType;
                if (gt == null) {
                    return GalleryProp.None;
                }
                return gt.GetProperties(this.GalleryIndex);
            }
        }

        /// <summary>
        /// The number of consecutive series the gallery of this series paints as one group.
        /// </summary>
        internal int RequiredSeries {
            get {
                IGalleryType gt = this.GalleryType;
                if (gt == null) {
                    return 1;
                }
                return Math.Max(1, gt.GetNumSeries(this.GalleryIndex));
            }
        }

        /// <summary>
        /// The size of the block of series this series belongs to: the series its gallery needs
        /// for one item, one when the gallery paints series on their own.
        /// </summary>
        internal int GetStackedMax() {
            return this.RequiredSeries;
        }

        /// <summary>
        /// Draws this series after (in front of) all the others.
        /// </summary>
        public void BringToFront() {
            SeriesAttributesCollection collection = this.labelsCollection as SeriesAttributesCollection;
            if (collection != null) {
                collection.MoveItem(this, true);
            }
        }

        /// <summary>
        /// Draws this series before (behind) all the others.
        /// </summary>
        public void SendToBack() {
            SeriesAttributesCollection collection = this.labelsCollection as SeriesAttributesCollection;
            if (collection != null) {
                collection.MoveItem(this, false);
            }
        }

        internal void FlagChange(RepaintFlags flags) {
            Repaint(flags);
        }

        /// <summary>
        /// Releases the values held by the series.
        /// </summary>
        public new void Dispose() {
            base.Dispose();
        }

        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.All)]
        public Gallery Gallery {
            get {
                return (Gallery)GetAttribute(AttributeCode.Gallery, true);
            }
            set {
                GlobalAttributes global = FallBackAttributes != null ? FallBackAttributes.source as GlobalAttributes : null;
                if (global != null && !IsGlobal) {
                    global.ApplySeriesGallery(this, value, true);
                }
                else {
                    SetAttribute(AttributeCode.Gallery, value);
                    Repaint(RepaintFlags.BarsLine | RepaintFlags.DrawValues | RepaintFlags.DrawVertValues | RepaintFlags.Legend);
                }
            }
        }

        /// <summary>
        /// Whether the series is stacked on the series before it; the kind of stacking comes from
        /// the chart (AllSeries.Stacked).
        /// </summary>
        [NotifyParentProperty(true)]
        public bool Stacked {
            get {
                return (Stacked)GetAttribute(AttributeCode.Stacked, true) != DravoTec.WinForms.Stacked.No;
            }
            set {
                Stacked stacked = DravoTec.WinForms.Stacked.No;
                if (value) {
                    stacked = FallBackAttributes != null && FallBackAttributes.stacked != DravoTec.WinForms.Stacked.No ? FallBackAttributes.stacked : DravoTec.WinForms.Stacked.Normal;
                }
                SetAttribute(AttributeCode.Stacked, stacked);
                Repaint(RepaintFlags.DrawManual | RepaintFlags.BarsLine | RepaintFlags.DrawValues | RepaintFlags.DrawVertValues | RepaintFlags.Legend);
            }
        }

        [NotifyParentProperty(true)]
        [DefaultValue(true)]
        public bool Visible {
            get {
                return (bool)GetAttribute(AttributeCode.Visible, true);
            }
            set {
                SetAttribute(AttributeCode.Visible, value);
                Repaint(RepaintFlags.Scales | RepaintFlags.BarsLine | RepaintFlags.DrawValues | RepaintFlags.DrawVertValues | RepaintFlags.Legend);
            }
        }

        [NotifyParentProperty(true)]
        public short MarkerStep {
            get {
                return (short)GetAttribute(AttributeCode.MarkerStep, true);
            }
            set {
                SetAttribute(AttributeCode.MarkerStep, Math.Max((short)1, value));
                Repaint(RepaintFlags.UpdateData);
            }
        }

        [NotifyParentProperty(true)]
        public BorderEffect BorderEffect {
            get {
                return (BorderEffect)GetAttribute(AttributeCode.Border_Effect, true);
            }
            set {
                SetAttribute(AttributeCode.Border_Effect, value);
                Repaint(RepaintFlags.UpdateData);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public AxisX AxisX {
            get {
                return (AxisX)GetAttribute(AttributeCode.AxisX, true);
            }
            set {
                SetAttribute(AttributeCode.AxisX, value);
                Repaint(RepaintFlags.Scales | RepaintFlags.BarsLine | RepaintFlags.DrawValues | RepaintFlags.DrawVertValues);
            }
        }

        [Browsable(false)]
        public AxisY AxisY {
            get {
                return (AxisY)GetAttribute(AttributeCode.AxisY, true);
            }
            set {
                SetAttribute(AttributeCode.AxisY, value);
                Repaint(RepaintFlags.Scales | RepaintFlags.BarsLine | RepaintFlags.DrawValues | RepaintFlags.DrawVertValues);
            }
        }

        /// <summary>
        /// The pane the series is drawn in: the pane of its Y axis. Setting a pane moves the series
        /// to that pane's main Y axis; null returns it to the chart's main Y axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Pane Pane {
            get {
                AxisY axisY = this.AxisY;
                return axisY != null ? axisY.Pane : null;
            }
            set {
                this.AxisY = value != null ? value.AxisY : null;
            }
        }

        /// <summary>A series put on an axis of its own (the secondary Y axis, a pane's axis) writes it.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeAxisY() {
            return GetAttribute(AttributeCode.AxisY, false) is AxisY;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeGallery() {
            return GetAttribute(AttributeCode.Gallery, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeMarkerStep() {
            return GetAttribute(AttributeCode.MarkerStep, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeStacked() {
            return GetAttribute(AttributeCode.Stacked, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVisible() {
            return GetAttribute(AttributeCode.Visible, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBorderEffect() {
            return GetAttribute(AttributeCode.Border_Effect, false) != null;
        }

        /// <summary>
        /// The series text, or the numbered series caption when it has none.
        /// </summary>
        public override string ToString() {
            string text = this.Text;
            if (!string.IsNullOrEmpty(text)) {
                return text;
            }
            if (Ambient != null) {
                return string.Format(Ambient.Culture, Ambient.GetStringFromTable("LegMask.Series"), this.originalPosition + 1);
            }
            return "Series " + (this.originalPosition + 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
