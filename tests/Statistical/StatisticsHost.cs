using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Statistical;

namespace DravoTec.WinForms.Tests.Statistical
{
	/// <summary>
	/// A chart on a shown form with the statistical extension attached as its code does
	/// (statistics.Chart = chart). Tests begin behind both licence checks: the chart's through
	/// LicensedChart, the extension's (IContainerX.CheckExtension("Statistical")) by giving the
	/// shared checker, here among the tests alone and by reflection, an entry for the extension.
	/// Disposing closes the form and puts the checker back.
	/// </summary>
	internal sealed class StatisticsHost : IDisposable
	{
		private readonly Form form;

		public StatisticsHost(params double[][] series)
		{
			LicensedChart.Enter();
			SetExtensionEntry("Statistical=S");
			form = new Form();
			form.ClientSize = new Size(500, 400);
			Chart = new Chart();
			Chart.Dock = DockStyle.Fill;
			form.Controls.Add(Chart);
			form.Show();
			if (series.Length > 0)
				SetData(Chart, series);
			Statistics = new Statistics();
			Statistics.Chart = Chart;
		}

		public Chart Chart { get; private set; }

		public Statistics Statistics { get; private set; }

		/// <summary>Puts one row of values per series into the chart.</summary>
		public static void SetData(Chart chart, double[][] series)
		{
			int points = 0;
			foreach (double[] s in series)
				points = Math.Max(points, s.Length);
			chart.Data.Series = series.Length;
			chart.Data.Points = points;
			for (int s = 0; s < series.Length; s++)
				for (int p = 0; p < points; p++)
					chart.Data[s, p] = p < series[s].Length ? series[s][p] : Chart.Hidden;
		}

		/// <summary>The data the chart paints (the gallery's own store while a statistical gallery is active).</summary>
		public IDataEx PaintedData
		{
			get { return ((IDualData)Chart).Data; }
		}

		/// <summary>The chart as the chart itself exports it (FileFormat.Bitmap).</summary>
		public Bitmap Render()
		{
			MemoryStream stream = new MemoryStream();
			Chart.Export(FileFormat.Bitmap, stream);
			stream.Position = 0;
			return new Bitmap(stream);
		}

		/// <summary>Number of pixels of the bitmap close to the colour.</summary>
		public static int CountPixels(Bitmap bitmap, Color color)
		{
			int count = 0;
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
				{
					Color c = bitmap.GetPixel(x, y);
					if (Math.Abs(c.R - color.R) < 40 && Math.Abs(c.G - color.G) < 40 && Math.Abs(c.B - color.B) < 40)
						count++;
				}
			return count;
		}

		/// <summary>
		/// Number of strongly coloured pixels inside the plot part of the picture (left of the
		/// chart's legend): series, studies and limits are drawn in colour, the frame, grid and
		/// axes in greys.
		/// </summary>
		public static int CountColoured(Bitmap bitmap)
		{
			int count = 0;
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width * 4 / 5; x++)
				{
					Color c = bitmap.GetPixel(x, y);
					int max = Math.Max(c.R, Math.Max(c.G, c.B)), min = Math.Min(c.R, Math.Min(c.G, c.B));
					if (max - min > 80)
						count++;
				}
			return count;
		}

		private static void SetExtensionEntry(string extra)
		{
			Assembly core = typeof(Chart).Assembly;
			Type provider = core.GetType("DravoTec.WinForms.Internal.ChartLicenseProvider", true);
			object checker = provider.GetField("ActiveLicense", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
			checker.GetType().GetField("extraData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(checker, extra);
		}

		public void Dispose()
		{
			Statistics.Chart = null;
			form.Close();
			form.Dispose();
			SetExtensionEntry(null);
			LicensedChart.Leave();
		}
	}
}
