using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	// Members ValnoVo (ChartInfo, ChartStateSnapshot) uses on the chart.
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
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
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

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool ShouldSerializeAxisY2()
		{
			return AxesY.Count > 1;
		}

		/// <summary>
		/// Expands the info-string masks (%v, %s, %l ...) of format for one point, as a tooltip shows
		/// them; between tells a hit between two points. A null format takes the default mask, as
		/// the tooltip does.
		/// </summary>
		public string ExpandMacros(string format, int series, int point, bool between)
		{
			if (format != null && format.IndexOf('%') < 0)
				return format;
			return GetInfoString(format, between ? HitType.Between : HitType.Point, series, point, GetInfoStringFlag.None);
		}

		/// <summary>
		/// Saves the chart in the given format to the file named by path; the picture of a .bmp,
		/// .jpg or .gif file is written in that file's format (the stream export writes PNG).
		/// </summary>
		public void Export(FileFormat format, string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				string extension = Path.GetExtension(path).ToLowerInvariant();
				System.Drawing.Imaging.ImageFormat picture = extension == ".bmp" ? System.Drawing.Imaging.ImageFormat.Bmp
					: extension == ".jpg" ? System.Drawing.Imaging.ImageFormat.Jpeg : extension == ".gif" ? System.Drawing.Imaging.ImageFormat.Gif : null;
				if (format == FileFormat.Bitmap && picture != null)
				{
					using (Bitmap bitmap = CreateBitmap(null))
						bitmap.Save(stream, picture);
					return;
				}
				ExportToStream(format, stream);
			}
		}

		/// <summary>
		/// Draws the chart into bounds of g at the bounds' size, as PaintChart does for an export.
		/// Without PaintStyles.Background the chart's background and border are left out, so the
		/// chart stands on what g already holds.
		/// </summary>
		public void Paint(Graphics g, Rectangle bounds, PaintStyles style)
		{
			GraphicsState state = g.Save();
			try
			{
				g.TranslateTransform(bounds.X, bounds.Y);
				g.IntersectClip(new Rectangle(Point.Empty, bounds.Size));
				IGraphicsEx gx = new GraphicsEx(g);
				Rectangle rect = new Rectangle(Point.Empty, bounds.Size);
				// Absolute coordinates (Offset), as in PaintChart.
				PaintBar paintBar = PaintBar.Frame | PaintBar.Content | PaintBar.Area | PaintBar.HighQuality | PaintBar.Export | PaintBar.Offset;
				if ((style & PaintStyles.Background) != 0)
					paintBar |= PaintBar.Back | PaintBar.Background | PaintBar.Border;
				LayoutFlag layoutPaint, layoutReset;
				frame.BeginPaint(gx, ref rect, paintBar, out layoutPaint, out layoutReset);
				try
				{
					frame.DoPaint(gx, ref rect, paintBar, layoutPaint);
				}
				finally
				{
					frame.EndPaint(gx, layoutReset);
				}
			}
			finally
			{
				g.Restore(state);
			}
			ApplyRepaintFlags(RepaintFlags.Layout | RepaintFlags.Window);
		}
	}
}
