using System;

namespace ValnoVo
{
    public enum RunningMode
    {
        None = 0,
        Desktop = 16,
        Sidebar = 32,
        Preview = 64,
        /// <summary>
        /// The low bits mark a variant and the high bits the base mode, so DesktopInteractive is 17
        /// and still tests true for Desktop (17 &amp; 16 == 16).
        /// </summary>
        DesktopInteractive = Desktop | 1,
        SidebarUndocked = Sidebar | 1,
        SidebarMagnify = Sidebar | 2
    }

    /// <summary>
    /// <para>Indicates the options used to automatically adjust common chart settings
    /// depending on the type of data contained in the chart.</para>
    /// <para>Each type of chart has different requirements:</para>
    /// <list type="bullet">
    /// <item><description>For numerical data, you may want <see cref="AxisY"/> and
    /// <see cref="Decimals"/> automatically adjusted.</description></item>
    /// <item><description>For string data, you may want <see cref="AxisLabels"/> to
    /// be automatically adjusted.</description></item>
    /// </list>
    /// </summary>
    [Flags]
    public enum SmartSettings
    {
        /// <summary>
        /// Values are single bits so several adjustments can be combined, e.g. AxisY | AxisLabels
        /// is 5.
        /// </summary>
        AxisY = 0x0001,
        Decimals = 0x0002,
        AxisLabels = 0x0004,
    }

    /// <summary>
    /// Auto is zero so a default or unset value means automatic, not False.
    /// </summary>
    public enum TriState
    {
        Auto = 0,
        False = 1,
        True = 2
    }
}
