using System;

namespace DravoTec.WinForms
{
	public class AxisEventArgs : EventArgs
	{
		private Axis axis;

		public AxisEventArgs(Axis axis)
		{
			this.axis = axis;
		}

		public Axis Axis
		{
			get { return axis; }
		}
	}

	public delegate void AxisEventHandler(object sender, AxisEventArgs e);
}
