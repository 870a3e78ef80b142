using System;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// A bar that follows the chart's highlight (HighlightLegendAttributes subscribes OnHighlight
	/// to the highlight manager).
	/// </summary>
	public interface IHighlightTarget
	{
		void OnHighlight(object sender, HighlightEventArgs e);
	}
}
