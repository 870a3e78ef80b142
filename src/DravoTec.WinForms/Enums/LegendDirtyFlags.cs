using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum LegendDirtyFlags
	{
		ClientChanged = 1,
		Layout = 2,
	}
}
