using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// How DrawText lays out text. NoClip and ClipText are the same bit as NoClipping (the
	/// annotations' Clip property is true while the bit is clear); WordWrap is WordBreak.
	/// </summary>
	[Flags]
	public enum DrawTextStyles
	{
		None			= 0x00,
		SingleLine		= 0x01,
		WordBreak		= 0x02,
		WordWrap		= WordBreak,
		NoClipping		= 0x04,
		NoClip			= NoClipping,
		ClipText		= NoClipping,
		RichText		= 0x08,
		RightAlignBug	= 0x10,
		Clip			= None,
		// Names the statistical extension uses.
		Prefix = None,
		LineLimit = None,
	}
}
