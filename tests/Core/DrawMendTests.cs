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
	}
}
