/*
 * Parses the 12-byte directory header into six big-endian ushort fields of two bytes each, in the
 * order they appear.
 */
using System;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.PA
{
	/// <summary>
	/// Represents the Header of a DirectoryObject (like Physical Block)
	///		see Section 4.3.5.4 of the Profibus specification
	/// </summary>
	internal sealed class DirectoryObjectHeader
		{
			public ushort DirId { get; }
			public ushort DirRevNum { get; }
			public ushort NumDirObj { get; }
			public ushort NumDirEntry { get; }
			public ushort FirstCompListDirEntry { get; }
			public ushort NumCompListDirEntry { get; }

			public DirectoryObjectHeader(byte[] bytes)
			{
				// Shorter or null input is rejected, and any bytes after the first 12 are ignored.
				if ((bytes == null) || (bytes.Length < 12))
				{
					throw new ArgumentException("Expected 12 bytes in DirectoryObject Header.", nameof(bytes));
				}

				// Each field is read high byte first, so bytes 00 05 give 5 and bytes 01 00 give
				// 256.
				this.DirId = (ushort)((bytes[0] << 8) | bytes[1]);
				this.DirRevNum = (ushort)((bytes[2] << 8) | bytes[3]);
				this.NumDirObj = (ushort)((bytes[4] << 8) | bytes[5]);
				this.NumDirEntry = (ushort)((bytes[6] << 8) | bytes[7]);
				this.FirstCompListDirEntry = (ushort)((bytes[8] << 8) | bytes[9]);
				this.NumCompListDirEntry = (ushort)((bytes[10] << 8) | bytes[11]);
			}
		}
}
