using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// The chart's properties dialog (Internal/UI) opened from its commands: each page shows, its
	/// controls are changed as a user changes them, and OK brings the change to the chart.
	/// </summary>
	public class DialogTests
	{
		private static void Select(TabControl tabs, int page)
		{
			tabs.SelectedIndex = page;
			User.Settle();
		}

		[Fact]
		public void ThePropertiesCommandOpensTheDialogAndOkAppliesEveryPage()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 });
				string[] pages = null;
				User.WithDialog(() => User.Execute(chart, CommandId.Options), dialog =>
				{
					TabControl tabs = User.Find<TabControl>(dialog, "tabPages");
					pages = new string[tabs.TabCount];
					for (int i = 0; i < tabs.TabCount; i++)
						pages[i] = tabs.TabPages[i].Text;
					User.Find<CheckBox>(dialog, "check3D").Checked = true;
					Select(tabs, 1);
					User.Find<CheckBox>(dialog, "checkPointLabels").Checked = true;
					Select(tabs, 2);
					User.Find<TextBox>(dialog, "textMax").Text = "100";
					User.Find<Button>(dialog, "btnOk").PerformClick();
				});
				Assert.Equal(new[] { "General", "Series", "Y Axis" }, pages);
				Assert.True(chart.View3D.Enabled);
				Assert.True(chart.AllSeries.PointLabels.Visible);
				Assert.Equal(100, chart.AxisY.Max);
			}
		}

		[Fact]
		public void CancelLeavesTheChartAsItWas()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				User.WithDialog(() => User.Execute(chart, CommandId.Options), dialog =>
				{
					User.Find<CheckBox>(dialog, "check3D").Checked = true;
					User.Find<Button>(dialog, "btnCancel").PerformClick();
				});
				Assert.False(chart.View3D.Enabled);
			}
		}

		[Fact]
		public void TheAxesCommandOpensTheAxisPage()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 });
				User.WithDialog(() => User.Execute(chart, CommandId.AxesOptionsDialog), dialog =>
				{
					Assert.Equal(2, User.Find<TabControl>(dialog, "tabPages").SelectedIndex);
					User.Find<CheckBox>(dialog, "checkGridlines").Checked = false;
					User.Find<ComboBox>(dialog, "cbLabelAngle").SelectedIndex = 1;
					User.Find<Button>(dialog, "btnOk").PerformClick();
				});
				Assert.False(chart.AxisY.Grids.Major.Visible);
				Assert.Equal(90, chart.AxisY.LabelAngle);
			}
		}

		[Fact]
		public void TheTickMarksComboShowsItsValue()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				int dark = 0;
				User.WithDialog(() => User.Execute(host.Chart, CommandId.AxesOptionsDialog), dialog =>
				{
					ComboBox combo = User.Find<ComboBox>(dialog, "cbTickmark");
					Assert.Equal("Outside", combo.Text);
					// The item is drawn by the page: its text is dark pixels left of the arrow button.
					using (Bitmap screen = User.Screen(combo))
						for (int x = 4; x < combo.Width - 24; x++)
							for (int y = 4; y < combo.Height - 4; y++)
								if (screen.GetPixel(x, y).GetBrightness() < 0.4f)
									dark++;
				});
				Assert.True(dark > 20, "dark pixels: " + dark);
			}
		}
	}
}
