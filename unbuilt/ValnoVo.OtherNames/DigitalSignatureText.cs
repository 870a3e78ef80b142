/*
 * Encrypts and decrypts text with a Triple DES key, and stores that key and IV protected by a
 * certificate's RSA key pair. On save, Serialize builds the encryptor from the instance's own
 * Triple DES key and IV, RSA-encrypts both with the certificate's public modulus and exponent, and
 * writes them with the certificate's key identifier. On load, it finds the certificate in the MY
 * system store by that identifier and decrypts the key and IV with the certificate's private key
 * container. It then builds the decryptor from them. Encrypt returns null until a save has run,
 * and Decrypt returns null until a load has built a decryptor.
 */
using ValnoVo.Data;
using System;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices; // marshalling
using System.Security.Cryptography;   // CryptoAPI encoding
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace ValnoVo {
  /// <summary>
  /// Allows to encrypt / decrypt text with the help of certificate.
  /// </summary>
  public sealed class DigitalSignatureText : ISecureText, IPersistableWrapper {
    // Constructors
    public DigitalSignatureText() {
      // The provider generates a random key and IV the first time they are read, which happens in
      // the save branch of Serialize.
      _secureKey = new TripleDESCryptoServiceProvider();
    }
    // Public properties
    public string CertificateName {
      get {
        // A zero handle means no certificate has been set or found yet.
        if (m_pCertContext == IntPtr.Zero)
          return null;
        var szName = new StringBuilder(128);
        // Type 4 asks for the simple display name, written into a 128-character buffer.
        NativeMethods.CertGetNameString(m_pCertContext,
	    /*CERT_NAME_SIMPLE_DISPLAY_TYPE*/ 4,
            0, IntPtr.Zero, szName, szName.Capacity);
        return szName.ToString();
      }
    }
    public IntPtr Certificate {
      get {
        return m_pCertContext;
      }
      // ParseCertificateContext must run first because it creates _x509, from which _wroteKeyAndIV
      // reads the public key.
      set {
        m_pCertContext = value;
        ParseCertificateContext();
        _wroteKeyAndIV(_x509);
      }
    }
    // Public methods
    string ISecureText.Encrypt(string text) {
      if (text == null) return null;
      // Empty text is passed through unencrypted, so it round-trips as empty.
      if (text.Length == 0) return string.Empty;
      // Unlike Decrypt, a missing encryptor here does not set the error flag.
      if (_encryptor == null) return null;
      return EncryptText(text);
    }
    string ISecureText.Decrypt(string text) {
      if (text == null) return null;
      if (text.Length == 0) return string.Empty;
      if (_decryptor == null) {
	_errors = true;
	return null;
      }
      return DecryptText(text);
    }
    /// <summary>
    /// Set by failed decryption or loading; nothing in this class clears it once set.
    /// </summary>
    bool ISecureText.Errors {
      get {
        return _errors;
      }
    }
    /// <summary>
    /// Returns the same fixed info on every call, whatever the state of the error flag.
    /// </summary>
    SecureTextInfo ISecureText.TextInfo {
      get {
	var info = new SecureTextInfo();
	info.WarningLevel = WarningLevel.None;
	info.Error = PresenterResources.DigitalSignature_Error;
        return info;
      }
    }
    public void Dispose() {
      if (_encryptor != null) {
        _encryptor.Dispose();
        _encryptor = null;
      }
      if (_decryptor != null) {
        _decryptor.Dispose();
        _decryptor = null;
      }

      // Clear wipes the Triple DES key material before the provider is disposed.
      if (_secureKey != null) {
        _secureKey.Clear();
	var disposable = (IDisposable)_secureKey;
	if (disposable != null) disposable.Dispose();
        _secureKey = null;
      }
    }
    // Private methods
    void ParseCertificateContext() {
      _x509 = new X509Certificate(m_pCertContext);

      var protInfoSize = 0U;
      if (NativeMethods.CertGetCertificateContextProperty(m_pCertContext,
	  /*CERT_KEY_PROV_INFO_PROP_ID*/ 2, IntPtr.Zero, ref protInfoSize))
      {
        var pProtInfo = Marshal.AllocHGlobal((int)protInfoSize);
        if (NativeMethods.CertGetCertificateContextProperty(m_pCertContext,
	    /*CERT_KEY_PROV_INFO_PROP_ID*/ 2, pProtInfo, ref protInfoSize))
        {
          var kpi = (NativeMethods.CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure(
	    pProtInfo, typeof(NativeMethods.CRYPT_KEY_PROV_INFO));
          _szContainerName = kpi.ContainerName;
          _keySpec = (int)kpi.KeySpec;
        }
        // The container name and key spec are read out before the unmanaged buffer is freed.
        Marshal.FreeHGlobal(pProtInfo);
      }
    }
    #region private
    /// <summary>
    /// Finds the first certificate in the MY system store whose subject contains searchstr and
    /// makes it the current certificate. Only provider info is parsed here; the public key fields
    /// are filled only when the Certificate setter runs. Returns null when nothing matches.
    /// </summary>
    public X509Certificate GetRecipientStoreCert(string searchstr)
    {
      X509Certificate cert = null;
      IntPtr store = IntPtr.Zero;
      IntPtr pCertContext = IntPtr.Zero;

      String[] storenames = {"MY"};
		
      foreach (String storename in storenames)
      {
        store = NativeMethods.CertOpenStore(
          "System",
          NativeMethods.EncodingType,
          IntPtr.Zero,
          NativeMethods.OpenStoreFlags,
          storename);
                
        if(store == IntPtr.Zero)
          continue;
                    
        pCertContext = NativeMethods.CertFindCertificateInStore(
          store,
          NativeMethods.EncodingType,
          0,
          /*CERT_FIND_SUBJECT_STR*/ 524295,
          searchstr,
          IntPtr.Zero);
                                                
        if(pCertContext != IntPtr.Zero)
        {
          m_pCertContext = pCertContext;
          ParseCertificateContext();
          cert = _x509;
          // Ownership passes to m_pCertContext, so zeroing the local keeps the cleanup below from
          // freeing it.
          pCertContext = IntPtr.Zero;
          break;
        }
        else
        {
          NativeMethods.CertCloseStore(store, 0);
          store = IntPtr.Zero;
        }                        
      }
        
      if (pCertContext != IntPtr.Zero)
        NativeMethods.CertFreeCertificateContext(pCertContext);

      if (store != IntPtr.Zero)
        NativeMethods.CertCloseStore(store, 0);

      return cert;
    }

    /// <summary>
    /// Decodes the certificate's RSA public key into a CryptoAPI public key blob and stores the
    /// modulus and exponent in big-endian order, as RSAParameters expects. Returns false if
    /// decoding fails or the blob is too short for the modulus.
    /// </summary>
    bool _wroteKeyAndIV(X509Certificate certificate) {
      var pubKeyInfo = certificate.GetPublicKey();

      byte[] publicKey;
      var pubKeySize = 0U;
      if (NativeMethods.CryptDecodeObject(NativeMethods.EncodingType, new IntPtr(19) /*RSA_CSP_PUBLICKEYBLOB*/,
          pubKeyInfo, (uint)pubKeyInfo.Length, 0, null, ref pubKeySize))
      {
        publicKey = new byte[pubKeySize];
        NativeMethods.CryptDecodeObject(NativeMethods.EncodingType, new IntPtr(19) /*RSA_CSP_PUBLICKEYBLOB*/,
          pubKeyInfo, (uint)pubKeyInfo.Length, 0, publicKey, ref pubKeySize);
      } else
        return false;

      var headers = new NativeMethods.PUBKEYBLOBHEADERS();
      var headerSize = Marshal.SizeOf(headers);
      var pHdrs = Marshal.AllocHGlobal(headerSize);
      Marshal.Copy(publicKey, 0, pHdrs, headerSize);
      headers = (NativeMethods.PUBKEYBLOBHEADERS)Marshal.PtrToStructure(pHdrs,
        typeof(NativeMethods.PUBKEYBLOBHEADERS));
      Marshal.FreeHGlobal(pHdrs);
      _bitLength = headers.bitlen;
      var exponent = BitConverter.GetBytes(headers.pubexp);
      // An exponent of 65537 comes out of BitConverter as 01 00 01 00, and reversing it gives 00
      // 01 00 01.
      Array.Reverse(exponent);
      _exponent = exponent;

      // The modulus follows the headers in little-endian order, so a 2048-bit key gives 256 bytes
      // that are then reversed.
      var keySize = (int)headers.bitlen / 8;
      var key = new byte[keySize];
      try {
        Array.Copy(publicKey, headerSize, key, 0, keySize);
        Array.Reverse(key);
        _key = key;
      } catch (Exception) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Runs a transform over a buffer block by block, always leaving the last 1 to blockSize bytes
    /// for TransformFinalBlock, which handles padding. The encrypt argument is not read.
    /// </summary>
    static byte[] _fillKey(ICryptoTransform iCrypt, byte[] rgb, bool encrypt) {
      var blockSize = iCrypt.InputBlockSize;
      var outLen = iCrypt.OutputBlockSize;
      var inpLen = rgb.Length;
      var encBlocks = (int)Math.Ceiling((float)inpLen / blockSize);
      var rgbOut = new byte[outLen * encBlocks];

      var iInp = 0;
      var iOut = 0;
      while (true) {
        // With 8-byte blocks and 20 input bytes, the output buffer is 24 bytes. Two blocks are
        // transformed here, leaving 4 for the final call, whose padded 8 bytes fill it exactly.
        // With 16 input bytes, the final block pads to 16, so the total of 24 exceeds the 16-byte
        // buffer and it is regrown below.
        if (inpLen < blockSize || inpLen == blockSize) break;
        iOut += iCrypt.TransformBlock(rgb, iInp, blockSize, rgbOut, iOut);
        iInp += blockSize;
        inpLen -= blockSize;
      }

      if (inpLen > 0) {
        var rgbFinal = iCrypt.TransformFinalBlock(rgb, iInp, inpLen);
        // iOut counts the bytes actually written, so a single-block input returns the final output
        // directly.
        if (iOut == 0) return rgbFinal;

        var totalLen = iOut + rgbFinal.Length;
        if (totalLen != rgbOut.Length) {
          var output = new byte[iOut + rgbFinal.Length];
          Array.Copy(rgbOut, output, iOut);
          rgbOut = output;
        }
        Array.Copy(rgbFinal, 0, rgbOut, iOut, rgbFinal.Length);
      }
      return rgbOut;
    }

    /// <summary>
    /// Any exception yields null without setting the error flag.
    /// </summary>
    string EncryptText(string text) {
      try {
        var inputBytes = Encoding.UTF8.GetBytes(text);
        var encBytes = _fillKey(_encryptor, inputBytes, true);
        var result = Convert.ToBase64String(encBytes);
        return result;
      } catch (Exception) {
        return null;
      }
    }

    string DecryptText(string text) {
      try {
	var buffer = Convert.FromBase64String(text);
	var decBytes = _fillKey(_decryptor, buffer, false);
        var result = Encoding.UTF8.GetString(decBytes);
        return result;
      } catch (Exception) {
        // Bad Base64 or bad padding ends here, setting the sticky error flag.
        _errors = true;
        return null;
      }
    }

    /// <summary>
    /// Builds a public-only RSA provider from the modulus and exponent and encrypts with PKCS#1
    /// v1.5 padding, because fOAEP is false. Null inputs or a CryptographicException give null.
    /// </summary>
    static byte[] _doRSAKeyEncrypt(byte[] keyToEncrypt, byte[] publicKey, byte[] exponent) {
      if (null == keyToEncrypt || null == publicKey || null == exponent)
        return null;

      byte[] encryptedKey = null;
      try {
        var csp = new RSAParameters();
        csp.Modulus = publicKey;
        csp.Exponent = exponent;
        using (var prov = new RSACryptoServiceProvider()) {
          prov.ImportParameters(csp);
          encryptedKey = prov.Encrypt(keyToEncrypt, false);
        }
      } catch (CryptographicException) {
        return null;
      }
      return encryptedKey;
    }

    /// <summary>
    /// Calls are compiled only when the Dump symbol is defined; a size of -1 means the whole
    /// buffer.
    /// </summary>
    [Conditional("Dump")]
    static void _dump(string name, byte[] buffer, int size) {
      if (-1 == size) size = buffer.Length;
    }

    [Conditional("Dump")]
    static void _dump(string name, byte[] buffer) {
    }

    /// <summary>
    /// Writes the RSA-encrypted value as Base64 under valueName, passing copies of the modulus and
    /// exponent arrays.
    /// </summary>
    void _serializeKeyOrIV(byte[] keyOrIV, string valueName, IPersistWrapper wrapper) {
      var key = _doRSAKeyEncrypt(keyOrIV, (byte[])_key.Clone(), (byte[])_exponent.Clone());
      var s = Convert.ToBase64String(key);
      wrapper.Serialize(valueName, ref s);
    }

      static byte[] _doRSAKeyDecrypt(byte[] keyToDecrypt, string containerName,
        int keyNumber) {
      // Key number 1 is the exchange key and 2 the signature key; any other value, or a null
      // input, returns null.
      if (null == keyToDecrypt || null == containerName || 1 !=keyNumber && 2 != keyNumber)
        return null;

      byte[] decryptedKey = null;
      try {
        var cspParams = new CspParameters();
        cspParams.KeyContainerName = containerName;
	cspParams.KeyNumber = keyNumber;
        // Opens the named container that holds the private key, so this succeeds only where that
        // container exists.
        using (var prov = new RSACryptoServiceProvider(cspParams)) {
          decryptedKey = prov.Decrypt(keyToDecrypt, false);
        }
      } catch (CryptographicException e) {
        Console.WriteLine("Error in DoRSAKeyDecrypt\n{0}", e.Message);
        // A null result here surfaces later, when CreateDecryptor rejects it and Serialize sets
        // the error flag.
        return null;
      }
      return decryptedKey;
    }

    byte[] _deserializeKeyOrIV(string valueName, IPersistWrapper wrapper) {
      string s = null;
      // The same wrapper call reads when the string starts out null on load.
      wrapper.Serialize(valueName, ref s);
      var key = Convert.FromBase64String(s);
      var rgbKey = _doRSAKeyDecrypt(key, _szContainerName, _keySpec);
      return rgbKey;
    }

    /// <summary>
    /// Reads the certificate's key identifier property using the two-call size pattern. The call
    /// results are not checked.
    /// </summary>
    internal static byte[] GetCertificatePropertyBytes(IntPtr cert) {
      var length = 0U;
      NativeMethods.CertGetCertificateContextProperty(cert, 20/*CERT_KEY_IDENTIFIER_PROP_ID*/, IntPtr.Zero,
	ref length);
      var pBlob = Marshal.AllocHGlobal((int)length);
      NativeMethods.CertGetCertificateContextProperty(cert, 20/*CERT_KEY_IDENTIFIER_PROP_ID*/, pBlob,
	ref length);

      var rgb = new byte[length];
      Marshal.Copy(pBlob, rgb, 0, rgb.Length);
      Marshal.FreeHGlobal(pBlob);
      return rgb;
    }

    string _serializeCertificate() {
      var blob = GetCertificatePropertyBytes(m_pCertContext);
      var s = Convert.ToBase64String(blob);
      return s;
    }

    /// <summary>
    /// Looks up the certificate in the MY store by its stored key identifier. The store and blob
    /// are released before the result is checked, and the found context is then handed to the
    /// Certificate setter. That setter refreshes the container name and key spec needed to decrypt
    /// the key and IV.
    /// </summary>
    bool _deserializeCertificate(string cert) {
      var blob = Convert.FromBase64String(cert);

      var pBlob = Marshal.AllocHGlobal(blob.Length);
      Marshal.Copy(blob, 0, pBlob, blob.Length);
      var cb = new NativeMethods.CRYPT_BLOB {cbSize = (uint)blob.Length, pData = pBlob};

      var store = NativeMethods.CertOpenStore("System", 0, IntPtr.Zero,
	NativeMethods.OpenStoreFlags, "MY");

      var pCertContext = NativeMethods.CertFindCertificateInStore(store, 0, 0,
	/*CERT_FIND_KEY_IDENTIFIER*/ 983040, ref cb, IntPtr.Zero);

      NativeMethods.CertCloseStore(store, 0);
      Marshal.FreeHGlobal(pBlob);
      if (IntPtr.Zero == pCertContext)
		return false;

      Certificate = pCertContext;
	  return true;
    }

    void IPersistableWrapper.Serialize(bool save, IPersistWrapper wrapper) {
      string id = null;
      if (save) {
        if (null != _encryptor) {
          _encryptor.Dispose();
          _encryptor = null;
        }

        try {
          // A failure here is swallowed, leaving _encryptor null so Encrypt returns null.
          _encryptor = _secureKey.CreateEncryptor(_secureKey.Key, _secureKey.IV);
        } catch {}
        _serializeKeyOrIV(_secureKey.Key, "SecureText.Key", wrapper);
        _serializeKeyOrIV(_secureKey.IV, "SecureText.IV", wrapper);
        id = _serializeCertificate();
        wrapper.Serialize("SecureText.ID", ref id);
      } else {
        // The ID is read before Key and IV because finding the certificate supplies the container
        // name and key spec used to decrypt them. A certificate that is not found sets the error
        // flag but loading continues.
        wrapper.Serialize("SecureText.ID", ref id);
        try {
          if (!_deserializeCertificate(id))
            _errors = true;
        } catch {
          _errors = true;
          return;
        }

        var rgbKey = _deserializeKeyOrIV("SecureText.Key", wrapper);
        var rgbIV = _deserializeKeyOrIV("SecureText.IV", wrapper);
        if (null != _decryptor) {
          _decryptor.Dispose();
          _decryptor = null;
        }
        try {
          // The loaded key and IV go only into the decryptor. _secureKey keeps its own key, which
          // is what a later save writes and encrypts with.
          _decryptor = _secureKey.CreateDecryptor(rgbKey, rgbIV);
        } catch {
          _errors = true;
        }
      }
    }
    #endregion

    #region Variables
    X509Certificate _x509;
    /// <summary>
    /// The RSA modulus in big-endian order, set by _wroteKeyAndIV.
    /// </summary>
    byte[] _key;
    byte[] _exponent;
    /// <summary>
    /// The modulus length in bits, taken from the blob header.
    /// </summary>
    uint _bitLength;
    /// <summary>
    /// Supplies the key and IV for saving and for the encryptor, and the algorithm for the
    /// decryptor.
    /// </summary>
    TripleDESCryptoServiceProvider _secureKey;
    ICryptoTransform _encryptor;
    ICryptoTransform _decryptor;
    /// <summary>
    /// Taken from the certificate's provider info and used to open its private key.
    /// </summary>
    string _szContainerName;
    int _keySpec;
    bool _errors;
    /// <summary>
    /// The raw certificate context; zero means none is set.
    /// </summary>
    IntPtr m_pCertContext = IntPtr.Zero;
    #endregion
  }
}
