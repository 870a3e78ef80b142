using System;
using Microsoft.Win32;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Reads from the subkey; any failure falls back to null or the default instead of throwing.
    /// </summary>
    internal class RegistryPersistReader : RegistryPersistBase, IPersistWrapper
    {
        public RegistryPersistReader(RegistryKey parentKey, string subKeyName) : base(parentKey, subKeyName, false)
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

        /// <summary>
        /// Missing values and read errors both give null.
        /// </summary>
        private string ReadString(string name)
        {
            try
            {
                object _value = registryKey.GetValue(name);
                if (_value == null)
                    return null;
                return _value.ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A non-int value such as "12" is converted; one that cannot be converted gives the
        /// default.
        /// </summary>
        private int ReadInt(string name, int defaultValue)
        {
            try
            {
                object _value = registryKey.GetValue(name);
                // A missing value gives null, and Convert.ToInt32 turns null into 0, not the
                // default.
                if (_value is int)
                    return (int)_value;
                else
                    return Convert.ToInt32(_value);
            }
            catch
            {
                return defaultValue;
            }
        }

        void IPersistWrapper.Serialize(string name, ref string value)
        {
            value = ReadString(name);
        }

        object IPersistWrapper.Serialize(string name, Enum value, Enum defaultValue)
        {
            string _value = ReadString(name);
            try
            {
                // A missing value gives a null string, which makes Parse throw and so picks the
                // default.
                value = (Enum)Enum.Parse(defaultValue.GetType(), _value);
            }
            catch
            {
                value = defaultValue;
            }
            return value;
        }

        void IPersistWrapper.Serialize(string name, ref bool value, bool defaultValue)
        {
            int _value = ReadInt(name, defaultValue ? 1 : 0);
            // Any nonzero stored number reads as true.
            value = (_value != 0);
        }

        void IPersistWrapper.Serialize(string name, ref int value, int defaultValue)
        {
            value = ReadInt(name, defaultValue);
        }

        void IPersistWrapper.SerializeSecure(string name, ref string value)
        {
            string _value = ReadString(name);
            if (_value == null)
                value = null;
            else
                value = SecretCodec.DecryptString(_value);
        }
    }
}
