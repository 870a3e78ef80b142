namespace ValnoVo.Configuration {
    partial class SecuritySettingsForm {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button m_buttonCancel;
        private System.Windows.Forms.Button m_buttonOK;
        private System.Windows.Forms.Label m_labelTitle;
        private System.Windows.Forms.Label m_signatureName;
        private System.Windows.Forms.LinkLabel m_signatureSettings;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.m_buttonCancel = new System.Windows.Forms.Button();
            this.m_buttonOK = new System.Windows.Forms.Button();
            this.m_labelTitle = new System.Windows.Forms.Label();
            this.m_signatureName = new System.Windows.Forms.Label();
            this.m_signatureSettings = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            //
            // m_buttonCancel
            //
            this.m_buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonCancel.Location = new System.Drawing.Point(364, 333);
            this.m_buttonCancel.Name = "button1";
            this.m_buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.m_buttonCancel.TabIndex = 2;
            this.m_buttonCancel.Text = "Cancel";
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            this.m_buttonCancel.Click += new System.EventHandler(this.m_buttonCancel_Click);
            //
            // m_buttonOK
            //
            this.m_buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_buttonOK.Location = new System.Drawing.Point(283, 333);
            this.m_buttonOK.Name = "buttonOK";
            this.m_buttonOK.Size = new System.Drawing.Size(75, 23);
            this.m_buttonOK.TabIndex = 3;
            this.m_buttonOK.Text = "OK";
            this.m_buttonOK.UseVisualStyleBackColor = true;
            this.m_buttonOK.Click += new System.EventHandler(this.m_buttonOK_Click);
            //
            // m_labelTitle
            //
            this.m_labelTitle.AutoSize = true;
            this.m_labelTitle.Location = new System.Drawing.Point(30, 9);
            this.m_labelTitle.Name = "m_labelTitle";
            this.m_labelTitle.Size = new System.Drawing.Size(248, 13);
            this.m_labelTitle.TabIndex = 8;
            this.m_labelTitle.Text = "How confidential information is stored in this gadget";
            //
            // m_signatureName
            //
            this.m_signatureName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.m_signatureName.BackColor = System.Drawing.Color.Transparent;
            this.m_signatureName.Location = new System.Drawing.Point(80, 230);
            this.m_signatureName.Name = "m_signatureName";
            this.m_signatureName.Size = new System.Drawing.Size(262, 16);
            this.m_signatureName.TabIndex = 9;
            this.m_signatureName.UseCompatibleTextRendering = true;
            this.m_signatureName.Visible = false;
            //
            // m_signatureSettings
            //
            this.m_signatureSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_signatureSettings.AutoSize = true;
            this.m_signatureSettings.BackColor = System.Drawing.Color.Transparent;
            this.m_signatureSettings.Location = new System.Drawing.Point(368, 177);
            this.m_signatureSettings.Name = "m_signatureSettings";
            this.m_signatureSettings.Size = new System.Drawing.Size(45, 17);
            this.m_signatureSettings.TabIndex = 10;
            this.m_signatureSettings.TabStop = true;
            this.m_signatureSettings.Text = "Settings";
            this.m_signatureSettings.UseCompatibleTextRendering = true;
            this.m_signatureSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_signatureSettings_LinkClicked);
            //
            // SecuritySettingsForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(456, 368);
            this.Controls.Add(this.m_signatureSettings);
            this.Controls.Add(this.m_signatureName);
            this.Controls.Add(this.m_labelTitle);
            this.Controls.Add(this.m_buttonOK);
            this.Controls.Add(this.m_buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SecuritySettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Gadget Security Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
