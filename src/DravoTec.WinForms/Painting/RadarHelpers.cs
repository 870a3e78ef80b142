using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
	/// <summary>
	/// Small geometry, colour and persistence helpers of the radar and pyramid galleries.
	/// </summary>
	internal static class RadarHelpers
	{
		/// <summary>
		/// a * b / c rounded to the nearest integer, computed without overflow; -1 when c is 0.
		/// </summary>
		public static int MulDiv(int a, int b, int c)
		{
			if (c == 0)
				return -1;
			return (int)Math.Round((double)a * b / c, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Centre and radii of the ellipse inscribed in rc. With circle set the radii are made
		/// equal (the smaller one) and rc shrinks to the square around the circle.
		/// </summary>
		public static void CalculateCenter(ref Rectangle rc, out int cx, out int cy, out int dx, out int dy, bool circle)
		{
			cx = rc.X + rc.Width / 2;
			cy = rc.Y + rc.Height / 2;
			dx = rc.Width / 2;
			dy = rc.Height / 2;
			if (circle)
			{
				dx = dy = Math.Min(dx, dy);
				rc = new Rectangle(cx - dx, cy - dy, dx * 2, dy * 2);
			}
		}

		public static void SwapPoints(ref Point a, ref Point b)
		{
			Point t = a;
			a = b;
			b = t;
		}

		/// <summary>
		/// A colour from components that may have run out of range while shading.
		/// </summary>
		public static Color MakeColor(int alpha, int red, int green, int blue)
		{
			return Color.FromArgb(Clamp(alpha), Clamp(red), Clamp(green), Clamp(blue));
		}

		private static int Clamp(int value)
		{
			return value < 0 ? 0 : (value > 255 ? 255 : value);
		}

		/// <summary>
		/// Reads or writes one bit of a flag set as a boolean value of its own (old file schema).
		/// </summary>
		public static uint SerializeFlag(IPersistBase pb, string name, uint flags, uint bit, bool defaultValue, bool update)
		{
			bool value = (flags & bit) != 0;
			pb.Serialize(name, ref value, defaultValue);
			if (!update)
				return flags;
			return value ? (flags | bit) : (flags & ~bit);
		}
	}
}
