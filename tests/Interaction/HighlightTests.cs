using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// Highlighting: the mouse resting on a legend item highlights its series in the plot (the
	/// other series are dimmed) and leaving the legend ends it.
	/// </summary>
	public class HighlightTests
	{
		private static readonly Color Red = Color.FromArgb(220, 20, 20);
		private static readonly Color Blue = Color.FromArgb(20, 40, 220);

		/// <summary>The pointer rests on p in the control: Windows Forms raises MouseHover, again while it stays.</summary>
		private static void Rest(Control control, Point p)
		{
			Cursor.Position = control.PointToScreen(p);
			User.Mouse(control, "OnMouseEnter", MouseButtons.None, p, 0);
			User.Mouse(control, "OnMouseMove", MouseButtons.None, p, 0);
			MethodInfo hover = typeof(Control).GetMethod("OnMouseHover", BindingFlags.Instance | BindingFlags.NonPublic);
			for (int i = 0; i < 5; i++)
				hover.Invoke(control, new object[] { EventArgs.Empty });
			User.Settle();
		}

		[Fact]
		public void RestingOnALegendItemDimsTheOtherSeries()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Chart chart = host.Chart;
				host.SetData(new double[] { 10, 20, 40 }, new double[] { 30, 15, 25 });
				chart.Gallery = Gallery.Bar;
				chart.Series[0].Color = Red;
				chart.Series[1].Color = Blue;
				User.Settle();
				Control surface = User.Surface(chart), legend = User.Window(chart.LegendBox);
				int red, blue;
				using (Bitmap plot = User.Screen(surface))
				{
					red = Pixels.Count(plot, Red);
					blue = Pixels.Count(plot, Blue);
				}
				Assert.True(red > 1000 && blue > 1000);
				Rectangle key;
				using (Bitmap keys = User.Screen(legend))
					key = Pixels.Bounds(keys, Red);

				Rest(legend, new Point(key.X + key.Width / 2, key.Y + key.Height / 2));
				using (Bitmap plot = User.Screen(surface))
				{
					Assert.Equal(red, Pixels.Count(plot, Red));
					Assert.True(Pixels.Count(plot, Blue) < blue / 10, "the other series is dimmed");
				}

				User.Mouse(legend, "OnMouseLeave", MouseButtons.None, Point.Empty, 0);
				User.Settle();
				using (Bitmap plot = User.Screen(surface))
					Assert.Equal(blue, Pixels.Count(plot, Blue));
			}
		}
	}
}
