// Stands in for CAPICOM's Signer and SignedData objects (COM library CAPICOM): signs a text as a
// PKCS#7 message (detached or embedded) with a certificate that has its private key, and verifies
// such a message against the text, with or without checking the signer's certificate chain.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CAPICOM
{
  public interface Signer
  {
    Certificate Certificate { get; set; }
  }

  public class SignerClass : Signer
  {
    private Certificate certificate;

    public virtual Certificate Certificate
    {
      get { return certificate; }
      set { certificate = value; }
    }
  }

  public interface SignedData
  {
    string Content { get; set; }
    ICertificates Certificates { get; }
    string Sign(Signer signer, bool detached, CAPICOM_ENCODING_TYPE encodingType);
    void Verify(string signedMessage, bool detached, CAPICOM_SIGNED_DATA_VERIFY_FLAG verifyFlag);
  }

  public class SignedDataClass : SignedData
  {
    private string content;
    private SignedCms verified;

    /// <summary>The text to sign or to check; CAPICOM signs a string as its UTF-16 bytes.</summary>
    public virtual string Content
    {
      get { return content; }
      set { content = value; }
    }

    /// <summary>The certificates carried by the last verified message.</summary>
    public virtual ICertificates Certificates
    {
      get
      {
        return new CertificatesClass(verified == null ? new X509Certificate2Collection() : verified.Certificates);
      }
    }

    private ContentInfo ContentBytes()
    {
      if (content == null)
        throw new InvalidOperationException("The content to sign or verify is not set.");
      return new ContentInfo(Encoding.Unicode.GetBytes(content));
    }

    public virtual string Sign(Signer signer, bool detached, CAPICOM_ENCODING_TYPE encodingType)
    {
      X509Certificate2 certificate = signer == null ? null : CertificateClass.ToX509(signer.Certificate);
      if (certificate == null || !certificate.HasPrivateKey)
        throw new CryptographicException("The signer has no certificate with a private key.");
      SignedCms cms = new SignedCms(ContentBytes(), detached);
      cms.ComputeSignature(new CmsSigner(certificate));
      byte[] encoded = cms.Encode();
      if (encodingType == CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BINARY)
        return Encoding.Unicode.GetString(encoded);
      return Convert.ToBase64String(encoded);
    }

    public virtual void Verify(string signedMessage, bool detached, CAPICOM_SIGNED_DATA_VERIFY_FLAG verifyFlag)
    {
      SignedCms cms = detached ? new SignedCms(ContentBytes(), true) : new SignedCms();
      cms.Decode(Convert.FromBase64String(signedMessage));
      cms.CheckSignature(verifyFlag == CAPICOM_SIGNED_DATA_VERIFY_FLAG.CAPICOM_VERIFY_SIGNATURE_ONLY);
      if (!detached)
        content = Encoding.Unicode.GetString(cms.ContentInfo.Content);
      verified = cms;
    }
  }
}
