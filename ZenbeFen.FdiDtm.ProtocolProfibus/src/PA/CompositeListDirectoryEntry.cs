/*
 * Exposes a composite list directory entry's 4-byte record as the start index, the start offset
 * and the big-endian element count.
 */
namespace ZenbeFen.FdiDtm.ProtocolProfibus.PA
{
	internal sealed class CompositeListDirectoryEntry : DirectoryEntry
		{
			public byte Index
			{
				get { return FirstValue; }
			}

			public byte Offset
			{
				get { return SecondValue; }
			}

			public ushort Number
			{
				get { return ThirdValue; }
			}

			public CompositeListDirectoryEntry(byte[] bytes)
				: base(bytes)
			{
			}
		}
}
