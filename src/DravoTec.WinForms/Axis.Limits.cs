/*
 * Manages chart axes, the limits of their scales, and how they are shown and persisted. Each axis
 * keeps its limits in scaleMinimum and scaleMaximum, and uses the sentinels double.MaxValue and
 * -double.MaxValue to mean "unset". An AutoScale style bit decides whether those limits are
 * computed or fixed. Value and pixel conversions use the ambient's ScaleInfo, so they need Ambient
 * to be set. AxisCollection keeps a main axis at index 0 in every case: its constructor adds it,
 * removal of index 0 is ignored, Clear re-adds it and Insert moves index 0 to 1. Layout, painting
 * and hit testing walk the axes in collection order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using System.Globalization;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Represents an axis used for data plotting.
    /// </summary>
    /// <remarks>
    /// This class is abstract because axes must be of type <see cref="AxisX"/> (horizontal) or <see cref="AxisY"/> (vertical).
    /// </remarks>
    public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable {
        /// <summary>
        /// Gets or sets the maximum displayed value on the axis.
        /// </summary>
        /// <remarks>
        /// Use <see cref="Chart.AxisY.Max"/> to control the maximum value on the vertical axis (y). <see cref="Chart.AxisX.Max"/> is used to control the maximum value on the horizontal axis (x).
        /// If this value is not specified <see cref="Chart"/> will determine the maximum value automatically.
        /// </remarks>
        [EldevexDescription("Axis.Max")]
        [TypeConverter(typeof(MinMaxConverter))]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.All)]
        public double Max {
            // While the axis is auto-scaled this can return the -double.MaxValue sentinel rather
            // than a real limit.
            get { return scaleMaximum; }
            set {
                // A value that IsValidValue accepts becomes a fixed limit and clears AutoScale.
                // Any other value restores the unset sentinel and turns AutoScale back on.
                // AutoScale is one bit for the whole axis, so it is shared with the minimum.
                if (IsValidValue(value))
                {
                    scaleMaximum = value;
                    axisStyles &= ~AxisStyles.AutoScale;
                }
                else
                {
                    scaleMaximum = -double.MaxValue;
                    axisStyles |= AxisStyles.AutoScale;
                }

                // Ambient is null until the axis is attached to a chart, so the designer repaint
                // is skipped for a detached axis.
                if (Ambient != null && Ambient.DesignMode)
                    Repaint(RepaintFlags.Designer);

                // Margins are invalidated on every assignment, whether the value was accepted or
                // not.
                InvalidateMargins();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the axis is drawn.
        /// </summary>
        [EldevexDescription("Axis.Visible")]
        [NotifyParentProperty(true)]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                // Visibility is stored inverted, as the Hide style bit.
                return (axisStyles & AxisStyles.Hide) == 0;
            }
            set
            {
                SetStyle(AxisStyles.Hide, !value);
                // Repaints with this axis's own repaintFlags plus Customs, so custom elements are
                // redrawn too.
                Repaint(repaintFlags | RepaintFlags.Customs);
            }
        }

        /// <summary>
        /// Gets the <see cref="ValueFormat"/> object that is used to format the axis' labels' data values.
        /// </summary>
        /// <remarks>
        /// Set this object's <see cref="ValueFormat.Mask"/> property to specify a custom data format mask.
        /// </remarks>
        [EldevexDescription("Axis.LabelsFormat")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        public ValueFormat LabelsFormat { get { return valueFormat; } }

        /// <summary>
        /// Gets the <see cref="Title"/> that is used to describe the data ploted on this axis.
        /// </summary>
        [EldevexDescription("Axis.Title")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public Title Title {
            get {
                // The title is created on first access. If Ambient is null at that moment, the
                // title is returned without dock, ambient or owner. Later calls won't wire it,
                // because titleBlock is no longer null.
                if (titleBlock == null)
                {
                    titleBlock = new Title();
                    if (Ambient != null)
                    {
                        // The dock is applied from the ambient scale info before the ambient and
                        // owner are attached, and only then is a legend repaint requested.
                        ApplyTitleDock(Ambient.ScaleInfo);
                        AmbientUtils.SetAmbient(titleBlock, Ambient);
                        titleBlock.Owner = this;
                        Repaint(RepaintFlags.Legends | repaintFlags);
                    }
                }
                return titleBlock;
            }
            set {
                // The assigned title is stored as given, without ambient or owner wiring.
                // Assigning null makes the next get build a fresh title.
                titleBlock = value;
                Repaint(RepaintFlags.Customs);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the value zero should forced to be displayed in the axis.
        /// </summary>
        [EldevexDescription("Axis.ForceZero")]
        [DefaultValue(true)]
        [NotifyParentProperty(true)]
        public bool ForceZero
        {
            get
            {
                // ForceZero has no field of its own; it is the ForceZero bit in axisStyles.
                return HasStyle(AxisStyles.ForceZero);
            }
            set
            {
                SetStyle(AxisStyles.ForceZero, value);
            }
        }

        /// <summary>
        /// Gets or sets the position where the axis is drawn along its <see cref="AxisSection"/>.
        /// </summary>
        [NotifyParentProperty(true)]
        [EldevexDescription("Axis.Position")]
        public AxisPosition Position {
            get { return axisPosition; }
            set { 
                axisPosition = value;
                // Changing the position affects texts, resources and computed styles, but the
                // repaint is limited to this axis through SelfOnly.
                Repaint(RepaintFlags.Texts | RepaintFlags.Resources | RepaintFlags.SelfOnly | RepaintFlags.CalcStyles | RepaintFlags.Customs);
            }
        }

        /// <summary>
        /// Returns the pixel distance given a unit distance.
        /// </summary>
        /// <param name="distance">the unit distance</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DistanceToPixel(double distance)
        {
            // Scales the distance with ToScale, multiplies by pixelOffset and rounds by adding 0.5
            // before the int cast truncates toward zero. For example, 2.3 gives 2.8, then 2; 2.6
            // gives 3.1, then 3; -2.6 gives -2.1, then -2.
            return (int)(ToScale(distance) * pixelOffset + 0.5);
        }

        /// <summary>
        /// Returns the pixel distance for a given value.
        /// </summary>
        /// <param name="value">the value</param>
        /// <returns></returns>
        public int ValueToPixel(double value)
        {
            // Ambient must be non-null here, since its ScaleInfo is read directly.
            return ValueToPixel(Ambient.ScaleInfo, value);
        }

        /// <summary>
        /// Returns the unit value of a pixel.
        /// </summary>
        /// <param name="pixel">the pixel index</param>
        /// <returns></returns>
        public double PixelToValue(int pixel)
        {
            // The inverse of ValueToPixel, done against the same ambient scale info.
            return PixelToValue(Ambient.ScaleInfo, pixel);
        }

        /// <summary>
        /// Use this method to recompute the axis' minimum and maximum limits.
        /// </summary>
        public void ResetScale()
        {
            // Both limits go back to their unset sentinels, so ShouldSerializeMin and
            // ShouldSerializeMax return false until a limit is set again.
            scaleMinimum = double.MaxValue;
            scaleMaximum = -double.MaxValue;
            axisStyles |= AxisStyles.AutoScale;
            Repaint(repaintFlags | RepaintFlags.Customs);
        }

        /// <summary>
        /// Use this method to adjust the axis' minimum and maximum values, so that they fit 
        /// all the data objects plotted along this axis.
        /// </summary>
        public void AdjustScale()
        {
            bool isMinGreaterThanMax;
            // AutoScale is set before the early return, so automatic scaling stays on even when
            // there is nothing to adjust.
            axisStyles |= AxisStyles.AutoScale;

            // A minimum still at double.MaxValue means no limits are known yet. In that case the
            // method returns without adjusting or repainting.
            if (scaleMinimum == double.MaxValue)
                return;

            // A reversed axis (min greater than max) is swapped into ascending order for
            // AdjustRange, then swapped back to keep its direction. For example, min 100 and max 0
            // are adjusted as 0..100 and stored back as max..min.
            isMinGreaterThanMax = scaleMinimum > scaleMaximum;
            if (isMinGreaterThanMax)
                ChartUtils.Swap(ref scaleMinimum, ref scaleMaximum);

            // The value source is updated from the ambient scale info before AdjustRange runs on
            // the axis's own scaleInfo.
            UpdateValueSource(Ambient.ScaleInfo);
            scaleInfo.AdjustRange(ref scaleMinimum, ref scaleMaximum);

            if (isMinGreaterThanMax)
                ChartUtils.Swap(ref scaleMinimum, ref scaleMaximum);

            Repaint(repaintFlags | RepaintFlags.Customs);
        }

        /// <summary>
        /// Gets the axis' orientation. Can be <see cref="AxisFlags.Horizontal"/> or <see cref="AxisFlags.Vertical"/>.
        /// </summary>
        /// <seealso cref="AxisX"/>
        /// <seealso cref="AxisY"/>
        protected internal virtual AxisFlags Flags { get { return 0; } }

        /// <summary>
        /// Returns the distance passed in an adjusted distance derived from how the axis is placed.
        /// </summary>
        /// <param name="xyDist"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        protected internal virtual int GetDistance(int xyDist, int point) {
            // The base implementation ignores point and returns the distance unchanged.
            return xyDist;
        }

        /// <summary>
        /// Apply subclass specific attributes, override <see cref="System.Drawing.Color"/>, floor/back etc.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        protected internal virtual AttributesBase ApplyAttributes(AttributesBase attributes) {
            // The base implementation applies nothing and returns null.
            return null;
        }

        /// <summary>
        /// Use this method to check whether the lower limit of the axis has been set. For internal use only.
        /// </summary>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeMin()
        {
            // True only when the axis is not auto-scaled and the minimum differs from its
            // double.MaxValue sentinel.
            return (axisStyles & AxisStyles.AutoScale) == 0 && scaleMinimum != double.MaxValue;
        }

        /// <summary>
        /// Use this method to check whether the upper limit of the axis has been set. For internal use only.
        /// </summary>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeMax()
        {
            // True only when the axis is not auto-scaled and the maximum differs from its
            // -double.MaxValue sentinel.
            return (axisStyles & AxisStyles.AutoScale) == 0 && scaleMaximum != -double.MaxValue;
        }

        /// <summary>
        /// Use this method to check whether the axis position has been set. For internal use only.
        /// </summary>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePosition()
        {
            // The first axis is expected at Near and any other axis away from Near. Position is
            // serialized only when it differs from that expectation.
            return IsFirstAxis() == (axisPosition != AxisPosition.Near);
        }

        private enum AxisKind
        {
            Primary,
            Secondary,
            Tertiary,
            Quaternary,
            Quinary,
            Horizontal2 = Secondary,
            TwoLevels = Tertiary,
            Diagonal = Quaternary,
            Vertical2 = Quinary,
        }
    }

    /// <summary>
    /// Represents a horizontal axis used for data plotting.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AxisX : Axis {
        /// <summary>
        /// Constructs a new instance of the object.
        /// </summary>
        public AxisX()
            : this(false) {
        }

        /// <summary>
        /// Horizontal axes pass false as the first base argument; AxisY passes true.
        /// </summary>
        internal AxisX(bool mainAxis) : base(false, mainAxis) {
        }

        /// <summary>
        /// Returns a string representing the current object.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Index 0 and 1 get fixed names; higher indexes are shown one-based, so Index 2 gives
            // "X Axis #3". InvariantCulture keeps the number format the same in every culture.
            if (Index == 0)
                return "Main X Axis";
            else if (Index == 1)
                return "Secondary X Axis";
            else
                return string.Format(CultureInfo.InvariantCulture, "X Axis #{0}", Index + 1);
        }
    }

    /// <summary>
    /// Represents a vertical axis used for data plotting.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AxisY : Axis {
        /// <summary>
        /// Null until SetPane is called, which AxisYCollection does for every axis it holds.
        /// </summary>
        Pane pane;

        /// <summary>
        /// Vertical axes pass true as the first base argument, where AxisX passes false.
        /// </summary>
        internal AxisY(bool mainAxis) : base(true, mainAxis) {
        }

        /// <summary>
        /// Constructs a new instance of an AxisY object.
        /// </summary>
        public AxisY() : this(false) {
        }

        /// <summary>
        /// Constructs a new instance of an AxisY object at a given index.
        /// </summary>
        /// <remarks>
        /// You should only use this constructor if you are sure the index of the axis does not conflict with any other axes.
        /// </remarks>
        public AxisY(int index) : this(false) {
            ((IRequiresIndex)this).SetIndex(index);
        }

        /// <summary>
        /// Can return null for an axis that was never placed in an AxisYCollection.
        /// </summary>
        internal override Pane GetPane() {
            return pane;
        }

        /// <summary>
        /// Returns a string representing the current object.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Same naming scheme as AxisX: Index 3 gives "Y Axis #4".
            if (Index == 0)
                return "Main Y Axis";
            else if (Index == 1)
                return "Secondary Y Axis";
            else
                return string.Format(CultureInfo.InvariantCulture, "Y Axis #{0}", Index + 1);
        }

        /// <summary>
        /// Returns the pane this axis belongs to.
        /// </summary>
        /// <remarks>
        /// This property is not available at design time.
        /// </remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Pane Pane { get { return pane; } }

        /// <summary>
        /// Only stores the reference; the pane is not told about the axis.
        /// </summary>
        internal void SetPane(Pane p) { pane = p; }
    }


    /// <summary>
    /// A collection of <see cref="Axis"/>.
    /// </summary>
   public abstract class AxisCollection : RequiresAmbientCollection, IListPersist {
        /// <summary>
        /// Create a new main axis of the correct type.
        /// </summary>
        /// <returns></returns>
        protected abstract Axis NewMainAxis();

        /// <summary>
        /// NewMainAxis is a virtual call made from this constructor, so it runs before the derived
        /// constructor body. For AxisYCollection this means the pane field is still unassigned when
        /// the main axis is added.
        /// </summary>
        internal AxisCollection(IAmbient ambient) : base(ambient, true, RepaintFlags.Texts | RepaintFlags.Resources | RepaintFlags.SelfOnly | RepaintFlags.CalcStyles | RepaintFlags.InitialData | RepaintFlags.SizeDependent | RepaintFlags.Data | RepaintFlags.Render) {
            //add the mandatory main axis
            Axis axis = NewMainAxis();
            Add(axis);
        }

        int IListPersist.GetIndexes(out string[] save) {
            // Persistence identifies each axis by a single key named "index".
            save = new string[] { "index" };
            return 1;
        }

        void IListPersist.SetItem(int[] indexes, object item) {
            // The persisted indexes are ignored here; the item goes through Add, so an axis with
            // Index 0 replaces the main axis instead of being appended.
            Add((Axis)item);
        }

        void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object leftover) {
            // The index comes from Axis.Index. A null item leaves it at 0, and the whole item is
            // passed back as leftover.
            indexes = new int[1];
            leftover = item;
            if (item != null)
                indexes[0] = ((Axis)item).Index;
        }

        object IListPersist.ItemFromIndex(int[] indexes) {
            int index = indexes[0];            
            // At most one axis is appended per call, and it goes through base.Add so the index-0
            // rule is skipped. For example, with Count 1 and index 1 a new axis is added and
            // this[1] is returned, so indexes loaded in ascending order fill the collection one by
            // one.
            if (index >= Count)
                base.Add(NewItem());

            return this[index];
        }

        internal void LayoutAxes(ScaleInfoBase scaleInfoBase, IGraphicsEx tempG, RepaintFlags flags, ref Rectangle area) {
            // Each axis shrinks innerArea in turn, so earlier axes take the outer positions and
            // later ones lie inside them. Afterwards area is clipped to what is left.
            Rectangle innerArea = area;
            foreach (Axis axis in this) {
                axis.DrawAxis(scaleInfoBase, tempG, ref innerArea, flags);
            }
            ChartUtils.ClipTo(out area, ref innerArea);
        }

        internal AxisPaint PaintAxes(SeriesPainter paintContext, Rectangle[] areaAndSections, AxisPaint axisPaint) {
            // The results of all axes are OR-combined. The requested updates and sections that
            // each axis returns are not used by the caller.
            AxisPaint paint = AxisPaint.None;
            RepaintFlags rquestedUpdate = 0;
            AxisSection section;
            foreach (Axis axis in this) {
                paint |= axis.PaintAxis(paintContext, areaAndSections, ref rquestedUpdate, axisPaint, out section);
            }
            return paint;
        }

        internal void InitializeAxes(SeriesPainter paintContext) {
                // Every axis prepares its sections through PaintSections, in collection order.
                foreach (Axis axis in this) {
                    axis.PaintSections(paintContext);
                }
        }

        internal IUIObject HitTestAxes(SeriesPainter paintContext, Rectangle[] areaAndSections, int X, int Y, bool exceptHidden) {
            RepaintFlags requestedUpdate = 0;
            // The first axis that reports a hit wins, so collection order (main axis first) gives
            // hit priority.
            foreach (Axis axis in this) {
                IUIObject obj = axis.GetHitObject(paintContext, X, Y, areaAndSections, ref requestedUpdate, exceptHidden);
                if (obj != null)
                    return obj;
            }
            return null;
        }

        /// <summary>
        /// Removes the axis at the given index.
        /// </summary>
        /// <remarks>
        /// The 0 index cannot be removed as the main axis can never be removed. Any attempt to do so will cause complete silence instead of an exception being thrown.
        /// </remarks>
        public override void RemoveAt(int index) {
            // Index 0 is ignored, which keeps the main axis in place.
            if (index != 0) {
                base.RemoveAt(index);
            }
        }

        /// <summary>
        /// Adds an axis at the end of the collection or replaces the main axis if axis.Index == 0.
        /// </summary>
        /// <param name="axis"></param>
        protected void Add(Axis axis) {
            // Non-main axes are appended. Index 0 replaces the main axis through the inherited
            // indexer, not SetAxisAt, so Position is not copied and the ambient is not notified.
            if (axis.Index != 0) {
                base.Add(axis);
            }
            else {//replace main axis
                this[0] = axis;
            }
        }

        /// <summary>
        /// clears all axes but Main X/Y
        /// </summary>
        public override void Clear() {
            //backup main axis...
            object mainAxis = this[0];
            // The main axis is read before clearing and re-added with base.Add, which skips the
            // index-0 replacement rule.
            base.Clear();
            //restore main axis
            base.Add(mainAxis);
        }

        internal void SetAxisAt(int index, Axis newAxis) {
            // Only the upper bound is checked; replacing an item never changes Count.
            if (index >= Count)
                throw new ArgumentOutOfRangeException("index");
            if (newAxis == null)
                throw new ArgumentNullException();
            Axis old = (Axis)this[index];
            // The new axis is stored, takes the old axis's Position, and only then is the ambient
            // told to swap references.
            this[index] = newAxis;
            newAxis.Position = old.Position;
            Ambient.ReplaceAxis(old, newAxis);
        }
    }


    /// <summary>
    /// A collection of <see cref="AxisX"/>.
    /// </summary>
    public sealed class AxisXCollection : AxisCollection {
        /// <summary>
        /// Create a new collection of horizontal axes.
        /// </summary>
        /// <param name="ambient"></param>
        internal AxisXCollection(IAmbient ambient) : base(ambient) {
        }

        /// <summary>
        /// Gets or sets the axis at the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public new AxisX this[int index] {
            get { return (AxisX)base[index]; }
            // Assignment goes through SetAxisAt, so the replacement keeps the old position and the
            // ambient is notified.
            set { SetAxisAt(index, value); }
        }

        /// <summary>
        /// Construct a new x-axis.
        /// </summary>
        /// <returns></returns>
        protected override object NewItem() {
            // Used when persisted data asks for an index past the end. It creates a non-main
            // horizontal axis.
            return new AxisX();        
        }

        /// <summary>
        /// Construct a new x-axis.
        /// </summary>
        /// <returns></returns>
        protected override Axis NewMainAxis() {
            // Builds the horizontal axis that must occupy index 0.
            return new AxisX(true);
        }

        internal void LayoutAxes(ScaleInfoBase scaleInfoBase, IGraphicsEx tempG, int relBorderTop, int relBorderBottom) {
            foreach (Axis axis in this) {
                // Each horizontal axis is painted with the given top and bottom borders and zero
                // for the two remaining offsets.
                axis.PaintAxis(scaleInfoBase, tempG, relBorderTop, relBorderBottom, 0, 0);
            }
        }

        /// <summary>
        /// Add an array of axes.
        /// </summary>
        /// <param name="items"></param>
        public void AddRange(AxisX[] items) {
            // Each item goes through Add, so an item whose Index is 0 replaces the main axis
            // instead of being appended.
            foreach (AxisX axis in items)
                Add(axis);
        }

        /// <summary>
        /// Adds an axis.
        /// </summary>
        /// <param name="item"></param>
        public void Add(AxisX item) {
            // Goes to the protected Add, so the index-0 replacement rule applies.
            base.Add(item);
        }

        /// <summary>
        /// Insert an axis at a given index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, AxisX item) {
            // Index 0 is moved to 1, so an insert never displaces the main axis.
            if (index == 0)
                index = 1;
            base.Insert(index, item);
            // Horizontal inserts request a repaint here; the vertical Insert does not.
            Repaint();
        }

        /// <summary>
        /// Copy axes to a destination array.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="item"></param>
        public void CopyTo(AxisX[] items, int item) {
            // Copies through the base collection into the typed array, starting at position item.
            base.CopyTo(items, item);
        }

        /// <summary>
        /// Removes an axis.
        /// </summary>
        /// <param name="item"></param>
        public void Remove(AxisX item) {
            // The main axis (Index 0) is silently kept.
            if (item.Index != 0) {
                base.Remove(item);
            }
        }
    }

    /// <summary>
    /// A collection of <see cref="AxisY"/>.
    /// </summary>
    public sealed class AxisYCollection : AxisCollection, IRequiresAmbient {
        /// <summary>
        /// The pane shared by every axis in this collection.
        /// </summary>
        Pane pane;

        internal AxisYCollection(IAmbient ambient, Pane pane) : base(ambient) {
            this.pane = pane;
            // The base constructor has already added the main axis, before pane was assigned, so
            // this loop gives it its pane.
            foreach (AxisY y in this) {
                y.SetPane(this.pane);
            }
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient) {
            base.SetAmbient(ambient);
            // After the ambient changes, every axis is given this collection's pane again.
            foreach (AxisY o in this) {
                o.SetPane(pane);
            }            
        }

        /// <summary>
        /// Gets or sets the axis at the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public new AxisY this[int index] {
            // The cast fails if the slot holds anything other than an AxisY.
            get { return (AxisY)base[index]; }
            // Replacement goes through SetAxisAt, so the new vertical axis keeps the old position
            // and the ambient is notified.
            set { SetAxisAt(index, value); }
        }

        /// <summary>
        /// Construct a new y-axis.
        /// </summary>
        /// <returns></returns>
        protected override object NewItem() {
            // Used when persisted data asks for an index past the end. It creates a non-main
            // vertical axis.
            return new AxisY();
        }

        /// <summary>
        /// Construct a new y-axis.
        /// </summary>
        /// <returns></returns>
        protected override Axis NewMainAxis() {
            // Builds the vertical axis that must occupy index 0.
            return new AxisY(true);
        }

        /// <summary>
        /// Every axis gets this collection's pane before the base preparation runs, so added axes
        /// always report the right pane.
        /// </summary>
        protected override void PrepareItemBeforeAdding(object item, int index) {
            ((AxisY)item).SetPane(pane);
            base.PrepareItemBeforeAdding(item, index);
        }

        /// <summary>
        /// Add an array of axes.
        /// </summary>
        /// <param name="items"></param>
        public void AddRange(AxisY[] items) {
            // Each item goes through Add, so an item whose Index is 0 replaces the main axis.
            foreach (AxisY axis in items)
                Add(axis);
        }

        /// <summary>
        /// Adds an axis.
        /// </summary>
        /// <param name="item"></param>
        public void Add(AxisY item) {
            // Goes to the protected Add, so the index-0 replacement rule applies.
            base.Add(item);
        }

        /// <summary>
        /// Insert an axis at a given index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, AxisY item) {
            // Index 0 is moved to 1, so the main axis stays first.
            if (index == 0)
                index = 1;
            base.Insert(index, item);
        }

        /// <summary>
        /// Copy axes to a destination array.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="item"></param>
        public void CopyTo(AxisY[] items, int item) {
            // Copies through the base collection into the typed array, starting at position item.
            base.CopyTo(items, item);
        }

        /// <summary>
        /// Removes an axis.
        /// </summary>
        /// <param name="item"></param>
        public void Remove(AxisY item) {
            // The main axis (Index 0) is silently kept.
            if (item.Index != 0) {
                base.Remove(item);
            }
        }
    }
}
