/*
 * Presents a byte array as a read-only COM IStream. Read copies from a position that starts at
 * zero and moves forward, Seek moves that position, and only the first m_length bytes count as
 * stream content. Write, SetSize, Stat and CopyTo throw NotSupportedException, while Commit,
 * Revert and the region locks do nothing.
 */
using System;
using OpenNETCF.Runtime.InteropServices.ComTypes;

namespace ValnoVo {
    internal class BufferStream : IStream {
        private byte[] m_buffer;
        private int m_pos;
        /// <summary>
        /// Number of valid bytes, which can be less than the array length; reads and end-relative
        /// seeks use this count, not the array size.
        /// </summary>
        private int m_length;

        public BufferStream(byte[] buffer, int length) {
            m_buffer = buffer;
            m_pos = 0;
            m_length = length;
        }

        #region IStream Implementation

        /// <summary>
        /// The clone shares the same array but starts its own position at zero rather than at this
        /// stream's position.
        /// </summary>
        void IStream.Clone(out IStream ppstm) {
            ppstm = new BufferStream(m_buffer, m_length);
        }

        void IStream.Commit(int grfCommitFlags) { }

        void IStream.CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) {
            throw new NotSupportedException();
        }

        void IStream.LockRegion(long libOffset, long cb, int dwLockType) { }

        void IStream.Read(byte[] pv, int cb, IntPtr pcbRead) {
            // Copies at most what remains, so a read at or past the end copies nothing; the count
            // read is written back through pcbRead when it is given.
            int toCopy = Math.Max(0, Math.Min(cb, m_length - m_pos));
            // With m_length 10, m_pos 8 and cb 5, toCopy is 2, so two bytes land at pv[0..1] and
            // the position ends at 10.
            Array.Copy(m_buffer, m_pos, pv, 0, toCopy);
            m_pos += toCopy;
            if (pcbRead != IntPtr.Zero) {
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, toCopy);
            }
        }

        void IStream.Revert() { }

        /// <summary>
        /// Origins 0, 1 and 2 set the position from the start, from the current position and from
        /// m_length. For example, origin 2 with a move of -4 on a 10-byte stream gives position 6.
        /// The position is not clamped, and Read copies nothing once it is at or past m_length.
        /// </summary>
        void IStream.Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) {
            switch (dwOrigin) {
                case 0:
                    m_pos = (int)dlibMove;
                    break;
                case 1:
                    m_pos += (int)dlibMove;
                    break;
                case 2:
                    m_pos = m_length + (int)dlibMove;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        void IStream.SetSize(long libNewSize) {
            throw new NotSupportedException();
        }

        void IStream.Stat(out STATSTG pstatstg, int grfStatFlag) {
            throw new NotSupportedException();
        }

        void IStream.UnlockRegion(long libOffset, long cb, int dwLockType) { }

        void IStream.Write(byte[] pv, int cb, IntPtr pcbWritten) {
            throw new NotSupportedException();
        }

        #endregion
    }
}
