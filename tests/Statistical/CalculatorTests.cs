using System;
using DravoTec.WinForms.Statistical;
using Xunit;

namespace DravoTec.WinForms.Tests.Statistical
{
	/// <summary>
	/// Calculators[i].Get and Calculators.Get/PerformTest on data sets worked out by hand.
	/// </summary>
	public class CalculatorTests
	{
		// n 8, sum 40, mean 5, sorted 2 4 4 4 5 5 7 9; squares about the mean sum to 32.
		static readonly double[] A = { 2, 4, 4, 4, 5, 5, 7, 9 };

		[Fact]
		public void DescriptiveStatisticsOfOneSeries()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				Calculator c = host.Statistics.Calculators[0];
				Assert.Equal(8, c.N);
				Assert.Equal(40.0, c.Get(Analysis.Sum), 10);
				Assert.Equal(5.0, c.Get(Analysis.Mean), 10);
				Assert.Equal(4.5, c.Get(Analysis.Median), 10);
				Assert.Equal(4.0, c.Get(Analysis.Mode), 10);
				Assert.Equal(2.0, c.Get(Analysis.Min), 10);
				Assert.Equal(9.0, c.Get(Analysis.Max), 10);
				Assert.Equal(7.0, c.Get(Analysis.Range), 10);
				// Sample data (the default): divisor n - 1 = 7.
				Assert.Equal(32.0 / 7, c.Get(Analysis.Variance), 10);
				Assert.Equal(Math.Sqrt(32.0 / 7), c.Get(Analysis.StandardDeviation), 10);
				Assert.Equal(Math.Sqrt(32.0 / 7) / Math.Sqrt(8), c.Get(Analysis.StandardError), 10);
				Assert.Equal(Math.Sqrt(32.0 / 7) / 5, c.Get(Analysis.CoefficientOfVariation), 10);
				// Quartiles at (n-1)p: 1.75 -> 4 + .75 * 0 = 4; 5.25 -> 5 + .25 * 2 = 5.5.
				Assert.Equal(4.0, c.Get(Analysis.LowerQuartile), 10);
				Assert.Equal(5.5, c.Get(Analysis.UpperQuartile), 10);
				Assert.Equal(1.5, c.Get(Analysis.IQR), 10);
				Assert.Equal(3 * Math.Sqrt(32.0 / 7), c.Get(Analysis.Sigma3), 10);
			}
		}

		[Fact]
		public void PopulationDataDividesByN()
		{
			// The first series is ignored and a third one added, so A is analysed by the first
			// calculator and the last one is left unused.
			using (StatisticsHost host = new StatisticsHost(new double[] { 1, 2, 3 }, A))
			{
				host.Statistics.IgnoredSeries = new int[] { 0 };
				StatisticsHost.SetData(host.Chart, new double[][] { new double[] { 1, 2, 3 }, A, A });
				host.Render().Dispose();
				host.Statistics.SampleData = false;
				Calculator c = host.Statistics.Calculators[0];
				Assert.Equal(4.0, c.Get(Analysis.Variance), 10);
				Assert.Equal(2.0, c.Get(Analysis.StandardDeviation), 10);
				// Third central moment: (-27 -1 -1 -1 +0 +0 +8 +64) / 8 = 5.25; over sigma^3 = 8.
				Assert.Equal(5.25 / 8, c.Get(Analysis.Skewness), 10);
				// Fourth: (81+1+1+1+0+0+16+256)/8 = 44.5; over sigma^4 = 16, minus 3.
				Assert.Equal(44.5 / 16 - 3, c.Get(Analysis.Kurtosis), 10);
			}
		}

		[Fact]
		public void RegressionOverPointPositions()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				Calculator c = host.Statistics.Calculators[0];
				// x = 1..8, mean 4.5; Sxx = 42, Sxy = 34, Syy = 32.
				double m = 34.0 / 42, b = 5 - m * 4.5;
				Assert.Equal(m, c.Get(Analysis.LinearRegressionM), 10);
				Assert.Equal(b, c.Get(Analysis.LinearRegressionB), 10);
				Assert.Equal(34.0 / Math.Sqrt(42 * 32.0), c.Get(Analysis.PearsonCorrelationCoefficient), 10);
				double ssr = 34.0 * 34.0 / 42;
				Assert.Equal(ssr, c.Get(Analysis.SSR), 10);
				Assert.Equal(32 - ssr, c.Get(Analysis.SSE), 10);
				Assert.Equal(ssr / 32, c.Get(Analysis.CoefficientOfDetermination), 10);
				Assert.Equal(ssr / ((32 - ssr) / 6), c.Get(Analysis.LinearRegressionF), 10);
				Assert.Equal(m * 10 + b, c.CalculateRegression(10), 10);
			}
		}

		[Fact]
		public void CapabilityFromSpecificationLimits()
		{
			using (StatisticsHost host = new StatisticsHost(A))
			{
				host.Statistics.SampleData = false;
				Calculator c = host.Statistics.Calculators[0];
				c.Usl = 11;
				c.Lsl = 2;
				// sigma 2: Cp = (11 - 2) / 12 = .75; Cpk = min(6, 3) / 6 = .5.
				Assert.Equal(0.75, c.Get(Analysis.Cp), 10);
				Assert.Equal(0.5, c.Get(Analysis.Cpk), 10);
				Assert.Equal(11.0, c.Get(Analysis.Usl), 10);
			}
		}

		[Fact]
		public void AnovaAndTwoSampleTestsAcrossSeries()
		{
			// Means 2 and 5, each sample variance 1.
			using (StatisticsHost host = new StatisticsHost(new double[] { 1, 2, 3 }, new double[] { 4, 5, 6 }))
			{
				CalculatorMulti c = host.Statistics.Calculators;
				Assert.Equal(2, c.Count);
				Assert.Equal(3.5, c.Get(AnalysisMulti.OverallMean), 10);
				Assert.Equal(1.0, c.Get(AnalysisMulti.OverallMin), 10);
				Assert.Equal(6.0, c.Get(AnalysisMulti.OverallMax), 10);
				// SSTR = 3 * 1.5^2 * 2 = 13.5, SSE = 2 * 1 + 2 * 1 = 4, SST = 17.5.
				Assert.Equal(13.5, c.Get(AnalysisMulti.AnovaSSTR), 10);
				Assert.Equal(4.0, c.Get(AnalysisMulti.AnovaSSE), 10);
				Assert.Equal(17.5, c.Get(AnalysisMulti.AnovaSST), 10);
				Assert.Equal(1.0, c.Get(AnalysisMulti.AnovaDFNumerator), 10);
				Assert.Equal(4.0, c.Get(AnalysisMulti.AnovaDFDenominator), 10);
				Assert.Equal(5.0, c.Get(AnalysisMulti.AnovaDFTotal), 10);
				Assert.Equal(13.5, c.Get(AnalysisMulti.AnovaMSTR), 10);
				Assert.Equal(1.0, c.Get(AnalysisMulti.AnovaMSE), 10);
				Assert.Equal(13.5, c.Get(AnalysisMulti.AnovaF), 10);
				// Pooled variance 1; t = (2 - 5) / sqrt(2/3).
				Assert.Equal(1.0, c.Get(AnalysisMulti.PooledEstimator), 10);
				Assert.Equal(-3 / Math.Sqrt(2.0 / 3), c.Get(AnalysisMulti.SameVariancesT), 10);
				Assert.Equal(-3 / Math.Sqrt(2.0 / 3), c.Get(AnalysisMulti.DifferentVariancesT), 10);
				Assert.Equal(4.0, c.Get(AnalysisMulti.SameVariancesDF), 10);
				Assert.Equal(1.0, c.Get(AnalysisMulti.VariaceRatio), 10);
				// F(1, 4): 7.71 is the 95% point and 21.2 the 99% point, so 13.5 lies between.
				Assert.True(c.PerformTest(TestMulti.AnovaF, 0.95));
				Assert.False(c.PerformTest(TestMulti.AnovaF, 0.99));
				Assert.Equal(Distributions.CumulativeF(13.5, 1, 4), c.PerformTest(TestMulti.AnovaF), 12);
			}
		}

		[Fact]
		public void TTestOnMeansWithDifferentVariances()
		{
			// Variances 1 and 100: F = 100 on (2, 2) has P = 100 / 101, so the variances differ
			// and the separate-variance test is taken: t = (2 - 10) / sqrt(101 / 3), with
			// (101/3)^2 / ((1/3)^2 / 2 + (100/3)^2 / 2) = 2.04 degrees of freedom, used as 2.
			using (StatisticsHost host = new StatisticsHost(new double[] { 1, 2, 3 }, new double[] { 0, 10, 20 }))
			{
				CalculatorMulti c = host.Statistics.Calculators;
				Assert.True(c.PerformTest(TestMulti.FTestEqual, 0.95));
				Assert.Equal(Distributions.CumulativeT(-8 / Math.Sqrt(101.0 / 3), 2), c.PerformTest(TestMulti.TTestMeans), 12);
			}
		}

		[Fact]
		public void MatchedSamplesT()
		{
			// Differences -1, -2, 0: mean -1, standard deviation 1, t = -1 / (1 / sqrt 3).
			using (StatisticsHost host = new StatisticsHost(new double[] { 1, 2, 3 }, new double[] { 2, 4, 3 }))
			{
				CalculatorMulti c = host.Statistics.Calculators;
				Assert.Equal(-Math.Sqrt(3), c.Get(AnalysisMulti.MatchedSamplesT), 10);
				Assert.Equal(2.0, c.Get(AnalysisMulti.MatchedSamplesDF), 10);
				Assert.Equal(Distributions.CumulativeT(-Math.Sqrt(3), 2), c.PerformTest(TestMulti.TTestMatched), 12);
			}
		}

		[Fact]
		public void WecoRuleEightOnOneSide()
		{
			// Mean 1.9: the first eight values lie below it, so rule 4 is broken from the eighth on.
			using (StatisticsHost host = new StatisticsHost(new double[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 10 }))
			{
				Calculator c = host.Statistics.Calculators[0];
				Assert.Equal(2.0, c.Get(Analysis.Weco), 10);
				Assert.Equal(1.0, c.PerformTest(Test.Weco), 10);
			}
		}

		[Fact]
		public void HiddenPointsAreLeftOut()
		{
			using (StatisticsHost host = new StatisticsHost(new double[] { 1, 2, 3, 4 }, new double[] { 10, 20 }))
			{
				// The second series is one point shorter than the first: its hidden points do not count.
				Assert.Equal(2, host.Statistics.Calculators[1].N);
				Assert.Equal(15.0, host.Statistics.Calculators[1].Get(Analysis.Mean), 10);
			}
		}
	}
}
