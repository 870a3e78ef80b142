using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// An extension that is told when the chart's data changed (the statistics extension
	/// recalculates its studies).
	/// </summary>
	public interface IDataX
	{
		bool DataChanged();
	}
}
