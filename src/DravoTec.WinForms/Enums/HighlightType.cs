using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	public enum HighlightType
	{
		Attributes = 0,
		Axis = 1,
		AxisSection = 2,
		AxisSectionText = 3,
		AxisValue = 4,
		CustomGridLine = 5,
		Pane = 6,
		Point = 7,
		Series = 8,
		SeriesPoint = 9,
		// Names the statistical extension uses.
		SeriesPoints = SeriesPoint,
		// Name the wizard uses for a pane highlighted as a whole.
		Object = Pane,
	}
}
