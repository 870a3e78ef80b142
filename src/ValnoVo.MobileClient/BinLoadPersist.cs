using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Reads what BinSavePersist writes, value by value in call order; names and defaults are
	/// not stored. Numbers are little-endian, a string is a null flag followed by the
	/// length-prefixed UTF-8 text, an enum is a 4-byte unsigned value, and a sync package is a
	/// 4-byte length followed by its bytes, so EndSyncPackage skips whatever of the package was
	/// not read. Only the bytes asked for are taken from the stream, so a caller may go on
	/// reading raw data from it.
	/// </summary>
	class BinLoadPersist : IPersistWrapper
	{
		private BinaryReader m_reader;
		private Stack<BinaryReader> m_packages;
		private PersWrapperFlags m_flags;
		private ISecureText m_secureText;

		public BinLoadPersist(Stream stream, PersWrapperFlags flags)
		{
			m_reader = new BinaryReader(stream);
			m_packages = new Stack<BinaryReader>();
			m_flags = flags;
		}

		public PersWrapperFlags Flags
		{
			get { return m_flags; }
			set { m_flags = value; }
		}

		public ISecureText SecureText
		{
			get { return m_secureText; }
			set { m_secureText = value; }
		}

		public void Serialize(string name, ref int n, int nDefault)
		{
			n = m_reader.ReadInt32();
		}

		public void Serialize(string name, ref double d, double dDefault)
		{
			d = m_reader.ReadDouble();
		}

		public void Serialize(string name, ref bool b, bool bDefault)
		{
			b = m_reader.ReadBoolean();
		}

		public void Serialize(string name, ref short n, short nDefault)
		{
			n = m_reader.ReadInt16();
		}

		public void Serialize(string name, ref long n, long nDefault)
		{
			n = m_reader.ReadInt64();
		}

		public void Serialize(string name, ref byte b, byte bDefault)
		{
			b = m_reader.ReadByte();
		}

		public object Serialize(string name, Enum value, Enum defaultValue)
		{
			uint stored = m_reader.ReadUInt32();
			return Enum.ToObject(defaultValue.GetType(), stored);
		}

		public void Serialize(string name, ref string s)
		{
			bool isNull = m_reader.ReadBoolean();
			s = isNull ? null : m_reader.ReadString();
		}

		public void SerializeSecure(string name, ref string s)
		{
			string stored = null;
			Serialize(name, ref stored);
			s = m_secureText == null ? stored : m_secureText.Decrypt(stored);
		}

		public bool OpenElement(string name)
		{
			return true;
		}

		public void CloseElement()
		{
		}

		/// <summary>
		/// A list is a count followed by its items; items are created from the list's element
		/// type. Any other object is read in place.
		/// </summary>
		public object Serialize(string name, object obj, bool isList)
		{
			if (!isList)
			{
				((IPersistableWrapper)obj).Serialize(false, this);
				return obj;
			}
			IList list = (IList)obj;
			Type itemType = obj.GetType().GetGenericArguments()[0];
			int count = m_reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				IPersistableWrapper item = (IPersistableWrapper)Activator.CreateInstance(itemType, true);
				item.Serialize(false, this);
				list.Add(item);
			}
			return obj;
		}

		public void StartSyncPackage()
		{
			int length = m_reader.ReadInt32();
			if (length < 0)
				throw new IOException("Invalid package length");
			byte[] package = m_reader.ReadBytes(length);
			if (package.Length != length)
				throw new EndOfStreamException();
			m_packages.Push(m_reader);
			m_reader = new BinaryReader(new MemoryStream(package, false));
		}

		public void EndSyncPackage()
		{
			if (m_packages.Count != 0)
				m_reader = m_packages.Pop();
		}
	}
}
