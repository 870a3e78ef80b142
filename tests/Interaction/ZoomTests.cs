using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// Zoom and scroll as a user does them: zoom mode on (its command), a box dragged over the
	/// plot, then the view moved with the keyboard and the mouse wheel; zoom off restores it.
	/// </summary>
	public class ZoomTests
	{
		private static double[] Values(int count)
		{
			double[] values = new double[count];
			for (int i = 0; i < count; i++)
				values[i] = 10 + i;
			return values;
		}

		[Fact]
		public void ADraggedBoxZoomsTheKeysWheelAndScrollBarMoveTheView()
		{
			using (CoreChartHost host = new CoreChartHost(true, 500, 300))
			{
				Chart chart = host.Chart;
				host.SetData(Values(12));
				chart.Gallery = Gallery.Bar;
				chart.LegendBox.Visible = false;
				User.Settle();
				double min, max;
				chart.AxisX.GetScrollView(out min, out max);
				double full = max - min;

				User.Execute(chart, CommandId.Zoom);
				Assert.True(chart.Zoom);
				Control surface = User.Surface(chart);
				int y = surface.Height / 2;
				User.Drag(surface, new Point(surface.Width * 2 / 5, y - 20), new Point(surface.Width * 3 / 5, y + 20));
				chart.AxisX.GetScrollView(out min, out max);
				Assert.True(max - min < full / 2, "the view holds the dragged part of the axis: " + min + ".." + max);
				double start = min;
				Assert.True(chart.AxisX.ScrollSize > 0);

				User.Key(chart, Keys.Right);
				chart.AxisX.GetScrollView(out min, out max);
				Assert.Equal(start + 1, min, 6);
				typeof(Control).GetMethod("OnMouseWheel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120) });
				User.Settle();
				chart.AxisX.GetScrollView(out min, out max);
				Assert.Equal(start, min, 6);

				// The scroll bar under the X axis: its thumb dragged to the right.
				object scrollBar = User.Get(chart.AxisX, "scrollBar");
				Rectangle thumb = (Rectangle)User.Get(scrollBar, "thumbRect");
				Assert.False(thumb.IsEmpty);
				Point grip = new Point(thumb.X + thumb.Width / 2, thumb.Y + thumb.Height / 2);
				User.Drag(surface, grip, new Point(grip.X + surface.Width / 4, grip.Y));
				chart.AxisX.GetScrollView(out min, out max);
				Assert.True(min > start + 1, "the thumb moved the view on: " + min);

				User.Execute(chart, CommandId.Zoom);
				Assert.False(chart.Zoom);
				chart.AxisX.GetScrollView(out min, out max);
				Assert.Equal(full, max - min, 6);
			}
		}

		[Fact]
		public void TheTipRightAfterTheZoomBoxIsReleasedNamesTheBarUnderThePointer()
		{
			using (CoreChartHost host = new CoreChartHost(true, 500, 300))
			{
				Chart chart = host.Chart;
				host.SetData(Values(20));
				chart.Gallery = Gallery.Bar;
				chart.LegendBox.Visible = false;
				chart.Zoom = true;
				User.Settle();
				Control surface = User.Surface(chart);
				Point to = new Point(surface.Width * 3 / 5, chart.AxisY.ValueToPixel(0) - 5);
				User.Mouse(surface, "OnMouseDown", MouseButtons.Left, new Point(surface.Width / 5, surface.Height / 4));
				User.Mouse(surface, "OnMouseUp", MouseButtons.Left, to);
				// The pointer's move after the release comes before the queued messages (the paint).
				User.Mouse(surface, "OnMouseMove", MouseButtons.None, to, 0);
				string first = (string)User.Get(surface, "toolTipText");
				User.Settle();
				User.Mouse(surface, "OnMouseMove", MouseButtons.None, to, 0);
				Assert.NotNull(first);
				Assert.Equal((string)User.Get(surface, "toolTipText"), first);
			}
		}

		[Fact]
		public void TheBoxZoomOfTheYAxisOutlastsTheNextLayout()
		{
			using (CoreChartHost host = new CoreChartHost(true, 600, 400))
			{
				Chart chart = host.Chart;
				host.SetData(Values(20));
				chart.Gallery = Gallery.Bar;
				chart.ToolBar.Visible = true;
				User.Settle();
				User.Click(User.Window(chart.ToolBar), User.Button(chart.ToolBar, CommandId.Zoom));
				Control surface = User.Surface(chart);
				User.Drag(surface, new Point(surface.Width / 4, surface.Height / 3), new Point(surface.Width * 3 / 5, surface.Height * 2 / 3));
				// The user widens the window: the chart lays itself out again.
				chart.FindForm().Width += 40;
				User.Settle();
				double min, max;
				chart.AxisY.GetScrollView(out min, out max);
				Assert.True(max - min < 20 && chart.AxisY.ScrollSize > 0, "the Y view holds the dragged part: " + min + ".." + max);
			}
		}

		[Fact]
		public void AClickInZoomModeZoomsNothing()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(Values(12));
				chart.Zoom = true;
				User.Settle();
				double min, max, min2, max2;
				chart.AxisX.GetScrollView(out min, out max);
				Control surface = User.Surface(chart);
				User.Click(surface, new Point(surface.Width / 2, surface.Height / 2));
				chart.AxisX.GetScrollView(out min2, out max2);
				Assert.Equal(min, min2);
				Assert.Equal(max, max2);
			}
		}
	}
}
