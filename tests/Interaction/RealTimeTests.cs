using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// A running real-time chart: points added one at a time between BeginAddData and EndAddData
	/// into a buffer of fixed size, in scroll and in loop mode.
	/// </summary>
	public class RealTimeTests
	{
		private static double[] Run(RealTimeMode mode, int added)
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				chart.Data.Series = 1;
				chart.Data.Points = 0;
				chart.RealTime.Mode = mode;
				chart.RealTime.BufferSize = 5;
				for (int i = 1; i <= added; i++)
				{
					chart.RealTime.BeginAddData(1, RealTimeAction.Append);
					// While adding, point 0 is the point being added.
					chart.Data[0, 0] = i;
					chart.RealTime.EndAddData(false, true);
					User.Settle();
				}
				Assert.Equal(added >= 5, chart.RealTime.IsBufferFull);
				double[] values = new double[chart.Data.Points];
				for (int p = 0; p < values.Length; p++)
					values[p] = chart.Data[0, p];
				return values;
			}
		}

		[Fact]
		public void ScrollModeKeepsTheLastPointsInOrder()
		{
			Assert.Equal(new double[] { 1, 2, 3 }, Run(RealTimeMode.Scroll, 3));
			Assert.Equal(new double[] { 4, 5, 6, 7, 8 }, Run(RealTimeMode.Scroll, 8));
		}

		[Fact]
		public void LoopModeOverwritesTheOldestPointInPlace()
		{
			Assert.Equal(new double[] { 6, 7, 8, 4, 5 }, Run(RealTimeMode.Loop, 8));
		}

		[Fact]
		public void ValuesAddedRightAfterTheBufferShrinksAreKeptInEverySeries()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 1, 2, 3, 4, 5, 6, 7, 8 }, new double[] { 1, 2, 3, 4, 5, 6, 7, 8 });
				User.Settle();
				chart.RealTime.BufferSize = 5;
				chart.RealTime.BeginAddData(1, RealTimeAction.Append);
				chart.Data[0, 0] = 10;
				chart.Data[1, 0] = 20;
				chart.RealTime.EndAddData(false, true);
				User.Settle();
				Assert.Equal(new double[] { 10, 20 }, new double[] { chart.Data[0, 4], chart.Data[1, 4] });
			}
		}

		[Fact]
		public void PointsAppendedTogetherFollowTheExistingOnesInOrder()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				chart.Data.Series = 1;
				chart.Data.Points = 0;
				chart.RealTime.BufferSize = 10;
				chart.RealTime.BeginAddData(3, RealTimeAction.Append);
				for (int p = 0; p < 3; p++)
					chart.Data[0, p] = p + 1;
				chart.RealTime.EndAddData(false, true);
				User.Settle();
				chart.RealTime.BeginAddData(2, RealTimeAction.Append);
				chart.Data[0, 0] = 4;
				chart.Data[0, 1] = 5;
				chart.RealTime.EndAddData(false, true);
				User.Settle();
				double[] values = new double[chart.Data.Points];
				for (int p = 0; p < values.Length; p++)
					values[p] = chart.Data[0, p];
				Assert.Equal(new double[] { 1, 2, 3, 4, 5 }, values);
			}
		}
	}
}
