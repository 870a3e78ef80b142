using System;

namespace DravoTec.WinForms.Internal
{
	public enum GalleryAttribute
	{
		DesignObject = 0,
		DesignString = 1,
		DynamicSeries = 2,
		DynamicSeriesOnMainGallery = 3,
		GalleryBitmap = 4,
		GalleryStrings = 5,
		Highlight = 6,
		InfoString = 7,
		NumSeriesPaint = 8,
		NumTypes = 9,
		Reset = 10,
		BarOuterGap = 11,
		// Names the maps extension (007) uses.
		PROPERTIES = DesignObject,
		DEFAULT_VIEW = GalleryBitmap,
		ACTUAL_DIMENSION = NumSeriesPaint,
		TIP_MASK = InfoString,
		ASSIGN_ELEMENT = GalleryStrings,
		DEFAULT_HIGHLIGHT_ATTRIBUTES = Highlight,
	}
}
