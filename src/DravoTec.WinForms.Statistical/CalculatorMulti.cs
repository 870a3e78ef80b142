/*
 * Aggregates per-series statistics into cross-series results and significance tests. Calculate
 * sizes the Calculator array to the data's series count and runs each non-ignored series through
 * its own Calculator, packing them into the lowest slots. CalculateResults then reads those
 * calculators to fill m_Results, which Get reads by AnalysisMulti value. PerformTest turns the
 * stored statistics into cumulative probabilities, so it only reflects current data after a
 * Calculate call with computeResults set. The two-sample tests always use the first two packed
 * calculators.
 */
#pragma warning disable 1591

using System;
using DravoTec.WinForms.Internal;
using System.Diagnostics.CodeAnalysis;

namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Used to calculate the result of a selection of analyses on one or more sets of data,
	/// additionally being able to perform on those analyses on that data.
	/// </summary>
	public class CalculatorMulti : IPersistable
	{
		/// <summary>
		/// One calculator per series slot; after Calculate the first m_Series slots hold the
		/// non-ignored series in order, and any later slots are leftovers.
		/// </summary>
		private Calculator [] m_Calculators;
		private double [] m_Results;
		/// <summary>
		/// Number of packed, non-ignored series, which Count returns.
		/// </summary>
		private int m_Series;
		/// <summary>
		/// Total observation count across the packed series, set by CalculateResults.
		/// </summary>
		private int m_DF;
		/// <summary>
		/// Series indices to skip; Calculate walks this array once in step with the series, so it
		/// must be ascending without duplicates for every entry to take effect.
		/// </summary>
		private int[] m_IgnoredSeries;

		internal static double[] ConstantsA = new double[] {1.128, 1.693, 2.059, 2.326, 2.534, 2.704, 2.847, 2.97, 3.078, 3.173, 3.258, 3.336, 3.407, 3.472, 3.532, 3.588, 3.640, 3.689, 3.735, 3.778, 3.819, 3.858, 3.895, 3.931};
		internal static double[] ConstantsB = new double[] {.853, .888, .880, .864, .848, .833, .820, .808, .797, .787, .778, .770, .763, .756, .750, .744, .739, .734, .729, .724, .720, .716, .712, .708};

		/// <summary> Creates a new <see cref="DravoTec.WinForms.Statistical.CalculatorMulti"/> instance. </summary>
		public CalculatorMulti()
		{
			m_Series = 0;
			// No series until the first calculation (SampleData may be set before any data).
			m_Calculators = new Calculator [0];
			// Sized by the number of AnalysisMulti values, since Get indexes this array by the
			// enum's integer value.
			m_Results = new double [Enum.GetValues(typeof(AnalysisMulti)).Length];
		}

		/// <summary>
		/// Serves both storing and loading: each Serialize call returns the value to keep, so the
		/// fields are assigned back in both directions.
		/// </summary>
		void IPersistable.Serialize(bool storing, IPersistBase data)
		{
			m_Results = (double[])data.Serialize("Results", m_Results, null, ObjFlags.Optional);
			m_Calculators = (Calculator [])data.Serialize("Calculators", m_Calculators, null, ObjFlags.AbstractClass | ObjFlags.Optional);

			// Files older than version 2 carry no ignored-series list, so loading one leaves
			// m_IgnoredSeries as it was.
			if (data.FileVersion >= 2)
			{
				m_IgnoredSeries = (int[])data.Serialize("IgnoredSeries", m_IgnoredSeries, null, ObjFlags.Optional);
			}
		}

		internal void Calculate(IData data, bool sampleData, bool computeResults)
		{
			// A null data source leaves all state, including earlier results, untouched.
			if (data == null)
				return;

			m_Series = data.Series;

			if (m_Calculators == null)
			{
				m_Calculators = new Calculator [m_Series];
			}
			else if (m_Calculators.Length != m_Series)
			{
				// Resizing keeps the existing calculators for the slots both sizes share; new
				// slots start null and are filled in the loop below.
				Calculator [] calculators = new Calculator [m_Series];
				Array.Copy(m_Calculators, 0, calculators, 0, Math.Min(m_Series, m_Calculators.Length));
				m_Calculators = calculators;
			}

			int ignoredIndex = 0;
			int ignoredMoves = 0;
			int calculatorIndex = 0;

			for (int index = 0; index < m_Series; index++)
			{
				// The slot gets a calculator before the ignore check, so when this series is
				// skipped the next kept series reuses the same slot.
				if (m_Calculators[calculatorIndex] == null)
					m_Calculators[calculatorIndex] = new DravoTec.WinForms.Statistical.Calculator (sampleData);

				// Ignored series consume no slot: with IgnoredSeries {1} over series 0, 1 and 2,
				// series 0 goes to slot 0, series 2 to slot 1, and m_Series ends at 2.
				if (m_IgnoredSeries != null && ignoredIndex < m_IgnoredSeries.Length && m_IgnoredSeries[ignoredIndex] == index)
				{
					ignoredIndex++;
					ignoredMoves++;
					continue;
				}

				m_Calculators[calculatorIndex].Calculate(data, index);
				calculatorIndex++;
			}

			m_Series -= ignoredMoves;

			if (computeResults)
				CalculateResults ();
		}

		private void CalculateResults()
		{
			// With no series, m_Results keeps its previous values.
			if (m_Series < 1)
				return;

			double mean = 0.0;
			double min = double.PositiveInfinity;
			double max = double.NegativeInfinity;
			double range = 0.0;

			int index;

			for (index = 0; index < m_Series; index++)
			{
				// Mean and range are unweighted averages over the series, regardless of each
				// series' count.
				mean += m_Calculators[index].Get(Analysis.Mean);
				range += m_Calculators[index].Get (Analysis.Range);

				double value = m_Calculators[index].Get(Analysis.Min);

				if (value < min)
				{
					min = value;
				}

				value = m_Calculators[index].Get(Analysis.Max);

				if (value > max)
				{
					max = value;
				}
			}

			m_Results [23] = min;
			m_Results [24] = max;

			mean = mean / m_Series;
			range = range / m_Series;
			double overall = 0.0;
			double series = 0.0;
			double ss = 0.0;

			m_DF = 0;

			// Builds the ANOVA sums: overall is the between-series sum of squares weighted by
			// count, series the within sum from each variance. For counts 3 and 5 with means 2 and
			// 4, mean is 3, overall is 3·1 + 5·1 = 8 and m_DF is 8, giving between df 1 and within
			// df 6.
			for (index = 0; index < m_Series; index++)
			{
				int count = (int)m_Calculators[index].Get(Analysis.N);
				
				ss += count;

				double current = m_Calculators [index].Get (Analysis.Mean);

				m_DF += count;

				series += ((count-1) * m_Calculators [index].Get (Analysis.Variance));

				double difference = current - mean;

				overall += count * difference * difference;
			}

			m_Results [21] = mean;
			m_Results [20] = range;
			// Average number of observations per series.
			m_Results [22] = ss / m_Series;

			// With one series, the between/within results and all two-sample results keep their
			// earlier values.
			if (m_Series < 2)
				return;

			double msb = overall / (m_Series - 1);// between
			double msw = series / (m_DF - m_Series);// within

			m_Results [12] = overall;
			m_Results [11] = msb;
			m_Results [13] = series;
			m_Results [15] = msw;
			m_Results [14] = overall + series;
			m_Results [16] = m_Series - 1;
			m_Results [17] = m_DF - m_Series;
			m_Results [18] = m_DF - 1;
			m_Results [19] = msb / msw;

			// The two-sample statistics use only the first two packed series, even when more
			// exist.
			double nA = m_Calculators[0].Get (Analysis.N);
			double nB = m_Calculators[1].Get (Analysis.N);
			double varianceA = m_Calculators[0].Get (Analysis.Variance);
			double varianceB = m_Calculators[1].Get (Analysis.Variance);

			// Welch t statistic with separate variances; index 4 below stores the same formula.
			double testOne = (m_Calculators[0].Get (Analysis.Mean) - m_Calculators[1].Get (Analysis.Mean))/Math.Sqrt (varianceA / nA + varianceB / nB);

			m_Results [0] = testOne;

			// Pooled variance weights each variance by its degrees of freedom, n − 1.
			double avPooled = ((nA - 1) * varianceA + (nB - 1) * varianceB) / (nA + nB - 2);

			m_Results [1] = avPooled;

			double testTwo = (m_Calculators[0].Get (Analysis.Mean) - m_Calculators[1].Get (Analysis.Mean))/Math.Sqrt (avPooled * (1 / nA + 1 / nB));

			m_Results [2] = testTwo;

			m_Results [3] = nA + nB - 2;

			double testThree = (m_Calculators[0].Get (Analysis.Mean) - m_Calculators[1].Get (Analysis.Mean))/Math.Sqrt (varianceA / nA + varianceB / nB);

			m_Results [4] = testThree;

			double varianceOfDifference = (varianceA / nA + varianceB / nB);
			double varianceOfMeanA = varianceA / nA;
			double varianceOfMeanB = varianceB / nB;

			// Welch–Satterthwaite degrees of freedom for the separate-variance test; PerformTest
			// truncates it to int.
			m_Results [5] = (varianceOfDifference * varianceOfDifference) / ((varianceOfMeanA * varianceOfMeanA) / (nA - 1) + (varianceOfMeanB * varianceOfMeanB) / (nB - 1));

			// The paired test runs only on equal counts and pairs values by position; otherwise
			// indices 6 and 7 keep their earlier values.
			if (nA == nB)
			{
				double meanDifference = (m_Calculators[0].Get (Analysis.Sum) - m_Calculators[1].Get (Analysis.Sum)) / nA;
				double deviation = 0.0;

				for (index = 0; index < nA; index++)
				{
					double difference = m_Calculators[0].Values[index] - m_Calculators[1].Values[index] - meanDifference;
					deviation += difference * difference;
				}

				deviation /= nA - 1;

				m_Results [6] = meanDifference / (Math.Sqrt (deviation) / Math.Sqrt (nA));
				m_Results [7] = nA - 1;
			}

			int first;
			int second;

			// The larger variance goes on top so the F ratio is at least 1; on a tie series 0
			// stays on top.
			if (varianceB > varianceA)
			{
				first = 1;
				second = 0;
			}
			else
			{
				first = 0;
				second = 1;
			}

			m_Results [8] = m_Calculators[first].Get (Analysis.Variance) / m_Calculators[second].Get (Analysis.Variance);
			m_Results [9] = m_Calculators[first].Get (Analysis.N) - 1;
			m_Results [10] = m_Calculators[second].Get (Analysis.N) - 1;
		}

		/// <summary> Whether or not data being analysed is a sample </summary>
		internal bool SampleData
		{
			set
			{
				// Applies to every non-null slot, including leftover slots past Count.
				int length = m_Calculators.Length;

				for (int i = 0; i < length; i++)
				{
					// Slots past the packed series may never have been filled.
					if (m_Calculators[i] != null)
						m_Calculators[i].SampleData = value;
				}
			}
		}

		/// <summary> Gets the calculator associated with the specified series. </summary>
		public Calculator this [int series]
		{
			get
			{
				// Indices past the last slot return the last calculator; with an empty array the
				// index becomes -1 and the access throws.
				return m_Calculators [Math.Min(series, m_Calculators.Length - 1)]; 
			}
		}

		/// <summary> Gets the value of an analysis of all the data. </summary>
		public double Get(AnalysisMulti calculation)
		{
			return m_Results [(int) calculation];
		}

		/// <summary> Executes the specified null hypothesis significance test on all data. </summary>
		public double PerformTest(TestMulti test)
		{
			// With fewer than two series every test reports 0.0, which fails PerformTest(test,
			// confidence) for any positive confidence.
			if (m_Series < 2)
				return 0.0;

			switch (test)
			{
				case TestMulti.TTestMeans:
					// Chooses the pooled-variance t-test unless the F-test finds the variances
					// different at 0.95, and the separate-variance form then.
					if (!PerformTest(TestMulti.FTestEqual, 0.95))
						return PerformTest(TestMulti.TTestEqualVariances);

					return PerformTest(TestMulti.TTestDifferentVariances);

				case TestMulti.TTestEqualVariances:
					if (m_Calculators[0].Get(Analysis.N) >= 30 && m_Calculators[1].Get(Analysis.N) >= 30)
					{
						// For two samples of at least 30 each, uses the normal approximation on
						// the Welch statistic, mapping z through 2Φ(z) − 1.
						return 2 * Distributions.CumulativeNormal(m_Results[0]) - 1;
					}

					// Degrees of freedom are truncated to int before the distribution lookup.
					return Distributions.CumulativeT(m_Results[2], (int)m_Results[3]);

				case TestMulti.TTestDifferentVariances:
					return Distributions.CumulativeT(m_Results[4], (int)m_Results[5]);

				case TestMulti.TTestMatched:
					return Distributions.CumulativeT(m_Results[6], (int)m_Results[7]);

				case TestMulti.FTestEqual:
					return Distributions.CumulativeF(m_Results [8], (int)m_Results[9], (int)m_Results[10]);

				case TestMulti.FTestGreater:
					// Returns the same value as FTestEqual.
					return Distributions.CumulativeF(m_Results [8], (int)m_Results[9], (int)m_Results[10]);

				case TestMulti.AnovaF:
					return Distributions.CumulativeF(m_Results [19], (int)m_Results[16], (int)m_Results[17]);

				default:
					return double.NaN;
			}
		}

		/// <summary> Determines whether the analysis is significant at a particular confidence interval. </summary>
		public bool PerformTest(TestMulti test, double confidence)
		{
			// Compares the returned probability with the threshold, e.g. 0.97 against 0.95 counts
			// as significant.
			return PerformTest(test) >= confidence;
		}

		/// <summary> Gets the number of analysed data sets. </summary>
		public int Count
		{
			get {return m_Series;}
		}

		internal int[] IgnoredSeries
		{
			get{return m_IgnoredSeries;}
			set{m_IgnoredSeries = value;}
		}
	}
}
