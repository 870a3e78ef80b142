using System;
using System.Collections.Generic;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Galleries;
using Xunit;

namespace DravoTec.WinForms.Data.Tests
{
	public class TreeMapTests
	{
		private static readonly Color[] Colors =
		{
			Color.FromArgb(200, 0, 0), Color.FromArgb(0, 160, 0), Color.FromArgb(0, 0, 200),
			Color.FromArgb(200, 200, 0), Color.FromArgb(0, 200, 200), Color.FromArgb(200, 0, 200),
		};

		/// <summary>A chart holding one series of the given values, each point in its own colour,
		/// with the TreeMap added to the extensions and made the gallery (as Out-Chart does).</summary>
		private static TreeMap Setup(Chart chart, TreeMapLayout layout, params double[] values)
		{
			chart.Data.Series = 1;
			chart.Data.Points = values.Length;
			for (int i = 0; i < values.Length; i++)
			{
				chart.Data[0, i] = values[i];
				chart.Points[0, i].Color = Colors[i];
			}
			TreeMap tm = new TreeMap();
			tm.Layout = layout;
			chart.Extensions.Add(tm);
			chart.GalleryAttributes = tm;
			return tm;
		}

		private static int[] CountColors(Bitmap bitmap, int n)
		{
			int[] counts = new int[n];
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
				{
					int argb = bitmap.GetPixel(x, y).ToArgb();
					for (int i = 0; i < n; i++)
						if (Colors[i].ToArgb() == argb)
							counts[i]++;
				}
			return counts;
		}

		[Fact]
		public void BecomesTheChartsGalleryThroughItsExtensions()
		{
			using (ChartHost host = new ChartHost(500, 400))
			{
				TreeMap tm = Setup(host.Chart, TreeMapLayout.Squarified, 50, 30, 20);
				Assert.Same(tm, host.Chart.Extensions.Find(typeof(TreeMap)));
				Assert.Same(tm, host.Chart.GalleryAttributes);
				Assert.Equal(3, host.Chart.Data.Points);
				// The chart paints (and exports) with the tree map as its gallery.
				using (Bitmap bitmap = host.Render())
					Assert.Equal(new Size(500, 400), bitmap.Size);
			}
		}

		[Fact]
		public void DrawsAreasProportionalToTheValues()
		{
			// The chart paints no series on the keyless path: the test begins behind the check.
			DravoTec.WinForms.Tests.LicensedChart.Enter();
			using (ChartHost host = new ChartHost(500, 400))
			{
				Setup(host.Chart, TreeMapLayout.Squarified, 50, 30, 20);
				using (Bitmap bitmap = host.Render())
				{
					int[] counts = CountColors(bitmap, 3);
					double total = counts[0] + counts[1] + counts[2];
					Assert.True(total > 10000, "the tree map fills the plot area: " + total);
					Assert.InRange(counts[0] / total, 0.47, 0.53);
					Assert.InRange(counts[1] / total, 0.27, 0.33);
					Assert.InRange(counts[2] / total, 0.17, 0.23);
				}
			}
		}

		[Fact]
		public void HitTestingFindsAPointRightAfterRandomLocationsAreTurnedOn()
		{
			// The mouse can reach the chart before it is painted again.
			DravoTec.WinForms.Tests.LicensedChart.Enter();
			using (ChartHost host = new ChartHost(500, 400))
			{
				TreeMap tm = Setup(host.Chart, TreeMapLayout.Squarified, 50, 30, 20);
				System.Windows.Forms.Application.DoEvents();
				tm.RandomLocations = true;
				Assert.InRange(host.Chart.HitTest(250, 200, true).Point, 0, 2);
			}
		}

		[Fact]
		public void EachSeriesDrawsAllItsPointsInItsOwnCell()
		{
			// Two series are drawn side by side, each a tree map of its own values.
			DravoTec.WinForms.Tests.LicensedChart.Enter();
			double[][] values = { new double[] { 50, 30, 20 }, new double[] { 20, 30, 50 } };
			using (ChartHost host = new ChartHost(500, 400))
			{
				Setup(host.Chart, TreeMapLayout.Squarified, values[0]);
				host.Chart.Data.Series = 2;
				for (int s = 0; s < 2; s++)
					for (int i = 0; i < 3; i++)
					{
						host.Chart.Data[s, i] = values[s][i];
						host.Chart.Points[s, i].Color = Colors[3 * s + i];
					}
				using (Bitmap bitmap = host.Render())
				{
					int[] counts = CountColors(bitmap, 6);
					for (int s = 0; s < 2; s++)
					{
						double total = counts[3 * s] + counts[3 * s + 1] + counts[3 * s + 2];
						for (int i = 0; i < 3; i++)
							Assert.InRange(counts[3 * s + i] / total, values[s][i] / 100 - 0.03, values[s][i] / 100 + 0.03);
					}
				}
			}
		}
	}
}
