using System;

namespace DravoTec.WinForms.Internal
{
	public enum ExtensionTarget
	{
		Keyboard = 0,
		Paint = 1,
	}
}
