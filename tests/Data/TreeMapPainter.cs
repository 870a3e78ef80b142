using System;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Data.Tests
{
	/// <summary>
	/// Drives a gallery's Paint the way the chart's series painter does for one series, into a
	/// bitmap: the cursor starts on the first point with m_lastPoint on the last one, BeginLoop
	/// reads the current value (m_dMarkerValue, m_hidden), SelectPoint takes the point's colour,
	/// EndLoop moves the cursor on, and m_dTotalSeries is the series total the chart's data gives.
	/// Each point is filled in a colour of its own and outlined in black, so the areas a gallery
	/// gives the points can be counted in the bitmap.
	/// </summary>
	internal sealed class TreeMapPainter : PaintMarkBase, IDisposable
	{
		public static readonly Color[] PointColors =
		{
			Color.FromArgb(200, 0, 0), Color.FromArgb(0, 160, 0), Color.FromArgb(0, 0, 200),
			Color.FromArgb(200, 200, 0), Color.FromArgb(0, 200, 200), Color.FromArgb(200, 0, 200),
			Color.FromArgb(120, 60, 0), Color.FromArgb(60, 0, 120),
		};

		private sealed class Scale : ScaleInfoBase
		{
			public override Rectangle[] GetMarginsArray() { return new Rectangle[0]; }
			public override bool UseXData { get { return false; } }
			public override void ScrollDataTo(int position) { }
			public override void GetSeriesRange(int seriesIndex, out int seriesStart, out int seriesCount)
			{
				seriesStart = seriesIndex;
				seriesCount = 1;
			}
		}

		private readonly Graphics graphics;

		public TreeMapPainter(IData data, Bitmap bitmap, Rectangle plot)
		{
			Bitmap = bitmap;
			graphics = Graphics.FromImage(bitmap);
			graphics.Clear(Color.White);
			m_gx = new GraphicsEx(graphics);
			m_scaleInfo = new Scale();
			m_scaleInfo.m_data = data;
			m_rcChart = plot;
			m_currentSeries = m_firstSeries = m_lastSeries = 0;
			m_currentPoint = m_firstPoint = 0;
			m_lastPoint = data.Points - 1;
			m_pointSign = 1;
			m_seriesSign = 1;
			m_nValues = data.Points;
			m_penBorder = new Pen(Color.Black);
			m_brushFill = new SolidBrush(Color.Gray);
		}

		public Bitmap Bitmap { get; private set; }

		public void Dispose()
		{
			graphics.Dispose();
			m_penBorder.Dispose();
			m_brushFill.Dispose();
		}

		public override void InitPercentageLabel(out PercLabelInfo info)
		{
			info = null;
			double max, min;
			m_dTotalSeries = m_scaleInfo.m_data.GetSeriesTotal(m_currentSeries, out max, out min);
		}

		public override void BeginLoop()
		{
			m_dMarkerValue = m_dValue = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
			m_hidden = m_scaleInfo.m_data.IsHidden(m_currentSeries, m_currentPoint);
		}

		public override void EndLoop(int firstSweep, int lastSweep)
		{
			m_previousPoint = m_currentPoint;
			if (lastSweep != 0 && m_currentPoint != m_lastPoint)
				m_currentPoint += m_pointSign;
		}

		public override bool SelectPoint(int series, int point, bool highlight)
		{
			m_brushFill.Dispose();
			m_brushFill = new SolidBrush(PointColors[point % PointColors.Length]);
			return true;
		}

		public override void CreateGDIObjects(bool onlyChanged) { }
		public override void SelectSeriesPointUIObject(int series, int point) { }
		public override void SelectSeriesPointUIObject(int series, int point, bool inBetween) { }
		public override void SelectSeriesUIObject(int series) { }
		public override void SelectPointUIObject(int point) { }
		public override bool DetectCheck() { return false; }
		public override void ResetDetect() { }

		// Not called by the gallery under test.
		public override AttributesBase Attributes { get { throw new NotSupportedException(); } }
		public override Color InsideColor { get { throw new NotSupportedException(); } }
		public override int SelectSeries(int series) { throw new NotSupportedException(); }
		public override int GetReqSeries(int series) { throw new NotSupportedException(); }
		public override int GetMarkerPos(int mId, int pIdx, out double val) { throw new NotSupportedException(); }
		public override void GetPointPos() { throw new NotSupportedException(); }
		public override void ApplyHighlight(HighlightState state) { throw new NotSupportedException(); }
		public override bool DimOrHighlight(int series, int point, bool inBetween) { throw new NotSupportedException(); }
		public override Color DimmedColor(Color color) { throw new NotSupportedException(); }
		public override Color PrimaryElementColor() { throw new NotSupportedException(); }
		public override Color SecondaryElementColor() { throw new NotSupportedException(); }
		public override Pen CreatePen(Line line, ElementColor elemColor) { throw new NotSupportedException(); }
		public override Pen CreatePenWithDimming(Line line, HighlightState highlighted) { throw new NotSupportedException(); }
		public override Pen CreateBorderPen(Color borderColor, BorderEffect borderEffect, out bool canBeNotDisposed) { throw new NotSupportedException(); }
		public override void DrawMarker(int cx, int cy, int z) { throw new NotSupportedException(); }
		public override void DrawMarker(int cx, int cy, int z, int radius) { throw new NotSupportedException(); }
		public override void PaintCurrentPointLabel(Point position, bool isCaption) { throw new NotSupportedException(); }
		public override void PaintPointLabel(DrawText area, string labelString, Point origin) { throw new NotSupportedException(); }
		public override string GetPointLabelFromEvent(Axis axis, string labelRead, int series, int point) { throw new NotSupportedException(); }
		public override string GetAxisLabelFromEvent(Axis axis, string fmtStr) { throw new NotSupportedException(); }
		public override string GetPercentageLabel(PercLabelInfo info, double value) { throw new NotSupportedException(); }

		/// <summary>Pixels of each point's colour, and the box around them.</summary>
		public int[] CountPixels(int points, out Rectangle[] bounds)
		{
			int[] counts = new int[points];
			int[] minX = new int[points], minY = new int[points], maxX = new int[points], maxY = new int[points];
			for (int i = 0; i < points; i++) { minX[i] = minY[i] = int.MaxValue; maxX[i] = maxY[i] = -1; }
			for (int y = 0; y < Bitmap.Height; y++)
				for (int x = 0; x < Bitmap.Width; x++)
				{
					int argb = Bitmap.GetPixel(x, y).ToArgb();
					for (int i = 0; i < points; i++)
						if (PointColors[i].ToArgb() == argb)
						{
							counts[i]++;
							minX[i] = Math.Min(minX[i], x); maxX[i] = Math.Max(maxX[i], x);
							minY[i] = Math.Min(minY[i], y); maxY[i] = Math.Max(maxY[i], y);
						}
				}
			bounds = new Rectangle[points];
			for (int i = 0; i < points; i++)
				bounds[i] = counts[i] == 0 ? Rectangle.Empty : Rectangle.FromLTRB(minX[i], minY[i], maxX[i] + 1, maxY[i] + 1);
			return counts;
		}
	}
}
