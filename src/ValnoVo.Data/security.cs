/*
 * Encrypts and decrypts strings, must be disposed, and reports its status through TextInfo and
 * Errors.
 */
using System;
using System.Resources;
using System.Windows.Forms;

namespace ValnoVo.Data
{
    public interface ISecureText : IDisposable
    {
        string Encrypt(string plainText);
        string Decrypt(string encryptedText);

        SecureTextInfo TextInfo
        {
            get;
        }

        bool Errors
        {
            get;
        }
    }

    public struct SecureTextInfo
    {
        /// <summary>
        /// Warning and Error carry messages, and WarningLevel ranks how severe the warning is.
        /// </summary>
        public string Warning;
        public string Error;

        public WarningLevel WarningLevel;
    };

    public enum WarningLevel
    {
        Low,
        Middle,
        High,
        None = Low,
        Info = Middle,
        Warning = High
    }

}
