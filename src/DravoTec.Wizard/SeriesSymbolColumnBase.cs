/*
 * Draws a series colour swatch at the left of a cell for the columns that derive from it.
 * DrawSeriesSymbol reads one series' attributes, outlines a 14-pixel square in their border colour
 * and width, and fills the inside with the series colour. It also narrows rowRect by 30 pixels so
 * the caller's text starts past the swatch.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.Wizard
{
	internal abstract class SeriesSymbolColumnBase : DataGridTextBoxColumnBase
	{
		protected WinForms.SeriesAttributesCollection seriesAttributes = null;
		protected bool useHighlight = false;
		protected void DrawSeriesSymbol (Graphics gr, ref Rectangle cellRect, int offset, ref Rectangle rowRect)
		{
			if (seriesAttributes == null)
				return;
			rowRect.Width -= 30;
			rowRect.Location = new Point (rowRect.X + 30, rowRect.Y);
			int index = offset;
			// With useHighlight, every other attribute entry is used: offset 3 reads entry 6.
			if (useHighlight)
				index = offset * 2;
			WinForms.SeriesAttributes attributes = seriesAttributes[index];
			SolidBrush brush = new SolidBrush (attributes.Color);
			try
			{
				// Example: a cell at y 40 with height 19 gives top 43, so the outline spans x+9 to
				// x+23 and y 41 to 55.
				int top = cellRect.Y + (cellRect.Height - 13) / 2;
				int left = cellRect.X + 10;
				Rectangle rect = new Rectangle (left - 1, top - 2, 14, 14);
				Color borderColor = Utils.GetBorderColor (attributes.Border.Effect, brush.Color);
				Pen bpen = new Pen (borderColor, attributes.Border.Width);
				gr.DrawRectangle (bpen, rect);
				bpen.Dispose ();
				// With a one-pixel border, shrinking by one and then growing width and height by
				// one makes the fill cover exactly the inside of the outline.
				rect.Inflate (-1, -1);
				++rect.Width;
				++rect.Height;
				gr.FillRectangle (brush, rect);
			}
			finally
			{
				brush.Dispose ();
			}
		}
	}
}
