/*
 * Keeps the panes of a chart in an ordered list whose first entry is never removed: Clear puts it
 * back, RemoveAt and Remove skip it, Insert moves index 0 to 1, and Add replaces it when the new
 * pane's Index is 0. Layout takes two passes. ArrangePanes first sums each visible pane's fixed
 * layout size and Proportion, then shares the remaining length by proportion. LayoutPanes,
 * PaintAxes, PaintAdornments and the hit tests walk the panes in list order. GetSplitterTrack
 * finds the gap between two neighbouring panes and returns a PaneSplitterTrack, whose
 * MouseTracking moves proportion from one pane to the other while their sum stays fixed.
 */
using System;
using System.Collections;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Represents a collection of panes
	/// </summary>
	public sealed class PaneCollection : RequiresAmbientCollection, IListPersist, ICollectionEditable
	{
		#region Constructor

		/// <summary>
		/// Constructs a collection of panes
		/// </summary>
		internal PaneCollection(IAmbient Ambient, bool notDefer) : base(Ambient, true, (RepaintFlags)4143)
		{
			// With notDefer the first pane is created at once, so index 0 exists before Clear,
			// which reads this[0].
			if(notDefer)
				base.Add(NewItem());
		}

		internal PaneCollection(IAmbient Ambient) : this(Ambient, true)
		{
		}
		#endregion
		#region IListPersist

		int IListPersist.GetIndexes(out string[] names)
		{
			// Items persist under a single index named "index", and the return value is the number
			// of names.
			names = new string[] {"index"};
			return 1;
		}
		void IListPersist.SetItem(int[] indices, object obj)
		{
			// This goes through Add, so a loaded pane whose Index is 0 replaces the first pane
			// instead of being appended.
			Add((Pane)obj);
		}
		void IListPersist.EnumeratedItemToIndex(object obj, out int[] indices, out object newObject)
		{
			indices = new int[1];
			newObject = obj;
			// A null item keeps index 0, the default of the new array.
			if(obj != null)
				indices[0] = ((Pane)obj).Index;
		}
		object IListPersist.ItemFromIndex(int[] indices)
		{
			int index = indices[0];
			// One pane is added when index is at or past Count, and then this[index] is returned;
			// with Count 2 and index 2, the new third pane comes back.
			if (index >= this.Count)
				this.Add (new Pane());
			return this[index];
		}

		#endregion
		#region ICollectionEditable

		void ICollectionEditable.EndEdit()
		{
			// After editing, any series whose Pane is no longer in this collection has its Pane
			// set to null.
			foreach(SeriesAttributes a in ((Chart)Ambient).Series)
			{
				if(IndexOf(a.Pane) == -1)
					a.Pane = null;
			}
		}
		#endregion

		#region Overrided from RequiresAmbientCollection
		protected override object NewItem()
		{
			return new Pane(Ambient);
		}
		#endregion

		#region Internal members

		internal void LayoutPanes(ScaleInfoBase scaleInfo, IGraphicsEx graphics, RepaintFlags flags, ref Rectangle rect)
		{
			// rectangle starts as the input and grows to the per-pane maximum of X, Y, Width and
			// Height over the rectangles that each pane's PaintAxes hands back.
			Rectangle rectangle = rect;
			foreach (Pane pane in this)
			{
				// Each pane starts from the original rect, so one pane's axes do not shrink the
				// space that the next pane receives.
				Rectangle outerRectangle = rect;
				pane.PaintAxes(scaleInfo, graphics, flags, ref outerRectangle);
				rectangle.X = Math.Max(rectangle.X, outerRectangle.X);
				rectangle.Y = Math.Max(rectangle.Y, outerRectangle.Y);
				rectangle.Width = Math.Max (rectangle.Width, outerRectangle.Width);
				rectangle.Height = Math.Max(rectangle.Height, outerRectangle.Height);
			}
			ChartUtils.CopyRect(out rect, ref rectangle);
		}


		internal void ArrangePanes(ScaleInfoBase scaleInfo, IGraphicsEx graphics, int offset, int length)
		{
			// offsetMin is the running offset, offsetMax starts as the total fixed size of the visible panes, and totalProportion
			// the sum of their proportions.
			int offsetMin = 0;
			int offsetMax = 0;
			double totalProportion = 0.0;
			bool first = true;
			foreach (Pane pane in this)
			{
				if (pane.Visible)
				{
					pane.UpdateTitleDock(scaleInfo);
					offsetMax += pane.ComputeLayoutSize(graphics, first);
					totalProportion += pane.Proportion;
					first = false;
				}
			}
			// freeLength is the length left over for proportional sharing once the fixed sizes are taken
			// out; with length 400 and fixed sizes totalling 100, it is 300.
			int freeLength = length - offsetMax;
			if (length > 0 && freeLength >= 0)
			{
				// remainingProportion is the proportion not yet handed out; with proportions 1 and 2, the first
				// pane is called with remainingProportion = 3 and the second with remainingProportion = 2.
				double remainingProportion = totalProportion;
				foreach (Pane pane in this)
				{
					if (pane.Visible)
					{
						pane.UpdateOffsets(freeLength, remainingProportion, totalProportion, ref offsetMin, ref offsetMax);
						remainingProportion -= pane.Proportion;
					}
				}
			}
			else
			{
				foreach (Pane pane in this)
					pane.ResetOffsets();
			}
			// Every pane, visible or not, then gets PaintAxesInRange with the original offset and
			// length.
			foreach (Pane pane in this)
				pane.PaintAxesInRange(scaleInfo, graphics, offset, length);
		}

		internal AxisPaint PaintAxes(SeriesPainter painter, System.Drawing.Rectangle [] rects, AxisPaint axisPaint)
		{
			// originalRects keeps the original rects, so each pane starts from the same input in
			// its working copy paneRects, and the flags from all panes are OR-ed together.
			System.Drawing.Rectangle [] originalRects = new System.Drawing.Rectangle [rects.Length];
			rects.CopyTo (originalRects, 0);
			System.Drawing.Rectangle [] paneRects = new System.Drawing.Rectangle [rects.Length];
			AxisPaint dwAxisMarks = AxisPaint.None;
			foreach (Pane pane in this)
			{
				originalRects.CopyTo (paneRects, 0);
				dwAxisMarks |= pane.ResolveAxisPaint (painter, paneRects, axisPaint);
				ChartUtils.GrowToHold (rects, paneRects);
			}
			return dwAxisMarks;
		}

		internal void PaintAdornments(SeriesPainter painter, IAdornment adornment, bool isLast)
		{
			foreach (Pane pane in this)
				pane.PaintPane (painter, adornment, isLast);
		}

		internal IUIObject FindUIObject(SeriesPainter painter, System.Drawing.Rectangle [] rects, int x, int y, bool test)
		{
			// The first pane in list order that returns a hit wins, and null comes back when none
			// does.
			IUIObject uiObject = null;
			foreach (Pane pane in this)
			{
				uiObject = pane.HitTest (painter, rects, x, y, test);
				if (uiObject != null)
					break;
			}
			return uiObject;
		}
		internal PaneSplitterTrack GetSplitterTrack(int x, int y)
		{
			// A point outside the chart rectangle cannot lie on a splitter.
			if (!Ambient.ScaleInfo.m_rcChart.Contains(x, y))
				return null;
			bool m_bHorizontal = Ambient.ScaleInfo.m_bHorizontal;
			Pane pane1 = null;
			foreach (Pane pane2 in this)
			{
				System.Drawing.Rectangle boundingRectangle = pane2.BoundingRectangle;
				// A point inside any pane is not on a border, so no drag starts.
				if (boundingRectangle.Contains(x, y))
					return null;
				// pane1 is the previous pane in list order, so a track always pairs neighbours,
				// with the earlier pane first.
				if (pane1 != null)
				{
					if (m_bHorizontal)
					{
						// Horizontal layout: the point must lie right of the current pane's left
						// edge and within its vertical span.
						if (x > boundingRectangle.X && y > boundingRectangle.Y && y < boundingRectangle.Bottom)
							return new PaneSplitterTrack (pane1, pane2, m_bHorizontal);
					}
					else
					{
						// Vertical layout: the point must lie above the current pane's top and
						// within its horizontal span.
						if (y < boundingRectangle.Y && x > boundingRectangle.X && x < boundingRectangle.Right)
							return new PaneSplitterTrack (pane1, pane2, m_bHorizontal);
					}
				}
				pane1 = pane2;
			}
			return null;
		}

		#endregion
		#region Public members

		/// <summary>
		/// Returns the element at the specified index.
		/// </summary>
		public Pane this [int index]
		{
			get
			{
				return (Pane) base[index];
			}
		}

		/// <summary>
		/// Returns a Pane object at a location.
		/// </summary>
		/// <param name="x">The x-coordinate of the target.</param>
		/// <param name="y">The y-coordinate of the target.</param>
		/// <returns>Returns the Pane hit, or returns <b>null</b> if none were hit.</returns>
		public Pane HitTest(int x, int y)
		{
			Pane pane1 = null;
			foreach (Pane pane2 in this)
			{
				// The first pane in list order whose bounding rectangle contains the point is
				// returned.
				if (pane2.BoundingRectangle.Contains(x, y))
				{
					pane1 = pane2;
					break;
				}
			}
			return pane1;
		}

		/// <summary>
		/// Removes all items from the collection
		/// </summary>
		public override void Clear()
		{
			// The first pane is saved, the list is cleared, and the pane is re-added, so Count is
			// 1 afterwards.
			Pane item = this[0];
			base.Clear();
			base.Add(item);
		}

		/// <summary>
		/// Removes the item at the specified position.
		/// </summary>
		/// <param name="index">The zero-based index of the item to add.</param>
		public override void RemoveAt(int index)
		{
			// Removing index 0 is silently ignored.
			if(index != 0)
				base.RemoveAt (index);
		}

		/// <summary>
		/// Adds a range of items to the collection.
		/// </summary>
		/// <param name="items">An array containing the objects to add to the collection</param>
		public void AddRange(Pane[] items)
		{
			for(int i=0; i<items.Length; i++)
			{
				var item = items[i];
				Add(item);
			}
		}

		/// <summary>
		/// Adds the Pane to the Panes collection.
		/// </summary>
		/// <param name="pane">The Pane to add.</param>
		public void Add(Pane pane)
		{
			// A pane whose Index is 0 replaces the first pane, and any other pane is appended.
			if(pane.Index != 0)
				base.Add(pane);
			else
				base[0] = pane;
		}

		/// <summary>
		/// Insert a Pane into the collection as the specified index.
		/// </summary>
		/// <param name="index">Integer representing the index of the new Pane.</param>
		/// <param name="pane">The Pane object to insert into the collection.</param>
		public void Insert(int index, Pane pane)
		{
			// Inserting at 0 goes to 1, so the first pane stays first.
			if(index == 0)
				index = 1;
			base.Insert(index, pane);
		}

		/// <summary>
		/// Copies a Pane object to the specified array.
		/// </summary>
		/// <param name="items">An array of Pane objects.</param>
		/// <param name="index">The index of the location in the array where the collection will be copied.</param>
		public void CopyTo(Pane[] items, int index)
		{
			base.CopyTo(items, index);
		}

		/// <summary>
		/// Removes a Pane from the Panes collection.
		/// </summary>
		/// <param name="pane">The Pane to remove.</param>
		public void Remove(Pane pane)
		{
			// A pane whose Index is 0 is never removed.
			if(pane.Index != 0)
				base.Remove(pane);
		}

		public override string ToString()
		{
			return "Panes";
		}
		#endregion
	}

	/// <summary>
	/// The combined proportion and the joint rectangle of both panes are captured once, at
	/// construction, so each drag shares a fixed sum over a fixed area.
	/// </summary>
	internal class PaneSplitterTrack : DravoTec.WinForms.Internal.IUIObjectTrack
	{
		private Pane firstPane;
		private Pane secondPane;
		private System.Drawing.Rectangle bounds;
		private double totalProportion;
		private bool horizontal;

		internal PaneSplitterTrack(Pane first, Pane second, bool isHorizontal)
		{
			this.firstPane = first;
			this.secondPane = second;
			this.totalProportion = this.firstPane.Proportion + this.secondPane.Proportion;
			this.bounds = Rectangle.Union(first.BoundingRectangle, second.BoundingRectangle);
			this.horizontal = isHorizontal;
		}

		public DravoTec.WinForms.HitType HitType
		{
			get
			{
				return 0;
			}
		}

		public object ContextData
		{
			get
			{
				return null;
			}
		}

		public string GetString(DravoTec.WinForms.Internal.UIString nString)
		{
			return null;
		}

		public object GetValue(DravoTec.WinForms.Internal.UIValue nValue)
		{
			return null;
		}

		public int GetCommandMenu()
		{
			return -1;
		}

		public void OnCommandEvent(object objSender, DravoTec.WinForms.Internal.CommandsEventArgs command, ref bool changed)
		{
		}

		public bool MouseTrack(int x, int y)
		{
			return true;
		}

		public DravoTec.WinForms.Internal.UITrackDirection BeginMouseTrack(int x, int y)
		{
            return (DravoTec.WinForms.Internal.UITrackDirection)4;
		}

		public void MouseTracking(int x, int y)
		{
			// Vertical case: with bounds Y 100, Height 200, total 2 and y 150, proportion = 50 × 2 / 200
			// = 0.5. Horizontal case, measured from the left: with X 0, Width 200 and x 50, proportion =
			// 2 − 0.5 = 1.5.
			double proportion = 0.0;
			if (!this.horizontal)
			{
				// The pointer is clamped to the joint bounds, so proportion stays between 0 and
				// totalProportion.
				if (y > this.bounds.Bottom)
					y = this.bounds.Bottom;
				if (y < this.bounds.Y)
					y = this.bounds.Y;
				proportion = (y - this.bounds.Y) * this.totalProportion / this.bounds.Height;
			}
			else
			{
				if (x > this.bounds.Right)
					x = this.bounds.Right;
				if (x < this.bounds.X)
					x = this.bounds.X;
				proportion = this.totalProportion - (x - this.bounds.X) * this.totalProportion / this.bounds.Width;
			}
			// proportion is kept between 1% and 99% of the total, so neither pane reaches zero; with a
			// total of 2, the range is 0.02 to 1.98.
			proportion = Math.Min(Math.Max(proportion, this.totalProportion * 0.01), this.totalProportion * 0.99);
			this.firstPane.Proportion = proportion;
			// The second pane takes the remainder, so the two proportions always add up to
			// totalProportion.
			this.secondPane.Proportion = this.totalProportion - this.firstPane.Proportion;
		}

		public void EndMouseTrack(int x, int y)
		{
		}
	}
}
