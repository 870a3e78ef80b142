using System;

namespace DravoTec.WinForms.Internal
{
	public enum IPaintXMethod
	{
		PaintAfter = 0,
		PaintBackground = 1,
		PaintBefore = 2,
		PaintRecalc = 3,
	}
}
