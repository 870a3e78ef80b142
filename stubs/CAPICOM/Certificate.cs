// Stands in for CAPICOM's Certificate and Certificates objects (COM library CAPICOM): a certificate
// with its subject, issuer and serial number, and a read-only collection of them.
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace CAPICOM
{
  public interface Certificate
  {
    string SubjectName { get; }
    string IssuerName { get; }
    string SerialNumber { get; }
    bool HasPrivateKey();
  }

  public class CertificateClass : Certificate
  {
    private readonly X509Certificate2 certificate;

    public CertificateClass(X509Certificate2 certificate)
    {
      this.certificate = certificate;
    }

    public virtual string SubjectName
    {
      get { return certificate.Subject; }
    }

    public virtual string IssuerName
    {
      get { return certificate.Issuer; }
    }

    public virtual string SerialNumber
    {
      get { return certificate.SerialNumber; }
    }

    public virtual bool HasPrivateKey()
    {
      return certificate.HasPrivateKey;
    }

    /// <summary>The .NET certificate behind this object.</summary>
    public X509Certificate2 X509
    {
      get { return certificate; }
    }

    internal static X509Certificate2 ToX509(Certificate certificate)
    {
      CertificateClass known = certificate as CertificateClass;
      return known == null ? null : known.X509;
    }
  }

  public interface ICertificates : IEnumerable
  {
    int Count { get; }
  }

  public class CertificatesClass : ICertificates
  {
    private readonly List<Certificate> items = new List<Certificate>();

    public CertificatesClass(X509Certificate2Collection certificates)
    {
      foreach (X509Certificate2 certificate in certificates)
        items.Add(new CertificateClass(certificate));
    }

    public int Count
    {
      get { return items.Count; }
    }

    public IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }
  }
}
