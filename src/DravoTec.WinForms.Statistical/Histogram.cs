using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Statistical 
{
	/// <summary>
	/// This class represents the Histogram object.
	/// </summary>
	/// <remarks>Histogram can be used to calculate a distribution of the data.</remarks>
	public sealed class Histogram : IntervalChartWithNormal, IGalleryType 
	{
		/// <summary>
		/// This constructor initializes a new object of this class.
		/// </summary>
		public Histogram()
			: base()
		{
            // Histogram draws its intervals with the bar gallery and can overlay the normal curve
            // and markers.
            this.CurrentGallery = Galleries.Gallery.Histogram;
		}

		#region PaintIGalleryType

		/// <summary>
		/// This method add the bar gallery to Histogram gallery.
		/// </summary>
		/// <param name="statistics">Current statistics.</param>
		protected internal override void Attach(global::DravoTec.WinForms.Statistical.Statistics statistics) 
		{
			base.Attach (statistics);
			// The bar gallery performs the actual interval painting in Paint.
			galleryObj = statistics.ContainerX.GetGalleryObj(Gallery.Bar);
		}

		GalleryProp IGalleryType.GetProperties(int iPlane) 
		{
			return (GalleryProp)0x04011808;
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
					return StatisticalResources.Get("Histogram");					
				case GalleryAttribute.DataSeriesCount:
					// Only one data series is shown, matching the single-series rule for drawing
					// markers.
					return 1;
				case GalleryAttribute.PointCaptions:
					return new string[]
					{
                        this.statistics.ResourceString("histogram")
					};				
			}
			return null;
		}
		#endregion

		/// <summary>
		/// This method get a string value representation of the current instance.
		/// </summary>
		/// <returns>This method get a string value representation of the current instance.</returns>
		public override string ToString() 
		{
			return "Histogram";
		}

    }
}
