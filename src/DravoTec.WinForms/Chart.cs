/*
 * Builds and tears down a chart control's helper objects and holds the state they share.
 * InitializeComponents creates margins, frame, scale info, panes, axes, attributes and data in a
 * fixed order. ReleaseResources marks the control as disposing before disposing those objects
 * again. Resources and the default palette are static, created once by InitializeResources under a
 * lock and shared by every instance. Toolbar commands go through a lazily created command binder,
 * which also receives repaint flags so command states follow changes such as a gallery switch.
 * Painting runs through PaintLayout, which recalculates and lays out only when scaleInfo's
 * pending-update bits ask for it, and through BeginPaintBar, which lets extensions paint the
 * background before a series painter draws the frame.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Resources;
using System.Reflection;
using System.Runtime.Serialization;
using System.Globalization;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <include file='..\..\include\Chart.xml' path='Class/Members[@name="CTOR"]/Param[@name="this"]/*'/>
    
	[Serializable, Designer("DravoTec.Designer.WinFormsDesigner," + Chart.DesignerAssemblyName)]
	[ToolboxItem(typeof(ChartToolBoxItem)), DefaultProperty("AllSeries")]
	[LicenseProvider(typeof(ChartLicenseProvider))]

	public partial class  Chart : System.Windows.Forms.Control, IContainerX, IFrameClient, IPaintDCHost,
		IAdornmentHost, IDataAmbient, IDualData, ISerializable, ISupportInitialize, IDeserializationCallback, IPersistable, IChartControl
	{
		internal const int DefaultPadding = 6;
		private const int BorderThickness = 15;
		internal const int DefaultWidth = 375;
		internal const int DefaultHeight = 250;
		internal const Gallery FallbackGallery = Gallery.Gantt;
		public const double Hidden = 1e+108;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public const Gallery DefaultGallery = Gallery.Lines;
		internal const ChartFlags DefaultRenderFlags = ChartFlags.ConfigLoaded;
		internal const string DesignerAssemblyName = "DravoTec.Designer, Version=7.0.2755.19355";

		private const SmoothFlags DefaultSmoothFlags = (SmoothFlags)11;
		private const ElementColor BackElementColor = ElementColor.Background;
		private const ElementColor ForeElementColor = (ElementColor)2;
		private const ElementColor BorderElementColor = (ElementColor)11;
		private const RepaintFlags FontRepaintFlags = (RepaintFlags)1052719;
		private const RepaintFlags GalleryRepaintFlags = (RepaintFlags)131072;
		private const PaintBar PaintBarBackground = PaintBar.Background;
		private const PaintBar PaintBarBorder = PaintBar.Border;
		private const PaintBar PaintBarFullBorder = (PaintBar)128;
		/// <summary>
		/// PaintLayout tests these two bits against scaleInfo.m_pendingUpdates to decide whether to
		/// recalculate and whether to render the layout.
		/// </summary>
		private const int PendingRecalc = 4096;
		private const int PendingLayout = 16;
		/// <summary>
		/// Command ids in this inclusive range, 20 in all, map to gallery values 1 to 20 in
		/// SetSeriesGallery.
		/// </summary>
		private const int GalleryCommandFirst = 29481;
		private const int GalleryCommandLast = 29500;
		
		/// <summary>
		/// InitializeComponents sets dataValues and displayedData to the same DataValues instance.
		/// </summary>
		private DataValues dataValues;
		private DataValues displayedData;
		private DataSourceSettings dataSourceSettings;
		private Margins margins;

		private ChartStyles chartStyles;
		private AllowChanges allowedChanges;
		private SmoothFlags smoothFlags;
		private bool dirtyFlag;
		private AmbientColor ambientBackColor;
		private AmbientColor ambientForeColor;
		private AmbientColor ambientBorderColor;
		private Color borderColor;
		private Palette chartPalette;
		private AxesStyle axesStyle;
		private ChartFlags internalFlags;
		private string templateName;
		private FileContents defaultContents;
		private FileContents templateContents;
		private AmbientCulture ambientCulture;
		private Attributes3D attributes3D;
		private LicenseChecker licenseChecker;
		/// <summary>
		/// These are static, so every Chart shares them; InitializeResources sets them once.
		/// </summary>
		private static ResourceManager resourceManager;
		private static ResourceSet resourceSet;
		/// <summary>
		/// EnsureLocalResources loads this per-instance string set on first use, and
		/// ReleaseResources disposes it.
		/// </summary>
		private ResourceSet localResources;
		private IAdornment adornment;
		private AxisXCollection axesX;
		private GlobalAttributes globalAttributes;
		private SeriesAttributesCollection seriesAttributes;
		private PointAttributesCollection pointAttributes;
		private TitleCollection titles;
		private PaneCollection panes;
		private HighlightAttributes highlightAttributes;
		private ConditionalAttributesCollection conditionalAttributes;
		private RandomData randomData;
		private PersonalizeAttributes personalizeAttributes;
		private ExtensionCollection extensionItems;
		private Printer printer;
		/// <summary>
		/// The UserFont bit in internalFlags records whether this font came from SetChartFont, and
		/// both disposal sites read that bit.
		/// </summary>
		private Font chartFont;
		private LegendBox legend;
		private DataGrid dataGrid;
		private IFrame frame;
		private CommandCollection commands;
		private ToolBar mainToolBar;
		private ToolBar secondaryToolBar;
		/// <summary>
		/// UpdateCommandRouter or OnCommand creates this on first use; while it is null, Repaint
		/// does nothing.
		/// </summary>
		private ChartCommandBinder commandRouter;
		private String[] paletteNames;
		private Hashtable propertyBag;
		private int updateDepth;
		private ChartState chartState;

		static private Palette defaultPalette;
		static private String[] sharedPaletteNames;
		private ILegendItemCollection[] legendItems;

		private CustomPaintEventHandler customPaintHandler;
		private CustomPaintEventHandler customPaintHandlerAfter;
		private AxisLabelEventHandler axisLabelHandler;
		private PointLabelEventHandler pointLabelHandler;
		private PaintMarkerEventHandler prePaintMarkerHandler;
		private PaintMarkerEventHandler paintMarkerHandler;
		private ConditionalAttributesEventHandler conditionalAttributesHandler;
		private CommandUIEventHandler commandUiHandler;
		private CommandUIEventHandler commandUiHandlerEx;
		private ChangedByUserEventHandler changedByUserHandler;
		private AxisEventHandler axisHandler;
		private EventHandler resizeHandler;
		private UserZoomingEventHandler userZoomingHandler;
		private EventHandler attributesChangedHandler;
		private int pendingChanges;
		private ChartSurface hitTestRoot;
		private Size lastSize;
		private bool isLoaded;
		private Control backColorSource;
		private EventHandler backColorChangedHandler;
		internal static PointAttributes sharedLineAttributes;
		internal static PointAttributes sharedBarAttributes;
		internal static PointAttributes sharedPieAttributes;
		internal static PointAttributes sharedHighlightPieAttributes;
		private ProcessUrlEventHandler processUrlHandler;
		private HitTestEventHandler mouseClickHandler;
		private HitTestEventHandler mouseDoubleClickHandler;
		private HitTestEventHandler mouseDownHandler;
		private HitTestEventHandler mouseUpHandler;
		private HitTestEventHandler mouseMoveHandler;
		private GetTipEventHandler getTipHandler;
		private PointLabelEventHandler dataChangedByUserHandler;

		/// <summary>
		/// Creates a new instance of a frame implementation used by the control.
		/// </summary>
		/// <returns>The new frame instance to be used by the control.</returns>
		/// <seealso cref="DravoTec.WinForms.Internal.IFrameClient"/>
		/// <seealso cref="DravoTec.WinForms.Internal.IFrame"/>
		/// <include file='..\..\include\Chart.xml' path='Class/Members[@name="CreateFrame"]/*'/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IFrame CreateFrame(IFrameClient client)
		{
			return new DockableFrame(client);
		}

		internal static void InitializeResources()
		{
			// This fast path skips the lock once both statics exist. The checks repeat inside the
			// lock, so a caller that waited on the lock does not build them a second time.
			if (resourceManager != null && defaultPalette != null)
				return;
			lock (eventKey)
			{
				if (resourceManager == null)
				{
					String sNamespace = typeof(Chart).Namespace;

					resourceManager = Chart.CreateResourceManager("Res." + sNamespace, null);

					// GetResourceSet creates the invariant set if needed and tries parent
					// cultures. The set is then registered globally, and GetResource reads from it
					// as well.
					resourceSet = resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
					ResourceRegistry.SetResourceSet(resourceSet);
				}
				if (defaultPalette == null)
					defaultPalette = new Palette("Default");
			}
		}

		/// <summary>
		/// This reads the shared invariant set, so InitializeResources must have run first.
		/// </summary>
		internal static object GetResource(string sName, bool bCSOnly)
		{
			return ChartUtils.GetResourceObject(resourceSet, sName, bCSOnly);
		}

		internal void InitializeComponents()
		{
			// Order matters here: SetChartStyles writes scaleInfo.m_chartStyleMask, so scaleInfo
			// has to exist before that call.
			margins = new Margins(this);
			frame = new DockableFrame(this);
			attributes3D = new Attributes3D(this);
			scaleInfo = new ChartScaleInfo(this);
			defaultContents = FileContents.Default;
			templateContents = FileContents.Template;
			panes = new PaneCollection(this);
			axesX = new AxisXCollection(this);
			globalAttributes = new GlobalAttributes(this);
			globalAttributes.ActivateGalleryType(Gallery.Lines, 1, null, null, true);
			// Instances start with the shared static palette, so InitializeResources must have
			// created it; otherwise chartPalette starts as null.
			chartPalette = defaultPalette;
			allowedChanges = AllowChanges.Default;
			this.SetChartStyles(ChartStyles.Default);
			smoothFlags = DefaultSmoothFlags;
			displayedData = dataValues = new DataValues(this);
			// scaleInfo is initialized after the styles and data values are set, since
			// SetChartStyles already writes into it.
			scaleInfo.LoadData();
			axesStyle = AxesStyle.FlatFrame;
			chartFont = null;
			highlightAttributes = new HighlightAttributes(this);
			personalizeAttributes = new PersonalizeAttributes(this);
			ResetExtensions();
			ambientBackColor = new AmbientColor(BackElementColor);
			ambientForeColor = new AmbientColor(ForeElementColor);
			ambientBorderColor = new AmbientColor(BorderElementColor);
			ambientCulture = default(AmbientCulture);
			ApplyDefaultBorder();
			ApplyDefaultBackground();
			LegendBox.Visible = true;
		}

		private void ReleaseResources()
		{
			// Both flags are set first, so code reached during the disposals below sees that the
			// control is going away; for example, AddDockableBar then skips PostAdd.
			internalFlags |= ChartFlags.Disposing | ChartFlags.Disposed;
			if (localResources != null)
			{
				localResources.Dispose();
				localResources = null;
			}
			// Whether chartFont is disposed depends on the UserFont flag, the same rule
			// SetChartFont applies before it replaces the font.
			ChartUtils.SafeDispose(ref chartFont, (internalFlags & ChartFlags.UserFont) == 0);
			if (globalAttributes != null)
				((IDisposable)globalAttributes).Dispose();
			if (frame != null)
				frame.Dispose();
			if (adornment != null)
			{
				adornment.Dispose();
				adornment = null;
			}
			ApplyUpdateFlags(ChartRegion.Release);
			if (scaleInfo.m_engine3D != null)
				ChartUtils.Dispose(scaleInfo.m_engine3D);
			((IDisposable)axesX).Dispose();
			((IDisposable)panes).Dispose();
			ChartUtils.SafeDispose(mainToolBar);
			ChartUtils.SafeDispose(secondaryToolBar);
			ChartUtils.SafeDispose(legend);
			ChartUtils.SafeDispose(dataGrid);
			ChartUtils.SafeDispose(highlightAttributes);
			ChartUtils.SafeDispose(printer);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void SetLicenseString(string licenseString)
		{
			InitializeResources();

			// A null key clears the active license. Otherwise a checker is created and keyed only
			// when none is active, so a later call with another key leaves the existing checker as
			// it is.
			if (licenseString == null)
			{
				ChartLicenseProvider.ActiveLicense = null;
				return;
			}

			LicenseChecker checker = ChartLicenseProvider.ActiveLicense;
			if (checker == null)
			{
				checker = new LicenseChecker(typeof(Chart));
				checker.SetKey(licenseString);
				ChartLicenseProvider.ActiveLicense = checker;
			}
		}

		/// <summary>
		/// The key is applied and the given flags are added to the existing ones. The method then
		/// acts only if the license is still invalid and licensing errors are shown: with
		/// limitation enabled it turns the global error display off, otherwise it disables the
		/// limitation.
		/// </summary>
		private static void InitLicenseProvider(LicenseChecker licenseProvider, string sChartLicense, LicenseFlags flags)
		{
			licenseProvider.SetKey(sChartLicense);
			licenseProvider.SetFlags(licenseProvider.GetFlags() | flags);

			if (!licenseProvider.IsInvalid())
				return;
			if (!LicenseChecker.GetShowLicensingError())
				return;

			if (licenseProvider.IsLimitationEnabled())
			{
				LicenseChecker.SetShowLicensingError(false);
				return;
			}
			licenseProvider.DisableLicenseLimitation();
		}

		internal LicenseChecker License
		{
			get
			{
				return licenseChecker;
			}
		}

		internal IFrame Frame
		{
			get
			{
				return frame;
			}
		}

		internal void SetChartFont(Font font)
		{
			// The previous font is released first, then replaced. A null font leaves no chart font
			// and clears UserFont. Either way, the font repaint flags invalidate the chart.
			ChartUtils.SafeDispose(ref chartFont, (internalFlags & ChartFlags.UserFont) == 0);
			if (font != null)
			{
				chartFont = font;
				internalFlags |= ChartFlags.UserFont;
			}
			else
			{
				chartFont = null;
				internalFlags &= ~ChartFlags.UserFont;
			}
			InvalidateChart(FontRepaintFlags);
		}

		internal void UpdateCommandRouter(bool bForce)
		{
			// The binder is created lazily, and binding is forced on creation, so a new binder is
			// always bound before use.
			if (commandRouter == null)
			{
				commandRouter = new ChartCommandBinder();
				bForce = true;
			}
			if (bForce)
				commandRouter.Bind(this);
		}

		internal void UpdateCommands(bool bForce, bool bReload, bool bRefresh)
		{
			// The first call always updates and reloads the command set, whatever the arguments
			// say.
			if (commands == null)
			{
				commands = new CommandCollection();
				bForce = true;
				bReload = true;
			}
			if (bForce)
				ChartCommands.Update(this, bReload, bRefresh);
		}

		internal void Repaint(RepaintFlags repaintFlags)
		{
			if (commandRouter != null)
				commandRouter.UpdateCommandStates(repaintFlags);
		}

		internal void OnCommand(object sender, CommandsEventArgs eventArgs)
		{
			// This makes sure a router exists before forwarding the event; the router binds only
			// when it is newly created.
			UpdateCommandRouter(false);
			commandRouter.OnCommandEvent(sender, eventArgs);
		}

		internal void SetSeriesGallery(int index, int id)
		{
			Gallery gallery;
			// Example: id 29483 falls in the command range and becomes gallery value 3, while an
			// id outside the range is cast directly.
			if (id >= GalleryCommandFirst && id <= GalleryCommandLast)
				gallery = (Gallery)(id - GalleryCommandFirst + 1);
			else
				gallery = (Gallery)id;

			SeriesAttributes attributes;
			// Index -1 targets the global attributes without assigning the gallery first. A series
			// index writes the gallery into that series before it is applied.
			if (index == -1)
			{
				attributes = globalAttributes;
			}
			else
			{
				attributes = Series[index];
				attributes.Gallery = gallery;
			}

			// When ApplySeriesGallery returns true, nothing more happens. Otherwise the command
			// states are refreshed for the gallery change and a system beep plays, and a security
			// exception from the sound is swallowed.
			if (globalAttributes.ApplySeriesGallery(attributes, gallery, true))
				return;

			Repaint(GalleryRepaintFlags);
			try
			{
				System.Media.SystemSounds.Beep.Play();
			}
			catch (System.Security.SecurityException)
			{
			}
		}

		private void AddDockableBar(IDockableBar bar)
		{
			// The bar is added to the frame before it is told to drop double buffering, and
			// PostAdd is skipped while the control is disposing.
			frame.Add(bar, IsDesignMode);
			if ((chartStyles & ChartStyles.DoubleBuffer) == 0)
				bar.BarEvent(BarEvent.SetDoubleBuffer, false);
			if ((internalFlags & ChartFlags.Disposing) == 0)
				frame.PostAdd(bar);
		}

		internal SeriesPainter BeginPaintBar(PaintBar paintBar, IGraphicsEx gx)
		{
			// Extensions receive the background paint call with the control rectangle, the
			// printing state, and m_nLogX and m_nLogY as integers. When the border is also
			// requested and the frame has a full border, the full-border bit is added.
			if ((paintBar & PaintBarBackground) != 0)
			{
				if (extensionItems != null)
				{
					extensionItems.Dispatch(ExtensionTarget.Paint, IPaintXMethod.PaintBackground,
						new object[] { gx, (Rectangle)scaleInfo.m_rcControl, scaleInfo.IsPrinting, (int)scaleInfo.m_nLogX, (int)scaleInfo.m_nLogY });
				}
				if ((paintBar & PaintBarBorder) != 0 && frame.FullBorder)
					paintBar |= PaintBarFullBorder;
			}

			// The painter is stored in currentPainter before Paint runs and is also returned; the
			// bar count from Paint is discarded.
			SeriesPainter painter = new SeriesPainter(this, false, true);
			painter.m_wPaintBar = paintBar;
			painter.m_gx = gx;
			currentPainter = painter;
			int barCount;
			painter.Paint(frame, out barCount);
			return painter;
		}

		private void PaintLayout(IGraphicsEx gx, bool bPrinting, ref Rectangle rcLayout)
		{
			// All work is skipped while the frame's IgnoreLayout value is positive.
			if (frame.IgnoreLayout > 0)
				return;

			// If the caller passes no graphics, a temporary one is created for the control and
			// disposed at the end.
			bool bOwnGraphics = false;
			if (gx == null)
			{
				gx = ChartUtils.CreateGraphics(this);
				bOwnGraphics = true;
			}

			// Recalculation is checked and run before the layout step, and each step runs only if
			// its bit is set.
			if (((int)scaleInfo.m_pendingUpdates & PendingRecalc) != 0)
				RecalculateLayout(gx, false);

			if (((int)scaleInfo.m_pendingUpdates & PendingLayout) != 0)
			{
				// An empty rectangle is replaced with GetLayoutRectangle; because rcLayout is
				// passed by ref, the caller gets the computed rectangle back.
				if (rcLayout.IsEmpty)
					rcLayout = GetLayoutRectangle();
				RenderScale(gx, bPrinting, ref rcLayout);
			}

			if (bOwnGraphics)
				gx.Dispose();
		}

		private void RepaintFull()
		{
			// This passes no graphics, so PaintLayout creates its own, and the empty rectangle
			// makes PaintLayout compute the layout area.
			Rectangle rcLayout = Rectangle.Empty;
			PaintLayout(null, scaleInfo.IsPrinting, ref rcLayout);
		}

		private void PaintGraphics(IGraphicsEx gx, bool bPrinting)
		{
			Rectangle rcLayout = Rectangle.Empty;
			PaintLayout(gx, bPrinting, ref rcLayout);
		}

		/// <summary>
		/// chartStyles and scaleInfo.m_chartStyleMask are kept equal, because both style setters
		/// here write both values.
		/// </summary>
		private void SetChartStyles(ChartStyles chartStyle)
		{
			chartStyles = chartStyle;
			scaleInfo.m_chartStyleMask = chartStyle;
		}

		private void ChangeChartStyles(ChartStyles chartStyle, bool bSet)
		{
			if (bSet)
			{
				chartStyles |= chartStyle;
			}
			else
			{
				// This clears only the given bits; for example, styles 0111 with chartStyle 0010
				// gives 0101.
				chartStyles = (ChartStyles)((int)chartStyles & ~(int)chartStyle);
			}
			scaleInfo.m_chartStyleMask = chartStyles;
		}

		/// <summary>
		/// This returns true when any bit of the given value is set, not only when all of them are;
		/// IsChangeAllowed tests allowedChanges the same way.
		/// </summary>
		internal bool HasChartStyle(ChartStyles style)
		{
			if ((chartStyles & style) == 0)
				return false;
			return true;
		}

		internal bool IsChangeAllowed(AllowChanges style)
		{
			if ((allowedChanges & style) == 0)
				return false;
			return true;
		}

		/// <summary>
		/// Index -1 means the global attributes. Otherwise a per-series override is used when one
		/// exists at that index, and the fallback is the global attributes' own entry for the
		/// series.
		/// </summary>
		internal SeriesAttributes GetSeriesAttributes(int index)
		{
			if (index == -1)
				return globalAttributes;

			SeriesAttributes attributes = null;
			if (seriesAttributes != null)
				attributes = seriesAttributes.ItemAt(index);
			if (attributes == null)
				attributes = globalAttributes.GetSeriesAttributes(index);
			return attributes;
		}

		internal void GetSeriesPosition(int nIndex, out int nParentIndex, out int nParentMax)
		{
			// Here each series' parent is the start of the gallery group that contains it.
			// Example: series 0 paints 2 series and series 2 paints 3, so index 3 gives parent 2
			// and max 3. An index past every group leaves parent -1 and max 1.
			if (!globalAttributes.HasMultiFlag(MultiFlag.Gallery) && HasMultiFlags())
			{
				int nFirst = 0;
				nParentMax = 1;
				nParentIndex = -1;
				while (nFirst < scaleInfo.m_seriesCount)
				{
					SeriesAttributes series = Series[nFirst];
					IGalleryType galleryType = series.GalleryType;
					int galleryIndex = series.GalleryIndex;
					object numSeries = galleryType.GetAttr(galleryIndex, GalleryAttribute.NumSeriesPaint, null, null);
					int nSeries;
					if (numSeries is int)
						nSeries = (int)numSeries;
					else
						nSeries = galleryType.GetNumSeries(galleryIndex);

					if (nFirst + nSeries > nIndex)
					{
						nParentMax = nSeries;
						nParentIndex = nFirst;
						return;
					}
					nFirst += nSeries;
				}
				return;
			}

			SeriesAttributes attributes = globalAttributes;
			if (seriesAttributes != null)
				attributes = seriesAttributes.ItemAt(nIndex) ?? globalAttributes;

			// Otherwise series are grouped by the stacked maximum. With max 3, index 7 gives 7/3 =
			// 2 and parent 6; with max 1, each series is its own parent.
			nParentMax = attributes.GetStackedMax();
			if (nParentMax != 1)
			{
				int index = nIndex / nParentMax;
				nParentIndex = index * nParentMax;
				return;
			}
			nParentIndex = nIndex;
		}

		internal static string GetResourceName(string sReflectionMemberName)
		{
			// The name is prefixed with the ResourceMarker namespace, and CreateResourceManager
			// resolves it in the assembly that holds Chart.
			return typeof(ResourceMarker).Namespace + "." + sReflectionMemberName;
		}

		internal static ResourceManager CreateResourceManager(String sName, Type typeForAsm)
		{
			return new ResourceManager(GetResourceName(sName), typeof(Chart).Assembly, typeForAsm);
		}

		internal static String GetPersonalizedKey(String sControlID)
		{
			// Example: control id chart1 gives the key _chart1_pers, and the invariant culture
			// keeps the format independent of the current culture.
			return String.Format(CultureInfo.InvariantCulture, "_{0}_pers", sControlID);
		}

		internal CultureInfo CultureResource
		{
			get
			{
                // An explicitly set culture takes priority; when the culture comes from the
                // ambient, the current UI culture is used.
                if (!ambientCulture.IsFromAmbient)
				    return ambientCulture.Get(null);
				return CultureInfo.CurrentUICulture;
			}
		}

		internal ResourceSet LoadResourceSet(String sName, Type typeForAsm)
		{
			// Each call builds a new ResourceManager and asks for CultureResource's set, creating
			// it and falling back to parent cultures as needed.
			return CreateResourceManager(sName, typeForAsm).GetResourceSet(CultureResource, true, true);
		}

		internal void EnsureLocalResources()
		{
            // The set is loaded once and kept until ReleaseResources disposes it, so a later
            // change to CultureResource does not reload it.
            if (this.localResources == null)
            {
                this.localResources = this.LoadResourceSet("CfxStrings", null);
            }
		}

		internal bool HasLicenseError
		{
			get
			{
				// Any non-zero license flag counts as an error.
				return (licenseChecker.GetFlags() != 0);
			}
		}

		internal bool IsSerializing
		{
			get
			{
				// This reports the LayoutSuspended bit of internalFlags.
				return ((internalFlags & ChartFlags.LayoutSuspended) != 0);
			}
		}
		
		object IAdornmentHost.GetElementInfo(IGraphicsEx gx, AdornmentElement eEle)
		{
			// Only element value zero is handled; any other element, or a missing title for it,
			// yields null.
			if (eEle != 0)
				return null;

			Title title = this.GetElementTitle(eEle);
			if (title == null)
				return null;

			return title.GetElementInfo(gx);
		}
	}
}
