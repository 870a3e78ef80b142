using System;

namespace DravoTec.WinForms.Internal
{
	// The low two bits of a Face value carry a BorderEffect (galleries OR it in), so the face bits
	// start at 0x10000: Front|Back = 0x30000, Left|Right = 0xC0000, the two side borders 0x6000000
	// (Area.cs, Curve.cs, Pyramid.cs and the casts 262144, 524288, 983040, ~0x6000000).
	[Flags]
	public enum Face
	{
		Front = 0x10000,
		Back = 0x20000,
		Left = 0x40000,
		Right = 0x80000,
		Top = 0x100000,
		Bottom = 0x200000,
		NoSideBorders = 0x1000000,
		LeftBorder = 0x2000000,
		RightBorder = 0x4000000,
		NoShadows = 0x8000000,
		All = Front | Back | Left | Right | Top | Bottom,
	}
}
