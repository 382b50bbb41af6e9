using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Exceptions;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement.Licensing;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using JetBrains.Annotations;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ZenbeFen.FdiDtm.UserInterface.ViewModel.Extensions;
using Fdi.Ui.Common;

namespace ZenbeFen.FdiDtm.UserInterface.ViewModel
{
    /// <summary>
    /// ViewModel base class for all GUI functions.
    /// Wraps device functions, handles event queue, executes initialization, close and standard action functions.
    /// Provides some common behavior for all devices, for example, the different overlays.
    /// Exposes some specific generic properties.
    /// </summary>
    public abstract class GuiFunctionViewModel : GuiViewModel, IGuiFunctionViewModel, IUserInterfaceFunction
    {
        #region Common dynamic state fields.

        private volatile bool _FunctionInitialized;
        private volatile bool _Closing;
        private volatile bool _ClosingInProgress;
        private volatile bool _Closed;
        private string _DtmSystemGuiLabel;

        /// <summary>
        /// Manual operation, will be completed after the function control has been initialized.
        /// </summary>
        private ManualDtmOperation _ControlLoadedWaitOperation;

        /// <summary>
        /// Manual operation, will be completed after the initialization has finished.
        /// </summary>
        private ManualDtmOperation _InitializationFinishedWaitOperation;

        /// <summary>
        /// Manual operation, will be completed after the communication was canceled or when the device becomes online.
        /// If the user starts a GUI block communication projection for an online function, canceling the communication with FAL could result in a stalled GUI.
        /// This operation unblocks the GUI after cancel the communication.
        /// </summary>
        private ManualDtmOperation _WaitOnlineForInitializeFunctionContentOperation;

        #endregion

        #region Common GUI component properties

        /// <summary>
        /// Yes/No, to show or hide the online protector overlay. 
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsOnlineProtectorVisible
        {
            get { return _IsOnlineProtectorVisible; }
            set { _IsOnlineProtectorVisible = value; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public OfflineReason OfflineReason { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsGuiLocked
        {
            get { return _IsGuiLocked; }
            set { _IsGuiLocked = value; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsEditContextCommitting
        {
            get { return _IsEditContextCommitting; }
            set { _IsEditContextCommitting = value; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string EditContextCommittingProtectorText { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsCommunicationSlow
        {
            get { return _IsCommunicationSlow; }
            set { _IsCommunicationSlow = value; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public SlowCommunicationProtectorArguments SlowCommunicationProtectorArguments { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string DeviceTypeName { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string ManufacturerName { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string DeviceLogoPath { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string ManufacturerLogoPath { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public LicenseType LicenseType { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public PackageInformation PackageInformation { get; set; }

        /// <summary>
        /// Provides translation for the <see cref="GuiFunctionViewModel"/>.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ILocalizer Localizer { get; set; }

        #endregion

        #region Slow communication protector GUI component properties

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool PrivateDialogEnabled
        {
            get { return _PrivateDialogEnabled; }
            set { _PrivateDialogEnabled = value; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public ICommand WaitSlowCommunicationCommand { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string SlowCommunicationWaitText { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string SlowCommunicationWaitHelp { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public ICommand RetrySlowCommunicationCommand { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string SlowCommunicationRetryText { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string SlowCommunicationRetryHelp { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public ICommand AbortSlowCommunicationCommand { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string SlowCommunicationAbortText { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string SlowCommunicationAbortHelp { get; set; }

        #endregion

        #region "Please wait..." progress overlay stuff.

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool ShowIdentificationArea { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string ModalProtectorText { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string OnlineProtectorIdentCheckDeviceText { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string OnlineProtectorIdentCheckDtmText { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public DtmHeaderSettings HeaderSettings { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string HeaderEvaluationBannerText { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string PleaseWaitText { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsPleaseWaitProtectorVisible
        {
            get { return _IsPleaseWaitProtectorVisible; }
            set { _IsPleaseWaitProtectorVisible = value; }
        }

        #endregion

        #region Fields from which "common" may also not be the best place. (?)

        private volatile bool _IsOnlineProtectorVisible;
        private volatile bool _IsGuiLocked;
        private volatile bool _IsEditContextCommitting;
        private volatile bool _IsCommunicationSlow;
        private volatile bool _PrivateDialogEnabled;
        private volatile bool _IsPleaseWaitProtectorVisible;

        #endregion

        #region Abstract operation mode

        public abstract Fdt.Dtm.Ui.UiOperationMode OperationMode { get; }

        #endregion

        #region Abstract factory method

        protected abstract IGuiFunctionView CreateControl();

        #endregion

        #region Init

        protected GuiFunctionViewModel()
        {
            IsOnlineProtectorVisible = false;
            IsGuiLocked = false;
            IsEditContextCommitting = false;
            _FunctionInitialized = false;
            _Closing = false;
            _ClosingInProgress = false;
            _Closed = false;
            _DtmSystemGuiLabel = null;
            Control = null;
            DeviceWindow = null;
            DeviceWindowManager = null;
            DtmStateInformation = null;
            _ControlLoadedWaitOperation = null;
            _WaitOnlineForInitializeFunctionContentOperation = null;

            FunctionActionRouter = new CustomActionRouter();
            Env = GuiEnvironment.NewInstance(this);
            // The viewmodel is registered in the IoC container from the constructor, before any
            // initialization has run.
            IoC.RegisterInstance<IGuiFunctionViewModel>(this);
            EventQueue = new DtmMessageProcessor<DtmEventMessage>(Env, ExG.Ui.Event);
            // The filter holds back function events until this instance's initialize message
            // arrives.
            EventQueue.CanExecutePredicateFunction = InitializeFunctionEventMessageFilter(EventQueue);
            StatusEventQueue = new DtmMessageProcessor<DtmEventMessage>(Env, ExG.Ui.StatusEvent);
            StatusEventQueue.CanExecutePredicateFunction = InitializeFunctionStatusEventMessageFilter(StatusEventQueue);

            // Command parameters are ignored; each button sends its fixed selection value as a
            // slow-communication result request.
            this.SetProperty(() => WaitSlowCommunicationCommand, new DelegateCommand(o => OnUserSelectedSlowCommunicationAction(1), o => true));
            this.SetProperty(() => RetrySlowCommunicationCommand, new DelegateCommand(o => OnUserSelectedSlowCommunicationAction(2), o => true));
            this.SetProperty(() => AbortSlowCommunicationCommand, new DelegateCommand(o => OnUserSelectedSlowCommunicationAction(3), o => true));
            this.SetProperty(() => PrivateDialogEnabled, true);
            this.SetProperty(() => IsPleaseWaitProtectorVisible, false);
        }

        internal void EnsureServiceComponentInitialized(IUserInterfaceFunctionComponent guiComponent)
        {
            Env.GuiComponent = guiComponent;
            base.EnsureServiceComponentInitialized(Env);

            this.SetProperty(() => Localizer, Alize);
            this.SetProperty(() => ManufacturerLogoPath, GetVendorLogoUri());
            this.SetProperty(() => PleaseWaitText, "Please wait...".Loc(Alize));
        }

        #region IUserInterfaceFunction implementation

        /// <summary>
        /// Initializes the service component and starts the initialization of the function.
        /// </summary>
        public IAsyncResult BeginInitialize(IUserInterfaceFunctionComponent userInterfaceFunctionComponent, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            EnsureServiceComponentInitialized(userInterfaceFunctionComponent);
            this.SetProperty(() => ShowIdentificationArea, Function.ShowIdentificationArea);

            return Start("UI-Init:1-BeginInitialize", ExG.Ui.Init, InitializeEventHandling, callback, asyncState);
        }

        /// <summary>
        /// Completes the initialization started by <see cref="BeginInitialize"/>.
        /// </summary>
        public void EndInitialize(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Has no implicit initialization, invokes the <see cref="GuiFunctionViewModel.CreateControl"/> method.
        /// </summary>
        /// <returns></returns>
        object IUserInterfaceFunction.CreateControl()
        {
            Control = CreateControl();
            return Control;
        }

        /// <summary>
        /// Completes the operation which was used to delay the initialization of function content, after the function control was loaded.
        /// </summary>
        public void ControlLoaded()
        {
            // Throws a NullReferenceException when called before BeginInitialize has created the
            // operation, or after Release.
            _ControlLoadedWaitOperation.SetCompletedWithStateWorkaround();
        }

        /// <summary>
        /// Starts closing the function and waits until all pending operations of the function have completed.
        /// </summary>
        public virtual IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // A second BeginClose while one is running gets an already finished Task; EndClose
            // sees that it is a Task and skips End and Release, so resources are released only
            // once.
            IAsyncResult failAsyncResult;
            if (TryGetBeginCloseDoubleExecutionAsyncResult(callback, asyncState, out failAsyncResult))
            {
                return failAsyncResult;
            }

            // Refused only before closing has started: after SetClosingAndSendCloseRequest, or
            // when the host closes again, open UIPs and dialogs no longer block the close.
            if (!_Closing && IsAnyNestedUipOpened())
            {
                return StartManual("BeginClose-CannotClose-OpenUipPresent", ExG.Ui.Release, context =>
                {
                    context.SetException(new FdtCannotCloseUiException("Please try to close all UIPs before closing this window.".Loc(Alize)));
                }, callback, asyncState);
            }

            if (!_Closing && IsAnyNestedDialogOpened())
            {
                return StartManual("BeginClose-CannotClose-GuiLockPresent", ExG.Ui.Release, context =>
                {
                    context.SetException(new FdtCannotCloseUiException("Please try to close top dialog windows before closing this window,or \r\nmake sure that all actions are completed and then try again.".Loc(Alize)));
                }, callback, asyncState);
            }

            // _Closing is set before the wait-online operation is completed, so the wait step sees
            // IsClosing and does not block the close.
            _Closing = true;
            _ClosingInProgress = true;
            this.SetProperty(() => IsPleaseWaitProtectorVisible, true);
            // Completing the wait-online operation lets online initialization go ahead and end, so
            // the later WaitAll does not hang on it.
            CompleteWaitOnlineForInitializeFunctionContentOperation();

            StartManual("BeginClose-OnDtmFunctionClose", ExG.Ui.Release, context =>
            {
                OnDtmFunctionClose(context, new ProgressConnector(progress, asyncState));
            });

            return Start("BeginClose", ExG.Ui.Release, context =>
            {
                // Wait until everything in the release group is executed. After that continue operation in main control thread group.
                AsyncOperation.WaitAll(groupName => groupName != ExG.Ui.Release.Name);
                DtmUiMessaging.DtmSpecificEventOccured -= OnDtmSpecificEventOccurred;

                // If the operation execution order / dependencies are changed, change this to be dependent on the function execution group.
                Start("BeginClose-EnsureUiThreadIdle", ExG.Ui.ExecUi, ui =>
                {
                    // Empty action, nothing to execute for main UI thread.
                });

                // The empty ExecUi operation is queued after everything else, so this second wait
                // also covers work the UI thread was doing when closing began.
                AsyncOperation.WaitAll(groupName => groupName != ExG.Ui.Release.Name);

                // Set the control null only after it is ready to close
                Control = null;
                _Closed = true;
            },
            callback, asyncState);
        }

        protected bool TryGetBeginCloseDoubleExecutionAsyncResult(AsyncCallback callback, object asyncState, out IAsyncResult asyncResult)
        {
            if (_ClosingInProgress)
            {
                // The callback gets the same Task that is returned, so the caller's EndClose can
                // tell it apart from a real operation.
                Task doubleExecutionTask = Task.Factory.StartNew((_) => { }, asyncState);
                doubleExecutionTask.ContinueWith(_ => callback(doubleExecutionTask));
                asyncResult = doubleExecutionTask;
                return true;
            }

            asyncResult = null;
            return false;
        }

        protected void EndBeginCloseDoubleExecutionAsyncResultOrDefault(IAsyncResult asyncResult, Action defaultBehavior)
        {
            // A Task here always came from TryGetBeginCloseDoubleExecutionAsyncResult; the real
            // close result is never a Task in this class.
            if (asyncResult is Task)
            {
                return;
            }

            defaultBehavior();
        }

        /// <summary>
        /// Releases all resources of the GUI viewmodel.
        /// </summary>
        public virtual void EndClose(IAsyncResult asyncResult)
        {
            EndBeginCloseDoubleExecutionAsyncResultOrDefault(asyncResult, () =>
            {
                DtmOperation.End(asyncResult);
                GuiTestEnvironment.FunctionClosed.Invoke(this);
                Release();
            });
        }

        /// <summary>
        /// Enqueues the standard action execution routine.
        /// </summary>
        public void InvokeStandardAction(StandardActionId action)
        {
            EnqueueInvokeStandardActionEvent(action);
        }

        /// <summary>
        /// Enqueues the custom action execution routine.
        /// </summary>
        public void InvokeCustomAction(int actionId)
        {
            EnqueueInvokeCustomActionEvent(actionId);
        }

        /// <summary>
        /// Notifies the function of possible deadlock.
        /// </summary>
        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation)
        {
            PossibleDeadlockDetectedInternal((diagnosticInformation));
        }

        /// <summary>
        /// Compiled only in DEBUG builds; in other builds the call is removed, and so is its
        /// argument evaluation.
        /// </summary>
        [Conditional("DEBUG")]
        private void PossibleDeadlockDetectedInternal(DtmDiagnosticInformation diagnosticInformation)
        {
            if (DeadlocklessManualDtmOperation.IsNoneOrAnyOtherPresent(diagnosticInformation.CurrentState.DtmOperations))
            {
                // Breakpoint for detecting a deadlock.
                var nothing = new
                {
                    this.FunctionId,
                    this.InstanceId,
                    this.Instance,
                    this.DeviceWindow,
                    this.Function,
                    this.AsyncOperation,
                    this.GuiComponent
                };
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the DTM system label shown by the GUI.
        /// A new value is passed to the environment and announced to the function.
        /// </summary>
        [NotNull]
        public string DtmSystemGuiLabel
        {
            get { return _DtmSystemGuiLabel; }
            set
            {
                _DtmSystemGuiLabel = value;
                Env.DtmSystemLabel = value;
                EnqueueDtmSystemGuiLabelChangedEvent();
            }
        }

        /// <summary>
        /// Yields the information about the device function instance for which this GUI has been created.
        /// This information remains constant for the lifetime of view model instance.
        /// </summary>
        public DtmFunctionInstanceInfo Instance { get; private set; }

        /// <summary>
        /// Contains the information about the DTM state which is dynamically modified by all involved components.
        /// This information may change at any moment so it should be used only at the same moment.
        /// </summary>
        public IDtmStateInformation DtmStateInformation { get; private set; }

        /// <summary>
        /// A reference to an internal object that describes the current state of the user interface
        /// for the target device.
        /// </summary>
        internal DeviceWindow DeviceWindow { get; private set; }

        /// <summary>
        /// Groups and keeps track of all custom action viewmodels.
        /// </summary>
        public CustomActionRouter FunctionActionRouter { get; }

        /// <summary>
        /// Processes all function class level events, like control init, control shutdown, standard/custom action processing, etc.
        /// </summary>
        internal DtmMessageProcessor<DtmEventMessage> EventQueue { get; }

        /// <summary>
        /// Processes status event messages, like slow communication and edit context committing.
        /// </summary>
        internal DtmMessageProcessor<DtmEventMessage> StatusEventQueue { get; }

        /// <summary>
        /// Yes/No, closing property.
        /// Use it to check if the graphical UI is going to close.
        /// </summary>
        public bool IsClosing => _Closing;

        /// <summary>
        /// Yes/No, closed property.
        /// Use it to check if the graphical UI has closed.
        /// </summary>
        public bool IsClosed => _Closed;

        /// <summary>
        /// Helper method to register message handler for messages of specific type.
        /// </summary>
        /// <typeparam name="T">Derived <see cref="DtmEventMessage"/> type.</typeparam>
        /// <param name="eventMessageHandler">
        /// Action that should be executed on the function thread when event,
        /// associated with the <see cref="DtmMessageProcessor{DtmEventMessage}"/>, occurs.
        /// First parameter is the event message.
        /// </param>
        public void RegisterDtmEventMessageHandler<T>(Action<DtmEventMessage, ManualDtmOperation, DtmOperationCancellationToken> eventMessageHandler)
            where T : DtmEventMessage
        {
            EventQueue.RegisterMessageHandler<T>(eventMessageHandler);
        }

        protected virtual bool IsAnyNestedUipOpened()
        {
            return Env.UipWindowTracker.AnyWindowOpened();
        }

        protected virtual bool IsAnyNestedDialogOpened()
        {
            return IsGuiLocked;
        }

        /// <summary>
        /// Normal disposable release.
        /// </summary>
        public override void Release()
        {
            // Each pending wait operation is disposed and cleared so a second Release skips them.
            _ControlLoadedWaitOperation?.Dispose();
            _ControlLoadedWaitOperation = null;

            _InitializationFinishedWaitOperation?.Dispose();
            _InitializationFinishedWaitOperation = null;

            _WaitOnlineForInitializeFunctionContentOperation?.Dispose();
            _WaitOnlineForInitializeFunctionContentOperation = null;

            FunctionActionRouter.Dispose();

            // The queues are released before the environment and the base class, because their
            // handlers use both.
            StatusEventQueue.Release();
            EventQueue.Release();
            Env.Release();
            base.Release();

            OfflineReason = null;
            EditContextCommittingProtectorText = null;
            SlowCommunicationProtectorArguments = null;
            DeviceTypeName = null;
            ManufacturerName = null;
            DeviceLogoPath = null;
            ManufacturerLogoPath = null;
            PackageInformation = null;
            Localizer = null;
            WaitSlowCommunicationCommand = null;
            SlowCommunicationWaitText = null;
            SlowCommunicationWaitHelp = null;
            RetrySlowCommunicationCommand = null;
            SlowCommunicationRetryText = null;
            SlowCommunicationRetryHelp = null;
            AbortSlowCommunicationCommand = null;
            SlowCommunicationAbortText = null;
            SlowCommunicationAbortHelp = null;
            ModalProtectorText = null;
            OnlineProtectorIdentCheckDeviceText = null;
            OnlineProtectorIdentCheckDtmText = null;
            HeaderSettings = null;
            HeaderEvaluationBannerText = null;
        }

        protected internal IGuiFunctionView Control { get; private set; }

        /// <summary>
        /// Sets the closing flag and sends a close request if the function was not closing yet.
        /// Do not use this to set the function into closing state before receiving CloseRequest event,
        /// some important events (like status changed) might be lost.
        /// </summary>
        public void SetClosingAndSendCloseRequest()
        {
            // Only the first call sends a close request, so repeated user closes, or a close event
            // during closing, send it once.
            var oldClosingValue = _Closing;
            _Closing = true;
            if (oldClosingValue == false)
            {
                Function.SendCloseRequest();
            }
        }

        /// <summary>
        /// Provides an option to override the behavior when the function is closed.
        /// </summary>
        protected virtual void OnDtmFunctionClose(ManualDtmOperation context, IProgressConnector progressConnector)
        {
            context.SetCompletedWithStateWorkaround();
        }

        /// <summary>
        /// Provides an option to override the behavior when the <see cref="DtmSystemGuiLabel"/> property is changed.
        /// </summary>
        protected virtual void OnDtmSystemGuiLabelChanged(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            context.SetCompletedWithStateWorkaround();
        }

        private void CompleteWaitOnlineForInitializeFunctionContentOperation()
        {
            try
            {
                // Interlocked.Exchange takes the operation once, so completion by BeginClose, a
                // state update or the wait step itself happens at most once.
                var waitOnlineForInitializeFunctionContentOperation = Interlocked.Exchange(ref _WaitOnlineForInitializeFunctionContentOperation, null);
                waitOnlineForInitializeFunctionContentOperation?.SetCompletedWithStateWorkaround();
            }
            catch
            {
                // NOTE: It could throw in case of cancellation already in progress.
            }
        }

        protected internal virtual void UpdateDtmStateInformation(IDtmStateInformation dtmStateInformation, bool initializing = false)
        {
            DtmStateInformation = dtmStateInformation;

            // sameLanguage compares the old and new language before the new one is stored. The
            // first call has no earlier language, so it usually compares unequal.
            bool sameLanguage = Env.DtmLanguage == dtmStateInformation.DtmLanguage;
            Env.DtmLanguage = dtmStateInformation.DtmLanguage;

            if (!sameLanguage || initializing)
            {
                this.SetProperty(() => ModalProtectorText, "A dependent window is open.\r\nPlease close dependent window first.".Loc(Alize));
                this.SetProperty(() => OnlineProtectorIdentCheckDeviceText, "Device".Loc(Alize));
                this.SetProperty(() => OnlineProtectorIdentCheckDtmText, "DTM".Loc(Alize));
            }

            // The GUI counts as locked when the DTM reports a lock, or when the current lock level
            // differs from this instance's own level, for example when a higher-level dialog is
            // open.
            this.SetProperty(() => IsGuiLocked,
                dtmStateInformation.IsGuiLocked || dtmStateInformation.GuiLockLevel != this.Instance.GuiLockLevel);

            // The offline overlay shows only for online functions.
            bool isOffline = (Instance.Function.IsOnline &&
                              dtmStateInformation.DeviceConnectionState.IsOffline);

            this.SetProperty(() => IsOnlineProtectorVisible, isOffline);

            this.SetProperty(() => OfflineReason, dtmStateInformation.DeviceConnectionState.OfflineReason);
            this.SetProperty(() => LicenseType, dtmStateInformation.LicenseType);

            // During initialization the wait step itself checks the online state, so completing it
            // here is left to later updates.
            if (initializing == false && dtmStateInformation.DeviceConnectionState.IsOnline)
                CompleteWaitOnlineForInitializeFunctionContentOperation();
        }

        /// <summary>
        /// Override this method to do some logic whenever standard action is invoked.
        /// By default it will trigger execution of action handlers registered with <see cref="CustomActionRouter.RegisterAction(StandardActionId, Action{ManualDtmOperation, DtmOperationCancellationToken})"/>.
        /// Every action invocation is a separate manual operation.
        /// </summary>
        protected virtual void OnDtmStandardActionInvoked(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, StandardActionId action)
        {
            // With no standard action registered, the operation is canceled rather than left
            // pending, so the queue goes on.
            if (FunctionActionRouter.AnyStandardActionRegistered)
            {
                FunctionActionRouter.Execute(context, cancellationToken, action);
            }
            else
            {
                context.SetCancelled($"The \"{action}\" standard action processing is cancelled by default. Override the \"OnDtmStandardActionInvoked\" method to customize action processing.");
            }
        }

        /// <summary>
        /// Override this method to do some logic whenever custom action is invoked.
        /// By default it will trigger execution of action handlers registered with <see cref="CustomActionRouter.RegisterAction(int, Action{ManualDtmOperation, DtmOperationCancellationToken})"/>.
        /// Every action invocation is a separate manual operation.
        /// </summary>
        protected virtual void OnDtmCustomActionInvoked(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, int actionId)
        {
            // With no custom action registered, the operation is canceled rather than left
            // pending, so the queue goes on.
            if (FunctionActionRouter.AnyCustomActionRegistered)
            {
                FunctionActionRouter.Execute(context, cancellationToken, actionId);
            }
            else
            {
                context.SetCancelled($"The \"{actionId}\" custom action processing is cancelled by default. Override the \"OnDtmCustomActionInvoked\" method to customize action processing.");
            }
        }

        /// <summary>
        /// Provides an option to enqueue a function event message for execution in the function thread via the <see cref="EventQueue"/>.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="eventHandler">Logic to be executed in response to the event.</param>
        protected ManualDtmOperation EnqueueFunctionEvent(string eventName, Action<ManualDtmOperation, DtmOperationCancellationToken> eventHandler)
        {
            return EventQueue.EnqueueOperation(eventName, eventHandler, null);
        }

        /// <summary>
        /// Unsubscribes from DTM events and cancels all remaining event handlers.
        /// </summary>
        protected void CancellAllEvents()
        {
            // Unsubscribe first, so no new events come in while the pending ones are canceled.
            DtmUiMessaging.DtmSpecificEventOccured -= OnDtmSpecificEventOccurred;
            AsyncOperation.ForceCancelAll(ExG.Ui.Event);
        }

        /// <summary>
        /// This uses the standard action handling mechanism to close the GUI when the user chooses to close.
        /// </summary>
        protected void SetupCloseStandardAction()
        {
            FunctionActionRouter.RegisterAction(StandardActionId.OnClose, HandleCloseStandardAction);
            // Declares OnClose as the only enabled standard action. An invalid-state FDT exception
            // is ignored while closing, since the window is already going away.
            this.SetStandardActionsAndIgnoreFdtInvalidStateExceptionOnClosing(new FdtList<StandardActionItem> { new StandardActionItem(true, StandardActionId.OnClose) });
        }

        private void HandleCloseStandardAction(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            // A close action only asks the host to close; the real release follows through
            // BeginClose and EndClose.
            SetClosingAndSendCloseRequest();
            context.SetCompletedWithStateWorkaround();
        }

        private void EnqueueInvokeStandardActionEvent(StandardActionId action)
        {
            EnqueueFunctionEvent("InvokeStandardAction", (context, cancellationToken) =>
            {
                OnDtmStandardActionInvoked(context, cancellationToken, action);
            });
        }

        private void EnqueueInvokeCustomActionEvent(int actionId)
        {
            EnqueueFunctionEvent("InvokeCustomAction", (context, cancellationToken) =>
            {
                OnDtmCustomActionInvoked(context, cancellationToken, actionId);
            });
        }

        /// <summary>
        /// Before initialization the event is not sent, because the function instance is not known
        /// yet; step 2 forces it once Instance is set.
        /// </summary>
        private void EnqueueDtmSystemGuiLabelChangedEvent(bool forceEvent = false)
        {
            if (_FunctionInitialized || forceEvent)
            {
                EnqueueFunctionEvent("DtmSystemGuiLabelChanged", OnDtmSystemGuiLabelChanged);
            }
        }

        private void OnDtmSpecificEventOccurred(FdtList<DtmEventMessage> eventMessages)
        {
            EnqueueMessageList(eventMessages);
        }

        internal void EnqueueMessageList(FdtList<DtmEventMessage> eventMessages)
        {
            // Every message batch goes to both queues: the event queue for function events, the
            // status queue for overlay updates.
            EventQueue.EnqueueMessageList(eventMessages, null);

            StatusEventQueue.EnqueueMessageList(eventMessages, null);
        }

        private Func<DtmEventMessage, bool> InitializeFunctionEventMessageFilter(DtmMessageProcessor<DtmEventMessage> eventQueue)
        {
            eventQueue.RegisterMessageHandler<DtmFunctionInitializeEventMessage>(DtmFunctionInitializeEventMessageHandler);

            return eventMessage =>
            {
                var initializeEventMessage = eventMessage as DtmFunctionInitializeEventMessage;

                // Only the initialize message carrying this instance's id starts the function;
                // messages for other function instances are filtered out.
                if (initializeEventMessage != null && initializeEventMessage.DtmFunctionInstance.InstanceId == InstanceId)
                {
                    eventQueue.UnregisterMessageHandler<DtmFunctionInitializeEventMessage>();

                    // Once this function's own initialize message arrives, the filter lets every
                    // later message through and state updates are handled from then on. Earlier
                    // messages, and initialize messages for other instances, are not let through.
                    eventQueue.CanExecutePredicateFunction = filterMessage => true;
                    eventQueue.RegisterMessageHandler<DtmStateInformationEventMessage>(DtmStateInformationEventMessageHandler);

                    return true;
                }

                return false;
            };
        }

        /// <summary>
        /// Status messages pass at once, without waiting for initialization, so slow-communication
        /// and committing overlays can show during Init as well.
        /// </summary>
        private Func<DtmEventMessage, bool> InitializeFunctionStatusEventMessageFilter(DtmMessageProcessor<DtmEventMessage> eventQueue)
        {
            eventQueue.RegisterMessageHandler<DtmSlowCommunicationProtectorEventMessage>(DtmSlowCommunicationProtectorEventMessageHandler);
            eventQueue.RegisterMessageHandler<DtmStateInformationEventMessage>(DtmEditContextIsCommittingEventMessageHandler);

            return eventMessage => true;
        }

        /// <summary>
        /// The state message is also handled in the event queue; here only the committing flag is
        /// used, and it runs even before initialization.
        /// </summary>
        private void DtmEditContextIsCommittingEventMessageHandler(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            var stateInformation = (DtmStateInformationEventMessage)(object)message;
            this.SetProperty(() => EditContextCommittingProtectorText, "Applying...".Loc(Alize));
            this.SetProperty(() => IsEditContextCommitting, stateInformation.DtmStateInformation.IsEditContextCommitting);

            context.SetCompletedWithStateWorkaround();
        }

        private void DtmSlowCommunicationProtectorEventMessageHandler(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            var eventMessage = (DtmSlowCommunicationProtectorEventMessage)(object)message;

            this.SetProperty(() => SlowCommunicationProtectorArguments, eventMessage.SlowCommunicationProtectorArguments);

            this.SetProperty(() => IsCommunicationSlow, eventMessage.Show && Instance.Function.IsOnline);

            if (eventMessage.Show && Instance.Function.IsOnline)
            {
                // Choices are matched by value: 1 for wait, 2 for retry, 3 for abort, the same
                // values the three commands send back. A missing choice gives null texts.
                this.SetProperty(() => SlowCommunicationWaitText, SlowCommunicationProtectorArguments.Choices.FirstOrDefault(value => value.Value.Equals(1u))?.Text);
                this.SetProperty(() => SlowCommunicationWaitHelp, SlowCommunicationProtectorArguments.Choices.FirstOrDefault(value => value.Value.Equals(1u))?.Help);
                this.SetProperty(() => SlowCommunicationRetryText, SlowCommunicationProtectorArguments.Choices.FirstOrDefault(value => value.Value.Equals(2u))?.Text);
                this.SetProperty(() => SlowCommunicationRetryHelp, SlowCommunicationProtectorArguments.Choices.FirstOrDefault(value => value.Value.Equals(2u))?.Help);
                this.SetProperty(() => SlowCommunicationAbortText, SlowCommunicationProtectorArguments.Choices.FirstOrDefault(value => value.Value.Equals(3u))?.Text);
                this.SetProperty(() => SlowCommunicationAbortHelp, SlowCommunicationProtectorArguments.Choices.FirstOrDefault(value => value.Value.Equals(3u))?.Help);
            }

            context.SetCompletedWithStateWorkaround();
        }

        private void DtmFunctionInitializeEventMessageHandler(DtmEventMessage message, ManualDtmOperation contextDtmFunctionInitializeEvent, DtmOperationCancellationToken cancellationToken)
        {
            Start("UI-Init:2-DtmFunctionInitializeEventMessageHandler-Begin", ExG.Ui.Init, _ =>
            {
                var eventMessage = (DtmFunctionInitializeEventMessage)(object)message;

                this.SetProperty(() => DeviceLogoPath, GetDtmLogoUri(eventMessage.PackageInformation));
                this.SetProperty(() => PackageInformation, eventMessage.PackageInformation);
                this.SetProperty(() => DeviceTypeName, eventMessage.PackageInformation.DeviceTypeName);
                this.SetProperty(() => ManufacturerName, eventMessage.PackageInformation.ManufacturerName);
                this.SetProperty(() => HeaderSettings, new DtmHeaderSettings(eventMessage.HeaderSettings));
                this.SetProperty(() => HeaderEvaluationBannerText, "Evaluation version. Production use not permitted.".Loc(Alize));

                GuiTestEnvironment.BeforeFunctionInitialized.Invoke(this, eventMessage);
                Instance = eventMessage.DtmFunctionInstance;
                Env.Instance = Instance;

                DeviceWindowManager = DeviceWindowManager.GetInstance(eventMessage.DtmStateInformation.DtmInstanceId);

                // A window already registered for this function id is reused; otherwise a new one
                // is made for the function.
                var popWindow = DeviceWindowManager.PopWindow(FunctionId);
                DeviceWindow = popWindow ?? new DeviceWindow(Instance.Function);

                Env.DeviceWindowManager = DeviceWindowManager;
                Env.DtmOptions = eventMessage.Options;
                _FunctionInitialized = true;

                EnqueueDtmSystemGuiLabelChangedEvent(true);
                UpdateDtmStateInformation(eventMessage.DtmStateInformation, true);
            });

            Start("UI-Init:3-InitializeEditContext", ExG.Ui.Init, c => InitializeEditContext());

            // The initialize event message is completed only after the instance and edit context
            // are ready, so the event queue does not dispatch later messages too early.
            Start("UI-Init:4-DtmFunctionInitializeEventMessageHandler-End", ExG.Ui.Init, c => contextDtmFunctionInitializeEvent.SetCompletedWithStateWorkaround());

            StartManual("UI-Init:5-InitializeOfflineContent", ExG.Ui.Init, InitializeOfflineContent);

            Start("UI-Init:6-FinishInitialization", ExG.Ui.Init, _ =>
            {
                // This releases the operation started in InitializeEventHandling, which holds back
                // the Release group, and with it BeginClose, until initialization has finished.
                _InitializationFinishedWaitOperation.SetCompletedWithStateWorkaround();

                // Command state is requeried only for a window that stays open, so a closing
                // window gets no CanExecute refresh.
                if (IsClosing == false)
                {
                    CommandManager.InvalidateRequerySuggested();
                }

                GuiTestEnvironment.FunctionInitialized.Invoke(this);
                // initialization code ends here, rest is waiting and reacting...
            });

            // Step 7 is kept in a field so that closing, or the device going online, can complete
            // it from outside; step 8 waits behind it and would otherwise stall when the device
            // never comes online.
            _WaitOnlineForInitializeFunctionContentOperation = StartManual("UI-Init:7-WaitOnline", ExG.Ui.Init, _ =>
            {
                // Unblock possible dependant operations if canceled Init or on close event.
                if (IsClosing == true || DeviceWindow.Function.IsOnline == false || (DtmStateInformation != null && DtmStateInformation.DeviceConnectionState.IsOnline))
                {
                    CompleteWaitOnlineForInitializeFunctionContentOperation();
                }
            });

            // Online content runs only after the wait-online step has been completed, so a
            // canceled communication or close still lets this step start.
            StartManual("UI-Init:8-InitializeOnlineContent", ExG.Ui.Init, InitializeOnlineContent);
        }

        /// <summary>
        /// Executed during initialization, after the function instance and its state have been set up.
        /// Override this method to initialize the edit context.
        /// </summary>
        protected virtual void InitializeEditContext()
        {
            // For derived classes.
        }

        /// <summary>
        /// Executed after the <see cref="InitializeEditContext"/> is completed.
        /// This is the main step where the function control initializes the main view model contents.
        /// </summary>
        protected virtual void InitializeOfflineContent(ManualDtmOperation context)
        {
            context.SetCompletedWithStateWorkaround();
        }

        /// <summary>
        /// Asynchronously initializes the online content, it should be executed after the initialization has finished.
        /// </summary>
        protected virtual void InitializeOnlineContent(ManualDtmOperation context)
        {
            context.SetCompletedWithStateWorkaround();
        }

        private string GetDtmLogoUri(PackageInformation mPackageInformation)
        {
            // Looks first for a logo per device type, named by the code as four uppercase hex
            // digits, e.g. 0x1A gives "Logo-Device-001A.svg", then a shared file, then the
            // built-in pack resource.
            var parent = Path.Combine(Env.DtmDataPath, $"Logo-Device-{mPackageInformation.DeviceTypeCode:X4}.svg");

            if (File.Exists(parent))
            {
                return parent;
            }

            parent = Path.Combine(Env.DtmDataPath, "Logo-Device.svg");

            if (File.Exists(parent))
            {
                return parent;
            }

            return "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/idtm-logo-white-icon.svg";
        }

        private string GetVendorLogoUri()
        {
            var parent = Path.Combine(Env.DtmDataPath, "Logo-Manufacturer.svg");

            if (File.Exists(parent))
            {
                return parent;
            }

            // Null means no manufacturer logo is shown.
            return null;
        }

        private void DtmStateInformationEventMessageHandler(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            var stateInformationEventMessage = (DtmStateInformationEventMessage)(object)message;

            UpdateDtmStateInformation(stateInformationEventMessage.DtmStateInformation);

            context.SetCompletedWithStateWorkaround();
        }

        private void OnDtmCloseUserInterfaceEventMessage(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            var eventMessage = (DtmCloseUserInterfaceEventMessage)(object)message;

            // Close events for other instances are ignored, but their operation is still completed
            // so the queue goes on.
            if (eventMessage.InstanceId == InstanceId)
            {
                SetClosingAndSendCloseRequest();
            }

            context.SetCompletedWithStateWorkaround();
        }

        private void OnDtmPrivateDialogEnabledEventMessage(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            var privateDialogEnabledEventMessage = (DtmPrivateDialogEnabledEventMessage)(object)message;
            this.SetProperty(() => PrivateDialogEnabled, privateDialogEnabledEventMessage.PrivateDialogEnabled);

            context.SetCompletedWithStateWorkaround();
        }

        private void OnUserSelectedSlowCommunicationAction(uint selection)
        {
            var eventMessage = new DtmSlowCommunicationProtectorRequestMessage(new SlowCommunicationProtectorResult(selection));
            BeginSignal("SlowCommunicationAction", ExG.Exec, (DtmRequestMessage)eventMessage, EndSignal, null);
        }

        #endregion

        private void InitializeEventHandling(DtmOperationContext operationContext)
        {
            // This empty event stays in the event queue as a placeholder until ControlLoaded
            // completes it, so content initialization waits for the loaded control.
            _ControlLoadedWaitOperation = EnqueueFunctionEvent("ControlLoadedWaitOperation", (context, cancelToken) => { });

            // Holds the Release group until step 6 of initialization completes it; a close during
            // Init therefore waits for initialization to end.
            _InitializationFinishedWaitOperation = StartManual("InitializationFinishedWaitOperation", ExG.Ui.Release, context =>
            {
                // For all other event execution groups the operation is completed when Initialize is triggered a.k.a "..Wait", do not add any additional actions and dependencies.
            });

            // Subscribed only here, and removed in BeginClose or CancellAllEvents.
            DtmUiMessaging.DtmSpecificEventOccured += OnDtmSpecificEventOccurred;

            this.RegisterDtmEventMessageHandler<DtmCloseUserInterfaceEventMessage>(OnDtmCloseUserInterfaceEventMessage);
            this.RegisterDtmEventMessageHandler<DtmPrivateDialogEnabledEventMessage>(OnDtmPrivateDialogEnabledEventMessage);
        }
    }
}
