using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// An object that appears as an item of the legend box.
	/// </summary>
	public interface ILegendBoxItem
	{
	}
}
