/*
 * Wraps a chart control as a presentable item: it builds the chart, saves and loads its state,
 * feeds it rows from a data provider, and handles interaction, map mode, drill-down, an error
 * overlay and preset sizes. Two binary snapshots act as reset points: m_chartDefaults is static
 * and shared by every instance, and m_configReset belongs to one instance. Init, Serialize and
 * template import re-import one of them before applying anything else. ReadData binds the provider
 * to the chart's data source settings and then runs conditional callbacks over every record. Those
 * callbacks build a per-point list of conditional-attribute indexes that CallCallbacks returns
 * when the chart asks. Most members dereference m_chart, so CreateControl or ReplaceControl must
 * run first.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Forms;

using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms.Maps;

using ValnoVo.Data;

namespace ValnoVo
{
	//-------------------------------------------------------------------------
	// ChartInfo
	//-------------------------------------------------------------------------
	internal class ChartInfo : BaseInfo, IChartInfo
	{
		/// <summary>
		/// Bit tested in the gallery property mask by SupportsMapGallery.
		/// </summary>
		private const long GalleryPropMap = 1L;
		/// <summary>
		/// Bit tested in the gallery property mask by IsNonStandardGallery.
		/// </summary>
		private const long GalleryPropNonStandard = 4096L;
		/// <summary>
		/// Subtracted from a data-file sub-command id in chart_UserCommand to get the file index,
		/// so sub-command 103 loads index 3.
		/// </summary>
		private const int DataFileCommandBase = 100;
		/// <summary>
		/// Subtracted from a size command id in chart_UserCommand to get the PredefinedSize value
		/// that is applied.
		/// </summary>
		private const int SizeCommandBase = 7;

		/// <summary>
		/// Null until CreateControl runs and again after Close. CreateControl also stores it in
		/// m_control.
		/// </summary>
		private Chart m_chart;
		/// <summary>
		/// Back command built by AddCommands when drill-down is supported. It is enabled after a
		/// successful drill-down, and DrillDownState.Restore looks it up again by id.
		/// </summary>
		private Command m_cmdBack;
		private Command m_cmdFloating;
		/// <summary>
		/// Stack of chart snapshots for Backward. It is created on the first drill-down whose
		/// source allows going back.
		/// </summary>
		private Stack<DrillDownState> m_dsStack;
		/// <summary>
		/// Written as the "PointAttr" entry. On load a fresh instance is read into, and
		/// MakeDefaultCallbacks hands it to the provider.
		/// </summary>
		private PointAttributes m_pointAttributes;
		/// <summary>
		/// Static snapshot of a freshly built chart, filled once by the first CreateControl. Every
		/// access to it is locked because all instances share it.
		/// </summary>
		private static MemoryStream m_chartDefaults;
		/// <summary>
		/// Per-instance reset snapshot. Init prefers it over m_chartDefaults, and it is persisted
		/// as bytes while configuring.
		/// </summary>
		private MemoryStream m_configReset;
		private SmartSettings m_smartSettings;
		/// <summary>
		/// When set, saving first forces the chart to recompute its size.
		/// </summary>
		private bool m_requireRecalc;
		/// <summary>
		/// Current provider. AddData and ReadData set it, and RunConditionalCallbacks enumerates
		/// it.
		/// </summary>
		private IDataProvider m_enumChartData;
		/// <summary>
		/// Holds -1 when no series is highlighted. It is used together with m_highlightedPoint.
		/// </summary>
		private int m_highlightedSeries;
		private int m_highlightedPoint;
		/// <summary>
		/// Last series count seen by NeedsPieRefresh, so a change there triggers one refresh.
		/// </summary>
		private int m_seriesCount;
		/// <summary>
		/// Series saved by WaitingForData while the chart is cleared. ReadData puts them back.
		/// </summary>
		private ArrayList m_backupSeries;
		private bool m_floatingEventsHooked;
		/// <summary>
		/// Cache of the chart's first child control, read by InnerControl and cleared by
		/// ReplaceControl.
		/// </summary>
		private Control m_presenter;
		/// <summary>
		/// X-axis label format captured right after a template import. ReadData restores it
		/// whenever new data arrives.
		/// </summary>
		private AxisFormat m_chartImportedXAxisLabelsFormat;
		/// <summary>
		/// Series and point counts persisted by SerializeCore. FakeLastKnownData applies them to an
		/// empty chart.
		/// </summary>
		private int m_Series;
		private int m_Points;
		private bool m_isMap;
		private MapModeState m_mapInfo;
		private bool m_fCondAttrHooked;
		/// <summary>
		/// One entry per data point, each an index into the chart's conditional attributes.
		/// CallCallbacks reads them.
		/// </summary>
		private List<int> m_indirect;
		/// <summary>
		/// Feed and callback list built on the first AddData call and reused by every later one.
		/// </summary>
		private ChartDataFeed m_attrCallbacks;
		private List<ConditionalCallback> m_tipCallbacks;
		private static string[] s_paletteNames;
		private static int[] s_paletteOrder;

		//---------------------------------------------------------------------

		public ChartInfo(GlobalInfo globalInfo, IDataSource dataSource) : base (globalInfo, dataSource)
		{
			// Same flag set that SerializeCore passes as the default for the "SmartSettings"
			// entry.
			m_smartSettings = SmartSettings.AxisY | SmartSettings.Decimals | SmartSettings.AxisLabels;
			m_requireRecalc = false;
			// -1 in both highlight fields means nothing is highlighted. UpdateHighlight and Detect
			// depend on this.
			m_highlightedPoint = -1;
			m_highlightedSeries = -1;
			m_seriesCount = 3;
		}

		/// <summary>
		/// Lazily caches the chart's first child control. The chart must have at least one child.
		/// </summary>
		private Control InnerControl
		{
			get
			{
				if (m_presenter == null)
				{
					m_presenter = m_chart.Controls[0];
				}
				return m_presenter;
			}
		}

		/// <summary>
		/// Handles both directions with one method: the save flag picks a writer or a reader, and
		/// every later step writes or reads the same named entry. On a load with Reload set, the
		/// back command is dropped because the loaded chart brings its own commands.
		/// </summary>
		public override void Serialize(bool save, Stream s, ChartItem mainInfo, SerializeFlags flags)
		{
			if (!save)
			{
				if ((flags & SerializeFlags.Reload) != 0)
				{
					m_cmdBack = null;
				}
			}

			// PreSerialize is called with touchFont false, so it returns null here. The result is
			// handed back to PostSerialize at the end.
			object obj = PreSerialize(save, false);
			IContainerX container = m_chart;
			IPersistBase per;

			if (save)
			{
				// Brings the chart's size up to date before its state is written.
				if (m_requireRecalc)
				{
					m_chart.UpdateSizeNow();
				}

				per = container.CreateBinaryWriter(s);
				// Stamps the writer with the chart's current FileContents so the stream records
				// which sections were stored.
				per.FileContents = (int)m_chart.FileContents;
			}
			else
			{
				per = container.CreateBinaryReader(s);
			}
			// The persistence stream is tagged "DravoTec.PS"; saves and loads must write and read
			// the same named entries in the same order, so any new entry must be added on both
			// paths at the same position.
			per.Start(m_chart, "DravoTec.PS", (PersFlags)1);

			// Wraps the raw persistence object so SerializeCore and the map state use the same
			// stream.
			SerializeWrapper ps = new SerializeWrapper(per, save);

			if (save)
			{
				ps.WriteSecureText(m_secureText);
			}

			SerializeCore(save, ps, true, mainInfo, TemplateFlags.None);

			// On load the chart is reset to the shared defaults before the "Chart" entry is read,
			// so any property missing from the stream keeps its default value.
			if (!save)
			{
				m_pointAttributes = new PointAttributes();
				ImportIntoChart(m_chartDefaults);
			}

			per.Serialize("PointAttr", m_pointAttributes, null, (ObjFlags)384);

			// The reset snapshot is stored only while configuring and when NoConfig is clear. A
			// null snapshot goes out as null, and only non-null bytes are turned back into a
			// stream on load.
			if (m_globalInfo.Configure && (flags & SerializeFlags.NoConfig) == 0)
			{
				byte[] bytes = (m_configReset == null) ? null : m_configReset.ToArray();
				bytes = (byte[])per.Serialize("ConfigReset", bytes, null, (ObjFlags)160);
				if (!save && bytes != null)
				{
					m_configReset = new MemoryStream(bytes);
				}
			}

			// On save, the count comes from m_indirect. On load it starts at 0 and is replaced by
			// the stored value. For example, saving [2,0,1] writes 3 and then the unnamed values
			// 2, 0 and 1.
			int count = (save && m_indirect != null) ? m_indirect.Count : 0;
			int i;

			per.Serialize("CountCondition", ref count, 0);
			if (count != 0)
			{
				if (!save)
				{
					// Hooking the callback here lets the chart resolve per-point conditional
					// attributes from the loaded list without running the data callbacks again.
					m_indirect = new List<int>(count);
					HookConditionalAttributes();
				}
				for (i = 0; i < count; i++)
				{
					int val = (save ? m_indirect[i] : 0);
					per.Serialize(null, ref val, 0);
					if (!save)
					{
						m_indirect.Add(val);
					}
				}
			}

			per.Serialize("Chart", m_chart, null, (ObjFlags)384);

			// The flag is written as true only when map mode is on and map state exists. On load
			// it creates the missing MapModeState or drops an existing one to match the stream.
			bool bMap = m_isMap && m_mapInfo != null;
			per.Serialize("IsMap", ref bMap, false);
			if (!save)
			{
				if (bMap)
				{
					if (m_mapInfo == null)
					{
						m_mapInfo = new MapModeState(this);
					}
					m_isMap = true;
				}
				else
				{
					if (m_mapInfo != null)
					{
						m_mapInfo = null;
					}
					m_isMap = false;
				}
			}
			// The map state entry is written or read only after the flag, and only when the flag
			// is true.
			if (bMap)
			{
				m_mapInfo.Serialize(save, ps, mainInfo, flags);
			}

			((IDisposable)per).Dispose();
			PostSerialize(save, obj, false);
		}

		//---------------------------------------------------------------------

		protected override object PreSerialize(bool save, bool touchFont)
		{
			// When saving with touchFont set and the chart font is the UI font at 8 points
			// regular, the font is cleared so it is stored as the default. A copy is returned so
			// PostSerialize can put it back.
			base.PreSerialize(save, touchFont);

			if (save)
			{
				if (touchFont)
				{
					Font f = m_chart.Font;
					if (f.Name == Settings.FontUI && f.SizeInPoints == 8 && f.Style == FontStyle.Regular)
					{
						m_chart.Font = null;

						return new Font(f, f.Style);
					}
				}
			}

			return null;
		}

		protected override void PostSerialize(bool save, object obj, bool touchFont)
		{
			// On save, puts back the font that PreSerialize removed. On load, if the chart has no
			// font to serialize and its font is the 8.25-point regular face tested here, it
			// switches to the UI font at 8 points.
			base.PostSerialize(save, null, touchFont);

			if (touchFont)
			{
				if (save)
				{
					Font f = (Font)obj;
					if (f != null)
					{
						m_chart.Font = f;
					}
				}
				else
				{
					bool serializeFont = m_chart.ShouldSerializeFont();
					if (!serializeFont)
					{
						var currentFont = m_chart.Font;
						serializeFont = currentFont.Name != "Microsoft Sans Serif" || currentFont.Size != 8.25f || currentFont.Style != FontStyle.Regular;
					}
					if (!serializeFont)
					{
						m_chart.Font = new Font(Settings.FontUI, 8);
					}
				}
			}
		}


		//---------------------------------------------------------------------

		protected override void SerializeCore(bool save, ValnoVo.Data.IPersistWrapper per, bool bFull, ChartItem mainInfo, TemplateFlags flags)
		{
			// Writes or reads the smart settings, then the series and point counts, before the
			// base class entries. The order must match on both paths.
			m_smartSettings = (SmartSettings)per.Serialize("SmartSettings", m_smartSettings, (SmartSettings.AxisY | SmartSettings.Decimals | SmartSettings.AxisLabels));

			if (save)
			{
				m_Series = m_chart.Data.Series;
				m_Points = m_chart.Data.Points;
			}

			per.Serialize("Series", ref m_Series, 0);
			per.Serialize("Points", ref m_Points, 0);

			base.SerializeCore(save, per, bFull, mainInfo, flags);
		}
		//---------------------------------------------------------------------

		public override void FakeLastKnownData()
		{
			// Zero in either count means it is unknown, so nothing is applied. This keeps a chart
			// from being set to zero series or points.
			if (m_Series != 0 && m_Points != 0)
			{
				m_chart.Data.Series = m_Series;
				m_chart.Data.Points = m_Points;
			}
		}

		//---------------------------------------------------------------------

		public override void PaintToGraphics(Graphics g, Rectangle bounds, bool preview, bool embedded)
		{
			// The chart is resized to the target bounds before painting, so the layout matches the
			// area drawn into. Preview mode uses the tile paint style.
			m_chart.Size = bounds.Size;
			PaintStyles paintStyle = preview ? PaintStyles.PowerShellTile : PaintStyles.PowerShell;
			m_chart.Paint(g, bounds, paintStyle);
		}
		//---------------------------------------------------------------------

		public override void ExportImage(bool png, string fileName, Size size)
		{
			// Both the export size and the chart size are set, so the layout and the output image
			// agree. Any request that is not PNG is written as a bitmap.
			m_chart.ExportImageSize = size;
			m_chart.Size = size;
			if (png)
			{
				m_chart.Export(FileFormat.Png, fileName);
			}
			else
			{
				m_chart.Export(FileFormat.Bitmap, fileName);
			}
		}

		//---------------------------------------------------------------------

		public override bool SupportsTransparency(Color color)
		{
			// Without glass, the answer is IsMultiUI. With glass the answer is true, and when
			// floating with a non-empty color, the page and back colors are set to it and two
			// style bits are cleared.
			if (!m_globalInfo.Glass)
			{
				return m_globalInfo.IsMultiUI;
			}
			if (m_globalInfo.Floating && !color.IsEmpty)
			{
				m_chart.PageColor = color;
				m_chart.BackColor = color;
				m_chart.ExtraStyle &= ~ChartStyles.NoAmbient;
				m_chart.ExtraStyle &= ~ChartStyles.WatermarkPrint;
			}
			return true;
		}

		//---------------------------------------------------------------------

		public override void ResetTransparency()
		{
			// Do nothing
		}

		//---------------------------------------------------------------------

		public override ChartCustomizer CreateCustomizer(bool sidebar)
		{
			return new DefaultCustomizer(this, m_chart, sidebar);
		}

		//---------------------------------------------------------------------

		public override void MakeInteractive(bool make, bool dashboard)
		{
			// Removing fresh delegate instances works because C# delegate equality compares target
			// and method.
			HitTestEventHandler mouseMove = new HitTestEventHandler(chart_MouseMove);
			HitTestEventHandler mouseDown = new HitTestEventHandler(chart_MouseDown);

			if (make)
			{
				// The toolbar is shown only in dashboard mode at Medium or a larger preset, using
				// the enum ordering.
				if (dashboard && m_globalInfo.PredefinedSize >= PredefinedSize.Medium)
				{
					((DockableBar)m_chart.ToolBar).Visible = true;
				}

				m_chart.MouseMove += mouseMove;
				m_chart.MouseDown += mouseDown;
			}
			else
			{
				m_chart.MouseMove -= mouseMove;
				m_chart.MouseDown -= mouseDown;
			}
		}

		//---------------------------------------------------------------------

		private void chart_MouseDown(object sender, HitTestEventArgs e)
		{
			// Only a single left click is forwarded. Clicks on the chart's own toolbar images are
			// left to the toolbar.
			if (e.Button != MouseButtons.Left || e.Clicks != 1)
				return;

			if (e.HitType == HitType.ImageItem && e.Object == m_chart.ToolBar)
				return;
			
			// Passes the press to the parent window with the absolute location, so the host sees
			// it as its own mouse input. Message code 513 is used here.
			SendParentMouseMsg(m_control, 513, e.AbsoluteLocation);
		}

		//---------------------------------------------------------------------

		private void chart_MouseMove(object sender, HitTestEventArgs e)
		{
			// Forwards every move to the parent window with message code 512.
			SendParentMouseMsg(m_control, 512, e.AbsoluteLocation);
		}

		//---------------------------------------------------------------------

		public override bool IsSidebarCompatible()
		{
			// False without a chart, for a non-standard gallery, or for radar.
			if (m_chart == null)
			{
				return false;
			}
			Gallery gallery = m_chart.Gallery;
			return (!IsNonStandardGallery(m_chart) && gallery != Gallery.Radar);
		}

		//---------------------------------------------------------------------

		public override MaskInfo PrepareForPaintMask(Rectangle r, out Control control)
		{
			// Builds a throwaway copy of the chart through a binary export and import, then
			// recolors it for the mask. Points become white with black borders, and every
			// conditional attribute becomes black. Recalculate makes those conditional colors take
			// effect before painting. The margin is 30 in both branches, and control is null when
			// no mask chart is built.
			if (TransparentInSidebar)
			{
				Chart chart = CreateTempChart();
				MemoryStream ms = new MemoryStream();
				m_chart.Export(FileFormat.Binary, ms);
				ms.Position = 0;
				chart.Import(FileFormat.Binary, ms);
				chart.Size = r.Size;

				chart.AllSeries.Border.BetweenSegments = true;
				for (int i = 0; i < chart.Data.Points; i++)
				{
					chart.Points[i].Color = Color.White;
					chart.Points[i].Border.Effect = BorderEffect.None;
					chart.Points[i].Border.Color = Color.Black;
				}

				foreach (ConditionalAttributes ca in chart.ConditionalAttributes)
				{
					ca.Color = Color.Black;
				}
				chart.ConditionalAttributes.Recalculate();
				control = chart;
			}
			else
			{
				control = null;
			}
			MaskInfo data = new MaskInfo();
			data.iMargins = 30;
			return data;
		}

		//---------------------------------------------------------------------

		public override void PaintForMask(Graphics g, Rectangle r, Control control, Color bkColor, bool preview)
		{
			// The control must be the chart returned by PrepareForPaintMask.
			if (TransparentInSidebar)
			{
				Chart chart = (Chart)control;
				chart.Paint(g, r, PaintStyles.PowerShellTile);
			}
		}

		//---------------------------------------------------------------------

		public override Point ErrorLocation(bool logo, int size)
		{
			// Returns a fixed offset that depends only on whether a logo is shown.
			if (logo)
			{
				return new Point(-3, 62);
			}
			else
			{
				return new Point(-2, 65);
			}
		}


		//---------------------------------------------------------------------

		public override bool NeedsPieRefresh()
		{
			// Applies only to pie and doughnut galleries. A change in series count updates the
			// cache and reports true once. After that, an exploding mode or any separated slice
			// also reports true.
			if (m_chart.Gallery != Gallery.Pie && m_chart.Gallery != Gallery.Doughnut)
				return false;
			int lLayerCount = m_chart.Series.Count;
			if (m_seriesCount != lLayerCount)
			{
				m_seriesCount = lLayerCount;
				return true;
			}
			if (((Pie)m_chart.GalleryAttributes).ExplodingMode != ExplodingMode.None)
				return true;
			for (int i = 0; i < m_chart.Data.Points; i++)
			{
				if (m_chart.Points[i].SeparateSlice != 0)
					return true;
			}
			return false;
		}
		//---------------------------------------------------------------------

		public override bool IsChartDirty()
		{
			return m_chart.Dirty;
		}

		//---------------------------------------------------------------------

		public override void SetChartDirty(bool val)
		{
			m_chart.Dirty = val;
		}

		//---------------------------------------------------------------------

		internal static bool IsNonStandardGallery(Chart chart)
		{
			// A gallery without IGalleryType counts as non-standard. For example, a property mask
			// of 4097 has bit 4096 set, so it is non-standard, and bit 1, so it is map-capable.
			IGalleryType t = chart.GalleryAttributes as IGalleryType;
			return (t == null || ((long)t.GetProperties((int)chart.Gallery) & GalleryPropNonStandard) != 0);
		}

		//---------------------------------------------------------------------

		internal static bool SupportsMapGallery(Chart chart)
		{
			// Unlike IsNonStandardGallery, a gallery without IGalleryType is treated as not
			// supporting maps.
			IGalleryType t = chart.GalleryAttributes as IGalleryType;
			return (t != null && ((long)t.GetProperties((int)chart.Gallery) & GalleryPropMap) != 0);
		}

		//---------------------------------------------------------------------

		public override ChartItem BuildMulti(string name)
		{
			// The new view inherits the current map mode, so its GetViewName matches this item.
			MultiChartInfo ci = new MultiChartInfo(this, name, null);
			ci.SetMapView(IsMapMode());
			return ci;
		}

		//---------------------------------------------------------------------

		public override object GetService(Type serviceType)
		{
			// IAmbientDisplay is the only service served. The result is null if the control does
			// not implement it.
			if (serviceType == typeof(IAmbientDisplay))
			{
				return m_control as IAmbientDisplay;
			}
			return null;
		}

		//-------------------------------------------------------------------------

		public override void UpdateHighlight(bool clear)
		{
			// Clearing also resets both stored indexes. Otherwise the stored point is highlighted
			// again through a resolver, but only when both indexes are set.
			if (clear)
			{
				m_chart.Highlight.ClearHighlight(null);
				m_highlightedPoint = -1;
				m_highlightedSeries = -1;
			}
			else
			{
				if (m_highlightedPoint != -1 && m_highlightedSeries != -1)
				{
					IHighlightManager hlmgr = m_chart.Highlight;
					HighlightEventArgs hlevt = new HighlightEventArgs();
					hlevt.Resolver = new SeriesPointResolver(m_chart, m_highlightedSeries, m_highlightedPoint);
					hlmgr.HighlightItem(null, hlevt);
				}
			}
		}

		//-------------------------------------------------------------------------

		public override DetectResult Detect(Point p, bool doIt)
		{
			if (m_chart == null)
			{
				return null;
			}
			DetectResult elm;
			// Hit-tests the chart. Anything other than a point or a map area returns null, except
			// when doIt is set and something was highlighted: then the highlight is cleared and
			// NotHit is returned.
			HitTestEventArgs hi = m_chart.HitTest(p.X, p.Y, true);
			if (hi.HitType != HitType.Point && hi.HitType != HitType.AreaMap)
			{
				if (doIt && (m_highlightedPoint != -1 || m_highlightedSeries != -1))
				{
					m_chart.Highlight.ClearHighlight(null);
					m_highlightedPoint = -1;
					m_highlightedSeries = -1;

					elm = new DetectResult();
					elm.NotHit = true;
					return elm;
				}
				return null;
			}
			elm = new DetectResult();
			// A repeat hit on the point already highlighted returns an empty Work string, so the
			// caller can tell nothing changed.
			if (doIt && m_highlightedPoint == hi.Point && m_highlightedSeries == hi.Series)
			{
				elm.Work = String.Empty;
				return elm;
			}
			// The indexes are stored even when doIt is false, so a later UpdateHighlight uses this
			// point.
			m_highlightedPoint = hi.Point;
			m_highlightedSeries = hi.Series;
			// The last argument is true only for a plain point hit, not for a map area. Newlines
			// in the expanded tooltip are then turned into <br/>.
			string tooltip = m_chart.ExpandMacros(m_chart.ToolTipFormat,
													hi.Series, hi.Point, (hi.HitType == HitType.Point));
			elm.Work = tooltip.Replace("\n", "<br/>");
			elm.HtmlMode = false;
			if (doIt)
			{
				UpdateHighlight(false);
			}

			return elm;
		}

		//---------------------------------------------------------------------

		protected override void ExportTemplateCore(Stream stream, TemplateFlags flags)
		{
			// Adds the data-related sections to both content settings just for this export, plus
			// DataLabels for map galleries. The original values are restored afterward.
			FileContents contents = m_chart.TemplateContents;
			FileContents fc = m_chart.FileContents;
			FileContents hide = FileContents.Data | FileContents.Series | FileContents.Points | FileContents.DataSource;

			if (SupportsMapGallery(m_chart))
			{
				hide |= FileContents.DataLabels;
			}
			m_chart.TemplateContents = contents | hide;
			m_chart.FileContents = contents | hide | FileContents.Appearance;
			m_chart.Export(FileFormat.BinaryTemplate, stream);
			m_chart.TemplateContents = contents;
			m_chart.FileContents = fc;
		}
		//---------------------------------------------------------------------

		private void ImportIntoChart(System.IO.MemoryStream ms)
		{
			// Locked because m_chartDefaults is shared by all instances. Rewinding first lets the
			// same snapshot be imported any number of times.
			lock (ms)
			{
				ms.Position = 0;
				m_chart.Import(FileFormat.Binary, ms);
			}
		}

		//---------------------------------------------------------------------

		internal void RestoreInitialState()
		{
			ImportIntoChart(m_chartDefaults);
		}

		//---------------------------------------------------------------------

		protected override void ImportTemplateCore(Stream s, TemplateFlags flags)
		{
			// ResetAppearance imports the shared defaults first, so the template is applied to a
			// clean chart.
			if ((flags & TemplateFlags.ResetAppearance) != 0)
			{
				ImportIntoChart(m_chartDefaults);
			}

			m_chart.Import(FileFormat.BinaryTemplate, s);
			// Captured so ReadData can restore the template's x-axis label format when new data
			// arrives.
			m_chartImportedXAxisLabelsFormat = m_chart.AxisX.LabelsFormat.Format;
		}

		//---------------------------------------------------------------------

		public override bool Is_Chart
		{
			get
			{
				return true;
			}
		}

		//---------------------------------------------------------------------

		internal void SaveTemplateSnapshot()
		{
			// Replaces any earlier snapshot with the chart's current full state.
			m_configReset = new MemoryStream();
			m_chart.Export(FileFormat.Binary, m_configReset);
		}
		//---------------------------------------------------------------------

		public override void Init(bool fResetBefore, string providedType)
		{
			// A reset uses the instance snapshot when one exists, otherwise the shared defaults.
			if (fResetBefore)
			{
				if (m_configReset != null)
				{
					ImportIntoChart(m_configReset);
				}
				else
				{
					ImportIntoChart(m_chartDefaults);
				}
			}

			m_chart.Border = new SimpleBorder(SimpleBorderType.Color, Color.Empty);
			m_chart.Font = new Font(Settings.FontUI, 8); 
			m_chart.Gallery = Gallery.Bar;

			// The first snapshot is taken after the border, font and Bar gallery are set, so later
			// resets bring those settings back.
			if (m_configReset == null)
			{
				SaveTemplateSnapshot();
			}

			// Compared against the same "Map" string that ProvidedType returns.
			if (providedType == "Map")
			{
				ConfigureMap(m_chart, true);
			}
		}

		//---------------------------------------------------------------------

		private Chart CreateTempChart()
		{
			// Every chart built here, including the main one, gets the axis limits and, when the
			// AxisLabels bit is set, the label rewriting handler.
			Chart tempChart = new Chart();
			tempChart.AxisX.MaxSizePercentage = 20;
			tempChart.AxisX.LabelTrimming = StringTrimming.EllipsisWord;
			if ((m_smartSettings & SmartSettings.AxisLabels) != 0)
			{
				tempChart.GetAxisLabel += new AxisLabelEventHandler(tempChart_GetAxisLabel);
				tempChart.AxisY.Notify = true; // GetAxisLabel works only when Notify is true
				tempChart.AxisY2.Notify = true; // GetAxisLabel works only when Notify is true
			}
			return tempChart;
		}

		//---------------------------------------------------------------------

		private static string FormatDouble(ValueFormat vf, double ret)
		{
			string fmt;
			// Maps the axis format to a two-decimal .NET format string and applies the axis
			// culture. For example, Percentage with 0.125 uses "P2".
			switch (vf.Format)
			{
			case AxisFormat.None:
				fmt = "f2";
				break;
			case AxisFormat.Number:
				fmt = "N2";
				break;
			case AxisFormat.Currency:
				fmt = "C2";
				break;
			case AxisFormat.Percentage:
				fmt = "P2";
				break;
			default:
				fmt = "f2";
				break;
			}
			return ret.ToString(fmt, vf.Culture);
		}

		//---------------------------------------------------------------------

		internal static string FormatAxisLabel(Axis axis, double stepAbs, double ret, string def)
		{
			// Scales by the step size, not by the value. A step of 1e6 or more divides by 1e6 and
			// adds "M". A step of 1000 or more divides by 1000 and adds "K". Below that, def or
			// the plain formatted value is returned.
			ValueFormat vf = axis.LabelsFormat;
			string text;
			if (stepAbs >= 1e6)
			{
				ret /= 1e6;
				// With no decimals set, a non-integer result is shown with two decimals instead of
				// being rounded away. For example, 2,500,000 with a 1e6 step gives 2.5, which
				// becomes "2.50M" under the default format.
				if (vf.Decimals == 0 && ret != (int)ret)
				{
					text = FormatDouble(vf, ret);
				}
				else
				{
					text = vf.FormatNumber(ret);
				}
				return text + "M";
			}
			if (stepAbs >= 1000)
			{
				ret /= 1000;
				if (vf.Decimals == 0 && ret != (int)ret)
				{
					text = FormatDouble(vf, ret);
				}
				else
				{
					text = vf.FormatNumber(ret);
				}
				return text + "K";
			}
			if (def != null)
			{
				return def;
			}
			return vf.FormatNumber(ret);
		}

		//---------------------------------------------------------------------

		private void tempChart_GetAxisLabel(object sender, AxisLabelEventArgs e)
		{
			Axis axis = e.Axis;

			double step;
			// With a design site present, its initial-state flag is turned off while Step is read
			// and turned back on afterward.
			DesignSite designSite = m_globalInfo.m_designSite;
			if (designSite != null)
			{
				designSite.ChangeInitialState(false);

				step = Math.Abs(axis.Step);

				designSite.ChangeInitialState(true);
			}
			else
			{
				step = Math.Abs(axis.Step);
			}

			// Labels for steps under 1000 are left as the chart made them.
			if (step < 1e3)
			{
				return;
			}

			double ret = axis.LabelsFormat.Parse(e.Text);

			e.Text = FormatAxisLabel(axis, step, ret, e.Text);
		}

		//---------------------------------------------------------------------

		public override void CreateControl()
		{
			// Does nothing when a chart already exists.
			if (m_chart != null)
				return;

			m_chart = CreateTempChart();
			m_chart.Font = new Font(Settings.FontUI, 8);
			m_chart.ExtraStyle |= ChartStyles.ForceParentProps;
			// Pie is selected only so its attributes can take shadows. The gallery then switches
			// to Lines, which is what the defaults snapshot records.
			m_chart.Gallery = Gallery.Pie;
			((Pie)m_chart.GalleryAttributes).Shadows = true;
			m_chart.Gallery = Gallery.Lines;

			m_control = m_chart;

			// Only the first instance with an empty shared stream writes the defaults.
			if (m_chartDefaults.Length == 0)
			{
				lock (m_chartDefaults)
				{
					m_chart.Export(FileFormat.Binary, m_chartDefaults);
				}
			}
		}

		//---------------------------------------------------------------------

		public override Control ReplaceControl(Control replacement)
		{
			// The replacement must be a Chart. The inner-control cache is cleared so it is read
			// from the new chart.
			m_chart = (Chart)replacement;
			m_presenter = null;
			return base.ReplaceControl(replacement);
		}

		//---------------------------------------------------------------------

		public override BaseInfo Clone()
		{
			// Builds a fresh instance without a data source. It shares the ambient host and map
			// mode, but the chart's state is not copied.
			ChartInfo presenterInfo = new ChartInfo(m_globalInfo, null);

			presenterInfo.AmbientHost = this.AmbientHost;
			presenterInfo.CreateControl();
			presenterInfo.SetMapMode(this.IsMapMode());

			return presenterInfo;
		}

		//---------------------------------------------------------------------

		public override void Close(bool all)
		{
			base.Close(all);

			// After this the chart is null, so members that dereference it need CreateControl
			// again.
			m_cmdBack = null;
			m_chart = null;
		}

		//---------------------------------------------------------------------

		public override void LoadMulti(ChartItem mainInfo, int index, LoadFlags d)
		{
			// Ensures a chart exists before the base class loads into it.
			if (m_control == null)
			{
				CreateControl();
			}
			base.LoadMulti(mainInfo, index, d);
		}

		//---------------------------------------------------------------------

		public override string ProvidedType
		{
			get
			{
				return (m_isMap) ? "Map" : "Chart";
			}
		}

		//---------------------------------------------------------------------

		public override void OnModified(Control sender)
		{
			// In map mode while watching for a location structure, a modification runs the same
			// color-band check as a user change.
			if (IsMapMode() && m_mapInfo.WatchingForLocationStructure())
			{
				chart_ChangedByUser(sender, new ChangedByUserEventArgs());
			}
		}

		//---------------------------------------------------------------------

		protected Map GetMapExtension()
		{
			// Returns null when the chart has no Map extension.
			return (Map)m_chart.Extensions.Find(typeof(Map));
		}

		internal static Map ConfigureMap(Chart chart, bool loadMap)
		{
			// Reuses the chart's existing Map extension or creates one attached to it. The base
			// path is always set, and loadMap also picks a default map source.
			object obj = chart.Extensions.Find(typeof(Map));

			Map map;
			if (obj == null)
			{
				map = new Map();
				map.Chart = chart;
			}
			else
			{
				map = (Map)obj;
			}
			map.MapSourceBasePath = Settings.MapsPath;
			if (loadMap)
			{
				map.MapSource = @"US\Continental-USA-StatesAbrev.svg";
			}

			return map;
		}

		//---------------------------------------------------------------------

		private void HookConditionalAttributes()
		{
			// The flag ensures the handler is added once per instance, however many times loading
			// or callbacks ask for it.
			if (!m_fCondAttrHooked)
			{
				m_fCondAttrHooked = true;
				m_chart.ConditionalAttributesCallback += new ConditionalAttributesEventHandler(CallCallbacks);
			}
		}

		//---------------------------------------------------------------------

		internal void RunConditionalCallbacks(ChartDataFeed attrCallback, List<ConditionalCallback> callbacks)
		{
			// An empty list returns at once and leaves m_indirect as it was.
			if (callbacks.Count == 0)
			{
				return;
			}

			// Rewinds the provider to before its first record. Each record then gets KeyPointIndex
			// 0, 1, 2 and so on, and every callback runs on it in list order.
			m_enumChartData.Position = -1;
			attrCallback.KeyPointIndex = 0;

			while (m_enumChartData.MoveNext())
			{
				attrCallback.Provider = m_enumChartData.Current;
				foreach (ConditionalCallback dc in callbacks)
				{
					dc(this, attrCallback);
				}
				attrCallback.KeyPointIndex = attrCallback.KeyPointIndex + 1;
			}
			// The feed's result replaces the per-point index list. When it is non-null, the chart
			// is hooked and recalculated so the indexes take effect.
			m_indirect = attrCallback.Ret;

			if (m_indirect != null)
			{
				// Hook up the indirect attribute events' callback
				HookConditionalAttributes();
				m_chart.ConditionalAttributes.Recalculate();
			}
		}

		//---------------------------------------------------------------------

		private void CallCallbacks(object sender, ConditionalAttributesEventArgs e)
		{
			// The chart calls this for each series and point. For example, with m_indirect [2,0],
			// point 1 maps to attribute 0. It applies only if that attribute's Series is -1 or
			// equals e.Series. Indexes past the attribute count are ignored.
			if (m_indirect != null && e.Point < m_indirect.Count)
			{
				int val = m_indirect[e.Point];
				if (val >= m_chart.ConditionalAttributes.Count)
				{
					return;
				}

				int series = m_chart.ConditionalAttributes[val].Series;

				if (series == -1 || series == e.Series)
				{
					e.Attributes = val;
				}
			}
		}



		//---------------------------------------------------------------------

		protected override void ApplyDataSettings(string[] dataFields,
			string labelField, string[] tipFields, string fromValueField, string[] xValueFields, string[] keyLabels)
		{
			// Rebuilds the field map from scratch, and does nothing before a chart exists.
			if (m_chart == null)
				return;

			FieldMapCollection fmap = m_chart.DataSourceSettings.Fields;
			fmap.Clear();

			// Key labels are interleaved with values only when the two arrays have the same
			// length. For example, keys [K1,K2] and values [A,B] give K1, A, K2, B. Otherwise the
			// key labels are ignored.
			if (keyLabels != null && dataFields != null && keyLabels.Length == dataFields.Length)
			{
				for (int i = 0; i < dataFields.Length; i++)
				{
					fmap.Add(new FieldMap(keyLabels[i], FieldUsage.KeyLabel));
					fmap.Add(new FieldMap(dataFields[i], FieldUsage.Value));
				}
			}
			else if (dataFields != null)
			{
				foreach (string f in dataFields)
				{
					fmap.Add(new FieldMap(f, FieldUsage.Value));
				}
			}

			if (xValueFields != null)
			{
				foreach (string f in xValueFields)
				{
					fmap.Add(new FieldMap(f, FieldUsage.XValue));
				}
			}

			if (labelField != null)
			{
				fmap.Add(new FieldMap(labelField, FieldUsage.Label));
			}

			if (fromValueField != null)
			{
				fmap.Add(new FieldMap(fromValueField, FieldUsage.FromValue));
			}
		}

		//---------------------------------------------------------------------

		private List<ConditionalCallback> MakeDefaultCallbacks(ChartDataFeed ac, string[] tipFields, ConditionalCallback _dc)
		{
			// Callback order: the supplied data-to-chart callback, then the tooltip handler, then
			// the provider's own point attributes if it implements IConditionalSource.
			List<ConditionalCallback> list = new List<ConditionalCallback>();
			if (_dc != null)
			{
				list.Add(_dc);
			}
			if (tipFields != null && tipFields.Length > 0)
			{
				TipFieldHandler ia = new TipFieldHandler(ac, tipFields);
				list.Add(new ConditionalCallback(ia.DoIndirect));
			}
			IConditionalSource pa = m_enumChartData as IConditionalSource;
			if (pa != null)
			{
				pa.RestorePointAttr(m_pointAttributes, list);
			}
			return list;
		}

		//---------------------------------------------------------------------
		// Data callbacks

		public override void AddData(object data)
		{
			// A non-provider argument leaves the current provider in place.
			IDataProvider dp = (data as IDataProvider);
			if (dp != null)
			{
				m_enumChartData = dp;
			}

			// The point count is taken before appending, so it becomes the feed's PointOffset.
			// With 10 existing points, the new record's attributes start at point 10.
			int points = m_chart.Data.Points;
			m_chart.RealTime.BeginAddData(1, RealTimeAction.Append);

			// The feed and callback list are built from the first provider seen and reused by
			// every later call.
			if (m_attrCallbacks == null)
			{
				m_attrCallbacks = new ChartDataFeed(m_chart, dp);
				ConditionalHandler cp = new ConditionalHandler(m_attrCallbacks, this);
				ConditionalCallback _dc = new ConditionalCallback(cp.DataToChart);
				m_tipCallbacks = MakeDefaultCallbacks(m_attrCallbacks, m_tipFields, _dc);
			}

			m_attrCallbacks.LastKnownData = LastReadData;
			m_attrCallbacks.PointOffset = points;
			RunConditionalCallbacks(m_attrCallbacks, m_tipCallbacks);
			m_chart.RealTime.EndAddData(true, true);
		}
		//---------------------------------------------------------------------

		public override void WaitingForData()
		{
			// Shows the waiting message and keeps the current series so that clearing the data
			// does not lose their settings. ReadData adds them back.
			base.WaitingForData();
			m_chart.SetMessageText("NoData", "Waiting for data...");
			m_backupSeries = new System.Collections.ArrayList();
			m_backupSeries.AddRange(m_chart.Series);
			m_chart.Data.Clear();
		}

		//---------------------------------------------------------------------

		private void CalculateDataSource(DataSourceSettings dss, FieldMapCollection fmap)
		{
			// Wraps the current provider in a crosstab provider. With a field map, the map is
			// rebuilt from the row, column and value field lists. With null, the existing mapping
			// is kept.
			CrosstabDataProvider cp = new CrosstabDataProvider();
			if ((dss.Style & DataSourceStyles.RowHeadingVisible) != 0)
			{
				cp.RowHeadingSettings = RowHeadingSettings.Join;
			}
			if (fmap != null)
			{
				fmap.Clear();

				foreach (string str in m_rowHeadingFields)
				{
					fmap.Add(new FieldMap(str, FieldUsage.RowHeading));
				}
				foreach (string str in m_colHeadingFields)
				{
					fmap.Add(new FieldMap(str, FieldUsage.ColumnHeading));
				}
				foreach (string str in m_valueFields)
				{
					fmap.Add(new FieldMap(str, FieldUsage.Value));
				}
			}

			cp.DataSource = m_enumChartData;
			dss.DataSource = cp;
		}
		//---------------------------------------------------------------------

		public override void ReadData(object data, CredentialCache lr, ReadFlags flags)
		{
			// A null argument leaves the chart unchanged.
			if (data == null)
			{
				return;
			}
			if ((flags & ReadFlags.NewData) != 0)
			{
				m_chart.AxisX.LabelsFormat.Format = m_chartImportedXAxisLabelsFormat;
			}

			ChartDataSource dhs = (this.m_dataSource as ChartDataSource);

			// Leaving the waiting state restores the backed-up series and removes the message
			// before any new data is bound.
			if (IsWaitingForData)
			{
				if (m_backupSeries != null)
				{
					m_chart.Series.AddRange((SeriesAttributes[])m_backupSeries.ToArray(typeof(SeriesAttributes)));
					m_backupSeries = null;
				}

				m_waitingForData = false;
				m_chart.SetMessageText("NoData", null);
			}

			if ((flags & ReadFlags.Recalculate) != 0)
			{
				CalculateUsedFields();
			}

			IDataProvider idp = data as IDataProvider;

			int count = idp.Count;
			bool isNewSrcData = ((flags & ReadFlags.NewData) != 0);

			// An empty result clears the chart only when the data source reports having data, then
			// returns before any binding.
			if (count == 0)
			{
				if (m_dataSource.HasData)
				{
					m_chart.Data.Clear();
				}
				return;
			}

			if ((flags & (ReadFlags.Clear | ReadFlags.NewData)) != 0)
			{
				m_chart.Data.Clear();
				// Map galleries keep their points when the data is cleared.
				if (!SupportsMapGallery(m_chart))
				{
					m_chart.Points.Clear();
				}
			}
			string[] tipFields = m_tipFields;
			if ((m_dataSource.DrillDownFlags & DrillDownFlags.Forward) != 0)
			{
				// Tooltip fields for upper levels make no sense
				tipFields = null;
			}

			// A new result or a different provider stamps the read time. Otherwise the data
			// source's time index update is switched off.
			if (isNewSrcData || m_enumChartData != idp)
			{
				m_lastReadData = DateTime.Now;
				m_enumChartData = idp;
			}
			else if (!isNewSrcData && dhs != null)
			{
				dhs.EnableTimeIndexUpdate(false);
			}

			DataSourceSettings dss = m_chart.DataSourceSettings;

			// Real-time append mode is chosen when refreshing on an interval and either the result
			// has one record or the "realtime_mode" keyword is present. Scroll mode and a buffer
			// of 20 are applied only when the matching keyword is absent.
			if (isNewSrcData && RefreshEnabled && RefreshInterval != TimeSpan.Zero)
			{
				if (count == 1)
				{
					m_addData = true;
				}
				else if (lr != null && lr.Keyword(string.Format("realtime{0}mode", '_')))
				{
					m_addData = true;
				}

				if (m_addData)
				{
					if (lr == null || !lr.Keyword(string.Format("realtime{0}mode", '_')))
					{
						m_chart.RealTime.Mode = RealTimeMode.Scroll;
					}
					if (lr == null || !lr.Keyword(string.Format("realtime{0}buffersize", '_')))
					{
						m_chart.RealTime.BufferSize = 20;
					}
				}
			}

			FieldMapCollection fmap = dss.Fields;
			// Row and column heading lists both being non-empty forces a crosstab with a rebuilt
			// field map. Otherwise a crosstab is used only if the current map already has both
			// heading kinds, keeping that map.
			if (m_rowHeadingFields != null && m_rowHeadingFields.Length != 0 &&
				m_colHeadingFields != null && m_colHeadingFields.Length != 0)
			{
				// Crosstab with multiple row and column headings
				CalculateDataSource(dss, fmap);
			}
			else
			{
				bool hasRowHeadings = false;
				bool hasColumnHeadings = false;
				foreach (FieldMap map in fmap)
				{
					if (map.Usage == FieldUsage.RowHeading)
					{
						hasRowHeadings = true;
					}
					else if (map.Usage == FieldUsage.ColumnHeading)
					{
						hasColumnHeadings = true;
					}
				}
				if (hasRowHeadings && hasColumnHeadings)
				{
					CalculateDataSource(dss, null);
				}
				else
				{
					dss.DataSource = m_enumChartData;
				}
			}

			if (isNewSrcData && m_addData)
			{
				// With no value fields configured, they are taken from the provider schema so
				// later appends know which fields carry values.
				if (m_valueFields == null)
				{
					fmap.FillFromSchema();
					System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
					foreach (FieldMap f in fmap)
					{
						if (f.Usage == FieldUsage.Value)
						{
							sc.Add(f.Name);
						}
					}
					m_valueFields = new string[sc.Count];
					sc.CopyTo(m_valueFields, 0);
				}

				// In append mode, an empty first label with no label field gets the current time,
				// formatted for the refresh interval.
				if (string.IsNullOrEmpty(m_chart.Data.Labels[0]) && m_labelField == null)
				{
					m_chart.Data.Labels[0] = FormatTimeUsingRefresh(DateTime.Now);
				}
			}

			if ((flags & ReadFlags.Normalize) != 0)
			{
				ChartSmartAxes.ApplySmartSettings(m_chart, m_smartSettings, ((flags & ReadFlags.Recalculate) != 0));
			}

			// A fresh feed without the data-to-chart callback is used here, because the values are
			// already bound through the data source settings.
			ChartDataFeed ac = new ChartDataFeed(m_chart, m_enumChartData);

			List<ConditionalCallback> dcs = MakeDefaultCallbacks(ac, tipFields, null);
			RunConditionalCallbacks(ac, dcs);

			if (dhs != null && (flags & ReadFlags.NoBridge) == 0)
			{
				dhs.PresenterBridge(this, m_chart);
			}

			// The series count is kept unchanged across the holder's cache reset.
			int sav = m_seriesCount;

			if (this.ChangeMask && m_globalInfo.ChartHolder != null)
			{
				m_globalInfo.ChartHolder.ResetCache();
			}
			m_seriesCount = sav;

			if (IsMapMode())
			{
				// Map color bands are reset only while configuring or when ResetColors is asked
				// for.
				if (m_globalInfo.Configure || (flags & ReadFlags.ResetColors) != 0)
				{
					m_mapInfo.SetColorBandDefaults(m_chart, true, false);
				}
			}

		}

		//-------------------------------------------------------------------------

		public override void ShowErrorChanged()
		{
			if (IsWaitingForData)
			{
				m_chart.SetMessageText("NoData", null);
			}

			// With an error present, the overlay painter and click handler are hooked. Reassigning
			// 3D enabled to its own value forces the chart to refresh. Without an error, both
			// handlers are removed.
			if (LastReadError != null)
			{
				m_chart.PostPaint += new CustomPaintEventHandler(DrawError);
				m_chart.MouseUp += new HitTestEventHandler(chart_ShowErrMessage);
				CalcPredefined();
				m_chart.View3D.Enabled = m_chart.View3D.Enabled; // refresh
			}
			else
			{
				m_chart.PostPaint -= new CustomPaintEventHandler(DrawError);
				m_chart.MouseUp -= new HitTestEventHandler(chart_ShowErrMessage);
			}
			m_chart.Invalidate(true);
		}

		//---------------------------------------------------------------------
		private void chart_ShowErrMessage(object sender, HitTestEventArgs e)
		{
			if (e.Button != MouseButtons.Left || e.Clicks != 1)
			{
				return;
			}
			Image img = GetErrorImage();
			// Only a single left click inside the error image area reports the error: x within the
			// image width, and y at or below the top edge that DrawError stored.
			if (e.X < 0 || e.X > img.Width || e.Y < m_errorY)
			{
				return;
			}

			e.Handled = true;

			Helpers.ReportError(null, m_chart.Parent, LastReadError, PresenterResources.ErrorReadingData);
		}

		//---------------------------------------------------------------------

		private Image GetErrorImage()
		{
			// Larger uses the large image, Large uses the medium one, and every other size uses
			// the small one.
			switch (m_approxPredefined)
			{
			case PredefinedSize.Larger:
				return PresenterResources.ErrorLarge;
			case PredefinedSize.Large:
				return PresenterResources.ErrorMedium;
			default:
				return PresenterResources.ErrorSmall;
			}
		}
		//---------------------------------------------------------------------

		private void DrawError(object sender, CustomPaintEventArgs e)
		{
			// The preset is recomputed when the holder's size changed. The image is drawn at the
			// bottom-left, and its top edge is stored for click tests.
			if (m_errorLastSize != m_globalInfo.ChartHolder.ClientSize)
			{
				CalcPredefined();
			}

			Image img = GetErrorImage();
			m_errorY = e.Height - img.Height;

			e.Graphics.DrawImageUnscaled(img, 0, m_errorY);
		}

		//-------------------------------------------------------------------------

		internal Command CreateCommandByKind(string text, CommandKind cid, bool ischecked)
		{
			return CreateCommandWithId(text, (int)cid, ischecked);
		}

		//---------------------------------------------------------------------

		internal Command CreateCommandWithId(string text, int cid, bool ischecked)
		{
			CommandCollection cm = m_chart.Commands;
			ICommandCollection icm = cm;

			// Dirty tracking is suppressed while the command is added, and turned back on only if
			// this call was the one that turned it off.
			bool ifir = false;
			if (!icm.IgnoreDirty)
			{
				ifir = true;
				icm.IgnoreDirty = true;
			}

			Command cmd = new Command(cid);
			cmd.ImageIndex = -1;
			cmd.Text = text;
			if (ischecked)
			{
				cmd.Style = CommandStyles.ToggleChecked;
			}
			cm.Add(cmd);


			if (ifir)
			{
				icm.IgnoreDirty = false;
			}

			return cmd;
		}
		//---------------------------------------------------------------------

		public override void AddCommands(bool recreate)
		{
			// Returns early when command id 5 already exists, so the menu is built once per
			// command set.
			ICommandCollection icm = m_chart.Commands;

			if (icm.GetCommandIndexFromID(5) != -1)
			{
				return;
			}

			icm.IgnoreDirty = true;

			int iImage = m_chart.Commands.AppendImage(PresenterResources.Icons);

			Command cmd;

			Command cCustMenu = m_chart.Commands[CommandId.CommandCTP];
			SubCommandCollection scc;
			scc = cCustMenu.SubCommands;
			// Removes the sub-command at index 10 of the customization menu and appends -1 before
			// adding this item's entries.
			scc.RemoveAt(10);
			scc.Add(-1);

			if ((m_globalInfo.ChartHolder.Settings0 & DisplayMode.CanFloat) != 0)
			{
				m_cmdFloating = CreateCommandByKind(PresenterResources.Floating, CommandKind.Floating, true);
				if (m_globalInfo.Floating)
				{
					m_cmdFloating.Checked = true;
				}
				scc.Add(m_cmdFloating.ID);
			}

			cmd = CreateCommandByKind(PresenterResources.Refresh, CommandKind.Refresh, false);
			cmd.ImageIndex = iImage++;
			scc.Add(cmd.ID);

			cmd = CreateCommandByKind(PresenterResources.Size, CommandKind.Size, false);
			scc.Add(cmd.ID);

			System.Resources.ResourceManager rm = PresenterResources.ResourceManager;
			SubCommandCollection scish = cmd.SubCommands;

			CommandKind cmdBase = CommandKind.SizeLarger;
			PredefinedSize cmp = PredefinedSize.Icon;
			if (m_globalInfo.RunningMode == RunningMode.SidebarMagnify)
			{
				cmp = PredefinedSize.Smaller;
			}

			// Walks from Larger down to Icon, or to Smaller in sidebar magnify mode. The command
			// kind is lowered in step, so each size command pairs with one preset, and the text
			// comes from the resource named "Size" plus the preset name.
			for (PredefinedSize i = PredefinedSize.Larger; (int)i >= (int)cmp; --i)
			{
				string str = rm.GetString("Size" + i.ToString());
				Command cc = CreateCommandByKind(str, cmdBase, false);
				scish.Add(cc.ID);
				cmdBase--;
			}

			if ((m_globalInfo.ChartHolder.Settings0 & DisplayMode.CanClose) != 0)
			{
				cmd = CreateCommandByKind(PresenterResources.Close, CommandKind.Close, false);
				cmd.ImageIndex = iImage++;
				scc.Add(cmd.ID);
			}
			else
			{
				// The close icon's slot is skipped even when no close command is added, so the
				// back icon keeps the same image index.
				iImage++;
			}

			int iImageBack = iImage++;

			if (SupportsDrillDown)
			{
				// The back command starts disabled and is enabled only after a drill-down
				// succeeds.
				m_cmdBack = new Command(1);
				m_cmdBack.Text = PresenterResources.Back;
				m_cmdBack.Enabled = false;
				m_cmdBack.ImageIndex = iImageBack;
				m_chart.Commands.Add(m_cmdBack);
				m_chart.Commands[CommandId.CommandCTP].SubCommands.Add(m_cmdBack.ID);
			}

			icm.IgnoreDirty = false;
		}
		//---------------------------------------------------------------------

		public override void ChangeCursor(Cursor cursor)
		{
			base.ChangeCursor(cursor);

			// The cursor is also set on the inner control, since that child covers the chart's
			// surface.
			InnerControl.Cursor = cursor;
		}

		//---------------------------------------------------------------------

		public override void AttachEvents(bool doit, bool dashboard)
		{
			base.AttachEvents(doit, dashboard);

			// doit with dashboard hooks the command and double-click handlers, and doit without
			// dashboard removes them. With doit false, neither is touched.
			if (doit)
			{
				if (dashboard)
				{
					m_chart.UserCommand += new CommandUIEventHandler(chart_UserCommand);

					if (SupportsDrillDown)
					{
						m_chart.MouseDoubleClick += new HitTestEventHandler(chart_MouseDoubleClick);
					}
				}
				else
				{
					m_chart.UserCommand -= new CommandUIEventHandler(chart_UserCommand);

					if (SupportsDrillDown)
					{
						m_chart.MouseDoubleClick -= new HitTestEventHandler(chart_MouseDoubleClick);
					}
				}
			}

			bool isMap = IsMapMode();

			// Drag handlers are hooked in floating dashboard mode at any preset except Icon. They
			// are removed only when previously hooked and the call is not a doit dashboard call.
			if (dashboard && m_globalInfo.Floating)
			{
				if (m_globalInfo.PredefinedSize != PredefinedSize.Icon)
				{
					m_chart.MouseDown += new HitTestEventHandler(DoStartDrag);
					m_chart.MouseMove += new HitTestEventHandler(DoDrag);
					m_chart.MouseUp += new HitTestEventHandler(DoEndDrag);
					m_floatingEventsHooked = true;
				}
			}
			else
			{
				if (!doit || !dashboard)
				{
					if (m_floatingEventsHooked)
					{
						m_floatingEventsHooked = false;
						m_chart.MouseDown -= new HitTestEventHandler(DoStartDrag);
						m_chart.MouseMove -= new HitTestEventHandler(DoDrag);
						m_chart.MouseUp -= new HitTestEventHandler(DoEndDrag);
					}
				}
			}
			if (isMap && m_mapInfo.WatchingForLocationStructure())
			{
				if (dashboard)
				{
					m_chart.ChangedByUser += new ChangedByUserEventHandler(chart_ChangedByUser);
				}
				else
				{
					m_chart.ChangedByUser -= new ChangedByUserEventHandler(chart_ChangedByUser);
				}
			}
		}

		private void chart_ChangedByUser(object sender, ChangedByUserEventArgs e)
		{
			// Falls back to this chart when the sender is not a Chart. Color bands are reset only
			// when the first series color differs from the map background.
			Chart dashboardChart = sender as Chart;
			if (dashboardChart == null)
			{
				dashboardChart = this.m_chart;
			}

			Color chartStylesPointsColor = dashboardChart.Series[0].Color;
			if (chartStylesPointsColor != this.m_mapInfo.BackgroundColor)
			{
				this.m_mapInfo.SetColorBandDefaults(dashboardChart, false, false);
			}
		}

		//---------------------------------------------------------------------

		private void DoStartDrag(object sender, HitTestEventArgs e)
		{
			if (e.Button != MouseButtons.Left || e.Clicks != 1)
				return;

			// Presses on the toolbar images while floating are left to the toolbar instead of
			// starting a drag.
			if (m_globalInfo != null && m_globalInfo.Floating && e.HitType == HitType.ImageItem && e.Object == m_chart.ToolBar)
				return;

			m_globalInfo.StartDrag(e);
			e.Handled = true;
		}

		//---------------------------------------------------------------------

		private void DoDrag(object sender, HitTestEventArgs e)
		{
			if (m_globalInfo.DoDrag(e))
			{
				e.Handled = true;
			}
		}

		//---------------------------------------------------------------------

		private void DoEndDrag(object sender, HitTestEventArgs e)
		{
			if (m_globalInfo != null && m_globalInfo.Floating && e.HitType == HitType.ImageItem && e.Object == m_chart.ToolBar)
				return;

			if (m_globalInfo.EndDrag(e))
			{
				e.Handled = true;
			}
		}

		//---------------------------------------------------------------------

		private void DrillDownCallback(object da, Exception ex)
		{
			// On failure the error is reported. A source that allows going back also pops the
			// snapshot pushed before the drill-down. The cursor is reset in both cases.
			if (ex != null)
			{
				Helpers.ReportError(m_globalInfo.Form, null, ex, PresenterResources.ErrorDrillDown);

				if ((m_dataSource.DrillDownFlags & DrillDownFlags.Backward) != 0)
				{
					m_dsStack.Pop();
				}
			}

			ChangeCursor(Cursors.Default);
		}

		//---------------------------------------------------------------------

		private void chart_MouseDoubleClick(object sender, HitTestEventArgs e)
		{
			if (!SupportsDrillDown)
			{
				return;
			}
			if (e.HitType != HitType.Point && e.HitType != HitType.AreaMap)
			{
				return;
			}
			int index = e.Point;

			// In map mode, drill-down works only at the maximum detail level and uses the clicked
			// region's point index. Regions with no point are ignored.
			if (IsMapMode())
			{
				Map map = GetMapExtension();
				// We only support one level of drill down for maps
				if (map.DetailLevel != map.MaxDetailLevel)
				{
					return;
				}
				MapRegion region = e.Object as MapRegion;
				if (region != null && region.Point != -1)
				{
					index = region.Point;
				}
				else
				{
					return;
				}
			}
			DrillDownFlags flags = m_dataSource.DrillDownFlags;
			DrillDownState o;
			// The snapshot is pushed before drilling, so Backward can return to the current view.
			if ((flags & DrillDownFlags.Backward) != 0)
			{
				o = new DrillDownState(this);
				if (m_dsStack == null)
				{
					m_dsStack = new Stack<DrillDownState>();
				}
				m_dsStack.Push(o);
			}
			object da = null;
			try
			{
				ChangeCursor(Cursors.WaitCursor);
				da = m_dataSource.DrillDown(index, m_chart, new ExceptionHandler(DrillDownCallback));
			}
			catch (Exception ex)
			{
				// A thrown exception goes to the same callback that handles asynchronous failures.
				this.DrillDownCallback(null, ex);
			}
			if (da == null)
			{
				return;
			}

			// Clears data, axes, series, legend items and field mappings so the drilled provider
			// starts from an empty chart. The fields are then recalculated and the data read with
			// normalization.
			m_chart.Data.Clear();

			m_chart.AxesY.Clear();
			m_chart.Series.Clear();
			m_chart.AxesY.Clear();

			m_chart.LegendBox.ItemAttributes.Clear();
			m_chart.DataSourceSettings.Fields.Clear();

			// Scratch refresh with new mappings from drilled data provider
			CalculateUsedFields();
			ReadData(da, null, ReadFlags.Normalize | ReadFlags.Recalculate);

			m_chart.LegendBox.SizeToFit();

			m_cmdBack.Enabled = true;

			ChangeCursor(Cursors.Default);
		}

		//---------------------------------------------------------------------

		public override void DoCommand(ChartCommand cmd)
		{
			if (cmd == ChartCommand.Backward)
			{
				Backward();
			}
			else
			{
				base.DoCommand(cmd);
			}
		}

		//---------------------------------------------------------------------

		private void Backward()
		{
			// Pops and re-imports the previous snapshot, then re-adds commands if the import lacks
			// them. Back stays enabled only while more levels remain.
			if (m_dsStack != null && m_dsStack.Count > 0)
			{
				DrillDownState res = m_dsStack.Pop();

				res.Restore(this);

				AddCommands(true);

				if (m_cmdBack != null)
				{
					m_cmdBack.Enabled = (m_dsStack.Count > 0);
				}
			}
		}

		//---------------------------------------------------------------------

		private void chart_UserCommand(object sender, CommandUIEventArgs e)
		{
			switch ((CommandKind)e.CommandId)
			{
			case CommandKind.Back:
				Backward();
				break;

			case CommandKind.Floating:
				// AttachEvents(false, true) leaves the command handlers alone. It hooks drag
				// handlers when now floating and not at Icon size, and otherwise removes them.
				m_globalInfo.Floating = !m_globalInfo.Floating;
				AttachEvents(false, true);
				m_globalInfo.ApplyFloating();
				break;

			case CommandKind.Close:
				m_globalInfo.Close();
				break;

			case CommandKind.DataFiles:
				m_globalInfo.LoadMulti(e.SubCommandId - DataFileCommandBase, LoadFlags.None);
				break;

			case CommandKind.Refresh:
				Refresh(-1, RefreshFlags.Forced);
				break;

			case CommandKind.SizeIcon:
			case CommandKind.SizeSmaller:
			case CommandKind.SizeSmall:
			case CommandKind.SizeMedium:
			case CommandKind.SizeLarge:
			case CommandKind.SizeLarger:
				m_globalInfo.PredefinedSize = (PredefinedSize)(e.CommandId - SizeCommandBase);
				break;

			case CommandKind.Size: // Size - this is the command itself, fired when Size is left-clicked
				break;
			}
		}
		//---------------------------------------------------------------------

		// returns the corresponding size for the PredefinedSize value

		public override Size GetPredefinedSize(PredefinedSize pd)
		{
			return GetPredefinedPixelSize(pd);
		}

		//---------------------------------------------------------------------

		internal static Size GetPredefinedPixelSize(PredefinedSize pd)
		{
			// Unknown presets return Size.Empty. Each size from Smaller to Larger is 81 pixels
			// wide for every 50 high, while Icon is 120 by 90.
			Size size = System.Drawing.Size.Empty;

			PredefinedSize pdToCheck = pd;

			switch (pdToCheck)
			{
			case PredefinedSize.Larger:
				size = new Size(648, 400);
				break;
			case PredefinedSize.Large:
				size = new Size(518, 320);
				break;
			case PredefinedSize.Medium:
				size = new Size(405, 250);
				break;
			case PredefinedSize.Small:
				size = new Size(324, 200);
				break;
			case PredefinedSize.Smaller:
				size = new Size(243, 150);
				break;
			case PredefinedSize.Icon:
				size = new Size(120, 90);
				break;
			}

			return size;
		}

		//---------------------------------------------------------------------

		public override Size ApplyPredefined(PredefinedSize pd, PredefinedSize pdOld, ApplyFlags dFlags)
		{
			Size size = System.Drawing.Size.Empty;

			bool fNormal = ((dFlags & ApplyFlags.Normal) != 0);
			bool fDontCrop = ((dFlags & ApplyFlags.DontCrop) != 0);

			if (fNormal)
			{
				// RemoveCustomizerForPredefined decides whether customizers apply. Outside batch
				// mode the item is also marked dirty.
				fNormal = RemoveCustomizerForPredefined(pd, fDontCrop);

				if ((dFlags & ApplyFlags.Batch) == 0)
				{
					Dirty = true;
				}
			}

			size = GetPredefinedSize(pd);

			Control controlTop;

			// Small and Smaller wrap the current customizer in a SmallCustomizer. Icon wraps it in
			// an IconCustomizer given the pixel size. Each new wrapper keeps the previous
			// customizer.
			switch (pd)
			{
			case PredefinedSize.Small:
			case PredefinedSize.Smaller:
				if (fNormal)
				{
					m_customizer = new SmallCustomizer(m_chart, m_customizer, pd);
					m_customizer.DontCrop = fDontCrop;
				}
				break;

			case PredefinedSize.Icon:
				if (fNormal)
				{
					m_customizer = new IconCustomizer(m_globalInfo, this, m_customizer, size);
					m_customizer.DontCrop = fDontCrop;
				}
				break;
			}

			// Every preset other than Icon makes the current top-level control visible again.
			if (pd != PredefinedSize.Icon)
			{
				if (fNormal)
				{
					controlTop = m_globalInfo.m_currBaseInfo.m_control;
					if (!controlTop.Visible)
					{
						controlTop.Visible = true;
					}
				}
			}

			return size;
		}

		//----------------------------------------------------------------------

		internal bool IsMapMode()
		{
			return m_isMap;
		}

		//-------------------------------------------------------------------------

		internal void SetMapMode(bool b)
		{
			// Switching map mode off keeps the existing map state, so switching it back on reuses
			// it.
			m_isMap = b;
			if (m_isMap && m_mapInfo == null)
			{
				m_mapInfo = new MapModeState(this);
			}
		}

		//---------------------------------------------------------------------

		internal MapModeState GetMapState()
		{
			return m_mapInfo;
		}
		//---------------------------------------------------------------------

		#region IChartInfo Members

		AdornmentResult IChartInfo.LookupEnum(ref string sEnum, Type enumType, string propctrl, ref object val)
		{
			// Border names are matched exactly first. Otherwise a case-insensitive ImageBorderType
			// name is tried, and a failed parse gives Missing.
			if (enumType == typeof(IBorderAdornment))
			{
				switch (sEnum)
				{
				case "image":
					val = new ImageBorder();
					return AdornmentResult.Found;
				case "simple":
					val = new SimpleBorder();
					return AdornmentResult.Found;
				case "none":
					val = new SimpleBorder(SimpleBorderType.None);
					return AdornmentResult.Found;
				}
				try
				{
					ImageBorderType ibt = (ImageBorderType)Enum.Parse(typeof(ImageBorderType), sEnum, true);
					val = new ImageBorder(ibt);
					return AdornmentResult.Found;
				}
				catch
				{
				}
				return AdornmentResult.Missing;
			}

			if (enumType == typeof(IBackgroundAdornment))
			{
				switch (sEnum)
				{
				case "solid":
					val = new SolidBackground();
					return AdornmentResult.Found;
				case "gradient":
					val = new GradientBackground();
					return AdornmentResult.Found;
				}
			}

			// Panes, and axes asked for through their own property control, are reported as not
			// ready.
			if (enumType == typeof(Pane))
			{
				return AdornmentResult.NotReady;
			}

			if (enumType == typeof(AxisY) && propctrl == "AxisY")
			{
				return AdornmentResult.NotReady;
			}

			if (enumType == typeof(AxisX) && propctrl == "AxisX")
			{
				return AdornmentResult.NotReady;
			}
			return AdornmentResult.Missing;
		}

		//---------------------------------------------------------------------

		public override bool OnComponentChanged(MemberDescriptor mds, object target, object value)
		{
			if (mds == null)
			{
				return false;
			}

			// A palette change on a map runs the map color check. Border and Background changes
			// return true.
			if (m_isMap && mds.Name == "Palette")
			{
				OnModified(null);
				return false;
			}

			if (mds.Name == "Border" || mds.Name == "Background")
			{
				return true;
			}

			return false;
		}

		#endregion

		//---------------------------------------------------------------------

		static ChartInfo()
		{
			// The defaults stream starts empty so the first CreateControl fills it.
			m_chartDefaults = new MemoryStream();
			s_paletteNames = new string[] { "Default", "HighContrast.HighContrast", "Schemes.Professional", "DravoTec6.EarthTones", "DravoTec6.ModernBusiness", "Nature.Sky", "Mesa.Mesa", "Schemes4.Mocha", "Nature.Adventure", "Schemes3.Sand & Sky", "Schemes.Colorful", "Schemes2.Brown Sugar", "DarkPastels.Pastels", "Vivid", "Schemes.Classic", "Schemes2.Autumn", "Schemes2.Oceanica", "Schemes2.Slate", "Schemes3.Snowy Pine", "Schemes3.Lilacs in Mist", "Schemes3.Rainy Day", "DravoTec6.Alternate", "Schemes.Simple", "DravoTec6.Win", "DravoTec6.Web" };
			s_paletteOrder = new int[] { -1, 1, 0, 2, 4, 3, 5, 19, 10, 13, 18, 11, 15, 6, 16, 8, 14, 12, 17, 7, 9 };
		}

		//---------------------------------------------------------------------
		// DrillDownState
		//---------------------------------------------------------------------

		internal class DrillDownState
		{
			/// <summary>
			/// Binary snapshot of the chart taken when drilling down.
			/// </summary>
			private MemoryStream m_stream;
			/// <summary>
			/// The data source's blob at snapshot time. Restore puts it back so the source matches
			/// the restored chart.
			/// </summary>
			private object m_dataBlob;

			public DrillDownState(ChartInfo info)
			{
				m_stream = new MemoryStream();
				info.m_chart.Export(FileFormat.Binary, m_stream);
				m_dataBlob = info.m_dataSource.DataBlob;
			}

			public void Restore(ChartInfo info)
			{
				m_stream.Position = 0;
				info.m_chart.Import(FileFormat.Binary, m_stream);
				info.m_dataSource.DataBlob = m_dataBlob;
				// Looks up the back command again by id, so the field refers to the command in the
				// imported collection.
				info.m_cmdBack = info.m_chart.Commands[info.m_cmdBack.ID];
			}
		}

		//---------------------------------------------------------------------
		// MultiChartInfo
		//---------------------------------------------------------------------

		internal class MultiChartInfo : ChartItem
		{
			/// <summary>
			/// Set from the parent item's map mode by BuildMulti. It picks the view name.
			/// </summary>
			private bool m_isMap;

			public MultiChartInfo(ChartInfo info, string name, object data) : base(name, data, info)
			{
			}

			internal bool IsMapView()
			{
				return m_isMap;
			}

			internal void SetMapView(bool value)
			{
				m_isMap = value;
			}

			public override string GetViewName()
			{
				return m_isMap ? "Map" : "Chart";
			}

			public override Size GetPredefinedSize2(PredefinedSize pd)
			{
				// Uses the same pixel table as the parent item.
				return ChartInfo.GetPredefinedPixelSize(pd);
			}
		}
	}
}
