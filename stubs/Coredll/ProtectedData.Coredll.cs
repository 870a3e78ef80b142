// Stands in for the Windows Mobile coredll.dll data-protection calls that ValnoVo.ProtectedData
// declares (CryptProtectData, CryptUnprotectData, memset, LocalFree). They hand on to the
// desktop DPAPI (System.Security.Cryptography.ProtectedData, which Mono implements with a
// per-user key store). Compiled into ValnoVo.MobileClient as the other part of ProtectedData.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace ValnoVo {
    public sealed partial class ProtectedData {
        private static partial bool CryptProtectData(ref CRYPTOAPI_BLOB pDataIn,
            string szDataDescr, IntPtr pOptionalEntropy, IntPtr pvReserved,
            IntPtr pPromptStruct, uint dwFlags, ref CRYPTOAPI_BLOB pDataOut) {
            return Transform(true, ref pDataIn, pOptionalEntropy, dwFlags, ref pDataOut);
        }

        private static partial bool CryptUnprotectData(ref CRYPTOAPI_BLOB pDataIn,
                    string ppszDataDescr, IntPtr Entropy, IntPtr pvReserved,
                    IntPtr pPromptStruct, uint dwFlags, ref CRYPTOAPI_BLOB pDataOut) {
            return Transform(false, ref pDataIn, Entropy, dwFlags, ref pDataOut);
        }

        private static partial void memset(IntPtr pbData, uint offset, uint cbData) {
            // Called as memset(ptr, value, count): fills count bytes with the value.
            for (int i = 0; i < (int)cbData; i++) {
                Marshal.WriteByte(pbData, i, (byte)offset);
            }
        }

        private static partial void LocalFree(IntPtr pbData) {
            Marshal.FreeHGlobal(pbData);
        }

        private static bool Transform(bool protect, ref CRYPTOAPI_BLOB dataIn, IntPtr entropyBlob, uint flags, ref CRYPTOAPI_BLOB dataOut) {
            byte[] input = new byte[dataIn.cbData];
            Marshal.Copy(dataIn.pbData, input, 0, input.Length);
            byte[] entropy = null;
            if (entropyBlob != IntPtr.Zero) {
                CRYPTOAPI_BLOB blob = (CRYPTOAPI_BLOB)Marshal.PtrToStructure(entropyBlob, typeof(CRYPTOAPI_BLOB));
                entropy = new byte[blob.cbData];
                Marshal.Copy(blob.pbData, entropy, 0, entropy.Length);
            }
            System.Security.Cryptography.DataProtectionScope scope = (flags & CRYPTPROTECT_LOCAL_MACHINE) != 0
                ? System.Security.Cryptography.DataProtectionScope.LocalMachine
                : System.Security.Cryptography.DataProtectionScope.CurrentUser;
            byte[] output;
            try {
                output = protect
                    ? System.Security.Cryptography.ProtectedData.Protect(input, entropy, scope)
                    : System.Security.Cryptography.ProtectedData.Unprotect(input, entropy, scope);
            }
            catch (CryptographicException) {
                return false;
            }
            dataOut.cbData = (uint)output.Length;
            dataOut.pbData = Marshal.AllocHGlobal(output.Length);
            Marshal.Copy(output, 0, dataOut.pbData, output.Length);
            return true;
        }
    }
}
