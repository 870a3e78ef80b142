using System.Collections;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Class VisibleMapRegions
	/// </summary>
	public class VisibleMapRegions : System.Collections.IEnumerable 
	{
		#region Instance
		#region Variables
		/// <summary>
		/// Holds regions in the order they were added; the list is untyped, so each read casts to
		/// MapRegion.
		/// </summary>
		private ArrayList regions = new ArrayList();
		#endregion
		#endregion

		#region Class
		#region Properties
		/// <summary>
		/// Returns a reference to the point at index i.
		/// </summary>
		public MapRegion this[int i] 
		{
			get 
			{
				// An index at or past Count yields null instead of throwing, while a negative
				// index still throws from the list.
				return i<regions.Count?(MapRegion)regions[i]:null;
			}
		}

		/// <summary>
		/// Only code in this assembly can add regions, so callers see a read-only collection.
		/// </summary>
		internal void Add(MapRegion p){regions.Add(p);}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return regions.Count;
			}
		}
		#endregion

		#region IEnumerator

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
		{
			return regions.GetEnumerator();
		}		
		#endregion
		#endregion
	}
}
