namespace ValnoVo
{
    /// <summary>
    /// The sidebar's mark on a multi-chart item: set once SidebarPresenter has made the item's
    /// gadget interactive (undocked/flyout), so the next switch does not prepare it again.
    /// </summary>
    internal abstract partial class DataItem
    {
        internal bool m_interactive;
    }
}
