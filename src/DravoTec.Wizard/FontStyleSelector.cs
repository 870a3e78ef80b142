/*
 * Keeps a FontStyle value in step with three flat toggle buttons for bold, italic and underline,
 * and paints each button itself from a strip of 15x15 glyphs. SetFontStyle pushes a value into the
 * buttons with change handling suppressed; a user click instead rebuilds the value from all three
 * buttons and raises the event whose handlers AddFontStyleChanged registers. PaintButton draws the
 * hover, checked and disabled states and the focus cue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Imaging;
using DravoTec.Designer;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.Wizard
{
	internal sealed class FontStyleSelector:UserControl
	{
		private System.Windows.Forms.CheckBox m_checkBold;
		private System.Windows.Forms.CheckBox m_checkItalic;
		private System.Windows.Forms.CheckBox m_checkUnderline;
		private ImageList m_imageList;
		private FontStyle m_fontStyle;
		/// <summary>
		/// Set during SetFontStyle so CheckBox_CheckedChanged neither rebuilds the value nor raises
		/// the event.
		/// </summary>
		private bool m_inUpdate;
		private bool m_drawFocusCues;
		private EventHandler m_changed;
		private System.ComponentModel.IContainer components;
		
		public FontStyleSelector() {
			InitializeComponent();
			m_imageList=new ImageList();
			m_imageList.ColorDepth=ColorDepth.Depth8Bit;
			m_imageList.ImageSize=new Size(15,15);
			m_imageList.TransparentColor=Color.Magenta;
			// Strip order is bold, italic, underline, matching the indexes the paint handlers
			// pass; magenta pixels are transparent.
			Bitmap bitmap=new Bitmap(GetType(),"Res.fontstyle.png");
			m_imageList.Images.AddStrip(bitmap);
		}
		
		public FontStyle GetFontStyle() {
			return m_fontStyle;
		}

		public void SetFontStyle(FontStyle value) {
			m_inUpdate=true;
			m_fontStyle=value;
			m_checkBold.Checked=((m_fontStyle&FontStyle.Bold)!=0);
			m_checkItalic.Checked=((m_fontStyle&FontStyle.Italic)!=0);
			m_checkUnderline.Checked=((m_fontStyle&FontStyle.Underline)!=0);
			m_inUpdate=false;
		}
		
		public void AddFontStyleChanged(EventHandler value) {
			m_changed+=value;
		}

		public void RemoveFontStyleChanged(EventHandler value) {
			m_changed-=value;
		}
		
		internal void RaiseFontStyleChanged(EventArgs e) {
			if(m_changed==null)
				return;
			m_changed(this,e);
		}
		
		void CheckBox_CheckedChanged(object sender,System.EventArgs e) {
			if(m_inUpdate)
				return;
			// Rebuilt from all three buttons rather than flipping one bit, so the result does not
			// depend on which button sent the event.
			m_fontStyle=FontStyle.Regular;
			if(m_checkBold.Checked)
				m_fontStyle|=FontStyle.Bold;
			if(m_checkItalic.Checked)
				m_fontStyle|=FontStyle.Italic;
			if(m_checkUnderline.Checked)
				m_fontStyle|=FontStyle.Underline;
			RaiseFontStyleChanged(e);
		}
		
		/// <summary>
		/// Wired to both MouseEnter and MouseLeave so the hover highlight appears and disappears at
		/// once.
		/// </summary>
		void BIUSelector_MouseEnter(object sender,System.EventArgs e) {
			((Control)sender).Refresh();
		}

		void m_BIUButton_Paint(object sender,System.Windows.Forms.PaintEventArgs e) {
			PaintButton(sender,e,2);
		}

		void m_ItalicButton_Paint(object sender,System.Windows.Forms.PaintEventArgs e) {
			PaintButton(sender,e,1);
		}

		void m_boldButton_Paint(object sender,PaintEventArgs e) {
			PaintButton(sender,e,0);
		}
		
		void PaintButton(object sender,PaintEventArgs e,int imageIndex) {
			CheckBox button=(CheckBox)sender;
			Rectangle buttonRect=button.ClientRectangle;
			// Hover is read from the cursor position at paint time, which is why entering and
			// leaving force a refresh.
			bool mouseOver=buttonRect.Contains(button.PointToClient(Control.MousePosition));
			bool enabled=button.Enabled;
			Color backColor=enabled ? Utils.HighlightColor : SystemColors.ControlDark;
			if(button.Checked || mouseOver) {
				// Hover shades at alpha 64; a checked button without hover gets 32.
				int alpha=mouseOver ? 64 : 32;
				using(Brush brush=new SolidBrush(Utils.ApplyAlphaToColor(backColor,alpha))) {
					e.Graphics.FillRectangle(brush,buttonRect);
				}
				// Only a pen created here is disposed; the shared system pen is left alone.
				Pen borderPen=Enabled ? new Pen(Utils.HighLightBorderColor,1f) : SystemPens.InactiveBorder;
				e.Graphics.DrawRectangle(borderPen,buttonRect.X,buttonRect.Y,buttonRect.Width-1,buttonRect.Height-1);
				if(Enabled)
					borderPen.Dispose();
			}
			else {
				// Parent's background brush mapped into button coordinates, so the fill lines up
				// with the surface behind the button.
				Rectangle parentRect=button.RectangleToClient(Parent.RectangleToScreen(Parent.ClientRectangle));
				using(Brush brush=ShadowedForm.CreateBackgroundBrush(parentRect)) {
					e.Graphics.FillRectangle(brush,e.ClipRectangle);
				}
			}
			if(enabled) {
				using(Image image=m_imageList.Images[imageIndex]) {
					e.Graphics.DrawImageUnscaled(image,1,1);
				}
			}
			else {
				ImageAttributes imageAttributes=new ImageAttributes();
				ColorMatrix colorMatrix=new ColorMatrix();
				Color disabledTextColor=SystemColors.GrayText;
				// With the rest of the matrix left as identity, the fifth row adds the gray-text
				// color's components to each pixel's red, green and blue.
				colorMatrix.Matrix40=disabledTextColor.R/255f;
				colorMatrix.Matrix41=disabledTextColor.G/255f;
				colorMatrix.Matrix42=disabledTextColor.B/255f;
				imageAttributes.SetColorMatrix(colorMatrix,ColorMatrixFlag.Default,ColorAdjustType.Bitmap);
				using(Image image=m_imageList.Images[imageIndex]) {
					e.Graphics.DrawImage(image,new Rectangle(1,1,15,15),0,0,15,15,GraphicsUnit.Pixel,imageAttributes);
				}
				imageAttributes.Dispose();
			}
			if(m_drawFocusCues && button.Focused)
				ControlPaint.DrawFocusRectangle(e.Graphics,buttonRect);
		}
		
		protected override void OnChangeUICues(UICuesEventArgs e) {
			base.OnChangeUICues(e);
			// Focus rectangles are drawn only while keyboard cues are reported as shown.
			m_drawFocusCues=e.ShowFocus;
		}
		
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components!=null)
					components.Dispose();
				// The image list is not held in components, so it is disposed here.
				m_imageList.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.m_checkBold=new System.Windows.Forms.CheckBox();
			this.m_checkItalic=new System.Windows.Forms.CheckBox();
			this.m_checkUnderline=new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_checkBold
			// 
			this.m_checkBold.Appearance=System.Windows.Forms.Appearance.Button;
			this.m_checkBold.FlatStyle=System.Windows.Forms.FlatStyle.Flat;
			this.m_checkBold.Location=new System.Drawing.Point(1,1);
			this.m_checkBold.Margin=new System.Windows.Forms.Padding(3,3,1,3);
			this.m_checkBold.Name="m_checkBold";
			this.m_checkBold.Size=new System.Drawing.Size(18,18);
			this.m_checkBold.TabIndex=0;
			this.m_checkBold.MouseLeave+=new System.EventHandler(this.BIUSelector_MouseEnter);
			this.m_checkBold.Paint+=new System.Windows.Forms.PaintEventHandler(this.m_boldButton_Paint);
			this.m_checkBold.MouseEnter+=new System.EventHandler(this.BIUSelector_MouseEnter);
			this.m_checkBold.CheckedChanged+=new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// m_checkItalic
			// 
			this.m_checkItalic.Appearance=System.Windows.Forms.Appearance.Button;
			this.m_checkItalic.FlatStyle=System.Windows.Forms.FlatStyle.Flat;
			this.m_checkItalic.Location=new System.Drawing.Point(21,1);
			this.m_checkItalic.Margin=new System.Windows.Forms.Padding(1,3,3,3);
			this.m_checkItalic.Name="m_checkItalic";
			this.m_checkItalic.Size=new System.Drawing.Size(18,18);
			this.m_checkItalic.TabIndex=1;
			this.m_checkItalic.MouseLeave+=new System.EventHandler(this.BIUSelector_MouseEnter);
			this.m_checkItalic.Paint+=new System.Windows.Forms.PaintEventHandler(this.m_ItalicButton_Paint);
			this.m_checkItalic.MouseEnter+=new System.EventHandler(this.BIUSelector_MouseEnter);
			this.m_checkItalic.CheckedChanged+=new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// m_checkUnderline
			// 
			this.m_checkUnderline.Appearance=System.Windows.Forms.Appearance.Button;
			this.m_checkUnderline.FlatStyle=System.Windows.Forms.FlatStyle.Flat;
			this.m_checkUnderline.Location=new System.Drawing.Point(40,1);
			this.m_checkUnderline.Name="m_checkUnderline";
			this.m_checkUnderline.Size=new System.Drawing.Size(18,18);
			this.m_checkUnderline.TabIndex=2;
			this.m_checkUnderline.MouseLeave+=new System.EventHandler(this.BIUSelector_MouseEnter);
			this.m_checkUnderline.Paint+=new System.Windows.Forms.PaintEventHandler(this.m_BIUButton_Paint);
			this.m_checkUnderline.MouseEnter+=new System.EventHandler(this.BIUSelector_MouseEnter);
			this.m_checkUnderline.CheckedChanged+=new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// FontStyleSelector
			// 
			this.BackColor=System.Drawing.SystemColors.Control;
			this.Controls.Add(this.m_checkUnderline);
			this.Controls.Add(this.m_checkItalic);
			this.Controls.Add(this.m_checkBold);
			this.Name="BIUSelector";
			this.Size=new System.Drawing.Size(60,20);
			this.ResumeLayout(false);
		}
	}
}
