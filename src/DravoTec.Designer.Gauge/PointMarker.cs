/*
 * A design-time marker that edits a single point on a gauge. The position is stored in system
 * (drawing) coordinates; GetValue reports it as a rounded user point, with the axes swapped and
 * flipped for vertical systems, and SetValue converts a user point back through ToSystemPoint.
 * Paint draws guide lines from the user center to the point, adds a crosshair and shows the user
 * coordinates as text.
 */
using System.Drawing;

internal class PointMarker : MarkerCustomizer
{
    private PointF GetUserPoint(GaugeRenderer renderer)
    {
        PointF point = renderer.GetRenderingService().ToUserPoint(this.GetPosition());
        point = new PointF(MarkerCustomizer.RoundValue(point.X), MarkerCustomizer.RoundValue(point.Y));
        if (renderer.GetRenderingService().IsVerticalRenderingSystem)
        {
            // In a vertical system the axes are swapped and the new Y is mirrored, so a rounded
            // user point (0.2, 0.7) becomes (0.7, 0.8).
            point = new PointF(point.Y, 1f - point.X);
        }
        return point;
    }

    public override object GetValue(GaugeRenderer renderer)
    {
        return this.GetUserPoint(renderer);
    }

    public override void SetValue(object value, GaugeRenderer renderer)
    {
        this.SetPosition(renderer.GetRenderingService().ToSystemPoint((PointF) value));
    }

    protected override PointF[] GetHandlePoints(GaugeRenderer renderer)
    {
        PointF[] pointfArray;
        // Radial systems get handles at the origin and one unit along each axis; other systems get
        // the unit square's center and its four corners.
        if (renderer.GetRenderingService().IsRadialRenderingSystem)
        {
            pointfArray = new PointF[5];
            pointfArray[0] = PointF.Empty;
            pointfArray[1] = new PointF(0f, 1f);
            pointfArray[2] = new PointF(0f, -1f);
            pointfArray[3] = new PointF(-1f, 0f);
            pointfArray[4] = new PointF(1f, 0f);
            return pointfArray;
        }
        pointfArray = new PointF[5];
        pointfArray[0] = new PointF(0.5f, 0.5f);
        pointfArray[1] = new PointF(0f, 0f);
        pointfArray[2] = new PointF(0f, 1f);
        pointfArray[3] = new PointF(1f, 0f);
        pointfArray[4] = new PointF(1f, 1f);
        return pointfArray;
    }

    public override void Paint(GaugeRenderer renderer, Graphics g)
    {
        PointF currentPoint = this.GetPosition();
        using (Pen pen = renderer.CreatePen())
        {
            if (renderer.GetRenderingService().IsVerticalRenderingSystem)
            {
                // In a vertical system the horizontal guide starts one bounding-box width to the
                // right of the user center instead of at the center.
                g.DrawLine(pen, new PointF(renderer.GetRenderingService().UserCenter.X + renderer.GetRenderingService().UserBoundingBox.Width, currentPoint.Y), currentPoint);
            }
            else
            {
                g.DrawLine(pen, new PointF(renderer.GetRenderingService().UserCenter.X, currentPoint.Y), currentPoint);
            }
            g.DrawLine(pen, new PointF(currentPoint.X, renderer.GetRenderingService().UserCenter.Y), currentPoint);
            pen.Dispose();
        }
        renderer.DrawCrosshair(currentPoint, g);
        // The text comes from GetUserPoint, so it matches what GetValue returns, including the
        // vertical axis swap.
        renderer.SetText(string.Format("{0}, {1}", MarkerCustomizer.RoundForDisplay(this.GetUserPoint(renderer).X), MarkerCustomizer.RoundForDisplay(this.GetUserPoint(renderer).Y)));
    }
}
