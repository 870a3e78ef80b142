using System.IO;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Treats the stored value as a raw byte array; Serialize throws if the source is not a byte[].
    /// </summary>
    class ByteArrayHandler : IStreamSerializer
    {
        Stream IStreamSerializer.Serialize(object source)
        {
            if (source == null) return null;
            return new MemoryStream((byte[])source);
        }

        void IStreamSerializer.Deserialize(object source)
        {
        }

        object IStreamSerializer.ReadFrom(string source)
        {
            if (source == null) return null;
            // Reads the whole file into memory; the converter notification only fires after a
            // successful read.
            byte[] data = System.IO.File.ReadAllBytes(source);
            AppSettings.OnConverterComplete(source);
            return data;
        }

        object IStreamSerializer.ReadStream(Stream source)
        {
            // Rewinds first because the caller may have left the stream at its end.
            source.Position = 0;
            byte[] data = new byte[source.Length];
            // A single Read is assumed to fill the buffer; a short read would leave trailing
            // zeros.
            source.Read(data, 0, data.Length);
            return data;
        }
    }

}
