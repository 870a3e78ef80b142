/*
 * Prepares and caches the fill brush and outline pens for the current series, then paints point
 * markers with them. PrepareFillBrush and UpdatePens rebuild a brush or pen only when the series
 * attributes differ from the cached ones. They dispose the old object and raise the NewBrush or
 * NewPen flag. DrawMarker, DrawSeriesMarker and the static DrawMarkerGlyph and DrawMarkerShape
 * then paint with those cached objects, so the prepare calls must run before drawing. While
 * m_bDetecting is set, most methods skip GDI work or return copies of the border pen.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	using DravoTec.WinForms.Internal;

	sealed internal partial class SeriesPainter : DravoTec.WinForms.Internal.PaintMarkBase
	{
		void PrepareFillBrush(ref Rectangle fillRect, bool bHaveGradient)
		{
			Color colorFrom;
			Color colorTo;
			Color colorBorder;
			Brush gradient;
			FillMode fillMode;
			FillMode brushFillMode;
			if (m_bDetecting)
			{
				return;
			}
			// The brushColorFrom, brushColorTo and brushedFillMode values are the cache key; a
			// brush is built only when this key differs from them.
			colorFrom = m_attributesThis.color;
			colorTo = m_attributesThis.alternateColor;
			colorBorder = colorFrom;
			gradient = null;
			fillMode = brushFillMode = m_attributesThis.fillMode;
			switch (brushFillMode)
			{
			case FillMode.Solid:
				// Solid brushes compare only the first colour, because the alternate colour is not
				// used.
				if (brushedFillMode != FillMode.Solid || colorFrom != brushColorFrom)
				{
					gradient = new SolidBrush(colorFrom);
				}
				break;

			case FillMode.Monochrome:
			case FillMode.Pattern:
				// Monochrome reuses the pattern brush with fixed black and white, and the border
				// colour becomes white.
				if (brushFillMode == FillMode.Monochrome)
				{
					colorFrom = Color.Black;
					colorBorder = colorTo = Color.White;
				}
				if (brushedFillMode != FillMode.Pattern || colorFrom != brushColorFrom || colorTo != brushColorTo)
				{
					gradient = CreateFillBrush(colorFrom, colorTo);
				}
				break;

			case FillMode.Gradient:
				if (brushedFillMode != FillMode.Gradient || colorFrom != brushColorFrom || colorTo != brushColorTo)
				{
					gradient = CreateGradientBrush(colorFrom, colorTo, fillRect, bHaveGradient);
				}
				break;

			// An unknown fill mode leaves gradient null, so the current brush and cache stay as
			// they are.
			default:
				gradient = null;
				break;
			}

			if (gradient == null)
			{
				return;
			}

			// The 3D engine receives the new brush before the cache swap, together with the border
			// colour and effect.
			if (m_engine3D != null)
			{
				m_engine3D.SelectColor(m_gx, gradient, colorBorder, m_attributesThis.borderEffect);
			}

			// the brush changed
			if (m_brushFill != null)
			{
				// The previous brush is owned here and is disposed before it is replaced.
				m_brushFill.Dispose();
			}
			m_brushFill = gradient;
			brushColorFrom = colorFrom;
			brushColorTo = colorTo;
			brushedFillMode = fillMode;
			m_flags |= PaintMarkFlags.NewBrush;
			return;
		}

		void UpdatePens()
		{
			if (m_bDetecting)
			{
				return;
			}
			// The border pen must be updated first, because UpdateBorderPen sets m_bBorders, which
			// UpdateMarkerPen reads.
			UpdateBorderPen();
			UpdateMarkerPen();
		}

		void UpdateBorderPen()
		{
			// Line-type galleries need a pen even when borders are off. The do/while(false) block
			// works as a block that can be left with break.
			var pixelPen = (m_dwTypeProp & GalleryProp.NeedPen) != 0;
			m_bBorders = !IsFlag(AttributesFlags.NoBorders);

			Pen border = null;
			do
			{
				if (pixelPen || m_bBorders)
				{
					bool useBordersForLines = IsFlag(AttributesFlags.UseBorderForLines);
					LineInfo info = pixelPen ? m_attributesThis.line : m_attributesThis.border;
					// Line series take the series colour unless UseBorderForLines asks for the
					// border colour rules.
					info.color = GetBorderColor(pixelPen && !useBordersForLines);
					// An existing pen is reused when the line settings and colour match the cached
					// borderInfo.
					if (!info.Equals(ref borderInfo) || m_penBorder == null)
					{
						border = info.CreatePen();
						border.Alignment = PenAlignment.Right;
						borderInfo = info;
					}
					break;
				}
				// With no borders and no pen needed, a transparent pen stands in. An existing pen
				// with zero alpha is kept rather than replaced.
				if (m_penBorder != null && m_penBorder.Color.A == 0)
				{
					break;
				}
				border = new Pen(Color.Transparent);
			}
			while(false);

			if (border == null)
			{
				return;
			}

			if (m_penBorder != null)
			{
				m_penBorder.Dispose();
			}
			m_penBorder = border;
			m_flags |= PaintMarkFlags.NewPen;
			return;
		}

		void UpdateMarkerPen()
		{
			if ((m_dwTypeProp & GalleryProp.Marker) == 0)
			{
				return;
			}
			// The current marker pen is reused when points share one colour, there is no border
			// effect and borders are shown. Otherwise it is rebuilt.
			if (m_penMarker != null && (m_dwMultiMask & (MultiFlag.BorderColor | MultiFlag.Color)) == 0
				&& m_attributesThis.borderEffect == BorderEffect.None && m_bBorders)
			{
				return;
			}

			if (m_penMarker != null && !m_bDetecting)
			{
				m_penMarker.Dispose();
			}

			// With borders off, the marker outline takes the series colour.
			Color c = GetBorderColor(!m_bBorders);

			m_penMarker = ChartUtils.GetDefaultColoredPen( c, m_attributesThis.border.width );
			if (m_attributesThis.borderEffect == BorderEffect.Raised)
			{
				// Raised markers draw their top and left edges with the stock white pen, which
				// must never be disposed. In every other case both pens are the same object, which
				// DrawMarkerShape tests for by reference.
				m_penMarkerLeft = Pens.White;
			}
			else
			{
				m_penMarkerLeft = m_penMarker;
			}
			return;
		}

		Color GetBorderColor(bool fromSeries)
		{
			Color elementColor;
			do 
			{
				// Priority order is: monochrome gives black, then the series colour, then a colour
				// derived from the border effect, then the configured border colour. For example,
				// a non-monochrome Raised series with fromSeries false gets
				// GetBorderEffectColor(Raised, color).
				if (m_attributesThis.fillMode == FillMode.Monochrome || IsStyle(ChartStyles.Monochrome))
				{
					elementColor = Color.Black;
					break;
				}
				if (fromSeries)
				{
					elementColor = m_attributesThis.color;
					break;
				}
				if (m_attributesThis.borderEffect != BorderEffect.None)
				{
					elementColor = ChartUtils.GetBorderEffectColor(m_attributesThis.borderEffect, m_attributesThis.color);
					break;
				}
				elementColor = m_attributesThis.border.color;
			} while(false);

			return elementColor;
		}

		public override Pen CreatePen(Line line, ElementColor elemColor)
		{
			if (m_bDetecting)
			{
				// During detection a copy of the border pen is returned, so the caller may dispose
				// it.
				return ChartUtils.SafeClonePen(m_penBorder);
			}

			Color c = IsStyle( ChartStyles.Monochrome ) ? Color.Black : Color.Empty;

			// A null line builds a pen from the element colour, and the monochrome black is not
			// applied on this path.
			if (line == null)
			{
				return new Pen(ResolveElementColor(elemColor, Color.Empty));
			}

			return line.CreatePen( c );
		}

		public override Pen CreatePenWithDimming(Line line, HighlightState highlighted)
		{
			Color c;
			Pen pen;

			if (m_bDetecting)
			{
				return ChartUtils.SafeClonePen(m_penBorder);
			}

			// Line must not be null here, because it is read without a check.
			c = IsStyle( ChartStyles.Monochrome ) ? Color.Black : line.Color;
			c = ResolveHighlightColor(c, highlighted);

			pen = line.CreatePen( c );
			if (highlighted == HighlightState.Highlighted)
			{
				// Highlighted lines are drawn one unit wider; for example, width 2 becomes 3.
				pen.Width += 1;
			}

			return pen;
		}

		public override Pen CreateBorderPen(Color borderColor, BorderEffect borderEffect, out bool canBeNotDisposed)
		{
			Pen pen;
			if (IsFlag(AttributesFlags.NoBorders))
			{
				// The stock transparent pen is shared, and canBeNotDisposed is false for it. A
				// newly created pen reports true.
				pen = Pens.Transparent;
				canBeNotDisposed = false;
			}
			else
			{
				pen = new Pen(ChartUtils.GetBorderEffectColor(borderEffect, borderColor));
				canBeNotDisposed = true;
			}

			return pen;
		}

		static public void DrawMarkerShape(IGraphicsEx gx, int cx, int cy, int radius, MarkerShape shape, Brush brush, Pen border, Pen borderLeft2, bool multicolorBorder, Font fnt, Image image, Color markerColors)
		{
			// The diameter is always odd so the marker centres on cx. For example, radius 3 gives
			// diameter 7, and at cx 10 gives x 6, one pixel further left than cx - radius.
			int diameter = radius * 2 + 1;

			Brush brushFore = brush;
			if (multicolorBorder)
			{
				// Monochrome markers are filled black whatever brush is passed.
				brushFore = Brushes.Black;
			}

			int x, y;
			x = cx - radius - 1;
			y = cy - radius - 1;

			switch (shape)
			{
			case MarkerShape.Rect:
			case MarkerShape.Picture:
				// A Picture marker with no image falls back to a rectangle. The image rectangle
				// starts at cx - radius, one pixel inside x.
				if (shape == MarkerShape.Picture && image != null)
				{
					RectangleF dstRect = new RectangleF(cx - radius, cy - radius, radius * 2 + 1, radius * 2 + 1);
					gx.DrawImage(image, dstRect);
					break;
				}
				gx.FillRectangle(brushFore, x, y, diameter, diameter);
				// Different pens produce a bevel: the inset top and left edges use borderLeft2 and
				// the bottom and right edges use border.
				if (border != borderLeft2)
				{
					gx.DrawLine(borderLeft2, x + 1, y + 1, x + 1, y + diameter);
					gx.DrawLine(borderLeft2, x + 1, y + 1, x + diameter, y + 1);
					gx.DrawLine(border, x, y + diameter, x + diameter, y + diameter);
					gx.DrawLine(border, x + diameter, y, x + diameter, y + diameter);
				}
				else
				{
					gx.DrawRectangle(border, x, y, diameter, diameter);
				}
				break;

			case MarkerShape.Circle:
				gx.FillEllipse(brushFore, x, y, diameter, diameter);
				gx.DrawEllipse(border, x, y, diameter, diameter);
				break;

			case MarkerShape.Triangle:
				Point [] points = new Point[3];
				// The apex is at the top and the base at the bottom. Only the left edge gets the
				// bevel pen.
				points[0].X = cx; points[0].Y = cy - radius;
				points[1].X = cx - radius; points[1].Y = cy + radius;
				points[2].X = cx + radius; points[2].Y = cy + radius;
				gx.FillPolygon(brushFore, points);
				gx.DrawPolygon(border, points);
				if (border != borderLeft2)
				{
					gx.DrawLine(borderLeft2, points[0].X, points[0].Y, points[1].X, points[1].Y);
				}
				break;

			case MarkerShape.InvertedTriangle:
				Point [] points1 = new Point[3];
				points1[0].X = cx; points1[0].Y = cy + radius;
				points1[1].X = x; points1[1].Y = y;
				points1[2].X = cx + radius; points1[2].Y = y;
				gx.FillPolygon(brushFore, points1);
				gx.DrawPolygon(border, points1);
				if (border != borderLeft2)
				{
					gx.DrawLine(borderLeft2, x + 1, y + 1, points1[2].X - 1, y + 1);
				}
				break;

			case MarkerShape.Diamond:
				Point [] points2 = new Point[4];
				points2[0].X = cx; points2[0].Y = cy - radius;
				points2[1].X = cx + radius; points2[1].Y = cy;
				points2[2].X = cx; points2[2].Y = cy + radius;
				points2[3].X = cx - radius; points2[3].Y = cy;
				gx.FillPolygon(brushFore, points2);
				gx.DrawPolygon(border, points2); 
				if (border != borderLeft2)
				{
					gx.DrawLine(borderLeft2, points2[0].X, points2[0].Y + 1, points2[3].X + 1, points2[3].Y);
				}
 				break;

			case MarkerShape.Many:
				// Three smaller shapes overlap, two in gray with black outlines.
				// ResolveMarkerShape turns Many into a single shape, so only direct callers reach
				// this case.
				DrawMarkerShape(gx, cx-1, cy-1, radius-1, MarkerShape.Rect, Brushes.Gray, Pens.Black, borderLeft2, multicolorBorder, fnt, image, markerColors);
				DrawMarkerShape(gx, cx+1, cy+1, radius-1, MarkerShape.Circle, Brushes.Gray, Pens.Black, borderLeft2, multicolorBorder, fnt, image, markerColors);
 				DrawMarkerShape(gx, cx, cy+2, radius-1, MarkerShape.Triangle, brush, border, borderLeft2, multicolorBorder, fnt, image, markerColors);
				break;

			case MarkerShape.HorizontalLine:
				// A one-pixel fill line sits inside an outline two pixels high.
				gx.FillRectangle(brushFore, x, cy, diameter + 1 ,1);
				gx.DrawRectangle(border, x - 1, cy - 1, diameter + 2, 2);
				break;

			case MarkerShape.VerticalLine:
				gx.FillRectangle(brushFore, cx, y, 1, diameter + 1);
				gx.DrawRectangle(border, cx - 1, y - 1, 2, diameter + 2);
				break;

			case MarkerShape.Cross:
				// The outlines are drawn first so the one-pixel fills cover the point where the
				// two bars cross.
				gx.DrawRectangle(border, x - 1, cy - 1, diameter + 2, 2);
				gx.DrawRectangle(border, cx - 1, y - 1, 2, diameter + 2);
				gx.FillRectangle(brushFore, x, cy, diameter + 1, 1);
				gx.FillRectangle(brushFore, cx, y, 1, diameter + 1);
				break;

			case MarkerShape.Marble:
				Engine3D.PaintRaisedArea(gx, x, y, diameter, diameter, brushFore, border, true, markerColors); break;

			case MarkerShape.X:
				// Each diagonal is drawn three times, shifted by -1, 0 and +1 pixels horizontally,
				// so the fill-coloured centre line is bordered on both sides. The short corner
				// lines close the ends.
				Pen pen2 = new Pen(brushFore);
				gx.DrawLine(border, x - 1, y,		 x + diameter - 1, y + diameter); 
				gx.DrawLine(pen2, x, y,				 x + diameter, y + diameter);
				gx.DrawLine(border, x + 1, y,		 x + diameter + 1, y + diameter);

				gx.DrawLine(border, x + diameter - 1, y, x - 1, y + diameter);
				gx.DrawLine(pen2, x + diameter, y, x, y + diameter);
				gx.DrawLine(border, x + diameter + 1, y, x + 1, y + diameter);

				/*corners*/
				gx.DrawLine(border, x - 1,			y, x + 1,			y); /*top-left*/
				gx.DrawLine(border, x - 1, y + diameter, x + 1,  y + diameter); /*left-bottom*/
				gx.DrawLine(border, x + diameter - 1,  y, x + diameter + 1,  y); /*top right*/
				gx.DrawLine(border, x + diameter - 1, y + diameter, x + diameter + 1,  y + diameter); /*right-bottom*/

				pen2.Dispose();
	
				break;

			case MarkerShape.None:
			default:
				// Negative shape values carry a character code as their absolute value; for
				// example, -42 draws the character with code 42, centred on cx and cy. None and
				// other unknown non-negative values draw nothing.
				if ((int)shape < 0) /*text marker*/
				{
					string ch = new string((char)System.Math.Abs((int)shape), 1);

					StringFormat stf = new StringFormat();
					stf.Alignment = StringAlignment.Center;
					stf.LineAlignment = StringAlignment.Center;

					gx.DrawString(ch, fnt, brushFore, cx, cy, stf);

					stf.Dispose();
				}
				else
				{
					return;
				}
				break;
			}
		}

		public override void DrawMarker(int cx, int cy, int z)
		{
			// The series marker size is used as the radius.
			DrawMarker(cx, cy, z, m_attributesThis.markerSize);
		}
		
		public override void DrawMarker(int cx, int cy, int z, int radius)
		{
			Point p;
			MarkerShape markerShape;

			if (m_attributesThis.markerShape == MarkerShape.None)
			{
				return;
			}

			if (m_bDetecting)
			{
				return;
			}

			bool fIs3D = IsFlag(AttributesFlags.Show3D);

			Point3D _;
			// When the engine reports the point (0,0,100) as visible, the marker is moved by
			// m_zWidth along z. m_engine3D must be set here, although PrepareFillBrush checks it
			// for null.
			if (m_engine3D.IsVisible(0, 0, 100, out _))
			{
				z += m_zWidth;
			}

			if (fIs3D)
			{
				DravoTec.WinForms.Internal.Point3D p3d = new DravoTec.WinForms.Internal.Point3D();
				p3d.x = cx;
				p3d.y = cy;
				p3d.z = z;
				// Only 3D charts project the point; 2D coordinates are used as given.
				p = m_engine3D.Project(ref p3d);
				cx = p.X;
				cy = p.Y;
			}

			// The shape is resolved by series index, so Many gives each series its own shape.
			markerShape = ResolveMarkerShape(m_currentSeries, m_attributesThis.markerShape, m_attributesThis.fillMode);

			DrawMarkerShape(m_gx, cx, cy, radius, markerShape,
				m_brushFill, m_penMarker, m_penMarkerLeft, IsStyle( ChartStyles.Monochrome ),
				m_markerFont, m_attributesThis.image, m_attributesThis.color);
		}

		public void DrawSeriesMarker(int x, int y, int radius, int height, bool drawLine)
		{
			MarkerShape markerShape = ResolveMarkerShape(m_currentSeries, m_attributesThis.markerShape, m_attributesThis.fillMode);
			// Non-marker galleries pass the border pen for both edge pens, which gives a plain
			// outline with no monochrome fill.
			bool hasMarkerColors = (m_dwTypeProp & GalleryProp.Marker) != 0;

			DrawMarkerGlyph(m_gx, markerShape, x, y, radius, height, drawLine ? m_penBorder : null,
				(m_brushFill != null) ? m_brushFill : Brushes.Transparent,
				hasMarkerColors ? m_penMarker : m_penBorder,
				hasMarkerColors ? m_penMarkerLeft : m_penBorder,
				m_markerFont, hasMarkerColors ? IsStyle(ChartStyles.Monochrome) : false,
				m_attributesThis.image, m_attributesThis.color);
		}
		
		static public void DrawMarkerGlyph(IGraphicsEx gx, MarkerShape markerShape, int x, int y,
			int radius, int height, Pen border, Brush brush, Pen borderLeft, Pen borderLeft2, Font fnt, bool multicolorBorder, Image image, Color markerColors)
		{
			// A non-zero height draws only a bar centred on y. For example, radius 4 and height 6
			// at (20,10) fill (16,7,8,6).
			if (height != 0)
			{
				gx.FillRectangle(brush, x - radius, y - height / 2, radius * 2, height);
				return;
			}

			if (markerShape != MarkerShape.Picture && border != null && markerShape >= 0)
			{
				// The line spans about three radii, then the marker shrinks to half size. For
				// example, radius 5 draws from x-7 to x+7 and a marker of radius 2. Text markers
				// (negative values) get no line.
				gx.DrawLine(border, x - radius * 3 / 2, y, x + radius * 3 / 2, y);
				radius /= 2;
			}

			if (markerShape != MarkerShape.None)
			{
				DrawMarkerShape(gx, x, y, radius, markerShape, brush, borderLeft, borderLeft2, multicolorBorder, fnt, image, markerColors);
			}
		}

		static public MarkerShape ResolveMarkerShape(int pos, MarkerShape shape, FillMode fillMode)
		{
			if (shape == MarkerShape.Many)
			{
				// Many cycles through values 1 to 11 by position; for example, pos 13 gives 1 + 13
				// % 11 = 3. This step runs first so that a resolved Marble still passes the check
				// below.
				shape = (MarkerShape)(1 + pos % 11);
			}
			// Marble is kept only for solid fills; every other fill mode draws a circle instead.
			if (shape == MarkerShape.Marble && fillMode != FillMode.Solid)
			{
				shape = MarkerShape.Circle;
			}
			return shape;
		}
	};
}
