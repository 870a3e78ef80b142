/*
 * Static integer helpers for annotation geometry. They combine permission flags, inflate and scale
 * rectangles, test for zero size, clip a segment to a rectangle, and read or write bounds through
 * IPersistBase with one shared routine.
 */
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	internal class GeometryUtil
	{
		/// <summary>
		/// Clears or sets the mask bits. For example, flags 6 with mask 2 gives 4 when set is false
		/// and stays 6 when it is true.
		/// </summary>
		internal static AnnotationPermissions CombineFlags(AnnotationPermissions flags, AnnotationPermissions mask, bool set)
		{
			if (!set)
				return flags & ~mask;
			return flags | mask;
		}

		/// <summary>
		/// Negates the amount on a flipped axis so the rectangle still grows outward. With X=10,
		/// Width=-4 and dx=2, it becomes X=12, Width=-8, spanning 12 down to 4.
		/// </summary>
		internal static void InflateKeepOrientation(ref Rectangle rect, int dx, int dy)
		{
			rect.Inflate(rect.Left <= rect.Right ? dx : -dx, rect.Top <= rect.Bottom ? dy : -dy);
		}

		internal static bool IsDegenerate(Rectangle rect)
		{
			return rect.Width == 0 || rect.Height == 0;
		}

		/// <summary>
		/// Returns false only when neither endpoint lies inside the rectangle. Otherwise each edge
		/// the segment crosses moves the outside endpoint onto that edge, and the result is true.
		/// </summary>
		internal static bool ClipLine(ref Point ptStart, ref Point ptEnd, ref Rectangle rect)
		{
			Point pt;
			if (!rect.Contains(ptStart) && !rect.Contains(ptEnd))
				return false;

			if (ptStart.X < rect.Left || ptEnd.X < rect.Left)
			{
				pt = ClipToVertical(ref ptStart, ref ptEnd, ref rect, rect.Left);
				if (!pt.IsEmpty)
				{
					// The endpoint with the smaller X is the one beyond the left edge. Start
					// (-5,0), end (5,10) and Left 0 give y = 5, so the start becomes (0,5).
					if (ptStart.X < ptEnd.X)
						ptStart = pt;
					else
						ptEnd = pt;
				}
			}
			if (ptStart.X > rect.Right || ptEnd.X > rect.Right)
			{
				pt = ClipToVertical(ref ptStart, ref ptEnd, ref rect, rect.Right);
				if (!pt.IsEmpty)
				{
					if (ptStart.X >= ptEnd.X)
						ptStart = pt;
					else
						ptEnd = pt;
				}
			}
			if (ptStart.Y < rect.Top || ptEnd.Y < rect.Top)
			{
				pt = ClipToHorizontal(ref ptStart, ref ptEnd, ref rect, rect.Top);
				if (!pt.IsEmpty)
				{
					if (ptStart.Y < ptEnd.Y)
						ptStart = pt;
					else
						ptEnd = pt;
				}
			}
			if (ptStart.Y > rect.Bottom || ptEnd.Y > rect.Bottom)
			{
				pt = ClipToHorizontal(ref ptStart, ref ptEnd, ref rect, rect.Bottom);
				if (!pt.IsEmpty)
				{
					if (ptStart.Y >= ptEnd.Y)
						ptStart = pt;
					else
						ptEnd = pt;
				}
			}
			return true;
		}

		/// <summary>
		/// Finds y by linear interpolation with integer division, which truncates toward zero. It
		/// returns Point.Empty for a vertical segment or when the crossing falls outside
		/// Top..Bottom.
		/// </summary>
		private static Point ClipToVertical(ref Point ptStart, ref Point ptEnd, ref Rectangle rect, int x)
		{
			if (ptEnd.X == ptStart.X)
				return Point.Empty;
			int y = ptStart.Y + (ptEnd.Y - ptStart.Y) * (x - ptStart.X) / (ptEnd.X - ptStart.X);
			if (y < rect.Top || y > rect.Bottom)
				return Point.Empty;
			return new Point(x, y);
		}

		private static Point ClipToHorizontal(ref Point ptStart, ref Point ptEnd, ref Rectangle rect, int y)
		{
			if (ptStart.Y == ptEnd.Y)
				return Point.Empty;
			int x = ptStart.X + (ptEnd.X - ptStart.X) * (y - ptStart.Y) / (ptEnd.Y - ptStart.Y);
			if (x < rect.Left || x > rect.Right)
				return Point.Empty;
			return new Point(x, y);
		}

		/// <summary>
		/// One routine serves both saving and loading. On save, the locals are filled from rect
		/// before the Serialize calls; on load, the values read under path plus each field name are
		/// copied back into rect.
		/// </summary>
		internal static void SerializeBounds(bool saving, IPersistBase PersistBase, string path, ref Rectangle rect)
		{
			int Left = 0;
			int Top = 0;
			int Width = 0;
			int Height = 0;
			if (saving)
			{
				Left = rect.X;
				Top = rect.Y;
				Width = rect.Width;
				Height = rect.Height;
			}
			PersistBase.Serialize(path + "Left", ref Left, 0);
			PersistBase.Serialize(path + "Top", ref Top, 0);
			PersistBase.Serialize(path + "Width", ref Width, 0);
			PersistBase.Serialize(path + "Height", ref Height, 0);
			if (!saving)
			{
				rect.X = Left;
				rect.Y = Top;
				rect.Width = Width;
				rect.Height = Height;
			}
		}

		/// <summary>
		/// Does nothing if either point is (0,0). Otherwise X and Width scale by
		/// numerator.X/denominator.X, and Y and Height by the Y parts. With X=10, Width=20 and a
		/// ratio of 3/2, they become 15 and 30.
		/// </summary>
		internal static void ScaleRect(ref Rectangle rect, Point numerator, Point denominator)
		{
			if (numerator.IsEmpty || denominator.IsEmpty)
				return;
			rect.X = rect.X * numerator.X / denominator.X;
			rect.Width = rect.Width * numerator.X / denominator.X;
			rect.Y = rect.Y * numerator.Y / denominator.Y;
			rect.Height = rect.Height * numerator.Y / denominator.Y;
		}
	}
}
