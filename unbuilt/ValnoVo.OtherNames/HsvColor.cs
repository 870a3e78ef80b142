/*
 * Holds a colour as hue in degrees, saturation and brightness as percentages, and alpha, and
 * converts it to and from System.Drawing.Color. There are two conversion pairs with different
 * conventions. FromRgbColor and ToColor mark a gray by zero saturation with hue 0.
 * FromColor/FromArgbValues and ToColorFromHue mark a gray with AchromaticHue and give pure red a
 * hue of 360 instead of 0.
 */
using System;
using System.Drawing;

namespace ValnoVo
{
	internal struct HsvColor
	{
		/// <summary>
		/// Hue marker that FromArgbValues sets when all channels are equal; ToColorFromHue checks
		/// for it and returns a gray straight away.
		/// </summary>
		public const double AchromaticHue = -1;

		public double Hue;
		public double Saturation;
		public double Value;
		public byte Alpha;

		/// <summary>
		/// Each channel's distance to the maximum is scaled by the chroma to get the hue. For
		/// example, (255,128,0) gives r=1, g≈0.502, b=0, so rc=0.5, gc≈0.583, bc≈0.667,
		/// h=bc-gc≈0.083 and Hue≈30. Grays get Hue 0 and Saturation 0.
		/// </summary>
		internal static HsvColor FromRgbColor(Color color) {
			HsvColor l = new HsvColor();
			double r = (double)color.R / (double)255;
			double g = (double)color.G / (double)255;
			double b = (double)color.B / (double)255;
			double mn1 = Math.Min(r, Math.Min(g, b));
			double mx1 = Math.Max(r, Math.Max(g, b));
			double cx1 = mx1 - mn1;
			l.Value = mx1 * (double)100;
			if (cx1 == 0) {
				l.Hue = 0;
				l.Saturation = 0;
			} else {
				l.Saturation = cx1 / mx1 * (double)100;
				double rc = ((mx1 - r) / (double)6 + cx1 / (double)2) / cx1;
				double gc = ((mx1 - g) / (double)6 + cx1 / (double)2) / cx1;
				double bc = ((mx1 - b) / (double)6 + cx1 / (double)2) / cx1;
				double h = 0;
				if (r == mx1) {
					h = bc - gc;
				}
				else if (g == mx1) {
					h = 1.0 / 3 + rc - bc;
				}
				else if (b == mx1) {
					h = 2.0 / 3 + gc - rc;
				}
				// Wraps h back into 0..1, because the red branch goes negative for hues just below
				// 360.
				if (h < 0) {
					h++;
				}
				if (h > 1) {
					h--;
				}
				l.Hue = h * (double)360;
			}
			l.Alpha = color.A;
			return l;
		}

		internal static HsvColor FromColor(Color color) {
			return FromArgbValues(color.A, color.R, color.G, color.B);
		}

		internal static HsvColor FromArgbValues(byte alpha, byte red, byte green, byte blue) {
			double r = (double)red / (double)255;
			double g = (double)green / (double)255;
			double b = (double)blue / (double)255;
			double mn1 = Math.Min(r, Math.Min(g, b));
			double mx1 = Math.Max(r, Math.Max(g, b));
			double h, d; int i;
			HsvColor l = new HsvColor();
			if (mx1 == mn1) {
				l.Hue = HsvColor.AchromaticHue;
				l.Saturation = 0;
				l.Value = mx1 * (double)100;
			} else {
				// The smallest channel picks the sector: blue smallest gives 0–120, red smallest
				// 120–240 and green smallest 240–360. Pure red (255,0,0) takes the green branch
				// with d=-1 and i=5, so its Hue is 360 and never 0.
				d = r == mn1 ? g - b : g == mn1 ? b - r : r - g;
				i = r == mn1 ? 3 : g == mn1 ? 5 : 1;
				h = (i - d / (mx1 - mn1)) * (double)60;
				l.Hue = h;
				l.Saturation = (mx1 - mn1) / mx1 * (double)100;
				l.Value = mx1 * (double)100;
			}
			l.Alpha = alpha;
			return l;
		}

		internal Color ToColor() {
			byte bv, gv, rv;
			double br = this.Value / (double)100;
			double bg = Saturation / (double)100;
			double h = Hue / (double)360;
			// Zero saturation goes straight to a gray, which also covers the hue-0 grays that
			// FromRgbColor produces.
			if (Saturation == 0) {
				rv = gv = bv = (byte)(br * (double)255);
			} else {
				double vr, vg, vb;
				double var_h = h * (double)6;
				// A hue of 360 would give sector 6, so it is folded back to sector 0 (red).
				if (var_h == (double)6) {
					var_h = (double)0;
				}
				int var_i = (int)Math.Floor(var_h);
				double var_1 = br * (1.0 - bg);
				double var_2 = br * (1.0 - bg * (var_h - var_i));
				double var_3 = br * (1.0 - bg * (1.0 - (var_h - var_i)));
				if (var_i == 0) {
					vr = br;
					vg = var_3;
					vb = var_1;
				}
				else if (var_i == 1) {
					vr = var_2;
					vg = br;
					vb = var_1;
				}
				else if (var_i == 2) {
					vr = var_1;
					vg = br;
					vb = var_3;
				}
				else if (var_i == 3) {
					vr = var_1;
					vg = var_2;
					vb = br;
				}
				else if (var_i == 4) {
					vr = var_3;
					vg = var_1;
					vb = br;
				}
				else {
					vr = br;
					vg = var_1;
					vb = var_2;
				}

				// The casts truncate, so a channel of 0.5 becomes 127, not 128.
				rv = (byte)(vr * (double)255);
				gv = (byte)(vg * (double)255);
				bv = (byte)(vb * (double)255);
			}
			return Color.FromArgb(this.Alpha, rv, gv, bv);
		}

		internal Color ToColorFromHue() {
			double v = this.Value / (double)100;
			byte gray;
			if (Hue == HsvColor.AchromaticHue) {
				gray = (byte)(v * (double)255);
				return Color.FromArgb(this.Alpha, gray, gray, gray);
			}
			double hf = Hue / (double)60;
			double s = Saturation / (double)100;
			int hi = (int)Math.Floor(hf);
			double f = hf - hi;
			// In even sectors the rising channel uses 1-f so that n climbs from m to v; in odd
			// sectors n falls from v as f grows.
			if ((hi & 1) == 0) {
				f = 1.0 - f;
			}
			double m = v * (1.0 - s);
			double n = v * (1.0 - s * f);
			double r = (double)0, g = (double)0, b = (double)0;
			// Clamping keeps a Value above 100, which ColorSequence can produce, from overflowing
			// the byte casts below.
			m = Math.Max((double)0, Math.Min(m, (double)1));
			n = Math.Max((double)0, Math.Min(n, (double)1));
			v = Math.Max((double)0, Math.Min(v, (double)1));
			switch (hi) {
			// Case 6 catches Hue 360, which FromArgbValues gives pure red.
			case 0: case 6:
				r = v;
				g = n;
				b = m;
				break;
			case 1:
				r = n;
				g = v;
				b = m;
				break;
			case 2:
				r = m;
				g = v;
				b = n;
				break;
			case 3:
				r = m;
				g = n;
				b = v;
				break;
			case 4:
				r = n;
				g = m;
				b = v;
				break;
			case 5:
				r = v;
				g = m;
				b = n;
				break;
			}
			return Color.FromArgb(this.Alpha, (byte)(r * (double)255),
				(byte)(g * (double)255), (byte)(b * (double)255));
		}

		public override string ToString() {
			return String.Format("{0:f2},{1:f2},{2:f2}", Hue, Saturation, Value);
		}
	}
}
