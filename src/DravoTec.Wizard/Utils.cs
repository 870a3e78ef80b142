/*
 * Static helpers for the wizard's reflection and painting code. Highlight tints come from blending
 * one fixed blue toward white, and border colours from scaling a base colour's channels into
 * darker and lighter shades. Pixel sizes are scaled from 96-DPI units by a screen DPI that is
 * probed once and cached in a static field. The button and frame painters use the visual-style
 * renderers when supported and fall back to classic ControlPaint drawing.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using DravoTec.WinForms;


namespace DravoTec.Wizard
{
	public struct Utils
	{

		#region attributes

		/// <summary>
		/// Returns the first attribute declared directly on the property (inherited ones are not
		/// searched) that is an instance of type, derived types included, or null when none
		/// matches.
		/// </summary>
		public static object GetAttribute(PropertyInfo propInfo, Type type )
		{
			Attribute[] attributes = ( Attribute[] ) propInfo.GetCustomAttributes(false);

			foreach (object o in attributes) 
			{
				if (type.IsInstanceOfType(o))
					return o;
			}
			return(null);
		}

		public static object GetAttribute(PropertyInfo propInfo, string sName)
		{
			Attribute[] attributes = ( Attribute[] ) propInfo.GetCustomAttributes(false);

			foreach (object o in attributes) 
			{
				// Compares only the simple type name, exactly and case-sensitively, so the full
				// class name including any Attribute suffix must be passed.
				if (o.GetType().Name == sName)
					return o;
			}
			return null;
		}
		#endregion


		#region graphics

		public static void DrawGrayScaleImage( Graphics g, Image image, Rectangle r )
		{
            // Each output channel gets 0.3 R + 0.59 G + 0.11 B, so all three carry the same
            // luminance, and the fourth row passes alpha through; a pure red pixel becomes a gray
            // of roughly 76.
            float[][] ptsArray ={
                new float[]{.3f, .3f, .3f, 0, 0},
                new float[]{.59f, .59f, .59f, 0, 0},
                new float[]{.11f, .11f, .11f, 0, 0},
                new float[]{0, 0, 0, 1, 0},
                new float[]{0, 0, 0, 0, 1},
                new float[]{0, 0, 0, 0, 1}
            };
            ColorMatrix colorMatrix = new ColorMatrix( ptsArray );
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetColorMatrix( colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );
            g.DrawImage( image, r, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes );
            imageAttributes.Dispose();
		}

		/// <summary>
		/// Blends toward white: each channel becomes c*alpha/255 + (255-alpha), so alpha 255 keeps
		/// the colour and 0 gives white; the result is always opaque.
		/// </summary>
		public static Color ApplyAlphaToColor( Color color, int alpha )
		{
			return Color.FromArgb( 
				color.R * alpha / 255 + ( 255 - alpha ),
				color.G * alpha / 255 + ( 255 - alpha ),
				color.B * alpha / 255 + ( 255 - alpha ) );
		}

		public static Color HighLightBackgroundColor
		{ 
			get
			{ 
				// From the highlight (49,106,197) at 64 this gives (203,217,240), a pale tint.
				return ApplyAlphaToColor( HighlightColor, 64 );
			}
		}

		public static Color HighLightBorderColor
		{
			get
			{
				// At 158 the same blend gives (127,162,219), deeper than the background tint.
				return ApplyAlphaToColor( HighlightColor, 158 );
			}
		}

		public static Color HighlightColor
		{ 
			get
			{
                return Color.FromArgb(49, 106, 197);
			}
		}

		public static Color LinkColor
		{
			get
			{
				return HighlightColor;
			}
		}

		public static Color MessageColor
		{
			get
			{
				return HighlightColor;
			}
		}

#endregion

#region resolution 


        static int logicalDpiX = -1;

		public static int LogicalToPhysical( int n )
		{
        // The screen DPI is probed only while the field still holds -1, then reused on later
        // calls.
        if( logicalDpiX < 0 ) 
			{
				Graphics graphics = Graphics.FromHwnd( IntPtr.Zero );
				if( graphics != null )
				{
					logicalDpiX = ( int ) graphics.DpiX;
					graphics.Dispose();
				}
			}

			long value = n * logicalDpiX;
			// At 144 DPI, 10 becomes 10*144/96 = 15; integer division truncates.
			return ( int ) ( value / 96 );
        }
#endregion

#region convert to win forms 11

        internal static Color GetBorderColor(DravoTec.WinForms.BorderEffect effect, Color color)
        {
            Color darkColor;
            Color darkerColor;
            Color lightColor;
            Color lighterColor;
            GetBorderShades(color, out darkColor, out darkerColor, out lightColor, out lighterColor);
            switch (effect)
            {
                case BorderEffect.Raised:
                case BorderEffect.Etched:
                    return darkerColor;
                case BorderEffect.Sunken:
                    return lightColor;
                case BorderEffect.Bump:
                    // GetBrightness is HSL lightness in 0..1, so light colours get the darker edge
                    // and dark ones the lighter edge.
                    if (GetColorBrightness(color) >= 0.5)
                        return darkerColor;
                    return lightColor;
                default:
                    return Color.Transparent;
            }
        }

        internal static float GetColorBrightness(Color color)
        {
            return color.GetBrightness();
        }

        internal static Color MakeColor(int alpha, int red, int green, int blue)
        {
            return Color.FromArgb(alpha, red, green, blue);
        }

        internal static void GetDarkerShades(Color color, out Color dark, out Color darker)
        {
            // Adding one lets 255 reach 256*7/8 = 224 and 256*6/8 = 192 exactly, while black stays
            // 0; alpha is kept.
            int R = color.R + 1;
            int G = color.G + 1;
            int B = color.B + 1;
            dark = MakeColor(color.A, (R * 7) / 8, (G * 7) / 8, (B * 7) / 8);
            darker = MakeColor(color.A, (R * 6) / 8, (G * 6) / 8, (B * 6) / 8);
        }

        internal static void GetLighterShades(Color color, out Color light, out Color lighter)
        {
            int R = color.R;
            int G = color.G;
            int B = color.B;
            // Scales by 9/8 and 10/8, clamped at 255: 200 becomes 225 and 250, while 240 clamps to
            // 255 for both.
            light = MakeColor(color.A, Math.Min(255, (9 * R) / 8), Math.Min(255, (9 * G) / 8), Math.Min(255, (9 * B) / 8));
            lighter = MakeColor(color.A, Math.Min(255, (10 * R) / 8), Math.Min(255, (10 * G) / 8), Math.Min(255, (10 * B) / 8));
        }

        internal static void GetBorderShades(Color color, out Color dark, out Color darker, out Color light, out Color lighter)
        {
            GetDarkerShades(color, out dark, out darker);
            GetLighterShades(color, out light, out lighter);
        }

        internal static void DrawDropDownButton(Graphics graphics, Rectangle bounds)
        {
            if (ComboBoxRenderer.IsSupported)
                ComboBoxRenderer.DrawDropDownButton(graphics, bounds, System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
            else
                ControlPaint.DrawComboButton(graphics, bounds, ButtonState.Normal);
        }

        internal static void DrawTextBoxFrame(Graphics graphics, Rectangle bounds)
        {
            if (TextBoxRenderer.IsSupported)
                TextBoxRenderer.DrawTextBox(graphics, bounds, System.Windows.Forms.VisualStyles.TextBoxState.Normal);
            else
            {
                // The fallback paints the window background, then a one-pixel solid border over
                // its edge.
                graphics.FillRectangle(SystemBrushes.Window, bounds);
                ControlPaint.DrawBorder(graphics, bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
        }
        #endregion
    }
}
