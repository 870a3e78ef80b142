using System;
using System.IO;
using System.Globalization;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Writes values in call order with no names or defaults, so the reader must make the same
    /// calls in the same order.
    /// </summary>
    class BinaryPersistWriter : IPersistWrapperEx
    {
        private BinaryWriter writer;
        private Stream stream;
        private CultureInfo culture;

        public BinaryPersistWriter(string path)
        {
            stream = File.Create(path);
            writer = new BinaryWriter(stream);
            culture = CultureInfo.InvariantCulture;

            ((IPersistWrapper)this).Flags = PersWrapperFlags.Binary;
        }

        public void Serialize(string name, ref int n, int nDefault)
        {
            writer.Write(n);
        }

        public void Serialize(string name, ref bool b, bool bDefault)
        {
            writer.Write(b);
        }

        public object Serialize(string name, Enum valueObj, Enum defaultValue)
        {
            // Enums are stored as 4-byte unsigned integers.
            writer.Write(Convert.ToUInt32(valueObj, culture));
            return valueObj;
        }

        public void Serialize(string name, ref string s)
        {
            // Each string is preceded by a flag that is true for null, so null and empty string
            // stay distinct.
            if (s == null)
            {
                writer.Write(true);
            }
            else
            {
                writer.Write(false);
                writer.Write(s);
            }
        }

        PersWrapperFlags IPersistWrapper.Flags { get; set; }

        public void Close()
        {
            writer.Close();
        }

        void IPersistWrapperEx.Serialize(string name, ref byte[] data)
        {
            // Byte arrays are written as a 4-byte length followed by the bytes, e.g. 3 bytes take
            // 7 bytes in all.
            int size = data.Length;
            writer.Write(size);
            writer.Write(data, 0, size);
        }

        ISecureText IPersistWrapper.SecureText { get; set; }

        void IPersistWrapper.SerializeSecure(string name, ref string value)
        {
            // SecureText must be assigned before this is called.
            string encrypted = ((IPersistWrapper)this).SecureText.Encrypt(value);
            Serialize(name, ref encrypted);
        }
    }
}
