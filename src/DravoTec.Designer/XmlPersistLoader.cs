/*
 * Reads persisted settings from an XML stream, treating the node in _stack as the object currently
 * being read. WrapObject moves _stack to a child and returns the previous node, which FinishObject
 * puts back, so nested reads unwind in order. Malformed XML leaves _file null, and every lookup by
 * name then returns null.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
	/// <summary>
	/// Reads things from XML files
	/// </summary>
	sealed class XmlPersistLoader
		: PersistReaderBase, IPersistBase
	{
		public XmlPersistLoader(Stream stream, object source, CultureInfo culture)
			: base(source, culture)
		{
			XmlDocument document = new XmlDocument();

			try
			{
				document.Load(stream);

				_stack = document.DocumentElement;
			}
			catch (XmlException)
			{
				document = null;
			}

			_file = document;
		}

		/// <summary>
		/// Prefixes the name with GetCurrentName when that is not null, then compares it with the
		/// current node's children ignoring case; the first match wins.
		/// </summary>
		protected override object CreateObject(string name)
		{
			if (_file == null)
				return null;

			string prefix = GetCurrentName();

			if (prefix != null)
				name = prefix + name;
			
			foreach (XmlNode node in _stack)
			{
				if (string.Compare(name, node.Name, true, CultureContext) == 0)
				{
					return node;
				}
			}

			return null;
		}

		protected override string ReadText(string name)
		{
			// A null name reads the current node's own text, trimmed.
			XmlNode node = _stack;

			if (name != null)
			{
				node = (XmlNode)CreateObject(name);

				if (node == null)
					return null;
			}

			return node.InnerText.Trim();
		}

		protected override object WrapObject(object item)
		{
			XmlNode old = _stack;
			_stack = (XmlNode)item;
			return old;
		}

		protected override void FinishObject(object item)
		{
			_stack = (XmlNode)item;
		}

		protected override string GetTypeName(object item)
		{
			XmlNode node = (XmlNode)item;
			return node.Name;
		}

		protected override string ReadAttribute(string name)
		{
			XmlAttribute attribute = _stack.Attributes[name];
			if (attribute == null)
				return null;

			return attribute.Value;
		}

		protected override IEnumerable GetChildren()
		{
			return new XmlNodeEnumerator(_stack);
		}

		protected override void ReleaseItem(object item)
		{
		}

		XmlDocument _file;
		XmlNode _stack;
	}
}
