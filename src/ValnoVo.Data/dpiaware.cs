/*
 * Scales drawing to the display resolution by comparing the DPI on each axis with 96, read either
 * from a Graphics or from the screen's device context. When both axes are 96, every method skips
 * the multiplication. The parameterless constructor leaves Graphics null, so with it only the size
 * and transform methods can be used.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;


namespace ValnoVo.Data
{
    public class DPIAwarePaint
    {
        bool m_allNormalDPI;
        float m_scaleX;
        float m_scaleY;

        Graphics m_graphics;

        public DPIAwarePaint(Graphics g)
        {
            m_graphics = g;
            Init(g.DpiX, g.DpiY);
        }

        public DPIAwarePaint()
        {
            // Outside Windows there is no user32/gdi32 screen DC; the screen's Graphics reports the
            // same resolution.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
                    Init(screen.DpiX, screen.DpiY);
                return;
            }

            // The screen DC is released right after both capabilities are read, so no handle stays
            // open.
            IntPtr hdc = NativeMethods.GetDC(IntPtr.Zero);
            float dpiX = NativeMethods.GetDeviceCaps(hdc, NativeMethods.DeviceCapability.LogPixelsX);
            float dpiY = NativeMethods.GetDeviceCaps(hdc, NativeMethods.DeviceCapability.LogPixelsY);
            NativeMethods.ReleaseDC(IntPtr.Zero, hdc);

            Init(dpiX, dpiY);
        }

        /// <summary>
        /// Example: 144 DPI gives a scale of 1.5, and 120 DPI gives 1.25.
        /// </summary>
        void Init(float dpiX, float dpiY)
        {
            if (dpiX != 96.0f || dpiY != 96.0f)
            {
                m_allNormalDPI = false;
                m_scaleX = dpiX / 96.0f;
                m_scaleY = dpiY / 96.0f;
                return;
            }

            m_allNormalDPI = true;
            m_scaleY = m_scaleX = 1.0f;
        }

        public Graphics Graphics
        {
            get { return m_graphics; }
        }

        public SizeF DrawImageUnscaled(Image img, PointF pt)
        {
            return DrawImageUnscaled(img, pt.X, pt.Y);
        }

        /// <summary>
        /// At 96 DPI the image is drawn at its pixel size, with coordinates truncated to integers.
        /// Otherwise the full source rectangle is stretched to the scaled size, so a 32×32 image at
        /// 120 DPI draws as 40×40. The drawn size is returned either way.
        /// </summary>
        public SizeF DrawImageUnscaled(Image img, float x, float y)
        {
            if (m_allNormalDPI)
            {
                m_graphics.DrawImageUnscaled(img, (int) x, (int) y);
                return img.Size;
            }

            var iw = img.Width;
            var ih = img.Height;

            var size = ImageSize(img);

            m_graphics.DrawImage(img, new RectangleF(new PointF(x, y), size),
                new RectangleF(0.0f, 0.0f, iw, ih), GraphicsUnit.Pixel);

            return size;
        }

        public SizeF ImageSize(Image img)
        {
            Size imgSize = img.Size;
            if (m_allNormalDPI)
                return new SizeF(imgSize.Width, imgSize.Height);

            return new SizeF(imgSize.Width * m_scaleX, 
                imgSize.Height * m_scaleY);
        }

        public PointF Transform(PointF pt)
        {
            return Transform(pt.X, pt.Y);
        }

        public PointF Transform(float x, float y)
        {
            if (m_allNormalDPI)
                return new PointF(x, y);

            return new PointF(x * m_scaleX, y * m_scaleY);
        }

        /// <summary>
        /// The casts truncate toward zero, so 10.8 becomes 10.
        /// </summary>
        public Point TransformToPoint(float x, float y)
        {
            PointF pt = Transform(x, y);
            return new Point((int) pt.X, (int) pt.Y);
        }

        public Size TransformToSize(float x, float y)
        {
            PointF pt = Transform(x, y);
            return new Size((int) pt.X, (int) pt.Y);
        }

        public float TransformX(float x)
        {
            if (m_allNormalDPI)
                return x;

            return x * m_scaleX;
        }

        public float TransformY(float y)
        {
            if (m_allNormalDPI)
                return y;

            return y * m_scaleY;
        }

        /// <summary>
        /// Position and size are scaled separately: at a scale of 1.5, (10,10,20,20) becomes
        /// (15,15,30,30).
        /// </summary>
        public Rectangle TransformToRectangle(int x, int y, int w, int h)
        {
            return new Rectangle(TransformToPoint(x, y), TransformToSize(w, h));
        }
    }

    internal static class NativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        internal static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        internal static extern int GetDeviceCaps(IntPtr hdc, DeviceCapability index);

        internal enum WindowFlags
        {
            Flag = 65536
        }

        internal enum DeviceCapability
        {
            LogPixelsX = 88,
            LogPixelsY = 90
        }

        internal enum ExtendedFlags
        {
            Flag = 65536
        }

        internal enum KeyCodes
        {
            Code = 135
        }
    }
}
