/*
 * Edits a radial scale's sweep angle at design time. The start angle stays fixed while the dragged
 * end is tracked in currentValue. SetAngle and Refresh keep sweepAngle, currentValue and direction
 * consistent, with Refresh choosing the sign of the sweep from the drag direction and undoing
 * moves whose end lands inside the border service's allowable range. ApplyAngles loads start and
 * sweep from the applied-angles service for the renderer's scale index. DrawLabel shades the swept
 * sector and ticks the start and the current end.
 */
using DravoTec.Designer.Gauge.Services;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.Designer.Gauge;

internal class RadialSweepPointer : SliderCustomizer
{
    public override void ApplyAngles(object value, GaugeRenderer renderer)
    {
        IRadialScaleAppliedAnglesService service = (IRadialScaleAppliedAnglesService) renderer.GetServices().GetService(typeof(IRadialScaleAppliedAnglesService));
        service.FixStartAngle(renderer.GetScaleIndex());
        // startAngle must be set before SetAngle, which computes currentValue as startAngle plus
        // the sweep.
        this.startAngle = service.AppliedStartAngle(renderer.GetScaleIndex());
        this.SetAngle(service.AppliedSweepAngle(renderer.GetScaleIndex()));
    }

    protected override float[] GetTickValues(GaugeRenderer renderer)
    {
        return new float[] { GaugeDesignerHelpers.ReflectAngle(this.startAngle, ReflectionMode.Vertical), GaugeDesignerHelpers.ReflectAngle(this.startAngle, ReflectionMode.Horizontal) };
    }

    public override float GetAngle()
    {
        // The reported angle is the sweep, rounded to a tenth, not the absolute end angle held in
        // currentValue.
        return SliderCustomizer.RoundToTenth(this.sweepAngle);
    }

    public override void SetAngle(float f)
    {
        this.sweepAngle = f;
        this.currentValue = this.startAngle + f;
        // direction holds the sweep's sign (-1, 0 or 1); Refresh uses it to decide whether the
        // sweep goes the negative way round.
        this.direction = Math.Sign(f);
    }

    protected override void Refresh(GaugeRenderer renderer)
    {
        IRadialBorderService service = (IRadialBorderService) renderer.GetServices().GetService(typeof(IRadialBorderService));
        // The sweep is first recomputed from the current end relative to the fixed start.
        this.sweepAngle = GaugeDesignerHelpers.WrapDegrees(this.currentValue - this.startAngle);
        float anEnd = GaugeDesignerHelpers.NormalizeAngleSingle(this.previousValue - this.startAngle);
        float currentEnd = GaugeDesignerHelpers.NormalizeAngleSingle(this.currentValue - this.startAngle);
        // Both ends are normalized relative to the start and ordered, so the check below does not
        // depend on the order in which they were visited.
        if (anEnd > currentEnd)
        {
            GaugeDesignerHelpers.SwapSingles(ref anEnd, ref currentEnd);
        }
        // One end below 45 and the other above 315 means the drag crossed the start angle, so the
        // direction flips; for example, start 0 with previous end 350 and current end 10 gives 10
        // and 350.
        if ((anEnd < 45.0f) && (currentEnd > 315.0f))
        {
            this.direction *= -1;
            if (this.direction < 0)
            {
                this.sweepAngle -= 360.0f;
                this.sweepAngle = GaugeDesignerHelpers.WrapDegrees(this.sweepAngle);
            }
        }
        if (this.direction < 0)
        {
            // A negative direction takes the sweep the other way round by subtracting a full turn
            // and wrapping again.
            this.sweepAngle -= 360.0f;
            this.sweepAngle = GaugeDesignerHelpers.WrapDegrees(this.sweepAngle);
        }
        // When the border service enforces allowable angles and the new end falls strictly between
        // the allowable start and the normalized allowable end, the move is undone by restoring
        // the last accepted sweep and the previous end.
        if (!service.IgnoreAllowableStartAndSweepAngle && ((GaugeDesignerHelpers.NormalizeAngleSingle(this.sweepAngle + this.startAngle) > service.AllowableStartAngle) && (GaugeDesignerHelpers.NormalizeAngleSingle(this.startAngle + this.sweepAngle) < GaugeDesignerHelpers.NormalizeAngleSingle(service.AllowableStartAngle + service.AllowableSweepAngle))))
        {
            this.sweepAngle = this.lastSweepAngle;
            this.currentValue = this.previousValue;
        }
        // The accepted sweep is remembered so that a later rejected move can fall back to it.
        this.lastSweepAngle = this.sweepAngle;
    }

    public override void DrawLabel(GaugeRenderer renderer, Graphics g)
    {
        base.DrawLabel(renderer, g);
        // Two sector frames are drawn over the same sweep: an outer one at radius 1 with border
        // width 2 and an inner one at radius 0.15 with width 1, both filled at alpha 100.
        this.BufferFrame(1f, global::ThemeColors.GetDarkShadowColor(), 2, Color.FromArgb(100, global::ThemeColors.GetShadowColor()), this.startAngle, g, renderer);
        this.BufferFrame(0.15f, global::ThemeColors.GetDarkShadowColor(), 1, Color.FromArgb(100, global::ThemeColors.GetControlColor()), this.startAngle, g, renderer);
        // Ticks are drawn only once the slider is initialized: the start in the shadow color and
        // the normalized current end in red.
        if (this.IsInitialized())
        {
            renderer.DrawTick(this.startAngle, global::ThemeColors.GetShadowColor(), string.Empty, g, false);
            renderer.DrawTick(GaugeDesignerHelpers.NormalizeAngleSingle(this.currentValue), Color.Red, string.Empty, g, true);
        }
    }

    private void BufferFrame(float radius, Color colBufferFrame, int widthBufferFrame, Color colOccupied, float startAngle, Graphics g, GaugeRenderer renderer)
    {
        // Builds a closed pie shape from a line out from the origin to the start, the arc over the
        // sweep and a line back to the origin, then fills it and outlines it.
        using (GraphicsPath path = new GraphicsPath())
        {
            PolarPoint x1 = new PolarPoint(radius, startAngle);
            path.AddLine(PointF.Empty, x1.ToPointF());
            path.AddArc(new RectangleF(new PointF(-radius, -radius), new SizeF(radius * 2f, radius * 2f)), this.startAngle, this.sweepAngle);
            PolarPoint x2 = new PolarPoint(radius, this.startAngle + this.sweepAngle);
            path.AddLine(x2.ToPointF(), PointF.Empty);
            using (Brush brush = new SolidBrush(colOccupied))
            {
                g.FillPath(brush, path);
            }
            using (Pen pen = renderer.CreatePen(colBufferFrame, widthBufferFrame))
            {
                g.DrawPath(pen, path);
            }
        }
    }
}
