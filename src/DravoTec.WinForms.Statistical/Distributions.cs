using System;
using MathNet.Numerics.Distributions;

namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Theoretical distributions used by the tests (CalculatorMulti.PerformTest), the distribution
	/// studies (StudyDistribution) and the normal overlay of the histogram. Densities, cumulative
	/// distribution functions P(X &lt;= x) and their inverses (quantiles) of the standard normal,
	/// Student's t, Fisher's F and chi-square distributions.
	/// </summary>
	public sealed class Distributions
	{
		private Distributions()
		{
		}

		/// <summary>Density of the standard normal distribution.</summary>
		public static double Normal(double x)
		{
			return MathNet.Numerics.Distributions.Normal.PDF(0.0, 1.0, x);
		}

		/// <summary>Density of Student's t distribution with the given degrees of freedom.</summary>
		public static double T(double x, int degreesOfFreedom)
		{
			if (degreesOfFreedom < 1)
				return double.NaN;
			return StudentT.PDF(0.0, 1.0, degreesOfFreedom, x);
		}

		/// <summary>Density of the F distribution.</summary>
		public static double F(double x, int degreesOfFreedom1, int degreesOfFreedom2)
		{
			if (degreesOfFreedom1 < 1 || degreesOfFreedom2 < 1)
				return double.NaN;
			if (x < 0)
				return 0.0;
			if (x == 0)
				// The density starts at infinity (d1 = 1), at 1 (d1 = 2) or at 0 (d1 > 2).
				return degreesOfFreedom1 == 1 ? double.PositiveInfinity : degreesOfFreedom1 == 2 ? 1.0 : 0.0;
			return FisherSnedecor.PDF(degreesOfFreedom1, degreesOfFreedom2, x);
		}

		/// <summary>Density of the chi-square distribution.</summary>
		public static double ChiSquare(double x, int degreesOfFreedom)
		{
			if (degreesOfFreedom < 1)
				return double.NaN;
			if (x < 0)
				return 0.0;
			return ChiSquared.PDF(degreesOfFreedom, x);
		}

		/// <summary>P(Z &lt;= x) for the standard normal distribution.</summary>
		public static double CumulativeNormal(double x)
		{
			return MathNet.Numerics.Distributions.Normal.CDF(0.0, 1.0, x);
		}

		/// <summary>P(T &lt;= x) for Student's t distribution.</summary>
		public static double CumulativeT(double x, int degreesOfFreedom)
		{
			if (degreesOfFreedom < 1)
				return double.NaN;
			if (double.IsInfinity(x))
				return x > 0 ? 1.0 : 0.0;
			return StudentT.CDF(0.0, 1.0, degreesOfFreedom, x);
		}

		/// <summary>P(F &lt;= x) for the F distribution.</summary>
		public static double CumulativeF(double x, int degreesOfFreedom1, int degreesOfFreedom2)
		{
			if (degreesOfFreedom1 < 1 || degreesOfFreedom2 < 1)
				return double.NaN;
			if (x <= 0)
				return 0.0;
			if (double.IsPositiveInfinity(x))
				return 1.0;
			return FisherSnedecor.CDF(degreesOfFreedom1, degreesOfFreedom2, x);
		}

		/// <summary>P(X &lt;= x) for the chi-square distribution.</summary>
		public static double CumulativeChiSquare(double x, int degreesOfFreedom)
		{
			if (degreesOfFreedom < 1)
				return double.NaN;
			if (x <= 0)
				return 0.0;
			if (double.IsPositiveInfinity(x))
				return 1.0;
			return ChiSquared.CDF(degreesOfFreedom, x);
		}

		/// <summary>The x with P(Z &lt;= x) = p.</summary>
		public static double InverseCumulativeNormal(double p)
		{
			if (!(p > 0 && p < 1))
				return double.NaN;
			return MathNet.Numerics.Distributions.Normal.InvCDF(0.0, 1.0, p);
		}

		/// <summary>The x with P(T &lt;= x) = p.</summary>
		public static double InverseCumulativeT(double p, int degreesOfFreedom)
		{
			if (!(p > 0 && p < 1) || degreesOfFreedom < 1)
				return double.NaN;
			return StudentT.InvCDF(0.0, 1.0, degreesOfFreedom, p);
		}

		/// <summary>The x with P(F &lt;= x) = p.</summary>
		public static double InverseCumulativeF(double p, int degreesOfFreedom1, int degreesOfFreedom2)
		{
			if (!(p > 0 && p < 1) || degreesOfFreedom1 < 1 || degreesOfFreedom2 < 1)
				return double.NaN;
			return FisherSnedecor.InvCDF(degreesOfFreedom1, degreesOfFreedom2, p);
		}

		/// <summary>The x with P(X &lt;= x) = p for the chi-square distribution.</summary>
		public static double InverseCumulativeChiSquare(double p, int degreesOfFreedom)
		{
			if (!(p > 0 && p < 1) || degreesOfFreedom < 1)
				return double.NaN;
			return ChiSquared.InvCDF(degreesOfFreedom, p);
		}
	}
}
