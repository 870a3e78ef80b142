namespace ValnoVo
{
    /// <summary>
    /// Stands in for the sidebar shell's file release (SidebarPresenter.ReloadSource and MakeEmpty
    /// give a loaded or dropped gadget file back to the host). The loaders here close every file
    /// they read (FileStreamAdapter, LoadPGF), so nothing is left to release.
    /// </summary>
    internal static class Shell
    {
        internal static void ReleaseFile(string path)
        {
        }
    }
}
