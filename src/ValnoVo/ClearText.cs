namespace ValnoVo
{
    using ValnoVo.Data;

    /// <summary>
    /// The default secure text of a gadget: protects nothing, values are stored as they are given.
    /// </summary>
    internal sealed class ClearText : ISecureText
    {
        public string Encrypt(string plainText)
        {
            return plainText;
        }

        public string Decrypt(string encryptedText)
        {
            return encryptedText;
        }

        public SecureTextInfo TextInfo
        {
            get { return new SecureTextInfo(); }
        }

        public bool Errors
        {
            get { return false; }
        }

        public void Dispose()
        {
        }
    }
}
