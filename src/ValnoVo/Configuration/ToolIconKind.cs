namespace ValnoVo.Configuration
{
    /// <summary>
    /// Index of an icon in the tool icon strip (Settings.ToolIcons, image ToolIcons): the icons drawn
    /// beside the links of the chart edit panel.
    /// </summary>
    internal enum ToolIconKind
    {
        Chart = 0,
        Map = 1,
        Maximize = 2,
        DataGrid = 3,
        AutoFormat = 4,
        Table = 5,
        LegendTitle = 6,
        EditInPlace = 7
    }
}
