using System.Runtime.InteropServices;

namespace ValnoVo
{
    /// <summary>
    /// The chart a sidebar gadget shows now (SidebarPresenter.CurrentItem), read by the script
    /// host by late binding as SidebarItem is.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class SidebarCurrentItem
    {
        private BaseInfo m_info;
        private SidebarPresenter m_presenter;

        internal SidebarCurrentItem(BaseInfo info, SidebarPresenter presenter)
        {
            m_info = info;
            m_presenter = presenter;
        }

        public string Name
        {
            get { return m_info.Name; }
        }
    }
}
