using System;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Statistical;
using Xunit;
using StatisticalGallery = DravoTec.WinForms.Statistical.Galleries.Gallery;

namespace DravoTec.WinForms.Tests.Statistical
{
	/// <summary>
	/// Each statistical gallery: the values it puts into the data the chart paints (worked out by
	/// hand) and that the chart draws it.
	/// </summary>
	public class GalleryTests
	{
		// Min 1, max 4: four intervals of .75 hold 1, 2, 3 and 4 values.
		static readonly double[] Counts = { 1, 2, 2, 3, 3, 3, 4, 4, 4, 4 };

		static double[] Row(IDataEx data, int series)
		{
			double[] row = new double[data.Points];
			for (int i = 0; i < row.Length; i++)
				row[i] = data.Y[series, i];
			return row;
		}

		static void AssertRow(double[] expected, double[] actual, int precision)
		{
			Assert.Equal(expected.Length, actual.Length);
			for (int i = 0; i < expected.Length; i++)
				Assert.Equal(expected[i], actual[i], precision);
		}

		/// <summary>
		/// Renders after the gallery switch: the picture differs from the one before and the plot
		/// holds at least the given number of coloured pixels (bars, boxes, lines, limits).
		/// </summary>
		static void AssertDraws(StatisticsHost host, Bitmap before, int coloured)
		{
			Bitmap after = host.Render();
			int differing = 0;
			for (int y = 0; y < after.Height; y += 2)
				for (int x = 0; x < after.Width; x += 2)
					if (after.GetPixel(x, y) != before.GetPixel(x, y))
						differing++;
			Assert.True(differing > 100, "pixels changed: " + differing);
			int count = StatisticsHost.CountColoured(after);
			Assert.True(count >= coloured, "coloured pixels: " + count);
		}

		[Fact]
		public void HistogramBinsTheValues()
		{
			using (StatisticsHost host = new StatisticsHost(Counts))
			{
				Bitmap before = host.Render();
				host.Statistics.Gallery.Histogram.Intervals = 4;
				host.Statistics.Gallery.Current = StatisticalGallery.Histogram;
				Assert.Same(host.Statistics.Gallery.Histogram, host.Chart.GalleryAttributes);
				AssertRow(new double[] { 1, 2, 3, 4 }, Row(host.PaintedData, 0), 10);
				AssertDraws(host, before, 10000);
			}
		}

		[Fact]
		public void HistogramGivesBackTheScaleOfChangedData()
		{
			using (StatisticsHost host = new StatisticsHost(Counts))
			{
				host.Statistics.Gallery.Current = StatisticalGallery.Histogram;
				host.Chart.Data[0, 0] = 60;
				host.Render();
				// Leaving the histogram puts back the Y scale of the values, not of the counts.
				host.Chart.Gallery = Gallery.Lines;
				Assert.True(host.Chart.AxisY.Max >= 60, "axis max " + host.Chart.AxisY.Max);
			}
		}

		[Fact]
		public void HistogramNormalCurveTails()
		{
			using (StatisticsHost host = new StatisticsHost(Counts))
			{
				host.Statistics.Gallery.Histogram.Intervals = 4;
				host.Statistics.Gallery.Current = StatisticalGallery.Histogram;
				// Mean 3, sample standard deviation sqrt(10/9); the left marker starts at the minimum.
				Histogram histogram = host.Statistics.Gallery.Histogram;
				double sd = Math.Sqrt(10.0 / 9);
				Assert.Equal(Distributions.CumulativeNormal((1 - 3) / sd), histogram.PercentageLeft, 10);
				// Markers on interval boundaries 1 (x = 1.75) and 3 (x = 3.25).
				histogram.LimitLeft = 1;
				histogram.LimitRight = 3;
				Assert.Equal(Distributions.CumulativeNormal((1.75 - 3) / sd), histogram.PercentageLeft, 10);
				Assert.Equal(1 - Distributions.CumulativeNormal((3.25 - 3) / sd), histogram.PercentageRight, 10);
				// Past the last boundary the right marker is held at it.
				histogram.LimitRight = 9;
				Assert.Equal(4, histogram.LimitRight);
				host.Render();
			}
		}

		[Fact]
		public void FrequencyPolygonAndOgive()
		{
			using (StatisticsHost host = new StatisticsHost(Counts))
			{
				Bitmap before = host.Render();
				host.Statistics.Gallery.FrequencyPolygon.Intervals = 4;
				host.Statistics.Gallery.Current = StatisticalGallery.FrequencyPolygon;
				AssertRow(new double[] { 1, 2, 3, 4 }, Row(host.PaintedData, 0), 10);
				AssertDraws(host, before, 500);

				host.Statistics.Gallery.Ogive.Intervals = 4;
				host.Statistics.Gallery.Current = StatisticalGallery.Ogive;
				// Cumulative counts.
				AssertRow(new double[] { 1, 3, 6, 10 }, Row(host.PaintedData, 0), 10);
				host.Render();
			}
		}

		[Fact]
		public void BoxPlotRows()
		{
			using (StatisticsHost host = new StatisticsHost(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }))
			{
				Bitmap before = host.Render();
				host.Statistics.Gallery.BoxPlot.ShowOutliers = false;
				host.Statistics.Gallery.Current = StatisticalGallery.BoxPlot;
				IDataEx data = host.PaintedData;
				// Rows: low whisker (min), Q1, median, Q3, high whisker (max); one point per series.
				Assert.Equal(5, data.Series);
				double[] column = new double[5];
				for (int row = 0; row < 5; row++)
					column[row] = data.Y[row, 0];
				AssertRow(new double[] { 2, 4, 4.5, 5.5, 9 }, column, 10);
				AssertDraws(host, before, 3000);
			}
		}

		[Fact]
		public void RegressionGalleryDraws()
		{
			using (StatisticsHost host = new StatisticsHost(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }))
			{
				Bitmap before = host.Render();
				host.Statistics.Gallery.Current = StatisticalGallery.Regression;
				Assert.Same(host.Statistics.Gallery.Regression, host.Chart.GalleryAttributes);
				AssertDraws(host, before, 300);
			}
		}

		// Three subgroups of four: means 2.5, 3.5, 4.5; every range 3.
		static readonly double[][] Subgroups = {
			new double[] { 1, 2, 3, 4 }, new double[] { 2, 3, 4, 5 }, new double[] { 3, 4, 5, 6 } };

		[Fact]
		public void XBarChartLimits()
		{
			using (StatisticsHost host = new StatisticsHost(Subgroups))
			{
				Bitmap before = host.Render();
				host.Statistics.Gallery.Current = StatisticalGallery.XChart;
				AssertRow(new double[] { 2.5, 3.5, 4.5 }, Row(host.PaintedData, 0), 10);
				XChart x = host.Statistics.Gallery.XChart;
				// sigma of the mean = R-bar / d2(4) / sqrt(4) = 3 / 2.059 / 2.
				double sigma = 3 / 2.059 / 2;
				Assert.Equal(3.5, x.Mean, 10);
				Assert.Equal(sigma, x.Sigma, 10);
				Assert.Equal(3.5 + 3 * sigma, x.Ucl, 10);
				Assert.Equal(3.5 - 3 * sigma, x.Lcl, 10);
				Assert.Equal(3.5, x.MeanStudy.Value, 10);
				Assert.Equal(3.5 + 3 * sigma, x.UclStudy.Value, 10);
				AssertDraws(host, before, 500);
				// The Y axis is widened to show both control limits (the data alone reach 4.5).
				Assert.True(host.Chart.AxisY.Max >= x.Ucl && host.Chart.AxisY.Min <= x.Lcl,
					"axis " + host.Chart.AxisY.Min + " to " + host.Chart.AxisY.Max);
			}
		}

		[Fact]
		public void RangeChartLimits()
		{
			using (StatisticsHost host = new StatisticsHost(Subgroups))
			{
				host.Statistics.Gallery.Current = StatisticalGallery.RChart;
				AssertRow(new double[] { 3, 3, 3 }, Row(host.PaintedData, 0), 10);
				RChart r = host.Statistics.Gallery.RChart;
				// sigma of the range = d3(4) * R-bar / d2(4) = .880 * 3 / 2.059.
				Assert.Equal(3.0, r.Mean, 10);
				Assert.Equal(0.880 * 3 / 2.059, r.Sigma, 10);
				host.Render();
			}
		}

		// Defects 2, 3, 5 in samples of 50.
		static readonly double[][] Defects = { new double[] { 2, 3, 5 }, new double[] { 50, 50, 50 } };

		[Fact]
		public void ProportionChartLimits()
		{
			using (StatisticsHost host = new StatisticsHost(Defects))
			{
				host.Statistics.Gallery.Current = StatisticalGallery.PChart;
				AssertRow(new double[] { .04, .06, .10 }, Row(host.PaintedData, 0), 12);
				PChart p = host.Statistics.Gallery.PChart;
				double mean = 0.2 / 3;
				Assert.Equal(mean, p.Mean, 12);
				Assert.Equal(Math.Sqrt(mean * (1 - mean) / 50), p.Sigma, 12);
				host.Render();
			}
		}

		[Fact]
		public void CountChartLimits()
		{
			using (StatisticsHost host = new StatisticsHost(Defects))
			{
				host.Statistics.Gallery.Current = StatisticalGallery.NPChart;
				AssertRow(new double[] { 2, 3, 5 }, Row(host.PaintedData, 0), 10);
				NPChart np = host.Statistics.Gallery.NPChart;
				double mean = 10.0 / 3;
				Assert.Equal(mean, np.Mean, 10);
				Assert.Equal(Math.Sqrt(mean * (1 - mean / 50)), np.Sigma, 10);
				host.Render();
			}
		}
	}
}
