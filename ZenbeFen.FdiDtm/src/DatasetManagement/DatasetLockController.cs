/*
 * Coordinates one dataset transaction lock shared by any number of open transaction monitors, plus
 * one device lock. Opening a monitor registers it and waits on a start attempt. That attempt runs
 * in the DatasetTransactionSync group and calls Dataset.StartTransaction once, when no lock is
 * held and at least one monitor is open, and on success moves the registered monitors to Started.
 * Closing the last monitor closes the dataset transaction and passes DatasetModified. Device locks
 * from GetDeviceLock are mostly backed by their own monitor, and a StopCommunication operation can
 * wait for the device lock until the current holder releases it. Two sync objects guard the
 * dataset state and the device-lock state separately.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;

using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Frame.Storage;

namespace ZenbeFen.FdiDtm.DatasetManagement
{
    internal sealed class DatasetLockController : DtmServiceComponent
    {
        #region Fields

        private readonly IDataset _Dataset;
        /// <summary>
        /// Guards _HasDatasetLock, _StartingTransaction and _OpenTransactions.
        /// </summary>
        private readonly object _DatasetLockSyncObject;
        private bool _HasDatasetLock;
        /// <summary>
        /// True while StartTransaction is being called; a start attempt that sees it set returns
        /// without calling StartTransaction a second time.
        /// </summary>
        private bool _StartingTransaction;
        /// <summary>
        /// Monitors opened and not yet closed; a non-empty list is needed to start a transaction,
        /// and an empty one is needed to close it.
        /// </summary>
        private readonly List<DatasetTransactionMonitor> _OpenTransactions;
        /// <summary>
        /// Guards _DeviceLock and the interception operation.
        /// </summary>
        private readonly object _DeviceLockSyncObject = new object();
        /// <summary>
        /// At most one device lock exists at a time; null means the device is free.
        /// </summary>
        private DeviceLock _DeviceLock;
        /// <summary>
        /// A pending StopCommunication operation that receives a new device lock once the current
        /// one is released.
        /// </summary>
        private ManualDtmOperation<DeviceLock> _InterceptDeviceLockForStopCommunicationOperation;

        #endregion

        #region Constructor

        public DatasetLockController([Inject] IDtmEnvironment environment)
            : base(environment)
        {
            _Dataset = DtmComponent.Dataset;

            _DatasetLockSyncObject = new object();
            _HasDatasetLock = false;
            _StartingTransaction = false;
            // DatasetModified is passed to CloseTransaction and reset to false only after a close
            // that does not throw.
            DatasetModified = false;

            _OpenTransactions = new List<DatasetTransactionMonitor>();
        }

        #endregion

        #region Properties

        public bool HasDatasetLock
        {
            get
            {
                lock (_DatasetLockSyncObject)
                    return _HasDatasetLock;
            }
        }

        public bool IsDeviceLocked
        {
            get
            {
                lock (_DeviceLockSyncObject)
                    return _DeviceLock != null;
            }
        }

        public bool IsDirectAccessActive
        {
            [DebuggerStepThrough]
            get
            {
                lock (_DeviceLockSyncObject)
                    return _DeviceLock?.IsDirectAccessLock ?? false;
            }
        }

        public bool DatasetModified { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The monitor starts as Started if the lock is already held, so it needs no notification;
        /// otherwise it starts Idle. The start attempt is waited on outside the lock, and if
        /// StartTransaction fails or grants no lock the monitor stays Idle, so callers check State
        /// as GetDeviceLock does.
        /// </summary>
        public IDatasetTransactionMonitor OpenDatasetTransactionMonitor(Action<DatasetTransactionState> stateChange = null)
        {
            DatasetTransactionMonitor monitor;
            lock (_DatasetLockSyncObject)
            {
                monitor = new DatasetTransactionMonitor(stateChange, _HasDatasetLock ? DatasetTransactionState.Started : DatasetTransactionState.Idle);
                _OpenTransactions.Add(monitor);
            }

            StartDatasetTransactionAsync().Wait();
            return monitor;
        }

        /// <summary>
        /// The removal is done under the lock and the close is waited on outside it. The dataset
        /// transaction is closed only when this was the last open monitor; a monitor that was never
        /// registered changes nothing in the list.
        /// </summary>
        public void CloseDatasetTransactionMonitor(IDatasetTransactionMonitor monitor)
        {
            if (monitor == null)
                throw new ArgumentNullException(nameof(monitor));

            var datasetTransactionMonitor = monitor as DatasetTransactionMonitor;
            if (datasetTransactionMonitor == null)
                throw new ArgumentException("The DatasetTransactionMonitor type is expected.", nameof(monitor));

            lock (_DatasetLockSyncObject)
            {
                _OpenTransactions.Remove(datasetTransactionMonitor);
            }

            CloseDatasetTransaction();
        }

        /// <summary>
        /// Only one interception may be pending at a time, else NotSupportedException is thrown. If
        /// the device is free, the operation gets a new StopCommunication lock at once; otherwise
        /// it stays pending until ReleaseDeviceLock of the current lock completes it.
        /// </summary>
        public void InterceptDeviceLockForStopCommunication(ManualDtmOperation<DeviceLock> operation)
        {
            lock (_DeviceLockSyncObject)
            {
                if (_InterceptDeviceLockForStopCommunicationOperation != null)
                    throw new NotSupportedException("DeviceLockAsyncOperaton is already set");

                _InterceptDeviceLockForStopCommunicationOperation = operation;
            }

            DeviceLock deviceLock = GetDeviceLock(DeviceLockContext.StopCommunication);
            if (deviceLock != null)
            {
                _InterceptDeviceLockForStopCommunicationOperation.SetResult(deviceLock);
                _InterceptDeviceLockForStopCommunicationOperation = null;
            }
        }

        /// <summary>
        /// Returns null when any device lock is already held. A placeholder lock without a monitor
        /// takes the slot under the lock, so concurrent callers see the device as taken while the
        /// transaction is opening. SensorStatus and DeviceHealth keep that placeholder with no
        /// transaction. For other contexts a monitor is opened: if it reaches Started, the
        /// placeholder is replaced by a lock that carries it; otherwise the monitor is closed, the
        /// slot is freed and null is returned.
        /// </summary>
        public DeviceLock GetDeviceLock(DeviceLockContext deviceLockContext)
        {
            lock (_DeviceLockSyncObject)
            {
                if (_DeviceLock != null)
                    return null;

                _DeviceLock = new DeviceLock(deviceLockContext, null);
            }

            //set no Transaction for the GDevice lock (is already locked by other one)
            if (deviceLockContext == DeviceLockContext.SensorStatus || deviceLockContext == DeviceLockContext.DeviceHealth)
                return _DeviceLock;

            var deviceTransactionMonitor = OpenDatasetTransactionMonitor();
            lock (_DeviceLockSyncObject)
            {
                if (deviceTransactionMonitor.State == DatasetTransactionState.Started)
                    _DeviceLock = new DeviceLock(deviceLockContext, deviceTransactionMonitor);
                else
                {
                    CloseDatasetTransactionMonitor(deviceTransactionMonitor);
                    _DeviceLock = null;
                }
                return _DeviceLock;
            }
        }

        /// <summary>
        /// Returns false if the given lock is not the current one. While an interception is
        /// pending, the slot is not cleared and is instead handed straight to a new
        /// StopCommunication lock, so no other caller can take the device in between. Example:
        /// holder A is released while a StopCommunication operation waits, so A's monitor is closed
        /// and the waiting operation then receives the new lock.
        /// </summary>
        public bool ReleaseDeviceLock(DeviceLock deviceLock)
        {
            lock (_DeviceLockSyncObject)
            {
                if (_DeviceLock != deviceLock)
                    return false;

                if (!IsDeviceLockInterceptionActive)
                    _DeviceLock = null;
            }

            if (deviceLock.TransactionMonitor != null)
                CloseDatasetTransactionMonitor(deviceLock.TransactionMonitor);

            CompleteInterceptDeviceLockForStopCommunicationOperation();

            return true;
        }

        /// <summary>
        /// Runs synchronously in the DatasetTransactionSync group. If the dataset lock is still
        /// held, it logs a warning and closes the transaction with true, where
        /// CloseDatasetTransaction passes DatasetModified.
        /// </summary>
        public override void Release()
        {
            Start("ReleaseDatasetLockController",
                ExG.Dataset.DatasetTransactionSync,
                context =>
                {
                    bool datasetCloseRequired;
                    lock (_DatasetLockSyncObject)
                    {
                        datasetCloseRequired = _HasDatasetLock;
                        _HasDatasetLock = false;
                    }

                    if (datasetCloseRequired)
                    {
                        Logger.LogWarning(this, "DatasetLockController is released without closing all DatasetTransactionMonitors");
                        _Dataset.CloseTransaction(true);
                    }
                })
                .Wait();

            base.Release();
        }

        /// <summary>
        /// When no dataset lock is held, it starts a new attempt so that monitors still open can
        /// get the lock; the attempt is not waited on.
        /// </summary>
        public void OnDatasetTransactionClosed()
        {
            lock (_DatasetLockSyncObject)
            {
                if (_HasDatasetLock)
                    return;
            }

            StartDatasetTransactionAsync();
        }

        /// <summary>
        /// The decision to start is made under the lock, while StartTransaction is called outside
        /// it. _StartingTransaction is cleared both after the call and on an exception. An
        /// exception is only logged, so a caller waiting on this operation does not see it, and a
        /// result that is not locked leaves the monitors Idle.
        /// </summary>
        private DtmOperation StartDatasetTransactionAsync()
        {
            return Start("StartDatasetTransaction",
                ExG.Dataset.DatasetTransactionSync,
                context =>
                {
                    bool startDatasetTransaction = false;
                    lock (_DatasetLockSyncObject)
                    {
                        if (!_HasDatasetLock && !_StartingTransaction && _OpenTransactions.Count > 0)
                        {
                            startDatasetTransaction = true;
                            _StartingTransaction = true;
                        }
                    }

                    if (!startDatasetTransaction)
                        return;

                    List<DatasetTransactionMonitor> monitors = null;
                    try
                    {
                        LockResult result = _Dataset.StartTransaction();
                        lock (_DatasetLockSyncObject)
                        {
                            _StartingTransaction = false;
                            if (result.IsLocked)
                            {
                                _HasDatasetLock = true;
                                // A snapshot of the monitors is taken so that their state-change
                                // callbacks run outside the lock.
                                monitors = new List<DatasetTransactionMonitor>(_OpenTransactions);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        lock (_DatasetLockSyncObject)
                            _StartingTransaction = false;

                        Logger.LogError(this, ex, "StartTransaction threw an exception. DatasetLock not acquired.");
                    }

                    if (monitors == null)
                        return;

                    foreach (DatasetTransactionMonitor monitor in monitors)
                    {
                        // ChangeState notifies only the monitors whose state actually differs, so
                        // monitors that were opened already Started are not notified again.
                        monitor.ChangeState(DatasetTransactionState.Started);
                    }
                });
        }

        /// <summary>
        /// Closes only when the lock is held and no monitor remains open. _HasDatasetLock is
        /// cleared before CloseTransaction is called, so if the close throws, the error is logged
        /// and the flag stays false.
        /// </summary>
        private void CloseDatasetTransaction()
        {
            Start("CloseDatasetTransaction",
                    ExG.Dataset.DatasetTransactionSync,
                    context =>
                    {
                        bool closeDatasetTransaction = false;
                        lock (_DatasetLockSyncObject)
                        {
                            if (_HasDatasetLock && _OpenTransactions.Count == 0)
                            {
                                closeDatasetTransaction = true;
                                _HasDatasetLock = false;
                            }
                        }

                        if (!closeDatasetTransaction)
                            return;

                        try
                        {
                            _Dataset.CloseTransaction(DatasetModified);
                            DatasetModified = false;
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(this, ex, "CloseTransaction threw an exception. Current DatasetState is unknown.");
                        }
                    })
                .Wait();
        }

        /// <summary>
        /// Does nothing unless an interception is pending and not yet completed; otherwise it
        /// stores a new StopCommunication lock without a monitor and completes the waiting
        /// operation with it.
        /// </summary>
        private void CompleteInterceptDeviceLockForStopCommunicationOperation()
        {
            if (!IsDeviceLockInterceptionActive)
                return;

            _DeviceLock = new DeviceLock(DeviceLockContext.StopCommunication, null);
            _InterceptDeviceLockForStopCommunicationOperation.SetResult(_DeviceLock);    //completes the StopCommunication-Operation
            _InterceptDeviceLockForStopCommunicationOperation = null;
        }

        /// <summary>
        /// True only when an interception operation is set and not completed; when none is set,
        /// null compared with false gives false.
        /// </summary>
        private bool IsDeviceLockInterceptionActive => _InterceptDeviceLockForStopCommunicationOperation?.IsCompleted == false;

        #endregion
    }
}
