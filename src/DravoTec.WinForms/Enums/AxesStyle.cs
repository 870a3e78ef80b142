using System;

namespace DravoTec.WinForms
{
	public enum AxesStyle
	{
		None = 0,
		FlatFrame = 2,
		Frame3D = 1,
		Math = 3,
	}
}
