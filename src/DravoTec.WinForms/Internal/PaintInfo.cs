using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Per-paint state handed by ref from the frame to its bars and adornments: the surface, the
	/// pass flags, the adornments drawing the border and background, and the rectangles in use.
	/// </summary>
	public struct PaintInfo
	{
		public IGraphicsEx		gx;
		public PaintBar			paintBar;
		public IAdornment		adornment;
		public IAdornment		adornmentBack;
		public AdornmentInfo	adornmentInfo;
		/// <summary>
		/// Rectangle the bars paint against.
		/// </summary>
		public Rectangle		r;
		/// <summary>
		/// Client part of a bar (inside its own border).
		/// </summary>
		public Rectangle		rClient;
		/// <summary>
		/// Inside rectangle of the frame, left for the chart.
		/// </summary>
		public Rectangle		rMain;
	}
}
