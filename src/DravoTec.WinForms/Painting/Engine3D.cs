/*
 * The chart's 3D engine. Space is the plot's pixel space (x right, y down) plus a depth z that
 * runs from the front (0) to the back (zMax).
 * - A disabled engine (2D charts) projects (x, y, z) to (x, y) and draws only front faces.
 * - An enabled, unrotated engine uses the oblique projection the layout reserves room for: the
 *   back is shifted up and right by 0.35355 pixel per depth unit (ChartScaleInfo keeps
 *   m_zDesp = zMax * 0.35355 for it), so front, top and right faces are the visible ones.
 * - A rotated engine turns the scene around the vertical axis by AngleY and then around the
 *   horizontal axis by AngleX, applies the perspective, and fits the source box chosen by
 *   SelectView into the view rectangle.
 * Solids are drawn face by face; only faces whose outward normal points at the viewer are drawn,
 * the front face with the selected brush, the others with a lighter (top/bottom) or darker
 * (sides, back) shade of the selected colour.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Internal
{
	public sealed class Engine3D : IEngine3D
	{
		/// <summary>
		/// Depth shift per depth unit of the unrotated (oblique) view: half of cos 45.
		/// </summary>
		private const double Oblique = 0.35355;
		private const int RoundSides = 16;

		// The view settings are read from the Attributes3D on every Refresh, because the chart
		// keeps one engine (ChartScaleInfo) for the life of its View3D.
		private readonly Attributes3D m_view;
		private bool m_enabled;
		private bool m_rotated;
		private int m_angleX;
		private int m_angleY;
		private int m_perspective;
		private Shadow m_shadow;
		private double m_cosX, m_sinX, m_cosY, m_sinY;

		// view fitting (rotated views)
		private double m_centerX, m_centerY, m_centerZ;
		private double m_scale = 1.0;
		private double m_targetX, m_targetY;
		private double m_eyeDistance;

		private RECT m_rcControl;
		private int m_zMin, m_zMax;

		// colour selected for the faces
		private Color m_faceColor = Color.Gray;
		private BorderEffect m_borderEffect;
		private Point m_current;

		public Engine3D(Attributes3D view)
		{
			m_view = view;
			Refresh();
		}

		/// <summary>
		/// Takes over the current settings of the view.
		/// </summary>
		private void Refresh()
		{
			if (m_view == null)
				return;
			m_enabled = m_view.Enabled;
			m_rotated = m_view.Enabled && m_view.Rotated;
			m_angleX = Normalize(m_view.AngleX);
			m_angleY = Normalize(m_view.AngleY);
			m_perspective = Math.Max(0, Math.Min(100, m_view.Perspective));
			m_shadow = m_view.Shadow;
			double ax = m_angleX * Math.PI / 180.0;
			double ay = m_angleY * Math.PI / 180.0;
			m_cosX = Math.Cos(ax);
			m_sinX = Math.Sin(ax);
			m_cosY = Math.Cos(ay);
			m_sinY = Math.Sin(ay);
		}

		/// <summary>
		/// A flat engine: no depth, no rotation, no shadow. Used for 2D charts and while a
		/// gallery that cannot be drawn in 3D is painted.
		/// </summary>
		public static IEngine3D CreateDefault()
		{
			return new Engine3D(null);
		}

		private static int Normalize(int angle)
		{
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}

		#region IEngine3D properties

		public int AngleX { get { Refresh(); return m_angleX; } }
		public int AngleY { get { Refresh(); return m_angleY; } }
		public bool Rotated { get { Refresh(); return m_rotated; } }
		public Shadow Shadow { get { Refresh(); return m_shadow; } }

		#endregion

		#region Projection

		public void BeginPaint()
		{
			Refresh();
			m_current = Point.Empty;
		}

		public void EndPaint()
		{
		}

		private void Rotate(double x, double y, double z, out double rx, out double ry, out double rz)
		{
			// around the vertical axis by AngleY, then around the horizontal axis by AngleX
			double x1 = x * m_cosY + z * m_sinY;
			double z1 = -x * m_sinY + z * m_cosY;
			rx = x1;
			ry = y * m_cosX - z1 * m_sinX;
			rz = y * m_sinX + z1 * m_cosX;
		}

		private void ProjectD(double x, double y, double z, out double sx, out double sy, out double depth)
		{
			if (!m_enabled)
			{
				sx = x;
				sy = y;
				depth = z;
				return;
			}
			if (!m_rotated)
			{
				sx = x + z * Oblique;
				sy = y - z * Oblique;
				depth = z;
				return;
			}
			double rx, ry, rz;
			Rotate(x - m_centerX, y - m_centerY, z - m_centerZ, out rx, out ry, out rz);
			double f = 1.0;
			if (m_eyeDistance > 0)
			{
				double d = m_eyeDistance + rz * m_scale;
				if (d < m_eyeDistance * 0.1)
					d = m_eyeDistance * 0.1;
				f = m_eyeDistance / d;
			}
			sx = m_targetX + rx * m_scale * f;
			sy = m_targetY + ry * m_scale * f;
			depth = rz;
		}

		public Point Project(ref Point3D point)
		{
			double sx, sy, depth;
			ProjectD(point.x, point.y, point.z, out sx, out sy, out depth);
			return new Point((int)Math.Round(sx), (int)Math.Round(sy));
		}

		/// <summary>
		/// Replaces the point by its screen position; z becomes the depth seen from the viewer.
		/// </summary>
		public void Transform(ref Point3D point)
		{
			double sx, sy, depth;
			ProjectD(point.x, point.y, point.z, out sx, out sy, out depth);
			point.x = (int)Math.Round(sx);
			point.y = (int)Math.Round(sy);
			point.z = (int)Math.Round(depth);
		}

		/// <summary>
		/// Tells whether a face whose outward normal is (x, y, z) faces the viewer. The turned
		/// normal is returned in transformed.
		/// </summary>
		public bool IsVisible(int x, int y, int z, out Point3D transformed)
		{
			Refresh();
			return IsVisibleD(x, y, z, out transformed);
		}

		private bool IsVisibleD(double x, double y, double z, out Point3D transformed)
		{
			if (!m_rotated)
			{
				transformed = new Point3D((int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(z));
				if (!m_enabled)
					return z < 0;
				// oblique view: the viewer looks in from the front, a little from the right and top
				return z - x * Oblique + y * Oblique < 0;
			}
			double rx, ry, rz;
			Rotate(x, y, z, out rx, out ry, out rz);
			transformed = new Point3D((int)Math.Round(rx), (int)Math.Round(ry), (int)Math.Round(rz));
			return rz < 0;
		}

		public void Resize(ref RECT rcControl, int zMin, int zMax, int depth)
		{
			Refresh();
			m_rcControl = rcControl;
			m_zMin = zMin;
			m_zMax = zMax;
			if (m_rotated)
				SelectView(ref rcControl, ref rcControl, zMin, zMax);
		}

		/// <summary>
		/// Rotated views: the box rcSource x [zMin, zMax] is turned around its centre and scaled
		/// to fit in rcView. Unrotated views keep plot coordinates, so nothing changes.
		/// </summary>
		public void SelectView(ref RECT rcView, ref RECT rcSource, int zMin, int zMax)
		{
			Refresh();
			m_zMin = zMin;
			m_zMax = zMax;
			if (!m_rotated)
				return;
			m_centerX = (rcSource.left + rcSource.right) / 2.0;
			m_centerY = (rcSource.top + rcSource.bottom) / 2.0;
			m_centerZ = (zMin + zMax) / 2.0;
			double hx = Math.Abs(rcSource.right - rcSource.left) / 2.0;
			double hy = Math.Abs(rcSource.bottom - rcSource.top) / 2.0;
			double hz = Math.Abs(zMax - zMin) / 2.0;
			double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
			for (int i = 0; i < 8; i++)
			{
				double rx, ry, rz;
				Rotate((i & 1) != 0 ? hx : -hx, (i & 2) != 0 ? hy : -hy, (i & 4) != 0 ? hz : -hz, out rx, out ry, out rz);
				minX = Math.Min(minX, rx);
				maxX = Math.Max(maxX, rx);
				minY = Math.Min(minY, ry);
				maxY = Math.Max(maxY, ry);
			}
			double width = Math.Max(1.0, maxX - minX);
			double height = Math.Max(1.0, maxY - minY);
			double viewWidth = Math.Max(1, rcView.right - rcView.left);
			double viewHeight = Math.Max(1, rcView.bottom - rcView.top);
			m_scale = Math.Min(viewWidth / width, viewHeight / height);
			// Perspective 100 puts the eye at the size of the view; 0 is a parallel projection.
			m_eyeDistance = m_perspective > 0 ? Math.Max(viewWidth, viewHeight) * 100.0 / m_perspective : 0.0;
			if (m_eyeDistance > 0)
				m_scale *= 0.9;
			m_targetX = (rcView.left + rcView.right) / 2.0 - (minX + maxX) / 2.0 * m_scale;
			m_targetY = (rcView.top + rcView.bottom) / 2.0 - (minY + maxY) / 2.0 * m_scale;
		}

		#endregion

		#region Colours

		public void SelectColor(IGraphicsEx gx, Brush brush, Color borderColor, BorderEffect borderEffect)
		{
			m_faceColor = BrushColor(brush, m_faceColor);
			m_borderEffect = borderEffect;
		}

		private static Color BrushColor(Brush brush, Color fallback)
		{
			SolidBrush solid = brush as SolidBrush;
			if (solid != null)
				return solid.Color;
			LinearGradientBrush linear = brush as LinearGradientBrush;
			if (linear != null)
				return linear.LinearColors[0];
			HatchBrush hatch = brush as HatchBrush;
			if (hatch != null)
				return hatch.ForegroundColor;
			PathGradientBrush path = brush as PathGradientBrush;
			if (path != null)
				return path.CenterColor;
			return fallback;
		}

		private static Color Shade(Color color, double factor)
		{
			if (factor < 1.0)
				return Color.FromArgb(color.A, (int)(color.R * factor), (int)(color.G * factor), (int)(color.B * factor));
			double t = factor - 1.0;
			return Color.FromArgb(color.A, color.R + (int)((255 - color.R) * t), color.G + (int)((255 - color.G) * t), color.B + (int)((255 - color.B) * t));
		}

		/// <summary>
		/// The brush for a face: the given brush for the front, shades of its colour for the
		/// others. Returned brushes other than the given one must be disposed by the caller.
		/// </summary>
		private Brush FaceBrush(Brush brush, Face face)
		{
			if (brush == null)
				return null;
			if (face == Face.Front || !m_enabled)
				return brush;
			Color color = BrushColor(brush, m_faceColor);
			if (color.A == 0)
				return brush;
			double factor;
			switch (face)
			{
				case Face.Top:
					factor = 1.25;
					break;
				case Face.Bottom:
					factor = 0.6;
					break;
				case Face.Back:
					factor = 0.8;
					break;
				default:
					factor = 0.7;
					break;
			}
			return new SolidBrush(Shade(color, factor));
		}

		public void EraseBkgnd(IGraphicsEx gx, Color backColor)
		{
			// Nothing is cached behind the plot, so there is nothing to erase.
		}

		#endregion

		#region Lines and polygons

		public void DrawLine(IGraphicsEx gx, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2)
		{
			if (pen == null)
				return;
			Point3D a = new Point3D(x1, y1, z1);
			Point3D b = new Point3D(x2, y2, z2);
			Point p = Project(ref a);
			Point q = Project(ref b);
			gx.DrawLine(pen, p.X, p.Y, q.X, q.Y);
		}

		public void MoveTo3D(IGraphicsEx gx, int x, int y, int z)
		{
			Point3D a = new Point3D(x, y, z);
			m_current = Project(ref a);
		}

		public void LineTo3D(IGraphicsEx gx, Pen pen, int x, int y, int z)
		{
			Point3D a = new Point3D(x, y, z);
			Point p = Project(ref a);
			if (pen != null)
				gx.DrawLine(pen, m_current.X, m_current.Y, p.X, p.Y);
			m_current = p;
		}

		private Point[] ProjectAll(Point3D[] points, int count)
		{
			count = Math.Min(count, points.Length);
			Point[] result = new Point[count];
			for (int i = 0; i < count; i++)
				result[i] = Project(ref points[i]);
			return result;
		}

		private static void FillAndDraw(IGraphicsEx gx, Point[] points, Brush brush, Pen pen)
		{
			if (points.Length < 2)
				return;
			if (brush != null && points.Length > 2)
				gx.FillPolygon(brush, points);
			if (pen != null)
				gx.DrawPolygon(pen, points);
		}

		public void Polygon3D(IGraphicsEx gx, Point3D[] points, int count, Brush brush, Pen pen)
		{
			FillAndDraw(gx, ProjectAll(points, count), brush, pen);
		}

		/// <summary>
		/// A flat polygon that runs in depth (line ribbons, bands on the side wall or floor),
		/// drawn with the brush as given.
		/// </summary>
		public void Plane(IGraphicsEx gx, Point3D[] points, int count, Brush brush, Pen pen)
		{
			FillAndDraw(gx, ProjectAll(points, count), brush, pen);
		}

		#endregion

		#region Solids

		/// <summary>
		/// Draws one face (corners in any order around the face) when it is requested and faces the
		/// viewer.
		/// </summary>
		private void DrawFace(IGraphicsEx gx, Point3D[] corners, double nx, double ny, double nz, Face face, Face faces, Brush brush, Pen pen)
		{
			if ((faces & face) == 0)
				return;
			Point3D ignored;
			if (!IsVisibleD(nx, ny, nz, out ignored))
				return;
			Brush faceBrush = FaceBrush(brush, face);
			FillAndDraw(gx, ProjectAll(corners, corners.Length), faceBrush, pen);
			if (faceBrush != null && faceBrush != brush)
				faceBrush.Dispose();
		}

		private static void Order(ref int a, ref int b)
		{
			if (a > b)
			{
				int t = a;
				a = b;
				b = t;
			}
		}

		public void Cuboid(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags)
		{
			int x1 = p1.x, x2 = p2.x, y1 = p1.y, y2 = p2.y, z1 = p1.z, z2 = p2.z;
			Order(ref x1, ref x2);
			Order(ref y1, ref y2);
			Order(ref z1, ref z2);
			bool horizontal = (flags & Flag3D.Horizontal) != 0;
			if (!m_enabled)
			{
				Draw2DBox(gx, x1, y1, x2, y2, brush, pen, faces, horizontal);
				return;
			}
			Point3D[] face = new Point3D[4];
			// back and hidden sides first, so that borders of the front faces stay on top
			SetQuad(face, x1, y1, z2, x2, y1, z2, x2, y2, z2, x1, y2, z2);
			DrawFace(gx, face, 0, 0, 1, Face.Back, faces, brush, pen);
			SetQuad(face, x1, y1, z1, x1, y1, z2, x1, y2, z2, x1, y2, z1);
			DrawFace(gx, face, -1, 0, 0, horizontal ? Face.Bottom : Face.Left, faces, brush, pen);
			SetQuad(face, x2, y1, z1, x2, y1, z2, x2, y2, z2, x2, y2, z1);
			DrawFace(gx, face, 1, 0, 0, horizontal ? Face.Top : Face.Right, faces, brush, pen);
			SetQuad(face, x1, y2, z1, x2, y2, z1, x2, y2, z2, x1, y2, z2);
			DrawFace(gx, face, 0, 1, 0, horizontal ? Face.Left : Face.Bottom, faces, brush, pen);
			SetQuad(face, x1, y1, z1, x2, y1, z1, x2, y1, z2, x1, y1, z2);
			DrawFace(gx, face, 0, -1, 0, horizontal ? Face.Right : Face.Top, faces, clipBrush != null ? clipBrush : brush, pen);
			SetQuad(face, x1, y1, z1, x2, y1, z1, x2, y2, z1, x1, y2, z1);
			DrawFace(gx, face, 0, 0, -1, Face.Front, faces, brush, pen);
		}

		private static void SetQuad(Point3D[] q, int ax, int ay, int az, int bx, int by, int bz, int cx, int cy, int cz, int dx, int dy, int dz)
		{
			q[0] = new Point3D(ax, ay, az);
			q[1] = new Point3D(bx, by, bz);
			q[2] = new Point3D(cx, cy, cz);
			q[3] = new Point3D(dx, dy, dz);
		}

		/// <summary>
		/// Flat box: filled rectangle; the border is drawn on the ends that are requested (Top and
		/// Bottom are the value ends, which are the x ends of horizontal bars) and on both sides
		/// unless NoSideBorders leaves only LeftBorder/RightBorder.
		/// </summary>
		private static void Draw2DBox(IGraphicsEx gx, int x1, int y1, int x2, int y2, Brush brush, Pen pen, Face faces, bool horizontal)
		{
			if (brush != null)
				gx.FillRectangle(brush, x1, y1, Math.Max(1, x2 - x1), Math.Max(1, y2 - y1));
			if (pen == null)
				return;
			bool allSides = (faces & Face.NoSideBorders) == 0;
			bool top = (faces & Face.Top) != 0 || (faces & (Face.Top | Face.Bottom)) == 0;
			bool bottom = (faces & Face.Bottom) != 0 || (faces & (Face.Top | Face.Bottom)) == 0;
			bool left = allSides || (faces & Face.LeftBorder) != 0;
			bool right = allSides || (faces & Face.RightBorder) != 0;
			if (top && bottom && left && right)
			{
				gx.DrawRectangle(pen, x1, y1, x2 - x1, y2 - y1);
				return;
			}
			if (!horizontal)
			{
				if (top) gx.DrawLine(pen, x1, y1, x2, y1);
				if (bottom) gx.DrawLine(pen, x1, y2, x2, y2);
				if (left) gx.DrawLine(pen, x1, y1, x1, y2);
				if (right) gx.DrawLine(pen, x2, y1, x2, y2);
			}
			else
			{
				if (top) gx.DrawLine(pen, x2, y1, x2, y2);
				if (bottom) gx.DrawLine(pen, x1, y1, x1, y2);
				if (left) gx.DrawLine(pen, x1, y2, x2, y2);
				if (right) gx.DrawLine(pen, x1, y1, x2, y1);
			}
		}

		public void Cylinder(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags)
		{
			Frustum(gx, p1, p2, brush, pen, clipBrush, faces, flags, 0, 0, RoundSides, true);
		}

		public void Cone(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags, int total, int offset)
		{
			Frustum(gx, p1, p2, brush, pen, clipBrush, faces, flags, total, offset, RoundSides, false);
		}

		public void Pyramid(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags, int total, int offset, int sides)
		{
			Frustum(gx, p1, p2, brush, pen, clipBrush, faces, flags, total, offset, Math.Max(3, sides), false);
		}

		/// <summary>
		/// Cylinders, cones and pyramids. The box p1-p2 holds one segment of a shape whose base is
		/// as wide as the box. For tapered shapes the whole shape is total pixels high (the
		/// segment itself when total is 0) and the segment's p2 edge lies offset pixels from the
		/// base; the width at height h is width * (1 - h / total). Negative values turn the shape
		/// upside down. Horizontal shapes (Flag3D.Horizontal) grow along x.
		/// </summary>
		private void Frustum(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags, int total, int offset, int sides, bool straight)
		{
			bool horizontal = (flags & Flag3D.Horizontal) != 0;
			// along: the axis the shape grows on (y, or x for horizontal shapes); across: its width
			int a1 = horizontal ? p1.x : p1.y;
			int a2 = horizontal ? p2.x : p2.y;
			int c1 = horizontal ? p1.y : p1.x;
			int c2 = horizontal ? p2.y : p2.x;
			Order(ref c1, ref c2);
			int z1 = p1.z, z2 = p2.z;
			Order(ref z1, ref z2);
			int height = Math.Abs(a2 - a1);
			// Tapered shapes stand on the p2 side (bars pass the value end as p1 and the zero line
			// as p2). With a total, the base line of the whole shape lies offset pixels beyond the
			// p2 edge and the apex total pixels before the base; without one the segment is the
			// whole shape.
			double baseLine = total != 0 ? a2 + offset : a2;
			double apexLine = total != 0 ? baseLine - total : a1;
			int baseEdge = a1;
			int topEdge = a2;
			double r0 = 1.0, r1 = 1.0;
			if (!straight && apexLine != baseLine)
			{
				r0 = Math.Max(0.0, Math.Min(1.0, 1.0 - (a1 - baseLine) / (apexLine - baseLine)));
				r1 = Math.Max(0.0, Math.Min(1.0, 1.0 - (a2 - baseLine) / (apexLine - baseLine)));
			}
			double halfW = (c2 - c1) / 2.0;
			double centerC = (c1 + c2) / 2.0;
			double halfD = (z2 - z1) / 2.0;
			double centerZ = (z1 + z2) / 2.0;

			if (!m_enabled || halfD <= 0)
			{
				// flat: the outline of the segment
				Point[] outline = new Point[4];
				outline[0] = Flat(horizontal, baseEdge, centerC - halfW * r0);
				outline[1] = Flat(horizontal, baseEdge, centerC + halfW * r0);
				outline[2] = Flat(horizontal, topEdge, centerC + halfW * r1);
				outline[3] = Flat(horizontal, topEdge, centerC - halfW * r1);
				if (brush != null)
					gx.FillPolygon(brush, outline);
				if (pen != null)
					gx.DrawPolygon(pen, outline);
				return;
			}

			// ring of the base and of the top
			Point3D[] lower = new Point3D[sides];
			Point3D[] upper = new Point3D[sides];
			double phase = sides == 4 ? Math.PI / 4 : 0.0;
			double scaleW = sides == 4 ? Math.Sqrt(2.0) : 1.0;
			for (int i = 0; i < sides; i++)
			{
				double angle = phase + 2 * Math.PI * i / sides;
				double dc = Math.Cos(angle) * halfW * scaleW;
				double dz = Math.Sin(angle) * halfD * scaleW;
				lower[i] = Make(horizontal, baseEdge, centerC + dc * r0, centerZ + dz * r0);
				upper[i] = Make(horizontal, topEdge, centerC + dc * r1, centerZ + dz * r1);
			}
			// axis direction from base to top in screen terms
			int dir = topEdge >= baseEdge ? 1 : -1;
			double slope = height > 0 ? (r0 - r1) * halfW / height : 0.0;
			Point3D[] quad = new Point3D[4];
			// sides, far ones first
			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = 0; i < sides; i++)
				{
					int j = (i + 1) % sides;
					double mid = phase + 2 * Math.PI * (i + 0.5) / sides;
					double nc = Math.Cos(mid), nz = Math.Sin(mid);
					double na = slope * dir;
					double nx = horizontal ? na : nc;
					double ny = horizontal ? nc : na;
					Point3D ignored;
					bool visible = IsVisibleD(nx, ny, nz, out ignored);
					if (visible != (pass == 1))
						continue;
					if (!visible)
						continue;
					quad[0] = lower[i];
					quad[1] = lower[j];
					quad[2] = upper[j];
					quad[3] = upper[i];
					Face shadeFace = nz < -0.5 ? Face.Front : Face.Right;
					Brush faceBrush = FaceBrush(brush, shadeFace);
					Point[] pts = ProjectAll(quad, 4);
					if (faceBrush != null)
						gx.FillPolygon(faceBrush, pts);
					if (faceBrush != null && faceBrush != brush)
						faceBrush.Dispose();
					if (pen != null && sides <= 8)
						gx.DrawPolygon(pen, pts);
				}
			}
			// caps: the p1 end is the top (the value end of a bar), the p2 end the bottom
			bool bothCaps = (faces & (Face.Top | Face.Bottom)) == 0;
			if (r0 > 0)
				DrawCap(gx, lower, horizontal, -dir, bothCaps || (faces & Face.Top) != 0, clipBrush != null ? clipBrush : brush, pen);
			if (r1 > 0)
				DrawCap(gx, upper, horizontal, dir, bothCaps || (faces & Face.Bottom) != 0, brush, pen);
			if (pen != null && sides > 8)
			{
				// silhouette of round shapes
				Point3D ignored;
				for (int i = 0; i < sides; i++)
				{
					double angle = phase + 2 * Math.PI * i / sides;
					bool here = IsVisibleD(horizontal ? 0 : Math.Cos(angle), horizontal ? Math.Cos(angle) : 0, Math.Sin(angle), out ignored);
					double next = phase + 2 * Math.PI * (i + 1) / sides;
					bool there = IsVisibleD(horizontal ? 0 : Math.Cos(next), horizontal ? Math.Cos(next) : 0, Math.Sin(next), out ignored);
					if (here != there)
					{
						int j = (i + 1) % sides;
						Point a = Project(ref lower[j]);
						Point b = Project(ref upper[j]);
						gx.DrawLine(pen, a.X, a.Y, b.X, b.Y);
					}
				}
			}
		}

		private void DrawCap(IGraphicsEx gx, Point3D[] ring, bool horizontal, double normal, bool requested, Brush brush, Pen pen)
		{
			if (!requested)
				return;
			Point3D ignored;
			bool visible = horizontal ? IsVisibleD(normal, 0, 0, out ignored) : IsVisibleD(0, normal, 0, out ignored);
			if (!visible)
				return;
			Brush faceBrush = FaceBrush(brush, Face.Top);
			FillAndDraw(gx, ProjectAll(ring, ring.Length), faceBrush, pen);
			if (faceBrush != null && faceBrush != brush)
				faceBrush.Dispose();
		}

		private static Point Flat(bool horizontal, int along, double across)
		{
			int c = (int)Math.Round(across);
			return horizontal ? new Point(along, c) : new Point(c, along);
		}

		private static Point3D Make(bool horizontal, int along, double across, double z)
		{
			int c = (int)Math.Round(across);
			int zz = (int)Math.Round(z);
			return horizontal ? new Point3D(along, c, zz) : new Point3D(c, along, zz);
		}

		/// <summary>
		/// A slanted prism, used by areas and curves: the front face has the corners
		/// (p1.x, p1.y), (p2.x, p1.y + rightExtra), (p2.x, p2.y), (p1.x, p2.y + leftExtra), and it
		/// runs in depth from p1.z to p2.z.
		/// </summary>
		public void Trapezoid(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush clipBrush, Face faces, Flag3D flags, int leftExtra, int rightExtra)
		{
			int xl = p1.x, xr = p2.x;
			int topL = p1.y, topR = p1.y + rightExtra;
			int botL = p2.y + leftExtra, botR = p2.y;
			int z1 = Math.Min(p1.z, p2.z), z2 = Math.Max(p1.z, p2.z);
			Point[] front2D;
			if (!m_enabled || z1 == z2)
			{
				Point3D a = new Point3D(xl, topL, z1), b = new Point3D(xr, topR, z1), c = new Point3D(xr, botR, z1), d = new Point3D(xl, botL, z1);
				front2D = new Point[] { Project(ref a), Project(ref b), Project(ref c), Project(ref d) };
				if (brush != null)
					gx.FillPolygon(brush, front2D);
				if (pen != null)
				{
					bool allSides = (faces & Face.NoSideBorders) == 0;
					if ((faces & Face.Top) != 0 || (faces & (Face.Top | Face.Bottom)) == 0)
						gx.DrawLine(pen, front2D[0].X, front2D[0].Y, front2D[1].X, front2D[1].Y);
					if ((faces & Face.Bottom) != 0)
						gx.DrawLine(pen, front2D[3].X, front2D[3].Y, front2D[2].X, front2D[2].Y);
					if (allSides || (faces & Face.LeftBorder) != 0)
						gx.DrawLine(pen, front2D[0].X, front2D[0].Y, front2D[3].X, front2D[3].Y);
					if (allSides || (faces & Face.RightBorder) != 0)
						gx.DrawLine(pen, front2D[1].X, front2D[1].Y, front2D[2].X, front2D[2].Y);
				}
				return;
			}
			Point3D[] face = new Point3D[4];
			// back
			SetQuad(face, xl, topL, z2, xr, topR, z2, xr, botR, z2, xl, botL, z2);
			DrawFace(gx, face, 0, 0, 1, Face.Back, faces, brush, pen);
			// left and right ends
			SetQuad(face, xl, topL, z1, xl, topL, z2, xl, botL, z2, xl, botL, z1);
			DrawFace(gx, face, -1, 0, 0, Face.Left, faces, brush, pen);
			SetQuad(face, xr, topR, z1, xr, topR, z2, xr, botR, z2, xr, botR, z1);
			DrawFace(gx, face, 1, 0, 0, Face.Right, faces, brush, pen);
			// bottom and top follow the slope of their edges
			double dx = xr - xl;
			SetQuad(face, xl, botL, z1, xr, botR, z1, xr, botR, z2, xl, botL, z2);
			DrawFace(gx, face, -(botR - botL), dx, 0, Face.Bottom, faces, brush, pen);
			SetQuad(face, xl, topL, z1, xr, topR, z1, xr, topR, z2, xl, topL, z2);
			DrawFace(gx, face, topR - topL, -dx, 0, Face.Top, faces, clipBrush != null ? clipBrush : brush, pen);
			// front
			SetQuad(face, xl, topL, z1, xr, topR, z1, xr, botR, z1, xl, botL, z1);
			DrawFace(gx, face, 0, 0, -1, Face.Front, faces, brush, pen);
		}

		/// <summary>
		/// One slice of a pie or doughnut. With a depth the slice is extruded downward: the cut
		/// faces that face the front, the visible part of the outer wall (the lower half of the
		/// ellipse) and, for doughnuts, of the inner wall are drawn in a darker shade before the top.
		/// </summary>
		public void PieSlice(IGraphicsEx gx, ref Rectangle bounds, double startAngle, double sweepAngle, Brush brush, Pen pen, Flag3D flags, int depth, ref Rectangle hole, bool exploded, bool shadows)
		{
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			bool hasHole = (flags & Flag3D.PieHole) != 0 && hole.Width > 0 && hole.Height > 0;
			if (depth > 0)
			{
				Rectangle lower = bounds;
				lower.Offset(0, depth);
				Rectangle lowerHole = hole;
				lowerHole.Offset(0, depth);
				Brush side = FaceBrushForced(brush, 0.7);
				// The cut faces of a slice that is not a full circle come first, so the outer wall
				// covers them; only a cut whose outer side faces the front (screen bottom) is drawn.
				if (Math.Abs(sweepAngle) < 360.0)
				{
					double first = sweepAngle >= 0 ? startAngle : startAngle + sweepAngle;
					double last = sweepAngle >= 0 ? startAngle + sweepAngle : startAngle;
					if (Math.Cos(first * Math.PI / 180.0) < 0)
						DrawCut(gx, bounds, hasHole ? hole : Rectangle.Empty, depth, first, side, pen);
					if (Math.Cos(last * Math.PI / 180.0) > 0)
						DrawCut(gx, bounds, hasHole ? hole : Rectangle.Empty, depth, last, side, pen);
				}
				using (GraphicsPath wall = new GraphicsPath())
				{
					// outer wall: only the part of the slice between 0 and 180 degrees faces the viewer
					AddWall(wall, bounds, lower, startAngle, sweepAngle, 0.0, 180.0);
					if (wall.PointCount > 0)
					{
						gx.FillPath(side, wall);
						if (pen != null)
							gx.DrawPath(pen, wall);
					}
				}
				if (hasHole)
				{
					using (GraphicsPath inner = new GraphicsPath())
					{
						// inner wall of the hole: the back half is seen through the hole
						AddWall(inner, hole, lowerHole, startAngle, sweepAngle, 180.0, 360.0);
						if (inner.PointCount > 0)
						{
							gx.FillPath(side, inner);
							if (pen != null)
								gx.DrawPath(pen, inner);
						}
					}
				}
				if (side != brush)
					side.Dispose();
			}
			using (GraphicsPath top = SlicePath(bounds, hasHole ? hole : Rectangle.Empty, startAngle, sweepAngle))
			{
				if (brush != null)
					gx.FillPath(brush, top);
				if (pen != null)
					gx.DrawPath(pen, top);
			}
		}

		private Brush FaceBrushForced(Brush brush, double factor)
		{
			Color color = BrushColor(brush, m_faceColor);
			return new SolidBrush(Shade(color, factor));
		}

		private static GraphicsPath SlicePath(Rectangle outer, Rectangle inner, double start, double sweep)
		{
			GraphicsPath path = new GraphicsPath();
			if (Math.Abs(sweep) >= 360.0)
			{
				path.AddEllipse(outer);
				if (!inner.IsEmpty)
					path.AddEllipse(inner);
				return path;
			}
			if (inner.IsEmpty)
			{
				path.AddPie(outer, (float)start, (float)sweep);
				return path;
			}
			path.AddArc(outer, (float)start, (float)sweep);
			path.AddArc(inner, (float)(start + sweep), (float)-sweep);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Adds to path the band between the arc of upper and the same arc of lower, restricted to
		/// the angles between from and to (degrees, clockwise from the x axis).
		/// </summary>
		private static void AddWall(GraphicsPath path, Rectangle upper, Rectangle lower, double start, double sweep, double from, double to)
		{
			double a = start, b = start + sweep;
			if (b < a)
			{
				double t = a;
				a = b;
				b = t;
			}
			// bring the range near [from, to)
			for (int turn = -1; turn <= 2; turn++)
			{
				double lo = Math.Max(a, from + 360.0 * turn);
				double hi = Math.Min(b, to + 360.0 * turn);
				if (hi - lo <= 0.01)
					continue;
				path.StartFigure();
				path.AddArc(upper, (float)lo, (float)(hi - lo));
				path.AddArc(lower, (float)hi, (float)(lo - hi));
				path.CloseFigure();
			}
		}

		private static void DrawCut(IGraphicsEx gx, Rectangle outer, Rectangle inner, int depth, double angle, Brush brush, Pen pen)
		{
			double rad = angle * Math.PI / 180.0;
			PointF outerPoint = EllipsePoint(outer, rad);
			PointF innerPoint = inner.IsEmpty
				? new PointF(outer.X + outer.Width / 2f, outer.Y + outer.Height / 2f)
				: EllipsePoint(inner, rad);
			PointF[] quad =
			{
				innerPoint, outerPoint,
				new PointF(outerPoint.X, outerPoint.Y + depth), new PointF(innerPoint.X, innerPoint.Y + depth)
			};
			gx.FillPolygon(brush, quad);
			if (pen != null)
				gx.DrawPolygon(pen, quad);
		}

		private static PointF EllipsePoint(Rectangle r, double radians)
		{
			return new PointF(
				(float)(r.X + r.Width / 2.0 + Math.Cos(radians) * r.Width / 2.0),
				(float)(r.Y + r.Height / 2.0 + Math.Sin(radians) * r.Height / 2.0));
		}

		#endregion

		#region Markers

		/// <summary>
		/// A raised (marble-like) ellipse: filled with the brush, lit from the upper left, and
		/// outlined with the border pen.
		/// </summary>
		public static void PaintRaisedArea(IGraphicsEx gx, int x, int y, int width, int height, Brush brush, Pen border, bool ellipse, Color markerColor)
		{
			if (width <= 0 || height <= 0)
				return;
			Rectangle r = new Rectangle(x, y, width, height);
			Color baseColor = !markerColor.IsEmpty ? markerColor : BrushColor(brush, Color.Gray);
			if (brush != null)
			{
				if (ellipse)
					gx.FillEllipse(brush, x, y, width, height);
				else
					gx.FillRectangle(brush, r);
			}
			if (width > 3 && height > 3 && baseColor.A != 0)
			{
				using (GraphicsPath path = new GraphicsPath())
				{
					if (ellipse)
						path.AddEllipse(r);
					else
						path.AddRectangle(r);
					using (PathGradientBrush light = new PathGradientBrush(path))
					{
						light.CenterPoint = new PointF(x + width / 3f, y + height / 3f);
						light.CenterColor = Color.FromArgb(Math.Min(160, (int)baseColor.A), Color.White);
						light.SurroundColors = new Color[] { Color.FromArgb(0, baseColor) };
						gx.FillPath(light, path);
					}
				}
			}
			if (border != null)
			{
				if (ellipse)
					gx.DrawEllipse(border, x, y, width, height);
				else
					gx.DrawRectangle(border, r);
			}
		}

		#endregion
	}
}
