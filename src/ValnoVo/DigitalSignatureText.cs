/*
 * Encrypts and decrypts strings with Triple DES and stores that Triple DES key and IV wrapped with
 * the RSA public key of a certificate taken from the system store named MY. Setting Certificate
 * reads the certificate's private key container name and key spec, then pulls the RSA modulus and
 * exponent out of its public key. When saving, Serialize builds the encryptor from the provider's
 * own key and IV, writes both RSA-encrypted as base64 under "SecureText.Key" and "SecureText.IV",
 * and writes the certificate's key identifier under "SecureText.ID". When loading, it finds the
 * certificate again by that identifier, decrypts key and IV through the key container and builds
 * the decryptor. Encrypt therefore works only after a save, and Decrypt only after a load;
 * failures show up through the Errors flag, not exceptions.
 */
using System;
using System.Data;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using ValnoVo.Data;

namespace ValnoVo
{
	public sealed class DigitalSignatureText : ISecureText, IPersistableWrapper
	{
		/// <summary>
		/// CryptoAPI constants handed to the NativeMethods calls; RSA_CSP_PUBLICKEYBLOB is passed
		/// as a pointer-sized value because the decode call takes predefined structure types that
		/// way.
		/// </summary>
		private const uint CERT_NAME_SIMPLE_DISPLAY_TYPE = 4;
		private const uint CERT_KEY_PROV_INFO_PROP_ID = 2;
		private const uint CERT_KEY_IDENTIFIER_PROP_ID = 20;
		private const uint CERT_FIND_SUBJECT_STR_W = 0x80007;
		private const uint CERT_FIND_KEY_IDENTIFIER = 0xF0000;
		private const int RSA_CSP_PUBLICKEYBLOB = 19;
		private const string CERT_STORE_PROV_SYSTEM = "System";

		X509Certificate	mCertX509;

		/// <summary>
		/// RSA modulus in big-endian order, filled by Lastbrace and used as the public key by
		/// PersistLocal.
		/// </summary>
		byte[]	mPublicKey512;

		/// <summary>
		/// Public exponent as four big-endian bytes; on a little-endian machine 65537 becomes 00 01
		/// 00 01.
		/// </summary>
		byte[]	mPublicExponent;

		/// <summary>
		/// Holds the decoded blob size during Lastbrace, then the key length in bits.
		/// </summary>
		uint	mPublicKeyLength;

		TripleDESCryptoServiceProvider	mDES3;

		private ICryptoTransform mEncryptor;
	
		private ICryptoTransform mDecryptor;

		/// <summary>
		/// Key container and key spec of the certificate's private key, read in Initialize;
		/// UnPersistLocal needs both to unwrap the stored key and IV.
		/// </summary>
		private string				mContainerName;


		private int					mKeySpec;


		/// <summary>
		/// Only ever set to true in this class, never cleared, so it reports any failure since
		/// construction.
		/// </summary>
		private bool				mError;


		private IntPtr				mCertContext;
		
		public DigitalSignatureText()
		{
			mDES3 = new TripleDESCryptoServiceProvider();
		} //DigitalSignatureText

		public string CertificateName
		{
			get 
			{ 
				// Returns null until a certificate context has been set.
				if (mCertContext == IntPtr.Zero) return null;
				
				StringBuilder szString = new StringBuilder(128);
				NativeMethods.CertGetNameString(mCertContext, CERT_NAME_SIMPLE_DISPLAY_TYPE,
					0,
					IntPtr.Zero,
					szString,
					szString.Capacity);
				
				return szString.ToString();
			}
		}		
		
		public IntPtr Certificate
		{
			get 
			{ 
				return mCertContext; 
			}
			set 
			{ 
				// Initialize must run before Lastbrace, because Lastbrace reads the
				// X509Certificate that Initialize creates; Lastbrace's result is not checked.
				mCertContext = value;

				Initialize();
				
				Lastbrace();

			} //set
		}

		string ISecureText.Encrypt(string textToEncrypt)
		{
			if (textToEncrypt == null) return null;
			if (textToEncrypt.Length == 0) return String.Empty;
			// Without a prior save there is no encryptor, so null comes back without setting the
			// error flag.
			if (mEncryptor == null) return null;

			return Enc(textToEncrypt);
		}

		string ISecureText.Decrypt(string textToDecrpyt)
		{
			if (textToDecrpyt == null) return null;
			if (textToDecrpyt.Length == 0) return String.Empty;
			// Without a prior load there is no decryptor, which counts as an error.
			if (mDecryptor == null)
			{
				mError = true;
				return null;
			}
			return Dec(textToDecrpyt);
		}

		bool ISecureText.Errors
		{
			get { return mError; }
		}

		SecureTextInfo ISecureText.TextInfo
		{
			get 
			{ 
					return new SecureTextInfo
					{
						Warning = Resources.DigitalSignature_Warning, 
						WarningLevel = WarningLevel.Info, 
						Error = Resources.DigitalSignature_Error
					};
			}
		}

		public void Dispose()
		{
			if (mEncryptor != null)
			{
				mEncryptor.Dispose();
				mEncryptor = null;
			}
			if (mDecryptor != null)
			{
				mDecryptor.Dispose();
				mDecryptor = null;
			}
			if (mDES3 != null)
			{
				// Clear wipes the provider's key material before disposal.
				mDES3.Clear();
				((IDisposable)mDES3).Dispose();
				mDES3 = null;
			}
		}

		void Initialize()
		{
			mCertX509 = new X509Certificate(mCertContext);

			uint pcbData;
			pcbData = 0;
			
			// First call gets only the buffer size; a certificate with no key provider property
			// returns here and keeps the old container name and key spec.
			if (!NativeMethods.CertGetCertificateContextProperty(mCertContext,
				CERT_KEY_PROV_INFO_PROP_ID,
				IntPtr.Zero, ref pcbData)) return;

			IntPtr rgbData;
			rgbData = Marshal.AllocHGlobal((int)pcbData);

			if (!NativeMethods.CertGetCertificateContextProperty(mCertContext,
				CERT_KEY_PROV_INFO_PROP_ID,
				rgbData, ref pcbData))
			{
				Marshal.FreeHGlobal(rgbData);
				return;
			}

			// The container name is copied into a managed string here, so the native buffer can be
			// freed afterwards.
			NativeMethods.CRYPT_KEY_PROV_INFO CertKeyProv = 
			(NativeMethods.CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure(rgbData,
				typeof(NativeMethods.CRYPT_KEY_PROV_INFO));

			mContainerName = CertKeyProv.ContainerName;
			mKeySpec = (int)CertKeyProv.KeySpec;

			Marshal.FreeHGlobal(rgbData);

		}


		//Retrieve the recipient's certificate from the certificate store
		

		public X509Certificate GetRecipientStoreCert(string searchstr)
		{
			X509Certificate tmpCertX509 = null;
			IntPtr testcert = IntPtr.Zero;
					
			IntPtr pSigningCert = IntPtr.Zero;
				
			string[] mStoreNames = { "MY", };
			foreach (string szStoreName in mStoreNames) 
			{			
				//Get a handle to the certificate store  		
				
				testcert = NativeMethods.CertOpenStore(
					CERT_STORE_PROV_SYSTEM,
					NativeMethods.EncodingType,
					IntPtr.Zero,
					NativeMethods.StoreOpenFlags,
					szStoreName);

				if (testcert == IntPtr.Zero) continue;
				
				//Open the store and search for the recipients subject string
				pSigningCert = NativeMethods.CertFindCertificateInStore(
					testcert,
					NativeMethods.EncodingType,	
					0,
					CERT_FIND_SUBJECT_STR_W, 
					searchstr,
					IntPtr.Zero);

				if (pSigningCert == IntPtr.Zero)
				{
					//close the store then try again	
					NativeMethods.CertCloseStore(testcert,0);
					testcert = IntPtr.Zero;
					continue;
				}
				else
				{
					// The setter takes over the found context, so the pointer is cleared to keep
					// the cleanup below from freeing it; the store is still closed below.
					Certificate = pSigningCert;
					tmpCertX509 = mCertX509;
					pSigningCert = IntPtr.Zero;
					break;
				}
				
			}

			//Free memory and close cert store
			if (pSigningCert != IntPtr.Zero)
			{
				NativeMethods.CertFreeCertificateContext(pSigningCert);
			}
			if (testcert != IntPtr.Zero)
			{
				NativeMethods.CertCloseStore(testcert, 0);
			}
			
			return tmpCertX509;

		}

		/// <summary>
		/// Decodes the certificate's DER public key into a CryptoAPI public key blob and keeps its
		/// modulus and exponent; returns false if decoding or the copy fails.
		/// </summary>
		private bool Lastbrace()
		{
			byte [] EncodedPublicKey = mCertX509.GetPublicKey();

			mPublicKeyLength = 0;
			
			if (!NativeMethods.CryptDecodeObject(NativeMethods.EncodingType, 
				new IntPtr(RSA_CSP_PUBLICKEYBLOB),
				EncodedPublicKey,
				(uint)EncodedPublicKey.Length,
				0,
				null,
				ref mPublicKeyLength))
			{
				return false;
			}

			byte [] DecodedPublicKey = new byte[mPublicKeyLength];

			NativeMethods.CryptDecodeObject(NativeMethods.EncodingType, 
				new IntPtr(RSA_CSP_PUBLICKEYBLOB),
				EncodedPublicKey,
				(uint)EncodedPublicKey.Length,
				0,
				DecodedPublicKey,
				ref mPublicKeyLength);

			// The blob starts with a fixed header that carries the bit length and exponent; the
			// modulus follows it in little-endian order.
			int i = Marshal.SizeOf(typeof(NativeMethods.PUBKEYBLOBHEADERS));
			IntPtr ptr = Marshal.AllocHGlobal(i);
			Marshal.Copy(DecodedPublicKey, 0, ptr, i);
			NativeMethods.PUBKEYBLOBHEADERS pkh = (NativeMethods.PUBKEYBLOBHEADERS)Marshal.PtrToStructure(ptr, typeof(NativeMethods.PUBKEYBLOBHEADERS));
			Marshal.FreeHGlobal(ptr);
			mPublicKeyLength = pkh.bitlen;
			byte[] tempPubExp = BitConverter.GetBytes(pkh.pubexp);
			Array.Reverse(tempPubExp);
			mPublicExponent = tempPubExp;
			// Modulus size in bytes, for example 2048 bits gives 256 bytes copied from just after
			// the header and then reversed to big-endian for RSAParameters.
			int j = (int)(pkh.bitlen /8);
			byte [] tempPubKey = new byte[j];

			try
			{
				Array.Copy(DecodedPublicKey, i, tempPubKey, 0, j);
				Array.Reverse(tempPubKey);
				mPublicKey512 = tempPubKey; 
			}
			catch(Exception)
			{ 
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs any transform over a whole array: full blocks go through TransformBlock while more
		/// than one block remains, and the last 1 to block-size bytes go through
		/// TransformFinalBlock so padding is added or removed. Both Enc and Dec use it.
		/// </summary>
		internal static byte[] SymetricEncryptData(
			ICryptoTransform encryptor, 
			byte[] plainBytes, 
			bool fFinalBlock)
		{
			int inputBlockSize = encryptor.InputBlockSize;
			int outputBlockSize = encryptor.OutputBlockSize;
			int inputCount = plainBytes.Length;

			// Initial guess of the output size; with 8-byte blocks, 20 input bytes reserve 24.
			byte[] encryptedBytes = new byte[outputBlockSize * (int)Math.Ceiling((float)inputCount / inputBlockSize)];

			int inputPosition = 0;
			int outputPosition = 0;

			byte[] finalBuffer;
			while (inputCount > inputBlockSize)
			{
				outputPosition += encryptor.TransformBlock(plainBytes, inputPosition, inputBlockSize, encryptedBytes, outputPosition);
				inputPosition += inputBlockSize;
				inputCount -= inputBlockSize;
			}

			// Reached only for empty input, which yields an empty array.
			if (inputCount <= 0) return encryptedBytes;

			byte[] finalResult = encryptor.TransformFinalBlock(plainBytes, inputPosition, inputCount);
			if (outputPosition == 0) return finalResult;

			// The final block can change the length; 16 plaintext bytes reserve 16, but PKCS7
			// padding adds a full block, so 8 + 16 = 24 bytes and the buffer is rebuilt. A
			// decryptor that strips padding can return fewer bytes per call, which the same resize
			// covers.
			if (outputPosition + finalResult.Length != encryptedBytes.Length)
			{
				finalBuffer = new byte[outputPosition + finalResult.Length];
				Array.Copy(encryptedBytes, finalBuffer, outputPosition);
				encryptedBytes = finalBuffer;
			}
			Array.Copy(finalResult, 0, encryptedBytes, outputPosition, finalResult.Length);
			return encryptedBytes;
		}


		private string Enc(string textToEncrypt)
		{
			try
			{
				byte[] encryptedBytes1 = Encoding.UTF8.GetBytes(textToEncrypt);
				byte[] encryptedBytes2 = SymetricEncryptData(mEncryptor, encryptedBytes1, true);
				string str = Convert.ToBase64String(encryptedBytes2);
				return str;
			}
			catch (Exception)
			{
				return null;
			} //catch
		} //Enc

		private string Dec(string textToDecrypt)
		{
			try
			{
				byte[] decryptedBytes1 = Convert.FromBase64String(textToDecrypt);
				byte[] decryptedBytes2 = SymetricEncryptData(mDecryptor, decryptedBytes1, false);
				string str = Encoding.UTF8.GetString(decryptedBytes2);
				return str;
			}
			catch (Exception)
			{
				// Bad base64 or a wrong key or IV, which breaks the padding check, both end here.
				mError = true;
				return null;
			} //catch
		} //Dec

		/// <summary>
		/// Encrypts Key with a public-only RSA key using PKCS#1 v1.5 padding (false means not
		/// OAEP); null inputs or a CryptographicException give null.
		/// </summary>
		private static byte[] EncryptRSAKey(
			byte[] Key, 
			byte[] Modulus, 
			byte[] Exponent)
		{
			byte[] result;
			if (Key == null) return null;
			if (Modulus == null) return null;
			if (Exponent == null) return null;

			try
			{
				RSAParameters rsaKeyBlob = new RSAParameters();
				rsaKeyBlob.Modulus = Modulus;
				rsaKeyBlob.Exponent = Exponent;

				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					rsa.ImportParameters(rsaKeyBlob);
					result = rsa.Encrypt(Key, false);
				}
			}
			catch (CryptographicException)
			{
				return null;
			} //catch

			return result;

		} //EncryptRSAKey

		private static byte[] DoRSAKeyDecrypt(
			byte[] rgbKeyData, 
			string szContainerName, 
			int keyspec)
		{
			byte[] decKeyData;

			if (rgbKeyData == null) return null;
			if (szContainerName == null) return null;
			// Only the two CryptoAPI key specs are accepted, 1 for key exchange and 2 for
			// signature; a certificate without provider info leaves keyspec 0 and gets null.
			if (keyspec != 1 && keyspec != 2) return null;

			try
			{
				CspParameters csp = new CspParameters();
				csp.KeyContainerName = szContainerName;
				csp.KeyNumber        = keyspec;
            
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(csp))
				{
					decKeyData = rsa.Decrypt(rgbKeyData, false);
				}
			}
			catch (CryptographicException e)
			{
				Console.WriteLine("Error in DoRSAKeyDecrypt\n{0}", e.Message);
				return null;
			} //catch

			return decKeyData;

		} //DoRSAKeyDecrypt

		/// <summary>
		/// Calls to the Dump methods are compiled away unless the Dump symbol is defined.
		/// </summary>
		[Conditional("Dump")]
        static void Dump(string name, byte[] data, int length)
        {
            if (length == -1) length = data.Length;
        }

        [Conditional("Dump")]
        static void Dump(string name, byte[] data)
        {
        }   



		/// <summary>
		/// Needs a certificate already set so the modulus and exponent exist; the arrays are cloned
		/// so the RSA import never shares the fields' arrays. A null result from EncryptRSAKey
		/// makes the base64 conversion throw.
		/// </summary>
		private void PersistLocal(byte[] encryptedValue, string propertyName, IPersistWrapper pwrap)
		{						
			byte[] modArray = (byte[])mPublicKey512.Clone();
			byte[] expArray = (byte[])mPublicExponent.Clone();
			
			byte[] encryptSymCnC = EncryptRSAKey(encryptedValue, modArray, expArray);

			string encodedEncryptSymCnC = Convert.ToBase64String(encryptSymCnC);				
			pwrap.Serialize(propertyName, ref encodedEncryptSymCnC);

		} //PersistLocal

		/// <summary>
		/// Reads the stored base64 string through the ref parameter and unwraps it with the private
		/// key; null means the RSA decryption failed.
		/// </summary>
		private byte[] UnPersistLocal(string propertyName, IPersistWrapper pwrap)
		{
			string encodedEncryptSymCnC = null;
			pwrap.Serialize(propertyName, ref encodedEncryptSymCnC);

			byte[] encryptSymCnC = (byte[])Convert.FromBase64String(encodedEncryptSymCnC);

			byte[] decryptedSymVal = DoRSAKeyDecrypt(encryptSymCnC, mContainerName, mKeySpec);
			return decryptedSymVal;
		}
	
		/// <summary>
		/// Returns the certificate's key identifier property, the value that is saved as
		/// "SecureText.ID".
		/// </summary>
		internal static byte[] GetCertificateBlob(IntPtr context)
		{
			uint pcbData = 0;
			NativeMethods.CertGetCertificateContextProperty(
				context,
				CERT_KEY_IDENTIFIER_PROP_ID,
				IntPtr.Zero,
				ref pcbData);

			IntPtr rgbData = Marshal.AllocHGlobal((int)pcbData);

			NativeMethods.CertGetCertificateContextProperty(
				context,
				CERT_KEY_IDENTIFIER_PROP_ID,
				rgbData,
				ref pcbData);

			byte[] result = new byte[(int)pcbData];
			Marshal.Copy(rgbData, result, 0, result.Length);
			Marshal.FreeHGlobal(rgbData);
			return result;
		} //GetCertificateBlob

		/// <summary>
		/// Reverses UnsigSigAlg: decodes the base64 key identifier, finds the matching certificate
		/// in MY and sets it as Certificate. The store and blob are released before the result is
		/// checked, and false means no match.
		/// </summary>
		private bool UnPersistX509Certificate (string property) {
			byte[] rgbBlobData = Convert.FromBase64String(property);
			IntPtr pCryptBlob = Marshal.AllocHGlobal(rgbBlobData.Length);
			Marshal.Copy(rgbBlobData, 0, pCryptBlob, rgbBlobData.Length);
			NativeMethods.CRYPT_BLOB data;
			data.cbSize = (uint) rgbBlobData.Length;
			data.pData = pCryptBlob;
			IntPtr hCertStore = NativeMethods.CertOpenStore(
				CERT_STORE_PROV_SYSTEM,
				0,
				IntPtr.Zero,
				NativeMethods.StoreOpenFlags,
				"MY");
			IntPtr pSigningCert = NativeMethods.CertFindCertificateInStore(
				hCertStore,
				0,
				0,
				CERT_FIND_KEY_IDENTIFIER,
				ref data,
				IntPtr.Zero);
			NativeMethods.CertCloseStore(hCertStore, 0);
			Marshal.FreeHGlobal(pCryptBlob);
			if (pSigningCert == IntPtr.Zero) return false;
			Certificate = pSigningCert;
			return true;
		}
		
		void IPersistableWrapper.Serialize(bool saving, IPersistWrapper pwrap) 
		{
			string ids;
			ids = null;	
													
			if (!saving)
			{
				pwrap.Serialize("SecureText.ID", ref ids);
				
				try
				{
					// A certificate that is not found only flags an error; the key and IV are
					// still read with whatever container name is already set.
					if (!UnPersistX509Certificate(ids))
					{
						mError = true;
					} //if
				}
				catch
				{
					mError = true;
					return;
				} //catch

				// A null key or IV from a failed unwrap makes CreateDecryptor throw, which is
				// caught below as an error.
				byte[] decryptedKeyValue = UnPersistLocal ("SecureText.Key", pwrap);
				byte[] decryptedVectorValue = UnPersistLocal ("SecureText.IV", pwrap);

				if (mDecryptor != null)
				{
					mDecryptor.Dispose();
					mDecryptor = null;
				}
				try
				{
					mDecryptor = mDES3.CreateDecryptor(decryptedKeyValue, decryptedVectorValue);
				}
				catch
				{
					mError = true;
				} //catch
			} //if
			else
			{
				if (mEncryptor != null)
				{
					mEncryptor.Dispose();
					mEncryptor = null;
				}
				try
				{
					// The provider generates a random key and IV the first time they are read, and
					// the same pair is then persisted, so a later load rebuilds a matching
					// decryptor.
					mEncryptor = mDES3.CreateEncryptor(mDES3.Key, mDES3.IV);
				}
				catch
				{
				} //catch
				PersistLocal (mDES3.Key, "SecureText.Key", pwrap);
				PersistLocal (mDES3.IV, "SecureText.IV", pwrap);

				ids = UnsigSigAlg();
				pwrap.Serialize("SecureText.ID",ref ids);
				//So the package ID is also persisted/serialized
												
			} //else (saving)
		} //IPersistableWrapper.Serialize

		/// <summary>
		/// Base64 of the certificate's key identifier, read back by UnPersistX509Certificate.
		/// </summary>
		private string UnsigSigAlg()
		{
			byte[] data = GetCertificateBlob(mCertContext);
			string result = Convert.ToBase64String(data);
			return result;
		}
	} //DigitalSignatureText
} //ValnoVo
