/*
 * Implements the COM stream interface over a MemoryStream, so every read, write and seek works on
 * Data at its current position. When the caller passes a non-null pointer, the count or new
 * position is written there as native memory. Commit, Revert and the locks do nothing, and CopyTo
 * and Clone throw.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>The COM stream an FDT 1.2 frame hands a DTM to save into and load from, over a memory stream.</summary>
internal sealed class ComStream : UCOMIStream
{
    public MemoryStream Data { get; } = new MemoryStream();

    public void Read(byte[] pv, int cb, IntPtr pcbRead)
    {
        var read = Data.Read(pv, 0, cb);
        // The count pointer may be null; when given, the bytes actually read are written as a
        // 32-bit integer, fewer than cb at the end of the data.
        if (pcbRead != IntPtr.Zero)
        {
            Marshal.WriteInt32(pcbRead, read);
        }
    }

    public void Write(byte[] pv, int cb, IntPtr pcbWritten)
    {
        Data.Write(pv, 0, cb);
        if (pcbWritten != IntPtr.Zero)
        {
            // Reports cb as written, since MemoryStream grows to take all of it.
            Marshal.WriteInt32(pcbWritten, cb);
        }
    }

    public void Stat(out STATSTG pstatstg, int grfStatFlag)
    {
        pstatstg = new STATSTG { cbSize = Data.Length, type = 2 };
    }

    public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
    {
        // The cast relies on the COM origin values matching SeekOrigin's Begin, Current and End;
        // the new position is written as a 64-bit value.
        var position = Data.Seek(dlibMove, (SeekOrigin)dwOrigin);
        if (plibNewPosition != IntPtr.Zero)
        {
            Marshal.WriteInt64(plibNewPosition, position);
        }
    }

    /// <summary>
    /// Truncates or zero-extends Data; the position is not moved.
    /// </summary>
    public void SetSize(long libNewSize) => Data.SetLength(libNewSize);
    public void CopyTo(UCOMIStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) => throw new NotSupportedException();
    public void Commit(int grfCommitFlags) { }
    public void Revert() { }
    public void LockRegion(long libOffset, long cb, int dwLockType) { }
    public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
    public void Clone(out UCOMIStream ppstm) => throw new NotSupportedException();
}
