using System;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace DravoTec.Examples.DesignerHost
{
	internal static class Program
	{
		[STAThread]
		static void Main()
		{
			// Charts are created through the chart's own keyless path (the evaluation checker
			// that Chart.SetLicenseString installs), as the wizard's preview does.
			Chart.SetLicenseString(string.Empty);
			Application.EnableVisualStyles();
			Application.Run(new HostForm());
		}
	}
}
