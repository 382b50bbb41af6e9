/*
 * Accumulates a parsed directory: a header first, then entries added one at a time, each kept in
 * arrival order and also sorted by kind into the composite list and block collections.
 */
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.PA
{
	internal sealed class DirectoryObject
		{
			public DirectoryObjectHeader Header { get; private set; }

			public CompositeListDirectoryEntries CompositeListDirectoryEntries { get; private set; }
			public List<DirectoryEntry> DirectoryEntries { get; private set; }
			public CompositeDirectoryEntry PhysicalBlockEntry { get; private set; }

			public List<CompositeDirectoryEntry> TransducerBlockEntries { get; private set; }
			public List<CompositeDirectoryEntry> FunctionBlockEntries { get; private set; }

			/// <summary>
			/// Must run before AddDirectoryEntry, since it creates every collection; calling it
			/// again discards the entries gathered so far.
			/// </summary>
			public void SetHeader(DirectoryObjectHeader header)
			{
				this.Header = header;

				this.CompositeListDirectoryEntries = new CompositeListDirectoryEntries();
				this.DirectoryEntries = new List<DirectoryEntry>(Header.NumDirEntry);
				this.TransducerBlockEntries = new List<CompositeDirectoryEntry>();
				this.FunctionBlockEntries = new List<CompositeDirectoryEntry>();
			}

			/// <summary>
			/// A later physical block entry replaces an earlier one, and link object entries end up
			/// only in DirectoryEntries.
			/// </summary>
			public void AddDirectoryEntry(DirectoryEntry entry)
			{
				// Composite list entries go through the Set sequence, so their arrival order
				// decides which block kind each one describes.
				if (entry is CompositeListDirectoryEntry listEntry)
				{
					this.CompositeListDirectoryEntries.Set(listEntry);
				}
				else if (entry is CompositeDirectoryEntry compEntry)
				{
					switch (compEntry.Type)
					{
						case CompositeDirectoryEntry.ObjectType.PhysicalBlock:
							this.PhysicalBlockEntry = compEntry;
							break;
						case CompositeDirectoryEntry.ObjectType.TransducerBlock:
							this.TransducerBlockEntries.Add(compEntry);
							break;
						case CompositeDirectoryEntry.ObjectType.FunctionBlock:
							this.FunctionBlockEntries.Add(compEntry);
							break;
					} // switch
				} // if CompositeDirectoryEntry

				this.DirectoryEntries.Add(entry);
			}
		}
}
