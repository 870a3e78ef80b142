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
		private static readonly Color Red = Color.FromArgb(220, 20, 20);

		/// <summary>Pixels of the plot in a darker or lighter red than the bars' faces (their borders, and the sides and tops of 3D bars).</summary>
		private static int Shaded(Control surface)
		{
			int shaded = 0;
			using (Bitmap screen = User.Screen(surface))
				for (int y = 0; y < screen.Height; y++)
					for (int x = 0; x < screen.Width; x++)
					{
						Color c = screen.GetPixel(x, y);
						if (c.R > 60 && c.G < c.R / 3 && c.B < c.R / 3 && !Pixels.Near(c, Red))
							shaded++;
					}
			return shaded;
		}

		[Fact]
		public void ClickingToolBarButtonsSwitchesTheLegendAnd3D()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 });
				chart.Gallery = Gallery.Bar;
				chart.Series[0].Color = Red;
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
				int flat = Shaded(User.Surface(chart));
				User.Click(bar, User.Button(chart.ToolBar, CommandId.Show3D));
				Assert.True(chart.View3D.Enabled);
				Assert.True(chart.Commands[CommandId.Show3D].Checked);
				// The plot is drawn again at once (the pointer stays on the toolbar).
				Assert.True(Shaded(User.Surface(chart)) > flat + 1000, "the bars are drawn in 3D");
				User.Click(bar, User.Button(chart.ToolBar, CommandId.Show3D));
				Assert.False(chart.View3D.Enabled);
				Assert.Equal(flat, Shaded(User.Surface(chart)));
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

		[Fact]
		public void AClearedToolBarHasNoItemsAndTakesNewOnes()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				ToolBar bar = host.Chart.ToolBar;
				bar.Clear();
				Assert.Equal(0, bar.Length);
				// as on a bar of items, a position past the end removes nothing
				bar.RemoveAt(0);
				bar.Insert(0, new ToolBarItem((int)CommandId.Show3D));
				Assert.Equal(1, bar.Length);
			}
		}

		/// <summary>The chart's menu bar: shown above the plot, its menus open and their items run.</summary>
		[Fact]
		public void TheMenuBarsMenusSwitchTheLegendAndTheGallery()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 });
				chart.MenuBar.Visible = true;
				User.Settle();
				Control bar = User.Window(chart.MenuBar);
				Assert.True(bar.Visible && bar.Height > 20 && bar.Bottom <= User.Surface(chart).Top);
				using (MenuRecorder menus = new MenuRecorder(chart))
				{
					User.Click(bar, User.Button(chart.MenuBar, (CommandId)29471));
					MenuRecorder.Item(menus.Menu, (int)CommandId.LegendBox).PerformClick();
					User.Settle();
					Assert.False(chart.LegendBox.Visible);
					Assert.False(User.Window(chart.LegendBox).Visible);

					User.Click(bar, User.Button(chart.MenuBar, (CommandId)29458));
					MenuItem galleries = MenuRecorder.Item(menus.Menu, (int)CommandId.Gallery);
					MenuRecorder.Item(galleries, (int)CommandId.Line + (int)Gallery.Bar - 1).PerformClick();
					Assert.Equal(Gallery.Bar, chart.Gallery);
				}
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
	
		[Fact]
		public void DraggingTheLegendsEdgeMakesItWider()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 });
				User.Settle();
				Control legend = User.Window(chart.LegendBox);
				Assert.Equal(DockArea.Right, chart.LegendBox.Dock);
				int width = legend.Width, plot = User.Surface(chart).Width;
				// The legend's inner edge, pulled 40 pixels towards the plot.
				User.Drag(legend, new Point(1, legend.Height / 2), new Point(-39, legend.Height / 2));
				Assert.InRange(legend.Width, width + 35, width + 45);
				Assert.True(User.Surface(chart).Width < plot);
			}
		}

		[Fact]
		public void TheLegendGrowsWhenSeriesAreAddedToAShownChart()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 });
				User.Settle();
				Control legend = User.Window(chart.LegendBox);
				int height = legend.Height;
				host.SetData(new double[] { 10, 20, 40 }, new double[] { 11, 21, 41 }, new double[] { 12, 22, 42 }, new double[] { 13, 23, 43 });
				// The series are there before the chart paints again.
				Color last = Color.FromArgb(220, 20, 20);
				chart.Series[3].Color = last;
				User.Settle();
				Assert.True(legend.Height > 3 * height, "room for four items");
				using (Bitmap screen = User.Screen(legend))
					Assert.True(Pixels.Count(screen, last, 40) > 10, "the fourth item is shown");
			}
		}
	}
}
