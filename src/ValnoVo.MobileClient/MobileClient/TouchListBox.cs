using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo.MobileClient
{
	/// <summary>
	/// An owner-drawn list for finger use: rows are at least the device's minimum touch height,
	/// a drag scrolls the rows, and a tap on the selected row raises Tapped.
	/// </summary>
	internal class TouchListBox : OwnerDrawnListBox
	{
		private bool m_smallIcons;
		private Brush m_brushText;
		private Brush m_brushSelectedText;
		private StringFormat m_formatText;
		private bool m_pressed;
		private bool m_dragging;
		private int m_pressY;
		private int m_pressTop;

		public event EventHandler Tapped;

		public TouchListBox()
		{
			m_formatText = new StringFormat();
			m_formatText.LineAlignment = StringAlignment.Center;
			m_formatText.FormatFlags |= StringFormatFlags.NoWrap;
			m_formatText.Trimming = StringTrimming.EllipsisCharacter;
		}

		/// <summary>
		/// Small icons are a sixth of an inch, large ones a third (16 and 32 pixels at 96 DPI).
		/// </summary>
		public bool SmallIcons
		{
			get { return m_smallIcons; }
			set { m_smallIcons = value; ItemHeight = -1; }
		}

		public int TargetImageSize
		{
			get { return (int)(Dpi * (m_smallIcons ? 16 : 32) / 96); }
		}

		public Brush BrushText
		{
			get
			{
				if (m_brushText == null)
					m_brushText = new SolidBrush(ForeColor);
				return m_brushText;
			}
		}

		public Brush BrushSelectedText
		{
			get
			{
				if (m_brushSelectedText == null)
					m_brushSelectedText = new SolidBrush(DeviceSettings.Instance.SelectedForeground);
				return m_brushSelectedText;
			}
		}

		public StringFormat FormatText
		{
			get { return m_formatText; }
		}

		/// <summary>
		/// The settings' DPI once the main form has painted, else the screen's.
		/// </summary>
		protected float Dpi
		{
			get
			{
				if (Settings.DPI != 0)
					return Settings.DPI;
				Graphics g = CreateGraphics();
				float dpi = g.DpiY;
				g.Dispose();
				return dpi;
			}
		}

		protected override int ItemHeight
		{
			get
			{
				int height = base.ItemHeight;
				int space = TargetImageSize / 8 + 2;
				height = Math.Max(height, TargetImageSize + 2 * space);
				return Math.Max(height, (int)(Dpi * DeviceSettings.Instance.MinHeight));
			}
			set { base.ItemHeight = value; }
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			if (m_brushText != null)
			{
				m_brushText.Dispose();
				m_brushText = null;
			}
			base.OnForeColorChanged(e);
		}

		protected virtual void OnTapped(EventArgs e)
		{
			if (Tapped != null)
				Tapped(this, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			m_pressed = true;
			m_dragging = false;
			m_pressY = e.Y;
			m_pressTop = TopVisible;
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!m_pressed)
				return;
			int dy = e.Y - m_pressY;
			// Moving more than half a row turns the press into a drag, which scrolls instead of
			// tapping.
			if (!m_dragging && Math.Abs(dy) > ItemHeight / 2)
				m_dragging = true;
			if (m_dragging)
			{
				int rows = Math.Max(1, ClientSize.Height / ItemHeight);
				int maxTop = Math.Max(0, Items.Count - rows);
				int top = Math.Min(maxTop, Math.Max(0, m_pressTop - dy / ItemHeight));
				if (top != VScrollBar.Value)
					VScrollBar.Value = top;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			bool tap = m_pressed && !m_dragging;
			m_pressed = false;
			m_dragging = false;
			if (!tap)
				return;
			int index = DetectIndex(e.X, e.Y);
			if (index == SelectedIndex && index >= 0 && index < Items.Count)
				OnTappedItem(index, new Point(e.X, e.Y));
		}

		/// <summary>
		/// A tap on the selected row at the given point.
		/// </summary>
		protected virtual void OnTappedItem(int index, Point point)
		{
			OnTapped(EventArgs.Empty);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The action key opens the selected row as a tap does.
			if (e.KeyCode == Keys.Return && SelectedIndex >= 0 && SelectedIndex < Items.Count)
				OnTapped(EventArgs.Empty);
			base.OnKeyDown(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_brushText != null)
					m_brushText.Dispose();
				if (m_brushSelectedText != null)
					m_brushSelectedText.Dispose();
				m_formatText.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
