using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Axis options. The layout migration of old files fixes Notify 0x2, Show2Levels (staggered
	/// labels) 0x4, Hide 0x40, AutoScale 0x1000, ForceZero 0x2000 and Inverted 0x40000; AutoScale
	/// and ForceZero are on by default, as are the automatic label and step choices.
	/// </summary>
	[Flags]
	public enum AxisStyles
	{
		None						= 0,
		AllowHalf					= 0x0000001,
		Notify						= 0x0000002,
		Show2Levels					= 0x0000004,
		AutoCenter					= 0x0000008,
		AutoFirstLabel				= 0x0000010,
		AutoLabelLayout				= 0x0000020,
		Hide						= 0x0000040,
		AutoMinorStep				= 0x0000080,
		BreakZero					= 0x0000100,
		DetectArea					= 0x0000200,
		FixRightAligned				= 0x0000400,
		GridFront					= 0x0000800,
		AutoScale					= 0x0001000,
		ForceZero					= 0x0002000,
		HideText					= 0x0004000,
		HighlightValues				= 0x0008000,
		IgnoreLabels				= 0x0010000,
		// What LabelAngle and Staggered clear: a set angle ends the automatic label layout.
		Layout90					= AutoLabelLayout,
		Inverted					= 0x0040000,
		LeftAligned					= 0x0080000,
		NotClipped					= 0x0100000,
		RotateText					= 0x0200000,
		RoundStep					= 0x0400000,
		ShowIntermediateLogLabels	= 0x0800000,
		SingleLine					= 0x1000000,
		// BreakZero too: bars and areas of an axis spanning zero start at zero (the wizard's
		// negative/positive bar presets only give the data negative values).
		Default						= AutoScale | ForceZero | AutoFirstLabel | AutoLabelLayout | AutoMinorStep | AllowHalf | RoundStep | BreakZero,
		// Names the statistical extension uses. The core paints without them.
		AutoZero = 0x2000000,
		ShowAsHistogram = 0x4000000,
	}
}
