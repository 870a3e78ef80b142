using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// What Chart.Paint(Graphics, Rectangle, PaintStyles) draws besides the plot: the chart's
	/// background and frame, and its titles. None draws the chart on the caller's background.
	/// </summary>
	[Flags]
	public enum PaintStyles
	{
		None = 0,
		Background = 0x02,
		Titles = 0x10,
		/// <summary>A small tile of the chart (thumbnails, previews): no background square.</summary>
		PowerShellTile = None,
		/// <summary>The chart as shown in a window: background, frame and titles.</summary>
		PowerShell = Background | Titles
	}
}
