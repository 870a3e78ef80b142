/*
 * Pairs an ambient key, which is stored and compared, with display text that ToString returns, so
 * a ComboBox shows the localized name.
 */
namespace ValnoVo.Data
{
    public class ParameterAmbientValue
    {
        private string m_key;
        private string m_display;

        public ParameterAmbientValue(string key, string display)
        {
            this.m_key = key;
            this.m_display = display;
        }

        public string Key
        {
            get
            {
                return this.m_key;
            }
        }

        public override string ToString()
        {
            return this.m_display;
        }
    }
}
