using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A group of legend box items; LegendItemAttributes are kept per group.
	/// </summary>
	public interface ILegendBoxItemCollection
	{
	}
}
