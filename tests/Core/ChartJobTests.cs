using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using Xunit;

namespace DravoTec.WinForms.Tests.Core
{
	/// <summary>
	/// The chart's jobs as a program meets them: a Chart in a Form, data through chart.Data and
	/// chart.Series, the chart type through chart.Gallery, the picture through
	/// Export(FileFormat.Bitmap); each test checks what the chart should put into the picture.
	/// </summary>
	public class ChartJobTests
	{
		private static readonly Color Red = Color.FromArgb(220, 20, 20);
		private static readonly Color Blue = Color.FromArgb(20, 40, 220);
		private static readonly Color Green = Color.FromArgb(20, 180, 40);

		/// <summary>The columns of the bars: the colour's column runs that stand on the base line.</summary>
		private static List<Rectangle> Bars(Bitmap bitmap, Color color)
		{
			// The base line is the bottom most of the runs share (a legend or grid mark stands apart).
			List<Rectangle> runs = Pixels.Columns(bitmap, color);
			if (runs.Count == 0)
				return runs;
			int baseLine = runs.GroupBy(r => r.Bottom).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).First().Key;
			return runs.Where(r => Math.Abs(r.Bottom - baseLine) <= 2 && r.Height > 2).ToList();
		}

		[Fact]
		public void BarGalleryDrawsOneColumnPerPointAsHighAsItsValue()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.Series[0].Color = Red;
				using (Bitmap bitmap = host.Render())
				{
					List<Rectangle> bars = Bars(bitmap, Red);
					Assert.Equal(3, bars.Count);
					Assert.True(bars[0].Right < bars[1].Left && bars[1].Right < bars[2].Left);
					int baseLine = bars[0].Bottom;
					// The value axis starts at 0, so the heights keep the values' proportions.
					double h0 = baseLine - bars[0].Top;
					Assert.InRange((baseLine - bars[1].Top) / h0, 1.85, 2.15);
					Assert.InRange((baseLine - bars[2].Top) / h0, 3.7, 4.3);
				}
			}
		}

		[Fact]
		public void LineGalleryJoinsThePointsFromLowToHigh()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 5, 25, 45 });
				host.Chart.Gallery = Gallery.Lines;
				host.Chart.Series[0].Color = Red;
				host.Chart.LegendBox.Visible = false;
				using (Bitmap bitmap = host.Render())
				{
					List<Rectangle> runs = Pixels.Columns(bitmap, Red);
					// One unbroken line from the first point to the last.
					Assert.Single(runs);
					Rectangle line = runs[0];
					Assert.True(line.Width > bitmap.Width / 2);
					int leftY = Pixels.Bounds(bitmap, Red, new Rectangle(line.Left, 0, 3, bitmap.Height)).Top;
					int rightY = Pixels.Bounds(bitmap, Red, new Rectangle(line.Right - 3, 0, 3, bitmap.Height)).Top;
					Assert.True(leftY - rightY > line.Height / 2, "the line rises from left to right");
				}
			}
		}

		[Fact]
		public void PieGalleryPutsEachPointsColourAroundTheCentre()
		{
			Color[] colours = { Red, Blue, Green, Color.FromArgb(230, 200, 20) };
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 1, 1, 1, 1 });
				host.Chart.Gallery = Gallery.Pie;
				host.Chart.LegendBox.Visible = false;
				for (int p = 0; p < 4; p++)
					host.Chart.Points[0, p].Color = colours[p];
				using (Bitmap bitmap = host.Render())
				{
					Rectangle pie = Rectangle.Empty;
					foreach (Color c in colours)
					{
						Rectangle b = Pixels.Bounds(bitmap, c);
						Assert.False(b.IsEmpty, "every slice is drawn");
						pie = pie.IsEmpty ? b : Rectangle.Union(pie, b);
					}
					// A round pie: as wide as high.
					Assert.InRange(pie.Width, pie.Height - 4, pie.Height + 4);
					Point centre = new Point(pie.Left + pie.Width / 2, pie.Top + pie.Height / 2);
					int r = pie.Width / 4;
					// Four equal slices: one colour in each quarter around the centre.
					var seen = new HashSet<int>();
					foreach (int angle in new[] { 45, 135, 225, 315 })
					{
						double a = angle * Math.PI / 180;
						Color c = bitmap.GetPixel(centre.X + (int)(r * Math.Cos(a)), centre.Y - (int)(r * Math.Sin(a)));
						int index = Array.FindIndex(colours, k => Pixels.Near(k, c));
						Assert.True(index >= 0, "a slice colour at " + angle + " degrees");
						seen.Add(index);
					}
					Assert.Equal(4, seen.Count);
				}
			}
		}

		[Fact]
		public void EveryGalleryDrawsItsOwnShape()
		{
			var pictures = new Dictionary<Gallery, string>();
			var errors = new List<string>();
			var done = new HashSet<Gallery>();
			foreach (Gallery gallery in Enum.GetValues(typeof(Gallery)))
			{
				if (gallery == Gallery.None || !done.Add(gallery))
					continue;
				try
				{
				using (CoreChartHost host = new CoreChartHost())
				{
					// Four series, as the open/high/low/close galleries read them.
					host.SetData(new double[] { 20, 30, 25, 35 }, new double[] { 40, 45, 38, 50 },
						new double[] { 10, 22, 18, 28 }, new double[] { 30, 26, 34, 30 });
					host.Chart.Gallery = gallery;
					host.Chart.LegendBox.Visible = false;
					using (Bitmap bitmap = host.Render())
					{
						var hash = new System.Text.StringBuilder();
						for (int y = 0; y < bitmap.Height; y += 2)
							for (int x = 0; x < bitmap.Width; x += 2)
								hash.Append(bitmap.GetPixel(x, y).ToArgb().ToString("x"));
						pictures[gallery] = hash.ToString();
					}
				}
				}
				catch (Exception e)
				{
					errors.Add(gallery + ": " + e.GetType().Name + " " + e.Message);
				}
			}
			var groups = pictures.GroupBy(p => p.Value).Where(g => g.Count() > 1).Select(g => string.Join("=", g.Select(p => p.Key))).ToList();
			Assert.True(errors.Count == 0 && groups.Count == 0,
				"galleries that fail to draw: " + string.Join("; ", errors) + "; galleries with the same picture: " + string.Join(", ", groups));
		}

		[Fact]
		public void AxesLabelTheValueAndCategoryScales()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.Series[0].Color = Red;
				host.Chart.AxisY.TextColor = Blue;
				host.Chart.AxisX.TextColor = Green;
				host.Chart.LegendBox.Visible = false;
				using (Bitmap bitmap = host.Render())
				{
					List<Rectangle> bars = Bars(bitmap, Red);
					Assert.Equal(3, bars.Count);
					// Value labels left of the plot, category labels under it.
					Rectangle yLabels = Pixels.Bounds(bitmap, Blue, 40);
					Rectangle xLabels = Pixels.Bounds(bitmap, Green, 40);
					Assert.False(yLabels.IsEmpty, "value labels are drawn");
					Assert.False(xLabels.IsEmpty, "category labels are drawn");
					Assert.True(yLabels.Right <= bars[0].Left, "value labels stand left of the bars");
					Assert.True(xLabels.Top >= bars[0].Bottom, "category labels stand under the bars");
				}
			}
		}

		[Fact]
		public void GridLinesSectionsAndCustomGridLinesMarkTheirValues()
		{
			Color grid = Color.FromArgb(0, 200, 200);
			Color section = Color.FromArgb(255, 240, 120);
			Color custom = Color.FromArgb(200, 0, 200);
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 90, 50 });
				host.Chart.Gallery = Gallery.Lines;
				host.Chart.LegendBox.Visible = false;
				host.Chart.AxisY.Min = 0;
				host.Chart.AxisY.Max = 100;
				host.Chart.AxisY.Step = 20;
				host.Chart.AxisY.Grids.Major.Color = grid;
				host.Chart.AxisY.Sections.Add(new AxisSection(20, 40, section));
				CustomGridLine line = new CustomGridLine(70, "limit");
				line.Color = custom;
				host.Chart.AxisY.CustomGridLines.Add(line);
				using (Bitmap bitmap = host.Render())
				{
					// Horizontal grid lines: rows mostly of the grid colour, one per step (0..100).
					List<int> gridRows = Rows(bitmap, grid);
					Assert.InRange(gridRows.Count, 5, 6);
					double stepPixels = (gridRows.Last() - gridRows.First()) / (double)(gridRows.Count - 1);
					Rectangle band = Pixels.Bounds(bitmap, section, 4);
					Assert.False(band.IsEmpty, "the section is drawn");
					// The section covers one step (20..40).
					Assert.InRange(band.Height, stepPixels - 3, stepPixels + 3);
					List<int> customRows = Rows(bitmap, custom);
					Assert.NotEmpty(customRows);
					// 70 lies half a step above the 60 line: between the second and third grid rows
					// from the top, and above the section.
					Assert.InRange(customRows[0], gridRows[1], gridRows[2]);
					Assert.True(customRows[0] < band.Top);
				}
			}
		}

		/// <summary>The rows in which the colour runs across at least a third of the picture.</summary>
		private static List<int> Rows(Bitmap bitmap, Color color)
		{
			var rows = new List<int>();
			for (int y = 0; y < bitmap.Height; y++)
				if (Pixels.Count(bitmap, color, new Rectangle(0, y, bitmap.Width, 1), 20) > bitmap.Width / 3)
				{
					if (rows.Count == 0 || rows.Last() < y - 1)
						rows.Add(y);
				}
			return rows;
		}

		[Fact]
		public void TitleStandsAboveThePlot()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.Series[0].Color = Red;
				Title title = new Title();
				title.Text = "Quarterly figures";
				title.TextColor = Blue;
				host.Chart.Titles.Add(title);
				using (Bitmap bitmap = host.Render())
				{
					Rectangle text = Pixels.Bounds(bitmap, Blue, 40);
					Assert.False(text.IsEmpty, "the title is drawn");
					Assert.True(text.Top < bitmap.Height / 5);
					// Horizontally centred.
					Assert.InRange(text.Left + text.Width / 2, bitmap.Width / 2 - 40, bitmap.Width / 2 + 40);
					// The plot (whose tallest bar reaches the top of the scale) starts under it.
					Assert.True(Bars(bitmap, Red).Min(b => b.Top) >= text.Bottom);
				}
			}
		}

		[Fact]
		public void LegendBoxListsEachSeriesBesideThePlot()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20 }, new double[] { 15, 25 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.Series[0].Color = Red;
				host.Chart.Series[1].Color = Blue;
				host.Chart.LegendBox.Visible = true;
				host.Chart.LegendBox.Dock = DockArea.Right;
				using (Bitmap bitmap = host.Render())
				{
					int plotRight = Math.Max(Bars(bitmap, Red).Max(b => b.Right), Bars(bitmap, Blue).Max(b => b.Right));
					Rectangle right = new Rectangle(plotRight + 1, 0, bitmap.Width - plotRight - 1, bitmap.Height);
					Rectangle redMark = Pixels.Bounds(bitmap, Red, right);
					Rectangle blueMark = Pixels.Bounds(bitmap, Blue, right);
					Assert.False(redMark.IsEmpty, "series 1 in the legend");
					Assert.False(blueMark.IsEmpty, "series 2 in the legend");
					// One line per series, in series order.
					Assert.True(redMark.Bottom <= blueMark.Top);
				}
			}
		}

		[Fact]
		public void DataGridShowsTheSeriesUnderThePlot()
		{
			using (CoreChartHost host = new CoreChartHost(width: 400, height: 360))
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.Series[0].Color = Red;
				host.Chart.LegendBox.Visible = false;
				host.Chart.DataGrid.Visible = true;
				using (Bitmap bitmap = host.Render())
				{
					List<Rectangle> bars = Bars(bitmap, Red);
					Assert.Equal(3, bars.Count);
					// The grid's series row is marked with the series colour under the plot.
					Rectangle below = new Rectangle(0, bars[0].Bottom + 2, bitmap.Width, bitmap.Height - bars[0].Bottom - 2);
					Assert.True(Pixels.Count(bitmap, Red, below) > 10, "the grid's series mark under the plot");
					Assert.True(Pixels.Count(bitmap, Color.Black, below, 60) > 30, "the grid's values under the plot");
				}
			}
		}

		[Fact]
		public void View3DShadesTheSidesOfTheBars()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.Series[0].Color = Red;
				host.Chart.LegendBox.Visible = false;
				host.Chart.View3D.Enabled = true;
				using (Bitmap bitmap = host.Render())
				{
					int front = Pixels.Count(bitmap, Red);
					int shaded = 0;
					for (int y = 0; y < bitmap.Height; y++)
						for (int x = 0; x < bitmap.Width; x++)
						{
							Color c = bitmap.GetPixel(x, y);
							if (c.R > 60 && c.G < c.R / 3 && c.B < c.R / 3 && !Pixels.Near(c, Red))
								shaded++;
						}
					Assert.True(front > 300, "the bar faces");
					Assert.True(shaded > 100, "the sides and tops in a darker or lighter red");
				}
			}
		}

		[Fact]
		public void PaletteColoursTheSeries()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20 }, new double[] { 15, 25 });
				host.Chart.Gallery = Gallery.Bar;
				Color standard = host.Chart.Series[0].Color;
				host.Chart.Palette = "Nature.Sky";
				Color first = host.Chart.Series[0].Color;
				Assert.NotEqual(standard.ToArgb(), first.ToArgb());
				Color second = host.Chart.Series[1].Color;
				Assert.NotEqual(first.ToArgb(), second.ToArgb());
				using (Bitmap bitmap = host.Render())
				{
					Assert.Equal(2, Bars(bitmap, first).Count);
					Assert.Equal(2, Bars(bitmap, second).Count);
				}
			}
		}

		[Fact]
		public void BorderAndBackgroundAdornmentsFrameTheChart()
		{
			Color back = Color.FromArgb(250, 230, 160);
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.LegendBox.Visible = true;
				host.Chart.Border = new SimpleBorder(SimpleBorderType.Color, Red);
				host.Chart.Background = new SolidBackground(back);
				using (Bitmap bitmap = host.Render())
				{
					// The border runs round the edge.
					Assert.True(Pixels.Near(bitmap.GetPixel(bitmap.Width / 2, 0), Red), "top edge");
					Assert.True(Pixels.Near(bitmap.GetPixel(0, bitmap.Height / 2), Red), "left edge");
					Assert.True(Pixels.Near(bitmap.GetPixel(bitmap.Width - 1, bitmap.Height / 2), Red), "right edge");
					Assert.True(Pixels.Near(bitmap.GetPixel(bitmap.Width / 2, bitmap.Height - 1), Red), "bottom edge");
					// The background fills the frame inside it, round the legend box.
					Rectangle legendSide = new Rectangle(bitmap.Width * 3 / 4, 1, bitmap.Width / 4 - 1, bitmap.Height / 3);
					Assert.True(Pixels.Count(bitmap, back, legendSide) > legendSide.Width * legendSide.Height / 2, "the background round the legend");
				}
			}
		}

		[Fact]
		public void ConditionalAttributesRecolourTheMatchingPoints()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.Series[0].Color = Red;
				host.Chart.LegendBox.Visible = false;
				host.Chart.ConditionalAttributes.Add(new ConditionalAttributes(15, 100, Green));
				using (Bitmap bitmap = host.Render())
				{
					List<Rectangle> red = Bars(bitmap, Red);
					List<Rectangle> green = Bars(bitmap, Green);
					Assert.Single(red);
					Assert.Equal(2, green.Count);
					Assert.True(red[0].Right < green[0].Left, "the first point (10) keeps the series colour");
				}
			}
		}

		[Fact]
		public void WithoutAKeyTheChartShowsTheLicenceMessageInsteadOfTheSeries()
		{
			using (CoreChartHost host = new CoreChartHost(licensed: false))
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.Series[0].Color = Red;
				host.Chart.LegendBox.Visible = false;
				using (Bitmap bitmap = host.Render())
				{
					Assert.Empty(Bars(bitmap, Red));
					// The message text stands where the plot would be.
					Assert.True(Pixels.Count(bitmap, Color.Black, 80) > 40, "the licence message is drawn");
				}
			}
		}

		[Fact]
		public void TheExampleWritesItsChartToAPng()
		{
			string bin = System.IO.Path.GetDirectoryName(typeof(Chart).Assembly.Location);
			string output = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "core-example-" + Guid.NewGuid().ToString("N") + ".png");
			var start = new System.Diagnostics.ProcessStartInfo("mono",
				"\"" + System.IO.Path.Combine(bin, "ChartExample.exe") + "\" Bar \"" + output + "\" \"5,10,15;3,6,9\"");
			start.UseShellExecute = false;
			try
			{
				using (var process = System.Diagnostics.Process.Start(start))
				{
					Assert.True(process.WaitForExit(60000), "the example finishes");
					Assert.Equal(0, process.ExitCode);
				}
				using (Bitmap bitmap = new Bitmap(output))
				{
					// The example's form client size, and a picture (not one colour).
					Assert.Equal(new Size(640, 420), bitmap.Size);
					var colours = new HashSet<int>();
					for (int y = 0; y < bitmap.Height; y += 7)
						for (int x = 0; x < bitmap.Width; x += 7)
							colours.Add(bitmap.GetPixel(x, y).ToArgb());
					Assert.True(colours.Count > 5);
				}
			}
			finally
			{
				if (System.IO.File.Exists(output))
					System.IO.File.Delete(output);
			}
		}
	}
}
