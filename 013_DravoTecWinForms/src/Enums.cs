namespace DravoTec.WinForms
{
	/// <summary>
	/// Numeric values may be used as indices, so keep the order.
	/// </summary>
	public enum DockArea
	{
		Left = 0,
		Top = 1,
		Right = 2,
		Bottom = 3,
	}

	public enum DockBorder
	{
		None = 0,
		External = 1,
		Internal = 2,
	}
}
