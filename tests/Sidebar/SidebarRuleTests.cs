using System;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Tests;
using Xunit;

namespace ValnoVo.SidebarTests
{
	/// <summary>
	/// The rules the gadgets' charts rest on: the smart Y-axis assignment (AxisAdjuster with
	/// SeriesAxisGroup, which ChartInfo applies) and the shading of a colour (ColorFader on
	/// HsvColor, which a map gadget's colour bands take).
	/// </summary>
	[Collection("Sidebar")]
	public class SidebarRuleTests
	{
		private static Chart Chart(params double[][] series)
		{
			Chart chart = new Chart();
			chart.Data.Series = series.Length;
			chart.Data.Points = series[0].Length;
			for (int s = 0; s < series.Length; s++)
				for (int p = 0; p < series[s].Length; p++)
					chart.Data[s, p] = series[s][p];
			return chart;
		}

		[Theory]
		[InlineData(1000, true)]    // thousands beside units: their own axis
		[InlineData(2, false)]      // overlapping ranges share the axis
		public void ASeriesOfAnotherMagnitudeGoesToTheSecondYAxis(double scale, bool second)
		{
			LicensedChart.Enter();
			try
			{
				using (Chart chart = Chart(new double[] { 1, 2, 3 }, new double[] { 1 * scale, 1.5 * scale, 2 * scale }))
				{
					AxisAdjuster.ApplySmartSettings(chart, SmartSettings.AxisY, false);
					Assert.Same(chart.AxisY, chart.Series[0].AxisY);
					Assert.Same(second ? chart.AxisY2 : chart.AxisY, chart.Series[1].AxisY);
				}
			}
			finally
			{
				LicensedChart.Leave();
			}
		}

		[Fact]
		public void AThirdMagnitudeGetsANewAxisAndAStackedChartKeepsOne()
		{
			LicensedChart.Enter();
			try
			{
				double[] units = { 1, 2, 3 }, thousands = { 1000, 2000, 3000 }, millions = { 1e6, 2e6, 3e6 };
				using (Chart chart = Chart(units, thousands, millions))
				{
					AxisAdjuster.ApplySmartSettings(chart, SmartSettings.AxisY, false);
					Assert.Same(chart.AxisY2, chart.Series[1].AxisY);
					AxisY third = chart.Series[2].AxisY;
					Assert.NotSame(chart.AxisY, third);
					Assert.NotSame(chart.AxisY2, third);
					Assert.Same(chart.AxesY[chart.AxesY.Count - 1], third);
				}
				using (Chart chart = Chart(units, thousands))
				{
					chart.AllSeries.Stacked = Stacked.Normal;
					AxisAdjuster.ApplySmartSettings(chart, SmartSettings.AxisY, false);
					Assert.Same(chart.AxisY, chart.Series[1].AxisY);
				}
			}
			finally
			{
				LicensedChart.Leave();
			}
		}

		[Fact]
		public void AFlatSeriesWithinTheRangeSharesTheAxis()
		{
			LicensedChart.Enter();
			try
			{
				using (Chart chart = Chart(new double[] { 1, 2, 3 }, new double[] { 2, 2, 2 }))
				{
					AxisAdjuster.ApplySmartSettings(chart, SmartSettings.AxisY, false);
					Assert.Same(chart.AxisY, chart.Series[1].AxisY);
				}
			}
			finally
			{
				LicensedChart.Leave();
			}
		}

		[Fact]
		public void AColourFadesInBrightnessStepsKeepingItsHue()
		{
			Color red = Color.FromArgb(200, 40, 40);
			HsvColor start = HsvColor.FromColor(red);
			ColorFader fader = new ColorFader(red, 4);
			double[] brightness = { 30, 47.5, 65, 82.5 };
			foreach (double expected in brightness)
			{
				HsvColor shade = HsvColor.FromColor(fader.NextColor());
				Assert.InRange(shade.Brightness, expected - 1, expected + 1);
				Assert.InRange(shade.Hue, start.Hue - 1, start.Hue + 1);
				Assert.InRange(shade.Saturation, start.Saturation - 1, start.Saturation + 1);
			}
		}

		[Theory]
		[InlineData(255, 128, 0)]
		[InlineData(0, 128, 128)]
		[InlineData(60, 20, 200)]
		[InlineData(128, 128, 128)]
		public void HsvGivesBackTheColour(int r, int g, int b)
		{
			HsvColor hsv = HsvColor.FromColor(Color.FromArgb(r, g, b));
			// channels come back within one step (the conversion truncates)
			foreach (Color back in new Color[] { hsv.ToColor(), hsv.ToColorByHueSector() })
			{
				Assert.InRange(back.R, r - 1, r);
				Assert.InRange(back.G, g - 1, g);
				Assert.InRange(back.B, b - 1, b);
			}
		}
	}
}
