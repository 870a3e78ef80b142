using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Projection of the chart's 3D space (x and y in pixels of the plot, z the depth from the
	/// front, 0, to the back, zMax) on the screen, and the 3D primitives the painters draw with.
	/// Face visibility is decided by the current view: a face is visible when its outward normal
	/// points towards the viewer.
	/// </summary>
	public interface IEngine3D
	{
		int AngleX { get; }
		int AngleY { get; }
		bool Rotated { get; }
		Shadow Shadow { get; }

		void BeginPaint();
		void EndPaint();

		Point Project(ref Point3D point);
		void Transform(ref Point3D point);
		bool IsVisible(int x, int y, int z, out Point3D transformed);
		void Resize(ref RECT rcControl, int zMin, int zMax, int depth);
		void SelectView(ref RECT rcView, ref RECT rcSource, int zMin, int zMax);

		void SelectColor(IGraphicsEx gx, Brush brush, Color borderColor, BorderEffect borderEffect);
		void EraseBkgnd(IGraphicsEx gx, Color backColor);

		void DrawLine(IGraphicsEx gx, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2);
		void MoveTo3D(IGraphicsEx gx, int x, int y, int z);
		void LineTo3D(IGraphicsEx gx, Pen pen, int x, int y, int z);
		void Polygon3D(IGraphicsEx gx, Point3D[] points, int count, Brush brush, Pen pen);
		void Plane(IGraphicsEx gx, Point3D[] points, int count, Brush brush, Pen pen);

		void Cuboid(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags);
		void Cylinder(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags);
		void Cone(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags, int total, int offset);
		void Pyramid(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags, int total, int offset, int sides);
		void Trapezoid(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags, int leftExtra, int rightExtra);
		void PieSlice(IGraphicsEx gx, ref Rectangle bounds, double startAngle, double sweepAngle, Brush brush, Pen pen, Flag3D flags, int depth, ref Rectangle hole, bool exploded, bool shadows);
	}
}
