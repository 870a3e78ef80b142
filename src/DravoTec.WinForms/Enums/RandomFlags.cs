using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum RandomFlags
	{
		None = 0,
		Invalidate = 1,
	}
}
