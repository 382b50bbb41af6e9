using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Fdi.Ui.DefaultUipManager
{
    /// <summary>
    /// One object serves as both IUipInfo and IRemoteUipWindow. The manager is told about it
    /// through RaiseUipCreatedEvent at construction and RemoveRunningUip on each terminal path.
    /// </summary>
    class RunningUip : IUipInfo, IRemoteUipWindow
    {
        /// <summary>
        /// Values are listed roughly in the order a successful open passes through them. Forward
        /// steps are guarded by EnsureExpectedState, teardown steps by EnsureAllowedState, and a
        /// mismatch throws FunctionManagerInternalError.
        /// </summary>
        private enum UipState
        {
            None,
            UipStartupInfoReceived,
            UipServiceListening,
            HostProcessStarted,
            /// <summary>
            /// Reached only from HostProcessStarted when the connect timer fires first; a host that
            /// connects afterwards is rejected.
            /// </summary>
            HostProcessConnectTimeout,
            HostProcessConnectedToUipService,
            UipHostWindowCreated,
            UipOperatinal,
            HostProcessDisconnectingFromUipService,
            HostProcessDisconnectedFromUipService,
            UipServiceClosed,
            /// <summary>
            /// Set without any state check by UipDoomed after an unexpected exception; BeginClose
            /// in this state only waits for the close callbacks.
            /// </summary>
            Doomed
        }

        /// <summary>
        /// Failed on errors; completed with this instance when a non-modal UIP becomes operational
        /// or when a modal UIP's service host closes. Several paths check IsCompleted first because
        /// both the open and close paths can report on it.
        /// </summary>
        private readonly ManualAsyncResult<IUipInfo> _asyncOpenDtmUiOperation;
        private readonly Guid _functionId;
        private readonly string _label;
        private readonly string _help;
        private readonly InvokeId _invokeId;
        private readonly Context _context;
        private readonly CultureInfo _currentCulture;
        private readonly RegionInfo _currentCountry;
        private readonly Dispatcher _dispatcher;
        private readonly UipManager _uipManager;
        /// <summary>
        /// Passed to the host with ShowUip, and forwarded live by the TraceLevel setter only while
        /// operational.
        /// </summary>
        private TraceEventTypes _traceLevel;
        private UipStatus _uipStatus;
        /// <summary>
        /// Changed only through the State setter inside the Enter methods, but read directly in
        /// many places, which skips the dispatcher access check in the State getter.
        /// </summary>
        private UipState _uipState;
        private UipStartupInfo _uipStartupInfo;
        /// <summary>
        /// Can be widened to true by RequiresModalUi in the startup information, never narrowed.
        /// </summary>
        private bool _isModal;
        /// <summary>
        /// Stays null until EndOpen succeeds, so a failed open leaves nothing to close.
        /// </summary>
        private UipServiceHostBase _serviceHost;
        /// <summary>
        /// Zero until the host returns its window handle and reset to zero on each teardown path.
        /// </summary>
        private IntPtr _uipWindowHandle = IntPtr.Zero;
        private Process _uipHostProcess;
        /// <summary>
        /// Set on connect to a FaultHandledUipServiceCallbackProxy wrapping the proxy the host
        /// supplied.
        /// </summary>
        private IUipServiceCallbackContract _uipServiceCallbackProxy;
        /// <summary>
        /// True while a close request is outstanding, so concurrent BeginClose calls share one
        /// request; cleared whenever the close callbacks run.
        /// </summary>
        private bool _closeRequested;
        /// <summary>
        /// Waiters for the end of a close; each runs once and is then removed.
        /// </summary>
        private readonly List<Action<Exception>> _uipClosedCallbacks;
        /// <summary>
        /// Armed after the host process starts; non-null only until the host connects or the
        /// timeout fires.
        /// </summary>
        private Timer _uipHostProcessConnectTimeoutTimer;

        /// <summary>
        /// Starts the open pipeline at once. If BeginGetUipStartupInfo throws, the open operation
        /// is already failed before the constructor returns.
        /// </summary>
        public RunningUip(
            ManualAsyncResult<IUipInfo> asyncOpenDtmUiOperation,
            Guid functionId,
            string label,
            string help,
            InvokeId invokeId,
            Context context,
            RegionInfo currentCourtry,
            CultureInfo currentCulture,
            TraceEventTypes initialTraceLevel,
            bool isModal,
            UipManager uipManager,
            Dispatcher dispatcher)
        {
            _asyncOpenDtmUiOperation = asyncOpenDtmUiOperation;
            _functionId = functionId;
            _invokeId = invokeId;
            _label = label;
            _help = help;
            _context = context;
            _currentCountry = currentCourtry;
            _currentCulture = currentCulture;
            _isModal = isModal;
            _uipManager = uipManager;
            _dispatcher = dispatcher;
            _traceLevel = initialTraceLevel;
            // Raises no StatusChanged, because _uipState already defaults to None and the setter
            // skips equal values.
            State = UipState.None;
            _closeRequested = false;
            _uipClosedCallbacks = new List<Action<Exception>>();
            // Raised before StartUip, whose failure path can already call RemoveRunningUip
            // synchronously.
            _uipManager.RaiseUipCreatedEvent(this);
            StartUip();
        }

        public RegionInfo CurrentCountry  
        {
            get { return _currentCountry; } 
        }

        public CultureInfo CurrentCulture 
        {
            get { return _currentCulture; }
        }

        public IUipServiceCallbackContract UipServiceCallbackProxy 
        { 
            get { return _uipServiceCallbackProxy; } 
        }

        public UipStartupInfo UipStartupInfo 
        { 
            get { return _uipStartupInfo; } 
        }

        public UipManager UipManager 
        {
            get { return _uipManager; } 
        }

        public Dispatcher Dispatcher 
        {
            get { return _dispatcher; }
        }

        /// <summary>
        /// Only begins the request. The completion callback may run on any thread, so it posts the
        /// rest to the dispatcher. A synchronous failure moves None to UipServiceClosed, which
        /// EnsureAllowedState permits, and fails the open with UipError.
        /// </summary>
        private void StartUip()
        {
            try
            {
                _uipManager.DefaultUipManagerClientSite.BeginGetUipStartupInfo(
                    _functionId, _label, _help,
                    asyncResult => _dispatcher.BeginInvoke((Action)(() => GetUipStartupInfoFinishedOnDispatcher(asyncResult))),
                    null);
            }
            catch (Exception ex)
            {
                TraceError("Failed to get UIP startup information. Exception: " + ex.Message, ex);
                EnterUipServiceClosedState();
                _uipManager.RemoveRunningUip(this);
                _asyncOpenDtmUiOperation.ReportFailure(new UiEngineException(UiEngineErrorCode.UipError, ex));
            }
        }

        /// <summary>
        /// Three guarded phases, each with its own error code: fetching the startup information
        /// (UipError), verifying the assembly (AssemblyNotFoundOrSignatureVerificationFailed) and
        /// hosting the service (UipServiceHostingError).
        /// </summary>
        private void GetUipStartupInfoFinishedOnDispatcher(IAsyncResult getUipStartupInfoAsyncResult)
        {
            UipStartupInfo uipStartupInfo;
            try
            {
                uipStartupInfo = _uipManager.DefaultUipManagerClientSite.EndGetUipStartupInfo(getUipStartupInfoAsyncResult);
                // A null result is reported as UipError with no inner exception, and the state
                // stays None.
                if (uipStartupInfo == null)
                {
                    _uipManager.RemoveRunningUip(this);
                    _asyncOpenDtmUiOperation.ReportFailure(new UiEngineException(UiEngineErrorCode.UipError));
                    return;
                }
            }
            catch (Exception ex)
            {
                TraceError("Failed to get UIP startup information. Exception: " + ex.Message, ex);
                EnterUipServiceClosedState();
                _uipManager.RemoveRunningUip(this);
                _asyncOpenDtmUiOperation.ReportFailure(new UiEngineException(UiEngineErrorCode.UipError, ex));
                return;
            }
            try
            {
                EnterUipStartupInfoReceivedState(uipStartupInfo);
                // HTML UIPs have no assembly, so they skip the signature check.
                if (!uipStartupInfo.IsHtmlUip)
                {
                    bool supportsStrongNameVerificationApi;
                    bool dotNetUipSignatureIsValid = Win32.StrongNameSignatureVerificationEx(uipStartupInfo.AssemblyPath, false, out supportsStrongNameVerificationApi);
                    // The UIP is rejected only when the out flag is true and the call returns
                    // false; when the flag is false, the return value is ignored and loading
                    // continues.
                    if (supportsStrongNameVerificationApi && !dotNetUipSignatureIsValid)
                    {
                        _uipManager.RemoveRunningUip(this);
                        _asyncOpenDtmUiOperation.ReportFailure(new UiEngineException(UiEngineErrorCode.AssemblyNotFoundOrSignatureVerificationFailed,
                            new Exception("UIP assembly was not found or signature verification failed")));
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                EnterUipServiceClosedState();
                _uipManager.RemoveRunningUip(this);
                _asyncOpenDtmUiOperation.ReportFailure(new UiEngineException(UiEngineErrorCode.AssemblyNotFoundOrSignatureVerificationFailed, ex));
                return;

            }

            try
            {
                // A factory from the host's settings takes precedence; otherwise the shared
                // UipServiceHostFactory.Instance is used.
                var uipServiceHostFactory = _uipManager.HostingSettings != null && _uipManager.HostingSettings.UipServiceHostFactory != null ?
                    _uipManager.HostingSettings.UipServiceHostFactory : UipServiceHostFactory.Instance;
                var serviceHost = uipServiceHostFactory.CreateServiceHost(this);
                // The new host is captured by the lambda and stored in _serviceHost only after
                // EndOpen succeeds in EnterUipServiceListeningState.
                serviceHost.BeginOpen(ar => ServiceHostOpenFinished(ar, serviceHost), null);
            }
            catch (Exception ex)
            {
                TraceError("Failed to host UIP service. Exception: " + ex.Message, ex);
                EnterUipServiceClosedState();
                _uipManager.RemoveRunningUip(this);
                _asyncOpenDtmUiOperation.ReportFailure(new UiEngineException(UiEngineErrorCode.UipServiceHostingError, ex));
            }
        }

        /// <summary>
        /// The BeginOpen completion can arrive on any thread, so only the hop to the dispatcher
        /// happens here.
        /// </summary>
        private void ServiceHostOpenFinished(IAsyncResult asyncResult, UipServiceHostBase serviceHost)
        {
            _dispatcher.BeginInvoke((Action)(() => ServiceHostOpenFinishedOnDispatcher(asyncResult, serviceHost)));
        }

        /// <summary>
        /// An open failure needs only the state change, because no host or process exists yet. A
        /// failure to start the process after listening must also close the opened host, so it goes
        /// through the teardown helper.
        /// </summary>
        private void ServiceHostOpenFinishedOnDispatcher(IAsyncResult asyncResult, UipServiceHostBase serviceHost)
        {
            try
            {
                serviceHost.EndOpen(asyncResult);
                EnterUipServiceListeningState(serviceHost);
            }
            catch (Exception ex)
            {
                TraceError("Failed to host UIP service. Exception: " + ex.Message, ex);
                EnterUipServiceClosedState();
                _uipManager.RemoveRunningUip(this);
                _asyncOpenDtmUiOperation.ReportFailure(new UiEngineException(UiEngineErrorCode.UipServiceHostingError, ex));
                return;
            }
            try
            {
                StartUipHostProcess(serviceHost.UipServiceContractUri);
            }
            catch (Exception ex)
            {
                TraceError("Failed to start UIP host process: " + ex.Message, ex);
                DisposeServiceInstanceAndCloseServiceHostAfterFailure(new UiEngineException(UiEngineErrorCode.UipHostingError, ex));
            }
        }

        /// <summary>
        /// Chooses the host executable by the bitness of the UIP assembly. For example, an x86
        /// assembly selects UipHostApplications[X86], and an HTML UIP uses the Amd64 entry. All
        /// settings are copied into locals on the dispatcher thread before the task starts.
        /// </summary>
        private void StartUipHostProcess(Uri uipServiceContractUri)
        {
            ProcessorArchitecture processorArchitecture = ProcessorArchitecture.Amd64;
            if (!_uipStartupInfo.IsHtmlUip)
            {
                processorArchitecture = AssemblyName.GetAssemblyName(_uipStartupInfo.AssemblyPath).ProcessorArchitecture;
            }

            var hostExe = _uipManager.HostingSettings.UipHostApplications[processorArchitecture];
            var domain = _uipManager.HostingSettings.Domain;
            var userName = _uipManager.HostingSettings.UserName;
            var password = _uipManager.HostingSettings.Password;
            var uipHostApplicationUserModelId = _uipManager.HostingSettings.UipHostApplicationUserModelId;
            // FirstOrDefault yields null when the host supplies no such property, which leaves
            // WorkingDirectory null.
            var localClientDataPath = _uipStartupInfo.HostProperties.FirstOrDefault(x => x.Key == "LocalClientDataPath");
            // determine the working directory:
            // - if the LocalClientDataPath host property is supplied by the host, then use this path as working directory
            var workingDirectory = localClientDataPath?.Value;

            // Process.Start runs on a task-pool thread instead of the dispatcher thread.
            // Credentials come from the hosting settings, and no console window is created.
            Task.Factory.StartNew(() =>
            {
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = hostExe,
                    Arguments = uipServiceContractUri + " " + uipHostApplicationUserModelId,
                    Domain = domain,
                    UserName = userName,
                    Password = password,
                    WorkingDirectory = workingDirectory,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                try
                {
                    return Process.Start(processStartInfo);
                }
                catch (Exception e)
                {
                    // Rethrowing faults the task, so the continuation sees the error.
                    Console.WriteLine(e);
                    throw;
                }
            }).ContinueWith(t => _dispatcher.Invoke(new Action(() => CompleteUipHostProcessStartOnDispatcher(t))));
        }

        /// <summary>
        /// The continuation runs for both outcomes. Because it was marshalled with Invoke, the task
        /// thread waits until this method has finished.
        /// </summary>
        private void CompleteUipHostProcessStartOnDispatcher(Task<Process> task)
        {
            if (task.IsFaulted)
            {
                // Unwraps the first inner exception, so the trace and the UipHostingError carry
                // the Process.Start error instead of the AggregateException wrapper.
                var exception = task.Exception.InnerExceptions == null 
                                    ? task.Exception
                                    : task.Exception.InnerExceptions[0];
                var uiEngineException = new UiEngineException(UiEngineErrorCode.UipHostingError, exception);
                TraceError("Failed to start UIP host process: " + exception.Message, exception);
                DisposeServiceInstanceAndCloseServiceHostAfterFailure(uiEngineException);
            }
            else
            {
                EnterHostProcessStartedState(task.Result);
                // One-shot timer: the period is Infinite, so a setting of 20000 fires once, twenty
                // seconds after the start, unless the host connects first and disposes it.
                _uipHostProcessConnectTimeoutTimer = new Timer(
                    UipHostProcessConnectTimeoutElapsed, 
                    null, 
                    _uipManager.HostingSettings.UipHostProcessInitializeTimeoutInMs, 
                    Timeout.Infinite);
            }
        }

        /// <summary>
        /// Timer callbacks run on a pool thread, so the work is posted to the dispatcher. There the
        /// state check turns a late tick into a no-op once the host has connected or teardown has
        /// begun.
        /// </summary>
        private void UipHostProcessConnectTimeoutElapsed(object o)
        {
            _dispatcher.BeginInvoke((Action)(() =>
            {
                if (_uipState != UipState.HostProcessStarted)
                {
                    return;
                }
                _uipHostProcessConnectTimeoutTimer.Dispose();
                _uipHostProcessConnectTimeoutTimer = null;
                EnterHostProcessConnectTimeoutState();
                var uiEngineException = new UiEngineException(UiEngineErrorCode.UipHostProcessInitializeTimeout);
                DisposeServiceInstanceAndCloseServiceHostAfterFailure(uiEngineException);
                
            }));
        }

        /// <summary>
        /// Teardown for failures before the UIP is operational: the service object is disposed
        /// first, then the host is closed, and the open fails in the close callback. If closing
        /// cannot even be started, the UIP is doomed and removed, and the open fails with the
        /// original error.
        /// </summary>
        private void DisposeServiceInstanceAndCloseServiceHostAfterFailure(Exception exception)
        {
            try
            {
                DisposeServiceObject(
                    () => _serviceHost.BeginClose(ar => ServiceHostClosedAfterFailure(ar, exception), null));
            }
            catch (Exception ex)
            {
                UipDoomed(ex);
                _uipManager.RemoveRunningUip(this);
                _asyncOpenDtmUiOperation.ReportFailure(exception);
            }
        }

        /// <summary>
        /// The finally block makes sure removal, the failure report and the move to
        /// UipServiceClosed happen even when EndClose throws.
        /// </summary>
        private void ServiceHostClosedAfterFailure(IAsyncResult ar, Exception ex)
        {
            _dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        UipServiceHost.EndClose(ar);
                    }
                    catch (Exception exx)
                    {
                        UipDoomed(exx);
                    }
                    finally
                    {
                        _uipWindowHandle = IntPtr.Zero;
                        _uipManager.RemoveRunningUip(this);
                        _asyncOpenDtmUiOperation.ReportFailure(ex);
                        EnterUipServiceClosedState();
                    }
                }
            ));
        }

        /// <summary>
        /// Invoke is synchronous, so exceptions thrown on the dispatcher reach the caller: a
        /// rejection after a timeout, or a failed state change.
        /// </summary>
        internal void HostProcessConnectedToUipService(IUipServiceCallbackContract uipServiceCallbackProxy)
        {
            _dispatcher.Invoke(new Action(() => HostProcessConnectedToUipServiceOnDispatcher(uipServiceCallbackProxy)));
        }

        private void HostProcessConnectedToUipServiceOnDispatcher(IUipServiceCallbackContract uipServiceCallbackProxy)
        {
            // The timer is stopped first, whatever the outcome, so it cannot fire after this
            // point.
            if (_uipHostProcessConnectTimeoutTimer != null)
            {
                _uipHostProcessConnectTimeoutTimer.Dispose();
                _uipHostProcessConnectTimeoutTimer = null;
            }

            // The timer has already started teardown, so a late connection is refused.
            if (_uipState == UipState.HostProcessConnectTimeout)
            {
                throw new UiEngineException(UiEngineErrorCode.UipHostProcessInitializeTimeout);
            }

            try
            {
                EnterHostProcessConnectedToUipServiceState(uipServiceCallbackProxy);
            }
            catch (UiEngineException uiEngineException)
            {
                // Tears down the service and host, then rethrows to the connecting caller.
                DisposeServiceInstanceAndCloseServiceHostAfterFailure(uiEngineException);
                throw;
            }

            CreateUipHostWindowAndShowUip();
        }

        /// <summary>
        /// Sends the assembly path, title, modal flag, country and culture names and runtime
        /// identifier. If BeginCreateUipHostWindow throws, the UIP is doomed before the teardown
        /// helper runs.
        /// </summary>
        private void CreateUipHostWindowAndShowUip()
        {
            try
            {
                _uipServiceCallbackProxy.BeginCreateUipHostWindow(
                    _uipStartupInfo.AssemblyPath, _uipStartupInfo.Title, _isModal,
                    _currentCountry.ToString(), _currentCulture.ToString(),
                    _uipStartupInfo.FdiRuntimeIdentifier, UipHostWindowCreationCompleted, null);
            }
            catch (Exception ex)
            {
                UipDoomed(ex);
                DisposeServiceInstanceAndCloseServiceHostAfterFailure(ex);
            }
        }

        private void UipHostWindowCreationCompleted(IAsyncResult ar)
        {
            _dispatcher.BeginInvoke((Action)(() => UipHostWindowCreationCompletedOnDispatcher(ar)));
        }

        /// <summary>
        /// Only UiEngineException is handled here. On failure the host process is asked to shut
        /// down first, and the open is failed only after that request finishes or fails.
        /// </summary>
        private void UipHostWindowCreationCompletedOnDispatcher(IAsyncResult ar)
        {
            try
            {
                _uipWindowHandle = _uipServiceCallbackProxy.EndCreateUipHostWindow(ar);
            }
            catch (UiEngineException ex)
            {
                TraceError("Failed to create UIP host window. Exception: " + ex.Message, ex);
                ShutdownUipHostProcess(() => _asyncOpenDtmUiOperation.ReportFailure(ex));
                return;
            }

            // Showing waits until the window factory has accepted the window.
            EnterUipHostWindowCreatedState();
            RegisterUipWindowWithWindowFactory(OnUipWindowRegistered);
        }

        /// <summary>
        /// The continuation receives null on success or the exception otherwise. It runs on the
        /// dispatcher after EndUipWindowOpened, or synchronously when BeginUipWindowOpened itself
        /// throws.
        /// </summary>
        private void RegisterUipWindowWithWindowFactory(Action<Exception> continuation)
        {
            try
            {
                _uipManager.WindowFactory.BeginUipWindowOpened(this,
                    ar => _dispatcher.BeginInvoke((Action)(() =>
                        {
                            try
                            {
                                _uipManager.WindowFactory.EndUipWindowOpened(ar);
                                continuation(null);
                            }
                            catch (Exception ex)
                            {
                                continuation(ex);
                            }
                        })), null);
            }
            catch (Exception ex)
            {
                continuation(ex);
            }
        }

        /// <summary>
        /// Three outcomes: registration failed, so the host is shut down and the open fails with
        /// UipOpeningError; the host went away meanwhile, so the window is unregistered and the
        /// open fails with UipClosed; otherwise the UIP is shown.
        /// </summary>
        private void OnUipWindowRegistered(Exception ex)
        {
            if (ex != null)
            {
                ShutdownUipHostProcess(() =>
                    {
                        if (!_asyncOpenDtmUiOperation.IsCompleted) _asyncOpenDtmUiOperation.ReportFailure(new UiEngineException(UiEngineErrorCode.UipOpeningError, ex));
                    });
                return;
            }
            // The host may disconnect or crash while registration is pending, and those paths move
            // the state into teardown.
            if (_uipState == UipState.HostProcessDisconnectingFromUipService ||
                _uipState == UipState.HostProcessDisconnectedFromUipService ||
                _uipState == UipState.UipServiceClosed)
            {
                var ex2 = new UiEngineException(UiEngineErrorCode.UipClosed);
                UnregisterUipWindowFromWindowFactoryAndReportCompletionOnUipOpeningFailed(ex2);
                return;
            }
            else
            {
                ShowUip();
            }
        }

        /// <summary>
        /// Sends the system label, context and the trace level current at this moment.
        /// </summary>
        private void ShowUip()
        {
            try
            {
                _uipServiceCallbackProxy.BeginShowUip(_uipStartupInfo.SystemLabel, _context, _traceLevel, ShowUipCompleted, null);
            }
            catch (Exception ex)
            {
                TraceError("Failed to show UIP. Exception: " + ex.Message, ex);
                // The new UipOpeningError carries no inner exception; the original error appears
                // only in the trace.
                var ex2 = new UiEngineException(UiEngineErrorCode.UipOpeningError);
                UnregisterUipWindowFromWindowFactoryAndReportCompletionOnUipOpeningFailed(ex2);
            }
        }

        private void ShowUipCompleted(IAsyncResult ar)
        {
            _dispatcher.BeginInvoke((Action)(() => ShowUipCompletedOnDispatcher(ar)));
        }

        private void ShowUipCompletedOnDispatcher(IAsyncResult ar)
        {
            try
            {
                _uipServiceCallbackProxy.EndShowUip(ar);
            }
            catch (UiEngineException ex)
            {
                TraceError("Failed to show UIP. Exception: " + ex.Message, ex);
                UnregisterUipWindowFromWindowFactoryAndReportCompletionOnUipOpeningFailed(ex);
                return;
            }

            // Same check as after registration, because the host can disconnect while ShowUip is
            // in flight.
            if (_uipState == UipState.HostProcessDisconnectingFromUipService ||
                _uipState == UipState.HostProcessDisconnectedFromUipService ||
                _uipState == UipState.UipServiceClosed)
            {
                var ex2 = new UiEngineException(UiEngineErrorCode.UipClosed);
                UnregisterUipWindowFromWindowFactoryAndReportCompletionOnUipOpeningFailed(ex2);
                return;
            }

            EnterUipOperationalState();
            // A modal open stays pending until the service host closes; SereviceHostCloseFinished
            // reports it then.
            if (!_isModal)
                _asyncOpenDtmUiOperation.ReportCompletion(this);
        }

        /// <summary>
        /// The IsCompleted guard is needed because the close path may already have reported on the
        /// open operation.
        /// </summary>
        private void UnregisterUipWindowFromWindowFactoryAndReportCompletionOnUipOpeningFailed(UiEngineException exception)
        {
            UnregisterUipWindowFromWindowFactory(ex =>
                {
                    if (!_asyncOpenDtmUiOperation.IsCompleted) //race condition
                        _asyncOpenDtmUiOperation.ReportFailure(exception);

                });
        }

        /// <summary>
        /// Mirror of RegisterUipWindowWithWindowFactory, with the same rules for when and with what
        /// the continuation runs.
        /// </summary>
        private void UnregisterUipWindowFromWindowFactory(Action<Exception> continuation)
        {
            try
            {
                _uipManager.WindowFactory.BeginUipWindowClosed(this,
                ar => _dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        _uipManager.WindowFactory.EndUipWindowClosed(ar);
                        continuation(null);
                    }
                    catch (Exception ex)
                    {
                        continuation(ex);
                    }
                })), null);
            }
            catch (Exception ex)
            {
                continuation(ex);
            }
        }

        /// <summary>
        /// Posted asynchronously. It is ignored while teardown is already running or the UIP is
        /// doomed, so repeated disconnect notices, or one following a crash, do nothing.
        /// </summary>
        internal void HostProcessDisconnectingFromUipService()
        {
            _dispatcher.BeginInvoke((Action)(() =>
            {
                if (_uipState == UipState.Doomed ||
                    _uipState == UipState.HostProcessDisconnectingFromUipService ||
                    _uipState == UipState.HostProcessDisconnectedFromUipService ||
                    _uipState == UipState.UipServiceClosed)
                {
                    return;
                }
                HandleHostProcessDisonnectingOnDispatcher(null);
            }));
        }

        /// <summary>
        /// The exception is null for an orderly disconnect, or UipHostProcessCrashed from the exit
        /// handler. Exited is detached first, so the process exiting after a disconnect does not
        /// count as a crash. An operational UIP unregisters its window before closing, and any
        /// unregister error is discarded. If this step fails, the service host is still closed.
        /// </summary>
        private void HandleHostProcessDisonnectingOnDispatcher(UiEngineException uiEngineException)
        {
            try
            {
                _uipHostProcess.Exited -= UipHostProcessOnExited;
                var wasOperational = _uipState == UipState.UipOperatinal;
                EnterHostProcessDisconnectingFromUipServiceState();
                if (wasOperational)
                {
                    UnregisterUipWindowFromWindowFactory(ex => DisposeServiceInstanceAndCloseServiceHostOnDispatcher(uiEngineException));
                }
                else
                {
                    DisposeServiceInstanceAndCloseServiceHostOnDispatcher(uiEngineException);
                }
            }
            catch (Exception ex)
            {
                TraceError("Error occured while disconnecting host process from uip service. Exception:" + ex.Message, ex);
                DisposeServiceInstanceAndCloseServiceHostOnDispatcher(uiEngineException);
            }
        }

        /// <summary>
        /// Posted as a separate dispatcher step. It enters HostProcessDisconnectedFromUipService,
        /// disposes the service object and then begins closing the host. If that fails, the UIP is
        /// doomed, removed, and the close waiters receive the error.
        /// </summary>
        private void DisposeServiceInstanceAndCloseServiceHostOnDispatcher(UiEngineException uiEngineException)
        {
            _dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        EnterHostProcessDisconnectedFromUipServiceState();
                        DisposeServiceObject(() => _serviceHost.BeginClose(ar => SereviceHostCloseFinished(ar, uiEngineException), null));
                    }
                    catch (Exception ex)
                    {
                        UipDoomed(ex);
                        _uipManager.RemoveRunningUip(this);
                        InvokeRegisteredClosedFinishedCallbacks(ex);
                    }
                }
            ));
        }

        /// <summary>
        /// Final step of every disconnect. A modal open still pending is reported here: a null
        /// exception completes it with this instance, while a crash fails it with
        /// UipHostProcessCrashed. Close waiters get the disconnect reason first, otherwise the
        /// close error, otherwise null.
        /// </summary>
        private void SereviceHostCloseFinished(IAsyncResult ar, UiEngineException uiEngineException)
        {
            _dispatcher.BeginInvoke((Action)(() =>
            {
                Exception disposeServiceInstanceException = null;
                try
                {
                    _serviceHost.EndClose(ar);
                    EnterUipServiceClosedState();
                }
                catch (Exception ex)
                {
                    UipDoomed(ex);
                    disposeServiceInstanceException = ex;
                }

                if (_isModal && !_asyncOpenDtmUiOperation.IsCompleted)
                {
                    if (uiEngineException != null)
                    {
                        _asyncOpenDtmUiOperation.ReportFailure(uiEngineException);
                    }
                    else
                    {
                        _asyncOpenDtmUiOperation.ReportCompletion(this);
                    }
                }
                _uipHostProcess.Dispose();
                _uipWindowHandle = IntPtr.Zero;
                _uipManager.RemoveRunningUip(this);
                InvokeRegisteredClosedFinishedCallbacks(uiEngineException ?? disposeServiceInstanceException);
            }
            ));
        }

        /// <summary>
        /// The continuation runs after the shutdown request whether it succeeded or failed; errors
        /// are only traced.
        /// </summary>
        private void ShutdownUipHostProcess(Action continuation)
        {
            try
            {
                _uipServiceCallbackProxy.BeginShutdown(ar => _dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            _uipServiceCallbackProxy.EndShutdown(ar);
                        }
                        catch (Exception ex)
                        {
                            TraceError("Error while shutting down UIP. Exception: " + ex.Message, ex);
                        }
                        continuation();
                    })), null);
            }
            catch (Exception ex)
            {
                TraceError("Error while shutting down UIP. Exception: " + ex.Message, ex);
                continuation();
            }
        }

        /// <summary>
        /// Prefers asynchronous uninitialization of the singleton service object and continues from
        /// its callback. An IDisposable object is disposed synchronously. Errors are traced and the
        /// continuation still runs.
        /// </summary>
        private void DisposeServiceObject(Action continuation)
        {
            try
            {
                // ReSharper disable once UsePatternMatching
                var asyncUninitializableServiceObject = _serviceHost.SingletonInstance as IAsyncUninitialization;
                if (asyncUninitializableServiceObject != null)
                {
                    asyncUninitializableServiceObject.Uninitialize(
                        ex =>
                        {
                            if (ex != null)
                            {
                                TraceError("Error occured while disposing UIP service instance. Exception details: " + ex.Message, ex);
                            }
                            continuation();
                        });
                }
                else
                {
                    // ReSharper disable once SuspiciousTypeConversion.Global
                    var disposableServiceObject = _serviceHost.SingletonInstance as IDisposable;
                    if (disposableServiceObject != null)
                    {
                        disposableServiceObject.Dispose();
                        continuation();
                    }
                }
            }
            catch (Exception ex)
            {
                TraceError("Error occured while disposing UIP service instance. Exception details: " + ex.Message, ex);
                continuation();
            }
        }

        /// <summary>
        /// Reports the exception through the manager's unhandled exception event, traces it and
        /// forces Doomed without checking the state.
        /// </summary>
        internal void UipDoomed(Exception ex)
        {
            _uipManager.RaiseUnhandledExceptionEvent(ex);
            TraceError(ex.Message, ex);
            EnterDoomedState();
        }

        /// <summary>
        /// Returns at once; the state is examined later on the dispatcher. The result is completed
        /// or failed through the close waiters, or failed directly for the Closed and earlier
        /// states.
        /// </summary>
        public IAsyncResult BeginClose(AsyncCallback callback, object asyncState)
        {
            var beginCloseAsyncResult = new ManualAsyncResult<bool>(callback, asyncState);
            _dispatcher.BeginInvoke((Action)(() =>
            {
                switch (_uipState)
                {
                    case UipState.UipOperatinal:
                        // Every caller registers a waiter, but only the first one while no request
                        // is outstanding sends the request to the host.
                        RegisterClosedCallback(ex => ReportCompletionOrFailure(beginCloseAsyncResult, ex));
                        if (!_closeRequested)
                        {
                            RequestClose();
                        }                        
                        break;                    
                    // Teardown is already under way, so the caller only waits for it to finish.
                    // States before UipOperatinal fail the returned result at once.
                    case UipState.Doomed:
                    case UipState.HostProcessDisconnectedFromUipService:
                    case UipState.HostProcessDisconnectingFromUipService:
                        RegisterClosedCallback(ex => ReportCompletionOrFailure(beginCloseAsyncResult, ex));
                        break;
                    case UipState.UipServiceClosed:
                        beginCloseAsyncResult.ReportFailure(new InvalidOperationException("Uip already closed"));
                        break;
                    default:
                        beginCloseAsyncResult.ReportFailure(new InvalidOperationException("Uip not operational"));
                        break;
                }
            }));
            return beginCloseAsyncResult;
        }

        /// <summary>
        /// The flag is set only after BeginRequestClose returns, so a synchronous failure leaves it
        /// false. On that failure the waiters get UipClosingError and the UIP is doomed.
        /// </summary>
        private void RequestClose()
        {
            try
            {
                _uipServiceCallbackProxy.BeginRequestClose(RequestCloseFinished, null);
                _closeRequested = true;
            }
            catch (Exception ex)
            {
                var uiEngineException = new UiEngineException(UiEngineErrorCode.UipClosingError, ex);
                InvokeRegisteredClosedFinishedCallbacks(uiEngineException);
                UipDoomed(uiEngineException);
            }
        }

        /// <summary>
        /// A true answer does nothing here: waiters complete once the host disconnects and the
        /// service host closes. A false answer releases them with UipClosingDenied, and because
        /// that resets _closeRequested, the next BeginClose sends a new request.
        /// </summary>
        private void RequestCloseFinished(IAsyncResult requestCloseAsyncResult)
        {
            _dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        if (!_uipServiceCallbackProxy.EndRequestClose(requestCloseAsyncResult))
                        {
                            InvokeRegisteredClosedFinishedCallbacks(new UiEngineException(UiEngineErrorCode.UipClosingDenied));
                        }
                    }
                    catch (Exception ex)
                    {
                        var uiEngineException = new UiEngineException(UiEngineErrorCode.UipClosingError, ex);
                        InvokeRegisteredClosedFinishedCallbacks(uiEngineException);
                        UipDoomed(uiEngineException);
                    }
                }));
        }
        /// <summary>
        /// Success is reported as the value false. An exception while reporting dooms the UIP
        /// instead of propagating.
        /// </summary>
        private void ReportCompletionOrFailure(ManualAsyncResult<bool> beginCloseAsyncResult, Exception ex)
        {
            try
            {
                if (ex == null)
                {
                    beginCloseAsyncResult.ReportCompletion(false);
                }
                else
                {
                    beginCloseAsyncResult.ReportFailure(ex);
                }
            }
            catch (Exception exx)
            {
                UipDoomed(exx);
            }
        }

        /// <summary>
        /// Blocks until the close finishes. Every step that completes a close runs on the
        /// dispatcher, so waiting on the dispatcher thread for a pending result is refused; a
        /// result that is already completed may be ended on any thread.
        /// </summary>
        public void EndClose(IAsyncResult asyncResult)
        {
            var endInvokeAsyncResult = (ManualAsyncResult<bool>)asyncResult;
            if (!endInvokeAsyncResult.IsCompleted && _dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of uip window closing on UI thread.");
            }
            endInvokeAsyncResult.AsyncWaitHandle.WaitOne();
            // ReSharper disable once UnusedVariable
            var updatedModules = endInvokeAsyncResult.Result;
        }

        /// <summary>
        /// Also used by the exit handler to raise UipCrashed once teardown ends.
        /// </summary>
        private void RegisterClosedCallback(Action<Exception> uipClosedCallback)
        {
            _uipClosedCallbacks.Add(uipClosedCallback);
        }

        /// <summary>
        /// The list is copied and cleared before invoking, so each waiter runs exactly once, and
        /// callbacks registered during the loop wait for the next round. Clearing _closeRequested
        /// lets a later BeginClose ask the host again.
        /// </summary>
        private void InvokeRegisteredClosedFinishedCallbacks(Exception exception)
        {
            var closeCallbacksSnapshot = _uipClosedCallbacks.ToList();
            _uipClosedCallbacks.Clear();
            _closeRequested = false;
            foreach (var closedCallback in closeCallbacksSnapshot)
            {
                closedCallback(exception);
            }
        }

        public InvokeId InvokeId 
        {
            get { return _invokeId; }
        }

        public Guid FunctionId 
        {
            get { return _functionId;}
        }

        public Context Context 
        {
            get { return _context; }
        }

        public string Title
        {
            // Empty until the startup information arrives.
            get { return _uipStartupInfo != null ? _uipStartupInfo.Title : string.Empty; }
        }

        public bool IsModal
        {
            get { return _isModal; }
        }

        /// <summary>
        /// Both accessors must be called on the dispatcher thread. A value set before the UIP is
        /// operational reaches the host only through ShowUip.
        /// </summary>
        public TraceEventTypes TraceLevel
        {
            get
            {
                _dispatcher.VerifyAccess();
                return _traceLevel;
            }
            set
            {
                _dispatcher.VerifyAccess();
                _traceLevel = value;
                if (_uipState == UipState.UipOperatinal)
                {
                    SetTraceLevel(value);
                }
            }
        }

        /// <summary>
        /// Fire-and-forget: failures at either end are only traced.
        /// </summary>
        private void SetTraceLevel(TraceEventTypes value)
        {
            try
            {
                _uipServiceCallbackProxy.BeginSetTraceLevel(value,
                    ar => _dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            _uipServiceCallbackProxy.EndSetTraceLevel(ar);
                        }
                        catch (Exception ex)
                        {
                            TraceError("Error occured while setting UIP trace level. Exception:" + ex.Message, ex);
                        }
                    })), null);
            }
            catch (Exception ex)
            {
                TraceError("Error occured while setting UIP trace level. Exception:" + ex.Message, ex);
            }
        }

        public event EventHandler StatusChanged;

        public event EventHandler UipCrashed;

        /// <summary>
        /// Reading requires the dispatcher thread. The setter raises StatusChanged only on an
        /// actual change.
        /// </summary>
        public UipStatus Status 
        {
            get{
                _dispatcher.VerifyAccess();
                return _uipStatus;    
            } 
            private set 
            { 
                if (!Equals(_uipStatus, value))
                {
                    _uipStatus = value; 
                    RaiseUipStatusChanged();
                }
            } 
        }

        /// <summary>
        /// The setter maps each state to a status, so several state steps raise no event. For
        /// example, UipStartupInfoReceived to UipServiceListening stays None, while
        /// UipHostWindowCreated changes it to Created.
        /// </summary>
        private UipState State 
        {
            get
            {
                _dispatcher.VerifyAccess();
                return _uipState;
            }
            set
            {
                if (!Equals(_uipState, value))
                {
                    _uipState = value;
                    Status = UipStatusFromUipState(_uipState);
                }
            }
        }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot null it.
        /// </summary>
        private void RaiseUipStatusChanged()
        {
            var statusChanged = StatusChanged;
            if (statusChanged != null)
                statusChanged(this, EventArgs.Empty);
        }

        private void NotifyUipCrashed()
        {
            var uipCrashed = UipCrashed;
            if (uipCrashed != null)
                uipCrashed( this, EventArgs.Empty );
        }

        public IDeviceAccess DeviceAccess
        {
            // Null until the startup information arrives.
            get { return _uipStartupInfo?.DeviceAccess; }
        }

        public ServiceHost UipServiceHost 
        { 
            get { return _serviceHost; } 
        }

        public Process UipHostProcess 
        { 
            get { return _uipHostProcess; } 
        }

        /// <summary>
        /// The IRemoteUipWindow side exposes this same object as its IUipInfo.
        /// </summary>
        public IUipInfo UipInfo
        {
            get { return this; }
        }

        public IntPtr WindowHandle
        {
            get { return _uipWindowHandle; }
        }

        private void EnterUipStartupInfoReceivedState(UipStartupInfo uipStartupInfo)
        {
            EnsureExpectedState(UipState.None);

            _uipStartupInfo = uipStartupInfo;
            // Modal if the caller asked for it or the UIP requires it.
            _isModal |= uipStartupInfo.RequiresModalUi;
            State = UipState.UipStartupInfoReceived;
        }

        private void EnterUipServiceListeningState(UipServiceHostBase serviceHost)
        {
            EnsureExpectedState(UipState.UipStartupInfoReceived);
            _serviceHost = serviceHost;
            State = UipState.UipServiceListening;
        }

        private void EnterHostProcessStartedState(Process uipHostProcess)
        {
            EnsureExpectedState(UipState.UipServiceListening);
            _uipHostProcess = uipHostProcess;
            State = UipState.HostProcessStarted;
        }

        private void EnterHostProcessConnectTimeoutState()
        {
            EnsureExpectedState(UipState.HostProcessStarted);
            State = UipState.HostProcessConnectTimeout;
        }

        private void EnterHostProcessConnectedToUipServiceState(IUipServiceCallbackContract uipServiceCallbackProxy)
        {
            EnsureExpectedState(UipState.HostProcessStarted);
            // Process exit events are enabled only here, so the crash handler can react only after
            // the host has connected.
            _uipServiceCallbackProxy = new FaultHandledUipServiceCallbackProxy(uipServiceCallbackProxy);
            _uipHostProcess.EnableRaisingEvents = true;
            _uipHostProcess.Exited += UipHostProcessOnExited;
            State = UipState.HostProcessConnectedToUipService;
        }

        private void EnterUipHostWindowCreatedState()
        {
            EnsureExpectedState(UipState.HostProcessConnectedToUipService);
            State = UipState.UipHostWindowCreated;
        }

        private void EnterUipOperationalState()
        {
            EnsureExpectedState(UipState.UipHostWindowCreated);
            State = UipState.UipOperatinal;
        }

        private void EnterHostProcessDisconnectingFromUipServiceState()
        {
            // Disconnecting is allowed only once the host has connected, up to and including the
            // operational state.
            EnsureAllowedState(
                UipState.HostProcessConnectedToUipService, 
                UipState.UipHostWindowCreated,
                UipState.UipOperatinal);

            State = UipState.HostProcessDisconnectingFromUipService;
        }

        private void EnterHostProcessDisconnectedFromUipServiceState()
        {
            EnsureAllowedState(
                UipState.HostProcessDisconnectingFromUipService);

            State = UipState.HostProcessDisconnectedFromUipService;
        }

        private void EnterUipServiceClosedState()
        {
            // Covers startup failures (None through UipServiceListening), the normal path after a
            // disconnect, the connect timeout and the doomed state.
            EnsureAllowedState(
                UipState.None,
                UipState.UipStartupInfoReceived,                
                UipState.UipServiceListening,                                
                UipState.HostProcessDisconnectedFromUipService,
                UipState.HostProcessConnectTimeout,
                UipState.Doomed);

            State = UipState.UipServiceClosed;
        }

        private void EnterDoomedState()
        {
            State = UipState.Doomed;
        }

        /// <summary>
        /// Reads through the State getter, so calling any forward Enter method off the dispatcher
        /// thread throws from VerifyAccess.
        /// </summary>
        private void EnsureExpectedState(UipState expectedState)
        {
            if (State == expectedState)
                return;
            TraceError("Running Uip in unexpected state " + State + " expected state" + expectedState);
            throw new UiEngineException(UiEngineErrorCode.FunctionManagerInternalError);
        }

        /// <summary>
        /// Checks the field directly; only the error message goes through the State getter.
        /// </summary>
        private void EnsureAllowedState(params UipState[] allowedStates)
        {
            if (allowedStates.Contains(_uipState))
                return;
            TraceError("Running Uip in unexpected state " + State + " allowed states:" + string.Join(", ", allowedStates));
            throw new UiEngineException(UiEngineErrorCode.FunctionManagerInternalError);
        }

        /// <summary>
        /// Exited can fire on another thread, so the work is posted. Only an exit after the window
        /// exists counts as a crash; the registered waiter raises UipCrashed when teardown
        /// finishes. An exit before that is ignored here.
        /// </summary>
        private void UipHostProcessOnExited(object sender, EventArgs eventArgs)
        {
            _dispatcher.BeginInvoke((Action)(() =>
            {
                if(_uipState == UipState.UipHostWindowCreated || _uipState == UipState.UipOperatinal)
                {
                    TraceError("UipHostProcess crashed with Exit Code: " + _uipHostProcess.ExitCode, null);
                    RegisterClosedCallback(ex => NotifyUipCrashed());
                    var uiEngineException = new UiEngineException(UiEngineErrorCode.UipHostProcessCrashed);
                    HandleHostProcessDisonnectingOnDispatcher(uiEngineException);
                }
            }));
        }

        /// <summary>
        /// Groups the internal states into five statuses: pre-window states give None, then
        /// Created, Operational, Deactivating while disconnecting, and Disposed for timeout, closed
        /// and doomed.
        /// </summary>
        private UipStatus UipStatusFromUipState(UipState uipState)
        {
            switch (uipState)
            {
                case UipState.None:
                case UipState.UipStartupInfoReceived:
                case UipState.UipServiceListening:
                case UipState.HostProcessStarted:
                case UipState.HostProcessConnectedToUipService:
                    return UipStatus.None;
                case UipState.UipHostWindowCreated:
                    return UipStatus.Created;
                case UipState.UipOperatinal:
                    return UipStatus.Operational;
                case UipState.HostProcessDisconnectingFromUipService:
                case UipState.HostProcessDisconnectedFromUipService:
                    return UipStatus.Deactivating;
                case UipState.HostProcessConnectTimeout:
                case UipState.UipServiceClosed:
                case UipState.Doomed:
                    return UipStatus.Disposed;
                default:
                    return UipStatus.None;
            }
        }

        /// <summary>
        /// The host-supplied trace receives only the message, and a failure there is written to
        /// Trace instead. The exception text is appended only to the local Trace line, which has a
        /// millisecond timestamp.
        /// </summary>
        internal void TraceError(string message, Exception exception = null)
        {
            if (_uipManager.DefaultUipManagerClientSite.Trace != null)
            {
                try
                {
                    _uipManager.DefaultUipManagerClientSite.Trace.TraceEvent(TraceEventTypes.Error, string.Empty, message);
                } 
                catch (Exception ex)
                {
                    Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + " Failed to trace message using host supplied tracing API. Exception: " + ex.Message);                    
                }
            }
            if (exception != null)
            {
                message += Environment.NewLine + exception.ToString();
            }
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + " " + message);
        }
    }
}
