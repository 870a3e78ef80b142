using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A chart type: its properties and attributes, and the painting of its series.
	/// </summary>
	public interface IGalleryType
	{
		void Reset();
		int GetNumSeries(int gallerySubType);
		GalleryProp GetProperties(int gallerySubType);
		object GetAttr(int gallerySubType, GalleryAttribute attribute, object defaultValue, PaintMarkBase pmb);
		void Paint(int gallerySubType, PaintMarkBase pmb, out int firstSeries, out int seriesDepth);
	}
}
