using System;
using System.Collections;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.RequestIdentifiers
{
    /// <summary>
    /// Implementation of storage for active identifiers. This class can be used to find free identifier value or to use free identifier
    /// from entire 32 bit range. 
    /// </summary>
    /// <remarks>Note: This storage is designed to allow manage identifiers within singular process. It's not possible to use storage inside distributed/multiple process system without extension with syncronisation mechanism.</remarks>
    internal class ActiveIdentifiersStorage
    {
        /// <summary>
        /// Number of identifiers holded by one storage block. This value represents used data type, which is "unsinged __int64" - 64bit integers.
        /// </summary>
        internal const int BlockSize = 64;
        /// <summary>
        /// Value of invalid identifier.
        /// </summary>
        internal const int InvalidIdentifier = -1;

        /// <summary>
        /// Mask array. Index of mask within array corresponse to position of bit described by mask.  
        /// </summary>
        private static readonly UInt64[] PositionMasks;

        /// <summary>
        /// Static constructor of the <see cref="ActiveIdentifiersStorage"/>. Prepares masks for the storage.
        /// </summary>
        static ActiveIdentifiersStorage()
        {
            // Mask n has only bit n set, for example mask 3 is 0x8 and mask 63 is
            // 0x8000000000000000. The table covers exactly one 64-bit block.
            PositionMasks = new UInt64[BlockSize];
            UInt64 mask = 0x0000000000000001;
            PositionMasks[0] = mask;
            for (int cnt = 1; cnt < PositionMasks.Length; cnt++)
            {
                // Shifting a UInt64 keeps bit 63 unsigned, so the last mask has no sign problem.
                mask = mask << 1;
                PositionMasks[cnt] = mask;
            }
        }

        /// <summary>
        /// Constructor of the <see cref="ActiveIdentifiersStorage"/> class.
        /// </summary>
        /// <remarks>Use this constructor to instantiate the <see cref="ActiveIdentifiersStorage"/> class.</remarks>
        public ActiveIdentifiersStorage()
        {
            // The hashtable maps a block offset, always a multiple of 64, to a UInt64 bitmap.
            // Blocks with no set bits are removed, so a present key always has at least one
            // identifier.
            _ActiveIdentifiers = new Hashtable();
        }

        /// <summary>
        /// Holds active identifiers. The structure of hash table is following: [int] storage offset / [__int64] mask.
        /// The identifier is a block of 64 bits. It's conting of the storage offset and position of the bit within block.
        /// </summary>
        private Hashtable _ActiveIdentifiers;

        /// <summary>
        /// Number of the active identifiers within the storage.
        /// </summary>
        private int _Count;

        /// <summary>
        /// Gets information about bit position and start offset within storage describing specified identifier.
        /// </summary>
        /// <param name="identifier">Identifier to be checked.</param>
        /// <param name="offset">Return parameter, start offset within storage corresponding to specified identifier. This parameters is always valid.</param>
        /// <param name="index">Return parameter, bit position within block. This parameter is valid only if identifier is allocated.</param>
        private void getOffsetAndIndex(int identifier, out int offset, out int index)
        {
            // BlockSize must stay a power of two for these masks to split an identifier. With 64,
            // identifier 130 gives offset 128 and index 2.
            int indexMask = BlockSize - 1;
            int offsetMask = ~indexMask;
            // For negative identifiers the offset comes out negative, which is why the public
            // methods require an identifier of zero or more.
            offset = identifier & offsetMask;
            index = identifier & indexMask;
        }

        /// <summary>
        /// Gets idetifier by storage offset and bit position.
        /// </summary>
        /// <param name="offset">Offset within storage for corresponding identifier</param>
        /// <param name="index">Bit position with block indicating identifier itself.</param>
        /// <returns>Identifier composed of offset and bit position.</returns>
        private int getIdentifier(int offset, int index)
        {
            // This reverses getOffsetAndIndex only because offset is a multiple of 64 and index is
            // below 64, so the OR never overlaps; offset 128 and index 2 give 130.
            return offset | index;
        }

        /// <summary>
        /// Checks whether the identifier is allocated within storage. 
        /// </summary>
        /// <param name="offset">Storage offset of the identifier to be checked.</param>
        /// <param name="index">Bit position within block indicating identifier itself.</param>
        /// <returns>True - identifier is allocated within storage. False - identifier is not allocated.</returns>
        private bool isIdentifierAllocated(int offset, int index)
        {
            bool isAllocated = false;
            if (_ActiveIdentifiers.Contains(offset) == true)
            {
                // The bitmap is boxed as UInt64 in the hashtable and must be unboxed as that exact
                // type.
                if ((((UInt64)_ActiveIdentifiers[offset]) & PositionMasks[index]) > 0)
                {
                    isAllocated = true;
                }
            }

            return isAllocated;
        }

        /// <summary>
        /// Adds identifier into internal storage.
        /// </summary>
        /// <param name="identifier">Identifier to be added into storage.</param>
        private void addIdentifier(int identifier)
        {
            // get offset within storage and bit position for passed identifier
            int offset, index;
            // This method does not check for duplicates; adding an identifier twice sets no new
            // bit but still increments _Count, which is why Add checks Contains first.
            getOffsetAndIndex(identifier, out offset, out index);
            // check within storage whether required offset exists
            if (_ActiveIdentifiers.Contains(offset) == true)
            {
                // existing offset, get current value
                UInt64 block = (UInt64)_ActiveIdentifiers[offset];
                // SET bit at required position to 1 = new identifier is adding
                block |= PositionMasks[index];
                // save updated internal values
                _ActiveIdentifiers[offset] = block;
            }
            else
            {
                // new offset, create new block value from scratch and we'll add one identifier
                UInt64 block = 0x0000000000000000;
                // calculate value for the block
                block |= PositionMasks[index];
                // save value
                _ActiveIdentifiers.Add(offset, block);
            }
            // increment total identifier count
            _Count++;
        }

        /// <summary>
        /// Removes identifier from the internal storage.
        /// </summary>
        /// <param name="identifier">Identifier to be removed from storage.</param>
        private void removeIdentifier(int identifier)
        {
            // get offset within storage and bit position for passed identifier
            int offset, index;
            // The caller must ensure the identifier is present; a missing offset makes the
            // unboxing below throw.
            getOffsetAndIndex(identifier, out offset, out index);
            // get value of the offset from internal storage
            UInt64 block = (UInt64)_ActiveIdentifiers[offset];
            // clear bit at required position to zero = identifier is removing
            block &= ~(PositionMasks[index]);
            // in case the block value is zero
            if (block == 0x0000000000000000)
            {
                // we can remove this block from internal storage
                _ActiveIdentifiers.Remove(offset);
            }
            else
            {
                // block is still holding some identifiers we need
                // to update it's value within internal storage
                _ActiveIdentifiers[offset] = block;
            }

            // decrement number of active indentifiers
            _Count--;
            // check count of identifiers, it must be equal or above zero
            DbC.Assert(this, _Count >= 0, "Invalid value of _Count field.");
        }

        /// <summary>
        /// Gets all active identifiers within the internal storage.
        /// </summary>
        /// <returns>Array of all active identifiers.</returns>
        private int[] getAllIdentifiers()
        {
            // The array is sized from _Count, so _Count must match the total number of set bits,
            // or the writes below overrun or leave trailing zeros.
            int[] identifiers = new int[_Count];
            int current = 0;
            // go thrught all block offsets
            foreach (int offset in _ActiveIdentifiers.Keys)
            {
                // get value from the offset entry
                UInt64 block = (UInt64)_ActiveIdentifiers[offset];
                // go through all bit positions looking for bit set to 1
                for (int positionIndex = 0; positionIndex < BlockSize; positionIndex++)
                {
                    // check the state of the bit
                    if ((block & PositionMasks[positionIndex]) != 0x0000000000000000)
                    {
                    // reconstruct identifier from block offset and bit position is up
                    int newIdentifier = getIdentifier(offset, positionIndex);
                    // add identifier into array to return
                    identifiers[current] = newIdentifier;
                    // Inside a block, identifiers come out in ascending bit order.
                    current++;
                    }
                }
            }

            // return result
            return identifiers;
        }

        /// <summary>
        /// Checks whether specified block is full. All 64 bits holded by block are 1 = allocated identifiers.
        /// </summary>
        /// <param name="offset">Storage offset representing the block of 64 identifiers.</param>
        /// <returns>True - block is full. False - block is not full.</returns>
        private bool isFullBlock(int offset)
        {
            bool isFull = false;
            if (_ActiveIdentifiers.Contains(offset) == true)
            {
                // A block is full only when all 64 bits are set; a missing block counts as not
                // full.
                if ((UInt64)_ActiveIdentifiers[offset] == 0xffffffffffffffff)
                {
                    isFull = true;
                }
            }
            return isFull;
        }

        /// <summary>
        /// Serches for free interval within storage block.
        /// </summary>
        /// <param name="offset">Storage offset representing the block of 64 identifiers.</param>
        /// <param name="min">Start position of the free interval.</param>
        /// <param name="max">End position of the free interval.</param>
        /// <returns>True: free interval found specified by min and max position. False: no free interval found.</returns>
        public bool searchFreeIntervail(int offset, out int min, out int max)
        {
            // The result is the first run of clear bits in the block, as a half-open range [min,
            // max) in absolute identifiers.
            bool freeIntervalFound = false;
            min = InvalidIdentifier;
            max = InvalidIdentifier;
            // precondition: storage block must contain one or more allocated identifiers.
            if (_ActiveIdentifiers.Contains(offset) == true)
            {
                // get current block value
                UInt64 block = (UInt64)_ActiveIdentifiers[offset];
                // The scan goes from bit 0 upward. For a block at 64 with bits 0-2 set and 3-5
                // clear, min is 67 and max is 70; the scan stops at the first set bit after the
                // run.
                UInt64 mask = 0x00000000000000001;
                // go through all block positions in order to find free bit position
                for (int positionIndex = 0; positionIndex < BlockSize; positionIndex++)
                {
                    // check current bit state
                    if ((block & mask) == 0)
                    {
                        // position is free
                        // check whether we already found some free position
                        if (min == InvalidIdentifier)
                        {
                            // this is the first found free position
                            min = offset + positionIndex;
                            // max is exclusive, so a single free bit gives max equal to min plus
                            // one.
                            max = min + 1;
                        }
                        else
                        {
                            // we already found some free position
                            // just increment counter for the free interval
                            max = offset + positionIndex + 1;
                        }
                    }
                    else
                    {
                        // position is set to 1, this mean that position is not free
                        // check whether we already found some free position
                        if (min != InvalidIdentifier)
                        {
                            // yes, free position was found min and max were ajusted accordingly
                            // the end of continues free interval was reached
                            // break iteration
                            break;
                        }
                    }

                    // prepare mask for next check
                    mask = mask << 1;
                }
            }
            else
            {
                // block is empty, allow allocation from the beginning 
                min = offset;
                // and till the end of block
                max = offset + BlockSize;
            }

            // check whether the return value represents valid free interval
            if (max > min)
            {
                // free interval found parameters are valid
                freeIntervalFound = true;
            }

            // return block search resuld
            return freeIntervalFound;
        }

        /// <summary>
        /// Checks whether the specified identifier is allocated withing the active identifiers storage.
        /// </summary>
        /// <param name="identifier">identifier to check.</param>
        /// <returns>True: if specified identifier is allocated. False: in other case.</returns>
        public bool Contains(int identifier)
        {
            // precondition: the "identifier" parameter must be above or equal 0, otherwise we can't call getOffsetIndex method  
            DbC.Require(this, identifier >= 0, "Invalid \"identifier\" parameter was specified. It must be above or equal zero.");

            // get information about bit position and start offset for corresponding to specified identifier
            int offset, bitPosition;
            // A bit position can be valid without being allocated; isIdentifierAllocated checks
            // both the block and the bit.
            getOffsetAndIndex(identifier, out offset, out bitPosition);

            // check whether the bit specified by the bitPosition in _activeIdentifiers dictionary is set - check for allocated bit
            return isIdentifierAllocated(offset, bitPosition);
        }

        /// <summary>
        /// Adds specified identifier into storage.
        /// </summary>
        /// <param name="identifier">Identifier to add.</param>
        /// <remarks>
        /// 1. This method has to be called very carefuly due to entire managed identifier field has only 2^32 values. 
        /// 2. It's the responsibility of the caller to check whether identifier is not already allocated because internaly only another bit is being set or cleared.
        /// </remarks>
        public void Add(int identifier)
        {
            // Both checks guard the private add, which would otherwise double-count a duplicate.
            DbC.Require(this, identifier >= 0, "Invalid \"identifier\" parameter was specified. It must be above or equal zero.");
            DbC.Require(this, this.Contains(identifier) == false, "The specified identifier can not be added into storage. It is already added into storage.");

            // add identifier into storage
            addIdentifier(identifier);
        }

        /// <summary>
        /// Removes specified identifier from storage.
        /// </summary>
        /// <param name="identifier">Identifier to remove.</param>
        public void Remove(int identifier)
        {
            DbC.Require(this, identifier >= 0, "Invalid \"identifier\" parameter was specified. It must be above or equal zero.");
            // Removing an unknown identifier fails here, before the private method unboxes a
            // missing block.
            DbC.Require(this, this.Contains(identifier) == true, "The specified identifier can not be removed from storage. It is not found in the storage.");

            // remove requested identifiert from the storage
            removeIdentifier(identifier);
        }

        /// <summary>
        /// Checks whether the specified block is full. All 64 bits holded by block are 1 = allocated.
        /// </summary>
        /// <param name="offset">Storage offset of the block to be checked.</param>
        /// <returns>True: block is full. False: in other case.</returns>
        public bool IsFullBlock(int offset)
        {
            // Negative offsets are rejected, like negative identifiers, since every stored offset
            // is zero or more.
            DbC.Require(this, offset >= 0, "Invalid \"offset\" parameter was specified. It must be above or equal zero.");
            return isFullBlock(offset);
        }

        /// <summary>
        /// Gets next free identifier withina the active identifiers storage.
        /// </summary>
        /// <param name="offset">Storage offset representing the block of 64 identifiers.</param>
        /// <param name="min">Start position of the free interval.</param>
        /// <param name="max">End position of the free interval.</param>
        /// <returns>True: free identifier has ben found. False: in other case.</returns>
        public bool GetNextFreeIntervail(int offset, out int min, out int max)
        {
            bool freeIntervalFound = false;

            // set parameters to invalid values
            min = InvalidIdentifier;
            // Full blocks are skipped up front, so the search only runs when at least one bit is
            // free.
            max = InvalidIdentifier;
            // precondition: block must be avaliable for search
            if (this.IsFullBlock(offset) == false)
            {
                // exit search method passing "start" and "end" parameters to be used in next iteration of block search method
                freeIntervalFound = searchFreeIntervail(offset, out min, out max);
            }

            // return block search resuld
            return freeIntervalFound;
        }

        /// <summary>
        /// Gets the number of active identifiers within the storage.
        /// </summary>
        public int Count
        {
            get { return _Count; }
        }

        /// <summary>
        /// Gets collection of block offsets within the storage, which are currently allocated.
        /// </summary>
        public ICollection ActiveBlockOffsets
        {
            // This returns the live key collection, so callers should copy it before changing the
            // storage, as searchFreeInterval does.
            get { return _ActiveIdentifiers.Keys; }
        }

        /// <summary>
        /// Gets array of all allocated identifiers within the storage.
        /// </summary>
        /// <returns>Array of allocated identifiers.</returns>
        public int[] AllIdentifiers()
        {
            return getAllIdentifiers();
        }
    }
}
