using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Groups of chart settings a save or load includes. Default is everything; Template is the
	/// look of the chart without its data, data binding, texts, licence and scroll/zoom state.
	/// Client code fixes some bits: SeriesAttributes 0x4, Extensions 0x40, DockableBars 0x80000
	/// and Titles 0x200000.
	/// </summary>
	[Flags]
	public enum FileContents
	{
		AxisSections		= 0x000001,
		ColorsAndStyles		= 0x000002,
		SeriesAttributes	= 0x000004,
		CustomGridLines		= 0x000008,
		Data				= 0x000010,
		DataBind			= 0x000020,
		Extensions			= 0x000040,
		Fonts				= 0x000080,
		General				= 0x000100,
		License				= 0x000200,
		PerPointAttributes	= 0x000400,
		PrinterInfo			= 0x000800,
		ReuseExtensions		= 0x001000,
		Scale				= 0x002000,
		ScrollZoomInfo		= 0x004000,
		Zoom				= ScrollZoomInfo,
		Text				= 0x008000,
		TitlesText			= Text,
		DockableBars		= 0x080000,
		Titles				= 0x200000,
		Compatibility		= 0x100000,
		Template			= AxisSections | ColorsAndStyles | CustomGridLines | DockableBars | Extensions | Fonts | General
								| PerPointAttributes | PrinterInfo | Scale | SeriesAttributes | Titles,
		All					= Template | Data | DataBind | License | ReuseExtensions | ScrollZoomInfo | Text,
		Default				= All,
		// Names the statistical extension uses.
		Container = Data,
		Setup = ScrollZoomInfo,
	}
}
