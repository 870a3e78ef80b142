/*
 * Paints tool strips with a vertical two-color gradient and leaves drop-down backgrounds to the
 * professional base renderer. Borders are drawn only for menus, grips are hidden, and check marks
 * become a tinted, framed box drawn around the item image.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValnoVo.Data;

namespace ValnoVo.Configuration
{
    class GradientToolStripRenderer : ToolStripProfessionalRenderer
    {
        private ColorScheme colorScheme;
        private Color startColor;
        private Color endColor;

        public GradientToolStripRenderer(ColorScheme scheme, Color gradientStart, Color gradientEnd)
        {
            colorScheme = scheme;
            startColor = gradientStart;
            endColor = gradientEnd;
        }

        internal void FillGradientBackground(Graphics graphics, Rectangle bounds)
        {
            // The gradient runs top to bottom over the bounds' own height, with the start color at
            // the top edge.
            LinearGradientBrush brush = new LinearGradientBrush(
                new Point(0, bounds.Y), new Point(0, bounds.Bottom), startColor, endColor);

            graphics.FillRectangle(brush, bounds);
            brush.Dispose();
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip.IsDropDown)
            {
                base.OnRenderToolStripBackground(e);
                return;
            }

            this.FillGradientBackground(e.Graphics, e.AffectedBounds);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Every other strip, including plain tool bars, gets no border at all.
            if (e.ToolStrip is MenuStrip || e.ToolStrip is ToolStripDropDownMenu)
            {
                base.OnRenderToolStripBorder(e);
            }
        }

        /// <summary>
        /// Left empty so that no grip is drawn.
        /// </summary>
        protected override void OnRenderGrip(ToolStripGripRenderEventArgs e)
        {
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            Rectangle imageBounds = e.ImageRectangle;
            Rectangle frame = imageBounds;
            // Inflate adds 1 pixel on each side. The shift and height change then move the top up
            // one more pixel, so the frame sits 2 pixels above the image area and 1 pixel outside
            // it on the other three sides.
            frame.Inflate(1, 1);
            frame.Y--;
            frame.Height++;

            Graphics graphics = e.Graphics;
            Color highlight = SystemColors.Highlight;
            // An alpha of 32 out of 255 gives a faint wash of the highlight color.
            Brush fill = new SolidBrush(Color.FromArgb(32, highlight));
            graphics.FillRectangle(fill, imageBounds);
            fill.Dispose();

            Pen pen = new Pen(highlight);
            graphics.DrawRectangle(pen, frame);
            pen.Dispose();

            Image image = e.Image;
            // Centers with integer division: a 16-pixel area and a 12-pixel image put the image 2
            // pixels in. The image is drawn unscaled, so a larger one spills past the area.
            int left = imageBounds.X + (imageBounds.Width - image.Width) / 2;
            int top = imageBounds.Y + (imageBounds.Height - image.Height) / 2;
            graphics.DrawImageUnscaled(e.Image, left, top);
        }
    }
}
