namespace DravoTec.WinForms
{
	//
	// Summary:
	//     Specifies the various types of objects that can exist in a Chart Object Model.
	public enum HitType
	{
		//
		// Summary:
		//     The object is of unknown type.
		None = 0,
		//
		// Summary:
		//     The mouse pointer is over the chart's background.
		Background = 1,
		//
		// Summary:
		//     The mouse pointer is over an empty area (above the datapoints of the stacked
		//     series typically).
		InsideArea = 2,
		//
		// Summary:
		//     The mouse pointer is under the center of a datapoint, in a stacked series (where
		//     the mouse is right at the line between stacked areas).
		Between = 3,
		//
		// Summary:
		//     The mouse pointer is over a datapoint drawn with PointStyle different from
		//     Nothing. Point style is typically a marker, like Marker or Bar, or it can
		//     be a HighLowOpenClose Line.
		Point = 4,
		//
		// Summary:
		//     The mouse pointer is over an axis.
		Axis = 5,
		//
		// Summary:
		//     The mouse pointer is over a chart's title.
		Title = 6,
		//
		// Summary:
		//     The mouse pointer is over a custom gridline.
		CustomGridLine = 7,
		//
		// Summary:
		//     The mouse pointer is over a draggable element.
		Drag = 8,
		//
		// Summary:
		//     The mouse pointer is over a crosshair element.
		Crosshair = 9,
		//
		// Summary:
		//     The mouse pointer is over a magnifier element.
		Zoom = 10,
		//
		// Summary:
		//     The mouse pointer is in the scroll area.
		Scroll = 11,
		//
		// Summary:
		//     The mouse pointer is over a chart's ChartLegendBox.
		LegendBox = 12,
		//
		// Summary:
		//     The mouse pointer is over a ChartDataGrid element.
		DataGrid = 13,
		//
		// Summary:
		//     A Command, implemented by each particular ChartControl derived class.
		Other = 14,
		//
		// Summary:
		//     A section along an axis.
		AxisSection = 15,
		// Names the chart's elements report for the kinds above.
		Pane = InsideArea,
		DataPoint = Point,
		Elem = Point,
		PointLabel = Point,
		Layout = Background,
		LegendText = LegendBox,
		LegendSerieValue = LegendBox,
		DataElement = DataGrid,
		ClientRect = Other,
		ToolBar = Other,
		Annotation = Other,
		Type_Link = Point,
		Scrollbar = Scroll,
		// Names the statistical extension uses.
		Bar = Point,
		AreaLegendBox = LegendBox,
		// Name the wizard uses.
		Nothing = None,
	}
}
