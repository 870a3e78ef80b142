/*
 * A design-time marker that edits a rectangle's size through one corner. The stored position is a
 * corner of a rectangle centered on the origin, so width and height are twice the absolute
 * position coordinates. GetValue turns this into a rounded user size of at least 0.1 per side,
 * swapped for vertical systems. SetValue places the corner half the user size away from the user
 * center, and Paint enforces a minimum half-size before drawing the rectangle, a crosshair and the
 * size text.
 */
using System;
using System.Drawing;

internal class RectangleMarker : MarkerCustomizer
{
    private SizeF GetUserSize(GaugeRenderer renderer)
    {
        SizeF size = renderer.GetRenderingService().ToUserSize(new SizeF(2f * Math.Abs(this.GetPosition().X), 2f * Math.Abs(this.GetPosition().Y)));
        // Each side is raised to at least 0.1 before rounding, so a user width of 0.03 is reported
        // as 0.1.
        size = new SizeF(MarkerCustomizer.RoundValue(Math.Max(0.1f, size.Width)), MarkerCustomizer.RoundValue(Math.Max(0.1f, size.Height)));
        if (renderer.GetRenderingService().IsVerticalRenderingSystem)
        {
            // Vertical systems report width and height swapped.
            size = new SizeF(size.Height, size.Width);
        }
        return size;
    }

    public override object GetValue(GaugeRenderer renderer)
    {
        return this.GetUserSize(renderer);
    }

    public override void SetValue(object value, GaugeRenderer renderer)
    {
        SizeF size = (SizeF) value;
        // Each half size is offset from the matching UserCenter coordinate.
        float x = renderer.GetRenderingService().UserCenter.X + renderer.GetRenderingService().ToSystemWidth(size.Width / 2f);
        float y = renderer.GetRenderingService().UserCenter.Y + renderer.GetRenderingService().ToSystemHeight(size.Height / 2f);
        this.SetPosition(new PointF(x, y));
    }

    private float ClampMagnitude(float val)
    {
        // The sign is kept and the magnitude is raised to at least 0.05, so -0.02 gives -0.05.
        return (((val < 0f) ? -1 : 1) * Math.Max(0.05f, Math.Abs(val)));
    }

    public override void Paint(GaugeRenderer renderer, Graphics graphics)
    {
        float x = this.GetPosition().X;
        // Half-sizes under 0.05 are pushed to 0.05 with the same sign, and the corrected position
        // is stored, so 0.02 becomes 0.05; Math.Sign(0) is 0, so an exact zero stays zero.
        if (Math.Abs(x) < 0.05f)
        {
            x = ((float) Math.Sign(x)) * ((0.1f / 2f));
        }
        float y = this.GetPosition().Y;
        if (Math.Abs(y) < 0.05f)
        {
            y = ((float) Math.Sign(y)) * ((0.1f / 2f));
        }
        this.SetPosition(new PointF(x, y));
        Pen pen = renderer.CreatePen();
        try
        {
            // Absolute values let a corner in any quadrant describe the same rectangle centered on
            // the origin.
            graphics.DrawRectangle(pen, -Math.Abs(this.GetPosition().X), -Math.Abs(this.GetPosition().Y), 2f * Math.Abs(this.GetPosition().X), 2f * Math.Abs(this.GetPosition().Y));
        }
        finally
        {
            if (pen != null)
            {
                pen.Dispose();
            }
        }
        renderer.DrawCrosshair(this.GetPosition(), graphics);
        renderer.SetText(string.Format("{0}, {1}", MarkerCustomizer.RoundForDisplay(this.GetUserSize(renderer).Width), MarkerCustomizer.RoundForDisplay(this.GetUserSize(renderer).Height)));
    }
}
