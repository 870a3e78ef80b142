using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// How a command is painted. Combo lists draw with List | NoCheck | NoSelector (0x4A) plus
	/// Combo (0x2000), Text (0x100) for text-only items and ComboEdit (0x200) for the edit part.
	/// </summary>
	[Flags]
	public enum CommandPaintFlags
	{
		Horz			= 0x0001,
		List			= 0x0002,
		Toolbar			= 0x0004,
		NoCheck			= 0x0008,
		MenuBar			= 0x0010,
		MenuFixes		= 0x0020,
		NoSelector		= 0x0040,
		IndentText		= 0x0080,
		Text			= 0x0100,
		ComboEdit		= 0x0200,
		NoImage			= 0x0400,
		NoListSel		= 0x0800,
		ForceDisabled	= 0x1000,
		Combo			= 0x2000,
		ForceOwnerDraw	= 0x4000,
		// Names the wizard uses.
		Outline = Combo,
		Indent = IndentText,
		Disabled = ForceDisabled,
	}
}
