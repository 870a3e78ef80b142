using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Values combine as bits. Draw returns these flags.
	/// </summary>
	[Flags]
	public enum AdornmentFlags
	{
		Paint				= 0x0001,
		AdvancedDIB			= 0x0002,
		FullBorder			= 0x0004,
		InternalLine		= 0x0008,
		DoubleBuffer		= 0x0010,
		Printable			= 0x0020
	}

	/// <summary>
	/// Part of the frame to draw or lay out.
	/// </summary>
	public enum AdornmentItem
	{
		Border				= 0,
		InternalBorder		= 1,
		InternalRectBorder	= 2,
		Background			= 3
	}
}
