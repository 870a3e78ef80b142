/*
 * Writes persisted values as XML-like text straight to a StreamWriter, implementing
 * IPersistWrapper for output. OpenElement writes a start tag and pushes its name, and CloseElement
 * pops it and writes the matching end tag, so calls must nest. Each Serialize overload writes a
 * <name>value</name> element only when the value is non-null or differs from its default. An
 * element that is left out therefore means the default. Flags are only stored and returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValnoVo.Data.Stockholm;

namespace ValnoVo
{
	class XmlStringPersist : ValnoVo.Data.IPersistWrapper
	{
		protected XmlStringPersist()
		{
			m_openElements = new Stack<string>();
		}
		
		public XmlStringPersist(StreamWriter writer, ValnoVo.Data.PersWrapperFlags flags)
			: this()
		{
			m_writer = writer;
			m_flags = flags;
		}

		#region IPersistWrapper Members

		void ValnoVo.Data.IPersistWrapper.CloseElement()
		{
			// Closing with nothing open writes nothing.
			if (m_openElements.Count != 0)
				m_writer.Write(string.Format("</{0}>", m_openElements.Pop()));
		}

		ValnoVo.Data.PersWrapperFlags ValnoVo.Data.IPersistWrapper.Flags
		{
			get
			{
				return m_flags;
			}
			set
			{
				m_flags = value;
			}
		}

		bool ValnoVo.Data.IPersistWrapper.OpenElement(string name)
		{
			// The element name is written as given, without encoding.
			m_writer.Write(string.Format("<{0}>", name));
			m_openElements.Push(name);
			return true;
		}

		ValnoVo.Data.ISecureText ValnoVo.Data.IPersistWrapper.SecureText
		{
			get
			{
				return m_secureText;
			}
			set
			{
				m_secureText = value;
			}
		}

		/// <summary>
		/// Only the value may be HTML-encoded, never the name; e.g. "a&lt;b" with encode becomes
		/// "a&amp;lt;b".
		/// </summary>
		private void WriteString(string name, string value, bool encode)
		{
			if (encode)
				value = System.Web.HttpUtility.HtmlEncode(value);
			m_writer.Write(string.Format("<{0}>{1}</{0}>", name, value));
		}

		/// <summary>
		/// Strings are encoded; null is skipped, while an empty string still writes
		/// &lt;name&gt;&lt;/name&gt;.
		/// </summary>
		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref string s)
		{
			if (s != null)
				WriteString(name, s, true);
		}

		object ValnoVo.Data.IPersistWrapper.Serialize(string name, Enum value, Enum defaultValue)
		{
			// Writes the enum's ToString name and returns the value unchanged.
			if (!value.Equals(defaultValue))
				WriteString(name, value.ToString(), false);
			return value;
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref bool b, bool bDefault)
		{
			// bool.ToString writes "True" or "False".
			if (b != bDefault)
				WriteString(name, b.ToString(), false);
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref int n, int nDefault)
		{
			if (n != nDefault)
				WriteString(name, n.ToString(), false);
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref long n, long nDefault)
		{
			if (n != nDefault)
				WriteString(name, n.ToString(), false);
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref double d, double dDefault)
		{
			// This is an exact comparison, so a value that differs from the default only by
			// rounding is still written. ToString uses the invariant culture, so the decimal
			// separator is the same on every device.
			if (d != dDefault)
				WriteString(name, d.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
		}

		/// <summary>
		/// Writes nothing unless a SecureText is set; the encrypted text is written without
		/// encoding.
		/// </summary>
		void ValnoVo.Data.IPersistWrapper.SerializeSecure(string name, ref string s)
		{
			if (s != null && m_secureText != null)
			{
				string sz = m_secureText.Encrypt(s);
				WriteString(name, sz, false);
			}
		}
		#endregion

		#region IPersistWrapper Members

		object ValnoVo.Data.IPersistWrapper.Serialize(string name, object obj, bool isList)
		{
			// Object and list values cannot be written by this wrapper.
			throw new NotSupportedException();
		}

		#endregion

		#region IPersistWrapper Members

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref byte n, byte nDefault)
		{
			if (n != nDefault)
				WriteString(name, n.ToString(), false);
		}

		#endregion

		#region IPersistWrapper Members

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref short n, short nDefault)
		{
			if (n != nDefault)
				WriteString(name, n.ToString(), false);
		}

		#endregion
		#region IPersistWrapper Members


		/// <summary>
		/// Sync package markers produce no output here.
		/// </summary>
		void ValnoVo.Data.IPersistWrapper.StartSyncPackage()
		{
		}

		void ValnoVo.Data.IPersistWrapper.EndSyncPackage()
		{
		}

		#endregion
		
		/// <summary>
		/// Names of currently open elements, innermost on top.
		/// </summary>
		private Stack<string> m_openElements;
		private ValnoVo.Data.PersWrapperFlags m_flags;
		private ValnoVo.Data.ISecureText m_secureText;
		private StreamWriter m_writer;
	}
}
