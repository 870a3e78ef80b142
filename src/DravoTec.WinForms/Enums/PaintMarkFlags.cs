using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// State of the series painter. NewBrush | NewPen (24) are cleared before the GDI objects are
	/// rebuilt.
	/// </summary>
	[Flags]
	public enum PaintMarkFlags
	{
		UseXData		= 0x01,
		InBetween		= 0x02,
		NoHighlightAttr	= 0x04,
		NewBrush		= 0x08,
		NewPen			= 0x10,
		HighlightSeries	= 0x20,
		HighlightPoint	= 0x40,
		HighlightMarker	= 0x80,
	}
}
