/*
 * Exposes a DataItem's name to late-bound COM callers; the internal constructor means instances
 * come only from this assembly, each paired with a GlobalInfo.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Windows.Forms;

namespace ValnoVo
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class SidebarItem
    {
        private GlobalInfo m_info;
        private DataItem m_def;

        internal SidebarItem(GlobalInfo info, DataItem def)
        {
            m_info = info;
            m_def = def;
        }

        public string Name
        {
            get
            {
                return m_def.Name;
            }
        }
    }
}
