using Fdi.Dtm.Ui;
using Fdi.Ui.Common;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.View;
using System;
using System.Globalization;

namespace Fdi.Ui.Presentation
{
    /// <summary>
    /// Defines functionally of managing and using Device Instance UI objects
    /// </summary>
    class DeviceInstanceUiManager : IDeviceInstanceUiManager
    {
        /// <summary>
        /// Contains the call backs that the calling code must implement
        /// </summary>
        private readonly IDeviceInstanceUiManagerClientSite _clientSite;

        /// <summary>
        /// The country of the user running the UI engine
        /// </summary>
        private readonly RegionInfo _currentCountry;

        /// <summary>
        /// The culture of the user running the UI engine
        /// </summary>
        private readonly CultureInfo _currentCulture;

        /// <summary>
        /// The object governing properties of the units of measure used for layout purposes.
        /// </summary>
        private readonly UidSettings _uidSettings;

        // All time consuming operations such as asynchronous creation of Uid and PendingAction views are initiated on UI thread;
        // and the results are cached here and then returned to the client.
        /// <summary>
        /// The dispatcher on which TUI window is created.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _dispatcher;

        /// <summary>
        /// Pending online action object that allows interventions related
        /// to currently active interactive method.
        /// </summary>
        private PendingAction _pendingAction;
        /// <summary>
        /// The <see cref="UidRenderer"/> created for Pending action.
        /// </summary>
        private UidRenderer _uidRendererOfPendingAction;
        /// <summary>
        /// The <see cref="IUidRendererState"/> state manages <see cref="UidRenderer"/> objects,
        /// alongwith other objects such as layout settings.
        /// </summary>
        private IUidRendererState _rendererStateOfPendingAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInstanceUiManager"/> object
        /// </summary>
        /// <param name="clientSite">UI engine host objects.</param>
        /// <param name="currentCountry">the country of the user running the UI engine.</param>
        /// <param name="currentCulture">the culture or the language settings of the user running the UI engine.</param>
        /// <param name="uidSettings">unit settings to be used on TUI.</param>
        public DeviceInstanceUiManager(IDeviceInstanceUiManagerClientSite clientSite, RegionInfo currentCountry = null, CultureInfo currentCulture = null, UidSettings uidSettings = null)
        {
            if (clientSite == null)
            {
                throw new ArgumentNullException(nameof(clientSite));
            }
            if (clientSite.UipManager == null)
            {
                throw new ArgumentException("ClientSite object must have a valid UIP Manager");
            }
            if (clientSite.WindowManager == null)
            {
                throw new ArgumentException("ClientSite object must have a valid WindowManager");
            }

            // The manager must be constructed on the window manager's dispatcher thread, because
            // every later entry point checks access against that same dispatcher.
            clientSite.WindowManager.Dispatcher.VerifyAccess();

            _clientSite = clientSite;
            _currentCountry = currentCountry;
            _currentCulture = currentCulture;
            _uidSettings = uidSettings;
            _dispatcher = _clientSite.WindowManager.Dispatcher;
        }

        /// <summary>
        /// Gets the device window factory
        /// </summary>
        public IDeviceWindowFactory WindowFactory { get { return _clientSite.WindowManager; } }

        /// <summary>
        /// Gets the UIP manager object.
        /// </summary>
        public IUipManager UipManager { get { return _clientSite.UipManager; } }

        /// <summary>
        /// Creates <see cref="IUidRenderer"/> for given node path and device model.
        /// </summary>
        /// <param name="editContext">Active <see cref="IEditContext"/> object.</param>
        /// <param name="nodePath">Node path. Specify empty string for root node.</param>
        /// <param name="traceLevel">the trace level to be used of the newly created Device Instance.</param>
        /// <param name="context">the context type of the new Device Instance.</param>
        /// <param name="customViewFactory">custom ViewFactory for this renderer only. ViewModel 's created with this ViewFactory are of view type ViewType Custom.</param>
        /// <param name="asyncCallback">the callback that caller supplied to be invoked when the creation is completed.</param>
        /// <param name="asyncState">the state of asyncronous operation. This is returned to the caller in the callback.</param>
        /// <returns>A token that helps caller to call <see cref="EndCreateUidRenderer(IAsyncResult)"/></returns>
        public IAsyncResult BeginCreateUidRenderer(IEditContext editContext, string nodePath, global::Fdi.Frame.TraceEventTypes traceLevel, Context context, ViewsFactory customViewFactory, AsyncCallback asyncCallback, object asyncState)
        {
            // Begin and End must both run on the dispatcher thread; the work is queued back onto
            // this thread, so completion happens in a later dispatcher cycle.
            _dispatcher.VerifyAccess();

            if (editContext == null)
            {
                throw new ArgumentNullException(nameof(editContext));
            }
            if (editContext.DeviceModel == null)
            {
                throw new ArgumentException($"Argument '{nameof(editContext)}' must have a valid {nameof(editContext.DeviceModel)} property.");
            }

            // Completion is reported by hand from the initialization event, not when the lambda
            // returns, so the token stays incomplete until the renderer has finished initializing.
            var result = new ManualAsyncResult<IUidRenderer>(asyncCallback, asyncState);

            // UidRenderer creation is time consuming operation, thus creating on UI thread as views are created.
            // IMPORTANt NOTE: Note that we cannot do this synchoronously in this thread, because in that case UID is
            // not able to listen to changes to the device mode and thus renders views in disabled state
            // To resolve this, we must create UID on UI thread asynchronously and report async completion through ManualAsyncResult
            _dispatcher.BeginInvoke((Action)(() =>
            {

                UidRenderer uid;
                try
                {
                    uid = new UidRenderer(nodePath, editContext, this, _clientSite.Trace, false, traceLevel, context, _currentCountry, _currentCulture, customViewFactory, _uidSettings, false);
                }
                catch (Exception ex)
                {
                    // Constructor failures are traced and reported through the token, so the
                    // caller learns of them in its callback and never through an exception from
                    // this method.
                    TraceError("Error occured while creating UidRenderer instance. Exception: " + ex.Message);
                    result.ReportFailure(ex);
                    return;
                }

                // The handler keeps no reference for unsubscribing; it reports failure when the
                // event carries an exception and otherwise hands the renderer to the caller.
                var initializationCompleted = new EventHandler<InitializationCompletedEventArgs>((s, eventArgs) =>
                {
                    if (eventArgs.Exception != null)
                    {
                        result.ReportFailure(eventArgs.Exception);
                        return;
                    }

                    result.ReportCompletion(uid);
                });
                uid.InitializationCompletedEvent += initializationCompleted;
            }), new object[0]);

            return result;
        }

        /// <summary>
        /// Gets the <see cref="IUidRenderer"/> created by the Begin call. Shall be called by the consumer
        /// in the completion or failure callback for creation.
        /// </summary>
        /// <param name="asyncResult">The token supplied by <see cref="BeginCreateUidRenderer"/></param>
        /// <returns>Newly created <see cref="IUidRenderer"/> object.</returns>
        public IUidRenderer EndCreateUidRenderer([Fdi.Ui.Common.Attributes.NotNull] IAsyncResult asyncResult)
        {
            _dispatcher.VerifyAccess();
            var result = (ManualAsyncResult<IUidRenderer>)asyncResult;
            // End is only valid after completion; blocking here would deadlock, since completion
            // itself needs this dispatcher thread.
            if (!result.IsCompleted)
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of a UidRenderer instance creation on UI thread.");
            }
            return result.Result;
        }

        /// <summary>
        /// Cancel the asynchronous operation.
        /// </summary>
        /// <param name="asyncOperation">The token provided by <see cref="BeginCreateUidRenderer"/>, currently ignored.</param>
        public void CancelCreateUidRenderer(IAsyncResult asyncOperation)
        {
        }

        /// <summary>
        /// Create <see cref="IPendingAction"/> method for given Pending action.
        /// </summary>
        /// <param name="actionName">Prefix of the node path of action UidRenderer- its the name of the action.</param>
        /// <param name="actionTitle">Miscellaneous HCoP.</param>
        /// <param name="actionHelp">Miscellaneous HCoP.</param>
        /// <param name="actionType">Action type.</param>
        /// <param name="editContext">Active <see cref="IEditContext"/> object.</param>
        /// <param name="traceLevel">Trace level of action DTM instance.</param>
        /// <param name="context">Device Model (DTM) context.</param>
        /// <param name="viewsFactory">Can be specified to use customized TUI views for the action.</param>
        /// <param name="asyncCallback">Called by device at action completion.</param>
        /// <param name="asyncState">Tech state.</param>
        /// <returns>A valid <see cref="IAsyncResult"/> object.</returns>
        public IAsyncResult BeginCreatePendingAction(string actionName, string actionTitle, string actionHelp, ActionType actionType, IEditContext editContext, global::Fdi.Frame.TraceEventTypes traceLevel, Context context, ViewsFactory viewsFactory, AsyncCallback asyncCallback, object asyncState)
        {
            _dispatcher.VerifyAccess();

            // Only one pending action may exist at a time, because the renderer, its state and the
            // action are held in single fields that are only cleared by CloseUidRenderer.
            if (_uidRendererOfPendingAction != null || _pendingAction != null)
            {
                throw new InvalidOperationException("It is illegal to create a new PendingAction instance while another action is in progress");
            }

            if (editContext == null)
            {
                throw new ArgumentNullException(nameof(editContext));
            }
            if (editContext.DeviceModel == null)
            {
                throw new ArgumentException($"Argument '{nameof(editContext)}' must have a valid {nameof(editContext.DeviceModel)} property.");
            }

            var result = new ManualAsyncResult<IPendingAction>(asyncCallback, asyncState);

            // UidRenderer creation is time consuming operation, thus creating on UI thread as views are created.
            // IMPORTANt NOTE: Note that we cannot do this synchoronously in this thread, because in that case UID is
            // not able to listen to changes to the device mode and thus renders views in disabled state
            // To resolve this, we must create UID on UI thread asynchronously and report async completion through ManualAsyncResult
            _dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    // The node path is empty, so the renderer is built for the root node; the
                    // final true argument differs from the one used by BeginCreateUidRenderer.
                    _uidRendererOfPendingAction = new UidRenderer(string.Empty, editContext, this, _clientSite.Trace, false, traceLevel, context, _currentCountry, _currentCulture, viewsFactory, _uidSettings, true);
                }
                catch (Exception ex)
                {
                    TraceError("Error occured while creating UidRenderer instance. Exception: " + ex.Message);
                    result.ReportFailure(ex);
                    return;
                }

                // The renderer state is created during initial renderer creation. Let's create pending action dialog box
                // based on that state
                _rendererStateOfPendingAction = _uidRendererOfPendingAction;

                // This must follow the assignment above, because CreatePendingAction reads the
                // window factory and layout settings from that state.
                CreatePendingAction(actionName, actionTitle, actionHelp, actionType, editContext, result);
            }), new object[0]);

            return result;
        }

        /// <summary>
        /// Creates and returns <see cref="IPendingAction"/>
        /// </summary>
        /// <param name="asyncResult">An <see cref="IAsyncResult"/> object provided by <see cref="BeginCreatePendingAction"/></param>
        /// <returns>Newly created <see cref="IPendingAction"/> object.</returns>
        public IPendingAction EndCreatePendingAction([Fdi.Ui.Common.Attributes.NotNull] IAsyncResult asyncResult)
        {
            _dispatcher.VerifyAccess();

            var result = (ManualAsyncResult<IPendingAction>)asyncResult;

            // As with EndCreateUidRenderer, calling this before completion throws instead of
            // waiting on the UI thread.
            if (!result.IsCompleted)
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of a UidRenderer instance creation on UI thread.");
            }
            return result.Result;
        }

        /// <summary>
        /// Creates pending action dialog window.
        /// </summary>
        /// <param name="actionName">Name of the pending action.</param>
        /// <param name="actionHelp">Help string (tool tip) of the pending action window to be displayed.</param>
        /// <param name="actionType">Type of the pending action window to be displayed.</param>
        /// <param name="editContextOfAction">edit context of the pending action object.</param>
        /// <param name="pendingActionAsyncResult"></param>
        /// <param name="actionTitle">Title at the top of the pending action window to be displayed.</param>
        /// <remarks>This method must be called by UI thread..</remarks>
        private void CreatePendingAction(string actionName, string actionTitle, string actionHelp, ActionType actionType, IEditContext editContextOfAction, ManualAsyncResult<IPendingAction> pendingActionAsyncResult)
        {
            // The factory is taken from the renderer state, which is set just before this method
            // is called; a null state here would throw before the try block.
            var windowFactory = _rendererStateOfPendingAction.DeviceInstanceUiManager.WindowFactory;

            var pendingActionControl = new PendingAction.PendingActionControl();

            try
            {
                // create pending action window.
                windowFactory.BeginCreatePendingActionDialog(
                    actionName,
                    actionTitle,
                    actionHelp,
                    actionType,
                    pendingActionControl,
                    editContextOfAction,
                    _rendererStateOfPendingAction.LayoutSettings,
                    asyncCallback: (asyncResult) => OnPendingActionWindowCreation(asyncResult, windowFactory, pendingActionControl, actionTitle, actionHelp, pendingActionAsyncResult),
                    asyncState: null);
            }
            catch (Exception e)
            {
                TraceError("Failed to create pending action dialog for action " + actionTitle + ". Exception = " + e.Message);

                // On failure the dedicated renderer is closed and the fields are cleared, so a new
                // pending action can be started afterwards.
                CloseUidRenderer();

                pendingActionAsyncResult.ReportFailure(e);
            }
        }

        /// <summary>
        /// Callback for action dialog box creation.
        /// </summary>
        /// <param name="asyncResult">An <see cref="IAsyncResult"/> object.</param>
        /// <param name="windowFactory">Null in case of failure.</param>
        /// <param name="pendingActionControl">The <see cref="PendingAction.PendingActionControl"/> object.</param>
        /// <param name="actionTitle"></param>
        /// <param name="actionHelp"></param>
        /// <param name="pendingActionAsyncResult"></param>
        private void OnPendingActionWindowCreation(IAsyncResult asyncResult, IDeviceWindowFactory windowFactory, PendingAction.PendingActionControl pendingActionControl, string actionTitle, string actionHelp, ManualAsyncResult<IPendingAction> pendingActionAsyncResult)
        {
            // Creating window should always be done on Dispatcher thread.
            _dispatcher.BeginInvoke((Action)(() =>
            {
                IPendingActionDialog pendingActionDialog;
                try
                {
                    pendingActionDialog = windowFactory.EndCreatePendingActionDialog(asyncResult);
                    // A null dialog from the host is turned into an exception, so that it takes
                    // the same cleanup and failure path as a thrown error.
                    if (pendingActionDialog == null)
                    {
                        throw new Exception("Host failed to create pending action window");
                    }
                }
                catch (Exception e)
                {
                    TraceError("Failed to create pending action dialog for action" + actionTitle + ". Exception = " + e.Message);

                    CloseUidRenderer();
                    pendingActionAsyncResult.ReportFailure(e);

                    return;
                }

                // PendingActionComplete is passed as the completion callback, so finishing the
                // action tears down the dedicated renderer and frees the single-action slot.
                _pendingAction = new PendingAction(_rendererStateOfPendingAction, pendingActionDialog, actionTitle, actionHelp, PendingActionComplete);

                // bind action to control
                pendingActionControl.SetPendingAction(_pendingAction);

                // complete interactive method creation
                pendingActionAsyncResult.ReportCompletion(_pendingAction);
            }), new object[0]);
        }

        /// <summary>
        /// This method gets called when PendingAction is completed. 
        /// Close the UID renderer to dedicated for PendingAction.
        /// </summary>
        /// <param name="succeeded"></param>
        private void PendingActionComplete(bool succeeded)
        {
            // Completion may be signalled off the UI thread, so closing is marshalled onto the
            // dispatcher.
            CloseUidRendererOnDispatcher();
        }

        private void CloseUidRendererOnDispatcher()
        {
            _dispatcher.BeginInvoke(new Action(CloseUidRenderer), new object[0]);
        }

        /// <summary>
        /// Closes UID Renderer, and cleanup related state. CleanupPendingAction is also called separately, and is idempotent
        /// </summary>
        private void CloseUidRenderer()
        {
            try
            {
                // Close errors, whether immediate or asynchronous, are deliberately swallowed so
                // that the fields below are always reset.
                _uidRendererOfPendingAction.BeginClose(false, result =>
                {
                    try
                    {
                        _uidRendererOfPendingAction.EndClose(result);
                    }
                    catch (Exception)
                    {
                    }
                }, null);

            }
            catch (Exception)
            {
            }

            // These fields are cleared at once, without waiting for the asynchronous close to
            // finish; this reopens the single-action slot straight away.
            _uidRendererOfPendingAction = null;
            _rendererStateOfPendingAction = null;
            _pendingAction = null;
        }

        /// <summary>
        /// Generic mechanism to report error to the client-supplied tracing mechanism
        /// </summary>
        /// <param name="message">message to report to client</param>
        private void TraceError(string message)
        {
            // Tracing is optional on the client site; without a trace sink, errors are dropped.
            if (_clientSite.Trace != null)
            {
                _clientSite.Trace.TraceEvent(global::Fdi.Frame.TraceEventTypes.Error, "", message);
            }
        }
    }
}
