namespace ValnoVo
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Protects a secret string (a password of a stored credential or setting) for the current user
    /// and gives it as Base64 text; null stays null.
    /// </summary>
    internal static class SecretCodec
    {
        internal static string EncryptString(string value)
        {
            if (value == null)
                return null;
            byte[] protectedBytes = ProtectedData.Protect(Encoding.Unicode.GetBytes(value), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedBytes);
        }

        internal static string DecryptString(string value)
        {
            if (value == null)
                return null;
            byte[] plainBytes = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
            return Encoding.Unicode.GetString(plainBytes);
        }
    }
}
