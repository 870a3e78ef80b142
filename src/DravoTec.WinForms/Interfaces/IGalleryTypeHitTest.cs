using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A chart type that finds its own points under the mouse.
	/// </summary>
	public interface IGalleryTypeHitTest
	{
		bool HitTest(int gallery, PaintMarkBase pmb, int x, int y, out IUIObject uiObject);
	}
}
