/*
 * Two small Windows Forms controls. AlignmentSelector paints a 3×3 grid and turns mouse clicks and
 * arrow keys into a horizontal and vertical StringAlignment pair, raising AlignmentChanged when
 * the user changes the pick. LabelLayoutPanel holds four owner-drawn radio buttons. SetAxis must
 * run first: it stores the Axis and checks the button that matches it, and from then on each
 * button's CheckedChanged handler writes the angle and staggered flag back to that same Axis.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.Designer;

namespace DravoTec.Wizard {
	// *********************************************************************
	//  AlignmentSelector
	// *********************************************************************

	/// <exclude/>
	internal sealed class AlignmentSelector: Control {
		public AlignmentSelector() : base() {
			// Owner-drawn and double-buffered, so OnPaint does all drawing; the transparent back
			// color lets the parent show through between cells.
			SetStyle(
				ControlStyles.UserPaint |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer,true
			);
			this.BackColor = Color.Transparent;
		}
		
		// fields
		StringAlignment m_vAlign = StringAlignment.Near;
		StringAlignment m_hAlign = StringAlignment.Near;
		/// <summary>
		/// Mirrors the UI cues' ShowFocus, so the focus rectangle appears only when the system asks
		/// for focus cues.
		/// </summary>
		bool m_showFocus;

		// events
		public event EventHandler AlignmentChanged;

		void OnAlignmentChanged(EventArgs e) {
			EventHandler handler = this.AlignmentChanged;
			if (handler != null) {
				handler(this,e);
			}
		}

		public StringAlignment HorizontalAlignment {
			get {
				return m_hAlign;
			}
			set {
				m_hAlign = value;
				this.Invalidate();
			}
		}

		public StringAlignment VerticalAlignment {
			get {
				return m_vAlign;
			}
			set {
				m_vAlign = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// The grid puts Far on the left and at the top, so Near reads as Right and Bottom; a click
		/// in the top-left cell gives Far,Far and the text "Left-Top".
		/// </summary>
		public string DescribeAlignment() {
			string h = null,v = null;
			switch(m_hAlign) {
				case StringAlignment.Near:
					h = "Right";
					break;
				case StringAlignment.Center:
					h = "Center";
					break;
				case StringAlignment.Far:
					h = "Left";
					break;
			}
			switch(m_vAlign) {
				case StringAlignment.Near:
					v = "Bottom";
					break;
				case StringAlignment.Center:
					v = "Center";
					break;
				case StringAlignment.Far:
					v = "Top";
					break;
			}
			return h + "-" + v;
		}

		// methods
		protected override void OnMouseDown(MouseEventArgs e) {
			
			base.OnMouseDown (e);

			StringAlignment h,v;
			// Width 60 gives cellw 20: X from 0 to 20 picks the left column (Far), 21 to 40 the
			// center, anything beyond picks the right column (Near); rows work the same way with
			// the height.
			int cellw = this.Width/3;
			int cellh = this.Height/3;

			if (e.X <= cellw) {
				h = StringAlignment.Far;
			} else if (e.X <= cellw * 2) {
				h = StringAlignment.Center;
			} else {
				h = StringAlignment.Near;
			}
			
			if (e.Y <= cellh) {
				v = StringAlignment.Far;
			} else if (e.Y <= cellh * 2) {
				v = StringAlignment.Center;
			} else {
				v = StringAlignment.Near;
			}

			// The event is raised only on a real change; clicking the cell already selected does
			// nothing but take focus.
			if (h != m_hAlign || v != m_vAlign) {
				m_hAlign = h;
				m_vAlign = v;
				OnAlignmentChanged(System.EventArgs.Empty);
				this.Invalidate();
			}

			// Taking focus here lets the arrow keys work right after a click.
			this.Focus();

		}

		protected override void OnPaint(PaintEventArgs e) {

			base.OnPaint (e);

			Pen pen;
			if (this.Enabled) {
				// A new pen is created only when enabled; the shared SystemPens pen in the other
				// branch must not be disposed, hence the Enabled check before pen.Dispose below.
				pen = new Pen(Utils.HighLightBorderColor,1);
			} else {
				pen = System.Drawing.SystemPens.InactiveBorder;
			}

			Color highlightColor;
			if (this.Enabled) {
				highlightColor = ControlPaint.Light(Utils.HighlightColor);
			} else {
				highlightColor = SystemColors.GrayText;
			}

			int cellw = this.Width/3;
			int cellh = this.Height/3;
			Rectangle rect = new Rectangle(1,1,cellw-2,cellh-2);
			StringAlignment h = StringAlignment.Far;
			Rectangle focusRect = Rectangle.Empty;
			Color centerColor, surroundColor;
			int i,j;

			// Column i starts at Far and steps down to Near through h--, and each row does the
			// same through v--, so cell (0,0) is Far,Far, matching the mapping in OnMouseDown.
			for (i = 0; i < 3; i++) {
				StringAlignment v = StringAlignment.Far;
				for (j = 0; j < 3; j++) {
					rect.X = i * cellw + 1;
					rect.Y = j * cellh + 1;

					if (v == this.m_vAlign && h == this.m_hAlign) {
						// Records the selected cell so the focus rectangle can be drawn after the
						// whole grid.
						focusRect = new Rectangle(rect.X + 1,rect.Y + 1,rect.Width,rect.Height);
						centerColor = SystemColors.Control;
						surroundColor = highlightColor;
					} else {
						centerColor = SystemColors.ControlDark;
						surroundColor = SystemColors.Control;
					}

					e.Graphics.DrawRectangle(pen,rect.X+1,rect.Y+1,rect.Width,rect.Height);

					GraphicsPath path = new GraphicsPath();
					// The ellipse is three cells wide and high and centered on the cell's top-left
					// corner, so the gradient fades from centerColor at that corner toward
					// surroundColor.
					RectangleF elRect = new RectangleF(rect.X-rect.Width*1.5f,rect.Y-rect.Height*1.5f,rect.Width*3,rect.Height*3);
					path.AddEllipse(elRect);

					PathGradientBrush b = new PathGradientBrush(path);
					try {
						b.CenterColor = centerColor;
						b.SurroundColors = new Color[] {surroundColor};
						e.Graphics.FillRectangle(b,rect.X+2,rect.Y+2,rect.Width-1,rect.Height-1);
					} finally {
						b.Dispose();
					}
					path.Dispose();
					v--;
				}
				h--;
			}

			if (this.Enabled) {
				pen.Dispose();
			}

			// Needs all three: cues asking for focus, actual focus, and a selected cell found in
			// the loop.
			if (m_showFocus && this.Focused && focusRect.IsEmpty == false) {
				ControlPaint.DrawFocusRectangle(e.Graphics,focusRect);
			}
		}

		protected override void OnChangeUICues(UICuesEventArgs e) {
			
			base.OnChangeUICues(e);

			// A1103: In case the cues changed...
			m_showFocus = e.ShowFocus;

		}

		protected override void OnGotFocus(System.EventArgs e) {
			
			base.OnGotFocus(e);

			// Repaints so the focus rectangle is added on focus and removed on blur.
			this.Invalidate();
		}

		protected override void OnLostFocus(System.EventArgs e){

			base.OnLostFocus (e);

			this.Invalidate();
		}

		
		protected override bool IsInputKey(Keys keyData){

			
			// Returning true for the arrows sends them to OnKeyDown instead of letting the dialog
			// use them to move focus.
			if (((keyData == Keys.Left) || (keyData == Keys.Up)) || (((keyData == Keys.Right) || (keyData == Keys.Down)) || base.IsInputKey(keyData))) {
				return true; }
			return false;
		}


		protected override void OnKeyDown(KeyEventArgs e){

			int hStep,vStep;

			base.OnKeyDown(e);
			hStep = 0;
			vStep = 0;
			switch (e.KeyCode) {
				case Keys.Left:
					hStep = 1;
					break;
				case Keys.Up:
					vStep = 1;
					break;
				case Keys.Right:
					hStep = 2;
					break;
				case Keys.Down:
					vStep = 2;
					break;
				default:
					return;
			}
			// Adding 1 modulo 3 steps toward Far (left or up) and adding 2 steps back one (right
			// or down), wrapping at the edges: Center plus 2 is 3 % 3 = 0, Near; Far plus 1 wraps
			// to Near.
			this.m_hAlign = (StringAlignment)(((int)this.m_hAlign + hStep) % 3);
			this.m_vAlign = (StringAlignment)(((int)this.m_vAlign + vStep) % 3);
			this.Invalidate();
			// Any arrow key always moves the selection, so the event is raised every time, after
			// the repaint is queued.
			this.OnAlignmentChanged(System.EventArgs.Empty);

		}

	} //AlignmentSelector

	// *********************************************************************
	//  LabelLayoutPanel
	// *********************************************************************

	/// <exclude/>
	internal sealed class LabelLayoutPanel : UserControl {

		ImageList m_list;
		Axis m_axis;

		public LabelLayoutPanel() : base() {

			this.InitializeComponent();

			// AddStrip cuts the embedded bitmap into 20×20 images with magenta as transparent;
			// indexes 0 to 3 are the 0º, 45º, 90º and staggered icons, as chosen in m_radio_Paint.
			m_list = new ImageList();
			m_list.ColorDepth = ColorDepth.Depth8Bit;
			m_list.ImageSize = new Size(20, 20);
			m_list.TransparentColor = Color.Magenta;

			Bitmap temp = new Bitmap(GetType(),"Res.LabelLayoutIcons.PNG");
			m_list.Images.AddStrip(temp);

		}

		System.ComponentModel.IContainer components;
		RadioButton m_radioStaggered;
		RadioButton m_radioNinety;
		RadioButton m_radio45;
		RadioButton m_radioZero;
		Label m_lblLayout;


		public void SetAxis(Axis value) {

			m_axis = value;
			// Staggered takes priority over the angle. A LabelAngle other than 0, 45 or 90 leaves
			// every button as it was.
			if (m_axis.Staggered) {
				m_radioStaggered.Checked = true;
			} else {
				switch (m_axis.LabelAngle) {
					case 90:
						this.m_radioNinety.Checked = true;
						break;
					case  45:
						this.m_radio45.Checked = true;
						break;
					case 0: 
						this.m_radioZero.Checked = true;
						break;
				}
			}
		}

		void m_radio_Paint(System.Object sender, System.Windows.Forms.PaintEventArgs e){

			
			// Paints over the whole button after the default drawing, so the standard radio glyph
			// is hidden behind this cell.
			RadioButton radio = (RadioButton)sender;
			int image = 0;
		
			if (radio == this.m_radio45) {
				image = 1;
			} else if (radio == this.m_radioNinety) {
				image = 2;
			} else if (radio == m_radioStaggered) {
				image = 3;
			}

			// Draw cell
			Rectangle rect = radio.ClientRectangle;
			Color color = radio.ForeColor;
			bool active = radio.Enabled;

			Color cellColor;
			if (active) {
				cellColor = Utils.HighlightColor;
			} else {
				cellColor = SystemColors.ControlDark;
			}

			if (radio.Checked) {

				e.Graphics.FillRectangle(Brushes.White,rect);

				e.Graphics.DrawRectangle(active ? SystemPens.Highlight : SystemPens.InactiveBorder,rect.X,rect.Y,rect.Width-1,rect.Height-1);

				// A highlight tint at alpha 64 of 255, about a quarter strength, drawn over the
				// white fill and border.
				Brush cellBrush = new System.Drawing.SolidBrush(Color.FromArgb(64,cellColor));
				e.Graphics.FillRectangle(cellBrush,rect);
				cellBrush.Dispose();

				color = Utils.HighlightColor;

			} else {

				// The background brush is built for the client area of the panel's parent,
				// expressed in this radio's coordinates.
				Rectangle parentRect = radio.RectangleToClient(this.Parent.RectangleToScreen(this.Parent.ClientRectangle));
				Brush backBrush = ShadowedForm.CreateBackgroundBrush(parentRect);
				e.Graphics.FillRectangle(backBrush,e.ClipRectangle);
				backBrush.Dispose();

			}

			// Draw cell's image

			if (active) {
				using (Image icon = this.m_list.Images[image])
					e.Graphics.DrawImageUnscaled(icon,1,1);
			} else {
				using (Image icon = this.m_list.Images[image])
					Utils.DrawGrayScaleImage(e.Graphics,icon,
						new System.Drawing.Rectangle(1,1,20,20));
				color = SystemColors.GrayText;
			}
			
			// Draw string
			rect.X += this.m_list.ImageSize.Width + 1;
			rect.Width -= this.m_list.ImageSize.Width + 1;

			// Draw text
			Brush b = new System.Drawing.SolidBrush(color);
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);

			format.LineAlignment = StringAlignment.Center;
			e.Graphics.DrawString(radio.Text,radio.Font,b,rect,format);

			format.Dispose();

			b.Dispose();

		}

		protected override void OnPaint(PaintEventArgs e) {

			// Fills only the clip rectangle with a brush built for the full client area.
			Brush b = ShadowedForm.CreateBackgroundBrush(this.ClientRectangle);
			e.Graphics.FillRectangle(b,e.ClipRectangle);
			b.Dispose();

		}

		Pen GetPen(int width,DashStyle style,Color color) {
			Pen pen = new Pen(color,width);
			pen.DashStyle = style;
			return pen;
		}

		void m_radioZero_CheckedChanged(object sender, System.EventArgs e) {
			// Each of these handlers writes to m_axis on every check change, so SetAxis must have
			// supplied an axis before any button changes.
			this.m_axis.LabelAngle = 0;
			this.m_axis.Staggered = false;
		}

		void m_radioNinety_CheckedChanged(object sender, System.EventArgs e) {
			this.m_axis.LabelAngle = 90;
			this.m_axis.Staggered = false;
		}

		void m_radio45_CheckedChanged(object sender, System.EventArgs e) {
			this.m_axis.LabelAngle = 45;
			this.m_axis.Staggered = false;
		}

		void m_radioStaggered_CheckedChanged(object sender, System.EventArgs e) {
			this.m_axis.LabelAngle = 0;
			this.m_axis.Staggered = true;
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
				if (m_list != null) {
					m_list.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Places the "&amp;Layout:" label and then the four buttons left to right in a 257×23
		/// panel. The label's TabIndex 0 sends its mnemonic to the 0º button, and every button
		/// shares the paint handler but has its own CheckedChanged handler.
		/// </summary>
		void InitializeComponent() {
			this.m_radioStaggered = new System.Windows.Forms.RadioButton();
			this.m_radioNinety = new System.Windows.Forms.RadioButton();
			this.m_radio45 = new System.Windows.Forms.RadioButton();
			this.m_radioZero = new System.Windows.Forms.RadioButton();
			this.m_lblLayout = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_radioStaggered
			// 
			this.m_radioStaggered.BackColor = System.Drawing.Color.Transparent;
			this.m_radioStaggered.Location = new System.Drawing.Point(172, 0);
			this.m_radioStaggered.Margin = new System.Windows.Forms.Padding(1, 0, 3, 0);
			this.m_radioStaggered.Name = "m_radioStaggered";
			this.m_radioStaggered.Size = new System.Drawing.Size(79, 20);
			this.m_radioStaggered.TabIndex = 4;
			this.m_radioStaggered.Text = "Staggered";
			this.m_radioStaggered.Paint += new System.Windows.Forms.PaintEventHandler(this.m_radio_Paint);
			this.m_radioStaggered.CheckedChanged += new System.EventHandler(this.m_radioStaggered_CheckedChanged);
			// 
			// m_radioNinety
			// 
			this.m_radioNinety.BackColor = System.Drawing.Color.Transparent;
			this.m_radioNinety.Location = new System.Drawing.Point(127, 0);
			this.m_radioNinety.Margin = new System.Windows.Forms.Padding(2, 0, 1, 0);
			this.m_radioNinety.Name = "m_radioNinety";
			this.m_radioNinety.Size = new System.Drawing.Size(44, 20);
			this.m_radioNinety.TabIndex = 3;
			this.m_radioNinety.Text = "90º";
			this.m_radioNinety.Paint += new System.Windows.Forms.PaintEventHandler(this.m_radio_Paint);
			this.m_radioNinety.CheckedChanged += new System.EventHandler(this.m_radioNinety_CheckedChanged);
			// 
			// m_radio45
			// 
			this.m_radio45.BackColor = System.Drawing.Color.Transparent;
			this.m_radio45.Location = new System.Drawing.Point(82, 0);
			this.m_radio45.Margin = new System.Windows.Forms.Padding(1, 0, 2, 0);
			this.m_radio45.Name = "m_radio45";
			this.m_radio45.Size = new System.Drawing.Size(44, 20);
			this.m_radio45.TabIndex = 2;
			this.m_radio45.Text = "45º";
			this.m_radio45.Paint += new System.Windows.Forms.PaintEventHandler(this.m_radio_Paint);
			this.m_radio45.CheckedChanged += new System.EventHandler(this.m_radio45_CheckedChanged);
			// 
			// m_radioZero
			// 
			this.m_radioZero.BackColor = System.Drawing.Color.Transparent;
			this.m_radioZero.Location = new System.Drawing.Point(45, 0);
			this.m_radioZero.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
			this.m_radioZero.Name = "m_radioZero";
			this.m_radioZero.Size = new System.Drawing.Size(37, 20);
			this.m_radioZero.TabIndex = 1;
			this.m_radioZero.Text = "0º";
			this.m_radioZero.Paint += new System.Windows.Forms.PaintEventHandler(this.m_radio_Paint);
			this.m_radioZero.CheckedChanged += new System.EventHandler(this.m_radioZero_CheckedChanged);
			// 
			// m_lblLayout
			// 
			this.m_lblLayout.AutoSize = true;
			this.m_lblLayout.BackColor = System.Drawing.Color.Transparent;
			this.m_lblLayout.Location = new System.Drawing.Point(0, 2);
			this.m_lblLayout.Margin = new System.Windows.Forms.Padding(3, 1, 1, 3);
			this.m_lblLayout.Name = "m_lblLayout";
			this.m_lblLayout.Size = new System.Drawing.Size(41, 14);
			this.m_lblLayout.TabIndex = 0;
			this.m_lblLayout.Text = "&Layout:";
			// 
			// LabelLayout
			// 
			this.Controls.Add(this.m_radioStaggered);
			this.Controls.Add(this.m_radioNinety);
			this.Controls.Add(this.m_radio45);
			this.Controls.Add(this.m_radioZero);
			this.Controls.Add(this.m_lblLayout);
			this.Location = new System.Drawing.Point(14, 13);
			this.Name = "LabelLayout";
			this.Size = new System.Drawing.Size(257, 23);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

	}

} // DravoTec.Wizard
