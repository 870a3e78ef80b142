using System;
using System.IO;
using System.Globalization;
using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Writes values in call order with no names or default skipping; the reader must make exactly
	/// the same calls in the same order.
	/// </summary>
	internal class BinaryPersistWriter : IPersistWrapperEx
	{
		private BinaryWriter	m_br;
		private Stream			m_stream;
		private CultureInfo		m_ci;
		private ISecureText		m_iText;
		PersWrapperFlags		m_piFlags;

		public BinaryPersistWriter(string name)
		{
			m_stream	=	File.Create(name);
			m_br		=	new BinaryWriter(m_stream);

			m_ci		=	CultureInfo.InvariantCulture;

			m_piFlags = PersWrapperFlags.BinaryFormat;
		}

		#region IPersistWrapperEx Members
		public void Serialize(string name, ref int n, int nDefault)
		{
			m_br.Write(n);
		}

		public void Serialize(string name, ref bool b, bool bDefault)
		{
			m_br.Write(b);
		}

		public object Serialize(string name, Enum valueObj, Enum defaultValue)
		{
			// Enums are stored as a 4-byte unsigned value; an enum whose underlying value is
			// negative makes Convert throw OverflowException.
			m_br.Write(Convert.ToUInt32(valueObj, m_ci));
			return valueObj;
		}

		/// <summary>
		/// Strings are prefixed with a null flag: true means null and no text follows, false is
		/// followed by the length-prefixed string.
		/// </summary>
		public void Serialize(string name, ref string s)
		{
			if (s == null) 
			{
				m_br.Write(true);
				return;
			}

			m_br.Write(false);
			m_br.Write(s);
		}

		PersWrapperFlags IPersistWrapper.Flags
		{
			get
			{
				return m_piFlags;
			}
			set
			{
				m_piFlags = value;
			}
		}

		public void Close()
		{
			m_br.Close();
		}

		/// <summary>
		/// Layout is an int32 length followed by the raw bytes; a null array throws here.
		/// </summary>
		void IPersistWrapperEx.Serialize(string name, ref byte[] n)
		{
			int Min	=	n.Length;
			m_br.Write(Min);
			m_br.Write(n, 0, Min);
		}

		ISecureText IPersistWrapper.SecureText
		{
			get
			{
				return	m_iText;
			}
			set
			{
				m_iText	=	value;
			}
		}

		/// <summary>
		/// The encrypted result goes through the null-flagged string path, so its null flag must
		/// match on read.
		/// </summary>
		void IPersistWrapper.SerializeSecure(string name, ref string s)
		{
			string t = (string)m_iText.Encrypt(s);
			Serialize(name, ref t);
		}

		#endregion
	}
}
