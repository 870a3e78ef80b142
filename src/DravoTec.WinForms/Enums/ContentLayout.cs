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
		// Placed at the start or at the end of the bar's side (wizard legend page).
		Near = 2,
		Far = 3,
	}
}
