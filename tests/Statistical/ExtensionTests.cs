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

		[Fact]
		public void TheToolbarButtonShowsAndHidesTheLegendBox()
		{
			using (StatisticsHost host = new StatisticsHost(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }))
			{
				// The toolbar is asked for before the chart's commands exist: it gets them (and the
				// extension's button) and lays out when shown.
				host.Chart.ToolBar.Visible = true;
				host.Chart.Refresh();
				System.Windows.Forms.Application.DoEvents();
				int id = host.Statistics.GetCommandID(StatisticsCommandId.LegendBox);
				ToolBarItem item = null;
				for (int i = 0; i < host.Chart.ToolBar.Length; i++)
					if (host.Chart.ToolBar[i].CommandId == id)
						item = host.Chart.ToolBar[i];
				Assert.NotNull(item);
				Assert.False(item.Rect.IsEmpty, "the button is laid out");
				Assert.True(host.Chart.ToolBar.Length > 5, "the chart's own buttons are there too");

				// The button is enabled by a study added after the commands exist, and a click on
				// it hides and shows the legend box; with the studies cleared it is disabled again.
				System.Windows.Forms.Control bar = Interaction.User.Window(host.Chart.ToolBar);
				System.Drawing.Point button = Interaction.User.Button(host.Chart.ToolBar, (CommandId)id);
				Study mean = host.Statistics.Studies.Add(Analysis.Mean);
				Assert.True(host.Statistics.LegendBox.Visible, "a study shows the legend box");
				Interaction.User.Click(bar, button);
				Assert.False(host.Statistics.LegendBox.Visible, "hidden by the button");
				Interaction.User.Click(bar, button);
				Assert.True(host.Statistics.LegendBox.Visible, "shown");
				host.Statistics.Studies.Clear();
				Assert.False(host.Chart.Commands[id].Enabled, "no studies");
				host.Statistics.Studies.Add(mean);
				DravoTec.WinForms.Internal.ICommandCollection commands = host.Chart.Commands;
				using (System.Drawing.Bitmap bitmap = host.Render())
				{
					int white = StatisticsHost.CountPixels(bitmap, System.Drawing.Color.White);
					Assert.True(white > 5000, "legend box " + white);
				}
				// The same id still works: the extension handled the command itself.
				Assert.Equal(id, host.Statistics.GetCommandID(StatisticsCommandId.LegendBox));
				commands.OnCommandEvent(new DravoTec.WinForms.Internal.CommandsEventArgs(id, 0));
				Assert.False(host.Statistics.LegendBox.Visible);
				// Hidden it stays hidden when the studies are recalculated for new data.
				host.Chart.Data[0, 0] = 3;
				host.Render().Dispose();
				Assert.False(host.Statistics.LegendBox.Visible);
			}
		}

		[Fact]
		public void TheLegendButtonIsThereOnAFreshChartAndAfterTheChartIsSavedAndOpened()
		{
			using (StatisticsHost host = new StatisticsHost(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }))
			{
				host.Statistics.Studies.Add(Analysis.Mean);
				host.Statistics.Studies.Add(Analysis.Median);
				host.Chart.ToolBar.Visible = true;
				Interaction.User.Settle();
				// Studies added before the toolbar was shown: the button is pressed, the legend box shown.
				Assert.True(host.Chart.Commands[host.Statistics.GetCommandID(StatisticsCommandId.LegendBox)].Checked, "the button is pressed");
				Assert.True(Interaction.User.Window(host.Statistics.LegendBox).Height > 0, "the legend box is shown");
				// What File -> Save As and File -> Open do; the chart detaches its extensions
				// while it writes and reads itself.
				System.IO.MemoryStream file = new System.IO.MemoryStream();
				host.Chart.Export(FileFormat.Binary, file);
				file.Position = 0;
				host.Chart.Import(FileFormat.Binary, file);
				Interaction.User.Settle();
				Statistics loaded = (Statistics)host.Chart.Extensions.Find(typeof(Statistics));
				ToolBar bar = host.Chart.ToolBar;
				int id = loaded.GetCommandID(StatisticsCommandId.LegendBox);
				Assert.Equal(bar.Length - 1, bar.FindCommand(id));
				Assert.True(host.Chart.Commands[id].Enabled, "two studies");
				Interaction.User.Click(Interaction.User.Window(bar), Interaction.User.Button(bar, (CommandId)id));
				Assert.False(loaded.LegendBox.Visible, "hidden by the button");
				// Hidden by the button, it stays hidden when the chart is saved again.
				host.Chart.Export(FileFormat.Binary, new System.IO.MemoryStream());
				Assert.False(loaded.LegendBox.Visible, "hidden after the save");
			}
		}

		[Fact]
		public void TheLegendBoxIsShownOnAChartWhoseToolbarWasThereBeforeTheExtension()
		{
			using (StatisticsHost host = new StatisticsHost(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }))
			{
				host.Statistics.Chart = null;
				host.Chart.ToolBar.Visible = true;
				Statistics statistics = new Statistics();
				statistics.Chart = host.Chart;
				statistics.Studies.Add(Analysis.Mean);
				Interaction.User.Settle();
				Assert.True(host.Chart.Commands[statistics.GetCommandID(StatisticsCommandId.LegendBox)].Checked, "the button is pressed");
				Assert.True(Interaction.User.Window(statistics.LegendBox).Height > 0, "the legend box is shown");
				statistics.Chart = null;
			}
		}

		[Fact]
		public void TheMouseOverTheChartReachesOnlyTheActiveGallery()
		{
			using (StatisticsHost host = new StatisticsHost(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }))
			{
				host.Render().Dispose();
				// The chart passes the mouse to every extension; the statistical galleries that
				// are not shown leave it alone.
				System.Windows.Forms.MouseEventArgs e = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 100, 100, 0);
				foreach (object extension in host.Chart.Extensions)
				{
					DravoTec.WinForms.Internal.IMouseX mouse = extension as DravoTec.WinForms.Internal.IMouseX;
					if (mouse != null)
					{
						Assert.False(mouse.MouseMove(e));
						Assert.False(mouse.MouseDown(e));
					}
				}
			}
		}
	}
}
