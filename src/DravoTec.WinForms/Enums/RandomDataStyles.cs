using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum RandomDataStyles
	{
		None = 0,
		Disabled = 1,
		FromValues = 2,
		Labels = 4,
		NegativeValues = 8,
		XValues = 16,
		Scaling = 32,
		// Names the wizard presets and data pages use.
		IniValues = FromValues,
		Negative = NegativeValues,
		StockCurve = 64,
	}
}
