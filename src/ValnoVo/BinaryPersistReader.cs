using System;
using System.IO;
using System.Globalization;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Reads values in exactly the order BinaryPersistWriter wrote them; any change in call order
    /// misreads every value after it.
    /// </summary>
    class BinaryPersistReader : IPersistWrapperEx
    {
        private BinaryReader reader;
        private Stream stream;
        private CultureInfo culture;

        public BinaryPersistReader(string path)
        {
            stream = File.OpenRead(path);
            reader = new BinaryReader(stream);
            culture = CultureInfo.InvariantCulture;

            ((IPersistWrapper)this).Flags = PersWrapperFlags.Binary;
        }

        /// <summary>
        /// Flags are not set to Binary here, unlike the path constructor.
        /// </summary>
        public BinaryPersistReader(Stream input)
        {
            stream = input;
            reader = new BinaryReader(stream);
            culture = CultureInfo.InvariantCulture;
        }

        public void Serialize(string name, ref int n, int nDefault)
        {
            n = reader.ReadInt32();
        }

        public void Serialize(string name, ref bool b, bool bDefault)
        {
            b = reader.ReadBoolean();
        }

        public object Serialize(string name, Enum valueObj, Enum defaultValue)
        {
            // A null enum reads nothing, so it must have been skipped when written too or later
            // fields shift.
            if (valueObj == null)
                return null;
            uint enumValueUInt32 = reader.ReadUInt32();
            return Enum.ToObject(valueObj.GetType(), enumValueUInt32);
        }

        public void Serialize(string name, ref string s)
        {
            // Leading flag true means the stored string was null.
            bool nullValue = reader.ReadBoolean();
            if (nullValue)
                s = null;
            else
                s = reader.ReadString();
        }

        PersWrapperFlags IPersistWrapper.Flags { get; set; }

        public void Close()
        {
            reader.Close();
        }

        void IPersistWrapperEx.Serialize(string name, ref byte[] data)
        {
            int size = reader.ReadInt32();
            data = new byte[size];
            reader.Read(data, 0, size);
        }

        ISecureText IPersistWrapper.SecureText { get; set; }
        void IPersistWrapper.SerializeSecure(string name, ref string value)
        {
            Serialize(name, ref value);
            // The value read is decrypted through SecureText, which must be assigned.
            value = ((IPersistWrapper)this).SecureText.Decrypt(value);
        }
    }
}
