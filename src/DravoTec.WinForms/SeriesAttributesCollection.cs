using System;
using System.Collections;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms 
{
	/// <summary>
	/// Represents a collection of <see cref="SeriesAttributes" />.
	/// </summary>
	public sealed class SeriesAttributesCollection : LabelAwareCollection,
		IListPersist, ICollectionEditable, ILegendItemCollection, ILabelCollection
	{
		/// <summary>
		/// Default constructor. 
		/// </summary>
		public SeriesAttributesCollection() : this(null)
		{
		}

		internal SeriesAttributesCollection(IAmbient ambient) : base(ambient, true,
			RepaintFlags.Changed | RepaintFlags.Legends | RepaintFlags.UpdateLegends)
		{
		}

		internal bool ApplyAttributesAt(int iSeries, AttributesBase attrib)
		{
			if (iSeries >= Count)
				return false;

			return this[iSeries].Apply(attrib);
		}

		internal SeriesAttributes ItemAt(int iSeries)
		{
			if (iSeries < Count) return this[iSeries];
			return null;
		}

		internal bool RemoveAttributeFromAll(AttributeCode code)
		{
			int countRemoved = 0;
			foreach (SeriesAttributes series in this)
			{
				if (series.RemoveAttribute(code))
					countRemoved++;
			}
			// Reports true only when every item held the attribute. An empty collection also gives
			// true, since 0 == Count.
			return countRemoved == Count;
		}

		protected override object NewItem() 
		{
			return new SeriesAttributes();
		}
              
		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			// An index of -1 means append, so it is turned into the position the item will take
			// before the base class prepares it.
			if (index == -1) index = Count;
			base.PrepareItemBeforeAdding(item, index);
			if (item is SeriesAttributes sa) 
				sa.UpdateFromCollection();
		}

		/// <summary>
		/// Grows or shrinks the collection so it holds exactly one entry per data series. Items
		/// past the series count are dropped from the end; items that are still needed are kept.
		/// For example, with 5 items and 3 series, two RemoveAt(3) calls leave indices 0-2.
		/// </summary>
		internal void SyncWithData(IData data)
		{
			int labelCount = data.Series;
			int count = this.Count;
			int iLabelLast = Math.Min(labelCount, count);
			int iLabel;
			for (iLabel = iLabelLast; iLabel < labelCount; iLabel++)
				base.Add(NewItem());
			// iLabel continues from the first loop, so at most one of the two loops runs. Removing
			// at labelCount each time always drops the current first surplus item.
			for ( ; iLabel < count; iLabel++)
				RemoveAt(labelCount);
		}

		/// <summary>
		/// Keeps OriginalPosition and Series contiguous after a removal. Every later item moves
		/// down one slot, so both values drop by one. Count is read before RemoveAt because the
		/// loop bound depends on the old size.
		/// </summary>
		internal void RemoveAndRenumber(int iSeries)
		{
			int count = Count;
			RemoveAt(iSeries);
			for (int iLabel = iSeries; iLabel < count - 1; iLabel++)
			{
				this[iLabel].OriginalPosition--;
				this[iLabel].Series--;
			}
		}

		/// <summary>
		/// Moves a series to the end (drawn last, in front) or to the start of the drawing order.
		/// The item keeps its Series, so the next layout reorders the data to match.
		/// </summary>
		internal void MoveItem(SeriesAttributes item, bool toFront)
		{
			int index = IndexOf(item);
			if (index < 0)
				return;
			int target = toFront ? Count - 1 : 0;
			if (index == target)
				return;
			RemoveAt(index);
			Insert(target, item);
			Repaint(RepaintFlags.SeriesOrder | RepaintFlags.Scale | RepaintFlags.Paint | RepaintFlags.UpdateLegends);
		}

		void ICollectionEditable.EndEdit() 
		{
			// At design time, the random sample data is resized to match the number of series that
			// were edited.
			if (Ambient.DesignMode)
			{
				((Chart)Ambient).RandomData.Series = Count;
			}
		}

		/// <summary>
		/// Copies the elements of this <see cref="SeriesAttributesCollection" /> to the specified <see cref="SeriesAttributes" /> array.
		/// </summary>
		/// <param name="array">The array to expand the current <see cref="SeriesAttributesCollection" /> items into.</param>
		public void AddRange(SeriesAttributes[] array) 
		{
			base.AddRange(array);
		}

		/// <summary>
		/// Appends a <see cref="SeriesAttributes" /> to the collection.
		/// </summary>
		/// <param name="series"><see cref="SeriesAttributes" />.</param>
		public void Add(SeriesAttributes series) 
		{
			base.Add(series);
		}

		/// <summary>
		/// Inserts a value into this collection at a specified index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		/// <param name="item"><see cref="SeriesAttributes" /> to insert at the specified index location.</param>
		public void Insert(int index , SeriesAttributes item) 
		{
			base.Insert(index, item);
			Repaint(RepaintFlags.UpdateLegends);
		}

		/// <summary>
		/// Removes an item from the collection at a specified index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		public override void RemoveAt(int index) 
		{
			base.RemoveAt(index);
			Repaint(RepaintFlags.UpdateLegends);
		}

		/// <summary>
		/// Removes a <see cref="SeriesAttributes" /> from the collection.
		/// </summary>
		/// <param name="item"><see cref="SeriesAttributes" />.</param>
		public void Remove(SeriesAttributes item) 
		{
			base.Remove(item);
			Repaint(RepaintFlags.UpdateLegends);
		}

		/// <summary>
		/// Copies the elements of this <see cref="SeriesAttributesCollection" /> to the specified <see cref="SeriesAttributes" /> array, starting at a specified index in the array.
		/// </summary>
		/// <param name="items">An array of <see cref="SeriesAttributes" />.</param>
		/// <param name="index">A zero-based array index at which copying starts.</param>
		public void CopyTo(SeriesAttributes[] items, int index) 
		{
			base.CopyTo(items, index);
		}

		/// <summary>
		/// Resets the order of the series according to <see cref="SeriesAttributes.OriginalPosition" />.
		/// </summary>
		public void ResetOrder()
		{
			Sort(new SeriesOrderComparer());
			Repaint(RepaintFlags.UpdateLegends);
		}

		private class SeriesOrderComparer : IComparer
		{
			public int Compare(Object o1, Object o2) 
			{
				SeriesAttributes x = (SeriesAttributes)o1;
				SeriesAttributes y = (SeriesAttributes)o2;
				// Subtraction works as a comparison only while the Series values stay small enough
				// not to overflow int.
				return x.Series - y.Series;
			}
		}

		/// <summary>
		/// Gets the <see cref="SeriesAttributes" /> at the specified index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		public new SeriesAttributes this[int index]
		{
			get
			{
				return (SeriesAttributes)base[index];
			}
		}

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[1] {"index"};
			return 1;
		}

		void IListPersist.SetItem(int[] iSeries, object item)
		{
			base.Add(item);
		}

		void IListPersist.EnumeratedItemToIndex(object item, out int[] iSeries, out object attrib)
		{
			iSeries = new int[1];
			if (item != null) iSeries[0] = ((SeriesAttributes)item).Series;
			attrib = item;
		}

		/// <summary>
		/// When loading persisted items, the list grows by at most one item per call. The index is
		/// expected to be at most Count, or the indexer below will throw.
		/// </summary>
		object IListPersist.ItemFromIndex(int[] iSeries)
		{
			int i = iSeries[0];
			if (i >= Count) 
				Add(new SeriesAttributes());
			return this[iSeries[0]];
		}

		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				if ((Ambient.GlobalAttributes.typeProp & (GalleryProp.OneSeries | GalleryProp.CustomLegend)) != 0 ||
					Ambient.GlobalAttributes.IsFlag(AttributesFlags.EachBar)) 
					return false;
				return true;
			}
		}

		int ILegendItemCollection.CountVisible()
		{
			ScaleInfoBase s = Ambient.ScaleInfo;
			if (!HasLegends)
				return s.m_visibleSeriesCount;

			// Items with empty text leave no legend entry. When some texts are empty and not every
			// series is visible, each series in the visible range is checked on its own. Otherwise
			// the number of non-empty labels is used.
			int countNotEmpty = ((ILabelCollection)this).CountNotEmpty;
			bool hasEmpty = countNotEmpty != Count;
			if (hasEmpty && (s.m_visibleSeriesCount != s.m_seriesCount || Count != s.m_seriesCount))
			{
				int ret = s.m_visibleSeriesCount;
				// The loop runs through m_lastSeries, so the last series in the range is also
				// tested here.
				for (int iLab = s.m_firstSeries; iLab != s.m_lastSeries + s.m_seriesSign; iLab += s.m_seriesSign)
				{
					if (string.IsNullOrEmpty(this[iLab].Text))
						ret--;
				}
				return ret;
			}
			if (hasEmpty)
				return countNotEmpty;
			return s.m_visibleSeriesCount;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return false;
			}
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase paintInfo)
		{
			return ((paintInfo.m_dwTypeProp & GalleryProp.NeedPen) != 0) && 
				!paintInfo.IsFlag(AttributesFlags.Show3D);
		}

		void ILegendItemCollection.BeforeLoop(PaintMarkBase paintInfo, bool reverse, bool isRotated, ref bool specialSnakedLegendMode)
		{
			SyncWithData(Ambient.ScaleInfo.m_data);
			// On rotated charts that are stacked or horizontal, the legend order is flipped so
			// that it matches how the series are drawn.
			if (isRotated && (paintInfo.m_attributesThis.stacked != 0 || paintInfo.m_scaleInfo.m_bHorizontal)) reverse = !reverse;
			// The legend's window may paint before the chart recalculates its scale after a change
			// of the series count: only series both know of are listed.
			int seriesCount = Math.Min(Count, paintInfo.m_scaleInfo.m_seriesCount);
			if (reverse)
			{
				paintInfo.m_firstSeries = seriesCount-1;
				paintInfo.m_lastSeries = 0;
				paintInfo.m_seriesSign = -1;
			} 
			else 
			{
				paintInfo.m_firstSeries = 0;
				paintInfo.m_lastSeries = seriesCount-1;
				paintInfo.m_seriesSign = 1;
			}
			// The cursor starts one step before the first series, because NextText advances it
			// before it reads an item.
			paintInfo.m_currentSeries = paintInfo.m_firstSeries - paintInfo.m_seriesSign;
			paintInfo.m_currentPoint = -1;
		}

		void ILegendItemCollection.AfterLoop(PaintMarkBase paintInfo)
		{
		}

		bool ILegendItemCollection.NextItem(PaintMarkBase paintData, bool reverse, out string text, out string mask, out ILegendBoxItem item, out int index)
		{
			text = mask = null;
			item = null;
			index = -1;
			if (paintData.m_currentSeries == paintData.m_lastSeries)
				return false;
			mask = NextText(ref paintData.m_currentSeries,
				paintData.m_seriesSign < 0, reverse, paintData.m_lastSeries, out bool bChanged);
			if (bChanged)
				return false;
			index = paintData.m_currentSeries;
			item = this[paintData.m_currentSeries];
			// In detection mode, only the item and its index are needed, so GDI objects are not
			// prepared.
			if (paintData.m_bDetecting)
				return true;
			paintData.SelectSeries(paintData.m_currentSeries);
			// Galleries without markers, and 3D galleries other than Scatter, show a rectangle as
			// the legend key.
			if ((paintData.m_dwTypeProp & GalleryProp.Marker) == 0 ||
				(paintData.IsFlag(AttributesFlags.Show3D) &&
				paintData.m_attributesThis.gallery != Gallery.Scatter))
			{
				paintData.m_attributesThis.markerShape = MarkerShape.Rect;
			}
			paintData.CreateGDIObjects(false);
			return true;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx graphics, Font font, out bool canCache, out Size cellSize)
		{
			cellSize = Size.Empty;
			if (HasLegends)
			{
				return ((ILabelCollection)this).GetTextExtent(graphics, font, true, out canCache);
			}
			else
			{
				canCache = true;
				// With no label text, the measured width comes from the caption formatted with
				// Count. This covers the widest number, so the size does not depend on the item
				// and canCache is true.
				string format = Ambient.GetStringFromTable("LegMask.Series");
				return graphics.MeasureString(string.Format(Ambient.Culture, format, Count), font).ToSize();
			}
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int detectData, Internal.Highlight.HighlightEventArgs args) 
		{
			args.Resolver = new Internal.Highlight.SeriesPointResolver(chart, detectData, -1);
			return true;
		}

		ILabelCollection ILegendItemCollection.Labels
		{
			get
			{
				return this;
			}
		}

		private bool HasLegends
		{
			get
			{
				return ((ILabelCollection)this).CountNotEmpty != 0;
			}
		}

		void ILabelCollection.Clear()
		{
			ClearText();
		}

		/// <summary>
		/// Advances iSeries past hidden series, but only when reverseText is false. It returns the
		/// item's text, or, when no item has text, the numbered series caption built from
		/// OriginalPosition + 1 (1-based).
		/// </summary>
		private string NextText(ref int iSeries, bool reverseItems, bool reverseText, int lastIndex, out bool changed)
		{
			int diff = reverseItems ? -1 : 1;
			string text;
			changed = false;
			do
			{
				if (iSeries == lastIndex)
				{
					changed = true;
					return null;
				}
				iSeries += diff;
				text = this[iSeries].Text;
			} while (!reverseText && !this[iSeries].Visible);

			if (!HasLegends)
			{
				string format = Ambient.GetStringFromTable("LegMask.Series");
				text = string.Format(Ambient.Culture, format, this[iSeries].OriginalPosition + 1);
			}
			return text;
		}

		/// <summary>
		/// Determines whether two object instances are equal.
		/// </summary>
		/// <param name="obj">An object.</param>
		public override bool Equals(object obj) 
		{
			// Any two instances of this type compare equal, and GetHashCode matches that by
			// hashing only the type.
			return obj != null && this.GetType().Equals(obj.GetType());
		}

		/// <summary>
		/// Retrieves the hash code for the current instance.
		/// </summary>
		public override int GetHashCode() 
		{
			return this.GetType().GetHashCode();
		}

		/// <summary>
		/// Returns a string representation for the current <see cref="SeriesAttributesCollection" />.
		/// </summary>
		public override string ToString() 
		{
			return "Series Attributes";
		}

		/// <summary>
		/// Clears the text for all items.
		/// </summary>
		public void ClearText()
		{
			RemoveAttributeFromAll(AttributeCode.Text);
			ClearCount();
		}
	}
}
