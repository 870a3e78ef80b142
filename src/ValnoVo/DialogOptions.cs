namespace ValnoVo
{
    using System;

    /// <summary>
    /// How AppHelpers.ShowTaskMessage lays out its text; ExpandDetails puts the content behind the
    /// dialog's details button instead of showing it at once.
    /// </summary>
    [Flags]
    internal enum DialogOptions
    {
        None = 0,
        ExpandDetails = 1
    }
}
