using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
	/// <summary>
	/// Cuts a polygon to the horizontal band between two pixel rows (contour and surface bands).
	/// </summary>
	internal static class BandClipper
	{
		/// <summary>
		/// Clips the first count points of source to the rows between y1 and y2 (either order),
		/// interpolating x and z on the cut edges. The result goes to target (which needs room for
		/// count + 2 points); the number of points written is returned, 0 when nothing is left.
		/// </summary>
		public static int Clip(Point3D[] source, Point3D[] target, int y1, int y2, int count)
		{
			int top = Math.Min(y1, y2);
			int bottom = Math.Max(y1, y2);
			Point3D[] buffer = new Point3D[count * 2 + 2];
			int n = ClipEdge(source, count, buffer, top, true);
			if (n == 0)
				return 0;
			Point3D[] pass = new Point3D[n];
			Array.Copy(buffer, pass, n);
			n = ClipEdge(pass, n, buffer, bottom, false);
			n = Math.Min(n, target.Length);
			Array.Copy(buffer, target, n);
			return n;
		}

		private static bool Inside(Point3D p, int limit, bool keepBelow)
		{
			return keepBelow ? p.y >= limit : p.y <= limit;
		}

		/// <summary>
		/// One Sutherland-Hodgman pass against the row limit: keepBelow keeps y &gt;= limit,
		/// otherwise y &lt;= limit.
		/// </summary>
		private static int ClipEdge(Point3D[] input, int count, Point3D[] output, int limit, bool keepBelow)
		{
			int n = 0;
			if (count == 0)
				return 0;
			Point3D previous = input[count - 1];
			bool previousInside = Inside(previous, limit, keepBelow);
			for (int i = 0; i < count; i++)
			{
				Point3D current = input[i];
				bool currentInside = Inside(current, limit, keepBelow);
				if (currentInside != previousInside)
					output[n++] = Intersect(previous, current, limit);
				if (currentInside)
					output[n++] = current;
				previous = current;
				previousInside = currentInside;
			}
			return n;
		}

		private static Point3D Intersect(Point3D a, Point3D b, int y)
		{
			// The same edge gives the same point from either neighbouring cell (no rounding gap).
			if (a.y > b.y || (a.y == b.y && (a.x > b.x || (a.x == b.x && a.z > b.z))))
			{
				Point3D t0 = a;
				a = b;
				b = t0;
			}
			if (a.y == b.y)
				return new Point3D(a.x, y, a.z);
			double t = (double)(y - a.y) / (b.y - a.y);
			return new Point3D(
				(int)Math.Round(a.x + (b.x - a.x) * t),
				y,
				(int)Math.Round(a.z + (b.z - a.z) * t));
		}
	}
}
