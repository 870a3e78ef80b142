namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Colour slots for chart parts. NumElements is the count of slots and is not a colour itself,
	/// so add new slots before it.
	/// </summary>
	public enum ElementColor
	{	
		Background				= 0,
		AlternateBackground		= 1,
		InsideBackground		= 2,
		Border					= 3,
		AxesAndGridlines		= 4,
		AxesAlternate			= 5,
		CustomGridLines			= 6,
		AxisSections			= 7,
		AxisLabels				= 8,
		PointLabels				= 9,
		MarkerBorder			= 10,
		TitlesFore				= 11,
		TitlesBack				= 12,
		LegendText				= 13,
		LegendBackground		= 14,
		DataBack				= 15,
		DataFore				= 16,
		DataBackAlternate		= 17,
		DataForeAlternate		= 18,
		DataTitlesBack			= 19,
		DataTitlesFore			= 20,
		DataGridlines			= 21,
		DataBackground			= 22,
		HighlightBorder			= 23,
		HighlightText			= 24,
		HighlightBackText		= 25,
		BorderLight				= 26,
		BorderVivid				= 27,
		NumElements				= 28
	}
}
