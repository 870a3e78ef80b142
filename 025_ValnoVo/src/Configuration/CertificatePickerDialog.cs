namespace ValnoVo.Configuration
{
    using System;
    using System.Drawing;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;

    /// <summary>
    /// Lists the certificates of the current user's personal store (with signing, only those with
    /// a private key) and hands the chosen one over as a certificate context, the form
    /// DigitalSignatureText keeps. The caller owns the returned context and frees it
    /// (CertFreeCertificateContext).
    /// </summary>
    internal class CertificatePickerDialog : Form
    {
        private ListView m_list;
        private Button m_buttonOK;
        private Button m_buttonCancel;
        private Label m_label;
        private X509Certificate2Collection m_certificates;
        private IntPtr m_certificate;

        public CertificatePickerDialog(bool signing)
        {
            InitializeComponent();

            m_certificates = new X509Certificate2Collection();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (signing && !certificate.HasPrivateKey)
                        continue;
                    m_certificates.Add(certificate);
                    ListViewItem item = new ListViewItem(certificate.GetNameInfo(X509NameType.SimpleName, false));
                    item.SubItems.Add(certificate.GetNameInfo(X509NameType.SimpleName, true));
                    item.SubItems.Add(certificate.NotAfter.ToShortDateString());
                    m_list.Items.Add(item);
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                // No personal store: the list stays empty.
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Selects the certificate whose context is given (the one already chosen).
        /// </summary>
        public void SetCertificate(IntPtr certificate)
        {
            m_certificate = certificate;
            if (certificate == IntPtr.Zero)
                return;
            string thumbprint = new X509Certificate2(certificate).Thumbprint;
            for (int i = 0; i < m_certificates.Count; i++)
            {
                if (m_certificates[i].Thumbprint == thumbprint)
                {
                    m_list.Items[i].Selected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// After OK: a new context of the chosen certificate, or zero when none was chosen.
        /// </summary>
        public IntPtr GetCertificate()
        {
            return m_certificate;
        }

        public string GetCertificateName()
        {
            if (m_certificate == IntPtr.Zero)
                return null;
            return new X509Certificate2(m_certificate).GetNameInfo(X509NameType.SimpleName, false);
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            if (m_list.SelectedIndices.Count == 0)
            {
                m_certificate = IntPtr.Zero;
                return;
            }
            X509Certificate2 chosen = m_certificates[m_list.SelectedIndices[0]];
            m_certificate = chosen.Handle == IntPtr.Zero
                ? IntPtr.Zero
                : NativeMethods.CertDuplicateCertificateContext(chosen.Handle);
        }

        private void InitializeComponent()
        {
            m_label = new Label();
            m_list = new ListView();
            m_buttonOK = new Button();
            m_buttonCancel = new Button();
            SuspendLayout();

            m_label.AutoSize = true;
            m_label.Location = new Point(12, 9);
            m_label.Text = "Choose the certificate that signs the gadget:";

            m_list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_list.Columns.Add("Issued to", 150);
            m_list.Columns.Add("Issued by", 150);
            m_list.Columns.Add("Expires", 80);
            m_list.FullRowSelect = true;
            m_list.HideSelection = false;
            m_list.Location = new Point(12, 28);
            m_list.MultiSelect = false;
            m_list.Size = new Size(400, 200);
            m_list.View = View.Details;

            m_buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_buttonOK.DialogResult = DialogResult.OK;
            m_buttonOK.Location = new Point(256, 238);
            m_buttonOK.Size = new Size(75, 23);
            m_buttonOK.Text = "OK";
            m_buttonOK.Click += new EventHandler(OnOkClick);

            m_buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_buttonCancel.DialogResult = DialogResult.Cancel;
            m_buttonCancel.Location = new Point(337, 238);
            m_buttonCancel.Size = new Size(75, 23);
            m_buttonCancel.Text = "Cancel";

            AcceptButton = m_buttonOK;
            CancelButton = m_buttonCancel;
            ClientSize = new Size(424, 273);
            Controls.Add(m_label);
            Controls.Add(m_list);
            Controls.Add(m_buttonOK);
            Controls.Add(m_buttonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Certificate";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
