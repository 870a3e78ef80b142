namespace ValnoVo
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The user32 cursor calls of SidebarPresenter.ShowDefaultCursor (the host asks for the arrow,
    /// the wait cursor or another system cursor id while it owns the mouse).
    /// </summary>
    internal static partial class NativeMethods
    {
        [DllImport("user32.dll")]
        internal static extern IntPtr LoadCursor(IntPtr hInstance, IntPtr lpCursorName);

        [DllImport("user32.dll")]
        internal static extern IntPtr SetCursor(IntPtr hCursor);
    }
}
