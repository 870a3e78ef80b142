using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Style bits of a command: how it behaves when pushed and how toolbars and menus show it.
	/// TwoState (a toggle) is 1, as the callers that cast (CommandStyles)1 for a toggle expect.
	/// </summary>
	[Flags]
	public enum CommandStyles
	{
		None			= 0x0000,
		TwoState		= 0x0001,
		Toggle			= TwoState,
		ToggleButton	= TwoState,
		ToggleChecked	= TwoState,
		Group			= 0x0002,
		GroupHead		= 0x0004,
		Selector		= 0x0008,
		SelectorChild	= 0x0010,
		ChildImage		= 0x0020,
		VirtualList		= 0x0040,
		OwnerDraw		= 0x0080,
		PreferImage		= 0x0100,
		ShowTextOnly	= 0x0200,
		SmartList		= 0x0400,
		Transposed		= 0x0800,
	}
}
