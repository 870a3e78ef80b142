/*
 * Holds the data for one tile in the chart wizard's grid, and also serves as the comparer that
 * sorts and searches those tiles by display name. The view stores these objects in an ArrayList
 * and reads them when it paints. Rank selects the tile's slice of the shared image strip, and
 * IsEnabled decides whether a caption is drawn. For a lookup, a throwaway instance that carries
 * only a name is compared against the stored items.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace DravoTec.Wizard
{
	internal sealed class ItemComparer : IComparer
	{
		private int version;
		private string id;
		private string name;
		private string description;
		private bool supportsPreview;
		private string sampleDatabase;
		private int flags;
		private long installedVersion;

		public ItemComparer()
		{
		}
		#region Constructor

		/// <summary>
		/// Leaves flags and the installed version at zero.
		/// </summary>
		public ItemComparer( string id, string name, string description, bool supportsPreview, string sampleDatabase, int version ) :
			this(id, name, description, supportsPreview, sampleDatabase, version, 0, 0)
		{
		}

		public ItemComparer( string id, string name, string description, bool supportsPreview, string sampleDatabase, int version, int flags, long nInstalledVersion )
		{
			this.version = version;

			this.id = id;
			this.name = name;
			this.description = description;
			this.supportsPreview = supportsPreview;
			this.sampleDatabase = sampleDatabase;
			this.flags = flags;
			this.installedVersion = nInstalledVersion;
		}
		#endregion

		#region Properties

		public string Key 
		{
			get
			{
				return id;
			}
		}

		public string Text 
		{
			get
			{
				return name;
			}
		}

		public string Category 
		{
			get
			{
				return description;
			}
		}

		public bool IsEnabled 
		{
			get
			{
				return supportsPreview;
			}
		}

		public string Source 
		{
			get
			{
				return sampleDatabase;
			}
		}

		/// <summary>
		/// The view multiplies this value by the tile width to pick the source slice of the image
		/// strip, so it acts as a zero-based column index.
		/// </summary>
		public int Rank 
		{
			get
			{
				return version;
			}
		}

		public int Weight
		{
			get
			{
				return flags;
			}
		}

		public long Timestamp
		{
			get
			{
				return installedVersion;
			}
		}

		public string DisplayText(){return name;}

		/// <summary>
		/// Both arguments must be ItemComparer instances. The arguments are passed to
		/// String.Compare in reverse order, so the order is descending by name, case-sensitive and
		/// culture-sensitive. For example, "Bar" sorts after "Line". Sort and BinarySearch must use
		/// this same comparer.
		/// </summary>
		int IComparer.Compare(object obj1, object obj2)
		{
			ItemComparer template1 = obj1 as ItemComparer;
			ItemComparer template2 = obj2 as ItemComparer;

			return String.Compare(template2.name, template1.name, false, System.Globalization.CultureInfo.CurrentCulture);
		}

		#endregion		
	}

	
}
