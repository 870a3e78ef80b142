using System;

namespace DravoTec.WinForms.Internal
{
	public enum IconKind
	{
		Arrow = 0,
		Check = 1,
	}
}
