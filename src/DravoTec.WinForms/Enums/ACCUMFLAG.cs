using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ACCUMFLAG
	{
		NONE = 0,
		Accumulate = 1,
		PerSeries = 2,
		PerValue = 4,
		ReplacePercentage = 8,
	}
}
