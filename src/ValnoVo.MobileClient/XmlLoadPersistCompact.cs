using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Reads the compact XML of page maps, where each value is an attribute of the current
	/// element (for example &lt;rect title="..." l="0" t="0" w="10" h="10"/&gt;); a value held as
	/// a child element is read as well.
	/// </summary>
	class XmlLoadPersistCompact : XmlLoadPersist
	{
		public XmlLoadPersistCompact(XmlElement element, PersWrapperFlags flags)
			: base(element, flags)
		{
		}

		protected override string ReadValue(string name)
		{
			XmlElement element = CurrentNode as XmlElement;
			if (element != null && !string.IsNullOrEmpty(name) && element.HasAttribute(name))
				return element.GetAttribute(name);
			return base.ReadValue(name);
		}
	}
}
