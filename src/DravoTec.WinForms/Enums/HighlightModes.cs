using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// How a highlight is shown. The low three bits (mask 7) are copied from the highlight
	/// settings, whose Dimmed bit is 2; On and the event kinds lie above them.
	/// </summary>
	[Flags]
	public enum HighlightModes
	{
		None			= 0x00,
		Dimmed			= 0x02,
		On				= 0x08,
		Immediate		= 0x10,
		Transition		= 0x20,
		GlobalChange	= 0x40,
		// Names the statistical extension uses.
		AutoMode = On,
	}
}
