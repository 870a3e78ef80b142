using System;
using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Writes persisted settings as child elements of the current node; a value equal to its
	/// default is skipped, so the file holds only changed settings.
	/// </summary>
	internal class XmlPersistWriter : XmlNavigator, IXmlPersistWrapper
	{
		public XmlPersistWriter(XmlDocument d, XmlNode parentXmlNode) : base(d, parentXmlNode)
		{
		}

		private void SaveXmlNode(string name, string value)
		{
			XmlNode node = document.CreateElement(name);
			node.InnerText = value;
			currentNode.AppendChild(node);
		}

		#region IPersistWrapper Members

		/// <summary>
		/// Nothing is written when the value matches nDefault; the reader restores it only if it
		/// was built with useDefaults.
		/// </summary>
		void IPersistWrapper.Serialize(string name, ref int n, int nDefault)
		{
			if (n != nDefault)
				SaveXmlNode(name, n.ToString());
		}

		void IPersistWrapper.Serialize(string name, ref bool b, bool bDefault)
		{
			if (b != bDefault)
				SaveXmlNode(name, b.ToString());
		}

		object IPersistWrapper.Serialize(string name, Enum valueObj, Enum defaultValue)
		{
			if (!valueObj.Equals(defaultValue))
				SaveXmlNode(name, valueObj.ToString());

			return valueObj;
		}

		/// <summary>
		/// A null string writes no element, so on read it is the same as a missing value.
		/// </summary>
		void IPersistWrapper.Serialize(string name, ref string s)
		{
			if (s != null)
				SaveXmlNode(name, s);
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

		/// <summary>
		/// The stored text is the encrypted form; the reader must decrypt with a matching
		/// secureText.
		/// </summary>
		void IPersistWrapper.SerializeSecure(string name, ref string s)
		{
			if (s != null)
			{
				string s2 = secureText.Encrypt(s);
				SaveXmlNode(name, s2);
			}
		}
		#endregion
	}
}
