using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Reads what XmlStringPersist writes: each value is a child element of the current node,
	/// named after the value. A missing element gives the default (numbers, booleans, enums) or
	/// leaves the value as it was (strings). OpenElement steps into a child element and
	/// CloseElement steps back out.
	/// </summary>
	class XmlLoadPersist : IPersistWrapper
	{
		private XmlNode m_currentNode;
		private Stack<XmlNode> m_openElements;
		private PersWrapperFlags m_flags;
		private ISecureText m_secureText;

		public XmlLoadPersist(XmlElement element, PersWrapperFlags flags)
		{
			m_currentNode = element;
			m_openElements = new Stack<XmlNode>();
			m_flags = flags;
		}

		/// <summary>
		/// The element whose values are read; callers move it to each item they load.
		/// </summary>
		public XmlNode CurrentNode
		{
			get { return m_currentNode; }
			set { m_currentNode = value; }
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

		private XmlElement FindChild(string name)
		{
			if (m_currentNode == null || string.IsNullOrEmpty(name))
				return null;
			foreach (XmlNode child in m_currentNode.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name == name)
					return (XmlElement)child;
			}
			return null;
		}

		/// <summary>
		/// The stored text of a value, or null when the current node does not hold it.
		/// </summary>
		protected virtual string ReadValue(string name)
		{
			XmlElement child = FindChild(name);
			return child == null ? null : child.InnerText;
		}

		public void Serialize(string name, ref string s)
		{
			string value = ReadValue(name);
			if (value != null)
				s = value;
		}

		public void SerializeSecure(string name, ref string s)
		{
			// XmlStringPersist writes secure values only through a SecureText, so they are read
			// only through one.
			string value = ReadValue(name);
			if (value != null && m_secureText != null)
				s = m_secureText.Decrypt(value);
		}

		public void Serialize(string name, ref int n, int nDefault)
		{
			string value = ReadValue(name);
			n = value == null ? nDefault : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public void Serialize(string name, ref long n, long nDefault)
		{
			string value = ReadValue(name);
			n = value == null ? nDefault : long.Parse(value, CultureInfo.InvariantCulture);
		}

		public void Serialize(string name, ref short n, short nDefault)
		{
			string value = ReadValue(name);
			n = value == null ? nDefault : short.Parse(value, CultureInfo.InvariantCulture);
		}

		public void Serialize(string name, ref byte b, byte bDefault)
		{
			string value = ReadValue(name);
			b = value == null ? bDefault : byte.Parse(value, CultureInfo.InvariantCulture);
		}

		public void Serialize(string name, ref bool b, bool bDefault)
		{
			string value = ReadValue(name);
			b = value == null ? bDefault : bool.Parse(value);
		}

		public void Serialize(string name, ref double d, double dDefault)
		{
			// XmlStringPersist writes doubles in the invariant culture; files written before that
			// hold them in the current culture, so that form is still read as well.
			string value = ReadValue(name);
			if (value == null)
				d = dDefault;
			else if (!double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
				d = double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public object Serialize(string name, Enum value, Enum defaultValue)
		{
			string text = ReadValue(name);
			if (text == null)
				return defaultValue;
			return Enum.Parse(defaultValue.GetType(), text, true);
		}

		public bool OpenElement(string name)
		{
			XmlElement child = FindChild(name);
			if (child == null)
				return false;
			m_openElements.Push(m_currentNode);
			m_currentNode = child;
			return true;
		}

		public void CloseElement()
		{
			if (m_openElements.Count != 0)
				m_currentNode = m_openElements.Pop();
		}

		public object Serialize(string name, object obj, bool isList)
		{
			throw new NotSupportedException();
		}

		public void StartSyncPackage()
		{
		}

		public void EndSyncPackage()
		{
		}
	}
}
