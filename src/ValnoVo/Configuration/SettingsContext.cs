/*
 * Holds a title, a tag, a string property map and a GlobalInfo for settings code. The map is not
 * created here and stays null until it is assigned.
 */
using System.Collections.Generic;

namespace ValnoVo.Configuration
{
    class SettingsContext
    {
        public string title;
        public object tag;
        private GlobalInfo globalInfo;
        public Dictionary<string, string> properties;

        public SettingsContext(GlobalInfo info)
        {
            title = null;
            tag = null;
            globalInfo = info;
        }

        public GlobalInfo GetGlobalInfo()
        {
            return globalInfo;
        }
    }
}
