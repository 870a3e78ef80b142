using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum BarState
	{
		Hotrack = 1,
	}
}
