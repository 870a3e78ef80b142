/*
 * Composites an image that has an alpha channel over a solid colour. FromBuffer decodes the bytes
 * once as a plain Image, which gives the size and serves as the fallback. It also writes the bytes
 * to a temp file so the OpenNETCF imaging factory can load them as an IImage. It then fills a new
 * Bitmap with the colour and has Draw paint the IImage over it through the Graphics' device
 * context. FromAssemblyResource loads an embedded resource into an IImage through a temp file in
 * the same way.
 */
using System;
using System.Drawing;
using System.IO;
using OpenNETCF.Drawing.Imaging;

namespace ValnoVo
{
    static class AlphaImageHelper
    {
        /// <summary>
        /// Stretches the whole source image, measured by its physical dimension, into destRect; the
        /// HDC is released after drawing so the Graphics can be used again.
        /// </summary>
        private static void Draw(IImage alphaImage, Graphics g, Rectangle destRect)
        {
            Size size;
            alphaImage.GetPhysicalDimension(out size);
            Rectangle sourceRect = new Rectangle(0, 0, size.Width, size.Height);
            RECT dest = new RECT(destRect);
            RECT source = new RECT(sourceRect);
            IntPtr hdc = g.GetHdc();
            alphaImage.Draw(hdc, dest, source);
            g.ReleaseHdc(hdc);
        }

        /// <summary>
        /// Returns a bitmap the size of the decoded image, filled with color and with the alpha
        /// image drawn on top, so transparent pixels show color; the caller owns the returned
        /// image.
        /// </summary>
        public static Image FromBuffer(byte[] buffer, Color color)
        {
            MemoryStream ms = new MemoryStream(buffer, false);
            Image i = Compatibility.ImageFromStream(ms);
            string szFile = null;
            Bitmap bmp = null;
            Graphics g = null;
            try
            {
                // The imaging factory is given a file path here, so the bytes go to a temp file
                // first.
                szFile = Path.GetTempFileName();    
                FileStream fd = File.Create(szFile);
                fd.Write(buffer, 0, buffer.Length);
                fd.Close();

                OpenNETCF.Drawing.Imaging.ImagingFactoryClass imagingFactory = new OpenNETCF.Drawing.Imaging.ImagingFactoryClass();
                IImage alphaImage;
                imagingFactory.CreateImageFromFile(szFile, out alphaImage);
              
                bmp = new Bitmap(i.Width, i.Height);
                g = Graphics.FromImage(bmp);
                Rectangle destRect = new Rectangle(0, 0, i.Width, i.Height);

                SolidBrush sbr = new SolidBrush(color);
                g.FillRectangle(sbr, destRect);
                sbr.Dispose();

                Draw(alphaImage, g, destRect);

                // Dropping the reference and forcing a collection lets the image object be
                // finalized before the temp file is deleted.
                alphaImage = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();

                File.Delete(szFile);
                g.Dispose();
                // The plain image is disposed only on success, since the catch below returns it.
                i.Dispose();

                return bmp;
            }
            catch
            {
                // Any failure falls back to the plain decoded image without transparency; what
                // was made is released and the temp file deleted.
                if (g != null)
                    g.Dispose();
                if (bmp != null)
                    bmp.Dispose();
                if (szFile != null)
                {
                    // The same forced collection runs before the delete; a failed delete is
                    // ignored so the fallback image is still returned.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    try
                    {
                        File.Delete(szFile);
                    }
                    catch
                    {
                    }
                }
                return i;
            }
        }

        /// <summary>
        /// Looks up "ValnoVo.MobileClient.Resources." plus the given name; only s.Length bytes are
        /// written because GetBuffer can return an array longer than the data.
        /// </summary>
        private static IImage FromAssemblyResource(string resourceName)
        {
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            IImage alphaImage;

            ImagingFactoryClass imagingFactory = new ImagingFactoryClass();
            resourceName = "ValnoVo.MobileClient.Resources." + resourceName;

            MemoryStream s = (MemoryStream)myAssembly.GetManifestResourceStream(resourceName);
            byte[] bytImage = s.GetBuffer();
            string szFile = Path.GetTempFileName();    
            FileStream fd = File.Create(szFile);
            fd.Write(bytImage, 0, (int)s.Length);
            fd.Close();

            imagingFactory.CreateImageFromFile(szFile, out alphaImage);
            return alphaImage;
        }
    }
}
