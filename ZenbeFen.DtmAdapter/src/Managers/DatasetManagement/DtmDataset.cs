using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.FdiDtm.DatasetManagement.Persistence;
using JetBrains.Annotations;
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;

namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    /// <summary>
    /// The data contract namespace is part of the persisted format. Changing it stops earlier
    /// persisted datasets from deserializing.
    /// </summary>
    [DataContract(Namespace = "http://schemas.zenbefen.de/2017/10/idtm-fdi/persistence")]
    [KnownType(typeof(DtmDatasetStore))]
    [KnownType(typeof(DtmDataSubset))]
    [Obfuscation(Exclude = true)]
    internal sealed class DtmDataset : PersistenceObject, IDtmDataset
    {
        /// <summary>
        /// Runtime state is excluded from persistence and is set again by SetDefaultValues on
        /// construction and on deserializing.
        /// </summary>
        [NonSerialized]
        private int _DatasetState;

        [NonSerialized]
        private volatile StorageState _StorageState;

        // DATAMEMBERS

        /// <summary>
        /// Gets or sets the language id.
        /// </summary>
        [DataMember]
        public int LanguageId { get; set; }

        /// <summary>
        /// Gets or sets the id of the dtm.
        /// </summary>
        [DataMember]
        public Guid DeviceTypeId { get; set; }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        [DataMember]
        public string Tag { get; set; }

        /// <summary>
        /// The dataset store.
        /// </summary>
        [DataMember]
        public DtmDatasetStore DatasetStore { get; set; }

        // CONSTRUCTION

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmDataset"/> class.
        /// </summary>
        public DtmDataset()
        {
            LanguageId = 0;
            DeviceTypeId = Guid.Empty;
            Tag = string.Empty;
            DatasetStore = new DtmDatasetStore();
            SetDefaultValues();
        }

        /// <summary>
        /// Called when the instance is deserializing.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so the defaults have to be set
            // here or the runtime state would stay at its zero value.
            SetDefaultValues();
        }

        /// <summary>
        /// Enables the default values.
        /// </summary>
        private void SetDefaultValues()
        {
            StorageState = StorageState.IdleState;

            // The dataset state is kept as an int so it can be swapped with Interlocked. This line
            // bypasses the setter on purpose, so no DatasetStateChanged event is raised.
            Interlocked.Exchange(ref _DatasetState, (int)DatasetState.IdleState);
        }

        // PROPERTIES

        /// <summary>
        /// Sets the lock counter.
        /// </summary>
        /// <value>
        /// The lock counter.
        /// </value>
        public DatasetLockCounter DatasetLockCounter
        {
            // This has only a setter. It forwards the counter to the store, so DatasetStore must
            // not be null when it is assigned.
            set { DatasetStore.DatasetLockCounter = value; }
        }

        /// <summary>
        /// The storage state of the dataset.
        /// </summary>
        public StorageState StorageState
        {
            get { return _StorageState; }
            set { _StorageState = value; } 
        }

        /// <summary>
        /// The dataset state.
        /// </summary>
        public DatasetState DatasetState
        {
            get
            {
                // A CompareExchange of 0 with 0 acts as an atomic read and never changes the
                // field.
                return (DatasetState)Interlocked.CompareExchange(ref _DatasetState, 0, 0);
            }
            set
            {
                // The event fires only when the value really changes. Setting the same state twice
                // raises it only once.
                if (Interlocked.Exchange(ref _DatasetState, (int)value) != (int)value)
                {
                    DatasetStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when dataset state changed.
        /// </summary>
        public event EventHandler DatasetStateChanged;
    }
}
