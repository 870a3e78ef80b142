using System;

namespace DravoTec.WinForms
{
	// Scroll is 0, a chart's own default (one ValnoVo ChartInfo sets (RealTimeMode)0 where its twin
	// sets RealTimeMode.Scroll); Loop draws the marker at the real-time head.
	public enum RealTimeMode
	{
		Scroll = 0,
		Loop = 1,
	}
}
