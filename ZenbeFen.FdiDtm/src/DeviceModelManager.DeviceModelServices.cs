/*
 * Serves the UI's device model requests by passing them to the device model services. Each
 * On...RequestMessage converts the message's edit context and specifiers to the services' types
 * and starts a call through StartDmsCall in an execution group. It answers the caller's
 * ManualDtmOperation either through Respond or through its own continuation. A conversion failure
 * is answered at once, without calling the services. Writes and commits that reach the offline
 * root also refresh the dataset through UpdateOfflinePersistence. Subscriptions share two
 * registries: DmsSubscriptions maps the host subscription id to its handler, and
 * DmsMonitoredItemMapper maps host item ids to DMS item ids. Every call goes through Dms and
 * _BuiltinDialogSupport, which InitializeDeviceModelServices assigns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices;
using ZenbeFen.FdiDtm.FdiLayer.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.ProtocolSupport;
using Fdi;
using Fdi.DeviceModelServices.Managed;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Frame.AuditTrail;
using EditContext = Fdi.DeviceModelServices.Managed.EditContext;
using DmsHostIdMapping = ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.DmsHostIdMapping;
using FdiBrowseResult = Fdi.DeviceAccess.BrowseResult;
using FdiReadResult = Fdi.DeviceAccess.ReadResult;
using FdiSubscribeResult = Fdi.DeviceAccess.SubscribeResult;
using FdiUnsubscribeResult = Fdi.DeviceAccess.UnsubscribeResult;
using FdiWriteResult = Fdi.DeviceAccess.WriteResult;

namespace ZenbeFen.FdiDtm
{
    /// <summary>
    /// The device model manager's side towards the device model services (DMS): starting the services for the
    /// active device type, the UI's parameter requests (browse, read, write, edit contexts, subscriptions,
    /// actions, direct access) and the protocol providers' subscriptions.
    /// </summary>
    internal sealed partial class DeviceModelManager
    {
        /// <summary>
        /// Names of the device model's root nodes, filled on the first DeviceMenuExist call; later
        /// calls reuse the set without browsing again.
        /// </summary>
        private HashSet<string> _RootNodes;

        /// <summary>
        /// Loads the native engines found in the root path, takes the services of this instance and configures
        /// them with the package of the active device type. Fails (throws) when the services refuse the package.
        /// </summary>
        private void InitializeDeviceModelServices()
        {
            FdiEddEngine.Initialize(Env.DtmRootPath);
            Dms = IoC.GetInstance<IDeviceModelServices>();
            _BuiltinDialogSupport = IoC.GetInstance<IDmsBuiltinDialogSupport>();
            // Built-in dialog requests from the services are routed to
            // HandleBuiltinRequestCallback; the same support object is also passed in the
            // configuration below.
            _BuiltinDialogSupport.HandleActionRequestCallback = HandleBuiltinRequestCallback;

            var configuration = new Fdi.DeviceModelServices.Managed.DeviceModelConfiguration
            {
                PackagePath = Path.Combine(Env.DtmDataPath, "Catalog", DbEngine.GetDeviceType(ActiveDeviceType).DeploymentLocation),
                Protocol = ActiveDeviceType.Protocol.ToDmsCommunicationProtocol(),
                Logging = IoC.GetInstance<ILogging>(),
                BuiltinDialogSupport = _BuiltinDialogSupport,
            };
            // The result is checked right away. On failure the error is logged and the services'
            // exception is thrown to the caller, so no half-configured instance goes on.
            var configure = StartDmsCall(ExG.Exec, Dms.StartConfigure, configuration);
            if (!configure.TryGetResult(out Exception exception))
            {
                Logger.LogError(this, exception, "The device model services could not load the device package");
                throw exception;
            }
        }

        /// <summary>True when the device model has a node (menu) of this name at its root.</summary>
        internal bool DeviceMenuExist(string entityName)
        {
            if (_RootNodes == null)
            {
                // Browsing the offline root with an empty node path yields its direct children;
                // GetResult takes the outcome of the call.
                var browse = StartDmsCall(ExG.Exec, Dms.StartBrowse, DmsResult.Type<IEnumerable<BrowseResult>>(), EditContext.OfflineRoot, string.Empty);
                // The comparison ignores case, so asking for "diagnosis" finds a root node named
                // "Diagnosis".
                _RootNodes = new HashSet<string>(browse.GetResult().Select(r => r.NodePath), StringComparer.OrdinalIgnoreCase);
            }
            return _RootNodes.Contains(entityName);
        }

        /// <summary>Online edit contexts go through the DMS communication group, which is cancelled when the device goes offline.</summary>
        private static DtmOperationExecutionGroup SelectExG(EditContext editContext)
        {
            // For example, OfflineRoot or any other context that is not online runs in ExG.Exec.
            return editContext.IsOnline() ? ExG.DeviceModelServices.Comm : ExG.Exec;
        }

        /// <summary>Answers the UI with what <paramref name="convert"/> makes of the DMS result, or with the failure.</summary>
        private static void Respond<TDms, TSignal>(ManualDtmOperation<DtmResponseMessage> context, DtmOperation dmsOperation, Func<TDms, TSignal> convert, Action<TDms> finished = null)
        {
            // finished gets the raw DMS result before convert builds the response, so side effects
            // such as persistence or registration happen before the UI is answered.
            dmsOperation.StartAndContinueWith(context, previousOperation =>
            {
                var result = previousOperation.GetResult<TDms>();
                finished?.Invoke(result);
                return new FdiDeviceModelSignalResponseMessage<TSignal>(convert(result));
            });
        }

        internal void OnBrowseRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelBrowseRequestMessage message, IProgressConnector progress)
        {
            var editContext = message.EditContext.ToEditContext();
            // A missing NodeSpecifier passes a null node path on to Browse.
            var operation = StartDmsCall(SelectExG(editContext), Dms.StartBrowse, DmsResult.Type<IEnumerable<BrowseResult>>(), editContext, message.NodeSpecifier?.NodePath);
            Respond<IEnumerable<BrowseResult>, FdiList<FdiBrowseResult>>(context, operation, r => r.ToFdiBrowseResultList());
        }

        internal void OnReadRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelReadRequestMessage message, IProgressConnector progress)
        {
            var editContext = message.EditContext.ToEditContext();
            List<ReadSpecifier> specifiers;
            try
            {
                // A null list from the conversion becomes an empty list. A conversion exception
                // answers the UI at once, and the services are not called.
                specifiers = message.AttributesToRead.ToDmsReadSpecifierList(editContext.IsOnline())?.ToList() ?? new List<ReadSpecifier>();
            }
            catch (Exception exception)
            {
                context.SetException(exception);
                return;
            }
            // The cast gives the argument the static type IEnumerable<ReadSpecifier>, which
            // matches the parameter of Dms.StartRead for StartDmsCall's type inference.
            var operation = StartDmsCall(SelectExG(editContext), Dms.StartRead, DmsResult.Type<IEnumerable<ReadResult>>(), editContext, (IEnumerable<ReadSpecifier>)specifiers);
            Respond<IEnumerable<ReadResult>, FdiList<FdiReadResult>>(context, operation, r => r.ToFdiReadResultList());
        }

        internal void OnWriteRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelWriteRequestMessage message, IProgressConnector progress)
        {
            var editContext = message.EditContext.ToEditContext();
            List<WriteSpecifier> specifiers;
            try
            {
                // Whether the context is online is passed to the conversion. A conversion failure
                // ends the request before any DMS call.
                specifiers = message.VariablesToWrite.ToDmsWriteSpecifierList(editContext.IsOnline()).ToList();
            }
            catch (Exception exception)
            {
                context.SetException(exception);
                return;
            }
            var operation = StartDmsCall(SelectExG(editContext), Dms.StartWrite, DmsResult.Type<IEnumerable<WriteResult>>(), editContext, (IEnumerable<WriteSpecifier>)specifiers);
            // Values written straight into the offline data set are kept in the dataset at once.
            Respond<IEnumerable<WriteResult>, FdiList<FdiWriteResult>>(context, operation, r => r.ToFdiWriteResultList(),
                _ => { if (editContext == EditContext.OfflineRoot) UpdateOfflinePersistence(); });
        }

        internal void OnCreateEditContextRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelCreateEditContextRequestMessage message, IProgressConnector progress)
        {
            var parentEditContext = message.ParentEditContext.ToEditContext();
            // Edit contexts are always created in ExG.Exec, even under an online parent.
            var operation = StartDmsCall(ExG.Exec, Dms.StartCreateEditContext, DmsResult.Type<EditContext>(), parentEditContext);
            Respond<EditContext, FdiDeviceModelBeginCreateEditContextMessageResult>(context, operation,
                editContext => new FdiDeviceModelBeginCreateEditContextMessageResult(editContext.Id, editContext.Type),
                editContext => EditContextCreated(editContext.ToEditContextReference(), message.ParentEditContext, message.InstanceId));
        }

        /// <summary>
        /// Commits an edit context into its parent. The changed parameters go to the audit trail; changes that
        /// reach the offline data set are kept in the dataset.
        /// </summary>
        internal void OnCommitEditContextRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelCommitEditContextRequestMessage message, IProgressConnector progress)
        {
            var editContext = message.EditContextReference.ToEditContext();
            var reachesOffline = IsChildOfOfflineRoot(editContext);
            // The audit notification is prepared before the commit starts and is sent only after
            // the commit has returned its result.
            var notification = DtmAuditTrail.PrepareModifiedParameterNotification(ExG.DeviceModelServices.SyncCommitEditContext, editContext, message.ApplyChanges);
            var operation = StartDmsCall(ExG.DeviceModelServices.SyncCommitEditContext, Dms.StartCommit, DmsResult.Type<CommitResult>(), editContext, message.ApplyChanges);
            Respond<CommitResult, EditContextCommitResult>(context, operation, r => r.ToFdiCommitResult(), _ =>
            {
                // The second argument is true only when the committed context does not reach the
                // offline root.
                DtmAuditTrail.SendModifiedParameterNotification(notification, !reachesOffline);
                // A commit with ApplyChanges false discards the changes, so the dataset is left as
                // it is.
                if (reachesOffline && message.ApplyChanges)
                {
                    UpdateOfflinePersistence();
                }
            });
        }

        internal void OnCloseEditContextRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelCloseEditContextRequestMessage message, IProgressConnector progress, bool delayed)
        {
            // While a UI instance holds back closing, the request waits in the queue (OnDelayClosingEditContextRequestMessage replays it).
            if (!delayed && !_DelayClosingEditContextByUiInstances.IsEmpty)
            {
                // The queued request is answered at once with an empty response. The real close
                // happens when it is replayed with delayed set to true, which skips this check.
                _DelayedClosingEditContexts.Enqueue(message);
                context.SetResult(FdiDeviceModelSignalResponseMessage.Empty);
                return;
            }
            var editContextReference = message.EditContextReference;
            StartDmsCall(ExG.Exec, Dms.StartCloseEditContext, editContextReference.ToEditContext()).StartAndContinueWith(context, _ =>
            {
                // The bookkeeping for the closed context runs in the continuation of the services'
                // close call.
                EditContextClosed(editContextReference);
                return FdiDeviceModelSignalResponseMessage.Empty;
            });
        }

        internal void OnCreateSubscriptionRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelCreateSubscriptionRequestMessage message, IProgressConnector progress)
        {
            var editContext = message.EditContext.ToEditContext();
            // The handler carries the host subscription id and routes the services' data changes
            // to FunctionManager, filtered by its predicate.
            var handler = new DataChangeCallbackHandler(message.SubscriptionId, FunctionManager.OnDataChangedHandler,
                (source, exception, text) => Logger.LogError(source, exception, text), FunctionManager.ChangeNotificationDataPredicate);
            var operation = StartDmsCall(SelectCreateSubscriptionExG(editContext), Dms.StartCreateSubscription, DmsResult.Type<CreateSubscriptionResult>(),
                editContext, message.RequestedUpdateRate, (IDataChangeCallback)handler);
            Respond<CreateSubscriptionResult, FdiDeviceModelBeginCreateSubscriptionMessageResult>(context, operation,
                result => new FdiDeviceModelBeginCreateSubscriptionMessageResult(result.RevisedUpdateRate, message.SubscriptionId),
                result =>
                {
                    // The services' own subscription id is stored before the handler is registered
                    // under the host id. Subscribe, Unsubscribe and Delete later look the handler
                    // up by host id and call the services with this managed id.
                    handler.ManagedSubscriptionId = result.Id;
                    DmsSubscriptions.AddSubscription(message.SubscriptionId, handler);
                });
        }

        internal void OnDeleteSubscriptionRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelDeleteSubscriptionRequestMessage message, IProgressConnector progress)
        {
            var handler = DmsSubscriptions.GetSubscriptionCallback(message.SubscriptionId);
            var operation = StartDmsCall(ExG.DeviceModelServices.Subscriptions, Dms.StartDeleteSubscription, handler.ManagedSubscriptionId);
            // Once the services have deleted the subscription, both the handler entry and all item
            // mappings of that host subscription are removed.
            operation.StartAndContinueWith(context, _ =>
            {
                DmsSubscriptions.RemoveSubscription(message.SubscriptionId);
                // The matches are copied with ToList first, so Unregister can change the map while
                // the loop runs.
                foreach (var item in DmsMonitoredItemMapper.DmsHostIdMap.OfType<DmsHostIdMapping.DmsHostMonitoredItemId>().Where(i => i.SubscriptionId == message.SubscriptionId).ToList())
                {
                    DmsMonitoredItemMapper.Unregister(item);
                }
                return new FdiDeviceModelSignalResponseMessage<FdiDeviceModelBeginDeleteSubscriptionMessageResult>(new FdiDeviceModelBeginDeleteSubscriptionMessageResult(message.SubscriptionId));
            });
        }

        internal void OnSubscribeRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelSubscribeRequestMessage message, IProgressConnector progress)
        {
            var handler = DmsSubscriptions.GetSubscriptionCallback(message.SubscriptionId);
            // A null conversion result becomes an empty item list.
            var items = message.MonitoredItemsToAdd.ToDmsMonitoredItemSpecifiers()?.ToList() ?? new List<MonitoredItemSpecifier>();
            var operation = StartDmsCall(ExG.DeviceModelServices.Subscriptions, Dms.StartSubscribe, DmsResult.Type<IEnumerable<SubscribeResult>>(), handler.ManagedSubscriptionId, (IEnumerable<MonitoredItemSpecifier>)items);
            Respond<IEnumerable<SubscribeResult>, FdiList<FdiSubscribeResult>>(context, operation,
                r => r.ToFdiSubscribeResultList(Env.InstanceId.ToString(), message.SubscriptionId, DmsMonitoredItemMapper));
        }

        internal void OnUnsubscribeRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelUnsubscribeRequestMessage message, IProgressConnector progress)
        {
            var handler = DmsSubscriptions.GetSubscriptionCallback(message.SubscriptionId);
            List<MonitoredItemId> ids;
            try
            {
                // Host item ids are translated to DMS ids through the mapper. If the translation
                // throws, the UI is answered with that exception and the services are not called.
                ids = message.MonitoredItemIds.ToDmsMonitoredItemId(DmsMonitoredItemMapper)?.ToList() ?? new List<MonitoredItemId>();
            }
            catch (Exception exception)
            {
                context.SetException(exception);
                return;
            }
            var operation = StartDmsCall(ExG.DeviceModelServices.Subscriptions, Dms.StartUnsubscribe, DmsResult.Type<IEnumerable<UnsubscribeResult>>(), handler.ManagedSubscriptionId, (IEnumerable<MonitoredItemId>)ids);
            Respond<IEnumerable<UnsubscribeResult>, FdiList<FdiUnsubscribeResult>>(context, operation, r => r.ToFdiUnsubscribeResultList(), _ =>
            {
                // After the unsubscribe, every mapping whose host id was in the request is
                // unregistered; the copy made by ToList keeps the loop independent of the map.
                foreach (var item in DmsMonitoredItemMapper.DmsHostIdMap.Where(i => message.MonitoredItemIds.Contains(i.HostId)).ToList())
                {
                    DmsMonitoredItemMapper.Unregister(item);
                }
            });
        }

        /// <summary>Runs a device method (EDD action); its built-in dialogs reach the UI as function events.</summary>
        internal void OnInvokeActionRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelInvokeActionRequestMessage message, IProgressConnector progress)
        {
            var editContext = message.EditContext.ToEditContext();
            // A missing Node gives a null node path.
            var nodePath = message.Node?.NodePath.CutUid();
            // ActionStarted runs before the call and ActionCompleted runs in the continuation on
            // success and on failure, so the dialog support always sees matching pairs.
            _BuiltinDialogSupport.ActionStarted(message.InvokeActionId, editContext);
            DtmAuditTrail.StartMethod(nodePath, editContext.IsOnline());
            var operation = StartDmsCall(ExG.DeviceModelServices.SyncInvokeActions, Dms.StartInvokeAction, DmsResult.Type<Value>(), editContext, nodePath);
            // ContinueWith is used instead of Respond because the audit trail must record both the
            // successful and the failed outcome.
            operation.ContinueWith((previousOperation, _) =>
            {
                _BuiltinDialogSupport.ActionCompleted(message.InvokeActionId, editContext);
                if (previousOperation.TryGetResult(out Value value, out Exception exception))
                {
                    DtmAuditTrail.FinishMethod(nodePath, editContext.IsOnline(), FunctionExecutionResultState.Successful, null);
                    context.SetResult(new FdiDeviceModelSignalResponseMessage<Fdi.DataTypes.DataValue>(value.ToFdiDataValue()));
                }
                else
                {
                    // exception?.Message allows a failure that comes without an exception object.
                    DtmAuditTrail.FinishMethod(nodePath, editContext.IsOnline(), FunctionExecutionResultState.Error, exception?.Message);
                    context.SetException(exception);
                }
            });
        }

        /// <summary>Ends direct access: the device lock is given back and, when asked, the cached device values are dropped.</summary>
        internal void OnExitDirectAccessRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelExitDirectAccessRequestMessage message, IProgressConnector progress)
        {
            if (DeviceLock == null)
            {
                // A missing lock is reported inside a successful response with ExceptionOccured
                // set, not as a failed operation.
                var exitResult = new ExitResult { ExceptionOccured = true, exception = new FdiInvalidStateException("EndDirectAccess failed because direct access is not active") };
                context.SetResult(new FdiDeviceModelSignalResponseMessage<ExitResult>(exitResult));
                return;
            }
            // The lock is released before the cache is invalidated, so it is given back even if
            // the invalidation later fails.
            DatasetLockController.ReleaseDeviceLock(DeviceLock);
            DeviceLock = null;
            if (!message.InvalidateCache)
            {
                context.SetResult(new FdiDeviceModelSignalResponseMessage<ExitResult>(new ExitResult { ExceptionOccured = false }));
                return;
            }
            StartDmsCall(ExG.Exec, Dms.StartInvalidateCache).ContinueWith((previousOperation, _) =>
            {
                var failed = !previousOperation.TryGetResult(out Exception exception);
                // A failure that is not an FdiException is wrapped in an
                // FdiUnexpectedErrorException that keeps its message.
                var exitResult = new ExitResult { ExceptionOccured = failed, exception = failed ? exception as FdiException ?? new FdiUnexpectedErrorException(exception?.Message) : null };
                context.SetResult(new FdiDeviceModelSignalResponseMessage<ExitResult>(exitResult));
            });
        }

        private DtmOperation StartCreateSubscription(SubscriptionHandler subscriptionHandler, EditContext editContext)
        {
            // These internal subscriptions use DefaultRequestedUpdateRate, and the id returned by
            // the services is stored on the handler for the calls that follow.
            return StartDmsCall(SelectCreateSubscriptionExG(subscriptionHandler), Dms.StartCreateSubscription, DmsResult.Type<SubscriptionId, CreateSubscriptionResult>(),
                editContext, DefaultRequestedUpdateRate, (IDataChangeCallback)subscriptionHandler,
                result => subscriptionHandler.SubscriptionId = result.Id);
        }

        private DtmOperation StartSubscribe(SubscriptionHandler subscriptionHandler, List<MonitoredItemSpecifier> itemsToSubscribe)
        {
            // The subscribe results are kept on the handler as a list; internal subscriptions run
            // in ExG.Exec, not in the Subscriptions group.
            return StartDmsCall(ExG.Exec, Dms.StartSubscribe, DmsResult.Type<IEnumerable<SubscribeResult>, IEnumerable<SubscribeResult>>(),
                subscriptionHandler.SubscriptionId, (IEnumerable<MonitoredItemSpecifier>)itemsToSubscribe,
                results => subscriptionHandler.SubscriptionResults = results.ToList());
        }

        private DtmOperation StartUnsubscribe(SubscriptionHandler subscriptionHandler)
        {
            // The handler is cast to List<MonitoredItemId> and then to the parameter type of
            // Dms.StartUnsubscribe.
            return StartDmsCall(ExG.Exec, Dms.StartUnsubscribe, DmsResult.Type<IEnumerable<UnsubscribeResult>>(),
                subscriptionHandler.SubscriptionId, (IEnumerable<MonitoredItemId>)(List<MonitoredItemId>)subscriptionHandler);
        }

        private DtmOperation StartDeleteSubscription(SubscriptionHandler subscriptionHandler)
        {
            return StartDmsCall(ExG.Exec, Dms.StartDeleteSubscription, subscriptionHandler.SubscriptionId);
        }

        /// <summary>Keeps the offline parameter values of the device model in the dataset.</summary>
        internal void UpdateOfflinePersistence()
        {
            // GetResult takes all offline parameters of the model, and the whole set is handed to
            // the dataset manager. Writes, commits and uploads that reach the offline root all
            // call this method.
            var parameters = StartDmsCall(ExG.Exec, Dms.StartGetOfflineParameters, DmsResult.Type<IEnumerable<Parameter>>()).GetResult();
            DatasetManager.WriteDeviceParameter(parameters);
        }
    }
}
