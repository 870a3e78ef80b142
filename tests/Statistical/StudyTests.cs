using System;
using System.Drawing;
using DravoTec.WinForms.Statistical;
using Xunit;

namespace DravoTec.WinForms.Tests.Statistical
{
	/// <summary>
	/// Studies.Add of each kind: the value the study shows in the statistics legend box and what
	/// it puts on the chart.
	/// </summary>
	public class StudyTests
	{
		static readonly double[] A = { 2, 4, 4, 4, 5, 5, 7, 9 };

		static string Shown(Study study, int series)
		{
			return ((IStudy)study).GetValue(series);
		}

		[Fact]
		public void MeanIsALineAtTheMean()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				Study mean = host.Statistics.Studies.Add(Analysis.Mean);
				Assert.IsType<StudyConstant>(mean);
				Assert.Equal("Mean", mean.Text);
				Assert.Equal((5.0).ToString("N4", host.Statistics.Culture), Shown(mean, 0));
				CustomGridLine line = Assert.Single(((StudyConstant)mean).CustomGridLines);
				Assert.Equal(5.0, line.Value, 10);
				Assert.Contains(line, System.Linq.Enumerable.Cast<CustomGridLine>(host.Chart.AxisY.CustomGridLines));

				host.Statistics.Studies.Remove(mean);
				Assert.DoesNotContain(line, System.Linq.Enumerable.Cast<CustomGridLine>(host.Chart.AxisY.CustomGridLines));
			}
		}

		[Fact]
		public void StudyWithoutAChartShowsNoValue()
		{
			Statistics statistics = new Statistics();
			Assert.Equal("    ", Shown(statistics.Studies.Add(Analysis.Variance), 0));
			Assert.Equal("    ", Shown(statistics.Studies.Add(Analysis.ErrorBars), 0));
		}

		[Fact]
		public void SigmaAndQuartileStripes()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				double sd = Math.Sqrt(32.0 / 7);
				Study sigma = host.Statistics.Studies.Add(Analysis.Sigma2);
				Study lower = host.Statistics.Studies.Add(Analysis.LowerQuartile);
				Assert.IsType<StudyStripe>(sigma);
				Assert.Equal(2, host.Chart.AxisY.Sections.Count);
				AxisSection band = host.Chart.AxisY.Sections[0];
				Assert.Equal(5 - 2 * sd, band.From, 10);
				Assert.Equal(5 + 2 * sd, band.To, 10);
				// The lower-quartile stripe runs from the minimum up to Q1.
				AxisSection under = host.Chart.AxisY.Sections[1];
				Assert.Equal(2.0, under.From, 10);
				Assert.Equal(4.0, under.To, 10);
				Assert.Equal((4.0).ToString("N4", host.Statistics.Culture), Shown(lower, 0));
			}
		}

		[Fact]
		public void RegressionLineIsDrawn()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				Color magenta = Color.FromArgb(255, 0, 255);
				int before = StatisticsHost.CountPixels(host.Render(), magenta);
				StudyLine line = (StudyLine)host.Statistics.Studies.Add(Analysis.RegressionLine);
				line.Color = magenta;
				int after = StatisticsHost.CountPixels(host.Render(), magenta);
				Assert.True(after > before + 50, "regression line pixels: " + before + " -> " + after);
			}
		}

		[Fact]
		public void TestsShowTheirProbability()
		{
			using (StatisticsHost host = new StatisticsHost(new double[] { 1, 2, 3 }, new double[] { 4, 5, 6 }))
			{
				StudyTest anova = host.Statistics.Studies.Add(TestMulti.AnovaF);
				double p = Distributions.CumulativeF(13.5, 1, 4);
				Assert.Equal(p.ToString("N4", host.Statistics.Culture), Shown(anova, -1));
				Assert.Equal("ANOVA F", anova.Text);
				Study f = host.Statistics.Studies.Add(AnalysisMulti.AnovaF);
				Assert.Equal((13.5).ToString("N4", host.Statistics.Culture), Shown(f, -1));
				// Per series: 4 5 6 lies exactly on a line (no error), so its regression F-test gives
				// probability 1; the study shows the value of the selected series.
				StudyTest t = host.Statistics.Studies.Add(Test.RegressionFTest);
				Assert.Equal("Regression F-test", t.Text);
				Assert.Equal((1.0).ToString("N4", host.Statistics.Culture), Shown(t, 1));
			}
		}

		[Fact]
		public void GroupsAddTitleAndStudies()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				// The legend box exists once asked for (or toggled by its toolbar button); adding
				// studies turns it on.
				DravoTec.WinForms.Statistical.LegendBox legend = host.Statistics.LegendBox;
				legend.Visible = false;
				host.Statistics.Studies.Add(StudyGroup.CentralTendencyMedian);
				host.Render();
				StudiesCollection studies = host.Statistics.Studies;
				Assert.Equal(6, studies.Count);
				Assert.IsType<StudyCustom>(studies[0]);
				Assert.Equal("Central Tendency", studies[0].Text);
				Assert.Equal((4.5).ToString("N4", host.Statistics.Culture), Shown(studies[1], 0));
				Assert.Equal((1.5).ToString("N4", host.Statistics.Culture), Shown(studies[5], 0));
				Assert.True(legend.Visible);
			}
		}

		[Fact]
		public void DistributionCurveIsDrawn()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				Color color = Color.FromArgb(255, 0, 255);
				int before = StatisticsHost.CountPixels(host.Render(), color);
				StudyFormula normal = host.Statistics.Studies.Add(DistributionFormula.Normal);
				normal.Color = color;
				int after = StatisticsHost.CountPixels(host.Render(), color);
				Assert.True(after > before + 50, "curve pixels: " + before + " -> " + after);
			}
		}

		[Fact]
		public void CustomFormulaIsDrawn()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				Color color = Color.FromArgb(255, 0, 255);
				int before = StatisticsHost.CountPixels(host.Render(), color);
				StudyFormula line = new StudyFormula(0, delegate(double x) { return 5.0; });
				line.Color = color;
				host.Statistics.Studies.Add(line);
				int after = StatisticsHost.CountPixels(host.Render(), color);
				Assert.True(after > before + 50, "formula pixels: " + before + " -> " + after);
			}
		}

		[Fact]
		public void StudiesAndGalleriesFollowTheChartsData()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				Study mean = host.Statistics.Studies.Add(Analysis.Mean);
				host.Render().Dispose();
				// A value edited after the extension is attached: the mean of A goes from 5 to 6.
				host.Chart.Data[0, 0] = 10;
				host.Render().Dispose();
				Assert.Equal(6.0, host.Statistics.Calculators[0].Get(Analysis.Mean), 10);
				Assert.Equal((6.0).ToString("N4", host.Statistics.Culture), Shown(mean, 0));
				Assert.Equal(6.0, ((StudyConstant)mean).CustomGridLines[0].Value, 10);

				// An active gallery converts the edited data again: the X-bar point is the mean.
				host.Statistics.Gallery.Current = DravoTec.WinForms.Statistical.Galleries.Gallery.XChart;
				host.Chart.Data[0, 0] = 18;
				host.Render().Dispose();
				Assert.Equal(7.0, host.PaintedData.Y[0, 0], 10);
			}
		}

		[Fact]
		public void LowessCurveFollowsTheX()
		{
			// Values far from their x order: the smoothed curve is drawn left to right, one line
			// over each column (drawn in the calculator's value order it runs right along the
			// even points and back left along the odd ones: two lines).
			using (StatisticsHost host = new StatisticsHost(new double[] { 10, 1, 9, 2, 8, 3, 7, 4, 6, 5 }))
			{
				StudyLowess lowess = (StudyLowess)host.Statistics.Studies.Add(Analysis.Lowess);
				lowess.Color = Color.FromArgb(0, 200, 0);
				host.Render().Dispose();
				using (Bitmap bitmap = host.Render())
				{
					int columns = 0, twoLines = 0;
					for (int x = 0; x < bitmap.Width; x++)
					{
						int runs = 0;
						bool inside = false;
						for (int y = 0; y < bitmap.Height; y++)
						{
							Color c = bitmap.GetPixel(x, y);
							bool green = c.G > 150 && c.R < 120 && c.B < 120;
							if (green && !inside)
								runs++;
							inside = green;
						}
						if (runs > 0)
							columns++;
						if (runs > 1)
							twoLines++;
					}
					Assert.True(columns > 200, "curve width " + columns);
					Assert.True(twoLines < columns / 10, "columns crossed twice: " + twoLines + " of " + columns);
				}
			}
		}

		[Fact]
		public void LowessOverASeriesWithoutValues()
		{
			// The second series has every point hidden and the third all but one: the chart is
			// drawn with the first series' curve alone.
			using (StatisticsHost host = new StatisticsHost(A, new double[0], new double[] { 3 }))
			{
				StudyLowess lowess = (StudyLowess)host.Statistics.Studies.Add(Analysis.Lowess);
				host.Render().Dispose();
				Assert.Equal(8, lowess.Residuals[0].Length);
				Assert.Empty(lowess.Residuals[1]);
			}
		}

		[Fact]
		public void PolynomialEquationFollowsTheDegree()
		{
			// x^3 at x = 1..8: the fit of degree 3 is the cubic itself.
			using (StatisticsHost host = new StatisticsHost(new double[] { 1, 8, 27, 64, 125, 216, 343, 512 }))
			{
				StudyPolynomialRegression fit = (StudyPolynomialRegression)host.Statistics.Studies.Add(Analysis.PolynomialRegression);
				host.Render().Dispose();
				fit.Degree = 3;
				Assert.Equal((1.0).ToString("N4", host.Statistics.Culture) + "*X^3", Shown(fit, 0));
			}
		}

		[Fact]
		public void ZScoresAddAnAxis()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				int axes = host.Chart.AxesY.Count;
				Study z = host.Statistics.Studies.Add(Analysis.ZScores);
				Assert.Equal(axes + 1, host.Chart.AxesY.Count);
				AxisY axis = host.Chart.AxesY[axes];
				// From the z-score of 0 to that of the chart's Y maximum for the data (not the
				// maximum of an empty chart's scale).
				double sd = Math.Sqrt(32.0 / 7);
				Assert.Equal(-5 / sd, axis.Min, 10);
				Assert.Equal((host.Chart.AxisY.Max - 5) / sd, axis.Max, 10);
				Assert.True(host.Chart.AxisY.Max < 20, "Y maximum " + host.Chart.AxisY.Max);
				host.Statistics.Studies.Remove(z);
				Assert.Equal(axes, host.Chart.AxesY.Count);
			}
		}
	}
}
