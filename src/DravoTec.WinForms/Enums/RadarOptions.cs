using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Radar options; the old file format stores them as bits ShowLines 1, FillArea 2, Circular 4,
	/// Closed 8, Shadows 16 and Clockwise 32, with ShowLines, Closed and Clockwise on by default.
	/// </summary>
	[Flags]
	public enum RadarOptions
	{
		ShowLines	= 0x01,
		FillArea	= 0x02,
		Circular	= 0x04,
		Closed		= 0x08,
		Shadows		= 0x10,
		Clockwise	= 0x20,
		Default		= ShowLines | Closed | Clockwise,
	}
}
