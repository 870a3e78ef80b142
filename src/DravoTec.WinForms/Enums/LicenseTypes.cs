using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Result of IContainerX.CheckExtension; 0 is a full licence. An expired trial is
	/// Invalid | Trial | Expired.
	/// </summary>
	[Flags]
	public enum LicenseTypes
	{
		MSN					= 0x00,
		Invalid				= 0x01,
		Trial				= 0x02,
		Expired				= 0x04,
		EvaluationExpired	= Expired,
	}
}
