namespace ValnoVo
{
    /// <summary>
    /// Whether the sidebar gadget shows a file the user named (opened or saved as) or an unnamed one
    /// (new, the local copy, or a chart sent over IPC). SidebarPresenter.NameMode hands it to the host.
    /// </summary>
    public enum GadgetNameMode
    {
        Named,
        Unnamed
    }
}
