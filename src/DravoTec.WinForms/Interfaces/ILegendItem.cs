using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILegendItem : ILegendBoxItem
	{
		PointAttributes Attributes { get; }
	}
}
