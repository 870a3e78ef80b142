using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The built-in chart types. Lines is 1 and Gantt (20) the last built-in one; command ids
	/// 29481..29500 select Gallery 1..20, and values above Gantt are extension galleries.
	/// </summary>
	public enum Gallery
	{
		None = 0,
		Lines = 1,
		Bar = 2,
		Area = 3,
		Scatter = 4,
		Pie = 5,
		Curve = 6,
		Pareto = 7,
		Step = 8,
		HighLowClose = 9,
		HighLow = HighLowClose,
		Surface = 10,
		Radar = 11,
		Cube = 12,
		Doughnut = 13,
		Pyramid = 14,
		Bubble = 15,
		OpenHighLowClose = 16,
		Candlestick = 17,
		Contour = 18,
		CurveArea = 19,
		Gantt = 20,
	}
}
