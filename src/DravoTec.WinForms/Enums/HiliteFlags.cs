using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum HiliteFlags
	{
		None = 0,
		Off = 1,
		On = 2,
		Pushed = 4,
		// Name the wizard uses: a focused item is drawn highlighted.
		Focus = On,
	}
}
