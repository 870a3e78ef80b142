using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum BarFlags
	{
		AdornmentGrabber = 1,
		InteractiveOnly = 2,
		PaintBackground = 4,
		Resizeable = 8,
		SupportTitles = 16,
	}
}
