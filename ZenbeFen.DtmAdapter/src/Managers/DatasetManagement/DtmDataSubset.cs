using ZenbeFen.FdiDtm.DatasetManagement.Persistence;
using Fdt.Frame.Storage;
using JetBrains.Annotations;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    /// <summary>
    /// A key and a byte payload. Reads and writes copy the array, so callers never share the stored
    /// buffer.
    /// </summary>
    [DataContract(Namespace = "http://schemas.zenbefen.de/2017/10/idtm-fdi/persistence")]
    [Obfuscation(Exclude = true)]
    internal sealed class DtmDataSubset : PersistenceObject, IDataSubset
    {
        /// <summary>
        /// The data of the data subset.
        /// </summary>
        [DataMember]
        private byte[] _Data;

        // DATAMEMBERS

        /// <summary>
        /// Key.
        /// </summary>
        [DataMember]
        public string Key { get; private set; }

        /// <summary>
        /// A descriptor.
        /// </summary>
        [DataMember]
        public string Descriptor { get; set; }

        // CONSTRUCTION

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmDataSubset"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="data">The content.</param>
        /// <param name="descriptor">The descriptor.</param>
        public DtmDataSubset(string key, [CanBeNull] byte[] data = null, string descriptor = null)
        {
            Key = key;
            _Data = data;
            Descriptor = descriptor;
        }

        // METHODS

        /// <summary>
        /// Reads the data subset.
        /// </summary>
        /// <returns>The data.</returns>
        [CanBeNull]
        public byte[] ReadData()
        {
            // The clone keeps a caller from changing the stored bytes. A null payload comes back
            // as null.
            return _Data?.Clone() as byte[];
        }

        /// <summary>
        /// Writes the data subset.
        /// </summary>
        /// <param name="data">The data.</param>
        public void WriteData([CanBeNull] byte[] data)
        {
            // A null write clears the subset, so a rollback can give back a subset that held no data.
            _Data = null;
            if (data != null)
            {
                _Data = new byte[data.Length];
                data.CopyTo(_Data, 0);
            }
        }
    }
}
