using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum Outside
	{
		None = 0,
		Down = 2,
		Horizontal = 12,
		Left = 4,
		Right = 8,
		Up = 1,
		Vertical = 3,
	}
}
