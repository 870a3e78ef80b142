/*
 * Shows a 16-pixel status icon beside a text label on a tinted, bordered panel. Setting Style
 * picks the icon and also decides the tint that OnPaint draws, while Text reads and writes the
 * inner label directly.
 */
namespace DravoTec.Wizard.HelperControls {
	[System.ComponentModel.ToolboxItem(false)]
	public class InfoLabel : System.Windows.Forms.UserControl {
		private InfoLabelStyle panelStyle;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label information;
		private System.Windows.Forms.PictureBox pictureBox;

		public InfoLabel() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Values other than the four listed styles are stored but leave the current icon
		/// unchanged. The setter does not invalidate, so a new tint appears only when the control
		/// next repaints.
		/// </summary>
		public InfoLabelStyle Style {
			get {
				return panelStyle;
			}
			set {
				panelStyle = value;
				switch (value) {
					case InfoLabelStyle.Ok:
						pictureBox.Image = ImageListIcons.OkIcon;
						break;
					case InfoLabelStyle.Error:
						pictureBox.Image = ImageListIcons.ErrorIcon;
						break;
					case InfoLabelStyle.Informational:
						pictureBox.Image = ImageListIcons.InformationBubbleIcon;
						break;
					case InfoLabelStyle.Tip:
						pictureBox.Image = ImageListIcons.TipBubbleIcon;
						break;
				}
			}
		}
		
		/// <summary>
		/// Forwards to the inner label rather than the control's own caption, so text set here
		/// appears beside the icon.
		/// </summary>
		public override string Text {
			get {
				return information.Text;
			}
			set {
				information.Text = value;
			}
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			base.OnPaint (e);

			// Only the Ok style gets the ControlDark-based tint, with its red channel replaced by
			// that of ControlLight; every other style uses the highlight background colour.
			System.Drawing.Color backColor;
			if (panelStyle == InfoLabelStyle.Ok) {
				backColor = Utils.ApplyAlphaToColor(System.Drawing.SystemColors.ControlDark, 96);
				backColor = System.Drawing.Color.FromArgb(System.Drawing.SystemColors.ControlLight.R, backColor.G, backColor.B);
			}
			else {
				backColor = Utils.ApplyAlphaToColor(Utils.HighLightBackgroundColor, 128);
			}

			using (System.Drawing.SolidBrush backBrush = new System.Drawing.SolidBrush(backColor)) {
				e.Graphics.FillRectangle(backBrush, e.ClipRectangle);
			}

			System.Drawing.Rectangle rect = ClientRectangle;
			// Width and height are reduced by one because DrawRectangle covers one extra pixel on
			// the right and bottom edges, which would otherwise fall outside the client area.
			e.Graphics.DrawRectangle(System.Drawing.SystemPens.InactiveBorder, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.information = new System.Windows.Forms.Label();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// information
			// 
			this.information.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.information.BackColor = System.Drawing.Color.Transparent;
			this.information.Location = new System.Drawing.Point(23, 4);
			this.information.Name = "m_label";
			this.information.Size = new System.Drawing.Size(194, 52);
			this.information.TabIndex = 0;
			this.information.Text = "label1";
			// 
			// pictureBox
			// 
			this.pictureBox.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox.Location = new System.Drawing.Point(4, 4);
			this.pictureBox.Name = "m_pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(16, 16);
			this.pictureBox.TabIndex = 1;
			this.pictureBox.TabStop = false;
			// 
			// InfoLabel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.information);
			this.Name = "InfoLabel";
			this.Size = new System.Drawing.Size(220, 62);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
