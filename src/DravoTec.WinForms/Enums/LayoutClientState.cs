using System;

namespace DravoTec.WinForms.Internal
{
	public enum LayoutClientState
	{
		Layout = 0,
		LayoutPaint = 1,
		PreLayout = 2,
		PreLayoutPaint = 3,
	}
}
