#region

using System;
using System.Drawing;

#endregion

namespace ValnoVo.MobileClient
{
	/// <summary>
	/// Provides data for the DrawItem event of the owner-drawn lists. One instance is reused for
	/// every row of a paint: Update moves it to the next row.
	/// </summary>
	public class DrawItemEventArgs : EventArgs
	{
		private Graphics m_graphics;
		private Font m_font;
		private Rectangle m_bounds;
		private int m_index;
		private DrawItemState m_state;
		private Color m_foreColor;
		private Color m_backColor;

		public DrawItemEventArgs(Graphics graphics, Font font, Rectangle rect, int index, DrawItemState state, Color foreColor, Color backColor)
		{
			m_graphics = graphics;
			m_font = font;
			m_bounds = rect;
			m_index = index;
			m_state = state;
			m_foreColor = foreColor;
			m_backColor = backColor;
		}

		public Graphics Graphics { get { return m_graphics; } }
		public Font Font { get { return m_font; } }
		public Rectangle Bounds { get { return m_bounds; } }
		public int Index { get { return m_index; } }
		public DrawItemState State { get { return m_state; } }
		public Color BackColor { get { return m_backColor; } }

		public Color ForeColor
		{
			get { return m_foreColor; }
			set { m_foreColor = value; }
		}

		internal void Update(int index, Rectangle bounds, DrawItemState state)
		{
			m_index = index;
			m_bounds = bounds;
			m_state = state;
		}

		/// <summary>
		/// Fills the row with the device's selection colour when it is selected, else with the
		/// list's background.
		/// </summary>
		public void DrawBackground()
		{
			Color color = (m_state & DrawItemState.Selected) != 0
				? DeviceSettings.Instance.SelectedBackground
				: m_backColor;
			SolidBrush brush = new SolidBrush(color);
			m_graphics.FillRectangle(brush, m_bounds);
			brush.Dispose();
		}
	}
}
