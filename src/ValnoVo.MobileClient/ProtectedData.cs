/*
 * Encrypts and decrypts byte arrays through the Windows DPAPI functions CryptProtectData and
 * CryptUnprotectData, which are declared here as partial methods. Each method pins the managed
 * input and any entropy array and passes them as CRYPTOAPI_BLOB values. It copies the native
 * output into a new managed array and, in a finally block, releases the pins and the entropy
 * memory and zeroes then frees the native output buffer. LocalMachine scope sets the local-machine
 * flag, and any other scope passes no flags. A failed call raises CryptographicException with the
 * last Win32 error.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace ValnoVo {
    public sealed partial class ProtectedData {
        #region Native

        /// <summary>
        /// Passed in dwFlags only for LocalMachine scope; CurrentUser leaves the flags at 0.
        /// </summary>
        private const int CRYPTPROTECT_LOCAL_MACHINE = 0x04;

        /// <summary>
        /// Sequential layout gives the native blob shape: a byte count followed by a data pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CRYPTOAPI_BLOB {
            public uint cbData;
            public IntPtr pbData;
        }

        private static partial bool CryptProtectData(ref CRYPTOAPI_BLOB pDataIn,
            string szDataDescr, IntPtr pOptionalEntropy, IntPtr pvReserved,
            IntPtr pPromptStruct, uint dwFlags, ref CRYPTOAPI_BLOB pDataOut);

        private static partial bool CryptUnprotectData(ref CRYPTOAPI_BLOB pDataIn,
                    string ppszDataDescr, IntPtr Entropy, IntPtr pvReserved,
                    IntPtr pPromptStruct, uint dwFlags, ref CRYPTOAPI_BLOB pDataOut);

        private static partial void memset(IntPtr pbData, uint offset, uint cbData);

        private static partial void LocalFree(IntPtr pbData);
        #endregion


        #region Methods

        /// <summary>
        /// A null userData throws ArgumentNullException before anything is pinned, and a null
        /// entropy array is passed as IntPtr.Zero.
        /// </summary>
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope) {
            byte[] encryptedData = null;
            CRYPTOAPI_BLOB DataIn = new CRYPTOAPI_BLOB();
            CRYPTOAPI_BLOB DataOut = new CRYPTOAPI_BLOB();
            // Default handles report IsAllocated as false, so the finally block can test them even
            // if an exception comes before allocation.
            GCHandle PinnedDataIn = new GCHandle();
            GCHandle PinnedOptionalEntropy = new GCHandle();
            IntPtr pOptionalEntropy = IntPtr.Zero;

            if (userData == null) {
                throw new ArgumentNullException("userData");
            }

            try {
                // Pin plaintext memory
                PinnedDataIn = GCHandle.Alloc(userData, GCHandleType.Pinned);
                DataIn.cbData = (uint)userData.Length;
                DataIn.pbData = PinnedDataIn.AddrOfPinnedObject();

                // Initalize optional entropy, if provided
                CRYPTOAPI_BLOB OptionalEntropy = new CRYPTOAPI_BLOB();
                if (optionalEntropy != null) {
                    PinnedOptionalEntropy = GCHandle.Alloc(optionalEntropy, GCHandleType.Pinned);
                    OptionalEntropy.cbData = (uint)optionalEntropy.Length;
                    OptionalEntropy.pbData = PinnedOptionalEntropy.AddrOfPinnedObject();
                    // The API takes a pointer to an entropy blob, so the blob is copied into
                    // unmanaged memory. The array it points to stays pinned until the finally
                    // block.
                    pOptionalEntropy = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CRYPTOAPI_BLOB)));
                    Marshal.StructureToPtr(OptionalEntropy, pOptionalEntropy, false);
                }

                uint flags = 0;
                if (scope == DataProtectionScope.LocalMachine) {
                    flags |= CRYPTPROTECT_LOCAL_MACHINE;
                }

                // Encrypt with DPAPI
                if (!CryptProtectData(ref DataIn, string.Empty, pOptionalEntropy, IntPtr.Zero, IntPtr.Zero, flags, ref DataOut)) {
                    throw new CryptographicException(Marshal.GetLastWin32Error());
                }
                // A successful call that still returns no output buffer is treated as out of
                // memory.
                if (DataOut.pbData == IntPtr.Zero) {
                    throw new OutOfMemoryException();
                }

                // Copy encrypted memory back into managed byte array
                encryptedData = new byte[DataOut.cbData];
                Marshal.Copy(DataOut.pbData, encryptedData, 0, encryptedData.Length);
            }
            finally {
                // Free memory, if needed
                if (PinnedDataIn.IsAllocated) {
                    PinnedDataIn.Free();
                }
                if (PinnedOptionalEntropy.IsAllocated) {
                    PinnedOptionalEntropy.Free();
                }
                if (pOptionalEntropy != IntPtr.Zero) {
                    Marshal.FreeHGlobal(pOptionalEntropy);
                }
                // Runs even when the copy throws. The native buffer is overwritten with zeros
                // before LocalFree releases it.
                if (DataOut.pbData != IntPtr.Zero) {
                    ZeroMemory(DataOut.pbData, DataOut.cbData);
                    LocalFree(DataOut.pbData);
                }
            }
            return encryptedData;
        }

        /// <summary>
        /// Follows the same steps as Protect in reverse. The entropy and scope must match those
        /// used when the data was protected, or the native call fails and CryptographicException is
        /// thrown.
        /// </summary>
        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope) {
            byte[] plainData = null;
            CRYPTOAPI_BLOB DataOut = new CRYPTOAPI_BLOB();
            GCHandle PinnedEncryptedData = new GCHandle();
            GCHandle PinnedOptionalEntropy = new GCHandle();
            IntPtr pOptionalEntropy = IntPtr.Zero;

            try {
                // Pin encrypted memory
                PinnedEncryptedData = GCHandle.Alloc(encryptedData, GCHandleType.Pinned);
                CRYPTOAPI_BLOB DataIn = new CRYPTOAPI_BLOB();
                DataIn.cbData = (uint)encryptedData.Length;
                DataIn.pbData = PinnedEncryptedData.AddrOfPinnedObject();

                // Initialize optional entropy, if provided
                CRYPTOAPI_BLOB OptionalEntropy = new CRYPTOAPI_BLOB();
                if (optionalEntropy != null) {
                    PinnedOptionalEntropy = GCHandle.Alloc(optionalEntropy, GCHandleType.Pinned);
                    OptionalEntropy.cbData = (uint)optionalEntropy.Length;
                    OptionalEntropy.pbData = PinnedOptionalEntropy.AddrOfPinnedObject();
                    pOptionalEntropy = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CRYPTOAPI_BLOB)));
                    Marshal.StructureToPtr(OptionalEntropy, pOptionalEntropy, false);
                }

                uint flags = 0;
                if (scope == DataProtectionScope.LocalMachine) {
                    flags |= CRYPTPROTECT_LOCAL_MACHINE;
                }

                // Decrypt with DPAPI
                if (!CryptUnprotectData(ref DataIn, null, pOptionalEntropy, IntPtr.Zero, IntPtr.Zero, flags, ref DataOut)) {
                    throw new CryptographicException(Marshal.GetLastWin32Error());
                }
                if (DataOut.pbData == IntPtr.Zero) {
                    throw new OutOfMemoryException();
                }

                // Copy decrypted memory back into managed byte array
                plainData = new byte[DataOut.cbData];
                Marshal.Copy(DataOut.pbData, plainData, 0, plainData.Length);
            }
            finally {
                // Free memory, if needed
                if (PinnedEncryptedData.IsAllocated) {
                    PinnedEncryptedData.Free();
                }
                if (pOptionalEntropy != IntPtr.Zero) {
                    Marshal.FreeHGlobal(pOptionalEntropy);
                }
                if (PinnedOptionalEntropy.IsAllocated) {
                    PinnedOptionalEntropy.Free();
                }
                if (DataOut.pbData != IntPtr.Zero) {
                    ZeroMemory(DataOut.pbData, DataOut.cbData);
                    LocalFree(DataOut.pbData);
                }
            }
            return plainData;
        }

        /// <summary>
        /// Fills cbData bytes at pbData with zeros through memset, so decrypted bytes do not remain
        /// in freed native memory.
        /// </summary>
        private static void ZeroMemory(IntPtr pbData, uint cbData) {
            memset(pbData, 0, cbData);
        }
        #endregion
    }
}
