using System;

namespace DravoTec.WinForms.Internal
{
	public enum HighlightEvent
	{
		Url = 0,
	}
}
