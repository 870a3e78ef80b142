using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Mouse arguments of a chart mouse event together with the element found under the pointer.
	/// X and Y are relative to the control that received the event; AbsoluteLocation adds that
	/// control's offset inside the chart.
	/// </summary>
	public class HitTestEventArgs : MouseEventArgs
	{
		private IHitTestElement hitElement;
		private Control control;
		private bool handled;

		public HitTestEventArgs(IHitTestElement hitElement)
			: this(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0), null, hitElement)
		{
		}

		public HitTestEventArgs(MouseEventArgs e, Control control, IHitTestElement hitElement)
			: base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			this.control = control;
			this.hitElement = hitElement;
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}

		public HitType HitType
		{
			get { return (hitElement != null) ? hitElement.HitType : HitType.None; }
		}

		/// <summary>
		/// The object under the pointer (toolbar, legend box, axis, title ...): the hit-test element
		/// itself, not its context data (a legend item's SeriesPointIndex, which highlighting reads).
		/// </summary>
		public object Object
		{
			get { return hitElement; }
		}

		/// <summary>Series index of the point under the pointer, -1 if no point was hit.</summary>
		public int Series
		{
			get
			{
				PointHitElement point = hitElement as PointHitElement;
				return (point != null) ? point.SeriesIndex() : -1;
			}
		}

		/// <summary>Index of the point under the pointer, -1 if no point was hit.</summary>
		public int Point
		{
			get
			{
				PointHitElement point = hitElement as PointHitElement;
				return (point != null) ? point.PointIndex() : -1;
			}
		}

		public Point AbsoluteLocation
		{
			get
			{
				if (control == null)
					return new Point(X, Y);
				return new Point(X + control.Left, Y + control.Top);
			}
		}
	}

	public delegate void HitTestEventHandler(object sender, HitTestEventArgs e);
}
