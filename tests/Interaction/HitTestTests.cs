using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// What the chart finds under the mouse: hit tests of the plot, the tooltip shown over a
	/// point and the events a program receives for a click.
	/// </summary>
	public class HitTestTests
	{
		private static readonly Color Red = Color.FromArgb(220, 20, 20);
		private static readonly Color Blue = Color.FromArgb(20, 40, 220);

		/// <summary>The bars of a colour as the surface shows them, left to right.</summary>
		private static List<Rectangle> Bars(Control surface, Color color)
		{
			using (Bitmap screen = User.Screen(surface))
			{
				List<Rectangle> bars = new List<Rectangle>();
				foreach (Rectangle run in Pixels.Columns(screen, color))
					if (run.Width > 4 && run.Height > 4)
						bars.Add(run);
				return bars;
			}
		}

		private static CoreChartHost BarChart()
		{
			CoreChartHost host = new CoreChartHost();
			host.SetData(new double[] { 10, 20, 40 }, new double[] { 30, 15, 25 });
			host.Chart.Gallery = Gallery.Bar;
			host.Chart.Series[0].Color = Red;
			host.Chart.Series[1].Color = Blue;
			host.Chart.LegendBox.Visible = false;
			User.Settle();
			return host;
		}

		private static Point Centre(Rectangle r)
		{
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		[Fact]
		public void HitTestNamesTheSeriesAndPointUnderTheMouse()
		{
			using (CoreChartHost host = BarChart())
			{
				Control surface = User.Surface(host.Chart);
				List<Rectangle> red = Bars(surface, Red), blue = Bars(surface, Blue);
				Assert.Equal(3, red.Count);
				Assert.Equal(3, blue.Count);

				HitTestEventArgs hit = host.Chart.HitTest(Centre(blue[2]).X, Centre(blue[2]).Y);
				Assert.Equal(HitType.Point, hit.HitType);
				Assert.Equal(1, hit.Series);
				Assert.Equal(2, hit.Point);
				hit = host.Chart.HitTest(Centre(red[1]).X, Centre(red[1]).Y);
				Assert.Equal(0, hit.Series);
				Assert.Equal(1, hit.Point);
				// Above the shorter bar there is no point.
				hit = host.Chart.HitTest(Centre(red[0]).X, red[0].Top - 20);
				Assert.NotEqual(HitType.Point, hit.HitType);
			}
		}

		[Fact]
		public void TheToolTipOverAPointShowsItsSeriesAndValue()
		{
			using (CoreChartHost host = BarChart())
			{
				host.Chart.Series[0].Text = "North";
				GetTipEventArgs asked = null;
				host.Chart.GetTip += delegate(object sender, GetTipEventArgs e) { asked = e; e.Text = "Changed " + e.Text; };
				Control surface = User.Surface(host.Chart);
				Rectangle bar = Bars(surface, Red)[2];
				// The pointer moves onto the bar and rests there until the tip window is up.
				Point screen = surface.PointToScreen(Centre(bar));
				Cursor.Position = screen;
				Rectangle below = new Rectangle(screen.X - 20, screen.Y, 260, 80);
				int shown = 0;
				for (int i = 0; i < 40 && shown < 200; i++)
				{
					User.Settle();
					using (Bitmap area = new Bitmap(below.Width, below.Height))
					{
						using (Graphics g = Graphics.FromImage(area))
							g.CopyFromScreen(below.Location, Point.Empty, area.Size);
						shown = Pixels.Count(area, SystemColors.Info, 4);
					}
				}
				Assert.True(shown >= 200, "the tip window is shown under the pointer");
				string tip = (string)User.Get(surface, "toolTipText");
				Assert.NotNull(asked);
				Assert.Equal(0, asked.Series);
				Assert.Equal(2, asked.Point);
				Assert.StartsWith("Changed ", tip);
				Assert.Contains("North", tip);
				Assert.Contains("40", tip);
				User.Mouse(surface, "OnMouseMove", MouseButtons.None, new Point(Centre(bar).X, bar.Top - 20), 0);
				Assert.Null(User.Get(surface, "toolTipText"));
			}
		}

		[Fact]
		public void AClickOnAPointRaisesTheChartsMouseClickWithThePoint()
		{
			using (CoreChartHost host = BarChart())
			{
				Control surface = User.Surface(host.Chart);
				Rectangle bar = Bars(surface, Blue)[1];
				HitTestEventArgs clicked = null;
				host.Chart.MouseClick += delegate(object sender, HitTestEventArgs e) { clicked = e; };
				User.Click(surface, Centre(bar));
				Assert.NotNull(clicked);
				Assert.Equal(HitType.Point, clicked.HitType);
				Assert.Equal(1, clicked.Series);
				Assert.Equal(1, clicked.Point);
			}
		}
	}
}
