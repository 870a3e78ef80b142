using System;
using Microsoft.Win32;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Writes every value regardless of its default; secrets go through SecretCodec rather than a
    /// SecureText, whose setter ignores what it is given.
    /// </summary>
    internal class RegistryPersistWriter : RegistryPersistBase, IPersistWrapper
    {
        public RegistryPersistWriter(RegistryKey parentKey, string subKeyName) : base (parentKey, subKeyName, true)
        {
        }

        ISecureText IPersistWrapper.SecureText
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        void IPersistWrapper.Serialize(string name, ref string value)
        {
            registryKey.SetValue(name, value);
        }

        object IPersistWrapper.Serialize(string name, Enum value, Enum defaultValue)
        {
            registryKey.SetValue(name, value.ToString());
            return value;
        }

        void IPersistWrapper.Serialize(string name, ref bool value, bool defaultValue)
        {
            // Booleans are stored as 1 or 0 integers so the reader can read them with ReadInt.
            registryKey.SetValue(name, value ? 1 : 0);
        }

        void IPersistWrapper.Serialize(string name, ref int value, int defaultValue)
        {
            registryKey.SetValue(name, value);
        }

        void IPersistWrapper.SerializeSecure(string name, ref string value)
        {
            registryKey.SetValue(name, SecretCodec.EncryptString(value));
        }
    }
}
