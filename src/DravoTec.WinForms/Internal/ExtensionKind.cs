/*
 * Wraps one RSA provider that signs data and verifies base64 signatures over SHA-1 hashes. The key
 * is generated fresh, read from an XML file or parsed from XML text. Every constructor gets its
 * provider from GetNewCsp, so csp is null when no provider could be created or the key failed to
 * load. A signature with a header is the base64 payload, then CRLF, then the base64 signature.
 * VerifySignature reports failures through a LicenseFlags code, and Dispose clears the key.
 */
using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Security.Cryptography;

namespace DravoTec.WinForms.Internal {
    /// <summary>
    /// Signs and verifies license data with RSA keys.
    /// </summary>
    internal sealed class ExtensionKind : IDisposable {
        const string DefaultKeyContainer = "__##cfx__";
        internal static string KeyContainerName = "SysaVo_DravoTec";
        static bool preferKeyContainer = false;
        RSACryptoServiceProvider csp;

        /// <summary>
        /// Tries the default provider and the named machine-store container in an order set by
        /// preferKeyContainer, which starts false. Returns null only when both attempts throw.
        /// </summary>
        static RSACryptoServiceProvider GetNewCsp() {
            CspParameters p = new CspParameters();
            p.KeyContainerName = KeyContainerName;
            p.Flags = CspProviderFlags.UseMachineKeyStore;
            RSACryptoServiceProvider result;
            if (preferKeyContainer) {
                try {
                    result = new RSACryptoServiceProvider(p);
                } catch {
                    try {
                        result = new RSACryptoServiceProvider();
                    } catch {
                        return null;
                    }
                }
            } else {
                try {
                    result = new RSACryptoServiceProvider();
                } catch {
                    try {
                        result = new RSACryptoServiceProvider(p);
                    } catch {
                        return null;
                    }
                }
            }
            // Stops generated or imported keys from being stored in the key container; a failure
            // to change this setting is ignored.
            try {
                result.PersistKeyInCsp = false;
            } catch {
            }
            return result;
        }
        static string GetFileContents(string file) {
            StreamReader sr = File.OpenText(file);
            string str = sr.ReadToEnd();
            sr.Close();
            return str;
        }
        /// <summary>
        /// Returns null when the XML is invalid, and also when GetNewCsp gave null, because the
        /// call on the null provider throws inside the try.
        /// </summary>
        static RSACryptoServiceProvider FromXmlString(string xmlString) {
            RSACryptoServiceProvider csp = GetNewCsp();
            try {
                csp.FromXmlString(xmlString);
                return csp;
            } catch {
                return null;
            }
        }
        static RSACryptoServiceProvider FromXmlFile(string file) {
            string xmlString = GetFileContents(file);
            return FromXmlString(xmlString);
        }
        static void SaveKeys(RSACryptoServiceProvider csp, string publicKeyFile, string privateKeyFile) {
            StreamWriter sw;
            sw = File.CreateText(publicKeyFile);
            sw.Write(csp.ToXmlString(false));
            sw.Close();
            sw = File.CreateText(privateKeyFile);
            sw.Write(csp.ToXmlString(true));
            sw.Close();
        }

        public void Dispose() {
            if (csp != null) {
                csp.Clear();
                csp = null;
            }
        }

        public ExtensionKind() {
            csp = GetNewCsp();
        }

        public ExtensionKind(string publicKeyFile) {
            csp = FromXmlFile(publicKeyFile);
        }

        /// <summary>
        /// The int argument only selects this overload, which takes XML text rather than a file
        /// path.
        /// </summary>
        public ExtensionKind(string publicKeyXml, int a) {
            csp = FromXmlString(publicKeyXml);
        }
        public void SaveKeys(string publicKeyFile, string privateKeyFile) {
            SaveKeys(csp, publicKeyFile, privateKeyFile);
        }
        /// <summary>
        /// Example with header: payload bytes {1,2,3} give "AQID", so the result is "AQID\r\n"
        /// followed by the base64 signature. Without header, only the signature is returned.
        /// </summary>
        public string SignToBase64(byte[] bytes, bool header) {
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            byte[] a = csp.SignData(bytes, sha);
            StringWriter sw = new StringWriter(CultureInfo.CurrentCulture);
            string base64String = Convert.ToBase64String(a);
            if (header) {
                string bString = Convert.ToBase64String(bytes);
                sw.Write(bString);
                sw.Write("\r\n");
            }
            sw.Write(base64String);
            sw.Close();
            sha.Clear();
            return sw.ToString();
        }
        public string SignStream(System.IO.Stream s, bool header) {
            // Signs the stream's contents from position 0, read with a single Read call.
            int len = unchecked((int)s.Length);
            byte[] bytes = new byte[len];
            s.Position = 0;
            s.Read(bytes, 0, len);
            return SignToBase64(bytes, header);
        }
        /// <summary>
        /// Returns true only when csp exists and the hash matches. r becomes ag for bad base64, ah
        /// if no SHA-1 object can be made, ak on a mismatch and aj if verification throws. It is
        /// left unchanged when csp is null.
        /// </summary>
        public bool VerifySignature(string str, string sig, ref LicenseFlags r) {

            byte[] bytes;
            byte[] signature;
            try {
                bytes = Convert.FromBase64String(str);
                signature = Convert.FromBase64String(sig);
            } catch {
                r = LicenseFlags.ag;
                return false;
            }
            SHA1CryptoServiceProvider sha;
            try {
                sha = new SHA1CryptoServiceProvider();
            } catch {
                r = LicenseFlags.ah;
                return false;
            }
            bool b = false;
            if (csp != null) {
                try {
                    byte[] hash = sha.ComputeHash(bytes);
                    // The OID names SHA-1, matching the hash computed just above.
                    bool b2 = csp.VerifyHash(hash, "1.3.14.3.2.26", signature);
                    if (b2) {
                        b = true;
                    } else {
                        r = LicenseFlags.ak;
                    }
                } catch {
                    r = LicenseFlags.aj;
                }
            }
            sha.Clear();
            return b;
        }
    }
}
