using System;
using System.Collections.Specialized;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Describes a chart extension (IExtensionX.ExtensionInfo): its name and version, and the
	/// texts design tools show for it.
	/// </summary>
	public partial class ExtensionInfo
	{
		private string name;
		private int version;
		private string selectChartGallery;
		private StringDictionary actionMap;

		public ExtensionInfo()
		{
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public int Version
		{
			get { return version; }
			set { version = value; }
		}

		/// <summary>
		/// The caption a design tool shows when it offers the extension's galleries.
		/// </summary>
		public string SelectChartGallery
		{
			get { return selectChartGallery; }
			set { selectChartGallery = value; }
		}

		/// <summary>
		/// Extra actions the extension offers, keyed by action name, with their captions.
		/// </summary>
		public StringDictionary ActionMap
		{
			get { return actionMap; }
			set { actionMap = value; }
		}

		public override string ToString()
		{
			return name;
		}
	}
}
