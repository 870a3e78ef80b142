using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Solid is the first of the FillMode commands (FillModeSolid + value).
	/// </summary>
	public enum FillMode
	{
		Solid = 0,
		Monochrome = 1,
		Pattern = 2,
		Gradient = 3,
		Hatch = Pattern,
	}
}
