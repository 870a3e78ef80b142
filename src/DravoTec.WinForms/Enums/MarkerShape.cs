using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Many cycles through the values 1 to 11 (Marble included); Picture lies outside that range.
	/// </summary>
	public enum MarkerShape
	{
		None = 0,
		Rect = 1,
		Circle = 2,
		Triangle = 3,
		InvertedTriangle = 4,
		Diamond = 5,
		Many = 6,
		HorizontalLine = 7,
		VerticalLine = 8,
		Cross = 9,
		Marble = 10,
		X = 11,
		Picture = 12,
		// Name the wizard's gallery presets use: the four-armed marker.
		Star4 = Cross,
	}
}
