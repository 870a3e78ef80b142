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
		// A rectangle drawn around the bar.
		Rectangle = Internal,
		// The bar is separated by the parent frame's edge on the side facing the chart.
		Parent = External,
		// Names the statistical extension uses.
		Top = Internal,
		// Names the wizard's legend page uses.
		Single = Internal,
		Edged = External,
		Sunken = 3,
	}
}
