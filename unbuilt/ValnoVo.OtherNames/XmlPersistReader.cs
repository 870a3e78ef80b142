using System;
using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Reads settings written by XmlPersistWriter. A missing element leaves the caller's value
	/// untouched unless useDefaults is set, in which case the default is applied.
	/// </summary>
	internal class XmlPersistReader : XmlNavigator, IXmlPersistWrapper
	{
		private bool m_useDefaults;

		public XmlPersistReader(XmlDocument d, XmlNode parentXmlNode, bool useDefaults) : base(d, parentXmlNode)
		{
			m_useDefaults = useDefaults;
		}

		public XmlPersistReader(string fileName, bool useDefaults)
		{
			document = new XmlDocument();
			// With no resolver, external entities and DTDs referenced by the loaded file are not
			// fetched.
			document.XmlResolver = null;
			document.Load(fileName);
			currentNode = document.DocumentElement;
			m_useDefaults = useDefaults;
		}

		#region IPersistWrapper Members

		void IPersistWrapper.Serialize(string name, ref int n, int nDefault)
		{
			string value = ReadValue(name);
			if (value != null)
			{
				// Throws FormatException on text that is not an integer; nothing here catches it.
				n = int.Parse(value);
				return;
			}

			if (m_useDefaults)
				n = nDefault;
		}

		void IPersistWrapper.Serialize(string name, ref bool b, bool bDefault)
		{
			string value = ReadValue(name);
			if (value != null)
			{
				b = bool.Parse(value);
				return;
			}

			if (m_useDefaults)
				b = bDefault;
		}

		object IPersistWrapper.Serialize(string name, Enum valueObj, Enum defaultValue)
		{
			string value = ReadValue(name);
			if (value != null)
				return Enum.Parse(valueObj.GetType(), value, true);

			if (m_useDefaults)
				return defaultValue;

			return valueObj;
		}

		void IPersistWrapper.Serialize(string name, ref string s)
		{
			string value = ReadValue(name);
			if (value != null)
			{
				s = value;
				return;
			}

			// The string default is always null, since this overload has no default argument.
			if (m_useDefaults)
				s = null;
		}

		PersWrapperFlags IPersistWrapper.Flags
		{
			get
			{
				return this.persFlags;
			}
			set
			{
				this.persFlags = value;
			}
		}

		void IPersistWrapper.SerializeSecure(string name, ref string s)
		{
			string value = ReadValue(name);
			if (value != null)
			{
				// Decrypt is called only when the element exists; an absent element never reaches
				// secureText.
				s = secureText.Decrypt(value);
				return;
			}

			if (m_useDefaults)
				s = null;
		}
		#endregion
	}
}
