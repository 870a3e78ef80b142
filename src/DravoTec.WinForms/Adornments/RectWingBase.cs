/*
 * Declares internal value types, flag enums and an image lookup interface, none with behaviour of
 * its own. BoundsInfo pairs four edge coordinates with a ScanFlags placement. RenderState bundles
 * a position, RenderOption settings, two colours and counters into one mutable struct.
 * IImageResolver is disposable and returns nested resolvers through GetFolder, which
 * AdornmentHelper.ParseTokens calls once per folder name.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Adornments
{
    /// <summary>
    /// Each value is a distinct bit, so several can be OR-combined into one argument for
    /// IImageResolver.Format.
    /// </summary>
    enum LookupFlags
	{
		Fill	= 0x0001,
		Outline	= 0x0002,
		Text	= 0x0004,
		Numbered = 0x0008
	}
	struct BoundsInfo
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
		/// <summary>
		/// ScanFlags values are single bits, so one Placement can mark several sides at once.
		/// </summary>
		public ScanFlags Placement;
	}

	interface IImageResolver : IDisposable
	{
		Image LoadImage(string name);
		string GetName();
		bool Exists(string name);
		string Format(string name, string folder, string extension, LookupFlags flags);
		Icon GetIcon(string name);
		int ReadCount();
		int ReadInt32();
		void Close();
		IImageResolver GetFolder(string name);
	}
	struct RenderState
	{
        public int X;
		public int Y;
		public RenderOption Style;
		public RenderOption Width;
		public RenderOption Height;
		public RenderOption Padding;
		public RenderOption Margin;
		public RenderOption Spacing;
		public RenderOption Offset;
		public RenderOption Anchor;
		public ColorSide Gradient;

		public System.Drawing.Color FillColor;
		public System.Drawing.Color BorderColor;
		public bool IsVisible;
		public int Depth;
		public int Thickness;
		public int Count;
		public int Index;
	}
	enum ScanFlags
	{
		FlagTop = 0x01,
		FlagBottom = 0x02,
		FlagLeft = 0x04,
		FlagRight = 0x08
	}
	enum RenderOption
	{
		ShowCaption = 0x100,
		ShowBorder = 0x200,
		ShowShadow = 0x400,
		ShowIcon = 0x800,
		ShowText = 0x1000,
		ShowImage = 0x2000,
		ShowFrame = 0x4000,
		ShowGrid = 0x8000,
		ShowLegend = 0x00010000,
		/// <summary>
		/// The nine Show values occupy bits 8 to 16, so AllEffects equals 0x1FF00.
		/// </summary>
		AllEffects = (ShowLegend | ShowGrid | ShowFrame | ShowImage | ShowText | ShowIcon | ShowShadow | ShowBorder | ShowCaption),
		/// <summary>
		/// The values from here up to 26 are ordinals rather than bits, and all of them lie within
		/// FullMask and below the lowest Show bit.
		/// </summary>
		Normal = 1,
		Bold = 2,
		Italic = 3,
		Underline = 4,
		Strike = 5,
		Center = 6,
		Left2 = 7,
		Right = 8,
		Top = 9,
		Bottom = 10,
		Middle = 11,
		Wrap = 12,
		Clip = 13,
		Shrink = 14,
		Rotate = 15,
		Scale = 16,
		Stretch = 17,
		Fill = 18,
		Tile = 19,
		Solid = 20,
		Dashed = 21,
		Dotted = 22,
		Double = 23,
		Thin = 24,
		Thick = 25,
		Rounded = 26,
		FullMask = 31,
		Alpha = 4353,
		Antialias = 41218,
		Arrow = 16643,
		Angled = 6660,
		Anchored = 18949,
		Axis = 5126,
		Align = 41991,
		Ascend = 17416,
		Attach = 2057,
		Auto = 2058,
		Available = 2059,
		Bevel = 32780,
		Blend = 32781,
		Blur = 32782,
		Bounds = 69903,
		BorderStyle = 82193,
		Brush = 70676,
		Buffer = 82966,
		Bitmap = 106768,
		Button = 72210,
		Bubble = 84499,
		Bump = 107541,
		Baseline = 4375,
		Burst = 16664,
		Bundle = 5145,
		Busy = 17434,
	}
	enum ColorSide
	{
		Start = 1,
		End = 2
	}
}
