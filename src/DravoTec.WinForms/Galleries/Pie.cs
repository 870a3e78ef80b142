/*
 * Draws one series as a pie or doughnut and finds which slice lies under a given point, all from a
 * small set of settings that the public properties change and that Serialize stores and restores.
 * Paint and HitTest both call RectsForPieGallery, which first reserves room for outside labels and
 * then calls GetPieRects to shrink the pie for exploded slices and flatten it for 3D, so the two
 * always agree on where the pie is. Paint then walks the points from the start angle, switches to
 * a backward pass once slices reach the back half, and for each slice it draws the slice and calls
 * PaintLabel. GetSliceSeparation applies the exploding mode in the same way for painting and hit
 * testing. Property setters repaint through the ambient passed to SetAmbient, and they skip the
 * repaint while that ambient is null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;


namespace DravoTec.WinForms.Galleries
{
	/// <summary>
	/// Provides the pie galleries for a multiple charts.
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.2755.19355",typeof(CodeDomSerializer))]
	public sealed class Pie : IGalleryType, IGalleryTypeHitTest, IPersistable, IRequiresAmbient
	{
		/// <summary>
		/// Bits kept in pieFlag, one for each public bool property; Default turns on Square,
		/// LabelsInside and ShowLines and leaves Shadows and Stacked off.
		/// </summary>
		private enum PieFlags
		{
			Square2 = 1,
			Shadows2 = 2,
			LabelsInside2 = 4,
			ShowLines2 = 8,
			Stacked2 = 16,
			Default = Square2 | LabelsInside2 | ShowLines2
		};

		/// <summary>
		/// Gallery property bit sets that GetProperties ORs together; the Stacked flag chooses
		/// which of the last two is added.
		/// </summary>
		private const long PieProperties = 671219713L;
		private const long StackedProperties = 8200L;
		private const long UnstackedProperties = 8388608L;

		/// <summary>
		/// Null until SetAmbient is called, so until then Refresh and the Stacked setter change the
		/// settings without repainting.
		/// </summary>
		private IAmbient ambient;
		/// <summary>
		/// Set through GetAttr with DesignString and returned by ToString; it stays null when the
		/// attribute value is not a string.
		/// </summary>
		private string	name;
		private int		maximumLabelMargin = 70;

		#region constructors

		/// <summary>
		/// Default constructor
		/// 
		/// </summary>
		public Pie() {
			Init();
		}

		/// <summary>
		/// Restores the default settings
		/// </summary>
		private void Init() {
			// These defaults also appear in Serialize and in the DefaultValue attributes of the
			// properties, so keep all three in step when one changes.
			maximumLabelMargin = 70;
			pieFlag = PieFlags.Default;
			explodingMode = ExplodingMode.None;
			sliceSeparation = 20;
			doughnutThickness = 50;
			labelLineBreak = 10;
			startAngle = 90;
		}
		#endregion

		#region IPersistable Members

		/// <summary>
		/// The same method both writes and reads the settings, and the persist object decides
		/// which; the store argument is not used here. When FlagFieldWasSet is on, each flag bit
		/// goes through under its own name, and otherwise the whole enum goes through as "Flags".
		/// </summary>
		void IPersistable.Serialize(bool store, IPersistBase persist)
		{
			if ((persist.Flags&PersFlags.FlagFieldWasSet) != 0) {
				// The bit values 1, 2, 4, 8 and 16 match PieFlags, and the boolean after each one
				// matches whether that bit is on in PieFlags.Default.
				uint flags = (uint)pieFlag;
				flags = ChartUtils.SerializeBit(persist, "Square", flags, 1u, true, true);
				flags = ChartUtils.SerializeBit(persist, "Shadows", flags, 2u, false, true);
				flags = ChartUtils.SerializeBit(persist, "LabelsInside", flags, 4u, true, true);
				flags = ChartUtils.SerializeBit(persist, "ShowLines", flags, 8u, true, true);
				flags = ChartUtils.SerializeBit(persist, "Stacked", flags, 16u, false, true);
				pieFlag = (PieFlags) flags;
			} else pieFlag = (PieFlags) persist.Serialize("Flags", pieFlag, PieFlags.Default);

			// Each default here matches Init; explodingMode goes through an object value and a
			// cast because it is an enum and not an int.
			persist.Serialize("MaximumLabelMargin", ref maximumLabelMargin, 70);
			persist.Serialize("SliceSeparation", ref sliceSeparation, 20);
			explodingMode = (ExplodingMode) persist.Serialize("ExplodingMode", explodingMode, ExplodingMode.None);
			persist.Serialize("DoughnutThickness", ref doughnutThickness, 50);
			persist.Serialize("LabelLineBreak", ref labelLineBreak, 10);
			persist.Serialize("StartAngle", ref startAngle, 90); 
		}

		#endregion

		#region IGalleryType Members

		void IGalleryType.Reset() {
		}

		/// <summary>
		/// Number of series
		///	</summary>
		/// <param name="gallerySubType">PaintMark base data</param>
		/// <returns>Number of series</returns>
		int IGalleryType.GetNumSeries(int gallerySubType) {
			// Always 1, whatever the argument, because Paint draws only pmb.m_currentSeries.
			return 1;
		}

		/// <summary>
		/// Get gallery data
		/// </summary>
		/// <param name="gallerySubType">PaintMark base data</param>
		/// <returns>Pie gallery data</returns>
		GalleryProp IGalleryType.GetProperties(int gallerySubType) {
			// For example, with Stacked false the result is PieProperties | UnstackedProperties;
			// the Stacked setter calls this again so that the global typeProp follows the flag.
			long tmp = PieProperties | (Stacked ? StackedProperties : UnstackedProperties);

			return (GalleryProp)tmp;
		}

		/// <summary>
		/// Returns gallery-specific data.
		/// </summary>
		/// <param name="gallerySubType">PaintMark base data</param>
		/// <param name="attribute">Attribute data descriptor</param>
		/// <param name="defaultValue">Attribute data to be set</param>
		/// <param name="pmb">PaintMark base data</param>
		/// <returns>Depends on attribute</returns>
		object IGalleryType.GetAttr(int gallerySubType, GalleryAttribute attribute, object defaultValue, PaintMarkBase pmb)
		{
			// Reset restores the defaults and Highlight passes the value on to the chart; every
			// other attribute, NumSeriesPaint included, leads to null.
			switch(attribute) {
				case GalleryAttribute.Reset :
					Init();
					break;
				case GalleryAttribute.Highlight :
					return Chart.ResolvePointAttributes(Gallery.Pie, defaultValue);
				case GalleryAttribute.NumSeriesPaint :
					break;
				case GalleryAttribute.DesignString:
					name = defaultValue as string;
					break;
			}
			return null;
		}

		/// <summary>
		/// Calculate rectangles for pie chart
		/// </summary>
		/// <param name="pmb">Paintmark base</param>
		/// <param name="rcClient">Client rectangle</param>
		/// <param name="depth">Depth of the 3D pie</param>
		/// <param name="centerX">Horizontal center of the pie</param>
		/// <param name="centerY">Vertical center of the pie</param>
		/// <param name="radiusX">Horizontal radius of the pie</param>
		/// <param name="radiusY">Vertical radius of the pie</param>
		/// <param name="labelExtra">Largest slice separation</param>
		private void GetPieRects(PaintMarkBase pmb,
			ref Rectangle rcClient, 
			out int depth, 
			ref int centerX, 
			ref int centerY, 
			ref int radiusX, 
			ref int radiusY,
			out int labelExtra)
		{
			// labelExtra becomes the largest slice separation as a percentage of the radius, and
			// stays 0 when nothing can explode.
			labelExtra = 0;

			// Let's setup the slices locations
			if (pmb.m_attributesThis.sliceSeparation != 0 || pmb.IsMulti(MultiFlag.SeparateSlice) || explodingMode != ExplodingMode.None) {
				labelExtra = pmb.m_attributesThis.sliceSeparation;
				// A point with no separation of its own still explodes under an exploding mode, so
				// the gallery's sliceSeparation is used instead.
				if (labelExtra == 0 && explodingMode != ExplodingMode.None)
					labelExtra = this.sliceSeparation;

				// With SeparateSlice each point can carry its own separation, so the loop reads
				// each point's attributes between BeginLoop and EndLoop and keeps the largest; the
				// loop markers are set back to -1 afterwards.
				if (pmb.IsMulti(MultiFlag.SeparateSlice)) {
					int points = pmb.m_scaleInfo.m_data.Points;
					for (int i = 0; i < points; i++) {
						pmb.BeginLoop();
						int separation = pmb.m_attributesThis.sliceSeparation;
						if (separation > labelExtra)
							labelExtra = separation;
						pmb.EndLoop(0, 1);
					}
					pmb.m_previousPoint = pmb.m_previousSeries = -1;
				}

				// The rectangle shrinks so that the radius plus labelExtra percent of the radius
				// still fits in the old half size: r = half*100/(100+e), so dx = half*e/(100+e).
				// With width 400 and e 20, dx is 20*200/120 = 33, the radius becomes 167, and the
				// 33-pixel explode offset reaches the old edge.
				if (labelExtra != 0) {
					int halfWidth = rcClient.Width / 2;
					int halfHeight = rcClient.Height / 2;
					int dx = labelExtra * halfWidth / (100 + labelExtra);
					int dy = labelExtra * halfHeight / (100 + labelExtra);
					rcClient.Inflate(-dx, -dy);
				}
			}

			depth = 0;

			// in case of 3D, incline the groundplan now
			if (pmb.IsFlag(AttributesFlags.Show3D)) {
				// The tilt angle is folded into 0..90, and 90 itself is turned into 85: 300
				// becomes 60, 120 becomes 60, and 270 becomes 90 and then 85.
				int angle = pmb.m_engine3D.Rotated ? pmb.m_engine3D.AngleX : 40;

				if (angle > 180)
					angle = 360 - angle;

				if (angle >= 90)
					angle = 180 - angle;

				if (angle >= 90)
					angle = 85;

				int slash = ChartUtils.MulDiv(rcClient.Height, angle, 90);
				depth = ChartUtils.MulDiv(rcClient.Height / 3, angle, 90);
				// The top moves down by (slash - depth)/2, so the span from the new top to the new
				// bottom plus depth stays centred in the original height.
				rcClient.Height -= slash;
				rcClient.Y += (slash - depth) / 2;
			}

			// These values replace the centre and radii that the earlier layout call wrote, so
			// they describe the pie after shrinking and tilting.
			radiusX = rcClient.Width / 2;
			radiusY = rcClient.Height / 2;
			centerX = (rcClient.Left + rcClient.Right) / 2;
			centerY = (rcClient.Top + rcClient.Bottom) / 2;
		}

		/// <summary>
		/// Do layout for pie
		/// </summary>
		/// <param name="pmb">PaintMarkBase</param>
		/// <param name="percentageLabelInfo">Percentage label info</param>
		/// <param name="centerX">Horizontal center of the pie</param>
		/// <param name="centerY">Vertical center of the pie</param>
		/// <param name="radiusX">Horizontal radius of the pie</param>
		/// <param name="radiusY">Vertical radius of the pie</param>
		/// <param name="display">Area available for the labels</param>
		/// <param name="maxMarginHit">Whether the label margin had to be limited</param>
		/// <param name="depth">Depth of the 3D pie</param>
		/// <param name="labelExtra">Largest slice separation</param>
		/// <returns>Pie rectangle</returns>
		private Rectangle RectsForPieGallery(PaintMarkBase pmb,
			out PercLabelInfo percentageLabelInfo, 
			out int centerX, 
			out int centerY, 
			out int radiusX, 
			out int radiusY, 
			out Rectangle display, 
			out bool maxMarginHit, 
			out int depth, 
			out int labelExtra)
		{
			int xOffset = 0, yOffset = 0, _width = 0, _height = 0;
			Rectangle pieRect = pmb.m_rcChart;

			pmb.InitPercentageLabel(out percentageLabelInfo);

			maxMarginHit = false;

			// The whole chart area, one pixel larger in each direction; Paint clips to it when the
			// label margin had to be limited.
			display = pieRect;
			display.Width += 1;
			display.Height += 1;
			
			// Each side gets the label size plus labelLineBreak, but the pie keeps at least (100 -
			// maximumLabelMargin) percent of each dimension. With width 500, margin 70 and a label
			// 200 wide: xOffset is 150, and 500 - 2*210 = 80 < 150, so each side gets (500-150)/2
			// = 175, the pie is 150 wide and maxMarginHit is set.
			if (pmb.m_attributesThis.pointLabels.visible) {
				// margin calculated from where the text shows up
				_width = percentageLabelInfo.m_szSizeLabel.Width + labelLineBreak;
				_height = percentageLabelInfo.m_szSizeLabel.Height + labelLineBreak;
				xOffset = pieRect.Width * (100 - maximumLabelMargin) / 100;

				if (pieRect.Width - _width*2 < xOffset) {
					_width = (pieRect.Width - xOffset) / 2;
					maxMarginHit = true;
				}

				pieRect.Width -= _width * 2;
				pieRect.X += _width;

				yOffset = pieRect.Height * (100 - maximumLabelMargin) / 100;

				if (pieRect.Height - _height*2 < yOffset) {
					_height = (pieRect.Height - yOffset) / 2;
					maxMarginHit = true;
				}
				
				pieRect.Height -= _height * 2;
				pieRect.Y += _height;
			}

			// The Square flag is passed on here, and GetPieRects then works on the rectangle this
			// call returns.
			ChartUtils.GetEllipse(ref pieRect, out centerX, out centerY, out radiusX, out radiusY, (pieFlag & PieFlags.Square2) != 0);
			GetPieRects(pmb, ref pieRect, out depth, ref centerX, ref centerY, ref radiusX, ref radiusY, out labelExtra);

			return pieRect;
		}

		/// <summary>
		/// Returns the separation of a slice, taking the exploding mode into account.
		/// </summary>
		/// <param name="separation">Separation set on the point</param>
		/// <param name="point">Point index</param>
		/// <param name="points">Number of points</param>
		/// <returns>Separation to use for the slice</returns>
		private int GetSliceSeparation(int separation, int point, int points)
		{
			// An explicit separation on the point always wins. Otherwise All explodes every slice,
			// First only point 0, Last only point points-1, and any other case returns the 0 that
			// was passed in.
			if (separation != 0)
				return separation;

			switch (explodingMode) {
				case ExplodingMode.All:
					return sliceSeparation;

				case ExplodingMode.First:
					if (point == 0) return sliceSeparation;
					break;

				case ExplodingMode.Last:
					if (point == points-1) return sliceSeparation;
					break;
			}

			return separation;
		}

		/// <summary>
		/// Paint Pie gallery
		/// </summary>
		/// <param name="serIdx">Before paint series index</param>
		/// <param name="pmb">PaintMarkBase</param>
		/// <param name="numDots">Num dots</param>
		/// <param name="serInc">Series to increment</param>
		void IGalleryType.Paint(int serIdx, PaintMarkBase pmb, out int numDots, out int serInc) {
			// Draws every point of the current series as one slice. numDots and serInc are set
			// before any early return, so the caller always gets 1 and 0.
			Flag3D flags3D = Flag3D.None;
			Rectangle display;
			bool maxedMargin;
			int nextLeftY = 0, nextRightY = 0;
			PercLabelInfo pli;
			int centerX, centerY, radiusX, radiusY, depth, labelExtra;
			Rectangle rc, holeRect, labelRect, lastLabelRect;
			System.Drawing.Region labelRegion = null, oldRegion = null;
			IData cData;
			int numPoints, direction, firstPoint, rotation, index;
			double acumAngle, initialAngle;
			bool type3D, exploded;

			numDots = 1;
			serInc = 0;
			type3D = pmb.IsFlag(AttributesFlags.Show3D);
			// True when any slice could be pulled out; Paint uses it to pick the start angle, to
			// turn off 3D rotation and to force internal borders.
			exploded = pmb.m_attributesThis.sliceSeparation != 0 || pmb.IsMulti(MultiFlag.SeparateSlice) || explodingMode != ExplodingMode.None;

			rc = RectsForPieGallery(pmb, 
									out pli, 
									out centerX, 
									out centerY, 
									out radiusX, 
									out radiusY, 
									out display, 
									out maxedMargin, 
									out depth, 
									out labelExtra);

			// Nothing is drawn when the layout leaves no room or the series total is not positive,
			// which also keeps the division by the total below safe.
			if (radiusX == 0 || radiusY == 0 || pmb.m_dTotalSeries <= 0)
				return;

			// A tilt that gives no depth draws the pie flat.
			if (depth <= 0)
				type3D = false;

			cData = pmb.m_scaleInfo.m_data;
			numPoints = cData.Points;
			direction = 1;

			// An exploded 3D pie always starts at -90, whatever startAngle is; in every other case
			// the start is startAngle negated.
			acumAngle = (exploded && type3D) ? -90 : -this.startAngle;
			firstPoint = 0;

			rotation = (!exploded && type3D && pmb.m_engine3D.Rotated) ? pmb.m_engine3D.AngleY : 0;

			// Find the first slice after the rotation
			if (rotation != 0) {
				double acum = rotation * pmb.m_dTotalSeries / 360;
				for (int i = 0; i < numPoints; i++) {
					double pointValue = Math.Abs(DataValues.ZeroIfHidden(cData.Y[pmb.m_currentSeries, i]));
					acum += pointValue;
					if (acum > pmb.m_dTotalSeries) {
						acumAngle = -this.startAngle + (acum - pointValue) / pmb.m_dTotalSeries * 360;
						firstPoint = i;
						break;
					}
				}
			}

			// Kept so that the backward pass can begin again from the same place.
			initialAngle = acumAngle;

			if (pmb.m_attributesThis.gallery == Gallery.Doughnut) {
				holeRect = rc;
				// The hole shrinks the pie by doughnutThickness percent of each radius on every
				// side; with radiusX 100 and thickness 50 the hole's half width is 50, and with
				// thickness 100 the hole has no size.
				holeRect.Inflate(-(radiusX * doughnutThickness / 100), -(radiusY * doughnutThickness / 100));
				flags3D |= Flag3D.PieHole;
			} else holeRect = Rectangle.Empty;

			lastLabelRect = Rectangle.Empty;
			labelRect = Rectangle.Empty;

			// When the margin was limited, labels may fall outside the pie's margin, so drawing is
			// clipped to the chart area until the loop ends, and the previous clip is put back
			// afterwards.
			if (maxedMargin) {
				labelRegion = new System.Drawing.Region(display);
				oldRegion = pmb.m_gx.Clip;
				pmb.m_gx.Clip = labelRegion;
			}

			index = firstPoint;
			// Adding numPoints before the modulo keeps index from going negative during the
			// backward pass: with 5 points, index 0 and direction -1, the next index is (0+5-1)%5
			// = 4.
			for (int count = 0; count < numPoints; count++, index += numPoints + direction) {
				index %= numPoints;
				pmb.m_currentPoint = index;
				pmb.BeginLoop();

				if (pmb.m_dAcumMax > pmb.m_dTotalSeries)
					pmb.m_dAcumMax -= pmb.m_dTotalSeries;

				// Slices whose share is not positive are skipped, and EndLoop is still called so
				// the loop state stays in step.
				double percentage = pmb.m_dMarkerValue / pmb.m_dTotalSeries;
				if (percentage <= 0) {
					pmb.EndLoop(0, 0);
					continue;
				}

				double valueAngle = percentage * 360;
				double sweep = direction * valueAngle;
				double endAngle = acumAngle + sweep;
				double midAngle = acumAngle + sweep / 2;
				GeometryMath.NormalizeAngle(ref endAngle);
				GeometryMath.NormalizeAngle(ref midAngle);

				// Paint the back slices in reverse order
				if (direction > 0 && endAngle > 90 && endAngle < 270) {
					direction = -1;
					index = firstPoint;
					acumAngle = initialAngle;
					pmb.m_dAcumMax = 0;
					count--;
					pmb.EndLoop(0, 0);
					continue;
				}

				// Both the explicit and the mode-driven separation are used here, so exploding
				// modes work without per-point settings.
				int explode = GetSliceSeparation(pmb.m_attributesThis.sliceSeparation, index, numPoints);
				pmb.SelectPoint(pmb.m_currentSeries, index, false);
				pmb.CreateGDIObjects(true);

				Rectangle sliceRect = rc;
				Rectangle sliceHole = holeRect;
				int offsetX = 0, offsetY = 0;

				if (explode != 0) {
					// The offset runs along the slice's middle angle on an ellipse scaled to the
					// pie: explode 20 with radii 100 and 50 moves the slice by up to 20 across and
					// 10 down.
					int explodeRadius = explode * radiusX / 100;
					GeometryMath.ComputePointOnCircleRounded(midAngle, explodeRadius, explodeRadius * radiusY / radiusX, 0, 0, out offsetX, out offsetY);
					sliceRect.Offset(offsetX, offsetY);
					sliceHole.Offset(offsetX, offsetY);
				}

				if (pmb.IsFlag(AttributesFlags.InternalBorder) || exploded)
					flags3D |= Flag3D.InternalBorder;
				else flags3D &= ~Flag3D.InternalBorder;

				double sliceStart, sliceSweep, labelAngle;

				// On an elliptical pie the slice edges are mapped with ResolveAngleTowards, and
				// the sweep is then corrected by 360 so its sign still matches direction; a full
				// 360 sweep is kept as it is so it cannot collapse to 0.
				if (radiusX == radiusY) {
					sliceSweep = sweep;
					sliceStart = acumAngle;
					labelAngle = midAngle;
				} else {
					sliceStart = GeometryMath.ResolveAngleTowards(acumAngle, radiusX, radiusY);

					if (sweep == 360)
						sliceSweep = 360;
					else sliceSweep = GeometryMath.ResolveAngleTowards(acumAngle + sweep, radiusX, radiusY) - sliceStart;

					if (direction < 0 && sliceSweep > 0)
						sliceSweep -= 360;

					if (direction > 0 && sliceSweep < 0)
						sliceSweep += 360;

					labelAngle = GeometryMath.ResolveAngleTowards(midAngle, radiusX, radiusY);
				}

				// Shadows are drawn only with solid or gradient fills, even when the Shadows flag
				// is set.
				bool showShadows = false;
				if (pmb.m_attributesThis.fillMode == FillMode.Solid || pmb.m_attributesThis.fillMode == FillMode.Gradient)
					showShadows = (pieFlag & PieFlags.Shadows2) != 0;

				// Paint slice here
				pmb.m_engine3D.PieSlice(pmb.m_gx, ref sliceRect, sliceStart, sliceSweep, pmb.m_brushFill, pmb.m_penBorder, flags3D, depth, ref sliceHole, exploded, showShadows);

				string label = null;
				if (pmb.m_attributesThis.pointLabels.visible) {
					label = pmb.GetPercentageLabel(pli, percentage);
					label = pmb.GetPointLabelFromEvent(pmb.m_axisY, label, pmb.m_currentSeries, pmb.m_currentPoint);
				}

				// rc and holeRect are passed without the explode offset; offsetX and offsetY carry
				// it separately.
				if (label != null)
					PaintLabel(pmb, label, rc, holeRect, ref labelRect, ref lastLabelRect, ref nextLeftY, ref nextRightY,
						sliceRect, sliceStart, sliceSweep, sweep, midAngle, labelAngle,
						centerX, centerY, radiusX, radiusY, offsetX, offsetY, depth, labelExtra, type3D);

				// The angle moves by the signed sweep, so the backward pass walks backward from
				// initialAngle.
				acumAngle += sweep;
				pmb.EndLoop(0, 0);
			}

			if (labelRegion != null) {
				pmb.m_gx.Clip = oldRegion;
				labelRegion.Dispose();
			}

			pmb.m_nValues -= numPoints - 1;
			pmb.m_currentPoint = pmb.m_lastPoint;
		}

		/// <summary>
		/// Paints the label of the current slice
		/// </summary>
		private void PaintLabel(PaintMarkBase pmb, string label, Rectangle rc, Rectangle holeRect,
			ref Rectangle labelRect, ref Rectangle lastLabelRect, ref int nextLeftY, ref int nextRightY,
			Rectangle sliceRect, double sliceStart, double sliceSweep, double sweep, double midAngle, double labelAngle,
			int centerX, int centerY, int radiusX, int radiusY, int offsetX, int offsetY, int depth, int labelExtra, bool type3D)
		{
			// Both alignments start at Near; the pen made here is disposed before the text is
			// drawn.
			System.Drawing.StringAlignment alignmentH = System.Drawing.StringAlignment.Near;
			System.Drawing.StringAlignment alignmentV = System.Drawing.StringAlignment.Near;
			int labelX = 0, labelY = 0;
			bool showLines = (pieFlag & PieFlags.ShowLines2) != 0;
			System.Drawing.Size size = pmb.m_gx.MeasureString(label, pmb.m_labelFont).ToSize();
			Pen pen = new Pen(pmb.m_attributesThis.pointLabels.textColor);
			bool placed = false;

			// Labels are placed inside only on pies without a hole and with LabelsInside set; if
			// no inside spot is found, the label goes outside.
			if (holeRect.IsEmpty && (pieFlag & PieFlags.LabelsInside2) != 0) {
				double angleStart = sliceStart;
				double angleEnd = sliceStart + sliceSweep;
				GeometryMath.NormalizeAngle(ref angleStart);
				GeometryMath.NormalizeAngle(ref angleEnd);

				if (sweep < 0)
					ChartUtils.Swap(ref angleStart, ref angleEnd);

				double tanStart = Math.Tan(GeometryMath.DegreesToRadians(angleStart));
				double tanEnd = Math.Tan(GeometryMath.DegreesToRadians(angleEnd));
				double labelOffsetX, labelOffsetY;

				// Each branch picks the quadrants of the slice's start and end edges and solves
				// where the label rectangle's corner sits, relative to the centre, so that its
				// corners touch the lines through the two edges. Sweeps over 270 degrees, and some
				// wide cases, just put the corner at the centre.
				if (Math.Abs(sweep) > 270) {
					labelOffsetX = labelOffsetY = 0;
				} else if (angleStart >= 270 && angleEnd >= 270) {
					labelOffsetY = (size.Width * tanStart * tanEnd - size.Height * tanStart) / (tanStart - tanEnd);
					labelOffsetX = labelOffsetY / tanStart;
				} else if (angleStart >= 270 && angleEnd <= 90) {
					labelOffsetX = size.Height / (tanEnd - tanStart);
					labelOffsetY = labelOffsetX * tanStart;
				} else if (angleStart >= 270) {
					labelOffsetX = labelOffsetY = 0;
				} else if (angleStart <= 90 && angleEnd <= 90) {
					labelOffsetX = (size.Width * tanStart + size.Height) / (tanEnd - tanStart);
					labelOffsetY = labelOffsetX * tanEnd - size.Height;
				} else if (angleStart <= 90 && angleEnd <= 180) {
					labelOffsetX = -(size.Width * tanStart) / (tanStart - tanEnd);
					labelOffsetY = labelOffsetX * tanEnd;
				} else if (angleStart <= 90) {
					labelOffsetX = -size.Width;
					labelOffsetY = 0;
				} else if (angleStart <= 180 && angleEnd <= 180) {
					labelOffsetX = (size.Height - size.Width * tanStart) / (tanStart - tanEnd);
					labelOffsetY = labelOffsetX * tanEnd;
				} else if (angleStart <= 180 && angleEnd <= 270) {
					labelOffsetY = -(size.Height * tanEnd) / (tanEnd - tanStart);
					labelOffsetX = labelOffsetY / tanEnd - size.Width;
				} else if (angleStart <= 180) {
					labelOffsetX = -size.Width;
					labelOffsetY = -size.Height;
				} else if (angleEnd <= 180) {
					labelOffsetX = 0;
					labelOffsetY = -size.Height;
				} else {
					labelOffsetY = -((size.Width * tanStart + size.Height) * tanEnd) / (tanEnd - tanStart);
					labelOffsetX = (labelOffsetY + size.Height) / tanStart;
				}

				// The computed corner is placed from the exploded centre, and
				// ShiftRectangleAlongAngle then moves it along the label angle within the slice;
				// the label counts as inside only when that call returns true.
				labelRect.X = (int)labelOffsetX + centerX + offsetX;
				labelRect.Y = (int)labelOffsetY + centerY + offsetY;
				labelRect.Size = size;

				if (GeometryMath.ShiftRectangleAlongAngle(ref labelRect, ref sliceRect, GeometryMath.DegreesToRadians(labelAngle))) {
					labelX = labelRect.X;
					labelY = labelRect.Y;
					placed = true;
				}
			}

			if (!placed) {
				if (showLines) {
					// The line length is labelLineBreak in physical units, scaled for the ellipse:
					// with radii 100 and 50 and a length of 10, the vertical part is 5.
					int lineLength = pmb.m_scaleInfo.LogicalToPhysical(labelLineBreak);
					int lineLengthY = radiusY * lineLength / radiusX;
					int sideSign = midAngle > 180 ? 1 : -1;
					// Slices whose middle is between 90 and 270 put their label on the left side,
					// right-aligned, and the rest on the right side, left-aligned.
					bool leftSide = midAngle > 90 && midAngle < 270;
					int edgeX;

					alignmentV = System.Drawing.StringAlignment.Center;

					if (leftSide) {
						alignmentH = System.Drawing.StringAlignment.Far;
						// Labels stand one line length plus the largest separation beyond the
						// pie's edge, and their height starts at the next free y on that side.
						labelX = rc.Left - lineLength - labelExtra;
						labelY = nextLeftY;
						edgeX = rc.Left;
					} else {
						alignmentH = System.Drawing.StringAlignment.Near;
						labelX = rc.Right + lineLength + labelExtra;
						labelY = nextRightY;
						edgeX = rc.Right;
					}

					int x0, y0, x1, y1;
					// (x0, y0) lies inside the rim and (x1, y1) outside it, both along the middle
					// angle and both moved with the exploded slice.
					GeometryMath.ComputePointOnCircleRounded(midAngle, radiusX - lineLength, radiusY - lineLengthY, centerX + offsetX, centerY + offsetY, out x0, out y0);
					GeometryMath.ComputePointOnCircleRounded(midAngle, radiusX + lineLength, radiusY + lineLengthY, centerX + offsetX, centerY + offsetY, out x1, out y1);

					// When the natural point is above the next free y, the label has to go lower,
					// so the line bends. Otherwise the label sits level with (x1, y1) and the line
					// runs straight out and then across.
					if (y1 < labelY) {
						int x2, y2;
						GeometryMath.ComputePointOnCircleRounded(midAngle, radiusX + 2, radiusY + 2, centerX, centerY, out x2, out y2);

						if (sideSign * labelY >= sideSign * y2) {
							pmb.m_gx.DrawLine(pen, x0, y0, x2, y2);

							if (labelY - y2 <= size.Height / 3)
								pmb.m_gx.DrawLine(pen, x2, y2, labelX, y2);
							else {
								pmb.m_gx.DrawLine(pen, x2, y2, edgeX, y2);
								pmb.m_gx.DrawLine(pen, edgeX, y2, labelX, labelY);
							}
						} else {
							int xe, ye;

							// The ray from the centre through (x1, y1) is cut at the label's y. A
							// level ray, where y1 equals centerY, is cut at the label's x instead.
							// The cut point is then clamped to the pie's edge on that side.
							if (y1 == centerY) {
								ye = (labelX - centerX) * (y1 - centerY) / (x1 - centerX) + centerY;
								xe = labelX;
							} else {
								xe = (labelY - centerY) * (x1 - centerX) / (y1 - centerY) + centerX;
								ye = labelY;
							}

							if (leftSide ? xe < edgeX : xe > edgeX) {
								xe = edgeX;
								ye = (xe - centerX) * (y1 - centerY) / (x1 - centerX) + centerY;
							}

							pmb.m_gx.DrawLine(pen, x0, y0, xe, ye);
							pmb.m_gx.DrawLine(pen, xe, ye, labelX, labelY);
						}
					} else {
						labelY = y1;
						pmb.m_gx.DrawLine(pen, x0, y0, x1, y1);
						pmb.m_gx.DrawLine(pen, x1, y1, labelX, labelY);
					}

					// Labels on each side stack downward, so the next label on a side starts just
					// below this one.
					if (leftSide)
						nextLeftY = labelY + size.Height;
					else nextRightY = labelY + size.Height;
				} else {
					// Without lines the label is anchored on the rim and aligned away from the
					// pie, using the quadrant of its middle angle.
					GeometryMath.ComputePointOnCircleRounded(midAngle, radiusX, radiusY, centerX + offsetX, centerY + offsetY, out labelX, out labelY);
					labelRect.Size = size;

					if (midAngle > 90 && midAngle < 270) {
						alignmentH = System.Drawing.StringAlignment.Far;
						labelRect.X = labelX - size.Width;
					} else {
						alignmentH = System.Drawing.StringAlignment.Near;
						labelRect.X = labelX;
					}

					if (midAngle > 180) {
						alignmentV = System.Drawing.StringAlignment.Far;
						labelRect.Y = labelY - size.Height;
					} else {
						alignmentV = System.Drawing.StringAlignment.Near;
						labelRect.Y = labelY;
					}

					// In 3D, labels on the half where midAngle is under 180 move down by the depth
					// plus one pixel.
					if (type3D && midAngle < 180) {
						labelRect.Y += depth + 1;
						labelY += depth + 1;
					}

					// Move the label away from the previous one
					Rectangle overlap = Rectangle.Intersect(lastLabelRect, labelRect);
					if (!overlap.IsEmpty) {
						int shift;

						if (midAngle >= 45 && midAngle < 135) {
							shift = Math.Abs(lastLabelRect.Bottom - labelRect.Top) + 1;
							labelY += shift;
							labelRect.Y += shift;
						} else if (midAngle >= 135 && midAngle < 225) {
							shift = Math.Abs(lastLabelRect.Left - labelRect.Right) + 1;
							labelX -= shift;
							labelRect.X -= shift;
						} else if (midAngle >= 225 && midAngle < 315) {
							shift = Math.Abs(lastLabelRect.Top - labelRect.Bottom) + 1;
							labelY -= shift;
							labelRect.Y -= shift;
						} else {
							shift = Math.Abs(lastLabelRect.Right - labelRect.Left) + 1;
							labelX += shift;
							labelRect.X += shift;
						}
					}

					lastLabelRect = labelRect;
				}
			}

			pen.Dispose();

			// Every path ends here, and the text is drawn at (labelX, labelY) with the alignments
			// chosen above.
			DrawTextStyles textStyles = DrawTextStyles.None;
			if (pmb.m_attributesThis.pointLabels.richText)
				textStyles = DrawTextStyles.RichText;

			DrawText drawText = new DrawText(pmb.m_attributesThis.pointLabels.textColor, alignmentH, alignmentV, textStyles);
			pmb.PaintPointLabel(drawText, label, new Point(labelX, labelY));
			drawText.Dispose();
		}

		/// <summary>
		/// See if the current PaintMark is hit.
		/// </summary>
		/// <param name="gallery">Gallery being tested</param>
		/// <param name="pmb">PaintMarkBase to test hit</param>
		/// <param name="x">x axis hit coordinate</param>
		/// <param name="y">y axis hit coordinate</param>
		/// <param name="uiObject">IUIObject to return</param>
		/// <returns>true if hit, false otherwise</returns>
		bool IGalleryTypeHitTest.HitTest(int gallery, PaintMarkBase pmb, int x, int y, out IUIObject uiObject)
		{
			bool type3D, exploded;
			PercLabelInfo pli;
			int centerX, centerY, radiusX, radiusY;
			Rectangle display;
			bool maxedMargin;
			int depth, labelExtra;
			double angle, acumAngle;
			int hitRadius, dx, dy, rotation, point;
			IData data;
			
			uiObject = null;
			// A zero total means no slices, so there is no hit.
			if (pmb.m_dTotalSeries == 0)
				return false;

			type3D = pmb.IsFlag(AttributesFlags.Show3D);
			RectsForPieGallery(pmb, out pli, out centerX, out centerY, out radiusX, out radiusY, out display, out maxedMargin, out depth, out labelExtra);

			if (radiusX == 0 || radiusY == 0)
				return false;

			exploded = pmb.m_attributesThis.sliceSeparation != 0 || pmb.IsMulti(MultiFlag.SeparateSlice) || explodingMode != ExplodingMode.None;

			// dy is reversed so that up is positive, and the angle uses the offsets divided by
			// each radius so that it matches slice angles on an ellipse.
			dy = centerY - y;
			dx = x - centerX;
			hitRadius = (int)Math.Sqrt(dx * dx+ (double)(dy * dy));

			angle = GeometryMath.AngleOfVector(dx / (double)radiusX, dy / (double)radiusY);
			GeometryMath.NormalizeAngle(ref angle);
			data = pmb.m_scaleInfo.m_data;

			// The same rotation rule and start angle as Paint, so the hit slices match the drawn
			// ones; from here the slices are walked by subtracting each sweep.
			rotation = (!exploded && type3D && pmb.m_engine3D.Rotated) ? pmb.m_engine3D.AngleY : 0;

			acumAngle = ((exploded && type3D && depth > 0) ? 90 : this.startAngle) - rotation;
			GeometryMath.NormalizeAngle(ref acumAngle);

			point = 0;
			// When the point lies past the start angle, its slice is one that crosses 0 degrees.
			// The walk finds that slice, steps back onto it and adds 360. With start 90, values 50
			// and 50 and a point at 135: the walk stops at -90 with point 1, steps back to point 0
			// at 450, and the loop below then gives 270 and then 90 < 135, which is point 1.
			if (angle > acumAngle) {
				while (acumAngle >= 0) {
					acumAngle -= Math.Abs(DataValues.ZeroIfHidden(data.Y[pmb.m_currentSeries, point]) / pmb.m_dTotalSeries * 360);
					point++;
				}

				point--;
				acumAngle += Math.Abs(DataValues.ZeroIfHidden(data.Y[pmb.m_currentSeries, point]) / pmb.m_dTotalSeries * 360);
				acumAngle += 360;
			}

			for (; point < data.Points; point++) {
				double value = DataValues.ZeroIfHidden(data.Y[pmb.m_currentSeries, point]);
				acumAngle -= Math.Abs(value / pmb.m_dTotalSeries * 360);

				// The first slice whose end passes below the point's angle holds that angle; only
				// radii are tested after this.
				if (acumAngle < angle) {
					int outerRadius = 0, innerRadius = 0, offsetX = 0, offsetY = 0;
					int px, py;

					pmb.SelectPoint(pmb.m_currentSeries, point, false);
					int explode = GetSliceSeparation(pmb.m_attributesThis.sliceSeparation, point, data.Points);

					// An exploded slice is pushed out by its separation percent of each radius, so
					// both its outer and its inner limit move out.
					if (explode != 0) {
						offsetX = explode * radiusX / 100;
						offsetY = explode * radiusY / 100;
					}

					GeometryMath.ComputePointOnCircleRounded(angle, radiusX + offsetX, radiusY + offsetY, 0, 0, out px, out py);
					outerRadius = (int)Math.Sqrt(px * px + py * py);

					if (gallery == 13) {
						offsetX += radiusX * doughnutThickness / 100;
						offsetY += radiusY * doughnutThickness / 100;
					}

					if (offsetX != 0 || offsetY != 0) {
						int ix, iy;
						GeometryMath.ComputePointOnCircleRounded(angle, offsetX, offsetY, 0, 0, out ix, out iy);
						innerRadius = (int)Math.Sqrt(ix * ix + iy * iy);
					}

					// Both limits are inclusive, so a point exactly on the rim or on the hole's
					// edge still hits.
					if (hitRadius <= outerRadius && hitRadius >= innerRadius) {
						pmb.m_currentPoint = point;
						return true;
					}

					if (!pmb.IsFlag(AttributesFlags.Show3D) || !(angle >= 180))
						return false;

					pmb.m_currentPoint = point;
					return y + (py - centerY) <= depth;
				}
			}

			return false;
		}

		/// <summary>
		/// Saved for Refresh and the Stacked setter.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}
		#endregion

		#region private methods

		/// <summary>
		/// Repaint if no painting is happening
		/// </summary>
		private void Refresh() {
			// Repaints only when an ambient is set, and silently does nothing otherwise.
			if (ambient != null)
				ambient.Repaint(RepaintFlags.ChangedGalleryAttr);
		}

		/// <summary>
		/// Set bit on pieFlag field
		/// </summary>
		/// <param name="flag">flag to set</param>
		/// <param name="set">true to set bit, false to clear bit</param>
		private void SetFlag(PieFlags flag, bool set) {
			// Clears the bit through an int mask, then repaints whether or not the flag changed.
			if (set)
				pieFlag |= flag;
			else pieFlag = (PieFlags)((int)pieFlag & ~(int)flag);
			Refresh();	
		}

		/// <summary>
		/// Return string for Pie
		/// </summary>
		/// <returns>ToString for Pie</returns>
		public override string ToString()
		{
			// Falls back to a fixed name when no design string was set.
			return name != null ? name : "Pie/Doughnut";
		}

		#endregion

		#region properties

		/// <summary>
		/// Maximum label margin (in percentage of the chart area)
		/// </summary>
		[
		DefaultValue(70), 
		NotifyParentProperty(true),
		EldevexDescription("Pie.MaximumLabelMargin")
		]
		public int MaximumLabelMargin {
			// Stored clamped to 0..100, so 150 becomes 100 and -5 becomes 0; at 100 the reserved
			// label space is never limited. The setter does not repaint.
			get {
				return maximumLabelMargin;
			}
			set {
				maximumLabelMargin = Math.Max(0, Math.Min(value, 100));
			}
		}

		/// <summary>
		/// Gets or sets whether the pie is kept circular.
		/// </summary>
		[
		NotifyParentProperty(true),
		DefaultValue(true),
		EldevexDescription("Pie.Square")
		]
		public bool Square
		{
			// Passed to the layout as the flag that keeps the pie round.
			get { return (pieFlag & PieFlags.Square2) != 0; }
			set { SetFlag(PieFlags.Square2, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the slices are drawn with shadows.
		/// </summary>
		[
		EldevexDescription("Pie.Shadows"),
		DefaultValue(false), 
		NotifyParentProperty(true)
		]
		public bool Shadows
		{
			get { return (pieFlag & PieFlags.Shadows2) != 0; }
			set { SetFlag(PieFlags.Shadows2, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the point labels are placed inside the slices.
		/// </summary>
		[
		NotifyParentProperty(true),
		EldevexDescription("Pie.LabelsInside"),
		DefaultValue(true)
		]
		public bool LabelsInside
		{
			get { return (pieFlag & PieFlags.LabelsInside2) != 0; }
			set { SetFlag(PieFlags.LabelsInside2, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to display the label lines (used when labels are displayed).
		/// </summary>
		[
		EldevexDescription("Pie.ShowLines"),
		NotifyParentProperty(true),
		DefaultValue(true)
		]
		public bool ShowLines
		{
			get { return (pieFlag & PieFlags.ShowLines2) != 0; }
			set { SetFlag(PieFlags.ShowLines2, value); }
		}

		/// <summary>
		/// Determines which slices are exploded.
		/// </summary>
		[
		EldevexDescription("Pie.ExplodingMode"),
		NotifyParentProperty(true),
		DefaultValue(ExplodingMode.None)
		]
		public ExplodingMode ExplodingMode
		{
			get { return explodingMode; }
			set { explodingMode = value; Refresh(); }
		}

		/// <summary>
		/// Gets or sets how much the exploded slices are separated from the pie.
		/// </summary>
		[
		EldevexDescription("Pie.SliceSeparation"),
		NotifyParentProperty(true),
		DefaultValue(20)
		]
		public int SliceSeparation
		{
			// Not clamped; it is read as a percentage of the radius for exploded slices and for
			// the shrink in GetPieRects.
			get { return sliceSeparation; }
			set { sliceSeparation = value; Refresh(); }
		}

		/// <summary>
		/// Stacked
		/// </summary>
		[
		EldevexDescription("Pie.Stacked"),
		NotifyParentProperty(true),
		DefaultValue(false)
		]
		public bool Stacked {
			get {
				return (pieFlag & PieFlags.Stacked2) != 0; 
			}
			set {
				// Stacked changes what GetProperties returns, so the global gallery properties are
				// worked out again before the contents repaint.
				SetFlag(PieFlags.Stacked2, value);
				if (ambient != null) {
					AttributesBase attributes = ambient.GlobalAttributes;
					attributes.typeProp = attributes.galleryType.GetProperties((int)attributes.gallery);
					ambient.Repaint(RepaintFlags.Contents | RepaintFlags.ChangedGalleryAttr);
				}
			}
		}

		/// <summary>
		/// Doughnut thickness
		/// </summary>
		[
		EldevexDescription("Pie.DoughnutThickness"),
		DefaultValue(50),
		NotifyParentProperty(true)
		]
		public int DoughnutThickness {
			get {
				return doughnutThickness;
			}
			set {
				// Clamped to 0..100 because it is a percentage of each radius taken away for the
				// hole.
				doughnutThickness = Math.Max(0, Math.Min(value, 100));
				Refresh();
			}
		}

		/// <summary>
		/// Specifies the length of the label line.
		/// </summary>
		[
		NotifyParentProperty(true),
		DefaultValue(10),
		EldevexDescription("Pie.LabelLineBreak")
		]
		public int LabelLineBreak
		{
			// Added to the reserved label size in layout, and turned into physical units for the
			// label line length in PaintLabel.
			get { return labelLineBreak; }
			set { labelLineBreak = value; Refresh(); }
		}

		/// <summary>
		/// Gets or sets the value, in degrees, where the first slice would be located.
		///	</summary>
		[
		EldevexDescription("Pie.StartAngle"),
		DefaultValue(90),
		NotifyParentProperty(true)
		]
		public int StartAngle
		{
			// Paint negates this value, while HitTest uses it directly and walks downward, so both
			// describe the same slice positions.
			get { return this.startAngle; }
			set { this.startAngle = value; Refresh(); }
		}
		#endregion		

		#region private members

		/// <summary>
		/// These fields have no initializers; the constructor relies on Init to give them their
		/// defaults.
		/// </summary>
		private PieFlags		pieFlag;
		private ExplodingMode	explodingMode;
		private int				sliceSeparation;
		private int				doughnutThickness;
		private int				labelLineBreak;
		private int				startAngle;

		#endregion
	}
}
