namespace ValnoVo
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The comctl32 property sheet (the designer's wizard, Configuration/PropertySheetHost) and the
    /// user32/gdi32 calls it makes to size and host its pages.
    /// </summary>
    internal static partial class NativeMethods
    {
        [Flags]
        internal enum PropSheetFlags
        {
            UseHIcon = 0x00000002,
            PropSheetPage = 0x00000008,
            Wizard = 0x00000020,
            AeroWizard = 0x00004000,
            Wizard97 = 0x01000000
        }

        [Flags]
        internal enum PageFlags
        {
            DlgIndirect = 0x00000001,
            UseHeaderTitle = 0x00001000,
            UseHeaderSubtitle = 0x00002000
        }

        internal enum WindowLongIndex
        {
            /// <summary>DWL_MSGRESULT: the result slot of a dialog procedure.</summary>
            MsgResult = 0,
            ExStyle = -20
        }

        /// <summary>Whether a window long belongs to a dialog (DWL_*) or to any window (GWL_*).</summary>
        internal enum MessageFlags
        {
            Window = 0,
            Dialog = 1
        }

        internal enum DeviceCapIndex
        {
            LogPixelsX = 88,
            LogPixelsY = 90
        }

        internal enum SystemParameter
        {
            GetNonClientMetrics = 0x0029
        }

        internal delegate IntPtr PageCallbackDelegate(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>PROPSHEETHEADERW.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        internal struct PropSheetHeader
        {
            public int Size;
            public PropSheetFlags Flags;
            public IntPtr Parent;
            public IntPtr Instance;
            public IntPtr Icon;
            public string Caption;
            public int PageCount;
            public IntPtr StartPage;
            public IntPtr Pages;
            public IntPtr Callback;
            public IntPtr Watermark;
            public IntPtr Palette;
            public IntPtr Header;
        }

        /// <summary>PROPSHEETPAGEW.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct PropSheetPage
        {
            public int Size;
            public PageFlags Flags;
            public IntPtr Instance;
            public IntPtr Template;
            public IntPtr Icon;
            public IntPtr Title;
            public IntPtr DialogProc;
            public IntPtr Param;
            public IntPtr Callback;
            public IntPtr RefParent;
            public IntPtr HeaderTitle;
            public IntPtr HeaderSubtitle;
            public IntPtr ActivationContext;
        }

        /// <summary>PSHNOTIFY: NMHDR followed by the notification's lParam.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct PropSheetNotify
        {
            public IntPtr From;
            public IntPtr Id;
            public int Code;
            public IntPtr Param;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        internal struct LogFont
        {
            public int Height;
            public int Width;
            public int Escapement;
            public int Orientation;
            public int Weight;
            public byte Italic;
            public byte Underline;
            public byte StrikeOut;
            public byte CharSet;
            public byte OutPrecision;
            public byte ClipPrecision;
            public byte Quality;
            public byte PitchAndFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string FaceName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        internal struct NonClientMetrics
        {
            public int Size;
            public int BorderWidth;
            public int ScrollWidth;
            public int ScrollHeight;
            public int CaptionWidth;
            public int CaptionHeight;
            public LogFont CaptionFont;
            public int SmallCaptionWidth;
            public int SmallCaptionHeight;
            public LogFont SmallCaptionFont;
            public int MenuWidth;
            public int MenuHeight;
            public LogFont MenuFont;
            public LogFont StatusFont;
            public LogFont MessageFont;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct TextExtent
        {
            public int Width;
            public int Height;
        }

        [DllImport("comctl32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "PropertySheetW", SetLastError = true)]
        internal static extern int PropertySheet(ref PropSheetHeader header);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        internal static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        internal static extern bool SetWindowText(IntPtr hWnd, string text);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
        private static extern int GetWindowLong32(IntPtr hWnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
        private static extern int SetWindowLong32(IntPtr hWnd, int index, int value);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int index, IntPtr value);

        [DllImport("user32.dll")]
        internal static extern IntPtr SetParent(IntPtr child, IntPtr newParent);

        [DllImport("user32.dll")]
        internal static extern bool GetClientRect(IntPtr hWnd, out NativeRect rect);

        internal static int GetWindowLong(IntPtr hWnd, WindowLongIndex index)
        {
            return GetWindowLong32(hWnd, (int)index);
        }

        /// <summary>
        /// Sets a window long. For a dialog the message-result slot (DWL_MSGRESULT) sits at offset 0
        /// of the dialog's extra bytes; other indexes are the GWL_* values.
        /// </summary>
        internal static IntPtr SetWindowLong(IntPtr hWnd, WindowLongIndex index, MessageFlags kind, IntPtr value)
        {
            if (IntPtr.Size == 8)
                return SetWindowLongPtr64(hWnd, (int)index, value);
            return new IntPtr(SetWindowLong32(hWnd, (int)index, value.ToInt32()));
        }

        [DllImport("crypt32.dll")]
        internal static extern IntPtr CertDuplicateCertificateContext(IntPtr certContext);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        internal static extern int GetDeviceCaps(IntPtr hdc, DeviceCapIndex index);

        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "CreateFontIndirectW")]
        internal static extern IntPtr CreateFontIndirect(ref LogFont logFont);

        [DllImport("gdi32.dll")]
        internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr obj);

        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetTextExtentPoint32W")]
        internal static extern bool GetTextExtentPoint32(IntPtr hdc, string text, int length, out TextExtent size);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "SystemParametersInfoW")]
        internal static extern bool SystemParametersInfo(SystemParameter action, int param, ref NonClientMetrics metrics, int winIni);
    }
}
