using System.Security.Cryptography;
using System.Text;
using System;
using ValnoVo.Data;

namespace ValnoVo {
    /// <summary>
    /// Protects text for the current user and Base64-encodes it; failed decryption is recorded
    /// rather than thrown.
    /// </summary>
    public sealed class DpapiText : ISecureText, IDisposable {
        private bool m_errors;

        public DpapiText() { }

        #region ISecureText Members

        string ISecureText.Encrypt(string plainText) {
            // Null passes through unchanged in both directions.
            if (plainText == null) {
                return null;
            }
            byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            byte[] encrypted = ProtectedData.Protect(plainBytes, null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encrypted);
        }

        string ISecureText.Decrypt(string encryptedText) {
            if (encryptedText == null) {
                return null;
            }
            try {
                byte[] encripted = Convert.FromBase64String(encryptedText);
                byte[] decripted = ProtectedData.Unprotect(encripted, null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(decripted, 0, decripted.Length);
            }
            catch {
                // Never reset, so one failure keeps Errors true for this instance's lifetime.
                m_errors = true;
                return null;
            }
        }

        SecureTextInfo ISecureText.TextInfo {
            get {
                return new SecureTextInfo {
                    WarningLevel = WarningLevel.Middle,
                    Error = "Error"
                };
            }
        }

        bool ISecureText.Errors {
            get { return m_errors; }
        }

        #endregion


        #region IDisposable Members

        public void Dispose() { }

        #endregion
    }
}
