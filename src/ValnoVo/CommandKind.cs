namespace ValnoVo
{
    /// <summary>
    /// Ids of the gadget commands a chart adds to its menu (ChartInfo.AddCommands). Refresh (5) is
    /// always added, so its presence tells the commands are there. SizeIcon..SizeLarger follow
    /// PredefinedSize in order: id - 7 is the size.
    /// </summary>
    internal enum CommandKind
    {
        Back = 1,
        Float = 2,
        Close = 3,
        Layout = 4,
        Refresh = 5,
        Size = 6,
        SizeIcon = 7,
        SizeSmaller = 8,
        SizeSmall = 9,
        SizeMedium = 10,
        SizeLarge = 11,
        SizeLarger = 12
    }
}
