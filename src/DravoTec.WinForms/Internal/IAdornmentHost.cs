/*
 * Contract for the object an adornment serves: it supplies and stores per-element data, draws
 * elements and background, refreshes, relays out, takes dirty notices and exposes its frame
 * ambient.
 */
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IAdornmentHost
	{
		object	GetElementInfo(IGraphicsEx gx,AdornmentElement element);
		void	SetElementInfo(AdornmentElement element,object data);
		void	DrawElement(IGraphicsEx gx,AdornmentElement element,ref Rectangle rPos);
		void	PaintBackground(ref PaintInfo paintInfo,ref Rectangle r, DockBorder dockBorder);
		
		void	Refresh();
		void	RecalcLayout(bool fullLayout);
		
		void	OnAdornmentDirty(bool recalcLayout,bool fullLayout);
		
		IFrameAmbient FrameAmbient { get; }
	}
}
