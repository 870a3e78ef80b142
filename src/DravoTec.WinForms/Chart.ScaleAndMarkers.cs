using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Members the statistical extension calls on the chart.
	/// </summary>
	public partial class Chart
	{
		/// <summary>
		/// Recomputes the value range of the painted data and lays the scales out again.
		/// </summary>
		public void RecalculateScale()
		{
			displayedData.RecalculateScale();
			InvalidateChart(RepaintFlags.Scale);
		}

		/// <summary>
		/// Pixel position of the marker of a point of the painted data: the X value (or the point's
		/// index position on the X axis when there are no X values) and the Y value on the series'
		/// Y axis; swapped on a rotated (horizontal) chart.
		/// </summary>
		public Point MarkerToPixel(int series, int point)
		{
			IData data = displayedData;
			AxisX axisX = AxisX;
			AxisY axisY = null;
			if (series >= 0 && series < Series.Count)
				axisY = Series[series].AxisY;
			if (axisY == null)
				axisY = AxisY;

			double xValue;
			if (data.X != null && data.X.HasData)
				xValue = data.X[series, point];
			else
			{
				// An inverted axis counts the slots down from ValidatedMax, as the painter does.
				if (axisX.Inverted)
					xValue = axisX.ValidatedMax - point - 1.0;
				else
					xValue = point + axisX.ValidatedMin;
				if ((globalAttributes.TypeProp & GalleryProp.Centered) != 0)
					xValue += .5;
			}

			int x = axisX.ValueToPixel(xValue);
			int y = axisY.ValueToPixel(data.Y[series, point]);
			if (scaleInfo != null && scaleInfo.m_bHorizontal)
				return new Point(y, x);
			return new Point(x, y);
		}

		/// <summary>
		/// Brings the value range of the painted data up to date (after a gallery filled its own
		/// data store).
		/// </summary>
		/// <summary>
		/// Tells the IDataX extensions (statistics) that the chart's own data changed; a gallery's
		/// data store (dual data) is not the chart's data.
		/// </summary>
		internal void NotifyDataExtensions(IDataEx data)
		{
			if (!object.ReferenceEquals(data, dataValues) || !ShouldSerializeExtensions())
				return;
			foreach (object extension in Extensions)
			{
				IDataX dataX = extension as IDataX;
				if (dataX != null)
					dataX.DataChanged();
			}
		}

		void IDualData.RecalculateScaleIfNeeded()
		{
			// The pending recalculation is done here and not again at the next paint, so the
			// limits a gallery then widens the scale to (SPC control limits) stay.
			if (scaleInfo != null)
				scaleInfo.m_pendingUpdates &= ~RepaintFlags.RecalculateScale;
			displayedData.RecalculateScale();
		}

		/// <summary>
		/// The object that paints a built-in gallery (the one the chart uses for it), for galleries
		/// that paint through another one.
		/// </summary>
		IGalleryType IContainerX.GetGalleryObj(Gallery gallery)
		{
			IGalleryType galleryType;
			IGalleryTypeEx galleryTypeEx;
			globalAttributes.GetGalleryType(gallery, out galleryType, out galleryTypeEx);
			return galleryType;
		}
	}
}
