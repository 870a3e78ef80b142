/*
 * Reads one named value from the XmlDataProvider's current XML node and converts it to this
 * descriptor's type. The text comes from a child element when the node has children, or when the
 * provider's user-set RowsAsElements says so, and from an attribute otherwise. A missing or empty
 * value gives null.
 */
namespace DravoTec.WinForms.DataProviders
{
	using DravoTec.WinForms;
	using System;
	using System.Xml.XPath;
	using DravoTec.WinForms.Internal;

	internal class XmlValueDescriptor : TypedDescriptor
	{
		string name;
		string description;
		TypeCode code;

		public XmlValueDescriptor(string name, Type type, string description)
			: base(name, type)
		{
			this.name = name;
			this.description = description;
			this.code = Type.GetTypeCode(type);
		}

		public override string DisplayName
		{
			get
			{
				if (!String.IsNullOrEmpty(description))
					return description;
				return name;
			}
		}
		
		public override object GetValue(object dataStore)
		{
			XmlDataProvider dp = (XmlDataProvider)dataStore;
			String value = null;
			XPathNavigator node = dp.CurrentNode;
			// RowsAsElements overrides this guess only when RowsAsElementsSetByUser is true.
			bool useElements = node.HasChildren;
			if (dp.RowsAsElementsSetByUser)
				useElements = dp.RowsAsElements;

			if (useElements)
			{
				// The first child element with a matching name wins.
				foreach (XPathNavigator child in node.SelectChildren(XPathNodeType.Element))
					if (child.Name == name)
					{
						value = child.Value;
						break;
					}
				if (value == null)
					return null;
			}
			else
			{
				// Attributes are looked up without a namespace.
				value = node.GetAttribute(name, String.Empty);
				if (String.IsNullOrEmpty(value))
					return null;
			}

			// An element that exists but is empty gives "" for strings and null for every other
			// type.
			if (code != TypeCode.String && value.Length == 0)
				return null;

			switch (code)
			{
				case TypeCode.String:
					return value;
				case TypeCode.Int32:
					return Int32.Parse(value, dp.Culture);
				case TypeCode.Int16:
					return Int16.Parse(value, dp.Culture);
				case TypeCode.Byte:
					return Byte.Parse(value, dp.Culture);
				case TypeCode.Double:
					return Double.Parse(value, dp.Culture);
				case TypeCode.DateTime:
					return DateTime.ParseExact(value, dp.DateFormat, dp.Culture);
				case TypeCode.Boolean:
					return Boolean.Parse(value);
				case TypeCode.Single:
					return Single.Parse(value, dp.Culture);
			}
			// Type codes not listed above, such as Int64 or Decimal, return the raw string.
			return value;
		}
	}
}
