using System;

namespace DravoTec.WinForms.Internal
{
	public enum BarEvent
	{
		BestSize = 0,
		ChangeClient = 1,
		ChangeColors = 2,
		ChangeDock = 3,
		Init = 4,
		ParentVisible = 5,
		PrepareGraphics = 6,
		Repaint = 7,
		SetDoubleBuffer = 8,
		ShowContextMenu = 9,
		SizeChanged = 10,
		VisibleChanged = 11,
		// Names the statistical extension uses.
		ChartLinked = ChangeClient,
		ChartSigMajor = SizeChanged,
		Size = BestSize,
	}
}
