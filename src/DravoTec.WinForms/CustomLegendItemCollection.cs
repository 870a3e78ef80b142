using System;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms 
{
	/// <summary>
	/// Represents a collection of custom <see cref="CustomLegendItem"/> objects. 
	/// It belongs to the <see cref="Legend.CustomItems"/> object.
	/// </summary>
	public sealed class CustomLegendItemCollection : PointAttributesAwareCollection, ILegendItemCollection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomLegendItemCollection"/> class.
		/// </summary>
		public CustomLegendItemCollection () : this (null) {}

		/// <summary>
		/// Every change to this collection requests a redraw of the legend items and the legend
		/// layout, passed once to the base collection.
		/// </summary>
		internal CustomLegendItemCollection (IAmbient ambient) : 
			base (ambient, RepaintFlags.LegendItems | RepaintFlags.LegendLayout) 
		{
		}

		bool ILegendItemCollection.DrawLine (PaintMarkBase e) 
		{
			// The current series number is used directly as the index into the custom items, so
			// custom item N supplies the line setting for legend row N.
			CustomLegendItem i = this [e.m_currentSeries];
			// A missing item draws no line.
			return i == null ? false : i.ShowLine;
		}

		/// <summary>
		/// Gets an item of the collection.
		/// </summary>
		public CustomLegendItem this [int index] 
		{ 
			get 
			{ 
				return (CustomLegendItem)base [index];
			} 
		}

		/// <summary>
		/// Creates a new instance of the <see cref="CustomLegendItem"/> used by this collection.
		/// </summary>
		protected override object NewItem () 
		{
			// New items share this collection's ambient, so they repaint the same chart as the
			// collection.
			return new CustomLegendItem (this.Ambient);
		}
		
		/// <summary>
		/// Copies the collection items to an array, starting at a particular index.
		/// </summary>
		public void CopyTo (CustomLegendItem[] items, int index) 
		{
			base.CopyTo (items, index);
		}

		/// <summary>
		/// Adds a <see cref="CustomLegendItem"> object to the end of the collection.
		/// </summary>
		/// <param name="item">The <see cref="CustomLegendItem"> object to be added at the end of the collection.
		public void Add (CustomLegendItem item) 
		{
			base.Add (item);
		}

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		public void Insert (int index, CustomLegendItem item) 
		{
			base.Insert (index, item);
		}

		/// <summary>
		/// Searches for a specified value and returns the zero-based index of the first occurrence within the collection.
		/// </summary>
		public int IndexOf (CustomLegendItem item) 
		{
			return base.IndexOf (item);
		}

		/// <summary>
		/// Determines whether an item is in the collection. 
		/// </summary>
		public bool Contains (CustomLegendItem item) 
		{
			return base.Contains (item);
		}

		/// <summary>
		/// Removes the first occurrence of a specific item from the collection.
		/// </summary>
		public void Remove (CustomLegendItem item) 
		{
			base.Remove (item);
		}
	}
}
