using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// The toolbar as a user meets it: shown on the chart, its buttons clicked with the mouse,
	/// docked on another side; the commands behind it pushed as the toolbar and menus push them.
	/// </summary>
	public class ToolBarTests
	{
		[Fact]
		public void ClickingToolBarButtonsSwitchesTheLegendAnd3D()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 });
				chart.ToolBar.Visible = true;
				User.Settle();
				Control bar = User.Window(chart.ToolBar);
				Control legend = User.Window(chart.LegendBox);
				Assert.True(bar.Visible && bar.Height > 20 && bar.Top < User.Surface(chart).Top);
				int surfaceWidth = User.Surface(chart).Width;

				User.Click(bar, User.Button(chart.ToolBar, CommandId.LegendBox));
				Assert.False(chart.LegendBox.Visible);
				Assert.False(legend.Visible);
				Assert.True(User.Surface(chart).Width > surfaceWidth, "the plot takes the legend's place");

				Assert.False(chart.View3D.Enabled);
				User.Click(bar, User.Button(chart.ToolBar, CommandId.Show3D));
				Assert.True(chart.View3D.Enabled);
				Assert.True(chart.Commands[CommandId.Show3D].Checked);
				User.Click(bar, User.Button(chart.ToolBar, CommandId.Show3D));
				Assert.False(chart.View3D.Enabled);
			}
		}

		[Fact]
		public void TheToolBarDocksOnTheLeftAndStillWorks()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				chart.ToolBar.Visible = true;
				chart.ToolBar.Dock = DockArea.Left;
				User.Settle();
				Control bar = User.Window(chart.ToolBar);
				Assert.True(bar.Height > bar.Width, "a bar on the left stands upright");
				Assert.True(bar.Right <= User.Surface(chart).Left);
				Point copy = User.Button(chart.ToolBar, (CommandId)29457);
				Point show3D = User.Button(chart.ToolBar, CommandId.Show3D);
				Assert.True(show3D.Y > copy.Y && show3D.X == copy.X, "buttons run downwards");
				User.Click(bar, show3D);
				Assert.True(chart.View3D.Enabled);
			}
		}

		[Theory]
		[InlineData(Gallery.Bar)]
		[InlineData(Gallery.Area)]
		public void GalleryCommandsChangeTheChartType(Gallery gallery)
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				User.Execute(host.Chart, (CommandId)((int)CommandId.Line + (int)gallery - 1));
				Assert.Equal(gallery, host.Chart.Gallery);
				Assert.True(host.Chart.Commands[(int)CommandId.Line + (int)gallery - 1].Checked);
			}
		}
	}
}
