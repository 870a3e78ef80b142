/*
 * Draws a picture inside an annotation's rectangle, either stretched to fit, drawn at pixel size
 * and cropped, or repeated as tiles. It mirrors the picture when the rectangle's corners are
 * reversed. The object owns the image and any stream it was loaded from, and releases both when
 * the picture is replaced or the object is disposed. The cached pixel size is refreshed from each
 * new image set through Picture or loaded by Serialize, and painting and SizeToFit rely on it.
 */
namespace DravoTec.WinForms.Annotation
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Security.Permissions;

	using DravoTec.WinForms.Internal;

	public sealed class AnnotationPicture: AnnotationObject
	{
		Image pic;
		System.IO.Stream stream;
		int w, h;
		AnnImageMode _mode;

		public AnnotationPicture() 
		{
			_mode = AnnImageMode.Original;
		}

		public AnnotationPicture(Image pic): this()
		{
            Picture = pic;
			SizeToFit();
		}

		override protected void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			Rectangle bounds = NormalizeRect(r);
			// In hit-test mode the whole normalized rectangle is filled black, so every point
			// inside it counts as a hit whether or not a picture is set.
			if (hitTest)
			{
				gx.FillRectangle(Brushes.Black, bounds);
				return;
			}

	        gx.FillRectangle(FillBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			gx.DrawRectangle(OutlinePen, bounds.Left, bounds.Top, bounds.Width, bounds.Height);

			if (pic == null)
				return;

			int width = 0, height = 0, pw = 0, ph = 0;
			bool tile = false;
			double dpiX = 0;
			double dpiY = 0;
            Graphics gr = gx.Graphics;
			Size size = Size;
			Color c = BorderLine.Color;
			// A visible border shrinks the drawing area; with BorderLine.Width 3 both width and
			// height lose 5 pixels.
			if (c.A != 0)
			{
				int border = (BorderLine.Width * 2 - 1);
				size.Width -= border;
				size.Height -= border;
			}

			switch(_mode)
			{
				case AnnImageMode.Stretch:
					width  = size.Width;
					height = size.Height;
					pw = this.w;
					ph = this.h;
					break;

				// The destination is the image size clipped to the available area, and the source
				// below uses that same width and height, so the picture is cropped rather than
				// scaled.
				default:
					tile = (_mode == AnnImageMode.Tile);

                    dpiX = 0.0003937007874016 * gr.DpiX;
					dpiY = 0.0003937007874016 * gr.DpiY;

					width = this.w;
					height = this.h;
					width  = Math.Min(width,  size.Width );
					height = Math.Min(height, size.Height);
					
					pw = (int)(width / dpiX);
					ph = (int)(height / dpiY);

					break;
			}

			// Reversed corners give a mirrored draw: the source origin moves to the image's far
			// edge and the source extent becomes negative.
			bool fX = r.Left > r.Right;
			bool fY = r.Top > r.Bottom;
			int x, y;
			x = bounds.Left + BorderLine.Width;
			y = bounds.Top  + BorderLine.Width;

			while (true)
			{
				int srcW = (_mode == AnnImageMode.Stretch) ? pw : width;
				int srcH = (_mode == AnnImageMode.Stretch) ? ph : height;
				gx.DrawImage(pic, new Rectangle(x, y, width, height), fX ? this.w : 0, fY ? this.h : 0, (fX ? -srcW : srcW), (fY ? -srcH : srcH), GraphicsUnit.Pixel, null);

				if (!tile)
					return;

				// Tiles run left to right; at the right edge of DisplayBounds the next row starts
				// at its left edge, and drawing stops once a row would start at or below its
				// bottom.
				x += width;
				Rectangle rect = DisplayBounds;
				if (x >= rect.Right)
				{
					x = rect.Left;
					y += height;
					if (y >= rect.Bottom)
						return;
				}

				width = this.w;
				width = Math.Min(width, rect.Right - x);
				pw = (int)(width / dpiX);
				height = this.h;
				height = Math.Min(height, rect.Bottom - y);
				ph = (int)(height / dpiY);
			}
		}

		///<Summary>
		/// Internal method
		///</Summary>
		internal void LoadFromStream(System.IO.Stream value)
		{
			// The stream is stored only after the picture is set, because the setter closes the
			// previous stream; it stays open because GDI+ needs it for the image's lifetime.
			this.Picture    = System.Drawing.Image.FromStream(value);
			this.stream = value;
		}

		#region Public members
		///<Summary>
		/// Shows image size mode.
		///</Summary>
		public  AnnImageMode Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		///<Summary>
		/// Shows Image object used in drawing operations.
		///</Summary>
		public  Image  Picture
		{
			get { return pic; }
			set 
			{
				// The previous image is disposed before the new one is taken, and a null value
				// leaves w and h unchanged.
				DisposeObjects();
				pic = value;
				if (value != null)
				{
					w = pic.Width;
					h = pic.Height;
				}
			}
		}

		///<Summary>
		/// Adjusts AnnotationObject bounds to Image size.
		///</Summary>
		public void SizeToFit()
		{
			Rectangle rect = ObjectRect;
			// A 100 by 50 image with BorderLine.Width 2 gives a 104 by 54 rectangle.
			rect.Width  = w + BorderLine.Width * 2;
			rect.Height = h + BorderLine.Width * 2;
			ObjectRect = rect;
			RefreshBounds();
		}
		#endregion

		override protected void Serialize(bool saving, IPersistBase pers)
		{
			base.Serialize(saving, pers);

			_mode = (AnnImageMode)pers.Serialize("Mode", _mode, AnnImageMode.Original);
			
			pers.Serialize("Picture", ref pic);

			// On load the cached size comes from the loaded picture; if no picture was loaded, the
			// old size stays.
			if (saving)
				return;
			if (pic == null)
				return;
			w = pic.Width;
			h = pic.Height;
		}

		private void DisposeObjects()
		{
			if (pic != null)
			{
				pic.Dispose();
				pic = null;
			}
			if (stream != null)
			{
				stream.Close();
				stream = null;
			}
		}

		///<Summary>
		/// Overriden. Releases the allocated resources.
		///</Summary>
		protected override void Dispose(bool disposing)
		{
			DisposeObjects();
			base.Dispose(disposing);
		}

    }
}
