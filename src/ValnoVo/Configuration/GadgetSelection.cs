/*
 * The result of the designer's data wizard: the chosen control type and data source, and the
 * connection choices the pages collect for the "DataSettings" section. The object is also the
 * data-source chooser page: AddPages makes it the sheet's ReturnValue, which every page of the
 * wizard reads back, and then adds the chooser and each source's own pages.
 */
namespace ValnoVo.Configuration
{
    using System.Collections.Generic;
    using ValnoVo.Configuration.Data;
    using ValnoVo.Data;

    internal class GadgetSelection : DataSourcePropertyPage
    {
        private GlobalInfo m_globalInfo;
        private string m_controlType;
        private object m_dataSource;
        private Dictionary<string, string> m_preferences;

        public GadgetSelection(GlobalInfo globalInfo)
        {
            m_globalInfo = globalInfo;
            m_controlType = Settings.ChartIdentifier;
            m_preferences = new Dictionary<string, string>();
        }

        public override void AddPages(IPropertySheet sheet)
        {
            sheet.ReturnValue = this;
            base.AddPages(sheet);
        }

        /// <summary>
        /// The gadget the wizard works for.
        /// </summary>
        public GlobalInfo GetGlobalInfo()
        {
            return m_globalInfo;
        }

        /// <summary>
        /// "Chart", "Map" or a gauge type tag.
        /// </summary>
        public string ControlType
        {
            get { return m_controlType; }
            set { m_controlType = value; }
        }

        /// <summary>
        /// The data source the pages build (PowershellSource, SqlDataSource, WebServiceSource ...),
        /// or null for a gadget without data.
        /// </summary>
        public object DataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; }
        }

        /// <summary>
        /// The last connection choices (server, database, provider, WSDL ...), kept as the defaults
        /// of the next wizard by SaveSettings.
        /// </summary>
        public Dictionary<string, string> PreferenceCollection
        {
            get { return m_preferences; }
        }

        /// <summary>
        /// Writes the collected choices and the provider type to the "DataSettings" section, where
        /// the pages read their defaults.
        /// </summary>
        internal void SaveSettings()
        {
            foreach (KeyValuePair<string, string> pair in m_preferences)
                AppHelpers.WriteUserSetting(pair.Key, pair.Value, Settings.DataSettingsName);
            if (m_dataSource != null)
                AppHelpers.WriteUserSetting("Provider", m_dataSource.GetType().FullName, Settings.DataSettingsName);
        }
    }
}
