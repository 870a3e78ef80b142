/*
 * Base of every series painter. It holds the state of one paint or hit-detection pass: the
 * graphics wrapper, the 3D engine, the scale info, the axes, the working attributes of the
 * current series/point, the cursor (current, first, last, previous series and point), the pixel
 * position of the current marker and the GDI objects the galleries draw with. The galleries
 * (IGalleryType) read these fields directly and call back the virtual methods, which the
 * concrete painter (SeriesPainter) implements.
 */
using System;
using System.Drawing;
using System.Globalization;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal
{
	public abstract class PaintMarkBase
	{
		#region Pass state

		// Graphics and 3D
		public IGraphicsEx m_gx;
		public GraphicsEx m_gxUtil;
		public IEngine3D m_engine3D;
		public ScaleInfoBase m_scaleInfo;
		public PaintBar m_wPaintBar;
		public CultureInfo m_culture;
		public bool m_rotatedView;
		public AxesStyle m_axesStyle;

		// Attributes and flags
		public AttributesBase m_attributesThis;
		public PaintMarkFlags m_flags;
		public GalleryProp m_dwTypeProp;
		public ChartStyles m_dwTypeExVal;
		public MultiFlag m_dwMultiMask;
		public ACCUMFLAG m_nAccumulate;
		public int m_nValidated;
		public int m_nDepthVal;

		// Axes and rectangles
		public Axis m_axisX;
		public Axis m_axisY;
		public Rectangle m_rcChart;
		public Rectangle m_rcThisPane;
		public Region m_regionClip;
		public Region m_regionFull;

		// Cursor
		public int m_currentSeries;
		public int m_currentPoint;
		public int m_firstSeries;
		public int m_lastSeries;
		public int m_firstPoint;
		public int m_lastPoint;
		public int m_previousSeries;
		public int m_previousPoint;
		public int m_seriesSign;
		public int m_pointSign;
		public int m_nValues;
		public bool m_bFirst;
		public bool m_bAxis;
		public int m_currentSeriesAttributes;

		// Clusters, depth and side by side
		public int m_nCluster;
		public int m_nThisCluster;
		public int m_nDepth;
		public int m_nSide;
		public int m_nSideBySide;
		public int m_zDist;
		public int m_zWidth;

		// Values of the current point
		public double m_dValue;
		public double m_dXValue;
		public double m_dMarkerValue;
		public double m_iniValue;
		public double m_fZero;
		public double m_dAcumMax;
		public double m_dAcumMin;
		public double m_dTotalValue;
		public double m_dTotalValueP;
		public double m_dTotalValueN;
		public double m_dTotalSeries;
		public double m_dTotalSeriesP;
		public double m_dTotalSeriesN;
		public double m_minX;
		public double m_maxX;
		public double m_minY;
		public double m_maxY;

		// Pixel positions of the current point
		public Point3D m_p3DMarker;
		public int m_xyIndex;
		public int m_xyValue;
		public int m_xyLastIndex;
		public int m_xyLastValue;
		public int m_xyZero;
		public int m_xyDist;
		public int m_xyWidth;
		public int m_minXPix;
		public int m_maxXPix;
		public int m_minYPix;
		public int m_maxYPix;
		public Outside m_clippedFlags;
		public Outside m_clippedFlagsLast;
		public bool m_hidden;
		public bool m_hiddenLast;
		public int m_hiddenCount;
		public bool m_bPaint;
		public bool m_bConnected;
		public bool m_bBorders;
		public MarkerShape m_nOriginalMarkerShape;

		// GDI objects of the current point
		public Brush m_brushFill;
		public Brush m_brushClipped;
		public Pen m_penBorder;
		public Pen m_penMarker;
		public Pen m_penMarkerLeft;
		public Font m_markerFont;
		public Font m_labelFont;

		// Point labels
		public DrawText m_udtLabels;
		public DrawText m_udtLabelsInvert;
		public StringAlignment m_labelsAlignment;
		public StringAlignment m_labelsLineAlignment;
		public Point m_labelOffset;
		public Point m_labelOffsetUser;
		public int m_cyLabel;

		// Hit detection
		public bool m_bDetecting;
		public bool m_bHitMarker;
		public Bitmap m_bitmapDetect;
		public int m_xDetect;
		public int m_yDetect;

		// Highlighting
		public IHighlightManager m_highlightManager;
		public HighlightModes m_modeHighlight;
		public HighlightState m_highlightState;
		public int m_highlightedSeries;

		#endregion

		#region Flag helpers

		/// <summary>
		/// Tests a flag of the working attributes of the current series.
		/// </summary>
		public bool IsFlag(AttributesFlags flag)
		{
			return m_attributesThis != null && (m_attributesThis.flags & flag) != 0;
		}

		/// <summary>
		/// Tests whether an attribute varies between series or points in this pass.
		/// </summary>
		public bool IsMulti(MultiFlag flag)
		{
			return (m_dwMultiMask & flag) != 0;
		}

		/// <summary>
		/// Tests a chart style of this pass (the chart's extra style plus the styles the painter
		/// forces, such as Monochrome).
		/// </summary>
		public bool IsStyle(ChartStyles style)
		{
			return (m_dwTypeExVal & style) != 0;
		}

		/// <summary>
		/// The attributes shared by the whole chart in this pass.
		/// </summary>
		public AttributesBase AttributesGlobal
		{
			get { return Attributes; }
		}

		#endregion

		#region Virtual interface

		public abstract AttributesBase Attributes { get; }
		public abstract Color InsideColor { get; }

		public abstract void BeginLoop();
		public abstract void EndLoop(int firstSweep, int lastSweep);
		public abstract int SelectSeries(int series);
		public abstract bool SelectPoint(int series, int point, bool highlight);
		public abstract int GetReqSeries(int series);
		public abstract void CreateGDIObjects(bool onlyChanged);
		public abstract int GetMarkerPos(int mId, int pIdx, out double val);
		public abstract void GetPointPos();

		public abstract void ApplyHighlight(HighlightState state);
		public abstract bool DimOrHighlight(int series, int point, bool inBetween);
		public abstract Color DimmedColor(Color color);
		public abstract Color PrimaryElementColor();
		public abstract Color SecondaryElementColor();

		public abstract Pen CreatePen(Line line, ElementColor elemColor);
		public abstract Pen CreatePenWithDimming(Line line, HighlightState highlighted);
		public abstract Pen CreateBorderPen(Color borderColor, BorderEffect borderEffect, out bool canBeNotDisposed);

		public abstract void DrawMarker(int cx, int cy, int z);
		public abstract void DrawMarker(int cx, int cy, int z, int radius);

		public abstract void PaintCurrentPointLabel(Point position, bool isCaption);
		public abstract void PaintPointLabel(DrawText area, string labelString, Point origin);
		public abstract string GetPointLabelFromEvent(Axis axis, string labelRead, int series, int point);
		public abstract string GetAxisLabelFromEvent(Axis axis, string fmtStr);
		public abstract void InitPercentageLabel(out PercLabelInfo info);
		public abstract string GetPercentageLabel(PercLabelInfo info, double value);

		public abstract void SelectSeriesPointUIObject(int series, int point);
		public abstract void SelectSeriesPointUIObject(int series, int point, bool inBetween);
		public abstract void SelectSeriesUIObject(int series);
		public abstract void SelectPointUIObject(int point);

		public abstract bool DetectCheck();
		public abstract void ResetDetect();

		#endregion
	}
}
