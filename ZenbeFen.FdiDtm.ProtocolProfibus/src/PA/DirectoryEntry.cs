/*
 * Splits a 4-byte record into two bytes and a big-endian ushort, so bytes 00 02 01 2C give 0, 2
 * and 300.
 */
namespace ZenbeFen.FdiDtm.ProtocolProfibus.PA
{
	internal class DirectoryEntry
		{
			protected byte FirstValue { get; }
			protected byte SecondValue { get; }
			protected ushort ThirdValue { get; }

			public DirectoryEntry(byte[] bytes)
			{
				FirstValue = bytes[0];
				SecondValue = bytes[1];
				ThirdValue = (ushort)((bytes[2] << 8) | bytes[3]);
			}
		}
}
