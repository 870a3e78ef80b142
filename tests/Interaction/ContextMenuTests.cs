using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// The context menus of chart elements: a right click on a bar opens the menu of its series,
	/// and its items change that series only.
	/// </summary>
	public class ContextMenuTests
	{
		private static readonly Color Red = Color.FromArgb(220, 20, 20);
		private static readonly Color Blue = Color.FromArgb(20, 40, 220);

		private static Point Centre(Control surface, Color color, int index)
		{
			List<Rectangle> bars = new List<Rectangle>();
			using (Bitmap screen = User.Screen(surface))
				foreach (Rectangle run in Pixels.Columns(screen, color))
					if (run.Width > 4 && run.Height > 4)
						bars.Add(run);
			return new Point(bars[index].X + bars[index].Width / 2, bars[index].Y + bars[index].Height / 2);
		}

		private static void RightClick(Control surface, Point p)
		{
			User.Mouse(surface, "OnMouseDown", MouseButtons.Right, p);
			User.Mouse(surface, "OnMouseUp", MouseButtons.Right, p);
		}

		[Fact]
		public void TheMenuOfABarChangesItsSeries()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 }, new double[] { 30, 15, 25 });
				chart.Gallery = Gallery.Bar;
				chart.Series[0].Color = Red;
				chart.Series[1].Color = Blue;
				chart.LegendBox.Visible = false;
				User.Settle();
				Control surface = User.Surface(chart);
				using (MenuRecorder menus = new MenuRecorder(chart))
				{
					RightClick(surface, Centre(surface, Blue, 1));
					MenuItem colors = MenuRecorder.Item(menus.Menu, (int)CommandId.Color);
					Assert.NotNull(colors);
					colors.MenuItems[3].PerformClick();
					Color chosen = ((IAmbient)chart).GetPaletteColor(3);
					Assert.Equal(chosen.ToArgb(), chart.Series[1].Color.ToArgb());
					Assert.Equal(Red.ToArgb(), chart.Series[0].Color.ToArgb());

					RightClick(surface, Centre(surface, chosen, 1));
					MenuItem lines = MenuRecorder.Item(MenuRecorder.Item(menus.Menu, (int)CommandId.Gallery), (int)CommandId.Line);
					lines.PerformClick();
					Assert.Equal(Gallery.Lines, chart.Series[1].Gallery);
					Assert.Equal(Gallery.Bar, chart.Series[0].Gallery);
				}
			}
		}

		/// <summary>
		/// A right click on a bar opens its menu as the chart shows it (Mono's popup): the items are
		/// as wide as the chart measures them and show their text beside the icons. Once the popup
		/// is up, the screen is read and the popup closed as Escape closes it (Mono's menu tracker).
		/// </summary>
		[Fact]
		public void TheShownMenuOfABarShowsTheItemsText()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 }, new double[] { 30, 15, 25 });
				chart.Gallery = Gallery.Bar;
				chart.Series[1].Color = Blue;
				chart.LegendBox.Visible = false;
				User.Settle();
				Control surface = User.Surface(chart);
				System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
				Rectangle popup = Rectangle.Empty;
				int text = 0;
				// Mono's menu loop runs no timer; a call handed to the form's thread reaches it.
				System.Threading.Thread waiter = new System.Threading.Thread(delegate ()
				{
					System.Threading.Thread.Sleep(1500);
					surface.BeginInvoke((MethodInvoker)delegate
					{
						object tracker = typeof(Control).GetProperty("ActiveTracker", any).GetValue(surface.FindForm(), null);
						if (tracker == null)
							return;
						Menu menu = (Menu)tracker.GetType().GetField("TopMenu", any).GetValue(tracker);
						Control window = (Control)typeof(Menu).GetField("Wnd", any).GetValue(menu);
						popup = window.RectangleToScreen(window.ClientRectangle);
						using (Bitmap shown = new Bitmap(popup.Width, popup.Height))
						{
							using (Graphics g = Graphics.FromImage(shown))
								g.CopyFromScreen(popup.Location, Point.Empty, shown.Size);
							// Text stands right of the icon column.
							text = Pixels.Count(shown, Color.Black, new Rectangle(32, 0, shown.Width - 32, shown.Height), 60);
						}
						tracker.GetType().GetMethod("Deactivate", any).Invoke(tracker, null);
					});
				});
				waiter.Start();
				RightClick(surface, Centre(surface, Blue, 1));
				waiter.Join();
				Assert.True(popup.Width > 70, "the popup is as wide as its measured items, not " + popup.Width);
				Assert.True(text > 100, "the items' text is shown");
			}
		}

		[Fact]
		public void TheBackgroundsMenuOpensTheProperties()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				User.Settle();
				Control surface = User.Surface(chart);
				using (MenuRecorder menus = new MenuRecorder(chart))
				{
					RightClick(surface, new Point(3, 3));
					MenuItem properties = MenuRecorder.Item(menus.Menu, (int)CommandId.Options);
					Assert.NotNull(properties);
					bool opened = false;
					User.WithDialog(() => properties.PerformClick(), dialog => opened = dialog.Text == "Properties");
					Assert.True(opened);
				}
			}
		}


		[Fact]
		public void ARightClickOnALegendItemOpensTheLegendsMenu()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 }, new double[] { 30, 15, 25 });
				chart.Series[0].Color = Red;
				User.Settle();
				Control legend = User.Window(chart.LegendBox);
				Rectangle key;
				using (Bitmap keys = User.Screen(legend))
					key = Pixels.Bounds(keys, Red);
				using (MenuRecorder menus = new MenuRecorder(chart))
				{
					RightClick(legend, new Point(key.X + key.Width / 2, key.Y + key.Height / 2));
					Assert.NotNull(MenuRecorder.Item(menus.Menu, (int)CommandId.Font));
				}
			}
		}

		/// <summary>
		/// The item of a command as Windows Forms asks an owner-drawn menu item to paint itself;
		/// a colour item shows the colour it would change.
		/// </summary>
		private static Bitmap Paint(MenuItem item)
		{
			Bitmap canvas = new Bitmap(200, 24);
			using (Graphics g = Graphics.FromImage(canvas))
			{
				g.Clear(Color.White);
				typeof(MenuItem).GetMethod("OnDrawItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(item, new object[] { new DrawItemEventArgs(g, SystemFonts.MenuFont, new Rectangle(0, 0, 200, 24), item.Index, DrawItemState.None) });
			}
			return canvas;
		}

		[Fact]
		public void TheColourItemsOfAPointAndOfTheBackgroundShowTheirColours()
		{
			Color green = Color.FromArgb(20, 200, 40), violet = Color.FromArgb(160, 30, 200);
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 }, new double[] { 30, 15, 25 });
				chart.Gallery = Gallery.Bar;
				chart.Series[1].Color = Blue;
				chart.Series[1].PointLabels.TextColor = green;
				chart.BackColor = violet;
				chart.LegendBox.Visible = false;
				User.Settle();
				Control surface = User.Surface(chart);
				using (MenuRecorder menus = new MenuRecorder(chart))
				{
					RightClick(surface, Centre(surface, Blue, 1));
					using (Bitmap item = Paint(MenuRecorder.Item(menus.Menu, (int)CommandId.TextColor)))
						Assert.True(Pixels.Count(item, green) > 20, "the point's label colour");
					RightClick(surface, new Point(3, 3));
					using (Bitmap item = Paint(MenuRecorder.Item(menus.Menu, (int)CommandId.Color)))
						Assert.True(Pixels.Count(item, violet) > 20, "the chart's back colour");
				}
			}
		}
	}
}
