using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IUIPaint
	{
		Size CalcSize(int wImg);
		void PaintImage(IGraphicsEx gx, int iImage, HiliteFlags hiLiteFlags, CommandStates state, ref Rectangle r, ref CommandPaint paint);
	}
}
