/*
 * Declares shared enumerations for gadget anchoring, sizing, gauge style, display mode, execution
 * policy and presenter actions.
 */
using System;

namespace ValnoVo 
{
	[Flags]
	public enum Anchor 
	{
		TopLeft = 0,
		/// <summary>
		/// Bit 0 picks the right side and bit 4 the bottom, so BottomRight is TopRight | BottomLeft
		/// (1 | 16 = 17).
		/// </summary>
		TopRight = 1,
		BottomLeft = 16,
		BottomRight = 17,
	}

	[Flags]
	internal enum AppFlags 
	{
		PresenterMsg = 2,
	}

	public enum ExecutionPolicy 
	{
		Unrestricted = 0,
		RemoteSigned = 1,
		AllSigned = 2,
	}

	public enum GadgetMode 
	{
		Prompt = 0,
		Desktop = 1,
		Sidebar = 2,
	}

	public enum GaugeType 
	{
		Radial = 0,
		Vertical = 1,
		Horizontal = 2,
		Digital = 3,
	}

	public enum PredefinedSize 
	{
		Icon = 0,
		Smaller = 1,
		Small = 2,
		Medium = 3,
		Large = 4,
		Larger = 5,
		Custom = 6,
	}

	[Flags]
	public enum PresenterActions 
	{
		Add = 1,
		Reset = 2,
		Config = 4,
		Preview = 8,
		DelayLoad = 16,
		Binary = 32,
		NoData = 64,
		Unnamed = 128,
		Tool = 256,
		Interactive = 512,
	}
}
