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

        /// <summary>The certificate selected in the list, or null.</summary>
        protected X509Certificate2 Chosen
        {
            get { return m_list.SelectedIndices.Count == 0 ? null : m_certificates[m_list.SelectedIndices[0]]; }
        }

        protected virtual void OnOkClick(object sender, EventArgs e)
        {
            X509Certificate2 chosen = Chosen;
            m_certificate = chosen == null || chosen.Handle == IntPtr.Zero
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

            m_label.Text = "Choose the certificate that signs the gadget:";

            m_list.Columns.Add("Issued to", 150);
            m_list.Columns.Add("Issued by", 150);
            m_list.Columns.Add("Expires", 80);
            m_list.FullRowSelect = true;
            m_list.HideSelection = false;
            m_list.MultiSelect = false;
            m_list.Size = new Size(400, 200);
            m_list.View = View.Details;

            m_buttonOK.Click += new EventHandler(OnOkClick);
            LayOut(this, m_label, m_list, m_buttonOK, m_buttonCancel);
            Text = "Select Certificate";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The layout the pickers share: the label over the list, OK and Cancel under its right
        /// edge, a fixed dialog around them.
        /// </summary>
        internal static void LayOut(Form form, Label label, Control list, Button ok, Button cancel)
        {
            label.AutoSize = true;
            label.Location = new Point(12, 9);
            list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            list.Location = new Point(12, 28);
            ok.DialogResult = DialogResult.OK;
            cancel.DialogResult = DialogResult.Cancel;
            ok.Text = "OK";
            cancel.Text = "Cancel";
            cancel.Location = new Point(list.Right - 75, list.Bottom + 10);
            ok.Location = new Point(cancel.Left - 81, cancel.Top);
            foreach (Button button in new Button[] { ok, cancel })
            {
                button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                button.Size = new Size(75, 23);
            }
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.ClientSize = new Size(list.Right + 12, ok.Bottom + 12);
            form.Controls.AddRange(new Control[] { label, list, ok, cancel });
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
