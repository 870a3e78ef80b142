using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests.Core
{
	public class ScratchTests
	{
		[Fact]
		public void Dialog()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				Timer t = new Timer(); t.Interval = 800;
				string seen = "";
				t.Tick += delegate {
					foreach (Form f in Application.OpenForms) if (f.Modal) { seen += f.GetType().Name + ";"; DumpCombos(f, ref seen); f.Close(); }
				};
				t.Start();
				for (int page = 0; page < 3; page++)
				{
					try { ((IAmbient)host.Chart).ShowPropertiesDialog(null, page); Console.WriteLine("page " + page + " ok"); }
					catch (Exception e) { Console.WriteLine("page " + page + ": " + e); }
				}
				t.Stop();
				Console.WriteLine("seen " + seen);
			}
		}
		static void DumpCombos(Control c, ref string seen)
		{
			foreach (Control k in c.Controls) { if (k is ComboBox) seen += k.Name + "=" + ((ComboBox)k).Items.Count + "/" + ((ComboBox)k).SelectedIndex + ","; DumpCombos(k, ref seen); }
		}
	}
}
