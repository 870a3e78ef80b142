/*
 * Reads data in which every single byte outside strings takes 16 bits: ReadByte and ReadBytes read
 * two bytes per value and keep the low byte, while ReadString reads raw bytes while it runs.
 */
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace DravoTec.Designer
{
	internal sealed class CompactBinaryReader : BinaryReader
	{
		private bool readingString;

		public CompactBinaryReader(Stream stream) : base(stream)
		{
		}

		public override byte ReadByte()
		{
			if (readingString)
				return base.ReadByte();
			else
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

		public override string ReadString()
		{
			// read whole string
			readingString = true;
			// If the base read throws, the flag stays set.
			string data = base.ReadString();
			readingString = false;

			return data;
		}
	}
}
