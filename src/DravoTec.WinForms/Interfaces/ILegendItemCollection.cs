using System;
using System.Drawing;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A source of legend box items (series, values, custom items, sections, gridlines); the
	/// legend box walks it with BeforeLoop, NextItem and AfterLoop.
	/// </summary>
	public interface ILegendItemCollection : ILegendBoxItemCollection
	{
		ILabelCollection Labels { get; }
		bool HasKeyLegends { get; }
		bool ShowInLegend { get; }
		int CountVisible();
		Size GetTextExtent(IGraphicsEx gx, Font font, out bool rectangular, out Size size);
		void BeforeLoop(PaintMarkBase m, bool dropped, bool reversed, ref bool skipPaintObject);
		bool NextItem(PaintMarkBase m, bool international, out string key, out string text, out ILegendBoxItem item, out int index);
		void AfterLoop(PaintMarkBase m);
		bool DrawLine(PaintMarkBase m);
		bool GetHighlightArgs(Chart chart, int index, HighlightEventArgs args);
	}
}
