using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo.MobileClient
{
	/// <summary>
	/// The main list of gadgets: each row shows the gadget's icon and caption. Normally a
	/// disclosure mark ends the row; while editing, a check mark does instead, and tapping it
	/// checks the gadget for deletion, while a tap elsewhere on the row raises Tapped.
	/// </summary>
	internal class GadgetListBox : TouchListBox
	{
		private bool m_editing;

		public bool Editing
		{
			get { return m_editing; }
			set { m_editing = value; }
		}

		/// <summary>
		/// The radio-style check image nearest the size asked for: 16, 24 or 32 pixels.
		/// </summary>
		public static Image CheckedImage(bool selected, bool isChecked, int size)
		{
			int imageSize = size <= 16 ? 16 : (size <= 24 ? 24 : 32);
			string name = (isChecked ? "RadioChecked" : "Radio") + imageSize.ToString();
			if (selected)
				name += "Selected";
			return DeviceSettings.Instance.GetImage(name);
		}

		private int CheckSize
		{
			get { return TargetImageSize <= 24 ? 16 : (TargetImageSize <= 40 ? 24 : 32); }
		}

		/// <summary>
		/// The column at the right end of a row that holds the check or disclosure mark.
		/// </summary>
		private int MarkColumnLeft(Rectangle bounds)
		{
			return bounds.Right - CheckSize * 2;
		}

		protected override void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			int index = e.Index;
			if (index < 0 || index >= Items.Count)
				return;
			Gadget gadget = (Gadget)Items[index];
			bool selected = (e.State & DrawItemState.Selected) != 0;
			Graphics g = e.Graphics;
			Rectangle rect = e.Bounds;

			e.DrawBackground();

			int size = TargetImageSize;
			int space = size / 8 + 2;
			rect.X += space;
			if (Settings.ShowIcons)
			{
				Image image = null;
				UserIcon icon = gadget.UserIconForSize(size);
				if (icon != null)
				{
					try
					{
						image = icon.LoadImage(selected);
					}
					catch (FormatException)
					{
						image = null;
					}
				}
				if (image == null)
					image = Gadget.ImageFromType(gadget.MainPage, size, selected);
				if (image != null)
				{
					int top = rect.Y + (rect.Height - size) / 2;
					g.DrawImage(image,
						new Rectangle(rect.X, top, size, size),
						new Rectangle(0, 0, image.Width, image.Height),
						GraphicsUnit.Pixel);
				}
				rect.X += size + space;
			}

			int markLeft = MarkColumnLeft(e.Bounds);
			Image mark = m_editing
				? CheckedImage(selected, gadget.UserChecked, CheckSize)
				: DeviceSettings.Instance.GetImage("Disclosure");
			if (mark != null)
			{
				int markSize = CheckSize;
				g.DrawImage(mark,
					new Rectangle(markLeft + (CheckSize * 2 - markSize) / 2, e.Bounds.Y + (e.Bounds.Height - markSize) / 2, markSize, markSize),
					new Rectangle(0, 0, mark.Width, mark.Height),
					GraphicsUnit.Pixel);
			}

			rect.Width = Math.Max(0, markLeft - rect.X);
			g.DrawString(gadget.Caption, e.Font, selected ? BrushSelectedText : BrushText, rect, FormatText);
			base.OnDrawItem(sender, e);
		}

		protected override void OnTappedItem(int index, Point point)
		{
			Rectangle bounds = GetItemBounds(index);
			if (m_editing && point.X >= MarkColumnLeft(bounds))
			{
				Gadget gadget = (Gadget)Items[index];
				gadget.UserChecked = !gadget.UserChecked;
				Invalidate(bounds);
				return;
			}
			base.OnTappedItem(index, point);
		}
	}
}
