using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// What the user may change interactively. AllowDrag is bit 1 in the old file format and off by
	/// default; everything else is allowed by default.
	/// </summary>
	[Flags]
	public enum AllowChanges
	{
		AllowDrag			= 0x0001,
		AxisScale			= 0x0002,
		AxisStep			= 0x0004,
		Clipboard			= 0x0008,
		Fonts				= 0x0010,
		Gallery				= 0x0020,
		LogarithmicScale	= 0x0040,
		Print				= 0x0080,
		Rotate				= 0x0100,
		SeriesGallery		= 0x0200,
		Titles				= 0x0400,
		View3D				= 0x0800,
		Default				= AxisScale | AxisStep | Clipboard | Fonts | Gallery | LogarithmicScale | Print | Rotate
								| SeriesGallery | Titles | View3D,
	}
}
