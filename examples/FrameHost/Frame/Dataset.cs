// Stand-in for the frame's storage of a DTM instance (FDT 2 Fdt.Frame.Storage.IDataset): the instance data subsets
// in memory; a transaction is granted when none is open.
using System;
using System.Collections;
using System.Collections.Generic;
using Fdt.Frame.Storage;

namespace FrameHost.Frame
{
    public sealed class Dataset : IDataset
    {
        private readonly object _Sync = new object();
        /// <summary>
        /// Guarded by _Sync; only one transaction can be open at a time.
        /// </summary>
        private bool _TransactionOpen;

        public Guid FormatId { get; set; }

        public SubsetDictionary InstanceData { get; } = new SubsetDictionary();

        /// <summary>
        /// The explicit implementation lets callers holding a Dataset get the concrete
        /// SubsetDictionary, while the interface still sees IDataSubsetDictionary.
        /// </summary>
        IDataSubsetDictionary IDataset.InstanceData => InstanceData;

        public IDataSubsetDictionary BulkData { get; } = new SubsetDictionary();

        public event TransactionStartedEventHandler TransactionStarted;
        public event TransactionCommittedEventHandler TransactionCommitted;
        public event TransactionClosedEventHandler TransactionClosed;

        public LockResult StartTransaction()
        {
            lock (_Sync)
            {
                // A second StartTransaction while one is open returns a refused LockResult and
                // raises no event.
                if (_TransactionOpen)
                {
                    return new LockResult(false);
                }
                _TransactionOpen = true;
            }
            // The event is raised after the lock is released, so handlers do not run while holding
            // _Sync.
            TransactionStarted?.Invoke();
            return new LockResult(true);
        }

        public void CommitTransaction()
        {
            // Nothing is saved here: TransactionCommitted always receives an empty subset list,
            // whatever was changed.
            TransactionCommitted?.Invoke(new Fdt.FdtList<DataSubsetInfo>());
        }

        public void CloseTransaction(bool commitData)
        {
            // With commitData true, TransactionCommitted fires before TransactionClosed.
            if (commitData)
            {
                CommitTransaction();
            }
            lock (_Sync)
            {
                // The flag is cleared even when no transaction was open, and TransactionClosed is
                // still raised.
                _TransactionOpen = false;
            }
            TransactionClosed?.Invoke();
        }

        /// <summary>
        /// Every operation locks the inner dictionary, so several threads can use one instance.
        /// </summary>
        public sealed class SubsetDictionary : IDataSubsetDictionary
        {
            private readonly Dictionary<string, IDataSubset> _Subsets = new Dictionary<string, IDataSubset>();

            /// <summary>
            /// Without a descriptor, the key is also used as the descriptor.
            /// </summary>
            public IDataSubset Add(string key, byte[] data) => Add(key, data, key);

            public IDataSubset Add(string key, byte[] data, string descriptor)
            {
                lock (_Subsets)
                {
                    var subset = new Subset(key) { Descriptor = descriptor };
                    subset.WriteData(data);
                    // A duplicate key makes Dictionary.Add throw ArgumentException; the new subset
                    // is then not stored.
                    _Subsets.Add(key, subset);
                    return subset;
                }
            }

            public bool Remove(string key)
            {
                lock (_Subsets)
                {
                    return _Subsets.Remove(key);
                }
            }

            public void Clear()
            {
                lock (_Subsets)
                {
                    _Subsets.Clear();
                }
            }

            public bool ContainsKey(string key)
            {
                lock (_Subsets)
                {
                    return _Subsets.ContainsKey(key);
                }
            }

            public bool TryGetValue(string key, out IDataSubset dataSubset)
            {
                lock (_Subsets)
                {
                    return _Subsets.TryGetValue(key, out dataSubset);
                }
            }

            public IEnumerator<KeyValuePair<string, IDataSubset>> GetEnumerator()
            {
                lock (_Subsets)
                {
                    // Enumeration runs over a copy taken under the lock. Adds and removes made
                    // later do not show in it, and they do not break a running loop.
                    return new List<KeyValuePair<string, IDataSubset>>(_Subsets).GetEnumerator();
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private sealed class Subset : IDataSubset
        {
            private byte[] _Data = Array.Empty<byte>();

            public Subset(string key)
            {
                Key = key;
            }

            public string Key { get; }

            public string Descriptor { get; set; }

            /// <summary>
            /// Returns a copy, so a caller changing the array cannot alter the stored data.
            /// </summary>
            public byte[] ReadData() => (byte[])_Data.Clone();

            /// <summary>
            /// Null is stored as an empty array. The caller's array is copied, so later changes to
            /// it do not reach the subset.
            /// </summary>
            public void WriteData(byte[] data) => _Data = (byte[])(data ?? Array.Empty<byte>()).Clone();
        }
    }
}
