using System;

namespace DravoTec.WinForms
{
	public enum Stacked
	{
		No = 0,
		Normal = 1,
		Stacked100 = 2,
	}
}
