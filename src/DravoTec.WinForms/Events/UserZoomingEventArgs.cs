using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The rectangle (X1, Y1)-(X2, Y2) the user dragged for zooming; Handled cancels the zoom.
	/// </summary>
	public class UserZoomingEventArgs : EventArgs
	{
		private int x1;
		private int y1;
		private int x2;
		private int y2;
		private bool handled;

		public UserZoomingEventArgs(int x1, int y1, int x2, int y2)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
		}

		public int X1
		{
			get { return x1; }
		}

		public int Y1
		{
			get { return y1; }
		}

		public int X2
		{
			get { return x2; }
		}

		public int Y2
		{
			get { return y2; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}

	public delegate void UserZoomingEventHandler(object sender, UserZoomingEventArgs e);
}
