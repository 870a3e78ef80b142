/*
 * Converts colors between RGB and HSV, with hue in degrees and saturation and brightness in
 * percent, and keeps alpha unchanged. All channels become doubles in 0..1 before the math, and
 * results are turned back into bytes by truncation, so a round trip can lose a step per channel.
 * FromColor gives grays a hue of 0, while FromArgb and FromColorArgb give them UndefinedHue.
 * ToColor detects a gray by zero saturation, and ToColorByHueSector detects one by the -1 hue.
 */
using System;
using System.Drawing;

namespace ValnoVo
{
	/// <summary>
	/// Color conversion between RGB color space and HSV color space
	/// </summary>
	internal struct HsvColor
	{
		// A hue of -1 means that the hue is not applicable (achromatic color).
		public const double UndefinedHue = -1.0;

		// Hue (0,360)
		// Green is 120. Blue is 240. Red is 0/360.
		public double Hue;

		// Saturation (0,100)
		// 0 is pure gray. 100 is most colorful.
		public double Saturation;

		// Value/Brightness (0,100)
		// 0 is total black; 100 is full color.
		public double Brightness;

		// Alpha
		public byte Alpha;

		#region Constructors

		/// <summary>
		/// Converts a color into HSV color space, keeping its A value.
		/// </summary>
		internal static HsvColor FromColor(Color color)
		{
			HsvColor hsv = new HsvColor();

			double red = (double)color.R / 255.0;
			double green = (double)color.G / 255.0;
			double blue = (double)color.B / 255.0;

			double min = Math.Min(red, Math.Min(green, blue));
			double max = Math.Max(red, Math.Max(green, blue));
			double delta = max - min;

			// Brightness is the largest channel scaled to 0..100; for example (255,128,0) has max
			// 1 and so brightness 100.
			hsv.Brightness = max * 100;

			// When all three channels are equal, hue is set to 0 here rather than UndefinedHue,
			// and saturation to 0, which is what ToColor tests.
			if (delta == 0)
			{
				hsv.Hue = 0;
				hsv.Saturation = 0;
			}
			else
			{
				hsv.Saturation = delta / max * 100.0;

				// Each term is the channel's distance from max, scaled so the hue below comes out
				// as a fraction of a full turn; (255,128,0) gives deltaRed 0.5, deltaGreen about
				// 0.583 and deltaBlue about 0.667.
				double deltaRed = (((max - red) / 6.0) + (delta / 2.0)) / delta;
				double deltaGreen = (((max - green) / 6.0) + (delta / 2.0)) / delta;
				double deltaBlue = (((max - blue) / 6.0) + (delta / 2.0)) / delta;

				double hue = 0;

				// The max channel picks the third of the circle: red near 0, green from 1/3 and
				// blue from 2/3, with red checked first on ties. For (255,128,0) hue = 0.667 -
				// 0.583 = 0.084, about 30 degrees.
				if (red == max)
				{
					hue = (deltaBlue - deltaGreen);
				}
				else if (green == max)
				{
					hue = ((1.0 / 3.0) + deltaRed - deltaBlue);
				}
				else if (blue == max)
				{
					hue = ((2.0 / 3.0) + deltaGreen - deltaRed);
				}

				// Wrap into 0..1 so the stored hue stays within 0..360.
				if (hue < 0)
					hue++;

				if (hue > 1)
					hue--;

				hsv.Hue = hue * 360;
			}

			hsv.Alpha = color.A;

			return hsv;
		}

		internal static HsvColor FromColorArgb(Color color)
		{
			return FromArgb(color.A, color.R, color.G, color.B);
		}

		internal static HsvColor FromArgb(byte alpha, byte red, byte green, byte blue)
		{
			double r = (double)red / 255.0;
			double g = (double)green / 255.0;
			double b = (double)blue / 255.0;

			double max, min, delta;
			int sector;

			HsvColor hsv = new HsvColor();

			min = Math.Min(r, Math.Min(g, b));
			max = Math.Max(r, Math.Max(g, b));

			// Achromatic (gray)
			if (max == min)
			{
				hsv.Hue = -1;
				hsv.Saturation = 0;
				hsv.Brightness = max * 100;
			}
			// Chromatic
			else
			{
				// delta is the difference of the two channels other than the minimum, and sector
				// is the 60-degree offset chosen by which channel is the minimum.
				delta = (r == min ? g - b :
					(g == min ? b - r : r - g));

				sector = (r == min ? 3 :
					(g == min ? 5 : 1));

				// For (255,128,0) blue is the minimum, so hue = (1 - 0.498) * 60, about 30. For
				// pure red green is the minimum, delta is -1 and sector is 5, giving 360 rather
				// than 0.
				hsv.Hue = (sector - delta / (max - min)) * 60;
				hsv.Saturation = (max - min) / max * 100;
				hsv.Brightness = max * 100;
			}

			hsv.Alpha = alpha;

			return hsv;
		}

		#endregion // Constructors

		#region Convert Methods

		/// <summary>
		/// Convert HSV color space into RGB color space. The A value is not changed.
		/// </summary>
		internal Color ToColor()
		{
			byte red, green, blue;

			double brightness = this.Brightness / 100.0;
			double saturation = Saturation / 100.0;
			double hue = Hue / 360.0;

			// Hue is ignored for grays, so both 0 and UndefinedHue work here.
			if (Saturation == 0)
			{
				byte gray = (byte)(brightness * 255.0);
				blue = green = red = gray;
			}
			else
			{
				double r, g, b;

				double sector = hue * 6.0;
				// A hue of exactly 360 gives sector 6, which is folded onto sector 0 so that red
				// comes out of the first branch.
				if (sector == 6)
				{
					sector = 0;
				}

				int sectorIndex = (int)Math.Floor(sector);

				// p is the lowest channel, q the falling one and t the rising one. For hue 30 with
				// saturation and brightness 100: sector 0.5, p 0, t 0.5, giving (255,127,0) after
				// truncation.
				double p = brightness * (1 - saturation);
				double q = brightness * (1 - saturation * (sector - sectorIndex));
				double t = brightness * (1 - saturation * (1 - (sector - sectorIndex)));

				if (sectorIndex == 0)
				{
					r = brightness;
					g = t;
					b = p;
				}
				else if (sectorIndex == 1)
				{
					r = q;
					g = brightness;
					b = p;
				}
				else if (sectorIndex == 2)
				{
					r = p;
					g = brightness;
					b = t;
				}
				else if (sectorIndex == 3)
				{
					r = p;
					g = q;
					b = brightness;
				}
				else if (sectorIndex == 4)
				{
					r = t;
					g = p;
					b = brightness;
				}
				else // Should be sectorIndex==5
				{
					r = brightness;
					g = p;
					b = q;
				}

				red = (byte)(r * 255.0);
				green = (byte)(g * 255.0);
				blue = (byte)(b * 255.0);
			}

			return Color.FromArgb(this.Alpha, red, green, blue);
		}


		/// <summary>
		/// Convert HSV color space into RGB color space. The A value is not changed.
		/// </summary>
		internal Color ToColorByHueSector()
		{
			// Achromatic colors use the brightness for every channel.
			double value = this.Brightness / 100.0;

			// Only the exact UndefinedHue takes this path. A gray from FromColor has hue 0 and
			// saturation 0, so p and q both equal value below and the channels still come out
			// equal.
			if (Hue == -1)
			{
				byte gray = (byte)(value * 255.0);
				return Color.FromArgb(this.Alpha, gray, gray, gray);
			}

			double sector = Hue / 60.0;
			double saturation = Saturation / 100.0;

			int sectorIndex = (int)Math.Floor(sector);
			double fraction = sector - sectorIndex;
			// The second channel rises in even sectors and falls in odd ones, so flipping the
			// fraction lets the single q serve both cases. For hue 15 the fraction is 0.25,
			// flipped to 0.75, so green = 0.25 at full saturation.
			if ((sectorIndex & 0x1) == 0)
			{
				fraction = 1.0 - fraction;
			}

			double p = value * (1.0 - saturation);
			double q = value * (1.0 - saturation * fraction);

			double r = 0;
			double g = 0;
			double b = 0;

			// Clamping to 0..1 keeps the byte casts in range even when brightness or saturation
			// lies outside 0..100.
			p = Math.Max(0, Math.Min(p, 1.0));
			q = Math.Max(0, Math.Min(q, 1.0));
			value = Math.Max(0, Math.Min(value, 1.0));

			switch (sectorIndex)
			{
				// Sector 6 comes from a hue of 360, as FromArgb gives for pure red, and is treated
				// like sector 0.
				case 0:
				case 6: r = value; g = q; b = p; break;
				case 1: r = q; g = value; b = p; break;
				case 2: r = p; g = value; b = q; break;
				case 3: r = p; g = q; b = value; break;
				case 4: r = q; g = p; b = value; break;
				case 5: r = value; g = p; b = q; break;
			}

			return Color.FromArgb(this.Alpha, (byte)(r * 255.0), (byte)(g * 255.0), (byte)(b * 255.0));
		}

		#endregion // Convert Methods

		// For debugging.
		public override string ToString()
		{
			return String.Format("{0:f2},{1:f2},{2:f2}", this.Hue, this.Saturation, this.Brightness);
		}

	}
}
