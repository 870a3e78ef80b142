using System;

namespace DravoTec.WinForms.Internal
{
	public interface IHitTest
	{
		IHitTestElement HitTest(int x, int y);
	}
}
