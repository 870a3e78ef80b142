namespace ValnoVo.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using CAPICOM;

    /// <summary>
    /// Chooses the certificate that signs the saved gadget (CAPICOM, the current user's personal
    /// store); only certificates with a private key can sign.
    /// </summary>
    internal class CertificateDialog : Form
    {
        private ListBox m_list;
        private Button m_buttonOK;
        private Button m_buttonCancel;
        private List<Certificate> m_certificates;

        public CertificateDialog()
        {
            InitializeComponent();
            m_certificates = new List<Certificate>();
            try
            {
                Store store = new StoreClass();
                store.Open(CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE, "My",
                    CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_EXISTING_ONLY);
                foreach (Certificate certificate in store.Certificates)
                {
                    if (!certificate.HasPrivateKey())
                        continue;
                    m_certificates.Add(certificate);
                    m_list.Items.Add(certificate.SubjectName);
                }
                store.Close();
            }
            catch (Exception)
            {
                // No store: nothing to choose.
            }
            m_buttonOK.Enabled = false;
        }

        /// <summary>
        /// The chosen certificate, after OK.
        /// </summary>
        public Certificate GetSelectedCertificate()
        {
            int index = m_list.SelectedIndex;
            return index < 0 ? null : m_certificates[index];
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            m_buttonOK.Enabled = m_list.SelectedIndex >= 0;
        }

        private void InitializeComponent()
        {
            m_list = new ListBox();
            m_buttonOK = new Button();
            m_buttonCancel = new Button();
            SuspendLayout();

            m_list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_list.Location = new Point(12, 12);
            m_list.Size = new Size(360, 186);
            m_list.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);

            m_buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_buttonOK.DialogResult = DialogResult.OK;
            m_buttonOK.Location = new Point(216, 210);
            m_buttonOK.Size = new Size(75, 23);
            m_buttonOK.Text = "OK";

            m_buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_buttonCancel.DialogResult = DialogResult.Cancel;
            m_buttonCancel.Location = new Point(297, 210);
            m_buttonCancel.Size = new Size(75, 23);
            m_buttonCancel.Text = "Cancel";

            AcceptButton = m_buttonOK;
            CancelButton = m_buttonCancel;
            ClientSize = new Size(384, 245);
            Controls.Add(m_list);
            Controls.Add(m_buttonOK);
            Controls.Add(m_buttonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Digital Signature";
            ResumeLayout(false);
        }
    }
}
