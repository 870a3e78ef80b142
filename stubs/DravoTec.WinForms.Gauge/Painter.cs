// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: plain drawing of a gauge from its
// value and scales, and hit testing against the same geometry.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Gauge.HitDetection;
using DravoTec.WinForms.Gauge.Primitives;

namespace DravoTec.WinForms.Gauge
{
	/// <summary>
	/// Maps the gauge's own coordinates to pixels. Radial gauges measure from the centre in gauge
	/// radii; linear gauges and annotations use fractions (0..1) of the width and height.
	/// </summary>
	internal sealed class GaugeGeometry
	{
		private readonly RectangleF bounds;

		internal GaugeGeometry(RectangleF bounds)
		{
			this.bounds = bounds;
		}

		internal RectangleF Bounds { get { return bounds; } }

		internal PointF Center { get { return new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f); } }

		/// <summary>Pixels per gauge radius.</summary>
		internal float Radius { get { return Math.Min(bounds.Width, bounds.Height) / 2f * 0.95f; } }

		internal PointF FromRadial(PointF p)
		{
			PointF c = Center;
			return new PointF(c.X + p.X * Radius, c.Y + p.Y * Radius);
		}

		internal PointF FromFraction(PointF p)
		{
			return new PointF(bounds.X + p.X * bounds.Width, bounds.Y + p.Y * bounds.Height);
		}

		internal static PointF Polar(PointF center, float radius, float angle)
		{
			double a = angle * Math.PI / 180.0;
			return new PointF(center.X + (float)(radius * Math.Cos(a)), center.Y + (float)(radius * Math.Sin(a)));
		}

		/// <summary>Centre and pixel radius of a radial scale.</summary>
		internal void RadialScale(RadialScale scale, out PointF center, out float radius)
		{
			center = FromRadial(scale.Pivot);
			radius = scale.Radius * Radius;
		}

		/// <summary>Start and end of a linear scale's bar (Min to Max) and its pixel thickness.</summary>
		internal void LinearScale(LinearScale scale, bool vertical, out PointF start, out PointF end, out float thickness)
		{
			PointF anchor = FromFraction(scale.Layout.AnchorPoint);
			if (vertical)
			{
				float half = scale.Size * bounds.Height / 2f;
				start = new PointF(anchor.X, anchor.Y + half);
				end = new PointF(anchor.X, anchor.Y - half);
				thickness = Math.Max(1f, scale.Thickness * bounds.Width);
			}
			else
			{
				float half = scale.Size * bounds.Width / 2f;
				start = new PointF(anchor.X - half, anchor.Y);
				end = new PointF(anchor.X + half, anchor.Y);
				thickness = Math.Max(1f, scale.Thickness * bounds.Height);
			}
		}

		internal static PointF Lerp(PointF a, PointF b, float f)
		{
			return new PointF(a.X + (b.X - a.X) * f, a.Y + (b.Y - a.Y) * f);
		}
	}

	internal static class GaugePainter
	{
		internal static void Paint(BaseGauge gauge, Graphics g, Rectangle rect)
		{
			GaugeGeometry geo = new GaugeGeometry(rect);
			Palette palette = gauge.Palette;
			if (gauge.BackColor.A > 0)
			{
				using (Brush back = new SolidBrush(gauge.BackColor))
					g.FillRectangle(back, rect);
			}
			using (Font font = gauge.Font.CreateFont(Math.Min(rect.Width, rect.Height)))
			{
				if (gauge is RadialGauge)
					PaintRadial((RadialGauge)gauge, g, geo, font);
				else if (gauge is LinearGauge)
					PaintLinear((LinearGauge)gauge, g, geo, font);
				else if (gauge is DigitalPanel)
					PaintDigital((DigitalPanel)gauge, g, geo);
				PaintImages(gauge, g, geo);
				PaintTitles(gauge, g, geo, font);
			}
		}

		private static void PaintFrame(Graphics g, GraphicsPath face, Palette palette, bool visible, bool glare, ShadowEffect shadow, RectangleF box, int styleNumber)
		{
			if (shadow == ShadowEffect.Full)
			{
				using (Matrix shift = new Matrix())
				using (GraphicsPath shade = (GraphicsPath)face.Clone())
				using (Brush b = new SolidBrush(Color.FromArgb(60, Color.Black)))
				{
					shift.Translate(3f, 3f);
					shade.Transform(shift);
					g.FillPath(b, shade);
				}
			}
			using (Brush b = new SolidBrush(palette.Face))
				g.FillPath(b, face);
			if (visible)
			{
				float width = Math.Max(2f, Math.Min(box.Width, box.Height) * (0.02f + (styleNumber % 4) * 0.01f));
				using (Pen p = new Pen(palette.Frame, width))
					g.DrawPath(p, face);
			}
			if (glare)
			{
				RectangleF upper = new RectangleF(box.X + box.Width * 0.1f, box.Y + box.Height * 0.05f, box.Width * 0.8f, box.Height * 0.45f);
				using (Brush b = new LinearGradientBrush(new RectangleF(upper.X, upper.Y, upper.Width, upper.Height + 1f), Color.FromArgb(90, Color.White), Color.FromArgb(0, Color.White), LinearGradientMode.Vertical))
					g.FillEllipse(b, upper);
			}
		}

		private static void PaintRadial(RadialGauge gauge, Graphics g, GaugeGeometry geo, Font font)
		{
			Palette palette = gauge.Palette;
			float r = geo.Radius;
			PointF c = geo.Center;
			RectangleF box = new RectangleF(c.X - r, c.Y - r, 2 * r, 2 * r);
			using (GraphicsPath face = new GraphicsPath())
			{
				string border = gauge.Border.Style.Name;
				if (border.StartsWith("Rectangular"))
					face.AddRectangle(box);
				else if (border.StartsWith("SemiCircular"))
				{
					face.AddPie(box.X, box.Y, box.Width, box.Height, 180f, 180f);
					face.CloseFigure();
				}
				else
					face.AddEllipse(box);
				PaintFrame(g, face, palette, gauge.Border.Visible, gauge.Border.Glare, gauge.Shadow, box, gauge.Border.Style.Number);
			}
			foreach (RadialScale scale in gauge.Scales)
			{
				if (!scale.Visible)
					continue;
				PointF center;
				float radius;
				geo.RadialScale(scale, out center, out radius);
				RectangleF arc = new RectangleF(center.X - radius, center.Y - radius, radius * 2, radius * 2);
				float thickness = Math.Max(1f, scale.Thickness * r);
				foreach (Section section in scale.Sections)
				{
					float a0 = scale.AngleOf(section.Min), a1 = scale.AngleOf(section.Max);
					using (Pen p = new Pen(section.Color, thickness * 2f))
						DrawArc(g, p, arc, a0, a1 - a0);
				}
				foreach (Strip strip in scale.Strips)
				{
					float sr = radius * strip.Radius;
					RectangleF sarc = new RectangleF(center.X - sr, center.Y - sr, sr * 2, sr * 2);
					float a0 = scale.AngleOf(strip.Min), a1 = scale.AngleOf(strip.Max);
					using (Pen p = new Pen(strip.Color, Math.Max(1f, strip.Thickness * r)))
						DrawArc(g, p, sarc, a0, a1 - a0);
				}
				if (scale.Bar.Visible)
				{
					using (Pen p = new Pen(palette.Scale, scale.Bar.Border.Visible ? Math.Max(1f, scale.Bar.Border.Thickness) : thickness))
						DrawArc(g, p, arc, scale.StartAngle, scale.SweepAngle);
				}
				if (scale.Tickmarks.Visible)
				{
					foreach (TickValue tick in TickValues(scale))
					{
						float angle = scale.AngleOf(tick.Value);
						float length = radius * 0.12f * tick.Mark.Size;
						float offset = Offset(tick.Mark.Position, tick.Mark.PositionCustom, radius, length);
						PointF inner = GaugeGeometry.Polar(center, radius + offset - length, angle);
						PointF outer = GaugeGeometry.Polar(center, radius + offset, angle);
						DrawTick(g, tick.Mark, palette.Scale, inner, outer, Math.Max(1f, length * 0.15f));
						if (tick.Mark.Label.Visible)
						{
							float labelRadius = radius + Offset(tick.Mark.Label.Position, tick.Mark.Label.PositionCustom / 100f * radius, radius, length * 2.2f) - length * 1.1f;
							DrawCenteredText(g, scale.LabelText(tick.Value), font, palette.Text, GaugeGeometry.Polar(center, labelRadius, angle));
						}
					}
				}
				foreach (Indicator indicator in scale.Indicators)
				{
					float angle = scale.AngleOf(indicator.Value);
					Color color = indicator.Color.IsEmpty ? palette.Indicator : indicator.Color;
					if (indicator is Needle)
					{
						Needle needle = (Needle)indicator;
						PointF tip = GaugeGeometry.Polar(center, radius * needle.Size, angle);
						float width = Math.Max(1.5f, radius * (needle.Style.Name.StartsWith("Thick") ? 0.06f : 0.025f));
						using (Pen p = new Pen(color, width))
						{
							p.StartCap = LineCap.Round;
							p.EndCap = LineCap.Triangle;
							g.DrawLine(p, center, tip);
						}
					}
					else if (indicator is Marker)
					{
						Marker marker = (Marker)indicator;
						PointF at = GaugeGeometry.Polar(center, radius, angle);
						DrawMarker(g, at, Math.Max(3f, marker.Size * r / 50f), color, marker.Style.Number);
					}
					else if (indicator is Filler)
					{
						Filler filler = (Filler)indicator;
						double origin = double.IsNaN(filler.Origin) ? scale.Min : filler.Origin;
						float a0 = scale.AngleOf(origin);
						using (Pen p = new Pen(Color.FromArgb(200, color), thickness * 2f))
							DrawArc(g, p, arc, a0, angle - a0);
					}
				}
				if (scale.Cap.Visible)
				{
					float cr = Math.Max(2f, scale.Cap.Size * r);
					using (Brush b = new SolidBrush(palette.Frame))
						g.FillEllipse(b, center.X - cr, center.Y - cr, cr * 2, cr * 2);
				}
			}
		}

		private static void PaintLinear(LinearGauge gauge, Graphics g, GaugeGeometry geo, Font font)
		{
			Palette palette = gauge.Palette;
			RectangleF box = geo.Bounds;
			box.Inflate(-2f, -2f);
			using (GraphicsPath face = new GraphicsPath())
			{
				float round = Math.Min(box.Width, box.Height) * 0.15f;
				if (gauge.Border.Style.Number % 2 == 0 && round > 1f)
					AddRoundRect(face, box, round);
				else
					face.AddRectangle(box);
				PaintFrame(g, face, palette, gauge.Border.Visible, gauge.Border.Glare, gauge.Shadow, box, gauge.Border.Style.Number);
			}
			bool vertical = gauge.IsVertical;
			foreach (LinearScale scale in gauge.Scales)
			{
				if (!scale.Visible)
					continue;
				PointF start, end;
				float thickness;
				geo.LinearScale(scale, vertical, out start, out end, out thickness);
				PointF normal = vertical ? new PointF(-1f, 0f) : new PointF(0f, -1f);
				foreach (Section section in scale.Sections)
				{
					using (Pen p = new Pen(section.Color, thickness))
						g.DrawLine(p, GaugeGeometry.Lerp(start, end, scale.Fraction(section.Min)), GaugeGeometry.Lerp(start, end, scale.Fraction(section.Max)));
				}
				if (scale.Bar.Visible)
				{
					using (Pen p = new Pen(palette.Scale, scale.Bar.Border.Visible ? Math.Max(1f, scale.Bar.Border.Thickness) : thickness))
						g.DrawLine(p, start, end);
				}
				float unit = vertical ? geo.Bounds.Width : geo.Bounds.Height;
				if (scale.Tickmarks.Visible)
				{
					foreach (TickValue tick in TickValues(scale))
					{
						PointF at = GaugeGeometry.Lerp(start, end, scale.Fraction(tick.Value));
						float length = unit * 0.12f * tick.Mark.Size;
						float offset = Offset(tick.Mark.Position, tick.Mark.PositionCustom * unit, thickness, length);
						PointF a = new PointF(at.X + normal.X * (offset - length), at.Y + normal.Y * (offset - length));
						PointF b = new PointF(at.X + normal.X * offset, at.Y + normal.Y * offset);
						DrawTick(g, tick.Mark, palette.Scale, a, b, Math.Max(1f, length * 0.15f));
						if (tick.Mark.Label.Visible)
						{
							float lo = offset - length * 2.2f;
							DrawCenteredText(g, scale.LabelText(tick.Value), font, palette.Text, new PointF(at.X + normal.X * lo, at.Y + normal.Y * lo));
						}
					}
				}
				foreach (Indicator indicator in scale.Indicators)
				{
					PointF at = GaugeGeometry.Lerp(start, end, scale.Fraction(indicator.Value));
					Color color = indicator.Color.IsEmpty ? palette.Indicator : indicator.Color;
					if (indicator is Filler)
					{
						Filler filler = (Filler)indicator;
						double origin = double.IsNaN(filler.Origin) ? scale.Min : filler.Origin;
						using (Pen p = new Pen(Color.FromArgb(220, color), Math.Max(1f, thickness * scale.FillerVolume)))
							g.DrawLine(p, GaugeGeometry.Lerp(start, end, scale.Fraction(origin)), at);
					}
					else if (indicator is Needle)
					{
						Needle needle = (Needle)indicator;
						float length = unit * 0.25f * needle.Size;
						using (Pen p = new Pen(color, Math.Max(1.5f, thickness * 0.3f)))
							g.DrawLine(p, new PointF(at.X - normal.X * length / 2f, at.Y - normal.Y * length / 2f), new PointF(at.X + normal.X * length / 2f, at.Y + normal.Y * length / 2f));
					}
					else if (indicator is Marker)
					{
						Marker marker = (Marker)indicator;
						DrawMarker(g, at, Math.Max(3f, marker.Size * unit / 50f), color, marker.Style.Number);
					}
				}
			}
		}

		private static void PaintDigital(DigitalPanel panel, Graphics g, GaugeGeometry geo)
		{
			Palette palette = panel.Palette;
			RectangleF box = geo.Bounds;
			box.Inflate(-2f, -2f);
			using (GraphicsPath face = new GraphicsPath())
			{
				face.AddRectangle(box);
				PaintFrame(g, face, palette, panel.Border.Visible, panel.Border.Glare, ShadowEffect.None, box, panel.Border.Style.Number);
			}
			string text = panel.FormattedValue;
			float height = Math.Max(4f, box.Height * 0.6f * Math.Max(0.1f, Math.Min(1f, panel.Appearance.Size)));
			string family = panel.Appearance.Style.Name.StartsWith("Led") ? FontFamily.GenericSansSerif.Name : FontFamily.GenericMonospace.Name;
			using (Font font = new Font(family, height, FontStyle.Bold, GraphicsUnit.Pixel))
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Far;
				format.LineAlignment = StringAlignment.Center;
				RectangleF textBox = RectangleF.Inflate(box, -box.Height * 0.1f, 0f);
				int alpha = Math.Max(0, Math.Min(255, panel.Appearance.OffDigitTransparency * 255 / 100));
				if (alpha > 0)
				{
					using (Brush off = new SolidBrush(Color.FromArgb(alpha, palette.Text)))
						g.DrawString(OffDigits(text), font, off, textBox, format);
				}
				using (Brush on = new SolidBrush(palette.Indicator))
					g.DrawString(text, font, on, textBox, format);
			}
		}

		/// <summary>The unlit segments behind a text: every digit shown as an 8.</summary>
		private static string OffDigits(string text)
		{
			char[] chars = text.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (char.IsDigit(chars[i]))
					chars[i] = '8';
			}
			return new string(chars);
		}

		private static void PaintImages(BaseGauge gauge, Graphics g, GaugeGeometry geo)
		{
			foreach (BaseImage image in gauge.Images)
			{
				Image picture = image.GetImage();
				if (!image.Visible || picture == null)
					continue;
				RectangleF target = ImageBounds(image, geo);
				GraphicsState state = g.Save();
				PointF c = new PointF(target.X + target.Width / 2f, target.Y + target.Height / 2f);
				g.TranslateTransform(c.X, c.Y);
				g.RotateTransform(image.Angle);
				g.DrawImage(picture, new RectangleF(-target.Width / 2f, -target.Height / 2f, target.Width, target.Height));
				g.Restore(state);
			}
		}

		internal static RectangleF ImageBounds(BaseImage image, GaugeGeometry geo)
		{
			float w = image.Size.Width * geo.Bounds.Width, h = image.Size.Height * geo.Bounds.Height;
			PointF anchor = geo.FromFraction(image.Layout.AnchorPoint);
			return new RectangleF(anchor.X - w / 2f, anchor.Y - h / 2f, w, h);
		}

		private static void PaintTitles(BaseGauge gauge, Graphics g, GaugeGeometry geo, Font font)
		{
			foreach (Title title in gauge.Titles)
			{
				Color color = title.Color.IsEmpty ? gauge.Palette.Text : title.Color;
				DrawCenteredText(g, title.Text, font, color, geo.FromFraction(title.Location));
			}
		}

		internal struct TickValue
		{
			internal double Value;
			internal Tickmark Mark;
		}

		/// <summary>
		/// The values of the major, medium and minor tickmarks: Major.Count intervals over the scale,
		/// each divided by Medium.Count, each of those by Minor.Count.
		/// </summary>
		internal static List<TickValue> TickValues(Scale scale)
		{
			List<TickValue> ticks = new List<TickValue>();
			TickmarkSet set = scale.Tickmarks;
			int majors = Math.Max(1, set.Major.Count);
			int mediums = Math.Max(1, set.Medium.Count);
			int minors = Math.Max(1, set.Minor.Count);
			double step = (scale.Max - scale.Min) / majors;
			for (int i = 0; i <= majors; i++)
			{
				double v = scale.Min + i * step;
				Add(ticks, set.Major, v);
				if (i == majors)
					break;
				for (int j = 0; j < mediums; j++)
				{
					double mv = v + j * step / mediums;
					if (j > 0)
						Add(ticks, set.Medium, mv);
					for (int k = 1; k < minors; k++)
						Add(ticks, set.Minor, mv + k * step / mediums / minors);
				}
			}
			return ticks;
		}

		private static void Add(List<TickValue> ticks, Tickmark mark, double value)
		{
			if (!mark.Visible || mark.Style.Name == "None")
				return;
			TickValue tick;
			tick.Value = value;
			tick.Mark = mark;
			ticks.Add(tick);
		}

		private static float Offset(Position position, float custom, float barWidth, float length)
		{
			switch (position)
			{
				case Position.Inside: return 0f;
				case Position.Center: return length / 2f;
				case Position.Outside: return length;
				case Position.TopOutside: return length * 1.5f;
				case Position.Ahead: return length * 2f;
				default: return custom;
			}
		}

		private static void DrawTick(Graphics g, Tickmark mark, Color color, PointF a, PointF b, float width)
		{
			using (Pen p = new Pen(color, mark.Style.Number % 3 == 0 ? width * 2f : width))
				g.DrawLine(p, a, b);
		}

		private static void DrawMarker(Graphics g, PointF at, float size, Color color, int shape)
		{
			using (Brush b = new SolidBrush(color))
			{
				if (shape % 2 == 1)
					g.FillPolygon(b, new PointF[] { new PointF(at.X, at.Y + size), new PointF(at.X - size, at.Y - size), new PointF(at.X + size, at.Y - size) });
				else
					g.FillEllipse(b, at.X - size, at.Y - size, size * 2, size * 2);
			}
		}

		private static void DrawArc(Graphics g, Pen pen, RectangleF arc, float start, float sweep)
		{
			if (arc.Width < 1f || arc.Height < 1f || Math.Abs(sweep) < 0.01f)
				return;
			g.DrawArc(pen, arc, start, sweep);
		}

		private static void DrawCenteredText(Graphics g, string text, Font font, Color color, PointF at)
		{
			if (string.IsNullOrEmpty(text))
				return;
			using (Brush b = new SolidBrush(color))
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				g.DrawString(text, font, b, at, format);
			}
		}

		private static void AddRoundRect(GraphicsPath path, RectangleF r, float radius)
		{
			float d = radius * 2;
			path.AddArc(r.X, r.Y, d, d, 180, 90);
			path.AddArc(r.Right - d, r.Y, d, d, 270, 90);
			path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
			path.AddArc(r.X, r.Bottom - d, d, d, 90, 90);
			path.CloseFigure();
		}

		/// <summary>Adds to the stack the scale and the indicator under the point, if any.</summary>
		internal static void HitTest(BaseGauge gauge, Rectangle rect, Point point, HitTestTargetStack stack)
		{
			GaugeGeometry geo = new GaugeGeometry(rect);
			foreach (BaseImage image in gauge.Images)
			{
				if (image.Visible && ImageBounds(image, geo).Contains(point))
				{
					stack.Push(image);
					return;
				}
			}
			if (gauge is RadialGauge)
			{
				foreach (RadialScale scale in ((RadialGauge)gauge).Scales)
				{
					PointF center;
					float radius;
					geo.RadialScale(scale, out center, out radius);
					float dx = point.X - center.X, dy = point.Y - center.Y;
					float distance = (float)Math.Sqrt(dx * dx + dy * dy);
					if (distance > radius * 1.15f)
						continue;
					stack.Push(scale);
					float angle = (float)(Math.Atan2(dy, dx) * 180.0 / Math.PI);
					foreach (Indicator indicator in scale.Indicators)
					{
						float diff = Math.Abs(Normalize(scale.AngleOf(indicator.Value) - angle));
						if (Math.Min(diff, 360f - diff) < 8f)
						{
							stack.Push(indicator);
							break;
						}
					}
					return;
				}
			}
			else if (gauge is LinearGauge)
			{
				LinearGauge linear = (LinearGauge)gauge;
				foreach (LinearScale scale in linear.Scales)
				{
					PointF start, end;
					float thickness;
					geo.LinearScale(scale, linear.IsVertical, out start, out end, out thickness);
					RectangleF area = RectangleF.FromLTRB(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Max(start.X, end.X), Math.Max(start.Y, end.Y));
					area.Inflate(thickness * 2f + 4f, thickness * 2f + 4f);
					if (!area.Contains(point))
						continue;
					stack.Push(scale);
					float length = linear.IsVertical ? start.Y - end.Y : end.X - start.X;
					float along = linear.IsVertical ? start.Y - point.Y : point.X - start.X;
					float f = length == 0f ? 0f : along / length;
					foreach (Indicator indicator in scale.Indicators)
					{
						if (Math.Abs(scale.Fraction(indicator.Value) - f) < 0.04f || (indicator is Filler && f <= scale.Fraction(indicator.Value)))
						{
							stack.Push(indicator);
							break;
						}
					}
					return;
				}
			}
		}

		private static float Normalize(float angle)
		{
			angle %= 360f;
			return angle < 0 ? angle + 360f : angle;
		}
	}
}
