using System;

namespace DravoTec.WinForms
{
	public enum PageOrientation
	{
		Default = 0,
		Landscape = 1,
		Portrait = 2,
	}
}
