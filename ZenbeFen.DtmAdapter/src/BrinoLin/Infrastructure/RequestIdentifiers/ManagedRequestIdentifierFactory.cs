using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using System.Collections;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.RequestIdentifiers
{
    /// <summary>
    /// Managed request identifier factory.
    /// This class provides possibility to create managed request identifiers, close them and check if they are free to be used.
    /// </summary>
    internal class ManagedRequestIdentifierFactory
    {
        /// <summary>
        /// Max value constant.
        /// </summary>
        /// <remarks>
        /// See <see cref="MaxValue"/> for more information.
        /// </remarks>
        private const int MaxValueConst = int.MaxValue - 1;

        /// <summary>
        /// Value of an undefined request identifier.
        /// </summary>
        public const int UndefinedRequestIdentifier = -1;

        /// <summary>
        /// Max value constant.
        /// </summary>
        /// <remarks>
        /// Can be set via the second constructor.  Set to <see cref="MaxValueConst"/>
        /// constant value, as a default value.
        /// </remarks>
        protected int MaxValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public ManagedRequestIdentifierFactory()
        {
            // The default maximum, int.MaxValue minus one, is not a multiple of 64, unlike the
            // maximum the other constructor requires.
            _ActiveIdentifiers = new ActiveIdentifiersStorage();
            MaxValue = MaxValueConst;

            // This range check only guards the constant.
            DbC.Require(this, MaxValue > 0 && MaxValue < int.MaxValue, "Constant \"MaxValueConst\" is out of ranges");

            reset();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ManagedRequestIdentifierFactory(int maxIdentifierValue)
        {
            DbC.Require(this, maxIdentifierValue > 0 && maxIdentifierValue < int.MaxValue, "Parameter \"maxIdentifierValue\" is out of ranges");
            // The maximum must be a multiple of 64 so the pool ends on a block boundary.
            DbC.Require(this, maxIdentifierValue % ActiveIdentifiersStorage.BlockSize == 0,
                "Parameter \"maxIdentifierValue\" must be multiplier of " + ActiveIdentifiersStorage.BlockSize + ".");

            _ActiveIdentifiers = new ActiveIdentifiersStorage();
            MaxValue = maxIdentifierValue;
            reset();
        }

        /// <summary>
        /// Shared synchronization object.
        /// </summary>
        private static object _SyncRoot = new object();

        /// <summary>
        /// Minimum of the actual range of allocated values for managed request identifiers.
        /// </summary>
        protected int _MinRequestId;

        /// <summary>
        /// Maximum of the actual range of allocated values for managed request identifiers.
        /// </summary>
        protected int _MaxRequestId;

        /// <summary>
        /// Storage for avaliables request identifiers.
        /// </summary>
        private ActiveIdentifiersStorage _ActiveIdentifiers;

        /// <summary>
        /// Creates unique request identifier from the interval within [<see cref="_MinRequestId"/>.._<see cref="_MaxRequestId"/>).
        /// </summary>
        /// <returns>
        /// Request identifier withing interval - zero based value.
        /// </returns>
        public int CreateIdentifier()
        {
            int requestId;

            // The lock object is static, so all factory instances in the process share one lock.
            lock (_SyncRoot)
            {
                // [_MinRequestId, _MaxRequestId) is the current range handed out one identifier at
                // a time. Only when it runs out are the active blocks searched for a new range.
                if (_MinRequestId >= _MaxRequestId)
                {
                    // try to find free value by re-searching free interval for identifier
                    // or when no identifier is available an exception will be thrown
                    searchFreeInterval();
                }

                // save current identifier "_MinRequestId" to "requestId" variable
                requestId = _MinRequestId;
                // Add fails its contract check if this value is already active; each range from
                // searchFreeInterval holds only free values.
                _ActiveIdentifiers.Add(requestId);
                // we are using this identifier, now switch to the next one
                _MinRequestId++;
            }

            return requestId;
        }

        /// <summary>
        /// Closes request identifier, i.e. marks identifier as returned back to the pool of request identifiers from interval
        /// withing [<see cref="_MinRequestId"/>.._<see cref="_MaxRequestId"/>).
        /// </summary>
        /// <param name="identifier">
        /// Request identifier to be closed.
        /// </param>
        public void CloseIdentifier(int identifier)
        {
            // Closed identifiers do not extend the current range; they are reused only after a
            // later search finds them free.
            lock (_SyncRoot)
            {
                _ActiveIdentifiers.Remove(identifier);
            }
        }

        /// <summary>
        /// Check if request identifier set is empty.
        /// </summary>
        /// <returns>
        /// true - when there are no active ids within the request identifier set.
        /// false - when at least one request identifier is active.
        /// </returns>
        public bool IsEmpty()
        {
            // This read does not take the shared lock.
            return (_ActiveIdentifiers.Count == 0);
        }

        /// <summary>
        /// Gets all active identifiers within this factory.
        /// </summary>
        /// <returns>Array of all active identifiers.</returns>
        public int[] AllIdentifiers()
        {
            lock (_SyncRoot)
            {
                return _ActiveIdentifiers.AllIdentifiers();
            }
        }

        /// <summary>
        /// Resets field members of <see cref="ManagedRequestIdentifierFactory"/> to original value.
        /// </summary>
        private void reset()
        {
            _MinRequestId = 0;
            _MaxRequestId = MaxValue;
        }

        /// <summary>
        /// Moves <see cref="_MinRequestId"/> and <see cref="_MaxRequestId"/> to the next free interval for identifier withing
        /// the registry, called in case when when ids exhausted the current interval.
        /// </summary>
        private void searchFreeInterval()
        {
            bool found = false;

            System.Collections.ArrayList activeBlocks = new ArrayList();
            // The offsets are copied and sorted so gaps can be found in ascending order, which the
            // live key collection does not give.
            activeBlocks.AddRange(_ActiveIdentifiers.ActiveBlockOffsets);
            activeBlocks.Sort();

            // check if identifier cotainer has been newly created
            if (activeBlocks.Count == 0)
            {
                // With nothing active the whole pool [0, MaxValue) is free again.
                reset();
                found = true;
            }

            // check if first iteration and space in the beginning of identifiers
            if (found == false)
            {
                int first = (int)activeBlocks[0];
                // A first active block at 128 means 0 to 127 are free, so the range becomes [0,
                // 128).
                if (first > 0)
                {
                    found = true;
                    _MinRequestId = 0;
                    _MaxRequestId = first;
                }
            }

            // identifiers space count > 0
            // check for some free space in the middle of storage
            if (found == false)
            {
                for (int cnt = 0; cnt < activeBlocks.Count; cnt++)
                {
                    int current = (int)activeBlocks[cnt];
                    // find next start of the interval
                    int next = MaxValue;
                    // The last block uses MaxValue as its upper neighbour, so the space above the
                    // highest block counts as a gap.
                    if (cnt + 1 < activeBlocks.Count)
                    {
                        next = (int)activeBlocks[cnt + 1];
                    }

                    // A gap exists only if the next block starts more than 64 past this one. With
                    // blocks 0 and 256 the range becomes [64, 256).
                    if ((next - current) > ActiveIdentifiersStorage.BlockSize)
                    {
                        found = true;
                        _MinRequestId = current + ActiveIdentifiersStorage.BlockSize;
                        _MaxRequestId = next;
                        break;

                    }
                }
            }

            // free interval still not found look for free bits within storage block
            if (found == false)
            {
                // search for single free bit within block
                // try block by block
                for (int cnt = 0; cnt < activeBlocks.Count; cnt++)
                {
                    int start;
                    int end;
                    int offset = (int)activeBlocks[cnt];
                    // search for interval
                    if (_ActiveIdentifiers.GetNextFreeIntervail(offset, out start, out end) == true)
                    {
                        _MinRequestId = start;
                        _MaxRequestId = end;
                        found = true;
                        break;
                    }
                }
            }

            // postcondition: free interval must be found otherwise exception
            DbC.Assert(this, found, "It was not possible to find free interval for request identifier.");
        }
    }
}
