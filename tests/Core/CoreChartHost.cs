using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Tests.Core
{
	/// <summary>
	/// A chart in a shown form, as a program holds it. Licensed charts start behind the licence
	/// check (LicensedChart.Enter); the keyless one takes the code's evaluation path. Disposing
	/// closes the form and puts the shared checker back into the keyless state.
	/// </summary>
	internal sealed class CoreChartHost : IDisposable
	{
		private readonly Form form;
		private readonly bool licensed;
		private static int rendered;

		public CoreChartHost(bool licensed = true, int width = 400, int height = 300)
		{
			this.licensed = licensed;
			if (licensed)
				LicensedChart.Enter();
			else
				LicensedChart.Leave();
			// The mouse stays off the chart, so that no element is highlighted (hover dims the rest).
			Cursor.Position = Point.Empty;
			form = new Form();
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new Point(40, 40);
			form.ClientSize = new Size(width, height);
			Chart = new Chart();
			Chart.Dock = DockStyle.Fill;
			form.Controls.Add(Chart);
			form.Show();
			Application.DoEvents();
		}

		public Chart Chart { get; private set; }

		/// <summary>Values set through chart.Data: one row per series.</summary>
		public void SetData(params double[][] series)
		{
			Chart.Data.Series = series.Length;
			Chart.Data.Points = series[0].Length;
			for (int s = 0; s < series.Length; s++)
				for (int p = 0; p < series[s].Length; p++)
					Chart.Data[s, p] = series[s][p];
		}

		/// <summary>
		/// The chart as it exports itself (FileFormat.Bitmap). With CORE_TEST_PICTURES set to a
		/// folder, each picture is also saved there under the test's name, for looking at.
		/// </summary>
		public Bitmap Render()
		{
			MemoryStream stream = new MemoryStream();
			Chart.Export(FileFormat.Bitmap, stream);
			stream.Position = 0;
			Bitmap bitmap = new Bitmap(stream);
			string dump = Environment.GetEnvironmentVariable("CORE_TEST_PICTURES");
			if (!string.IsNullOrEmpty(dump))
				bitmap.Save(Path.Combine(dump, new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name + "-" + (++rendered) + ".png"));
			return bitmap;
		}

		public void Dispose()
		{
			form.Close();
			form.Dispose();
			// Under Mono a close left in the queue otherwise reaches the next form made (and
			// disposes its chart).
			Application.DoEvents();
			if (licensed)
				LicensedChart.Leave();
		}
	}

	/// <summary>Pixel questions the tests ask of a rendered chart.</summary>
	internal static class Pixels
	{
		public static bool Near(Color a, Color b, int tolerance = 12)
		{
			return Math.Abs(a.R - b.R) <= tolerance && Math.Abs(a.G - b.G) <= tolerance && Math.Abs(a.B - b.B) <= tolerance;
		}

		public static int Count(Bitmap bitmap, Color color, Rectangle area, int tolerance = 12)
		{
			int n = 0;
			area.Intersect(new Rectangle(Point.Empty, bitmap.Size));
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
					if (Near(bitmap.GetPixel(x, y), color, tolerance))
						n++;
			return n;
		}

		public static int Count(Bitmap bitmap, Color color, int tolerance = 12)
		{
			return Count(bitmap, color, new Rectangle(Point.Empty, bitmap.Size), tolerance);
		}

		/// <summary>The smallest rectangle holding every pixel of the colour (empty when none).</summary>
		public static Rectangle Bounds(Bitmap bitmap, Color color, int tolerance = 12)
		{
			return Bounds(bitmap, color, new Rectangle(Point.Empty, bitmap.Size), tolerance);
		}

		/// <summary>The same, within an area of the picture.</summary>
		public static Rectangle Bounds(Bitmap bitmap, Color color, Rectangle area, int tolerance = 12)
		{
			int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
			area.Intersect(new Rectangle(Point.Empty, bitmap.Size));
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
					if (Near(bitmap.GetPixel(x, y), color, tolerance))
					{
						left = Math.Min(left, x); right = Math.Max(right, x);
						top = Math.Min(top, y); bottom = Math.Max(bottom, y);
					}
			return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
		}

		/// <summary>Runs of columns that hold the colour, left to right, with the top of each run.</summary>
		public static System.Collections.Generic.List<Rectangle> Columns(Bitmap bitmap, Color color, int tolerance = 12)
		{
			var runs = new System.Collections.Generic.List<Rectangle>();
			int start = -1, top = int.MaxValue, bottom = -1;
			for (int x = 0; x <= bitmap.Width; x++)
			{
				int colTop = -1, colBottom = -1;
				if (x < bitmap.Width)
					for (int y = 0; y < bitmap.Height; y++)
						if (Near(bitmap.GetPixel(x, y), color, tolerance))
						{
							if (colTop < 0) colTop = y;
							colBottom = y;
						}
				if (colTop >= 0)
				{
					if (start < 0) { start = x; top = int.MaxValue; bottom = -1; }
					top = Math.Min(top, colTop);
					bottom = Math.Max(bottom, colBottom);
				}
				else if (start >= 0)
				{
					runs.Add(Rectangle.FromLTRB(start, top, x, bottom + 1));
					start = -1;
				}
			}
			return runs;
		}
	}
}
