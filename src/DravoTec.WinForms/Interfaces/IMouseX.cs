using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// An extension that sees the chart's mouse input first; true means it consumed the event.
	/// </summary>
	public interface IMouseX
	{
		bool MouseDown(MouseEventArgs e);
		bool MouseMove(MouseEventArgs e);
		bool MouseUp(MouseEventArgs e);
	}
}
