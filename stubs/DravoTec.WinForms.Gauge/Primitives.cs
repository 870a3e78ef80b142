// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: value types, enums, palette and
// font of the gauge model, with only the members that ValnoVo and the gauge designer use.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WinForms.Gauge.Internal
{
	/// <summary>
	/// A point in the gauge's own coordinates (fractions of the gauge or of the scale radius).
	/// </summary>
	[Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
	public struct GfxPointF
	{
		private float x;
		private float y;

		public GfxPointF(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float X { get { return x; } set { x = value; } }
		public float Y { get { return y; } set { y = value; } }

		public static implicit operator PointF(GfxPointF p)
		{
			return new PointF(p.x, p.y);
		}

		public static implicit operator GfxPointF(PointF p)
		{
			return new GfxPointF(p.X, p.Y);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}; {1}", x, y);
		}

		public static GfxPointF Parse(string s)
		{
			string[] parts = s.Split(';');
			return new GfxPointF(float.Parse(parts[0].Trim(), CultureInfo.InvariantCulture), float.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
		}
	}
}

namespace DravoTec.WinForms.Gauge
{
	/// <summary>Where a tickmark or its label sits relative to the scale bar.</summary>
	public enum Position
	{
		Inside,
		Center,
		Outside,
		TopOutside,
		Ahead,
		/// <summary>Placed at PositionCustom, a signed offset from the bar.</summary>
		Custom,
	}

	/// <summary>What a layout's anchor point is relative to.</summary>
	public enum LayoutTarget
	{
		Container,
		Border,
		PlotArea,
		Scale,
		FixedRelativeToGauge,
	}

	/// <summary>
	/// Formats of BaseGauge.Export/Import. Binary and Native both hold the whole gauge; Xml and
	/// Template both hold it as readable XML (the callers name each pair both ways).
	/// </summary>
	public enum FileFormat
	{
		Binary = 0,
		Native = Binary,
		Xml = 1,
		Template = Xml,
	}

	public enum ShadowEffect
	{
		None,
		Full,
	}

	/// <summary>Vertical placement of an annotation (image, title) relative to the scales.</summary>
	public enum AnnotationVerticalPosition
	{
		Inside,
		AboveScale,
		Bottom,
	}

	/// <summary>
	/// Font sizes of a GaugeFont, in points at a gauge 200 pixels high (the font grows with the
	/// gauge). The named sizes and the numbered ones are both in use.
	/// </summary>
	public enum GaugeFontSize
	{
		Small = 8,
		Medium = 10,
		Large = 12,
		Larger = 14,
		XLarge = Larger,
		ExtraLarge = 24,
		Id15 = 15,
		Id16 = 16,
		_16 = Id16,
		Size16 = Id16,
		Id17 = 17,
		Size18 = 18,
		_20 = 20,
	}

	/// <summary>
	/// Named colour set of a gauge: the colours of face, border, scale, text and indicators.
	/// A string converts to the palette of that name.
	/// </summary>
	[Serializable, TypeConverter(typeof(PaletteConverter))]
	public sealed class Palette
	{
		private static readonly string[] names = new string[] { "BlackForest", "Default", "Blue", "Green", "Red", "Gray", "Sunset", "Ocean", "Gold", "Silver",
			// the palette names ValnoVo offers for its gauges (-Palette, GaugeInfo.paletteNames)
			"HighContrast", "Professional", "EarthTones", "ModernBusiness", "NatureSky", "Mesa", "BrownSugar", "NatureAdventure", "SandAndSky",
			"Colorful", "DarkPastels", "Vivid", "Classic", "Autumn", "Oceanica", "Slate", "SnowyPine", "LilacsInMist", "RainyDay", "Alternate",
			"Simple", "Windows", "DravoTec6" };
		private static readonly Color[][] colors = new Color[][]
		{
			// face, border, scale, text, indicator
			new Color[] { Color.FromArgb(30, 30, 30), Color.FromArgb(70, 90, 70), Color.WhiteSmoke, Color.WhiteSmoke, Color.OrangeRed },
			new Color[] { Color.White, Color.Gray, Color.Black, Color.Black, Color.Red },
			new Color[] { Color.AliceBlue, Color.SteelBlue, Color.Navy, Color.Navy, Color.OrangeRed },
			new Color[] { Color.Honeydew, Color.SeaGreen, Color.DarkGreen, Color.DarkGreen, Color.Crimson },
			new Color[] { Color.MistyRose, Color.Firebrick, Color.Maroon, Color.Maroon, Color.Black },
			new Color[] { Color.Gainsboro, Color.DimGray, Color.Black, Color.Black, Color.Red },
			new Color[] { Color.LightYellow, Color.DarkOrange, Color.SaddleBrown, Color.SaddleBrown, Color.DarkRed },
			new Color[] { Color.LightCyan, Color.Teal, Color.DarkSlateGray, Color.DarkSlateGray, Color.Coral },
			new Color[] { Color.Cornsilk, Color.Goldenrod, Color.DarkGoldenrod, Color.Black, Color.DarkRed },
			new Color[] { Color.WhiteSmoke, Color.Silver, Color.DimGray, Color.Black, Color.RoyalBlue },
			new Color[] { Color.Black, Color.White, Color.Yellow, Color.White, Color.Lime },                                   // HighContrast
			new Color[] { Color.WhiteSmoke, Color.FromArgb(60, 80, 110), Color.FromArgb(40, 50, 70), Color.Black, Color.FromArgb(200, 60, 40) }, // Professional
			new Color[] { Color.FromArgb(240, 230, 210), Color.FromArgb(120, 90, 50), Color.FromArgb(90, 60, 30), Color.FromArgb(70, 50, 30), Color.OliveDrab }, // EarthTones
			new Color[] { Color.White, Color.FromArgb(0, 70, 130), Color.FromArgb(30, 30, 30), Color.FromArgb(30, 30, 30), Color.FromArgb(230, 120, 0) }, // ModernBusiness
			new Color[] { Color.FromArgb(225, 240, 255), Color.FromArgb(70, 130, 180), Color.FromArgb(20, 70, 120), Color.FromArgb(20, 70, 120), Color.ForestGreen }, // NatureSky
			new Color[] { Color.FromArgb(250, 235, 215), Color.FromArgb(190, 90, 50), Color.FromArgb(120, 50, 30), Color.FromArgb(120, 50, 30), Color.FromArgb(60, 110, 140) }, // Mesa
			new Color[] { Color.FromArgb(245, 225, 200), Color.FromArgb(140, 90, 50), Color.FromArgb(100, 60, 30), Color.FromArgb(80, 50, 25), Color.FromArgb(190, 60, 30) }, // BrownSugar
			new Color[] { Color.FromArgb(235, 245, 225), Color.FromArgb(85, 120, 60), Color.FromArgb(50, 80, 40), Color.FromArgb(50, 80, 40), Color.DarkOrange }, // NatureAdventure
			new Color[] { Color.FromArgb(250, 240, 210), Color.FromArgb(100, 150, 200), Color.FromArgb(120, 100, 60), Color.FromArgb(70, 70, 70), Color.FromArgb(40, 110, 180) }, // SandAndSky
			new Color[] { Color.White, Color.FromArgb(0, 120, 215), Color.Black, Color.Black, Color.FromArgb(230, 30, 120) },         // Colorful
			new Color[] { Color.FromArgb(60, 60, 75), Color.FromArgb(140, 120, 160), Color.FromArgb(210, 200, 220), Color.FromArgb(230, 225, 235), Color.FromArgb(240, 170, 150) }, // DarkPastels
			new Color[] { Color.White, Color.FromArgb(220, 0, 80), Color.Black, Color.Black, Color.FromArgb(0, 160, 230) },          // Vivid
			new Color[] { Color.Ivory, Color.DarkSlateGray, Color.Black, Color.Black, Color.DarkRed },                             // Classic
			new Color[] { Color.FromArgb(255, 245, 225), Color.FromArgb(180, 80, 20), Color.FromArgb(110, 50, 20), Color.FromArgb(110, 50, 20), Color.FromArgb(200, 40, 20) }, // Autumn
			new Color[] { Color.FromArgb(220, 240, 245), Color.FromArgb(0, 105, 140), Color.FromArgb(0, 60, 90), Color.FromArgb(0, 60, 90), Color.FromArgb(255, 120, 80) }, // Oceanica
			new Color[] { Color.FromArgb(225, 230, 235), Color.FromArgb(100, 110, 125), Color.FromArgb(50, 55, 65), Color.FromArgb(50, 55, 65), Color.FromArgb(200, 70, 50) }, // Slate
			new Color[] { Color.FromArgb(245, 250, 250), Color.FromArgb(40, 90, 70), Color.FromArgb(30, 60, 50), Color.FromArgb(30, 60, 50), Color.FromArgb(180, 30, 40) }, // SnowyPine
			new Color[] { Color.FromArgb(245, 240, 250), Color.FromArgb(150, 120, 180), Color.FromArgb(90, 70, 120), Color.FromArgb(90, 70, 120), Color.FromArgb(120, 160, 90) }, // LilacsInMist
			new Color[] { Color.FromArgb(230, 235, 240), Color.FromArgb(110, 125, 145), Color.FromArgb(60, 70, 85), Color.FromArgb(60, 70, 85), Color.FromArgb(40, 110, 170) }, // RainyDay
			new Color[] { Color.White, Color.FromArgb(80, 80, 80), Color.FromArgb(40, 40, 40), Color.Black, Color.FromArgb(0, 150, 80) }, // Alternate
			new Color[] { Color.White, Color.Black, Color.Black, Color.Black, Color.Black },                                      // Simple
			new Color[] { SystemColors.Window, SystemColors.ActiveBorder, SystemColors.WindowText, SystemColors.WindowText, SystemColors.Highlight }, // Windows
			new Color[] { Color.White, Color.FromArgb(0, 90, 160), Color.FromArgb(20, 40, 70), Color.FromArgb(20, 40, 70), Color.FromArgb(240, 140, 0) }, // DravoTec6
		};

		private readonly int index;

		public Palette(string name)
		{
			index = Array.FindIndex(names, delegate(string n) { return string.Compare(n, name, true, CultureInfo.InvariantCulture) == 0; });
			if (index < 0)
				throw new ArgumentException("Unknown palette: " + name, "name");
		}

		public string Name { get { return names[index]; } }

		internal static string[] Names { get { return (string[])names.Clone(); } }

		internal Color Face { get { return colors[index][0]; } }
		internal Color Frame { get { return colors[index][1]; } }
		internal Color Scale { get { return colors[index][2]; } }
		internal Color Text { get { return colors[index][3]; } }
		internal Color Indicator { get { return colors[index][4]; } }

		public static implicit operator Palette(string name)
		{
			return name == null ? null : new Palette(name);
		}

		public override string ToString()
		{
			return Name;
		}

		public override bool Equals(object obj)
		{
			Palette other = obj as Palette;
			return other != null && other.index == index;
		}

		public override int GetHashCode()
		{
			return index;
		}
	}

	internal class PaletteConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				return new Palette((string)value);
			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(Array.ConvertAll(Palette.Names, delegate(string n) { return new Palette(n); }));
		}
	}

	/// <summary>
	/// A font whose size is one of GaugeFontSize and follows the size of the gauge it is drawn on.
	/// </summary>
	[Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class GaugeFont : IDisposable
	{
		private readonly FontFamily fontFamily;
		private readonly GaugeFontSize size;
		private readonly FontStyle style;

		public GaugeFont(FontFamily fontFamily, GaugeFontSize size, FontStyle style)
		{
			if (fontFamily == null)
				throw new ArgumentNullException("fontFamily");
			this.fontFamily = fontFamily;
			this.size = size;
			this.style = style;
		}

		public GaugeFont(string familyName, GaugeFontSize size, FontStyle style)
			: this(new FontFamily(familyName), size, style)
		{
		}

		public FontFamily FontFamily { get { return fontFamily; } }
		public GaugeFontSize Size { get { return size; } }
		public FontStyle Style { get { return style; } }

		/// <summary>Creates the GDI+ font for a gauge of the given pixel height.</summary>
		internal Font CreateFont(float gaugeHeight)
		{
			float points = (float)size * Math.Max(gaugeHeight, 20f) / 200f;
			return new Font(fontFamily, Math.Max(points, 4f), style, GraphicsUnit.Point);
		}

		/// <summary>The font at its nominal size (the size in points at a gauge 200 pixels high).</summary>
		public static implicit operator Font(GaugeFont font)
		{
			return font == null ? null : new Font(font.fontFamily, (float)font.size, font.style, GraphicsUnit.Point);
		}

		public void Dispose()
		{
			// The family may be shared with other fonts (FontFamily.GenericSansSerif and so on), so
			// it is left alone; nothing else is held.
		}

		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}", fontFamily.Name, size, style);
		}
	}
}

namespace SysaVo.DravoTec.Base
{
	/// <summary>Arguments of a gauge's PrePaint/PostPaint: the graphics and the drawn size.</summary>
	public class CustomPaintEventArgs : EventArgs
	{
		private readonly Graphics graphics;
		private readonly int width;
		private readonly int height;

		public CustomPaintEventArgs(Graphics graphics, int width, int height)
		{
			this.graphics = graphics;
			this.width = width;
			this.height = height;
		}

		public Graphics Graphics { get { return graphics; } }
		public int Width { get { return width; } }
		public int Height { get { return height; } }
	}

	public delegate void CustomPaintEventHandler(object sender, CustomPaintEventArgs e);
}
