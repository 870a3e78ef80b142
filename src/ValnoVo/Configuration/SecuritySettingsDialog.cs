namespace ValnoVo.Configuration
{
    using ValnoVo.Data;

    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    internal class SecuritySettingsDialog : Form
    {
        private GlobalInfo m_info;
        private IntPtr m_cert;
        private IntPtr m_origCert;
        private IconSelector selector;
        private IContainer components;
        private Button m_buttonCancel;
        private Button m_buttonOK;
        private Label m_labelTitle;
        private Label m_signatureName;
        private LinkLabel m_signatureSettings;

        #region Public members
        public SecuritySettingsDialog()
        {
            this.InitializeComponent();

            this.Icon = AppHelpers.GetMainIcon();
            GadgetHelper.StyleTitle(m_labelTitle);
        }

        public SecuritySettingsDialog(GlobalInfo globalInfo)
            : this()
        {
            m_info = globalInfo;

            string certName = Resources.DigitalSignatureEmpty;
            // This default is overwritten by every branch below except an unknown text type, which
            // then starts on the DPAPI item.
            int selected = 1;

            ISecureText text = globalInfo.NextSecureText;
            if (text == null || text is ClearText)
            {
                selected = 0;
            }
            else if (text is DpapiText)
            {
                selected = 1;
            }
            else if (text is DigitalSignatureText)
            {
                var ds = (DigitalSignatureText)text;
                // m_origCert records the handle that came with the settings, so ReleaseCertificate
                // never frees it.
                m_cert = m_origCert = ds.Certificate;
                selected = 2;
                // A signature setting with no certificate keeps the empty caption, and OK stays
                // disabled.
                if (m_cert != IntPtr.Zero)
                {
                    certName = string.Format(
                        Resources.DigitalSignatureSelected,
                        ds.CertificateName);
                }
            }

            // Create selector
            selector = new IconSelector();
            // The order of these items sets the indexes used elsewhere: 0 is plain text, 1 is
            // DPAPI, 2 is digital signature.
            IconSelectorItem[] items = new IconSelectorItem[3];
            ResourceManager manager = Resources.ConfigurationResourceManager;
            items[0] = new IconSelectorItem(manager, "ClearText");
            items[1] = new IconSelectorItem(manager, "Dpapi");
            items[2] = new IconSelectorItem(manager, "DigitalSignature");
            selector.Items = items;

            DPIAwarePaint paint = new DPIAwarePaint();

            // Style selector widget
            selector.Location = paint.TransformToPoint(16f, 40f);    // Logical coordinates
            selector.Size = paint.TransformToSize(424f, 250f);    // Logical coordinates
            selector.TitleGap = 1;
            selector.IconGap = 9;
            selector.RadioButtons = false;
            selector.ExtraSelection = 4;
            selector.IntegralHeight = true;
            selector.SelectedIndex = selected;
            selector.SelectedIndexChanged += this.OnSelectionChanged;

            // Make it more attractive
            m_signatureSettings.Font = selector.BuildTitleFont();

            // We need this custom item to display a certificate
            selector.Items[2].Text = string.Format(Resources.DigitalSignature_Text, certName);
            // Update the controls for the initial selection
            this.OnSelectionChanged(null, EventArgs.Empty);

            // Add the single control
            SuspendLayout();
            this.Controls.Add(selector);
            // The link moves inside the selector so that it draws over the selector item.
            this.Controls.Remove(m_signatureSettings);
            selector.Controls.Add(m_signatureSettings);
            ResumeLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Draw seam
            GadgetHelper.DrawSeam(e.Graphics, this);
        }
        #endregion

        #region Private members             
        #region Events handling
        private void OnOkClick(Object sender, EventArgs e)
        {
            // Save selection
            ISecureText newText;
            int sel = selector.SelectedIndex;
            if (sel == 0)
            {
                newText = new ClearText();
            }
            else if (sel == 1)
            {
                newText = new DpapiText();
            }
            else
            {
                var textDS = new DigitalSignatureText();
                textDS.Certificate = m_cert;
                newText = textDS;
            }

            // A certificate picked in this dialog is released unless the signature option is
            // saved, and the original one is kept.
            if (sel != 2)
                ReleaseCertificate();

            m_info.m_nextSecureText = newText;
            m_info.m_allDirty = true;

            // Save settings
            AppHelpers.WriteUserSetting("Type", newText.GetType().FullName, "SecuritySettings");

            // Only storage types that support persistence write extra values under the
            // SecuritySettings key.
            var pers = newText as IPersistableWrapper;
            if (pers != null)
            {
                RegistryPersistWriter pr = new RegistryPersistWriter(Registry.CurrentUser, Settings.RegistryKeyName + @"\SecuritySettings");
                pers.Serialize(true, pr);
                pr.Close();
            }
        }

        private void OnSelectionChanged(Object sender, EventArgs e)
        {
            bool isDS = selector.SelectedIndex == 2;
            // Signing requires a certificate, so OK stays disabled until one is chosen.
            m_buttonOK.Enabled = !isDS || m_cert != IntPtr.Zero;
            m_signatureSettings.Visible = isDS;
        }

        private void ReleaseCertificate()
        {
            // Clear memory
            if (m_cert != m_origCert && m_cert != IntPtr.Zero)
            {
                NativeMethods.CertFreeCertificateContext(m_cert);
                m_cert = IntPtr.Zero;
            }
        }

        private void OnSettingsLinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
        {
            var frm = new CertificatePickerDialog(true);
            // The picker receives the current handle, and its returned handle replaces the current
            // one only when the user clicks OK.
            frm.SetCertificate(m_cert);
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                // Clear memory
                ReleaseCertificate();
                m_cert = frm.GetCertificate();

                string cn;
                bool ok;
                if (m_cert != IntPtr.Zero)
                {
                    cn = string.Format(Resources.DigitalSignatureSelected, frm.GetCertificateName());
                    ok = true;
                }
                else
                {
                    ok = false;
                    cn = Resources.DigitalSignatureEmpty;
                }

                selector.Items[2].Text = string.Format(Resources.DigitalSignature_Text, cn);

                m_buttonOK.Enabled = ok;
            }
            frm.Dispose();
        }

        private void OnCancelClick(Object sender, EventArgs e)
        {
            ReleaseCertificate();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Designer generated code
        private void InitializeComponent()
        {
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
            this.m_buttonCancel.Click += new System.EventHandler(this.OnCancelClick);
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
            this.m_buttonOK.Click += new System.EventHandler(this.OnOkClick);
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
            this.m_signatureName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
            this.m_signatureSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnSettingsLinkClicked);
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
        #endregion
        #endregion
    }   // Form
}
