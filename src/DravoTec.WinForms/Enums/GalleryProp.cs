using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// What a gallery (chart type) supports and needs, as returned by IGalleryType.GetProperties.
	/// 64-bit (the code compares masks with 0L). Stackable is the same bit as Stacked. Numeric sets
	/// in the galleries fix these bits: Pie 0x28021001 = OneSeries | NoCrossTab | Percentage |
	/// NoCluster | NoDetect, stacked 0x2008 = Stacked | AcumScale, unstacked 0x800000 = AcumSeries;
	/// the statistical histogram 0x04011808 = Stacked | Cylinder | NoCrossTab | Axis | Horz, the
	/// frequency polygon 0x0401144E and the ogive 0x04011446 = NeedPen | Connected | Marker |
	/// Centered | NoCrossTab | Axis | Horz (the polygon also Stacked).
	/// </summary>
	[Flags]
	public enum GalleryProp : long
	{
		None = 0,
		OneSeries = 1L << 0,
		NeedPen = 1L << 1,
		Connected = 1L << 2,
		Stacked = 1L << 3,
		Stackable = Stacked,
		AlwaysHorz = 1L << 4,
		AlwaysLeft = 1L << 5,
		Marker = 1L << 6,
		ClipStraight = 1L << 7,
		ConnectedZAxis = 1L << 8,
		CustomLegend = 1L << 9,
		Centered = 1L << 10,
		Cylinder = 1L << 11,
		NoCrossTab = 1L << 12,
		AcumScale = 1L << 13,
		ForcePointLabel = 1L << 14,
		ForcesZoom = 1L << 15,
		Axis = 1L << 16,
		Percentage = 1L << 17,
		InfoString = 1L << 18,
		MustCluster = 1L << 19,
		No3D = 1L << 20,
		No3DView = 1L << 21,
		NoClip = 1L << 22,
		AcumSeries = 1L << 23,
		NoMulti = 1L << 24,
		NoTransparency = 1L << 25,
		Horz = 1L << 26,
		NoCluster = 1L << 27,
		SecDim = 1L << 28,
		NoDetect = 1L << 29,
		SideBySide = 1L << 30,
		UseIniValues = 1L << 31,
		XY = 1L << 32,
		// Names the maps extension uses: no crosstab, no 3D, no multiple galleries, no
		// cluster, no gallery detection, no clipping (the map paints all series at once).
		SUPPORT_CONCURRENT = NoCrossTab,
		SUPPORT_RECURSION = NoCrossTab,
		SUPPORT_NOTCH_X = No3D,
		SUPPORT_NOTCH_Y = No3DView,
		SUPPORT_INTERACT = NoMulti,
		SUPPORT_SCROLLBARS = NoCluster,
		SUPPORT_TRANSLATE = NoDetect,
		SUPPORT_HITWEIGHT_LEAF = NoClip,
		SUPPORT_HITWEIGHT_NONLEAF = NoClip,
		// Names the statistical extension uses. One value per point laid out along the X axis (SPC
		// charts, centred on the ticks) and a width per point (box plot) are the core's axis layout;
		// the rest the core paints without.
		OnePointForEach = Axis | Centered,
		NoVolToHigh = 1L << 34,
		NoVolume = 1L << 35,
		BarBase = 1L << 36,
		BarWidth = 1L << 37,
		NoDataForEmpty = 1L << 38,
		WidthPerPoint = Axis,
		UseGallery = 1L << 40,
	}
}
