using System;

namespace DravoTec.WinForms
{
	public enum HighlightSpeed
	{
		Normal = 0,
	}
}
