using DravoTec.WinForms.Internal;
using System.Drawing;

namespace DravoTec.WinForms.Annotation;

/// <summary>
/// Class used to represent a rectangle shape.
/// </summary>
public sealed class AnnotationRectangle : AnnotationObject
{
    /// <summary>Use Draw to produce the image of the annotation after setting the properties you want.</summary>
    /// <param name="gx">Graphics object to draw the element on</param>
    /// <param name="hitTest">Hit testing mode flag</param>
    /// <param name="r">Area of the graphics object to draw the element on</param>
    protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
    {
        // Normalizing allows a rectangle dragged in any direction, which can have a negative width
        // or height, to still draw.
        Rectangle rectangle = NormalizeRect(r);
        // The fill is drawn first so the outline stays visible on top of it.
        gx.FillRectangle(FillBrush, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        gx.DrawRectangle(OutlinePen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }
}
