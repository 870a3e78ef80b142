using System;

namespace DravoTec.WinForms
{
	public enum RealTimeMode
	{
		Loop = 0,
		Scroll = 1,
	}
}
