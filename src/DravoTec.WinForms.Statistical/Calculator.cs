using System;
using System.Collections;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Calculates the analyses of one series (one sample): the descriptive statistics, the linear
	/// regression of the values over their X values, the process-capability figures and the
	/// univariate tests. CalculatorMulti holds one per analysed series.
	/// </summary>
	public class Calculator : IPersistable
	{
		private bool m_SampleData;
		private int m_Series;
		private double[] m_Data;
		private double[] m_DataX;
		private double[] m_Ordered;
		private double[] m_OrderedX;
		private double[] m_Results;
		private double m_Usl = double.NaN;
		private double m_Lsl = double.NaN;
		private double m_Sigma = double.NaN;
		private int m_WecoViolations;

		/// <summary> Creates an empty calculator (used when loading). </summary>
		public Calculator() : this(true)
		{
		}

		/// <summary> Creates a calculator; sampleData selects n-1 (sample) instead of n (population) as divisor. </summary>
		public Calculator(bool sampleData)
		{
			m_SampleData = sampleData;
			m_Ordered = new double[0];
			m_OrderedX = new double[0];
			m_Results = new double[Enum.GetValues(typeof(Analysis)).Length];
			Sort();
			Compute();
		}

		void IPersistable.Serialize(bool storing, IPersistBase data)
		{
			data.Serialize("SampleData", ref m_SampleData, true);
			data.Serialize("Series", ref m_Series, 0);
			data.Serialize("Usl", ref m_Usl, double.NaN);
			data.Serialize("Lsl", ref m_Lsl, double.NaN);
			data.Serialize("Sigma", ref m_Sigma, double.NaN);
			m_Ordered = (double[])data.Serialize("Data", m_Ordered, null, ObjFlags.Optional);
			m_OrderedX = (double[])data.Serialize("DataX", m_OrderedX, null, ObjFlags.Optional);
			if (!storing)
			{
				if (m_Ordered == null) m_Ordered = new double[0];
				if (m_OrderedX == null || m_OrderedX.Length != m_Ordered.Length) m_OrderedX = Positions(m_Ordered.Length);
				Sort();
				Compute();
			}
		}

		/// <summary>
		/// Takes the values of one series of the chart's data (hidden points are left out). X
		/// values come from the data's X array when it has one, else the 1-based point position.
		/// </summary>
		internal void Calculate(IData data, int series)
		{
			m_Series = series;
			int points = data.Points;
			IDataArray y = data.Y;
			IDataArray x = data.X;
			bool hasX = x != null && x.HasData;
			ArrayList values = new ArrayList(points);
			ArrayList xValues = new ArrayList(points);

			// A chart just loaded with sample data has its counts before its values (ChartBinding).
			for (int i = 0; i < points && y.HasData; i++)
			{
				double value = y[series, i];
				if (double.IsNaN(value) || value == Chart.Hidden || data.IsHidden(series, i))
					continue;
				values.Add(value);
				xValues.Add(hasX ? x[series, i] : (double)(i + 1));
			}

			m_Ordered = (double[])values.ToArray(typeof(double));
			m_OrderedX = (double[])xValues.ToArray(typeof(double));
			Sort();
			Compute();
		}

		/// <summary>
		/// The values stay in point order (for the rules that read them in sequence and for
		/// matched samples); Data is sorted ascending with DataX kept paired (the interval charts
		/// walk Data in ascending order).
		/// </summary>
		private void Sort()
		{
			m_Data = (double[])m_Ordered.Clone();
			m_DataX = (double[])m_OrderedX.Clone();
			Array.Sort(m_Data, m_DataX);
		}

		static double[] Positions(int count)
		{
			double[] positions = new double[count];
			for (int i = 0; i < count; i++)
				positions[i] = i + 1;
			return positions;
		}

		/// <summary> Quantile by linear interpolation between the order statistics at (n-1)p. </summary>
		static double Quantile(double[] sorted, double p)
		{
			int n = sorted.Length;
			if (n == 0)
				return double.NaN;
			double position = (n - 1) * p;
			int lower = (int)Math.Floor(position);
			int upper = Math.Min(lower + 1, n - 1);
			return sorted[lower] + (position - lower) * (sorted[upper] - sorted[lower]);
		}

		private void Set(Analysis analysis, double value)
		{
			m_Results[(int)analysis] = value;
		}

		private void Compute()
		{
			for (int i = 0; i < m_Results.Length; i++)
				m_Results[i] = double.NaN;

			int n = m_Data.Length;
			Set(Analysis.N, n);
			Set(Analysis.Usl, m_Usl);
			Set(Analysis.Lsl, m_Lsl);
			m_WecoViolations = 0;
			if (n == 0)
				return;

			double[] sorted = (double[])m_Data.Clone();
			Array.Sort(sorted);

			double sum = 0.0;
			for (int i = 0; i < n; i++)
				sum += m_Data[i];
			double mean = sum / n;

			double m2 = 0.0, m3 = 0.0, m4 = 0.0;
			for (int i = 0; i < n; i++)
			{
				double d = m_Data[i] - mean;
				m2 += d * d;
				m3 += d * d * d;
				m4 += d * d * d * d;
			}

			double divisor = m_SampleData ? n - 1 : n;
			double variance = divisor > 0 ? m2 / divisor : double.NaN;
			double sd = Math.Sqrt(variance);

			Set(Analysis.Min, sorted[0]);
			Set(Analysis.Max, sorted[n - 1]);
			Set(Analysis.Range, sorted[n - 1] - sorted[0]);
			Set(Analysis.Sum, sum);
			Set(Analysis.Mean, mean);
			Set(Analysis.Median, Quantile(sorted, 0.5));
			Set(Analysis.Mode, Mode(sorted));
			Set(Analysis.Variance, variance);
			Set(Analysis.StandardDeviation, sd);
			Set(Analysis.CoefficientOfVariation, sd / mean);
			Set(Analysis.StandardError, sd / Math.Sqrt(n));
			double q1 = Quantile(sorted, 0.25), q3 = Quantile(sorted, 0.75);
			Set(Analysis.LowerQuartile, q1);
			Set(Analysis.UpperQuartile, q3);
			Set(Analysis.IQR, q3 - q1);

			if (m_SampleData)
			{
				// Adjusted (sample) coefficients, as spreadsheet SKEW and KURT give them.
				double s3 = 0.0, s4 = 0.0;
				for (int i = 0; i < n; i++)
				{
					double z = (m_Data[i] - mean) / sd;
					s3 += z * z * z;
					s4 += z * z * z * z;
				}
				if (n > 2)
					Set(Analysis.Skewness, n * s3 / ((n - 1.0) * (n - 2.0)));
				if (n > 3)
					Set(Analysis.Kurtosis, n * (n + 1.0) * s4 / ((n - 1.0) * (n - 2.0) * (n - 3.0)) - 3.0 * (n - 1.0) * (n - 1.0) / ((n - 2.0) * (n - 3.0)));
			}
			else
			{
				double pv = m2 / n;
				Set(Analysis.Skewness, (m3 / n) / Math.Pow(pv, 1.5));
				Set(Analysis.Kurtosis, (m4 / n) / (pv * pv) - 3.0);
			}

			// Process sigma: the one the SPC chart sets (R-bar/d2), else the standard deviation.
			double sigma = double.IsNaN(m_Sigma) ? sd : m_Sigma;
			Set(Analysis.Sigma1, sigma);
			Set(Analysis.Sigma2, 2 * sigma);
			Set(Analysis.Sigma3, 3 * sigma);
			Set(Analysis.Cp, (m_Usl - m_Lsl) / (6 * sigma));
			Set(Analysis.Cpk, Math.Min(m_Usl - mean, mean - m_Lsl) / (3 * sigma));
			Set(Analysis.Pp, (m_Usl - m_Lsl) / (6 * sd));
			Set(Analysis.Ppk, Math.Min(m_Usl - mean, mean - m_Lsl) / (3 * sd));

			m_WecoViolations = CountWecoViolations(mean, sigma);
			Set(Analysis.Weco, m_WecoViolations);

			// Linear regression of the values (y) over their X values.
			double meanX = 0.0;
			for (int i = 0; i < n; i++)
				meanX += m_DataX[i];
			meanX /= n;
			double sxy = 0.0, sxx = 0.0;
			for (int i = 0; i < n; i++)
			{
				double dx = m_DataX[i] - meanX;
				sxy += dx * (m_Data[i] - mean);
				sxx += dx * dx;
			}
			Set(Analysis.Covariance, divisor > 0 ? sxy / divisor : double.NaN);
			Set(Analysis.PearsonCorrelationCoefficient, sxy / Math.Sqrt(sxx * m2));
			double slope = sxy / sxx;
			double intercept = mean - slope * meanX;
			Set(Analysis.LinearRegressionM, slope);
			Set(Analysis.LinearRegressionB, intercept);
			double sse = 0.0;
			for (int i = 0; i < n; i++)
			{
				double residual = m_Data[i] - (slope * m_DataX[i] + intercept);
				sse += residual * residual;
			}
			double sst = m2;
			double ssr = sst - sse;
			Set(Analysis.SST, sst);
			Set(Analysis.SSE, sse);
			Set(Analysis.SSR, ssr);
			Set(Analysis.CoefficientOfDetermination, ssr / sst);
			Set(Analysis.MSR, ssr);
			if (n > 2)
			{
				double mse = sse / (n - 2);
				Set(Analysis.MSE, mse);
				Set(Analysis.StandardErrorOfEstimate, Math.Sqrt(mse));
				Set(Analysis.LinearRegressionT, slope / Math.Sqrt(mse / sxx));
				Set(Analysis.LinearRegressionF, ssr / mse);
			}
		}

		static double Mode(double[] sorted)
		{
			// The most frequent value (the smallest of equally frequent ones); NaN when no value repeats.
			double mode = double.NaN;
			int best = 1;
			int run = 1;
			for (int i = 1; i <= sorted.Length; i++)
			{
				if (i < sorted.Length && sorted[i] == sorted[i - 1])
				{
					run++;
					continue;
				}
				if (run > best)
				{
					best = run;
					mode = sorted[i - 1];
				}
				run = 1;
			}
			return mode;
		}

		/// <summary>
		/// Western Electric rules on the values in order: (1) one point beyond 3 sigma, (2) two of
		/// three successive points beyond 2 sigma on one side, (3) four of five beyond 1 sigma on
		/// one side, (4) eight successive points on one side of the mean. Counts the points that
		/// complete a violation of any rule.
		/// </summary>
		int CountWecoViolations(double mean, double sigma)
		{
			int n = m_Data.Length;
			if (n == 0 || !(sigma > 0))
				return 0;
			int violations = 0;
			for (int i = 0; i < n; i++)
			{
				if (Math.Abs(m_Ordered[i] - mean) > 3 * sigma
					|| Beyond(i, 3, 2, mean, 2 * sigma)
					|| Beyond(i, 5, 4, mean, sigma)
					|| Beyond(i, 8, 8, mean, 0.0))
					violations++;
			}
			return violations;
		}

		bool Beyond(int last, int window, int needed, double mean, double distance)
		{
			if (last + 1 < window)
				return false;
			int above = 0, below = 0;
			for (int i = last - window + 1; i <= last; i++)
			{
				double d = m_Ordered[i] - mean;
				if (d > distance) above++;
				else if (d < -distance) below++;
			}
			return above >= needed || below >= needed;
		}

		/// <summary> Gets the value of an analysis of this series. </summary>
		public double Get(Analysis analysis)
		{
			return m_Results[(int)analysis];
		}

		/// <summary>
		/// Probability of the univariate test: RegressionTTest P(|T| &lt;= |t|) with n-2 degrees of
		/// freedom, RegressionFTest P(F(1, n-2) &lt;= f); Weco 1 when a rule is violated, else 0.
		/// </summary>
		public double PerformTest(Test test)
		{
			int n = m_Data.Length;
			switch (test)
			{
				case Test.RegressionTTest:
					if (n < 3) return double.NaN;
					return 2 * Distributions.CumulativeT(Math.Abs(Get(Analysis.LinearRegressionT)), n - 2) - 1;
				case Test.RegressionFTest:
					if (n < 3) return double.NaN;
					return Distributions.CumulativeF(Get(Analysis.LinearRegressionF), 1, n - 2);
				case Test.Weco:
					return m_WecoViolations > 0 ? 1.0 : 0.0;
			}
			return double.NaN;
		}

		/// <summary> Whether the test is significant at the confidence (e.g. 0.95). </summary>
		public bool PerformTest(Test test, double confidence)
		{
			return PerformTest(test) >= confidence;
		}

		/// <summary> Y of the regression line at x. </summary>
		public double CalculateRegression(double x)
		{
			return Get(Analysis.LinearRegressionM) * x + Get(Analysis.LinearRegressionB);
		}

		/// <summary> z-score of x: (x - mean) / standard deviation. </summary>
		public double CalculateZScore(double x)
		{
			return (x - Get(Analysis.Mean)) / Get(Analysis.StandardDeviation);
		}

		/// <summary> Density at x of the normal distribution with this series' mean and standard deviation. </summary>
		public double CalculateDensity(double x)
		{
			double sd = Get(Analysis.StandardDeviation);
			return Distributions.Normal(CalculateZScore(x)) / sd;
		}

		/// <summary> Number of values analysed. </summary>
		public int N
		{
			get { return m_Data.Length; }
		}

		/// <summary> The analysed values, in point order. </summary>
		internal double[] Values
		{
			get { return m_Ordered; }
		}

		/// <summary> The analysed values, sorted ascending. </summary>
		public double[] Data
		{
			get { return m_Data; }
		}

		/// <summary> The X values of the analysed values (paired with Data). </summary>
		public double[] DataX
		{
			get { return m_DataX; }
		}

		/// <summary> The chart series this calculator analyses. </summary>
		public int Series
		{
			get { return m_Series; }
		}

		internal bool SampleData
		{
			get { return m_SampleData; }
			set
			{
				if (m_SampleData == value) return;
				m_SampleData = value;
				Compute();
			}
		}

		/// <summary> Upper specification limit (NaN = none). </summary>
		public double Usl
		{
			get { return m_Usl; }
			set { m_Usl = value; Compute(); }
		}

		/// <summary> Lower specification limit (NaN = none). </summary>
		public double Lsl
		{
			get { return m_Lsl; }
			set { m_Lsl = value; Compute(); }
		}

		/// <summary> Process sigma for the sigma stripes and Cp/Cpk (NaN = the standard deviation). </summary>
		public double Sigma
		{
			get { return double.IsNaN(m_Sigma) ? Get(Analysis.StandardDeviation) : m_Sigma; }
			set { m_Sigma = value; Compute(); }
		}
	}
}
