using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IUIObjPaint
	{
		void GetPaintLocation(out object holder, out Rectangle posRect);
	}
}
