using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum Flag3D
	{
		None = 0,
		CubeExactBorder = 1,
		Horizontal = 2,
		InternalBorder = 4,
		NoShadow = 8,
		PieHole = 16,
	}
}
