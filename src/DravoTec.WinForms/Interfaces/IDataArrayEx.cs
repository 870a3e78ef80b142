using System;

namespace DravoTec.WinForms.Internal
{
	public interface IDataArrayEx : IDataArray
	{
		IDataEx Data { get; set; }
		CompactFormulaHandler CompactFormula { get; }
		void Clear();
		void SetSize(int seriesCount, int pointCount, bool allocHidden);
		void RemoveSeries(int nSeries);
		void ReorderSeries(int[] order);
		void ShiftData(int nShift);
	}
}
