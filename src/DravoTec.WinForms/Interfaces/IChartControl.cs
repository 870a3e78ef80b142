using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Lets the chart's child controls raise the chart's mouse events.
	/// </summary>
	public interface IChartControl
	{
		void MouseDown(HitTestEventArgs e);
		void MouseUp(HitTestEventArgs e);
		void MouseMove(HitTestEventArgs e);
		void MouseClick(HitTestEventArgs e);
		void MouseDoubleClick(HitTestEventArgs e);
	}
}
