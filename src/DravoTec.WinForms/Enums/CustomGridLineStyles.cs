using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum CustomGridLineStyles
	{
		None = 0,
		BackOnly = 1,
		ColorText = 2,
		Hide = 4,
		HideLine = 8,
		HideText = 16,
		OutsideText = 32,
		ShowValue = 64,
	}
}
