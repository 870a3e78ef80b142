using System;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// The values of one map region, one per series: the sum of the data points labelled with the
	/// region's text, and for a parent region the sums of its sub-regions.
	/// </summary>
	public class SeriesRegionData
	{
		double[] values;

		internal SeriesRegionData(int seriesCount)
		{
			values = new double[Math.Max(seriesCount, 0)];
		}

		internal int GetSeriesCount()
		{
			return values.Length;
		}

		internal double GetValue(int series)
		{
			return values[series];
		}

		internal void SetValue(int series, double value)
		{
			values[series] = value;
		}
	}
}
