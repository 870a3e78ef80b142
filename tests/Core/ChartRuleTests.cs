using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests.Core
{
	/// <summary>
	/// What the jobs rest on: a chart saved and read back (binary and XML) holds the same, an
	/// extension that paints with the chart takes part in its painting, and a chart taken out of its
	/// container and put back tells its ParentChanged subscribers.
	/// </summary>
	public class ChartRuleTests
	{
		private static readonly Color Red = Color.FromArgb(220, 20, 20);

		private static void Fill(Chart chart)
		{
			chart.Data.Series = 2;
			chart.Data.Points = 3;
			double[,] values = { { 10, 20, 40 }, { 15, 25, 35 } };
			for (int s = 0; s < 2; s++)
				for (int p = 0; p < 3; p++)
					chart.Data[s, p] = values[s, p];
			chart.Gallery = Gallery.Bar;
			chart.Series[0].Text = "North";
			chart.Series[1].Text = "South";
			chart.Series[0].Color = Red;
			chart.AxisX.Labels[1] = "Q2";
			chart.AxisY.Max = 50;
			chart.AllSeries.PointLabels.Offset = new Point(3, 4);
			Title title = new Title();
			title.Text = "Sales";
			chart.Titles.Add(title);
		}

		private static void AssertSame(Chart expected, Chart actual)
		{
			Assert.Equal(expected.Data.Series, actual.Data.Series);
			Assert.Equal(expected.Data.Points, actual.Data.Points);
			for (int s = 0; s < expected.Data.Series; s++)
				for (int p = 0; p < expected.Data.Points; p++)
					Assert.Equal(expected.Data[s, p], actual.Data[s, p]);
			Assert.Equal(Gallery.Bar, actual.Gallery);
			Assert.Equal("North", actual.Series[0].Text);
			Assert.Equal("South", actual.Series[1].Text);
			Assert.Equal(Red.ToArgb(), actual.Series[0].Color.ToArgb());
			Assert.Equal("Q2", actual.AxisX.Labels[1]);
			Assert.Equal(50, actual.AxisY.Max);
			Assert.Equal(new Point(3, 4), actual.AllSeries.PointLabels.Offset);
			Assert.Equal(1, actual.Titles.Count);
			Assert.Equal("Sales", actual.Titles[0].Text);
		}

		private static void RoundTrip(FileFormat format)
		{
			MemoryStream stream = new MemoryStream();
			using (CoreChartHost source = new CoreChartHost())
			{
				Fill(source.Chart);
				source.Chart.Export(format, stream);
				stream.Position = 0;
				using (CoreChartHost target = new CoreChartHost())
				{
					target.Chart.Import(format, stream);
					AssertSame(source.Chart, target.Chart);
					// And it draws the same.
					using (Bitmap a = source.Render())
					using (Bitmap b = target.Render())
					{
						int differing = 0;
						for (int y = 0; y < a.Height; y += 2)
							for (int x = 0; x < a.Width; x += 2)
								if (a.GetPixel(x, y).ToArgb() != b.GetPixel(x, y).ToArgb())
									differing++;
						Assert.True(differing == 0, differing + " pixels differ");
					}
				}
			}
		}

		[Fact]
		public void BinaryExportReadsBackIntoAnEqualChart()
		{
			RoundTrip(FileFormat.Binary);
		}

		[Fact]
		public void XmlExportReadsBackTheChartsSettings()
		{
			MemoryStream stream = new MemoryStream();
			using (CoreChartHost source = new CoreChartHost())
			{
				Fill(source.Chart);
				source.Chart.Export(FileFormat.Xml, stream);
			}
			// One well-formed document with one root.
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			document.Load(new MemoryStream(stream.ToArray()));
			Assert.Equal("CFX7", document.DocumentElement.Name);
			stream.Position = 0;
			using (CoreChartHost target = new CoreChartHost())
			{
				// The XML file is the settings file (the code reads and writes it without the
				// data): the look and texts come back.
				target.Chart.Import(FileFormat.Xml, stream);
				Chart actual = target.Chart;
				Assert.Equal(Gallery.Bar, actual.Gallery);
				Assert.Equal("North", actual.Series[0].Text);
				Assert.Equal("South", actual.Series[1].Text);
				Assert.Equal(Red.ToArgb(), actual.Series[0].Color.ToArgb());
				Assert.Equal(50, actual.AxisY.Max);
				Assert.Equal(new Point(3, 4), actual.AllSeries.PointLabels.Offset);
				Assert.Equal(1, actual.Titles.Count);
				Assert.Equal("Sales", actual.Titles[0].Text);
			}
		}

		[Fact]
		public void XmlExportUnderACommaCultureReadsBackItsFractions()
		{
			MemoryStream stream = new MemoryStream();
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			using (CoreChartHost source = new CoreChartHost())
			{
				Fill(source.Chart);
				source.Chart.AxisY.Min = 1.5;
				source.Chart.AxisY.Max = 47.25;
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
				try
				{
					source.Chart.Export(FileFormat.Xml, stream);
				}
				finally
				{
					System.Threading.Thread.CurrentThread.CurrentCulture = culture;
				}
			}
			stream.Position = 0;
			using (CoreChartHost target = new CoreChartHost())
			{
				target.Chart.Import(FileFormat.Xml, stream);
				Assert.Equal(1.5, target.Chart.AxisY.Min);
				Assert.Equal(47.25, target.Chart.AxisY.Max);
			}
		}

		/// <summary>An extension that paints a mark after the series and counts its calls.</summary>
		private sealed class MarkExtension : IPaintX
		{
			public readonly List<string> Calls = new List<string>();
			public static readonly Color Mark = Color.FromArgb(200, 0, 200);

			public bool PaintBackground(IGraphicsEx gx, Rectangle rect, bool is3D, int index, int total)
			{
				Calls.Add("Background");
				return false;
			}

			public bool PaintBefore(IGraphicsEx gx, Rectangle rect, bool is3D, int index, int total)
			{
				Calls.Add("Before");
				return false;
			}

			public bool PaintAfter(IGraphicsEx gx, Rectangle rect, bool is3D, int index, int total)
			{
				Calls.Add("After");
				using (Brush brush = new SolidBrush(Mark))
					gx.FillRectangle(brush, rect.Left + rect.Width / 2 - 10, rect.Top + rect.Height / 2 - 10, 20, 20);
				return false;
			}

			public bool PaintRecalc(IGraphicsEx gx, Rectangle rect, bool is3D)
			{
				Calls.Add("Recalc");
				return false;
			}
		}

		[Fact]
		public void TakingTheChartOutOfItsFormAndBackRaisesParentChanged()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				int raised = 0;
				System.Windows.Forms.Control form = host.Chart.Parent;
				host.Chart.ParentChanged += delegate { raised++; };
				form.Controls.Remove(host.Chart);
				form.Controls.Add(host.Chart);
				Assert.Equal(2, raised);
			}
		}

		[Fact]
		public void AnAttachedPaintExtensionPaintsWithTheChart()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.Series[0].Color = Red;
				MarkExtension extension = new MarkExtension();
				host.Chart.Extensions.Add(extension);
				using (Bitmap bitmap = host.Render())
				{
					Assert.Contains("Before", extension.Calls);
					Assert.Contains("After", extension.Calls);
					Assert.True(extension.Calls.IndexOf("Before") < extension.Calls.LastIndexOf("After"));
					// The series are still drawn, with the extension's mark over them.
					Assert.True(Pixels.Count(bitmap, Red) > 500, "the bars");
					Rectangle mark = Pixels.Bounds(bitmap, MarkExtension.Mark, 4);
					Assert.Equal(new Size(20, 20), mark.Size);
				}
			}
		}

		[Fact]
		public void CommandsFromTheCommandTableChangeTheChart()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				Chart chart = host.Chart;
				ICommandCollection commands = chart.Commands;
				// The gallery selector lists the built-in galleries; choosing Bar (a radio item).
				Command gallery = chart.Commands[CommandId.Gallery];
				int barId = (int)CommandId.Line + (int)Gallery.Bar - 1;
				Assert.Contains(barId, gallery.SubCommands.Cast<int>());
				int bar = commands.GetCommandIndexFromID(barId);
				commands.PushCommand(null, bar, commands.GetCommandFromIndex(bar), true, null);
				Assert.Equal(Gallery.Bar, chart.Gallery);
				// Stacked is the second item of the stacking radio group.
				int stacked = commands.GetCommandIndexFromID((int)CommandId.StackedNo + 1);
				commands.PushCommand(null, stacked, commands.GetCommandFromIndex(stacked), true, null);
				Assert.Equal(Stacked.Normal, chart.AllSeries.Stacked);
				// The legend box command toggles the legend.
				bool legend = chart.LegendBox.Visible;
				int legendIndex = commands.GetCommandIndexFromID((int)CommandId.LegendBox);
				commands.PushCommand(null, legendIndex, commands.GetCommandFromIndex(legendIndex), true, null);
				Assert.Equal(!legend, chart.LegendBox.Visible);
			}
		}

		[Fact]
		public void AZoomBoxKeepsItsViewWhenTheMouseMovesBeforeThePaint()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(Enumerable.Range(1, 20).Select(i => (double)i).ToArray());
				host.Chart.Zoom = true;
				Tests.Interaction.User.Settle();
				System.Windows.Forms.Control surface = Tests.Interaction.User.Surface(host.Chart);
				Point from = new Point(surface.Width * 2 / 5, 60), to = new Point(surface.Width * 3 / 5, 120);
				Tests.Interaction.User.Mouse(surface, "OnMouseDown", System.Windows.Forms.MouseButtons.Left, from);
				Tests.Interaction.User.Mouse(surface, "OnMouseMove", System.Windows.Forms.MouseButtons.Left, to, 0);
				Tests.Interaction.User.Mouse(surface, "OnMouseUp", System.Windows.Forms.MouseButtons.Left, to);
				// Mono sends a plain move at the release point before the paint.
				Tests.Interaction.User.Mouse(surface, "OnMouseMove", System.Windows.Forms.MouseButtons.None, to, 0);
				Tests.Interaction.User.Settle();
				double min, max;
				host.Chart.AxisX.GetScrollView(out min, out max);
				Assert.True(max - min < 10, "the painted view holds the dragged part: " + min + ".." + max);
			}
		}

		[Fact]
		public void AggressiveAllocationTakesAValueFarBeyondThePointsHeld()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.Chart.Data.AggressiveAllocation = true;
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Data[0, 999] = 7;
				Assert.Equal(1000, host.Chart.Data.Points);
				Assert.Equal(7, host.Chart.Data[0, 999]);
				Assert.Equal(40, host.Chart.Data[0, 2]);
			}
		}
	}
}
