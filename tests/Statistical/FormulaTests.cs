using System;
using DravoTec.WinForms.Statistical;
using Xunit;

namespace DravoTec.WinForms.Tests.Statistical
{
	/// <summary>
	/// The formulas underneath: distributions against table values, the distribution study's
	/// mapping, the SPC constants.
	/// </summary>
	public class FormulaTests
	{
		[Fact]
		public void NormalDistribution()
		{
			Assert.Equal(1 / Math.Sqrt(2 * Math.PI), Distributions.Normal(0), 12);
			Assert.Equal(Math.Exp(-0.5) / Math.Sqrt(2 * Math.PI), Distributions.Normal(1), 12);
			Assert.Equal(0.5, Distributions.CumulativeNormal(0), 12);
			Assert.Equal(0.9750021, Distributions.CumulativeNormal(1.96), 6);
			Assert.Equal(0.8413447, Distributions.CumulativeNormal(1), 6);
			Assert.Equal(1.959964, Distributions.InverseCumulativeNormal(0.975), 5);
			Assert.Equal(-1.644854, Distributions.InverseCumulativeNormal(0.05), 5);
		}

		[Fact]
		public void StudentT()
		{
			// t table: 97.5% points 12.706 (1), 2.776 (4), 2.228 (10).
			Assert.Equal(0.975, Distributions.CumulativeT(12.7062, 1), 4);
			Assert.Equal(0.975, Distributions.CumulativeT(2.7764, 4), 4);
			Assert.Equal(2.2281, Distributions.InverseCumulativeT(0.975, 10), 4);
			Assert.Equal(0.5, Distributions.CumulativeT(0, 7), 12);
			// With one degree of freedom t is Cauchy: density 1 / (pi (1 + x^2)).
			Assert.Equal(1 / (Math.PI * 2), Distributions.T(1, 1), 10);
		}

		[Fact]
		public void FisherF()
		{
			// F table, 95% points: F(1,4) 7.7086, F(2,10) 4.1028.
			Assert.Equal(0.95, Distributions.CumulativeF(7.7086, 1, 4), 4);
			Assert.Equal(4.1028, Distributions.InverseCumulativeF(0.95, 2, 10), 3);
			Assert.Equal(0.0, Distributions.CumulativeF(0, 3, 3), 12);
			// F(2, n2) density at 0 is 1.
			Assert.Equal(1.0, Distributions.F(0, 2, 6), 10);
		}

		[Fact]
		public void ChiSquare()
		{
			// Two degrees of freedom: density e^(-x/2) / 2, cumulative 1 - e^(-x/2).
			Assert.Equal(Math.Exp(-1.5) / 2, Distributions.ChiSquare(3, 2), 10);
			Assert.Equal(1 - Math.Exp(-1.5), Distributions.CumulativeChiSquare(3, 2), 10);
			Assert.Equal(-2 * Math.Log(0.05), Distributions.InverseCumulativeChiSquare(0.95, 2), 6);
			Assert.Equal(0.95, Distributions.CumulativeChiSquare(3.8415, 1), 4);
		}

		[Fact]
		public void DistributionStudyMapsTheViewOntoItsRange()
		{
			StudyDistribution normal = new StudyDistribution(DistributionFormula.Normal);
			// The normal curve spans -4..4 over the visible X range; the middle of the view is 0.
			Assert.Equal(-4.0, normal.From);
			Assert.Equal(4.0, normal.To);
			StudyDistribution t = new StudyDistribution(DistributionFormula.CumulativeT);
			Assert.Equal(-6.0, t.From);
			StudyDistribution inverse = new StudyDistribution(DistributionFormula.InverseCumulativeChiSquare);
			Assert.Equal(0.025, inverse.From);
			Assert.Equal(0.975, inverse.To);
		}

		[Fact]
		public void ControlChartConstants()
		{
			// d2 and d3 for subgroups of 2..5 (published SPC tables).
			using (StatisticsHost host = new StatisticsHost(new double[] { 1, 3 }, new double[] { 2, 5 }))
			{
				host.Statistics.Gallery.Current = DravoTec.WinForms.Statistical.Galleries.Gallery.XChart;
				// n = 2, ranges 2 and 3: R-bar 2.5, sigma of the mean 2.5 / 1.128 / sqrt 2.
				Assert.Equal(2.5 / 1.128 / Math.Sqrt(2), host.Statistics.Gallery.XChart.Sigma, 10);
				host.Statistics.Gallery.Current = DravoTec.WinForms.Statistical.Galleries.Gallery.RChart;
				Assert.Equal(0.853 * 2.5 / 1.128, host.Statistics.Gallery.RChart.Sigma, 10);
			}
		}
	}
}
