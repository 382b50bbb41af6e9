/*
 * Bridges communication calls from a hosted FDT 2 DTM to an FDT 1.2 communication channel, and it
 * also runs the DTM's upload and download requests. Each connect, disconnect and transaction
 * request is built as FDT 1 XML, given a fresh invoke id, stored in a pending-operation map and
 * sent through the outgoing call manager. The On*Response callbacks later find that operation by
 * invoke id and complete it. A continuation then converts the FDT 1 answer back into an FDT 2
 * object. A map from FDT 2 communication references to FDT 1 references and abort callbacks is
 * filled on connect and emptied on disconnect or abort. Connection state changes are pushed to the
 * GUI status bar, and online-state changes are reduced to FDT 1's on/off flag.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.DtmAdapter.Core.Contracts.Functions;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host;
using ZenbeFen.DtmAdapter.FdtLayer;
using ZenbeFen.InterpreterDtm.UserInterface.Interop.Functions;
using ZenbeFen.DtmAdapter.Managers.CommunicationManagement;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.Infrastructure.Parameters;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ConnectMode = Fdt.Dtm.CommonComponent.Contract.ConnectMode;
using Fdt.Exceptions;
using ZenbeFen.DtmAdapter.Core;
using Fdt.Frame;
using Fdt.Transformers;
using Jigfdt.Fdt100;
using ZenbeFen.DtmAdapter.Core.Extensions;
using ZenbeFen.DtmAdapter.StateMaschine.Extensions;
using ZenbeFen.DtmAdapter.StateMaschine;
using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.DtmAdapter.Managers
{
    /// <summary>
    /// Functional class for handling fdt communication calls
    /// </summary>
    internal sealed class CommunicationManager : DtmAdapterServiceComponent, Fdt.Communication.ICommunication, ICommunicationChannelProxy, IFdtCommunicationEvents
    {
        /// <summary>
        /// Collaborators are held as Lazy values, so each is resolved only when its Value or
        /// wrapping property is first read; Release relies on this to tell whether the health
        /// controller was ever created.
        /// </summary>
        private Lazy<IOutgoingCallManager> _OutgoingCallManager;
        private Lazy<IOutgoingEventManager> _OutgoingEventManager;
        private Lazy<IGuiNotificationController> _GuiNotificationController;
        /// <summary>
        /// Event sink handed to the channel with every ConnectRequest; unlike the other lazies it
        /// is readonly and never replaced.
        /// </summary>
        private readonly Lazy<IDtmCalls> _Fdt12EventsCallback;
        private Lazy<ProgressManager> _ProgressManager;
        private Lazy<DeviceHealthController> _DeviceHealthController;

        /// <summary>
        /// Consulted after every transaction; when IsInRange returns true the GUI progress
        /// notification for that transaction is skipped.
        /// </summary>
        private readonly CommunicationProgressFilter _CommunicationProgressFilter;

        /// <summary>
        /// Last FDT 2 online state seen from DtmMain. It starts as OnlineMonitoringStopped, which
        /// maps to FDT 1 offline, so the first reported state that maps to online raises a change
        /// event.
        /// </summary>
        OnlineState _Fdt2OnlineState = OnlineState.OnlineMonitoringStopped;

        /// <summary>
        /// Connect and disconnect requests share this map, keyed by invoke id. Each request gets a
        /// new id from InvokeIdFactory, and OnConnectResponse and OnDisconnectResponse both look
        /// ids up here.
        /// </summary>
        private readonly Dictionary<string, ManualDtmOperation<string>> _PendingConnectionRequestOperations;
        /// <summary>
        /// Pending transactions keyed by invoke id; FailPendingTransaction fails and clears all of
        /// them at once.
        /// </summary>
        private readonly Dictionary<string, ManualDtmOperation<string>> _PendingTransactionRequestOperations;
        /// <summary>
        /// Keyed by the FDT 2 communication reference taken from the converted connect response.
        /// The value holds the FDT 1 reference string and the DTM's abort callback. An entry is
        /// added on a successful connect and removed on disconnect or abort.
        /// </summary>
        private readonly Dictionary<Guid, DtmConnectionInfo> _Fdt2ConnectionInfoMap;
        /// <summary>
        /// Readonly and assigned null in the constructor, so Subscription always returns null.
        /// </summary>
        private readonly DtmSubscription _DtmSubscription;
        /// <summary>
        /// Running uploads and downloads keyed by invoke id, so CancelAction can find the operation
        /// to cancel.
        /// </summary>
        private readonly Dictionary<string, OnlineOperation> _RunningOnlineOperations;

        public CommunicationManager([Inject] IDtmAdapterEnvironment env,
            [Inject] Lazy<IDtmCalls> fdtEventsCallback,
            [Inject] Lazy<IOutgoingCallManager> outgoingCallManager,
            [Inject] Lazy<IOutgoingEventManager> outgoingEventManager,
            [Inject] Lazy<IGuiNotificationController> guiNotificationController,
            [Inject] Lazy<ProgressManager> progressManager,
            [Inject] Lazy<DeviceHealthController> deviceHealthController)
            : base(env)
        {
            this._Fdt12EventsCallback = fdtEventsCallback;
            this._GuiNotificationController = guiNotificationController;
            this._OutgoingCallManager = outgoingCallManager;
            this._OutgoingEventManager = outgoingEventManager;
            this._ProgressManager = progressManager;
            this._DeviceHealthController = deviceHealthController;
            this._DtmSubscription = null;
            this._RunningOnlineOperations= new Dictionary<string,OnlineOperation>();
            this._PendingConnectionRequestOperations = new Dictionary<string, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<string>>();
            this._PendingTransactionRequestOperations = new Dictionary<string, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<string>>();
            this._Fdt2ConnectionInfoMap = new Dictionary<Guid, DtmConnectionInfo>();
            // Set directly instead of through ChangeConnectionState, so no status bar update is
            // sent for the initial Disconnected state.
            this.ConnectionState = DtmConnectionState.Disconnected;
            this._CommunicationProgressFilter = new CommunicationProgressFilter();
        }

        public IGuiNotificationController GuiNotificationController => _GuiNotificationController.Value;

        public IOutgoingCallManager OutgoingCallManager => _OutgoingCallManager.Value;

        public DeviceHealthController DeviceHealthController => _DeviceHealthController.Value;

        public override void Release()
        {
            // Creating the controller only to release it is avoided; if it was never resolved
            // there is nothing to release.
            if (_DeviceHealthController.IsValueCreated)
            {
                DeviceHealthController.Release();
            }

            base.Release();
        }

        /// <summary>
        /// Called when the communication channel is willing to allow the FDT application to use the given communication channel. The protocol could be
        /// used for communication. The transaction calls may be called if the communication channel returns true.
        /// </summary>
        /// <param name="communication">Indicate, if the communication should be enabled (true) or disabled (false).
        /// If false the DTM has to stop all communication calls to the communication channel.</param>
        /// <returns>Indicates if the command has been accepted. True: A pair of SetCommunication-ReleaseCommunication calls was accepted. False: A (possibly additional) SetCommunication or ReleaseCommunication call was refused by the communication channel in order to restrict the reentrance of the pair. Ensure to test the return value of this call to be true, before you can send a pair of SetCommunication/ReleaseCommunication.</returns>
        public bool SetCommunication(bool communication)
        {
            // When communication is false nothing else runs and false is returned; only the true
            // case enters the state machine.
            bool result = false;
            if (communication)
            {
                // The lambda runs only if the SetCommunication transition is allowed. If the
                // transition is refused, the result is forced to false whatever the lambda did.
                if (!DtmStateMachine.TryDoTransition(DtmSignal.SetCommunication, () =>
                {
                    try
                    {
                        // The handler is attached before communication is enabled, so online-state
                        // changes raised while enabling are already forwarded;
                        // ReleaseCommunication detaches it.
                        DtmMain.OnlineStateChanged += DtmMainOnOnlineStateChanged;

                        // Reset before enabling, so a signal left over from an earlier function
                        // change cannot end the wait below at once.
                        Env.OnFunctionChangeWaitEvent.Reset();

                        ChangeConnectionState(DtmConnectionState.Standby);
                        // Enable Communication
                        DtmMain.EnableCommunication(this, ConnectMode.Offline);

                        // Because we have to wait for OnFunctionChange event end return true
                        if (!Env.OnFunctionChangeWaitEvent.WaitOne(10 * 1000))
                        {
                            // The wait is bounded at 10 * 1000 ms (10 seconds). On timeout only a
                            // warning is logged and the call still reports success.
                            Logger.LogWarning(this, "Stop waiting of OnFunctionChange event by timeout " +
                                                            "and finish SetCommunication call.");
                        }
                        // Reached both when OnFunctionChange was signalled and after the timeout.
                        result = true;
                    }
                    catch (Exception e)
                    {
                        // Any failure while subscribing, resetting or enabling is logged and turns
                        // the result into false.
                        Logger.LogError(this, e, "Error when calling SetCommunication()");
                        result = false;
                    }
                }))
                {
                    result = false;
                }
            }

            return result;
        }

        public System.IAsyncResult BeginConnect(Fdt.Communication.ConnectRequest request, Fdt.Communication.AbortCallback abortCallback,
            Fdt.ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            // The outer operation (CommunicationManagement group) is what the caller's
            // IAsyncResult tracks. It does not finish when its lambda returns, only when the
            // nested continuation calls SetResult or SetException on context.
            var result = StartManual<ConnectResponse>(
            "BeginConnect",
            ExG.Core.CommunicationManagement,
            (ManualDtmOperation<ConnectResponse> context, DtmOperationCancellationToken token) =>
            {
                // One invoke id per connect. It keys the pending map and travels with the request,
                // so OnConnectResponse can find the nested operation.
                var invokeId = InvokeIdFactory.New;

                ((DtmOperation)StartManual<string>(
                    "ConnectRequest",
                    ExG.Core.CommunicationManagementNestedRequests,
                    (ManualDtmOperation<string> operation, DtmOperationCancellationToken cancelToken) =>
                    {
                        ChangeConnectionState(DtmConnectionState.Connecting);

                        // The FDT 2 request is rendered as FDT 1 XML by the active protocol
                        // provider.
                        var fdt1ConnectRequest = Env.ActiveProtocolProvider.BuildFdt1ConnectRequest(request);

                        var ID = request.DtmSystemTag.ToString();
                       
                       // String.Replace swaps every occurrence of the DTM's system tag text for
                       // the adapter's tag, so the channel sees the adapter as the requester; if
                       // the tag appears twice, both are replaced.
                       fdt1ConnectRequest = fdt1ConnectRequest.Replace(ID , Env.DtmAdapterSystemTag);

                        // Registered before the call goes out, so a response that arrives while
                        // ConnectRequest is still running can already be matched.
                        lock (_PendingConnectionRequestOperations)
                        {
                            _PendingConnectionRequestOperations.Add(invokeId, operation);
                        }

                        var fdt12ProtocolGuid = request.ProtocolId.ToFdt12Guid();
                        // The protocol id is converted to the FDT 1.2 GUID form. On refusal the
                        // entry is removed, so a later callback with this id is logged as unknown,
                        // and FdtConnectRefusedException ends the nested request.
                        if (!OutgoingCallManager.ConnectRequest(_Fdt12EventsCallback.Value, invokeId, fdt12ProtocolGuid, fdt1ConnectRequest))
                        {
                            lock (_PendingConnectionRequestOperations)
                            {
                                _PendingConnectionRequestOperations.Remove(invokeId);
                            }

                            throw new FdtConnectRefusedException();
                        }
                    }))
                    .ContinueWith((operation, previousOperation) =>
                    {
                        // Runs once the nested operation has a result or an error. A failure of
                        // the nested request and a failure to convert its XML are both reported
                        // through the same FdtOperationFailedException, whose message includes the
                        // raw FDT 1 text.
                        Exception error;

                        ConnectResponse fdt2ConnectResponse = null;
                        string fdt1ConnectResponse;
                        // Stays empty unless both the conversion and the reference extraction
                        // succeed.
                        var fdt1CommRef = string.Empty;

                        if (operation.TryGetResult<string>(out fdt1ConnectResponse, out error))
                        {
                            try
                            {
                                fdt2ConnectResponse = Env.ActiveProtocolProvider.ConvertToFdt2ConnectResponse(fdt1ConnectResponse);
                                // The FDT 1 reference string is derived from the raw response
                                // together with the converted FDT 2 response; it is what later
                                // frames are rewritten to.
                                fdt1CommRef = CommunicationReferenceHelper
                                    .FromConnectResponse(fdt1ConnectResponse, fdt2ConnectResponse);
                            }
                            catch (Exception ex)
                            {
                                error = ex;
                            }
                        }

                        if (error != null)
                        {
                            context.SetException(new FdtOperationFailedException("Error parsing XML " + error?.ToString() + Environment.NewLine + fdt1ConnectResponse, error));
                            return;
                        }

                        // Dictionary.Add throws on a duplicate key, so each FDT 2 communication
                        // reference has to be new when it is stored.
                        lock (_Fdt2ConnectionInfoMap)
                        {
                            var dci = new DtmConnectionInfo
                            {
                                AbortCallback = abortCallback,
                                CommunicationReference = fdt1CommRef
                            };
                            _Fdt2ConnectionInfoMap.Add(fdt2ConnectResponse.CommunicationReference, dci);
                        }

                        context.SetResult(fdt2ConnectResponse);
                    });
            },
            callback, asyncState);

            // Runs after the outer operation ends. On success the state becomes Connected and
            // device health observation starts. On failure the state falls back to Standby, the
            // state set by SetCommunication.
            result.ContinueWith((operation, previousOperation) =>
            {
                if (!operation.IsFailed)
                {
                    ChangeConnectionState(DtmConnectionState.Connected);
                    DeviceHealthController.StartObservation();
                }
                else
                {
                    ChangeConnectionState(DtmConnectionState.Standby);
                }
            });

            return result;
        }

        public void CancelConnect(System.IAsyncResult asyncResult)
        {
            // Cancellation is handed to the shared DtmOperation machinery; no pending map entry is
            // removed here.
            DtmOperation.Cancel(asyncResult);
        }

        public Fdt.Communication.ConnectResponse EndConnect(System.IAsyncResult asyncResult)
        {
            // Returns the ConnectResponse that the continuation stored through context.SetResult.
            return DtmOperation<ConnectResponse>.End(asyncResult);
        }

        public IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> request, Guid communicationReference,
            Fdt.ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState)
        {
            // Same two-level pattern as BeginConnect, but in the transaction groups and without
            // any connection state change.
            var result = StartManual<FdtList<TransactionResponse>>(
            "BeginCommunicationRequest",
            ExG.Core.TransactionManagement,
            (ManualDtmOperation<FdtList<TransactionResponse>> context, DtmOperationCancellationToken token) =>
            {
                var invokeId = InvokeIdFactory.New;

                ((DtmOperation)StartManual<string>(
                    "TransactionRequest",
                    ExG.Core.TransactionManagementNestedRequests,
                    (ManualDtmOperation<string> operation, DtmOperationCancellationToken cancelToken) =>
                    {
                        var transactionRequest = Env.ActiveProtocolProvider.BuildFdt1TransactionRequest(request, communicationReference);

                        // The FDT 2 reference in the built frame is replaced by the FDT 1
                        // reference stored at connect time. For an unknown reference the frame
                        // goes out unchanged.
                        transactionRequest = FixCommunicationReference(transactionRequest, communicationReference);

                        lock (_PendingTransactionRequestOperations)
                        {
                            _PendingTransactionRequestOperations.Add(invokeId, operation);
                        }

                        // Unlike ConnectRequest, no event sink is passed; OnTransactionResponse
                        // completes the operation through the pending map.
                        if (!OutgoingCallManager.TransactionRequest(invokeId, transactionRequest))
                        {
                            lock (_PendingTransactionRequestOperations)
                            {
                                _PendingTransactionRequestOperations.Remove(invokeId);
                            }

                            throw new FdtOperationFailedException();
                        }
                    }))
                    .ContinueWith((operation, previousOperation) =>
                    {
                        string transactionResponse;
                        Exception error;
                        // A failure of the nested request is passed on as it is, without the
                        // wrapping that the connect path adds.
                        if (!operation.TryGetResult<string>(out transactionResponse, out error))
                        {
                            context.SetException(error);
                            return;
                        }

                        FdtList<TransactionResponse> fdt2TransactionResponse;
                        try
                        {
                            // The conversion needs the original request list and the reference as
                            // well as the response XML.
                            fdt2TransactionResponse = Env.ActiveProtocolProvider.ConvertToFdt2TransactionResponse(transactionResponse, request, communicationReference);
                        }
                        catch (Exception ex)
                        {
                            context.SetException(new FdtOperationFailedException("error parsing XML " + ex?.ToString() + Environment.NewLine + transactionResponse, ex));
                            return;
                        }

                        context.SetResult(fdt2TransactionResponse);
                    });
            },
            callback, asyncState);

            // Runs after every transaction, successful or not; the GUI gets a progress
            // notification unless the filter reports that it is in range.
            result.ContinueWith((op, previousOperation) =>
            {
                if (_CommunicationProgressFilter.IsInRange())
                {
                    return;
                }
                GuiNotificationController.SendCommunicationProgress();
            });

            return result;
        }

        public void CancelCommunicationRequest(System.IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        public Fdt.FdtList<Fdt.Communication.TransactionResponse> EndCommunicationRequest(System.IAsyncResult asyncResult)
        {
            return DtmOperation<FdtList<TransactionResponse>>.End(asyncResult);
        }

        public System.IAsyncResult BeginDisconnect(Fdt.Communication.DisconnectRequest request, Fdt.ProgressCallback progress,
            System.AsyncCallback callback, object asyncState)
        {
            // Mirrors BeginConnect: an outer operation for the caller and a nested one completed
            // by OnDisconnectResponse.
            var result = StartManual<DisconnectResponse>(
            "BeginDisconnect",
            ExG.Core.CommunicationManagement,
            (ManualDtmOperation<DisconnectResponse> context, DtmOperationCancellationToken token) =>
            {
                // Health observation stops before the disconnect request is even built, whatever
                // the outcome of the request.
                DeviceHealthController.StopObservation();

                var invokeId = InvokeIdFactory.New;

                ((DtmOperation)StartManual<string>(
                    "DisconnectRequest",
                    ExG.Core.CommunicationManagementNestedRequests,
                    (ManualDtmOperation<string> operation, DtmOperationCancellationToken cancelToken) =>
                    {
                        ChangeConnectionState(DtmConnectionState.Disconnecting);

                        var disconnectRequest = Env.ActiveProtocolProvider.BuildFdt1DisconnectRequest(request);

                        // The DTM's FDT 2 reference is rewritten to the stored FDT 1 one, as for
                        // transactions.
                        disconnectRequest = FixCommunicationReference(disconnectRequest, request.CommunicationReference);

                        // Disconnects use the connection map, because OnDisconnectResponse looks
                        // ids up there.
                        lock (_PendingConnectionRequestOperations)
                        {
                            _PendingConnectionRequestOperations.Add(invokeId, operation);
                        }

                        if (!OutgoingCallManager.DisconnectRequest(invokeId, disconnectRequest))
                        {
                            lock (_PendingConnectionRequestOperations)
                            {
                                _PendingConnectionRequestOperations.Remove(invokeId);
                            }

                            throw new FdtOperationFailedException();
                        }
                    }))
                    .ContinueWith((operation, previousOperation) =>
                    {
                        string fdt1DisconnectResponse;
                        Exception error;
                        if (!operation.TryGetResult<string>(out fdt1DisconnectResponse, out error))
                        {
                            context.SetException(error);
                            return;
                        }

                        DisconnectResponse fdt2DisconnectResponse = null;
                        try
                        {
                            fdt2DisconnectResponse = Env.ActiveProtocolProvider.ConvertToFdt2DisconnectResponse(fdt1DisconnectResponse);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }

                        if (error != null)
                        {
                            context.SetException(new FdtOperationFailedException("error parsing XML " + error?.ToString() + Environment.NewLine + fdt1DisconnectResponse, error));
                            return;
                        }

                        // Every pending transaction is failed with the localized reason, whatever
                        // its reference, before the connection entry is dropped.
                        FailPendingTransaction(fdt2DisconnectResponse.CommunicationReference, "The DTM disconnected from the Communication DTM".Loc(Env.Localizer));

                        lock (_Fdt2ConnectionInfoMap)
                        {
                            // The response's reference must still be in the map. Otherwise the
                            // disconnect fails with FdtInvalidReferenceException and the state
                            // goes back to Connected.
                            if (_Fdt2ConnectionInfoMap.ContainsKey(fdt2DisconnectResponse.CommunicationReference))
                            {
                                _Fdt2ConnectionInfoMap.Remove(fdt2DisconnectResponse.CommunicationReference);
                                context.SetResult(fdt2DisconnectResponse);
                            }
                            else
                            {
                                context.SetException(new FdtInvalidReferenceException("OnDisconnectResponse for unknown communication reference "
                                    + fdt2DisconnectResponse.CommunicationReference.ToString()));
                            }
                        }
                    });
            },
            callback, asyncState);

            // Success leaves the channel enabled but unconnected (Standby); failure assumes the
            // connection is still there (Connected).
            result.ContinueWith((operation, previousOperation) =>
            {
                if (!operation.IsFailed)
                {
                    ChangeConnectionState(DtmConnectionState.Standby);
                }
                else
                {
                    ChangeConnectionState(DtmConnectionState.Connected);
                }
            });

            return result;
        }

        public Fdt.Communication.DisconnectResponse EndDisconnect(System.IAsyncResult asyncResult)
        {
            return DtmOperation<DisconnectResponse>.End(asyncResult);
        }

        /// <summary>
        /// FDT 1 knows only online or offline, so both the old and the new state are mapped to a
        /// flag and the event is sent only when the flag changes. Example: Stopped to
        /// MonitoringStarted maps false to true and sends true; a following Identifications maps
        /// true to true and sends nothing.
        /// </summary>
        private void DtmMainOnOnlineStateChanged(Guid dtmSystemTag, OnlineState onlineState, CommunicationError error)
        {
            bool oldOnlineState = ConvertFdt2OnlineStateToFdt1(_Fdt2OnlineState);
            bool newOnlineState = ConvertFdt2OnlineStateToFdt1(onlineState);
            _Fdt2OnlineState = onlineState;

            // FDT1 supports only two online state
            if (oldOnlineState != newOnlineState)
            {
                _OutgoingEventManager.Value.OnOnlineStateChanged(newOnlineState);
            }
        }

        /// <summary>
        /// Only OnlineDifferences, OnlineIdentifications and OnlineMonitoringStarted map to true;
        /// every other state maps to false.
        /// </summary>
        private bool ConvertFdt2OnlineStateToFdt1(OnlineState fdt2OnlineState)
        {
            bool fdt1OnlineState = false;

            switch (fdt2OnlineState)
            {
                case OnlineState.OnlineDifferences:
                case OnlineState.OnlineIdentifications:
                case OnlineState.OnlineMonitoringStarted:
                    fdt1OnlineState = true;
                    break;
            }

            return fdt1OnlineState;
        }

        internal bool PrepareToReleaseCommunication()
        {
            // Returns whether the state machine accepted the signal; the actual stop work is only
            // queued and finishes later.
            return DtmStateMachine.TryDoTransition(DtmSignal.PrepareToReleaseCommunication, EnqueueReleaseCommunication);
        }

        /// <summary>
        /// Queues four steps: begin stopping communication, end it, wait until the connection and
        /// upload/download groups are empty, then tell the frame it may release. The End step reads
        /// the handle captured by the Begin step, so it relies on running after it.
        /// </summary>
        private void EnqueueReleaseCommunication()
        {
            System.IAsyncResult handleReleaseCommunication = null;
            StartManual("BeginReleaseCommunication", ExG.Core.ConnectionManagement,
                context =>
                {
                    // The manual operation stays open until DtmMain calls back, so the End step is
                    // not reached before stopping has finished.
                    handleReleaseCommunication = DtmMain.BeginStopCommunication(null, handle => context.SetCompletedWithStateWorkaround(), null);
                });

            Start("EndReleaseCommunication", ExG.Core.ConnectionManagement, context =>
            {
                try
                {
                    DtmMain.EndStopCommunication(handleReleaseCommunication);
                }
                catch (Exception ex)
                {
                    // A failing stop is only logged, so the wait and the
                    // OnPreparedToReleaseCommunication event still follow.
                    Logger.LogError(this, ex, "Ignoring exception from EndStopCommunication.");
                }

                // Ensures no connection or upload/download work is still queued when the frame is
                // told it may release.
                EnqueueWaitExecutionGroupEmptyOperation(ExG.Core.ConnectionManagement, ExG.Core.UpDownload);

                Start("OnPreparedToReleaseCommunication", ExG.Core.ConnectionManagement, preparedToReleaseContext =>
                {
                    _OutgoingEventManager.Value.OnPreparedToReleaseCommunication();
                });
            });
        }

        internal bool ReleaseCommunication()
        {
            bool result = false;
            // Disabling and unsubscribing happen inside the ReleaseCommunication transition; a
            // refused transition or any exception yields false.
            if (!DtmStateMachine.TryDoTransition(DtmSignal.ReleaseCommunication, () =>
            {
                try
                {
                    DtmMain.DisableCommunication();
                    DtmMain.OnlineStateChanged -= DtmMainOnOnlineStateChanged;
                    result = true;
                }
                catch (Exception ex)
                {
                    Logger.LogError(this, ex, "Error when calling ReleaseCommunication()");
                }
            }))
            {
                result = false;
            }

            if (result)
            {
                // On success the status bar is updated to Disconnected twice if the state actually
                // changed: once by ChangeConnectionState and once by the explicit call below.
                ChangeConnectionState(DtmConnectionState.Disconnected);

                GuiNotificationController.SendStatusBarUpdate(DtmConnectionState.Disconnected);
            }

            return result;
        }

        public DtmConnectionState ConnectionState { get; private set; }

        /// <summary>
        /// The status bar is notified only on a real change; setting Connected while already
        /// Connected sends nothing.
        /// </summary>
        private void ChangeConnectionState(DtmConnectionState newConnectionState)
        {
            if(ConnectionState != newConnectionState)
            {
                ConnectionState = newConnectionState;
                GuiNotificationController.SendStatusBarUpdate(newConnectionState);
            }
        }

        private void FailPendingTransaction(Guid communicationReference, string reason)
        {
            // The communicationReference argument does not filter the entries; every pending
            // transaction gets FdtInvalidStateException with the reason and the map is emptied.
            lock (_PendingTransactionRequestOperations)
            {
                foreach (ManualDtmOperation<string> transactionOperation in _PendingTransactionRequestOperations.Values)
                {
                    transactionOperation.SetException(new FdtInvalidStateException(reason));
                }

                _PendingTransactionRequestOperations.Clear();
            }
        }

        private string FixCommunicationReference(string fieldbusFrame, Guid communicationReference)
        {
            DtmConnectionInfo dtmConnectionInfo;

            string fixedRequest = fieldbusFrame;

            // Only the lookup is under the lock; the string replacement runs outside it on the
            // copied info.
            lock (_Fdt2ConnectionInfoMap)
            {
                _Fdt2ConnectionInfoMap.TryGetValue(communicationReference, out dtmConnectionInfo);
            }

            if (dtmConnectionInfo != null)
            {
                fixedRequest = CommunicationReferenceHelper.Replace(fieldbusFrame, dtmConnectionInfo.CommunicationReference);
            }

            return fixedRequest;
        }

        #region ICommunication

        public Fdt.Communication.ICommunication Communication
        {
            get
            {
                return this;
            }
        }

        public Fdt.Communication.ISubscription Subscription
        {
            get { return _DtmSubscription; }
        }

        public Fdt.Communication.IScanning Scanning
        {
            // Scanning is not offered; this property always returns null.
            get { return null; }
        }

        /// <summary>
        /// Set by the DTM when its requests must go to the channel one after the other; an FDT 1.2 channel is called
        /// that way by the adapter anyway.
        /// </summary>
        public bool UseSequentialCommunication { get; set; }

        public Fdt.FdtList<Fdt.BusCategory> SupportedProtocols
        {
            get
            {
                // The XML from the FDT 1.2 channel has its schema reference rewritten before the
                // protocols transformer parses it, and every resulting category is then marked as
                // Online.
                var xml = OutgoingCallManager.GetSupportedProtocols();
                xml = xml.Replace("x-schema:DTMProtocolsSchema.xml", "x-schema:DTMParameterSchema.xml");

                var protocols = new BasicDtmProtocolsSchemaTransformer().CreateBusCategoriesFromXml(xml);

                foreach (var item in protocols)
                {
                    item.CommunicationType = BusCategory.CategoryType.Online;
                }
                return protocols;
            }
        }
        /// <summary>
        /// The DTM's answer to the device type check of a connect. An FDT 1.2 frame has no call that takes it, so it is
        /// only logged.
        /// </summary>
        public void SetDeviceTypeCheckResult(Fdt.Communication.DeviceTypeCheckResult deviceTypeCheckResult)
        {
            // Nothing is forwarded; the result only reaches the log.
            Logger.LogInfo(this, "Device type check result of the connected device: {0}", deviceTypeCheckResult);
        }
        #endregion ICommunication

        internal bool CancelAction(string invokeId)
        {
            // Only this local object's Cancelled flag is returned. If the transition is refused,
            // the id is unknown or Cancel throws, the result is false and any exception stays in
            // this object.
            var result = new OnlineOperation();

                DtmStateMachine.TryDoTransition(DtmSignal.PassTroughOnline, () =>

                    {
                        lock (_RunningOnlineOperations)
                        {
                            OnlineOperation operation;
                            if (_RunningOnlineOperations.TryGetValue(invokeId, out operation))
                            {
                                try
                                {
                                    operation.Operation.Cancel();
                                    // Marking the running operation lets its End step set the sync
                                    // event instead of reporting a finished download or upload.
                                    operation.Cancelled = true;
                                    result.Cancelled = true;
                                }
                                catch (Exception e)
                                {
                                    result.Exception = e;
                                }
                            }
                        }
                    }

               );
            return result.Cancelled;
        }

        internal bool DownloadRequest(string invokeId, string parameterPath)
        {
            var download = new OnlineOperation();

            // The return value only tells whether the PassTroughOnline transition was accepted;
            // the outcome arrives later through OnDownloadFinished.
            return DtmStateMachine.TryDoTransition(DtmSignal.PassTroughOnline, () =>
            {
                download.Operation = StartManual("DownloadRequest-Begin", ExG.Core.UpDownload,
                    (context, cancellationToken) =>
                    {
                        // The event acts as a gate: the download waits until it is signalled, then
                        // resets it, so the next upload, download or save waits in turn until it
                        // is signalled again.
                        Env.UploadDownloadAndSaveRequestSyncEvent.WaitOne();
                        Env.UploadDownloadAndSaveRequestSyncEvent.Reset();

                        lock (_RunningOnlineOperations)
                        {
                            // The operation is registered only after the gate opens, so a
                            // CancelAction issued while it is still waiting finds nothing and
                            // returns false.
                            _RunningOnlineOperations.Add(invokeId, download);
                        }

                        // The manual operation completes when DtmMain calls back, which lets the
                        // queued End step go on.
                        download.Handle = DtmMain.OnlineOperations.BeginWriteDataToDevice(_ProgressManager.Value.ProgressCallback,
                            _ => context.SetCompletedWithStateWorkaround(), null);

                        // Cancelling the queued operation cancels the device write through the
                        // captured handle; exceptions from that are logged and ignored.
                        cancellationToken.SetCancelNotificationAction(() =>
                        {
                            IgnoreAndLogCancelException("DownloadRequest",
                                () => DtmMain.OnlineOperations.CancelWriteDataToDevice(download.Handle));
                        });
                    });

                Start("DownloadRequest-End", ExG.Core.UpDownload, _ =>
                {
                    try
                    {
                        DtmMain.OnlineOperations.EndWriteDataToDevice(download.Handle);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(this, ex, "EndWriteDataToDevice failed.");
                        download.Exception = ex;
                    }
                    finally
                    {
                        // In finally, so the id leaves the running map even when
                        // EndWriteDataToDevice throws.
                        lock (_RunningOnlineOperations)
                        {
                            _RunningOnlineOperations.Remove(invokeId);
                        }
                    }

                    // A cancelled download reopens the gate here and reports nothing. Otherwise
                    // success is reported only when the operation completed successfully and the
                    // End call did not throw.
                    if (download.Cancelled)
                    {
                        Env.UploadDownloadAndSaveRequestSyncEvent.Set();
                    }
                    else
                    {
                        var result = download.Operation.IsCompletedSuccessful() && download.Exception == null;
                        _OutgoingEventManager.Value.OnDownloadFinished(invokeId, result);
                    }
                });
            });
        }

        internal bool UploadRequest(string invokeId, string parameterPath)
        {
            var upload = new OnlineOperation();

            // Same flow as DownloadRequest, reading from the device and reporting through
            // OnUploadFinished.
            return DtmStateMachine.TryDoTransition(DtmSignal.PassTroughOnline, () =>
            {
                upload.Operation = StartManual("UploadRequest-Begin", ExG.Core.UpDownload,
                    (context, cancellationToken) =>
                    {
                        Env.UploadDownloadAndSaveRequestSyncEvent.WaitOne();
                        Env.UploadDownloadAndSaveRequestSyncEvent.Reset();

                        lock (_RunningOnlineOperations)
                        {
                            _RunningOnlineOperations.Add(invokeId, upload);
                        }

                        upload.Handle = DtmMain.OnlineOperations.BeginReadDataFromDevice(_ProgressManager.Value.ProgressCallback,
                            _ => context.SetCompletedWithStateWorkaround(), null);

                        cancellationToken.SetCancelNotificationAction(() =>
                        {
                            IgnoreAndLogCancelException("UploadRequest",
                                () => DtmMain.OnlineOperations.CancelReadDataFromDevice(upload.Handle));
                        });
                    });

                Start("UploadRequest-End", ExG.Core.UpDownload, _ =>
                {
                    try
                    {
                        // Reads the handle stored by the Begin step; a failure is kept in
                        // upload.Exception and turns the reported result into false.
                        DtmMain.OnlineOperations.EndReadDataFromDevice(upload.Handle);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(this, ex, "EndReadDataFromDevice failed.");
                        upload.Exception = ex;
                    }
                    finally
                    {
                        lock (_RunningOnlineOperations)
                        {
                            _RunningOnlineOperations.Remove(invokeId);
                        }
                    }

                    // Cancelled uploads reopen the shared gate without raising OnUploadFinished.
                    if (upload.Cancelled)
                    {
                        Env.UploadDownloadAndSaveRequestSyncEvent.Set();
                    }
                    else
                    {
                        var result = upload.Operation.IsCompletedSuccessful() && upload.Exception == null;
                        _OutgoingEventManager.Value.OnUploadFinished(invokeId, result);
                    }
                });
            });
        }

        #region IFdtCommunicationEvent functions

        /// <summary>
        /// Called when the underlying communication channel was aborted
        /// </summary>
        /// <param name="communicationReference"></param>
        public void OnAbort(string communicationReference)
        {
            // new Guid throws for a null or malformed reference string, before any state is
            // touched.
            var commReference = new Guid(communicationReference);

            DtmConnectionInfo dtmConnectionInfo;
            lock (_Fdt2ConnectionInfoMap)
            {
                // The entry is removed once, so a second abort for the same reference finds
                // nothing and does nothing.
                if (_Fdt2ConnectionInfoMap.TryGetValue(commReference, out dtmConnectionInfo))
                {
                    _Fdt2ConnectionInfoMap.Remove(commReference);
                }
            }

            if (dtmConnectionInfo != null)
            {
                var abortReason = "Communication DTM has aborted the active connection".Loc(Env.Localizer);
                // Aborting fails every pending transaction, as a disconnect does.
                FailPendingTransaction(commReference, abortReason);

                // The abort message and the Disturbed state follow only when the DTM supplied an
                // abort callback at connect time; otherwise the state is left unchanged.
                if (dtmConnectionInfo.AbortCallback != null)
                {
                    var abortMessage = Env.ActiveProtocolProvider.BuildAbortMessage(commReference, DtmMain.DtmSystemGuiLabel, abortReason);
                    dtmConnectionInfo.AbortCallback(abortMessage);

                    ChangeConnectionState(DtmConnectionState.Disturbed);
                }
            }
        }

        /// <summary>
        /// Called when the protocol chip sends a response to a connection request from the FDT application
        /// </summary>
        /// <param name="invokeId"></param>
        /// <param name="response"></param>
        public void OnConnectResponse(string invokeId, string response)
        {
            ManualDtmOperation<string> operation;
            lock (_PendingConnectionRequestOperations)
            {
                // An unknown id, such as one already answered or one removed after a refused call,
                // is logged and ignored.
                if (!_PendingConnectionRequestOperations.TryGetValue(invokeId, out operation))
                {
                    Logger.LogError(this, "OnConnectResponse for unknown invokeId {0}", invokeId);
                    return;
                }
                _PendingConnectionRequestOperations.Remove(invokeId);
            }
            // Completing the nested operation hands the raw XML to the BeginConnect continuation.
            operation?.SetResult(response);
        }

        /// <summary>
        /// Called when the protocol chip sends a response to a disconnection request from the FDT application
        /// </summary>
        /// <param name="invokeId"></param>
        /// <param name="response"></param>
        public void OnDisconnectResponse(string invokeId, string response)
        {
            ManualDtmOperation<string> operation;
            lock (_PendingConnectionRequestOperations)
            {
                if (!_PendingConnectionRequestOperations.TryGetValue(invokeId, out operation))
                {
                    Logger.LogError(this, "OnDisconnectResponse for unknown invokeId {0}", invokeId);
                    return;
                }

                // Connect and disconnect share one map, so this callback completes whichever
                // operation is registered under the id.
                _PendingConnectionRequestOperations.Remove(invokeId);
            }
            operation?.SetResult(response);
        }

        /// <summary>
        /// Called when the protocol chip sends a response to a communication request from the FDT application.
        /// </summary>
        /// <param name="invokeId"></param>
        /// <param name="response"></param>
        public void OnTransactionResponse(string invokeId, string response)
        {
            ManualDtmOperation<string> operation;
            lock (_PendingTransactionRequestOperations)
            {
                if (!_PendingTransactionRequestOperations.TryGetValue(invokeId, out operation))
                {
                    Logger.LogError(this, "OnTrancationResponse for unknown invokeId {0}", invokeId);
                    return;
                }

                // Removing the entry means a duplicate response for the same id is logged as
                // unknown instead of completing the operation twice.
                _PendingTransactionRequestOperations.Remove(invokeId);
            }
            operation?.SetResult(response);
        }

        #endregion IFdtCommunicationEvent

        }
}
