using System;
using System.IO;
using System.Globalization;
using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Reads the sequence written by BinaryPersistWriter; every call consumes bytes, so the call
	/// order must mirror the writer's.
	/// </summary>
	internal class BinaryPersistReader : IPersistWrapperEx
	{
		private BinaryReader	m_br;
		private Stream			m_stream;
		private CultureInfo		m_ci;
		private ISecureText		m_iText;
		PersWrapperFlags		m_piFlags;

		public BinaryPersistReader(string name)
		{
            m_stream = File.OpenRead(name);
			m_br	=	new BinaryReader(m_stream);

			m_ci	=	CultureInfo.InvariantCulture;

			m_piFlags = PersWrapperFlags.BinaryFormat;
		}

		/// <summary>
		/// This constructor leaves m_piFlags unset, unlike the file-name constructor.
		/// </summary>
		public BinaryPersistReader(Stream fs)
		{
			m_stream = fs;
            m_br = new BinaryReader(m_stream);

            m_ci = CultureInfo.InvariantCulture;
		}

		#region IPersistWrapper Members

		public void Serialize(string name, ref int n, int nDefault)
		{
			n	=	m_br.ReadInt32();
		}

		public void Serialize(string name, ref bool b, bool bDefault)
		{
			b	=	m_br.ReadBoolean();
		}

		public object Serialize(string name, Enum valueObj, Enum defaultValue)
		{
			// If no current value, then return null
			if (valueObj == null)
				return null;

			uint val = m_br.ReadUInt32();
			return Enum.ToObject(valueObj.GetType(), val);
		}

		public void Serialize(string name, ref string s)
		{
			bool bIsNull = m_br.ReadBoolean();
			if (bIsNull) 
			{
				s	=	null;
				return;
			}

			s	=	m_br.ReadString();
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

		void IPersistWrapperEx.Serialize(string name, ref byte[] n)
		{
			// The length comes from the file; a negative value throws when the array is allocated.
			int	Min	=	m_br.ReadInt32();
			
			n	=	new byte[Min];
			// Read may return fewer than Min bytes at end of stream, leaving the tail of the array
			// zero.
			m_br.Read(n, 0, Min);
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

		void IPersistWrapper.SerializeSecure(string name, ref string s)
		{
			// Reads the null-flagged encrypted string, then decrypts it in place.
			Serialize (name, ref s);
			s = m_iText.Decrypt (s);
		}


		#endregion
	}
}
