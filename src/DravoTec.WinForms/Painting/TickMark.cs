namespace DravoTec.WinForms
{
	/// <summary>
	/// Where tick marks are drawn relative to the axis line. Outside and Inside are the two halves;
	/// Cross draws both (the painters draw any value other than Inside/Outside across the axis).
	/// </summary>
	public enum TickMark
	{
		None = 0,
		Outside = 1,
		Inside = 2,
		Cross = 3,
	}
}
