/*
 * Groups the host, two adornments, colors, background rectangle, offset and flags that
 * IAdornment.Draw receives by ref, so its edits reach the caller.
 */
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public struct AdornmentInfo
	{	
		public IAdornmentHost	host;
		public IAdornment		adornmentOutside;
		public IAdornment		adornmentBack;		// background
		public int				nParam;
		public Color			clrBack;
		public Color			clrExternal;
		public Rectangle		rBack;
		public bool				bNoBack;
		public bool				bNoAdornment;
		public Point			ptOffset;
		public DockBorder		dockBorder;
	}
}
