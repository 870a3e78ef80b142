/*
 * Keeps an ordered list of conditions and writes, for every series and point of the chart's data,
 * the first matching condition's attributes (or null) into the chart's point-attribute table.
 * Recalculate clears that table and calls UpdatePointAttributes for each cell.
 * UpdatePointAttributes lets the chart's OnConditionalAttributes handler change the chosen index,
 * series and point before the write. Adding, inserting or removing items repaints and
 * recalculates. SuspendUpdate and ResumeUpdate share a counter that stops recalculation while
 * above zero.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using System;
	using System.Collections;
	using System.Security.Permissions;

	public class ConditionalAttributesCollection : PointAttributesAwareCollection, ILegendItemCollection, IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// Target table for evaluated attributes; null after the public constructor until
		/// BindPoints runs with a Chart ambient.
		/// </summary>
		private PointAttributesCollection m_points;
		/// <summary>
		/// Nesting depth of SuspendUpdate calls; Active is false unless this is zero.
		/// </summary>
		private int m_suspendCount;
		private bool m_showInLegend;

		public ConditionalAttributesCollection() : this(null, null)
		{
		}

		internal ConditionalAttributesCollection(IAmbient ambient, PointAttributesCollection points) : base(ambient, RepaintFlags.PointAttributes | RepaintFlags.Legend | RepaintFlags.Paint)
		{
			this.m_showInLegend = (true);
			this.m_points = (points);
		}

		void IPersistable.Serialize(bool loading, IPersistBase pers)
		{
			// Base collection state is handled first, then ShowInLegend is persisted with a
			// default of true.
			Serialize(loading);
			pers.Serialize("ShowInLegend", ref this.m_showInLegend, true);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
			// SetAmbient must run first, since BindPoints reads Ambient and casts it to Chart to
			// take its Points.
			this.BindPoints();
		}

		protected override object NewItem()
		{
			return (new ConditionalAttributes());
		}

		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				return (this.m_showInLegend);
			}
		}

		int ILegendItemCollection.CountVisible()
		{
			// This class lists ILegendItemCollection again, so these members replace the base's
			// ShowInLegend, CountVisible and DrawLine, while the other interface members still
			// come from the base.
			if(!((ILegendItemCollection)this).ShowInLegend)
				return (0);
			// Only items whose label is not empty are counted, not Count.
			return (((ILabelCollection)this).CountNotEmpty);
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase paint)
		{
			// A legend line is drawn only for galleries that need a pen and only when 3D is off.
			if((paint.m_attributesThis.typeProp & GalleryProp.NeedPen) != 0)
				return !paint.IsFlag(AttributesFlags.Show3D);

			return (false);
		}

		private bool Active
		{
			get
			{
				return (this.m_suspendCount == 0 && this.Count > 0);
			}
		}

		/// <summary>
		/// Conditions are tested in list order and the first match wins; its zero-based position
		/// goes into args.Attributes. If none matches, args.Attributes keeps the value the args
		/// were constructed with.
		/// </summary>
		private void EvaluateConditions(IData data, ConditionalAttributesEventArgs args)
		{
			int series = args.Series;
			int point = args.Point;
			int index = 0;
			IEnumerator enumerator = ((IEnumerable)(this)).GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					ConditionalAttributes condition = (ConditionalAttributes)enumerator.Current;
					if(condition.EvaluateData(data, series, point))
					{
						args.Attributes = (index);
						return;
					}
					++index;
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if(disposable != null)
					disposable.Dispose();
			}
		}

		internal void UpdatePointAttributes(IData data, int series, int point)
		{
			if(!this.Active)
				return;

			ConditionalAttributesEventArgs args = new ConditionalAttributesEventArgs(series, point);
			this.EvaluateConditions(data, args);
			((Chart)Ambient).OnConditionalAttributes(args);
			int index = (args.Attributes);
			series = args.Series;
			// The point index is passed through GetPointIndex before it is used to address the
			// table.
			point = data.GetPointIndex(args.Point);

			// An index outside 0..Count-1 clears the cell, so a handler can remove attributes from
			// a point by setting such an index.
			if(index < 0 || index >= this.Count)
				this.m_points[series, point] = null;
			else
				this.m_points[series, point] = this[index];
		}

		private void RepaintLegend()
		{
			base.Repaint(RepaintFlags.Legend | RepaintFlags.Paint);
		}

		public ConditionalAttributes this[int index]
		{
			get
			{
				return ((ConditionalAttributes)(base[index]));
			}
		}

		public bool ShowInLegend
		{
			get
			{
				return (this.m_showInLegend);
			}
			set
			{
				this.m_showInLegend = value;
				this.RepaintLegend();
			}
		}

		public void Recalculate()
		{
			if(!this.Active)
				return;
			// With no ambient or no data, the table is left as it is rather than cleared.
			if(Ambient == null)
				return;
			if(Ambient.ScaleInfo.m_data == null)
				return;

			this.m_points.Clear();
			IData data = Ambient.ScaleInfo.m_data;
			int seriesCount = data.Series;
			int pointCount = data.Points;
			// Points form the outer loop and series the inner one, so handlers see events point by
			// point.
			for(int point = 0; point < pointCount; point++)
			{
				for(int series = 0; series < seriesCount; series++)
					this.UpdatePointAttributes(data, series, point);
			}

			if(this.m_showInLegend)
				this.RepaintLegend();
			base.Repaint(RepaintFlags.Paint);
		}

		internal void BindPoints()
		{
			if(Ambient == null)
				return;
			this.m_points = ((Chart)Ambient).Points;
		}

		public void SuspendUpdate()
		{
			this.m_suspendCount++;
		}

		public void ResumeUpdate()
		{
			// Only the counter is lowered; Recalculate must be called to apply changes made while
			// suspended.
			this.m_suspendCount--;
		}

		public override void Clear()
		{
			base.Clear();
			base.Repaint(RepaintFlags.Collection);
			// Clearing the table removes all attributes written by earlier evaluation.
			if(this.m_points != null)
				this.m_points.Clear();
		}

		public override void RemoveAt(int index)
		{
			base.RemoveAt(index);
			base.Repaint(RepaintFlags.Collection);
			// Recalculate returns early when Count is zero, so the table is cleared directly in
			// that case.
			if(this.Count > 0)
				this.Recalculate();
			else if(this.m_points != null)
				this.m_points.Clear();
		}

		public void Remove(ConditionalAttributes item)
		{
			base.Remove(item);
			base.Repaint(RepaintFlags.Collection);
			if(this.Count > 0)
				this.Recalculate();
			else if(this.m_points != null)
				this.m_points.Clear();
		}

		public void AddRange(ConditionalAttributes[] items)
		{
			base.AddRange(items);
			base.Repaint(RepaintFlags.Collection);
			this.Recalculate();
		}

		public void Add(ConditionalAttributes item)
		{
			base.Add(item);
			base.Repaint(RepaintFlags.Collection);
			this.Recalculate();
		}

		public void Insert(int index, ConditionalAttributes item)
		{
			base.Insert(index, item);
			base.Repaint(RepaintFlags.Collection);
			this.Recalculate();
		}

		public void CopyTo(ConditionalAttributes[] items, int index)
		{
			base.CopyTo(items, index);
		}
	}
}
