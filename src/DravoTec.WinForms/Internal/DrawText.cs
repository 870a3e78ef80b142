/*
 * Draws strings through an IGraphicsEx wrapper using one stored StringFormat and SolidBrush,
 * optionally rotated by a stored angle. When the RichText style is set, a small markup (font, b,
 * i, s and u tags) is split into separately styled fragments, which are laid out left to right.
 * The constructors fix the format flags once. Several DrawString overloads swap the brush or the
 * line alignment for one call and then restore it. Rich drawing parses into the _cache field,
 * draws, and then releases the cache. GetTextBounds leaves the cache in place, so a following draw
 * of the same text and font reuses it.
 */
using DravoTec.WinForms;
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Xml;


namespace DravoTec.WinForms.Internal
{
	public class DrawText : IDisposable
	{
		private StringFormat _sf;
		private SolidBrush _sb;
		private float _angle;
		private bool _rotateCenter;
		private bool _rich;
		/// <summary>
		/// Fragments parsed for the last rich text; reused only for equal text and the same Font
		/// instance.
		/// </summary>
		private RichTextFragments _cache;

		/// <summary>
		/// Copies the angle, rotation mode, rich flag and a clone of the format, so later changes
		/// to this object's format leave the reference untouched; the cache is not copied and
		/// starts empty.
		/// </summary>
		public DrawText(DrawText reference, Color clr)
		{
			_angle = reference._angle;
			_rotateCenter =  reference._rotateCenter;
			_sf = (StringFormat)reference._sf.Clone();
			_sb = new SolidBrush(clr);
			_rich = reference._rich;
		}
		#region Constructor
		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles, int angle)
		{
			// The angle arrives in tenths of a degree and is negated, e.g. 450 gives -45.0 and 455
			// gives -45.5.
			_angle = (float)(-angle / 10.0);
			_rich = ((styles & DrawTextStyles.RichText) != 0);
			// The typographic format is used only for unrotated, far-aligned text with the
			// RightAlignBug style; three of its flags are then cleared.
			if (_angle != 0 || alignment != StringAlignment.Far || (styles & DrawTextStyles.RightAlignBug) == 0)
				_sf = new StringFormat();
			else
			{
				_sf = new StringFormat(StringFormat.GenericTypographic);
				_sf.FormatFlags &= ~(StringFormatFlags.LineLimit | StringFormatFlags.NoClip | StringFormatFlags.FitBlackBox);
			}
			_sf.Alignment = alignment;
			_sf.Trimming = StringTrimming.None;
			if ((styles & DrawTextStyles.NoClipping) != 0)
				_sf.FormatFlags |= StringFormatFlags.NoClip;
			// Wrapping stays enabled only when WordBreak is set and SingleLine is not; every other
			// combination gets NoWrap.
			if ((styles & DrawTextStyles.SingleLine) != 0)
				_sf.FormatFlags |= StringFormatFlags.NoWrap;
			else if ((styles & DrawTextStyles.WordBreak) == 0)
				_sf.FormatFlags |= StringFormatFlags.NoWrap;

			_sf.LineAlignment = lineAlignment;
			_sb = new SolidBrush(color);
		}

		/// <summary>
		/// Defaults to a single unrotated line.
		/// </summary>
		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment)
			: this(color, alignment, lineAlignment, DrawTextStyles.SingleLine)
		{
		}

		public DrawText (Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles)
			: this(color, alignment, lineAlignment, styles, 0)
		{	
		}

		public DrawText (Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles style, int angle, bool rotateCenter)
			: this(color, alignment, lineAlignment, style, angle)
		{
			// Set after the chained constructor runs; the other constructors leave it false.
			_rotateCenter = rotateCenter;
		}

		public void Dispose()
		{
			if (_sb != null)
				_sb.Dispose();
			if (_sf != null)
				_sf.Dispose();
			if (_cache != null)
				_cache.ReleaseFragments();
		}

		public Color Color
		{
			get
			{
				return _sb.Color;
			}
			set
			{
				// The brush is replaced only when the colour actually changes, and the old one is
				// disposed.
				if (_sb == null || _sb.Color != value)
				{
					if (_sb != null)
						_sb.Dispose();
					_sb = new SolidBrush(value);
				}
			}
		}
		#endregion



		#region Draw Text Functions

		/// <summary>
		/// An empty colour keeps the stored brush; any other colour draws with a temporary brush,
		/// which is disposed before the stored one is put back.
		/// </summary>
		public void DrawString(IGraphicsEx gx, Font font, string s, ref Rectangle r,  Color clrText)
		{
			SolidBrush sb = null;

			if  (!clrText.IsEmpty)
			{
				sb = _sb;
				_sb = new SolidBrush(clrText);
			}

			DrawString(gx, font, s, ref r);

			if (sb != null)
			{
				_sb.Dispose();
				_sb = sb;
			}				
		}

		/// <summary>
		/// Overrides the line alignment for this one call only.
		/// </summary>
		public void DrawString(IGraphicsEx gx, Font font, string s, ref Rectangle r, StringAlignment newlineAlignment)
		{
			StringAlignment lineAlignment = _sf.LineAlignment;
			_sf.LineAlignment = newlineAlignment;
			DrawString(gx, font, s, ref r);
			_sf.LineAlignment = lineAlignment;
		}

		public void DrawString(IGraphicsEx gx, Font font, string s, Point p, StringAlignment newlineAlignment)
		{
			StringAlignment lineAlignment = _sf.LineAlignment;
			_sf.LineAlignment = newlineAlignment;
			DrawString(gx, font, s, p);
			_sf.LineAlignment = lineAlignment;
		}
		#endregion

		/// <summary>
		/// With rotation around the centre, e.g. a rect (10,20,100,40) turns about (60,40);
		/// otherwise the wrapper picks the rotation origin.
		/// </summary>
		private void DrawInRectangle(IGraphicsEx gx, Font font, Brush brush, string text, Rectangle rect)
		{
			if (_angle != 0)
			{
				if (_rotateCenter)
				{
					Point center = new Point((rect.X + rect.Right) / 2, (rect.Y + rect.Bottom) / 2);
					gx.DrawStringAngle(text, font, brush, rect, _sf, _angle, center);
				}
				else
					gx.DrawStringAngle(text, font, brush, rect, _sf, _angle);
			}
			else
				gx.DrawString(text, font, brush, rect, _sf);
		}

		private void parseRichText(string text, Font font, IGraphicsEx gx)
		{
			if (_cache != null && _cache.GetSourceText() == text && _cache.GetSourceFont() == font)
				return;
			if (_cache != null)
				_cache.ReleaseFragments();
			_cache = new RichTextFragments(text, _sb, font, gx);
		}

		/// <summary>
		/// Empty text takes the plain path even in rich mode.
		/// </summary>
		public void DrawString(IGraphicsEx gx, Font font, string text, ref Rectangle r)
		{
			if (_rich && text.Length > 0)
			{
				parseRichText(text, font, gx);
				// The whole fragment run is aligned within r as one block. For example, with
				// r.X=0, r.Right=200 and a run width of 80, centring gives r2.X=60; the height
				// stays r's.
				Rectangle r2 = r;
				r2.Width = _cache.GetSize().Width;

				switch (_sf.Alignment)
				{ 
					case StringAlignment.Center:
						r2.X = (r.X + r.Right - r2.Width)/2;
						break;
					case StringAlignment.Far:
						r2.X = r.Right - r2.Width;
						break;
				}

				// Each fragment is placed explicitly, so the format is set to Near here; the
				// configured alignment is put back once the fragments are drawn.
				StringAlignment alignment = _sf.Alignment;
				_sf.Alignment = StringAlignment.Near;
				Point loc = Point.Empty;
				// A non-empty loc makes every fragment rotate about the centre of r, so the run
				// turns as one unit.
				if (_angle != 0 && _rotateCenter)
					loc = new Point((r.X+r.Right)/2, (r.Y+r.Bottom)/2);
				IEnumerator ienum = ((IEnumerable)_cache).GetEnumerator();
				try
				{
					while (ienum.MoveNext())
					{
						RichTextFragments.TextFragment fr = (RichTextFragments.TextFragment)ienum.Current;
						r2.Width = fr.width;
						if (loc.IsEmpty)
							DrawInRectangle(gx, fr.font, fr.brush, fr.text, r2);
						else
							gx.DrawStringAngle(fr.text, fr.font, fr.brush, r2, _sf, _angle, loc);
						// Fragments sit edge to edge, each advancing by its measured width.
						r2.X += fr.width;
					}
				}
				finally
				{
					// Restoring the alignment in finally keeps an exception from leaving the
					// format stuck on Near.
					IDisposable disposable = ienum as IDisposable;
					if (disposable != null)
						disposable.Dispose();
					_sf.Alignment = alignment;
				}
				// The cache is dropped after each rich draw, so the next draw parses again.
				_cache.ReleaseFragments();
				_cache = null;
			}
			else
				DrawInRectangle(gx, font, _sb, text, r);
		}

        public void DrawString(IGraphicsEx gx, Font font, string text, Point pt)
		{
			if (_rich && text.Length > 0)
			{
				parseRichText(text, font, gx);
				Rectangle r;
				// The run's rectangle is anchored at pt according to both alignments, and each
				// fragment is rotated about pt itself.
				computeInflatedRect(pt, _cache.GetSize(), out r);

				StringAlignment alignment = _sf.Alignment;
				_sf.Alignment = StringAlignment.Near;
				IEnumerator ienum = ((IEnumerable)_cache).GetEnumerator();
				try
				{
					while (ienum.MoveNext())
					{
						RichTextFragments.TextFragment fr = (RichTextFragments.TextFragment)ienum.Current;
						r.Width = fr.width;
						gx.DrawStringAngle(fr.text, fr.font, fr.brush, r, _sf, _angle, pt);
						r.X += fr.width;
					}
				}
				finally
				{
					IDisposable disposable = ienum as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
					_sf.Alignment = alignment;
				}
				_cache.ReleaseFragments();
				_cache = null;
			}
			else
			{
				DrawPointInRectangle(gx, font, _sb, text, pt);
			}
		}

		private void DrawPointInRectangle(IGraphicsEx gx, Font font, Brush brush, string text, Point pt)
		{
			if (_angle != 0)
				gx.DrawStringAngle(text, font, brush, pt, _sf, _angle);
			else
                gx.DrawString(text, font, brush, pt.X, pt.Y, _sf);
		}

		/// <summary>
		/// Returns null when the angle is 0, leaving only boundingRectangle. Otherwise it returns
		/// the rectangle's corners in top-left, top-right, bottom-right, bottom-left order, rotated
		/// about pt.
		/// </summary>
		public Point[] GetTextBounds(IGraphicsEx gx, Font font, string text, Point pt, out Rectangle boundingRectangle)
		{
			Size size;
			if (_rich)
			{
				parseRichText(text, font, gx);
				size = _cache.GetSize();
				computeInflatedRect(pt, size, out boundingRectangle);
			}
			else
			{
				// The measured SizeF is truncated to whole pixels.
				size = gx.MeasureString(text, font).ToSize();
				computeInflatedRect(pt, size, out boundingRectangle);
			}
			if (_angle == 0)
                return null;

			Point[] points = new Point[] {
				new Point(boundingRectangle.Left, boundingRectangle.Top),
				new Point(boundingRectangle.Right, boundingRectangle.Top),
				new Point(boundingRectangle.Right, boundingRectangle.Bottom),
				new Point(boundingRectangle.Left, boundingRectangle.Bottom) };

            // Translating to pt, rotating and translating back turns the corners about pt rather
            // than about the origin.
            using (Matrix m = new Matrix())
            { 
			    m.Translate(pt.X, pt.Y);
			    m.Rotate(_angle);
			    m.Translate(-pt.X, -pt.Y);
			    m.TransformPoints(points);
            }
			return points;
		}

		/// <summary>
		/// Places a size around an anchor point. Near starts at the point, Far ends at it, and
		/// Center splits it with rounding up, e.g. pt.X=100 and width 31 give X=84. The vertical
		/// position follows the same rule using LineAlignment.
		/// </summary>
		private void computeInflatedRect(Point pt, Size size, out Rectangle rect)
		{
			StringAlignment alignment = _sf.Alignment;
			StringAlignment lineAlignment = _sf.LineAlignment;
			rect = new Rectangle(0, 0, size.Width, size.Height);
			switch (alignment)
			{
				case StringAlignment.Near:
					rect.X = pt.X;
					break;
				case StringAlignment.Center:
					rect.X = pt.X - (size.Width + 1) / 2;
					break;
				case StringAlignment.Far:
					rect.X = pt.X - size.Width;
					break;
			}
			switch (lineAlignment)
			{
				case StringAlignment.Near:
					rect.Y = pt.Y;
					break;
				case StringAlignment.Center:
					rect.Y = pt.Y - (size.Height + 1) / 2;
					break;
				case StringAlignment.Far:
					rect.Y = pt.Y - size.Height;
					break;
			}
		}
		public StringAlignment Alignment
		{
			get
			{
				return _sf.Alignment;
			}
		}
		public StringAlignment LineAlignment
		{
			get
			{
				return _sf.LineAlignment;
			}
		}

		public StringFormatFlags FormatFlags
		{
			get
			{
				return _sf.FormatFlags;
			}
		}

		/// <summary>
		/// Removes everything from each '&lt;' through the next '&gt;', so "a&lt;b&gt;c&lt;/b&gt;"
		/// gives "ac". A '&lt;' with no closing '&gt;' ends the output there. Entities are not
		/// decoded.
		/// </summary>
		public static string RichTextToPlainText(string text)
		{
			int num = text.Length;
			System.Text.StringBuilder b = new System.Text.StringBuilder(num);
			int index = 0;

			while (index < num)
			{
				char c = text[index];
				if (c == '<')
				{
					int num2 = text.IndexOf('>', index + 1);
					if (num2 < 0)
						break;
					index = num2;
				}
				else
					b.Append(c);
				index++;
			}
			return b.ToString();
		}

		public StringTrimming Trimming
		{
			get
			{
				return _sf.Trimming;
			}
			set
			{
				_sf.Trimming = value;
			}
		}

		private class RichTextFragments : IEnumerable
		{
			ArrayList _textFragments;

			Size _size;

			string _text;

			Font _font;

			Brush _brush;

			public RichTextFragments(string source, Brush sourceBrush, Font initialFont, IGraphicsEx gx)
			{
				// Wrapping the source in one root element lets several top-level runs parse as a
				// single XML document.
				XmlTextReader textReader = new XmlTextReader(new StringReader("<a>" + source + "</a>"));
				Stack stack = new Stack();
				_font = initialFont;
				_brush = sourceBrush;
				_text = source;
				_textFragments = new ArrayList();
				_size = new Size(0, 0);
				CultureInfo invariantCulture = CultureInfo.InvariantCulture;
				try
				{
					bool read = textReader.Read();
					while (read)
					{
						// After MoveToContent, an empty name marks a text node. The wrapping "a"
						// element matches no case and is skipped.
						textReader.MoveToContent();
						string name = textReader.Name.ToLower(invariantCulture);
						if (name.Length == 0)
						{
							// Each text run becomes a fragment with the current font and brush.
							// Widths add up, and the height is the tallest run.
							TextFragment fragment = new TextFragment();
							fragment.text = textReader.Value;
							fragment.font = initialFont;
							fragment.brush = sourceBrush;
							Size tmpSize = compute(gx.Graphics, fragment.text, initialFont);
							fragment.width = tmpSize.Width;
							_textFragments.Add(fragment);
							_size.Width += fragment.width;
							if (tmpSize.Height > _size.Height)
								_size.Height = tmpSize.Height;
							// This branch has already advanced the reader, so it skips the Read at
							// the bottom of the loop.
							read = textReader.Read();
							continue;
						}
						// Self-closing tags are ignored, which keeps pushes and pops paired.
						if (!textReader.IsEmptyElement)
						{
							string attribute;
							switch (name)
							{
								case "font":
									if (textReader.IsStartElement())
									{
										attribute = textReader.GetAttribute("color");
										// The brush is pushed before the font, so the end tag pops
										// them in reverse order.
										stack.Push(sourceBrush);
										stack.Push(initialFont);
										if (attribute != null)
										{
											try
											{
												// Only an XmlException from parsing is swallowed, in
												// which case the previous brush stays.
												Color fontColor = ChartUtils.ParseColor(attribute);
												sourceBrush = new SolidBrush(fontColor);
											}
											catch (XmlException)
											{
											}
										}
										attribute = textReader.GetAttribute("face");
										if (attribute != null)
										{
											// A new face keeps the current size in points and the
											// current style.
											initialFont = new Font(attribute, initialFont.SizeInPoints, initialFont.Style);
										}
									}
									else
									{
										initialFont = (Font)stack.Pop();
										sourceBrush = (Brush)stack.Pop();
									}
									break;
								case "b":
									applyStyle(textReader, stack, ref initialFont, FontStyle.Bold);
									break;
								case "i":
									applyStyle(textReader, stack, ref initialFont, FontStyle.Italic);
									break;
								case "s":
									applyStyle(textReader, stack, ref initialFont, FontStyle.Strikeout);
									break;
								case "u":
									applyStyle(textReader, stack, ref initialFont, FontStyle.Underline);
									break;
							}
						}
						textReader.Read();
					}
				} 
				catch (XmlException) 
				{
				}
				textReader.Close();
			}

			/// <summary>
			/// Disposes only the fonts and brushes that differ from the initial ones, because the
			/// caller owns those. The fragment list is null afterwards.
			/// </summary>
			public void ReleaseFragments()
			{
				if (_textFragments != null)
				{
					foreach (TextFragment fragment in _textFragments)
					{
						if (fragment.font != _font)
							fragment.font.Dispose();
						if (fragment.brush != _brush)
							fragment.brush.Dispose();
					}
				}
				_textFragments = null;
			}

			/// <summary>
			/// A start tag pushes the current font and adds one style bit; the matching end tag
			/// restores the pushed font.
			/// </summary>
			private static void applyStyle(XmlTextReader textReader, Stack stack, ref Font font, FontStyle style)
			{
				if (textReader.IsStartElement())
				{
					stack.Push(font);
					font = new Font(font, font.Style | style);
					return;
				}
				font = (Font)stack.Pop();
			}

			/// <summary>
			/// Measures the ink bounds of the whole string in a 1000×1000 layout and adds 1 before
			/// truncating, e.g. a right edge of 41.6 gives width 42. Empty text gives Size.Empty.
			/// </summary>
			private static Size compute(Graphics graphics, string text, Font initialFont)
			{
				if (text.Length == 0)
					return Size.Empty;
				var stringFormat = new StringFormat();
				stringFormat.Trimming = StringTrimming.None;
				RectangleF layoutRect = new RectangleF( 0, 0, 1000, 1000 );

			    var ranges = new [] {new CharacterRange( 0, text.Length )};
				var formats = new Region[1];
			    stringFormat.SetMeasurableCharacterRanges( ranges );
                formats = graphics.MeasureCharacterRanges(text, initialFont, layoutRect, stringFormat);
				
				layoutRect = formats[0].GetBounds(graphics);
				stringFormat.Dispose();
				foreach (Region region in formats)
					region.Dispose();
				return new Size((int)(layoutRect.Right + 1), (int)(layoutRect.Bottom + 1));
			}
			public Size GetSize()
			{
				return _size;
			}
			public string GetSourceText()
			{
				return _text;
			}
			public Font GetSourceFont()
			{
				return _font;
			}

			System.Collections.IEnumerator IEnumerable.GetEnumerator()
			{
				return _textFragments.GetEnumerator();
			}
			#region TextFragment class definition
			/// <summary>
			/// The width is in whole pixels from compute and is used to advance X when drawing.
			/// </summary>
			public class TextFragment
			{
				public string text;
				public Brush brush;
				public Font font;
				public int width;
			}
			#endregion
		}
	}
}
