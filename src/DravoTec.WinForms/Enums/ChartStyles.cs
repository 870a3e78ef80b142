using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Behaviour switches of a chart. The old file format fixes some bits: Monochrome 0x200,
	/// crosshairs 0x10000, ToolTips 0x20000 and context menus 0x40000 (on by default); client code
	/// clears BackgroundDefault (0x400) for transparent charts, as printing does.
	/// </summary>
	[Flags]
	public enum ChartStyles
	{
		AllowScroll			= 0x000001,
		NoFadeAnimation		= 0x000002,
		CacheImage			= 0x000004,
		DoubleBuffer		= 0x000008,
		FastLegends			= 0x000010,
		ForceDataDriven		= 0x000020,
		HideZLabels			= 0x000080,
		NoLegInvalidate		= 0x000100,
		Monochrome			= 0x000200,
		BackgroundDefault	= 0x000400,
		NoTextSmoothing		= 0x000800,
		OnlyChart			= 0x001000,
		PaintMarker			= 0x002000,
		PaintNoChart		= 0x004000,
		ScrollBars			= 0x008000,
		ToolTips			= 0x020000,
		ContextMenus		= 0x040000,
		SideBySide			= 0x080000,
		Default				= AllowScroll | BackgroundDefault | DoubleBuffer | ScrollBars | ToolTips | 0x040000,
	}
}
