/*
 * A scrollable list control that has a DrawItem handler draw each row into an off-screen bitmap,
 * then copies the bitmap to the screen in one step. The vertical scrollbar's Value is the index of
 * the top visible row, and row positions, hit testing and paging are all worked out from it.
 * OnResize sizes the scrollbar and bitmap from the item count and item height. OnPaint reruns
 * OnResize whenever the bitmap is missing or the item count has changed since then, so items added
 * to Items take effect at the next paint.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo.MobileClient
{
	internal class OwnerDrawnListBox : Control
	{
		int m_itemHeight = -1;
		int m_selectedIndex	= -1;
		Bitmap m_offScreen;
		VScrollBar m_scrollBar;
		ArrayList m_items;
		int m_cachedCount;
		int m_scrollWidth;
		bool m_hasScroll;


		public event EventHandler SelectedIndexChanged;
		public event DrawItemEventHandler DrawItem;

		public OwnerDrawnListBox()
		{
			m_scrollWidth = (NativeMethods.GetSystemMetrics(NativeMethods.SM.CXVSCROLL));
			
			// Create a vertical scrollbar:
			m_scrollBar = new VScrollBar();
			m_scrollBar.Parent = this;
			m_scrollBar.Visible = false;
			m_scrollBar.SmallChange = 1;
			m_scrollBar.ValueChanged += new EventHandler(ScrollValueChanged);

			// Create an array list to store items:
			m_items = new ArrayList();

			// Set system colours:
			DeviceSettingsBase settings = DeviceSettings.Instance;
			BackColor = settings.Background;
			ForeColor = settings.Foreground;
		}

		public ArrayList Items		{ get { return m_items; } }
		protected Bitmap OffScreen	{ get { return m_offScreen; } }
		protected VScrollBar VScrollBar		{ get { return m_scrollBar; } }
		protected int ScrollWidth	{ get { return m_scrollWidth; } }

		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, e);
		}

		protected int DetectIndex(int x, int y)
		{
			// The x coordinate is ignored. With Value 3, ItemHeight 20 and y 45, the result is 3 +
			// 45/20 = 5.
			return m_scrollBar.Value + y / ItemHeight;
		}

		internal Rectangle GetItemBounds(int index)
		{
			// Rows scrolled above the top get a negative Y, and so a rectangle outside the client
			// area.
			int selY = (index - m_scrollBar.Value) * ItemHeight;
			return new Rectangle(0, selY, ClientSize.Width, ItemHeight);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			int index = DetectIndex(e.X, e.Y);
			// Clicks below the last item, or on the row already selected, change nothing.
			if (index == SelectedIndex || index < 0 || index >= m_items.Count)
				return;
			SelectedIndex = index;
			Refresh();
		}

		protected void ChangeSelectedIndex(int value, bool repaint)
		{
			if (m_selectedIndex != value)
			{
				// The old row is invalidated before the field changes and the new row after it,
				// because GetItemBounds reads m_selectedIndex through its argument. Both rows then
				// repaint with their new highlight.
				if (repaint && m_selectedIndex != -1)
					Invalidate(GetItemBounds(m_selectedIndex));

				m_selectedIndex = value;

				if (repaint && m_selectedIndex != -1)
					Invalidate(GetItemBounds(m_selectedIndex));

				if (SelectedIndexChanged != null)
					SelectedIndexChanged(this, EventArgs.Empty);
			}
		}

		public int SelectedIndex
		{
			set { ChangeSelectedIndex(value, true); }
			get { return m_selectedIndex; }
		}

		protected void ScrollValueChanged(object o, EventArgs e)
		{
			Refresh();
		}

		protected virtual int ItemHeight
		{
			get
			{
				if (m_itemHeight == -1)
				{
					Graphics g = this.CreateGraphics();
					// The height is measured once, lazily, from text with tall and descending
					// letters, plus 4 pixels of padding. Setting the property to -1 forces a new
					// measurement.
					m_itemHeight = (int)(g.MeasureString("AWgj", Font).Height + 4);
					g.Dispose();
				}
				return (m_itemHeight);
			}
			set { m_itemHeight = value; }
		}

		public void EnsureVisible(int index)
		{
			// Scrolls the least needed. With DrawCount 5, Value 0 and index 7, Value becomes 3, so
			// rows 3 to 7 are shown.
			if (index < m_scrollBar.Value)
			{
				m_scrollBar.Value = index;
				Refresh();
			}
			else if (index >= m_scrollBar.Value + DrawCount)
			{
				m_scrollBar.Value = index - DrawCount + 1;
				Refresh();
			}
		}

		protected override void OnClick(EventArgs e)
		{
			Focus();
			base.OnClick(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Down:
					// The scrollbar Maximum is the last item index, so Down stops at the final
					// item.
					if (SelectedIndex < m_scrollBar.Maximum)
					{
						EnsureVisible(++SelectedIndex);
						Refresh();
					}
					break;

				case Keys.Up:
					if (SelectedIndex > m_scrollBar.Minimum)
					{
						EnsureVisible(--SelectedIndex);
						Refresh();
					}
					break;

				case Keys.PageDown:
					// Moves one screenful, clamped to the item range.
					SelectedIndex = Math.Min(m_scrollBar.Maximum, SelectedIndex + DrawCount);
					EnsureVisible(SelectedIndex);
					Refresh();
					break;

				case Keys.PageUp:
					SelectedIndex = Math.Max(m_scrollBar.Minimum, SelectedIndex - DrawCount);
					EnsureVisible(SelectedIndex);
					Refresh();
					break;

				case Keys.Home:
					SelectedIndex = 0; 
					EnsureVisible(SelectedIndex);
					Refresh();
					break;

				case Keys.End:
					SelectedIndex = m_items.Count - 1; 
					EnsureVisible(SelectedIndex);
					Refresh();
					break;
			}

			base.OnKeyDown (e);
		}


		protected int DrawCount
		{
			get
			{
				// Ceiling counts a partly visible bottom row. Height 100 with ItemHeight 30 gives
				// 4, which is then capped by the number of items.
				int count = (int)(Math.Ceiling((double)Height / (double)ItemHeight));
				return Math.Min(count, m_items.Count);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			Size sz = ClientSize;
			int width = sz.Width;
			int height = ClientSize.Height;
			// This is the number of whole rows that fit, for example 100/30 = 3.
			int itemheight = height / ItemHeight;

			// Relocate and resize the scrollbar:
			m_scrollBar.Bounds = new Rectangle(width - m_scrollWidth, 0, m_scrollWidth, height);

			m_cachedCount = m_items.Count;

			// A scrollbar is needed only when the items outnumber the whole rows. Whether it is
			// shown also depends on a device setting, so m_hasScroll can be true while the bar is
			// hidden.
			if (m_cachedCount > itemheight)
			{
				m_scrollBar.Visible = DeviceSettings.Instance.ViewScrollBar;
				m_scrollBar.LargeChange = itemheight;
				m_hasScroll = true;
			}
			else
			{
				m_scrollBar.Visible = false;
				m_scrollBar.LargeChange = m_cachedCount;
				m_hasScroll = false;
			}

			if (m_scrollBar.Visible)
				width -= m_scrollWidth;

			// Math.Max keeps the bitmap at least 1×1 pixel when the control has zero size.
			m_offScreen = new Bitmap(Math.Max(1, width), Math.Max(1, height));
			// Maximum is the last item index, so scroll Value doubles as the index of the top
			// visible row; it stays 0 with no items, as a smaller Maximum would pull Minimum
			// and Value down to -1.
			m_scrollBar.Maximum = Math.Max(0, m_cachedCount - 1);
		}

		protected bool HasScroll
		{
			get { return m_hasScroll; }
		}

		protected virtual void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			if (DrawItem != null)
				DrawItem(sender, e);
		}

		protected int TopVisible
		{
			get { return m_scrollBar.Value; }
		}

		protected void PaintToOffscreen(Image image, int itemFirst, int itemExtra, Rectangle rect)
		{
			Graphics gfx = Graphics.FromImage(image);
			SolidBrush bkBrush = new SolidBrush(BackColor);

			gfx.FillRectangle(bkBrush, rect);
			bkBrush.Dispose();

			int selHeight = ItemHeight;
			// Rows stop short of the visible scrollbar, or else 2 pixels short of the right edge.
			Rectangle itemRect = new Rectangle(0, 0, ClientSize.Width - (VScrollBar.Visible ? VScrollBar.Width : 2), selHeight);
			Color fgColor = ForeColor;
			// A single args object is reused for every row; only its colour, index, bounds and
			// state change per row.
			DrawItemEventArgs args = new DrawItemEventArgs(gfx, Font, itemRect, 0, DrawItemState.None, fgColor, BackColor);
			// itemExtra lets a caller draw rows past the visible count. The bound never passes the
			// last item.
			int botIndex = Math.Min(m_items.Count, itemFirst + DrawCount + itemExtra);
			int i = itemFirst;

			for (; i < botIndex; ++i)
			{
				DrawItemState state = DrawItemState.None;
				if (i == m_selectedIndex)
				{
					state |= DrawItemState.Selected;
					args.ForeColor = DeviceSettings.Instance.SelectedForeground;
				}
				else
				{
					args.ForeColor = fgColor;
				}
				args.Update(i, itemRect, state);
				OnDrawItem(this, args);
				itemRect.Y += selHeight;
			}

			gfx.Dispose();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The whole client area is covered by the bitmap in OnPaint, so erasing the background
			// first would only cause flicker.
			return; // prevent flickering
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (m_offScreen == null || m_cachedCount != m_items.Count)
				OnResize(EventArgs.Empty);

			PaintToOffscreen(m_offScreen, TopVisible, 0, ClientRectangle);
			e.Graphics.DrawImage(m_offScreen, 0, 0);
		}
	}
}
