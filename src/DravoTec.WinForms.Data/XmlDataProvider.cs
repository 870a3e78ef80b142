/*
 * Serves rows and typed columns from XML through IDataProvider. Columns come from the Columns
 * collection when it has entries, otherwise from COLUMN children of a COLUMNS element taken from a
 * sequence passed to Load(IEnumerable) or from the loaded document's root. Rows come from an
 * enumerator set by Load(XmlNodeList) or Load(IEnumerable), which takes precedence, or else from
 * ROW elements of the document walked by MoveNext. Current returns the provider itself and
 * CurrentNode gives the row under the cursor as a navigator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms.DataProviders
{
	public class XmlDataProvider : IDataProvider
	{
		private XmlColumnCollection columns;

		private XmlDocument document;

		private XmlNode currentNode;

		private System.Globalization.CultureInfo culture;

		private string effectiveDateFormat;

		private bool dateFormatSetByUser;

		private bool rowsAsElements;

		private bool rowsAsElementsSetByUser;

		private XPathNavigator columnsNavigator;

		private IEnumerator rowEnumerator;

		public XmlDataProvider()
		{
			document = new XmlDocument();
			// With no resolver, external DTDs and entities in loaded XML are not fetched.
			document.XmlResolver = null;
			// The culture supplies the default date pattern and the lowercasing of column type
			// names.
			culture = new System.Globalization.CultureInfo("en-US");
			effectiveDateFormat = null;
			rowEnumerator = null;
			rowsAsElementsSetByUser = false;
		}

		public string DateFormat
		{
			get
			{
				return effectiveDateFormat;
			}
			// Assigning null clears the user flag, so the next GetItemProperties refills the
			// format from the culture's short date pattern.
			set
			{
				effectiveDateFormat = value;
				dateFormatSetByUser = value != null;
			}
		}

		public System.Globalization.CultureInfo Culture
		{
			get
			{
				return culture;
			}
			set
			{
				culture = value;
			}
		}

		internal bool RowsAsElementsSetByUser
		{
			get
			{
				return rowsAsElementsSetByUser;
			}
		}

		public bool RowsAsElements
		{
			get
			{
				return this.rowsAsElements;
			}
			set
			{
				rowsAsElements = value;
				rowsAsElementsSetByUser = true;
			}
		}

		/// <summary>
		/// An enumerator set by a Load overload wins over the document cursor; its current item may
		/// be a navigator or an XmlNode, and anything else gives null.
		/// </summary>
		internal XPathNavigator CurrentNode
		{
			get
			{
				if (rowEnumerator != null)
				{
					object obj = rowEnumerator.Current;
					if (obj is XPathNavigator)
					{
						return obj as XPathNavigator;
					}
					if (obj is XmlNode)
					{
						return (obj as XmlNode).CreateNavigator();
					}
					return null;
				}
				if (currentNode != null)
				{
					return ((IXPathNavigable)currentNode).CreateNavigator();
				}
				return null;
			}
		}

		public void LoadXml(string xml)
		{
			document.LoadXml(xml);
		}

		public void Load(string fileName)
		{
			document.Load(fileName);
		}

		public void Load(Stream stream)
		{
			document.Load(stream);
		}

		/// <summary>
		/// Afterwards MoveNext and CurrentNode read rows from this list rather than from the
		/// document.
		/// </summary>
		public void Load(XmlNodeList nodeList)
		{
			rowEnumerator = nodeList.GetEnumerator();
		}

		/// <summary>
		/// Each item must be IXPathNavigable or the cast throws; names are matched ignoring case,
		/// the last COLUMNS item is kept, ROW items become rows and others are skipped.
		/// </summary>
		public void Load(IEnumerable enumerable)
		{
			IDisposable disposable;
			XPathNavigator xPathNavigator;
			List<XPathNavigator> list = new List<XPathNavigator>();
			IEnumerator enumerator = enumerable.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					IXPathNavigable xPathNavigable = (IXPathNavigable)enumerator.Current;
					xPathNavigator = xPathNavigable.CreateNavigator();
					if (!xPathNavigator.Name.Equals("COLUMNS", StringComparison.OrdinalIgnoreCase))
					{
						if (xPathNavigator.Name.Equals("ROW", StringComparison.OrdinalIgnoreCase))
						{
							list.Add(xPathNavigator);
						}
					}
					else
					{
						columnsNavigator = xPathNavigator;
					}
				}
			}
			finally
			{
				disposable = (enumerator as IDisposable);
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// With no ROW items any earlier row enumerator stays, or rows fall back to the
			// document.
			if (list.Count > 0)
			{
				rowEnumerator = (IEnumerator)list.GetEnumerator();
			}
		}

		public XmlColumnCollection Columns
		{
			get
			{
				// Created on first access; GetItemProperties reads the field, so an untouched
				// collection counts as empty.
				if (columns == null)
				{
					columns = new XmlColumnCollection();
				}
				return columns;
			}
		}

		object IDataProvider.Current
		{
			get
			{
				return this;
			}
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			XPathNodeIterator xPathNodeIterator;
			XmlElement xmlElement;
			int count = 0;
			PropertyDescriptor[] descriptors = null;
			// Recomputed on each call unless set by the user, so a culture change takes effect;
			// en-US gives M/d/yyyy.
			if (!dateFormatSetByUser)
			{
				effectiveDateFormat = culture.DateTimeFormat.ShortDatePattern;
			}
			if (this.columns != null && this.columns.Count > 0)
			{
				descriptors = new PropertyDescriptor[this.columns.Count];
				foreach (XmlColumn xmlColumn in this.columns)
				{
					descriptors[count++] = new XmlValueDescriptor(xmlColumn.Name, xmlColumn.Type, xmlColumn.Description);
				}
			}
			else
			{
				xPathNodeIterator = null;
				if (columnsNavigator != null)
				{
					// COLUMN children must be in the COLUMNS element's namespace.
					xPathNodeIterator = columnsNavigator.SelectChildren("COLUMN", columnsNavigator.NamespaceURI);
				}
				else if (document.DocumentElement != null)
				{
					// Only the first COLUMNS child of the root element is used.
					xmlElement = document.DocumentElement["COLUMNS"];
					if (xmlElement != null)
					{
						XPathNavigator elementNavigator = xmlElement.CreateNavigator();
						xPathNodeIterator = elementNavigator.SelectChildren("COLUMN", elementNavigator.NamespaceURI);
					}
				}
				if (xPathNodeIterator != null)
				{
					descriptors = new PropertyDescriptor[xPathNodeIterator.Count];
					foreach (XPathNavigator xPathNavigator in xPathNodeIterator)
					{
						// Attributes are matched case-sensitively in no namespace; a column
						// missing NAME or TYPE aborts the whole call.
						string name = xPathNavigator.GetAttribute("NAME", string.Empty);
						string typeName = xPathNavigator.GetAttribute("TYPE", string.Empty);
						string description = xPathNavigator.GetAttribute("DESCRIPTION", string.Empty);
						if (!string.IsNullOrEmpty(name))
						{
							if (!string.IsNullOrEmpty(typeName))
							{
								descriptors[count++] = new XmlValueDescriptor(name, GetType(typeName), description);
								continue;
							}
						}
						throw new Exception(ResourceStrings.GetString("InvalidColumnAttrs"));
					}
				}
			}
			// Also reached when a COLUMNS element exists but has no COLUMN children.
			if (descriptors == null || descriptors.Length == 0)
			{
				throw new Exception(ResourceStrings.GetString("InvalidXmlFile"));
			}
			return new PropertyDescriptorCollection(descriptors);
		}

		/// <summary>
		/// Position -1 and Count -1 mark a forward-only source of unknown length.
		/// </summary>
		int IDataProvider.Position
		{
			get
			{
				return -1;
			}
			set
			{
			}
		}

		int IDataProvider.Count
		{
			get
			{
				return -1;
			}
		}

		bool IDataProvider.MoveNext()
		{
			bool result;
			try
			{
				if (this.rowEnumerator != null)
				{
					result = rowEnumerator.MoveNext();
				}
				else
				{
					if (currentNode == null)
					{
						// The first MoveNext picks the first ROW child of the root; later ones
						// step to the next sibling node of any name or kind.
						currentNode = document.DocumentElement["ROW"];
					}
					else
					{
						currentNode = currentNode.NextSibling;
					}
					result = currentNode != null;
				}
			}
			catch
			{
				// Any exception, such as a document with no root element, ends iteration by
				// returning false.
				result = false;
			}
			return result;
		}

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
				return DataProviderFlags.IsTable;
			}
		}

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add
			{
			}
			remove
			{
			}
		}

		private Type GetType(string srcType)
		{
			// Matching ignores case through the culture, so TYPE="Integer" gives int; a name
			// outside these eight throws.
			string text = srcType.ToLower(culture);
			switch (text)
			{
			case "string":
				return typeof(string);
			case "integer":
				return typeof(int);
			case "double":
				return typeof(double);
			case "short":
				return typeof(short);
			case "float":
				return typeof(float);
			case "boolean":
				return typeof(bool);
			case "byte":
				return typeof(byte);
			case "date":
				return typeof(DateTime);
			}
			throw new Exception(ResourceStrings.GetString("InvalidColumnType"));
		}
	}
}
