using System;
using System.Collections;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The titles of a chart (Chart.Titles). Each title is docked to one side of the plot area and
	/// reserves a strip of it; the titles are measured, painted and hit-tested in order.
	/// </summary>
	public sealed class TitleCollection : RequiresAmbientCollection, IListPersist
	{
		public TitleCollection() : base(true, RepaintFlags.Layout | RepaintFlags.All)
		{
		}

		internal TitleCollection(IAmbient ambient) : base(ambient, true, RepaintFlags.Layout | RepaintFlags.All)
		{
		}

		protected override object NewItem()
		{
			return new Title();
		}

		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding(item, index);
			IFrameAmbient frameAmbient = Ambient ;
			if (frameAmbient != null)
				AmbientUtils.SetFrameAmbient(item, frameAmbient);
		}

		public new Title this[int index]
		{
			get
			{
				return (Title)base[index];
			}
		}

		public void Add(Title title)
		{
			base.Add(title);
		}

		public void AddRange(Title[] titles)
		{
			base.AddRange(titles);
		}

		public void Insert(int index, Title title)
		{
			base.Insert(index, title);
		}

		public void Remove(Title title)
		{
			base.Remove(title);
		}

		public void CopyTo(Title[] titles, int index)
		{
			base.CopyTo(titles, index);
		}

		/// <summary>
		/// The first title docked at dock whose flags include all of flags, or, when none has
		/// them, the first title docked there; null when there is none.
		/// </summary>
		internal Title GetTitle(DockArea dock, AdornmentFlags2 flags)
		{
			Title first = null;
			foreach (Title title in this)
			{
				if (title.Dock != dock)
					continue;
				if ((title.Flags & flags) == flags)
					return title;
				if (first == null)
					first = title;
			}
			return first;
		}

		/// <summary>
		/// Adds each title's strip to the margins of its side (left in X, top in Y, right in Width,
		/// bottom in Height) for the sides named in flags.
		/// </summary>
		internal void GetDimensions(IGraphicsEx gx, RepaintFlags flags, ref Rectangle extents)
		{
			int maxWidth = 0;
			foreach (Title title in this)
			{
				title.Layout(gx, flags, ref extents, ref maxWidth);
			}
		}

		/// <summary>
		/// Paints the titles outside the plot area, each taking its strip from the margin
		/// rectangles (left, top, right, bottom).
		/// </summary>
		internal void PaintTitles(SeriesPainter painter, Rectangle[] areas)
		{
			foreach (Title title in this)
			{
				Rectangle bounds = Rectangle.Empty;
				title.Draw(painter, areas, ref bounds, false, HighlightState.Normal);
			}
		}

		/// <summary>
		/// The title under the painter's detection point, from the bounds of the last paint.
		/// </summary>
		internal IUIObject HitTest(SeriesPainter painter, Rectangle[] areas)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				Title title = this[i];
				if (title.TextBounds.Contains(painter.m_xDetect, painter.m_yDetect))
					return title;
			}
			return null;
		}

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[] { "index" };
			return 1;
		}

		void IListPersist.SetItem(int[] indexes, object item)
		{
			base.Add(item);
		}

		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object attrib)
		{
			indexes = new int[1];
			if (item != null)
				indexes[0] = IndexOf(item);
			attrib = item;
		}

		object IListPersist.ItemFromIndex(int[] indexes)
		{
			int i = indexes[0];
			if (i >= Count)
				base.Add(NewItem());
			return this[i];
		}

		public override string ToString()
		{
			return "Titles";
		}
	}

	/// <summary>
	/// A title added interactively (the title command of the toolbar or menus).
	/// </summary>
	public partial class TitleDockable : Title
	{
		public TitleDockable()
		{
		}
	}
}
