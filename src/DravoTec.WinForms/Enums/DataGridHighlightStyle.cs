using System;

namespace DravoTec.WinForms
{
	public enum DataGridHighlightStyle
	{
		None = 0,
		Auto = 1,
		Marker = 2,
		Series = 3,
	}
}
