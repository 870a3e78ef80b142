using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Command-table indexes of context menus shown for chart objects (see CommandId).
	/// </summary>
	public enum GraphObjMenus
	{
		ChartBackground = 34,
	}
}
