namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Counts of the selected data columns by kind, as the wizard and the galleries check them
	/// before data is bound. Integral columns are numeric too, so Numerics counts both kinds.
	/// </summary>
	public class ValidationColumnInfo
	{
		private int m_integrals;
		private int m_numericNonIntegrals;
		private int m_strings;
		private int m_dates;

		public ValidationColumnInfo(int integrals, int numericNonIntegrals, int strings, int dates)
		{
			m_integrals = integrals;
			m_numericNonIntegrals = numericNonIntegrals;
			m_strings = strings;
			m_dates = dates;
		}

		public int Integrals
		{
			get { return m_integrals; }
		}

		public int Numerics
		{
			get { return m_integrals + m_numericNonIntegrals; }
		}

		public int Strings
		{
			get { return m_strings; }
		}

		public int Dates
		{
			get { return m_dates; }
		}
	}
}
