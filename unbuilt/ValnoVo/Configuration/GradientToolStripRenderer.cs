/*
 * Paints tool strips with a vertical two-color gradient and draws checked menu items as a tinted
 * square behind their image. Dropdown backgrounds, strip borders and checks otherwise follow the
 * base professional renderer, except that grips are never drawn.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValnoVo.Data;

namespace ValnoVo.Configuration
{
    internal class GradientToolStripRenderer : ToolStripProfessionalRenderer
    {
        private ColorScheme m_scheme;
        private Color m_colorStart;
        private Color m_colorEnd;
        public GradientToolStripRenderer(ColorScheme scheme, Color colorStart, Color colorEnd)
        {
            m_scheme = scheme;
            m_colorStart = colorStart;
            m_colorEnd = colorEnd;
        }

        /// <summary>
        /// The brush runs from rect.Y to rect.Bottom at a fixed x of 0, so the gradient is purely
        /// vertical and starts at the top of whatever area is passed in.
        /// </summary>
        internal void FillGradientBackground(Graphics g, Rectangle rect)
        {
            LinearGradientBrush lgb = new LinearGradientBrush(new Point(0, rect.Y), new Point(0, rect.Bottom), m_colorStart, m_colorEnd);
            g.FillRectangle(lgb, rect);
            lgb.Dispose();
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // Dropdowns keep the standard background; only top-level strips get the gradient.
            if (e.ToolStrip.IsDropDown) base.OnRenderToolStripBackground(e);
            else
            {
                FillGradientBackground(e.Graphics, e.AffectedBounds);
            }
        }
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Only menu strips and dropdown menus keep a border; every other strip is drawn
            // borderless.
            if ((e.ToolStrip is MenuStrip) || (e.ToolStrip is ToolStripDropDownMenu)) base.OnRenderToolStripBorder(e);
        }
        /// <summary>
        /// Left empty so no grip is painted.
        /// </summary>
        protected override void OnRenderGrip(ToolStripGripRenderEventArgs e)
        {
        }
        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            Rectangle rectImage = e.ImageRectangle;
            Rectangle innerRect = rectImage;
            // The outline is grown around the image box and shifted up one pixel. For a 16x16 box
            // at (10,10) this gives (9,8,18,19), so the outline spans y 8 to 27.
            innerRect.Inflate(1, 1);
            innerRect.Y -= 1;
            innerRect.Height += 1;
            Graphics g = e.Graphics;
            Color highlightColor = SystemColors.Highlight;
            // Alpha 32 makes the fill a faint wash of the highlight color.
            Brush b = new SolidBrush(Color.FromArgb(32, highlightColor));
            g.FillRectangle(b, rectImage);
            b.Dispose();
            Pen p = new Pen(highlightColor);
            g.DrawRectangle(p, innerRect);
            p.Dispose();
            Image image = e.Image;
            // Centers the image in the box without scaling. A 16-pixel image in a 20-pixel box is
            // offset by 2.
            int x = rectImage.X + (rectImage.Width - image.Width) / 2;
            int y = rectImage.Y + (rectImage.Height - image.Height) / 2;
            g.DrawImageUnscaled(e.Image, x, y);
        }
    }
}
