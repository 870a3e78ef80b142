using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Lets a handler replace (Text) or suppress (Handled) the label of a point. Assigning Text sets
	/// TextChanged.
	/// </summary>
	public class PointLabelEventArgs : EventArgs
	{
		private string text;
		private bool textChanged;
		private bool handled;
		private int series;
		private int point;
		private Axis axis;

		public PointLabelEventArgs(string text, int series, int point, Axis axis)
		{
			this.text = text;
			this.series = series;
			this.point = point;
			this.axis = axis;
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				textChanged = true;
			}
		}

		public bool TextChanged
		{
			get { return textChanged; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public Axis Axis
		{
			get { return axis; }
		}
	}

	public delegate void PointLabelEventHandler(object sender, PointLabelEventArgs e);
}
