/*
 * Sizes and draws border corners at points and middle pieces into rectangles, by alignment.
 */
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IBorderPainter
	{
		Size GetSize(ContentAlignment alignment);
		void DrawCorner(Graphics g,Point location,ContentAlignment alignment);
		void DrawMiddle(Graphics g,Rectangle target,ContentAlignment alignment);
	}
}
