using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	// vv-core: members ValnoVo (ChartInfo, ChartStateSnapshot) uses on the chart.
	public partial class Chart
	{
		/// <summary>
		/// The parts of the chart that Export/Import of a whole chart file write and read.
		/// </summary>
		public FileContents FileContents
		{
			get { return defaultContents; }
			set { defaultContents = value; }
		}

		/// <summary>
		/// The parts of the chart that a template (FileFormat.BinaryTemplate) writes and reads.
		/// </summary>
		public FileContents TemplateContents
		{
			get { return templateContents; }
			set { templateContents = value; }
		}

		/// <summary>
		/// The Y axes of the main pane.
		/// </summary>
		public AxisYCollection AxesY
		{
			get { return panes[0].Axes; }
		}

		/// <summary>
		/// The secondary Y axis of the main pane (on the far side); added the first time it is asked for.
		/// </summary>
		public AxisY AxisY2
		{
			get
			{
				AxisYCollection axes = AxesY;
				if (axes.Count < 2)
				{
					AxisY axis = new AxisY();
					axis.Position = AxisPosition.Far;
					axes.Add(axis);
				}
				return axes[1];
			}
		}

		/// <summary>
		/// Expands the info-string masks (%v, %s, %l ...) of format for one point, as a tooltip shows
		/// them; between tells a hit between two points.
		/// </summary>
		public string ExpandMacros(string format, int series, int point, bool between)
		{
			if (string.IsNullOrEmpty(format) || format.IndexOf('%') < 0)
				return format;
			return GetInfoString(format, between ? HitType.Between : HitType.Point, series, point, GetInfoStringFlag.None);
		}

		/// <summary>
		/// Saves the chart in the given format to the file named by path.
		/// </summary>
		public void Export(FileFormat format, string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				ExportToStream(format, stream);
			}
		}

		/// <summary>
		/// Draws the chart into bounds of g at the bounds' size. Without PaintStyles.Background the
		/// chart's own background is left out, so the chart stands on what g already holds.
		/// </summary>
		public void Paint(Graphics g, Rectangle bounds, PaintStyles style)
		{
			GraphicsState outer = g.Save();
			g.TranslateTransform(bounds.X, bounds.Y);
			g.IntersectClip(new Rectangle(Point.Empty, bounds.Size));
			IGraphicsEx gx = new GraphicsEx(g);
			Rectangle rect = new Rectangle(Point.Empty, bounds.Size);
			frame.RecalcLayout(gx, LayoutFlag.Print | LayoutFlag.FullLayout);
			if ((style & PaintStyles.Background) != 0)
				frame.Paint(gx, ref rect, PaintBar.Layout | PaintBar.Export);
			Rectangle plot = GetLayoutRectangle();
			if (hitTestRoot != null)
				plot.Offset(hitTestRoot.Location);
			GraphicsState state = g.Save();
			g.TranslateTransform(plot.X, plot.Y);
			Rectangle client = new Rectangle(Point.Empty, plot.Size);
			PaintBar bars = PaintBar.Area | PaintBar.HighQuality | PaintBar.Export;
			if ((style & PaintStyles.Background) != 0)
				bars |= PaintBar.Background;
			((IFrameClient)this).PaintClient(bars, gx, ref client);
			g.Restore(state);
			g.Restore(outer);
			ApplyRepaintFlags(RepaintFlags.Layout | RepaintFlags.Window);
		}
	}
}
