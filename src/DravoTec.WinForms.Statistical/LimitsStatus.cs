namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Which limit marker of the histogram with normal curve the mouse holds.
	/// </summary>
	internal enum LimitsStatus
	{
		/// <summary>No limit marker is held.</summary>
		Altro,
		/// <summary>The left limit marker.</summary>
		Left,
		/// <summary>The right limit marker.</summary>
		Right
	}
}
