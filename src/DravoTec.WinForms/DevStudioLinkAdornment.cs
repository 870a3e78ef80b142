/*
 * Replaces a dockable chart frame's background with an adornment that paints a logo, an optional
 * wordmark image, a scaled snapshot of the chart and two lines of table-driven text, using values
 * read from the license's extra string. Attach installs this object as the frame background and
 * moves the frame's child controls, except one chart surface, into a private ContainerControl;
 * Detach reverses both steps and hands the saved background back to the chart. Draw lays the
 * pieces out top to bottom, falling back to smaller or no images when the area is short, and
 * renders the chart snapshot once into a cached image while the frame's background, border and
 * controls are temporarily swapped out. A static mutex shared by all instances guards resource
 * image loading and drawing. HandleLicenseRequest is a separate static entry that shows a prompt,
 * optionally opens the license URL, then hides license messages and refreshes the chart.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows.Forms;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.UI;

namespace DravoTec.WinForms {
    internal sealed class DevStudioLinkAdornment : IAdornment, IUIObject {
        private Chart chart;
        private IAmbient ambient;
        private IAdornmentHost host;
        /// <summary>
        /// Saved by Attach, drawn underneath this adornment's content in Draw and handed back in
        /// Detach, so Attach must run before the first paint.
        /// </summary>
        private IAdornment previousBackground;
        /// <summary>
        /// Chart snapshot made on the first Draw that has room for it and reused by later paints
        /// until Dispose.
        /// </summary>
        private Image chartImage;
        private Link link;
        private static Mutex imageMutex = new Mutex();
        private DockableFrame frame;
        private ContainerControl container;

        public DevStudioLinkAdornment(Chart owner) {
            this.chart = owner;
            this.ambient = owner;
            // Attach, Detach and Draw all use frame, so the owner's Frame must be a DockableFrame.
            this.frame = this.chart.Frame as DockableFrame;
            this.host = owner;
        }

        /// <summary>
        /// The current background is saved before this object replaces it, so Detach can restore
        /// it.
        /// </summary>
        internal void Attach() {
            this.previousBackground = this.frame.Background;
            this.frame.Background = this;
            this.InstallContainer(this.frame);
        }

        internal void Detach() {
            if (this.chartImage != null) {
                this.chartImage.Dispose();
            }
            this.RestoreContainer();
            this.chart.SetBackground(this.previousBackground);
        }

        /// <summary>
        /// Keeps only the first ChartSurface in source and appends every other control to target in
        /// their original order. For example, source [A, S1, B, S2] ends as [S1] and target gains
        /// [A, B]; S2 is removed from source and not added to target. Non-surface controls are
        /// collected before Clear because source cannot be changed while it is being enumerated.
        /// </summary>
        private static void MoveControls(Control source, Control target) {
            ArrayList arrayList1 = new ArrayList();
            Control.ControlCollection controlCollection1 = source.Controls;
            Control.ControlCollection controlCollection2 = target.Controls;
            ChartSurface surface1 = null;
            IEnumerator enumerator1 = controlCollection1.GetEnumerator();
            while (true) {
                Control control1;
                if (enumerator1.MoveNext()) {
                    control1 = enumerator1.Current as Control;
                    if (control1 is ChartSurface) {
                        if (surface1 == null) {
                            surface1 = control1 as ChartSurface;
                        }
                        continue;
                    }
                    arrayList1.Add(control1);
                    continue;
                }
                break;
            }
            controlCollection1.Clear();
            controlCollection1.Add(surface1);
            foreach (Control control2 in arrayList1) {
                controlCollection2.Add(control2);
            }
        }

        private void UseContainerControls(DockableFrame target) {
            // Points the frame's Controls at the private container's collection, so the moved
            // controls are the ones the frame sees.
            target.Controls = this.container.Controls;
        }

        private static void RestoreFrameControls(DockableFrame target) {
            // Points the frame's Controls back at its own Container collection.
            target.Controls = target.Container.Controls;
        }

        private static void OpenUrl(string url) {
            Process.Start(url);
        }

        internal static void HandleLicenseRequest(Chart owner) {
            string url = null;
            ChartPromptDialog dialog = new ChartPromptDialog(owner);
            DialogResult result = dialog.ShowDialog();
            if (result != DialogResult.Cancel) {
                if (dialog.MoreInfoSelected) {
                    CultureInfo culture = CultureInfo.InvariantCulture;
                    object[] array = new object[1];
                    array[0] = GetLicenseUrl(owner);
                    url = string.Format(culture, "http://{0}", array);
                    try {
                        OpenUrl(url);
                    }
                    catch (SecurityException) {
                        CultureInfo culture1 = CultureInfo.InvariantCulture;
                        string tableFirst1 = ((IAmbient)owner).GetStringFromTable("DevStudioLink");
                        object[] array1 = new object[1];
                        array1[0] = url;
                        string formatString1 = string.Format(culture1, tableFirst1, array1);
                        owner.ShowErrorMessage(formatString1, (string)null);
                    }
                }
                owner.License.HideMessages();
                LicenseChecker.SetChecked(true);
                owner.UpdateSizeNow();
                owner.Invalidate();
                return;
            }
        }

        /// <summary>
        /// Creates a new container on each call and lays the frame out again while ignoring bars.
        /// RestoreContainer relies on this having run first.
        /// </summary>
        internal void InstallContainer(DockableFrame target) {
            this.container = new ContainerControl();
            DevStudioLinkAdornment.MoveControls(target.Container, this.container);
            target.Controls = this.container.Controls;
            target.RecalcLayout(null, LayoutFlag.FullLayout | LayoutFlag.IgnoreBars);
        }

        /// <summary>
        /// Moves the controls back to the frame's container and disposes the private one. Because
        /// it uses this.frame, it undoes an InstallContainer call made on that same frame.
        /// </summary>
        internal void RestoreContainer() {
            DevStudioLinkAdornment.MoveControls(this.container, this.frame.Container);
            this.container.Dispose();
            DevStudioLinkAdornment.RestoreFrameControls(this.frame);
            this.frame.RecalcLayout(null, LayoutFlag.FullLayout);
        }

        #region IAdornment members
        /// <summary>
        /// This adornment takes no layout space and adds no offsets; all painting is done by the
        /// richer Draw overload.
        /// </summary>
        void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle bounds, ref Rectangle clientBounds, int flags) {
        }

        void IAdornment.GetInternalOffset(IAdornment adornment, DockArea area, out int offsetX, out int offsetY) {
            offsetX = 0;
            offsetY = 0;
        }

        AdornmentFlags IAdornment.Flags {
            get {
                return 0;
            }
        }

        IAdornmentHost IAdornment.Host {
            get {
                return this.host;
            }
            set {
                this.host = value;
            }
        }

        /// <summary>
        /// The colour is always Color.Empty and the setter ignores assignments.
        /// </summary>
        Color IAdornment.Color {
            get {
                return Color.Empty;
            }
            set {
            }
        }

        void IAdornment.Draw(Graphics graphics, Rectangle bounds, Color color) {
        }

        /// <summary>
        /// A null name returns null, so Draw hides an image by setting its name to null; otherwise
        /// the resource is name plus ".png".
        /// </summary>
        private static Image LoadImage(string name) {
            if (name == null) {
                return null;
            }
            return (Image)Chart.GetResource(name + ".png", true);
        }

        /// <summary>
        /// Fills rect with info.clrBack, chooses text contrast and offsets from the paint flags,
        /// then picks image sizes by width and height. Logo, wordmark, snapshot and text are drawn
        /// only on the screen path.
        /// </summary>
        AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx graphics, ref Rectangle rect, ref AdornmentInfo info, ref PaintInfo paintInfo) {
            Point offset = new Point(0, 0);
            Color color1 = info.clrBack;
            bool firstPass = true;
            Rectangle rectangle1 = rect;
            Rectangle rectangle2 = rect;
            SolidBrush brush1 = new SolidBrush(color1);
            graphics.CurrentObject = this;
            graphics.FillRectangle(brush1, rect);
            graphics.CurrentObject = null;
            brush1.Dispose();
            // With the Y flag, the control's scaled rectangle replaces both rect and the text
            // bounds. Without Print, the chart BackColor decides text contrast. With Print, only
            // an offset is computed and firstPass becomes false, so images and text are skipped.
            if ((paintInfo.paintBar & PaintBar.Y) != 0) {
                rect = rectangle2 = (Rectangle)this.ambient.ScaleInfo.m_rcControl;
            }
            else if ((paintInfo.paintBar & PaintBar.Print) == 0) {
                color1 = this.chart.BackColor;
            }
            else {
                if ((paintInfo.paintBar & PaintBar.Offset) == 0) {
                    offset.X = this.ambient.ScaleInfo.m_rcControl.left;
                    offset.Y = this.ambient.ScaleInfo.m_rcControl.top;
                }
                else {
                    offset.X = this.frame.Origin.X - rect.Left;
                    offset.Y = this.frame.Origin.Y - rect.Top;
                }
                firstPass = false;
            }
            Point point2 = new Point(0, 0);
            Point location1 = new Point(0, 0);
            string string3 = "LogoSmall";
            string string2 = null;
            int messageSize = 8;
            Color textColor;
            // Chooses text contrast from brightness. A white back colour has brightness 1.0 and
            // gets black text; navy gets white.
            if (color1.GetBrightness() > 0.5) {
                textColor = Color.Black;
            }
            else {
                textColor = Color.White;
            }
            CultureInfo culture1 = CultureInfo.InvariantCulture;
            string tableFirst = this.ambient.GetStringFromTable("DevStudioMsg");
            object[] array = new object[1];
            // The message template is formatted with the DSN license value.
            array[0] = GetLicenseName(this.chart);
            string formatString = string.Format(culture1, tableFirst, array);
            string string1 = this.ambient.GetStringFromTable("DevStudioUse");
            // Height of the message at 8pt, wrapped to rect's width; it is later set to 0 if the
            // message does not fit.
            int num1 = DevStudioLinkAdornment.MeasureTextHeight(graphics, messageSize, formatString, rect);
            location1.Y = (rect.Top + 10) + offset.Y;
            int num3 = 54;
            int num5;
            // Width under 200 uses the large logo with an 82px row, no wordmark and 10pt text.
            // Widths 200 to 599 use the small wordmark at 12pt, and 600 or more the large wordmark
            // at 14pt. For example, width 450 gives the small wordmark and 12pt.
            if (rect.Width >= 200) {
                if (rect.Width >= 600) {
                    string2 = "DevStudio";
                    num5 = 14;
                }
                else {
                    string2 = "DevStudioSmall";
                    num5 = 12;
                }
            }
            else {
                string3 = "Logo";
                num3 = 82;
                num5 = 10;
            }
            int useHeight = DevStudioLinkAdornment.MeasureTextHeight(graphics, num5, string1, rect);
            int num4 = location1.Y + num3;
            int num8 = num4 + useHeight;
            // If logo row plus usage text exceeds the height, the small logo is moved to the top
            // with no 10px margin; if that still does not fit, the logo is dropped. The wordmark
            // is dropped in both cases. With top 0, height 80, width 300 and text height 20:
            // 10+54+20=84 is too tall, but 0+54+20=74 fits.
            if (rect.Height < num8) {
                string3 = "LogoSmall";
                num3 = 54;
                location1.Y = rect.Top + offset.Y;
                num4 = location1.Y + num3;
                num8 = num4 + useHeight;
                if (rect.Height < num8) {
                    string3 = null;
                    num3 = 0;
                    num4 = location1.Y;
                    num8 = num4 + useHeight;
                }
                string2 = null;
            }
            ImageAttributes attributes1 = null;
            Image image1 = null;
            Image image2 = null;
            int num10;
            Size size1;
            // Only sizes are read under the lock; the images are drawn later under a second lock.
            imageMutex.WaitOne();
            image1 = DevStudioLinkAdornment.LoadImage(string3);
            image2 = DevStudioLinkAdornment.LoadImage(string2);
            if (image1 != null) {
                num10 = image1.Width;
            }
            else {
                num10 = 0;
            }
            if (image2 != null) {
                size1 = image2.Size;
            }
            else {
                size1 = Size.Empty;
            }
            imageMutex.ReleaseMutex();
            if (image2 == null) {
                // Without a wordmark, only the logo is centred horizontally.
                location1.X = (rect.Left + rect.Right - num10) / 2;
            }
            else {
                // The identity matrix scales R, G and B by the text colour: white leaves the
                // wordmark unchanged, black turns its pixels black and keeps alpha.
                attributes1 = new ImageAttributes();
                if (textColor != Color.White) {
                    ColorMatrix matrix1 = new ColorMatrix();
                    matrix1.Matrix00 = textColor.R / 255f;
                    matrix1.Matrix11 = textColor.G / 255f;
                    matrix1.Matrix22 = textColor.B / 255f;
                    attributes1.SetColorMatrix(matrix1, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                }
                // Centres logo and wordmark as one pair and centres the wordmark vertically in the
                // logo row. With a 60px logo, a 200x30 wordmark and rect left 0 width 400: x=70,
                // the wordmark starts at 130 and sits (54-30)/2=12px down.
                int totalWidth = num10 + size1.Width;
                location1.X = rect.Left + (rect.Width - totalWidth) / 2 + offset.X;
                point2.X = location1.X + num10;
                point2.Y = location1.Y + (num3 - size1.Height) / 2;
            }
            // The saved background is painted inside the original rect, under all later content.
            graphics.Graphics.SetClip(rectangle1);
            this.previousBackground.Draw(graphics.Graphics, rectangle1, Color.Empty);
            if (firstPass) {
                if (rect.Height < num8 + num1) {
                    num1 = 0;
                    messageSize = 0;
                }
                Size size2 = Size.Empty;
                // The snapshot spans the logo and wordmark width at a 5:3 ratio. If the leftover
                // height is too small, it shrinks to leftover minus 10 at 5:3, or is dropped when
                // the leftover is 80 or less. With width 260 (260x156) and leftover 120: the
                // snapshot becomes 110 high and 183 wide.
                if (image2 != null && rect.Width > 200) {
                    size2.Width = num10 + size1.Width;
                    size2.Height = (size2.Width * 3) / 5;
                    int num16 = rect.Height - (num8 + num1);
                    if (num16 - size2.Height < 0) {
                        if (num16 > 80) {
                            size2.Height = num16 - 10;
                            size2.Width = (size2.Height * 5) / 3;
                        }
                        else {
                            size2 = Size.Empty;
                        }
                    }
                    // Half of the height left after the snapshot shifts every element down,
                    // centring the block vertically; with leftover 120 and height 110, everything
                    // moves 5px.
                    if (!size2.IsEmpty) {
                        num16 -= size2.Height;
                        num16 /= 2;
                        location1.Y += num16;
                        point2.Y += num16;
                        num4 += num16;
                        num8 += num16;
                    }
                }
                imageMutex.WaitOne();
                if (image1 != null) {
                    graphics.DrawImage(image1, location1.X, location1.Y);
                }
                if (image2 != null) {
                    if (attributes1 != null) {
                        Rectangle rectangle5 = new Rectangle(point2, size1);
                        graphics.DrawImage(image2, rectangle5, 0, 0, size1.Width, size1.Height, GraphicsUnit.Pixel, attributes1);
                        attributes1.Dispose();
                    }
                    else {
                        graphics.DrawImage(image2, point2.X, point2.Y);
                    }
                }
                imageMutex.ReleaseMutex();
                if (!size2.IsEmpty) {
                    IAdornment adornment1 = null;
                    Color color2 = Color.Empty;
                    bool flag1 = false;
                    // The snapshot is taken with background, border and frame controls swapped
                    // out, so this adornment is not drawn into its own image and license messages
                    // are not captured. A metafile is made at 4x size, or a 2x bitmap if that
                    // throws SecurityException. All changes are undone after drawing.
                    if (this.chartImage == null) {
                        flag1 = true;
                        adornment1 = this.frame.Border;
                        // The back colour is saved only when explicitly set, and restored
                        // afterwards only in that case.
                        if (this.chart.ShouldSerializeBackColor()) {
                            color2 = this.chart.BackColor;
                        }
                        this.frame.Background = null;
                        this.frame.Border = null;
                        this.UseContainerControls(this.frame);
                        this.chart.License.HideMessages();
                        try {
                            this.chart.IgnoreBackground = true;
                            this.chart.ExportImageSize = new Size(size2.Width * 4, size2.Height * 4);
                            this.chartImage = this.chart.CreateMetafile((Stream)null);
                        }
                        catch (SecurityException) {
                            this.chart.ExportImageSize = new Size(size2.Width * 2, size2.Height * 2);
                            this.chartImage = this.chart.CreateBitmap((Stream)null);
                        }
                        this.chart.IgnoreBackground = false;
                        this.chart.License.ShowMessages();
                    }
                    // The snapshot is centred under the logo and wordmark pair, starting just
                    // below the usage text.
                    int num20 = location1.X + ((num10 + size1.Width) - size2.Width) / 2;
                    Rectangle rectangle6 = new Rectangle(num20, num8, size2.Width, size2.Height);
                    graphics.DrawImage(this.chartImage, (RectangleF)rectangle6);
                    if (flag1) {
                        this.frame.Background = this;
                        this.frame.Border = adornment1;
                        DevStudioLinkAdornment.RestoreFrameControls(this.frame);
                        if (!color2.IsEmpty) {
                            this.chart.BackColor = color2;
                        }
                        this.chart.ExportImageSize = Size.Empty;
                        this.frame.RecalcLayout(null, LayoutFlag.FullLayout | LayoutFlag.NoVisible);
                    }
                }
                // Usage text goes just below the logo row; the message passes -1, so it is aligned
                // to the bottom of the text bounds.
                DevStudioLinkAdornment.DrawCenteredText(graphics, rectangle2, num4, num5, string1, textColor);
                DevStudioLinkAdornment.DrawCenteredText(graphics, rectangle2, -1, messageSize, formatString, textColor);
            }
            // On the print path the attributes were never used for drawing, so they are released
            // here.
            if (!firstPass && attributes1 != null) {
                attributes1.Dispose();
            }
            graphics.Graphics.ResetClip();
            return AdornmentFlags.Overlapping;
        }
        #endregion

        #region IDisposable members
        /// <summary>
        /// Releases the cached snapshot and the private container; the snapshot field is cleared so
        /// it is not disposed twice.
        /// </summary>
        void IDisposable.Dispose() {
            if (this.chartImage != null) {
                this.chartImage.Dispose();
                this.chartImage = null;
            }
            ChartUtils.Dispose(this.container);
        }
        #endregion

        #region IHitTestElement members
        HitType IHitTestElement.HitType {
            get {
                return HitType.Layout;
            }
        }

        object IHitTestElement.ContextData {
            get {
                return null;
            }
        }
        #endregion

        #region IUIObject members
        int IUIObject.GetCommandMenu() {
            return -1;
        }

        void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled) {
        }

        object IUIObject.GetValue(UIValue id) {
            if (id == UIValue.HelpContextID) {
                if (this.link == null) {
                    this.link = new Link();
                    this.link.Url = "http://" + GetLicenseUrl(this.chart);
                }
                return this.link;
            }
            return null;
        }

        bool IUIObject.MouseTrack(int x, int y) {
            return false;
        }

        string IUIObject.GetString(UIString id) {
            return null;
        }
        #endregion

        /// <summary>
        /// Reads "key=value" pairs separated by ';' from the license's Extra string. With Extra
        /// "A=1;DSU=host/path;B=2", key DSU returns "host/path"; a last pair without ';' runs to
        /// the end. Null Extra or a missing key returns defaultValue.
        /// </summary>
        private static string GetLicenseValue(Chart owner, string key, string defaultValue) {
            string license = ((ILicense)owner.License).Extra;
            CultureInfo culture = CultureInfo.InvariantCulture;
            string tmpString = "{0}=";
            object[] array = new object[1];
            array[0] = key;
            string formatString = string.Format(culture, tmpString, array);
            int length = formatString.Length;
            int index;
            if (license != null) {
                index = license.IndexOf(formatString);
            }
            else {
                index = -1;
            }
            if (index == -1) {
                return defaultValue;
            }
            index = index + length;
            int num3 = license.IndexOf(';', index);
            if (num3 == -1) {
                num3 = license.Length;
            }
            return license.Substring(index, num3 - index);
        }

        /// <summary>
        /// Host and path for the upgrade link, from the DSU license value or the built-in default.
        /// </summary>
        internal static string GetLicenseUrl(Chart owner) {
            return DevStudioLinkAdornment.GetLicenseValue(owner, "DSU", "www.northwindcharts.example/upgradedevstudio/");
        }

        /// <summary>
        /// Display name for the message, from the DSN license value or the built-in default.
        /// </summary>
        internal static string GetLicenseName(Chart owner) {
            return DevStudioLinkAdornment.GetLicenseValue(owner, "DSN", "Northwind Charts");
        }

        /// <summary>
        /// Size 0 returns 0 without creating a font. Null text returns one line's height. Otherwise
        /// the height is measured with text wrapped to bounds.Width and truncated to int.
        /// </summary>
        private static int MeasureTextHeight(IGraphicsEx area, int fontSize, string text, Rectangle bounds) {
            Font font1;
            int height1;
            if (fontSize != 0) {
                font1 = new Font("Verdana", (float)fontSize);
            }
            else {
                return 0;
            }
            if (text != null) {
                SizeF size = area.Graphics.MeasureString(text, font1, bounds.Width);
                height1 = (int)size.Height;
            }
            else {
                height1 = (int)font1.GetHeight(area.Graphics);
            }
            font1.Dispose();
            return height1;
        }

        /// <summary>
        /// Size 0 draws nothing. A top of 0 or more moves the bounds' top there and centres the
        /// text, unless it is wider than the bounds, in which case it is left-aligned. A negative
        /// top keeps the bounds, centres horizontally and aligns to the bottom.
        /// </summary>
        internal static void DrawCenteredText(IGraphicsEx area, Rectangle bounds, int top, int fontSize, string text, Color color) {
            if (fontSize == 0) {
                return;
            }
            Font font1 = new Font("Verdana", (float)fontSize);
            Brush brush1 = new SolidBrush(color);
            StringFormat format1 = new StringFormat();
            SizeF size1 = area.MeasureString(text, font1);
            Size size2 = size1.ToSize();
            format1.Alignment = StringAlignment.Center;
            if (top >= 0) {
                bounds.Y = top;
                if (size2.Width > bounds.Width) {
                    format1.Alignment = StringAlignment.Near;
                }
            }
            else {
                format1.LineAlignment = StringAlignment.Far;
            }
            area.DrawString(text, font1, brush1, (RectangleF)bounds, format1);
            format1.Dispose();
            brush1.Dispose();
            font1.Dispose();
        }
    }
}
