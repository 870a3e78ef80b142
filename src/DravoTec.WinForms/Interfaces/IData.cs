using System;

namespace DravoTec.WinForms.Internal
{
	public interface IData
	{
		int Series { get; }
		int Points { get; }
		IDataArray X { get; }
		IDataArray Y { get; }
		IDataArray YFrom { get; }
		bool InterpolateHidden { get; }
		int RealTimeDataOffset { get; }
		int RealTimeHeadPosition { get; }
		int RealTimeLabelOffset { get; }
		ILabelCollection GetValuesLegend(bool create);
		SeriesAttributesCollection GetSeriesAttributes();
		bool IsHidden(int series, int point);
		double GetPointTotal(int point, out double positive, out double negative);
		double GetSeriesTotal(int series, out double max, out double min);
		int GetPointIndex(int point);
		int GetPointIndexFromOffset(int offset);
		void SuspendUpdate();
		void ResumeUpdate();
	}
}
