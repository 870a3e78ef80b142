using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// What has to be redone after a change. The SHADOW_ bits are applied by
	/// Chart.ApplyRepaintFlags (surface, bars, legend box, data grid, toolbars); the bits from
	/// 0x10000 up ask for recalculation (shape, attributes, palette, GDI objects, scale, data,
	/// axes, points). The other names are the synonyms the code uses for these bits; the numeric
	/// masks in the code (e.g. 0x101020 after a data change: data grid, legend box and surface)
	/// follow this layout.
	/// </summary>
	[Flags]
	public enum RepaintFlags
	{
		None						= 0,
		NonUser						= None,

		SHADOW_LAYOUT				= 0x00000001,
		Layout						= SHADOW_LAYOUT,
		RecalcLayout				= SHADOW_LAYOUT,
		FromChangeOfObjSizes		= SHADOW_LAYOUT,
		// The axis changes that ask for it (SetScrollView, ZoomOff) need the scale measured again.
		MustOnMeasure				= SHADOW_LAYOUT | Scale,
		RethinkSurfaceLayout		= SHADOW_LAYOUT,
		DesignTimeLayout			= SHADOW_LAYOUT,

		SHADOW_SIZE					= 0x00000002,
		SizeDependent				= SHADOW_SIZE,

		SHADOW_TEXT_GRAPHICS_SIZE	= 0x00000004,
		ResetFonts					= SHADOW_TEXT_GRAPHICS_SIZE,
		UpdateText					= SHADOW_TEXT_GRAPHICS_SIZE,
		Texts						= SHADOW_TEXT_GRAPHICS_SIZE,
		AxisLabelStrings			= SHADOW_TEXT_GRAPHICS_SIZE,

		SHADOW_INVALIDATE			= 0x00000008,
		Window						= SHADOW_INVALIDATE,
		RedrawFrame					= SHADOW_INVALIDATE,
		UpdateWindows				= SHADOW_INVALIDATE,
		Topmost						= SHADOW_INVALIDATE,

		SHADOW_BARS					= 0x00000010,
		BarsLine					= SHADOW_BARS,
		Barsheight					= SHADOW_BARS,

		SHADOW_CLIENT				= 0x00000020,
		Paint						= SHADOW_CLIENT,
		Repaint						= SHADOW_CLIENT,
		Plot						= SHADOW_CLIENT,
		PlotArea					= SHADOW_CLIENT,
		InnerPlotArea				= SHADOW_CLIENT,
		Area						= SHADOW_CLIENT,
		Contents					= SHADOW_CLIENT,
		DrawValues					= SHADOW_CLIENT,
		DrawVertValues				= SHADOW_CLIENT,
		DrawManual					= SHADOW_CLIENT,
		Render						= SHADOW_CLIENT,
		DataAreaContentOnly			= SHADOW_CLIENT,
		InteriorPlateBitmap			= SHADOW_CLIENT,
		PaintPrepared				= SHADOW_CLIENT,
		FlyOverRefresh				= SHADOW_CLIENT,
		RestoreHotSpot				= SHADOW_CLIENT,
		UpdateView					= SHADOW_CLIENT,
		UpdateMarks					= SHADOW_CLIENT,
		RWA_PMB						= SHADOW_CLIENT,
		RWA_BorderingRegion			= SHADOW_CLIENT,
		ScrollChange				= SHADOW_CLIENT,
		FromZoom					= SHADOW_CLIENT,
		SelfOnly					= SHADOW_CLIENT,
		Annotation					= SHADOW_CLIENT,
		NoRepaintWhenSizing			= SHADOW_CLIENT,
		a							= SHADOW_CLIENT,

		SHADOW_TOOLBAR_DRAW			= 0x00000040,
		SHADOW_MENUBAR_DRAW			= 0x00000080,

		RecalcValues				= 0x00000100,
		RecalculateMisc				= RecalcValues,

		AutoStackToggle				= 0x00000200,

		UpdateCommands				= 0x00000400,
		UpdateCommandsView			= 0x00000800,

		SHADOW_LEGENDBOX_DRAW		= 0x00001000,
		Legend						= SHADOW_LEGENDBOX_DRAW,
		Legends						= SHADOW_LEGENDBOX_DRAW,
		LegendItems					= SHADOW_LEGENDBOX_DRAW,
		LegendData					= SHADOW_LEGENDBOX_DRAW,
		LegendLayout				= SHADOW_LEGENDBOX_DRAW,
		UpdateLegend				= SHADOW_LEGENDBOX_DRAW,
		UpdateLegends				= SHADOW_LEGENDBOX_DRAW,
		FromLegendChange			= SHADOW_LEGENDBOX_DRAW,

		UpdateCommandsGlobal		= 0x00002000,
		UpdateCommandsAxis			= 0x00004000,
		AllLegendChanged			= 0x00008000,
		RebuildLegend				= AllLegendChanged,

		SHADOW_SHAPE				= 0x00010000,
		// A 3D setting (Enabled, Cluster, Rotated) is applied in the scale's recalculation
		// (ChartScaleInfo.SetView3DAttributes), which redraws the plot.
		View3DAttrib				= SHADOW_SHAPE | Scale,
		SwitchMode					= SHADOW_SHAPE,
		ChangedGalleryAttr			= SHADOW_SHAPE,
		RebuildAlgorthim			= SHADOW_SHAPE,
		CalcStyles					= SHADOW_SHAPE,
		Customs						= SHADOW_SHAPE,
		d							= SHADOW_SHAPE,

		SHADOW_ATTRIBUTES			= 0x00020000,
		PointAttributes				= SHADOW_ATTRIBUTES,
		ModifiedAttribute			= SHADOW_ATTRIBUTES,
		Changed						= SHADOW_ATTRIBUTES,
		g							= SHADOW_ATTRIBUTES,

		SHADOW_PALETTE				= 0x00040000,

		SHADOW_GDI_OBJECTS			= 0x00080000,
		Resources					= SHADOW_GDI_OBJECTS,

		SHADOW_DATA_EDITOR_DRAW		= 0x00100000,

		Scale						= 0x00200000,
		Scales						= Scale,
		ScaleInfo					= Scale,
		RecalculateScale			= Scale,
		FromRecalculateScale		= Scale,
		Recalc						= Scale,
		RecalcChart					= Scale,

		Data						= 0x00400000,
		PrepareData					= Data,
		UpdateData					= Data,
		AcquiresData				= Data,
		InitialData					= Data,
		RecalculateDataArea			= Data,

		Axes						= 0x00800000,
		Axis						= Axes,
		AxisAll						= Axes,
		AxisMinMax					= Axes,
		RethinkAxes					= Axes,

		RecalcPoints				= 0x01000000,

		DataSource					= 0x02000000,
		SeriesOrder					= 0x04000000,

		// The plot margin of one side must be measured again: one bit per DockArea side
		// (1 << DockArea), as Title.GetRepaintFlags and ChartUtils.Adjust read them; they share
		// the low layout bits.
		MarginLeft					= SHADOW_LAYOUT,
		LeftMargin					= MarginLeft,
		MarginTop					= SHADOW_SIZE,
		TopMargin					= MarginTop,
		MarginRight					= SHADOW_TEXT_GRAPHICS_SIZE,
		RightMargin					= MarginRight,
		MarginBottom				= SHADOW_INVALIDATE,
		BottomMargin				= MarginBottom,

		// Changes the designer and the saved layout must hear about (not painting).
		UpdateStateArea				= unchecked((int)0x80000000),
		Designer					= UpdateStateArea,
		UpdateDesigntimeClient		= UpdateStateArea,
		TemplateChanged				= UpdateStateArea,
		UpdatePersist				= UpdateStateArea,
		Collection					= UpdateStateArea,

		// Names the maps extension uses: repaints of the map gallery's area.
		NoUIUpdate					= None,
		MAP_GALLERY					= SHADOW_CLIENT,
		SoftRepaint					= SHADOW_CLIENT,
		DisplayDirty				= SHADOW_CLIENT,
		VisibleArea					= SHADOW_CLIENT,
		RepaintMaps					= SHADOW_CLIENT,
		GalleryChanged				= SHADOW_SHAPE | SHADOW_CLIENT,
		AllLegend					= SHADOW_LEGENDBOX_DRAW | AllLegendChanged,
		AllContent					= SHADOW_CLIENT | SHADOW_BARS | SHADOW_LEGENDBOX_DRAW | SHADOW_DATA_EDITOR_DRAW,
		AllGraph					= SHADOW_CLIENT | SHADOW_SHAPE | SHADOW_ATTRIBUTES | SHADOW_PALETTE | SHADOW_GDI_OBJECTS | Scale | Data | Axes | RecalcPoints,
		DefaultRepaint				= SHADOW_LAYOUT | SHADOW_CLIENT,
		FullRepaint					= SHADOW_LAYOUT | SHADOW_SIZE | SHADOW_TEXT_GRAPHICS_SIZE | SHADOW_INVALIDATE | AllContent | SHADOW_TOOLBAR_DRAW | SHADOW_MENUBAR_DRAW,
		All							= FullRepaint | AllGraph | RecalcValues | AllLegendChanged | UpdateCommands | UpdateCommandsView | UpdateCommandsGlobal | UpdateCommandsAxis | DataSource | SeriesOrder,
		RepaintAll					= All,
		Full						= All,
	}
}
