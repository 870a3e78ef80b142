/*
 * Draws a one-line box with a black border and the text of the selected entry in Items. A tap
 * opens a modal MobileComboBoxForm, which is given this control.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo.MobileClient
{
using Microsoft.WindowsCE.Forms;

	class MobileComboBox : System.Windows.Forms.Control
	{
		public MobileComboBox()
		{
			m_list = new ArrayList();
		}
		public ComboBoxStyle DropDownStyle
		{
			get 
			{
				return m_comboBoxStyle;
			}

			set 
			{
				m_comboBoxStyle = value;
			}
		}

		private ComboBoxStyle m_comboBoxStyle;

		public string Title
		{
			get 
			{
				return m_title;
			}

			set 
			{
				m_title = value;
			}
		}

		public int SelectedIndex
		{
			get 
			{
				return m_selectedIndex;
			}

			set 
			{
				m_selectedIndex = value;
			}
		}

		private int m_selectedIndex;

		public ArrayList Items
		{
			get 
			{
				return m_list;
			}
		}
		private ArrayList m_list;
		private string m_title;

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle r = this.ClientRectangle ;
			// Shrinks the rectangle by one pixel so the right and bottom border lines, drawn at
			// Right and Bottom, stay inside the client area.
			r.Width -= 1 ;
			r.Height -= 1 ;

			Pen penBlack = new Pen(Color.FromArgb(0x00, 0x00, 0x00));
			g.DrawRectangle(penBlack, r);
			penBlack.Dispose();

			String s = "";
			// A selected index of -1, or one at or past Count, leaves the box blank instead of
			// throwing.
			if (m_selectedIndex >= 0 && m_selectedIndex < m_list.Count)
			{
				s = m_list[m_selectedIndex].ToString();
			}
			// Keeps the text 4 pixels from the sides and 1 pixel from the top and bottom border.
			r.Inflate( -4, -1);
			Brush black = new SolidBrush(ForeColor);
			StringFormat strFormat = new StringFormat();
			strFormat.LineAlignment = StringAlignment.Center;
			g.DrawString(s, Font, black, r, strFormat);
			strFormat.Dispose();
			black.Dispose();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			MobileComboBoxForm comboFrm = new MobileComboBoxForm(this);
			// ShowDialog blocks until the form closes, so the form is disposed only after the user
			// is done with it.
			comboFrm.ShowDialog();
			comboFrm.Dispose();
		}
	}
}
