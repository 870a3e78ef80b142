using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// An extension that sees the chart's keyboard input and focus changes first; true means it
	/// consumed the event.
	/// </summary>
	public interface IKeyboardX
	{
		bool KeyDown(KeyEventArgs e);
		bool KeyUp(KeyEventArgs e);
		bool SetFocus(bool hasFocus);
	}
}
