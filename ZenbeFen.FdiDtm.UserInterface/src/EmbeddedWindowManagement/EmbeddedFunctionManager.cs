/*
 * Hosts DTM user-interface functions as embedded controls and acts as their frame, keeping each
 * open function by instance id and feeding the active one's standard and custom actions to the
 * host. An open runs through BeginOpenDtmUi, init of the function's control function, registration
 * and control creation before the caller's operation completes. A close is split in two:
 * BeginCloseDtmUi parks a waiting operation per instance id and closes the control function, and
 * EmbeddedFunctionClosed later completes that operation, which removes the control and releases
 * the view model. Two dictionaries, each locked on itself, form the shared state, and Release must
 * come last.
 */
namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using global::ZenbeFen.Infrastructure.LightInject;
    using Fdt;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Ui;
    using FunctionManagement;    
    using Fdt.Frame;
    using Fdt.Frame.AuditTrail;
    using Fdt.Frame.Ui;

    using global::ZenbeFen.FdiDtm.Core;
    using global::ZenbeFen.FdiDtm.Core.Extensions;
    using global::ZenbeFen.FdiDtm.UserInterface.ViewModel.Extensions;
    using UserInterface.TestEnvironment;

    /// <summary>
    /// Implements IFrame, IFrameUi, ITrace and IAuditTrail itself, so frame requests for UI, trace
    /// and audit trail resolve to this same instance.
    /// </summary>
    internal class EmbeddedFunctionManager : GuiServiceComponent, IFrame, IFrameUi, ITrace, IAuditTrail
    {
        /// <summary>
        /// Function whose action lists the host currently shows, or null for none. Volatile because
        /// ActivateFunction writes it and IsActive reads it from event handlers without a lock.
        /// </summary>
        private volatile EmbeddedFunctionViewModel _ActiveEmbeddedFunction;
        /// <summary>
        /// Receives the created controls, the action lists and the close request sent once the last
        /// function is removed; Release sets it to null.
        /// </summary>
        private IHostFunctionControl _HostFunctionControl;
        private HostDtmUiMessaging _HostDtmUiMessaging;
        /// <summary>
        /// Open functions keyed by instance id. Every access locks on this object, and an entry
        /// exists from the end of init until the removal after close.
        /// </summary>
        private EmbeddedFunctionDictionary _OpenEmbeddedFunctions;

        #region explicit implemented IAuditTrail methods

        void IAuditTrail.Notify(FdtList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
        }

        #endregion explicit implemented IAuditTrail methods
        
        #region explicit implemented IFrame members

        /// <inheritdoc/>
        IFrameUi IFrame.FrameUi
        {
            // Returning this makes the FrameUi, Trace and AuditTrail properties all resolve to the
            // explicit implementations in this class.
            get { return this; }
        }

        /// <inheritdoc/>
        ITopology IFrame.Topology
        {
            // Not provided by this frame: any read of Topology, ProcessImageValidation,
            // PhysicalTopology or FdtVersion throws NotSupportedException.
            get { throw new NotSupportedException(); }
        }

        /// <inheritdoc/>
        ITrace IFrame.Trace
        {
            get { return this; }
        }

        /// <inheritdoc/>
        IAuditTrail IFrame.AuditTrail
        {
            get { return this; }
        }

        /// <inheritdoc/>
        IProcessImageValidation IFrame.ProcessImageValidation
        {
            get { throw new NotSupportedException(); }
        }

        /// <inheritdoc/>
        IPhysicalTopology IFrame.PhysicalTopology
        {
            get { throw new NotSupportedException(); }
        }

        /// <inheritdoc/>
        Version IFrame.FdtVersion
        {
            get { throw new NotSupportedException(); }
        }

        #endregion explicit implemented IFrame members

        #region explicit implemented IFrameUi methods

        /// <inheritdoc/>
        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText)
        {
            // The ShowMessageBox overloads and ShowProgress pass their arguments unchanged to the
            // FrameUi member reached through this instance. That is not the explicit
            // IFrame.FrameUi property, which only resolves through an IFrame reference.
            return this.FrameUi.ShowMessageBox(messageBoxText);
        }

        /// <inheritdoc/>
        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption)
        {
            return this.FrameUi.ShowMessageBox(messageBoxText, caption);
        }

        /// <inheritdoc/>
        MessageBoxResult IFrameUi.ShowMessageBox(
            string messageBoxText,
            string caption,
            MessageBoxButton button)
        {
            return this.FrameUi.ShowMessageBox(messageBoxText, caption, button);
        }

        /// <inheritdoc/>
        MessageBoxResult IFrameUi.ShowMessageBox(
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon)
        {
            return this.FrameUi.ShowMessageBox(messageBoxText, caption, button, icon);
        }

        /// <inheritdoc/>
        MessageBoxResult IFrameUi.ShowMessageBox(
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon,
            MessageBoxResult defaultResult)
        {
            return this.FrameUi.ShowMessageBox(messageBoxText, caption, button, icon, defaultResult);
        }

        /// <inheritdoc/>
        IProgressUi IFrameUi.ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            return FrameUi.ShowProgress(message, cancelCallback);
        }

        /// <inheritdoc/>
        IAsyncResult IFrameUi.BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState)
        {
            // The manual operation stays pending until OpenEmbeddedFunctionAsync completes or
            // fails it, which happens only after the control is created and added to the host.
            // FunctionId is read for the label first, so a null function throws before anything
            // starts.
            return this.StartManual(
                $"EmbeddedWindowManager.{nameof(IFrameUi)}.{nameof(IFrameUi.BeginOpenDtmUi)}(id={function.FunctionId})",
                ExG.Ui.SyncEmbeddedWindows,
                context => { OpenEmbeddedFunctionAsync(context, function); },
                callback,
                asyncState);
        }

        /// <inheritdoc/>
        void IFrameUi.EndOpenDtmUi(IAsyncResult asyncResult)
        {
            // Blocks until the whole open chain has finished; unlike EndCloseDtmUi, this only
            // waits and does not go through DtmOperation.End.
            DtmOperationEndWithoutDispose(asyncResult);
        }
        
        /// <inheritdoc/>
        IAsyncResult IFrameUi.BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            // Completes only once the removal after a confirmed close completes the context, or at
            // once if a close for the same instance is already pending.
            return this.StartManual(
                $"EmbeddedWindowManager.{nameof(IFrameUi)}.{nameof(IFrameUi.BeginCloseDtmUi)}(invokeId={invokeId})",
                ExG.Ui.Exec,
                context => { CloseEmbeddedFunctionAsync(context, invokeId); },
                callback,
                asyncState);
        }

        /// <inheritdoc/>
        void IFrameUi.EndCloseDtmUi(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }
        
        /// <inheritdoc/>
        IAsyncResult IFrameUi.BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState)
        {
            // The modal variant runs exactly the same open path as BeginOpenDtmUi.
            return this.StartManual(
                $"EmbeddedWindowManager.{nameof(IFrameUi)}.{nameof(IFrameUi.BeginOpenDtmUiModal)}(id={function.FunctionId})",
                ExG.Ui.SyncEmbeddedWindows,
                context => { OpenEmbeddedFunctionAsync(context, function); },
                callback,
                asyncState);
        }

        /// <inheritdoc/>
        FunctionResult IFrameUi.EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            DtmOperationEndWithoutDispose(asyncResult);
            // The caller gets a freshly constructed FunctionResult once the open operation is
            // done; nothing from the function is copied into it.
            return new FunctionResult();
        }

        private void DtmOperationEndWithoutDispose(IAsyncResult asyncResult)
        {
            DtmOperation operation = asyncResult as DtmOperation;
            // Any object that is not a DtmOperation, null included, is rejected with
            // FdtInvalidReferenceException before Wait is reached.
            if (!(asyncResult is DtmOperation))
            {
                throw new FdtInvalidReferenceException("Invalid IAsyncResult object provided.");
            }

            operation.Wait();
        }

    #endregion explicit implemented IFrameUi methods

    #region explicit implemented ITrace methods

    ///<inheritdoc/>
    public void TraceEvent(TraceEventType eventType, string classification, string message, params System.Runtime.Serialization.ISerializable[] data)
    {
    }

    ///<inheritdoc/>
    public void TraceEvent(TraceEventType eventType, string classification, string message)
    {
    }

    #endregion explicit implemented ITrace methods

    /// <summary>
    /// Close operations in flight, keyed by instance id. An entry lives from the start of a close
    /// until EmbeddedFunctionClosed completes it or EndClose fails. It is guarded by a lock on
    /// itself, separate from the open-function lock.
    /// </summary>
    private Dictionary<Guid, ManualDtmOperation> _EmbeddedFunctionWaitingUnregistrationOperations = new Dictionary<Guid, ManualDtmOperation>();

        /// <summary>
        /// The three dependencies come through the Inject attributes, and the manager starts with
        /// no active function and an empty open-function dictionary.
        /// </summary>
        public EmbeddedFunctionManager(
            [Inject] IGuiEnvironment env,
            [Inject] IHostFunctionControl hostFunctionControl,
            [Inject] HostDtmUiMessaging hostDtmUiMessaging)
            : base(env)
        {
            _HostFunctionControl = hostFunctionControl;
            _HostDtmUiMessaging = hostDtmUiMessaging;

            _ActiveEmbeddedFunction = null;
            _OpenEmbeddedFunctions = new EmbeddedFunctionDictionary();
        }

        private void OpenEmbeddedFunctionAsync(ManualDtmOperation context, UiFunction function)
        {
            // A new view model is resolved from the container with the function id as argument.
            // The open context is stored on it so that a later close can wait on OpenOperation
            // before it starts.
            var embeddedFunction = IoC.GetInstance<int, EmbeddedFunctionViewModel>(function.FunctionId);
            embeddedFunction.OpenOperation = context;
            embeddedFunction.SetLabel(function.Label);

            // User info and DTM type info are fetched here and passed to BeginInit, together with
            // the view model's frame, close request and instance id.
            var userInfo = Env.GuiComponent.GetUserInfo();
            var dtmTypeInfo = Env.GuiComponent.GetDtmTypeInfo();
            embeddedFunction.ControlFunction.BeginInit(
                Env.DtmRootPath,
                function.FunctionId,
                string.Empty,
                dtmTypeInfo,
                _HostDtmUiMessaging,
                userInfo,
                embeddedFunction.Frame,
                embeddedFunction.CloseMeRequest,
                embeddedFunction.InstanceId,
                false,
                null,
                handle =>
                {
                    // The init callback wraps EndInit and everything after it in its own started
                    // operation, keyed in its label by function id, label and instance id.
                    Start(
                      $"EmbeddedFunction.{nameof(EmbeddedFunctionViewModel.ControlFunction.BeginInit)}" +
                      $".{nameof(AsyncCallback)}(Id={embeddedFunction.FunctionId}, Label={embeddedFunction.Label}, InvokeId={embeddedFunction.InstanceId})",
                      ExG.Ui.Exec,
                       contextBeginInitCallback =>
                        {
                            // EndInit comes first. If it throws, the steps below are skipped, so
                            // the function is neither registered nor subscribed.
                            embeddedFunction.ControlFunction.EndInit(handle);

                            embeddedFunction.SubscribeControlFunctionEvents();

                            // Added only after init succeeded, so GetEmbeddedFunction,
                            // CloseAllEmbeddedFunctionsAsync and the UIP checks only ever see
                            // initialised functions.
                            lock (_OpenEmbeddedFunctions)
                            {
                                _OpenEmbeddedFunctions.Add(embeddedFunction);
                            }

                            // The manager's handlers are attached after registration, so a
                            // CloseMeRequested raised from now on finds the function in the
                            // dictionary.
                            SubscribeEmbeddedFunctionEvents(embeddedFunction);

                            var controlFunction = embeddedFunction.ControlFunction;
                            Start(
                               $"EmbeddedFunction.{nameof(controlFunction.CreateControl)}" +
                               $"(Id={embeddedFunction.FunctionId}, Label={embeddedFunction.Label}, InvokeId={embeddedFunction.InstanceId})",
                               ExG.Ui.ExecUi,
                               contextCreateControl =>
                                {
                                    var control = controlFunction.CreateControl();
                                    embeddedFunction.SetControl(control);

                                    _HostFunctionControl.AddEmbeddedControl(embeddedFunction);
                                })
                                .ContinueWith((operation, operationContext) =>
                                {
                                    // A failed control creation fails the caller's open operation,
                                    // but the function stays registered and subscribed, and
                                    // ControlLoaded is not called.
                                    if (operation.IsFailed)
                                    {
                                        context.SetException(new FdtOperationFailedException(
                                            $"Creating control of embedded function with InvokeId={embeddedFunction.InstanceId} failed."));
                                        return;
                                    }

                                    // ControlLoaded runs only once the control exists and sits in
                                    // the host; only then does the open context complete, which
                                    // releases EndOpenDtmUi.
                                    controlFunction.ControlLoaded();
                                    context.SetCompletedWithStateWorkaround();
                                });
                        });
                });
        }

        private void CloseEmbeddedFunctionAsync(ManualDtmOperation context, InvokeId invokeId)
        {
            // Throws FdtOperationFailedException for an unknown instance id before the
            // waiting-operation lock is taken.
            var embeddedFunction = GetEmbeddedFunction(invokeId.Id);

            lock (_EmbeddedFunctionWaitingUnregistrationOperations)
            {
                // An entry for this instance marks a close in progress. A second close request for
                // it completes its context at once in the else branch, without closing again.
                if (!_EmbeddedFunctionWaitingUnregistrationOperations.ContainsKey(embeddedFunction.InstanceId))
                {
                    // The waiting operation has an empty body. EmbeddedFunctionClosed completes
                    // it; the close callback fails it when EndClose throws.
                    var waitingUnregistrationOperation =
                        this.StartManual(
                            $"EmbeddedFunction.WaitingUnregistration(Id={embeddedFunction.FunctionId}, Label={embeddedFunction.Label}, InvokeId={embeddedFunction.InstanceId})",
                            ExG.Ui.Exec,
                            _ => { });

                    // Only a successful waiting operation leads to removal, and that removal
                    // completes the close context. On failure the close callback has already
                    // failed the context.
                    waitingUnregistrationOperation.ContinueWith((previousOperation, c) =>
                    {
                        //If not succeeded execute non-manual EmbeddedFunction.DisposeControl in Embedded.Unregister as usual
                        if (!previousOperation.IsFailed)
                        {
                            RemoveEmbeddedFunctionAsync(embeddedFunction, context);
                        }
                    });

                    _EmbeddedFunctionWaitingUnregistrationOperations.Add(embeddedFunction.InstanceId, waitingUnregistrationOperation);

                    // The real close waits for the open operation, so a function closed while
                    // still opening is closed only after its open chain ends, whether it succeeded
                    // or not.
                    embeddedFunction.OpenOperation.ContinueWith((_, __) =>
                    {
                        CloseEmbeddedFunctionAsync(context, embeddedFunction, waitingUnregistrationOperation);
                    });
                }
                else
                {
                    context.SetCompletedWithStateWorkaround();
                }
            }
        }

        private void CloseEmbeddedFunctionAsync(ManualDtmOperation context, EmbeddedFunctionViewModel embeddedFunction, ManualDtmOperation waitingUnregistrationOperation)
        {
            // Control-function events are detached before BeginClose; the failure branch below
            // reattaches them, because the function then stays open.
            embeddedFunction.UnsubscribeControlFunctionEvents();

            embeddedFunction.ControlFunction.BeginClose(
                null,
                handle =>
                {
                    Start(
                       $"EmbeddedFunction.{nameof(EmbeddedFunctionViewModel.ControlFunction.BeginClose)}" +
                       $".{nameof(AsyncCallback)}(Id={embeddedFunction.FunctionId}, Label={embeddedFunction.Label}, InvokeId={embeddedFunction.InstanceId})",
                       ExG.Ui.Exec,
                       contextBeginCloseCallback =>
                        {
                            try
                            {
                                // On success nothing completes here. The context waits until
                                // EmbeddedFunctionClosed completes the waiting operation. Only
                                // FdtException is caught.
                                embeddedFunction.ControlFunction.EndClose(handle);
                            }
                            catch (FdtException fdtException)
                            {
                                // The failure path undoes the close state in order: events back
                                // on, waiting entry removed so a later close can try again, then
                                // both the waiting operation and the caller's context fail with
                                // the same exception.
                                embeddedFunction.SubscribeControlFunctionEvents();

                                lock (_EmbeddedFunctionWaitingUnregistrationOperations)
                                {
                                    _EmbeddedFunctionWaitingUnregistrationOperations.Remove(embeddedFunction.InstanceId);
                                }

                                waitingUnregistrationOperation.SetException(fdtException);

                                context.SetException(fdtException);
                                return;
                            }
                        });
                });
        }

        private void RemoveEmbeddedFunctionAsync(EmbeddedFunctionViewModel embeddedFunction, ManualDtmOperation context = null)
        {
            // The control is removed in one started operation. The bookkeeping runs in a
            // continuation that does not check for failure, so the entry, subscriptions and view
            // model are released even if removing the control failed.
            Start(
              $"EmbeddedFunction.DisposeControl(Id={embeddedFunction.FunctionId}, Label={embeddedFunction.Label}, InvokeId={embeddedFunction.InstanceId})",
               ExG.Ui.ExecUi,
               _ =>
               {
                   _HostFunctionControl.RemoveEmbeddedControl(embeddedFunction);
               })
                .ContinueWith((_, __) =>
               {
                   lock (_OpenEmbeddedFunctions)
                   {
                       _OpenEmbeddedFunctions.Remove(embeddedFunction);
                   }

                   UnsubscribeEmbeddedFunctionEvents(embeddedFunction);

                   // Release comes after removal and unsubscription, so none of this manager's
                   // handlers stays attached to a released view model.
                   embeddedFunction.Release();

                   // With one function open, its removal leaves Count 0 and the host is asked to
                   // close. With two open, the first removal leaves Count 1 and the host stays.
                   // Nothing is sent once the host already reports closing.
                   if (!_HostFunctionControl.IsClosing)
                   {
                       lock (_OpenEmbeddedFunctions)
                       {
                           if (_OpenEmbeddedFunctions.Count == 0)
                           {
                               _HostFunctionControl.SetClosingAndSendCloseRequest();
                           }
                       }
                   }

                   // Only a close started through BeginCloseDtmUi passes a context; a removal
                   // triggered directly from EmbeddedFunctionClosed has none to complete.
                   context?.SetCompletedWithStateWorkaround();
               });
        }

        /// <summary>
        /// Called when a function reports that it has closed. If a close started here is waiting,
        /// completing its operation triggers the removal and completes the close context. Otherwise
        /// the function closed by itself and is removed directly, which throws if the id is
        /// unknown.
        /// </summary>
        internal void EmbeddedFunctionClosed(Guid invokeId)
        {
            lock (_EmbeddedFunctionWaitingUnregistrationOperations)
            {
                if (_EmbeddedFunctionWaitingUnregistrationOperations.TryGetValue(invokeId, out ManualDtmOperation waitingUnregistrationOparation))
                {
                    _EmbeddedFunctionWaitingUnregistrationOperations.Remove(invokeId);
                    waitingUnregistrationOparation.SetCompletedWithStateWorkaround();
                    return;
                }
            }

            EmbeddedFunctionViewModel embeddedFunction = GetEmbeddedFunction(invokeId);

            RemoveEmbeddedFunctionAsync(embeddedFunction);
        }

        /// <summary>
        /// Reads under the lock; the not-found exception is thrown after the lock is left.
        /// </summary>
        private EmbeddedFunctionViewModel GetEmbeddedFunction(Guid invokeId)
        {
            lock (_OpenEmbeddedFunctions)
            {
                if (_OpenEmbeddedFunctions.TryGetValue(invokeId, out EmbeddedFunctionViewModel embeddedFunction))
                {
                    return embeddedFunction;
                }
            }
            throw new FdtOperationFailedException($"Embedded function with InvokeId={invokeId} not found.");
        }

        // Always handle standard actions according to the active embedded function and not according to any embedded function.
        // Only when an EDD UIP was triggered by NGA, the tree (in parent UIP) is skipped from Standard Actions handling.

        /// <summary>
        /// Skip Standard Actions handling, when any EDD UIP is running, if present in stack
        /// <remarks>
        /// DTM_Health and DTM_History EDD UIPs request Standard Action from FDT.
        /// </remarks>
        /// </summary>
        /// <returns>True if a UIP that skips Standard Actions handling is running, false otherwise.</returns>
        internal bool IsAnyEddMethodRunning()
        {
            // Scans every open function under the lock; an empty dictionary yields false.
            lock (_OpenEmbeddedFunctions)
            {
                return _OpenEmbeddedFunctions.Any(embeddedFunction => KnownFunction.IsDynamicMethod(embeddedFunction.FunctionId));
            }
        }

        /// <summary>
        /// Skip Standard Actions handling, when any UIP is running, if present in stack.
        /// </summary>
        /// <remarks>
        /// Running UIPs have the exclusive ownership of the execution environment, 
        /// therefore any request of Standard Actions coming through FDT 
        /// has to be answered as not provided.
        /// </remarks>
        /// <returns>True if an UIP is running, false otherwise.</returns>
        internal bool IsAnyUipRunning()
        {
            lock (_OpenEmbeddedFunctions)
            {
                // True as soon as one open function's own UIP window tracker reports an opened
                // window.
                return _OpenEmbeddedFunctions.Any(embeddedFunction => embeddedFunction.Env.UipWindowTracker.AnyWindowOpened());
            }
        }

        /// <summary>
        /// Closes through the IFrameUi path, so the waiting-operation bookkeeping applies. The
        /// callback swallows every exception from EndCloseDtmUi and then always runs
        /// callbackAction, which CloseAllEmbeddedFunctionsAsync uses to go on.
        /// </summary>
        private void CloseEmbeddedFunctionAsync(Guid invokeId, int? functionId, Action callbackAction = null)
        {
            ((IFrameUi)this).BeginCloseDtmUi(new InvokeId(invokeId), handle =>
            {
                try
                {
                    ((IFrameUi)this).EndCloseDtmUi(handle);
                }
                catch (Exception)
                {
                    // Ignore all exceptions during close, because the close operation is executed in background.
                    // If any exception tries to propagate up (except FdtFunctionUpdateException),
                    // FDT will terminate which we don't want.

                    // We do not want to cache FDI exceptions - managed by FDT in general.
                }

                // LBEE function closes lately
                callbackAction?.Invoke();
            }, null);
        }

        /// <summary>
        /// Closes the panels one at a time, always the most recently opened one that is not a
        /// dynamic action. The next close starts from the callback of the previous one, so the
        /// calls are strictly serial. The context completes once nothing closable is left, or once a
        /// panel is still open after its close. Dynamic actions are never closed here.
        /// </summary>
        public void CloseAllEmbeddedFunctionsAsync(ManualDtmOperation context, IProgressConnector progress)
        {
            // Not close standard outside dialogs, e.g. UIP_DynamicAction (Boundary), PDTool functions or DTM_History
            var functionInfo = GetLastOpenedEmbeddedFunctionSkipActions();
            // If the dictionary is empty or only dynamic actions are left, there is nothing to
            // close and the context completes at once.
            if (functionInfo == null)
            {
                context.SetCompletedWithStateWorkaround();
                return;
            }

            //close all but last for correct TopLevelWindow-InvokeStack
            CloseEmbeddedFunctionAsync(
                functionInfo.InstanceId,
                functionInfo.FunctionId,
                () =>
                {
                    // Example: with B and C closable, C is closed, B is picked next, and then
                    // nothing is left. If a function is still registered after its close, for
                    // instance because the close failed or was already pending, the loop stops
                    // instead of picking it again.
                    bool stillOpen;
                    lock (_OpenEmbeddedFunctions)
                    {
                        stillOpen = _OpenEmbeddedFunctions.TryGetValue(functionInfo.InstanceId, out EmbeddedFunctionViewModel _);
                    }

                    if (stillOpen)
                    {
                        context.SetCompletedWithStateWorkaround();
                        return;
                    }

                    CloseAllEmbeddedFunctionsAsync(context, progress);
                });
        }

        private EmbeddedFunctionViewModel GetLastOpenedEmbeddedFunctionSkipActions()
        {
            lock (_OpenEmbeddedFunctions)
            {
                // Follows the dictionary's enumeration order and passes over entries for which
                // IsDynamicAction is true; returns null when none remain.
                return _OpenEmbeddedFunctions.LastOrDefault(item => !KnownFunction.IsDynamicAction(item.FunctionId)); // skip Action/EDDAction(Boundary) methods, Batch
            }
        }

        /// <summary>
        /// Called when a function is registered and again by ActivateFunction for the newly active
        /// one.
        /// </summary>
        private void SubscribeEmbeddedFunctionEvents(EmbeddedFunctionViewModel embeddedFunction)
        {
            embeddedFunction.StandardActionItemSetChanged += OnEmbeddedFunctionStandardActionItemSetChanged;
            embeddedFunction.CustomActionsItemSetChanged += OnEmbeddedFunctionCustomActionsItemSetChanged;
            embeddedFunction.CloseMeRequested += OnEmbeddedFunctionCloseMeRequested;
        }

        /// <summary>
        /// Detaches the same three handlers; called on removal and by ActivateFunction for the
        /// previously active function.
        /// </summary>
        private void UnsubscribeEmbeddedFunctionEvents(EmbeddedFunctionViewModel embeddedFunction)
        {
            embeddedFunction.StandardActionItemSetChanged -= OnEmbeddedFunctionStandardActionItemSetChanged;
            embeddedFunction.CustomActionsItemSetChanged -= OnEmbeddedFunctionCustomActionsItemSetChanged;
            embeddedFunction.CloseMeRequested -= OnEmbeddedFunctionCloseMeRequested;
        }

        private void OnEmbeddedFunctionCloseMeRequested(object sender, Guid invokeId)
        {
            // The as cast yields null for a sender that is not a view model. The test environment
            // is notified either way, and the close goes ahead with a null function id.
            var embeddedFunctionViewModel = sender as EmbeddedFunctionViewModel;
            GuiTestEnvironment.EmbeddedFunctionCloseMeRequest(embeddedFunctionViewModel, invokeId);

            CloseEmbeddedFunctionAsync(invokeId, embeddedFunctionViewModel?.FunctionId);
        }

        // Don't use eventargs or check sender and ignore eventargs.
        private void OnEmbeddedFunctionCustomActionsItemSetChanged(object sender, FdtList<ApplicationSpecificActionItem> e)
        {
            var function = (EmbeddedFunctionViewModel)sender;
            // Only the active function may push its action lists to the host. Changes from other
            // functions are dropped here and picked up by ActivateFunction when that function
            // becomes active.
            if (IsActive(function))
            {
                UpdateApplicationSpecificActions(function);
            }
        }

        // Don't use eventargs or check sender and ignore eventargs.
        private void OnEmbeddedFunctionStandardActionItemSetChanged(object sender, FdtList<StandardActionItem> e)
        {
            var function = (EmbeddedFunctionViewModel)sender;
            if (IsActive(function))
            {
                UpdateStandardActions(function);
            }
        }

        /// <summary>
        /// Reference identity decides. With no active function, only null counts as active.
        /// </summary>
        private bool IsActive(EmbeddedFunctionViewModel embeddedFunction)
        {
            return ReferenceEquals(embeddedFunction, _ActiveEmbeddedFunction);
        }

        public void InvokeStandardAction(Guid invokeId, StandardActionId action)
        {
            // Throws for an unknown id. The action goes to that function's control function
            // whether or not it is the active one.
            var embeddedFunction = GetEmbeddedFunction(invokeId);

            var controlFunction = embeddedFunction.ControlFunction;
            controlFunction.StandardActions.InvokeStandardAction(action);
        }

        public void InvokeCustomAction(Guid invokeId, int actionId)
        {
            var embeddedFunction = GetEmbeddedFunction(invokeId);

            var controlFunction = embeddedFunction.ControlFunction;
            controlFunction.CustomActions.InvokeApplicationSpecificAction(actionId);
        }

        public void ActivateFunction(EmbeddedFunctionViewModel embeddedFunction)
        {
            // Activating the already active function returns early, so its handlers are not
            // attached a second time.
            if (IsActive(embeddedFunction))
            {
                return;
            }

            if (_ActiveEmbeddedFunction != null)
            {
                UnsubscribeEmbeddedFunctionEvents(_ActiveEmbeddedFunction);
            }

            // Passing null clears the active function after the previous one's handlers are
            // detached.
            _ActiveEmbeddedFunction = embeddedFunction;
            if (embeddedFunction != null)
            {
                // The finally block reattaches the handlers even if pushing the action lists
                // throws, so the new function can still report later changes.
                try
                {
                    UpdateStandardActions(embeddedFunction);
                    UpdateApplicationSpecificActions(embeddedFunction);
                }
                finally
                {
                    SubscribeEmbeddedFunctionEvents(embeddedFunction);
                }
            }
        }

        public void ActivateFunction(Guid invokeId, bool force = false)
        {
            // Forwards the request, with force unchanged, to the host control.
            _HostFunctionControl.ActivateFunction(invokeId, force);
        }

        private void UpdateStandardActions(EmbeddedFunctionViewModel embeddedFunction)
        {
            _HostFunctionControl.SetStandardActionsAndIgnoreFdtInvalidStateExceptionOnClosing(embeddedFunction.StandardActions);
        }

        private void UpdateApplicationSpecificActions(EmbeddedFunctionViewModel embeddedFunction)
        {
            _HostFunctionControl.SetCustomActionsAndIgnoreFdtInvalidStateExceptionOnClosing(embeddedFunction.CustomActions);
        }

        /// <summary>
        /// Must be the last call on this manager. It nulls the host and messaging references and
        /// clears and nulls the dictionary, after which any method locking the dictionary throws
        /// ArgumentNullException.
        /// </summary>
        public override void Release()
        {
            // Release here, so the openEmbeddedFunction.Release() can still use it if necessary.
            _HostDtmUiMessaging.Release();
            _HostDtmUiMessaging = null;

            _HostFunctionControl = null;

            lock (_OpenEmbeddedFunctions)
            {
                _OpenEmbeddedFunctions.Clear();
                _OpenEmbeddedFunctions = null;
            }

            // The base component is released only after this class's own references are dropped.
            base.Release();
        }
    }
}
