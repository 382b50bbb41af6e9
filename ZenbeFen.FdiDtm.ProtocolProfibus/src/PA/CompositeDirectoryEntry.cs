/*
 * Holds one composite directory entry: the inherited 4-byte record is exposed as slot, index and
 * parameter count, and is tagged with the block kind that the reader assigned from the entry's
 * position.
 */
using System;
using Fdt.Communication.Profibus;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.PA
{
	internal sealed class CompositeDirectoryEntry : DirectoryEntry
		{
			public enum ObjectType
			{
				PhysicalBlock,
				TransducerBlock,
				FunctionBlock,
				LinkObject,
			}

			public ObjectType Type { get; private set; }

			public byte Slot
			{
				get { return FirstValue; }
			}

			public byte Index
			{
				get { return SecondValue; }
			}

			public ushort NumberOfParameters
			{
				get { return ThirdValue; }
			}

			public CompositeDirectoryEntry(ObjectType type, byte[] bytes)
				: base(bytes)
			{
				this.Type = type;
			}
		}
}
