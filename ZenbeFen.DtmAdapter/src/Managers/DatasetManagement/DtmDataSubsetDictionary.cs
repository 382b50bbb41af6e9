using System;
using ZenbeFen.FdiDtm.DatasetManagement.Persistence;
using Fdt;
using Fdt.Frame.Storage;
using JetBrains.Annotations;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    /// <summary>
    /// A key-to-subset map with one rollback point. The rollback point is not persisted and is lost
    /// on deserialization.
    /// </summary>
    [DataContract(Namespace = "http://schemas.zenbefen.de/2017/10/idtm-fdi/persistence")]
    [KnownType(typeof(DtmDataSubset))]
    [DebuggerDisplay("Count={_DataSubsets.Count}")]
    [Obfuscation(Exclude = true)]
    internal sealed class DtmDataSubsetDictionary : PersistenceObject, IDataSubsetDictionary
    {
        // FIELDS

        [NonSerialized]
        private List<DataSubsetRollbackInfo> _RollbackPoint;

        // DATAMEMBERS

        /// <summary>
        /// The dictionary of <see cref="IDataSubset"/>.
        /// </summary>
        [DataMember]
        private Dictionary<string, IDataSubset> _DataSubsets;

        // CONSTRUCTION

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmDataSubsetDictionary"/> class.
        /// </summary>
        public DtmDataSubsetDictionary()
        {
            _DataSubsets = new Dictionary<string, IDataSubset>(); 
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection of created data subsets.
        /// </summary>
        /// <returns>
        /// An enumerator object that can be used to access the collection of created data subsets.
        /// </returns>
        public IEnumerator<KeyValuePair<string, IDataSubset>> GetEnumerator()
        {
            return _DataSubsets.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // METHODS

        /// <summary>
        /// Adds a new data subset to the data subset dictionary.
        /// </summary>
        /// <param name="key">The keyword to identify the data subset.</param>
        /// <param name="data">The data subset.</param>
        /// <returns>The added <see cref="IDataSubset"/>.</returns>
        public IDataSubset Add(string key, [CanBeNull] byte[] data)
        {
            var dataSubset = new DtmDataSubset(key, data);

            // The constructor has already stored the array reference. This call replaces it with a
            // copy, so the caller's array is not kept.
            dataSubset.WriteData(data);

            // Dictionary.Add throws on a duplicate key, and Add does not replace an existing
            // subset.
            _DataSubsets.Add(key, dataSubset);

            return dataSubset;
        }

        /// <summary>
        /// Adds a new data subset to the data subset dictionary.
        /// </summary>
        /// <param name="key">The keyword to identify the data subset.</param>
        /// <param name="data">The data subset.</param>
        /// <param name="descriptor">The additional storage information.</param>
        /// <returns>The added <see cref="IDataSubset"/>.</returns>
        [NotNull]
        public IDataSubset Add(string key, [CanBeNull] byte[] data, string descriptor)
        {
            var dataSubset = new DtmDataSubset(key, data, descriptor);

            dataSubset.WriteData(data);

            _DataSubsets.Add(key, dataSubset);

            return dataSubset;
        }

        /// <summary>
        /// Removes a data subset from the data subset dictionary.
        /// </summary>
        /// <param name="key">The keyword identifying the data subset to remove.</param>
        /// <returns>True if the element is successfully found and removed; otherwise, false.</returns>
        public bool Remove(string key)
        {
            return _DataSubsets.Remove(key);
        }

        /// <summary>
        /// Removes all data subsets from the data subset dictionary.
        /// </summary>
        public void Clear()
        {
            _DataSubsets.Clear();
        }

        /// <summary>
        /// Determines whether the data subset dictionary contains a data subset with the specified key.
        /// </summary>
        /// <param name="key">The key identifying the data subset.</param>
        /// <returns>True if the data subset dictionary contains a data subset with the specified key; otherwise, false.</returns>
        public bool ContainsKey(string key)
        {
            return _DataSubsets.ContainsKey(key);
        }

        /// <summary>
        /// Gets the data subset associated with the specified key.
        /// </summary>
        /// <param name="key">The key identifying the data subset.</param>
        /// <param name="dataSubset">The data subset.</param>
        /// <returns>True if the data subset dictionary contains a data subset with the specified key; otherwise, false.</returns>
        public bool TryGetValue(string key, out IDataSubset dataSubset)
        {
            var result = _DataSubsets.TryGetValue(key, out var subsetRef);

            dataSubset = subsetRef;

            return result;
        }

        // PROPERTIES

        /// <summary>
        /// Gets the <see cref="IDataSubset"/> with the specified key.
        /// </summary>
        /// <value>The <see cref="IDataSubset"/>.</value>
        /// <param name="key">The key.</param>
        /// <exception cref="Fdt.FdtInvalidDataObjectException"></exception>
        public IDataSubset this[string key]
        {
            get
            {
                if (!TryGetValue(key, out var dataSubset))
                {
                    throw new FdtInvalidDataObjectException("Cannot get data subset with specified key: " + key + ".");
                }

                return dataSubset;
            }
        }

        /// <summary>
        /// Sets a rollback point at current state of the data subsets.
        /// </summary>
        public void SetRollbackPoint()
        {
            // Each snapshot replaces the previous one. An empty dictionary gives an empty rollback
            // point, which Rollback then restores as empty.
            _RollbackPoint = new List<DataSubsetRollbackInfo>();

            foreach (var subsetPair in _DataSubsets)
            { 
                var dataSubsetRollbackInfo = new DataSubsetRollbackInfo
                {
                    OriginalSubsetReference = subsetPair.Value,
                    OriginalSubsetData = new DtmDataSubset(subsetPair.Value.Key, subsetPair.Value.ReadData(), subsetPair.Value.Descriptor)
                };

                _RollbackPoint.Add(dataSubsetRollbackInfo);
            }
        }

        /// <summary>
        /// Restores the data subsets to the state of the last <see cref="SetRollbackPoint"/> call.
        /// </summary>
        public void Rollback()
        {
            if (_RollbackPoint != null)
            {
                // Subsets added after the snapshot are dropped and removed ones come back. Because
                // existing instances are reused, outside references stay valid.
                _DataSubsets.Clear();

                foreach (var subsetInfo in _RollbackPoint)
                {
                    // A snapshot that held null data clears the newer data.
                    subsetInfo.OriginalSubsetReference.WriteData(subsetInfo.OriginalSubsetData.ReadData());
                    subsetInfo.OriginalSubsetReference.Descriptor = subsetInfo.OriginalSubsetData.Descriptor;

                    _DataSubsets.Add(subsetInfo.OriginalSubsetReference.Key, subsetInfo.OriginalSubsetReference);
                }

                // The rollback point is used up, so a second Rollback without a new snapshot does
                // nothing.
                _RollbackPoint = null;
            }
        }

        private class DataSubsetRollbackInfo
        {
            public IDataSubset OriginalSubsetReference { get; set; }

            public IDataSubset OriginalSubsetData { get; set; }
        }
    }
}
