/*
 * Shows a borderless, draggable about box with the version of a component's assembly and the
 * license details from the host service. The caller passes a component to RefreshLicenseInfo,
 * which fills the labels. When the host's license has no serial, the serial, message and trial
 * status are read by reflection from the component's License property. The background is drawn
 * from three resource bitmaps, and clicking the version or serial label copies its text.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DravoTec.Designer {

	internal class AboutForm : ShadowedForm {

		private ISFXDesignerHostService hostService;
		private IContainer components;
		private Label versionLabel;
		private Label serialLabel;
		private Label userNameLabel;
		private Label companyLabel;
		private LinkLabel closeLinkLabel;
		private ToolTip toolTip;
		private Label messageLabel;
		private Panel infoPanel;
		private Label expirationLabel;

		/// <summary>
		/// Loaded in the constructor and released in Dispose whatever the disposing flag is.
		/// </summary>
		private Bitmap headerImage;
		private Bitmap horizontalRepeater;
		private Bitmap verticalRepeater;

		public AboutForm(ISFXDesignerHostService hostService) {
			this.hostService = hostService;
			InitializeComponent();
			headerImage = ChartHelpers.GetResourceBitmap("AboutHeader.png");
			horizontalRepeater = ChartHelpers.GetResourceBitmap("AboutHorizontalRepeater.png");
			verticalRepeater = ChartHelpers.GetResourceBitmap("AboutVerticalRepeater.png");
			Moveable = true;
			CaptionVisible = false;
			MovingHandleHeight = 80;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			headerImage.Dispose();
			horizontalRepeater.Dispose();
			verticalRepeater.Dispose();
			base.Dispose(disposing);
		}

		internal void RefreshLicenseInfo(object component) {
			Assembly assembly = component.GetType().Assembly;
			FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
			versionLabel.Text = string.Format("{0}.{1}.{2}.{3}", versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);

			LicenseInfo license = hostService.ReadLicense();
			companyLabel.Text = license.Company;
			userNameLabel.Text = license.UserName;

			// With no serial from the host, the serial and message come from the component's own
			// license object and are stored on the local license value, so the shared display code
			// below uses them.
			if (license.Serial == null) {
				Type licenseType;
				object licenseObject;
				ResolveLicenseObject(component, out licenseType, out licenseObject);
				license.Serial = (string)licenseType.InvokeMember("Serial", BindingFlags.GetProperty, null, licenseObject, null);
				license.Message = (string)licenseType.InvokeMember("Message", BindingFlags.GetProperty, null, licenseObject, null);

				// Trial status is only queried when there is a message to show beside it.
				if (license.Message != null) {
					bool trial = (bool)licenseType.InvokeMember("Trial", BindingFlags.GetProperty, null, licenseObject, null);
					if (trial) {
						expirationLabel.Left = messageLabel.Right;
						expirationLabel.Visible = true;
						int daysRemaining = (int)licenseType.InvokeMember("DaysRemaining", BindingFlags.GetProperty, null, licenseObject, null);
						bool expired = (bool)licenseType.InvokeMember("Expired", BindingFlags.GetProperty, null, licenseObject, null);
						// An expired trial reports a negative DaysRemaining, which is negated: -3
						// shows " - Expired 3 days ago !", while 12 shows " - 12 days remaining".
						if (expired)
							expirationLabel.Text = string.Format(" - Expired {0} days ago !", -daysRemaining);
						else
							expirationLabel.Text = string.Format(" - {0} days remaining", daysRemaining);
					}
				}
			}

			serialLabel.Text = license.Serial;

			// The message label starts hidden and only appears when a message exists.
			if (license.Message != null) {
				messageLabel.Visible = true;
				messageLabel.Text = license.Message;
			}
		}

		/// <summary>
		/// Looks up the interface named "&lt;component namespace&gt;.Internal.IContainerX" on the
		/// component's type and reads its License property. It then finds
		/// "&lt;namespace&gt;.Internal.ILicense" on that object's type, which the caller uses for
		/// every property read. If either interface is missing, GetInterface yields null and the
		/// next call throws.
		/// </summary>
		protected virtual void ResolveLicenseObject(object component, out Type licenseType, out object licenseObject) {
			Type componentType = component.GetType();
			Type containerType = componentType.GetInterface(string.Concat(componentType.Namespace, ".Internal.IContainerX"));
			licenseObject = containerType.InvokeMember("License", BindingFlags.GetProperty, null, component, null);
			licenseType = licenseObject.GetType().GetInterface(string.Concat(componentType.Namespace, ".Internal.ILicense"));
		}

		protected override Font CaptionFont {
			get { return this.Font; }
		}

		protected override void OnPaintBackground(PaintEventArgs e) {
			e.Graphics.DrawImageUnscaled(headerImage, 0, 0);
			Rectangle bounds = this.ClientRectangle;

			// Tiles run right from the header's edge along the top and down from its bottom along
			// the left side.
			for (int x = headerImage.Width; x < bounds.Width; x += horizontalRepeater.Width)
				e.Graphics.DrawImageUnscaled(horizontalRepeater, x, 0);

			for (int y = headerImage.Height; y < bounds.Height; y += verticalRepeater.Height)
				e.Graphics.DrawImageUnscaled(verticalRepeater, 0, y);

			// Fills the area below and right of the header corner with the back color.
			bounds = new Rectangle(headerImage.Width, headerImage.Height, bounds.Width - headerImage.Width, bounds.Height - headerImage.Height);
			using (Brush brush = new SolidBrush(this.BackColor)) {
				e.Graphics.FillRectangle(brush, bounds);
			}
		}

		/// <summary>
		/// Does not call the base, so only the background and child controls are drawn.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
		}

		private void OnCloseLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			Close();
		}

		private void OnCopyLabelMouseEnter(object sender, EventArgs e) {
			Control control = (Control)sender;
			control.BackColor = SystemColors.Highlight;
			control.ForeColor = SystemColors.HighlightText;
		}

		private void OnCopyLabelMouseLeave(object sender, EventArgs e) {
			Control control = (Control)sender;
			control.BackColor = Color.Transparent;
			control.ForeColor = this.ForeColor;
		}

		private void OnCopyLabelClick(object sender, EventArgs e) {
			Control control = (Control)sender;
			// The true argument keeps the copied text on the clipboard after the application
			// exits.
			Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, control.Text), true);
		}

		private void OnInfoPanelPaint(object sender, PaintEventArgs e) {
			Rectangle bounds = infoPanel.ClientRectangle;
			// Shrinks the rectangle by one pixel because DrawRectangle with a one-pixel pen draws
			// one pixel past Width and Height.
			bounds.Width -= 1;
			bounds.Height -= 1;
			using (Pen pen = new Pen(AssemblyFilter.ApplyAlpha(this.ForeColor, 128), 1f)) {
				e.Graphics.DrawRectangle(pen, bounds);
			}
		}

		private void InitializeComponent() {
			this.components = new Container();
			this.companyLabel = new Label();
			this.userNameLabel = new Label();
			this.serialLabel = new Label();
			this.closeLinkLabel = new LinkLabel();
			this.versionLabel = new Label();
			this.toolTip = new ToolTip(this.components);
			this.messageLabel = new Label();
			this.infoPanel = new Panel();
			this.expirationLabel = new Label();
			Label trademarkLabel = new Label();
			Label copyrightLabel = new Label();
			Label serialCaptionLabel = new Label();
			Label nameCaptionLabel = new Label();
			Label companyCaptionLabel = new Label();
			Label licensedToLabel = new Label();
			Label versionCaptionLabel = new Label();
			this.infoPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// label1
			//
			trademarkLabel.AutoSize = true;
			trademarkLabel.BackColor = Color.Transparent;
			trademarkLabel.Font = new Font("Tahoma", 6.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			trademarkLabel.Location = new Point(28, 241);
			trademarkLabel.Name = "label1";
			trademarkLabel.Size = new Size(244, 11);
			trademarkLabel.TabIndex = 5;
			trademarkLabel.Text = "DravoTec ® is a registered trademark of SysaVo, Inc.";
			//
			// label2
			//
			copyrightLabel.AutoSize = true;
			copyrightLabel.BackColor = Color.Transparent;
			copyrightLabel.Font = new Font("Tahoma", 6.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			copyrightLabel.Location = new Point(29, 225);
			copyrightLabel.Name = "label2";
			copyrightLabel.Size = new Size(178, 11);
			copyrightLabel.TabIndex = 6;
			copyrightLabel.Text = "Copyright © 1993-2005 SysaVo, Inc.";
			//
			// serialLabel
			//
			serialCaptionLabel.BackColor = Color.Transparent;
			serialCaptionLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
			serialCaptionLabel.Location = new Point(3, 66);
			serialCaptionLabel.Name = "serialLabel";
			serialCaptionLabel.Size = new Size(74, 13);
			serialCaptionLabel.TabIndex = 3;
			serialCaptionLabel.Text = "Serial #:";
			serialCaptionLabel.TextAlign = ContentAlignment.TopRight;
			//
			// label3
			//
			nameCaptionLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
			nameCaptionLabel.Location = new Point(3, 9);
			nameCaptionLabel.Name = "label3";
			nameCaptionLabel.Size = new Size(74, 13);
			nameCaptionLabel.TabIndex = 12;
			nameCaptionLabel.Text = "Name:";
			nameCaptionLabel.TextAlign = ContentAlignment.TopRight;
			//
			// label4
			//
			companyCaptionLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
			companyCaptionLabel.Location = new Point(3, 28);
			companyCaptionLabel.Name = "label4";
			companyCaptionLabel.Size = new Size(74, 13);
			companyCaptionLabel.TabIndex = 13;
			companyCaptionLabel.Text = "Company:";
			companyCaptionLabel.TextAlign = ContentAlignment.TopRight;
			//
			// label5
			//
			licensedToLabel.AutoSize = true;
			licensedToLabel.BackColor = Color.Transparent;
			licensedToLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
			licensedToLabel.Location = new Point(29, 91);
			licensedToLabel.Name = "label5";
			licensedToLabel.Size = new Size(152, 13);
			licensedToLabel.TabIndex = 17;
			licensedToLabel.Text = "This product is licensed to:";
			//
			// label6
			//
			versionCaptionLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
			versionCaptionLabel.Location = new Point(3, 47);
			versionCaptionLabel.Name = "label6";
			versionCaptionLabel.Size = new Size(74, 13);
			versionCaptionLabel.TabIndex = 18;
			versionCaptionLabel.Text = "Version:";
			versionCaptionLabel.TextAlign = ContentAlignment.TopRight;
			//
			// m_company
			//
			this.companyLabel.AutoSize = true;
			this.companyLabel.BackColor = Color.Transparent;
			this.companyLabel.Location = new Point(93, 28);
			this.companyLabel.Name = "m_company";
			this.companyLabel.Size = new Size(48, 13);
			this.companyLabel.TabIndex = 11;
			this.companyLabel.Text = "Company";
			//
			// m_userName
			//
			this.userNameLabel.AutoSize = true;
			this.userNameLabel.BackColor = Color.Transparent;
			this.userNameLabel.Location = new Point(93, 9);
			this.userNameLabel.Name = "m_userName";
			this.userNameLabel.Size = new Size(52, 13);
			this.userNameLabel.TabIndex = 10;
			this.userNameLabel.Text = "UserName";
			//
			// m_serial
			//
			this.serialLabel.AutoSize = true;
			this.serialLabel.BackColor = Color.Transparent;
			this.serialLabel.Location = new Point(93, 66);
			this.serialLabel.Name = "m_serial";
			this.serialLabel.Size = new Size(16, 13);
			this.serialLabel.TabIndex = 4;
			this.serialLabel.Text = "SN";
			this.toolTip.SetToolTip(this.serialLabel, "Click to Copy");
			this.serialLabel.MouseLeave += new EventHandler(this.OnCopyLabelMouseLeave);
			this.serialLabel.Click += new EventHandler(this.OnCopyLabelClick);
			this.serialLabel.MouseEnter += new EventHandler(this.OnCopyLabelMouseEnter);
			//
			// m_linkLabelClose
			//
			this.closeLinkLabel.AutoSize = true;
			this.closeLinkLabel.BackColor = Color.Transparent;
			this.closeLinkLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
			this.closeLinkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
			this.closeLinkLabel.LinkColor = Color.FromArgb(86, 108, 146);
			this.closeLinkLabel.Location = new Point(319, 260);
			this.closeLinkLabel.Name = "m_linkLabelClose";
			this.closeLinkLabel.Size = new Size(80, 13);
			this.closeLinkLabel.TabIndex = 14;
			this.closeLinkLabel.TabStop = true;
			this.closeLinkLabel.Text = "Close Window";
			this.closeLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnCloseLinkClicked);
			//
			// m_version
			//
			this.versionLabel.AutoSize = true;
			this.versionLabel.BackColor = Color.Transparent;
			this.versionLabel.Location = new Point(93, 47);
			this.versionLabel.Name = "m_version";
			this.versionLabel.Size = new Size(38, 13);
			this.versionLabel.TabIndex = 2;
			this.versionLabel.Text = "Version";
			this.toolTip.SetToolTip(this.versionLabel, "Click to Copy");
			this.versionLabel.MouseLeave += new EventHandler(this.OnCopyLabelMouseLeave);
			this.versionLabel.Click += new EventHandler(this.OnCopyLabelClick);
			this.versionLabel.MouseEnter += new EventHandler(this.OnCopyLabelMouseEnter);
			//
			// toolTip
			//
			this.toolTip.BackColor = Color.FromArgb(235, 241, 254);
			this.toolTip.ForeColor = Color.FromArgb(86, 108, 146);
			this.toolTip.IsBalloon = true;
			//
			// m_message
			//
			this.messageLabel.AutoSize = true;
			this.messageLabel.BackColor = Color.Transparent;
			this.messageLabel.ForeColor = Color.DarkRed;
			this.messageLabel.Location = new Point(29, 202);
			this.messageLabel.Name = "m_message";
			this.messageLabel.Size = new Size(61, 13);
			this.messageLabel.TabIndex = 15;
			this.messageLabel.Text = "Trial Version";
			this.messageLabel.Visible = false;
			//
			// m_panel
			//
			this.infoPanel.BackColor = Color.FromArgb(245, 248, 254);
			this.infoPanel.Controls.Add(versionCaptionLabel);
			this.infoPanel.Controls.Add(companyCaptionLabel);
			this.infoPanel.Controls.Add(nameCaptionLabel);
			this.infoPanel.Controls.Add(this.userNameLabel);
			this.infoPanel.Controls.Add(this.companyLabel);
			this.infoPanel.Controls.Add(serialCaptionLabel);
			this.infoPanel.Controls.Add(this.serialLabel);
			this.infoPanel.Controls.Add(this.versionLabel);
			this.infoPanel.Location = new Point(21, 106);
			this.infoPanel.Name = "m_panel";
			this.infoPanel.Size = new Size(378, 90);
			this.infoPanel.TabIndex = 16;
			this.infoPanel.Paint += new PaintEventHandler(this.OnInfoPanelPaint);
			//
			// m_expiration
			//
			this.expirationLabel.AutoSize = true;
			this.expirationLabel.BackColor = Color.Transparent;
			this.expirationLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
			this.expirationLabel.ForeColor = Color.DarkRed;
			this.expirationLabel.Location = new Point(339, 202);
			this.expirationLabel.Name = "m_expiration";
			this.expirationLabel.Size = new Size(60, 13);
			this.expirationLabel.TabIndex = 18;
			this.expirationLabel.Text = "Expiration";
			this.expirationLabel.Visible = false;
			//
			// AboutBox
			//
			this.AcceptButton = this.closeLinkLabel;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = Color.FromArgb(235, 241, 254);
			this.CancelButton = this.closeLinkLabel;
			this.ClientSize = new Size(422, 282);
			this.Controls.Add(this.expirationLabel);
			this.Controls.Add(licensedToLabel);
			this.Controls.Add(this.infoPanel);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.closeLinkLabel);
			this.Controls.Add(copyrightLabel);
			this.Controls.Add(trademarkLabel);
			this.DoubleBuffered = true;
			this.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			this.ForeColor = Color.FromArgb(86, 108, 146);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.infoPanel.ResumeLayout(false);
			this.infoPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
