using System;
using System.Drawing;
using DravoTec.WinForms;
using Xunit;

namespace DravoTec.WinForms.Tests.Core
{
	/// <summary>
	/// Faults seen in the pictures of the galleries, each checked in the exported picture.
	/// </summary>
	public class DrawMendTests
	{
		[Fact]
		public void DefaultBorderAndBackgroundRunOneGradientUnderThePlot()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 3, 5, 2, 6 });
				host.Chart.LegendBox.Visible = false;
				using (Bitmap bitmap = host.Render())
				{
					// Between the plot and the frame's bottom edge the background is one colour
					// per row, from the frame's side to the middle (no second gradient band).
					for (int y = bitmap.Height - 10; y < bitmap.Height - 3; y++)
						Assert.True(Pixels.Near(bitmap.GetPixel(3, y), bitmap.GetPixel(bitmap.Width / 2, y), 3), "row " + y);
				}
			}
		}

		[Fact]
		public void BackColorAndPlotAreaColorFillTheirAreas()
		{
			Color back = Color.FromArgb(250, 240, 170);
			Color plot = Color.FromArgb(160, 200, 240);
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 3, 5, 2, 6 });
				host.Chart.LegendBox.Visible = false;
				host.Chart.Background = new DravoTec.WinForms.Adornments.SolidBackground();
				host.Chart.BackColor = back;
				host.Chart.PlotAreaColor = plot;
				using (Bitmap bitmap = host.Render())
				{
					Rectangle middle = new Rectangle(bitmap.Width / 3, bitmap.Height / 3, bitmap.Width / 3, bitmap.Height / 3);
					Assert.True(Pixels.Count(bitmap, plot, middle) > middle.Width * middle.Height / 2, "the plot area");
					Rectangle top = new Rectangle(bitmap.Width / 3, 2, bitmap.Width / 3, 6);
					Assert.True(Pixels.Count(bitmap, back, top) > top.Width * top.Height * 3 / 4, "the chart above the plot");
				}
			}
		}

		[Fact]
		public void WithForceZeroANegativeMinimumIsRoundedToAStep()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { -37, 20, 45, 12 });
				host.Chart.Gallery = Gallery.Bar;
				host.Render().Dispose();
				Axis y = host.Chart.AxisY;
				Assert.True(y.ForceZero);
				Assert.Equal(-40, y.Min, 6);
				Assert.Equal(0, Math.IEEERemainder(y.Min, y.Step), 6);
			}
		}

		[Fact]
		public void TheValueAxisTitleStandsUprightBesideTheAxisMiddle()
		{
			Color red = Color.FromArgb(220, 20, 20);
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 3, 5, 2, 6 });
				host.Chart.LegendBox.Visible = false;
				host.Chart.AxisY.Title.Text = "Values of the series";
				host.Chart.AxisY.Title.TextColor = red;
				using (Bitmap bitmap = host.Render())
				{
					Rectangle title = Pixels.Bounds(bitmap, red, 40);
					Assert.False(title.IsEmpty, "the title is drawn");
					Assert.True(title.Height > 2 * title.Width, "upright: " + title);
					Assert.True(title.Right < bitmap.Width / 6, "left of the labels: " + title);
					int middle = title.Top + title.Height / 2;
					Assert.InRange(middle, bitmap.Height / 3, bitmap.Height * 2 / 3);
				}
			}
		}

		[Fact]
		public void SurfaceLegendListsItsColourBands()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 12, 19, 15, 24, 17 }, new double[] { 8, 11, 17, 13, 21 }, new double[] { 5, 7, 9, 6, 10 });
				host.Chart.Gallery = Gallery.Surface;
				host.Chart.LegendBox.Dock = DockArea.Left;
				using (Bitmap bitmap = host.Render())
				{
					// The legend left of the axis holds one coloured key per band of values.
					var keys = new System.Collections.Generic.HashSet<int>();
					for (int y = 0; y < bitmap.Height; y++)
						for (int x = 0; x < bitmap.Width / 6; x++)
						{
							Color c = bitmap.GetPixel(x, y);
							if (Math.Abs(c.B - c.R) > 40)
								keys.Add(c.ToArgb());
						}
					Assert.True(keys.Count >= 4, "band colours in the legend: " + keys.Count);
				}
			}
		}
	}
}
