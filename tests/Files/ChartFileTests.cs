using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Files
{
	/// <summary>
	/// The chart's file jobs as a program calls them: Export/Import in each FileFormat, the
	/// template, pictures, the clipboard and the printer.
	/// </summary>
	public class ChartFileTests
	{
		private static readonly Color Red = Color.FromArgb(220, 20, 20);
		private static readonly Color Blue = Color.FromArgb(20, 40, 220);

		/// <summary>A bar chart of two series with its own colours and title.</summary>
		private static void Fill(CoreChartHost host)
		{
			host.SetData(new double[] { 10, 20, 40 }, new double[] { 5, 15, 25 });
			host.Chart.Gallery = Gallery.Bar;
			host.Chart.Series[0].Color = Red;
			host.Chart.Series[1].Color = Blue;
			host.Chart.Titles.Add(new Title());
			host.Chart.Titles[0].Text = "Sales";
			host.Chart.Series[0].Text = "North";
			host.Chart.Series[1].Text = "South";
			host.Chart.LegendBox.Visible = false;
		}

		private static MemoryStream Exported(Chart chart, FileFormat format)
		{
			MemoryStream stream = new MemoryStream();
			chart.Export(format, stream);
			return new MemoryStream(stream.ToArray());
		}

		[Fact]
		public void ADataOnlyImportTakesTheDataAndKeepsTheChartsLooks()
		{
			MemoryStream file;
			using (CoreChartHost other = new CoreChartHost())
			{
				other.SetData(new double[] { 1, 2, 3 }, new double[] { 4, 5, 6 });
				other.Chart.FileContents = FileContents.Data;
				file = Exported(other.Chart, FileFormat.Binary);
			}
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				host.Chart.AllSeries.MarkerSize = 7;
				host.Chart.Import(FileFormat.Binary, file);
				Assert.Equal(1, host.Chart.Data[0, 0]);
				Assert.Equal(Gallery.Bar, host.Chart.Gallery);
				Assert.Equal(7, host.Chart.AllSeries.MarkerSize);
				Assert.Equal(Red, host.Chart.Series[0].Color);
			}
		}

		[Fact]
		public void BinaryExportImportsIntoANewChartWithDataAndLooks()
		{
			MemoryStream file;
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				file = Exported(host.Chart, FileFormat.Binary);
			}
			using (CoreChartHost host = new CoreChartHost())
			{
				host.Chart.Import(FileFormat.Binary, file);
				Assert.Equal(2, host.Chart.Data.Series);
				Assert.Equal(3, host.Chart.Data.Points);
				Assert.Equal(40, host.Chart.Data[0, 2]);
				Assert.Equal(15, host.Chart.Data[1, 1]);
				Assert.Equal(Gallery.Bar, host.Chart.Gallery);
				Assert.Equal(Red.ToArgb(), host.Chart.Series[0].Color.ToArgb());
				Assert.Equal("Sales", host.Chart.Titles[0].Text);
				using (Bitmap bitmap = host.Render())
					Assert.Equal(3, Pixels.Columns(bitmap, Blue).Count);
			}
		}

		[Fact]
		public void SerializedChartComesBackWithItsData()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				BinaryFormatter formatter = new BinaryFormatter();
				MemoryStream stream = new MemoryStream();
				formatter.Serialize(stream, host.Chart);
				stream.Position = 0;
				using (Chart copy = (Chart)formatter.Deserialize(stream))
				{
					Assert.Equal(3, copy.Data.Points);
					Assert.Equal(25, copy.Data[1, 2]);
					Assert.Equal(Gallery.Bar, copy.Gallery);
					Assert.Equal("South", copy.Series[1].Text);
				}
			}
		}

		/// <summary>A chart whose printer was used (its margins set, as Page Setup does) opens again from binary, margins and all.</summary>
		[Fact]
		public void BinaryExportOfAChartWithItsPrinterKeepsTheMargins()
		{
			MemoryStream file;
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				host.Chart.Printer.Margins = new System.Drawing.Printing.Margins(20, 30, 40, 60);
				file = Exported(host.Chart, FileFormat.Binary);
			}
			using (CoreChartHost host = new CoreChartHost())
			{
				host.Chart.Import(FileFormat.Binary, file);
				Assert.Equal(new System.Drawing.Printing.Margins(20, 30, 40, 60), host.Chart.Printer.Margins);
				Assert.Equal("Sales", host.Chart.Titles[0].Text);
			}
		}

		[Fact]
		public void XmlExportImportsTheSettingsIntoANewChart()
		{
			MemoryStream file;
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				host.Chart.Border = new SimpleBorder(SimpleBorderType.Color, Color.Empty);
				file = Exported(host.Chart, FileFormat.Xml);
			}
			string xml = new StreamReader(new MemoryStream(file.ToArray())).ReadToEnd();
			Assert.Contains("<CFX7>", xml);
			using (CoreChartHost host = new CoreChartHost())
			{
				host.Chart.Import(FileFormat.Xml, file);
				Assert.Equal(Gallery.Bar, host.Chart.Gallery);
				Assert.Equal(Red.ToArgb(), host.Chart.Series[0].Color.ToArgb());
				Assert.Equal(Blue.ToArgb(), host.Chart.Series[1].Color.ToArgb());
				Assert.Equal("Sales", host.Chart.Titles[0].Text);
				Assert.IsType<SimpleBorder>(host.Chart.Border);
			}
		}

		[Fact]
		public void BinaryTemplateCarriesTheLooksButNotTheData()
		{
			MemoryStream file;
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				file = Exported(host.Chart, FileFormat.BinaryTemplate);
			}
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 7, 8, 9, 10 });
				host.Chart.Import(FileFormat.BinaryTemplate, file);
				Assert.Equal(4, host.Chart.Data.Points);
				Assert.Equal(9, host.Chart.Data[0, 2]);
				Assert.Equal(Gallery.Bar, host.Chart.Gallery);
				Assert.Equal(Red.ToArgb(), host.Chart.Series[0].Color.ToArgb());
			}
		}

		[Fact]
		public void TextExportHoldsTheDataAndImportsBack()
		{
			MemoryStream file;
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				file = Exported(host.Chart, FileFormat.Text);
			}
			string text = new StreamReader(new MemoryStream(file.ToArray())).ReadToEnd();
			string[] lines = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			Assert.Contains(lines, l => l.Contains("40") && l.Contains("25"));
			using (CoreChartHost host = new CoreChartHost())
			{
				host.Chart.Import(FileFormat.Text, file);
				Assert.Equal(2, host.Chart.Data.Series);
				Assert.Equal(3, host.Chart.Data.Points);
				Assert.Equal(40, host.Chart.Data[0, 2]);
				Assert.Equal(25, host.Chart.Data[1, 2]);
			}
		}

		[Fact]
		public void BitmapIsOfTheExportSizeAndShowsTheBars()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				host.Chart.ExportImageSize = new Size(320, 200);
				using (Bitmap bitmap = host.Chart.CreateBitmap(null))
				{
					Assert.Equal(new Size(320, 200), bitmap.Size);
					Assert.Equal(3, Pixels.Columns(bitmap, Red).Count);
				}
				// Each picture file is in the format its name asks for.
				foreach (ImageFormat format in new[] { ImageFormat.Png, ImageFormat.Bmp, ImageFormat.Jpeg })
				{
					string path = Path.Combine(Path.GetTempPath(), "files-test-" + Guid.NewGuid().ToString("N") + (format == ImageFormat.Jpeg ? ".jpg" : "." + format.ToString().ToLowerInvariant()));
					try
					{
						host.Chart.Export(path);
						using (Bitmap saved = new Bitmap(path))
						{
							Assert.Equal(format.Guid, saved.RawFormat.Guid);
							Assert.Equal(new Size(320, 200), saved.Size);
							Assert.Equal(3, Pixels.Columns(saved, Blue).Count);
						}
					}
					finally
					{
						File.Delete(path);
					}
				}
			}
		}

		[Fact]
		public void ClipboardTakesTheDataAsText()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				string file = new StreamReader(Exported(host.Chart, FileFormat.Text)).ReadToEnd();
				host.Chart.Export(FileFormat.Text);
				// The same table as the text file, and nothing after it.
				Assert.Equal(file, Clipboard.GetText());
			}
		}

		[Fact]
		public void ClipboardRefusesAFileOnlyFormat()
		{
			using (CoreChartHost host = new CoreChartHost())
				Assert.Throws<InvalidEnumArgumentException>(() => host.Chart.Export(FileFormat.Xml));
		}

		[Fact]
		public void ImportRefusesAPictureFormat()
		{
			using (CoreChartHost host = new CoreChartHost())
				Assert.Throws<InvalidEnumArgumentException>(() => host.Chart.Import(FileFormat.Bitmap, new MemoryStream()));
		}

		[Fact]
		public void TruncatedBinaryFileFailsToImport()
		{
			byte[] bytes;
			using (CoreChartHost host = new CoreChartHost())
			{
				Fill(host);
				bytes = Exported(host.Chart, FileFormat.Binary).ToArray();
			}
			using (CoreChartHost host = new CoreChartHost())
			{
				Exception e = Record.Exception(() => host.Chart.Import(FileFormat.Binary, new MemoryStream(bytes, 0, bytes.Length / 2)));
				Assert.IsType<EndOfStreamException>(e);
			}
		}

		[Fact]
		public void PrintPreviewRendersThePage()
		{
			PrintQueue.Ensure();
			foreach (int margin in new[] { 50, 200 })
				using (CoreChartHost host = new CoreChartHost())
				{
					Fill(host);
					host.Chart.LegendBox.Visible = true;
					host.Chart.Printer.Margins = new System.Drawing.Printing.Margins(margin, margin, margin, margin);
					PreviewPrintController controller = new PreviewPrintController();
					host.Chart.Printer.Document.PrintController = controller;
					host.Chart.Printer.Print();
					PreviewPageInfo[] pages = controller.GetPreviewPageInfo();
					Assert.NotEmpty(pages);
					using (Bitmap page = new Bitmap(pages[0].Image))
					{
						// The chart's border line runs along the margins (the preview is in
						// hundredths of an inch, as the margins are); its shadow shows below.
						Rectangle inside = Rectangle.Inflate(new Rectangle(Point.Empty, page.Size), -margin, -margin);
						Rectangle border = Pixels.Bounds(page, Color.FromArgb(150, 150, 150), 2);
						Assert.Equal(inside.Location, border.Location);
						Assert.Equal(inside.Width, border.Width);
						Assert.InRange(border.Bottom, inside.Bottom, inside.Bottom + 4);
						// Nothing of the border (its corners) is drawn above the chart.
						Assert.Equal(page.Width * margin, Pixels.Count(page, Color.White, new Rectangle(0, 0, page.Width, margin)));
						// The three bars and, to their right, the legend's marker, all on the page's chart.
						var red = Pixels.Columns(page, Red);
						Assert.Equal(4, red.Count);
						Assert.True(inside.Contains(Rectangle.Union(red[0], red[3])));
					}
				}
		}
	}
}
