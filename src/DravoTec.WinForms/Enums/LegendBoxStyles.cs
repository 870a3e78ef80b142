using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum LegendBoxStyles
	{
		HidePartial = 1,
		NoColor = 2,
		RightAlign = 4,
		ShowMenu = 8,
		Wordbreak = 16,
	}
}
