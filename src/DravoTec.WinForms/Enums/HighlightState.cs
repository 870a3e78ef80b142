using System;

namespace DravoTec.WinForms
{
	public enum HighlightState
	{
		NONE = 0,
		Normal = 1,
		Always = 2,
		Dimmed = 3,
		Highlighted = 4,
		Never = 5,
		// Names the wizard uses.
		Disabled = Dimmed,
		NA = NONE,
	}
}
