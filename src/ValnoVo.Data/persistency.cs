/*
 * A single Serialize method serves both loading and saving, with the direction given by the saving
 * flag. The wrapper's ref overloads let the same code read into or write from a field, with
 * defaults for absent values. SerializeSecure and SecureText cover encrypted strings.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace ValnoVo.Data
{
    // implemented by wrapper classes to gadgets/data descs
    public interface IPersistableWrapper
    {
        void Serialize(bool saving, IPersistWrapper pers);
    }

    public interface IPersistWrapper
    {
        void Serialize(string name, ref int n, int nDefault);
        void Serialize(string name, ref bool b, bool bDefault);
        /// <summary>
        /// Unlike the ref overloads, the enum value comes back as the return value, so callers cast
        /// it to their enum type.
        /// </summary>
        object Serialize(string name, System.Enum value, System.Enum defaultValue);
        void Serialize(string name, ref string s);

        void SerializeSecure(string name, ref string s);

        PersWrapperFlags Flags
        {
            get;
            set;
        }

        ISecureText SecureText
        {
            get;
            set;
        }
    }

    public interface IPersistWrapperEx : IPersistWrapper
    {
        void Serialize(string name, ref byte[] data);
    }

    [Flags]
    public enum PersWrapperFlags
    {
        Runtime = 1,
        DataHidden = 2,
        Binary = 4,
        Save = 8,
        SaveOnEvent = 0x10,
        NoConvert = 0x20,
    }
}
