namespace DravoTec.WinForms
{
	using System.IO;

	/// <summary>
	/// Reader for the extended binary format (header version low byte 1): outside strings, every
	/// stored byte occupies two bytes and only the low one is kept; strings are stored plainly.
	/// </summary>
	internal sealed class PersistBinaryReader : BinaryReader
	{
		private bool readingString;

		public PersistBinaryReader(Stream stream) : base(stream)
		{
		}

		public override byte ReadByte()
		{
			if (readingString)
				return base.ReadByte();
			return (byte)base.ReadInt16();
		}

		public override byte[] ReadBytes(int count)
		{
			if (readingString)
				return base.ReadBytes(count);

			byte[] data = new byte[count];
			for (int i = 0; i < count; ++i)
				data[i] = (byte)base.ReadInt16();
			return data;
		}

		/// <summary>
		/// The length prefix and the characters go through ReadByte/ReadBytes, so they are read
		/// as single bytes while the flag is set.
		/// </summary>
		public override string ReadString()
		{
			readingString = true;
			try
			{
				return base.ReadString();
			}
			finally
			{
				readingString = false;
			}
		}
	}
}
