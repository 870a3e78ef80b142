using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// How a docked bar (legend box, data grid) lays out its content: centred at its own size, or
	/// spread over the whole side it is docked to.
	/// </summary>
	public enum ContentLayout
	{
		Center = 0,
		Spread = 1,
	}
}
