/*
 * A slider that always snaps, does nothing on refresh and marks its current angle with a red tick
 * after the base label.
 */
using DravoTec.Designer.Gauge.Services;
using System.Drawing;

internal class SimpleIndicator : SliderCustomizer
{
    public override bool IsSnappingEnabled()
    {
        return true;
    }

    protected override void Refresh(GaugeRenderer renderer)
    {
    }

    public override void DrawLabel(GaugeRenderer renderer, Graphics g)
    {
        base.DrawLabel(renderer, g);
        renderer.DrawTick(this.GetAngle(), Color.Red, string.Empty, g, true);
    }
}
