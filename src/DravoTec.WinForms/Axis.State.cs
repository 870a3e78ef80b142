/*
 * Holds the state shared by every chart axis and exposes it through properties whose setters store
 * a field and then call Repaint with flags naming what must be measured again. The visible range
 * is kept in two forms. The logical bounds are logicalMin and currentValue, and SetScrollView
 * clamps requests against them. The view bounds are visibleMin and visibleMax, which SetScrollView
 * stores through ToScale. Zoom and ZoomOff save and restore autoScrollExtent in scrollRatio around
 * that call. During painting, PaintAxis applies scale info, padding and label layout and picks a
 * ScaleModel from CreateValueSource, while IPersistable.Serialize reads or writes the field groups
 * chosen by FileContents flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Axis is an abstract base class for XAxis and YAxis. It provides all the common functionality
	/// shared by both the XAxis and YAxis classes.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, System.IDisposable
	{
		#region Public members
		/// <summary>
		/// Returns/sets the custom axis step array. 
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double[] CustomSteps
		{
			get
			{
				// Returns the stored array itself, so changing its elements goes around the setter
				// and requests no repaint.
				return customTicks;
			}
			set
			{
				if (value != null)
				{
					// Copies the caller's array so later edits to it leave the steps unchanged; an
					// empty array stays an empty copy here, unlike in Serialize.
					customTicks = new double[value.Length];
					value.CopyTo(customTicks, 0);
				}
				else
					customTicks = null;
				// New steps move every label, so layout must be measured again and not only
				// repainted.
				Repaint(DravoTec.WinForms.Internal.RepaintFlags.MustOnMeasure | DravoTec.WinForms.Internal.RepaintFlags.FromChangeOfObjSizes);
			}
		}

		/// <summary>
		/// Gets or sets the space between axis main labels and the axis.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double LineSpacing
		{
			get
			{
				return labelOffset;
			}
			set
			{
				labelOffset = value;
				// Adds the size-change flag to the flags already held in repaintFlags, because
				// label distance changes the space the axis takes.
				Repaint(repaintFlags | DravoTec.WinForms.Internal.RepaintFlags.FromChangeOfObjSizes);
			}
		}

		/// <summary>
		/// Gets or sets the maximum size this axis can grow upto until text starts being trimmed.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int MaxSizePercentage
		{
			get
			{
				return labelPrecision;
			}
			set
			{
				// Stored as given with no range check; 100 is the default both here and in
				// Serialize.
				labelPrecision = value;
				Repaint(repaintFlags | DravoTec.WinForms.Internal.RepaintFlags.FromChangeOfObjSizes);
			}
		}

		/// <summary>
		/// Gets or sets a value determining the way text is trimmed when using <see cref="MaxSizePercentage"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StringTrimming LabelTrimming
		{
			get
			{
				return labelTrimming;
			}
			set
			{
				labelTrimming = value;
				// Unlike the two setters above, this one passes only the size-change flag and does
				// not add repaintFlags.
				Repaint(DravoTec.WinForms.Internal.RepaintFlags.FromChangeOfObjSizes);
			}
		}

		/// <summary>
		/// Gets the collection of custom grid lines of this axis.
		/// </summary>
		[Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.2755.19355", typeof(UITypeEditor))]
		[EldevexDescription("Axis.CustomGridLines")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CustomGridLineCollection CustomGridLines
		{
			get
			{
				// Created on first access, so ShouldSerializeCustomGridLines and
				// DisposeCustomGridLines must read a null field as having no grid lines.
				if (customGridLines == null)
					customGridLines = new CustomGridLineCollection(Ambient, this);
				return customGridLines;
			}
		}

		/// <summary>
		/// Gets the collection of sections of this axis.
		/// </summary>
		[Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.2755.19355", typeof(UITypeEditor))]
		[EldevexDescription("Axis.Sections")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisSectionCollection Sections
		{
			get
			{
				// Also created on first access; the field stays null until this getter or a load
				// fills it.
				if (sections == null)
					sections = new AxisSectionCollection(Ambient, this);
				return sections;
			}
		}

		/// <summary>
		/// Sets the visible range of the axis.
		/// </summary>
		/// <param name="min">The minimum visible value.</param>
		/// <param name="max">The maximum visible value.</param>
		public void SetScrollView(double min, double max)
		{
			// Refreshes the chart's scale info first, so the ScaleInfo read on the next line is
			// current.
			Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
			ScaleInfoBase info = Ambient.ScaleInfo;
			// When ShouldScroll allows it for the current data mode, the range is widened by half
			// a unit at each end, so 3..7 becomes 2.5..7.5; GetScrollView subtracts a half unit
			// under its own test.
			if (ShouldScroll(info.m_bUseXData))
			{
				min -= 0.5;
				max += 0.5;
			}
			// If logicalMin is above currentValue, the range runs downward and the request must
			// stay descending after clamping; otherwise it is clamped into [logicalMin,
			// currentValue] and min must stay below max. For example, with bounds 0..100, a
			// request of -5..50 becomes 0..50, while 120..150 becomes 120..100 and returns with
			// nothing changed. With the constructor's MaxValue/MinValue start values, the first
			// branch is taken.
			if (logicalMin > currentValue)
			{
				min = Math.Min(min, logicalMin);
				max = Math.Max(max, currentValue);
				if (min <= max)
					return;
			}
			else
			{
				min = Math.Max(min, logicalMin);
				max = Math.Min(max, currentValue);
				if (min >= max)
					return;
			}
			// visibleMin and visibleMax hold values passed through ToScale, not the caller's raw
			// numbers.
			visibleMin = ToScale(min);
			visibleMax = ToScale(max);
			// autoScrollExtent is serialized as PixelsPerUnit; Zoom has already copied its old
			// value into scrollRatio so that ZoomOff can put it back.
			autoScrollExtent = 0.0;
			isInitialized = true;
			RepaintFlags flags = DravoTec.WinForms.Internal.RepaintFlags.MustOnMeasure | DravoTec.WinForms.Internal.RepaintFlags.FromChangeOfObjSizes;
			// The legend is refreshed as well, but only for a primary axis that is shown in the
			// legend.
			if (IsPrimaryAxis() && ((ILegendItemCollection) this).ShowInLegend)
				flags |= DravoTec.WinForms.Internal.RepaintFlags.FromLegendChange;
			Repaint(flags);
		}

		/// <summary>
		/// Gets the visible range of the axis.
		/// </summary>
		/// <param name="min">Receives the minimum visible value.</param>
		/// <param name="max">Receives the maximum visible value.</param>
		public void GetScrollView(out double min, out double max)
		{
			// GetValueBounds is called with false; for an X axis not using X data, half a unit is
			// then trimmed from each end, so 2.5..7.5 is reported as 3..7.
			GetValueBounds(out min, out max, false);
			if (!IsYAxis && !Ambient.ScaleInfo.UseXData)
			{
				min = min + 0.5;
				max = max - 0.5;
			}
		}

		/// <summary>
		/// Zooms the axis to the specified range.
		/// </summary>
		/// <param name="min">The minimum visible value.</param>
		/// <param name="max">The maximum visible value.</param>
		public void Zoom(double min, double max)
		{
			// Only the first Zoom marks the axis zoomed and saves autoScrollExtent. A later Zoom
			// keeps the first saved value, so ZoomOff returns to the state before any zoom.
			if (!isScrollBarVisible)
			{
				isScrollBarVisible = true;
				scrollRatio = autoScrollExtent;
			}
			SetScrollView(min, max);
			// Runs after every Zoom, even when SetScrollView returned early and rejected the
			// range.
			RoundScaleBounds();
		}

		/// <summary>
		/// Restores the axis to the state it had before zooming.
		/// </summary>
		public void ZoomOff()
		{
			// Does nothing unless a Zoom set isScrollBarVisible, so a repeated ZoomOff has no
			// effect.
			if (!isScrollBarVisible)
				return;
			autoScrollExtent = scrollRatio;
			isScrollBarVisible = false;
			RepaintFlags flags = DravoTec.WinForms.Internal.RepaintFlags.FromZoom | DravoTec.WinForms.Internal.RepaintFlags.MustOnMeasure | DravoTec.WinForms.Internal.RepaintFlags.FromChangeOfObjSizes;
			// Only a primary axis asks for its scale to be recalculated after the zoom ends.
			if (IsPrimaryAxis())
				flags |= DravoTec.WinForms.Internal.RepaintFlags.FromRecalculateScale;
			Repaint(flags);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			// The font is saved only when it was set on the axis itself rather than taken from the
			// ambient.
			return !ambientFont.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLabelAngle()
		{
			// A non-zero angle is saved only while AutoLabelLayout is off; Staggered below follows
			// the same rule.
			return labelAngle != 0 && !HasStyle(AxisStyles.AutoLabelLayout);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStaggered()
		{
			return Staggered && !HasStyle(AxisStyles.AutoLabelLayout);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeSections()
		{
			// Sections are not saved when the collection is null or empty, or when the ambient
			// reports extensions. With no ambient, a non-empty collection is saved.
			if (sections == null)
				return false;
			if (sections.Count <= 0)
				return false;
			if (Ambient == null)
				return true;
			return !Ambient.HasExtensions;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCustomGridLines()
		{
			// Uses the same rules as sections: null or empty collections are not saved, and
			// extensions on the ambient suppress saving.
			if (customGridLines == null)
				return false;
			if (customGridLines.Count == 0)
				return false;
			if (Ambient == null)
				return true;
			return !Ambient.HasExtensions;
		}
		#endregion


		#region Internal/Other members
		internal void SetExtraOffset(double value)
		{
			zoomStep = value;
		}

		/// <summary>
		/// Returns/sets the expected minimum value of the axis. 
		/// </summary>
		protected double MinValidated
		{
			get
			{
				return logicalMin;
			}
			set
			{
				// This is the same field SetScrollView clamps against. Setting it above
				// MaxValidated sends SetScrollView down its descending branch.
				logicalMin = value;
			}
		}

		/// <summary>
		/// Returns/sets the expected maximum value of the axis. 
		/// </summary>
		protected double MaxValidated
		{
			get
			{
				return currentValue;
			}
			set
			{
				currentValue = value;
			}
		}

		/// <summary>
		/// Returns/sets the minimum value of the axis. 
		/// </summary>
		protected double MinView
		{
			get
			{
				return visibleMin;
			}
			set
			{
				// Holds the ToScale result that SetScrollView writes, not the caller's raw
				// minimum.
				visibleMin = value;
			}
		}

		/// <summary>
		/// Returns/sets the maximum value of the axis. 
		/// </summary>
		protected double MaxView
		{
			get
			{
				return visibleMax;
			}
			set
			{
				visibleMax = value;
			}
		}

		/// <summary>
		/// Returns or sets the calculated pixels per unit.
		/// </summary>
		protected double CalculatedPixelsPerUnit
		{
			get
			{
				// Starts at 1.0 in the constructor.
				return pixelOffset;
			}
			set
			{
				pixelOffset = value;
			}
		}

		/// <summary>
		/// Returns the padding, in pixels, at the start of the axis.
		/// </summary>
		protected int PaneOffsetFromMin
		{
			get
			{
				// Read-only here; PaintAxis passes its start padding to SetPadding and then
				// subtracts startPadding from the axis length.
				return startPadding;
			}
		}

		/// <summary>
		/// Sets the number of scroller steps.
		/// </summary>
		/// <param name="value">The new scroller size.</param>
		protected void UpdateScrollSize(int value)
		{
			scrollBarSteps = value;
		}

		internal Axis(bool isYAxis, bool primary)
		{
			// The chained assignments give each pair the same start, so scale unit and label value
			// both begin at 1.0.
			IsYAxis = isYAxis;
			valueFormat = new ValueFormat(Ambient);
			roundingOffset = (labelValue = 1.0);
			axisStyles = AxisStyles.Default;
			// Minimums start at double.MaxValue and maximums at double.MinValue, the same defaults
			// Serialize uses for Min and Max when AutoScale is off.
			logicalMin = (scaleMinimum = double.MaxValue);
			currentValue = (scaleMaximum = double.MinValue);
			pixelOffset = 1.0;
			labelCount = 4;
			// A primary axis starts Near and any other axis starts at Zero; Serialize picks its
			// Position default with IsFirstAxis.
			axisPosition = primary ? AxisPosition.Near : AxisPosition.Zero;
			ambientFont = new AmbientFont();
			axisLine = new Line(ElementColor.AxisLine);
			AxisIndex = -1;
			// 1.5 and 100 are also the defaults passed to Serialize for LineSpacing and
			// MaxSizePercentage.
			labelOffset = 1.5;
			contextValue = double.NaN;
			labelPrecision = 100;
			labelTrimming = StringTrimming.None;
		}
		#endregion

		#region Layout

		internal void PaintAxis(ScaleInfoBase info, IGraphicsEx graphics, int width, int height, int startPad, int endPad)
		{
			// Scale range, title dock and value source are applied first, then padding. The usable
			// length is the width or height minus both paddings, so a 400-pixel Y axis with
			// paddings 10 and 20 is laid out over 370 pixels.
			this.ApplyScaleRange(info);
			this.ApplyTitleDock(info);
			this.UpdateValueSource(info);
			this.SetPadding(startPad, endPad);

			int dimension;
			if (IsYAxis)
				dimension = height;
			else
				dimension = width;
			dimension -= this.startPadding + this.endPadding;

			// A hidden axis skips label layout and only syncs its detected range; both paths then
			// call the two-argument UpdateScale.
			if (!Visible)
				this.SyncDetectedRange();
			else
			{
				this.LayoutLabels(info, graphics, dimension, false);
				this.UpdateScale(info, dimension, false);
			}
			this.UpdateScale(dimension, false);

			// The scroll bar is set up only after scaling and uses the same reduced length.
			if (this.ShowsScrollBar(info))
				this.InitializeScrollBar(info, dimension);

			// Merges this axis's repaintFlags into the scale info's used margins by casting both
			// enums to int.
			info.m_usedMargins = (UsedMargins) ((int) info.m_usedMargins | (int) repaintFlags);
		}

		private void UpdateValueSource(ScaleInfoBase info)
		{
			scaleInfo = this.CreateValueSource(info, null);
		}

		internal ScaleModel CreateValueSource(ScaleInfoBase info, IData data)
		{
			// Custom steps take priority over every other scale model. Without them, a date format
			// with no active labels gives DateTimeAxisScale, and everything else gives
			// LogarithmicAxisScale.
			if (this.customTicks != null)
				return new CyclicAxisTransform(this, this.customTicks);

			IDataArray values;
			int count;
			if (data != null)
			{
				values = data.X;
				count = data.Points;
			}
			else
			{
				// When no data is passed, X values come from the scale info only for a primary
				// axis not using X data, and the point count always comes from the ambient's scale
				// info.
				if (this.IsPrimaryAxis() && !info.m_bUseXData)
					values = info.m_data.X;
				else
					values = null;
				count = Ambient.ScaleInfo.m_pointCount;
			}

			// The >= comparison depends on AxisFormat order, so Date and every member after it
			// count as date formats.
			if (this.valueFormat.Format >= AxisFormat.Date)
			{
				ILabelCollection labels = this.GetActiveLabels();
				if (labels.IsEmpty)
					return new DateTimeAxisScale(this, values, count);
			}
			return new LogarithmicAxisScale(this, values, count);
		}

		#endregion


        /// <summary>
        /// Serializes the axis properties.
        /// <seealso cref="Axis"/>
        /// </summary>
        /// <param name="writing"> (System.Boolean)</param>
        /// <param name="persist"> (<see cref="IPersistBase"/>)</param>
        void IPersistable.Serialize(bool writing, DravoTec.WinForms.Internal.IPersistBase persist)
        {
            // One pass both writes and reads through ref arguments, so each key and its default
            // serve both directions, and FileContents flags choose the groups.
            FileContents fc = (FileContents)persist.FileContents;
            // The style before loading is kept so that, when the Scale group is skipped on load,
            // the old Hide bit can be restored.
            AxisStyles oldStyle = this.axisStyles;
            persist.Serialize("Index", ref this.AxisIndex, this.AxisIndex);
            if ((fc & FileContents.General) != 0)
            {
                this.axisStyles = (AxisStyles)persist.Serialize("Style", this.axisStyles, AxisStyles.Default);
                // When migrating a layout, older separate boolean keys are folded into bits of the
                // style value.
                if ((persist.Flags & PersFlags.MigrateLayout) != PersFlags.None)
                {
                    UInt32 styles = (UInt32)this.axisStyles;
                    styles = ChartUtils.MigrateStyleFlag(persist, "AutoScale", styles, 4096U, true, true);
                    styles = ChartUtils.MigrateStyleFlag(persist, "Notify", styles, 2, false, true);
                    styles = ChartUtils.MigrateStyleFlag(persist, "Visible", styles, (1 << 6), true, false);
                    styles = ChartUtils.MigrateStyleFlag(persist, "ForceZero", styles, (1 << 13), true, true);
                    styles = ChartUtils.MigrateStyleFlag(persist, "Staggered", styles, 4U, false, true);
                    styles = ChartUtils.MigrateStyleFlag(persist, "Inverted", styles, (1 << 18), false, true);
                    this.axisStyles = (AxisStyles)styles;
                }
                this.valueFormat = (ValueFormat)persist.Serialize("LabelsFormat", this.valueFormat, "ValueFormat", ObjFlags.None);
                this.dataFormat = (ValueFormat)persist.Serialize("DataFormat", this.dataFormat, "ValueFormat", ObjFlags.None);
                persist.Serialize("LogBase", ref this.logBase, 0);
                persist.Serialize("LabelAngle", ref this.labelAngle, 0);
                this.SerializeSectionBase(persist);
                persist.Serialize("FirstLabel", ref this.firstLabel, 0);
                this.axisLine = (Line)persist.Serialize("Line", this.axisLine, "Line", ObjFlags.ReuseObject);
                this.axisPosition = (AxisPosition)persist.Serialize("Position", this.axisPosition, IsFirstAxis() ? AxisPosition.Near : AxisPosition.Zero);
                persist.Serialize("Separation", ref this.labelCount, 4);
                persist.Serialize("LineSpacing", ref this.labelOffset, 1.5);
                // These two keys are processed only from file version 5 on; older files leave the
                // current values in place.
                if (persist.FileVersion >= 5)
                {
                    persist.Serialize("MaxSizePercentage", ref this.labelPrecision, 100);
                    this.labelTrimming = (StringTrimming)persist.Serialize("LabelTrimming", this.labelTrimming, StringTrimming.None);
                }
            }
            if ((fc & FileContents.Text) != 0)
            {
                this.labelItems = (ILabelCollection)persist.Serialize("Labels", this.labelItems, "LabelCollection", ObjFlags.Collection);
                this.keyLabelItems = (ILabelCollection)persist.Serialize("KeyLabels", this.keyLabelItems, "LabelCollection", ObjFlags.Collection);
                // After loading, both label collections take data only when this is a primary
                // axis.
                if (!writing)
                {
                    if (this.labelItems != null)
                        ((LabelCollection)this.labelItems).UseData = this.IsPrimaryAxis();
                    if (this.keyLabelItems != null)
                        ((LabelCollection)this.keyLabelItems).UseData = this.IsPrimaryAxis();
                }
            }
            if ((fc & FileContents.Fonts) != 0)
                this.ambientFont.Serialize("Font", persist);
            if ((fc & FileContents.Scale) != 0)
            {
                // With AutoScale on, the current bounds serve as the default for Min and Max;
                // otherwise the constructor's MaxValue/MinValue defaults are used.
                if ((this.axisStyles & AxisStyles.AutoScale) != AxisStyles.None)
                {
                    persist.Serialize("Min", ref this.scaleMinimum, this.scaleMinimum);
                    persist.Serialize("Max", ref this.scaleMaximum, this.scaleMaximum);
                }
                else
                {
                    persist.Serialize("Min", ref this.scaleMinimum, double.MaxValue);
                    persist.Serialize("Max", ref this.scaleMaximum, double.MinValue);
                }
                // A negative step is its own default, while zero is the default for any other
                // step; MinorStep works the same way.
                persist.Serialize("Step", ref this.step, this.step >= 0 ? 0 : this.step);
                persist.Serialize("MinorStep", ref this.minorStep, this.minorStep >= 0 ? 0 : this.minorStep);
                persist.Serialize("ScaleUnit", ref this.roundingOffset, 1);
                persist.Serialize("LabelValue", ref this.labelValue, 1);
                persist.Serialize("PixelsPerUnit", ref this.autoScrollExtent, 0);
                // When migrating with no custom steps, an empty array is passed instead of null.
                // Any empty result is then set to null, so after Serialize customTicks is never an
                // empty array.
                if (!writing && this.customTicks == null && (persist.Flags & PersFlags.MigrateLayout) != PersFlags.None)
                    this.customTicks = new double[0];
                this.customTicks = (double[])persist.Serialize("CustomSteps", this.customTicks, string.Empty, ObjFlags.Array);
                if (this.customTicks != null && this.customTicks.Length == 0)
                    this.customTicks = null;
            }
            else if (!writing)
            {
                // Only the Hide bit is taken back from the style before loading; the other loaded
                // style bits stay.
                this.axisStyles &= ~AxisStyles.Hide;
                this.axisStyles |= oldStyle & AxisStyles.Hide;
            }
            if ((fc & FileContents.ScrollZoomInfo) != 0)
            {
                // The zoom flag and the saved pre-zoom extent are loaded together, so ZoomOff can
                // restore the extent after a load.
                persist.Serialize("ScrollPosition", ref this.scrollBarPosition, 0);
                persist.Serialize("Zoomed", ref this.isScrollBarVisible, false);
                persist.Serialize("PixelsPerUnitBeforeZoom", ref this.scrollRatio, 0);
            }
            if ((fc & FileContents.Titles) != 0)
                this.titleBlock = (Title)persist.Serialize("Title", this.titleBlock, "Title", ObjFlags.None);
            if ((fc & FileContents.AxisSections) != 0)
            {
                this.sections = (AxisSectionCollection)persist.Serialize("Sections", this.sections, "AxisSectionCollection", ObjFlags.Collection);
                if (!writing)
                {
                    // Loaded sections, and the grid lines below, are pointed back at this axis as
                    // their owner.
                    if (this.sections != null)
                        this.sections.Axis = this;
                }
            }
            if ((fc & FileContents.CustomGridLines) != 0)
            {
                this.customGridLines = (CustomGridLineCollection)persist.Serialize("CustomGridlines", this.customGridLines, "CustomGridLineCollection", ObjFlags.Collection);
                if (!writing)
                {
                    if (this.customGridLines != null)
                        this.customGridLines.Axis = this;
                }
            }
        }

		/// <summary>
		/// Disposes all purely Axis-owned data.
		/// </summary>
		/// <exclude/>
		void System.IDisposable.Dispose()
		{
			this.ClearLabels();
			this.DisposeSections();
			// DisposeCustomGridLines clears its field, so a later CustomGridLines access creates a
			// fresh collection.
			this.DisposeCustomGridLines();
			ChartUtils.DisposeObject(this.titleBlock);
			ambientFont.Dispose();
			ChartUtils.DisposeObject(scrollBar);
			ChartUtils.DisposeObject(this.titleBlock);
		}

		#region IRequiresAmbient Members

		void DravoTec.WinForms.Internal.IRequiresAmbient.SetAmbient(DravoTec.WinForms.Internal.IAmbient ambient)
		{
			SetAmbient(ambient);
			// Collections that were never created are passed here as null.
			AmbientUtils.SetAmbient(customGridLines, ambient);
			AmbientUtils.SetAmbient(labelItems, ambient);
			AmbientUtils.SetAmbient(keyLabelItems, ambient);
			AmbientUtils.SetAmbient(titleBlock, ambient);
			AmbientUtils.SetAmbient(axisLine, ambient);
			AmbientUtils.SetAmbient(valueFormat, ambient);
			AmbientUtils.SetAmbient(dataFormat, ambient);
			AmbientUtils.SetAmbient(sections, ambient);
			if (titleBlock != null)
				titleBlock.Owner = this;
		}

		#endregion

		#region IRequiresIndex Members

		void DravoTec.WinForms.Internal.IRequiresIndex.SetIndex(int index)
		{
			// Overwrites the -1 the constructor sets; Serialize also stores this value under
			// Index.
			AxisIndex = index;
		}

		#endregion

		private bool HasStyle(AxisStyles style)
		{
			return ((axisStyles & style) != AxisStyles.None);
		}

		private void SetStyle(AxisStyles style, bool value)
		{
			if (value)
				axisStyles |= style;
			else
				axisStyles = (AxisStyles)(((int)axisStyles) & ~((int)style));
		}

		internal void DisposeCustomGridLines()
		{
		    if (customGridLines == null)
                return;
		    ((IDisposable)customGridLines).Dispose();
		    // Setting the field to null makes a second call return early.
		    customGridLines = null;
		}

	}
}
