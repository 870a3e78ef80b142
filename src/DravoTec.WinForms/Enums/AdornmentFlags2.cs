using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// State of a title. The old file format stores PlotAreaOnly as bit 1 and RichText as bit 16.
	/// </summary>
	[Flags]
	public enum AdornmentFlags2
	{
		PlotAreaOnly	= 0x001,
		Accept			= 0x002,
		DockLocked		= 0x004,
		Hidden			= 0x008,
		RichText		= 0x010,
		MinMax			= 0x020,
		NoPlacement		= 0x040,
		PaintIt			= 0x080,
		Primary			= 0x100,
		Selectable		= 0x200,
	}
}
