using System;
using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Reads settings from XML. A missing value keeps the caller's current value unless defaults
    /// are applied, in which case it is reset to the default or null.
    /// </summary>
    class XmlPersistReader : XmlCursorBase, IPersistentStore
    {
        private bool applyDefaults;

        public XmlPersistReader(XmlDocument document, XmlNode node, bool useDefaults)
            : base (document, node)
        {
            applyDefaults = useDefaults;
        }

        public XmlPersistReader(string path, bool useDefaults)
        {
            Document = new XmlDocument();
            // With no resolver set, the document does not fetch external resources while loading.
            Document.XmlResolver = null;
            Document.Load(path);
            CurrentNode = Document.DocumentElement;
            applyDefaults = useDefaults;
        }

        void IPersistWrapper.Serialize(string name, ref int value, int defaultValue)
        {
            string _xmlValue = ReadValue(name);
            // Present values are parsed strictly; text that is not a valid number throws instead
            // of falling back to the default.
            if (_xmlValue != null)
                value = int.Parse(_xmlValue);
            else if (applyDefaults)
                value = defaultValue;
        }

        void IPersistWrapper.Serialize(string name, ref bool value, bool defaultValue)
        {
            string _xmlValue = ReadValue(name);
            if (_xmlValue != null)
                value = bool.Parse(_xmlValue);
            else if (applyDefaults)
                value = defaultValue;
        }

        object IPersistWrapper.Serialize(string name, Enum value, Enum defaultValue)
        {
            string _xmlValue = ReadValue(name);
            // Enum names match case-insensitively, so "Red" and "red" both parse.
            if (_xmlValue != null)
                return Enum.Parse(value.GetType(), _xmlValue, true);
            if (applyDefaults)
                return defaultValue;
            return value;
        }

        void IPersistWrapper.Serialize(string name, ref string value)
        {
            string _xmlValue = ReadValue(name);
            if (_xmlValue != null)
                value = _xmlValue;
            else if (applyDefaults)
                value = null;
        }

        PersWrapperFlags IPersistWrapper.Flags
        {
            get
            {
                return WrapperFlags;
            }
            set
            {
                WrapperFlags = value;
            }
        }

        void IPersistWrapper.SerializeSecure(string name, ref string value)
        {
            string _xmlValue = ReadValue(name);
            // Stored secrets are decrypted with the Cipher, which must be set before reading.
            if (_xmlValue != null)
                value = Cipher.Decrypt(_xmlValue);
            else if (applyDefaults)
                value = null;
        }
    }
}
