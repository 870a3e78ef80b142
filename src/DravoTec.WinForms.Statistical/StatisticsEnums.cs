namespace DravoTec.WinForms.Statistical {
	using System;
	using System.Drawing;

	#region enums
	/// <summary>
	/// Specifies available function types
	/// </summary>
	public enum DistributionFormula {
		/// <summary>
		/// Specifies a function F(X) = Normal PDF
		/// </summary>
		Normal,
		/// <summary>
		/// Specifies a function F(X) = T PDF
		/// </summary>
		T,
		/// <summary>
		/// Specifies a function F(X) = F PDF
		/// </summary>
		F,
		/// <summary>
		/// Specifies a function F(X) = Chi Square PDF
		/// </summary>
		ChiSquare,
		/// <summary>
		/// Specifies a function F(X) = Normalized CDF
		/// </summary>
		CumulativeNormal,
		/// <summary>
		/// Specifies a function F(X) = T CDF
		/// </summary>
		CumulativeT,
		/// <summary>
		/// Specifies a function F(X) = F CDF
		/// </summary>
		CumulativeF,
		/// <summary>
		/// Specifies a function F(X) = Chi Square CDF
		/// </summary>
		CumulativeChiSquare,
		/// <summary>
		/// Specifies a function F(X) = InvNormal
		/// </summary>
		InverseCumulativeNormal,
		/// <summary>
		/// Specifies a function F(X) = InvT
		/// </summary>
		InverseCumulativeT,
		/// <summary>
		/// Specifies a function F(X) = InvF
		/// </summary>
		InverseCumulativeF,
		/// <summary>
		/// Specifies a function F(X) = InvChiSquare
		/// </summary>
		InverseCumulativeChiSquare,
		/// <summary>
		/// Specifies a custom function
		/// </summary>
		Custom
	}

	/// <summary>
	/// Represents a delegate for user defined function
	/// </summary>
	public delegate double FormulaDelegate(double x);

	/// <summary>
	/// Specifies multiple sample techniques
	/// </summary>
	public enum AnalysisMulti {
		/// <summary>
		/// Specifies normal statistics for assumed equal variances
		/// </summary>
		EqualVariancesZ,
		/// <summary>
		/// Specifies pooled estimator
		/// </summary>
		PooledEstimator,
		/// <summary>
		/// Specifies student T statistics for assumed equal variances
		/// </summary>
		SameVariancesT,
		/// <summary>
		/// Specifies DF for student T statistics for assumed equal variances
		/// </summary>
		SameVariancesDF,
		/// <summary>
		/// Specifies student T statistics for assumed different variances
		/// </summary>
		DifferentVariancesT,
		/// <summary>
		/// Specifies DF for student T statistics for assumed different variances
		/// </summary>
		DifferentVariancesDF,
		/// <summary>
		/// Specifies normal T statistics for matched samples
		/// </summary>
		MatchedSamplesT,
		/// <summary>
		/// Specifies DF for student T statistics for matched samples
		/// </summary>
		MatchedSamplesDF,
		/// <summary>
		/// Specifies F Statistic
		/// </summary>
		VariaceRatio,
		/// <summary>
		/// Specifies Numerator DOF
		/// </summary>
		DFNumerator,
		/// <summary>
		/// Specifies Denominator DOF
		/// </summary>
		DFDenominator,
		/// <summary>
		/// Specifies Treatments Mean of Squares
		/// </summary>
		AnovaMSTR,
		/// <summary>
		/// Specifies Treatments Sum of Squares
		/// </summary>
		AnovaSSTR,
		/// <summary>
		/// Specifies Error Sum of Squares
		/// </summary>
		AnovaSSE,
		/// <summary>
		/// Specifies Total Sum of Squares
		/// </summary>
		AnovaSST,
		/// <summary>
		/// Specifies Error Mean of Squares
		/// </summary>
		AnovaMSE,
		/// <summary>
		/// Specifies Treatment DOF
		/// </summary>
		AnovaDFNumerator,
		/// <summary>
		/// Specifies Error DOF
		/// </summary>
		AnovaDFDenominator,
		/// <summary>
		/// Specifies Total DOF
		/// </summary>
		AnovaDFTotal,
		/// <summary>
		/// Specifies Anova F
		/// </summary>
		AnovaF,
		/// <summary>
		/// Specifies Average Range
		/// </summary>
		AverageRange,
		/// <summary>
		/// Specifies Overall Mean
		/// </summary>
		OverallMean,
		/// <summary>
		/// Specifies Overall Sample Size
		/// </summary>
		SampleSize,
		/// <summary>
		/// Specifies Overall Min
		/// </summary>
		OverallMin,
		/// <summary>
		/// Specifies Overall Max
		/// </summary>
		OverallMax
	}

	/// <summary>
	/// Specifies the Analysis analysis.
	/// </summary>
	public enum Analysis {
		/// <summary>
		/// Specifies the Number in the Series
		/// </summary>
		N,
		/// <summary>
		/// Specifies an Min value
		/// </summary>
		Min,
		/// <summary>
		/// Specifies an Max value
		/// </summary>
		Max,
		/// <summary>
		/// Specifies an Sum value
		/// </summary>
		Sum,
		/// <summary>
		/// Specifies a Median 
		/// </summary>
		Median,
		/// <summary>
		/// Specifies a Mean 
		/// </summary>
		Mean,
		/// <summary>
		/// Specifies a Mode 
		/// </summary>
		Mode,
		/// <summary>
		/// Specifies a Variance 
		/// </summary>
		Variance,
		/// <summary>
		/// Specifies a Standard deviation 
		/// </summary>
		StandardDeviation,
		/// <summary>
		/// Specifies a Coefficient of variation 
		/// </summary>
		CoefficientOfVariation,
		/// <summary>
		/// Specifies a Standard error 
		/// </summary>
		StandardError,
		/// <summary>
		/// Specifies the Lower Quartile
		/// </summary>
		LowerQuartile,
		/// <summary>
		/// Specifies the Upper Quartile
		/// </summary>
		UpperQuartile,
		/// <summary>
		/// Specifies a Internal Quartile Range (IQR)
		/// </summary>
		IQR,
		/// <summary>
		/// Specifies a Skewness 
		/// </summary>
		Skewness,
		/// <summary>
		/// Specifies a Range 
		/// </summary>
		Range,
		/// <summary>
		/// Specifies a Kurtosis 
		/// </summary>
		Kurtosis,
		/// <summary>
		/// Specifies a Covariance 
		/// </summary>
		Covariance,
		/// <summary>
		/// Specifies a Pearson correlation coefficient
		/// </summary>
		PearsonCorrelationCoefficient,
		/// <summary>
		/// Specifies a Linear Regression M
		/// </summary>
		LinearRegressionM,
		/// <summary>
		/// Specifies a Linear Regression B
		/// </summary>
		LinearRegressionB,
		/// <summary>
		/// Specifies a Coefficient of Determination
		/// </summary>
		CoefficientOfDetermination,
		/// <summary>
		/// Specifies the Standard Error Of Estimate
		/// </summary>
		StandardErrorOfEstimate,
		/// <summary>
		/// Specifies the Regression Sum of Squares
		/// </summary>
		SSR,
		/// <summary>
		/// Specifies the Error Sum of Squares
		/// </summary>
		SSE,
		/// <summary>
		/// Specifies the Total Sum of Squares
		/// </summary>
		SST,
		/// <summary>
		/// Specifies the Regression Mean Square
		/// </summary>
		MSR,
		/// <summary>
		/// Specifies the Error Mean Square
		/// </summary>
		MSE,
		/// <summary>
		/// Specifies the Linear Regression T-test
		/// </summary>
		LinearRegressionT,
		/// <summary>
		/// Specifies the Linear Regression F-test
		/// </summary>
		LinearRegressionF,
		/// <summary>
		/// Specifies the Regression Line
		/// </summary>
		RegressionLine,
		/// <summary>
		/// Specifies the Z Scores
		/// </summary>
		ZScores,
		/// <summary>
		/// Specifies the Error Bars
		/// </summary>
		ErrorBars,
		/// <summary>
		/// Specifies the Lowess Smoothing
		/// </summary>
		Lowess,
		/// <summary>
		/// These values have no descriptions; their positions in the enum are their numeric IDs, so
		/// reordering changes stored and compared IDs.
		/// </summary>
		Sigma3,
		Sigma2,
		Sigma1,
		Usl,
		Lsl,
		Ppk,
		Pp,
		Cpk,
		Cp,
		Weco,
		PolynomialRegression
	}

	/// <summary>
	/// Specifies the TYPE statistics.
	/// </summary>
	public enum StudyType {
		/// <summary>
		/// Specifies the analysis study type
		/// </summary>
		Analysis,
		/// <summary>
		/// Specifies the test study type
		/// </summary>
		Test,
		/// <summary>
		/// Specifies the multiple group analysis study type
		/// </summary>
		AnalysisMulti,
		/// <summary>
		/// Specifies the multiple group test study type
		/// </summary>
		TestMulti,
		/// <summary>
		/// Specifies the distribution curve study type
		/// </summary>
		Distribution,
		/// <summary>
		/// Specifies the custom study type
		/// </summary>
		Custom
	}

	/// <summary>
	/// Specifies the Test study type
	/// </summary>
	public enum Test {
		/// <summary>
		/// Used with StudyType.Test, whose IDs are built as type times 100 plus this value.
		/// </summary>
		RegressionTTest,
		RegressionFTest,
		Weco
	}

	/// <summary>
	/// Specifies box plot series
	/// </summary>
	public enum BoxPlotSeries {
		/// <summary>
		/// Members follow the order of the box plot parts, from the low whisker through the
		/// outliers.
		/// </summary>
		LowWhisker,
		LowBox,
		Median,
		HighBox,
		HighWhisker,
		OutLiers
	}

	/// <summary>
	/// Specifies study groups
	/// </summary>
	public enum StudyGroup {
		/// <summary>
		/// Selects a preset list of studies added by StudiesCollection.Add(StudyGroup).
		/// </summary>
		CentralTendencyMean,
		CentralTendencyMedian,
		XYCorrelation,
		TwoPopulations,
		MatchedPopulations,
		Anova,
		Spc
	}

	/// <summary>
	/// Specifies additional commands for statistics
	/// </summary>
	public enum StatisticsCommandId {
		/// <summary>
		/// Specifies legend box command
		/// </summary>
		LegendBox,
	}

	/// <summary>
	/// Specifies additional type of sigma stripe
	/// </summary>
	public enum StripeType {
		/// <summary>
		/// Position of the sigma stripe, named as Middle, Under or Over.
		/// </summary>
		Middle,
		Under,
		Over
	}
	#endregion
}
