/*
 * Yields shades of one base colour: hue and saturation stay fixed while brightness steps up from
 * 30 by 70/count on each call.
 */
using System.Drawing;

namespace ValnoVo
{
	internal class ColorSequence
	{
		private HsvColor color;
		private int index;
		private int count;

		public ColorSequence(Color baseColor, int count) {
			color = HsvColor.FromColor(baseColor);
			this.index = 0;
			this.count = count;
		}

		public Color NextColor() {
			// With count 7 this gives 30, 40, …, 90; calls past count go above 100 and are clamped
			// to full brightness.
			double e = (double)this.index * (70.0 / this.count) + 30;
			color.Value = e;
			this.index++;
			Color r = color.ToColorFromHue();
			return r;
		}
	}
}
