/*
 * Draws a quarter-ellipse whose bounding box is twice the normalized rectangle. The signs of the
 * rectangle's width and height pick the box offset and the start angle, so the arc runs between
 * opposite corners of the rectangle.
 */
namespace DravoTec.WinForms.Annotation
{
	using System.Drawing;
	using DravoTec.WinForms.Internal;

    /// <summary>
    /// The AnnotationArc renders an arc into the annotation client area.
    /// </summary>
	public sealed class AnnotationArc: AnnotationObject
	{
		protected override void IntPaint(
            IGraphicsEx gx, 
            bool hitTest, 
            Rectangle r)
		{
			double s;

			s = 90;
			if (GeometryUtil.IsDegenerate(r)) return;

			Rectangle bounds = NormalizeRect(r);
			int wdt = bounds.Width;
			int hgt = bounds.Height;
				
			// With positive width and height, the box moves up by the height and starts at 90
			// degrees. A negative width shifts it left, and a negative height keeps its Y, giving
			// start angles 0, 180 or 270.
			bounds.Width = 2 * wdt;
			bounds.Height = 2 * hgt;
			if (r.Width < 0) 
			{
				bounds.X -= wdt;
				if (r.Height < 0) s = 270;
				else
				{
					bounds.Y -= hgt;
					s = 0;
				}
			}
			else
			{
				if (r.Height < 0) s = 180;
				else bounds.Y -= hgt;
			}
			if (FillColor != Color.Transparent) gx.FillPie(FillBrush,bounds,s,90);
			gx.DrawArc(OutlinePen,bounds.X,bounds.Y,bounds.Width,bounds.Height,s,90);
		}   	
	}
}
