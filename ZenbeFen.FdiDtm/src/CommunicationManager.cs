/*
 * Drives a DTM's connection to its device through a communication state machine and queued DTM
 * operations grouped by execution group. Opening device connection monitors triggers a go-online
 * chain: wait for a pending disconnect, connect, scan, check the device type, then start DMS
 * communication. Closing the last monitor arms a delayed disconnect, and an abort or transaction
 * timeout can start a timer-driven reconnect with growing intervals. A five-minute timer polls
 * device health and raises DeviceStatusChanged on changes. Upload and download run as an
 * eleven-step sequence sharing one settings object and the lock and monitor fields. Transactions
 * are sent one request at a time, with retries decided by the protocol provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.CommunicationManagement.Extensions;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement.Extensions;
using ZenbeFen.FdiDtm.DeviceModelManagement.Licensing.Extensions;
using ZenbeFen.FdiDtm.DatasetManagement;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FdiLayer.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.Infrastructure.LightInject;
using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Errors;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmServices;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Frame.AuditTrail;
using Fdt.Frame.Ui;
using System.Windows;

using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace ZenbeFen.FdiDtm
{
    partial class CommunicationManager:
        DtmServiceComponent, ICommunicationController, IHardwareInformation, INetworkData, IOnlineOperation, IPorts, IProcessData, ICommunicationProvider
    {
        ////////////////////////////////////////////////////////////////
        //  start fields section
        private readonly CommunicationStateMachine _CommunicationStateMachine;

        /// <summary>
        /// Dependencies are held lazily and resolved on first use through the properties further
        /// down, so constructing this object doesn't resolve them.
        /// </summary>
        private readonly Lazy<FunctionManager> _FunctionManager;
        private readonly Lazy<DeviceModelManager> _DeviceModelManager;
        private readonly Lazy<DatasetManager> _DatasetManager;
        private readonly Lazy<IDtmAuditTrail> _DtmAuditTrail;
        private readonly Lazy<DatasetLockController> _DatasetLockController;
        private readonly Lazy<ICommunicationProtocolProviderFactory> _CommunicationProtocolProviderFactory;

        /// <summary>
        /// In StayConnected mode StartCommunication opens a permanent monitor, which keeps the
        /// device connected. In any other mode the connection is only made while callers hold
        /// monitors open.
        /// </summary>
        private ConnectMode _OnlineConnectMode;
        /// <summary>
        /// The monitor opened for StayConnected mode; StopCommunication closes it and clears the
        /// field.
        /// </summary>
        private IDeviceConnectionMonitor _StayConnectedConnectionMonitor;
        /// <summary>
        /// Provider chosen by the active device type's protocol on first access. Release sets the
        /// field to null, so the CommunicationProtocolProvider property must not be read after
        /// Release.
        /// </summary>
        private Lazy<ICommunicationProtocolProvider> _CommunicationProtocolProvider;

        /// <summary>
        /// 25000 ms, so the connection is dropped 25 seconds after the last monitor closes unless a
        /// new demand cancels the delay first.
        /// </summary>
        private const int DefaultWaitBeforeAutoDisconnect = 25000;

        /// <summary>
        /// Reported to monitors while the DTM is offline or still going online; it is also reported
        /// again when reconnect attempts give up.
        /// </summary>
        private readonly Exception _DefaultDeviceConnectionException;

        /// <summary>
        /// True from the moment StartCommunicationAction enqueues the go-online chain until the
        /// StartDms continuation or a failure path clears it. While true,
        /// ConnectionEstablishRequired is false, so a second chain isn't enqueued. It is volatile
        /// because the callbacks that clear it run on other threads.
        /// </summary>
        private volatile bool _DeviceConnectionEstablishInProgress;

        /// <summary>
        /// Both values are only written through SetConnectFailedMembers, apart from the abort
        /// callback, and are read together by GetCurrentDeviceConnectionState.
        /// </summary>
        private Exception _LastDeviceConnectionException;
        private OfflineReason _OfflineReason;

        /// <summary>
        /// 5 * 60 * 1000 = 300000 ms, the five-minute due time and period of the device status
        /// poll.
        /// </summary>
        private readonly int _UpdateStatusInterval = 5*60*1000;

        /// <summary>
        /// Set once DMS communication has started, and checked by the start and stop DMS operations
        /// so that each skips a call that has nothing to do.
        /// </summary>
        internal volatile bool IsDmsStarted;

        /// <summary>
        /// One-shot timer armed by the DelayStopCommunication operation; when it fires,
        /// DisconnectDelayedCallback completes that operation.
        /// </summary>
        private readonly Timer _DisconnectDelayTimer;
        private ManualDtmOperation _DisconnectDelayOperation;

        /// <summary>
        /// Kept as a byte array because C# allows volatile on reference types but not on the Guid
        /// struct. It stays null until the first connect or abort, and the CommunicationReference
        /// getter can't convert null.
        /// </summary>
        private volatile byte[] _CommunicationReference;

        /// <summary>
        /// Open monitors; the set also serves as the lock object for creating and releasing the
        /// subscription sync operation.
        /// </summary>
        private readonly HashSet<DeviceConnectionMonitor> _DeviceConnectionMonitors;
        /// <summary>
        /// Operation parked in the SyncCreateSubscriptionOnline group from construction until DMS
        /// communication has started or Release runs. Its inline comment says it waits there until
        /// released.
        /// </summary>
        private ManualDtmOperation _SyncCreateSubscriptionOnlineOperation;
        /// <summary>
        /// Callbacks waiting for a connect attempt to reach a final state, keyed by delegate.
        /// Registering the same delegate twice before they run makes Dictionary.Add throw.
        /// </summary>
        private readonly Dictionary<Action<DeviceConnectionMonitor>, DeviceConnectionMonitor> _ConnectAttemptActions;

        /// <summary>
        /// Method path reported to the audit trail around explicit health status reads.
        /// </summary>
        public const string GetHealthStatusMethodNodePath = "/ActionSet/GetHealthStatus";

        private readonly Timer _UpdateDeviceStatusTimer;

        /// <summary>
        /// Last status flag reported through DeviceStatusChanged; null until the first successful
        /// poll, so that poll always raises the event.
        /// </summary>
        private StatusFlag? _LastDeviceStatus;

        private const int LockAcquireAttemptsMax = 10;
        /// <summary>
        /// Lock object for WithSubsequentWaitTransferDataSequenceOperation, so that each transfer
        /// operation and its wait operation are started as a pair.
        /// </summary>
        private readonly object _StartTransferDataSyncObject;
        /// <summary>
        /// Dataset lock taken in up/download step 2 and released in step 10; a single field is
        /// shared by the steps of the running sequence.
        /// </summary>
        private DeviceLock _DeviceLock;
        private Action _UpDownloadCancellationAction;
        /// <summary>
        /// Monitor opened in up/download step 3 and used by steps 4 and 9; step 10 closes it.
        /// </summary>
        private DeviceConnectionMonitor _UpDownloadConnectionStateMonitor;
        /// <summary>
        /// When set, each queued transaction step fails at once with
        /// _ReasonOfCancelUpDownloadDmsWorkaround, or with a generic "Upload/Download was
        /// cancelled" error if that reason is null. It is set by a cancel during a transfer or a
        /// timed-out transaction, and cleared on connect, disconnect and detach.
        /// </summary>
        private volatile bool _CancelUpDownloadDmsWorkaround;
        private Exception _ReasonOfCancelUpDownloadDmsWorkaround;
        //  end fields section
        ////////////////////////////////////////////////////////////////

        public CommunicationManager(
            [Inject] IDtmEnvironment environment,
            [Inject] Lazy<FunctionManager> functionManager,
            [Inject] Lazy<DeviceModelManager> deviceModelManager,
            [Inject] Lazy<DatasetManager> datasetManager,
            [Inject] Lazy<IDtmAuditTrail> dtmAuditTrail,
            [Inject] Lazy<DatasetLockController> datasetLockController,
            [Inject] Lazy<ICommunicationProtocolProviderFactory> communicationProtocolProviderFactory)
            : base(environment)
        {
            _FunctionManager = functionManager;
            _DeviceModelManager = deviceModelManager;
            _DatasetManager = datasetManager;
            _DtmAuditTrail = dtmAuditTrail;
            _DatasetLockController = datasetLockController;
            _DeviceConnectionMonitors = new HashSet<DeviceConnectionMonitor>();
            _ConnectAttemptActions = new Dictionary<Action<DeviceConnectionMonitor>, DeviceConnectionMonitor>();
            // Enqueued at construction so operations later queued in the
            // SyncCreateSubscriptionOnline group stay behind it until DMS communication has
            // started.
            EnqueueSyncCreateSubscriptionOnlineOperation();

            _CommunicationProtocolProviderFactory = communicationProtocolProviderFactory;
            // The provider lookup is deferred to first access; it uses ActiveDeviceType.Protocol
            // at that time.
            _CommunicationProtocolProvider = new Lazy<ICommunicationProtocolProvider>(() =>
                _CommunicationProtocolProviderFactory.Value.GetProvider(ActiveDeviceType.Protocol));
            // Network data comes from the same provider, and is resolved only when first needed.
            _NetworkData = new Lazy<INetworkData>(() => _CommunicationProtocolProvider.Value.NetworkData);

            _OnlineConnectMode = ConnectMode.AutoConnectOnDemand;
            _StayConnectedConnectionMonitor = null;

            _CommunicationStateMachine = new CommunicationStateMachine();

            _CommunicationReference = null;

            const string message = "The DTM is offline.\r\nPlease set the DTM online in the frame application.";
            _DefaultDeviceConnectionException = new FdtInvalidStateException(message.Loc(Alize));
            // Starts in the offline state with the default exception and an FdtOffline reason; the
            // monitor set is still empty here, so the notification this triggers reaches no one.
            SetConnectFailedMembers(_DefaultDeviceConnectionException, OfflineReasonType.FdtOffline);
            _DeviceConnectionEstablishInProgress = false;

            IsDmsStarted = false;
            _DisconnectDelayOperation = null;
            // Both timers are created disarmed (Infinite due time and period) and are only armed
            // by Change calls later.
            _DisconnectDelayTimer = new Timer(DisconnectDelayedCallback, this, Timeout.Infinite, Timeout.Infinite);
            WaitBeforeAutoDisconnect = DefaultWaitBeforeAutoDisconnect;

            _ReconnectTimer = new Timer(PerformReconnectCallback, this, Timeout.Infinite, Timeout.Infinite);
            _ReconnectionInProgress = false;
            _PerformReconnectOnAbort = false;
            // The reconnect backoff starts at its 5000 ms minimum.
            _ReconnectInterval = ReconnectionIntervalMinimum;

            _SupportedTransfers = SupportedTransfer.Download | SupportedTransfer.Upload;            

            _UpDownloadConnectionStateMonitor = null;
            _CancelUpDownloadDmsWorkaround = false;
            _ReasonOfCancelUpDownloadDmsWorkaround = null;
            _StartTransferDataSyncObject = new object();
            _DeviceLock = null;

            // The poll timer is also created disarmed; StartCommunication arms it.
            _UpdateDeviceStatusTimer = new Timer(UpdateDeviceStatusCallback, this, Timeout.Infinite, Timeout.Infinite);

            // Subscribing reads CommunicationProtocolProvider, which forces the lazy provider to
            // be created during construction, so the active device type must already be available
            // here.
            CommunicationProtocolProvider.ProcessDataChanged += CommunicationProtocolProvider_ProcessDataChanged;
        }

        public override void Release()
        {
            // The poll timer is stopped before it is disposed so no further status reads are
            // triggered.
            StopUpdateDeviceStatusTimer();
            _UpdateDeviceStatusTimer.Dispose();

            // The handler is only detached if the provider was created; without this check,
            // touching Value would create a provider just to unsubscribe.
            if (_CommunicationProtocolProvider?.IsValueCreated ?? false)
            {
                _CommunicationProtocolProvider.Value.ProcessDataChanged -= CommunicationProtocolProvider_ProcessDataChanged;
            }

            // Waits for queued DMS start and stop operations to finish before the provider they
            // may use is released.
            AsyncOperation.WaitAll(ExG.DeviceModelServices.StartStopCommunication);

            if (_CommunicationProtocolProvider?.IsValueCreated ?? false)
            {
                _CommunicationProtocolProvider.Value.Release();
            }
            _CommunicationProtocolProvider = null;

            // Completing the parked sync operation lets anything queued behind it in that group
            // run to its end before the base release.
            ReleaseSyncCreateSubscriptionOnlineOperation();

            base.Release();
        }

        ////////////////////////////////////////////////////////////////
        //  start communication manager commands section

        private void StartCommunication(ConnectMode onlineConnectMode)
        {
            // The state machine transition comes first. The mode is then stored,
            // reconnect-on-abort is disabled until a connection succeeds, monitors are told the
            // DTM is going online, and the backoff is reset. In StayConnected mode, opening the
            // monitor itself runs StartCommunicationAction; otherwise the action only connects if
            // callers already hold monitors open.
            _CommunicationStateMachine.DoTransition(CommunicationSignal.StartCommunication);

            _OnlineConnectMode = onlineConnectMode;            

            _PerformReconnectOnAbort = false;
            SetConnectFailedMembers(_DefaultDeviceConnectionException, OfflineReasonType.GoingOnline);
            ResetReconnectInterval();

            if (_OnlineConnectMode == ConnectMode.StayConnected)
            {
                _StayConnectedConnectionMonitor = OpenDeviceConnectionMonitor();
            }
            else
            {
                StartCommunicationAction();
            }

            FunctionManager.EnableOnlineFunctions();

            // Arms the five-minute device status poll; StopCommunication disarms it.
            StartUpdateDeviceStatusTimer();
        }

        private void StopCommunication(ManualDtmOperation context, IProgressConnector progress)
        {
            // The transition comes first, then the poll stops so no health read starts during
            // shutdown. The StayConnected monitor closes, and the disconnect sequence is enqueued,
            // which later completes the caller's context.
            _CommunicationStateMachine.DoTransition(CommunicationSignal.StopCommunication);

            StopUpdateDeviceStatusTimer();

            // Closing the StayConnected monitor schedules the delayed disconnect, but
            // StopCommunicationAction runs right after and its cancel step drops that delay again.
            if (_StayConnectedConnectionMonitor != null)
            {
                CloseDeviceConnectionMonitor(_StayConnectedConnectionMonitor);
                _StayConnectedConnectionMonitor = null;
            }

            StopCommunicationAction(context);

            // Online functions are disabled as soon as the sequence is enqueued, without waiting
            // for the disconnect to finish.
            FunctionManager.DisableOnlineFunctions();
        }

        private void GetPortInfo(ManualDtmOperation<PortInfo> dtmOperation)
        {
            CommunicationProtocolProvider.GetPortInfo(dtmOperation);
        }

        private void DeviceConnectionStateChanged()
        {
            // Monitors are notified before the provider gets its online flag; the flag is true
            // only in ConnectedOnline.
            TriggerAllDeviceConnectionStateMonitors();
            CommunicationProtocolProvider.SetOnlineState(_CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOnline);
        }        

        private DatasetLockController DatasetLockController => _DatasetLockController.Value;
        
        private FunctionManager FunctionManager => _FunctionManager.Value;

        private IDtmAuditTrail DtmAuditTrail => _DtmAuditTrail.Value;

        private DeviceModelManager DeviceModelManager => _DeviceModelManager.Value;

        private DatasetManager DatasetManager => _DatasetManager.Value;

        private Fdi.DeviceModelServices.Managed.IDeviceModelServices Dms => DeviceModelManager.Dms;

        private ICommunicationProtocolProvider CommunicationProtocolProvider => _CommunicationProtocolProvider.Value;

        private ITransactionsConverter TransactionsConverter => CommunicationProtocolProvider.TransactionsConverter;

        //  end communication manager commands
        ////////////////////////////////////////////////////////////////

        private bool ConnectionEstablishRequired => 
            !_DeviceConnectionEstablishInProgress 
            && _CommunicationStateMachine.CurrentState == CommunicationState.CommunicationEnabled
            && HasOpenDeviceConnections;

        /// <summary>
        /// Delay in milliseconds before an on-demand disconnect; it is read each time a
        /// DelayStopCommunication operation arms its timer, so a change affects the next delay.
        /// </summary>
        internal int WaitBeforeAutoDisconnect { get; set; }
        
        private void StartCommunicationAction()
        {
            // A new demand first drops any pending delayed disconnect and any reconnect wait, so
            // the connection is kept or re-established now.
            CancelStopCommunicationOnDemand();            
            StopReconnect();

            // ConnectionEstablishRequired holds only if no establish chain is running, the state
            // is CommunicationEnabled, and at least one monitor is open. Example:
            // StartCommunication in AutoConnectOnDemand mode with no monitors does nothing here
            // until OpenDeviceConnectionMonitor calls this again.
            if (ConnectionEstablishRequired)
            {
                _DeviceConnectionEstablishInProgress = true;
                SetConnectFailedMembers(_DefaultDeviceConnectionException, OfflineReasonType.GoingOnline);

                // Five operations go into GoOnline: wait for pending disconnects, connect, scan
                // with the preferred protocol, check the device identification, and start DMS. A
                // failing step force-cancels the rest of the group.
                DtmOperationExecutionGroup connectExecutionGroup = ExG.Communication.GoOnline;
                EnqueueWaitGoOfflineOperation(connectExecutionGroup);
                EnqueueConnectRequestOperation(connectExecutionGroup);
                DtmOperation<DeviceScanInfo> scanDeviceOperation = EnqueueScanDevicesOperation(connectExecutionGroup, 
                    CommunicationProtocolProvider.NetworkData.GetPreferredProtocol());
                EnqueueCheckDeviceIdentificationOperation(scanDeviceOperation, connectExecutionGroup);
                // The continuation runs whether the DMS start succeeded, failed or was cancelled.
                // It clears the in-progress flag, enables reconnect-on-abort and clears the
                // failure only on success, logs any recorded failure otherwise, and then publishes
                // the new state.
                EnqueueStartDmsCommunicationOperation(connectExecutionGroup).ContinueWith((startDmsOperation, _) =>
                {
                    _DeviceConnectionEstablishInProgress = false;
                    
                    if (startDmsOperation.IsCompletedSuccessful())
                    {
                        _PerformReconnectOnAbort = true;
                        SetConnectFailedMembers(null, null);                        
                    }
                    else if (_LastDeviceConnectionException != null)
                    {
                        Logger.LogWarning(this, _LastDeviceConnectionException, "Establishing the connection failed.");
                    }
                    else
                    {
                        Logger.LogWarning(this, "The connection was not established. No exception occurred.");
                    }

                    DeviceConnectionStateChanged();
                });
            }
            else
            {
                // Nothing needs establishing, so monitors are just given the current state. While
                // a chain is still running its continuation will publish instead, so nothing is
                // sent here.
                if (!_DeviceConnectionEstablishInProgress)
                {
                    DeviceConnectionStateChanged();
                }                
            }
        }

        private void StopCommunicationAction(ManualDtmOperation context)
        {
            // Three operations run in StopCommunicationSequence: obtain a device lock for
            // stopping, enqueue the GoOffline work and wait for it to drain, then report the
            // disconnect result and release the lock.
            StopReconnect();

            var deviceLockRequestOperation = StartManual<DeviceLock>(
                "StopCommunication.WaitDeviceLockRequest",
                ExG.Communication.StopCommunicationSequence,
                contextWaitDeviceLockRequest =>
                {
                    DatasetLockController.InterceptDeviceLockForStopCommunication(contextWaitDeviceLockRequest);
                });

            Start(
                "StopCommunication.CancelTransactionsAndDisconnect",
                ExG.Communication.StopCommunicationSequence,
                contextStopCommunication =>
            {
                // Online work is cancelled and any pending delayed disconnect is dropped before
                // DMS is stopped and the connection is released.
                CancelOnlineOperations();
                CancelStopCommunicationOnDemand();
                EnqueueStopDmsCommunicationOperation(ExG.Communication.GoOffline, DisableReason.Online);
                EnqueueWaitOnlineOperationsCancelled(ExG.Communication.GoOffline);
                var disconnectRequestOperation = EnqueueDisconnectRequestOperation(ExG.Communication.GoOffline);
                // Holds StopCommunicationSequence until every GoOffline operation enqueued above
                // has finished, so the next step can read the disconnect result.
                EnqueueWaitExecutionGroupEmptyOperation(ExG.Communication.StopCommunicationSequence, ExG.Communication.GoOffline);

                Start("StopCommunication.WaitDisconnectAndReleaseDeviceLock", ExG.Communication.StopCommunicationSequence, contextReleaseDeviceLock =>
                {
                    _DeviceConnectionEstablishInProgress = false;                    
                    SetConnectFailedMembers(_DefaultDeviceConnectionException, OfflineReasonType.FdtOffline);

                    Exception exception;
                    // The caller's context mirrors the disconnect outcome: completed on success,
                    // or failed with the disconnect's exception.
                    if (disconnectRequestOperation.TryGetResult(out exception))
                    {
                        context.SetCompletedWithStateWorkaround();
                    }
                    else
                    {
                        context.SetException(exception);
                    }

                    // The lock obtained by the first step of this sequence is released whatever
                    // the disconnect outcome was.
                    DatasetLockController.ReleaseDeviceLock(deviceLockRequestOperation.GetResult());

                    DeviceConnectionStateChanged();
                });
            });
        }

        private void EnqueueWaitGoOfflineOperation(DtmOperationExecutionGroup executionGroup)
        {
            Start(
                "WaitGoOffline",
                executionGroup,
                (context, cancellationToken) =>
            {
                // Blocks the GoOnline chain until every queued GoOffline and DelayedDisconnect
                // operation has finished, so the connect that follows never overlaps a disconnect
                // still in progress.
                AsyncOperation.WaitAll(ExG.Communication.GoOffline);
                AsyncOperation.WaitAll(ExG.Communication.DelayedDisconnect);                                          
            });
        }

        private void EnqueueConnectRequestOperation(DtmOperationExecutionGroup executionGroup)
        {
            StartManual(
                "DeviceConnectRequest",
                executionGroup,
                (context, cancellationToken) =>
            {
                // A go-online chain that was force-cancelled before this step ran ends here
                // without touching the device.
                if (cancellationToken.IsCancellationRequested)
                {
                    context.SetCancelled();
                    return;
                }

                // Sequential communication is switched on for the parent channel before the
                // connect request is sent.
                DtmComponent.ParentCommunicationChannel.UseSequentialCommunication = true;

                ConnectRequest connectRequest;
                try
                {
                    connectRequest = CommunicationProtocolProvider.NewConnectRequest(DtmComponent.RuntimeInformation.DtmSystemTag);
                }
                catch (Exception exception)
                {
                    Logger.LogError(this, exception, "NewConnectRequest call failed");
                    SetConnectFailedMembers(exception, OfflineReasonType.CommunicationErrors);
                    AsyncOperation.ForceCancelAll(executionGroup);                    
                    context.SetException(exception);
                    _DeviceConnectionEstablishInProgress = false;
                    return;
                }

                var communication = DtmComponent.ParentCommunicationChannel.Communication;
                // The state is checked again just before BeginConnect, because a stop or abort may
                // have changed it while this operation waited in its group.
                if (_CommunicationStateMachine.CurrentState != CommunicationState.CommunicationEnabled)
                {
                    CancelOnlineOperations();
                    throw new FdtInvalidStateException($"Cannot call BeginConnect as the state machine is currently in state ${_CommunicationStateMachine.CurrentState}");
                }
                Logger.LogInfo(this, $"BeginConnect(ProtocolId={connectRequest.ProtocolId}, DtmSystemTag={connectRequest.DtmSystemTag}");
                // OnAbortCallback is registered as this connection's abort handler, and the
                // completion lambda finishes the manual operation asynchronously.
                communication.BeginConnect(connectRequest, OnAbortCallback, null, contextHandle =>
                {
                    try
                    {
                        Logger.LogInfo(this, "EndConnect");
                        var connectResponse = communication.EndConnect(contextHandle);
                        // The reference returned by the frame is stored for transactions and the
                        // later disconnect request.
                        CommunicationReference = connectResponse.CommunicationReference;
                        
                        _CommunicationStateMachine.DoTransition(CommunicationSignal.Connect);

                        // Stale cancellation from a previous connection is cleared so the new
                        // connection's transactions aren't rejected at once.
                        _CancelUpDownloadDmsWorkaround = false;
                        _ReasonOfCancelUpDownloadDmsWorkaround = null;

                        context.SetCompletedWithStateWorkaround();
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(this, exception, "EndConnect call failed");
                        SetConnectFailedMembers(exception, OfflineReasonType.CommunicationErrors);
                        AsyncOperation.ForceCancelAll(executionGroup);
                        context.SetException(exception);
                        _DeviceConnectionEstablishInProgress = false;

                        // After a failed connect, StartReconnect only schedules a retry when
                        // reconnect-on-abort is enabled and a connection is still required.
                        StartReconnect();
                    }
                }, null);
            });
        }

        private void EnqueueCheckDeviceIdentificationOperation(DtmOperation<DeviceScanInfo> scanDeviceOperation, DtmOperationExecutionGroup executionGroup)
        {
            Start(
                "CheckDeviceIdentification",
                executionGroup,
                (context, cancellationToken) =>
            {
                // Continue is the default, so a scan result that passes the check without an
                // exception lets the chain go on.
                var result = DeviceTypeCheckResult.Continue;
                bool connectionAborted = false;
                try
                {
                    // Any exception from the scan result or from the provider's check is handled
                    // by the catch blocks below.
                    result = CommunicationProtocolProvider.GetDeviceTypeCheckResult(scanDeviceOperation.GetResult());
                }
                catch (FdtCommunicationErrorException communicationErrorException)
                {
                    Logger.LogError(this,
                        "Sorry but it was not possible to connect to the device because of communication error:{0}\"{1}\",{0}stack:{0}{2}",
                        Environment.NewLine, communicationErrorException.Message, communicationErrorException.StackTrace);

                    var message = string.Format("Sorry but it was not possible to connect to the device because of communication error:{0}\"{1}\"".Loc(Alize),
                        Environment.NewLine, communicationErrorException.Message);
                    SetConnectFailedMembers(new FdtCommunicationErrorException(message, communicationErrorException),OfflineReasonType.CommunicationErrors);
                    result = DeviceTypeCheckResult.Abort;

                }
                catch (FdtConnectionAbortedException fdtConnectionAbortedException)
                {
                    SetConnectFailedMembers(fdtConnectionAbortedException, OfflineReasonType.CommunicationErrors);
                    _CommunicationStateMachine.DoTransition(CommunicationSignal.AbortConnection);
                    connectionAborted = true;
                }
                catch (DtmDeviceTypeNotSupportedException deviceTypeNotSupportedException)
                {
                    SetConnectFailedMembers(
                        new FdtDeviceTypeNotSupportedException(deviceTypeNotSupportedException.Message, deviceTypeNotSupportedException),
                        OfflineReasonType.DeviceTypeCheckFailed,
                        deviceTypeNotSupportedException.IdentCheckDetails);
                    result = DeviceTypeCheckResult.Abort;
                }
                catch (Exception exception)
                {
                    SetConnectFailedMembers(exception, OfflineReasonType.CommunicationErrors);
                    result = DeviceTypeCheckResult.Abort;
                    connectionAborted = exception is DtmCommunicationTimeoutException;
                }
                finally
                {
                    // Runs in every case, so the frame always gets a check result unless the
                    // connection was aborted.
                    CompleteDeviceTypeCheckResult(result, connectionAborted);
                }
            });
        }

        /// <summary>
        /// Example: a thrown DtmCommunicationTimeoutException gives Abort with connectionAborted
        /// true, so only the online operations are cancelled. A mismatch gives
        /// ContinueWithDeviceTypeMismatch, which passes the check like Continue and is forwarded to
        /// the frame. Abort without a lost connection disables reconnect-on-abort, reports the
        /// result, cancels online work and disconnects.
        /// </summary>
        private void CompleteDeviceTypeCheckResult(DeviceTypeCheckResult deviceTypeCheckResult, bool connectionAborted)
        {
            if (connectionAborted)
            {
                CancelOnlineOperations();
            }
            else
            {
                // Once the device has answered, the backoff starts again from 5000 ms for any
                // later reconnect.
                ResetReconnectInterval();
                switch (deviceTypeCheckResult)
                {
                    case DeviceTypeCheckResult.Continue:
                    case DeviceTypeCheckResult.ContinueWithDeviceTypeMismatch:
                        _CommunicationStateMachine.DoTransition(CommunicationSignal.IdentCheckPass);
                        DtmComponent.ParentCommunicationChannel.Communication.SetDeviceTypeCheckResult(deviceTypeCheckResult);
                        break;
                    case DeviceTypeCheckResult.Abort:
                        // Reconnect-on-abort is turned off first, so the StartReconnect call made
                        // after this disconnect does nothing and a rejected device isn't
                        // reconnected.
                        _PerformReconnectOnAbort = false;
                        DtmComponent.ParentCommunicationChannel.Communication.SetDeviceTypeCheckResult(deviceTypeCheckResult);
                        CancelOnlineOperations();
                        EnqueueDisconnectRequestOperation(ExG.Communication.GoOffline);
                        break;
                    default:
                        throw new ArgumentException("Unhandled case " + deviceTypeCheckResult.ToString());
                }
            }
        }

        private ManualDtmOperation EnqueueStartDmsCommunicationOperation(DtmOperationExecutionGroup executionGroup)
        {
            return StartManual(
                "StartDmsCommunication",                
                executionGroup,
                (context, cancellationToken) =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    context.SetCancelled();
                    return;
                }

                // The DMS is started only once per start; if it is already running, this step
                // completes at once.
                if (!IsDmsStarted)
                {
                    try
                    {
                        // Completion is reported asynchronously. A failed DMS start records the
                        // error and cancels the rest of the go-online group, which also fails the
                        // operation that StartCommunicationAction continues on.
                        BeginStartDmsCommunication()
                            .ContinueWith((operation, previousOperation) =>
                            {
                                Exception exception;
                                if (operation.TryGetResult(out exception))
                                {
                                    context.SetCompletedWithStateWorkaround();                                    
                                }
                                else
                                {
                                    SetConnectFailedMembers(exception, OfflineReasonType.CommunicationErrors);
                                    AsyncOperation.ForceCancelAll(executionGroup);
                                    context.SetException(exception);
                                }
                            });
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(this, exception, "Error during StartDmsCommunication");
                        context.SetException(exception);
                        SetConnectFailedMembers(new FdtOperationFailedException("Exception occurred while starting the Fdi DeviceModelServices", exception), OfflineReasonType.CommunicationErrors);
                        AsyncOperation.ForceCancelAll(executionGroup);
                    }
                }
                else
                {
                    context.SetCompletedWithStateWorkaround();
                }
            });
        }

        private void CancelOnlineOperations()
        {
            //  Commands could be already in progress if they were triggered before IdentCheckPass but could not
            //  be enqueued because the implementation wait for command completion before enqueueing a command.
            //  Furthermore, if the command is waiting for command completion or already in progress it does not
            //  any longer react on cancel.
            //  Cancel online DMS commands before cancelling the connect command is necessary to ensure that
            //  the DMS commands partay might be a command in progess which blocks the group execution which is
            //  required for the unit tests.            
            AsyncOperation.ForceCancelAll(ExG.DeviceModelServices.Comm);
            AsyncOperation.ForceCancelAll(ExG.Communication.GoOnline);
            AsyncOperation.ForceCancelAll(ExG.Communication.DoOnline);
        }

        /// <summary>
        /// Waits until the DMS communication, GoOnline, DoOnline, up/download sequence and status
        /// read groups are all empty. Stop and abort therefore only go on once any running transfer
        /// or health read has ended.
        /// </summary>
        private void EnqueueWaitOnlineOperationsCancelled(DtmOperationExecutionGroup executionGroup)
        {
            Start(
                "WaitOnlineOperationsCancelled",
                executionGroup,
                context =>
                {
                    AsyncOperation.WaitAll(ExG.DeviceModelServices.Comm);
                    AsyncOperation.WaitAll(ExG.Communication.GoOnline);
                    AsyncOperation.WaitAll(ExG.Communication.DoOnline);
                    AsyncOperation.WaitAll(ExG.Communication.UpDownloadSequenceSync);
                    AsyncOperation.WaitAll(ExG.Communication.ReadDeviceStatus);
                },
                threadType: DtmOperationThreadType.DtmChangeState);                
        }

        private void EnqueueStopDmsCommunicationOperation(DtmOperationExecutionGroup executionGroup, DisableReason disableReason)
        {
            StartManual(
                "StopDmsCommunication",
                executionGroup,
                (context, cancellationToken) =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    context.SetCancelled();
                    return;
                }

                // Stopping is skipped when DMS communication isn't running. The operation
                // completes right after BeginStopDmsCommunication returns, without waiting for the
                // stop to finish.
                if (IsDmsStarted)
                {
                    try
                    {
                        BeginStopDmsCommunication(disableReason);
                        context.SetCompletedWithStateWorkaround();
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(this, exception, "Error during StopDmsCommunication");
                        context.SetException(exception);
                    }
                }
                else
                {
                    context.SetCompletedWithStateWorkaround();
                }
            });
        }

        private ManualDtmOperation EnqueueDisconnectRequestOperation(DtmOperationExecutionGroup executionGroup)
        {
            return StartManual(
                "PendingDisconnect",
                executionGroup,
                (disconnectContext, cancelToken) =>
            {
                if (cancelToken.IsCancellationRequested)
                {
                    disconnectContext.SetCancelled();
                    return;
                }
                
                // The Disconnect transition happens even when there is no connection to release.
                _CommunicationStateMachine.DoTransition(CommunicationSignal.Disconnect);

                // The field is checked before the property, because converting a null array to a
                // Guid would throw. Guid.Empty means the connection is already gone, set by an
                // abort or by an earlier EndDisconnect.
                if (_CommunicationReference != null && CommunicationReference != Guid.Empty)
                {
                    var disconnectRequest = CommunicationProtocolProvider.NewDisconnectRequest(CommunicationReference);
                    var communication = DtmComponent.ParentCommunicationChannel.Communication;
                    Logger.LogInfo(this, $"BeginDisconnect(CommunicationReference={disconnectRequest.CommunicationReference}");
                    communication.BeginDisconnect(disconnectRequest, null,
                        context =>
                        {
                            try
                            {
                                Logger.LogInfo(this, "EndDisconnect");
                                communication.EndDisconnect(context);
                                // The reference is cleared once the frame confirms the disconnect,
                                // so a second disconnect request completes without a frame call.
                                CommunicationReference = Guid.Empty;
                                CancelStopCommunicationOnDemand();

                                _CancelUpDownloadDmsWorkaround = false;
                                _ReasonOfCancelUpDownloadDmsWorkaround = null;
                            
                                // A reconnect is started only if reconnect-on-abort is enabled, no
                                // reconnect is running and a connection is still required. This is
                                // the path a transaction timeout takes back online.
                                StartReconnect();

                                disconnectContext.SetCompletedWithStateWorkaround();
                            }
                            catch (Exception exception)
                            {
                                Logger.LogError(this, exception, "Cannot stop communication");
                                disconnectContext.SetException(exception);
                            }
                        }, null);
                }
                else
                {
                    disconnectContext.SetCompletedWithStateWorkaround();
                }
            });
        }

        private void StopCommunicationOnDemand()
        {
            // Only a connected DTM needs the delayed disconnect; in any other state, closing the
            // last monitor changes nothing.
            if (_CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOnline
                || _CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOffline)
            {
                // Only one delay operation exists at a time; a second request while one is pending
                // keeps the original deadline.
                if (_DisconnectDelayOperation == null)
                {
                    _DisconnectDelayOperation = StartManual("DelayStopCommunication", ExG.Communication.DelayedDisconnect, (context, cancellationToken) =>
                    {
                        // Cancelling the delay disarms the timer and marks the operation
                        // cancelled, so OnDisconnectDelayOperationCompleted doesn't disconnect.
                        cancellationToken.SetCancelNotificationAction(() =>
                        {
                            IgnoreAndLogCancelException(context.Name, () =>
                            {
                                _DisconnectDelayTimer.Change(Timeout.Infinite, Timeout.Infinite);
                                context.SetCancelled();
                            });
                        });
                        // The timer fires once after WaitBeforeAutoDisconnect ms, 25000 by
                        // default, and then completes this operation.
                        _DisconnectDelayTimer.Change(WaitBeforeAutoDisconnect, Timeout.Infinite);
                    }, null, null, null, DtmOperationThreadType.DtmChangeState, null, true);
                    _DisconnectDelayOperation.ContinueWith(OnDisconnectDelayOperationCompleted);
                }
            }
        }

        /// <summary>
        /// The null check covers a timer tick that arrives after the operation was cleared.
        /// </summary>
        private void DisconnectDelayedCallback(object state)
        {
            _DisconnectDelayOperation?.SetCompletedWithStateWorkaround();            
        }

        private void CancelStopCommunicationOnDemand()
        {
            // Cancels every operation queued in DelayedDisconnect. It is used on a new demand,
            // when communication stops, on abort and after a disconnect.
            AsyncOperation.ForceCancelAll(ExG.Communication.DelayedDisconnect);
        }

        private void SetConnectFailedMembers(Exception exception, OfflineReasonType? offlineReasonType,
            IEnumerable<IdentCheckDetail> identCheckDetails = null)
        {
            // The exception is replaced on every call, including by null on success.
            _LastDeviceConnectionException = exception;

            // The reason type selects a localized explanation for monitors; null or an unlisted
            // type clears the reason. Example: SetConnectFailedMembers(null, null) after a
            // successful start leaves monitors with neither an exception nor an offline reason.
            if (offlineReasonType != null)
            {
                switch (offlineReasonType.Value)
                {
                    case OfflineReasonType.FdtOffline:
                        _OfflineReason = new OfflineReason(offlineReasonType.Value, 
                            "The DTM is offline.\r\n\r\nPlease set the DTM online in the frame application.".Loc(Alize));
                        break;
                    case OfflineReasonType.GoingOnline:
                        _OfflineReason = new OfflineReason(offlineReasonType.Value,
                            "Establishing the connection.\r\n\r\nPlease wait...".Loc(Alize));
                        break;
                    case OfflineReasonType.CommunicationErrors:
                        _OfflineReason = new OfflineReason(offlineReasonType.Value,
                            "Cannot communicate with the device.\r\n\r\nPlease check the device is connected and\r\nthe connection parameters are properly configured.".Loc(Alize));
                        break;
                    case OfflineReasonType.ConnectionAborted:
                        _OfflineReason = new OfflineReason(offlineReasonType.Value,
                            "The connection to the device was lost.\r\n\r\nAttempting to reconnect...".Loc(Alize));
                        break;
                    case OfflineReasonType.DeviceTypeCheckFailed:
                        // Only the device-type failure carries identification details for display.
                        _OfflineReason = new OfflineReason(offlineReasonType.Value,
                            "The DTM does not support the connected device.".Loc(Alize))
                        {
                            IdentCheckDetails = identCheckDetails,
                        };
                        break;
                    default:
                        _OfflineReason = null;
                        break;
                }                
            }
            else
            {
                _OfflineReason = null;
            }

            // Every change is pushed to monitors at once, and pending connect-attempt callbacks
            // run if the resulting state is final.
            TriggerAllDeviceConnectionStateMonitors();
        }

        private void OnAbortCallback(AbortMessage abortMessage)
        {
            // These updates run directly in the frame's callback, so the state is offline before
            // any queued operation sees it.
            CommunicationReference = Guid.Empty;
            _CommunicationStateMachine.DoTransition(CommunicationSignal.AbortConnection);
            _DeviceConnectionEstablishInProgress = false;

            // The Abort operation holds StartStopAbortSync until HandleAbort completes, so a start
            // or stop call queued meanwhile waits for the abort handling.
            var unused = StartManual("Abort", ExG.Communication.StartStopAbortSync, (context, cancellationToken) =>
            {
                DtmOperationExecutionGroup abortExecutionGroup = ExG.Communication.GoOffline;
                var abortMessageBuilder = new StringBuilder();
                // Each non-null detail adds "label cause", with a null label or cause becoming
                // empty. For example, a detail with label "Bus" and cause "timeout" gives "Bus
                // timeout".
                foreach (var abortDetail in abortMessage.Details)
                {
                    if (abortDetail != null)
                    {
                        abortMessageBuilder.AppendFormat("{0} {1}", abortDetail.DtmSystemGuiLabel ?? "", abortDetail.Cause ?? "");
                    }
                }
                var abortCause = abortMessageBuilder.ToString();
                SetConnectFailedMembers(new FdtConnectionAbortedException(abortCause), OfflineReasonType.ConnectionAborted);
                // Online work is cancelled and its groups are drained in GoOffline before
                // HandleAbort runs.
                CancelOnlineOperations();
                CancelStopCommunicationOnDemand();
                EnqueueWaitOnlineOperationsCancelled(abortExecutionGroup);
                EnqueueHandleAbortOperation(abortExecutionGroup, abortMessage)
                    .ContinueWith((operation, continuationContext) => context.SetCompletedWithStateWorkaround());
            });
        }

        private DtmOperation EnqueueHandleAbortOperation(DtmOperationExecutionGroup executionGroup, AbortMessage abortMessage)
        {
            // Runs only after the online groups have drained. It publishes the offline state and
            // then tries a reconnect, which StartReconnect gates.
            return Start("HandleAbort", executionGroup, context =>
            {
                DeviceConnectionStateChanged();
                StartReconnect();
            });
        }

        private Guid CommunicationReference
        {
            // The getter throws while the field is still null; callers such as the disconnect
            // request check the field first.
            get { return new Guid(_CommunicationReference); }
            // Stores the Guid's 16 bytes as a new array, so a single volatile write publishes the
            // new reference.
            set { _CommunicationReference = value.ToByteArray(); }
        }

        #region [IsOnline]
        /// <summary>
        /// True only in ConnectedOnline; ConnectedOffline counts as not online.
        /// </summary>
        public bool IsOnline => _CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOnline;
        #endregion

        #region [ICommunicationController]

        public IDeviceConnectionMonitor OpenDeviceConnectionMonitor(
            Action<IDeviceConnectionState> stateChange = null, Action<DeviceConnectionMonitor> connectAttemptFinished = null)
        {
            DeviceConnectionMonitor connectionMonitor;
            // The monitor is created and added under the set's lock because monitors are added and
            // removed from different threads.
            lock (_DeviceConnectionMonitors)
            {
                connectionMonitor = new DeviceConnectionMonitor(stateChange, this);
                _DeviceConnectionMonitors.Add(connectionMonitor);
            }

            // The new monitor gets the current state immediately, before any connect attempt it
            // triggers reports.
            connectionMonitor.ChangeState(GetCurrentDeviceConnectionState());
            AddConnectionAttemptFinishedAction(connectionMonitor, connectAttemptFinished);
            // Opening a monitor is what creates demand; this may start the go-online chain or
            // cancel a pending delayed disconnect.
            StartCommunicationAction();

            return connectionMonitor;
        }

        public void CloseDeviceConnectionMonitor(IDeviceConnectionMonitor monitor)
        {
            var deviceConnectionMonitor = monitor as DeviceConnectionMonitor;
            // Only monitors created here are accepted; any other implementation throws
            // ArgumentException.
            if (deviceConnectionMonitor == null)
            {
                throw new ArgumentException("Unknown IDeviceConnectionMonitor was given", nameof(monitor));
            }

            bool stopCommunication;
            lock (_DeviceConnectionMonitors)
            {
                _DeviceConnectionMonitors.Remove(deviceConnectionMonitor);
                // Count is read inside the lock so exactly the close that empties the set
                // schedules the delayed disconnect. Closing a monitor that is no longer in the set
                // leaves the count unchanged.
                stopCommunication = _DeviceConnectionMonitors.Count == 0;
            }
            if (stopCommunication)
            {
                StopCommunicationOnDemand();
            }
        }

        private void TriggerAllDeviceConnectionStateMonitors()
        {
            List<DeviceConnectionMonitor> connectionMonitors;
            lock (_DeviceConnectionMonitors)
            {
                // Monitors are notified from a copy outside the lock, so a callback that opens or
                // closes a monitor doesn't modify the set being enumerated.
                connectionMonitors = new List<DeviceConnectionMonitor>(_DeviceConnectionMonitors);
            }

            var connectionState = GetCurrentDeviceConnectionState();
            foreach (var connectionMonitor in connectionMonitors)
            {
                connectionMonitor.ChangeState(connectionState);
            }

            // A final state releases every waiting connect-attempt callback; an intermediate state
            // such as going online leaves them queued.
            if (connectionState.IsFinal())
                ExecuteAllConnectAttemptActions();
        }

        private DeviceConnectionState GetCurrentDeviceConnectionState()
        {
            // Every state other than ConnectedOnline reports Offline, together with the last
            // exception and reason.
            ConnectionState onlineState = ConnectionState.Offline;
            if (_CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOnline)
            {
                onlineState = ConnectionState.Online;
            }

            return new DeviceConnectionState(onlineState,
                _LastDeviceConnectionException,
                _OfflineReason);
        }

        private bool HasOpenDeviceConnections
        {
            get
            {
                bool result;
                lock (_DeviceConnectionMonitors)
                {
                    result = _DeviceConnectionMonitors.Count > 0;
                }
                return result;
            }
        }

        private void AddConnectionAttemptFinishedAction(DeviceConnectionMonitor connectionMonitor,
            Action<DeviceConnectionMonitor> connectAttemptFinished)
        {
            if (connectAttemptFinished != null)
            {
                // If the DTM is already online, the callback runs at once on this thread;
                // otherwise it waits for the next final state.
                if (_CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOnline)
                {
                    connectAttemptFinished.Invoke(connectionMonitor);
                }
                else
                {
                    lock (_ConnectAttemptActions)
                    {
                        _ConnectAttemptActions.Add(connectAttemptFinished, connectionMonitor);
                    }
                }
            }
        }

        private void ExecuteAllConnectAttemptActions()
        {
            Dictionary<Action<DeviceConnectionMonitor>, DeviceConnectionMonitor> actions;
            lock (_ConnectAttemptActions)
            {
                // Actions are copied and cleared under the lock and run outside it, so each runs
                // once, and an action may register a new one without deadlocking.
                actions = new Dictionary<Action<DeviceConnectionMonitor>, DeviceConnectionMonitor>(_ConnectAttemptActions);
                _ConnectAttemptActions.Clear();
            }
            foreach (var item in actions)
            {
                item.Key(item.Value);
            }
        }

        private void EnqueueSyncCreateSubscriptionOnlineOperation()
        {
            lock (_DeviceConnectionMonitors)
            {
                // Created at most once; Release or the DMS start clears it, and a new one is only
                // created by another call.
                if (_SyncCreateSubscriptionOnlineOperation == null)
                {
                    _SyncCreateSubscriptionOnlineOperation =
                        StartManual("SyncCreateSubscriptionOnlineOperation",
                                    ExG.DeviceModelServices.SyncCreateSubscriptionOnline,
                                    _ => { } /* just wait in this group until released */,
                                    initialStepHasToCompleteSynchronously: true);
                }
            }
        }

        private void ReleaseSyncCreateSubscriptionOnlineOperation()
        {
            lock (_DeviceConnectionMonitors)
            {
                if (_SyncCreateSubscriptionOnlineOperation != null)
                {
                    // Completing the operation releases whatever waits behind it in
                    // SyncCreateSubscriptionOnline. The null check lets both the DMS start and
                    // Release call this.
                    _SyncCreateSubscriptionOnlineOperation.SetCompletedWithStateWorkaround();
                    _SyncCreateSubscriptionOnlineOperation = null;
                }
            }
        }

        private void ReadDeviceStatus(
            IProgressConnector progressConnector,
            ManualDtmOperation<DeviceStatus> context,
            DtmOperationCancellationToken cancellationToken)
        {
            // A health read needs the DeviceHealth lock; if another holder has the device, the
            // read fails at once instead of waiting.
            var deviceLock = DatasetLockController.GetDeviceLock(DeviceLockContext.DeviceHealth);
            if (deviceLock == null)
            {
                context.SetException(new FdtInvalidStateException("Failed to get device lock"));
                return;
            }

            DtmAuditTrail.StartMethod(GetHealthStatusMethodNodePath, true);

            // The periodic poll is paused so it doesn't read the status at the same time as this
            // explicit request; the finally block below re-arms it.
            StopUpdateDeviceStatusTimer();
            var operationStartInvokeAction = StartReadDeviceStatus();

            // A cancel of the caller's read is forwarded to the underlying read operation.
            cancellationToken.SetCancelNotificationAction(() =>
                IgnoreAndLogCancelException(operationStartInvokeAction.Name, operationStartInvokeAction.Cancel));

            operationStartInvokeAction.ContinueWith((previousOperation, continuationContext) =>
            {
                try
                {
                    // The lock is released first in every outcome, then the audit trail is closed
                    // as Failed for a cancel, Completed for a result, or FailedException with the
                    // message for an error.
                    DatasetLockController.ReleaseDeviceLock(deviceLock);

                    if (previousOperation.IsCancelled)
                    {
                        IgnoreAndLogCancelException(context.Name, context.SetCancelled);
                        DtmAuditTrail.FinishMethod(
                            GetHealthStatusMethodNodePath,
                            true,
                            FunctionExecutionResultState.Failed,
                            null);
                        return;
                    }

                    DeviceStatus deviceStatus;
                    Exception exception;
                    if (previousOperation.TryGetResult(out deviceStatus, out exception))
                    {
                        context.SetResult(deviceStatus);
                        DtmAuditTrail.FinishMethod(GetHealthStatusMethodNodePath, true, FunctionExecutionResultState.Completed, null);
                    }
                    else
                    {
                        context.SetException(exception);
                        DtmAuditTrail.FinishMethod(
                            GetHealthStatusMethodNodePath,
                            true,
                            FunctionExecutionResultState.FailedException,
                            exception.Message);
                    }
                }
                finally
                {
                    StartUpdateDeviceStatusTimer();
                }
            });
        }

        private void UpdateDeviceStatusCallback(object state)
        {
            // Offline devices are skipped without touching the lock; the periodic timer simply
            // tries again on its next tick.
            if (GetCurrentDeviceConnectionState().IsOffline)
                // no need to read status from a device that is not connected
                return;

            // A busy device is skipped for this tick rather than waited for.
            var deviceLock = DatasetLockController.GetDeviceLock(DeviceLockContext.DeviceHealth);
            if (deviceLock == null)
            {
                return;
            }

            // Also called directly by up/download step 11. The timer is paused during the read and
            // re-armed in finally, which restarts the five-minute countdown from the end of this
            // read.
            StopUpdateDeviceStatusTimer();
            StartReadDeviceStatus().ContinueWith(
                (previousOperation, __) =>
                {
                    try
                    {
                        if (previousOperation.TryGetResult(out DeviceStatus status, out var _))
                        {
                            // The event is raised only when the flag differs from the last one
                            // reported. For example, polls returning A, A, B raise the event
                            // twice, for the first A and for B.
                            if (_LastDeviceStatus != status.StatusFlag)
                            {
                                _LastDeviceStatus = status.StatusFlag;
                                // The sender is identified by the DTM system tag, which the
                                // environment provides.
                                _DeviceStatusChanged?.Invoke(((IDtmServiceEnvironment)Env).DtmSystemTag, status);
                            }
                        }
                    }
                    finally
                    {
                        DatasetLockController.ReleaseDeviceLock(deviceLock);
                        StartUpdateDeviceStatusTimer();
                    }
                }
                );
        }

        private void StartUpdateDeviceStatusTimer()
        {
            // Both the due time and the period are 300000 ms, so the first poll comes five minutes
            // after arming; calling this again restarts that countdown.
            _UpdateDeviceStatusTimer.Change(_UpdateStatusInterval, _UpdateStatusInterval);
        }

        private void StopUpdateDeviceStatusTimer()
        {
            _UpdateDeviceStatusTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        #region [ICommunicationController]

        void ICommunicationController.StartCommunication(ConnectMode onlineConnectMode)
        {
            // The actual start runs queued in StartStopAbortSync, so this call returns before the
            // state changes and after any abort handling that is already queued.
            Start("StartCommunication", ExG.Communication.StartStopAbortSync, context =>
            {
                StartCommunication(onlineConnectMode);
            });
        }

        IAsyncResult ICommunicationController.BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The returned manual operation is completed by the final step of the stop sequence,
            // so EndStopCommunication waits for the disconnect.
            return StartManual("BeginStopCommunication", ExG.Communication.StartStopAbortSync, context =>
            {
                StopCommunication(context, new ProgressConnector(progress, asyncState));
            }, callback, asyncState);
        }

        void ICommunicationController.EndStopCommunication(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        #endregion [ICommunicationController]

        #endregion [ICommunicationController]

        #region [IHardwareInformation]

        IAsyncResult IHardwareInformation.BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The scan runs in StartStopAbortSync, so it is serialized with starting, stopping and
            // abort handling.
            return StartManual<DeviceScanInfo>(
                "BeginHardwareScan", ExG.Communication.StartStopAbortSync, (context, cancellationToken) =>
                {
                    HardwareScan(protocolId, new ProgressConnector(progress, asyncState), context, cancellationToken);
                }, callback, asyncState);
        }

        void IHardwareInformation.CancelHardwareScan(IAsyncResult asyncResult)
        {
            // Cancellation reaches HardwareScan through its token, which force-cancels the scan
            // group.
            DtmOperation.Cancel(asyncResult);
        }

        DeviceScanInfo IHardwareInformation.EndHardwareScan(IAsyncResult asyncResult)
        {
            return DtmOperation<DeviceScanInfo>.End(asyncResult);
        }

        #endregion [IHardwareInformation]

        #region [INetworkData]

        AddressInfo INetworkData.GetAddressInfo(Guid protocolId)
        {
            return NetworkData.GetAddressInfo(protocolId);
        }

        void INetworkData.SetAddressInfo(AddressInfo deviceAddresses)
        {
            // Changing the address while connected only logs a warning; the connection keeps the
            // old address until it reconnects.
            if (_CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOffline
                || _CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOnline)
            {
                Logger.LogWarning(this,
                    "The DTMs address was set while the DTM is online. To ensure that the new address is used reconnect the DTM.");
            }

            try
            {
                // The address is verified before it is stored, so invalid data never reaches the
                // network data.
                deviceAddresses.Verify();
                NetworkData.SetAddressInfo(deviceAddresses);
            }
            catch (Exception exception)
            {
                // It is possible that the GUI Method is disposed and therefore the Frame is unable to display
                // the error information to the user. Therefore, the assurance must be given that an error
                // message is displayed.
                DtmComponent.FrameApplication.FrameUi.ShowMessageBox(exception.Message, "Error setting Address",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                // The error is shown and then still rethrown to the frame.
                throw;
            }
        }

        NetworkDataInfo INetworkData.GetNetworkDataInfo(Guid protocolId)
        {
            return NetworkData.GetNetworkDataInfo(protocolId);
        }

        void INetworkData.SetNetworkData(NetworkData networkData)
        {
            if (_CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOffline
                || _CommunicationStateMachine.CurrentState == CommunicationState.ConnectedOnline)
            {
                Logger.LogWarning(this,
                    "The DTMs network data was set while the DTM is online. To ensure that the new network data is used reconnect the DTM.");
            }

            // Stored even while connected; as with the address, only a reconnect applies it.
            NetworkData.SetNetworkData(networkData);
        }

        /// <summary>
        /// Active protocols and the change events are passed straight through to the provider's
        /// network data.
        /// </summary>
        FdtList<BusCategory> INetworkData.ActiveProtocols
        {
            get { return NetworkData.ActiveProtocols; }
            set { NetworkData.ActiveProtocols = value; }
        }

        event AddressInfoChangedEventHandler INetworkData.AddressInfoChanged
        {
            add { NetworkData.AddressInfoChanged += value; }
            remove { NetworkData.AddressInfoChanged -= value; }
        }
        event NetworkDataInfoChangedEventHandler INetworkData.NetworkDataInfoChanged
        {
            add { NetworkData.NetworkDataInfoChanged += value; }
            remove { NetworkData.NetworkDataInfoChanged -= value; }
        }

        private INetworkData NetworkData => _NetworkData.Value;
        private readonly Lazy<INetworkData> _NetworkData;

        #endregion [INetworkData]

        #region [IOnlineOperation]

        IAsyncResult IOnlineOperation.BeginReadDataFromDevice(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The read operation is returned to the caller, and a wait operation queued after it
            // in UpDownloadCallSync completes only in step 10. The next read or write call
            // therefore waits for the previous sequence's locks to be released.
            return WithSubsequentWaitTransferDataSequenceOperation(manualWaitOperation => StartManual(
                "ReadDataFromDevice", ExG.Communication.UpDownloadCallSync, (context, cancellationToken) =>
            {
                ReadDataFromDevice(context, cancellationToken, new ProgressConnector(progress, asyncState), manualWaitOperation);
            }, callback, asyncState));
        }

        void IOnlineOperation.CancelReadDataFromDevice(IAsyncResult asyncResult)
        {
            // Cancelling reaches the sequence through its token; the lock-retry loop and the DMS
            // transfer react to it.
            DtmOperation.Cancel(asyncResult);
        }

        void IOnlineOperation.EndReadDataFromDevice(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        IAsyncResult IOnlineOperation.BeginWriteDataToDevice(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Same pairing as the read: the returned write operation plus a wait operation that
            // step 10 completes.
            return WithSubsequentWaitTransferDataSequenceOperation(manualWaitOperation => StartManual(
                "WriteDataToDevice", ExG.Communication.UpDownloadCallSync, (context, cancellationToken) =>
            {
                WriteDataToDevice(context, cancellationToken, new ProgressConnector(progress, asyncState), manualWaitOperation);
            }, callback, asyncState));
        }

        void IOnlineOperation.CancelWriteDataToDevice(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        void IOnlineOperation.EndWriteDataToDevice(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Both upload and download are offered; the value is fixed in the constructor.
        /// </summary>
        SupportedTransfer IOnlineOperation.SupportedTransfers => _SupportedTransfers;
        readonly SupportedTransfer _SupportedTransfers;

        IAsyncResult IOnlineOperation.BeginReadDeviceStatus(
            ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Explicit reads run in the ReadDeviceStatus group, which stop and abort drain before
            // disconnecting.
            return StartManual<DeviceStatus>(
                "BeginReadDeviceStatus",
                ExG.Communication.ReadDeviceStatus,
                (context, cancellationToken) =>
                {
                    ReadDeviceStatus(new ProgressConnector(progress, asyncState), context, cancellationToken);
                },
                callback,
                asyncState);
        }

        DeviceStatus IOnlineOperation.EndReadDeviceStatus(IAsyncResult asyncResult)
        {
            return DtmOperation<DeviceStatus>.End(asyncResult);
        }

        event DeviceStatusChangedEventHandler IOnlineOperation.DeviceStatusChanged
        {
            // Subscribers are stored in a private event, which the status poll raises.
            add => _DeviceStatusChanged += value;
            remove => _DeviceStatusChanged -= value;
        }

        private event DeviceStatusChangedEventHandler _DeviceStatusChanged;

        #endregion [IOnlineOperation]

        #region [IPorts]

        IAsyncResult IPorts.BeginGetPortInfo(AsyncCallback callback, object asyncState)
        {
            // The provider completes the operation it is given, possibly asynchronously.
            return StartManual<PortInfo>("BeginGetPortInfo", ExG.Exec, dtmOperation => GetPortInfo(dtmOperation), callback, asyncState);
        }

        PortInfo IPorts.EndGetPortInfo(IAsyncResult asyncResult)
        {
            return DtmOperation<PortInfo>.End(asyncResult);
        }

        #endregion [IPorts]

        #region [IProcessData]

        public IAsyncResult BeginGetProcessData(Guid protocolId, AsyncCallback callback, object asyncState)
        {
            // The provider call runs as the body of a result operation in ExG.Exec, and
            // EndGetProcessData returns its value.
            return Start<ProcessDataInfo>("GetProcessDataInfo", ExG.Exec, _ => CommunicationProtocolProvider.GetProcessDataInfo(protocolId), callback, asyncState);
        }

        public ProcessDataInfo EndGetProcessData(IAsyncResult handle)
        {
            return DtmOperation<ProcessDataInfo>.End(handle);
        }

        public void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked)
        {
            CommunicationProtocolProvider.SetIoSignalInfo(protocolId, id, frameApplicationTag, isLocked);
        }

        public event ProcessDataChangedEventHandler ProcessDataChanged;

        private void CommunicationProtocolProvider_ProcessDataChanged(
            Guid dtmSystemTag,
            Guid protocolId,
            FdtList<IdReference> changedIOSignalInfos)
        {
            // Passes the provider's notification on with the same arguments.
            ProcessDataChanged?.Invoke(dtmSystemTag, protocolId, changedIOSignalInfos);
        }

        #endregion [IProcessData]


        #region [Reconnect]

        internal bool ReconnectInProgress => _ReconnectionInProgress;

        /// <summary>
        /// Backoff: the first wait is 5000 ms, each wait is 1.5 times the previous, and 60000 ms is
        /// the cap at which reconnecting gives up.
        /// </summary>
        public const int ReconnectionIntervalMinimum = 5000;
        private const int ReconnectionIntervalMaximum = 60000;
        private const float ReconnectionIntervalMultiplier = 1.5f;
        private int _ReconnectInterval;
        private readonly Timer _ReconnectTimer;
        private volatile bool _ReconnectionInProgress;
        private ManualDtmOperation _ReconnectOperation;
        /// <summary>
        /// Enabled only after a successful DMS start or a transaction timeout, and disabled by
        /// StartCommunication and a rejected device type, so only an established connection is
        /// re-established.
        /// </summary>
        private volatile bool _PerformReconnectOnAbort;
        
        private void StartReconnect()
        {
            // Nothing happens while a reconnect is already running, when reconnect-on-abort is
            // off, or when no connection is required any longer, for example after the last
            // monitor closed.
            if (_ReconnectionInProgress
                || !_PerformReconnectOnAbort
                || !ConnectionEstablishRequired)
            {
                return;
            }
            _ReconnectOperation = StartManual("ReconnectOperation", ExG.Communication.AbortAndReconnect,
                (context, cancellationToken) =>
            {
                // Starting at 5000 ms, the waits are 5000, 7500, 11250, 16875, 25312, 37968 and
                // 56952 ms. The interval then reaches the 60000 cap, and the next pass gives up
                // and reports communication errors.
                _ReconnectionInProgress = true;
                                
                if (_ReconnectInterval < ReconnectionIntervalMaximum)
                {
                    StartReconnectTimer();
                }
                else
                {
                    StopReconnect();
                    SetConnectFailedMembers(_DefaultDeviceConnectionException, OfflineReasonType.CommunicationErrors);
                }
            }, null, null, null, null, null, true);

            // A cancelled reconnect, from StopReconnect, does nothing. Otherwise the timer has
            // fired, and the timer is disarmed before StartCommunicationAction enqueues a new
            // connect if one is still required.
            _ReconnectOperation.ContinueWith((previous, continuationContext) =>
            {
                if(_ReconnectOperation.IsCancelled)
                    return;

                StopReconnectTimer();
                StartCommunicationAction();
            });
        }

        private void PerformReconnectCallback(object state)
        {
            try
            {
                // A tick that arrives after the operation finished is ignored, and exceptions are
                // logged instead of escaping the thread-pool timer callback.
                if(!_ReconnectOperation.IsCompleted)
                    _ReconnectOperation.SetCompletedWithStateWorkaround();
            }
            catch (Exception exception)
            {
                Logger.LogWarning(this, exception, "An exception occurred when completing the reconnect operation.");
            }
        }

        private void StopReconnect()
        {            
            // StopReconnect does nothing unless a reconnect operation has set the in-progress
            // flag.
            if (!_ReconnectionInProgress)
                return;
            
            _ReconnectionInProgress = false;
            StopReconnectTimer();

            // All operations in AbortAndReconnect are cancelled, and then the current reconnect
            // operation itself, if it hasn't completed.
            AsyncOperation.CancelAll(groupName => 
                groupName == ExG.Communication.AbortAndReconnect.Name);

            if(_ReconnectOperation.IsCompleted) return;

            IgnoreAndLogCancelException(_ReconnectOperation.Name, _ReconnectOperation.SetCancelled);
        }

        private void ResetReconnectInterval()
        {
            _ReconnectInterval = ReconnectionIntervalMinimum;
        }

        private void StopReconnectTimer()
        {
            _ReconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void StartReconnectTimer()
        {
            // The timer is armed with the current interval before it grows. For example, 16875 ms
            // is armed, then the interval becomes 25312 (25312.5 truncated), and 56952 grows to
            // 85428, which is capped at 60000.
            _ReconnectTimer.Change(_ReconnectInterval, Timeout.Infinite); 
            _ReconnectInterval = (int)(_ReconnectInterval * ReconnectionIntervalMultiplier);
            _ReconnectInterval = Math.Min(_ReconnectInterval, ReconnectionIntervalMaximum);
        }

        #endregion [Reconnect]

        ////////////////////////////////////////////////////////////////
        //  methods section

        #region [ TransferDeviceDataSequence ]

        private void ReadDataFromDevice(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken,
            IProgressConnector progressConnector, ManualDtmOperation waitOperation)
        {
            // Upload settings: the data lands in the offline root under the upload parameter
            // filter with the Upload lock context. Step 6 reads OfflineRoot to choose the upload
            // event order, and step 11 uses it to skip the status refresh.
            var fdiUpDownloadDialog = new FdiUpDownloadDialog(progressConnector, ((IDtmServiceEnvironment)Env).Logger, ((IDtmServiceEnvironment)Env).Localizer);

            var settings = new TransferDeviceDataSequenceSettings<UploadResult>
            {
                Context = context,
                CancellationToken = cancellationToken,
                ProgressConnector = progressConnector,
                WaitTransferDataSequenceOperation = waitOperation,

                FdiUpDownloadDialog = fdiUpDownloadDialog,
                AuditTrailStartAction = DtmAuditTrail.StartUpload,
                AuditTrailFinishAction = DtmAuditTrail.FinishUpload,
                PersistenceEditContext = EditContext.OfflineRoot,
                PersistenceParameterFilter = ParameterFilter.IUpload,
                DeviceLockContext = DeviceLockContext.Upload,
                OperationName = "Upload",
                LocalizedOperationTitle = "Read data from device".Loc(Alize),
                LocalizedNotLicensedError = "Read data from device failed as device type is not licensed.".Loc(Alize),
                LocalizedModalFunctionRunningError = "Read data from device failed because a modal function is running. Please try again later.".Loc(Alize),
                LocalizedDatasetNotLockedError = "Read data from device failed because the device could not be locked. Please try again later.".Loc(Alize),
                LocalizedSuccessResult = "Read data from device succeeded".Loc(Alize),
                LocalizedFailResult = "Read data from device failed".Loc(Alize),
                EnqueueDmsDataTransferOperationFunc = () => JustForAnalyzerGetResult(Dms.StartUpload(this, fdiUpDownloadDialog))
            };

            // Only enqueues the steps; the caller's context is completed later by step 9.
            EnqueueTransferDeviceDataSequence(settings);
        }
        private void WriteDataToDevice(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken,
            IProgressConnector progressConnector,  ManualDtmOperation waitOperation)
        {
            // Download settings: the online root with the download filter and the Download lock
            // context. OnlineRoot makes step 11 refresh the device status after a successful
            // write.
            var fdiUpDownloadDialog = new FdiUpDownloadDialog(progressConnector, ((IDtmServiceEnvironment)Env).Logger, ((IDtmServiceEnvironment)Env).Localizer);

            var settings = new TransferDeviceDataSequenceSettings<DownloadResult>
            {
                Context = context,
                CancellationToken = cancellationToken,
                ProgressConnector = progressConnector,
                WaitTransferDataSequenceOperation = waitOperation,

                FdiUpDownloadDialog = fdiUpDownloadDialog,
                AuditTrailStartAction = DtmAuditTrail.StartDownload,
                AuditTrailFinishAction = DtmAuditTrail.FinishDownload,
                PersistenceEditContext = EditContext.OnlineRoot,
                PersistenceParameterFilter = ParameterFilter.IDownload,
                DeviceLockContext = DeviceLockContext.Download,
                OperationName = "Download",
                LocalizedOperationTitle = "Write Data to device".Loc(Alize),
                LocalizedNotLicensedError = "Write data to device failed as device type is not licensed.".Loc(Alize),
                LocalizedModalFunctionRunningError = "Write data to device failed because a modal function is running. Please try again later.".Loc(Alize),
                LocalizedDatasetNotLockedError = "Write data to device failed because the device could not be locked. Please try again later.".Loc(Alize),
                LocalizedSuccessResult = "Write data to device succeeded".Loc(Alize),
                LocalizedFailResult = "Write data to device failed".Loc(Alize),
                EnqueueDmsDataTransferOperationFunc = () => JustForAnalyzerGetResult(Dms.StartDownload(this, fdiUpDownloadDialog))
            };

            EnqueueTransferDeviceDataSequence(settings);
        }

        private void EnqueueTransferDeviceDataSequence<TDmsOperationResult>(TransferDeviceDataSequenceSettings<TDmsOperationResult> settings)
        {
            // All eleven steps are enqueued immediately in UpDownloadSequenceSync, and later steps
            // read earlier operations' outcomes. Steps 6 to 11 treat a thrown or cancelled
            // transfer as Failed, so audit, message, completion and lock release still happen.
            Start("[" + settings.OperationName + " Step 1/11] AuditTrail Start",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    settings.AuditTrailStartAction.Invoke();
                });

            // Step 2 throws on failure; steps 3 and 10 wait on it, so its failure stops the
            // sequence's monitor and lock work.
            var checkLicenseAndGetLocksOperation = Start("[" + settings.OperationName + " Step 2/11] Check License + Get GUI and Dataset Locks",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    CheckLicenseAndGetLocks(settings);
                });

            // Step 3 is manual, because it completes only when the connect attempt triggered by
            // the new monitor has finished.
            var openConnectionMonitorOperation = StartManual("[" + settings.OperationName + " Step 3/11] Open ConnectionState Monitor",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    OpenConnectionMonitor(context, settings, checkLicenseAndGetLocksOperation);
                });

            // Step 4 produces the UploadDownloadResult that steps 5 to 11 read.
            var dmsTransferDataOperation = StartManual<UploadDownloadResult>("[" + settings.OperationName + " Step 4/11] DMS Perform " + settings.OperationName,
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    DmsTransferData(context, settings, openConnectionMonitorOperation);
                });

            // Step 5 runs after the transfer and reports its own completion; step 6 checks whether
            // it succeeded.
            var updatePersistenceOperation = StartManual("[" + settings.OperationName + " Step 5/11] Update Persistence",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    UpdatePersistence(context, settings, dmsTransferDataOperation);
                });

            Start("[" + settings.OperationName + " Step 6/11] Fire DataSynchronized Events",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    FireDataSynchronizedEvents(settings, dmsTransferDataOperation, updatePersistenceOperation);
                });

            Start("[" + settings.OperationName + " Step 7/11] AuditTrail Finish",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    FinishAuditTrail(settings, dmsTransferDataOperation);
                });

            Start("[" + settings.OperationName + " Step 8/11] Show Result MessageBox",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    ShowMessageBox(settings, dmsTransferDataOperation);
                });

            Start("[" + settings.OperationName + " Step 9/11] Finish FDT Operation",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    CompleteTransferData(settings, dmsTransferDataOperation);
                });

            // Step 10 always completes the wait operation, which frees UpDownloadCallSync for the
            // next read or write call.
            Start("[" + settings.OperationName + " Step 10/11] Release Locks",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    ReleaseLocks(settings, checkLicenseAndGetLocksOperation);
                });

            Start("[" + settings.OperationName + " Step 11/11] Update Device Status",
                ExG.Communication.UpDownloadSequenceSync,
                context =>
                {
                    UpdateDeviceStatus(settings, dmsTransferDataOperation);
                });
        }

        private void OpenConnectionMonitor<TDmsOperationResult>(ManualDtmOperation context, TransferDeviceDataSequenceSettings<TDmsOperationResult> settings, DtmOperation checkLicenseAndGetLocksOperation)
        {
            // A cancel requested before this step runs fails the step before any monitor is
            // opened.
            settings.CancellationToken.ThrowIfCancellationRequested();

            // Wait rethrows step 2's failure, so no monitor is opened when the license or lock
            // check failed.
            checkLicenseAndGetLocksOperation.Wait();

            // The callback runs at once if the DTM is already online, or else when this monitor's
            // connect attempt reaches a final state. It stores the monitor for steps 4, 9 and 10.
            OpenDeviceConnectionMonitor(null, monitor =>
            {
                _UpDownloadConnectionStateMonitor = monitor;

                //for some reasons, if we try to end the operation as planned, this blocks DMS and other dtms and
                //the operation is dying, hence we have to use a manual operation
                context.SetCompletedWithStateWorkaround();
            });
        }

        private void CheckLicenseAndGetLocks<TDmsOperationResult>(TransferDeviceDataSequenceSettings<TDmsOperationResult> settings)
        {
            // A cancel that arrives before step 2 starts fails it before any lock is taken.
            settings.CancellationToken.ThrowIfCancellationRequested();

            // The license is checked before the GUI lock is incremented, so this failure leaves
            // nothing to undo.
            if (DeviceModelManager.UpdateActiveLicenseType().IsNotLicensed())
            {
                throw new FdtOperationFailedException(settings.LocalizedNotLicensedError);
            }

            // The GUI lock is incremented here and decremented on each failure path below or by
            // step 10 after success.
            FunctionManager.GuiLock.Increment();

            // A modal function that is already open blocks the transfer; the GUI lock is
            // decremented first, then the user is told, then the step throws.
            if (FunctionManager.AnyModalWindowOpened())
            {
                FunctionManager.GuiLock.Decrement();

                DtmComponent.FrameApplication.FrameUi.ShowMessageBox(
                    settings.LocalizedModalFunctionRunningError,
                    settings.LocalizedOperationTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                throw new FdtOperationFailedException(settings.LocalizedModalFunctionRunningError);    
            }

            // Lock the dataset and ensure the following:
            // Event DeviceDatasetLocked is triggered once only.
            // Synchronisation state updates are made by the DTMs own asynchronous BeginUpload/BeginDownload calls.
            //   And not by an event that is triggered by FDI PackageHost.
            // As FDI PackageHost triggers DeviceDatasetLocked not only when it is locked by the DTM
            //   but also when it is locked by another device type check and repair function.
            //   DeviceDatasetLockedNotification triggers in this case
            //   DatasetManager.DeviceDatasetLocked and this leads to an exception.

            var attempts = 0;
            while (true)
            {
                // With LockAcquireAttemptsMax at 10, passes one to nine each try GetDeviceLock and
                // pause up to one second, and the tenth pass throws.
                settings.ProgressConnector.Update(ProgressNotificationLevel.Information, "Try to lock the dataset.".Loc(Alize));

                attempts++;
                // See LockAcquireAttemptsMax. Reaching the limit decrements the GUI lock before
                // throwing, because ReleaseLocks in step 10 stops at its Wait, which rethrows
                // this.
                if (attempts >= LockAcquireAttemptsMax)
                {
                    Logger.LogWarning(this, $"GetDeviceLock failed to get '{LockAcquireAttemptsMax}' times. Abort '{settings.DeviceLockContext}' operation.");
                    DtmComponent.FrameApplication.FrameUi.ShowMessageBox(
                        settings.LocalizedDatasetNotLockedError,
                        settings.LocalizedOperationTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    FunctionManager.GuiLock.Decrement();
                    throw new FdtLockDatasetException(settings.LocalizedDatasetNotLockedError);
                }
                
                // The lock is kept in the shared field so step 10 can release it.
                _DeviceLock = DatasetLockController.GetDeviceLock(settings.DeviceLockContext);

                if (_DeviceLock != null)
                {
                    break;
                }

                Logger.LogWarning(this, $"GetDeviceLock returned null for context {settings.DeviceLockContext}");
                settings.ProgressConnector.Update(ProgressNotificationLevel.Warning, "Wait for the dataset to be released.".Loc(Alize));

                // lock could not be aquired so wait one second before attempting again
                if (settings.WaitCancellationTokenSignaled(1000))
                {
                    FunctionManager.GuiLock.Decrement();

                    settings.CancellationToken.ThrowIfCancellationRequested();
                }
            }
        }

        private void DmsTransferData<TDmsOperationResult>(ManualDtmOperation<UploadDownloadResult> context, TransferDeviceDataSequenceSettings<TDmsOperationResult> settings, DtmOperation openConnectionMonitorOperation)
        {
            // A cancel requested before step 4 starts fails it before any DMS work.
            settings.CancellationToken.ThrowIfCancellationRequested();

            // Wait rethrows a failure of step 3; otherwise the monitor set in step 3's callback is
            // available here.
            openConnectionMonitorOperation.Wait();
            // If the connect attempt ended offline, the user sees the failure text and the offline
            // reason, and the step fails with the monitor's connection exception. No DMS call is
            // made.
            if (_UpDownloadConnectionStateMonitor.State.IsOffline)
            {
                var connectionError = GetOfflineReasonErrorMessage();

                // If there is no offline reason, the second line of the message is empty.
                var message = string.Format(CultureInfo.InvariantCulture, "{0}\r\n{1}", settings.LocalizedFailResult, connectionError);
                DtmComponent.FrameApplication.FrameUi.ShowMessageBox(
                    message,
                    settings.LocalizedOperationTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                context.SetException(_UpDownloadConnectionStateMonitor.State.ConnectionException);
                return;
            }

            // Cancellation is attached before the DMS transfer starts, so a cancel during the
            // transfer sets _CancelUpDownloadDmsWorkaround and the transfer's next transaction
            // fails.
            AttachUpDownloadCancellation(settings);
            settings.EnqueueDmsDataTransferOperationFunc.Invoke().ContinueWith(
                (previousOperation, continuationContext) =>
                {
                    DetachUpDownloadCancellation(settings); // important: cancellation and cancelAll race condition in test

                    TDmsOperationResult operationResult;
                    Exception operationException;
                    // A DMS operation that succeeds can still map to Failed. If the dialog
                    // collected errors the result is Failed, warnings alone give
                    // SuccessWithWarnings, and otherwise it is Success. A DMS exception fails this
                    // step with that exception.
                    if (previousOperation.TryGetResult(out operationResult, out operationException))
                    {
                        if (settings.FdiUpDownloadDialog.AreErrorsPresent)
                        {
                            context.SetResult(UploadDownloadResult.Failed);
                        }
                        else if (settings.FdiUpDownloadDialog.AreWarningsPresent)
                        {
                            context.SetResult(UploadDownloadResult.SuccessWithWarnings);
                        }
                        else
                        {
                            context.SetResult(UploadDownloadResult.Success);
                        }
                    }
                    else
                    {
                        context.SetException(operationException);
                    }
                });
        }

        private void ReleaseLocks<TDmsOperationResult>(TransferDeviceDataSequenceSettings<TDmsOperationResult> settings, DtmOperation checkLicenseAndGetLocksOperation)
        {
            try
            {
                // If step 2 failed, Wait rethrows here and the releases are skipped; step 2
                // already undid its GUI lock on those paths, and the finally still frees the call
                // group.
                checkLicenseAndGetLocksOperation.Wait();

                // The monitor and lock are each released only if they were taken, and their fields
                // are cleared for the next sequence.
                if (_UpDownloadConnectionStateMonitor != null)
                {
                    CloseDeviceConnectionMonitor(_UpDownloadConnectionStateMonitor);
                    _UpDownloadConnectionStateMonitor = null;
                }
                if (_DeviceLock != null)
                {
                    DatasetLockController.ReleaseDeviceLock(_DeviceLock);
                    _DeviceLock = null;
                }
                FunctionManager.GuiLock.Decrement();
            }
            finally
            {
                // Completing the wait operation lets the next queued read or write call start.
                settings.WaitTransferDataSequenceOperation.SetCompletedWithStateWorkaround();
            }
        }

        private void UpdateDeviceStatus<TDmsOperationResult>(TransferDeviceDataSequenceSettings<TDmsOperationResult> settings, ManualDtmOperation<UploadDownloadResult> dmsTransferDataOperation)
        {
            var transferResult = dmsTransferDataOperation.GetResultOrDefault(UploadDownloadResult.Failed);
            // Only a download into the online root that succeeded triggers an immediate status
            // read; an upload or a failed download waits for the normal poll.
            if (settings.PersistenceEditContext == EditContext.OnlineRoot)
            {
                switch (transferResult)
                {
                    case UploadDownloadResult.SuccessWithWarnings:
                    case UploadDownloadResult.Success:
                        UpdateDeviceStatusCallback(this);
                        break;
                }
            }
        }

        private void AttachUpDownloadCancellation(TransferDeviceDataSequenceSettings settings)
        {
            // Subscribes first, then copies the current cancel state into the flag, so a cancel
            // requested before subscribing is not missed.
            settings.CancellationRequested += OnUpDownloadCancellation;

            //Workaround DtmOperationCancellationToken SynchronizationContext problem
            _CancelUpDownloadDmsWorkaround = settings.CancellationToken.IsCancellationRequested;
        }

        private void OnUpDownloadCancellation(object sender, EventArgs args)
        {
            // Any running or later transaction step then fails at once, which ends the DMS
            // transfer.
            _CancelUpDownloadDmsWorkaround = true;
        }

        private void DetachUpDownloadCancellation(TransferDeviceDataSequenceSettings settings)
        {
            // Unsubscribes and clears the flag and its reason, so transactions after this transfer
            // aren't rejected.
            settings.CancellationRequested -= OnUpDownloadCancellation;

            _CancelUpDownloadDmsWorkaround = false;
            _ReasonOfCancelUpDownloadDmsWorkaround = null;
        }

        private string GetOfflineReasonErrorMessage()
        {
            var result = (string)null;
            // Normally the reason's details are used. For a failed device-type check, the
            // exception message is used instead, which carries the unsupported-type text.
            var offlineReason = _UpDownloadConnectionStateMonitor.State.OfflineReason;
            if (offlineReason != null)
            {
                result = offlineReason.Details;
                if (offlineReason.ReasonType == OfflineReasonType.DeviceTypeCheckFailed)
                {
                    result = _UpDownloadConnectionStateMonitor.State.ConnectionException.Message;
                }
            }

            return result;
        }

        private void FireDataSynchronizedEvents(TransferDeviceDataSequenceSettings settings, DtmOperation<UploadDownloadResult> dmsTransferDataOperation, DtmOperation updatePersistenceOperation)
        {
            // Successful means the transfer wasn't Failed, including after an exception, and step
            // 5 completed successfully.
            var successful = dmsTransferDataOperation.GetResultOrDefault(UploadDownloadResult.Failed) != UploadDownloadResult.Failed
                             && updatePersistenceOperation.IsCompletedSuccessful();

            // After an upload, both synchronized events fire only on success. After a download,
            // the device event always fires with the success flag, and the DTM event fires only on
            // success.
            if (settings.PersistenceEditContext == EditContext.OfflineRoot)
            {
                if (successful)
                {
                    DatasetManager.DataSynchronizedWithDtm();
                    DatasetManager.DataSynchronizedWithDevice(true);
                }
            }
            else
            {
                DatasetManager.DataSynchronizedWithDevice(successful);
                if (successful)
                {
                    DatasetManager.DataSynchronizedWithDtm();
                }
            }
        }

        private void FinishAuditTrail(TransferDeviceDataSequenceSettings settings, ManualDtmOperation<UploadDownloadResult> dmsTransferDataOperation)
        {
            // A thrown or cancelled transfer counts as Failed, which audits FailedException with
            // the localized failure text; both success results audit Completed without text.
            switch (dmsTransferDataOperation.GetResultOrDefault(UploadDownloadResult.Failed))
            {
                case UploadDownloadResult.Failed:
                    settings.AuditTrailFinishAction.Invoke(FunctionExecutionResultState.FailedException, settings.GetDataTransferResultLocalizedText(UploadDownloadResult.Failed));
                    break;
                case UploadDownloadResult.Success:
                case UploadDownloadResult.SuccessWithWarnings:
                    settings.AuditTrailFinishAction.Invoke(FunctionExecutionResultState.Completed, null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dmsTransferDataOperation), dmsTransferDataOperation, "Unknown value.");
            }
        }

        private void ShowMessageBox(TransferDeviceDataSequenceSettings settings, ManualDtmOperation<UploadDownloadResult> dmsTransferDataOperation)
        {
            // Example: a transfer whose dialog reported errors maps to Failed. The text is "…
            // failed" plus the messages, logged as an error and shown with the error icon, and
            // step 9 reuses that text.
            var uploadDownloadResult = dmsTransferDataOperation.GetResultOrDefault(UploadDownloadResult.Failed);

            var dataTransferResultDescription = settings.GetDataTransferResultDescription(uploadDownloadResult);

            var dataTransferResultMessageBoxImage = MessageBoxImage.None;
            switch (uploadDownloadResult)
            {
                case UploadDownloadResult.Success:
                    dataTransferResultMessageBoxImage = MessageBoxImage.Information;
                    ((IDtmServiceEnvironment)Env).Logger.LogInfo(this, dataTransferResultDescription);
                    break;
                case UploadDownloadResult.SuccessWithWarnings:
                    dataTransferResultMessageBoxImage = MessageBoxImage.Warning;
                    ((IDtmServiceEnvironment)Env).Logger.LogInfo(this, dataTransferResultDescription);
                    break;
                case UploadDownloadResult.Failed:
                    dataTransferResultMessageBoxImage = MessageBoxImage.Error;
                    ((IDtmServiceEnvironment)Env).Logger.LogError(this, dataTransferResultDescription);
                    break;
            }

            DtmComponent.FrameApplication.FrameUi.ShowMessageBox(dataTransferResultDescription, settings.LocalizedOperationTitle, MessageBoxButton.OK, dataTransferResultMessageBoxImage);
        }

        private void CompleteTransferData(TransferDeviceDataSequenceSettings settings, DtmOperation<UploadDownloadResult> dmsTransferDataOperation)
        {
            // The connection exception is read up front; when it exists, a lost connection is
            // reported in preference to the transfer's own error.
            var connectionException = _UpDownloadConnectionStateMonitor?.State?.ConnectionException;
            try
            {
                // GetResult rethrows the transfer's exception, which the catch block below maps to
                // the context.
                var uploadDownloadResult = dmsTransferDataOperation.GetResult();
                switch (uploadDownloadResult)
                {
                    case UploadDownloadResult.Success:
                    case UploadDownloadResult.SuccessWithWarnings:
                        settings.Context.SetCompletedWithStateWorkaround(); //all done, finish with success
                        break;
                    case UploadDownloadResult.Failed:
                        // A Failed result without a connection error fails the caller with the
                        // same description shown in step 8.
                        if (connectionException != null)
                        {
                            settings.Context.SetException(connectionException);
                        }
                        else
                        {
                            settings.Context.SetException(new FdtOperationFailedException(settings.GetDataTransferResultDescription(uploadDownloadResult)));
                        }
                        break;
                }
            }
            catch (Exception operationException)
            {
                // A thrown transfer also prefers the connection exception, and otherwise passes on
                // the transfer's own exception.
                if (connectionException != null)
                {
                    settings.Context.SetException(connectionException);
                }
                else
                {
                    settings.Context.SetException(operationException);
                }                
            }
        }

        private ManualDtmOperation WithSubsequentWaitTransferDataSequenceOperation(Func<ManualDtmOperation, ManualDtmOperation> startTransferData)
        {
            //_StartTransferDataSyncObject ensures that startTransferData is invoked immediately after waitOperation was
            //created. This is necessary to ensure that no other data transfer operation is started before waitOperation
            //is created from the time of call of BeginUploadDownload.
            lock (_StartTransferDataSyncObject)
            {
                // The wait operation has an empty body and is completed only by step 10.
                var waitOperation = new ManualDtmOperation(CreateAsyncOperationName("Wait-end-of-TransferDataSequence", ExG.Communication.UpDownloadCallSync), context => { });
                var operation = startTransferData(waitOperation);
                // The wait operation is started after the caller's operation in the same group.
                // While the lock is held, no other transfer call can be placed between the two.
                AsyncOperation.Start(ExG.Communication.UpDownloadCallSync.Name, waitOperation, ExG.Communication.UpDownloadCallSync.ExecutionType, ExG.Communication.UpDownloadCallSync.ThreadType);
                return operation;
            }
        }

        #endregion [ TransferDeviceDataSequence ]

        #region [ CommunicationControl ]

        private void HardwareScan(Guid protocolId, IProgressConnector progressConnector, ManualDtmOperation<DeviceScanInfo> context, DtmOperationCancellationToken cancellationToken)
        {
            // The state machine moves to HardwareScan; a cancel of the caller's scan force-cancels
            // the DoHardwareScan group.
            _CommunicationStateMachine.DoTransition(CommunicationSignal.HardwareScan);

            var hardwareScanExecutionGroup = ExG.Communication.DoHardwareScan;
            cancellationToken.SetCancelNotificationAction(() => AsyncOperation.ForceCancelAll(hardwareScanExecutionGroup));

            // Connect, scan and disconnect run as a chain in the scan group, so the connection is
            // released even when the scan fails.
            EnqueueConnectRequestOperation(hardwareScanExecutionGroup);
            var scanOperation = EnqueueScanDevicesOperation(hardwareScanExecutionGroup, protocolId, progressConnector);
            // The result is reported only after the disconnect finishes, whatever its outcome. A
            // failed or cancelled scan makes GetResult throw, and the caller gets that exception.
            EnqueueDisconnectRequestOperation(hardwareScanExecutionGroup).ContinueWith((operation, previousOperation) =>
            {
                try
                {
                    var deviceScanInfo = scanOperation.GetResult();
                    context.SetResult(deviceScanInfo);
                }
                catch (Exception exception)
                {
                    context.SetException(exception);
                }
            });
        }

        private ManualDtmOperation<DeviceScanInfo> EnqueueScanDevicesOperation(DtmOperationExecutionGroup executionGroup, Guid protocolId)
        {

            // The go-online chain scans without reporting progress, so its progress callback does
            // nothing.
            var progressConnector = new ProgressConnector((info, state) => { }, null);
            return EnqueueScanDevicesOperation(executionGroup, protocolId, progressConnector);
        }

        private ManualDtmOperation<DeviceScanInfo> EnqueueScanDevicesOperation(DtmOperationExecutionGroup executionGroup, Guid protocolId, IProgressConnector progressConnector)
        {
            return StartManual<DeviceScanInfo>("ScanDevices", executionGroup, (context, cancellationToken) =>
            {
                // A scan cancelled while it waited in its group ends here without reaching the
                // provider.
                if (cancellationToken.IsCancellationRequested)
                {
                    context.SetCancelled();
                    return;
                }

                CommunicationProtocolProvider.HardwareScan(context, cancellationToken, protocolId, progressConnector);
            });
        }

        #endregion [ CommunicationControl ]

        #region [ Transaction ]

        public IAsyncResult BeginTransaction(string identifier, FdtList<TransactionRequest> transactionRequests, AsyncCallback callback, object asyncState = null)
        {
            return StartManual<FdtList<TransactionResponse>>("PerformTransaction", ExG.Exec, (operation, token) =>
            {
                // One response list is shared by every step of this transaction chain, so the
                // steps fill it in request order.
                var transactionResponses = new FdtList<TransactionResponse>();
                // Starts with the first request at retry count zero.
                EnqueueTransactionRequest(identifier, transactionRequests, 0, 0, transactionResponses, operation, token);

            }, callback, asyncState);
        }

        public void CancelTransaction(IAsyncResult handle)
        {
            DtmOperation.Cancel(handle);
        }

        public FdtList<TransactionResponse> EndTransaction(IAsyncResult handle)
        {
            return DtmOperation<FdtList<TransactionResponse>>.End(handle);
        }

        public void BeginTransferMessage(CallIdentifier identifier, string messageData, ICallback<TransferResult> callback)
        {
            try
            {
                // Requests come from the message XML. Duplicate request IDs make the dictionary
                // Add throw, which is reported through OnFailed rather than thrown.
                var transactionRequests = TransactionsConverter.XmlToTransactionRequest(messageData);
                var transactionRequestsByRequestId = new Dictionary<string, TransactionRequest>();
                foreach (var transactionRequest in transactionRequests)
                {
                    transactionRequestsByRequestId.Add(transactionRequest.Id, transactionRequest);
                }

                // The callback converts the final responses back to XML for OnFinished, and passes
                // failures to OnFailed.
                var transactionCallback = new FdiCommunicationCallback(
                    new FdiDeviceModelServiceCallback<IEnumerable<Fdi.DeviceModelServices.Managed.Communication.TransactionResponse>>(
                        (callIdentifier, responses) => callback.OnFinished(callIdentifier, new TransferResult { result = TransactionsConverter.TransactionResponseToXml(responses) }),
                        callback.OnFailed),
                    transactionRequestsByRequestId,
                    TransactionsConverter,
                    Logger,
                    identifier);

                BeginTransaction(identifier.Identifier, transactionRequests, (AsyncCallback)transactionCallback);
            }
            catch (Exception exception)
            {
                callback.OnFailed(identifier, new Error(exception.Message, StatusCode.Dms_ERR_Exception));
            }
        }

        private void EnqueueTransactionRequest(string identifier, FdtList<TransactionRequest> transactionRequests,
            int currentTransactionIndex, int currentRetryIndex, FdtList<TransactionResponse> transactionResponses,
            ManualDtmOperation<FdtList<TransactionResponse>> transactionOperation, DtmOperationCancellationToken transactionCancellationToken)
        {
            // The name shows the zero-based index and the total, for example "StartTransaction X 0
            // of 3".
            var operationName = "StartTransaction " + identifier + " " + currentTransactionIndex + " of " + transactionRequests.Count;
            var operation = StartManual<FdtList<TransactionResponse>>(operationName, ExG.Communication.DoOnline, (context, cancellationToken) =>
            {
                // A cancel of the whole transaction is forwarded to the step currently queued.
                transactionCancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(context.Name, context.Cancel));

                if (cancellationToken.IsCancellationRequested)
                {
                    context.SetCancelled();
                    return;
                }

                // An up/download that was cancelled or timed out fails every later step at once,
                // with the stored reason if there is one.
                if(_CancelUpDownloadDmsWorkaround)
                {
                    context.SetException(_ReasonOfCancelUpDownloadDmsWorkaround ?? new FdtCommunicationErrorException("Upload/Download was cancelled"));
                    return;
                }

                _CommunicationStateMachine.DoTransition(CommunicationSignal.Transaction);
                // Each step sends exactly one request, the one at the current index.
                var transactionRequest = new FdtList<TransactionRequest> { transactionRequests[currentTransactionIndex] };
                DtmComponent.ParentCommunicationChannel.Communication
                    .BeginCommunicationRequest(transactionRequest, CommunicationReference, null, handle =>
                    {
                        TransactionRequestCallback(handle, operationName, context, cancellationToken, identifier, transactionRequests, currentTransactionIndex,
                            currentRetryIndex, transactionResponses, transactionOperation, transactionCancellationToken);
                    }, null);
            });

            // The outer transaction is completed only once the shared list holds a response for
            // every request, or is failed by any step's exception. For example, with three
            // requests, steps with one and two responses do nothing here and the step that adds
            // the third completes it.
            operation.ContinueWith((previousOperation, continuationContext) =>
            {
                FdtList<TransactionResponse> transactionResponse;
                Exception exception;
                previousOperation.TryGetResult(out transactionResponse, out exception);
                if (transactionResponse != null)
                {
                    if (transactionResponse.Count >= transactionRequests.Count)
                    {
                        transactionOperation.SetResult(transactionResponse);
                    }
                }
                if (exception != null)
                {
                    transactionOperation.SetException(exception);
                }
            });
        }

        private void TransactionRequestCallback(IAsyncResult handle, string operationName, ManualDtmOperation<FdtList<TransactionResponse>> context,
            DtmOperationCancellationToken cancellationToken, string identifier, FdtList<TransactionRequest> transactionRequests,
            int currentTransactionIndex, int currentRetryIndex, FdtList<TransactionResponse> transactionResponses,
            ManualDtmOperation<FdtList<TransactionResponse>> transactionOperation, DtmOperationCancellationToken token)
        {
            try
            {
                FdtList<TransactionResponse> transactionResponse = DtmComponent.ParentCommunicationChannel.Communication.EndCommunicationRequest(handle);
                
                // EndCommunicationRequest is called before the cancel check, so the frame's
                // request is always ended.
                if (cancellationToken.IsCancellationRequested)
                {
                    context.SetCancelled();
                    return;
                }

                // A timeout or aborted response in the reply treats the connection as lost:
                // transfers are stopped, reconnect-on-abort is enabled, online work is cancelled
                // and a disconnect is queued. The thrown timeout exception then fails this step
                // through the catch block.
                if(transactionResponse.Exists(response =>
                {
                    var communicationError = response.ErrorInformation;
                    return communicationError?.Error == CommunicationErrors.Timeout ||
                           communicationError?.Error == CommunicationErrors.Aborted;
                }))
                {
                    _CancelUpDownloadDmsWorkaround = true;
                    _PerformReconnectOnAbort = true;
                    CancelOnlineOperations();
                    EnqueueDisconnectRequestOperation(ExG.Communication.GoOffline);
                    _ReasonOfCancelUpDownloadDmsWorkaround = new DtmCommunicationTimeoutException(Alize);
                    throw _ReasonOfCancelUpDownloadDmsWorkaround;
                }

                // The provider decides between done and retry. When done, only the first response
                // is appended and the next request is enqueued. A retry re-sends the same request
                // with a higher retry count, after an optional delay.
                CommunicationProtocolProvider.RetryRequired(
                    transactionResponse,
                    currentRetryIndex,
                    () =>
                    {
                        transactionResponses.Add(transactionResponse[0]);
                        if (transactionResponses.Count < transactionRequests.Count)
                        {
                            EnqueueTransactionRequest(identifier, transactionRequests, currentTransactionIndex + 1, 0,
                                transactionResponses, transactionOperation, token);
                        }
                        // The step is completed after the next step was enqueued; its result is
                        // the shared list, so the continuation completes the outer transaction
                        // only once every request has its response.
                        context.SetResult(transactionResponses);
                    },
                    retryDelay =>
                    {
                        if (retryDelay != null)
                        {
                            // The delay operation goes into DoOnline before the retry, so the
                            // retry is placed after it in the group.
                            EnqueueDelayOperation(operationName, retryDelay.Value);
                        }
                        EnqueueTransactionRequest(identifier, transactionRequests, currentTransactionIndex, currentRetryIndex + 1,
                            transactionResponses, transactionOperation, token);
                        context.SetResult(transactionResponses);
                    });
            }
            catch (Exception exception)
            {
                // The provider is told about every failure, including the timeout thrown above,
                // before this step fails.
                CommunicationProtocolProvider.CommunicationExceptionOccurred(exception);
                Logger.LogError(this, exception, "Exception during EnqueueTransactionRequest");
                context.SetException(exception);
            }
        }

        private void EnqueueDelayOperation(string operationName, uint retryDelay)
        {
            var unused = StartManual(
                "Delay retry of " + operationName,
                ExG.Communication.DoOnline,
                dtmOperation =>
            {
                // The retry delay is in milliseconds. The handler stops the timer and unsubscribes
                // itself on the first tick, so the operation completes exactly once.
                var timer = new System.Timers.Timer(retryDelay);
                System.Timers.ElapsedEventHandler handler = null;
                handler = (sender, args) =>
                {
                    timer.Stop();
                    // ReSharper disable once AccessToModifiedClosure
                    timer.Elapsed -= handler;
                    dtmOperation.SetCompletedWithStateWorkaround();
                };
                timer.Elapsed += handler;
                timer.Start();
            });
        }
        #endregion [ Transaction ]

        private void OnDisconnectDelayOperationCompleted(DtmOperation operation, DtmOperationContext context)
        {
            // The timer is disarmed for both completion and cancellation. A completed delay stops
            // communication in StartStopAbortSync, and clearing the field lets the next on-demand
            // stop create a new delay.
            _DisconnectDelayTimer.Change(Timeout.Infinite, Timeout.Infinite);
            if (!operation.IsCancelled)
            {
                StartManual("StopCommunicationAfterDelay", ExG.Communication.StartStopAbortSync, StopCommunicationAction);
            }
            _DisconnectDelayOperation = null;
        }

        private void OnStartDmsCommunicationCompleted(DtmOperation previousOperation, DtmOperationContext context)
        {
            Exception exception;
            // A successful start marks DMS communication as running and releases the parked
            // subscription operation; a failure is only logged.
            if (previousOperation.TryGetResult(out exception))
            {
                IsDmsStarted = true;
                Logger.LogInfo(this, "Dms.StartEnableCommunication completed");
                ReleaseSyncCreateSubscriptionOnlineOperation();
            }
            else
            {
                Logger.LogError(this, exception, "Dms.StartEnableCommunication failed");
            }
        }

        private enum UploadDownloadResult
        {
            /// <summary>
            /// Failed is 0, so it is also the default value of UploadDownloadResult.
            /// </summary>
            Failed = 0,
            SuccessWithWarnings = 1,
            Success = 2,
        }
    }

}
