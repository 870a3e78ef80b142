namespace DravoTec.WinForms.DataProviders
{
	/// <summary>
	/// Specifies how row headings are used.
	/// </summary>
	public enum RowHeadingSettings
	{
		/// <summary>
		/// Auto.
		/// </summary>
		Auto,
		/// <summary>
		/// Dates as labels.
		/// </summary>
		DatesAsLabels,
		/// <summary>
		/// X values.
		/// </summary>
		XValues,
		/// <summary>
		/// Compressed X values.
		/// </summary>
		CompressedXValues
	}
}
