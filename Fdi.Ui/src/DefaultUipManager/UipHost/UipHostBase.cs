using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Reflection;
using Fdi.Ui.Common;
using Fdi.DeviceAccess;

using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Dtm.Ui;
using System.ServiceModel.Channels;
using Fdi.Ui.Web.Backend;
using Fdi.Ui.Web.Backend.Configuration;
using Fdi.Ui.DefaultUipManager.Web;
using System.Xml.Linq;
using System.ComponentModel;

namespace Fdi.Ui.DefaultUipManager.UipHost;

/// <summary>
/// Callbacks from the service run concurrently on pool threads, not on a UI thread. That is why the
/// subscription table is locked and window work goes through PostAction.
/// </summary>
[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
public abstract class UipHostBase<TUipService> : IUipHost, IDataChangeCallbackSource, IUipServiceCallbackContract where TUipService : IUipServiceContract
{
    #region Member Variables
    /// <summary>
    ///     Indicates whether the host has a network access in place. 
    /// </summary>
    protected bool OnlineAccessAvailable;

    private readonly ITrace _trace;
    private readonly ManualResetEvent _uipClosedEvent;

    private readonly TUipService _uipServiceProxy;
    private IUipHostWindow _uipHostWindow;
    private Type _uipType;

    private readonly Dictionary<SubscriptionId, DataChangeCallback> _dataChangeCallbacks;
    #endregion

    /// <summary>
    ///     The web configuration containing the different settings that determine how the data and javascript required
    ///     by the frontend are built and served.
    ///     Please refer to the documentation of <see cref="UipWebConfiguration"/> for more details.
    /// </summary>
    protected UipWebConfiguration UipWebConfiguration;

    /// <summary>
    ///     Gets the reference to the message box service.
    /// </summary>
    protected MessageBoxService _messageBoxService;

    #region Constructors
    /// <summary>
    ///     Initializes the UIP host and creates the duplex channel to the UIP service.
    /// </summary>
    /// <param name="onlineAccessAvailable">
    ///     indicates whether the machine to which the UIP will be connected to has a network access in place.
    ///     This information is required to infer the types of file URIs passed on to the UIP (local versus server side).
    /// </param>
    /// <param name="uipServiceUri">Address of the UIP service</param>
    /// <param name="uipHostApplicationUserModelId">Application user model id to set for the host process</param>
    /// <param name="uipServiceBinding">Binding used to connect to the UIP service</param>
    /// <param name="trace">Trace sink</param>
    /// <param name="uipWebConfiguration">Optional web configuration</param>
    protected UipHostBase(
        bool onlineAccessAvailable,
        string uipServiceUri,
        string uipHostApplicationUserModelId,
        Binding uipServiceBinding,
        ITrace trace,
        UipWebConfiguration uipWebConfiguration = null)
    {
        OnlineAccessAvailable = onlineAccessAvailable;
        // Registers this object as the receiver of the service's duplex callbacks, such as
        // BeginCreateUipHostWindow and BeginShowUip.
        var instanceContext = new InstanceContext(this);
        var endpointAddress = new EndpointAddress(uipServiceUri);

        _uipServiceProxy = DuplexChannelFactory<TUipService>.CreateChannel(instanceContext, uipServiceBinding, endpointAddress);
        _trace = trace;

        _uipClosedEvent = new ManualResetEvent(false);

        _dataChangeCallbacks = [];
        UipWebConfiguration = uipWebConfiguration;

        // Set in the constructor so the id is in place before any window is created. A failure is
        // only traced and does not stop the host.
        if (IsWindows7OrLater() && !string.IsNullOrEmpty(uipHostApplicationUserModelId))
        {
            TrySetApplicationUserModelId(uipHostApplicationUserModelId);
        }
    }

    /// <summary>
    /// Guards _dataChangeCallbacks, which is reached from concurrent callback threads.
    /// </summary>
    private readonly object _sync = new();
    #endregion  

    #region Properties
    /// <summary>
    /// Provides the typed UIP service proxy instance
    /// </summary>
    protected TUipService UipService
    {
        get
        {
            return _uipServiceProxy;
        }
    }
    #endregion

    #region Methods

    /// <summary>
    ///     Abstract method that customized UIP host class should implement.
    ///     The implementation should create a host window of the request UIP type.
    /// </summary>
    /// <param name="uipType">Type of UIP, either Wpf control or WinForms control</param>
    /// <param name="uipHtmlPathOrAssemblyPath">Path of HTML UIP or UIP assembly</param>
    /// <param name="title">Title to set to the container window, null or empty string is acceptable</param>
    /// <param name="isModal">Whether the container window should be modal</param>
    /// <param name="currentCulture">Culture specified to the Uip process by the server side</param>
    /// <param name="currentCountry">Region info specified to the Uip process by the server side</param>
    /// <param name="windowInitializedCallback">
    ///     Callback delegate that is called after window creation is done, with/without exception.
    ///     Note: Callback may be called possibly in a thread context that differs from the window message thread.
    /// </param>
    /// <returns>Window handle of the UIP container window.</returns>
    protected abstract IUipHostWindow CreateAndShowWpfHtml5Window(
        Type uipType, 
        string uipHtmlPathOrAssemblyPath, 
        string title, 
        bool isModal, 
        CultureInfo currentCulture,
        RegionInfo currentCountry,
        Action<Exception> windowInitializedCallback);

    /// <summary>
    ///     Abstract method that customized UIP host class should implement.
    ///     The implementation should create a host window of the request UIP type.
    /// </summary>
    /// <param name="uipType">Type of UIP, either Wpf control or WinForms control</param>
    /// <param name="title">Title to set to the container window, null or empty string is acceptable</param>
    /// <param name="isModal">Whether the container window should be modal</param>
    /// <param name="currentCulture">Culture specified to the Uip process by the server side</param>
    /// <param name="currentCountry">Region info specified to the Uip process by the server side</param>
    /// <param name="windowInitializedCallback">
    ///     Callback delegate that is called after window creation is done, with/without exception.
    ///     Note: Callback may be called possibly in a thread context that differs from the window message thread.
    /// </param>
    /// <returns>Window handle of the UIP container window.</returns>
    protected abstract IUipHostWindow CreateAndShowWpfWindow(
        Type uipType, 
        string title, 
        bool isModal, 
        CultureInfo currentCulture,
        RegionInfo currentCountry,
        Action<Exception> windowInitializedCallback);
    
    /// <summary>
    ///     Abstract method that customized UIP host class should implement.
    ///     The implementation should create a host window of the request UIP type.
    /// </summary>
    /// <param name="uipType">Type of UIP, either Wpf control or WinForms control</param>
    /// <param name="title">Title to set to the container window, null or empty string is acceptable</param>
    /// <param name="isModal">Whether the container window should be modal</param>
    /// <param name="currentCulture">Culture specified to the Uip process by the server side</param>
    /// <param name="currentCountry">Region info specified to the Uip process by the server side</param>
    /// <param name="windowInitializedCallback">
    ///     Callback delegate that is called after window creation is done, with/without exception.
    ///     Note: Callback may be called possibly in a thread context that differs from the window message thread.
    /// </param>
    /// <returns>Window handle of the UIP container window.</returns>
    protected abstract IUipHostWindow CreateAndShowWinFormsWindow(
        Type uipType,
        string title,
        bool isModal,
        CultureInfo currentCulture,
        RegionInfo currentCountry,
        Action<Exception> windowInitializedCallback);
    #endregion

    #region IUipHost implementation
    /// <summary>
    ///     Main entry point to UIP host executable.
    /// </summary>
    public void Run()
    {
        // UIP service initialization api call is expected to return immediately.
        // Note: In case of synchronous initialization api call for debugging, 
        // keep both the client app and UIP host debugging.
        try
        {
            // EndInitialize is called right away, so this waits for the initialize call to finish.
            // If it throws, Run returns without waiting for the closed event, and the process
            // exits.
            var asyncResult = _uipServiceProxy.BeginInitialize(null, null);
            _uipServiceProxy.EndInitialize(asyncResult);
        }
        catch (Exception ex)
        {
            // Gives an attached debugger the chance to inspect an initialization failure before
            // the host exits.
            if (Debugger.IsAttached)
                Debugger.Break();

            this.TraceException("UipHostProcessInitialization", ex);
            // Exit host process
            return;
        }

        // Keeps the host alive until UninitializeUipHost signals that the UIP has closed or shut
        // down.
        _uipClosedEvent.WaitOne();
    }

    /// <summary>
    /// Called after the UIP has been closed. 
    /// This method calls the Uninitialize function and signals the uipClosedEvent enabling
    /// the Run function to proceed with terminating the UIP host.
    /// </summary>
    public void UipClosed()
    {
        UninitializeUipHost();
    }

    private void UninitializeUipHost()
    {
        try
        {
            _uipServiceProxy.Uninitialize();
        }
        catch (Exception ex)
        {
            this.TraceException("UipClosing", ex);
        }
        finally
        {
            // Set in finally so Run is released even when Uninitialize throws. Without it the
            // process would never exit.
            _uipClosedEvent.Set();
        }
    }

    /// <summary>
    ///     Starts the operation to Create and shows a UIP.
    /// </summary>
    /// <param name="uipHtmlOrAssemblyPath">Web based UIP HTML path or Wpf/WinForms Uip Assembly Path</param>
    /// <param name="title">Title of the window to be created</param>
    /// <param name="isModal">Whether the window to be created is modal</param>
    /// <param name="currentCountryName">Current country name (e.g. for logging)</param>
    /// <param name="currentCultureName">Culture to be used by the UIP (e.g. for Globalization)</param>
    /// <param name="fdiRuntimeIdentifier">FDI Runtime Identifier</param>
    /// <param name="asyncCallback">Async callback for operation completion notification</param>
    /// <param name="asyncState">Async state object for operation completion notification</param>
    /// <returns>Async handle of the started operation</returns>
    public IAsyncResult BeginCreateUipHostWindow(
        string uipHtmlOrAssemblyPath,
        string title,
        bool isModal,
        string currentCountryName,
        string currentCultureName,
        string fdiRuntimeIdentifier,
        AsyncCallback asyncCallback,
        object asyncState)
    {
        // Only one host window per host process. A second create request faults back to the
        // client.
        VerifyServiceCallbackRequestAccess(() => _uipHostWindow == null, 
            "CreateUipHostWindow request is not allowed if a UIP host window is already created.");

        var asyncShowUipResult = new ManualAsyncResult<IntPtr>(asyncCallback, asyncState);

        try
        {
            // Set custom UIP type to create, in case of *.Net Framework Clr4 Runtime. 
            // For Web UIP, the type is UipWebContainer, indicate the context of *.Net Framework Clr4.5+ runtime
            if (fdiRuntimeIdentifier == ".NET Framework CLR4")
            {
                var uipAssembly = this.LoadUipAssembly(uipHtmlOrAssemblyPath);
                _uipType = this.FindUipType(uipAssembly);
            }
            else
            {
                // A web UIP needs an HTML path, so null or empty is rejected with its own error
                // code.
                if (string.IsNullOrEmpty(uipHtmlOrAssemblyPath))
                {
                    throw new FaultException<UipServiceErrorCode>(
                        UipServiceErrorCode.UipHtmlFilePathIsEmptyOrNotSpecified,
                        "UIP HTML not specified.");
                }

                _uipType = typeof(UipWebControlContainer);
            }

            // An unknown culture or country name throws here. The general catch below reports it
            // as FailedToCreateUipHostWindow.
            var currentCulture = new CultureInfo(currentCultureName);
            RegionInfo currentCountry = new RegionInfo(currentCountryName);

            // The window creation callback may run on a thread other than the window thread. It
            // completes the async result with the container window handle or with a creation
            // fault.
            _uipHostWindow = this.CreateAndShowHostWindow(_uipType, uipHtmlOrAssemblyPath, title, isModal, 
                currentCulture, currentCountry, (Exception ex) =>
                    {
                        if (ex != null)
                        {
                            var fault = new FaultException<UipServiceErrorCode>(
                                UipServiceErrorCode.FailedToCreateUipHostWindow,
                                new FaultReason(ex.Message));
                            asyncShowUipResult.ReportFailure(fault);
                        }
                        else
                        {
                            asyncShowUipResult.ReportCompletion(_uipHostWindow.UipWindowHandle);
                        }
                    });
        }
        catch (FaultException<UipServiceErrorCode> fault)
        {
            // Faults already carrying an error code are passed on unchanged, so the client sees
            // the specific code. Examples are a missing HTML path, a failed assembly load, or no
            // UIP type found.
            asyncShowUipResult.ReportFailure(fault);
        }
        catch (Exception ex)
        {
            this.TraceException("BeginShowUip", ex);
            var fault = new FaultException<UipServiceErrorCode>(
                UipServiceErrorCode.FailedToCreateUipHostWindow, 
                new FaultReason(ex.Message));
            asyncShowUipResult.ReportFailure(fault);
        }

        return asyncShowUipResult;
    }

    /// <summary>
    ///     Ends the previously initiated BeginCreateUip operation.
    ///     Returns the UIP container window handle.
    /// </summary>
    /// <param name="asyncResult">Async handle returned from the previously initiated BeginCreateUip operation</param>
    /// <returns>Window handle of the created UIP container window</returns>
    public IntPtr EndCreateUipHostWindow(IAsyncResult asyncResult)
    {
        var asyncOperation = (ManualAsyncResult<IntPtr>)asyncResult;

        // Blocks the caller until the creation callback or a catch block has reported a result.
        asyncOperation.AsyncWaitHandle.WaitOne();

        return asyncOperation.Result;
    }

    private Assembly LoadUipAssembly(string assemblyPath)
    {
        try
        {
            // Any load failure is traced here and turned into FailedToLoadUipAssembly.
            return Assembly.LoadFrom(assemblyPath);
        }
        catch (Exception ex)
        {
            this.TraceException("BeginShowUip", ex);
            throw new FaultException<UipServiceErrorCode>(UipServiceErrorCode.FailedToLoadUipAssembly);
        }
    }

    private Type FindUipType(Assembly uipAssembly)
    {
        Type uipType = null;

        try
        {
            // Exactly one type must implement IDtmUiFunction and derive from a WPF or WinForms
            // UserControl. If two types match, SingleOrDefault throws. That exception is caught,
            // and uipType stays null, so the request ends as UipObjectNotFoundInAssembly, the same
            // as when no type matches.
            uipType = uipAssembly.GetTypes().Where(
                t => typeof(IDtmUiFunction).IsAssignableFrom(t) &&
                (
                    typeof(System.Windows.Controls.UserControl).IsAssignableFrom(t) ||
                    typeof(System.Windows.Forms.UserControl).IsAssignableFrom(t)
                )).SingleOrDefault();
        }
        catch (Exception ex)
        {
            // GetTypes can throw when some types in the assembly fail to load. That case is
            // handled like the no-type case below.
            OnUnhandledException(ex);
            this.TraceException("BeginCreateUipHostWindow", ex);
        }

        if (uipType == null)
        {
            throw new FaultException<UipServiceErrorCode>(UipServiceErrorCode.UipObjectNotFoundInAssembly);
        }

        return uipType;
    }

    private IUipHostWindow CreateAndShowHostWindow(
        Type uipType,
        string uipHtmlPathOrAssemblyPath,
        string title,
        bool isModal,
        CultureInfo currentCulture,
        RegionInfo currentCountry,
        Action<Exception> windowInitializedCallback)
    {
        IUipHostWindow uipWindow;

        // The web container is checked first. Any type that is not a WPF UserControl is taken to
        // be WinForms, since FindUipType admits only those two kinds.
        if (uipType == typeof(UipWebControlContainer))
        {
            uipWindow = this.CreateAndShowWpfHtml5Window(uipType, uipHtmlPathOrAssemblyPath, title, isModal, currentCulture, currentCountry, windowInitializedCallback);
        }
        else if (typeof(System.Windows.Controls.UserControl).IsAssignableFrom(uipType))
        {
            uipWindow = this.CreateAndShowWpfWindow(uipType, title, isModal, currentCulture, currentCountry, windowInitializedCallback);
        }
        else
        {
            uipWindow = this.CreateAndShowWinFormsWindow(uipType, title, isModal, currentCulture, currentCountry, windowInitializedCallback);
        }

        return uipWindow;
    }

    /// <summary>
    /// Starts the operation to Create and shows a UIP.
    /// </summary>
    /// <param name="systemLabel">System label passed on to the UIP</param>
    /// <param name="context">Context is the central object to link between device & UIP</param>
    /// <param name="initialTraceLevel">Initial trace level for the new UIP process</param>
    /// <param name="asyncCallback">Async callback for operation completion notification</param>
    /// <param name="asyncState">Async state object for operation completion notification</param>
    /// <returns>Async handle of the started operation</returns>
    public IAsyncResult BeginShowUip(string systemLabel, Context context, TraceEventTypes initialTraceLevel, AsyncCallback asyncCallback, object asyncState)
    {
        // Showing needs the container window created by BeginCreateUipHostWindow.
        VerifyServiceCallbackRequestAccess(() => _uipHostWindow != null, 
            "ShowUip request is not allowed prior UIP host window creation");

        var asyncShowUipResult = new ManualAsyncResult<bool>(asyncCallback, asyncState);

        try
        {
            // The completion callback turns an exception into FailedToShowUip. A synchronous throw
            // from CreateAndShowUip is reported the same way in the catch below.
            _uipHostWindow.CreateAndShowUip(systemLabel, context, initialTraceLevel,
                ex =>
                    {
                        if (ex != null)
                        {
                            var fault = new FaultException<UipServiceErrorCode>(
                                UipServiceErrorCode.FailedToShowUip,
                                new FaultReason(ex.Message));
                            asyncShowUipResult.ReportFailure(fault);
                        }
                        else
                        {
                            asyncShowUipResult.ReportCompletion(false);
                        }
                    });
        }
        catch (Exception ex)
        {
            this.TraceException("Failed to show UIP.", ex);
            var fault = new FaultException<UipServiceErrorCode>(
                UipServiceErrorCode.FailedToShowUip,
                new FaultReason(ex.Message));
            asyncShowUipResult.ReportFailure(fault);
        }
        return asyncShowUipResult;
    }

    /// <summary>
    /// Ends the previously initiated BeginShowUip operation.
    /// </summary>
    /// <param name="asyncResult">Async handle returned from the previously initiated BeginShowUip operation</param>
    public void EndShowUip(IAsyncResult asyncResult)
    {
        var asyncOperation = (ManualAsyncResult<bool>)asyncResult;

        asyncOperation.AsyncWaitHandle.WaitOne();

        bool result = asyncOperation.Result;
    }

    /// <summary>
    ///     Starts the operation to activate the currently loaded UIP.
    /// </summary>
    /// <param name="asyncCallback">Async callback for operation completion notification</param>
    /// <param name="asyncState">User state object</param>
    /// <returns>Async handle of the started operation</returns>
    public IAsyncResult BeginActivate(AsyncCallback asyncCallback, object asyncState)
    {
        VerifyServiceCallbackRequestAccess(() => _uipHostWindow != null, "Activate operation is not allowed before opening Uip");

        var asyncOperation = new ManualAsyncResult<bool>(asyncCallback, asyncState);

        // Runs on the window thread. Completion is reported even when Activate throws; that
        // exception goes only to OnUnhandledException.
        _uipHostWindow.PostAction(() =>
            {
                try
                {
                    _uipHostWindow.Activate();
                }
                catch (Exception ex)
                {
                    this.OnUnhandledException(ex);
                }

                asyncOperation.ReportCompletion(false);
            });

        return asyncOperation;
    }

    /// <summary>
    ///     Ends the previously initiated BeginActivate operation.
    /// </summary>
    /// <param name="asyncResult">Async handle returned from BeginActivate</param>
    public void EndActivate(IAsyncResult asyncResult)
    {
        var asyncOperation = (ManualAsyncResult<bool>)asyncResult;
        asyncOperation.AsyncWaitHandle.WaitOne();

        bool result = asyncOperation.Result;
    }

    /// <summary>
    /// Sets trace level for the currently running UIP.
    /// </summary>
    /// <param name="traceLevel">New trace level</param>
    /// <param name="asyncCallback">Async callback for operation completion notification</param>
    /// <param name="asyncState">User state object</param>
    /// <returns>Async handle of the started operation</returns>
    public IAsyncResult BeginSetTraceLevel(TraceEventTypes traceLevel, AsyncCallback asyncCallback, object asyncState)
    {
        VerifyServiceCallbackRequestAccess(() => _uipHostWindow != null, "SetTraceLevel operation is not allowed before opening Uip");

        var asyncOperation = new ManualAsyncResult<bool>(asyncCallback, asyncState);

        // The trace level is changed on the window thread. As with Activate, errors are passed to
        // OnUnhandledException and do not fail the request.
        _uipHostWindow.PostAction(() =>
        {
            try
            {
                _uipHostWindow.TraceLevel = traceLevel;
            }
            catch (Exception ex)
            {
                this.OnUnhandledException(ex);
            }

            asyncOperation.ReportCompletion(false);
        });

        return asyncOperation;
    }

    /// <summary>
    ///     Ends the previously initiated <see cref="BeginSetTraceLevel"/> operation.
    /// </summary>
    /// <param name="asyncResult">Async handle returned from BeginSetTraceLevel</param>
    public void EndSetTraceLevel(IAsyncResult asyncResult)
    {
        var asyncOperation = (ManualAsyncResult<bool>)asyncResult;

        asyncOperation.AsyncWaitHandle.WaitOne();

        bool result = asyncOperation.Result;
    }

    /// <summary>
    /// Initiates UIP close operation.
    /// </summary>
    /// <param name="asyncCallback">Async callback for operation completion notification</param>
    /// <param name="asyncState">User state object</param>
    /// <returns>Async handle whose result is true if the UIP closed without error; otherwise false.</returns>
    public IAsyncResult BeginRequestClose(AsyncCallback asyncCallback, object asyncState)
    {
        VerifyServiceCallbackRequestAccess(() => _uipHostWindow != null, "RequestClose operation is not allowed before opening Uip");

        var asyncRequest = new ManualAsyncResult<bool>(asyncCallback, asyncState);

        // The result is true only when the close callback reports no exception.
        _uipHostWindow.RequestClose(ex =>
        {
            asyncRequest.ReportCompletion(ex == null);
        });

        return asyncRequest;
    }

    public bool EndRequestClose(IAsyncResult asyncResult)
    {
        var asyncOperation = (ManualAsyncResult<bool>)asyncResult;

        asyncOperation.AsyncWaitHandle.WaitOne();

        return asyncOperation.Result;
    }

    /// <summary>
    /// Initiates UIP shutdown operation.
    /// </summary>
    /// <param name="asyncCallback">Async callback for operation completion notification</param>
    /// <param name="asyncState">User state object</param>
    /// <returns>Async handle of the started operation</returns>
    public IAsyncResult BeginShutdown(AsyncCallback asyncCallback, object asyncState)
    {
        // If no window was ever created, there is nothing to close. The host is uninitialized at
        // once, which releases Run, and a completed result of true is returned.
        if (_uipHostWindow == null)
        {
            UninitializeUipHost();
            return new ManualAsyncResult<bool>(asyncCallback, asyncState, true);
        }
        else
        {
            VerifyServiceCallbackRequestAccess(() => _uipHostWindow != null, "Shutdown operation is not allowed before opening Uip");
            var asyncOperation = new ManualAsyncResult<bool>(asyncCallback, asyncState);
            // Completion is reported when the window's shutdown callback fires.
            _uipHostWindow.Shutdown(
                () => asyncOperation.ReportCompletion(false));
            return asyncOperation;
        }
    }

    /// <summary>
    /// Ends the previously initiated BeginShutdown operation.
    /// </summary>
    /// <param name="asyncResult">Async handle returned from BeginShutdown</param>
    public void EndShutdown(IAsyncResult asyncResult)
    {
        var asyncOperation = (ManualAsyncResult<bool>)asyncResult;
        asyncOperation.AsyncWaitHandle.WaitOne();

        bool result = asyncOperation.Result;
    }

    /// <summary>
    /// Starts the operation to notify registered callbacks of data change.
    /// </summary>
    /// <param name="subscriptionId">Subscription whose callback is notified</param>
    /// <param name="changeNotificationData">Changed data passed on to the callback</param>
    /// <param name="asyncCallback">Async callback for operation completion notification</param>
    /// <param name="asyncState">User state object</param>
    public IAsyncResult BeginDataChangeNotification(SubscriptionId subscriptionId, FdiList<ChangeNotificationData> changeNotificationData, AsyncCallback asyncCallback, object asyncState)
    {
        try
        {
            DataChangeCallback dataChangeCallback = null;

            // The lookup is done under the lock, but the callback is invoked outside it. This
            // stops a slow callback from blocking other threads that add or remove subscriptions.
            lock (_sync)
            {
                if (this._dataChangeCallbacks.ContainsKey(subscriptionId))
                {
                    dataChangeCallback = this._dataChangeCallbacks[subscriptionId];
                }
            }

            // Notifications for an unknown or already removed subscription are dropped silently.
            if (dataChangeCallback != null)
            {
                dataChangeCallback(subscriptionId, changeNotificationData);
            }
        }
        catch (Exception ex)
        {
            // A failing callback is only traced. The client always receives a completed result.
            this.TraceException("DataChangeNotification", ex);
        }

        return new ManualAsyncResult<bool>(asyncCallback, asyncState, false);
    }

    /// <summary>
    /// Ends the BeginDataChangeNotification operation.
    /// </summary>
    /// <param name="asyncResult">Async handle returned from BeginDataChangeNotification</param>
    public void EndDataChangeNotification(IAsyncResult asyncResult)
    {
    }

    /// <summary>
    ///     Implementation of <see cref="IUipServiceCallbackContract.SetWindowOwner"/>.
    /// </summary>
    /// <param name="childWindowHandle">Handle of the child window of a registered UIP</param>
    /// <param name="ownerWindowHandle">Handle of the parent window of a registered UIP</param>
    public void SetWindowOwner(IntPtr childWindowHandle, IntPtr ownerWindowHandle)
    {
        if (_uipHostWindow == null)
        {
            this.TraceError("SetWindowOwner() service callback operation is invoked prior UIP host window creation.");
            return;
        }

        // A zero child handle is rejected. A zero owner handle is passed on as is.
        if (childWindowHandle == IntPtr.Zero)
        {
            this.TraceError("Invalid child window handle supplied to SetWindowOwner() UIP service call back.");
            return;
        }

        // Owner changes are marshalled to the window thread, because the request arrives on a
        // callback thread.
        _uipHostWindow.PostAction(
            () => _uipHostWindow.SetWindowOwner(childWindowHandle, ownerWindowHandle));
    }

    private static void VerifyServiceCallbackRequestAccess(Func<bool> condition, string errorMessage)
    {
        if (!condition())
        {
            // Raised on the calling callback thread, so the client receives this error code as a
            // fault.
            throw new FaultException<UipServiceErrorCode>(
                UipServiceErrorCode.UipServiceCallbackOperationInvocationNotAllowed,
                new FaultReason(errorMessage));
        }
    }
    #endregion

    /// <summary>
    ///     Instantiates and returns an instance of <see cref="Fdi.DeviceAccess.IDeviceAccess"/>.
    /// </summary>
    /// <returns>The device access bridge</returns>
    public virtual IDeviceAccess CreateDeviceAccess()
    {
        return new DeviceAccessBridge<TUipService>(
            new FaultHandledUipServiceProxy(_uipServiceProxy),
            OnlineAccessAvailable,
            this);
    }

    /// <summary>
    /// Creates and returns a Frame object.
    /// </summary>
    /// <param name="uipHostWindow">Specifies the UIP host window.</param>
    /// <returns>The frame bridge</returns>
    public virtual IFrame CreateFrame(IUipHostWindow uipHostWindow)
    {
        // Each call replaces _messageBoxService with one bound to the given window. The Lazy
        // defers access to that window until a message box is needed.
        _messageBoxService = new MessageBoxService(_uipServiceProxy, new Lazy<IUipHostWindow>(() => uipHostWindow));
        return new FrameBridge(
            _messageBoxService,
            uipHostWindow,
            new FaultHandledUipServiceProxy(_uipServiceProxy),
            new UipTrace(_uipServiceProxy));
    }

    /// <summary>
    /// This method is an event hook that is raised whenever an unhandled exception is taking place.
    /// The default implementation traces the exception.
    /// </summary>
    /// <param name="ex">The exception that has been raised.</param>
    public virtual void OnUnhandledException(Exception ex)
    {
        this.TraceException("Unhandled exception: ", ex);
    }

    void IDataChangeCallbackSource.AddDataChangeCallback(SubscriptionId subscriptionId, DataChangeCallback dataChangeCallback)
    {
        this.AddDataChangeCallback(subscriptionId, dataChangeCallback);
    }

    void IDataChangeCallbackSource.RemoveDataChangeCallback(SubscriptionId subscriptionId)
    {
        this.RemoveDataChangeCallback(subscriptionId);
    }

    internal void AddDataChangeCallback(SubscriptionId subscriptionId, DataChangeCallback dataChangeCallback)
    {
        // A null id is rejected before taking the lock.
        if (subscriptionId == null)
        {
            throw new FdiInvalidSubscriptionIdException("Empty subscriptionId");
        }

        lock (_sync)
        {
            // A duplicate id throws rather than replacing the callback already registered.
            if (this._dataChangeCallbacks.ContainsKey(subscriptionId))
            {
                throw new FdiUnexpectedErrorException("Duplicate subscriptionId provided by device model service.");
            }
            this._dataChangeCallbacks.Add(subscriptionId, dataChangeCallback);
        }
    }

    internal void RemoveDataChangeCallback(SubscriptionId subscriptionId)
    {
        if (subscriptionId == null)
        {
            throw new FdiInvalidSubscriptionIdException("Empty subscriptionId");
        }

        lock (_sync)
        {
            // Removing an id that is not registered throws. Removing the same id twice therefore
            // fails the second time.
            if (!this._dataChangeCallbacks.ContainsKey(subscriptionId))
            {
                throw new FdiInvalidSubscriptionIdException("Invalid subscriptionId supplied.");
            }

            this._dataChangeCallbacks.Remove(subscriptionId);
        }
    }

    #region Helper Methods
    /// <summary>
    ///     Traces an exception that is defined by the supplied context(summary) and exception object
    /// </summary>
    /// <param name="context">Description of an exception</param>
    /// <param name="ex">Exception which will be traced</param>
    protected void TraceException(string context, Exception ex)
    {
        // Only the message is traced, with no stack trace or inner exceptions.
        _trace.TraceEvent(TraceEventTypes.Error, "UipHosting", context + " Exception: " + ex.Message);
    }

    /// <summary>
    ///     Traces an error message.
    /// </summary>
    /// <param name="message">Message to trace</param>
    protected void TraceError(string message)
    {
        _trace.TraceEvent(TraceEventTypes.Error, "UipHosting", message);
    }

    private bool IsWindows7OrLater()
    {
        try
        {
            var osVersion = Environment.OSVersion.Version;
            // Windows 7 is version 6.1. For example, 6.0 gives false, while 6.1 and 10.0 give
            // true.
            if (osVersion.Major > 6 || osVersion.Major == 6 && osVersion.Minor >= 1)
                return true;
        }
        catch (Exception ex)
        {
            // If the version cannot be read, the method returns false, and the application user
            // model id is not set.
            this.TraceException("UipHosting", ex);
            // not supported on this computer.
        }
        return false;
    }

    private void TrySetApplicationUserModelId(string clientApplicationUserModelId)
    {
        try
        {
            // A failure here, for instance when the platform call is not available, is traced and
            // otherwise ignored.
            Win32.SetCurrentProcessExplicitAppUserModelID(clientApplicationUserModelId);
        }
        catch (Exception ex)
        {
            this.TraceException("UipHosting", ex);
            // not supported on this computer.
        }
    }
    #endregion
}
