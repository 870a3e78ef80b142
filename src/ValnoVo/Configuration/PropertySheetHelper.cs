namespace ValnoVo.Configuration
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Puts a page's content (a container control handed over as IDispatch by PropertySheetHost)
    /// into the native page dialog: the container becomes a child of the dialog and fills it.
    /// </summary>
    internal static class PropertySheetHelper
    {
        internal static void Host(IntPtr dialog, IntPtr dispatch)
        {
            Control container = (Control)Marshal.GetObjectForIUnknown(dispatch);
            NativeMethods.SetParent(container.Handle, dialog);
            NativeMethods.NativeRect rect;
            if (NativeMethods.GetClientRect(dialog, out rect))
                container.Bounds = new System.Drawing.Rectangle(0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top);
            container.Visible = true;
        }
    }
}
