using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Mouse input of a docked bar; true means the bar handled the event.
	/// </summary>
	public interface IDockableBarMouse
	{
		bool OnMouseDown(MouseEventArgs e);
		bool OnMouseMove(MouseEventArgs e);
		bool OnMouseUp(MouseEventArgs e);
		void OnMouseEnter();
		void OnMouseHover();
		void OnMouseLeave();
		void OnCancel();
	}
}
