namespace DravoTec.WinForms.Statistical
{
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// Texts of the extension (its StringTable resources, as Statistics.ResourceString reads them)
	/// for the galleries' static texts, in the current UI culture.
	/// </summary>
	internal static class StatisticalResources
	{
		static ResourceManager manager;

		internal static string Get(string name)
		{
			if (manager == null)
				manager = new ResourceManager(Statistics.prefix("StringTable"), typeof(Statistics).Assembly);
			return manager.GetString(name, CultureInfo.CurrentUICulture);
		}
	}
}
