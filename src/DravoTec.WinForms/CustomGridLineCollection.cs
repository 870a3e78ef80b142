/*
 * Keeps the custom grid lines of one axis as a label collection and serves them to drawing, label
 * margin measuring, hit testing and the legend. Every line added, and every line present when the
 * axis changes, gets the collection's axis, which drawing and label formatting then use. The
 * legend walks the lines by calling BeforeLoop, then NextItem until it returns false, then
 * AfterLoop. These calls share cursor fields on the PaintMarkBase they are given.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	public sealed class CustomGridLineCollection : LabelAwareCollection, IRequiresAmbient, ILegendItemCollection
	{
		// construction
		public CustomGridLineCollection() : this(null, null)
		{
		}
		/// <summary>
		/// The public constructor passes no ambient and no axis; SetAmbient and the internal Axis
		/// setter can supply them later.
		/// </summary>
		internal CustomGridLineCollection(IAmbient ambient, Axis axis) : base(ambient, true, RepaintFlags.Axes | RepaintFlags.Data)
		{
			this.m_axis = axis;
		}
		// base overrides
		protected override object NewItem()
		{
			return new CustomGridLine();
		}
		// IRequiresAmbient
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
		}
		// internal methods
		internal void ApplyAmbient(SeriesPainter painter, Axis axis, bool xAxis)
		{
			foreach (CustomGridLine customGridLine in this)
				customGridLine.Draw(painter, axis, xAxis);
		}
		internal void MeasureLabelBounds(ScaleInfoBase si, Axis a, RepaintFlags repaintFlags, ref Rectangle rcAdjust, IGraphicsEx gfx)
		{
			foreach (CustomGridLine constLine in this)
			{
				if (constLine == null)
					continue;
				// Only lines whose own repaint flags overlap the requested ones count. Each one's
				// label width plus 4 pixels is spread into an empty rectangle by ChartUtils.Adjust
				// according to its flags. rcAdjust then keeps the largest value of each component,
				// so the result is the widest margin any single line needs, not a sum.
				RepaintFlags rf = constLine.GetRepaintFlags(si, a);
				if ((rf & repaintFlags) != 0)
				{
					Rectangle rc = new Rectangle(0, 0, 0, 0);
					Size extent = gfx.MeasureString(constLine.FormatLabel(a), constLine.Font).ToSize();
					ChartUtils.Adjust(ref rc, rf, extent.Width + 4);
					rcAdjust.X = Math.Max(rcAdjust.X, rc.X);
					rcAdjust.Y = Math.Max(rcAdjust.Y, rc.Y);
					rcAdjust.Width = Math.Max(rcAdjust.Width, rc.Width);
					rcAdjust.Height = Math.Max(rcAdjust.Height, rc.Height);
				}
			}
		}
		/// <summary>
		/// Hit testing reuses drawing: lines are drawn in order, and the first line after which the
		/// painter detects a check is returned, so earlier lines win.
		/// </summary>
		internal IUIObject FindCheckedItem(SeriesPainter painter, Axis axis, bool xAxis)
		{
			foreach (CustomGridLine customGridLine in this)
			{
				customGridLine.Draw(painter, axis, xAxis);
				if (painter.DetectCheck())
					return customGridLine;
			}
			return null; // not found
		}
		// protected methods
		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding(item, index);
			CustomGridLine customGridLine = (CustomGridLine)item;
			// Gives each new line the collection's axis so it matches the lines already held.
			customGridLine.Axis = this.m_axis;
		}
		// public properties
		public CustomGridLine this[Int32 index]
		{
			get { return (CustomGridLine)base[index]; }
		}
		private Axis m_axis = null;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public Axis Axis
		{
			get { return this.m_axis; }
			internal set
			{
				this.m_axis = value;
				// Setting the axis passes it on to every line currently held.
				foreach (CustomGridLine customGridLine in this)
					customGridLine.Axis = value;
			}
		}
		// public methods
		public void AddRange(CustomGridLine[] items)
		{
			base.AddRange(items);
		}
		public void Add(CustomGridLine constLine)
		{
			base.Add(constLine);
		}
		public void Insert(Int32 index, String item)
		{
			base.Insert(index, item);
		}
		public void CopyTo(CustomGridLine[] items, Int32 index)
		{
			base.CopyTo(items, index);
		}
		public void Remove(CustomGridLine item)
		{
			base.Remove(item);
		}

		// ILegendItemCollection
		bool ILegendItemCollection.ShowInLegend 
		{ 
			get
			{
				// Any line at all shows the collection in the legend, even when its label is
				// empty; CountVisible counts only non-empty labels.
				return Count != 0;
			}
		}
		int ILegendItemCollection.CountVisible()
		{
			return ((ILabelCollection)this).CountNotEmpty;
		}
		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return false;
			}
		}
		bool ILegendItemCollection.DrawLine(PaintMarkBase pmb)
		{
			return true;
		}
		void ILegendItemCollection.BeforeLoop(PaintMarkBase pmb, bool reverse, bool stagger, ref bool staggerOp)
		{
			pmb.m_firstSeries = 0;
			// The cursor starts one step before the first index so the first NextItem lands on it.
			// For example, with 3 lines reversed, first is 2, last is 0, sign is -1 and the cursor
			// starts at 3. With no lines, last is -1 and the cursor is also -1, so NextItem stops
			// at once.
			pmb.m_lastSeries = Count - 1;
			if (reverse)
			{
				ChartUtils.Swap(ref pmb.m_firstSeries, ref pmb.m_lastSeries);
			}
			pmb.m_seriesSign = reverse ? -1 : 1;
			pmb.m_currentSeries = pmb.m_firstSeries - pmb.m_seriesSign;
		}
		void ILegendItemCollection.AfterLoop(PaintMarkBase pmb)
		{
		}
		bool ILegendItemCollection.NextItem(PaintMarkBase pmb, bool drawLine, out string text, out string legText, out ILegendBoxItem item, out int nSeries)
		{
			text = null; legText = null; item = null; nSeries = -1;
			// Iteration ends once the cursor reaches the last index set by BeforeLoop.
			if (pmb.m_currentSeries == pmb.m_lastSeries)
			{
				// we're done
				return false;
			}
			pmb.m_currentSeries += pmb.m_seriesSign;
			nSeries = pmb.m_currentSeries;
			CustomGridLine customGridLine = this[pmb.m_currentSeries];
			// A legend entry is drawn as a line with no marker, using the grid line's color, width
			// (cast to Int16) and dash style.
			pmb.m_attributesThis.markerShape = MarkerShape.None;
			pmb.m_attributesThis.color = customGridLine.Color;
			pmb.m_attributesThis.line.width = (Int16)customGridLine.Width;
			pmb.m_attributesThis.line.dashStyle = customGridLine.Style;
			pmb.m_dwTypeProp |= GalleryProp.Marker | GalleryProp.NeedPen;
			// Dimming or highlighting runs only when a highlight mode is active, using the series
			// and point stored in the line's Highlight attributes.
			if (pmb.m_modeHighlight != default(Internal.Highlight.HighlightModes))
			{
				ConditionalHighlightAttributes condHL = customGridLine.Highlight;
				pmb.DimOrHighlight(condHL.Series, condHL.Point, false);
			}
			// create gdi objects
			pmb.CreateGDIObjects(false);
			// specific code 
			legText = customGridLine.Text;
			item = customGridLine;
			return true;
		}
		Size ILegendItemCollection.GetTextExtent(IGraphicsEx graph, Font font, out bool symbol, out Size symbolSize)
		{
			symbolSize = Size.Empty;
			// No symbol size is reported; the extent comes from the label collection's own
			// measurement, with false passed as its flag.
			return ((ILabelCollection)this).GetTextExtent(graph, font, false, out symbol);
		}
		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int nIndex, DravoTec.WinForms.Internal.Highlight.HighlightEventArgs hlArgs)
		{
			CustomGridLine customGridLine = this[nIndex];
			return ((DravoTec.WinForms.Internal.Highlight.IHighlightObject)customGridLine).IsHighlight(chart, null, hlArgs);
		}
		ILabelCollection ILegendItemCollection.Labels
		{
			get { return this; }
		}
	}
}
