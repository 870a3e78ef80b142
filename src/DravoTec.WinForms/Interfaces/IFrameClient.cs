using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// The client of a frame (the chart): lays out and paints the area inside the bars.
	/// </summary>
	public interface IFrameClient : IFrameAmbient
	{
		void GetAdornmentInfo(ref AdornmentInfo info);
		void LayoutClient(BarLayoutEventArgs args, LayoutClientState state);
		void PaintClient(PaintBar paint, IGraphicsEx gx, ref Rectangle rect);
	}
}
