/*
 * Edits a radial scale's start angle at design time. ApplyAngles seeds the base slider with the
 * applied start angle for the renderer's scale index. Refresh then replaces currentValue with the
 * angle that the applied-start-angle service computes from it. When the border service is visible
 * and enforces allowable angles, ticks run downward from the allowable start in 10-degree steps.
 * DrawLabel marks the current angle in red and, with tracing enabled, labels a tick at zero with
 * the source reported by the service.
 */
using DravoTec.Designer.Gauge.Services;
using System.Collections;
using System.Drawing;
using DravoTec.Designer.Gauge;

internal class StartAngleScale : SliderCustomizer
{
    private float GetAppliedStartAngle(GaugeRenderer renderer, out string whatSource)
    {
        return ((IAppliedStartAngleService) renderer.GetServices().GetService(typeof(IAppliedStartAngleService))).AppliedStartAngle(this.currentValue, renderer.GetScaleIndex(), out whatSource);
    }

    public override void ApplyAngles(object value, GaugeRenderer renderer)
    {
        IRadialScaleAppliedAnglesService service = (IRadialScaleAppliedAnglesService) renderer.GetServices().GetService(typeof(IRadialScaleAppliedAnglesService));
        base.ApplyAngles(service.AppliedStartAngle(renderer.GetScaleIndex()), renderer);
    }

    protected override void Refresh(GaugeRenderer renderer)
    {
        string source;
        // The source text is not needed here; only the applied angle is kept.
        this.currentValue = this.GetAppliedStartAngle(renderer, out source);
    }

    protected override float[] GetTickValues(GaugeRenderer renderer)
    {
        IRadialBorderService service = (IRadialBorderService) renderer.GetServices().GetService(typeof(IRadialBorderService));
        if (!service.Visible || service.IgnoreAllowableStartAndSweepAngle)
        {
            return base.GetTickValues(renderer);
        }
        ArrayList values = new ArrayList();
        float allowableStartAngle = service.AllowableStartAngle;
        values.Add(allowableStartAngle);
        // Steps down from the allowable start until reaching the end (start plus sweep, not
        // normalized), then adds the normalized end and stops: start 90 and sweep -40 give 90, 80,
        // 70, 60, 50, while any sweep of -10 or more yields only start and end.
        while (true)
        {
            allowableStartAngle -= 10.0f;
            if (allowableStartAngle <= (service.AllowableStartAngle + service.AllowableSweepAngle))
            {
                values.Add(GaugeDesignerHelpers.NormalizeAngleSingle(service.AllowableStartAngle + service.AllowableSweepAngle));
                return (float[]) values.ToArray(typeof(float));
            }
            values.Add(GaugeDesignerHelpers.NormalizeAngleSingle(allowableStartAngle));
        }
    }

    public override void DrawLabel(GaugeRenderer renderer, Graphics g)
    {
        base.DrawLabel(renderer, g);
        renderer.DrawTick(GaugeDesignerHelpers.NormalizeAngleSingle(this.GetAngle()), Color.Red, "", g, true);
        IDrawingTraceService service = (IDrawingTraceService) renderer.GetServices().GetService(typeof(IDrawingTraceService));
        if ((service != null) && service.IsEnabled)
        {
            service.SetDefaultGraphics(g);
            string source;
            // Called only to get the source text; the returned angle is discarded.
            this.GetAppliedStartAngle(renderer, out source);
            renderer.DrawTick(0.0f, Color.DarkGray, source, g, false);
            // Tracing is reset after the traced tick has been drawn.
            service.Reset();
        }
    }
}
