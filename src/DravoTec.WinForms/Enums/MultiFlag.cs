using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Which attributes a series or point overrides (Chart.Series multi-selection). One bit per
	/// attribute in the order of AttributesBase.amultiFlag; 64-bit, as the code assigns 0L.
	/// </summary>
	[Flags]
	public enum MultiFlag : long
	{
		None = 0,
		CylSides = 1L << 0,
		MarkerShape = 1L << 1,
		MarkerSize = 1L << 2,
		Picture = 1L << 3,
		Volume = 1L << 4,
		BorderWidth = 1L << 5,
		BorderStyle = 1L << 6,
		BorderColor = 1L << 7,
		PointLabelAlignment = 1L << 8,
		PointLabelAngle = 1L << 9,
		FillMode = 1L << 10,
		BorderEffect = 1L << 11,
		Color = 1L << 12,
		BkColor = 1L << 13,
		Link = 1L << 14,
		MarkerStep = 1L << 15,
		Stacked = 1L << 16,
		AxisY = 1L << 17,
		AxisX = 1L << 18,
		Gallery = 1L << 19,
		Pattern = 1L << 20,
		Visible = 1L << 21,
		Border = 1L << 22,
		PointLabels = 1L << 23,
		SeparateSlice = 1L << 24,
		PointLabelTextColor = 1L << 25,
		PointLabelBackColor = 1L << 26,
		PointLabelBorderColor = 1L << 27,
		PointLabelBorderWidth = 1L << 28,
		PointLabelFont = 1L << 29,
		Tag = 1L << 30,
		Text = 1L << 31,
		LineCap = 1L << 32,
		InternalBorder = 1L << 33,
		MarkerFont = 1L << 34,
		SeriesOrder = 1L << 35,
	}
}
