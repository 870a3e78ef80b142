using System;
using System.Drawing;
using DravoTec.WinForms;
using Xunit;

namespace DravoTec.WinForms.Tests.Core
{
	/// <summary>
	/// Faults seen in the pictures of the galleries, each checked in the exported picture.
	/// </summary>
	public class GalleryPictureRuleTests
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
		public void PaintIntoAGraphicsRunsOneGradientUnderThePlot()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 3, 5, 2, 6 });
				host.Chart.LegendBox.Visible = false;
				using (Bitmap bitmap = new Bitmap(420, 320))
				{
					using (Graphics g = Graphics.FromImage(bitmap))
						host.Chart.Paint(g, new Rectangle(10, 10, 400, 300), PaintStyles.Background);
					for (int y = 300; y < 307; y++)
						Assert.True(Pixels.Near(bitmap.GetPixel(13, y), bitmap.GetPixel(210, y), 3), "row " + y);
				}
			}
		}

		[Fact]
		public void TheDefaultRoundedBorderFillsItsCornersWithThePageColour()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 3, 5, 2, 6 });
				host.Chart.Parent.BackColor = Color.LightGreen;
				using (Bitmap bitmap = host.Render())
				{
					Assert.True(Pixels.Near(bitmap.GetPixel(0, 0), Color.LightGreen, 3), "top left: " + bitmap.GetPixel(0, 0));
					Assert.True(Pixels.Near(bitmap.GetPixel(bitmap.Width - 1, bitmap.Height - 1), Color.LightGreen, 3), "bottom right");
					Assert.Equal(255, bitmap.GetPixel(bitmap.Width - 1, 0).A);
					// Inside the frame by the top-left corner only the background shows (no stray
					// pieces of the border's mask bitmap).
					for (int y = 1; y < 30; y++)
						for (int x = 2; x < 12; x++)
							Assert.True(Pixels.Near(bitmap.GetPixel(x, y), bitmap.GetPixel(20, y), 3), x + "," + y + ": " + bitmap.GetPixel(x, y));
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

		[Fact]
		public void FewerSeriesSetAfterTheFormShowsPaintWithoutAnError()
		{
			Exception error = null;
			System.Threading.ThreadExceptionEventHandler handler = (sender, e) => error = e.Exception;
			System.Windows.Forms.Application.ThreadException += handler;
			try
			{
				using (CoreChartHost host = new CoreChartHost())
				{
					// The new chart shows three series of its own; the program gives it one.
					host.SetData(new double[] { 3, 5, 4 });
					for (int i = 0; i < 5; i++)
					{
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(20);
					}
				}
			}
			finally
			{
				System.Windows.Forms.Application.ThreadException -= handler;
			}
			Assert.Null(error);
		}

		[Fact]
		public void AChartOnScreenDrawsNoRealTimeLoopMarker()
		{
			Color red = Color.FromArgb(220, 20, 20);
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 2, 3, 4 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.LegendBox.Visible = false;
				host.Chart.Series[0].Color = red;
				System.Windows.Forms.Application.DoEvents();
				System.Windows.Forms.Control surface = null;
				foreach (System.Windows.Forms.Control child in host.Chart.Controls)
					if (child.GetType().Name == "ChartSurface")
						surface = child;
				using (Bitmap bitmap = new Bitmap(surface.Width, surface.Height))
				{
					// The window's own paint (not an export), where the marker would be drawn.
					surface.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
					// Three whole bars: no marker line splits the last one.
					Assert.Equal(3, Pixels.Columns(bitmap, red).Count);
				}
			}
		}

		[Fact]
		public void BarsOfAnAxisSpanningZeroStartAtZero()
		{
			Color red = Color.FromArgb(220, 20, 20);
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { -30, 20 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.LegendBox.Visible = false;
				host.Chart.Series[0].Color = red;
				using (Bitmap bitmap = host.Render())
				{
					var bars = Pixels.Columns(bitmap, red);
					Assert.Equal(2, bars.Count);
					// The negative bar hangs from the zero line on which the positive one stands.
					Assert.InRange(bars[0].Top - bars[1].Bottom, -2, 2);
					Assert.InRange((double)bars[0].Height / bars[1].Height, 1.3, 1.7);
				}
			}
		}

		[Fact]
		public void TheContourMapFillsThePlotAboveTheXAxisLabels()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 12, 19, 15, 24, 17 }, new double[] { 8, 11, 17, 13, 21 }, new double[] { 5, 7, 9, 6, 10 }, new double[] { 3, 9, 14, 8, 4 });
				host.Chart.Gallery = Gallery.Contour;
				host.Chart.LegendBox.Visible = false;
				using (Bitmap bitmap = host.Render())
				{
					// The coloured bands, seen from above, take the plot's height down to the labels.
					Rectangle map = Rectangle.Empty;
					for (int y = 0; y < bitmap.Height; y++)
						for (int x = 0; x < bitmap.Width; x++)
						{
							Color c = bitmap.GetPixel(x, y);
							if (c.B - c.R > 60)
								map = map.IsEmpty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(map, new Rectangle(x, y, 1, 1));
						}
					Assert.True(map.Height > bitmap.Height * 7 / 10, "map: " + map);
					Assert.InRange(map.Bottom, bitmap.Height * 8 / 10, bitmap.Height - 15);
				}
			}
		}

		[Fact]
		public void A3DSurfaceLeavesNoGapsBetweenItsPatches()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 12, 19, 15, 24, 17 }, new double[] { 8, 11, 17, 13, 21 }, new double[] { 5, 7, 9, 6, 10 }, new double[] { 3, 9, 14, 8, 4 });
				host.Chart.Gallery = Gallery.Surface;
				host.Chart.View3D.Enabled = true;
				host.Chart.LegendBox.Visible = false;
				using (Bitmap bitmap = host.Render())
				{
					// A gap is a pixel much lighter than the surface on both sides of it.
					int gaps = 0;
					Point[] across = { new Point(1, 0), new Point(0, 1), new Point(1, 1), new Point(1, -1) };
					for (int y = 1; y < bitmap.Height - 1; y++)
						for (int x = 1; x < bitmap.Width - 1; x++)
						{
							Color c = bitmap.GetPixel(x, y);
							foreach (Point d in across)
							{
								Color a = bitmap.GetPixel(x - d.X, y - d.Y), b = bitmap.GetPixel(x + d.X, y + d.Y);
								if (a.B - a.R > 60 && b.B - b.R > 60 && c.R > Math.Max(a.R, b.R) + 40)
								{
									gaps++;
									break;
								}
							}
						}
					Assert.True(gaps <= 5, "gap pixels: " + gaps);
				}
			}
		}

		[Fact]
		public void APieMadeCurrentOnAShownChartPaintsOnScreen()
		{
			Color red = Color.FromArgb(220, 20, 20);
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.LegendBox.Visible = false;
				host.Chart.Points[0].Color = red;
				System.Windows.Forms.Application.DoEvents();
				host.Chart.Gallery = Gallery.Pie;
				System.Windows.Forms.Control surface = null;
				foreach (System.Windows.Forms.Control child in host.Chart.Controls)
					if (child.GetType().Name == "ChartSurface")
						surface = child;
				// The window's own paint; a paint that never ends is stopped after 20 s.
				System.Threading.Thread test = System.Threading.Thread.CurrentThread;
				var painted = new System.Threading.ManualResetEvent(false);
				new System.Threading.Thread(() => { if (!painted.WaitOne(20000)) test.Abort(); }) { IsBackground = true }.Start();
				try
				{
					using (Bitmap bitmap = new Bitmap(surface.Width, surface.Height))
					{
						surface.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
						painted.Set();
						// The first slice (a seventh of the pie) is drawn.
						Assert.InRange(Pixels.Count(bitmap, red), 1000, 20000);
					}
				}
				catch (System.Threading.ThreadAbortException)
				{
					System.Threading.Thread.ResetAbort();
					Assert.Fail("the pie's paint did not end");
				}
			}
		}

		[Fact]
		public void APyramidWithAZeroValueDrawsEveryOtherSlice()
		{
			Color[] colours = { Color.FromArgb(220, 20, 20), Color.FromArgb(20, 160, 20), Color.FromArgb(30, 60, 220), Color.FromArgb(230, 200, 20) };
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 3, 0, 4, 5 });
				host.Chart.Gallery = Gallery.Pyramid;
				host.Chart.LegendBox.Visible = false;
				for (int p = 0; p < 4; p++)
					host.Chart.Points[0, p].Color = colours[p];
				using (Bitmap bitmap = host.Render())
				{
					// The zero gets no slice; the points after it keep theirs.
					Assert.Equal(0, Pixels.Count(bitmap, colours[1]));
					foreach (int p in new[] { 0, 2, 3 })
						Assert.True(Pixels.Count(bitmap, colours[p]) > 500, "slice of point " + p);
				}
			}
		}

		[Fact]
		public void APieLabelTheGetPointLabelHandlerSuppressesIsNotDrawn()
		{
			Color text = Color.FromArgb(200, 0, 200);
			using (CoreChartHost host = new CoreChartHost(true, 200, 150))
			{
				host.SetData(new double[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
				host.Chart.Gallery = Gallery.Pie;
				host.Chart.AllSeries.PointLabels.Visible = true;
				host.Chart.AllSeries.PointLabels.TextColor = text;
				host.Chart.AxisY.Style |= AxisStyles.Notify;
				using (Bitmap bitmap = host.Render())
					Assert.True(Pixels.Count(bitmap, text, 40) > 0, "the labels are drawn");
				host.Chart.GetPointLabel += (sender, e) => e.Handled = true;
				using (Bitmap bitmap = host.Render())
					Assert.Equal(0, Pixels.Count(bitmap, text, 40));
			}
		}

		[Fact]
		public void AnInvertedXAxisDrawsTheBarsInReverseInsideThePlot()
		{
			Rectangle[] bars = new Rectangle[2];
			for (int inverted = 0; inverted < 2; inverted++)
			{
				using (CoreChartHost host = new CoreChartHost())
				{
					host.SetData(new double[] { 3, 5, 2, 6 });
					host.Chart.Gallery = Gallery.Bar;
					host.Chart.LegendBox.Visible = false;
					host.Chart.Series[0].Color = Color.Red;
					host.Chart.AxisX.Inverted = inverted == 1;
					using (Bitmap bitmap = host.Render())
					{
						System.Collections.Generic.List<Rectangle> columns = Pixels.Columns(bitmap, Color.Red);
						Assert.Equal(4, columns.Count);
						// The first point's bar (3): leftmost on the plain axis, rightmost on the inverted one.
						bars[inverted] = inverted == 0 ? columns[0] : columns[3];
						Assert.Equal(inverted == 0 ? columns[3].Height : columns[0].Height, System.Linq.Enumerable.Max(columns, c => c.Height));
					}
				}
			}
			// Mirrored: the first bar keeps its width and height, its slot the last one of the plot.
			Assert.Equal(bars[0].Size, bars[1].Size);
		}

		[Fact]
		public void ASimpleBorderEdgesATopLegendOnItsLowerSide()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 }, new double[] { 5, 15, 25 });
				host.Chart.Border = new DravoTec.WinForms.Adornments.SimpleBorder(DravoTec.WinForms.Adornments.SimpleBorderType.Raised);
				host.Chart.LegendBox.Dock = DockArea.Top;
				host.Chart.LegendBox.Border = DockBorder.External;
				using (Bitmap bitmap = host.Render())
				{
					// The bar's edge is a dark line across the legend, between it and the plot.
					int longest = 0;
					for (int y = 8; y < 48; y++)
						longest = Math.Max(longest, Pixels.Count(bitmap, Color.FromArgb(64, 64, 64), new Rectangle(10, y, 380, 1), 4));
					Assert.True(longest > 100, "longest dark row " + longest);
				}
			}
		}
	}
}
