/*
 * Converts colors between RGB and hue/saturation/brightness, and steps one base color through
 * brightness levels to build a palette. HsvColor has two separate conversion pairs. FromColor with
 * ToRgbColor marks grays with hue 0. FromArgb with ToRgbColorBySector marks grays with
 * AchromaticHue. BrightnessRamp uses the second pair: it converts its base color once, then each
 * NextColor call overwrites only the brightness and converts back, so hue, saturation and alpha
 * stay the same across the palette.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec;
using ValnoVo.Data;
using System.Resources;
using ValnoVo.Commands;
using System.Security.Policy;
using System.Management.Automation.Runspaces;
using System.Management.Automation.Host;
using System.Web;
using System.Web.Services.Description;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Web.Services.Discovery;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;


namespace ValnoVo
{
    #region HSB <-> RGB conversions

    /// <summary>
    /// A value type, so every copy is independent; BrightnessRamp relies on changing the copy held
    /// in its own field.
    /// </summary>
    internal struct HsvColor
    {
        /// <summary>
        /// Gray marker that FromArgb stores when all channels are equal and ToRgbColorBySector
        /// tests for; it lies outside 0-360, so it cannot be a real hue.
        /// </summary>
        public const double AchromaticHue = -1;

        public double Hue; // 0 - 360
        public double Saturation; // percentage (0~100%)
        public double Brightness; // percentage (0~100%)
        public byte Alpha;

        internal static HsvColor FromColor(Color c)
        {
            HsvColor hsb = new HsvColor();

            // Channels are scaled to 0..1 so max, min and delta are fractions.
            double r = (double)c.R / 255;
            double g = (double)c.G / 255;
            double b = (double)c.B / 255;

            double min = Math.Min(r, Math.Min(g, b));
            double max = Math.Max(r, Math.Max(g, b));
            double delta = max - min;

            // Brightness is the largest channel as a percentage; for (255,128,0) it is 100.
            hsb.Brightness = max * 100;

            // Equal channels are gray. Here hue is set to 0, not AchromaticHue, and the divisions
            // by delta below are skipped.
            if (delta == 0)
            {
                hsb.Hue = 0;
                hsb.Saturation = 0;
            }
            else
            {
                hsb.Saturation = delta / max * 100;

                // Each channel's distance from max, normalized by delta; the branch below combines
                // two of them into a hue measured as a fraction of a full turn.
                double del_R = (((max - r) / 6) + (delta / 2)) / delta;
                double del_G = (((max - g) / 6) + (delta / 2)) / delta;
                double del_B = (((max - b) / 6) + (delta / 2)) / delta;

                double h = 0;
                // The channel that holds max picks the base third of the circle. For (0,255,0):
                // del_R and del_B are both (1/6+0.5)/1, about 0.667, so h is about 0.333, which is
                // 120 degrees.
                if (r == max)
                    h = del_B - del_G;
                else if (g == max)
                    h = (0.333333333333333) + del_R - del_B;
                else if (b == max)
                    h = (0.666666666666667) + del_G - del_R;

                // The differences can fall just outside 0..1, so h is wrapped back into one turn
                // before scaling to degrees.
                if (h < 0)
                    h += 1;
                if (h > 1)
                    h -= 1;

                hsb.Hue = h * 360;
            }

            hsb.Alpha = c.A;
            return hsb;
        }


        internal static HsvColor FromArgbColor(Color color)
        {
            // Forwards to FromArgb, so grays come back with AchromaticHue, not 0.
            return HsvColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        internal static HsvColor FromArgb(byte alpha, byte red, byte green, byte blue)
        {
            double r = (double)red / 255;
            double g = (double)green / 255;
            double b = (double)blue / 255;

            double min = Math.Min(r, Math.Min(g, b));
            double max = Math.Max(r, Math.Max(g, b));

            // Gray returns early, which also avoids dividing by max - min below.
            if (max == min)
                return new HsvColor() { Hue = HsvColor.AchromaticHue, Saturation = 0, Brightness = max * 100, Alpha = alpha };

            // The minimum channel picks the sector. For (0,255,0): f = g - b = 1 and i = 3, giving
            // hue (3-1)*60 = 120. Pure red gives f = -1 and i = 5, so hue is 360, not 0.
            double f = (r == min) ? g - b : ((g == min) ? b - r : r - g);
            double i = (r == min) ? 3 : ((g == min) ? 5 : 1);
            return new HsvColor() { Hue = ((i - f / (max - min)) * 60), Saturation = ((max - min) / max) * 100, Brightness = max * 100, Alpha = alpha };
        }

        internal Color ToRgbColor()
        {
            byte v1, v2, v3;
            double b = this.Brightness / 100.0;
            double s = this.Saturation / 100.0;
            double h = this.Hue / 360.0;

            // Grays are detected by saturation, so both gray conventions (hue 0 or AchromaticHue)
            // come out gray here.
            if (this.Saturation == 0)
                v3 = v2 = v1 = (byte)(b * 255);
            else
            {
                double varH = h * 6;
                // Hue 360 would give varI 6 and fall into the final else with falling equal to b,
                // producing magenta; wrapping to 0 keeps it red.
                if (varH == 6)
                    varH = 0;
                int varI = (int)Math.Floor(varH);
                // low is the weakest channel; falling and rising move between b and low across a
                // sector.
                double low = b * (1 - s);
                double falling = b * (1 - s * (varH - varI));
                double rising = b * (1 - s * (1 - (varH - varI)));

                double r, g, bl;
                if (varI == 0)
                {
                    r = b;
                    g = rising;
                    bl = low;
                }
                else if (varI == 1)
                {
                    r = falling;
                    g = b;
                    bl = low;
                }
                else if (varI == 2)
                {
                    r = low;
                    g = b;
                    bl = rising;
                }
                else if (varI == 3)
                {
                    r = low;
                    g = falling;
                    bl = b;
                }
                else if (varI == 4)
                {
                    r = rising;
                    g = low;
                    bl = b;
                }
                else
                {
                    r = b;
                    g = low;
                    bl = falling;
                }
                // Casting to byte truncates, so 0.5 becomes 127, not 128.
                v1 = (byte)(r * 255);
                v2 = (byte)(g * 255);
                v3 = (byte)(bl * 255);
            }

            return Color.FromArgb(this.Alpha, v1, v2, v3);
        }

        internal Color ToRgbColorBySector()
        {
            double b = this.Brightness / 100.0;
            byte v;
            if (this.Hue == HsvColor.AchromaticHue)
            {
                v = (byte)(b * 255);
                return Color.FromArgb(this.Alpha, v, v, v);
            }

            double h = this.Hue / 60.0;
            double s = this.Saturation / 100.0;

            // Sector index from hue/60; for hue 90, h is 1.5, i is 1 and f is 0.5.
            int i = (int)Math.Floor(h);
            double f = h - i;
            // Even sectors mirror f, so the single value n serves as the rising channel in even
            // sectors and the falling one in odd sectors.
            if ((i & 1) == 0)
                f = 1 - f;

            double m = b * (1 - s);
            double n = b * (1 - s * f);

            double r = 0, g = 0, bl = 0;
            // Clamping keeps brightness above 100 (as BrightnessRamp gives once it runs past its
            // count) at full intensity instead of overflowing the byte cast.
            b = Math.Max(0, Math.Min(b, 1));
            n = Math.Max(0, Math.Min(n, 1));
            m = Math.Max(0, Math.Min(m, 1));
            // A hue of 420 or more, or a negative hue other than the marker, matches no case and
            // leaves every channel 0, giving black.
            switch (i)
            {
                case (0):
                // Sector 6 is reached only at exactly 360, the hue FromArgb gives pure red.
                case (6):
                    r = b;
                    g = n;
                    bl = m;
                    break;
                case (1):
                    r = n;
                    g = b;
                    bl = m;
                    break;
                case (2):
                    r = m;
                    g = b;
                    bl = n;
                    break;
                case (3):
                    r = m;
                    g = n;
                    bl = b;
                    break;
                case (4):
                    r = n;
                    g = m;
                    bl = b;
                    break;
                case (5):
                    r = b;
                    g = m;
                    bl = n;
                    break;
            }
            return Color.FromArgb(this.Alpha, (byte)(r * 255), (byte)(g * 255), (byte)(bl * 255));
        }

        public override string ToString()
        {
            // Alpha is left out; values are shown to two decimals.
            return string.Format("{0:f2},{1:f2},{2:f2}", Hue, Saturation, Brightness);
        }

    }

    #endregion

    internal class BrightnessRamp
    {
        /// <summary>
        /// Hue, saturation and alpha come from the base color; only Brightness is overwritten on
        /// each call.
        /// </summary>
        HsvColor baseColor;
        int index;
        int count;
        public BrightnessRamp(Color baseColor, int paletteSize)
        {
            this.baseColor = HsvColor.FromArgbColor(baseColor);
            index = 0;
            count = paletteSize;
        }

        public Color NextColor()
        {
            // Levels start at 30 and rise by 70/count; with count 5 they are 30, 44, 58, 72 and
            // 86, so 100 is only reached on the call after count.
            double level = 30 + index * (70 / (double)count);

            baseColor.Brightness = level;
            index++;
            return baseColor.ToRgbColorBySector();
        }
    }
}
