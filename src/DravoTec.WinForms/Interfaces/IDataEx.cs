using System;

namespace DravoTec.WinForms.Internal
{
	public interface IDataEx : IData
	{
		new int Series { get; set; }
		new int Points { get; set; }
		IDataEx CompactedData { get; }
		void AdjustSize(IDataArrayEx array, int series, int point);
		void Clear();
		bool CommitChanges();
		void FitNewValue(int series, int point, bool isX, double value);
		void RandomIfNeeded(RandomFlags randomFlags);
		void RecalculateScale();
		void ReorderSeries(int[] order);
		void ShiftData(int count);
	}
}
