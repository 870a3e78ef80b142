using System;

namespace DravoTec.WinForms.Galleries
{
	public enum ExplodingMode
	{
		None = 0,
		All = 1,
		First = 2,
		Last = 3,
	}
}
