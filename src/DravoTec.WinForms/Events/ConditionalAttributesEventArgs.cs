using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Asks a handler for the conditional attributes of one point: Attributes is the index of the
	/// ConditionalAttributes that applies, -1 (the default) when none does.
	/// </summary>
	public class ConditionalAttributesEventArgs : EventArgs
	{
		private int series;
		private int point;
		private int attributes = -1;

		public ConditionalAttributesEventArgs(int series, int point)
		{
			this.series = series;
			this.point = point;
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public int Attributes
		{
			get { return attributes; }
			set { attributes = value; }
		}
	}

	public delegate void ConditionalAttributesEventHandler(object sender, ConditionalAttributesEventArgs e);
}
