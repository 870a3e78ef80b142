/*
 * Runs a dialog that picks how confidential data is stored: clear text, DPAPI, or a
 * digital-signature certificate. The constructor reads the current choice from GlobalInfo, builds
 * an IconSelector with three entries and keeps the OK button and certificate link in step with the
 * selection. Certificate handles picked in the dialog are owned by the form and freed on cancel,
 * on replacement or when a non-signature option is confirmed. The handle that came from GlobalInfo
 * is never freed here. OK writes the new choice into GlobalInfo and the registry.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ValnoVo.Data;
using Microsoft.Win32;

namespace ValnoVo.Configuration {
    partial class SecuritySettingsForm : Form {
        private readonly GlobalInfo m_info;
        /// <summary>
        /// Holds the handle that OK will use. It starts as the original handle and is replaced when
        /// the picker returns OK.
        /// </summary>
        private IntPtr m_nextCertificate;
        /// <summary>
        /// Marks the handle owned by the existing setting, so SafeDeleteCertificate will not free
        /// it.
        /// </summary>
        private readonly IntPtr m_originalCertificate;
        private readonly IconSelector m_securitySettings;

        public SecuritySettingsForm() {
            InitializeComponent();
            this.Icon = WindowChrome.GetApplicationIcon();
            WindowChrome.SetBoldFont(m_labelTitle);
        }

        //
        // .ctor
        //
        public SecuritySettingsForm(GlobalInfo info): this() {
            m_info = info;
            string defaultText = Resources.DigitalSignatureEmpty;
            // Defaults to index 1 (DPAPI) when the current secure text matches none of the known
            // types. A null secure text counts as clear text.
            int encryption = 1;
            ISecureText nextSecureText = info.NextSecureText;
            if (nextSecureText == null || (nextSecureText as ClearText) != null) {
                encryption = 0;  // ClearText
            } else if (nextSecureText as DpapiText != null) {
                encryption = 1;
            }
            else if (nextSecureText as DigitalSignatureText != null) {
                DigitalSignatureText dst = (DigitalSignatureText) nextSecureText;
                m_originalCertificate = m_nextCertificate = dst.Certificate;
                encryption = 2;
                // The item text only names a certificate when a handle is present; otherwise the
                // empty-signature text is kept.
                if (m_nextCertificate != IntPtr.Zero) {
                    defaultText = string.Format(Resources.DigitalSignatureSelected, dst.CertificateName);
                }
            }
            m_securitySettings = new IconSelector();
            m_securitySettings.Items = new IconSelectorItem[] {
                new IconSelectorItem(Resources.ResourceManager, "ClearText"),
                new IconSelectorItem(Resources.ResourceManager, "Dpapi"),
                new IconSelectorItem(Resources.ResourceManager, "DigitalSignature")
            };
            DPIAwarePaint paint = new DPIAwarePaint();
            m_securitySettings.Location = paint.TransformToPoint(16, 40);
            m_securitySettings.Size = paint.TransformToSize(424, 250);
            m_securitySettings.TitleGap = 1;
            m_securitySettings.IconGap = 9;
            m_securitySettings.RadioButtons = false;
            m_securitySettings.ExtraSelection = 4;
            m_securitySettings.IntegralHeight = true;
            // Indices 0, 1 and 2 match the order of the items above and the branches in the OK
            // handler.
            m_securitySettings.SelectedIndex = encryption;
            m_securitySettings.SelectedIndexChanged += new EventHandler(SecuritySettingsSelectedIndexChanged);
            m_signatureSettings.Font = m_securitySettings.BuildTitleFont();
            m_securitySettings.Items[2].Text = string.Format(Resources.DigitalSignature_Text, defaultText);
            // Called directly so the OK button and link start in step with the initial selection.
            SecuritySettingsSelectedIndexChanged(null, EventArgs.Empty);
            SuspendLayout();
            this.Controls.Add(m_securitySettings);
            // The link is moved inside the selector, so its designer location becomes relative to
            // the selector.
            this.Controls.Remove(m_signatureSettings);
            m_securitySettings.Controls.Add(m_signatureSettings);
            ResumeLayout();
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            WindowChrome.CreateHeaderImage(e.Graphics, this);
        }
        //
        // m_buttonOK_Click
        //
        private void m_buttonOK_Click(object sender, EventArgs e) {
            ISecureText next;
            int encryption = m_securitySettings.SelectedIndex;
            if (encryption == 0) { // ClearText
                next = new ClearText();
            } else if (encryption == 1) {    // Dpapi
                next = new DpapiText();
            } else {    // DigitalSignature
                DigitalSignatureText dt = new DigitalSignatureText();
                dt.Certificate = m_nextCertificate;
                next = dt;
            }
            // Any picked certificate is freed when another storage type is confirmed. If the
            // signature option is kept, its handle passes to the new DigitalSignatureText.
            if (encryption != 2) {
                SafeDeleteCertificate();
            }
            m_info.m_nextSecureText = next;
            // Setting this flag marks everything as needing to be saved again under the new
            // storage type.
            m_info.m_allDirty = true;
            // The full type name is stored so the choice can be identified later. Settings for
            // wrapper types are then serialized under the same SecuritySettings subkey of HKCU.
            WindowChrome.WriteRegistryValue("Type", next.GetType().FullName, "SecuritySettings");
            IPersistableWrapper wrapper = next as IPersistableWrapper;
            if (wrapper != null) {
                RegistrySettingsStore handler = new RegistrySettingsStore(Registry.CurrentUser, Settings.RegistryKeyName + "\\SecuritySettings");
                wrapper.Serialize(true, handler);
                handler.Close();
            }
        }
        //
        // SecuritySettingsSelectedIndexChanged
        //
        private void SecuritySettingsSelectedIndexChanged(object sender, EventArgs e) {
            bool enableOk = m_securitySettings.SelectedIndex == 2;
            // OK is blocked only when the signature option is chosen without a certificate.
            m_buttonOK.Enabled = !enableOk || m_nextCertificate != IntPtr.Zero;
            m_signatureSettings.Visible = enableOk;
        }
        //
        // SafeDeleteCertificate
        //
        private void SafeDeleteCertificate() {
            // Frees only a handle picked in this dialog. The original and a zero handle are left
            // alone.
            if (m_nextCertificate != m_originalCertificate && m_nextCertificate != IntPtr.Zero) {
                CertificateInterop.CertFreeCertificateContext(m_nextCertificate);
                m_nextCertificate = IntPtr.Zero;
            }
        }
        //
        // m_signatureSettings_LinkClicked
        //
        private void m_signatureSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            CertificatePickerDialog cp = new CertificatePickerDialog(true);
            cp.SetSelectedCertificate(m_nextCertificate);
            // A cancelled picker leaves the current handle and text unchanged. The picker is
            // disposed either way.
            if (cp.ShowDialog(this) == DialogResult.OK) {
                // The previously picked handle is freed before being replaced, so only one picked
                // handle is held at a time.
                SafeDeleteCertificate();
                m_nextCertificate = cp.Certificate();
                bool enabled;
                string name;
                if (m_nextCertificate != IntPtr.Zero) {
                    name = string.Format(Resources.DigitalSignatureSelected, cp.Name());
                    enabled = true;
                }
                else {
                    enabled = false;
                    name = Resources.DigitalSignatureEmpty;
                }
                m_securitySettings.Items[2].Text = string.Format(Resources.DigitalSignature_Text, name);
                m_buttonOK.Enabled = enabled;
            }
            cp.Dispose();
        }

        //
        // m_buttonCancel_Click
        //
        private void m_buttonCancel_Click(object sender, EventArgs e) {
            // A cancelled dialog releases any certificate picked during it.
            SafeDeleteCertificate();
        }
    }
}
