using ZenbeFen.FdiDtm;
using ZenbeFen.FdiDtm.DatasetManagement.Persistence;
using Fdt;
using Fdt.Frame.Storage;
using JetBrains.Annotations;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    /// <summary>
    /// Holds instance and bulk data together with their rollback points. Every transaction call
    /// goes through DatasetTransactionController.
    /// </summary>
    [DataContract(Namespace = "http://schemas.zenbefen.de/2017/10/idtm-fdi/persistence")]
    [KnownType(typeof(DtmDataSubset))]
    [KnownType(typeof(DtmDataSubsetDictionary))]
    [Obfuscation(Exclude = true)]
    internal sealed class DtmDatasetStore : PersistenceObject, IDataset
    {
        // FIELDS

        [NonSerialized]
        private volatile bool _TransactionIsActive;

        /// <summary>
        /// The transaction controller is not persisted. SetTransactionController must be called
        /// before any transaction method, or accessing the Lazy throws.
        /// </summary>
        [NonSerialized]
        private Lazy<DatasetTransactionController> _DatasetTransactionController;

        // DATAMEMBERS

        /// <summary>
        /// The instance data.
        /// </summary>
        [DataMember]
        private DtmDataSubsetDictionary _InstanceData;

        /// <summary>
        /// The bulk data.
        /// </summary>
        [DataMember]
        private DtmDataSubsetDictionary _BulkData;

        /// <summary>
        /// The format id.
        /// </summary>
        [DataMember]
        private Guid _FormatId;

        // CONSTRUCTION

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmDatasetStore"/> class.
        /// </summary>
        public DtmDatasetStore()
        {
            _InstanceData = new DtmDataSubsetDictionary();
            _BulkData = new DtmDataSubsetDictionary();
            _FormatId = Guid.Empty;

            SetDefaultValues();
        }

        /// <summary>
        /// Called when the instance is deserializing.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            SetDefaultValues();
        }

        /// <summary>
        /// Enables the default values.
        /// </summary>
        private void SetDefaultValues()
        {
            // A deserialized store always starts with no transaction open.
            _TransactionIsActive = false;
        }

        // METHODS

        /// <summary>
        /// The start of a dataset manipulating transaction.
        /// </summary>
        /// <returns>
        /// A <see cref="Fdt.Frame.Storage.LockResult"/> value defining if the transaction can be started.<br/>
        /// This result also contains information who locked the dataset.
        /// </returns>
        public LockResult StartTransaction()
        {
            return DatasetTransactionController.StartTransaction(() => {
                // A second start while a transaction is open returns a refused LockResult and does
                // not touch the lock counter.
                if (!_TransactionIsActive)
                {
                    var lockAccepted = DatasetLockCounter.LockDataSet();
                    var lockResult = new LockResult(lockAccepted);

                    if (lockAccepted)
                    {
                        // The snapshot is taken only after the lock has been granted, so a refused
                        // start keeps the previous rollback point.
                        _InstanceData.SetRollbackPoint();
                        _BulkData.SetRollbackPoint();
                        _TransactionIsActive = true;

                        TransactionStarted?.Invoke();
                    }

                    return lockResult;
                }

                return new LockResult(false);
            });
        }

        /// <summary>
        /// The commitment of a dataset manipulating transaction commits data but do not close the transaction.
        /// </summary>
        public void CommitTransaction()
        {
            DatasetTransactionController.CommitTransaction(() => {
                if (_TransactionIsActive)
                {
                    // A commit moves the rollback point forward, so a later
                    // CloseTransaction(false) undoes only the changes made after the commit.
                    _InstanceData.SetRollbackPoint();
                    _BulkData.SetRollbackPoint();

                    DatasetStoreModified?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // Commit or close without an open transaction throws instead of being ignored.
                    throw new FdtInvalidStateException("Cannot execute CommitTransaction call if the dataset is not locked.");
                }
            });
        }

        /// <summary>
        /// The closure of a dataset manipulating transaction.
        /// </summary>
        /// <param name="commitData">Determines if data will be committed or abolished.</param>
        public void CloseTransaction(bool commitData)
        {
            DatasetTransactionController.CloseTransaction(() => {
                if (_TransactionIsActive)
                {
                    if (!commitData)
                    {
                        // Data is restored before the unlock, so even if the unlock fails and
                        // throws, the rollback has already been applied.
                        _InstanceData.Rollback();
                        _BulkData.Rollback();
                    }

                    if (commitData)
                    {
                        DatasetStoreModified?.Invoke(this, EventArgs.Empty);
                    }

                    // If the unlock fails, _TransactionIsActive stays true and the transaction
                    // remains open.
                    if (!DatasetLockCounter.UnlockDataSet())
                    {
                        throw new FdtInvalidStateException("Could not unlock the dataset.");
                    }

                    _TransactionIsActive = false;

                    TransactionClosed?.Invoke();
                }
                else
                {
                    throw new FdtInvalidStateException("Cannot execute CloseTransaction call if the dataset is not locked.");
                }
            });
        }

        // PROPERTIES

        public Guid FormatId
        {
            get { return _FormatId; }
            set { _FormatId = value; }
        }

        /// <summary>
        /// The instance data.
        /// </summary>
        public IDataSubsetDictionary InstanceData
        {
            get { return _InstanceData; }
        }

        /// <summary>
        /// The bulk data.
        /// </summary>
        public IDataSubsetDictionary BulkData
        {
            get { return _BulkData; }
        }

        /// <summary>
        /// Is called when a transaction is started.
        /// </summary>
        public event TransactionStartedEventHandler TransactionStarted;

        /// <summary>
        /// Is called when a transaction is committed.
        /// Only datasets holding extensive data need to supply an event for this purpose.
        /// </summary>
        public event TransactionCommittedEventHandler TransactionCommitted;

        /// <summary>
        /// Is called when a transaction is finally closed.
        /// </summary>
        public event TransactionClosedEventHandler TransactionClosed;

        // CONNECTIONS TO APPLICATION

        /// <summary>
        /// A reference to the dataset lock counter.
        /// </summary>
        public DatasetLockCounter DatasetLockCounter { private get; set; }

        /// <summary>
        /// Is called if the dataset has been modified.
        /// </summary>
        public event EventHandler DatasetStoreModified;

        // CONNECTIONS TO APPLICATION - RECALL

        /// <summary>
        /// Call this method to trigger if a transaction has been started.
        /// </summary>
        public void TriggerTransactionStarted()
        {
            TransactionStarted?.Invoke();
        }

        /// <summary>
        /// Call this method to trigger if a transaction has been closed.
        /// </summary>
        public void TriggerTransactionClosed()
        {
            TransactionClosed?.Invoke();
        }

        // TRANSACTION CONTROLLER

        /// <summary>
        /// Sets the DatasetTransactionController.
        /// </summary>
        /// <param name="datasetTransactionController">The DatasetTransactionController.</param>
        public void SetTransactionController(Lazy<DatasetTransactionController> datasetTransactionController)
        {
            _DatasetTransactionController = datasetTransactionController;
        }

        /// <summary>
        /// Accessing this throws a NullReferenceException if SetTransactionController has not been
        /// called.
        /// </summary>
        private DatasetTransactionController DatasetTransactionController => _DatasetTransactionController.Value;
    }
}
