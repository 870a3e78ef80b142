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
		Printable			= 0x0020,
		None				= 0,
		// Returned by Draw: the item was painted, so no fill is needed.
		Draw				= Paint,
		Custom				= Paint,
		Order				= Paint,
		Overlapping			= Paint,
		Obsolete			= Paint,
		// Reported by Flags.
		HasBorder			= Paint,
		TakeDockSpace		= Paint,
		FacedHidden			= Paint,
		FacedSmart			= AdvancedDIB,
		UseClientImage		= AdvancedDIB,
		Outside				= FullBorder,
		Inside				= InternalLine,
		HasInternal			= InternalLine,
	}

	/// <summary>
	/// Part of the frame to draw or lay out.
	/// </summary>
	public enum AdornmentItem
	{
		Border				= 0,
		InternalBorder		= 1,
		InternalRectBorder	= 2,
		Background			= 3,
		// The whole frame border, drawn around the chart.
		Adornment			= Border,
		Faced				= Border,
		// The border of a bar docked on one side (DockArea in nParam).
		Bar					= InternalBorder,
		Outside				= InternalBorder,
		Internal			= InternalRectBorder,
		Inside				= InternalRectBorder,
		Self				= Background,
	}
}
