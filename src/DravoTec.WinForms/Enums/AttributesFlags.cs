using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Flags of a series' attributes. The old file format stores UseBorderForLines as 0x1,
	/// Horizontal 0x200, multiple colours (EachBar) 0x10000, the border between segments
	/// (InternalBorder) 0x2000000 and a hidden series 0x4000000.
	/// </summary>
	[Flags]
	public enum AttributesFlags
	{
		None				= 0,
		UseBorderForLines	= 0x0000001,
		Cluster				= 0x0000002,
		NoBorders			= 0x0000004,
		Show3D				= 0x0000008,
		Horizontal			= 0x0000200,
		EachBar				= 0x0010000,
		InternalBorder		= 0x2000000,
		HideSeries			= 0x4000000,
		RegionBorder		= UseBorderForLines,
		// Names the statistical extension uses.
		BarDonutLines = 0x8000000,
	}
}
