using System;

namespace DravoTec.WinForms
{
	public delegate void HighlightingEventHandler(object sender, HighlightingEventArgs e);
}

namespace DravoTec.WinForms.Internal.Highlight
{
	public delegate void HighlightEventHandler(object sender, HighlightEventArgs e);
}
