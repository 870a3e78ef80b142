/*
 * State of the series painter that only the painter itself uses (the state shared with the
 * galleries lives in PaintMarkBase), and the small members other parts of the chart call on it:
 * legend drawing, highlight colours and the background colours.
 */
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesPainter : PaintMarkBase
	{
		#region Fields

		private Chart chart;
		private IAmbient chartView;

		// attributes of the pass: the chart-wide copy and the one of the current series
		private AttributesBase attributes;
		private AttributesBase activeAttributes;
		private MultiFlag multiMask;
		private MultiFlag accumulatedMultiMask;
		private bool axisAttributesApplied;
		private bool hasPointAttributes;
		private bool isLinearX;
		private bool needsRedraw;
		private bool m_connectedMarkers;
		// stacked or multi-stacked chart: hit testing checks every series at a point
		private bool isStacked;
		// whether a hit element stands for the selected item
		private bool isSelectedHit;

		// panes
		private PaneCollection panes;
		private PaneData[] paneData;

		// cached GDI objects
		private LineInfo borderInfo;
		private Color brushColorFrom;
		private Color brushColorTo;
		private FillMode brushedFillMode;
		private Pen cachedPen;
		private Brush cachedBrush;
		private Brush labelBackBrush;
		private Pen labelBorderPen;
		// set when the label brush and pen belong to someone else and must not be disposed
		private object sharedLabelObjects;
		private IPointLabelRenderer pointLabelRenderer;
		private PointLabelOrganizer pointLabelOrganizer;
		private IConnectedMarkerPainter connectedMarkerPainter;
		private IEngine3D savedEngine3D;
		// loaded once and shared by every painter
		private static Image watermarkImage;

		// highlighting
		private SeriesPointInfo seriesPointInfo;
		private SeriesPointInfo highlightArgs = new SeriesPointInfo();

		/// <summary>
		/// Draws point labels itself instead of the painter (with the clearance of the marker).
		/// </summary>
		private interface IPointLabelRenderer
		{
			void Draw(DrawText area, string text, Point origin, int markerOffset, Font font, Brush backBrush, Pen borderPen);
		}

		/// <summary>
		/// Paints the markers of connected galleries after the lines, so lines never cover them.
		/// </summary>
		private interface IConnectedMarkerPainter
		{
			void PaintMarkers(IGraphicsEx gx, bool connected);
		}

		/// <summary>
		/// The graphics the pass draws on; hit detection swaps in a one-pixel bitmap.
		/// </summary>
		private IGraphicsEx graphics
		{
			get { return m_gx; }
			set { m_gx = value; }
		}

		#endregion

		#region Colours

		/// <summary>
		/// Background colour of the chart.
		/// </summary>
		private Color BackColor
		{
			get { return chartView.GetElementColor(ElementColor.ElementColorChartBackground); }
		}

		/// <summary>
		/// Colour inside the plot area.
		/// </summary>
		public override Color InsideColor
		{
			get { return chartView.GetElementColor(ElementColor.ElementColorPlotBackground); }
		}

		#endregion

		#region Highlighting

		/// <summary>
		/// Highlight states of axis elements are resolved only on screen, where pixels map one to
		/// one; printed output is drawn in the normal state.
		/// </summary>
		internal bool IsUniformScaling()
		{
			return IsHighlightActive && !m_scaleInfo.IsPrinting;
		}

		#endregion

		#region Legend

		/// <summary>
		/// Prepares the painter for drawing legend samples: the attributes of the pass are set up
		/// as for a paint without axes, and the legend's own colours are not highlighted.
		/// </summary>
		internal void InitLegend(bool axis)
		{
			InitializePaint(axis);
			m_hidden = false;
			m_bPaint = true;
			m_clippedFlags = m_clippedFlagsLast = Outside.None;
		}

		/// <summary>
		/// Draws the sample of the current series in a legend: a short line with the series pen
		/// and its marker when drawLine is set (line galleries), otherwise a filled square.
		/// </summary>
		internal void DrawLegendLine(int x, int y, int radius, int lineHeight, bool drawLine)
		{
			if (drawLine)
			{
				int half = System.Math.Max(radius * 2, 4);
				if (m_penBorder != null)
					m_gx.DrawLine(m_penBorder, x - half, y, x + half, y);
				if ((m_dwTypeProp & GalleryProp.Marker) != 0 && m_attributesThis.markerShape != MarkerShape.None)
				{
					bool show3D = (m_attributesThis.flags & AttributesFlags.Show3D) != 0;
					m_attributesThis.flags &= ~AttributesFlags.Show3D;
					DrawMarker(x, y, 0, radius);
					if (show3D)
						m_attributesThis.flags |= AttributesFlags.Show3D;
				}
				return;
			}
			Rectangle box = new Rectangle(x - radius, y - radius, radius * 2, radius * 2);
			if (m_brushFill != null)
				m_gx.FillRectangle(m_brushFill, box);
			if (m_penBorder != null && !m_bDetecting)
				m_gx.DrawRectangle(m_penBorder, box);
		}

		#endregion
			#region Bands

		/// <summary>
		/// The vertical counterpart of FillHorizontalBand: fills the band between the x pixels
		/// left and right on the back wall of every pane and, in 3D, on the floor.
		/// </summary>
		private void FillVerticalBand(Brush brush, int left, int right)
		{
			Point3D[] wall = new Point3D[4];
			Point3D[] floor = new Point3D[4];
			int zWall = m_scaleInfo.m_zWall;
			wall[3].z = (wall[2].z = (wall[1].z = (wall[0].z = zWall)));
			floor[1].z = (floor[2].z = 0);
			floor[0].z = (floor[3].z = m_scaleInfo.m_zMax);
			floor[0].x = (floor[1].x = (wall[0].x = (wall[3].x = left)));
			floor[2].x = (floor[3].x = (wall[1].x = (wall[2].x = right)));
			using (Pen pen = new Pen(brush))
			{
				PaneRectangleEnumerator paneRects = new PaneRectangleEnumerator(m_scaleInfo.m_bHorizontal ? null : panes, m_scaleInfo);
				foreach (Rectangle rectangle in paneRects)
				{
					// Inset by one pixel so the band stays inside the pane's top and bottom edges.
					wall[0].y = (wall[1].y = rectangle.Top + 1);
					wall[2].y = (wall[3].y = rectangle.Bottom - 1);
					m_engine3D.Polygon3D(m_gx, wall, 4, brush, pen);
				}
			}
			if (IsFlag(AttributesFlags.Show3D))
			{
				int y = m_scaleInfo.HasFloor ? m_scaleInfo.m_rcChart.bottom : m_scaleInfo.m_rcChart.top;
				floor[3].y = (floor[2].y = (floor[1].y = (floor[0].y = y)));
				m_engine3D.Plane(m_gx, floor, 4, brush, null);
			}
		}

		#endregion

		private partial class PaneRectangleEnumerator
		{
			private PaneCollection panes;
			private ScaleInfoBase scaleInfo;
			private int count;
			private int index;
			private Pane currentPane;
			private Rectangle currentBounds;
		}
	}
}
