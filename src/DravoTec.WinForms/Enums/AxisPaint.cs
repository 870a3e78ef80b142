using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum AxisPaint
	{
		None = 0,
		After = 1,
		Axis = 2,
		Before = 4,
		CustomGrid = 8,
		Detected = 16,
		Grid = 32,
		Labels = 64,
		Title = 128,
	}
}
