namespace ValnoVo
{
    using System;

    /// <summary>
    /// What a template export/import or a settings pass covers; bits combine by OR, none set is the
    /// plain full template.
    /// </summary>
    [Flags]
    internal enum SerializeFlags
    {
        None = 0,
        Settings = 1,
        Hints = 2,
        DataOnly = IncludeData,
        FullSize = 8,
        IncludeData = 0x10,
        ExcludeGlobal = 0x20,
        Reset = 0x40,
        Personalization = 0x80,
        Silent = 0x100,
        GroupSettings = 0x200,
        NoFields = 0x400,
        KeepModified = 0x800,
        PersistData = 0x1000,
        NoRealTimeData = 0x2000,
        NoSound = 0x4000,
        NoValueLabelText = 0x8000,
        NoDataSource = 0x10000,
        Appearance = 0x20000,
        Colors = 0x40000,
        Scales = 0x80000,
        Indicators = 0x100000,
        IsBitmap = 0x200000
    }
}
