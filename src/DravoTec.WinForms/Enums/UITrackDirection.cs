using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// The directions a mouse drag of a UI object follows. The pane splitter, which moves only
	/// up and down, answers 4 (Vertical).
	/// </summary>
	[Flags]
	public enum UITrackDirection
	{
		Horizontal	= 0x1,
		x			= Horizontal,
		Vertical	= 0x4,
		y			= Vertical,
		All			= Horizontal | Vertical,
		xy			= All,
	}
}
