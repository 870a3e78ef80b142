using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum DataSourceStyles
	{
		DatesAsLabels = 1,
		KeepLabels = 2,
		KeepScale = 4,
		KeepSeriesLegend = 8,
		ReadXValues = 16,
		ReadYFromValues = 32,
		RewindBeforeReading = 64,
		Transpose = 128,
		HandlerError = 256,
	}
}
