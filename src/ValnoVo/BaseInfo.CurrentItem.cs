namespace ValnoVo
{
    /// <summary>
    /// The sidebar's view of the shown chart: SidebarPresenter.CurrentItem hands the host the item
    /// the current info builds (LicenseErrorGadgetInfo overrides it with the same binding).
    /// </summary>
    internal abstract partial class BaseInfo
    {
        public virtual SidebarCurrentItem BuildSidebarItem(SidebarPresenter presenter)
        {
            return new SidebarCurrentItem(this, presenter);
        }
    }
}
