/*
 * Helpers of the designer (GadgetDesignerForm) and its dialogs that the shared AppHelpers does not
 * hold: connection choices kept for the next wizard, the title and seam look of the dialogs,
 * message boxes worded from the resource table, and the gadget-signature check in the designer's
 * terms (CertificateSource).
 */
namespace ValnoVo.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using CAPICOM;

    internal static class GadgetHelper
    {
        private const int SeamHeight = 45;

        /// <summary>
        /// Keeps a connection choice: in the wizard's collection when there is one, otherwise
        /// straight in the "DataSettings" section.
        /// </summary>
        internal static void SetSetting(Dictionary<string, string> settings, string name, string value)
        {
            if (settings != null)
                settings[name] = value;
            else
                AppHelpers.WriteUserSetting(name, value, Settings.DataSettingsName);
        }

        /// <summary>
        /// Windows Server 2003 (NT 5.2), whose console is 80 columns wide.
        /// </summary>
        internal static bool IsWin2003
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                return os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor == 2;
            }
        }

        /// <summary>
        /// Gives a dialog's first line the look of a main instruction: larger and blue.
        /// </summary>
        internal static void StyleTitle(Label label)
        {
            label.Font = new Font(label.Font.FontFamily, 12f, FontStyle.Regular);
            label.ForeColor = Color.FromArgb(0, 51, 153);
        }

        /// <summary>
        /// Paints the button band at the bottom of a dialog and the line that separates it from
        /// the content.
        /// </summary>
        internal static void DrawSeam(Graphics graphics, Control dialog)
        {
            Rectangle client = dialog.ClientRectangle;
            int top = client.Bottom - SeamHeight;
            graphics.FillRectangle(SystemBrushes.Control, client.Left, top, client.Width, SeamHeight);
            using (Pen pen = new Pen(Color.FromArgb(223, 223, 223)))
                graphics.DrawLine(pen, client.Left, top, client.Right, top);
        }

        /// <summary>
        /// Shows the message stored under key, formatted with args, under the main instruction.
        /// </summary>
        internal static DialogResult MessageBox(IWin32Window owner, string caption, string key,
            MessageBoxButtons buttons, MessageBoxIcon icon, string mainInstruction, params object[] args)
        {
            string text = Resources.ConfigurationResourceManager.GetString(key, Resources.Culture);
            if (text == null)
                text = Resources.ResourceManager.GetString(key, Resources.Culture);
            if (text == null)
                text = key;
            if (args != null && args.Length > 0)
                text = string.Format(text, args);
            if (caption == null)
                caption = Settings.CreatorName;
            return AppHelpers.ShowMessage(owner, caption, mainInstruction, text, null, null, buttons, icon);
        }

        /// <summary>
        /// Signing needs the certificate store (CAPICOM); without it the signature commands are off.
        /// </summary>
        internal static bool IsSigningUnavailable()
        {
            try
            {
                Store store = new StoreClass();
                return store == null;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Checks a gadget file's signature. A publisher found in the trusted stores signs the data
        /// too (SignedWithData); a valid signature under a trusted root whose publisher is not
        /// trusted signs the layout only (Signed); anything else counts as unsigned.
        /// </summary>
        internal static CertificateSource VerifySignature(string path, out object signer, out string subject)
        {
            SignatureStatus status = AppHelpers.VerifySignature(path, out signer, out subject);
            switch (status)
            {
                case SignatureStatus.Trusted:
                    return CertificateSource.SignedWithData;
                case SignatureStatus.UntrustedRoot:
                    return CertificateSource.Signed;
                default:
                    return CertificateSource.None;
            }
        }
    }
}
