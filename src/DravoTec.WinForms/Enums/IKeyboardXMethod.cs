using System;

namespace DravoTec.WinForms.Internal
{
	public enum IKeyboardXMethod
	{
		KeyDown = 0,
		KeyUp = 1,
		SetFocus = 2,
	}
}
