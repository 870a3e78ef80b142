using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Margins taken by the axes. The bits are the margin bits of RepaintFlags, because each axis
	/// ORs its margin repaint flags into the scale info's used margins.
	/// </summary>
	[Flags]
	public enum UsedMargins
	{
		Left	= RepaintFlags.MarginLeft,
		Top		= RepaintFlags.MarginTop,
		Right	= RepaintFlags.MarginRight,
		Bottom	= RepaintFlags.MarginBottom,
	}
}
