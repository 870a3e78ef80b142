namespace ValnoVo
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Win32 entry points (user32, kernel32, dwmapi, crypt32, credui) and the structures they take.
    /// </summary>
    internal static partial class NativeMethods
    {
        /// <summary>X509_ASN_ENCODING | PKCS_7_ASN_ENCODING.</summary>
        internal const uint EncodingType = 0x00000001 | 0x00010000;

        /// <summary>CERT_SYSTEM_STORE_CURRENT_USER: the system stores open under the current user.</summary>
        internal const uint StoreOpenFlags = 0x00010000;

        [StructLayout(LayoutKind.Sequential)]
        internal struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct DwmMargins
        {
            public int left;
            public int right;
            public int top;
            public int bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct CRYPT_BLOB
        {
            public uint cbSize;
            public IntPtr pData;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CRYPT_KEY_PROV_INFO
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string ContainerName;
            [MarshalAs(UnmanagedType.LPWStr)] public string ProvName;
            public uint ProvType;
            public uint Flags;
            public uint ProvParam;
            public IntPtr rgProvParam;
            public uint KeySpec;
        }

        /// <summary>PUBLICKEYSTRUC followed by RSAPUBKEY, the head of an RSA_CSP_PUBLICKEYBLOB.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct PUBKEYBLOBHEADERS
        {
            public byte bType;
            public byte bVersion;
            public short reserved;
            public uint aiKeyAlg;
            public uint magic;
            public uint bitlen;
            public uint pubexp;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        [Flags]
        internal enum CredUIFlags
        {
            INCORRECT_PASSWORD = 0x1,
            DO_NOT_PERSIST = 0x2,
            REQUEST_ADMINISTRATOR = 0x4,
            EXCLUDE_CERTIFICATES = 0x8,
            REQUIRE_CERTIFICATE = 0x10,
            SHOW_SAVE_CHECK_BOX = 0x40,
            ALWAYS_SHOW_UI = 0x80,
            REQUIRE_SMARTCARD = 0x100,
            PASSWORD_ONLY_OK = 0x200,
            VALIDATE_USERNAME = 0x400,
            COMPLETE_USERNAME = 0x800,
            PERSIST = 0x1000,
            SERVER_CREDENTIAL = 0x4000,
            EXPECT_CONFIRMATION = 0x20000,
            GENERIC_CREDENTIALS = 0x40000,
            USERNAME_TARGET_CREDENTIALS = 0x80000,
            KEEP_USERNAME = 0x100000
        }

        internal enum CredUIReturnCodes
        {
            NO_ERROR = 0,
            ERROR_CANCELLED = 1223,
            ERROR_NO_SUCH_LOGON_SESSION = 1312,
            ERROR_NOT_FOUND = 1168,
            ERROR_INVALID_ACCOUNT_NAME = 1315,
            ERROR_INSUFFICIENT_BUFFER = 122,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_INVALID_FLAGS = 1004
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetWindowRect(IntPtr hWnd, out NativeRect rect);

        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        internal static extern int IsWow64Process(IntPtr hProcess, out int wow64Process);

        [DllImport("dwmapi.dll", PreserveSig = false)]
        internal static extern void DwmGetColorizationColor(out int colorization, out int opaqueBlend);

        [DllImport("dwmapi.dll")]
        internal static extern IntPtr DwmIsCompositionEnabled([MarshalAs(UnmanagedType.Bool)] out bool enabled);

        [DllImport("dwmapi.dll")]
        internal static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref DwmMargins margins);

        [DllImport("crypt32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint CertGetNameString(IntPtr certContext, uint type, uint flags, IntPtr typePara,
            StringBuilder name, int nameSize);

        [DllImport("crypt32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CertGetCertificateContextProperty(IntPtr certContext, uint propId, IntPtr data,
            ref uint dataSize);

        [DllImport("crypt32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CertOpenStore(string storeProvider, uint encodingType, IntPtr hCryptProv,
            uint flags, string para);

        [DllImport("crypt32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CertFindCertificateInStore(IntPtr certStore, uint encodingType, uint findFlags,
            uint findType, string findPara, IntPtr prevCertContext);

        [DllImport("crypt32.dll", SetLastError = true)]
        internal static extern IntPtr CertFindCertificateInStore(IntPtr certStore, uint encodingType, uint findFlags,
            uint findType, ref CRYPT_BLOB findPara, IntPtr prevCertContext);

        [DllImport("crypt32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CertCloseStore(IntPtr certStore, uint flags);

        [DllImport("crypt32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CertFreeCertificateContext(IntPtr certContext);

        [DllImport("crypt32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CryptDecodeObject(uint encodingType, IntPtr structType, byte[] encoded,
            uint encodedSize, uint flags, byte[] structInfo, ref uint structInfoSize);

        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        internal static extern CredUIReturnCodes CredUIPromptForCredentials(ref CREDUI_INFO info, string targetName,
            IntPtr reserved, int authError, StringBuilder userName, int maxUserName, StringBuilder password,
            int maxPassword, ref int save, CredUIFlags flags);
    }
}
