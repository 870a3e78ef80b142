using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Decides what can be highlighted and how an item looks while something is highlighted.
	/// </summary>
	public interface IHighlightResolver
	{
		Highlightable CanHighlight(HighlightType type, object item);
		HighlightState GetState(HighlightType type, object item);
		HighlightingEventArgs GetHighlightingEventArgs();
		bool OnKey(bool down, KeyEventArgs e);
	}
}
