using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Sample data a gallery shows at design time.
	/// </summary>
	public interface IGalleryDesign
	{
		int DesiredSeries { get; }
		int DesiredPoints { get; }
		string GetLabel(int index);
		void GetRandomData(double[] yValues, Random random, int index, int series, int totalSeries, int totalPoints);
		void SetRange(double minimum, double maximum);
	}
}
