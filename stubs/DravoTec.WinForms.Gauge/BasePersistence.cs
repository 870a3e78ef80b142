// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: the persistence of its shared base
// (namespace SysaVo.DravoTec.Base) through which applications save their own settings beside a
// gauge. A writer stores named values in order behind a signature; a reader reads them back in
// the same order.
using System;
using System.IO;
using System.Text;

namespace SysaVo.DravoTec.Base
{
	/// <summary>Options of IPersistBase.Start.</summary>
	[Flags]
	public enum PersFlags
	{
		None = 0,
		/// <summary>The reader checks the signature written by Start (named two ways by the callers).</summary>
		Verify = 1,
		DataOnDemand = Verify,
	}

	/// <summary>Options of IPersistBase.Serialize for objects.</summary>
	[Flags]
	public enum ObjFlags
	{
		None = 0,
		/// <summary>The value is stored itself (a byte block, a string, a number), not a reference.</summary>
		ValueNotPtr = 1,
		SerializeAsElement = ValueNotPtr,
		/// <summary>The value is written even when it equals its default.</summary>
		Always = 2,
		MustSerialize = Always,
		All = 7,
	}

	/// <summary>Creates the writer and reader of a stream.</summary>
	public interface IPersistBaseFactory
	{
		IPersistBase CreateBinaryWriter(Stream stream);
		IPersistBase CreateBinaryReader(Stream stream);
	}

	/// <summary>
	/// One object serves both directions: writing stores each value, reading returns (or assigns)
	/// the stored one. Values must be read in the order they were written.
	/// </summary>
	public interface IPersistBase
	{
		/// <summary>What the stream holds (bit set chosen by the application).</summary>
		int FileContents { get; set; }
		bool Start(object main, string signature, PersFlags flags, object context);
		void Serialize(string name, ref int value, int defaultValue);
		void Serialize(string name, ref bool value, bool defaultValue);
		void Serialize(string name, ref string value);
		object Serialize(string name, Enum value, Enum defaultValue);
		object Serialize(string name, object value, string typeName, ObjFlags flags);
		void End();
	}

	/// <summary>The binary writer/reader of IPersistBase.</summary>
	internal sealed class BinaryPersist : IPersistBase
	{
		private const byte IntTag = 1, BoolTag = 2, StringTag = 3, EnumTag = 4, BytesTag = 5, NullTag = 6, TextTag = 7, DoubleTag = 8;
		private readonly bool writing;
		private readonly BinaryWriter writer;
		private readonly BinaryReader reader;
		private int fileContents;
		private bool started;

		internal BinaryPersist(Stream stream, bool writing)
		{
			this.writing = writing;
			if (writing)
				writer = new BinaryWriter(stream, Encoding.UTF8);
			else
				reader = new BinaryReader(stream, Encoding.UTF8);
		}

		public int FileContents
		{
			get { return fileContents; }
			set { fileContents = value; }
		}

		public bool Start(object main, string signature, PersFlags flags, object context)
		{
			if (writing)
			{
				writer.Write(signature ?? string.Empty);
				writer.Write(fileContents);
			}
			else
			{
				string stored = reader.ReadString();
				int contents = reader.ReadInt32();
				if ((flags & PersFlags.Verify) != 0 && stored != (signature ?? string.Empty))
					throw new InvalidDataException(string.Format("The stream was written as '{0}', not '{1}'.", stored, signature));
				if (fileContents == 0)
					fileContents = contents;
			}
			started = true;
			return true;
		}

		private void CheckStarted()
		{
			if (!started)
				throw new InvalidOperationException("Start must be called first.");
		}

		private void WriteName(string name, byte tag)
		{
			CheckStarted();
			writer.Write(name ?? string.Empty);
			writer.Write(tag);
		}

		private byte ReadName(string name)
		{
			CheckStarted();
			string stored = reader.ReadString();
			if (stored != (name ?? string.Empty))
				throw new InvalidDataException(string.Format("Expected the value '{0}' but found '{1}'.", name, stored));
			return reader.ReadByte();
		}

		public void Serialize(string name, ref int value, int defaultValue)
		{
			if (writing)
			{
				WriteName(name, IntTag);
				writer.Write(value);
			}
			else
			{
				ReadName(name);
				value = reader.ReadInt32();
			}
		}

		public void Serialize(string name, ref bool value, bool defaultValue)
		{
			if (writing)
			{
				WriteName(name, BoolTag);
				writer.Write(value);
			}
			else
			{
				ReadName(name);
				value = reader.ReadBoolean();
			}
		}

		public void Serialize(string name, ref string value)
		{
			if (writing)
			{
				WriteName(name, value == null ? NullTag : StringTag);
				if (value != null)
					writer.Write(value);
			}
			else
				value = ReadName(name) == NullTag ? null : reader.ReadString();
		}

		public object Serialize(string name, Enum value, Enum defaultValue)
		{
			Type type = (value ?? defaultValue).GetType();
			if (writing)
			{
				WriteName(name, EnumTag);
				writer.Write(Convert.ToInt64(value ?? defaultValue));
				return value;
			}
			ReadName(name);
			return Enum.ToObject(type, reader.ReadInt64());
		}

		public object Serialize(string name, object value, string typeName, ObjFlags flags)
		{
			if (writing)
			{
				if (value == null)
					WriteName(name, NullTag);
				else if (value is byte[])
				{
					WriteName(name, BytesTag);
					writer.Write(((byte[])value).Length);
					writer.Write((byte[])value);
				}
				else if (value is double || value is float)
				{
					WriteName(name, DoubleTag);
					writer.Write(Convert.ToDouble(value));
				}
				else
				{
					WriteName(name, TextTag);
					writer.Write(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
				}
				return value;
			}
			switch (ReadName(name))
			{
				case NullTag:
					return null;
				case BytesTag:
					return reader.ReadBytes(reader.ReadInt32());
				case DoubleTag:
					return reader.ReadDouble();
				default:
					return reader.ReadString();
			}
		}

		public void End()
		{
			CheckStarted();
			if (writing)
				writer.Flush();
			started = false;
		}
	}
}
