/*
 * Exposes one running device user interface (the "uip") as a WCF service, and brokers each service
 * call to device access, access control, direct access, user settings, tracing, audit trail, file
 * import/export and default-application services taken from the RunningUip passed to the
 * constructor. Most operations follow one Begin/End shape: Begin creates a ManualAsyncResult,
 * starts the matching Begin call on the back-end service, and reports completion or a
 * FaultException from the back-end callback; End blocks on the wait handle and returns Result.
 * Work that touches UI objects is marshalled onto the uip's Dispatcher. Locks, subscriptions and
 * an open direct-access session are recorded as they succeed, and Uninitialize undoes them in a
 * fixed order. Browse, read and write calls are also registered by transaction id so a later
 * Cancel call can reach them.
 */
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Frame.AuditTrail;
using Fdi.Frame.DefaultApplication;
using Fdi.Frame.ImportExport;
using Fdi.Ui.Common;
using Fdi.Ui.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Threading;

namespace Fdi.Ui.DefaultUipManager
{
    /// <summary>
    /// One service object serves every call (InstanceContextMode.Single), and calls may run at the
    /// same time on different threads (ConcurrencyMode.Multiple). Because UseSynchronizationContext
    /// is false, operations do not start on the UI thread, so anything that must run there is
    /// posted explicitly to _dispatcher, and shared lists are guarded by _sync.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        UseSynchronizationContext = false)]
    public abstract class UipServiceBase : IUipServiceContract, IAsyncUninitialization
    {
        /// <summary>
        /// Source of every other dependency: the constructor reads the dispatcher, window factory,
        /// trace, device access and host properties from it. Status, context, culture and InvokeId
        /// are read from it while calls run.
        /// </summary>
        private readonly RunningUip _runningUip;
        /// <summary>
        /// Dispatcher of the uip's UI thread. Completions that must run on that thread, including
        /// every step of the uninitialization chain, are posted here with BeginInvoke.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly IDeviceWindowFactory _deviceWindowFactory;
        private readonly IDeviceModel _deviceModel;
        private readonly IDirectAccess _directAccess;
        private readonly IAccessControl _accessControl;
        private readonly IUserSettings _userSettings;
        private readonly IOpenDefaultApplication _openDefaultApplication;
        private readonly FdiList<HostProperty> _hostProperties;
        private readonly ITrace _trace;
        /// <summary>
        /// Owns the file handles given out by the import and export operations. Its Uninitialize
        /// runs first in the Uninitialize(Action&lt;Exception&gt;) chain.
        /// </summary>
        private readonly FileImportExportHandler _fileImportExportHandle;
        /// <summary>
        /// Subscription ids created through this service and not yet deleted. An id is added only
        /// after EndCreateSubscription succeeds, and removed by BeginDeleteSubscription or by the
        /// uninitialization sweep.
        /// </summary>
        private readonly List<SubscriptionId> _subscriptions = new List<SubscriptionId>();
        /// <summary>
        /// Nodes locked through this service. A node is added only after EndInitLock succeeds, and
        /// removed by BeginExitLock or by the uninitialization sweep that releases each remaining
        /// lock.
        /// </summary>
        private readonly List<NodeSpecifier> _locks = new List<NodeSpecifier>();
        /// <summary>
        /// Single monitor for _subscriptions, _locks and _cancellableTransactions. Code holds it
        /// only around list or dictionary work, never across a back-end call.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Cancellable browse, read and write operations keyed by the caller's transaction id. An
        /// entry is added in the Begin method and removed in EndCancellableOperation, so an id can
        /// only be reused after its End call has run.
        /// </summary>
        private readonly Dictionary<ulong, IAsyncResult> _cancellableTransactions = new Dictionary<ulong, IAsyncResult>();
        /// <summary>
        /// Channel back to the host process. It is set by BeginInitialize, so data change
        /// notifications only reach the host after initialization.
        /// </summary>
        private IUipServiceCallbackContract _callbackProxy;
        /// <summary>
        /// True from the moment EndInitDirectAccess succeeds until an exit is started.
        /// ExitDirectAccess reads it during uninitialization to decide whether a direct-access
        /// session still needs closing.
        /// </summary>
        private bool _pendingDirectAccess;

        protected UipServiceBase(IUipInfo uipInfo)
        {
            // Only the RunningUip object handed out by the service host factory carries the state
            // this class needs. Any other IUipInfo, or null, fails the pattern match and throws
            // before any field is set.
            if (!(uipInfo is RunningUip _runningUip))
            {
                throw new ArgumentException("The 'uipInfo' argument must be an object provided by theCreateServiceHost call to the UipServiceHostFactory.");
            }

            this._runningUip = _runningUip;
            _dispatcher = this._runningUip.Dispatcher;
            _deviceWindowFactory = this._runningUip.UipManager.WindowFactory;
            _userSettings = this._runningUip.UipStartupInfo.UserSettings;
            _trace = this._runningUip.UipManager.DefaultUipManagerClientSite.Trace;
            _deviceModel = this._runningUip.UipStartupInfo.DeviceAccess.DeviceModel;
            _directAccess = this._runningUip.UipStartupInfo.DeviceAccess.DirectAccess;
            _accessControl = this._runningUip.UipStartupInfo.DeviceAccess.AccessControl;
            _openDefaultApplication = this._runningUip.UipManager.DefaultUipManagerClientSite.OpenDefaultApplication;
            _hostProperties = this._runningUip.UipStartupInfo.HostProperties;
            // Each service instance gets its own import/export handler, so file handles opened
            // through one uip are not visible to another.
            _fileImportExportHandle = new FileImportExportHandler(_trace);
        }
        /// <summary>
        /// Derived classes supply the typed callback channel from the current WCF operation
        /// context. BeginInitialize calls it once and keeps the result in _callbackProxy.
        /// </summary>
        protected abstract IUipServiceCallbackContract GetCallbackChannel(OperationContext operationContext);

        // ----------------------------------------
        // Thread-safe by running in the dispatcher
        // Thread-safe asynchronous
        public void Uninitialize(Action<Exception> continuation)
        {
            // Teardown runs as a chain of continuations in this order: close import/export files,
            // exit direct access, delete subscriptions, release locks, then call the caller's
            // continuation. Every step after the file handler runs on the dispatcher thread. Each
            // step calls its continuation even when it fails, so a failure in one step cannot stop
            // the later ones.
            _fileImportExportHandle.Uninitialize(exception =>
            {
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    ExitDirectAccess(() =>
                    {
                        DeleteSubscriptions(() =>
                        {
                            ReleaseLocks(() =>
                            {
                                // The exception handed to the file handler's callback is not
                                // forwarded here. The caller always receives null, whatever
                                // happened along the chain.
                                continuation(null);
                            });
                        });
                    });
                }));
            });
        }

        // This method attempts to exit BeginInitDirectAccess if a call to EndExitDirectAccess has not be done.
        // The continuation is always called even after errors so that the uninitialization sequence continues.
        private void ExitDirectAccess(Action continuation)
        {
            // If no direct-access session is open, there is nothing to exit and the chain moves
            // straight on.
            if (!_pendingDirectAccess)
            {
                continuation();
                return;
            }
            try
            {
                // The flag is cleared before the exit is attempted, so a second uninitialization,
                // or a concurrent BeginExitDirectAccess, will not try to exit the same session
                // again even if this attempt fails.
                _pendingDirectAccess = false;
                // Passes invalidateCache as true on this forced exit. The End call is posted to
                // the dispatcher so that the next teardown step also starts on that thread.
                _directAccess.BeginExitDirectAccess(true, ar => _dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        _directAccess.EndExitDirectAccess(ar);
                        continuation();
                    }
                    catch (Exception exception)
                    {
                        TraceEvent(TraceEventTypes.Information, string.Empty, "Error occured while exiting direct access. Exception:" + exception.Message);
                        continuation();
                    }
                })), null);
            }
            catch (Exception exception)
            {
                // Covers a failure thrown synchronously by BeginExitDirectAccess. The error is
                // only traced and the chain carries on.
                TraceEvent(TraceEventTypes.Information, string.Empty, "Error occured while exiting direct access. Exception:" + exception.Message);
                continuation();
            }
        }

        // Thread-safe by running in the dispatcher
        // Thread-safe asynchronous
        // The continuation is always called even after errors so that the uninitialization sequence continues.
        private void DeleteSubscriptions(Action continuation)
        {
            IEnumerator<SubscriptionId> subscriptionsEnumerator;
            lock (_sync)
            {
                // The ids are copied and the list cleared under the lock. The asynchronous
                // deletions then work from a private snapshot, and any concurrent
                // BeginDeleteSubscription will reject these ids as unknown.
                subscriptionsEnumerator = _subscriptions.ToList().GetEnumerator();
                _subscriptions.Clear();
            }
            // Starts the one-at-a-time walk over the snapshot. An empty snapshot calls the
            // continuation at once.
            DeleteSubscriptions(subscriptionsEnumerator, continuation);
        }

        // Recursive retrieval of channel subscriptionIds for deleting.
        // The continuation is always called even after errors so that the uninitialization sequence continues.
        private void DeleteSubscriptions(IEnumerator<SubscriptionId> subscriptionsEnumerator, Action continuation)
        {
            // Each call advances the enumerator by one. When it runs off the end, the whole walk
            // is done and control passes to the next teardown step.
            if (!subscriptionsEnumerator.MoveNext())
            {
                continuation();
                return;
            }
            // The next deletion starts only from the previous one's completion, so deletions run
            // one after another. For ids A, B and C: A is deleted, its completion on the
            // dispatcher starts B, then C, and then MoveNext fails and the continuation runs.
            // Because completions are queued with BeginInvoke, the call stack does not grow with
            // the number of subscriptions.
            DeleteSubscriptionChannel(subscriptionsEnumerator.Current, () => DeleteSubscriptions(subscriptionsEnumerator, continuation));
        }

        // The continuation is always called even after errors so that the uninitialization sequence continues.
        private void DeleteSubscriptionChannel(SubscriptionId subscriptionId, Action continuation)
        {
            try
            {
                // The End call runs on the dispatcher, which keeps the next recursive step on the
                // UI thread. A failed deletion is traced at Information level and the walk still
                // moves on.
                _deviceModel.BeginDeleteSubscription(subscriptionId, ar => _dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        _deviceModel.EndDeleteSubscription(ar);
                        continuation();
                    }
                    catch (Exception exception)
                    {
                        TraceEvent(TraceEventTypes.Information, string.Empty, "Error occured while deleting subcription channel. Message:" + exception.Message);
                        continuation();
                    }
                })), null);
            }
            catch (Exception exception)
            {
                // A synchronous failure of BeginDeleteSubscription still calls the continuation,
                // so the rest of the snapshot is processed.
                TraceEvent(TraceEventTypes.Information, string.Empty, "Error occured while deleting subcription channel. Message:" + exception.Message);
                continuation();
            }
        }

        // Thread-safe by running in the dispatcher
        // Thread-safe asynchronous
        // The continuation is always called even after errors so that the uninitialization sequence continues.
        private void ReleaseLocks(Action continuation)
        {
            IEnumerator<NodeSpecifier> nodeSpecificerEnumerator;
            lock (_sync)
            {
                // Same snapshot-and-clear step as for subscriptions. A BeginExitLock arriving
                // afterwards will find no recorded lock and throw FdiInvalidStateException.
                nodeSpecificerEnumerator = _locks.ToList().GetEnumerator();
                _locks.Clear();
            }
            // Releases the snapshotted nodes one at a time. An empty list goes straight to the
            // final continuation.
            ReleaseLocks(nodeSpecificerEnumerator, continuation);
        }

        // The continuation is always called even after errors so that the uninitialization sequence continues.
        private void ReleaseLocks(IEnumerator<NodeSpecifier> nodeSpecificerEnumerator, Action continuation)
        {
            if (!nodeSpecificerEnumerator.MoveNext())
            {
                continuation();
                return;
            }
            // The next release starts from the completion of the current one, which mirrors
            // DeleteSubscriptions: strictly sequential, and with no stack growth because
            // completions are queued on the dispatcher.
            ReleaseLock(nodeSpecificerEnumerator.Current, () => ReleaseLocks(nodeSpecificerEnumerator, continuation));
        }

        private void ReleaseLock(NodeSpecifier node, Action continuation)
        {
            try
            {
                // Calls BeginExitLock on the access-control service for one node. The result is
                // finished on the dispatcher, and any error, whether thrown at once or reported at
                // End, is traced and then ignored, so the lock sweep always reaches its
                // continuation.
                _accessControl.BeginExitLock(node, ar => _dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        _accessControl.EndExitLock(ar);
                        continuation();
                    }
                    catch (Exception exception)
                    {
                        TraceEvent(TraceEventTypes.Information, string.Empty, "Error occured while release lock. Message:" + exception.Message);
                        continuation();
                    }
                })), null);
            }
            catch (Exception exception)
            {
                TraceEvent(TraceEventTypes.Information, string.Empty, "Error occured while release lock. Message:" + exception.Message);
                continuation();
            }
        }

        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        public IAsyncResult BeginInitialize(AsyncCallback asyncCallback, object asyncState)
        {
            try
            {
                // Must run inside a WCF operation, because the callback channel is taken from
                // OperationContext.Current. The channel is then handed to the running uip, which
                // records that the host process has connected.
                _callbackProxy = GetCallbackChannel(OperationContext.Current);
                _runningUip.HostProcessConnectedToUipService(_callbackProxy);
            }
            catch (UiEngineException exception)
            {
                // UiEngineException errors reach the client as a UipServiceErrorCode fault and
                // leave the uip as it is.
                throw new FaultException<UipServiceErrorCode>(exception.ToUipServiceErrorCode());
            }
            catch (Exception exception)
            {
                // Any other error marks the running uip as doomed before the client receives the
                // generic UipDoomed fault.
                _runningUip.UipDoomed(exception);
                throw new FaultException<UipServiceErrorCode>(UipServiceErrorCode.UipDoomed);
            }
            // The returned result is created already holding the value false. EndInitialize does
            // not inspect it.
            return new ManualAsyncResult<bool>(asyncCallback, asyncState, false);
        }

        public void EndInitialize(IAsyncResult asyncResult) { }

        public void Uninitialize()
        {
            // Only notifies the running uip that the host is disconnecting. The resource teardown
            // is the separate Uninitialize(Action<Exception>) chain.
            _runningUip.HostProcessDisconnectingFromUipService();
        }

        // ----------------------------------------
        public void MessageBoxOpened(IntPtr messageBoxWindowHandle)
        {
            try
            {
                // Forwards the message box handle to the window factory in fire-and-forget style:
                // the client gets no result, and failures, whether thrown at once or at End, are
                // only traced on the running uip. The completion callback is not marshalled to the
                // dispatcher.
                _deviceWindowFactory.BeginMessageBoxOpened(messageBoxWindowHandle, _runningUip, ar =>
                {
                    try
                    {
                        _deviceWindowFactory.EndMessageBoxOpened(ar);
                    }
                    catch (Exception exception)
                    {
                        _runningUip.TraceError("Error occured during MessageBoxOpened service call.  Exception:" + exception.Message, exception);
                    }
                }, null);
            }
            catch (Exception exception)
            {
                _runningUip.TraceError("Error occured during MessageBoxOpened service call.  Exception:" + exception.Message, exception);
            }
        }

        public void MessageBoxClosed(IntPtr messageBoxWindowHandle)
        {
            try
            {
                // Same fire-and-forget forwarding as MessageBoxOpened, for the closing of a
                // message box.
                _deviceWindowFactory.BeginMessageBoxClosed(messageBoxWindowHandle, _runningUip, ar =>
                {
                    try
                    {
                        _deviceWindowFactory.EndMessageBoxOpened(ar);
                    }
                    catch (Exception exception)
                    {
                        _runningUip.TraceError("Error occured during MessageBoxClosed service call.  Exception:" + exception.Message, exception);
                    }
                }, null);
            }
            catch (Exception exception)
            {
                _runningUip.TraceError("Error occured during MessageBoxClosed service call.  Exception:" + exception.Message, null);
            }
        }

        // ----------------------------------------
        public void Notify(FdiList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
            // Audit trail notifications are dropped silently when the client site has no audit
            // trail. An exception from Notify reaches the caller as a FaultException through
            // InvokeAction.
            InvokeAction(() =>
            {
                if (_runningUip.UipManager.DefaultUipManagerClientSite.AuditTrail != null)
                {
                    _runningUip.UipManager.DefaultUipManagerClientSite.AuditTrail.Notify(auditTrailNotifications, description, isOnlineNotification);
                }
            });
        }

        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        public IAsyncResult BeginOpenDtmUi(Guid functionId, string label, string help, AsyncCallback callback, object asyncState)
        {
            // Returns immediately. Both the start of the operation and the End call run later on
            // the dispatcher. Any fault is delivered through the result, and EndOpenDtmUi blocks
            // until one of the two Report calls has happened.
            ManualAsyncResult<InvokeId> asyncResult = new ManualAsyncResult<InvokeId>(callback, asyncState);
            _runningUip.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    InvokeAction(() =>
                    {
                        // Besides the caller's function id, label and help, the request carries
                        // the uip's own context, trace level, country and culture, so the opened
                        // UI inherits the settings of this uip.
                        _runningUip.UipManager.BeginOpenDtmUi(functionId, label, help,
                            _runningUip.Context, _runningUip.TraceLevel, _runningUip.CurrentCountry, _runningUip.CurrentCulture, ar =>
                            {
                                // The back-end callback may arrive on any thread, so the End call
                                // is posted back to the dispatcher before it runs.
                                _runningUip.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        // Only the InvokeId of the End result is kept. InvokeFunc
                                        // turns any failure into a FaultException, which the catch
                                        // below reports.
                                        InvokeId invokeId = InvokeFunc(() => _runningUip.UipManager.EndOpenDtmUi(ar).InvokeId);
                                        asyncResult.ReportCompletion(invokeId);
                                    }
                                    catch (FaultException exception)
                                    {
                                        asyncResult.ReportFailure(exception);
                                    }
                                }));
                            }, null);
                    });
                }
                catch (FaultException exception)
                {
                    asyncResult.ReportFailure(exception);
                }
            }));
            // The caller receives this object before the dispatcher has run the queued work.
            return asyncResult;
        }

        // Thread-safe independant of the UipService invocation
        public InvokeId EndOpenDtmUi(IAsyncResult asyncResult)
        {
            ManualAsyncResult<InvokeId> typedResult = (ManualAsyncResult<InvokeId>)asyncResult;
            // Blocks the calling thread until ReportCompletion or ReportFailure has run on the
            // result.
            typedResult.AsyncWaitHandle.WaitOne();
            return typedResult.Result;
        }

        // ----------------------------------------
        public IAsyncResult BeginOpenDtmUiModal(Guid functionId, string label, string help, AsyncCallback callback, object asyncState)
        {
            // Same dispatcher round trip as BeginOpenDtmUi. The modal End call returns nothing, so
            // completion is reported with a placeholder false.
            ManualAsyncResult<bool> asyncResult = new ManualAsyncResult<bool>(callback, asyncState);
            _runningUip.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    InvokeAction(() =>
                    {
                        _runningUip.UipManager.BeginOpenDtmUiModal(functionId, label, help,
                            _runningUip.Context, _runningUip.TraceLevel, _runningUip.CurrentCountry, _runningUip.CurrentCulture, ar =>
                            {
                                _runningUip.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        InvokeAction(() => _runningUip.UipManager.EndOpenDtmUiModal(ar));
                                        // Completion is reported only after EndOpenDtmUiModal
                                        // returns without error.
                                        asyncResult.ReportCompletion(false);
                                    }
                                    catch (FaultException exception)
                                    {
                                        asyncResult.ReportFailure(exception);
                                    }
                                }));
                            }, null);
                    });
                }
                catch (FaultException exception)
                {
                    asyncResult.ReportFailure(exception);
                }
            }));
            return asyncResult;
        }

        // Thread-safe independant of the UipService invocation
        public void EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            ManualAsyncResult<bool> asyncResult = new ManualAsyncResult<bool>(callback, asyncState);
            _runningUip.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A null id means "this uip": the running uip's own InvokeId is used instead.
                    if (invokeId == null)
                    {
                        invokeId = _runningUip.InvokeId;
                    }
                    // Unlike the open calls, this one is not wrapped in InvokeAction. Exceptions
                    // are caught by type below and converted with ToFaultException.
                    _runningUip.UipManager.BeginCloseDtmUi(invokeId, ar =>
                    {
                        _runningUip.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                _runningUip.UipManager.EndCloseDtmUi(ar);
                                asyncResult.ReportCompletion(false);
                            }
                            catch (UiEngineException exception)
                            {
                                // When the engine reports UipRefusesToClose, the client receives
                                // an FdiCannotCloseUiException fault carrying the same message.
                                // Any other engine error goes through the general mapping.
                                asyncResult.ReportFailure(exception.ErrorCode == UiEngineErrorCode.UipRefusesToClose ? ToFaultException(new FdiCannotCloseUiException(exception.Message)) : ToFaultException(exception));
                            }
                            catch (Exception exception)
                            {
                                asyncResult.ReportFailure(ToFaultException(exception));
                            }
                        }));
                    }, null);
                }
                catch (UiEngineException exception)
                {
                    // The same mapping is applied when BeginCloseDtmUi itself throws before any
                    // callback.
                    asyncResult.ReportFailure(exception.ErrorCode == UiEngineErrorCode.UipRefusesToClose ? ToFaultException(new FdiCannotCloseUiException(exception.Message)) : ToFaultException(exception));
                }
                catch (Exception exception)
                {
                    asyncResult.ReportFailure(ToFaultException(exception));
                }
            }));
            return asyncResult;
        }

        // Thread-safe independant of the UipService invocation
        public void EndCloseDtmUi(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        public void TraceData(Frame.TraceEventTypes eventType, string classification, string message, string[] data)
        {
            // Runs the trace call through InvokeAction, so an exception from the trace sink
            // reaches the caller as a FaultException. With no trace sink configured, the call does
            // nothing.
            InvokeAction(() =>
            {
                if (_trace != null)
                {
                    object[] objectData = null;
                    // Converts string[] into the object[] that ITrace expects. For {"a","b"} the
                    // sink receives {"a","b"} as objects. Both null and an empty array become
                    // null.
                    if (data != null && data.Length != 0)
                    {
                        objectData = new object[data.Length];
                        for (int i = 0; i < data.Length; ++i)
                        {
                            objectData[i] = data[i];
                        }
                    }
                    _trace.TraceData(eventType, classification, message, objectData);
                }
            });
        }

        public void TraceEvent(Frame.TraceEventTypes eventType, string classification, string message)
        {
            InvokeAction(() =>
            {
                if (_trace != null)
                {
                    _trace.TraceEvent(eventType, classification, message);
                }
            });
        }

        // ----------------------------------------
        public FdiList<Frame.UserSetting> LoadUserSettings()
        {
            // Loads the user settings synchronously on the calling thread. Any failure from the
            // settings store is returned to the client as a FaultException.
            return InvokeFunc(() => _userSettings.LoadUserSettings());
        }

        public void SaveUserSettings(FdiList<Frame.UserSetting> settings)
        {
            // Saves synchronously, with the same fault conversion as LoadUserSettings.
            InvokeAction(() => _userSettings.SaveUserSettings(settings));
        }

        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        public IAsyncResult BeginInitImport(string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState)
        {
            // Import starts with a file dialog, so the window factory is called on the dispatcher.
            // The returned result completes only after the user has chosen a file and the handler
            // has opened it.
            ManualAsyncResult<InitImportResponse> asyncOperation = new ManualAsyncResult<InitImportResponse>(callback, asyncState);
            _dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The factory's callback may come on another thread.
                    // CreateImportFileDialogCompleted moves the rest of the work back onto the
                    // dispatcher.
                    _deviceWindowFactory.BeginCreateImportFileDialog(_runningUip, suggestedFileName, filter, suggestedFilterIndex, ar =>
                    {
                        CreateImportFileDialogCompleted(ar, asyncOperation);
                    }, null);
                }
                catch (Exception exception)
                {
                    asyncOperation.ReportFailure(ToFaultException(exception));
                }
            }));
            return asyncOperation;
        }

        public InitImportResponse EndInitImport(IAsyncResult asyncResult)
        {
            ManualAsyncResult<InitImportResponse> typedResult = (ManualAsyncResult<InitImportResponse>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            return typedResult.Result;
        }

        // Back on the thread of _dispatcher
        private void CreateImportFileDialogCompleted(IAsyncResult asyncResult, ManualAsyncResult<InitImportResponse> asyncOperation)
        {
            // Marshals dialog completion to the UI thread, where the dialog object must be shown.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                CreateImportFileDialogCompletedOnDispatcher(asyncResult, asyncOperation);
            }));
        }

        // On the thread of _dispatcher
        private void CreateImportFileDialogCompletedOnDispatcher(IAsyncResult asyncResult, ManualAsyncResult<InitImportResponse> asyncOperation)
        {
            IFileDialog fileDialog = null;
            try
            {
                // A failure to create the dialog is reported through the catch below, like a user
                // cancel.
                fileDialog = _deviceWindowFactory.EndCreateImportFileDialog(asyncResult);
                // ShowDialog blocks this dispatcher callback until the user closes the dialog.
                // While it is open, the uip may be closed.
                bool? result = fileDialog.ShowDialog();
                // If the uip started deactivating, was deactivated or was disposed while the
                // dialog was open, the method returns without reporting anything on the result.
                if (IsUipClosed())
                {
                    // Then it is too late to pursue the service invocation. Abandon this operation
                    return;
                }
                // A null or false dialog result means the user dismissed the dialog. It becomes an
                // FdiRequestCancelledException fault for the client.
                if (!result.HasValue || !result.Value)
                {
                    throw new FdiRequestCancelledException("User has canceled import operation");
                }
                // Import needs an existing file. An empty name (OK pressed with nothing selected)
                // or a path that no longer exists becomes an FdiUnexpectedErrorException fault
                // that includes the chosen path.
                if (string.IsNullOrEmpty(fileDialog.FullyQualifiedFileName) || !System.IO.File.Exists(fileDialog.FullyQualifiedFileName))
                {
                    // FullyQualifiedFileName will never be null, it could just be an empty string if the user pressed the OK button but did not
                    // select any file.
                    throw new FdiUnexpectedErrorException("Selected file not is not available for import. Path selected : " + fileDialog.FullyQualifiedFileName);
                }
            }
            catch (Exception exception)
            {
                asyncOperation.ReportFailure(ToFaultException(exception));
                return;
            }
            // Reached only when the dialog produced a usable path. The filter index the user
            // picked is passed along so the response can return it.
            OpenFileToImport(fileDialog.FullyQualifiedFileName, fileDialog.SelectedFilterIndex, asyncOperation);
        }

        private void OpenFileToImport(string path, int selecteFilterIndex, ManualAsyncResult<InitImportResponse> asyncOperation)
        {
            // The handler gives back either a handle or an exception. The response bundles the
            // handle with the chosen path and filter index, and the client uses that handle in
            // ReadImport and FinishImport.
            _fileImportExportHandle.OpenFileToImport(path, (handle, exception) =>
            {
                if (exception != null)
                {
                    asyncOperation.ReportFailure(ToFaultException(exception));
                    return;
                }
                InitImportResponse response = new InitImportResponse() { FileHandle = handle, FullyQualifiedFileName = path, SelectedFilterIndex = selecteFilterIndex };
                asyncOperation.ReportCompletion(response);
            });
        }

        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        public IAsyncResult BeginReadImport(uint fileHandle, int maxLength, AsyncCallback callback, object asyncState)
        {
            // No dispatcher is involved: the read goes straight to the file handler, which reads
            // up to maxLength bytes from the given handle. Handler errors reach the client through
            // the result as faults.
            ManualAsyncResult<byte[]> asyncOperation = new ManualAsyncResult<byte[]>(callback, asyncState);
            _fileImportExportHandle.ReadImport(fileHandle, maxLength, (data, exception) =>
            {
                if (exception != null)
                {
                    asyncOperation.ReportFailure(ToFaultException(exception));
                    return;
                }
                asyncOperation.ReportCompletion(data);
            });
            return asyncOperation;
        }

        // Thread-safe independant of the UipService invocation
        public byte[] EndReadImport(IAsyncResult asyncResult)
        {
            ManualAsyncResult<byte[]> typedResult = (ManualAsyncResult<byte[]>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            return typedResult.Result;
        }

        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        public IAsyncResult BeginFinishImport(uint fileHandle, AsyncCallback callback, object asyncState)
        {
            ManualAsyncResult<bool> asyncOperation = new ManualAsyncResult<bool>(callback, asyncState);
            // Closes the import handle. Completion carries only the placeholder false, and errors
            // are converted to faults.
            _fileImportExportHandle.CloseImportFile(fileHandle, exception =>
            {
                if (exception != null)
                {
                    asyncOperation.ReportFailure(ToFaultException(exception));
                    return;
                }
                asyncOperation.ReportCompletion(false);
            });
            return asyncOperation;
        }

        // Thread-safe independant of the UipService invocation
        public void EndFinishImport(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        public IAsyncResult BeginInitExport(string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState)
        {
            // Mirrors BeginInitImport, but asks the window factory for an export dialog. The
            // result completes once the export file has been created or opened.
            ManualAsyncResult<InitExportResponse> asyncOperation = new ManualAsyncResult<InitExportResponse>(callback, asyncState);
            _dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    _deviceWindowFactory.BeginCreateExportFileDialog(_runningUip, suggestedFileName, filter, suggestedFilterIndex, ar =>
                    {
                        CreateExportFileDialogCompleted(ar, asyncOperation);
                    }, null);
                }
                catch (Exception exception)
                {
                    asyncOperation.ReportFailure(ToFaultException(exception));
                }
            }));
            return asyncOperation;
        }

        public InitExportResponse EndInitExport(IAsyncResult asyncResult)
        {
            ManualAsyncResult<InitExportResponse> typedResult = (ManualAsyncResult<InitExportResponse>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            return typedResult.Result;
        }

        // Back on the thread of _dispatcher
        private void CreateExportFileDialogCompleted(IAsyncResult asyncResult, ManualAsyncResult<InitExportResponse> asyncOperation)
        {
            _dispatcher.BeginInvoke(new Action(() =>
            {
                CreateExportFileDialogCompletedOnDispatcher(asyncResult, asyncOperation);
            }));
        }

        // On the thread of _dispatcher
        private void CreateExportFileDialogCompletedOnDispatcher(IAsyncResult asyncResult, ManualAsyncResult<InitExportResponse> asyncOperation)
        {
            IFileDialog fileDialog = null;
            try
            {
                fileDialog = _deviceWindowFactory.EndCreateExportFileDialog(asyncResult);
                bool? result = fileDialog.ShowDialog();
                if (IsUipClosed())
                {
                    // Then it is too late to pursue the service invocation. Abandon this operation
                    return;
                }
                if (!result.HasValue || !result.Value)
                {
                    throw new FdiRequestCancelledException("User has canceled import operation");
                }
                // Unlike import, the path is not checked for existence, because the handler is
                // asked to create the file or open an existing one.
                if (string.IsNullOrEmpty(fileDialog.FullyQualifiedFileName))
                {
                    throw new FdiUnexpectedErrorException("File path to export not selected.");
                }
            }
            catch (Exception exception)
            {
                asyncOperation.ReportFailure(ToFaultException(exception));
                return;
            }
            // Runs only after a non-empty path was chosen and the uip was still open when the
            // dialog closed.
            CreateOrOpenFileToExport(fileDialog.FullyQualifiedFileName, fileDialog.SelectedFilterIndex, asyncOperation);
        }

        private void CreateOrOpenFileToExport(string path, int selecteFilterIndex, ManualAsyncResult<InitExportResponse> asyncOperation)
        {
            // As with import, the response returns the handle together with the chosen path and
            // filter index. The client uses the handle for WriteExport and FinishExport.
            _fileImportExportHandle.CreateOrOpenFileToExport(path, (handle, exception) =>
            {
                if (exception != null)
                {
                    asyncOperation.ReportFailure(ToFaultException(exception));
                    return;
                }
                InitExportResponse response = new InitExportResponse() { FileHandle = handle, FullyQualifiedFileName = path, SelectedFilterIndex = selecteFilterIndex };
                asyncOperation.ReportCompletion(response);
            });
        }

        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        public IAsyncResult BeginWriteExport(uint fileHandle, byte[] data, AsyncCallback callback, object asyncState)
        {
            ManualAsyncResult<bool> asyncOperation = new ManualAsyncResult<bool>(callback, asyncState);
            // Writes the given bytes to an open export handle through the file handler, without
            // going through the dispatcher.
            _fileImportExportHandle.WriteExport(fileHandle, data, exception =>
            {
                if (exception != null)
                {
                    asyncOperation.ReportFailure(ToFaultException(exception));
                    return;
                }
                asyncOperation.ReportCompletion(false);
            });
            return asyncOperation;
        }

        // Thread-safe independant of the UipService invocation
        public void EndWriteExport(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        public IAsyncResult BeginFinishExport(uint fileHandle, bool doSave, AsyncCallback callback, object asyncState)
        {
            ManualAsyncResult<bool> asyncOperation = new ManualAsyncResult<bool>(callback, asyncState);
            // doSave is passed through, so the handler decides on close whether the written data
            // is kept.
            _fileImportExportHandle.CloseExportFile(fileHandle, doSave, exception =>
            {
                if (exception != null)
                {
                    asyncOperation.ReportFailure(ToFaultException(exception));
                    return;
                }
                asyncOperation.ReportCompletion(false);
            });
            return asyncOperation;
        }

        // Thread-safe independant of the UipService invocation
        public void EndFinishExport(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        public IAsyncResult BeginInitOpenDefaultApplication(string suggestedFileName, AsyncCallback callback, object asyncState)
        {
            // Starts the default-application sequence (init, write, finish) on the client site.
            // The handle returned by End is then passed to the write and finish calls.
            var operation = new ManualAsyncResult<uint>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    _openDefaultApplication.BeginInitOpenDefaultApplication(suggestedFileName, ar =>
                    {
                        try
                        {
                            // The End call is wrapped in InvokeFunc, so an error reaches the
                            // client as a FaultException. The broad catch also covers any
                            // exception from ReportCompletion.
                            var handle = InvokeFunc(() => _openDefaultApplication.EndInitOpenDefaultApplication(ar));
                            operation.ReportCompletion(handle);
                        }
                        catch (Exception ex)
                        {
                            operation.ReportFailure(ex);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                operation.ReportFailure(exception);
            }
            return operation;
        }

        public uint EndInitOpenDefaultApplication(IAsyncResult asyncResult)
        {
            var typedResult = (ManualAsyncResult<uint>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            return typedResult.Result;
        }

        // ----------------------------------------
        public IAsyncResult BeginWriteOpenDefaultApplication(uint fileHandle, byte[] data, AsyncCallback callback, object asyncState)
        {
            // Sends one block of bytes for a handle obtained from BeginInitOpenDefaultApplication.
            var operation = new ManualAsyncResult<bool>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    _openDefaultApplication.BeginWriteOpenDefaultApplication(fileHandle, data, ar =>
                    {
                        try
                        {
                            InvokeAction(() => _openDefaultApplication.EndWriteOpenDefaultApplication(ar));
                            operation.ReportCompletion(false);
                        }
                        catch (Exception ex)
                        {
                            operation.ReportFailure(ex);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                operation.ReportFailure(exception);
            }
            return operation;
        }

        public void EndWriteOpenDefaultApplication(IAsyncResult asyncResult)
        {
            var typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        public IAsyncResult BeginFinishOpenDefaultApplication(uint fileHandle, bool doOpen, AsyncCallback callback, object asyncState)
        {
            // Ends the sequence for the handle. doOpen is passed through to decide whether the
            // file is actually opened.
            var operation = new ManualAsyncResult<bool>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    _openDefaultApplication.BeginFinishOpenDefaultApplication(fileHandle, doOpen, ar =>
                    {
                        try
                        {
                            InvokeAction(() => _openDefaultApplication.EndFinishOpenDefaultApplication(ar));
                            operation.ReportCompletion(false);
                        }
                        catch (Exception ex)
                        {
                            operation.ReportFailure(ex);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                operation.ReportFailure(exception);
            }
            return operation;
        }

        public void EndFinishOpenDefaultApplication(IAsyncResult asyncResult)
        {
            var typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }


        // ----------------------------------------
        // Thread-safe independant of the UipService invocation
        // Already thread-safe when constructed.
        public FdiList<HostProperty> GetHostingProperties()
        {
            // Returns the same list instance that came in the startup info. No copy is made per
            // call.
            return _hostProperties;
        }

        // ----------------------------------------
        public IAsyncResult BeginInitLock(NodeSpecifier node, string context, AsyncCallback callback, object asyncState)
        {
            ManualAsyncResult<bool> asyncOperation = new ManualAsyncResult<bool>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    // A null node is rejected before any back-end call. InvokeAction converts the
                    // exception into an FdiInvalidNodeException fault, which the outer catch
                    // reports through the result.
                    if (node == null)
                    {
                        throw new FdiInvalidNodeException("Invalid node(null) is supplied to InitLock.");
                    }
                    // The back-end callback is not marshalled to the dispatcher. Recording and
                    // reporting happen on whatever thread access control completes on.
                    _accessControl.BeginInitLock(node, context, ar =>
                   {
                       try
                       {
                           InvokeAction(() => _accessControl.EndInitLock(ar));
                           lock (_sync)
                           {
                               // The node is recorded only after the lock was really granted, so
                               // the uninitialization sweep releases exactly the locks this
                               // service acquired. Locking the same node twice records it twice.
                               _locks.Add(node);
                           }
                           asyncOperation.ReportCompletion(false);
                       }
                       catch (FaultException exception)
                       {
                           asyncOperation.ReportFailure(exception);
                       }
                   }, null);
                });
            }
            catch (FaultException exception)
            {
                asyncOperation.ReportFailure(exception);
            }
            return asyncOperation;
        }

        public void EndInitLock(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        public IAsyncResult BeginExitLock(NodeSpecifier node, AsyncCallback callback, object asyncState)
        {
            ManualAsyncResult<bool> asyncOperation = new ManualAsyncResult<bool>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    lock (_sync)
                    {
                        // Nodes are matched by NodePath and UseOnline rather than by reference,
                        // because the client sends a fresh NodeSpecifier. A null node, or one with
                        // no recorded lock, throws FdiInvalidStateException, which reaches the
                        // client as a fault.
                        var existingNode = node == null ? null : _locks.FirstOrDefault(x => x.NodePath == node.NodePath && x.UseOnline == node.UseOnline);
                        if (existingNode == null)
                        {
                            throw new FdiInvalidStateException("Releasing lock on a node '" + node?.NodePath + "' for which lock was not acquired.");
                        }
                        // The record is removed before the back-end release starts, so a failed
                        // release is not retried by the uninitialization sweep.
                        _locks.Remove(existingNode);
                    }
                    // The caller's node object, not the recorded one, is passed to access control.
                    _accessControl.BeginExitLock(node, ar =>
                   {
                       try
                       {
                           InvokeAction(() => _accessControl.EndExitLock(ar));
                           asyncOperation.ReportCompletion(false);
                       }
                       catch (FaultException exception)
                       {
                           asyncOperation.ReportFailure(exception);
                       }
                   }, null);
                });
            }
            catch (FaultException exception)
            {
                asyncOperation.ReportFailure(exception);
            }
            return asyncOperation;
        }

        public void EndExitLock(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        /// <summary>
        /// Thread-safe independant of the UipService invocation
        /// Send call to operation to the service on :
        /// CancellableAsyncOperation provide a wait handle, allow to take its time to an async operation to return.
        /// </summary>
        public IAsyncResult BeginBrowse(ulong transactionId, NodeSpecifier nodeToBrowse, AsyncCallback callback, object asyncState)
        {
            // The operation carries the device model's CancelBrowse as its cancel action, so
            // CancelBrowse(transactionId) can later stop the real browse through it.
            CancellableAsyncOperation<FdiList<BrowseResult>> asyncOperation = new CancellableAsyncOperation<FdiList<BrowseResult>>(_deviceModel.CancelBrowse, callback, asyncState);
            try
            {
                // Registration happens before the browse starts, so a cancel that arrives during
                // startup can find the operation. A transaction id still in use throws
                // FdiUnexpectedErrorException, which is not a FaultException and so leaves
                // BeginBrowse directly rather than through the result.
                AddCancellableTransaction(transactionId, asyncOperation);
                InvokeAction(() =>
                {
                    IAsyncResult actualOperation = _deviceModel.BeginBrowse(nodeToBrowse, ar =>
                    {
                        try
                        {
                            FdiList<BrowseResult> results = InvokeFunc(() => _deviceModel.EndBrowse(ar));
                            asyncOperation.ReportCompletion(results);
                        }
                        catch (Exception ex)
                        {
                            asyncOperation.ReportFailure(ex);
                        }
                    }, null);
                    // Handing over the device model's own IAsyncResult releases any Cancel call
                    // waiting for it.
                    asyncOperation.SetAsyncOperation(actualOperation);
                });
            }
            catch (FaultException exception)
            {
                asyncOperation.ReportFailure(exception);
            }
            return asyncOperation;
        }

        /// <summary>
        /// Thread-safe independant of the UipService invocation
        /// </summary>
        public void CancelBrowse(ulong transactionId)
        {
            // An unknown id yields null, so the cancel is ignored. An id that belongs to a read or
            // write fails the type check and reaches the caller as a fault. Cancel may block until
            // the browse has actually started.
            InvokeAction(() => GetCancellableTransaction<CancellableAsyncOperation<FdiList<BrowseResult>>>(transactionId)?.Cancel());
        }

        /// <summary>
        /// Thread-safe independant of the UipService invocation
        /// Wait until the wait handle has been signaled
        /// </summary>
        public FdiList<BrowseResult> EndBrowse(IAsyncResult asyncResult)
        {
            // Waits for the browse, removes its transaction entry, and disposes the operation
            // before returning the results.
            return EndCancellableOperation<FdiList<BrowseResult>>(asyncResult);
        }

        // ----------------------------------------
        public IAsyncResult BeginRead(ulong transactionId, FdiList<ReadSpecifier> attributesToRead, bool returnInnerErrorInfo, uint maxAge, AsyncCallback callback, object asyncState)
        {
            // Same cancellable pattern as BeginBrowse, with CancelRead as the cancel action.
            // maxAge and returnInnerErrorInfo are passed unchanged to the device model.
            CancellableAsyncOperation<FdiList<ReadResult>> asyncOperation = new CancellableAsyncOperation<FdiList<ReadResult>>(_deviceModel.CancelRead, callback, asyncState);
            try
            {
                AddCancellableTransaction(transactionId, asyncOperation);
                InvokeAction(() =>
                {
                    IAsyncResult actualOperation = _deviceModel.BeginRead(attributesToRead, returnInnerErrorInfo, maxAge, ar =>
                    {
                        try
                        {
                            FdiList<ReadResult> results = InvokeFunc(() => _deviceModel.EndRead(ar));
                            asyncOperation.ReportCompletion(results);
                        }
                        catch (FaultException exception)
                        {
                            asyncOperation.ReportFailure(exception);
                        }
                    }, null);
                    asyncOperation.SetAsyncOperation(actualOperation);
                });
            }
            catch (FaultException exception)
            {
                asyncOperation.ReportFailure(exception);
            }
            return asyncOperation;
        }

        // Thread-safe independant of the UipService invocation
        public void CancelRead(ulong transactionId)
        {
            // Uses the same lookup as CancelBrowse. It only cancels when the id belongs to a read
            // that is still registered.
            InvokeAction(() => GetCancellableTransaction<CancellableAsyncOperation<FdiList<ReadResult>>>(transactionId)?.Cancel());
        }

        // Thread-safe independant of the UipService invocation
        public FdiList<ReadResult> EndRead(IAsyncResult asyncResult)
        {
            // Removes the transaction id and disposes the operation, so the id becomes free for a
            // new call.
            return EndCancellableOperation<FdiList<ReadResult>>(asyncResult);
        }

        // ----------------------------------------
        public IAsyncResult BeginWrite(ulong transactionId, FdiList<WriteSpecifier> variablesToWrite, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
        {
            // Same cancellable pattern for writes, with CancelWrite as the cancel action.
            CancellableAsyncOperation<FdiList<WriteResult>> asyncOperation = new CancellableAsyncOperation<FdiList<WriteResult>>(_deviceModel.CancelWrite, callback, asyncState);
            try
            {
                AddCancellableTransaction(transactionId, asyncOperation);
                InvokeAction(() =>
                {
                    IAsyncResult actualOperation = _deviceModel.BeginWrite(variablesToWrite, returnInnerErrorInfo, ar =>
                    {
                        try
                        {
                            FdiList<WriteResult> results = InvokeFunc(() => _deviceModel.EndWrite(ar));
                            asyncOperation.ReportCompletion(results);
                        }
                        catch (FaultException exception)
                        {
                            asyncOperation.ReportFailure(exception);
                        }
                    }, null);
                    asyncOperation.SetAsyncOperation(actualOperation);
                });
            }
            catch (FaultException exception)
            {
                asyncOperation.ReportFailure(exception);
            }
            return asyncOperation;
        }

        // Thread-safe independant of the UipService invocation
        public void CancelWrite(ulong transactionId)
        {
            // Like CancelRead, an id that is unknown, or already ended, is ignored.
            InvokeAction(() => GetCancellableTransaction<CancellableAsyncOperation<FdiList<WriteResult>>>(transactionId)?.Cancel());
        }

        // Thread-safe independant of the UipService invocation
        public FdiList<WriteResult> EndWrite(IAsyncResult asyncResult)
        {
            return EndCancellableOperation<FdiList<WriteResult>>(asyncResult);
        }

        // ----------------------------------------
        public IAsyncResult BeginCreateSubscription(uint requestedUpdateRate, AsyncCallback callback, object asyncState)
        {
            // Creates a device-model subscription whose change notifications go to
            // DataChangeNotification. The new id is recorded so that uninitialization can delete
            // it.
            ManualAsyncResult<SubscriptionId> asyncOperation = new ManualAsyncResult<SubscriptionId>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    // DataChangeNotification is passed as the per-subscription callback, so
                    // changes from every subscription of this uip flow through that one method.
                    _deviceModel.BeginCreateSubscription(requestedUpdateRate, DataChangeNotification, ar =>
                    {
                        try
                        {
                            SubscriptionId subscriptionId = InvokeFunc(() => _deviceModel.EndCreateSubscription(ar));
                            lock (_sync)
                            {
                                // Recorded only after the device model confirmed the subscription.
                                _subscriptions.Add(subscriptionId);
                            }
                            asyncOperation.ReportCompletion(subscriptionId);
                        }
                        catch (Exception exception)
                        {
                            asyncOperation.ReportFailure(exception);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                asyncOperation.ReportFailure(exception);
            }
            return asyncOperation;
        }

        private void DataChangeNotification(SubscriptionId subscriptionId, FdiList<ChangeNotificationData> changeNotificationData)
        {
            try
            {
                // Forwards the change set to the host over the callback channel without waiting
                // for it. Failures in either half of the call are only traced, so a broken channel
                // never reaches the device model's notifier.
                _callbackProxy.BeginDataChangeNotification(subscriptionId, changeNotificationData, ar =>
                {
                    try
                    {
                        _callbackProxy.EndDataChangeNotification(ar);
                    }
                    catch (Exception exception)
                    {
                        _runningUip.TraceError("Error occured during data change notification for subscriptionId: " + subscriptionId?.ToString() + ". Exception:" + exception.Message, exception);
                    }
                }, null);
            }
            catch (Exception exception)
            {
                _runningUip.TraceError("Error occured during data change notification for subscriptionId: " + subscriptionId?.ToString() + ". Exception:" + exception.Message, exception);
            }
        }

        // Thread-safe independant of the UipService invocation
        public SubscriptionId EndCreateSubscription(IAsyncResult asyncResult)
        {
            ManualAsyncResult<SubscriptionId> typedResult = (ManualAsyncResult<SubscriptionId>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            return typedResult.Result;
        }

        // ----------------------------------------
        public IAsyncResult BeginSubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
        {
            // Adds monitored items to an existing subscription. The id is not checked against
            // _subscriptions here; the device model validates it.
            ManualAsyncResult<FdiList<SubscribeResult>> asyncOperation = new ManualAsyncResult<FdiList<SubscribeResult>>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    _deviceModel.BeginSubscribe(subscriptionId, monitoredItemsToAdd, returnInnerErrorInfo, ar =>
                    {
                        try
                        {
                            var results = InvokeFunc(() => _deviceModel.EndSubscribe(ar));
                            asyncOperation.ReportCompletion(results);
                        }
                        catch (FaultException exception)
                        {
                            asyncOperation.ReportFailure(exception);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                asyncOperation.ReportFailure(exception);
            }
            return asyncOperation;
        }

        // Thread-safe independant of the UipService invocation
        public FdiList<SubscribeResult> EndSubscribe(IAsyncResult asyncResult)
        {
            ManualAsyncResult<FdiList<SubscribeResult>> typedResult = (ManualAsyncResult<FdiList<SubscribeResult>>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            return typedResult.Result;
        }

        // ----------------------------------------
        public IAsyncResult BeginUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds, AsyncCallback callback, object asyncState)
        {
            // Removes monitored items by id. The subscription itself stays open and stays
            // recorded.
            ManualAsyncResult<FdiList<UnsubscribeResult>> asyncOperation = new ManualAsyncResult<FdiList<UnsubscribeResult>>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    _deviceModel.BeginUnsubscribe(subscriptionId, monitoredItemIds, ar =>
                    {
                        try
                        {
                            var results = InvokeFunc(() => _deviceModel.EndUnsubscribe(ar));
                            asyncOperation.ReportCompletion(results);
                        }
                        catch (FaultException exception)
                        {
                            asyncOperation.ReportFailure(exception);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                asyncOperation.ReportFailure(exception);
            }
            return asyncOperation;
        }

        // Thread-safe independant of the UipService invocation
        public FdiList<UnsubscribeResult> EndUnsubscribe(IAsyncResult asyncResult)
        {
            ManualAsyncResult<FdiList<UnsubscribeResult>> typedResult = (ManualAsyncResult<FdiList<UnsubscribeResult>>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            return typedResult.Result;
        }

        // ----------------------------------------
        public IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, AsyncCallback callback, object asyncState)
        {
            ManualAsyncResult<bool> asyncOperation = new ManualAsyncResult<bool>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    lock (_sync)
                    {
                        // Only ids created through this service and not yet deleted are accepted.
                        // List.Contains uses SubscriptionId's equality. Any other id becomes an
                        // FdiInvalidSubscriptionIdException fault.
                        if (subscriptionId == null || !_subscriptions.Contains(subscriptionId))
                        {
                            throw new FdiInvalidSubscriptionIdException("Invalid subscriptionId supplied.");
                        }
                        // Removed from the record before the device model deletes it, so the
                        // uninitialization sweep will not try again even if this deletion fails.
                        _subscriptions.Remove(subscriptionId);
                    }
                    _deviceModel.BeginDeleteSubscription(subscriptionId, ar =>
                    {
                        try
                        {
                            InvokeAction(() => _deviceModel.EndDeleteSubscription(ar));
                            asyncOperation.ReportCompletion(false);
                        }
                        catch (Exception exception)
                        {
                            asyncOperation.ReportFailure(exception);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                asyncOperation.ReportFailure(exception);
            }
            return asyncOperation;
        }

        // Thread-safe independant of the UipService invocation
        public void EndDeleteSubscription(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        // _pendingDirectAccess available to End method
        public IAsyncResult BeginInitDirectAccess(string context, AsyncCallback callback, object asyncState)
        {
            ManualAsyncResult<bool> asyncResult = new ManualAsyncResult<bool>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    // Opens a direct-access session. The pending flag is set only in the
                    // completion, after EndInitDirectAccess returns.
                    _directAccess.BeginInitDirectAccess(context, ar =>
                    {
                        try
                        {
                            InvokeAction(() => _directAccess.EndInitDirectAccess(ar));
                            // From here, uninitialization will exit direct access unless
                            // BeginExitDirectAccess is called first.
                            _pendingDirectAccess = true;
                            asyncResult.ReportCompletion(false);
                        }
                        catch (FaultException exception)
                        {
                            asyncResult.ReportFailure(exception);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                asyncResult.ReportFailure(exception);
            }
            return asyncResult;
        }

        // Thread-safe independant of the UipService invocation
        public void EndInitDirectAccess(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        public IAsyncResult BeginTransfer(string sendData, AsyncCallback callback, object asyncState)
        {
            // Sends raw data over direct access and returns the device's reply string from
            // EndTransfer.
            ManualAsyncResult<string> asyncResult = new ManualAsyncResult<string>(callback, asyncState);
            try
            {
                InvokeAction(() =>
                {
                    _directAccess.BeginTransfer(sendData, ar =>
                    {
                        try
                        {
                            string receiveData = InvokeFunc(() => _directAccess.EndTransfer(ar));
                            asyncResult.ReportCompletion(receiveData);
                        }
                        catch (FaultException exception)
                        {
                            asyncResult.ReportFailure(exception);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                asyncResult.ReportFailure(exception);
            }
            return asyncResult;
        }

        // Thread-safe independant of the UipService invocation
        public string EndTransfer(IAsyncResult asyncResult)
        {
            ManualAsyncResult<string> typedResult = (ManualAsyncResult<string>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            return typedResult.Result;
        }

        // ----------------------------------------
        // This method is called as part of the uninitialization procedure. Its execution by the Host process
        // allows the uninitialization to properly exit the DirectAccess mode.
        // Services only call this method if they have idle time or upon uninitialization if they are in direct access.
        public IAsyncResult BeginExitDirectAccess(bool invalidateCache, AsyncCallback callback, object asyncState)
        {
            ManualAsyncResult<bool> asyncResult = new ManualAsyncResult<bool>(callback, asyncState);
            try
            {
                // Clearing the flag before the call keeps ExitDirectAccess in the uninitialization
                // chain from exiting the same session a second time. The flag is not restored if
                // the exit fails.
                _pendingDirectAccess = false;
                InvokeAction(() =>
                {
                    // The caller chooses invalidateCache here, while the forced exit during
                    // uninitialization always passes true.
                    _directAccess.BeginExitDirectAccess(invalidateCache, ar =>
                    {
                        try
                        {
                            InvokeAction(() => _directAccess.EndExitDirectAccess(ar));
                            asyncResult.ReportCompletion(false);
                        }
                        catch (FaultException exception)
                        {
                            asyncResult.ReportFailure(exception);
                        }
                    }, null);
                });
            }
            catch (FaultException exception)
            {
                asyncResult.ReportFailure(exception);
            }
            return asyncResult;
        }

        // Thread-safe independant of the UipService invocation
        public void EndExitDirectAccess(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> typedResult = (ManualAsyncResult<bool>)asyncResult;
            typedResult.AsyncWaitHandle.WaitOne();
            _ = typedResult.Result;
        }

        // ----------------------------------------
        private void AddCancellableTransaction(ulong transactionId, IAsyncResult asyncOperation)
        {
            lock (_sync)
            {
                // Transaction ids must be unique among operations not yet ended. A second Begin
                // with a live id throws.
                if (_cancellableTransactions.ContainsKey(transactionId))
                {
                    throw new FdiUnexpectedErrorException("The transactionId supplied is already in use.");
                }
                _cancellableTransactions.Add(transactionId, asyncOperation);
            }
        }

        private void RemoveCancellableTransaction(IAsyncResult asyncOperation)
        {
            lock (_sync)
            {
                // The entry is found by reference to the operation, because End only has the
                // IAsyncResult and not the transaction id.
                var transaction = _cancellableTransactions.FirstOrDefault(a => a.Value == asyncOperation);
                _ = _cancellableTransactions.Remove(transaction.Key);
            }
        }

        private T GetCancellableTransaction<T>(ulong transactionId) where T : IAsyncResult
        {
            lock (_sync)
            {
                // A cancel can arrive before its Begin call has registered the id. Returning
                // default makes the caller's ?.Cancel do nothing.
                if (!_cancellableTransactions.ContainsKey(transactionId))
                {
                    // Its possible to receive the cancel before the services actually has the transaction, as these are async service calls.
                    return default;
                }
                // The id exists but belongs to another kind of operation, for example a read id
                // passed to CancelWrite.
                if (!(_cancellableTransactions[transactionId] is T))
                {
                    throw new FdiUnexpectedErrorException("Invalid transcationId supplied.");
                }
                return (T)_cancellableTransactions[transactionId];
            }
        }

        private TReturn EndCancellableOperation<TReturn>(IAsyncResult asyncResult)
        {
            CancellableAsyncOperation<TReturn> typedResult = null;
            try
            {
                // The cast fails for any IAsyncResult not created by the matching Begin method.
                // The finally block then has nothing to dispose.
                typedResult = (CancellableAsyncOperation<TReturn>)asyncResult;
                typedResult.AsyncWaitHandle.WaitOne();
                // The id is freed only after the operation has finished, so a cancel that arrives
                // late finds no entry and is ignored.
                RemoveCancellableTransaction(typedResult);
                return typedResult.Result;
            }
            finally
            {
                // Releases the operation's reset event even when Result throws.
                typedResult?.Dispose();
            }
        }

        // ----------------------------------------
        private bool IsUipClosed()
        {
            // Three statuses count as closed: Deactivating, Deactivated and Disposed. Dialog
            // completions use this to abandon work once the uip has gone away.
            return _runningUip.Status == UipStatus.Deactivating || _runningUip.Status == UipStatus.Deactivated || _runningUip.Status == UipStatus.Disposed;
        }

        private static T InvokeFunc<T>(Func<T> method)
        {
            try
            {
                // Every exception from the delegate is rethrown as a FaultException through
                // ToFaultException. That is why callers around InvokeFunc and InvokeAction catch
                // only FaultException.
                return method();
            }
            catch (Exception exception)
            {
                throw ToFaultException(exception);
            }
        }
        private static void InvokeAction(Action method)
        {
            // Adapts an Action to InvokeFunc with a dummy true result, so both share one
            // conversion path.
            InvokeFunc(() => { method(); return true; });
        }

        // ----------------------------------------
        private class CancellableAsyncOperation<T> : ManualAsyncResult<T>
        {
            /// <summary>
            /// Delegate from the device model that cancels a given underlying operation, such as
            /// CancelBrowse.
            /// </summary>
            private readonly Action<IAsyncResult> _cancelOperation;
            /// <summary>
            /// The device model's own IAsyncResult. It is set once by SetAsyncOperation after the
            /// Begin call returns.
            /// </summary>
            private IAsyncResult _actualOperation;
            /// <summary>
            /// Signalled when _actualOperation becomes available. Cancel waits on it, so it never
            /// sees a null operation.
            /// </summary>
            private readonly ManualResetEvent _manualResetEvent;

            public CancellableAsyncOperation(Action<IAsyncResult> cancelOperation, AsyncCallback asyncCallback, object asyncState) : base(asyncCallback, asyncState)
            {
                _cancelOperation = cancelOperation;
                _manualResetEvent = new ManualResetEvent(false);
            }

            /// <summary>
            /// Must be called exactly after the back-end Begin call returns. Until it is, any
            /// Cancel call blocks.
            /// </summary>
            public void SetAsyncOperation(IAsyncResult asyncResult)
            {
                _actualOperation = asyncResult;
                _manualResetEvent.Set();
            }

            public void Cancel()
            {
                // Waits without timeout until the underlying operation is known, so a cancel
                // arriving during startup is held rather than lost.
                _ = _manualResetEvent.WaitOne();
                // An operation that has already completed is not cancelled; only a running one is
                // handed to the cancel delegate.
                if (!_actualOperation.IsCompleted)
                {
                    _cancelOperation(_actualOperation);
                }
            }

            /// <summary>
            /// Releases the reset event, then lets ManualAsyncResult release its own resources.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _manualResetEvent.Dispose();
                }
                base.Dispose(disposing);
            }
        }
        #region ToFaltException
        private static FaultException ToFaultException(Exception ex)
        {
            // Maps each known Fdi exception type to a FaultException of the same type so that WCF
            // clients can catch typed faults. Each arm builds a new exception from the message
            // alone, so stack and inner exceptions are not carried over. Arms are tried from the
            // top, so any other type, including a FaultException, falls through to
            // FdiUnexpectedErrorException.
            return ex switch
            {
                FdiAccessDeniedException _ => new FaultException<FdiAccessDeniedException>(new FdiAccessDeniedException(ex.Message), new FaultReason(ex.Message)),
                FdiAlreadyLockedException _ => new FaultException<FdiAlreadyLockedException>(new FdiAlreadyLockedException(ex.Message), new FaultReason(ex.Message)),
                FdiAlreadyOpenedModalException _ => new FaultException<FdiAlreadyOpenedModalException>(new FdiAlreadyOpenedModalException(ex.Message), new FaultReason(ex.Message)),
                FdiAlreadyOpenedNonModalException _ => new FaultException<FdiAlreadyOpenedNonModalException>(new FdiAlreadyOpenedNonModalException(ex.Message), new FaultReason(ex.Message)),
                FdiCannotCloseUiException _ => new FaultException<FdiCannotCloseUiException>(new FdiCannotCloseUiException(ex.Message), new FaultReason(ex.Message)),
                FdiInvalidArgumentsException _ => new FaultException<FdiInvalidArgumentsException>(new FdiInvalidArgumentsException(ex.Message), new FaultReason(ex.Message)),
                FdiInvalidNodeException _ => new FaultException<FdiInvalidNodeException>(new FdiInvalidNodeException(ex.Message), new FaultReason(ex.Message)),
                FdiInvalidStateException _ => new FaultException<FdiInvalidStateException>(new FdiInvalidStateException(ex.Message), new FaultReason(ex.Message)),
                FdiInvalidSubscriptionIdException _ => new FaultException<FdiInvalidSubscriptionIdException>(new FdiInvalidSubscriptionIdException(ex.Message), new FaultReason(ex.Message)),
                FdiIOException _ => new FaultException<FdiIOException>(new FdiIOException(ex.Message), new FaultReason(ex.Message)),
                FdiLockRequiredException _ => new FaultException<FdiLockRequiredException>(new FdiLockRequiredException(ex.Message), new FaultReason(ex.Message)),
                FdiMaxAgeInvalidException _ => new FaultException<FdiMaxAgeInvalidException>(new FdiMaxAgeInvalidException(ex.Message), new FaultReason(ex.Message)),
                FdiNothingToDoException _ => new FaultException<FdiNothingToDoException>(new FdiNothingToDoException(ex.Message), new FaultReason(ex.Message)),
                FdiNotSupportedException _ => new FaultException<FdiNotSupportedException>(new FdiNotSupportedException(ex.Message), new FaultReason(ex.Message)),
                FdiOutOfMemoryException _ => new FaultException<FdiOutOfMemoryException>(new FdiOutOfMemoryException(ex.Message), new FaultReason(ex.Message)),
                FdiRequestCancelledException _ => new FaultException<FdiRequestCancelledException>(new FdiRequestCancelledException(ex.Message), new FaultReason(ex.Message)),
                FdiTimeoutException _ => new FaultException<FdiTimeoutException>(new FdiTimeoutException(ex.Message), new FaultReason(ex.Message)),
                FdiTooManyOperationsException _ => new FaultException<FdiTooManyOperationsException>(new FdiTooManyOperationsException(ex.Message), new FaultReason(ex.Message)),
                FdiTooManySubscriptionsException _ => new FaultException<FdiTooManySubscriptionsException>(new FdiTooManySubscriptionsException(ex.Message), new FaultReason(ex.Message)),
                FdiUnexpectedErrorException _ => new FaultException<FdiUnexpectedErrorException>(new FdiUnexpectedErrorException(ex.Message), new FaultReason(ex.Message)),
                FdiServiceResultException _ => ToFdiServiceResultException(ex),
                FdiException _ => new FaultException<FdiException>(new FdiException(ex.Message), new FaultReason(ex.Message)),
                _ => new FaultException<FdiUnexpectedErrorException>(new FdiUnexpectedErrorException(ex.Message), new FaultReason(ex.Message)),
            };
        }

        private static FaultException ToFdiServiceResultException(Exception ex)
        {
            // Unlike the other arms, this mapping also copies StatusCode and ErrorInfo into the
            // new exception, so the client receives the device status and inner error details
            // along with the message.
            FdiServiceResultException exception = (FdiServiceResultException)ex;
            Fdi.DeviceAccess.StatusCode statusCode = exception.StatusCode;
            InnerErrorInfo innerErrorInfo = exception.ErrorInfo;
            return new FaultException<FdiServiceResultException>(new FdiServiceResultException(ex.Message, null, statusCode, innerErrorInfo), new FaultReason(ex.Message));
        }
        #endregion
    }
}
