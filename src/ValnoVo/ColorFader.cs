/*
 * Produces shades of one color by keeping its hue and saturation and raising the brightness on
 * each call.
 */
using System.Drawing;

namespace ValnoVo
{
	/// <summary>
	/// Enumerates shades of a color
	/// </summary>
	class ColorFader
	{
		private HsvColor color;
		private int index = 0;
		private int count = 0;

		public ColorFader(Color baseColor, int count)
		{
			this.color = HsvColor.FromColorArgb(baseColor);
			this.index = 0;
			this.count = count;
		}

		public Color NextColor()
		{
			// With a count of 4 the brightness runs 30, 47.5, 65, 82.5; it reaches 100 only when
			// index equals count.
			double brightness = (this.index * (70.0 / this.count)) + 30.0;
			this.color.Brightness = brightness;
			this.index++;
			return this.color.ToColorByHueSector();
		}
	}
}
