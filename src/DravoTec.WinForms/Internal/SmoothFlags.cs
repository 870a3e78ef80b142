using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Smoothing a surface applies. Antialiasing is fills and borders together; the chart's
	/// default 0x0B adds ClearType text.
	/// </summary>
	[Flags]
	public enum SmoothFlags
	{
		None				= 0x0000,
		Fill				= 0x0001,
		Border				= 0x0002,
		Antialiasing		= Fill | Border,
		TextSystem			= 0x0004,
		Text				= 0x0008,
		Grid				= 0x0010,
	}
}
