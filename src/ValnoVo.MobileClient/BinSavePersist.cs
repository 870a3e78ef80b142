using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Writes values in call order with no names or defaults, in the form BinLoadPersist reads.
	/// A sync package is gathered in memory and written as its length followed by its bytes.
	/// </summary>
	class BinSavePersist : IPersistWrapper
	{
		private BinaryWriter m_writer;
		private Stack<BinaryWriter> m_packages;
		private PersWrapperFlags m_flags;
		private ISecureText m_secureText;

		public BinSavePersist(Stream stream)
		{
			m_writer = new BinaryWriter(stream);
			m_packages = new Stack<BinaryWriter>();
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
			m_writer.Write(n);
		}

		public void Serialize(string name, ref double d, double dDefault)
		{
			m_writer.Write(d);
		}

		public void Serialize(string name, ref bool b, bool bDefault)
		{
			m_writer.Write(b);
		}

		public void Serialize(string name, ref short n, short nDefault)
		{
			m_writer.Write(n);
		}

		public void Serialize(string name, ref long n, long nDefault)
		{
			m_writer.Write(n);
		}

		public void Serialize(string name, ref byte b, byte bDefault)
		{
			m_writer.Write(b);
		}

		public object Serialize(string name, Enum value, Enum defaultValue)
		{
			m_writer.Write(Convert.ToUInt32(value));
			return value;
		}

		public void Serialize(string name, ref string s)
		{
			m_writer.Write(s == null);
			if (s != null)
				m_writer.Write(s);
		}

		public void SerializeSecure(string name, ref string s)
		{
			string stored = (m_secureText == null || s == null) ? s : m_secureText.Encrypt(s);
			Serialize(name, ref stored);
		}

		public bool OpenElement(string name)
		{
			return true;
		}

		public void CloseElement()
		{
		}

		public object Serialize(string name, object obj, bool isList)
		{
			if (!isList)
			{
				((IPersistableWrapper)obj).Serialize(true, this);
				return obj;
			}
			IList list = (IList)obj;
			m_writer.Write(list.Count);
			foreach (IPersistableWrapper item in list)
			{
				item.Serialize(true, this);
			}
			m_writer.Flush();
			return obj;
		}

		public void StartSyncPackage()
		{
			m_packages.Push(m_writer);
			m_writer = new BinaryWriter(new MemoryStream());
		}

		public void EndSyncPackage()
		{
			if (m_packages.Count == 0)
				return;
			MemoryStream package = (MemoryStream)m_writer.BaseStream;
			m_writer.Flush();
			m_writer = m_packages.Pop();
			m_writer.Write((int)package.Length);
			m_writer.Write(package.GetBuffer(), 0, (int)package.Length);
		}
	}
}
