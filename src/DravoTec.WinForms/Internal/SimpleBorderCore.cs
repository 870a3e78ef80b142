/*
 * Draws and measures beveled borders made from one base color. DrawEdge derives shadow and
 * highlight tones through GetEdgeColors, then lays down an outer and an inner layer with
 * DrawOuterEdge and DrawInnerEdge. Each layer picks a top-left and a bottom-right color from the
 * edge style, draws one-pixel lines through DrawBorderLines and then insets the working rectangle
 * with CalcEdge, so the next layer and the middle fill land inside it. With a null graphics object
 * the colors are still computed and the rectangle still shrinks, so with Adjust set the same call
 * reports the remaining area without painting.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Internal
{
	public struct SimpleBorderCore
	{
		/// <summary>
		/// Counts the layers named in wEdge (the Outer and Inner tests, so 0 to 2) and takes that
		/// many pixels off each requested side: with every Rect bit set, (0,0,10,10) with both
		/// layers becomes (2,2,6,6). Flat leaves the right and bottom sides alone, matching
		/// DrawBorderLines, which draws nothing there for Flat.
		/// </summary>
		public static void CalcEdge(
			ref Rectangle r, 
			BorderCoreType wEdge,
			BorderCoreFlag wFlags,
			bool bFlat)
		{
			int c = 0;
			if ((wEdge & BorderCoreType.Outer) != 0)
			{
				c++;
			}
			if ((wEdge & BorderCoreType.Inner) != 0)
			{
				c++;
			}
			if ((wFlags & BorderCoreFlag.Rect) == BorderCoreFlag.Rect)
			{						
				r.Inflate(-c, -c);
			}
			else
			{
				if ((wFlags & BorderCoreFlag.Top) != 0)
				{
					r.Y += c;
					r.Height -= c;
				}
				if ((wFlags & BorderCoreFlag.Bottom) != 0 && (wEdge & BorderCoreType.Flat) == 0)
				{
					// With bFlat the bottom inset shifts the top down instead of only trimming the
					// height; the right side below does the same with X.
					if (bFlat)
					{
						r.Y += c;
						r.Height -= c;
					}
					else
					{
						r.Height -= c;
					}
				}
				if ((wFlags & BorderCoreFlag.Left) != 0)
				{
					r.X += c;
					r.Width -= c;
				}
				if ((wFlags & BorderCoreFlag.Right) != 0 && (wEdge & BorderCoreType.Flat) == 0)
				{
					if (!bFlat)
					{
						r.Width -= c;
					}
					else
					{
						r.X += c;
						r.Width -= c;
					}
				}
			}
		}

		internal static void DrawOuterEdge(
			IGraphicsEx gx, 
			ref System.Drawing.Rectangle r, 
			DravoTec.WinForms.Internal.BorderCoreType wEdge, 
			DravoTec.WinForms.Internal.BorderCoreFlag wFlags, 
			System.Drawing.Color clr, 
			System.Drawing.Color shadow, 
			System.Drawing.Color darkShadow, 
			System.Drawing.Color highlight, 
			System.Drawing.Color softHighlight)
		{
			System.Drawing.Color topLeft;
			System.Drawing.Color bottomRight;
			// Each test compares against the whole mask, so a composite style matches only when
			// all its bits are set; raised is tested before sunken, dark and light.
			if ((wEdge & DravoTec.WinForms.Internal.BorderCoreType.RaisedOuter) == DravoTec.WinForms.Internal.BorderCoreType.RaisedOuter)
			{
				topLeft = highlight;
				bottomRight = darkShadow;
			}
			else
			{
				if ((wEdge & DravoTec.WinForms.Internal.BorderCoreType.SunkenOuter) == DravoTec.WinForms.Internal.BorderCoreType.SunkenOuter)
				{
					topLeft = shadow;
					bottomRight = highlight;
				}
				else
				{
					if ((wEdge & DravoTec.WinForms.Internal.BorderCoreType.DarkOuter) == DravoTec.WinForms.Internal.BorderCoreType.DarkOuter)
					{
						topLeft = shadow;
					}
					else
					{
						if ((wEdge & DravoTec.WinForms.Internal.BorderCoreType.LightOuter) == DravoTec.WinForms.Internal.BorderCoreType.LightOuter)
						{
							topLeft = highlight;
						}
						else
						{
							topLeft = clr;
						}
					}
					// Dark, light and plain outer styles draw all four sides in one color.
					bottomRight = topLeft;
				}
			}
			// A null gx skips only the drawing; the inset below still runs, which is what lets
			// DrawEdge measure without painting.
			if (gx != null)
			{
				DravoTec.WinForms.Internal.SimpleBorderCore.DrawBorderLines(gx, r, topLeft, bottomRight, wFlags, wEdge);
			}
			// Only the Outer layer is passed, so the inset covers this layer alone and the inner
			// layer is drawn inside it.
			CalcEdge(ref r, BorderCoreType.Outer, wFlags, false);
		}

		internal static void DrawInnerEdge(
			IGraphicsEx gx, 
			ref Rectangle r, 
			DravoTec.WinForms.Internal.BorderCoreType wEdge, 
			DravoTec.WinForms.Internal.BorderCoreFlag wFlags, 
			Color clr, Color shadow, Color darkShadow, Color highlight, Color softHighlight)
		{
            Color topLeft, bottomRight;

			// A raised inner layer under a raised outer uses the softer highlight, so its top-left
			// line differs from the outer one; any other inner style gets dark shadow at top-left.
			if ((wEdge & DravoTec.WinForms.Internal.BorderCoreType.RaisedInner) == DravoTec.WinForms.Internal.BorderCoreType.RaisedInner)
			{
				if ((wEdge & DravoTec.WinForms.Internal.BorderCoreType.RaisedOuter) == DravoTec.WinForms.Internal.BorderCoreType.RaisedOuter)
				{
					topLeft = softHighlight;
				}
				else
				{
					topLeft = highlight;
				}
				bottomRight = shadow;
			}
			else
			{
				topLeft = darkShadow;
				if ((wEdge & DravoTec.WinForms.Internal.BorderCoreType.SunkenOuter) == DravoTec.WinForms.Internal.BorderCoreType.SunkenOuter)
				{
					bottomRight = softHighlight;
				}
				else
				{
					bottomRight = highlight;
				}
			}
			if (gx != null)
			{
				DravoTec.WinForms.Internal.SimpleBorderCore.DrawBorderLines(gx, r, topLeft, bottomRight, wFlags, wEdge);
			}
			CalcEdge(ref r, BorderCoreType.Inner, wFlags, false);
		}

		public static void DrawEdge(
			IGraphicsEx gx, 
			ref Rectangle rSrc,
			BorderCoreType wEdge, 
			BorderCoreFlag wFlags, 
			Color clr, 
			bool bForceSystem)
		{
            Color shadow, darkShadow, highlight, softHighlight;
			DravoTec.WinForms.Internal.SimpleBorderCore.GetEdgeColors(clr, out shadow, out darkShadow, out highlight, out softHighlight);

			// Works on a copy so rSrc changes only when Adjust is set.
			Rectangle r = rSrc;
			// Swap draws the inner layer first. With both layers, r is first narrowed by one pixel
			// at each end along the axis the flags select (vertically when Left is set, else
			// horizontally) and widened back afterwards, so the outer layer is drawn on the
			// rectangle the inner inset leaves.
			if ((wFlags & BorderCoreFlag.Swap) != 0)
			{
				if ((wEdge & BorderCoreType.Inner) != 0)
				{
					if ((wEdge & BorderCoreType.Outer) != 0)
					{
						if ((wFlags & BorderCoreFlag.Left) != 0)
						{
							r.Inflate(0, -1);
						}
						else
						{
							r.Inflate(-1, 0);
						}
					}
					DrawInnerEdge(
						gx, 
						ref r, 
						wEdge, 
						wFlags, 
						clr, shadow, darkShadow, highlight, softHighlight);
					if ((wEdge & BorderCoreType.Outer) != 0)
					{
						if ((wFlags & BorderCoreFlag.Left) != 0)
						{
							r.Inflate(0, 1);
						}
						else
						{
							r.Inflate(1, 0);
						}
					}
				}
				if ((wEdge & BorderCoreType.Outer) != 0)
				{
					DrawOuterEdge(
						gx, 
						ref r, 
						wEdge, 
						wFlags, 
						clr, shadow, darkShadow, highlight, softHighlight);
				}
			}
			else
			{
				// Normal order: outer at the rectangle's boundary, then inner inside the inset it
				// leaves.
				if ((wEdge & BorderCoreType.Outer) != 0)
				{
					DrawOuterEdge(
						gx, 
						ref r, 
						wEdge, 
						wFlags, 
						clr, shadow, darkShadow, highlight, softHighlight);
				}
				if ((wEdge & BorderCoreType.Inner) != 0)
				{
					DrawInnerEdge(
						gx, 
						ref r, 
						wEdge, 
						wFlags, 
						clr, shadow, darkShadow, highlight, softHighlight);
				}
			}
			// The middle is filled only when there is a graphics object.
			if (gx != null && (wFlags & BorderCoreFlag.Middle) != 0)
			{
				// The middle is painted in the base color over whatever area the insets left.
				Brush brush = new SolidBrush(clr);
				gx.FillRectangle(brush, r);
				brush.Dispose();
			}
			if ((wFlags & BorderCoreFlag.Adjust) != 0)
			{
				rSrc = r;
			}
		}

        /// <summary>
        /// Adding 1 before scaling makes 255 map to exactly 192 for shadow and 128 for dark shadow,
        /// while 0 stays 0. The input alpha is dropped, so both results are opaque.
        /// </summary>
        private static void GetShadowColors(Color color, out Color shadow, out Color darkShadow)
        {
            int red = (color.R + 1);
            int green = (color.G + 1);
            int blue = (color.B + 1);
            shadow = Color.FromArgb(((red * 3) / 4), ((green * 3) / 4), ((blue * 3) / 4));
            darkShadow = Color.FromArgb((red / 2), (green / 2), (blue / 2));
        }

        private static void GetHighlightColors(Color color, out Color highlight, out Color softHighlight)
        {
            int red = color.R;
            int green = color.G;
            int blue = color.B;
            // Brightens by a third for highlight and by a seventh for soft highlight, clamped at
            // 255: 192 gives 255 and 219, while 0 stays 0, so a black base has no lighter
            // highlight.
            highlight = Color.FromArgb(Math.Min(0xFF, (red + (red / 3))), Math.Min(0xFF, (green + (green / 3))), Math.Min(0xFF, (blue + (blue / 3))));
            softHighlight = Color.FromArgb(Math.Min(0xFF, (red + (red / 7))), Math.Min(0xFF, (green + (green / 7))), Math.Min(0xFF, (blue + (blue / 7))));
        }

        private static void GetEdgeColors(Color color, out Color shadow, out Color darkShadow, out Color highlight, out Color softHighlight)
        {
            DravoTec.WinForms.Internal.SimpleBorderCore.GetShadowColors(color, out shadow, out darkShadow);
            DravoTec.WinForms.Internal.SimpleBorderCore.GetHighlightColors(color, out highlight, out softHighlight);
        }

        internal static void DrawBorderLines(IGraphicsEx gx, Rectangle rSrc, Color c1, Color c2, BorderCoreFlag wFlags, BorderCoreType wEdge)
        {
            Brush b1 = new SolidBrush(c1);
            Brush b2 = new SolidBrush(c2);
            
            int x = rSrc.X;
            int y = rSrc.Y;
            // right and bottom are the last pixel inside the rectangle, and width and height are
            // one less than its size.
            int right = (rSrc.Right - 1);
            int bottom = (rSrc.Bottom - 1);
            int width = (rSrc.Width - 1);
            int height = (rSrc.Height - 1);
            // For a full rectangle the c1 lines stop one pixel short and the c2 lines own the
            // corners: on (0,0,10,10), left is 1x9 at (0,0), top 9x1 at (0,0), right 1x9 at (9,0)
            // and bottom 10x1 at (0,9).
            if ((wFlags & BorderCoreFlag.Rect) == BorderCoreFlag.Rect)
            {
                gx.FillRectangle(b1, x, y, 1, height);
                gx.FillRectangle(b1, x, y, width, 1);
                gx.FillRectangle(b2, right, y, 1, height);
                gx.FillRectangle(b2, x, bottom, (width + 1), 1);
            }
            else
            {
                if ((wFlags & BorderCoreFlag.Left) != 0)
                {
                    // Swap exchanges the coordinates, so the c1 line lands on the right or bottom
                    // edge and a later c2 line for that side lands on the left or top.
                    if ((wFlags & BorderCoreFlag.Swap) != 0)
                    {
                        int temp = x;
                        x = right;
                        right = temp;
                    }
                    gx.FillRectangle(b1, x, y, 1, height);
                }
                if ((wFlags & BorderCoreFlag.Top) != 0)
                {
                    if ((wFlags & BorderCoreFlag.Swap) != 0)
                    {
                        int temp = y;
                        y = bottom;
                        bottom = temp;
                    }
                    gx.FillRectangle(b1, x, y, width, 1);
                }
                // Flat styles draw only the left and top lines.
                if ((wEdge & BorderCoreType.Flat) == 0)
                {
                    if ((wFlags & BorderCoreFlag.Right) != 0)
                    {
                        gx.FillRectangle(b2, right, y, 1, height);
                    }
                    if ((wFlags & BorderCoreFlag.Bottom) != 0)
                    {
                        gx.FillRectangle(b2, x, bottom, (width + 1), 1);
                    }
                }
            }
            b1.Dispose();
            b2.Dispose();
        }
	}
}
