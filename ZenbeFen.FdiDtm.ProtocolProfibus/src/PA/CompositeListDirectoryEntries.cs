/*
 * Collects the composite list directory entries in the order they arrive and exposes each one as a
 * begin index, begin offset and count for physical, transducer and function blocks and link
 * objects. The first call to Set fills the physical block slot, the second the transducer slot,
 * and so on.
 */
namespace ZenbeFen.FdiDtm.ProtocolProfibus.PA
{
	internal sealed class CompositeListDirectoryEntries
		{
			CompositeListDirectoryEntry _PbEntry = null;
			CompositeListDirectoryEntry _TbEntry = null;
			CompositeListDirectoryEntry _FbEntry = null;
			CompositeListDirectoryEntry _LoEntry = null;

			public byte BeginPbIndex
			{
				get { return _PbEntry.Index; }
			}
			public byte BeginPbOffset
			{
				get { return _PbEntry.Offset; }
			}
			public ushort NumPb
			{
				get { return _PbEntry.Number; }
			}

			public byte BeginTbIndex
			{
				get { return _TbEntry.Index; }
			}
			public byte BeginTbOffset
			{
				get { return _TbEntry.Offset; }
			}
			public ushort NumTb
			{
				get { return _TbEntry.Number; }
			}

			public byte BeginFbIndex
			{
				get { return _FbEntry.Index; }
			}
			public byte BeginFbOffset
			{
				get { return _FbEntry.Offset; }
			}
			public ushort NumFb
			{
				get { return _FbEntry.Number; }
			}

			/// <summary>
			/// Link object values fall back to 0 when no fourth entry was set, whereas the Pb, Tb
			/// and Fb getters dereference their entry directly.
			/// </summary>
			public byte BeginLoIndex
			{
				get { return _LoEntry?.Index ?? 0; }
			}
			public byte BeginLoOffset
			{
				get { return _LoEntry?.Offset ?? 0; }
			}
			public ushort NumLo
			{
				get { return _LoEntry?.Number ?? 0; }
			}

			public void Set(CompositeListDirectoryEntry entry)
			{
				if (_PbEntry == null)
				{
					_PbEntry = entry;
					return;
				}
				if (_TbEntry == null)
				{
					_TbEntry = entry;
					return;
				}
				if (_FbEntry == null)
				{
					_FbEntry = entry;
					return;
				}
				if (_LoEntry == null)
				{
					_LoEntry = entry;
					return;
				}
				throw new System.NotImplementedException("Unknown CompositeListDirectory entry");
			}
		}
}
