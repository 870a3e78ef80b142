using System;
using System.Drawing;

namespace DravoTec.WinForms
{
	/// <summary>
	/// One marker about to be painted (PrePaintMarker) or just painted (PaintMarker); Handled set
	/// in PrePaintMarker skips the marker.
	/// </summary>
	public class PaintMarkerEventArgs : EventArgs
	{
		private Graphics graphics;
		private int series;
		private int point;
		private Point location;
		private bool handled;

		public PaintMarkerEventArgs(Graphics graphics, int series, int point, Point location)
		{
			this.graphics = graphics;
			this.series = series;
			this.point = point;
			this.location = location;
		}

		public Graphics Graphics
		{
			get { return graphics; }
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public Point Location
		{
			get { return location; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}

	public delegate void PaintMarkerEventHandler(object sender, PaintMarkerEventArgs e);
}
