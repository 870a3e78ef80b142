using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ToolBarFlags
	{
		None = 0,
		InPopup = 1,
		Initialized = 2,
		LayoutDirty = 4,
		NoGlyphs = 8,
		NoLayout = 16,
		Vertical = 32,
	}
}
