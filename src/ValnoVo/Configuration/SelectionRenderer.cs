namespace ValnoVo.Configuration
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// The look of the designer's item tool strip: the strip is drawn as a header band (a light
    /// vertical gradient with a line under it), which the form also paints behind the strip.
    /// </summary>
    internal class SelectionRenderer : ToolStripProfessionalRenderer
    {
        private static readonly Color Top = Color.FromArgb(250, 250, 252);
        private static readonly Color Bottom = Color.FromArgb(218, 223, 232);
        private static readonly Color Line = Color.FromArgb(160, 168, 182);

        internal void RenderHeader(Graphics graphics, Rectangle bounds)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            using (LinearGradientBrush brush = new LinearGradientBrush(bounds, Top, Bottom, LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, bounds);
            using (Pen pen = new Pen(Line))
                graphics.DrawLine(pen, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            RenderHeader(e.Graphics, new Rectangle(Point.Empty, e.ToolStrip.Size));
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }
}
