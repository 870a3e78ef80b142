using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum AxisFlags
	{
		NonLinear = 1,
		PointAttr = 2,
	}
}
