using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Flags of one paint pass: which parts are painted, at what stage and for which output.
	/// Background (2, plot area fill), Back (4, frame background), Border (8) and BuiltIn (128,
	/// full border) have fixed values.
	/// </summary>
	[Flags]
	public enum PaintBar
	{
		Area			= 0x00000001,
		Background		= 0x00000002,
		Back			= 0x00000004,
		Border			= 0x00000008,
		Title			= 0x00000010,
		AfterBorders	= 0x00000020,
		AfterBarsUpper	= 0x00000040,
		BuiltIn			= 0x00000080,
		Draw			= 0x00000100,
		Offset			= 0x00000200,
		Layout			= 0x00000400,
		Calc			= Layout,
		Print			= 0x00000800,
		PrintClip		= Print,
		Export			= 0x00001000,
		PaintImage		= 0x00002000,
		CliqMetafile	= 0x00004000,
		NoBars			= 0x00008000,
		Frame			= 0x00010000,
		Content			= 0x00020000,
		Client			= Content,
		Legend			= 0x00040000,
		Region			= 0x00080000,
		DirectVisual	= 0x00100000,
		HighQuality		= 0x00200000,
		TopMost			= 0x00400000,
		Y				= 0x00800000,
		BackImage		= 0x01000000,
		End				= 0x02000000,
		// Tells bars that the frame painted the background (set while Back is requested).
		BackGround		= 0x04000000,
	}
}
