using System;
using System.Reflection;
using System.Threading;
using Fdi;
using Fdi.Ui;
using Fdt;
using Fdt.Dtm;
using System.Windows;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ZenbeFen.FdiDtm.Core.Logging;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.FunctionManagement.Messages.EmbeddedWindowManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages.StatusBarManagement;
using Fdi.Infrastructure.Diagnostics.Extensions;
using Fdt.Interfaces.Log;


namespace ZenbeFen.FdiDtm.UserInterface
{
    /// <summary>
    /// The DtmDynamicFunctionViewModel implements common Dtm specific behavior, like IDeviceWindowBase and IStatusUi implementation for managed FDT DTM UI engines.
    /// </summary>
    public abstract class DtmDynamicFunctionViewModel
        : GuiFunctionEditContextViewModel
        , IEddWindowBase
        , IDeviceWindowBase
        , IStatusUi
    {
        private ManualDtmOperation _UiEngineDeviceWindowCloseOperation;

        protected DtmDynamicFunctionViewModel()
        {
            ((IDeviceWindowBase)this).Title = null;
            ((IDeviceWindowBase)this).ToolTip = null;
            _UiEngineDeviceWindowCloseOperation = null;

            // The control stays null until a derived class assigns one. Release sets it back to
            // null.
            DynamicControl = null;

            StatusText = null;
            ProgressBarValue = 0;
            // The progress bar starts hidden and the status bar collapsed, which matches the state
            // after a 0 percent, determinate UpdateProgress.
            ProgressBarVisibility = Visibility.Hidden;
            ProgressBarIsIndeterminate = false;
            StatusBarVisibility = Visibility.Collapsed;

            // Null means that no extra close step runs in StartCloseDynamicWindowContent.
            UiEngineContinuation = null;
        }

        [Obfuscation(Exclude = true)]
        public FrameworkElement DynamicControl { get; set; }

        [Obfuscation(Exclude = true)]
        public string StatusText { get; set; }

        [Obfuscation(Exclude = true)]
        public int ProgressBarValue { get; set; }

        [Obfuscation(Exclude = true)]
        public Visibility ProgressBarVisibility { get; set; }

        [Obfuscation(Exclude = true)]
        public bool ProgressBarIsIndeterminate { get; set; }

        [Obfuscation(Exclude = true)]
        public Visibility StatusBarVisibility { get; set; }

        /// <summary>
        /// Derived classes set this to finish their own close procedure. It runs on the ExecUi
        /// operation after the Closed event is raised.
        /// </summary>
        protected Action UiEngineContinuation { get; set; }


        protected override IGuiFunctionView CreateControl()
        {
            // The view binds to this instance, so every property it shows comes from here.
            return new DtmDynamicFunctionView() { DataContext = this };
        }

        //***************************************************
        //
        // EditContext
        //
        //***************************************************
        /// <summary>
        /// Called from the base view model when the context is closing
        /// </summary>
        protected override void OnEditContextClosing(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            // Workaround to avoid ambiguous call exception in device implementation during shutdown:
            // asynchronous end close method calls the user interface implementation in order to execute suspend device actions and simultaneously
            // the window contents close is triggered by the EndClose method here.
            // Check if the device actions are still processed if the user interface window is about to be closed.
            if (DeviceWindow.WindowType == UiEngineWindowType.Action)
            {
                // For action windows, pending device actions are drained first. Content
                // close starts only from the finally block of this callback, so it runs after
                // EndClose whether that succeeds or fails.
                this.DeviceWindow.PendingActionControl.BeginClose((handle) =>
                {
                    try
                    {
                        this.DeviceWindow.PendingActionControl.EndClose(handle);
                    }
                    catch
                    {
                        // fail silently because this implementation is nice-to-have to avoid device implementation ambiguous call exceptions
                        // and this operation has no return value for the actual purpose.
                    }
                    finally
                    {
                        // Content close is queued behind the device model actions. This keeps the
                        // window from closing while those actions are still running.
                        Start("WaitInvokeActionIsFinished", ExG.Ui.SyncDeviceModelActions,
                            (cancelContext) => StartCloseDynamicWindowContent(context, cancellationToken));
                    }
                },
                    null);
                return;
            }

            // Other window types have no pending-action wait, so content close starts at once.
            StartCloseDynamicWindowContent(context, cancellationToken);
        }

        private void StartCloseDynamicWindowContent(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            Start("CloseDynamicWindowContent", ExG.Ui.ExecUi,
                (operationContext) =>
                {
                    //***************************************************
                    //
                    // Start closing the hosted user interface
                    // by executing the following methods:
                    //
                    // - Call OnDeviceWindowClosed();
                    //
                    // - Execute the registered user interface 
                    //   continaution action to finish the close 
                    //   procedure in your device user interface.
                    //
                    // - Finally at the end of this procedure
                    //   set the result of the user interface engine 
                    //   close operation to signal proper
                    //   asynchronous window close procedure.
                    //
                    //***************************************************

                    try
                    {
                        // Closed subscribers are notified before the continuation runs and before
                        // any close operation completes. An exception here is only logged, so
                        // closing still goes on.
                        OnDeviceWindowClosed();
                        if (UiEngineContinuation != null)
                        {
                            UiEngineContinuation();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(this, ex, "Failed to close DynamicWindowContent.");
                    }

                    try
                    {
                        // BeginClose first, then EndClose, close UI engine window !!
                        if (_UiEngineDeviceWindowCloseOperation != null)
                        {
                            // This completes the BeginClose operation that the UI engine is
                            // waiting on, so its callback runs. Without this, a pending EndClose
                            // would never return. It stays null when the close was not started
                            // through IDeviceWindowBase.BeginClose.
                            _UiEngineDeviceWindowCloseOperation.SetCompletedWithStateWorkaround();
                        }
                    }
                    finally // EditContext.End must be called, indicate EndClose operation is completed, too.
                    {
                        // This sits in a finally block so the edit context always completes, even
                        // if completing the window close operation throws. Otherwise the close of
                        // the edit context would hang.
                        context.SetCompletedWithStateWorkaround();
                    }
                });
        }

        protected override void OnEditContextClosed(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            // Nothing is left to release once the edit context is closed, so the operation is
            // completed right away.
            context.SetCompletedWithStateWorkaround();
        }

        public override void Release()
        {
            // The base class is released first, and the hosted control reference is dropped
            // afterwards.
            base.Release();
            DynamicControl = null;
        }

        //***************************************************
        //
        // IEddWindowBase
        //
        //***************************************************
        IEditContext IEddWindowBase.EditContext { get { return EditContext; } }

        event EventHandler<EventArgs> IEddWindowBase.Cancelled
        {
            add { _DeviceWindowCancelled += value; }
            remove { _DeviceWindowCancelled -= value; }
        }
        private event EventHandler<EventArgs> _DeviceWindowCancelled;
        protected virtual void OnDeviceWindowCancelled()
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // cannot cause a null call.
            var cancelled = _DeviceWindowCancelled;
            if (cancelled != null)
            {
                cancelled(this, EventArgs.Empty);
            }
        }


        //***************************************************
        //
        // IDeviceWindowBase
        //
        //***************************************************
        bool IDeviceWindowBase.Activate()
        {
            // This blocks until the activate request message has been sent. It returns false
            // instead of throwing when sending fails.
            return StartManual<bool>("ActivateEmbeddedFunction", ExG.Ui.Exec,
                (context) =>
                {
                    DtmUiMessaging.BeginSendMessages(
                        new FdtList<DtmRequestMessage>(new EmbeddedGuiFunctionActivateRequestMessage(this.FunctionId, this.InstanceId)),
                        null,
                        (handle) =>
                        {
                            try
                            {
                                DtmUiMessaging.EndSendMessages(handle);
                                // Any failure from EndSendMessages is turned into a false result,
                                // so Activate reports success only when the send completed.
                                context.SetResult(true);
                            }
                            catch
                            {
                                context.SetResult(false);
                            }
                        },
                        null);
                }).GetResult();
        }

        IAsyncResult IDeviceWindowBase.BeginClose(AsyncCallback callback, object asyncState)
        {
            IAsyncResult result;
            // A repeated BeginClose call may be answered from this lookup without starting a new
            // operation. EndClose then routes the same result back through
            // EndBeginCloseDoubleExecutionAsyncResultOrDefault.
            bool foundBeginCloseDoubleExecution = TryGetBeginCloseDoubleExecutionAsyncResult(callback, asyncState, out result);
            if (foundBeginCloseDoubleExecution)
            {
                return result;
            }

            return StartManual("Fdi.Ui.IDeviceWindowBase.BeginClose", ExG.Ui.Exec,
                    (context, cancellationToken) =>
                    {
                        // A cancelled token here means a second BeginClose ran at the same time.
                        // That case is treated as an error instead of being ignored.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            throw new FdiUnexpectedErrorException("The double execution of the IDeviceWindowBase.BeginClose method is not expected.");
                        }

                        // Once closing has started, later calls complete at once without sending a
                        // second close request.
                        if (IsClosing || IsClosed)
                        {
                            // Cancel subsequent calls to BeginClose()
                            // Only call close once in this implementation
                            return;
                        }

                        try
                        {
                            SetClosingAndSendCloseRequest();
                        }
                        catch (Exception e)
                        {
                            throw new FdiUnexpectedErrorException("The IDeviceWindowBase.BeginClose method call failed to send the UI function close request.", e);
                        }
                    },
                    null,
                    asyncState,
                    (operation) =>
                    {
                        // The continuation runs on the UI thread. The caller's callback gets the
                        // operation itself, which is the IAsyncResult that EndClose expects.
                        operation.ContinueWith((parent, context) =>
                        {
                            if (parent.Status == DtmOperationStatus.Cancelled)
                            {
                                OnDeviceWindowCancelled();
                            }

                            if (callback != null)
                            {
                                callback(operation);
                            }
                        },
                            DtmOperationThreadType.UI);

                        // Only the first BeginClose that gets past the double-call check stores
                        // its operation here. A later operation finds the field already set and is
                        // cancelled instead. Its continuation then raises Cancelled, and the first
                        // close operation stays the one that completes.
                        if (Interlocked.CompareExchange(ref _UiEngineDeviceWindowCloseOperation, operation, null) != null)
                        {
                            IgnoreAndLogCancelException(operation.Name, () => operation.Cancel());
                        }
                    });
        }

        void IDeviceWindowBase.EndClose(IAsyncResult asyncResult)
        {
            EndBeginCloseDoubleExecutionAsyncResultOrDefault(asyncResult, () => DtmOperation.End(asyncResult));
        }

        string IDeviceWindowBase.Title { get; set; }

        object IDeviceWindowBase.ToolTip { get; set; }

        event EventHandler IDeviceWindowBase.Closed
        {
            add { _DeviceWindowClosed += value; }
            remove { _DeviceWindowClosed -= value; }
        }
        private event EventHandler _DeviceWindowClosed;

        protected virtual void OnDeviceWindowClosed()
        {
            var close = _DeviceWindowClosed;
            if (close != null)
            {
                close(this, EventArgs.Empty);
            }
        }

        //***************************************************
        //
        // IStatusUi
        //
        //***************************************************
        void IStatusUi.ShowStatus(StatusCode statusCode, params string[] arguments)
        {
            // None clears the status text and skips logging. Every other code is shown by its enum
            // name.
            if (statusCode == StatusCode.None)
            {
                SetProperty(() => StatusText, string.Empty);
            }
            else
            {
                Logger.LogInfo(this, "UI Engine Status: {0}", statusCode);
                SetProperty(() => StatusText, statusCode.ToString());
            }

            // Status bar visibility depends on StatusText, so it must be recomputed after every
            // text change.
            UpdateStatusBarVisibility();
        }

        void IStatusUi.ShowStatus(string statusText)
        {
            if (string.IsNullOrEmpty(statusText))
            {
                SetProperty(() => StatusText, string.Empty);
            }
            else
            {
                Logger.LogInfo(this, "UI Engine Status: {0}", statusText);
                SetProperty(() => StatusText, statusText);
            }

            UpdateStatusBarVisibility();
        }

        void IStatusUi.UpdateProgress(bool isIndeteminante, int percentage)
        {
            SetProperty(() => ProgressBarValue, percentage);
            SetProperty(() => ProgressBarIsIndeterminate, isIndeteminante);
            // The bar is hidden only when it is determinate at 0 percent. For example, (false, 0)
            // hides it, while (false, 5) or (true, 0) shows it.
            SetProperty(() => ProgressBarVisibility, isIndeteminante || percentage != 0 ? Visibility.Visible : Visibility.Hidden);

            // This is recomputed after ProgressBarVisibility is set, because the status bar rule
            // reads that value.
            UpdateStatusBarVisibility();
        }

        private void UpdateStatusBarVisibility()
        {
            // The status bar is shown when there is text or the progress bar is visible.
            // Only with no text and no progress does it stay collapsed.
            var visible = !string.IsNullOrEmpty(StatusText) || ProgressBarVisibility == Visibility.Visible;
            SetProperty(() => StatusBarVisibility, visible ? Visibility.Visible : Visibility.Collapsed);
        }

        event EventHandler IStatusUi.ProgressCancelRequested
        {
            add { _DeviceWindowStatusBarProgressCancelRequested += value; }
            remove { _DeviceWindowStatusBarProgressCancelRequested -= value; }
        }
        private event System.EventHandler _DeviceWindowStatusBarProgressCancelRequested;

        protected virtual void OnDeviceWindowStatusBarProgressCancelRequested()
        {
            var cancelRequested = _DeviceWindowStatusBarProgressCancelRequested;
            if (cancelRequested != null)
            {
                cancelRequested(this, EventArgs.Empty);
            }
        }
    }
}
