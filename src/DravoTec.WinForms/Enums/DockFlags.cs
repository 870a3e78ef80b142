using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum DockFlags
	{
		FullBorder = 1,
		HasBorder = 2,
		LayoutPending = 4,
		Size = 8,
	}
}
