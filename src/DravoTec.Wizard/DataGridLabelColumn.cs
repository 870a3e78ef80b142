/*
 * Paints a read-only column that shows each cell's value as one line of text. Edit does nothing,
 * so no editor opens. Paint fills the background through PaintBackgroundIfNeeded, then draws the
 * value vertically centred, 4 pixels in from the left.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.Wizard
{
	public class DataGridLabelColumn : DataGridTextBoxColumnBase
	{
		#region DataGridTextBoxColumnBase members

		protected override void Edit (CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, 
			string instantText, bool cellIsVisible)
		{
		}

		protected override void Paint (Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, 
			System.Drawing.Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			DataGrid parent = DataGridTableStyle.DataGrid;
			PaintBackgroundIfNeeded (g, parent.ClientRectangle, bounds, rowNum);
			SolidBrush textBrush	= new SolidBrush(parent.ForeColor);
			string text = GetColumnValueAtRow(source, rowNum).ToString ();
			SizeF size = g.MeasureString (text, parent.Font);
			// The top offset centres the measured text: an 18-pixel cell with 14-pixel text starts
			// 2 pixels down.
			Rectangle rect = new Rectangle(bounds.X + 4, 
				bounds.Y + (int)((bounds.Height - size.Height) / 2f), bounds.Width-4,
				bounds.Height);
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			g.DrawString (text, parent.Font, textBrush, rect, format);
			textBrush.Dispose();
			format.Dispose();
		}

		#endregion
	}
}
