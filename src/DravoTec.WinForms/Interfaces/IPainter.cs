using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IPainter
	{
		void Paint(IGraphicsEx gx, Rectangle rc);
	}
}
