namespace DravoTec.WinForms
{
	/// <summary>
	/// Format of axis labels and values. The date/time formats come last: code tests
	/// "Format &gt;= AxisFormat.Date" to tell date formats from numeric ones.
	/// </summary>
	public enum AxisFormat
	{
		None = 0,
		Number = 1,
		Currency = 2,
		Scientific = 3,
		Percentage = 4,
		Date = 5,
		LongDate = 6,
		Time = 7,
		DateTime = 8,
	}
}
