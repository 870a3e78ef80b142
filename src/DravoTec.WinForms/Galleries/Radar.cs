/*
 * Draws a radar or polar chart and hit-tests it. Paint shrinks the plot rectangle by the X label
 * size, finds the center and radii, and picks the angle between points. PaintGrid then draws the
 * sectors, spokes and angle labels, and PaintYAxis draws the value rings. Each series is then
 * walked point by point: values become radii, and each pair of neighbouring points goes to
 * PaintSegment, which fills, strokes, draws markers and records hits. All display options are bits
 * of one flag field, read through the bool properties and written through SetStyle, which also
 * asks the ambient to repaint.
 */
namespace DravoTec.WinForms.Galleries
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using Internal;

	/// <summary>
	/// The bool properties, serialization and GalleryAttribute.Reset all read or write the single
	/// m_style field, so each option is one bit of it.
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.2755.19355", typeof(System.ComponentModel.Design.Serialization.CodeDomSerializer))]
	public sealed class Radar : IGalleryType, IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// Bit set of RadarOptions; each public bool property tests exactly one bit.
		/// </summary>
		private RadarOptions m_style;

		/// <summary>
		/// Supplied through SetAmbient; while it is null, Repaint does nothing.
		/// </summary>
		private IAmbient m_ambient;

		public Radar()
		{
			Reset();
		}

		private void Reset()
		{
			m_style = RadarOptions.Default;
		}

		void IPersistable.Serialize (bool isSave, IPersistBase pb)
		{
			// The old schema stores each option under its own name, so each call maps one named
			// value onto one bit of st (1, 2, 4, 8, 32, 16) and the result replaces the whole
			// style.
			if ((pb.Flags & DravoTec.WinForms.Internal.PersFlags.OldSchemaRead) != 0)
			{
				uint st = (uint)m_style;
				st = RadarHelpers.SerializeFlag (pb, "ShowLines", st, 1, true, true);
				st = RadarHelpers.SerializeFlag (pb, "FillArea", st, 2, false, true);
				st = RadarHelpers.SerializeFlag (pb, "Circular", st, 4, false, true);
				st = RadarHelpers.SerializeFlag (pb, "Closed", st, 8, true, true);
				st = RadarHelpers.SerializeFlag (pb, "Clockwise", st, 32, true, true);
				st = RadarHelpers.SerializeFlag (pb, "Shadows", st, 16, false, true);
				m_style = (RadarOptions)st;
				return;
			}
			// The current schema writes the whole flag set as one enum value, compared against
			// RadarOptions.Default.
			m_style = (RadarOptions)pb.Serialize (null, m_style, RadarOptions.Default);
		}


		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries (int totalSeries)
		{
			// Returns 1 whatever totalSeries is.
			return 1;
		}

		GalleryProp IGalleryType.GetProperties (int series)
		{
			return GalleryProp.NeedPen
				| GalleryProp.Connected
				| GalleryProp.Marker
				| GalleryProp.XY
				| GalleryProp.No3D
				| GalleryProp.NoCluster
				| GalleryProp.NoCrossTab;
		}

		object IGalleryType.GetAttr (int series, GalleryAttribute attr, object extra, PaintMarkBase pmb)
		{
			switch (attr)
			{
				// Restores the default options through the private Reset; the interface Reset
				// above leaves the style unchanged.
				case GalleryAttribute.Reset:
					Reset();
					break;
				case GalleryAttribute.Highlight:
					return Chart.ResolvePointAttributes (Gallery.Lines, extra);
			}
			return null;
		}

		void IGalleryType.Paint (int series, PaintMarkBase pmb, out int incX, out int incY)
		{
			// A step of one point along X by default; both become 0 when a hit is reported at the
			// end.
			incX = 1;
			incY = 0;

			IData d = pmb.m_scaleInfo.m_data;
			int numPoints = d.Points;
			Rectangle rc = pmb.m_rcChart;

			if (pmb.m_axisX.Visible)
			{
				ILabelCollection label = pmb.m_axisX.GetActiveLabels ();
				int count = label.Count;
				Size txt;
				if (count != 0)
				{
					bool multiLine;
					txt = label.GetTextExtent (pmb.m_gx, pmb.m_axisX.Font, false, out multiLine);
				}
				else
				{
					string text = string.Format (pmb.m_culture, "{0}", numPoints);
					txt = pmb.m_gx.MeasureString (text, pmb.m_axisX.Font).ToSize ();
				}
				// Negative inflation trims the label size from every side so labels at the rim
				// stay inside, e.g. 40x12 text turns a 400x300 area into 320x276.
				rc.Inflate (-txt.Width, -txt.Height);
			}

			int dx, dy;
			int cx, cy;
			RadarHelpers.CalculateCenter (ref rc, out cx, out cy, out dx, out dy, true);

			// Clamped to at least 1 so the radius scale and the ellipse sizes below are never
			// zero.
			dx = Math.Max (dx, 1);
			dy = Math.Max (dy, 1);

			bool useInterval = (pmb.m_flags & PaintMarkFlags.UseXData) != 0;

			// The automatic step is 45 degrees with X data, otherwise one spoke per point, e.g. 8
			// points give 45 and 5 points give 72; it is negated for anticlockwise flow.
			double step;
			if (pmb.m_axisX.IsAutoStep)
				step = useInterval ? 45 : 360d / numPoints;
			else
				step = pmb.m_axisX.Step;
			if (!Clockwise)
				step = -step;

			// PaintGrid returns the sector count; PaintYAxis returns false only for an empty value
			// range, and then no series is drawn.
			int over = this.PaintGrid (pmb, cx, cy, dx, dy, rc, step);
			if (!PaintYAxis (pmb, cx, cy, dx, dy, step, over))
				return;

			// -90 normalizes to the grid's 270, so without X data the first point lies on the
			// first spoke.
			double startAngle = useInterval ? 0 : -90;

			bool hit = false;
			bool stop = false;
			int hitSeries = 0, hitPoint = 0;

			for (int currentSeries = pmb.m_firstSeries; currentSeries <= pmb.m_lastSeries; currentSeries++)
			{
				pmb.m_currentSeries = currentSeries;
				pmb.SelectSeries (currentSeries);

				// series hidden, proceed to next
				if (pmb.IsFlag (AttributesFlags.HideSeries))
					continue;

				// firstHidden marks a hidden point 0, which later turns the closing segment into a
				// marker-only call.
				bool firstHidden = false;
				int x = cx, y = cy;
				int prevX = 0, prevY = 0;
				int firstX = cx, firstY = cy;
				double val = 0;
				double min = pmb.m_minY;
				double max = pmb.m_maxY;
				// Maps the value range onto the radius dx, e.g. min 0, max 100, dx 200 gives 2
				// pixels per unit.
				double scale = dx / (max - min);

				// series loop
				for (int currentPoint = 0; currentPoint < numPoints; currentPoint++)
				{
					pmb.m_currentPoint = currentPoint;
					pmb.BeginLoop ();
					pmb.CreateGDIObjects (true);
					// Once an earlier line hit has been recorded, this point gets one more segment
					// and then the loop stops.
					stop = hit;
					double dataValue = pmb.m_dValue;

					// With X data each point's angle is its own X value, negated for anticlockwise
					// flow.
					if (useInterval)
						startAngle = Clockwise ? pmb.m_dXValue : -pmb.m_dXValue;
					GeometryMath.NormalizeAngle (ref startAngle);

					// A hidden value draws no line; only the previous point's marker is drawn, if
					// that point was visible.
					if (DataValues.IsHiddenValue (dataValue))
					{
						if (currentPoint == 0)
							firstHidden = true;
						else if (!DataValues.IsHiddenValue (val)
							&& !PaintSegment (pmb, prevX, prevY, x, y, currentSeries, currentPoint, currentPoint - 1,
								true, cx, cy, ref hitSeries, ref hitPoint))
						{
							hit = true;
							// A marker hit clears InBetween and ends the search at once; a line
							// hit sets it, so the loop goes on one more point and a marker at the
							// line's far end can take the hit instead.
							if ((pmb.m_flags & PaintMarkFlags.InBetween) == 0)
								stop = true;
							if (stop)
								break;
						}
					}
					else
					{
						// Values outside [min, max] are not plotted and x, y keep the last plotted
						// position.
						if (dataValue <= max && dataValue >= min)
						{
							dataValue -= min;
							// Example: value 50 with min 0 and scale 2 gives radius 100 from the
							// center.
							int radius = (int)(dataValue * scale);
							GeometryMath.ComputePointOnCircleRounded (startAngle, radius, radius, cx, cy, out x, out y);

							if (currentPoint == 0)
							{
								firstX = x;
								firstY = y;
							}
							else if (!DataValues.IsHiddenValue (val)
								&& !PaintSegment (pmb, prevX, prevY, x, y, currentSeries, currentPoint, currentPoint - 1,
									false, cx, cy, ref hitSeries, ref hitPoint))
							{
								hit = true;
								if ((pmb.m_flags & PaintMarkFlags.InBetween) == 0)
									stop = true;
								if (stop)
									break;
							}
						}

						prevX = x;
						prevY = y;
						if (stop)
							break;
					}

					// next point
					val = dataValue;
					startAngle += step;
					pmb.EndLoop (0, 0);
				}

				if (stop)
					break;

				// A hidden last value leaves nothing to close, so the series ends here.
				if (DataValues.IsHiddenValue (val))
					continue;

				// closing segment and marker of the last point
				pmb.m_bConnected = false;
				pmb.BeginLoop ();
				pmb.CreateGDIObjects (true);
				// When the shape is open, the closing segment starts and ends at the last point,
				// so only that point's marker is drawn.
				if (!Closed)
				{
					firstX = x;
					firstY = y;
				}
				// firstHidden makes this call draw the marker only, so no line runs back to a
				// hidden first point.
				if (!PaintSegment (pmb, x, y, firstX, firstY, currentSeries, pmb.m_currentPoint, pmb.m_currentPoint,
					firstHidden, cx, cy, ref hitSeries, ref hitPoint))
				{
					hit = true;
					break;
				}
				pmb.EndLoop (0, 0);

				// marker of the first point
				if (!firstHidden && !pmb.m_bDetecting && Closed)
				{
					pmb.m_currentPoint = 0;
					pmb.m_bConnected = false;
					pmb.BeginLoop ();
					pmb.CreateGDIObjects (true);
					PaintSegment (pmb, firstX, firstY, firstX, firstY, currentSeries, 0, -1,
						true, cx, cy, ref hitSeries, ref hitPoint);
					pmb.EndLoop (0, 0);
				}
			}

			// The hit point is left in the current series and point, and zero increments keep the
			// caller from moving on.
			if (hit)
			{
				pmb.m_currentSeries = hitSeries;
				pmb.m_currentPoint = hitPoint;
				incX = incY = 0;
				return;
			}

			// The whole series range was handled in this one call, so the value count drops by
			// numPoints - 1 and the current point moves to the last point.
			pmb.m_nValues -= numPoints - 1;
			pmb.m_currentPoint = pmb.m_lastPoint;
		}

		/// <summary>
		/// Draws the angular grid one sector at a time starting at the top spoke, with its shading,
		/// rim lines, spokes and angle labels, and returns the number of sectors.
		/// </summary>
		private int PaintGrid (PaintMarkBase pmb, int cx, int cy, int dx, int dy, Rectangle rc, double step)
		{
			Axis axis = pmb.m_axisX;
			bool mono = pmb.IsStyle (ChartStyles.Monochrome);

			// align points from center
			Point[] ellip = new Point[3];
			ellip[0].X = cx;
			ellip[0].Y = cy;

			bool circular = Circular;
			bool shadows = Shadows;

			Color inside = pmb.InsideColor;

			// The sector count is truncated, e.g. step 45 gives 8, and 7 points give 51.43 degrees
			// and 7 sectors.
			int over = (int)Math.Abs (360d / step);
			int iR, iG, iB;

			// Shading changes each channel by channel / (over + 1) per sector, e.g. R 200 with 8
			// sectors gives 22.
			if (shadows && inside.A != 0 && !mono)
			{
				iR = inside.R / (over + 1);
				iG = inside.G / (over + 1);
				iB = inside.B / (over + 1);
			}
			else
			{
				shadows = false;
				iB = iG = iR = 0;
			}

			Brush s3 = new SolidBrush (inside);
			Pen ng = pmb.m_axisX.Line.CreatePen (Color.Empty);
			Pen nga = pmb.m_axisY.Line.CreatePen (Color.Empty);

			// The circular grid gets one solid disc only when shading is off; its outline is
			// always drawn.
			if (circular && !pmb.m_bDetecting)
			{
				if (!shadows)
					pmb.m_gx.FillEllipse (s3, rc.Left, rc.Top, dx * 2, dy * 2);
				pmb.m_gx.DrawEllipse (ng, rc.Left, rc.Top, dx * 2, dy * 2);
			}

			GridLine gl = axis.Grids.Major;
			bool major = gl.Visible;
			Pen penGrid = null;
			if (major)
				penGrid = pmb.CreatePen (gl, ElementColor.Grids);

			// labels
			ILabelCollection label = axis.GetActiveLabels ();
			int count = label.Count;
			int nFirst = axis.FirstLabel;
			Font font = axis.Font;
			Color textColor = mono ? Color.Black : axis.TextColor;

			double startAngle = (pmb.m_flags & PaintMarkFlags.UseXData) != 0 ? 0 : 270;
			// The label step is 1 sector, since each sector is already one axis step wide.
			int labelStep = 1;

			Color shade = inside;
			Brush nbt = s3;
			pmb.m_gx.CurrentObject = null;

			int x1, y1;
			GeometryMath.ComputePointOnCircleRounded (startAngle, dx, dy, cx, cy, out x1, out y1);

			for (int j = 0; j < over; j++)
			{
				// A label goes on every labelStep-th spoke shifted by FirstLabel, e.g. step 2 and
				// FirstLabel 0 label j = 1, 3, 5.
				bool showLabel = !pmb.m_bDetecting && axis.Visible
					&& (j + 1 + (labelStep - nFirst)) % labelStep == 0;
				if (showLabel)
					PaintLabel (pmb, over, label, count, font, textColor, x1, y1, startAngle, j);

				startAngle += step;
				GeometryMath.NormalizeAngle (ref startAngle);

				int x2, y2;
				GeometryMath.ComputePointOnCircleRounded (startAngle, dx, dy, cx, cy, out x2, out y2);
				ellip[1].X = x1;
				ellip[1].Y = y1;
				ellip[2].X = x2;
				ellip[2].Y = y2;
				// Reverses the order of the two rim vertices for clockwise flow; the center stays
				// first.
				if (Clockwise)
					RadarHelpers.SwapPoints (ref ellip[1], ref ellip[2]);

				x1 = x2;
				y1 = y2;

				if (!pmb.m_bDetecting)
				{
					// With shading each sector gets its own brush, disposed right after use;
					// otherwise the shared s3 is used and disposed at the end.
					if (shadows)
						nbt = new SolidBrush (shade);

					if (!circular)
					{
						pmb.m_gx.FillPolygon (nbt, ellip);
						pmb.m_gx.DrawLine (ng, ellip[1].X, ellip[1].Y, ellip[2].X, ellip[2].Y);
					}
					else if (shadows)
						pmb.m_gx.FillPie (nbt, rc, startAngle - step, step);

					if (shadows)
						nbt.Dispose ();

					// dividing line
					if (showLabel && (j == 0 || major))
						pmb.m_gx.DrawLine (j == 0 ? nga : penGrid, cx, cy, x1, y1);
				}

				if (shadows)
				{
					// The first half of the sectors get darker and the rest lighter, so the shade
					// returns close to the start color.
					if (j < (over + 1) / 2)
						shade = RadarHelpers.MakeColor (inside.A, shade.R - iR, shade.G - iG, shade.B - iB);
					else
						shade = RadarHelpers.MakeColor (inside.A, shade.R + iR, shade.G + iG, shade.B + iB);
				}
			}

			ng.Dispose ();
			nga.Dispose ();
			if (penGrid != null)
				penGrid.Dispose ();
			s3.Dispose ();
			return over;
		}

		/// <summary>
		/// Text is aligned by its spoke angle: centered at 90 and 270, far-aligned between them,
		/// near-aligned elsewhere, and vertically far from 180 on.
		/// </summary>
		private static void PaintLabel (PaintMarkBase pmb, int over, ILabelCollection label, int count, Font font,
			Color color, int x, int y, double angle, int index)
		{
			StringAlignment horizontal = StringAlignment.Near;
			StringAlignment vertical;

			if (angle == 270 || angle == 90)
				horizontal = StringAlignment.Center;
			else if (angle >= 90 && angle <= 270)
				horizontal = StringAlignment.Far;

			vertical = angle >= 180 ? StringAlignment.Far : StringAlignment.Near;

			string text;
			if (count != 0)
				text = label[index];
			else if ((pmb.m_flags & PaintMarkFlags.UseXData) != 0)
				text = string.Format (pmb.m_culture, "{0}°", index * 360 / over);
			else
				text = string.Format (pmb.m_culture, "{0}", index + 1);

			text = pmb.GetAxisLabelFromEvent (pmb.m_axisX, text);
			DrawText drawText = new DrawText (color, horizontal, vertical);
			drawText.DrawString (pmb.m_gx, font, text, new Point (x, y));
			drawText.Dispose ();
		}

		/// <summary>
		/// Draws value rings from min + step up to max, e.g. min 0, max 100 and step 25 give rings
		/// at 25, 50, 75 and 100. It returns false only when the range is empty; a hidden axis or
		/// hit detection draws nothing but still returns true.
		/// </summary>
		private static bool PaintYAxis (PaintMarkBase pmb, int cx, int cy, int dx, int dy, double step, int over)
		{
			double min = pmb.m_minY;
			double max = pmb.m_maxY;
			if (min >= max)
				return false;

			Axis ay = pmb.m_axisY;
			AxisStyles style = ay.Style;
			if ((style & AxisStyles.Hide) != 0)
				return true;
			if (pmb.m_bDetecting)
				return true;

			double d = ay.CurrentStep;
			// Without a current step, the labels are laid out first to obtain one; a step that is
			// still not positive, including NaN, draws no rings.
			if (d <= 0)
			{
				ay.LayoutLabels (pmb.m_scaleInfo, pmb.m_gx, dy, true);
				d = ay.CurrentStep;
			}

			bool showText = (style & AxisStyles.HideText) == 0;
			if (!(d > 0))
				return true;

			ValueFormat format = ay.LabelsFormat;
			Font font = ay.Font;
			bool mono = pmb.IsStyle (ChartStyles.Monochrome);
			ILabelCollection label = ay.GetActiveLabels ();
			int count = label.Count;
			Color textColor = mono ? Color.Black : ay.TextColor;

			GridLine gl = ay.Grids.Major;
			bool major = gl.Visible;
			Pen penGrid = pmb.CreatePen (gl, ElementColor.Grids);
			DrawText drawText = new DrawText (textColor, StringAlignment.Near, StringAlignment.Near);

			double scale = dx / (max - min);
			// The height of the max label is used to center every ring label on its tick.
			int textHeight = pmb.m_gx.MeasureString (format.FormatNumber (pmb.m_maxY), font).ToSize ().Height;
			int prevX = 0, prevY = 0;

			for (double value = min + d; value <= max; value += d)
			{
				double angle = 270;
				int radius = (int)((value - min) * scale);

				// A ring has over + 1 points so the last segment returns to the top; it gets a
				// label and tick at the top spoke, and the rest is drawn only with a visible major
				// grid.
				for (int g = 0; g <= over; g++)
				{
					int x, y;
					GeometryMath.ComputePointOnCircleRounded (angle, radius, radius, cx, cy, out x, out y);

					if (g == 0)
					{
						if (showText)
						{
							string text;
							if (count == 0)
								text = format.FormatNumber (value);
							else
								text = label[(int)GeometryMath.FloorWithTolerance ((value - min) / ay.LabelValue + 0.1)];

							text = pmb.GetAxisLabelFromEvent (ay, text);
							drawText.DrawString (pmb.m_gx, font, text, new Point (x + 4, y - textHeight / 2));
						}
						pmb.m_gx.DrawLine (penGrid, x - 2, y, x + 2, y);
					}
					else if (major)
						pmb.m_gx.DrawLine (penGrid, prevX, prevY, x, y);
					else
						break;

					angle += step;
					prevX = x;
					prevY = y;
				}
			}

			drawText.Dispose ();
			penGrid.Dispose ();
			return true;
		}

		/// <summary>
		/// Fills the triangle from the segment to the center, strokes the line, then draws the
		/// marker at the start point. During detection it records the hit series and point and
		/// returns false on any hit; otherwise it returns true.
		/// </summary>
		private bool PaintSegment (PaintMarkBase pmb, int x1, int y1, int x2, int y2, int series, int point,
			int markerPoint, bool markerOnly, int cx, int cy, ref int hitSeries, ref int hitPoint)
		{
			bool lineHit = false;
			bool detecting = pmb.m_bDetecting;

			if (!markerOnly)
			{
				if (FillArea)
				{
					Point[] stars = new Point[3];
					stars[0].X = x1;
					stars[0].Y = y1;
					stars[1].X = x2;
					stars[1].Y = y2;
					stars[2].X = cx;
					stars[2].Y = cy;
					pmb.m_gx.FillPolygon (pmb.m_brushFill, stars);
				}

				if (ShowLines)
					pmb.m_gx.DrawLine (pmb.m_penBorder, x1, y1, x2, y2);

				if (detecting && pmb.DetectCheck ())
				{
					hitSeries = series;
					hitPoint = markerPoint;
					pmb.m_flags |= PaintMarkFlags.InBetween;
					lineHit = true;
					pmb.ResetDetect ();
				}
			}

			int index = point;
			int markerStep;
			if (pmb.m_attributesThis.markerStep < 0)
			{
				// A negative step shifts the count, e.g. -3 adds 2, so markers fall on points 1,
				// 4, 7; a positive step below 1 becomes 1.
				markerStep = -pmb.m_attributesThis.markerStep;
				index += markerStep - 1;
			}
			else
				markerStep = Math.Max (pmb.m_attributesThis.markerStep, (short)1);

			if (pmb.m_attributesThis.markerShape != MarkerShape.None && index % markerStep == 0)
			{
				// With highlighting on, the pens and brushes are rebuilt when SelectPoint reports
				// the highlighted point.
				if ((pmb.m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0
					&& pmb.SelectPoint (pmb.m_currentSeries, markerPoint, false))
					pmb.CreateGDIObjects (true);

				pmb.DrawMarker (x1, y1, 0);

				if (detecting && pmb.DetectCheck ())
				{
					pmb.m_flags &= ~PaintMarkFlags.InBetween;
					hitSeries = series;
					hitPoint = markerPoint;
					return false;
				}
			}

			if (detecting)
				return !lineHit;

			pmb.m_gx.CurrentObject = null;
			// Point labels appear only outside detection and not for the marker-only call that
			// passes -1.
			if (pmb.m_attributesThis.pointLabels.visible && markerPoint != -1)
				pmb.PaintCurrentPointLabel (new Point (x1, y1), markerPoint != point);
			return true;
		}

		void IRequiresAmbient.SetAmbient (IAmbient ambient)
		{
			m_ambient = ambient;
		}

		#region — Properties: Private —
		/// <summary>
		/// Sets or clears the given bits and then requests a repaint, so every property change is
		/// redrawn.
		/// </summary>
		private void SetStyle (RadarOptions style, bool flag)
		{
			if (flag)
				this.m_style |= style;
			else
				this.m_style &= ~style;
			Repaint ();
		}
		#endregion

		#region — Repaint support —
		private void Repaint ()
		{
			if (m_ambient != null)
				m_ambient.Repaint (DravoTec.WinForms.Internal.RepaintFlags.UpdateWindows | DravoTec.WinForms.Internal.RepaintFlags.ModifiedAttribute);
		}
		#endregion

		#region — Public —
		public override string ToString()
		{
			// Display name of this gallery.
			return "Radar / Polar";
		}
		#endregion

		#region — Properties: Public —
		/// Retrieves whether every sample of data is joined by a straight line.
		[DefaultValue (true)]
		[NotifyParentProperty (true)]
		#region -- Integration: Related Juggling --
		[EldevexDescription ("Radar.ShowLines")]
		#endregion
		public bool ShowLines
		{
			get
			{
				return (this.m_style & RadarOptions.ShowLines) != 0;
			}
			set
			{
				this.SetStyle (RadarOptions.ShowLines, value);
			}
		}

		/// Retrieves whether there is a fill area within the bounds of the line draw.
		[NotifyParentProperty (true)]
		[DefaultValue (false)]
		#region -- Integration: Related Juggling --
		[EldevexDescription ("Radar.FillArea")]
		#endregion
		public bool FillArea
		{
			get
			{
				return (this.m_style & RadarOptions.FillArea) != 0;
			}
			set
			{
				this.SetStyle (RadarOptions.FillArea, value);
			}
		}

		/// Retrieves whether a simpler X Axis with circular grid should be drawn around the center
		/// of the chart (angular axis).
		[DefaultValue (false)]
		[NotifyParentProperty (true)]
		public bool Circular
		{
			get
			{
				return (this.m_style & RadarOptions.Circular) != 0;
			}
			set
			{
				this.SetStyle (RadarOptions.Circular, value);
			}
		}

		/// <summary>
		/// When true, a closing line joins the last point back to the first.
		/// </summary>
		[DefaultValue (true)]
		[NotifyParentProperty (true)]
		public bool Closed
		{
			get
			{
				return (this.m_style & RadarOptions.Closed) != 0;
			}
			set
			{
				this.SetStyle (RadarOptions.Closed, value);
			}
		}

		/// <summary>
		/// When true, grid sectors are shaded in steps of the inside color instead of one solid
		/// fill; monochrome style or a fully transparent inside color turns this off.
		/// </summary>
		[NotifyParentProperty (true)]
		[DefaultValue (false)]
		public
		bool
		Shadows
		{
			get
			{
				return ( this.m_style & RadarOptions.Shadows ) != 0;
			}
			set
			{
				this.SetStyle (RadarOptions.Shadows, value);
			}
		}

		/// Gets or sets whether points flow in clockwise, or otherwise anti-clockwise, direction.
		[NotifyParentProperty (true)]
		[DefaultValue (true)]
		public bool Clockwise
		{
			get
			{
				return ( this.m_style & RadarOptions.Clockwise ) != 0;
			}
			set
			{
				this.SetStyle (RadarOptions.Clockwise, value);
			}
		}
		#endregion
	}
}
