namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Members the studies and galleries call on the extension (the study collection's form of the
	/// update API).
	/// </summary>
	public partial class Statistics
	{
		/// <summary>
		/// Called when a study is attached: the calculators of an attached extension are prepared
		/// from the chart's data if that has not happened yet.
		/// </summary>
		internal void AttachDataSource()
		{
			if (m_container != null && m_rawcalculators.Count == 0)
				UpdateActualCalculators();
		}

		/// <summary>
		/// Called when the set of studies changes (an added study has already computed itself on
		/// attach; a removed one has taken its elements off the chart): the legend box measures
		/// its entries again and the chart is repainted.
		/// </summary>
		internal void InvalidateStudies()
		{
			if (m_legendbox != null)
				m_legendbox.Repaint(true);
			ValuesRecalculated();
		}

		/// <summary>
		/// Help-topic name of a gallery of this extension: the gallery key under the extension's
		/// namespace (e.g. DravoTec.WinForms.Statistical.xchart).
		/// </summary>
		internal static string GetUrlPath(string name)
		{
			return prefix(name);
		}
	}
}
