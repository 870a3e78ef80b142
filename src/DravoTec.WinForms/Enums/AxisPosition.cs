using System;

namespace DravoTec.WinForms
{
	public enum AxisPosition
	{
		Far = 0,
		Near = 1,
		Zero = 2,
	}
}
