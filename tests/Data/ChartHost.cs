using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Data.Tests
{
	/// <summary>
	/// A chart on a shown form, created through the code's own keyless path: Chart.SetLicenseString
	/// installs the evaluation checker, as the wizard's preview does. Disposing closes the form.
	/// </summary>
	internal sealed class ChartHost : IDisposable
	{
		private readonly Form form;

		public ChartHost(int width = 400, int height = 300)
		{
			Chart.SetLicenseString(string.Empty);
			form = new Form();
			form.ClientSize = new Size(width, height);
			Chart = new Chart();
			Chart.Dock = DockStyle.Fill;
			form.Controls.Add(Chart);
			form.Show();
		}

		public Chart Chart { get; private set; }

		/// <summary>The chart as the chart itself exports it (FileFormat.Bitmap).</summary>
		public Bitmap Render()
		{
			MemoryStream stream = new MemoryStream();
			Chart.Export(FileFormat.Bitmap, stream);
			stream.Position = 0;
			return new Bitmap(stream);
		}

		public void Dispose()
		{
			form.Close();
			form.Dispose();
			// Under Mono a close left in the queue otherwise reaches the next form made.
			Application.DoEvents();
		}
	}
}
