using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Statistical 
{
	/// <summary>
	/// This class represents FrequencyPolygon object.
	/// </summary>
	/// <remarks>Frequency Polygon is similar to the Histogram.</remarks>
	public sealed class FrequencyPolygon : IntervalChartWithNormal, IGalleryType 
	{
		/// <summary>
		/// This constructor initialize a new object of this class.
		/// </summary>
		public FrequencyPolygon()
			: base()
		{
            // Frequency polygon uses the same curve and markers as the histogram but draws
            // intervals as lines.
            this.CurrentGallery = Galleries.Gallery.FrequencyPolygon;
		}

		#region PaintIGalleryType

		/// <summary>
		/// This method adds the line gallery to FrequencyPolygon gallery.
		/// </summary>
		/// <param name="statistics">Current statistics.</param>
		protected internal override void Attach(global::DravoTec.WinForms.Statistical.Statistics statistics) 
		{
			base.Attach (statistics);
			// The line gallery is used in place of bars for the interval values.
			galleryObj = statistics.ContainerX.GetGalleryObj (Gallery.Lines);
		}


		GalleryProp IGalleryType.GetProperties(int iPlane) 
		{
			return (GalleryProp)0x0401144E;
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
					return StatisticalResources.Get("FrequencyPolygon");
				case GalleryAttribute.DataSeriesCount:
					// Only one data series is shown, matching the single-series rule for drawing
					// markers.
					return 1;
				case GalleryAttribute.PointCaptions:
					return new string[] 
					{
                        this.statistics.ResourceString("frequencypolygon")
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
			return "Frequency Polygon";
		}
	}
}
