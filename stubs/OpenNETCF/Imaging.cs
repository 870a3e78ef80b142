// Stands in for OpenNETCF.Drawing.Imaging (the Windows Mobile imaging factory: ImagingFactoryClass,
// IImage, RECT). It hands on to System.Drawing: images load as Bitmaps and draw through GDI+.
using System;
using System.Drawing;
using System.IO;

namespace OpenNETCF.Drawing.Imaging
{
    /// <summary>
    /// A GDI rectangle given by its edges.
    /// </summary>
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public RECT(Rectangle rect)
        {
            left = rect.Left;
            top = rect.Top;
            right = rect.Right;
            bottom = rect.Bottom;
        }

        internal Rectangle ToRectangle()
        {
            return Rectangle.FromLTRB(left, top, right, bottom);
        }
    }

    /// <summary>
    /// An image decoded by the imaging factory, drawn with its alpha channel.
    /// </summary>
    public interface IImage
    {
        void GetPhysicalDimension(out Size size);
        void Draw(IntPtr hdc, RECT dstRect, RECT srcRect);
    }

    public class ImagingFactoryClass
    {
        /// <summary>
        /// Decodes the file into memory, so the file may be deleted once this returns.
        /// </summary>
        public void CreateImageFromFile(string filename, out IImage image)
        {
            byte[] data = File.ReadAllBytes(filename);
            image = new BitmapImage(new Bitmap(new MemoryStream(data)));
        }
    }

    class BitmapImage : IImage
    {
        private readonly Bitmap m_bitmap;

        public BitmapImage(Bitmap bitmap)
        {
            m_bitmap = bitmap;
        }

        public void GetPhysicalDimension(out Size size)
        {
            size = m_bitmap.Size;
        }

        public void Draw(IntPtr hdc, RECT dstRect, RECT srcRect)
        {
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                g.DrawImage(m_bitmap, dstRect.ToRectangle(), srcRect.ToRectangle(), GraphicsUnit.Pixel);
            }
        }
    }
}
