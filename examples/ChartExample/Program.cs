using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace ChartExample
{
	/// <summary>
	/// ChartExample [gallery] [output.png] [values]: a chart of the example's quarterly figures (or
	/// of the values given, numbers split by ',' within a series and ';' between series) in the
	/// gallery named (Lines when none). With an output path the chart is written to that file;
	/// otherwise it is shown in a window.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			string values = args.Length > 2 ? args[2] : "12,19,15,24;8,11,17,13";
			string[] series = values.Split(';');

			// The code's own path without a key: the evaluation checker.
			Chart.SetLicenseString(string.Empty);
			Form form = new Form();
			form.Text = "Chart example";
			form.ClientSize = new Size(640, 420);
			Chart chart = new Chart();
			chart.Dock = DockStyle.Fill;
			if (args.Length > 0)
				chart.Gallery = (Gallery)Enum.Parse(typeof(Gallery), args[0], true);

			chart.Data.Series = series.Length;
			chart.Data.Points = series[0].Split(',').Length;
			for (int s = 0; s < series.Length; s++)
			{
				string[] numbers = series[s].Split(',');
				for (int p = 0; p < numbers.Length && p < chart.Data.Points; p++)
					chart.Data[s, p] = double.Parse(numbers[p], CultureInfo.InvariantCulture);
				chart.Series[s].Text = "Series " + (s + 1);
			}
			for (int p = 0; p < chart.Data.Points; p++)
				chart.Data.Labels[p] = "Q" + (p + 1);
			Title title = new Title();
			title.Text = "Quarterly figures";
			chart.Titles.Add(title);
			form.Controls.Add(chart);

			if (args.Length > 1)
			{
				form.Show();
				Application.DoEvents();
				chart.Export(args[1]);
				form.Close();
				return;
			}
			Application.Run(form);
		}
	}
}
