using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Threading;
using Fdi.Dtm.Ui;
using Fdi.Ui.Common.Utilities;

namespace Fdi.Ui.DefaultUipManager
{
    /// <summary>
    /// Provides machine scoped (cross application) services related to UIP management.
    /// </summary>
    internal sealed class UipManager : IUipManager
    {
        /// <summary>
        /// The WPF dispatcher running on the thread that created the instance.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// The running UIPs managed by this service.
        /// </summary>
        private readonly List<RunningUip> _runningUips;

        /// <summary>
        /// Initializes a new instance of the <see cref="UipManager"/> class.
        /// </summary>
        /// <param name="uipManagerClientSite">The UIP manager's site which provides client services.</param>
        /// <param name="windowFactory">The system window factory.</param>
        /// <param name="uipHostingSettings">The UIP hosting settings that define the dimensions and type of OS window to be used when hosting the UI.</param>
        /// <exception cref="System.ArgumentNullException">uipManagerClientSite is <b>null</b>.</exception>
        public UipManager(
            IDefaultUipManagerClientSite uipManagerClientSite,
            IDeviceWindowFactory windowFactory,
            UipHostingSettings uipHostingSettings)
        {
            // test arguments
            if (uipManagerClientSite == null)
            {
                // Only the client site is required; a null window factory or null hosting settings
                // are accepted.
                throw new ArgumentNullException("uipManagerClientSite");
            }

            // Initialize the instance's data.
            this.DefaultUipManagerClientSite = uipManagerClientSite;
            this.WindowFactory = windowFactory;
            // Missing settings fall back to defaults with 45000 as the only non-null, non-empty
            // value.
            this.HostingSettings = uipHostingSettings ?? new UipHostingSettings(null, null, null, null, null, 45000u, string.Empty);

            // The list is touched only inside dispatcher callbacks, so it is used from the
            // creating thread alone and has no lock.
            this._runningUips = new List<RunningUip>();
            // Captures the creating thread's dispatcher; the instance must therefore be built on
            // the UI thread that will host the UIPs.
            this._dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Gets the client default UIP manager's site.
        /// </summary>
        /// <value>The default UIP manager's UI service client.</value>
        internal IDefaultUipManagerClientSite DefaultUipManagerClientSite { get; }

        /// <summary>
        /// Gets the system window factory.
        /// </summary>
        /// <value>The system window factory.</value>
        internal IDeviceWindowFactory WindowFactory { get; }

        /// <summary>
        /// Gets the UIP hosting settings.
        /// </summary>
        /// <value>The UIP hosting settings.</value>
        internal UipHostingSettings HostingSettings { get; }

        /// <summary>
        /// Raises the <see cref="UnhandledException"/> event.
        /// </summary>
        /// <param name="unhandledException">The unhandled exception.</param>
        internal void RaiseUnhandledExceptionEvent(Exception unhandledException)
        {
            // With no subscriber the exception is dropped silently.
            if (this.UnhandledException == null)
            {
                return;
            }

            // The false flag reports that the runtime is not terminating.
            var eventArgs = new UnhandledExceptionEventArgs(unhandledException, false);
            this.UnhandledException(this, eventArgs);
        }

        /// <summary>
        /// Raises the <see cref="UipCreated"/> event.
        /// </summary>
        /// <param name="uipInfo">The newly created UIP information.</param>
        internal void RaiseUipCreatedEvent(IUipInfo uipInfo)
        {
            if (this.UipCreated != null)
            {
                this.UipCreated(this, new UipCreatedEventArgs(uipInfo));
            }
        }

        /// <summary>
        /// Removes the running UIP.
        /// </summary>
        /// <param name="runningUip">The running UIP.</param>
        internal void RemoveRunningUip(RunningUip runningUip)
        {
            // Removing a UIP that is not in the list does nothing.
            this._runningUips.Remove(runningUip);
        }

        #region IUipManager Members

        /// <summary>
        /// Opens the specified Dtm UI asynchronously.
        /// </summary>
        /// <param name="functionId">Id of the function that represents the remote piece of the Dtm UI to look for.</param>
        /// <param name="label">The instance label, normally the site device tag.</param>
        /// <param name="help">The URI to the online or WPF Help. This value can not be <b>null</b>.</param>
        /// <param name="context">The requested context.</param>
        /// <param name="traceLevel">The Dtm's trace level.</param>
        /// <param name="currentCountry">The current country.</param>
        /// <param name="currentCulture">The current culture.</param>
        /// <param name="asyncCallback">The async callback.</param>
        /// <param name="asyncState">State of the async.</param>
        /// <returns>the call asynchronous state allowing call completion waiting and retrieving</returns>
        public IAsyncResult BeginOpenDtmUi(
            Guid functionId,
            string label,
            string help,
            Context context,
            Fdi.Frame.TraceEventTypes traceLevel,
            RegionInfo currentCountry,
            CultureInfo currentCulture,
            AsyncCallback asyncCallback,
            object asyncState)
        {
            // An empty id is rejected at once on the calling thread, before any work is queued.
            if (functionId == Guid.Empty)
            {
                throw new FdiUnexpectedErrorException("functionId can not be Empty.");
            }

            var openDtmUiOperation = new ManualAsyncResult<IUipInfo>(asyncCallback, asyncState);
            // The lookup and list change run on the dispatcher thread, so two opens for the same
            // function and context are handled one after another.
            this._dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        // See if there is already a UIP instanciated that represent the device function.
                        RunningUip runningUip = this._runningUips.Find(
                            u => u.FunctionId == functionId 
                                && (u.Context == context));

                        if (runningUip != null)
                        {
                            // A modal instance can never be shared, so a non-modal open of the
                            // same function fails.
                            if (runningUip.IsModal)
                            {
                                openDtmUiOperation.ReportFailure(new FdiAlreadyOpenedModalException("The requested UIP is already opened in modal operation mode"));
                                return;
                            }

                            switch (runningUip.Status)
                            {
                                // A UIP not yet activated is returned as is; the caller must check
                                // IsModal itself.
                                case UipStatus.None:
                                case UipStatus.Created:
                                    {
                                        // The RunningUip has not been activated yet. Just return the Uip Info.
                                        // It is the responsability of the client to verify the IUIP.IsModal property.
                                        IUipInfo uipInfo = runningUip;
                                        openDtmUiOperation.ReportCompletion(uipInfo);
                                        break;
                                    }

                                // An operational UIP is reused and asked to activate; completion
                                // waits for that call.
                                case UipStatus.Operational:
                                    ActivateUip(runningUip, openDtmUiOperation);
                                    break;

                                // A closing or closed UIP cannot be reopened; the caller must
                                // retry once it has left the list.
                                case UipStatus.Deactivating:
                                case UipStatus.Deactivated:
                                case UipStatus.Disposed:
                                    // The RunningUip is being deactivated and its UIP Service Contract is no longer available.
                                    // Sinc it is deactivating it must be also age away and the tryng to reopen must start a new RunningUip.
                                    openDtmUiOperation.ReportFailure(new UiEngineException(UiEngineErrorCode.UipDeactivated));
                                    break;
                            }

                            return;
                        }

                        // Create a new UIP and activate it.
                        var uipInvokeId = new InvokeId();
                        // The RunningUip is handed the async result and is expected to complete
                        // it; false marks non-modal.
                        runningUip = new RunningUip(openDtmUiOperation, functionId, label, help, uipInvokeId, context, currentCountry, currentCulture, traceLevel, false, this, this._dispatcher);
                        this._runningUips.Add(runningUip);
                    }),
                null);

            return openDtmUiOperation;
        }

        /// <summary>
        /// Waits for the pending asynchronous Open DtmUi to complete.
        /// </summary>
        /// <param name="asyncResult">The pending asynchronous Open DtmUi.</param>
        /// <returns>The newly created runnning UIP invoke id.</returns>
        public IUipInfo EndOpenDtmUi(IAsyncResult asyncResult)
        {
            var ar = (ManualAsyncResult<IUipInfo>)asyncResult;
            // Blocking the dispatcher thread would deadlock, because the open work itself runs on
            // that thread.
            if (!ar.IsCompleted && this._dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of opening an UIP on UI thread.");
            }

            // Result rethrows the failure stored by ReportFailure, if any.
            ar.AsyncWaitHandle.WaitOne();
            return ar.Result;
        }
        #endregion

        #region IUipManagerServices Members

        /// <summary>
        /// Opens the specified Dtm UI in modal operation mode, asynchronously.
        /// </summary>
        /// <param name="functionId">Id of the function that represents the remote piece of the Dtm UI to look for.</param>
        /// <param name="label">The instance label, normally the site device tag.</param>
        /// <param name="help">The URI to the online or WPF Help. This value can not be <b>null</b>.</param>
        /// <param name="context">The requested context.</param>
        /// <param name="traceLevel">The Dtm's trace level.</param>
        /// <param name="currentCountry">The current country.</param>
        /// <param name="currentCulture">The current culture.</param>
        /// <param name="asyncCallback">The async callback.</param>
        /// <param name="asyncState">State of the async.</param>
        /// <returns>the call asynchronous state allowing call completion waiting and retrieving</returns>
        public IAsyncResult BeginOpenDtmUiModal(
            Guid functionId,
            string label,
            string help,
            Context context,
            Fdi.Frame.TraceEventTypes traceLevel,
            RegionInfo currentCountry,
            CultureInfo currentCulture,
            AsyncCallback asyncCallback,
            object asyncState)
        {
            if (functionId == Guid.Empty)
            {
                throw new FdiUnexpectedErrorException("functionId can not be Empty.");
            }

            var openDtmUiOperation = new ManualAsyncResult<IUipInfo>(asyncCallback, asyncState);
            this._dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        // See if there is already a UIP instanciated that represent the device function.
                        RunningUip runningUip = this._runningUips.Find(
                            u => u.FunctionId == functionId && (u.Context == context));

                        // A modal open never reuses an instance, whatever its mode or status.
                        if (runningUip != null)
                        {
                            // The UIP already exists.
                            // It is not possible to open the UIP twice in modal mode.
                            if (runningUip.IsModal)
                            {
                                openDtmUiOperation.ReportFailure(new FdiAlreadyOpenedModalException("The requested UIP is already opened in modal operation mode"));
                            }
                            else
                            {
                                openDtmUiOperation.ReportFailure(new FdiAlreadyOpenedNonModalException("The requested UIP is already opened in non modal operation mode."));
                            }

                            return;
                        }

                        // Create a new UIP and activate it.
                        var uipInvokeId = new InvokeId();
                        // true marks the new instance as modal.
                        runningUip = new RunningUip(openDtmUiOperation, functionId, label, help, uipInvokeId, context, currentCountry,currentCulture, traceLevel, true, this, this._dispatcher);
                        this._runningUips.Add(runningUip);
                    }),
                null);

            return openDtmUiOperation;
        }

        /// <summary>
        /// Waits for the pending asynchronous Open UI to complete.
        /// </summary>
        /// <param name="asyncResult">The pending asynchronous Device UI.</param>
        /// <remarks>The thread calling this method must not be the dispatcher's thread.
        /// This function can be called from a non UI thread.
        /// It is illegal to wait (i.e. "Join, Suspend, Sleep") with owning some locks.</remarks>
        /// <exception cref="System.InvalidOperationException">If called from the UI thread.</exception>
        public void EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            var ar = (ManualAsyncResult<IUipInfo>)asyncResult;
            // Same rule as EndOpenDtmUi: waiting on the dispatcher thread would deadlock.
            if (!ar.IsCompleted && this._dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of opening an UIP on UI thread.");
            }

            ar.AsyncWaitHandle.WaitOne();
            // Reading Result only surfaces a stored failure; the value is discarded.
            _ = ar.Result;
        }

        /// <summary>
        /// Sends a close UI request.
        /// </summary>
        /// <param name="invokeId">The running UIP invocation identifier.</param>
        /// <param name="asyncCallback">The async callback.</param>
        /// <param name="asyncState">State of the async.</param>
        /// <returns>the call asynchronous state allowing call completion waiting</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="invokeId"/> is <b>null</b>.</exception>
        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback asyncCallback, object asyncState)
        {
            if (invokeId == null)
            {
                throw new ArgumentNullException("invokeId");
            }

            var closeDtmUiAsyncOperation = new ManualAsyncResult<bool>(asyncCallback, asyncState);

            // Run cross thread.
            this._dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Matching is by invoke id alone, so any context closes.
                    RunningUip runningUip = this._runningUips.Find(u => u.InvokeId == invokeId);

                    // When the UIP is not found the async result is completed. The UIP has been close already, or its closing is in progress.
                    if (runningUip == null)
                    {
                        // An unknown id is not an error; the close counts as already done.
                        closeDtmUiAsyncOperation.ReportCompletion(false);
                        return;
                    }

                    runningUip.BeginClose(
                        (ar) =>
                            {
                                try
                                {
                                    runningUip.EndClose(ar);
                                    // The bool result has no meaning; callers only wait for
                                    // completion.
                                    closeDtmUiAsyncOperation.ReportCompletion(false);
                                }
                                catch (Exception ex)
                                {
                                    closeDtmUiAsyncOperation.ReportFailure(ex);
                                }
                            },
                        null);
                }),
                null);

            return closeDtmUiAsyncOperation;
        }

        /// <summary>
        /// Waits for the pending asynchronous Close UI to complete.
        /// </summary>
        /// <param name="asyncResult">The pending asynchronous Close UI.</param>
        /// <exception cref="System.InvalidCastException">If <paramref name="asyncResult"/> is not an instance of <b>ManualAsyncResult&lt;bool&gt;</b>.</exception>
        /// <exception cref="System.InvalidOperationException">If called from a Dispatcher thread.</exception>
        public void EndCloseDtmUi(IAsyncResult asyncResult)
        {
            var ar = (ManualAsyncResult<bool>)asyncResult;
            // Waiting on the dispatcher thread would block the close callbacks.
            if (!ar.IsCompleted && this._dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of closing an UIP on UI thread.");
            }

            ar.AsyncWaitHandle.WaitOne();
            _ = ar.Result;
        }

        /// <summary>
        /// Occurs when a new running UIP has been created.
        /// </summary>
        public event EventHandler<UipCreatedEventArgs> UipCreated;

        /// <summary>
        /// An unhandled exception has occured in one of the hosted UIPs.
        /// </summary>
        public event UnhandledExceptionEventHandler UnhandledException;
        #endregion

        /// <summary>
        /// Activate the running UIP.
        /// </summary>
        /// <param name="runningUip">The running UIP.</param>
        /// <param name="asyncOpenDtmUiOperation">The async open UI operation.</param>
        private void ActivateUip(RunningUip runningUip, ManualAsyncResult<IUipInfo> asyncOpenDtmUiOperation)
        {
            // The outer catch covers a synchronous throw from BeginActivate; the inner one covers
            // failures reported through EndActivate.
            try
            {
                // Activate the UIP to handle the incoming message.
                runningUip.UipServiceCallbackProxy.BeginActivate(
                    (ar) =>
                    {
                        try
                        {
                            runningUip.UipServiceCallbackProxy.EndActivate(ar);
                            IUipInfo invokeToken = runningUip;
                            asyncOpenDtmUiOperation.ReportCompletion(invokeToken);
                        }
                        catch (Exception ex)
                        {
                            this.TraceError("Error occured while activating uip. Exception:" + ex.Message);
                            asyncOpenDtmUiOperation.ReportFailure(ex);
                        }
                    }, null);
            }
            catch (Exception ex)
            {
                this.TraceError("Error occured while activating uip. Exception:" + ex.Message);
                asyncOpenDtmUiOperation.ReportFailure(ex);
            }
        }

        /// <summary>
        /// Traces an event.
        /// </summary>
        /// <param name="message">The message.</param>
        private void TraceError(string message)
        {
            // Tracing is best effort; a missing or failing trace must not hide the original error.
            if (this.DefaultUipManagerClientSite.Trace != null)
            {
                try
                {
                    this.DefaultUipManagerClientSite.Trace.TraceEvent(Fdi.Frame.TraceEventTypes.Error, "UipManager", message);
                }
                catch (Exception)
                {
                    // Just a try, tracing can't work yet.
                }
            }
        }
    }
}
