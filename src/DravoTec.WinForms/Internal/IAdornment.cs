/*
 * Contract for a disposable decoration that reports flags and a color and knows its host. It lays
 * out item rectangles and draws either through IGraphicsEx with shared AdornmentInfo and
 * PaintInfo, or directly onto a Graphics.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Internal
{
	public interface IAdornment:IDisposable
	{
		AdornmentFlags	Flags { get; }
		Color	Color { set; get; }
		IAdornmentHost	Host { set; get; }

		AdornmentFlags	Draw(AdornmentItem adornment,IGraphicsEx gx,ref Rectangle r,ref AdornmentInfo info,ref PaintInfo paintInfo);
		void			RecalcLayout(AdornmentItem adornment,ref Rectangle r,ref Rectangle rBack,int nParam);
	
		void	GetInternalOffset(IAdornment adornment,DockArea dockArea,out int nFrom, out int nTo);
		void	Draw(System.Drawing.Graphics g,System.Drawing.Rectangle r,System.Drawing.Color clrExternal);
	}
}
