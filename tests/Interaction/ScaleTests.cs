using DravoTec.WinForms;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>Data set through the chart's API while the chart is shown: the Y axis follows the values.</summary>
	public class ScaleTests
	{
		[Fact]
		public void DataSetOnAShownChartRescalesTheYAxis()
		{
			using (CoreChartHost host = new CoreChartHost(true, 500, 400))
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 });
				User.Settle();
				double max = chart.AxisY.Max;
				Assert.InRange(max, 40, 60);

				chart.Data[0, 1] = 400;
				User.Settle();
				Assert.InRange(chart.AxisY.Max, 400, 600);

				chart.Data[0, 1] = 5;
				User.Settle();
				Assert.Equal(max, chart.AxisY.Max);
			}
		}
	}
}
