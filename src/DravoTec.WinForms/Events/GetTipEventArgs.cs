using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The tooltip about to be shown for a chart element; a handler may replace Text.
	/// </summary>
	public class GetTipEventArgs : EventArgs
	{
		private HitType hitType;
		private int series;
		private int point;
		private string text;

		public GetTipEventArgs(HitType hitType, int series, int point, string text)
		{
			this.hitType = hitType;
			this.series = series;
			this.point = point;
			this.text = text;
		}

		public HitType HitType
		{
			get { return hitType; }
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}
	}

	public delegate void GetTipEventHandler(object sender, GetTipEventArgs e);
}
