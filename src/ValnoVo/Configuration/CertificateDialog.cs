namespace ValnoVo.Configuration
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using CAPICOM;

    /// <summary>
    /// Chooses the certificate that signs the saved gadget: the certificate picker (the current
    /// user's personal store, only certificates with a private key), handing the choice over as
    /// CAPICOM's certificate.
    /// </summary>
    internal class CertificateDialog : CertificatePickerDialog
    {
        public CertificateDialog() : base(true)
        {
            Text = "Digital Signature";
        }

        /// <summary>
        /// The chosen certificate, after OK.
        /// </summary>
        public Certificate GetSelectedCertificate()
        {
            X509Certificate2 chosen = Chosen;
            return chosen == null ? null : new CertificateClass(chosen);
        }

        /// <summary>The choice is handed over as CAPICOM's certificate, not as a context.</summary>
        protected override void OnOkClick(object sender, EventArgs e)
        {
        }
    }
}
