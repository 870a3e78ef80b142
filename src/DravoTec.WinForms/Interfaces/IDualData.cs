using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// The chart's two data stores: RawData as the user set it, Data as painted (compacted or
	/// transformed by a gallery).
	/// </summary>
	public interface IDualData
	{
		IDataEx Data { get; }
		IDataEx RawData { get; }
		bool DualData { get; set; }
		void RecalculateScaleIfNeeded();
	}
}
