using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// An extension that paints with the chart: behind everything, before and after the
	/// series, and when the layout is recalculated. True means the extension painted.
	/// </summary>
	public interface IPaintX
	{
		bool PaintBackground(IGraphicsEx gx, Rectangle rect, bool is3D, int index, int total);
		bool PaintBefore(IGraphicsEx gx, Rectangle rect, bool is3D, int index, int total);
		bool PaintAfter(IGraphicsEx gx, Rectangle rect, bool is3D, int index, int total);
		bool PaintRecalc(IGraphicsEx gx, Rectangle rect, bool is3D);
	}
}
