namespace ValnoVo
{
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Thin wrappers that keep image, XML and message-box calls in one place for the handheld
    /// build.
    /// </summary>
    internal static class Compatibility
    {
        internal static Image ImageFromFile(string fileName)
        {
            return new Bitmap(fileName);
        }

        internal static Image ImageFromStream(Stream stream)
        {
            return new Bitmap(stream);
        }

        internal static XmlDocument XmlFromStream(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities are never fetched during Load.
            document.XmlResolver = null;
            document.Load(stream);
            return document;
        }

        internal static XmlElement XmlRootElement(XmlDocument xmlData)
        {
            return xmlData.DocumentElement;
        }

        internal static XmlDocument XmlFromFile(string fileName)
        {
            // The stream is closed whether or not Load succeeds.
            FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            try
            {
                document.Load(stream);
            }
            finally
            {
                stream.Close();
            }
            return document;
        }

        internal static IEnumerable XmlChildren(XmlElement elem)
        {
            return elem.ChildNodes;
        }

        internal static string XmlName(XmlElement elem)
        {
            return elem.Name;
        }

        /// <summary>
        /// The desktop GDI+ font for a device LOGFONT, in pixels: a negative height is the em
        /// height, a positive one the cell height (ascent plus descent); the weight picks bold.
        /// Escapement has no desktop GDI+ counterpart.
        /// </summary>
        internal static Font FontFromLogFont(Microsoft.WindowsCE.Forms.LogFont lf)
        {
            FontStyle style = lf.Weight >= Microsoft.WindowsCE.Forms.LogFontWeight.Bold ? FontStyle.Bold : FontStyle.Regular;
            Font font = new Font(lf.FaceName, System.Math.Abs(lf.Height), style, GraphicsUnit.Pixel);
            if (lf.Height <= 0)
                return font;
            FontFamily family = font.FontFamily;
            float cell = family.GetCellAscent(style) + family.GetCellDescent(style);
            float emSize = lf.Height * family.GetEmHeight(style) / cell;
            font.Dispose();
            return new Font(lf.FaceName, emSize, style, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Text in a font of escapement 2700 (DeviceSettings.FontVertical): the device's font turns
        /// it a quarter turn clockwise about its point. A desktop GDI+ font has no escapement, so
        /// the drawing is turned about that point instead.
        /// </summary>
        internal static void DrawStringVertical(Graphics g, string text, Font font, Brush brush, float x, float y, StringFormat format)
        {
            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            g.TranslateTransform(x, y);
            g.RotateTransform(90);
            g.DrawString(text, font, brush, 0, 0, format);
            g.Restore(state);
        }

        internal static void ShowMessageBox(string message, string title)
        {
            MessageBox.Show(message, title);
        }
    }
}
