using System;
using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Writes only values that differ from their defaults, so a later read with defaults applied
    /// gives back the same settings.
    /// </summary>
    internal class XmlPersistWriter : XmlCursorBase, IPersistentStore
    {
        public XmlPersistWriter(XmlDocument document, XmlNode node) : base(document, node)
        {
        }

        private void AppendElement(string name, string text)
        {
            XmlElement _element = Document.CreateElement(name);
            _element.InnerText = text;
            CurrentNode.AppendChild(_element);
        }

        void IPersistWrapper.Serialize(string name, ref int value, int defaultValue)
        {
            if (value != defaultValue)
                AppendElement(name, value.ToString());
        }

        void IPersistWrapper.Serialize(string name, ref bool value, bool defaultValue)
        {
            if (value != defaultValue)
                AppendElement(name, value.ToString());
        }

        object IPersistWrapper.Serialize(string name, Enum value, Enum defaultValue)
        {
            if (!value.Equals(defaultValue))
                AppendElement(name, value.ToString());
            return value;
        }

        void IPersistWrapper.Serialize(string name, ref string value)
        {
            // A null string writes nothing, so it reads back as absent.
            if (value != null)
                AppendElement(name, value);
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
            // Secrets are stored as encrypted text; Cipher must be set first.
            if (value != null)
                AppendElement(name, Cipher.Encrypt(value));
        }
    }
}
