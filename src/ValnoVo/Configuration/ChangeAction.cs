namespace ValnoVo.Configuration
{
    /// <summary>
    /// Why the designer's current item changed: another item became current, an item was added,
    /// or one was removed.
    /// </summary>
    internal enum ChangeAction
    {
        Current = 0,
        Added = 1,
        Removed = 2
    }
}
