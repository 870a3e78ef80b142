using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal
{
	#region Abstract ScaleInfo

	// class ScaleInfoBase

	public abstract class ScaleInfoBase
	{
		#region Data Members

		public int m_visibleSeriesCount;
		public int m_seriesCount;
		public int m_pointCount;
		public bool m_multiStacked;
		public short m_ySign;
		public short m_xSign;
		public RECT m_rcControl;
		public RECT m_rcChart;
		public int m_zDesp;
		public bool m_bHorizontal;
		public int m_nDepth;
		public int m_nSideBySide;
		public PaneScaleInfo[] m_paneInfo;								// array of pane info
		public short m_nRemainder;
		public int m_nScrollPos;
		public int m_nNumMark;
		
								// Chart-wide 3D Info :
		
		
		public bool m_bUseXData;
		public int m_firstSeries;
		public int m_lastSeries;
		public short m_seriesSign;
		
		public int m_firstPoint;
		public int m_lastPoint;
		public short m_pointSign;
		public short m_x3DSig;
		public short m_zSig;
		public bool m_rotatedView;
		
		public IEngine3D m_engine3D;
		
		// Miscelaneous
		
		public short m_nLogX;
		public short m_nLogY;
		public GalleryProp m_dwTypeProp;
		public IData m_data;
		public IData m_dataRaw;
		public UsedMargins m_usedMargins;
		/// <summary>
		/// Bit set read by IsPrinting, HasFloor, EvenSpacing and both LogicalToPhysical overloads;
		/// the Print bit is what switches the physical conversion on.
		/// </summary>
		public ScaleFlags m_flags;
		public RepaintFlags m_pendingUpdates;
		public int m_minYPix;
		public int m_maxYPix;
		public int m_minXPix;
		public int m_maxXPix;
		public int m_zMax;	
		public int m_xyDist;
		public int m_xWall;
		public int m_zWall;
		public int m_wallWidth;
		/// <summary>
		/// Mask tested by IsChangeAllowed; a query returns true if any bit of the argument is
		/// present here.
		/// </summary>
		public AllowChanges m_chartAllowChanges;
		/// <summary>
		/// Mask tested by IsFlag with the same any-bit rule.
		/// </summary>
		public AttributesFlags m_attributesFlags;
		/// <summary>
		/// Mask tested by IsStyle with the same any-bit rule.
		/// </summary>
		public ChartStyles m_chartStyleMask;

		/// <summary>
		/// Shared by every instance and set once by the first constructor call; it stays zero until
		/// some ScaleInfoBase has been built.
		/// </summary>
		private static int m_ScreenDpi;

		/// <summary>
		/// Reads 0 before any instance exists, which LogicalToScreen treats as "no scaling".
		/// </summary>
		public static int ScreenDpi {
			get {
				return m_ScreenDpi;
			}
		}
		
		#endregion

		#region pure virtual methods

		/// <summary>
		/// Derived classes supply these; the base class code shown here does not call them itself.
		/// </summary>
		public abstract Rectangle[] GetMarginsArray();
		public abstract bool UseXData { get; }
		public abstract void ScrollDataTo(int position);
		public abstract void GetSeriesRange(int seriesIndex, out int seriesStart, out int seriesCount);

		#endregion

		#region Constructor

		// handle hires monitors, is computationally costly and only needs to be done once
		protected ScaleInfoBase() {
			// Only the first construction measures the screen. A temporary Label provides a
			// Graphics whose horizontal DPI is truncated to an int, and both are disposed right
			// after reading it.
			if (m_ScreenDpi == 0) {
				Label label = new Label();
				System.Drawing.Graphics g = label.CreateGraphics();
				m_ScreenDpi = (int) g.DpiX;
				g.Dispose();
				label.Dispose();
			}
		}

		#endregion

		/// <summary>
		/// Scales a 96-DPI value to the measured screen DPI, multiplying before dividing to keep
		/// precision. Example at 120 DPI: 10 * 120 = 1200, and 1200 / 96 = 12 (integer division
		/// drops the .5). A DPI of 0 or 96 returns n unchanged.
		/// </summary>
		public static int LogicalToScreen(int n) {
			if (m_ScreenDpi == 0) return n;
			else if (m_ScreenDpi == 96) return n;
			else return n * m_ScreenDpi / 96;
		}

		/// <summary>
		/// True when at least one bit of flag is set, so a combined flag value matches on a partial
		/// overlap.
		/// </summary>
		public bool IsFlag(AttributesFlags flag) {
			return (m_attributesFlags & flag)!=0;
		}

		public bool IsStyle(ChartStyles style) {
			return (m_chartStyleMask & style)!=0;
		}

		public bool IsChangeAllowed(AllowChanges chartStyle) {
			return (m_chartAllowChanges & chartStyle)!=0;
		}
		/// <summary>
		/// Converts only while printing with a nonzero m_nLogX, giving n * m_nLogX / ScreenDpi;
		/// otherwise n passes through. Example: n = 100, m_nLogX = 600, DPI 96 gives 60000 / 96 =
		/// 625.
		/// </summary>
		public int LogicalToPhysical(int n)
		{
			if (m_nLogX == 0)
				return n;
			else 
			{
				if ((m_flags & ScaleFlags.Print)!=0)
				{
					// Widening to long keeps the product from overflowing int before the division
					// brings it back into range.
					long num = (long) n * m_nLogX;
					return (int)(num / m_ScreenDpi);
				}
				else
					return n;
			}
		}

		/// <summary>
		/// Same rule as the int overload but without truncation: n = 10 with 600 and 96 gives 62.5
		/// here, against 62 from the int version.
		/// </summary>
		public double LogicalToPhysical(double d)
		{
			if (m_nLogX == 0)
				return d;
			else 
			{
				if ((m_flags & ScaleFlags.Print)!=0)
					return (double) d * m_nLogX / m_ScreenDpi;
				else
					return d;
			}
		}

		// property IsPrinting 

		public bool IsPrinting {
			// Tests the same Print bit that makes LogicalToPhysical convert.
			get {
				return (m_flags & ScaleFlags.Print) !=0;
			}
		}

		public bool HasFloor {
			get {
				return (m_flags & ScaleFlags.Floor) !=0;
			}
		}

		public bool EvenSpacing {
			get {
				return (m_flags & ScaleFlags.EvenSpacing) !=0;
			}
		}
	}

	#endregion

	#region Global ScaleInfo
	
	//				struct RECT 
	public struct RECT
	{
		/// <summary>
		/// Stores edges rather than a size; Width and Height are derived as right - left and bottom
		/// - top.
		/// </summary>
		public int left;
		public int top;
		public int right;
		public int bottom;

		//	constructors	--
		
		public RECT(int l, int t, int r, int b)
		{
			left = l;
			top = t;
			right = r;
			bottom = b;
		}

		// Rect routines
		
		public bool IsEmpty()
		{
			// Empty needs both pairs of edges to coincide, so (0,0,0,5) has zero width but is not
			// empty.
			return (left == right && top == bottom);
		}

		public int Width
		{
			get {
				return right - left;
			}
		}

		public int Height
		{
			get {
				return bottom - top;
			}
		}
		
		/// <summary>
		/// Each side moves outward by nx or ny, so the width grows by 2 * nx; negative values
		/// shrink the rectangle.
		/// </summary>
		public void Inflate(int nx, int ny)
		{
			left -= nx;
			right += nx;
			top -= ny;
			bottom += ny;
		}

		/// <summary>
		/// Converts edges to origin plus size: RECT(10,20,50,60) becomes Rectangle(10,20,40,40).
		/// </summary>
		public static implicit operator Rectangle(RECT r)
		{
			return new Rectangle(r.left, r.top, r.right-r.left, r.bottom-r.top);
		}

		/// <summary>
		/// Prints the raw edges in the order left, top, right, bottom, not a width and height.
		/// </summary>
		public override string ToString() {
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0},{1},{2},{3}", left, top, right, bottom);
		}


		public void SetEmpty() 
		{
			left = top = right = bottom = 0;
		}

		public void SetRect(int l, int t, int r, int b)
		{
			left = l;
			top = t;
			right = r;
			bottom = b; 
		}

		/// <summary>
		/// Both comparisons are inclusive, so points lying on the right and bottom edges count as
		/// inside.
		/// </summary>
		public bool Contains(int x, int y)
		{
			return (x >= left && x <= right && y >= top && y <= bottom);
		}

		/// <summary>
		/// Treats the four fields as margin thicknesses rather than coordinates. Margins (5,3,7,2)
		/// applied to Rectangle(10,10,100,50) give (5,7,112,55).
		/// </summary>
		public void InflateRectangle(ref Rectangle r) {
			r.X -= left;
			r.Y -= top;
			r.Width += (left + right);
			r.Height += (top + bottom);
		}

		/// <summary>
		/// Inverse of InflateRectangle: the same margins turn (5,7,112,55) back into
		/// (10,10,100,50).
		/// </summary>
		public void DeflateRectangle(ref Rectangle r) {
			r.X += left;
			r.Y += top;
			r.Width -= (left + right);
			r.Height -= (top + bottom);
		}

		/// <summary>
		/// Applies only the chosen axes, leaving the other axis's position and size untouched.
		/// </summary>
		public void DeflateRectangle(ref Rectangle r, bool bHorz, bool bVert) {
			if (bHorz) {
				r.X += left;
				r.Width -= (left + right);
			}
			if (bVert) {
				r.Y += top;
				r.Height -= (top + bottom);
			}
		}
		
		/// <summary>
		/// The sum of the edges is consistent with Equals, since equal edges always give equal
		/// hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return (left + top + right + bottom);
		}

		/// <summary>
		/// Requires the exact runtime type, so only a boxed RECT can compare equal; null or any
		/// other object gives false.
		/// </summary>
		public override bool Equals(object obj) 
		{
			if (obj != null) {
				if (this.GetType() == obj.GetType()) {
					RECT r = (RECT)obj;
					return Equals(ref r);
				}
			}
			return false;
		}


		/// <summary>
		/// Passing by ref avoids copying the struct; all four edges must match.
		/// </summary>
		public bool Equals(ref RECT r)
		{
			return (left == r.left &&
				right == r.right && 
				top == r.top && 
				bottom == r.bottom);
		}

		/// <summary>
		/// Both operators delegate to the by-ref Equals, so == and != always agree with it.
		/// </summary>
		public static bool operator ==(RECT a, RECT b)
		{
			return a.Equals(ref b);
		}

		public static bool operator !=(RECT a, RECT b)
		{
			return !a.Equals(ref b);
		}
	}

	#endregion
	
	#region  ScaleInfo

	public sealed class BarBestSize
	{
		public Size size;					// output			
		public Size sizeAvail;				// output
		public DockArea nDockPos;				// input: Position for which we want the size estimate
		public DockArea nCurrDockPos;			// input: docking position (can be None if a toolbar not yet assigned)
		public Rectangle rTotal;				// input: remaining net rectangle to share
		public IGraphicsEx gx;					// for measuring
		public bool printing;
	}
	#endregion


	#region  EventArgs used by LayoutManager

	//							class BarLayoutEventArgs

	public sealed class BarLayoutEventArgs : EventArgs
	{
		#region Data Members

		public IAdornment m_adornment;
		public IAdornmentHost m_host;
		public Rectangle m_rect;
		public Rectangle m_rectBack;
		public Rectangle m_rectFull;
		public Rectangle m_rectDraw;
		public IGraphicsEx m_gx;
		public Rectangle m_rectLastBar;
		public Rectangle m_rectLastBarClient;
		public bool m_bCalcDraw;
		public bool m_bFixDraw;
		public LayoutFlag m_flags;

		#endregion

		#region constructors

		/// <summary>
		/// All three working rectangles start as r, and both bool flags start true, so a layout
		/// pass is still pending.
		/// </summary>
		public BarLayoutEventArgs(IAdornment adornment, IAdornmentHost host, ref Rectangle r, IGraphicsEx gx, LayoutFlag flags)
		{
			m_adornment = adornment;
			m_host = host;
			m_rectDraw = r;
			m_rect = r;
			m_rectFull = r;
			m_gx = gx;
			m_bFixDraw = true;
			m_bCalcDraw = true;
			m_flags = flags;
		}

		#endregion

		/// <summary>
		/// Fixes the draw rectangle to the current m_rect before calling the adornment. Because
		/// m_rect is passed by ref, RecalcLayout may change it, while m_rectDraw keeps the value
		/// from before the call.
		/// </summary>
		internal void UpdateLayout() {
			m_rectDraw = m_rect;
			m_bCalcDraw = false;
			if (m_bFixDraw && m_adornment != null) {
				Rectangle r = m_rect;
				m_adornment.RecalcLayout(AdornmentItem.Self, ref m_rect, ref r, 1);
			}
		}

	}

	/// <summary>
	/// Dispose releases only the separator pens, brushBack and brushTextDisabled; fontText,
	/// brushText and painterBack are not disposed here. Because this is a struct, Dispose clears
	/// the fields only on the copy it is called on.
	/// </summary>
	public struct CommandPaint : IDisposable
	{
		//	Data Members	--

		public IPainter painterBack;
		public Brush brushBack;	
		public Pen penSeparatorDark;
		public Pen penSeparatorLight;
		public Brush brushText;
		public SolidBrush brushTextDisabled;
		public Font fontText;
		public int xGapText;
		public CommandStyles cmdStyle;
		public int imageGap;

		/// <summary>
		/// A painter takes precedence; brushBack is used only when no painter is set.
		/// </summary>
		public void DrawBackground(IGraphicsEx gx, Rectangle r)
		{
			if (painterBack != null)
				painterBack.Paint(gx, r);
			else 
				gx.FillRectangle(brushBack, r);
		}

		/// <summary>
		/// Setting each field to null after disposing makes a second Dispose on the same copy do
		/// nothing.
		/// </summary>
		public void Dispose()
		{
			if (penSeparatorDark != null) {
				penSeparatorDark.Dispose();
				penSeparatorDark = null;
			}
			if (penSeparatorLight != null) {
				penSeparatorLight.Dispose();
				penSeparatorLight = null;
			}
			if (brushBack != null) {
				brushBack.Dispose();
				brushBack = null;
			}
			if (brushTextDisabled != null) { 
				brushTextDisabled.Dispose();
				brushTextDisabled = null;
			}
		}
	}
	#endregion

	#region ButtonList EventArgs

	//						class DrawItemCmdEventArgs

	public class DrawItemCmdEventArgs : EventArgs 
	{
		/// <summary>
		/// Every field is set once in the constructor and exposed read-only.
		/// </summary>
		Graphics g;
		int nIndex;
		Rectangle rect;
		DrawItemCmdState nState;
		int nSubIndex;
		int nParam;
		Font font;

		public DrawItemCmdEventArgs(Graphics g, Font font, Rectangle r, int nIndex, DrawItemCmdState nState, int nSubIndex, int nParam)
		{
			this.g = g;
			this.nIndex = nIndex;
			this.rect = r;
			this.nState = nState;
			this.nSubIndex = nSubIndex;
			this.nParam = nParam;
			this.font = font;
		}

		public Graphics Graphics {
			get {
				return g;
			}
		}

		public int Index 
		{
			get {
				return nIndex;
			}
		}

		public Rectangle Bounds {
			get {
				return rect;
			}
		}

		public DrawItemCmdState State {
			get {
				return nState;
			}
		}

		public int SubIndex {
			get {
				return nSubIndex;
			}
		}

		public int Param {
			get {
				return nParam;
			}
		}

		public Font Font {
			get {
				return font;
			}
		}
	}

	//						class MeasureItemCmdEventArgs

	public sealed class MeasureItemCmdEventArgs : EventArgs
	{
		/// <summary>
		/// ItemWidth and ItemHeight start at 0 and are the only settable values, so handlers report
		/// their measurements through them.
		/// </summary>
		Graphics g;
		int nItemIndex;
		int nItemWidth;
		int nItemHeight;
		/// <summary>
		/// Internal rather than private, so code in the same assembly can read or replace the font
		/// without a public setter.
		/// </summary>
		internal Font itemFont;
		int nSubIndex;

		public MeasureItemCmdEventArgs(Graphics g, Font font, int nIndex, int nSubIndex)
		{
			this.g = g;
			this.nItemIndex = nIndex;
			this.itemFont = font;
			this.nSubIndex = nSubIndex;
		}

		public Graphics Graphics {
			get {
				return g;
			}
		}

		public int Index {
			get {
				return nItemIndex;
			}
		}

		public int ItemWidth {
			get {
				return nItemWidth;
			}

			set {
				nItemWidth = value;
			}
		}

		public int ItemHeight {
			get {
				return nItemHeight;
			}

			set {
				nItemHeight = value;
			}
		}

		public Font Font {
			get {
				return itemFont;
			}
		}

		public int SubIndex {
			get {
				return nSubIndex;
			}
		}
	}

	//						class RenderItemCmdEventArgs

	public sealed class RenderItemCmdEventArgs : EventArgs
	{
		/// <summary>
		/// All properties are settable and start as null or 0 until a handler fills them.
		/// </summary>
		private string html;
		private int nItemIndex;
		private int nSubIndex;
		private string strImageName;

		public RenderItemCmdEventArgs() {}
		
		public string InnerHtml {
			get {
				return html;
			}
			
			set {
				html = value;
			}
		}

		public int Index {
			get {
				return nItemIndex;
			}
			
			set {
				nItemIndex = value;
			}
		}
		public int SubIndex {
			get {
				return nSubIndex;
			}

			set {
				nSubIndex = value;
			}
		}

		public string ImageName
		{

			get {
				return strImageName;
			}
	

			set {
				strImageName = value;
			}
		}
	}
	#endregion

	#region SeriesIndex

	//					class SeriesPointIndex
	//						
	public sealed class SeriesPointIndex													
	{
		/// <summary>
		/// SeriesInternal returns this value when series is negative.
		/// </summary>
		public enum InternalEnum {
			All = 0
		}
		
		//	Data Members	--

		public int series;
		public int point;
		/// <summary>
		/// Not part of Equals or GetHashCode, so two indexes that differ only here compare equal.
		/// </summary>
		public bool inBetween;

		//	Constructors	--

		public SeriesPointIndex(int series, int point)
		{
			this.series = series;
			this.point = point;
		}

		// Exposed API	--

		public override bool Equals(object obj) 
		{ 
			// A null or non-SeriesPointIndex argument yields false; otherwise only series and
			// point are compared.
			SeriesPointIndex _other = obj as SeriesPointIndex;
			return (_other != null && _other.series == series && _other.point == point);
		}

		public override int GetHashCode() {
			// Example: series 2, point 5 gives 2 * 65535 + 5 = 131075.
			return series * 65535 + point;
		}

		/// <summary>
		/// Returns a boxed int for series &gt;= 0 and InternalEnum.All for negatives, so callers
		/// can tell the two cases apart by type. For example, -1 yields All.
		/// </summary>
		public object SeriesInternal
		{
			get {
				if (series >= 0)
					return series;
				else
					return SeriesPointIndex.InternalEnum.All;
			}
		}
	}
	#endregion
}

namespace DravoTec.WinForms.Internal 
{
	#region SectionAttributes

	//					struct SectionAttributes

	public struct SectionAttributes : IDisposable {

		// Data Members
		
		public Font font;
		public DrawText drawText;
		public Color colorInterlaced;
		public bool showGrid;
		public Pen penGrid;							
		public TickMark tickMark;
		public bool major;
		public bool interlaced;
		public bool dashLine;

		// Different surface Initializations
				
		public void ReadGridInfo(PaintMarkBase pms, GridLine gridLine, HighlightState highlightState) 
		{
			// Forwards the grid line's own tick mark and visibility to the general line reader.
			ReadLineInfo(pms, gridLine, gridLine.TickMark, gridLine.Visible, highlightState);
		}

		public void ReadLineInfo(PaintMarkBase pms, Line line, TickMark tick, bool visible, HighlightState highlightState) 
		{
			tickMark = tick;
			showGrid = visible;
			penGrid = pms.CreatePenWithDimming(line, highlightState);
			// Dashing is recorded only when 3D display is on and the created pen is not solid.
			dashLine = (pms.IsFlag(AttributesFlags.Show3D) && !ChartUtils.IsSolidPen(penGrid));
		}

		public void Dispose() 
		{
			// Releases the font, text drawer and grid pen and sets each to null; the colour, tick
			// mark and bools own no resources.
			if (font != null) { 
				font.Dispose();
				font = null;
			}
			if (drawText != null) {
				drawText.Dispose();
				drawText = null;
			}
			if (penGrid != null) {
				penGrid.Dispose();
				penGrid = null;
			}
		}
	}
	#endregion

	#region Arguments for Events
	//			class DataChangedEventArgs

	public class DataChangedEventArgs : EventArgs
	{
	}

	#endregion

}

namespace DravoTec.WinForms.Internal
{
	#region CoDesigner

	internal struct DesignerHelpers {
		// Internal Methods - Used by the CoDesigner

		// ExtractSegment - - - - - - -  - - - - - - - - - - - - - - -
		// Returns the text that follows the given prefix (or the start of the
		// string when no prefix is given) up to the terminator character.

		internal static string ExtractSegment(string source, string prefix, char terminator) {
			// Example: source "a=1;b=2;", prefix "b=", terminator ';' gives "2". A missing prefix
			// returns an empty string, and a missing terminator returns everything after the
			// start.
			int start;
			int end;
			if (prefix != null) {
				start = source.IndexOf(prefix);
				if (start == -1) {
					return string.Empty;
				}
				start = start + prefix.Length;
			}
			else {
				start = 0;
			}
			end = source.IndexOf(terminator, start);
			if (end != -1) {
				return source.Substring(start, end - start);
			}
			return source.Substring(start);
		}

		// NotifyChanged - - - -  - - - - - - - - - - - - - - - - - - -
		// Encapsulates the call(s) to notify the Visual Studio Designer that a component
		// has been changed.  The chart is assigned to the component's Chart property
		// between the OnComponentChanging/OnComponentChanged calls:

		internal static void NotifyComponentsChanged(IComponent[] components, object chart) {
			// For each component, the change service is used only if the component is sited.
			// Changing and Changed bracket the property set so the designer sees the modification.
			// Components without a settable Chart property throw MissingMethodException, which is
			// swallowed, so they still receive both notifications and a refresh.
			for (int i = 0; i < components.Length; i = i + 1) {
				IComponent component = components[i];
				IComponentChangeService changeService = null;
				if (component.Site != null) {
					changeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				}
				if (changeService != null) {
					changeService.OnComponentChanging(component, null);
				}
				try {
					component.GetType().InvokeMember("Chart", BindingFlags.SetProperty, null, component, new object[] { chart });
				}
				catch (MissingMethodException) {
				}
				if (changeService != null) {
					changeService.OnComponentChanged(component, null, null, null);
				}
				// Makes cached property descriptors be re-read after the change.
				TypeDescriptor.Refresh(component);
			}
		}

		// GetDesignerType - - - -  - - - - - - - - - - - - - - - - - - -
		// This function obtains a Designer type from the DravoTec.Designer assembly.  We
		// use this function to get UITypeEditors, UIDesigners from the DravoTec.Designer
		// assembly which is a separate assembly.

		public static System.Type LoadDesignerType(string typeName) {
			// The assembly is cached after the first successful load. Any exception is swallowed
			// and null is returned, and because the cache stays null after a failure, the next
			// call tries loading again.
			try {
				if (designerAssembly == null) {
					designerAssembly = Assembly.Load("DravoTec.Designer, Version=7.0.2755.19355");
				}

				if (designerAssembly != null) {
					// Type names are resolved inside the DravoTec.Designer namespace, so callers
					// pass only the short name.
					return designerAssembly.GetType("DravoTec.Designer." + typeName);
				}
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// Cache shared by all callers of LoadDesignerType.
		/// </summary>
		private static System.Reflection.Assembly designerAssembly;

		// Constants.  These are objects and constant values used by the Designer
		// and are shared across one or more designers in the DravoTec Designer library:

		internal const double MaxDoubleValue = double.MaxValue;
	}
	#endregion

	#region  Attributes

	//						class NoDocCollectionAttribute

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NoDocCollectionAttribute : Attribute {
		/// <summary>
		/// Carries no data; only its presence on a property matters.
		/// </summary>
		public NoDocCollectionAttribute() {
		}
	}
	#endregion
}
