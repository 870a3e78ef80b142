using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Whether an item can be highlighted; Unknown is a flag that can be added to Yes (the
	/// resolver could not decide for the exact item).
	/// </summary>
	[Flags]
	public enum Highlightable
	{
		No		= 0,
		Yes		= 0x1,
		Unknown	= 0x2,
		// Names the wizard uses.
		Supported = Yes,
		Unsupported = No,
	}
}
