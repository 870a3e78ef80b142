using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using OpenNETCF.Win32;
using ValnoVo.MobileClient;

namespace ValnoVo
{
	// <summary>
	/// Summary description for MobileComboBoxForm.
	/// </summary>
	public class MobileComboBoxForm : Form
	{
		private MobileClient.MobileComboBox m_combo;
		private MobileClient.TouchListBox m_touchList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;

    public MobileComboBoxForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    /// <summary>
    /// The list is sized to the form once here and is not resized later.
    /// </summary>
    internal MobileComboBoxForm(MobileClient.MobileComboBox comboBox)
		: this()
		{
		
			m_combo = comboBox;
			this.Text = comboBox.Title;
			
			m_touchList = new ValnoVo.MobileClient.TouchListBox();
			m_touchList.Width = this.Width;
			m_touchList.Height = this.Height;
			foreach(Object item in m_combo.Items)
			{
				m_touchList.Items.Add(item);
			}

			m_touchList.ForeColor = DeviceSettings.Instance.Foreground;
			m_touchList.DrawItem += new ValnoVo.MobileClient.DrawItemEventHandler(OnDrawItem);
			m_touchList.Tapped += new EventHandler(OnTappedItem);
			
			this.Controls.Add(m_touchList);
		}
    
		private void OnDrawItem(object sender, ValnoVo.MobileClient.DrawItemEventArgs args)
		{
			// Text is taken from the drop-down's own items by index, so both lists must stay in
			// the same order.
			Object item = m_combo.Items[args.Index];
          
			Graphics g = args.Graphics;


			bool selected = (args.State & MobileClient.DrawItemState.Selected) != 0;

			//
			// Draw the background.
			//
			args.DrawBackground();

			//
			// Draw the text.
			//
			Rectangle bounds = args.Bounds;
			// Four pixels of padding on the left and right; height unchanged.
			bounds.Inflate(-4, 0);

			g.DrawString(item.ToString(), args.Font,
				selected ? m_touchList.BrushSelectedText : m_touchList.BrushText,
				bounds, m_touchList.FormatText);
          
			//
			// Put the "yes" marker on the right side
			// of the selected item only.
			//
			if(args.Index == m_combo.SelectedIndex)
			{
	
				// The check image shows only on the row matching the drop-down's current choice,
				// not on the list's highlighted row.
				Image img = MobileClient.GadgetListBox.CheckedImage(selected, true, 24);
          
				// Right edge sits one and a half image widths in, so a 24-pixel image leaves 12
				// pixels spare; vertically centred on the row.
				g.DrawImage(img, 
					args.Bounds.Right - (int)(img.Width * 1.5),
					(args.Bounds.Top + args.Bounds.Bottom - img.Height)/2);
			}
		}
    
		private void OnTappedItem(Object sender, EventArgs args)
		{
			// Repaint the old choice's row before the index changes so its check mark is erased,
			// then repaint the new row so the mark appears there.
			m_touchList.Invalidate(m_touchList.GetItemBounds(m_combo.SelectedIndex));
			m_combo.SelectedIndex = m_touchList.SelectedIndex;
			m_touchList.Invalidate(m_touchList.GetItemBounds(m_combo.SelectedIndex));
		}
    
		protected override void OnClosing(CancelEventArgs e)
		{
			// Copies the chosen item's text to the drop-down when a choice is made.
			if(m_combo.SelectedIndex >= 0)
				m_combo.Text = m_combo.Items[m_combo.SelectedIndex].ToString();
		}
    
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.Menu = this.mainMenu1;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Text = "MobileComboBoxForm";
			this.AutoScroll = true;

		}
		#endregion
	}
}
