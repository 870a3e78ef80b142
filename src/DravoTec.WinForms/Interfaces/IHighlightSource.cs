using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// A bar (legend box, data grid) that turns the mouse position into a highlight.
	/// </summary>
	public interface IHighlightSource
	{
		bool IsHighlight(Chart chart, Point cursor, HighlightEventArgs e);
		void ResetMouse();
	}
}
