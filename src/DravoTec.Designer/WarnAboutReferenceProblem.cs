using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.Designer {
	/// <summary>
	/// Told after the extension manager added extensions whose assemblies the project does not
	/// reference as files of its own (not resolved by the designer, loaded from the global assembly
	/// cache, or not referenced at all).
	/// </summary>
	internal class WarnAboutReferenceProblem : ShadowedForm {
		private Label messageLabel;
		private LinkLabel okLinkLabel;

		public WarnAboutReferenceProblem() {
			InitializeComponent();
			Moveable = true;
		}

		protected override Font CaptionFont {
			get { return messageLabel.Font; }
		}

		private void InitializeComponent() {
			this.messageLabel = new Label();
			this.okLinkLabel = new LinkLabel();
			this.SuspendLayout();
			this.messageLabel.BackColor = Color.Transparent;
			this.messageLabel.Location = new Point(13, 13);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new Size(394, 78);
			this.messageLabel.TabIndex = 0;
			this.messageLabel.Text = "One or more of the extensions added to the chart are not referenced by the project " +
				"from a file of their own (they were loaded from the global assembly cache or could not be " +
				"resolved by the designer).\n\nAdd a reference to each extension assembly, with Copy Local " +
				"set, so that the project builds and runs with them.";
			this.okLinkLabel.AutoSize = true;
			this.okLinkLabel.BackColor = Color.Transparent;
			this.okLinkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
			this.okLinkLabel.LinkColor = Color.FromArgb(83, 123, 219);
			this.okLinkLabel.Location = new Point(380, 100);
			this.okLinkLabel.Name = "okLinkLabel";
			this.okLinkLabel.TabIndex = 1;
			this.okLinkLabel.TabStop = true;
			this.okLinkLabel.Text = "&OK";
			this.okLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnOkLinkClicked);
			this.ClientSize = new Size(420, 124);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.okLinkLabel);
			this.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WarnAboutReferenceProblem";
			this.Text = "DravoTec Extensions";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void OnOkLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
