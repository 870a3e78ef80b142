using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// A chart object that decides whether a highlight event concerns it.
	/// </summary>
	public interface IHighlightObject
	{
		bool IsHighlight(Chart sender, object context, HighlightEventArgs e);
	}
}
