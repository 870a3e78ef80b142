using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Maps;
using Xunit;

namespace DravoTec.WinForms.Maps.Tests
{
	/// <summary>
	/// The licence checks stay in force: without a key the chart takes its keyless path and shows
	/// its licence message instead of the map; the map's own check (IContainerX.CheckExtension
	/// "Maps") rejects only an expired evaluation, so the map still attaches and loads.
	/// </summary>
	public class MapLicenceTests
	{
		[Fact]
		public void WithoutAKeyTheChartShowsItsLicenceMessage()
		{
			string folder = Path.Combine(Path.GetTempPath(), "maps-licence-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "nested.svg"), MapHost.NestedSvg);
			Chart.SetLicenseString(string.Empty);
			using (Form form = new Form())
			{
				form.ClientSize = new Size(600, 400);
				Chart chart = new Chart();
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				form.Show();
				Map map = new Map();
				map.Chart = chart;
				map.MapSourceBasePath = folder;
				map.MapSource = "nested.svg";
				Assert.Equal(1, map.MaxDetailLevel);
				Assert.Same(typeof(MapGallery), chart.GalleryAttributes.GetType());
				chart.Series[0].Color = MapHost.Series0;
				chart.Series[1].Color = MapHost.Series1;
				MemoryStream stream = new MemoryStream();
				chart.Export(FileFormat.Bitmap, stream);
				stream.Position = 0;
				// Only the legend's colour boxes carry the series colours; the regions are not drawn.
				using (Bitmap bitmap = new Bitmap(stream))
					Assert.True(MapHost.Count(bitmap, MapHost.Series0) + MapHost.Count(bitmap, MapHost.Series1) < 1000);
				form.Close();
			}
			Directory.Delete(folder, true);
		}
	}
}
