using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Maps;
using DravoTec.WinForms.Tests;

namespace DravoTec.WinForms.Maps.Tests
{
	/// <summary>
	/// A chart on a shown form with a Map attached (map.Chart = chart), behind the chart's licence
	/// check through LicensedChart.Enter (test code only), and a folder of the test's own maps.
	/// </summary>
	internal sealed class MapHost : IDisposable
	{
		/// <summary>
		/// Two regions, West and East, each holding two sub-regions (A, B and C, D): detail level
		/// 0 shows West and East, level 1 the four sub-regions. The map is 400 x 200 points.
		/// </summary>
		public const string NestedSvg = @"<?xml version=""1.0"" encoding=""utf-8""?>
<svg xmlns=""http://www.w3.org/2000/svg"" viewBox=""0 0 400 200"">
  <g style=""font-family:Arial;font-size:10"">
    <g id=""West"">
      <g>
        <g id=""A""><path d=""M10 10 H190 V95 H10 z"" style=""fill:#FF0000""/><text transform=""matrix(1 0 0 1 100 50)""><tspan x=""0"" y=""0"">A</tspan></text></g>
        <g id=""B""><path d=""M10 105 H190 V190 H10 z"" style=""fill:#00FF00""/><text transform=""matrix(1 0 0 1 100 150)""><tspan x=""0"" y=""0"">B</tspan></text></g>
      </g>
      <text transform=""matrix(1 0 0 1 100 100)""><tspan x=""0"" y=""0"">West</tspan></text>
    </g>
    <g id=""East"">
      <g>
        <g id=""C""><path d=""M210 10 H390 V95 H210 z"" style=""fill:#0000FF""/><text transform=""matrix(1 0 0 1 300 50)""><tspan x=""0"" y=""0"">C</tspan></text></g>
        <g id=""D""><path d=""M210 105 H390 V190 H210 z"" style=""fill:#FFFF00""/><text transform=""matrix(1 0 0 1 300 150)""><tspan x=""0"" y=""0"">D</tspan></text></g>
      </g>
      <text transform=""matrix(1 0 0 1 300 100)""><tspan x=""0"" y=""0"">East</tspan></text>
    </g>
  </g>
</svg>";

		public static readonly Color Series0 = Color.FromArgb(200, 0, 0);
		public static readonly Color Series1 = Color.FromArgb(0, 0, 200);

		private readonly Form form;

		public MapHost()
		{
			LicensedChart.Enter();
			Folder = Path.Combine(Path.GetTempPath(), "maps-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			form = new Form();
			form.ClientSize = new Size(600, 400);
			Chart = new Chart();
			Chart.Dock = DockStyle.Fill;
			form.Controls.Add(Chart);
			form.Show();
			Map = new Map();
			Map.Chart = Chart;
			Map.MapSourceBasePath = Folder;
		}

		public Chart Chart { get; private set; }
		public Map Map { get; private set; }
		public string Folder { get; private set; }

		public string Write(string name, string text)
		{
			string path = Path.Combine(Folder, name);
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>
		/// Two series over the four sub-regions: A (1, 4), B (5, 1), C (3, 2), D (4, 9). West sums
		/// to (6, 5) and is won by series 0, East to (7, 11) and is won by series 1.
		/// </summary>
		public void SetData(params string[] labels)
		{
			if (labels.Length == 0)
				labels = new string[] { "A", "B", "C", "D" };
			double[] s0 = { 1, 5, 3, 4 };
			double[] s1 = { 4, 1, 2, 9 };
			Chart.Data.Series = 2;
			Chart.Data.Points = labels.Length;
			for (int i = 0; i < labels.Length; i++)
			{
				Chart.AxisX.Labels[i] = labels[i];
				Chart.Data[0, i] = s0[i];
				Chart.Data[1, i] = s1[i];
			}
			Chart.Series[0].Color = Series0;
			Chart.Series[1].Color = Series1;
		}

		/// <summary>Loads the nested test map with the test data.</summary>
		public void LoadNested()
		{
			Write("nested.svg", NestedSvg);
			SetData();
			Map.MapSource = "nested.svg";
		}

		/// <summary>The chart as the chart itself exports it (FileFormat.Bitmap).</summary>
		public Bitmap Render()
		{
			MemoryStream stream = new MemoryStream();
			Chart.Export(FileFormat.Bitmap, stream);
			stream.Position = 0;
			return new Bitmap(stream);
		}

		public static int Count(Bitmap bitmap, Color color)
		{
			int argb = color.ToArgb();
			int n = 0;
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					if (bitmap.GetPixel(x, y).ToArgb() == argb)
						n++;
			return n;
		}

		/// <summary>Mean x and y of the pixels of the colour (-1 when there are none).</summary>
		public static PointF Centre(Bitmap bitmap, Color color)
		{
			int argb = color.ToArgb();
			long sx = 0, sy = 0, n = 0;
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					if (bitmap.GetPixel(x, y).ToArgb() == argb)
					{
						sx += x;
						sy += y;
						n++;
					}
			return n == 0 ? new PointF(-1, -1) : new PointF((float)sx / n, (float)sy / n);
		}

		public void Dispose()
		{
			form.Close();
			form.Dispose();
			LicensedChart.Leave();
			try { Directory.Delete(Folder, true); } catch (IOException) { }
		}
	}
}
