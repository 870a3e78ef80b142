using System;

namespace DravoTec.WinForms
{
	public enum Interlaced
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
	}
}
