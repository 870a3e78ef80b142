using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DravoTec.WinForms;
using Xunit;

namespace DravoTec.WinForms.Tests.Core
{
	/// <summary>
	/// The rules the drawing rests on: how an axis works out its scale from the data (linear,
	/// logarithmic, date-time) and how its labels are worded.
	/// </summary>
	public class ScaleRuleTests
	{
		private static bool IsRoundStep(double step)
		{
			double magnitude = Math.Pow(10, Math.Floor(Math.Log10(step)));
			double mantissa = step / magnitude;
			return new[] { 1.0, 2.0, 2.5, 5.0, 10.0 }.Any(m => Math.Abs(m - mantissa) < 1e-9);
		}

		[Fact]
		public void AutomaticScaleWidensTheDataRangeToRoundSteps()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 3, 41, 97, 58 });
				host.Chart.Gallery = Gallery.Bar;
				host.Render().Dispose();
				Axis y = host.Chart.AxisY;
				Assert.Equal(0, y.Min);
				Assert.True(y.Max >= 97 && y.Max <= 120, "max " + y.Max + " covers the data with at most one more step");
				// An automatic step reads negative (the sign marks it automatic).
				double step = Math.Abs(y.Step);
				Assert.True(IsRoundStep(step), "step " + step + " is 1, 2, 2.5 or 5 times a power of ten");
				Assert.Equal(0, Math.IEEERemainder(y.Max, step), 6);
				// Between 4 and 15 labelled steps.
				Assert.InRange((y.Max - y.Min) / step, 4, 15);
			}
		}

		[Fact]
		public void LogarithmicScaleGivesEveryDecadeTheSameLength()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 1, 10, 100, 1000 });
				host.Chart.Gallery = Gallery.Lines;
				host.Chart.AxisY.LogBase = 10;
				host.Render().Dispose();
				Axis y = host.Chart.AxisY;
				Assert.True(y.Max >= 1000, "max " + y.Max);
				int p1 = y.ValueToPixel(1), p10 = y.ValueToPixel(10), p100 = y.ValueToPixel(100), p1000 = y.ValueToPixel(1000);
				Assert.True(p1 != p10, "the decades have a length");
				Assert.InRange(p10 - p100, (p1 - p10) - 2, (p1 - p10) + 2);
				Assert.InRange(p100 - p1000, (p1 - p10) - 2, (p1 - p10) + 2);
			}
		}

		[Fact]
		public void DateScaleStepsInCalendarUnitsAndLabelsDates()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				DateTime start = new DateTime(2024, 1, 1);
				host.Chart.Data.Series = 1;
				host.Chart.Data.Points = 12;
				for (int p = 0; p < 12; p++)
				{
					host.Chart.Data.X[0, p] = start.AddMonths(p).ToOADate();
					host.Chart.Data[0, p] = 10 + p;
				}
				host.Chart.Gallery = Gallery.Scatter;
				host.Chart.AxisX.LabelsFormat.Format = AxisFormat.Date;
				host.Chart.AxisX.LabelsFormat.CustomFormat = "yyyy-MM-dd";
				host.Render().Dispose();
				Axis x = host.Chart.AxisX;
				// Eleven months of data: a step of whole days from the calendar table (half a
				// month, a month, two or three months, half a year), not a decimal step such as 50.
				Assert.Contains(Math.Abs(x.Step), new[] { 15.0, 30.0, 60.0, 90.0, 180.0 });
				Assert.True(x.Min <= start.ToOADate() && x.Max >= start.AddMonths(11).ToOADate());
				Assert.Equal("2024-03-01", x.LabelsFormat.FormatNumber(new DateTime(2024, 3, 1).ToOADate()));
			}
		}

		[Fact]
		public void ValueLabelsFollowTheAxisFormat()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				ValueFormat format = host.Chart.AxisY.LabelsFormat;
				host.Chart.Culture = CultureInfo.InvariantCulture;
				format.Format = AxisFormat.Number;
				format.Decimals = 2;
				Assert.Equal("1,234.50", format.FormatNumber(1234.5));
				format.Format = AxisFormat.Currency;
				format.Decimals = 0;
				Assert.Equal("¤1,235", format.FormatNumber(1234.5));
				format.Format = AxisFormat.Percentage;
				format.Decimals = 1;
				Assert.Equal("25.0 %", format.FormatNumber(0.25));
				format.Format = AxisFormat.Scientific;
				format.Decimals = 2;
				Assert.Equal("1.23E+004", format.FormatNumber(12345));
			}
		}

		[Fact]
		public void AutomaticStepIsOneTwoOrFiveTimesAPowerOfTen()
		{
			using (CoreChartHost host = new CoreChartHost(true, 400, 200))
			{
				host.SetData(new double[] { -32, 58, 97 });
				host.Chart.Gallery = Gallery.Lines;
				host.Render().Dispose();
				double step = Math.Abs(host.Chart.AxisY.Step);
				Assert.True(IsRoundStep(step), "step " + step);
			}
		}

		[Fact]
		public void LogarithmicMinimumIsAPowerOfTheBaseNotZero()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 3, 10, 100, 1000 });
				host.Chart.Gallery = Gallery.Lines;
				host.Chart.AxisY.LogBase = 10;
				host.Render().Dispose();
				Assert.Equal(1, host.Chart.AxisY.Min);
			}
		}

		[Fact]
		public void RealTimeScrollAdvancesTheDefaultPointLabels()
		{
			using (CoreChartHost host = new CoreChartHost(true, 700, 300))
			{
				Chart chart = host.Chart;
				chart.Data.Series = 1;
				chart.Data.Points = 0;
				chart.RealTime.BufferSize = 15;
				for (int i = 1; i <= 24; i++)
				{
					chart.RealTime.BeginAddData(1, Internal.RealTimeAction.Append);
					chart.Data[0, 0] = i;
					chart.RealTime.EndAddData(true, false);
				}
				var labels = new System.Collections.Generic.List<string>();
				chart.AxisX.Style |= AxisStyles.Notify;
				chart.GetAxisLabel += (s, e) => { if (e.Axis == chart.AxisX && e.Text.Length > 0) labels.Add(e.Text); };
				host.Render().Dispose();
				Assert.Equal("10", labels.First());
				Assert.Equal("24", labels.Last());
			}
		}
	}
}
