namespace DravoTec.WinForms.Statistical 
{
	/// <summary>
	/// This enum type defines a test id.
	/// </summary>
	public enum TestMulti 
	{ 
		/// <summary>
		/// This field specifies T-test on equal means.
		/// </summary>
		TTestMeans, 

		/// <summary>
		/// This field specifies T-test on means with equal variances.
		/// </summary>
		TTestEqualVariances, 

		/// <summary>
		/// This field specifies T-test on means with different variances.
		/// </summary>
		TTestDifferentVariances, 

		/// <summary>
		/// This field specifies T-test on the mean and a given constant.
		/// </summary>
		TTestMatched, 

		/// <summary>
		/// This field specifies F-test on two equal variances.
		/// </summary>
		FTestEqual, 

		/// <summary>
		/// This field specifies F-test on two populations.
		/// </summary>
		FTestGreater, 

		/// <summary>
		/// This field specifies F-test for a dataset.
		/// </summary>
		AnovaF 
	}
}
