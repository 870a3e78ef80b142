// Stands in for CAPICOM's Store object (COM library CAPICOM): opens a named certificate store of
// the current user or the machine and lists its certificates.
using System.Security.Cryptography.X509Certificates;

namespace CAPICOM
{
  public interface Store
  {
    ICertificates Certificates { get; }
    void Open(CAPICOM_STORE_LOCATION storeLocation, string storeName, CAPICOM_STORE_OPEN_MODE openMode);
    void Close();
  }

  public class StoreClass : Store
  {
    private X509Store store;

    public virtual void Open(CAPICOM_STORE_LOCATION storeLocation, string storeName, CAPICOM_STORE_OPEN_MODE openMode)
    {
      StoreLocation location = storeLocation == CAPICOM_STORE_LOCATION.CAPICOM_LOCAL_MACHINE_STORE
        ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;
      OpenFlags flags = ((int)openMode & 3) == (int)CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_ONLY
        ? OpenFlags.ReadOnly : OpenFlags.ReadWrite;
      if ((openMode & CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_EXISTING_ONLY) != 0)
        flags |= OpenFlags.OpenExistingOnly;
      store = new X509Store(storeName, location);
      store.Open(flags);
    }

    public virtual ICertificates Certificates
    {
      get { return new CertificatesClass(store.Certificates); }
    }

    public virtual void Close()
    {
      if (store != null)
      {
        store.Close();
        store = null;
      }
    }
  }
}
