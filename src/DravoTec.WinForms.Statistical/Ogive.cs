using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Statistical 
{
	/// <summary>
	/// This class represents Ogive object.
	/// </summary>
	/// <remarks>Ogive is the cumulative frequency polygon chart.</remarks>
	public sealed class Ogive : IntervalChart, IGalleryType, IPersistable  
	{
		/// <summary>
		/// This constructor initialize a new object of this class.
		/// </summary>
		public Ogive()
			: base()
		{
            this.CurrentGallery = Galleries.Gallery.Ogive;
			// Cumulative mode makes the intervals running totals; this class inherits from
			// IntervalChart directly, so it has no normal curve or markers.
			this.Cumulative = true;
		}

		#region IPersistable

		/// <summary>
		/// This method serializes some of the object public properties.
		/// </summary>
		/// <param name="bLoad">Serialization state.</param>
		/// <param name="pb">A PersistBase object that store serialized data.</param>
		void IPersistable.Serialize(bool bLoad, IPersistBase pb)
		{
			// Only the base interval settings are persisted, since there are no curve or marker
			// properties.
			this.Serialize(bLoad, pb);
		}

		#endregion
		#region IGalleryType

		/// <summary>
		/// This method adds the line gallery to Ogive gallery.
		/// </summary>
		/// <param name="statistics">Current statistics.</param>
		protected internal override void Attach(global::DravoTec.WinForms.Statistical.Statistics statistics) 
		{
			base.Attach (statistics);
			// Cumulative values are drawn as a line through the interval totals.
			galleryObj = statistics.ContainerX.GetGalleryObj (Gallery.Lines);
		}

		#region PaintIGalleryType
		void IGalleryType.Paint(int iPlane, PaintMarkBase pm, out int iWidth, out int iDepth) 
		{
			// Only the line gallery paints; the width and depth it sets are then replaced with
			// fixed values.
			galleryObj.Paint(2, pm, out iWidth, out iDepth);
			iWidth = 0;
			iDepth = 1;
		}

		GalleryProp IGalleryType.GetProperties(int iPlane) 
		{
			return (GalleryProp)0x04011446;
		}

		object IGalleryType.GetAttr(int iPlane, GalleryAttribute gat, object o, PaintMarkBase pm) 
		{
			switch (gat)
			{
				case GalleryAttribute.Init:
					// Init falls through to return null after initializing.
					this.Initialize();
					break;
				case GalleryAttribute.Name:
					return StatisticalResources.Get("Ogive");					
				case GalleryAttribute.DataSeriesCount:
					return 1;
				case GalleryAttribute.PointCaptions:
					return new string[]
					{
                        this.statistics.ResourceString("ogive")
					};				
			}
			return null;
		}
		#endregion
		#endregion

		/// <summary>
		/// This method get a string value representation of the current instance.
		/// </summary>
		/// <returns>This method get a string value representation of the current instance.</returns>
		public override string ToString() 
		{
			return "Cumulative Frequency Polygon";
		}
    }
}
