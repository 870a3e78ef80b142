using System;
using System.ComponentModel;
using DravoTec.WinForms.Statistical;
using Xunit;

namespace DravoTec.WinForms.Tests.Statistical
{
	/// <summary>The extension's own licence check and its toolbar button.</summary>
	public class ExtensionTests
	{
		[Fact]
		public void AttachingWithoutALicenceEntryThrows()
		{
			// The chart's own check is passed (test code); the shared checker has no entry for
			// "Statistical", so attaching the extension to a shown chart is refused.
			LicensedChart.Enter();
			System.Windows.Forms.Form form = new System.Windows.Forms.Form();
			try
			{
				Chart chart = new Chart();
				form.Controls.Add(chart);
				form.Show();
				Statistics statistics = new Statistics();
				Assert.Throws<LicenseException>(() => statistics.Chart = chart);
			}
			finally
			{
				form.Close();
				form.Dispose();
				LicensedChart.Leave();
			}
		}

		[Fact]
		public void ToolbarButtonForTheLegendBox()
		{
			using (StatisticsHost host = new StatisticsHost(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }))
			{
				// Once the chart has its commands, the extension adds its command and toolbar button.
				CommandCollection commands = host.Chart.Commands;
				int id = host.Statistics.GetCommandID(StatisticsCommandId.LegendBox);
				Assert.NotEqual(0, id);
				bool found = false;
				for (int i = 0; i < host.Chart.ToolBar.Length; i++)
					if (host.Chart.ToolBar[i].CommandId == id)
						found = true;
				Assert.True(found, "toolbar item " + id);
				Assert.Equal("Statistics Legend", commands[id].Text);
			}
		}
	}
}
