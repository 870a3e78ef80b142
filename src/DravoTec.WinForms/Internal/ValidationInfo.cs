/*
 * Carries the settings and outcome of one validation pass. The column info, random-data styles and
 * hint are fixed at construction. The valid flag starts true, and the messages and config path
 * start empty; callers can change all of these, along with the crosstab flag.
 */
using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal
{
	public class ValidationInfo
	{
		private bool m_isStillValid;
		private bool m_tryCrosstab;
		private string m_xmlFile;
		private string m_errorProblemSolution;
		private string m_errorSolution;
		private RandomDataStyles m_randomDataStyles;
		private ValidationColumnInfo m_validationColumnInfo;
		private long m_hint;

		public ValidationInfo(ValidationColumnInfo validationColumnInfo, RandomDataStyles randomDataStyles, bool tryCrosstab, long hint)
		{
			m_isStillValid = true;
            m_hint = hint;
			m_tryCrosstab = tryCrosstab;
			m_errorProblemSolution = m_xmlFile = string.Empty;
			m_errorSolution = string.Empty;
			m_randomDataStyles = randomDataStyles;
			m_validationColumnInfo = validationColumnInfo;
		}
        /// <summary>
        /// Uses a hint of 0.
        /// </summary>
        public ValidationInfo(ValidationColumnInfo validationColumnInfo, RandomDataStyles randomDataStyles, bool tryCrosstab)
            :this( validationColumnInfo, randomDataStyles, tryCrosstab, 0 )                
        {
        }


		public ValidationColumnInfo Columns
		{
			get
			{
				return m_validationColumnInfo;
			}
		}
		public RandomDataStyles Styles
		{
			get
			{
				return m_randomDataStyles;
			}
		}
		public bool IsStillValid
		{
			get
			{
				return m_isStillValid;
			}
			set
			{
				m_isStillValid = value;
			}
		}
		public bool TryCrosstab
		{
			get
			{
				return m_tryCrosstab;
			}
			set
			{
				m_tryCrosstab = value;
			}
		}
		/// <summary>
		/// Backed by the field initialised to an empty string, so it is never null unless set to
		/// null.
		/// </summary>
		public string ErrorMessageProblem
		{
			get
			{
				return m_errorProblemSolution;
			}
			set
			{
				m_errorProblemSolution = value;
			}
		}
		public string ErrorMessageSolution
		{
			get
			{
				return m_errorSolution;
			}
			set
			{
				m_errorSolution = value;
			}
		}
		/// <summary>
		/// Stored in m_xmlFile and starts empty.
		/// </summary>
		public string SeriesConfigPath
		{
			get
			{
				return m_xmlFile;
			}
			set
			{
				m_xmlFile = value;
			}
		}
        public long Hint
        {
            get
            {
                return m_hint;
            }
        }
	}
}
