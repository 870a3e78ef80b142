using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum RealTimeFlags
	{
		None = 0,
		AddingAtEnd = 1,
		AddingAtStart = 2,
		FastScroll = 4,
		IsBufferFull = 8,
	}
}
