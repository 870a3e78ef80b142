using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Shows command menus (context menus and toolbar drop-downs).
	/// </summary>
	public interface ICommandUI
	{
		Font MenuFont { get; }
		Size MenuCheckSize { get; }
		bool IsClient { get; }
		void ShowMenu(object window, Point pt, ICommandCollection commands, ICommand root, CommandEventHandler entry, CommandMenuFlags flags, CommandEventHandler notify, IUIObject uiObject);
	}
}
