using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Small helpers shared by the chart: swapping and clamping, integer scaling, dates as OLE
	/// automation values, colours and pens, fonts, flag persistence, rectangles and margins,
	/// backgrounds, and the filling of editor combo boxes.
	/// </summary>
	internal static class ChartUtils
	{
		/// <summary>
		/// Where DrawImage puts an image inside its rectangle.
		/// </summary>
		internal enum ImagePosition
		{
			Center = 0,
			Stretch = 1,
			Tile = 2,
		}

		#region Swapping, ranges and arithmetic

		internal static void Swap<T>(ref T a, ref T b)
		{
			T t = a;
			a = b;
			b = t;
		}

		/// <summary>
		/// Orders the pair so that min is not above max.
		/// </summary>
		internal static void FixMinMax(ref double min, ref double max)
		{
			if (min > max)
				Swap(ref min, ref max);
		}

		internal static int Ceiling(double value)
		{
			return (int)Math.Ceiling(value);
		}

		/// <summary>
		/// value * numerator / denominator with 64-bit intermediate and rounding to nearest, like
		/// the Win32 MulDiv; a zero denominator gives -1.
		/// </summary>
		internal static int MulDiv(int value, int numerator, int denominator)
		{
			if (denominator == 0)
				return -1;
			long product = (long)value * numerator;
			long half = Math.Abs((long)denominator) / 2;
			if ((product < 0) != (denominator < 0))
				return (int)((product - (product < 0 ? half : -half)) / denominator);
			return (int)((product + (product < 0 ? -half : half)) / denominator);
		}

		internal static double Log(double value, double logBase)
		{
			return Math.Log(value, logBase);
		}

		internal static int Clamp(int value, int min, int max)
		{
			return Math.Max(min, Math.Min(max, value));
		}

		internal static double Clamp(double value, double min, double max)
		{
			return Math.Max(min, Math.Min(max, value));
		}

		/// <summary>
		/// Offset of side-by-side slot side from the start of the bar area of the given width
		/// (Bar adds it to the left edge of that area).
		/// </summary>
		internal static int GetSideOffset(int side, int width, int sideBySide)
		{
			if (sideBySide <= 0)
				return 0;
			return MulDiv(width, side, sideBySide);
		}

		/// <summary>
		/// Extra depth of series, on top of its row (PaintMarkBase.m_p3DMarker.z = row * zDist), in
		/// connected-depth galleries: one series further back lies zDist + zDist / count + 1
		/// deeper, which is where Surface puts the back edge of a cell.
		/// </summary>
		internal static int GetZ(int zDist, int series, int count)
		{
			return series * (zDist / count + 1);
		}

		/// <summary>
		/// Depth offset inside the slot of series index for connected-depth galleries: the slot
		/// centre, shifted towards the front as the series count grows.
		/// </summary>
		internal static int GetZOffset(int slot, int index, int count)
		{
			if (count <= 1)
				return slot / 2;
			return MulDiv(slot, index + 1, count + 1);
		}

		#endregion

		#region Dates

		internal static DateTime ToDateTime(double value)
		{
			return DateTime.FromOADate(value);
		}

		internal static double FromDateTime(DateTime date)
		{
			return date.ToOADate();
		}

		internal static double DateToValue(DateTime date)
		{
			return FromDateTime(date);
		}

		internal static double DateTimeToDouble(DateTime date)
		{
			return FromDateTime(date);
		}

		#endregion

		#region Strings and parsing

		internal static bool IsEmpty(string s)
		{
			return string.IsNullOrEmpty(s);
		}

		internal static bool c(string s)
		{
			return string.IsNullOrEmpty(s);
		}

		/// <summary>
		/// A label text as it goes into an info string; a title keeps one line.
		/// </summary>
		internal static string GetInfoText(CultureInfo culture, string text, GetInfoStringFlag flags)
		{
			if ((flags & GetInfoStringFlag.Title) != 0 && text != null)
				return text.Replace("\r\n", " ").Replace('\n', ' ');
			return text;
		}

		/// <summary>
		/// Reads a date written in the given format (exactly), as the text provider's date columns
		/// are.
		/// </summary>
		internal static bool TryParseDateTime(string text, string format, CultureInfo culture, out DateTime value)
		{
			if (format == null)
				return DateTime.TryParse(text, culture, DateTimeStyles.None, out value);
			return DateTime.TryParseExact(text, format, culture, DateTimeStyles.None, out value);
		}

		internal static bool ParseBool(string text, out bool value)
		{
			value = false;
			if (text == null)
				return false;
			text = text.Trim();
			if (bool.TryParse(text, out value))
				return true;
			int n;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
			{
				value = n != 0;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads a colour written as a name ("Red"), "#RRGGBB", "#AARRGGBB" or "A,R,G,B" / "R,G,B".
		/// </summary>
		internal static Color ParseColor(string text)
		{
			if (string.IsNullOrEmpty(text))
				return Color.Empty;
			text = text.Trim();
			if (text[0] == '#')
			{
				int argb = int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				if (text.Length <= 7)
					argb |= unchecked((int)0xFF000000);
				return Color.FromArgb(argb);
			}
			string[] parts = text.Split(',');
			if (parts.Length == 3 || parts.Length == 4)
			{
				int[] v = new int[parts.Length];
				for (int i = 0; i < parts.Length; i++)
					v[i] = int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
				if (v.Length == 3)
					return Color.FromArgb(v[0], v[1], v[2]);
				return Color.FromArgb(v[0], v[1], v[2], v[3]);
			}
			return Color.FromName(text);
		}

		internal static Point ParsePoint(string text)
		{
			if (string.IsNullOrEmpty(text))
				return Point.Empty;
			// The writers store Point.ToString(): "{X=3,Y=4}"; a plain "3,4" reads too.
			string[] parts = text.Trim('{', '}', ' ').Split(',');
			return new Point(ParsePointPart(parts[0]), ParsePointPart(parts[1]));
		}

		private static int ParsePointPart(string part)
		{
			int eq = part.IndexOf('=');
			if (eq >= 0)
				part = part.Substring(eq + 1);
			return int.Parse(part.Trim(), CultureInfo.InvariantCulture);
		}

		internal static Version GetVersion()
		{
			return typeof(ChartUtils).Assembly.GetName().Version;
		}

		#endregion

		#region Flags in persisted files

		/// <summary>
		/// Reads or writes one bit of flags as a named boolean. positive tells whether the stored
		/// boolean is the bit itself (true) or its negation (false); defaultValue is the boolean's
		/// default.
		/// </summary>
		internal static uint SerializeBit(IPersistBase persist, string name, uint flags, uint flag, bool defaultValue, bool positive)
		{
			bool isSet = (flags & flag) != 0;
			bool value = positive ? isSet : !isSet;
			persist.Serialize(name, ref value, defaultValue);
			isSet = positive ? value : !value;
			if (isSet)
				return flags | flag;
			return flags & ~flag;
		}

		internal static uint SerializeFlag(IPersistBase persist, string name, uint flags, uint flag, bool defaultValue, bool positive)
		{
			return SerializeBit(persist, name, flags, flag, defaultValue, positive);
		}

		internal static uint SerializeFlags(IPersistBase persist, string name, uint flags, uint flag, bool defaultValue, bool positive)
		{
			return SerializeBit(persist, name, flags, flag, defaultValue, positive);
		}

		internal static uint SerializeStyleFlag(IPersistBase persist, string name, uint flags, uint flag, bool defaultValue, bool positive)
		{
			return SerializeBit(persist, name, flags, flag, defaultValue, positive);
		}

		internal static uint MigrateStyleFlag(IPersistBase persist, string name, uint flags, uint flag, bool defaultValue, bool positive)
		{
			return SerializeBit(persist, name, flags, flag, defaultValue, positive);
		}

		#endregion

		#region Disposal

		internal static void Dispose(object o)
		{
			IDisposable d = o as IDisposable;
			if (d != null)
				d.Dispose();
		}

		internal static void DisposeObject(object o)
		{
			Dispose(o);
		}

		internal static void SafeDispose(object o)
		{
			Dispose(o);
		}

		/// <summary>
		/// Drops the font reference; the font itself is disposed only when dispose is set (fonts
		/// the user handed in are not the chart's to dispose).
		/// </summary>
		internal static void SafeDispose(ref Font font, bool dispose)
		{
			if (font != null && dispose)
				font.Dispose();
			font = null;
		}

		internal static void DisposeFont(ref Font font, bool dispose)
		{
			SafeDispose(ref font, dispose);
		}

		internal static void ReleaseFont(ref Font font, bool dispose)
		{
			SafeDispose(ref font, dispose);
		}

		/// <summary>
		/// Throws when a required object is missing.
		/// </summary>
		internal static void CheckObject(object o)
		{
			if (o == null)
				throw new InvalidOperationException();
		}

		#endregion

		#region Colours and pens

		internal static Color ApplyAlpha(int alpha, Color color)
		{
			return Color.FromArgb(Clamp(alpha, 0, 255), color);
		}

		internal static Color FromArgb(int alpha, int red, int green, int blue)
		{
			return Color.FromArgb(Clamp(alpha, 0, 255), red, green, blue);
		}

		/// <summary>
		/// Moves the colour towards black by amount (0..255).
		/// </summary>
		internal static Color Darken(int amount, Color color)
		{
			int k = 255 - Clamp(amount, 0, 255);
			return Color.FromArgb(color.A, color.R * k / 255, color.G * k / 255, color.B * k / 255);
		}

		/// <summary>
		/// Moves the colour towards white by amount (0..255).
		/// </summary>
		private static Color Lighten(int amount, Color color)
		{
			amount = Clamp(amount, 0, 255);
			return Color.FromArgb(color.A, color.R + (255 - color.R) * amount / 255, color.G + (255 - color.G) * amount / 255, color.B + (255 - color.B) * amount / 255);
		}

		/// <summary>
		/// Blends the colour with white; factor 0 gives a light tint, 1 keeps the colour.
		/// </summary>
		internal static Color Lerp(Color color, float factor)
		{
			factor = Math.Max(0f, Math.Min(1f, factor));
			int amount = (int)(255 * (1f - factor) * 0.75f);
			return Lighten(amount, color);
		}

		/// <summary>
		/// The colour used for the given border effect of a fill colour: Dark gives a darker
		/// shade, Raised a lighter one, Opposite the shade that stands out against the colour.
		/// </summary>
		internal static Color GetColor(BorderEffect effect, Color color)
		{
			switch (effect)
			{
			case BorderEffect.Dark:
				return Darken(96, color);
			case BorderEffect.Raised:
				return Lighten(128, color);
			case BorderEffect.Opposite:
				if (color.GetBrightness() > 0.5f)
					return Darken(128, color);
				return Lighten(128, color);
			}
			return color;
		}

		internal static Color GetBorderEffectColor(BorderEffect effect, Color color)
		{
			return GetColor(effect, color);
		}

		internal static void GetHiliteShadowColors(Color back, out Color hilite, out Color shadow)
		{
			hilite = ControlPaint.LightLight(back);
			shadow = ControlPaint.Dark(back);
		}

		internal static void GetEditColors(Color back, out Color editBack, out Color editOther)
		{
			editBack = back.GetBrightness() < 0.5f ? Lighten(48, back) : Color.FromArgb(back.A, Color.White);
			editOther = Darken(64, back);
		}

		internal static bool UseFlatColors()
		{
			return SystemInformation.HighContrast || !Application.RenderWithVisualStyles;
		}

		internal static Pen CreatePen(Color color, float width)
		{
			return new Pen(color, width);
		}

		internal static Pen GetDefaultColoredPen(Color color)
		{
			return new Pen(color);
		}

		internal static Pen GetDefaultColoredPen(Color color, float width)
		{
			return new Pen(color, width);
		}

		internal static Pen SafeClonePen(Pen pen)
		{
			return pen != null ? (Pen)pen.Clone() : null;
		}

		/// <summary>
		/// True when the pen draws a plain solid line.
		/// </summary>
		internal static bool IsSolidPen(Pen pen)
		{
			return pen == null || pen.DashStyle == DashStyle.Solid;
		}

		#endregion

		#region Fonts

		internal static Font GetDefaultFont()
		{
			return Control.DefaultFont;
		}

		/// <summary>
		/// Lets the user pick a font; returns the new font and sets changed, or the old font.
		/// </summary>
		internal static Font EditFont(Font font, ref bool changed)
		{
			using (FontDialog dialog = new FontDialog())
			{
				dialog.Font = font;
				dialog.ShowEffects = false;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					changed = true;
					return dialog.Font;
				}
			}
			return font;
		}

		internal static Font ChooseFont(Font font, ref bool changed)
		{
			return EditFont(font, ref changed);
		}

		internal static Font HandleFontCommand(Font font, ref bool changed)
		{
			return EditFont(font, ref changed);
		}

		#endregion

		#region Rectangles, sizes and docking

		internal static void CopyRect(out Rectangle target, ref Rectangle source)
		{
			target = source;
		}

		internal static void ClipTo(out Rectangle target, ref Rectangle source)
		{
			target = source;
		}

		/// <summary>
		/// Grows each rectangle of rects to hold the matching one of others (the larger of each
		/// coordinate), as pane layouts are merged.
		/// </summary>
		internal static void GrowToHold(Rectangle[] rects, Rectangle[] others)
		{
			int n = Math.Min(rects.Length, others.Length);
			for (int i = 0; i < n; i++)
			{
				Rectangle r = rects[i];
				Rectangle o = others[i];
				r.X = Math.Max(r.X, o.X);
				r.Y = Math.Max(r.Y, o.Y);
				r.Width = Math.Max(r.Width, o.Width);
				r.Height = Math.Max(r.Height, o.Height);
				rects[i] = r;
			}
		}

		internal static void Transpose(ref Size size)
		{
			int t = size.Width;
			size.Width = size.Height;
			size.Height = t;
		}

		/// <summary>
		/// The rectangle turned a quarter round its centre (the text drawn into it rotates about
		/// that centre).
		/// </summary>
		internal static void Transpose(ref Rectangle r)
		{
			int t = r.Width;
			r.X += (r.Width - r.Height) / 2;
			r.Y += (r.Height - r.Width) / 2;
			r.Width = r.Height;
			r.Height = t;
		}

		internal static void MaxSize(Size size, ref Size max)
		{
			max.Width = Math.Max(max.Width, size.Width);
			max.Height = Math.Max(max.Height, size.Height);
		}

		internal static bool IsVertical(DockArea dock)
		{
			return dock == DockArea.Left || dock == DockArea.Right;
		}

		internal static bool IsHorizontal(DockArea dock)
		{
			return dock == DockArea.Top || dock == DockArea.Bottom;
		}

		internal static bool IsVerticalDock(DockArea dock)
		{
			return IsVertical(dock);
		}

		internal static bool IsHorizontalDock(DockArea dock)
		{
			return IsHorizontal(dock);
		}

		/// <summary>
		/// Adds size to the margins (left in X, top in Y, right in Width, bottom in Height) of each
		/// side whose bit is set: 1 left, 2 top, 4 right, 8 bottom (the bit of each DockArea).
		/// </summary>
		internal static void AddToMargins(ref Rectangle margins, RepaintFlags sides, int size)
		{
			int bits = (int)sides;
			if ((bits & (1 << (int)DockArea.Left)) != 0)
				margins.X += size;
			if ((bits & (1 << (int)DockArea.Top)) != 0)
				margins.Y += size;
			if ((bits & (1 << (int)DockArea.Right)) != 0)
				margins.Width += size;
			if ((bits & (1 << (int)DockArea.Bottom)) != 0)
				margins.Height += size;
		}

		internal static void Adjust(ref Rectangle margins, RepaintFlags sides, int size)
		{
			AddToMargins(ref margins, sides, size);
		}

		/// <summary>
		/// The four margin rectangles between the control and the chart area, in DockArea order
		/// (left, top, right, bottom); the bottom one leaves out the message line.
		/// </summary>
		internal static Rectangle[] CreateMarginsArray(ref RECT control, ref RECT chart, int messageHeight)
		{
			int bottom = control.bottom - messageHeight;
			Rectangle[] rects = new Rectangle[6];
			rects[(int)DockArea.Left] = Rectangle.FromLTRB(control.left, chart.top, chart.left, chart.bottom);
			rects[(int)DockArea.Top] = Rectangle.FromLTRB(chart.left, control.top, chart.right, chart.top);
			rects[(int)DockArea.Right] = Rectangle.FromLTRB(chart.right, chart.top, control.right, chart.bottom);
			rects[(int)DockArea.Bottom] = Rectangle.FromLTRB(chart.left, chart.bottom, chart.right, Math.Max(chart.bottom, bottom));
			// The axes and titles also read entry 4, the client area, and entry 5, the plot area.
			rects[4] = Rectangle.FromLTRB(control.left, control.top, control.right, Math.Max(control.top, bottom));
			rects[5] = Rectangle.FromLTRB(chart.left, chart.top, chart.right, chart.bottom);
			return rects;
		}

		/// <summary>
		/// A rectangle of the given size placed inside r by the two alignments (horizontal, then
		/// vertical); rightToLeft mirrors the horizontal placement.
		/// </summary>
		internal static Rectangle AlignRectangle(ref Rectangle r, ref Size size, StringAlignment alignment, StringAlignment lineAlignment, bool vertical, bool rightToLeft)
		{
			if (rightToLeft)
			{
				if (alignment == StringAlignment.Near)
					alignment = StringAlignment.Far;
				else if (alignment == StringAlignment.Far)
					alignment = StringAlignment.Near;
			}
			int x = r.X;
			if (alignment == StringAlignment.Center)
				x += (r.Width - size.Width) / 2;
			else if (alignment == StringAlignment.Far)
				x = r.Right - size.Width;
			int y = r.Y;
			if (lineAlignment == StringAlignment.Center)
				y += (r.Height - size.Height) / 2;
			else if (lineAlignment == StringAlignment.Far)
				y = r.Bottom - size.Height;
			return new Rectangle(x, y, size.Width, size.Height);
		}

		/// <summary>
		/// Centre and radii of the ellipse in r; with square set, r first becomes the largest
		/// square centred in it.
		/// </summary>
		internal static void GetEllipse(ref Rectangle r, out int centerX, out int centerY, out int radiusX, out int radiusY, bool square)
		{
			if (square)
			{
				int side = Math.Min(r.Width, r.Height);
				r = new Rectangle(r.X + (r.Width - side) / 2, r.Y + (r.Height - side) / 2, side, side);
			}
			radiusX = r.Width / 2;
			radiusY = r.Height / 2;
			centerX = r.X + radiusX;
			centerY = r.Y + radiusY;
		}

		internal static Rectangle GetEditRectangle(Graphics g, Rectangle r, bool enabled)
		{
			Rectangle rc = r;
			rc.Inflate(-2, -2);
			if (rc.Width < 0)
				rc.Width = 0;
			if (rc.Height < 0)
				rc.Height = 0;
			return rc;
		}

		internal static int GetClickCount(MouseEventArgs e)
		{
			return e.Clicks;
		}

		#endregion

		#region Graphics and painting

		internal static IGraphicsEx CreateGraphics(Control control)
		{
			return new GraphicsEx(control.CreateGraphics(), true);
		}

		internal static IGraphicsEx GetGx(IAmbient ambient)
		{
			Control control = ambient as Control;
			if (control != null)
				return CreateGraphics(control);
			Bitmap bitmap = new Bitmap(1, 1);
			return new GraphicsEx(Graphics.FromImage(bitmap), true);
		}

		internal static void PaintBackground(ref PaintInfo paintInfo, ref Rectangle r, IAdornment adornment, Color color)
		{
			AdornmentHelper.DrawAdornmentOrFill(ref paintInfo, ref r, adornment, color);
		}

		internal static void DrawBackground(ref PaintInfo paintInfo, ref Rectangle r, IAdornment adornment, Color color)
		{
			AdornmentHelper.DrawAdornmentOrFill(ref paintInfo, ref r, adornment, color);
		}

		internal static void ShadeBackground(ref PaintInfo paintInfo, ref Rectangle r, IAdornment adornment, Color color)
		{
			AdornmentHelper.DrawAdornmentOrFill(ref paintInfo, ref r, adornment, color);
		}

		internal static void PaintAdornment(IGraphicsEx gx, ref Rectangle r, IAdornment adornment, Color color)
		{
			PaintInfo paintInfo = new PaintInfo();
			paintInfo.gx = gx;
			AdornmentHelper.DrawAdornmentOrFill(ref paintInfo, ref r, adornment, color);
		}

		/// <summary>
		/// Draws the image into r at the given opacity (0..1), over the back colour.
		/// </summary>
		internal static void DrawImage(IGraphicsEx gx, ref Rectangle r, Image image, ImagePosition position, Color back, float opacity)
		{
			Rectangle target;
			switch (position)
			{
			case ImagePosition.Stretch:
				target = r;
				break;
			default:
				target = new Rectangle(r.X + (r.Width - image.Width) / 2, r.Y + (r.Height - image.Height) / 2, image.Width, image.Height);
				break;
			}
			using (System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes())
			{
				System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
				matrix.Matrix33 = Math.Max(0f, Math.Min(1f, opacity));
				attributes.SetColorMatrix(matrix);
				gx.Graphics.DrawImage(image, target, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
			}
		}

		/// <summary>
		/// Draws the colours of a palette as a row of swatches, framed when selected.
		/// </summary>
		internal static void DrawPaletteSample(Graphics g, Rectangle r, string paletteName, bool selected)
		{
			Color[] colors;
			try
			{
				colors = new Palette(paletteName).Colors;
			}
			catch (Exception)
			{
				colors = null;
			}
			using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : SystemColors.Window))
				g.FillRectangle(back, r);
			if (colors == null || colors.Length == 0)
				return;
			Rectangle inner = Rectangle.Inflate(r, -2, -2);
			int count = Math.Min(colors.Length, 16);
			for (int i = 0; i < count; i++)
			{
				int x0 = inner.X + MulDiv(inner.Width, i, count);
				int x1 = inner.X + MulDiv(inner.Width, i + 1, count);
				using (Brush b = new SolidBrush(colors[i]))
					g.FillRectangle(b, x0, inner.Y, Math.Max(1, x1 - x0), inner.Height);
			}
			g.DrawRectangle(selected ? SystemPens.HighlightText : SystemPens.WindowFrame, inner.X, inner.Y, Math.Max(0, inner.Width - 1), Math.Max(0, inner.Height - 1));
		}

		internal static void PaintPalette(Graphics g, Rectangle r, string paletteName, bool selected)
		{
			DrawPaletteSample(g, r, paletteName, selected);
		}

		#endregion

		#region Resources

		internal static object GetResourceObject(ResourceSet resourceSet, string name, bool caseSensitiveOnly)
		{
			if (resourceSet == null || name == null)
				return null;
			object o = resourceSet.GetObject(name, false);
			if (o == null && !caseSensitiveOnly)
				o = resourceSet.GetObject(name, true);
			return o;
		}

		#endregion

		#region Command painting arguments

		internal static DrawItemCmdEventArgs CreateDrawItemArgs(DrawItemEventArgs e, Font font, int commandIndex)
		{
			DrawItemCmdState state = DrawItemCmdState.Default;
			if ((e.State & DrawItemState.Disabled) != 0)
				state = DrawItemCmdState.Disabled;
			else if ((e.State & DrawItemState.Selected) != 0)
				state = DrawItemCmdState.Selected;
			if ((e.State & DrawItemState.ComboBoxEdit) != 0)
				state |= DrawItemCmdState.ComboBoxEdit;
			return new DrawItemCmdEventArgs(e.Graphics, font != null ? font : e.Font, e.Bounds, commandIndex, state, e.Index, 0);
		}

		internal static MeasureItemCmdEventArgs CreateMeasureItemArgs(MeasureItemEventArgs e, Font font, int commandId, int subIndex)
		{
			MeasureItemCmdEventArgs args = new MeasureItemCmdEventArgs(e.Graphics, font, commandId, subIndex);
			args.ItemWidth = e.ItemWidth;
			args.ItemHeight = e.ItemHeight;
			return args;
		}

		#endregion

		#region Editor combo boxes

		/// <summary>
		/// Fills the combo box with the names of an enum's values.
		/// </summary>
		internal static void FillWithEnumNames(ComboBox combo, Type enumType)
		{
			combo.Items.Clear();
			// One name per value (the first of its synonyms), so that an item's index is its value.
			foreach (string name in Enum.GetNames(enumType))
				if (Convert.ToInt32(Enum.Parse(enumType, name), CultureInfo.InvariantCulture) == combo.Items.Count)
					combo.Items.Add(name);
		}

		/// <summary>
		/// Fills the combo box with the numbers from..to (as numbers: the axis page reads its
		/// format items back as AxisFormat values).
		/// </summary>
		internal static void FillWithNumbers(ComboBox combo, int from, int to)
		{
			combo.Items.Clear();
			for (int i = from; i <= to; i++)
				combo.Items.Add(i);
		}

		/// <summary>
		/// Fills the combo box with count strings from the chart's string table, keyed by format
		/// with the index (e.g. "Label{0}").
		/// </summary>
		internal static void FillFromStringTable(ComboBox combo, IAmbient ambient, string format, int count)
		{
			combo.Items.Clear();
			for (int i = 0; i < count; i++)
				combo.Items.Add(ambient.GetStringFromTable(string.Format(CultureInfo.InvariantCulture, format, i)));
		}

		#endregion

		#region Clipboard

		[DllImport("user32.dll")]
		private static extern bool OpenClipboard(IntPtr hWndNewOwner);

		[DllImport("user32.dll")]
		private static extern bool EmptyClipboard();

		[DllImport("user32.dll")]
		private static extern IntPtr SetClipboardData(uint format, IntPtr handle);

		[DllImport("user32.dll")]
		private static extern bool CloseClipboard();

		/// <summary>
		/// Puts a handle (e.g. an enhanced metafile, format 14) on the Windows clipboard. Returns
		/// false where there is no Windows clipboard.
		/// </summary>
		internal static bool SetClipboardData(Control owner, int format, IntPtr handle)
		{
			try
			{
				if (!OpenClipboard(owner.Handle))
					return false;
				try
				{
					EmptyClipboard();
					return SetClipboardData((uint)format, handle) != IntPtr.Zero;
				}
				finally
				{
					CloseClipboard();
				}
			}
			catch (DllNotFoundException)
			{
				return false;
			}
			catch (EntryPointNotFoundException)
			{
				return false;
			}
		}

		#endregion
	}
}
