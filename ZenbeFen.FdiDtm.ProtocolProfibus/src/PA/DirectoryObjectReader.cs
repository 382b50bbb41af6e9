/*
 * Reads a device's directory through a small state machine. The caller takes GetNextTransaction,
 * sends those DPV1 reads, passes the responses to SetResponses, and repeats until CurrentState is
 * Finished. The first round reads the header at slot 1, index 0, and the header's object count
 * sets how many indices, starting at 1, are read in the second round. The second round's data is
 * cut into 4-byte entries and added to DirectoryObject.
 */
using System;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profibus;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.PA
{
	internal sealed class DirectoryObjectReader
		{
			// NOTE for now, keeping this hard-coded. Could be adjusted later
			private const byte DirectoryObjectSlot = 1;
			private const byte DirectoryObjectHeaderIndex = 0;

			public enum State
			{
				ReadHeader,
				ReadCompositeDirectoryEntries,
				Finished,
				Failed,
			}
			public State CurrentState { get; private set; }
			/// <summary>
			/// Holds the requests for the current round; it is null once reading has finished.
			/// </summary>
			private FdtList<TransactionRequest> _NextTransactions;
			public DirectoryObject DirectoryObject { get; private set; }

			public DirectoryObjectReader()
			{
				_NextTransactions = new FdtList<TransactionRequest>
			{
				new Dpv1ReadRequest( DirectoryObjectSlot, DirectoryObjectHeaderIndex )
			};
				CurrentState = State.ReadHeader;
			}

			// get the next level of transactions
			public FdtList<TransactionRequest> GetNextTransaction()
			{
				return _NextTransactions;
			}

			// received data, set it here
			public void SetResponses(FdtList<TransactionResponse> responses)
			{
				_NextTransactions = new FdtList<TransactionRequest>();
				switch (CurrentState)
				{
					case State.ReadHeader:
						ProcessReadHeaderResponse(responses);
						break;
					case State.ReadCompositeDirectoryEntries:
						ProcessReadCompositeDirectoryEntriesResponse(responses);
						break;
					default:
						throw new NotImplementedException($"The state {CurrentState} is not implemented.");
				}
			} // SetResponse

			private void ProcessReadCompositeDirectoryEntriesResponse(FdtList<TransactionResponse> responses)
			{
				if (responses.Count != DirectoryObject.Header.NumDirObj)
				{
					throw new FdtCommunicationErrorException("Unexpected number of transaction responses");
				}

				// Entries are numbered from 1 across all responses in response order, so the
				// position does not restart with each read.
				Int32 count = 1;
				foreach (TransactionResponse response in responses)
				{
					Dpv1ReadResponse dr = PaDevice.CheckResponse(response);
					// Trailing bytes that do not fill a whole 4-byte entry are skipped.
					for (uint ix = 0; ix + 4 <= dr.CommunicationData.Length;)
					{
						byte[] data = new byte[] { dr.CommunicationData[ix++], dr.CommunicationData[ix++], dr.CommunicationData[ix++], dr.CommunicationData[ix++] };
						DirectoryEntry item;
						// The first NumCompListDirEntry entries are composite list entries, and
						// they must precede the others because their offsets drive the
						// classification below.
						if (count <= DirectoryObject.Header.NumCompListDirEntry)
						{
							item = new CompositeListDirectoryEntry(data);
						}
						else
						{
							CompositeDirectoryEntry.ObjectType type;
							// Ranges are tested in the order Pb, Tb, Fb, and anything outside them
							// becomes a link object. For example, with NumCompListDirEntry 3, a PB
							// offset of 4 with count 1 and a TB offset of 5 with count 2, entry 4
							// is the physical block and entries 5 and 6 are transducer blocks.
							if ((count >= DirectoryObject.CompositeListDirectoryEntries.BeginPbOffset) &&
								(count < DirectoryObject.CompositeListDirectoryEntries.BeginPbOffset + DirectoryObject.CompositeListDirectoryEntries.NumPb))
							{
								type = CompositeDirectoryEntry.ObjectType.PhysicalBlock;
							}
							else if ((count >= DirectoryObject.CompositeListDirectoryEntries.BeginTbOffset) &&
								(count < DirectoryObject.CompositeListDirectoryEntries.BeginTbOffset + DirectoryObject.CompositeListDirectoryEntries.NumTb))
							{
								type = CompositeDirectoryEntry.ObjectType.TransducerBlock;
							}
							else if ((count >= DirectoryObject.CompositeListDirectoryEntries.BeginFbOffset) &&
								(count < DirectoryObject.CompositeListDirectoryEntries.BeginFbOffset + DirectoryObject.CompositeListDirectoryEntries.NumFb))
							{
								type = CompositeDirectoryEntry.ObjectType.FunctionBlock;
							}
							else
							{
								type = CompositeDirectoryEntry.ObjectType.LinkObject;
							}
							item = new CompositeDirectoryEntry(type, data);
						}
						DirectoryObject.AddDirectoryEntry(item);

						count++;
					}
				}

				// we are done
				_NextTransactions = null;
				CurrentState = State.Finished;
			} // ProcessReadCompositeDirectoryEntriesResponse

			private void ProcessReadHeaderResponse(FdtList<TransactionResponse> responses)
			{
				this.DirectoryObject = new DirectoryObject();
				if (responses.Count != 1)
				{
					throw new FdtCommunicationErrorException("Unexpected number of transaction responses");
				}

				Dpv1ReadResponse readResponse = PaDevice.CheckResponse(responses[0]);

				// Parse this response and save it...
				this.DirectoryObject.SetHeader(new DirectoryObjectHeader(readResponse.CommunicationData));

				// Indices above 255 cannot fit the byte index of a read request, so larger counts
				// are rejected.
				if (this.DirectoryObject.Header.NumDirObj > byte.MaxValue)
				{
					throw new FdtCommunicationErrorException("Unexpected number of directory objects");
				}

				// Moving on: request the composite DirectoryEntries (blocks)
				for (int index = 1; index <= this.DirectoryObject.Header.NumDirObj; index++)
				{
					_NextTransactions.Add(new Dpv1ReadRequest(DirectoryObjectSlot, (byte)index));
				}

				CurrentState = State.ReadCompositeDirectoryEntries;
			} // ProcessReadHeaderResponse
		}
}
