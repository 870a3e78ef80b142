/*
 * Defines the public enums describing gadget placement, size, mode and behaviour, and the
 * contracts for a gadget presenter and its panel layout. The presenter owns a canvas control,
 * places items through its active layout and can resize either between predefined sizes or to an
 * exact size.
 */
namespace ValnoVo
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    [Flags]
    public enum Anchor
    {
        /// <summary>
        /// Bit 0x1 selects the right side and bit 0x10 the bottom, so BottomRight (0x11) is
        /// TopRight combined with BottomLeft, and TopLeft has no bits set.
        /// </summary>
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 0x10,
        BottomRight = 0x11
    }

    [Flags]
    internal enum AppFlags
    {
        PresenterMsg = 2
    }

    public enum ExecutionPolicy
    {
        Unrestricted = 0,
        RemoteSigned = 1,
        AllSigned = 2
    }

    public enum GadgetMode
    {
        Prompt = 0,
        Desktop = 1,
        Sidebar = 2
    }

    public enum GaugeType
    {
        Radial = 0,
        Vertical = 1,
        Horizontal = 2,
        Digital = 3
    }

    public enum PredefinedSize
    {
        /// <summary>
        /// Aliases share values: LargeGadget equals Larger (5) and Normal equals Custom (6), so a
        /// switch can't tell them apart; None is -1, outside the 0 to 6 range.
        /// </summary>
        Icon = 0,
        Smaller = 1,
        Small = 2,
        Medium = 3,
        Large = 4,
        Larger = 5,
        Custom = 6,
        LargeGadget = Larger,
        Normal = Custom,
        None = -1
    }

    [Flags]
    public enum PresenterActions
    {
        Add = 1,
        Reset = 2,
        Config = 4,
        Preview = 8,
        DelayLoad = 0x10,
        Binary = 0x20,
        NoData = 0x40,
        Unnamed = 0x80,
        Tool = 0x100,
        Interactive = 0x200,
        /// <summary>
        /// Replace is the same bit as Reset (2), so testing for either flag matches both.
        /// </summary>
        Replace = Reset
    }

    /// <summary>
    /// Not marked as flags, but the high nibble groups modes, 0x10 desktop, 0x20 sidebar and 0x40
    /// preview, with low bits giving the variant; SidebarMagnify is 0x20 plus 2.
    /// </summary>
    public enum RunningMode
    {
        None = 0,
        Desktop = 0x10,
        Sidebar = 0x20,
        Preview = 0x40,
        DesktopInteractive = 0x11,
        SidebarUndocked = 0x21,
        SidebarMagnify = 0x22
    }

    [Flags]
    public enum SmartSettings
    {
        None = 0,
        AxisY = 1,
        Decimals = 2,
        AxisLabels = 4
    }

    public enum TriState
    {
        Auto = 0,
        False = 1,
        True = 2
    }

    [Flags]
    internal enum ItemKind
    {
        Gadget = 1
    }

    internal enum Visibility
    {
        Shown = 1,
        Collapsed = 2,
        /// <summary>
        /// Auto is Shown | Collapsed, value 3.
        /// </summary>
        Auto = Shown | Collapsed
    }

    internal interface IPanelLayout
    {
        /// <summary>
        /// bounds is passed by reference so the layout can adjust it in place.
        /// </summary>
        void ApplyBounds(ref Rectangle bounds);
        void Apply();
        void SetSize(Size size);
        void Place(ItemKind kind, BaseInfo info, int x, int y);
        void Clear();
    }

    internal interface IGadgetPresenter
    {
        void Initialize();
        void SetEnabledState(bool enabled);
        void PlaceControl(Control control, Rectangle bounds);
        void ApplyInfo(BaseInfo info, bool refresh);
        /// <summary>
        /// Moves between two predefined sizes, optionally animated; the overload further down takes
        /// an exact Size instead.
        /// </summary>
        void Resize(PredefinedSize oldSize, PredefinedSize newSize, bool animate);
        void Close();
        void Reset();
        IPanelLayout GetLayout();

        Size Size { get; set; }
        Size ClientSize { get; }

        void PositionItem(ItemKind kind, BaseInfo info, int x, int y);
        Visibility Mode { get; }
        Control Canvas { get; }
        void Start();
        void Stop();
        IPanelLayout ActiveLayout { get; set; }
        void Resize(Size size);
        bool IsDocked { get; set; }
    }
}
