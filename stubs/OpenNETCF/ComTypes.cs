// Stands in for OpenNETCF.Runtime.InteropServices.ComTypes (the COM IStream contract and its
// STATSTG record on Windows Mobile), declared as the mobile client's BufferStream implements them.
using System;

namespace OpenNETCF.Runtime.InteropServices.ComTypes
{
    public struct STATSTG
    {
        public string pwcsName;
        public int type;
        public long cbSize;
        public int grfMode;
        public int grfLocksSupported;
        public Guid clsid;
        public int grfStateBits;
        public int reserved;
    }

    public interface IStream
    {
        void Read(byte[] pv, int cb, IntPtr pcbRead);
        void Write(byte[] pv, int cb, IntPtr pcbWritten);
        void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition);
        void SetSize(long libNewSize);
        void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten);
        void Commit(int grfCommitFlags);
        void Revert();
        void LockRegion(long libOffset, long cb, int dwLockType);
        void UnlockRegion(long libOffset, long cb, int dwLockType);
        void Stat(out STATSTG pstatstg, int grfStatFlag);
        void Clone(out IStream ppstm);
    }
}
