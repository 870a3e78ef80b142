/*
 * Paints a surface chart as filled colour bands: each grid cell spans the current point, the same
 * series' previous point and two values saved from neighbouring calls, and is clipped into
 * horizontal slabs between successive Y step levels. The interface Paint is called once per point
 * and keeps per-series state in lastPoints, lastY, stepCount and cachedEdgePen, which the m_bFirst
 * call and the first-series/first-point call set up. Band colours come from a ColorBlender or from
 * the user's Colors array, and the legend walks the same bands as items. SineGalleryDesign
 * produces sine/cosine sample data for design time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.ComponentModel.Design.Serialization;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Galleries
{
	#region Surface (Galery)

	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.2755.19355", typeof(CodeDomSerializer))]
	public sealed class Surface : IGalleryType, IRequiresAmbient, IPersistable, ILegendItemCollection
	{
		#region private stuff.

		IAmbient ambient;
		/// <summary>
		/// One saved pixel point per series plus an extra slot, overwritten as each point is
		/// painted so the next point can form a cell with it.
		/// </summary>
		Point[] lastPoints = null;
		/// <summary>
		/// Y that the previous call read from its slot before overwriting it; used as the back
		/// corner of the next cell.
		/// </summary>
		int lastY = 0;
		ColorBlender colorBlender;
		/// <summary>
		/// Number of colour bands, ceil((maxY - minY) / step), set on the m_bFirst call.
		/// </summary>
		int stepCount = 0;
		/// <summary>
		/// Owned by this class and disposed in Reset; null when neither grid nor contour lines are
		/// shown.
		/// </summary>
		Pen cachedEdgePen = null;
		string designString = null;

		#endregion

		#region public properties / static
		Color[] colors = null;
		bool showContourLines = false;
		bool showGridLines = false;

		public Surface()
		{
		}

		#endregion

		#region IRequiresAmbient Members

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		#endregion

		#region IPersistable Members

		void IPersistable.Serialize(bool isAmbient, IPersistBase store)
		{
			store.Serialize("ShowContourLines", ref showContourLines, false);
			store.Serialize("ShowGridLines", ref showGridLines, false);
			// Colors is replaced by whatever the store returns, so loading can swap in a new
			// array.
			colors = (System.Drawing.Color[])store.Serialize("Colors", colors, null, ObjFlags.Normal | ObjFlags.DataStoreData);
		}
		#endregion

		#region IGalleryType Members

		void IGalleryType.Reset()
		{
			if (cachedEdgePen != null) {
				cachedEdgePen.Dispose();
				cachedEdgePen = null;
			}
		}

		int IGalleryType.GetNumSeries(int chartType)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int chartType)
		{
			// The only difference for chartType 10 is that No3D is left out.
			if (chartType == 10)
				return GalleryProp.MustCluster | GalleryProp.NoDetect | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoMulti | GalleryProp.NoClip | GalleryProp.ConnectedZAxis | GalleryProp.CustomLegend;
			else
				return GalleryProp.MustCluster | GalleryProp.NoDetect | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.No3D | GalleryProp.NoMulti | GalleryProp.NoClip | GalleryProp.ConnectedZAxis | GalleryProp.CustomLegend;
		}

		object IGalleryType.GetAttr(int chartType, GalleryAttribute attr, object arg, PaintMarkBase pmb)
		{
			switch (attr) {
			case GalleryAttribute.DesignObject:
				return new SineGalleryDesign();
			case GalleryAttribute.DesignString:
				// Kept so ToString can return it instead of the fixed name.
				this.designString = arg as string;
				return null;
			default:
				return null;
			}
		}
		void IGalleryType.Paint(int chartType, PaintMarkBase pmb, out int inc, out int extra)
		{
			int x, y; // current point;
			int stepFactor;

			if (pmb.m_bFirst) {
				// Reallocated only when the series count changes, so saved points survive between
				// paints of the same layout.
				if (this.lastPoints == null || this.lastPoints.Length != pmb.m_scaleInfo.m_seriesCount + 1) {
					// last index is used for the very first value!
					this.lastPoints = new Point[pmb.m_scaleInfo.m_seriesCount + 1];
				}
				double step = GetStep(pmb.m_axisY, pmb.m_minY, pmb.m_maxY);
				// Example: minY 0, maxY 100, step 10 gives 10 bands; a step of 30 gives ceil(3.33)
				// = 4, with the last band clamped to maxY.
				stepCount = (int)Math.Abs(Math.Ceiling((pmb.m_maxY - pmb.m_minY) / step));
			}
			if (pmb.m_currentSeries == 0 && pmb.m_currentPoint == pmb.m_firstPoint) {
				Reinit(pmb.m_attributesThis.color, pmb.m_attributesThis.alternateColor, stepCount);
				if (showGridLines || showContourLines) {
					// I must clone this pen to be able to use it without altering the LegendBoxes,
					// which use the same attributes pen!
					cachedEdgePen = (Pen)pmb.m_penBorder.Clone();
				} else {
					cachedEdgePen = null;
				}
			}
			x = pmb.m_p3DMarker.x;
			// -1 marks a hidden value; the cell painter skips any cell with such a corner.
			if (pmb.m_bPaint)
				y = pmb.m_xyValue;
			else
				y = -1;
			// A cell needs a previous point and a neighbouring series, so the first series and
			// first point only record their values.
			if (pmb.m_bPaint && pmb.m_currentSeries != pmb.m_firstSeries && pmb.m_currentPoint != pmb.m_firstPoint) {
				// Picks the neighbour slot on the side the series loop came from, so walking
				// series backward reads index currentSeries + 1.
				if (pmb.m_lastSeries < pmb.m_firstSeries)
					stepFactor = -1;
				else
					stepFactor = +1;
				Paint(pmb, x, lastPoints[pmb.m_currentSeries].X, y, lastPoints[pmb.m_currentSeries].Y, lastY, lastPoints[pmb.m_currentSeries - stepFactor].Y);
			}
			// reset points;
			lastY = lastPoints[pmb.m_currentSeries].Y;
			lastPoints[pmb.m_currentSeries].X = x;
			lastPoints[pmb.m_currentSeries].Y = y;

			inc = 1;
			extra = 0;

			// After the final series and point the cached pen is released.
			if (pmb.m_currentSeries == pmb.m_lastSeries && pmb.m_currentPoint == pmb.m_lastPoint) {
				((IGalleryType)this).Reset();
			}
		}

		private void Paint(PaintMarkBase pmb, int x, int sx, int y, int sy, int sy1, int sy2)
		{
			IEngine3D engine;
			Point3D[] l1;
			Point3D[] l2;
			int direction;
			int frontZ, backZ;
			bool saddle;
			Axis y1;
			double min;
			double max;
			double value;
			double step;
			int ypix;
			int prevYPix;
			int i;// loop cursor!
			Brush brush;
			Pen pen;
			Pen edgePen;
			int index;

			// Any hidden corner leaves the whole cell unpainted.
			if (y == -1 || sy == -1 || sy1 == -1 || sy2 == -1)
				return;

			const int NumPoints = 4; // number of corners of each cell
			engine = pmb.m_engine3D;
			l1 = new Point3D[NumPoints];
			l2 = new Point3D[NumPoints * 2];

			if (pmb.m_lastSeries < pmb.m_firstSeries)
				direction = -1;
			else
				direction = 1;
			frontZ = pmb.m_p3DMarker.z + ChartUtils.GetZ(pmb.m_zDist, pmb.m_currentSeries, pmb.m_scaleInfo.m_seriesCount);
			// Example: zDist 30 with 3 series puts the back edge 30 + 10 + 1 = 41 units behind the
			// front, on the side set by direction.
			backZ = frontZ - direction * (pmb.m_zDist + pmb.m_zDist / pmb.m_scaleInfo.m_seriesCount + 1);

			l1[0].x = sx;
			l1[0].y = sy;
			l1[0].z = frontZ;
			l1[1].x = sx;
			l1[1].y = sy1;
			l1[1].z = backZ;
			l1[2].x = x;
			l1[2].y = sy2;
			l1[2].z = backZ;
			l1[3].x = x;
			l1[3].y = y;
			l1[3].z = frontZ;

			// opposite corners both above or both below the others: split the cell in two triangles
			saddle = (l1[0].y > l1[1].y && l1[0].y > l1[3].y && l1[2].y > l1[1].y && l1[2].y > l1[3].y)
				|| (l1[0].y < l1[1].y && l1[0].y < l1[3].y && l1[2].y < l1[1].y && l1[2].y < l1[3].y);

			y1 = pmb.m_axisY;
			min = pmb.m_minY;
			max = pmb.m_maxY;
			step = GetStep(y1, min, max);
			ypix = pmb.m_minYPix;
			value = min;
			// Restarts the blender each cell so band i gets the same colour in every cell.
			SetupBrush();
			for (i = 0; i < stepCount; i++) {
				brush = new SolidBrush(GetStepBrush(i));

				// Grid lines outline every band polygon with the shared pen; otherwise the outline
				// matches the fill so bands look seamless.
				if (showGridLines)
					pen = cachedEdgePen;
				else
					pen = new Pen(brush);

				if (showContourLines && !showGridLines)
					edgePen = cachedEdgePen;
				else
					edgePen = null;

				// Each band runs from the previous level to value; the top band is clamped to max.
				value += step;
				if (value > max)
					value = max;
				prevYPix = ypix;
				ypix = y1.ValueToPixel(pmb.m_scaleInfo, value);
				// Moves the lower bound one pixel past the previous band's upper bound.
				prevYPix++;

				// A saddle is drawn as two triangles sharing the 0–2 diagonal: first with corner
				// 1, then with corner 1 replaced by the front corner (x, y). Only the first three
				// entries are clipped, and corner 1 is restored at the start of each band.
				if (saddle) {
					l1[1].x = sx;
					l1[1].y = sy1;
					l1[1].z = backZ;
					index = BandClipper.Clip(l1, l2, ypix, prevYPix, NumPoints - 1);
					if (index != 0) {
						engine.Polygon3D(pmb.m_gx, l2, index, brush, pen);
						this.PaintEdges(pmb.m_gx, engine, l2, index, prevYPix, edgePen);
					}

					l1[1].x = x;
					l1[1].y = y;
					l1[1].z = frontZ;
					index = BandClipper.Clip(l1, l2, ypix, prevYPix, NumPoints - 1);
					if (index != 0) {
						engine.Polygon3D(pmb.m_gx, l2, index, brush, pen);
						this.PaintEdges(pmb.m_gx, engine, l2, index, prevYPix, edgePen);
					}
				} else {
					index = BandClipper.Clip(l1, l2, ypix, prevYPix, NumPoints);
					if (index != 0) {
						engine.Polygon3D(pmb.m_gx, l2, index, brush, pen);
						this.PaintEdges(pmb.m_gx, engine, l2, index, prevYPix, edgePen);
					}
				}

				brush.Dispose();
				// Only the pen created in this loop is disposed; cachedEdgePen stays alive until
				// Reset.
				if (!showGridLines)
					pen.Dispose();
			}
		}

		private void PaintEdges(IGraphicsEx gx, IEngine3D engine, Point3D[] l2, int index, int ypix, Pen edgePen)
		{
			// Contour lines are drawn only when grid lines are off, since grid lines already
			// outline every polygon.
			if (!showContourLines || showGridLines)
				return;

			for (int i = 0; i < index; i++) {
				// The modulo wraps the last vertex back to the first so the closing edge is
				// checked too.
				int next = (i + 1) % index;
				// Only horizontal edges lying on the band's lower bound are drawn, which traces
				// the contour at that level.
				if (l2[next].y == l2[i].y && l2[i].y == ypix)
					engine.DrawLine(gx, edgePen, l2[next].x, l2[next].y, l2[next].z, l2[i].x, l2[i].y, l2[i].z);
			}
		}

		#region Color Generation
		/// <summary>
		/// An empty or missing Colors array falls back to blending between the series colours.
		/// </summary>
		private bool UseColorBlender {
			get { return this.colors == null || this.colors.Length == 0; }
		}
		private void Reinit(Color fillColor, Color alternateColor, int stepCount)
		{
			if (this.UseColorBlender) {
				if (alternateColor.IsEmpty) {
					// Without an alternate colour a second blend end is derived from the fill
					// colour.
					alternateColor = ChartUtils.Lerp(fillColor, 0f);
				}
				this.colorBlender = new ColorBlender(fillColor, alternateColor, stepCount);
			}
		}

		private void SetupBrush()
		{
			if (this.UseColorBlender) {
				this.colorBlender.StartBlending();
			}
		}

		private Color GetStepBrush(int seriesIndex)
		{
			Color color;

			if (this.UseColorBlender) {
				return this.colorBlender.NextColor();
			} else {
				// Colours cycle by band: with 3 colours band 4 uses colors[1]; an empty entry
				// takes the ambient default colour for that slot.
				color = this.colors[seriesIndex % this.colors.Length];
				if (color.IsEmpty) {
					color = ambient.GetDefaultSeriesColor(seriesIndex % this.colors.Length);
				}
				return color;
			}
		}
		#endregion

		/// <summary>
		/// Sign carries meaning: positive is a user-set step kept as is; zero or negative is an
		/// automatic step recomputed on every GetStep call.
		/// </summary>
		private double step = 0;
		private double GetStep(Axis y1, double min, double max)
		{
			if (step <= 0) {
				// Uses the axis step when positive, otherwise a tenth of the range: min 0, max 50
				// gives 5.
				step = -y1.CurrentStep;
				if (step >= 0) {
					step = -Math.Abs((max - min) / 10);
				}
			}
			return Math.Abs(step);
		}

		#endregion

		#region ILegendItemCollection Members

		bool ILegendItemCollection.ShowInLegend {
			get {
				if (this.ambient != null) {
					// Shows the legend only when this instance is the chart's global gallery type.
					return (this.ambient.GlobalAttributes.galleryType as Surface) == this;
				} else
					return false;
			}
		}

		int ILegendItemCollection.CountVisible()
		{
			Axis axisY = this.ambient.GlobalAttributes.axisY;
			double max;
			double min;
			axisY.GetValueBounds(out min, out max, true);
			double step = GetStep(axisY, min, max);
			// Counts bands over the axis Min..Max, so with Min 0, Max 100 and step 10 the legend
			// has 10 items.
			return (int)(Math.Ceiling((axisY.Max - axisY.Min) / step));
		}

		bool ILegendItemCollection.HasKeyLegends {
			get { return false; }
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase pmb)
		{
			return false;
		}

		void ILegendItemCollection.BeforeLoop(PaintMarkBase pmb, bool forward, bool render, ref bool cancel)
		{
			#region Reinit sequence;
			int steps = ((ILegendItemCollection)this).CountVisible();
			// Cancel is set and the series range is replaced by band indices 0..steps-1, reversed
			// unless forward.
			cancel = true;
			pmb.m_firstSeries = steps - 1;
			pmb.m_lastSeries = 0;
			if (forward) {
				ChartUtils.Swap(ref pmb.m_firstSeries, ref pmb.m_lastSeries);
			}
			pmb.m_seriesSign = (forward) ? +1 : -1;
			// Starts one before the first band so NextItem's first increment lands on it.
			pmb.m_currentSeries = pmb.m_firstSeries - pmb.m_seriesSign;
			pmb.SelectSeries(0);
			#endregion
			if (forward)
				Reinit(pmb.m_attributesThis.color, pmb.m_attributesThis.alternateColor, steps);
			else
				Reinit(pmb.m_attributesThis.alternateColor, pmb.m_attributesThis.color, steps);
		}
		void ILegendItemCollection.AfterLoop(PaintMarkBase pmb)
		{
		}

		bool ILegendItemCollection.NextItem(PaintMarkBase pmb, bool render, out string primary, out string secondary, out ILegendBoxItem customDraw, out int index)
		{
			primary = secondary = null;
			customDraw = null;
			index = -1;

			// Ends the walk once the last band has been emitted.
			if (pmb.m_currentSeries == pmb.m_lastSeries) {
				return false;
			}

			pmb.m_currentSeries += pmb.m_seriesSign;
			index = pmb.m_currentSeries;

			Axis axisY = pmb.m_axisY;
			double step = GetStep(axisY, pmb.m_minY, pmb.m_maxY);

			// #number - #number
			ValueFormat fmt = axisY.GetValueFormat();
			StringBuilder sb = new StringBuilder();
			double s;
			string str;
			int size = Math.Max(fmt.FormatNumber(axisY.Max).Length, fmt.FormatNumber(axisY.Min).Length);
			// Band i spans Min + step·i to Min + step·(i+1); with Min 0, step 10 and i 2 this is
			// 20 - 30, each number left-padded to the width of the wider of Max and Min.
			s = axisY.Min + step * (pmb.m_currentSeries);
			str = fmt.FormatNumber(s);
			str = str.PadLeft(size, ' ');
			sb.Append(str);
			sb.Append(" - ");
			s = axisY.Min + step * (pmb.m_currentSeries + 1);
			str = fmt.FormatNumber(s);
			str = str.PadLeft(size, ' ');
			sb.Append(str);
			secondary = sb.ToString();

			pmb.m_attributesThis.markerShape = MarkerShape.None;
			// The legend swatch uses the band's colour and no marker; CreateGDIObjects rebuilds
			// the drawing objects for it.
			pmb.m_attributesThis.color = GetStepBrush(pmb.m_currentSeries);
			pmb.CreateGDIObjects(true);
			return true;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool interestinsMeasureForSecondaryString, out Size secondString)
		{
			secondString = Size.Empty;
			Axis axisY = this.ambient.GlobalAttributes.axisY;
			ValueFormat fmt = axisY.GetValueFormat();
			int size = Math.Max(fmt.FormatNumber(axisY.Max).Length, fmt.FormatNumber(axisY.Min).Length);
			string s = string.Empty.PadLeft(size * 2, '9');
			s += " - ";
			interestinsMeasureForSecondaryString = true;
			return gx.MeasureString(s, font).ToSize();
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int seriesIndex, DravoTec.WinForms.Internal.Highlight.HighlightEventArgs e)
		{
			return false;
		}

		ILabelCollection ILegendItemCollection.Labels {
			get { return null; }
		}

		#endregion

		#region Utils

		private void Repaint()
		{
			Repaint(RepaintFlags.RWA_PMB);
		}

		private void Repaint(RepaintFlags flags)
		{
			if (ambient != null) {
				// NonUser is always added; without an ambient nothing is repainted.
				ambient.Repaint(flags | RepaintFlags.NonUser);
			}
		}
		#endregion

		#region ToString Member

		public override string ToString()
		{
			if (designString != null)
				return designString;
			return "Surface";
		}

		#endregion

		#region Properties

		[DefaultValue(false)]
		[NotifyParentProperty(true), EldevexDescription("Surface.ShowContourLines")]
		public bool ShowContourLines {
			get { return this.showContourLines; }
			set { showContourLines = value; this.Repaint(); }
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true), EldevexDescription("Surface.ShowGridLines")]
		public bool ShowGridLines {
			get { return this.showGridLines; }
			set { showGridLines = value; this.Repaint(); }
		}

		[DefaultValue(null)]
		[Browsable(false)]
		public Color[] Colors {
			get {
				return this.colors;
			}
			set {
				if (value == null) {
					this.colors = null;
				} else {
					this.colors = new Color[value.Length];
					// Stores a copy, so later edits to the caller's array do not reach the chart.
					value.CopyTo(this.colors, 0);
				}
				this.Repaint(RepaintFlags.RWA_PMB | RepaintFlags.RWA_BorderingRegion);
			}
		}

		[NotifyParentProperty(true), EldevexDescription("Surface.Step")]
		public double Step {
			get {
				// An automatic (negative) step reads back as 0.
				if (this.step >= 0)
					return this.step;
				else
					return 0;
			}
			set {
				this.step = value;
				this.Repaint(RepaintFlags.RWA_PMB | RepaintFlags.RWA_BorderingRegion);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStep()
		{
			// Only a user-set positive step is written out.
			return this.step > 0;
		}
		#endregion
	}
	#endregion

	internal sealed class SineGalleryDesign : IGalleryDesign
	{

		#region IGalleryDesign Members
		/// <summary>
		/// Both stay 0 until SetRange is called, which makes every sample equal 0.
		/// </summary>
		private double min = 0;
		private double max = 0;
		public SineGalleryDesign()
		{
		}
		void IGalleryDesign.GetRandomData(double[] y, System.Random random, int serie, int seriesCount, int x, int xCount)
		{
			int xMid = seriesCount;
			// The sine-times-cosine product lies in [-1, 1], so y stays within [min, max],
			// reaching both bounds where the product is ±1; seriesCount sets the period along both
			// the series and x directions.
			y[0] = this.min + (1 + Math.Sin((double)(serie) * 2 * Math.PI / (xMid - 1)) * Math.Cos((double)(x + 5) * 2 * Math.PI / (xMid - 1))) * (this.max - this.min) / 2;
		}

		void IGalleryDesign.SetRange(double min, double max)
		{
			this.min = min;
			this.max = max;
		}

		int IGalleryDesign.DesiredSeries {
			get { return -1; }
		}

		int IGalleryDesign.DesiredPoints {
			get { return -1; }
		}

		string IGalleryDesign.GetLabel(int index)
		{
			return null;
		}

		#endregion
	}
}
