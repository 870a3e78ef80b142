using System;
using System.Drawing;

internal class RectangleMarker : MarkerCustomizer
{
    /// <summary>
    /// Full size is twice the absolute position, since the rectangle is centered on the origin;
    /// each side is at least 0.1 before rounding.
    /// </summary>
    private SizeF GetUserSize(GaugeRenderer p)
    {
        SizeF size = p.GetRenderingService().ToUserSize(new SizeF(2f * Math.Abs(this.GetPosition().X), 2f * Math.Abs(this.GetPosition().Y)));
        size = new SizeF(MarkerCustomizer.RoundValue(Math.Max(0.1f, size.Width)), MarkerCustomizer.RoundValue(Math.Max(0.1f, size.Height)));
        if (p.GetRenderingService().IsVerticalRenderingSystem)
        {
            // Vertical systems report width and height swapped.
            size = new SizeF(size.Height, size.Width);
        }
        return size;
    }

    public override object GetValue(GaugeRenderer parameter)
    {
        return this.GetUserSize(parameter);
    }

    public override void SetValue(object value, GaugeRenderer p)
    {
        SizeF size = (SizeF) value;
        // Each half size is offset from the matching UserCenter coordinate.
        float x = p.GetRenderingService().UserCenter.X + p.GetRenderingService().ToSystemWidth(size.Width / 2f);
        float y = p.GetRenderingService().UserCenter.Y + p.GetRenderingService().ToSystemHeight(size.Height / 2f);
        this.SetPosition(new PointF(x, y));
    }

    private float ClampMagnitude(float val)
    {
        return (((val < 0f) ? -1 : 1) * Math.Max(0.05f, Math.Abs(val)));
    }

    public override void Paint(GaugeRenderer p, Graphics graphics)
    {
        float x = this.GetPosition().X;
        // Coordinates under 0.05 in magnitude are pushed to 0.05 with the same sign so the
        // rectangle keeps a visible size; an exact zero stays zero since its sign is zero.
        if (Math.Abs(x) < 0.05f)
        {
            x = ((float) Math.Sign(x)) * ((0.1f / 2f));
        }
        float y = this.GetPosition().Y;
        if (Math.Abs(y) < 0.05f)
        {
            y = ((float) Math.Sign(y)) * ((0.1f / 2f));
        }
        // The adjusted position is written back, so painting changes the stored marker.
        this.SetPosition(new PointF(x, y));
        Pen pen = p.CreatePen();
        try
        {
            // Drawn symmetric about the origin whatever the position's signs.
            graphics.DrawRectangle(pen, -Math.Abs(this.GetPosition().X), -Math.Abs(this.GetPosition().Y), (float) (2f * Math.Abs(this.GetPosition().X)), (float) (2f * Math.Abs(this.GetPosition().Y)));
        }
        finally
        {
            if (pen != null)
            {
                pen.Dispose();
            }
        }
        p.DrawCrosshair(this.GetPosition(), graphics);
        p.SetText(string.Format("{0}, {1}", MarkerCustomizer.RoundForDisplay(this.GetUserSize(p).Width), MarkerCustomizer.RoundForDisplay(this.GetUserSize(p).Height)));
    }
}
