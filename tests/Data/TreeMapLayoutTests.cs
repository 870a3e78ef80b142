using System;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Data.Tests
{
	/// <summary>
	/// The TreeMap layout arithmetic: the gallery's Paint driven as the series painter drives it
	/// (TreeMapPainter), on the chart's own data values, and the areas it fills counted.
	/// </summary>
	public class TreeMapLayoutTests
	{
		private static Chart NewChart(params double[] values)
		{
			Chart.SetLicenseString(string.Empty);
			Chart chart = new Chart();
			chart.Data.Series = 1;
			chart.Data.Points = values.Length;
			for (int i = 0; i < values.Length; i++)
				chart.Data[0, i] = values[i];
			return chart;
		}

		/// <summary>Paints the values into a plot rectangle at (10,10) and returns each point's
		/// pixel count and box.</summary>
		private static int[] Paint(TreeMap tm, int width, int height, out Rectangle[] bounds, params double[] values)
		{
			return Paint(tm, false, width, height, out bounds, values);
		}

		/// <summary>With detecting, Paint runs as a hit test runs it; the painter reports no hit,
		/// so every point is drawn.</summary>
		private static int[] Paint(TreeMap tm, bool detecting, int width, int height, out Rectangle[] bounds, double[] values)
		{
			using (Chart chart = NewChart(values))
			using (Bitmap bitmap = new Bitmap(width + 20, height + 20))
			using (TreeMapPainter painter = new TreeMapPainter((IData)chart.Data, bitmap, new Rectangle(10, 10, width, height)))
			{
				painter.m_bDetecting = detecting;
				int first, total;
				((IGalleryType)tm).Paint(0, painter, out first, out total);
				return painter.CountPixels(values.Length, out bounds);
			}
		}

		private static TreeMap NewTreeMap(TreeMapLayout layout, bool random = false)
		{
			TreeMap tm = new TreeMap();
			tm.Layout = layout;
			tm.RandomLocations = random;
			return tm;
		}

		private static void AssertBox(Rectangle expected, Rectangle actual)
		{
			// The fill covers the slice; its 1-pixel outline takes the left and top edge.
			Assert.InRange(actual.Left, expected.Left, expected.Left + 1);
			Assert.InRange(actual.Top, expected.Top, expected.Top + 1);
			Assert.InRange(actual.Right, expected.Right - 1, expected.Right);
			Assert.InRange(actual.Bottom, expected.Bottom - 1, expected.Bottom);
		}

		private static void AssertProportional(int[] counts, double[] values, double tolerance)
		{
			double pixels = 0, total = 0;
			for (int i = 0; i < values.Length; i++)
			{
				pixels += counts[i];
				total += Math.Abs(values[i]);
			}
			for (int i = 0; i < values.Length; i++)
				Assert.InRange(counts[i] / pixels, Math.Abs(values[i]) / total - tolerance, Math.Abs(values[i]) / total + tolerance);
		}

		[Fact]
		public void NaiveSlicesAcrossTheLongerSideOfWhatIsLeft()
		{
			// 400x300: 50 of 100 takes half the width; 30 of the 50 left takes 60% of the height
			// of the remaining 200x300; the last point takes the rest.
			Rectangle[] boxes;
			Paint(NewTreeMap(TreeMapLayout.Naive), 400, 300, out boxes, 50, 30, 20);
			AssertBox(new Rectangle(10, 10, 200, 300), boxes[0]);
			AssertBox(new Rectangle(210, 10, 200, 180), boxes[1]);
			AssertBox(new Rectangle(210, 190, 200, 120), boxes[2]);
		}

		[Fact]
		public void SquarifiedRowsKeepTheRectanglesNearSquare()
		{
			// 600x400 holding 6,6,4,3,2,2,1 (10000 px² per unit): the first row runs along the
			// 400 px side. 6 alone would be 150x400 (ratio 2.67); with the second 6 the row is 300
			// thick and each is 300x200 (1.5); adding 4 would make the worst 2.67 again, so the
			// row stops at two.
			double[] values = { 6, 6, 4, 3, 2, 2, 1 };
			Rectangle[] boxes;
			int[] counts = Paint(NewTreeMap(TreeMapLayout.Squarified), 600, 400, out boxes, values);
			AssertBox(new Rectangle(10, 10, 300, 200), boxes[0]);
			AssertBox(new Rectangle(10, 210, 300, 200), boxes[1]);
			AssertProportional(counts, values, 0.01);
			for (int i = 0; i < values.Length; i++)
			{
				double aspect = Math.Max((double)boxes[i].Width / boxes[i].Height, (double)boxes[i].Height / boxes[i].Width);
				Assert.True(aspect < 3, "point " + i + " is " + boxes[i]);
			}
		}

		[Fact]
		public void SquarifiedLastPointSharingARowGetsItsShare()
		{
			// 200x100: 50 fills the left square; 25 and 25 share the last row, side by side.
			Rectangle[] boxes;
			int[] counts = Paint(NewTreeMap(TreeMapLayout.Squarified), 200, 100, out boxes, 50, 25, 25);
			AssertBox(new Rectangle(10, 10, 100, 100), boxes[0]);
			AssertBox(new Rectangle(110, 10, 50, 100), boxes[1]);
			AssertBox(new Rectangle(160, 10, 50, 100), boxes[2]);
		}

		[Theory]
		[InlineData(TreeMapLayout.Naive, false)]
		[InlineData(TreeMapLayout.Squarified, false)]
		[InlineData(TreeMapLayout.Naive, true)]
		[InlineData(TreeMapLayout.Squarified, true)]
		public void AreasAreProportionalAndFillThePlot(TreeMapLayout layout, bool random)
		{
			double[] values = { 12, 7, 30, 5, 18, 9, 11, 8 };
			Rectangle[] boxes;
			int[] counts = Paint(NewTreeMap(layout, random), 500, 350, out boxes, values);
			AssertProportional(counts, values, 0.012);
			int pixels = 0;
			foreach (int c in counts)
				pixels += c;
			// Only the outlines are not filled.
			Assert.True(pixels > 500 * 350 * 0.95, "filled " + pixels);
		}

		[Theory]
		[InlineData(TreeMapLayout.Naive)]
		[InlineData(TreeMapLayout.Squarified)]
		public void EmptyAndHiddenPointsTakeNoAreaAndTheRestStillDraw(TreeMapLayout layout)
		{
			double[] values = { 40, 0, 30, DataValues.Hidden, 30 };
			Rectangle[] boxes;
			int[] counts = Paint(NewTreeMap(layout), 400, 300, out boxes, values);
			Assert.Equal(0, counts[1]);
			Assert.Equal(0, counts[3]);
			AssertProportional(new[] { counts[0], counts[2], counts[4] }, new double[] { 40, 30, 30 }, 0.01);
		}

		[Theory]
		[InlineData(TreeMapLayout.Naive)]
		[InlineData(TreeMapLayout.Squarified)]
		public void NegativeValuesAreSizedByTheirMagnitude(TreeMapLayout layout)
		{
			double[] values = { 50, -30, 20 };
			Rectangle[] boxes;
			int[] counts = Paint(NewTreeMap(layout), 400, 300, out boxes, values);
			AssertProportional(counts, values, 0.01);
		}

		[Fact]
		public void HitTestingFindsEachPointWhereItIsPainted()
		{
			// 0.1, 0.2 and 0.3 leave the last point a share just below 1 in floating point: it is
			// still given all that is left, in the hit test as in the paint.
			double[] values = { 0.1, 0.2, 0.3 };
			Rectangle[] painted, detected;
			Paint(NewTreeMap(TreeMapLayout.Naive), 400, 300, out painted, values);
			Paint(NewTreeMap(TreeMapLayout.Naive), true, 400, 300, out detected, values);
			Assert.Equal(painted, detected);
		}

		[Fact]
		public void GalleryContract()
		{
			TreeMap tm = new TreeMap();
			Assert.Equal(TreeMapLayout.Squarified, tm.Layout);
			Assert.False(tm.RandomLocations);
			IGalleryType gallery = tm;
			Assert.Equal(1, gallery.GetNumSeries(5));
			Assert.Equal(1, gallery.GetAttr(0, GalleryAttribute.BarOuterGap, null, null));
			Assert.Null(gallery.GetAttr(0, GalleryAttribute.InfoString, null, null));
			Assert.Equal("Squarified Trees", ((IExtensionX)tm).ExtensionInfo.Name);
		}
	}
}
