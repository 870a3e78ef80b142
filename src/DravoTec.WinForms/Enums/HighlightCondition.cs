using System;

namespace DravoTec.WinForms
{
	public enum HighlightCondition
	{
		None = 0,
		GreaterThan = 1,
		InnerValues = 2,
		LessThan = 3,
		PointerLocation = 4,
	}
}
