using DravoTec.WinForms.Internal;
using System.Drawing;

namespace DravoTec.WinForms.Annotation;

/// <summary>
/// Class used to represent an circle/elipse shape.
/// </summary>
public sealed class AnnotationCircle : AnnotationObject
{
    /// <summary>Use Draw to produce the image of the annotation after setting the properties you want.</summary>
    /// <param name="gx">Graphics object to draw the element on</param>
    /// <param name="hitTest">Hit testing mode flag</param>
    /// <param name="r">Area of the graphics object to draw the element on</param>
    protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
    {
        Rectangle rectangle = NormalizeRect(r);
        // The ellipse fills the normalized bounding rectangle. The fill comes first so the outline
        // is drawn over it.
        gx.FillEllipse(FillBrush, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        gx.DrawEllipse(OutlinePen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }
}
