using System;

namespace DravoTec.WinForms
{
	// Scroll is 0, a chart's own default (018 ChartInfo sets (RealTimeMode)0 where its twin in 022
	// sets RealTimeMode.Scroll); Loop draws the marker at the real-time head.
	public enum RealTimeMode
	{
		Scroll = 0,
		Loop = 1,
	}
}
