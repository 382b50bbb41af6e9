/*
 * Implements the UI-side edit context of a device instance, with one object serving as its device
 * model, access control and direct access. Each Begin method packs its arguments into a request
 * message for BeginSignal, and the matching End method takes the typed response from EndSignal;
 * lock and direct access results also rethrow any exception the response carries. Construction
 * first obtains the edit context reference: it is either given, or created under the online or
 * offline parameters, or created under a parent context, which then links to this one as its
 * nested context. EndWrite sets a change flag that commit, revert and close clear, and Changed is
 * raised each time. Subscription callbacks are kept locally by id so data change events can be
 * routed to them, and actions invoked through the nested context commit on success or revert on
 * failure before the pending action is told the outcome.
 */
namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
	using Fdt;
	using Fdt.Dtm;
	using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
	using System;
	using System.Linq;
	using System.Threading;
	using System.Xml.Linq;

	using ViewModel = ZenbeFen.FdiDtm.UserInterface.ViewModel;

	using Fdi;
	using Fdi.Dtm.Ui;
	using Fdi.DataTypes;
	using Fdi.DeviceAccess;
	using Fdi.DeviceModelServices.Managed;
	// The EDD engine's API has types of the same names; the device access ones are meant here.
	using AttributeType = Fdi.DeviceAccess.AttributeType;
	using BrowseResult = Fdi.DeviceAccess.BrowseResult;
	using ChangeNotificationData = Fdi.DeviceAccess.ChangeNotificationData;
	using MonitoredItemId = Fdi.DeviceAccess.MonitoredItemId;
	using MonitoredItemSpecifier = Fdi.DeviceAccess.MonitoredItemSpecifier;
	using ReadResult = Fdi.DeviceAccess.ReadResult;
	using ReadSpecifier = Fdi.DeviceAccess.ReadSpecifier;
	using StatusCode = Fdi.DeviceAccess.StatusCode;
	using SubscribeResult = Fdi.DeviceAccess.SubscribeResult;
	using SubscriptionId = Fdi.DeviceAccess.SubscriptionId;
	using UnsubscribeResult = Fdi.DeviceAccess.UnsubscribeResult;
	using WriteResult = Fdi.DeviceAccess.WriteResult;
	using WriteSpecifier = Fdi.DeviceAccess.WriteSpecifier;
	using Fdi.Frame;
	using Fdi.Ui;
	using Fdi.Ui.View;

	using ZenbeFen.FdiDtm.Core;
	using ZenbeFen.FdiDtm.Core.Extensions;

	using FunctionResources = ZenbeFen.FdiDtm.FunctionManagement.FunctionResources;
	using FunctionMessages = ZenbeFen.FdiDtm.FunctionManagement.Messages;
	using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;
	using ZenbeFen.FdiDtm.DeviceModelManagement;
	using ZenbeFen.FdiDtm.Common;
	using ZenbeFen.FdiDtm.FdiLayer;
	using ZenbeFen.FdiDtm.FunctionManagement;

	/// <summary>
	/// Represents the abstract FDI edit context concept.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The IEditContext interface represents FDI edit context concept. It can be used to implement temporary user interface for offline parameterization or for an in-session configuration of a device instance.
	/// </para>
	/// </remarks>
	/// <P14_Reference>
	/// <name>Open Edit Context</name>
	/// <type>Function</type>
	/// </P14_Reference>
	/// <conformanceLevel>
	/// Mandatory.
	/// </conformanceLevel> 
	internal class EditContext
		: GuiServiceComponent, IAccessControl, IDeviceAccess, IDeviceModel, IDirectAccess, Fdi.Ui.IEditContext
	{
		#region fields

		/// <summary>
		/// Set only by the nesting constructor. EndCommit marks it changed, and EndClose clears its
		/// _NestedEditContext link back to this one.
		/// </summary>
		private readonly EditContext _ParentEditContext;
		/// <summary>
		/// The context created with this one as parent: set by that child's constructor and cleared
		/// again by the child's EndClose. IEditContext.InvokeAction runs actions through it and
		/// fails them while it is null.
		/// </summary>
		private EditContext _NestedEditContext;

		/// <summary>
		/// Actions started by ExecuteAction. They are looked up by invoke action id for builtin
		/// requests and by pending action for abort requests, and removed in
		/// PendingActionFinishExecution.
		/// </summary>
		private readonly InvokeActionInfoCollection _InvokedActions;

		/// <summary>
		/// 0 until BeginClose switches it to 1 with a compare-exchange.
		/// </summary>
		private int _Closing;
		/// <summary>
		/// Completed by EndClose; IsClosed reads it.
		/// </summary>
		private readonly CompletedEvent _Closed;
		/// <summary>
		/// Read through HasChanges and written by SetHasChanges from the End methods of write,
		/// commit, revert and close.
		/// </summary>
		private volatile bool _HasChanges;

		/// <summary>
		/// Identifies this context in the browse, read, write, commit and close messages; fixed at
		/// construction.
		/// </summary>
		private readonly EditContextReference _EditContextReference;

		/// <summary>
		/// Maps subscription ids returned by EndCreateSubscription to the callbacks given to
		/// BeginCreateSubscription, so data change events can be routed.
		/// </summary>
		private readonly SubscriptionDictionary<DataChangeCallback> _SubscriptionDictionary;

		/// <summary>
		/// Created on first use by DeviceAccess. Data change events with an unknown subscription id
		/// are passed on to it.
		/// </summary>
		private EditContext _DeviceAccessEditContext;

		#endregion


		#region IAccessControl Methods

		/// <summary>
		/// Requests exclusive write access to a node.
		/// </summary>
		/// <param name="node">The Node of the Device Model to be locked.</param>
		/// <param name="context">A name of the Profile Service invoking this method used for debugging purposes.</param>
		IAsyncResult IAccessControl.BeginInitLock(NodeSpecifier node, string context, AsyncCallback callback, object asyncState)
		{
			// The lock request carries InstanceId rather than the edit context reference.
			var message = new FunctionMessages.FdiDeviceModelInitLockRequestMessage(node, context, InstanceId);

			// Uses the non-generic BeginSignal, so EndInitLock has no response to inspect.
			return BeginSignal("FdiDeviceModel.IAccessControl.BeginInitLock", ExG.Ui.SyncAccessControl,
				message, callback, asyncState, false);
		}

		void IAccessControl.EndInitLock(IAsyncResult asyncResult)
		{
			EndSignal(asyncResult);
		}

		/// <summary>
		/// Releases the write access to a node.
		/// </summary>
		/// <param name="node">The Node of the Device Model locked in the step Lock of internal process <see cref="Fdi.DeviceAccess.IAccessControl">IAccessControl</see>.</param>
		IAsyncResult IAccessControl.BeginExitLock(NodeSpecifier node, AsyncCallback callback, object asyncState)
		{
			var message = new FunctionMessages.FdiDeviceModelExitLockRequestMessage(node, InstanceId);

			return BeginSignal<FunctionMessages.ExitResult>("FdiDeviceModel.IAccessControl.BeginExitLock", ExG.Ui.SyncAccessControl,
				message, callback, asyncState, false);
		}

		void IAccessControl.EndExitLock(IAsyncResult asyncResult)
		{
			// A failure reported inside the ExitResult is rethrown here, so EndExitLock throws it
			// to the caller.
			FunctionMessages.ExitResult response = EndSignal<FunctionMessages.ExitResult>(asyncResult);
			if (response.ExceptionOccured)
			{
				throw response.exception;
			}
		}

		#endregion


		#region IDeviceAccess Members

		/// <summary>
		/// All three facets return this same object.
		/// </summary>
		IAccessControl IDeviceAccess.AccessControl
		{
			get { return this; }
		}

		IDeviceModel IDeviceAccess.DeviceModel
		{
			get { return this; }
		}

		IDirectAccess IDeviceAccess.DirectAccess
		{
			get { return this; }
		}

		Version IDeviceAccess.Version
		{
			get { return Common.FdiTechnology.Version; }
		}

		bool IDeviceAccess.OnlineAccessAvailable
		{
			// Reflects the online flag fixed at construction.
			get { return this.IsOnline; }
		}

		#endregion



		#region IDeviceModel Members

		IAsyncResult IDeviceModel.BeginBrowse(NodeSpecifier nodeToBrowse, AsyncCallback callback, object asyncState)
		{
			// Browse, read and write requests carry EditContextReference, so they act on this edit
			// context's view of the device model.
			var message = new FunctionMessages.FdiDeviceModelBrowseRequestMessage(EditContextReference, nodeToBrowse);

			return BeginSignal<FdiList<BrowseResult>>("FdiDeviceModel.BeginBrowse", ExG.Ui.SyncDeviceModel,
				message, callback, asyncState, false);
		}

		void IDeviceModel.CancelBrowse(IAsyncResult asyncResult)
		{
			// Must be given the IAsyncResult returned by BeginBrowse, with the same response type
			// that began it.
			CancelSignal<FdiList<BrowseResult>>(asyncResult);
		}

		FdiList<BrowseResult> IDeviceModel.EndBrowse(IAsyncResult asyncResult)
		{
			return EndSignal<FdiList<BrowseResult>>(asyncResult);
		}

		IAsyncResult IDeviceModel.BeginRead(FdiList<ReadSpecifier> attributesToRead, bool returnInnerErrorInfo, uint maxAge,
			AsyncCallback callback, object asyncState)
		{
			var message = new FunctionMessages.FdiDeviceModelReadRequestMessage(EditContextReference, attributesToRead,
				returnInnerErrorInfo, maxAge);

			return BeginSignal<FdiList<ReadResult>>("FdiDeviceModel.BeginRead", ExG.Ui.SyncDeviceModel,
				message, callback, asyncState, false);
		}

		void IDeviceModel.CancelRead(IAsyncResult asyncResult)
		{
			CancelSignal<FdiList<ReadResult>>(asyncResult);
		}

		FdiList<ReadResult> IDeviceModel.EndRead(IAsyncResult asyncResult)
		{
			return EndSignal<FdiList<ReadResult>>(asyncResult);
		}

		IAsyncResult IDeviceModel.BeginWrite(FdiList<WriteSpecifier> variablesToWrite, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
		{
			var message = new FunctionMessages.FdiDeviceModelWriteRequestMessage(EditContextReference, variablesToWrite,
				returnInnerErrorInfo);

			return BeginSignal<FdiList<WriteResult>>("FdiDeviceModel.BeginWrite", ExG.Ui.SyncDeviceModel,
				message, callback, asyncState, false);
		}

		void IDeviceModel.CancelWrite(IAsyncResult asyncResult)
		{
			CancelSignal<FdiList<WriteResult>>(asyncResult);
		}

		FdiList<WriteResult> IDeviceModel.EndWrite(IAsyncResult asyncResult)
		{
			// The response is fetched before the flag is set, so a write whose EndSignal throws
			// leaves HasChanges as it was.
			var response = EndSignal<FdiList<WriteResult>>(asyncResult);

			// Marks the context changed and raises Changed even when single write results report
			// errors, because the per-item results are not inspected.
			SetHasChanges();

			return response;
		}

		#endregion


		#region IDeviceModel Subscription Members

		IAsyncResult IDeviceModel.BeginCreateSubscription(uint requestedUpdateRate, DataChangeCallback dataChangeCallback,
			AsyncCallback callback, object asyncState)
		{
			// A new id is built from the requested rate and sent with the request; the id actually
			// recorded is the one returned in the response.
			var subscriptionId = new SubscriptionId(requestedUpdateRate);
			var message = new FunctionMessages.FdiDeviceModelCreateSubscriptionRequestMessage(EditContextReference,
				requestedUpdateRate, subscriptionId);

			// The callback travels with the signal as intermediate data instead of in the message,
			// and EndCreateSubscription picks it up again.
			return BeginSignal<FunctionMessages.FdiDeviceModelBeginCreateSubscriptionMessageResult, DataChangeCallback>(
				"FdiDeviceModel.BeginCreateSubscription", ExG.Ui.SyncDeviceModelSubscriptions,
				message, dataChangeCallback, callback, asyncState, false);
		}

		SubscriptionId IDeviceModel.EndCreateSubscription(IAsyncResult asyncResult)
		{
			// Retrieved from the same async result the callback was attached to in
			// BeginCreateSubscription.
			var dataChangeCallback = GetIntermediateSignalData<DataChangeCallback>(asyncResult);

			var response = EndSignal<FunctionMessages.FdiDeviceModelBeginCreateSubscriptionMessageResult>(asyncResult);

			// Registration happens only after a successful response, so a failed create leaves no
			// entry. From here on, data change events for this id reach the callback.
			_SubscriptionDictionary.AddSubscription(response.SubscriptionId, dataChangeCallback);

			return response.SubscriptionId;
		}

		IAsyncResult IDeviceModel.BeginSubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd,
			bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
		{
			// Unlike browse and read, subscription requests carry the subscription id but not the
			// edit context reference.
			var message = new FunctionMessages.FdiDeviceModelSubscribeRequestMessage(
				subscriptionId, monitoredItemsToAdd, returnInnerErrorInfo);

			return BeginSignal<FdiList<SubscribeResult>>("FdiDeviceModel.BeginSubscribe", ExG.Ui.SyncDeviceModelSubscriptions,
				message, callback, asyncState, false);
		}

		FdiList<SubscribeResult> IDeviceModel.EndSubscribe(IAsyncResult asyncResult)
		{
			return EndSignal<FdiList<SubscribeResult>>(asyncResult);
		}

		IAsyncResult IDeviceModel.BeginUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds,
			AsyncCallback callback, object asyncState)
		{
			// A null id is answered locally without a message, with one Good result per requested
			// item: three item ids give a list of three Good results.
			if (subscriptionId == null)
			{
				return Start("FdiDeviceModel.BeginUnsubscribe", ExG.Ui.SyncDeviceModelSubscriptions,
					context =>
					{
						var response = new FdiList<UnsubscribeResult>();

						response.AddRange(monitoredItemIds.Select(i => new UnsubscribeResult(StatusCode.Good)));

						return response;
					},
					callback, asyncState);
			}


			var message = new FunctionMessages.FdiDeviceModelUnsubscribeRequestMessage(subscriptionId, monitoredItemIds);

			return BeginSignal<FdiList<UnsubscribeResult>>("FdiDeviceModel.BeginUnsubscribe", ExG.Ui.SyncDeviceModelSubscriptions,
				message, callback, asyncState, false);
		}

		FdiList<UnsubscribeResult> IDeviceModel.EndUnsubscribe(IAsyncResult asyncResult)
		{
			// A result that is a DtmOperation is ended directly with DtmOperation.End; every other
			// result goes through EndSignal.
			if (asyncResult is DtmOperation)
			{
				return DtmOperation<FdiList<UnsubscribeResult>>.End(asyncResult);
			}

			return EndSignal<FdiList<UnsubscribeResult>>(asyncResult);
		}

		IAsyncResult IDeviceModel.BeginDeleteSubscription(SubscriptionId subscriptionId, AsyncCallback callback, object asyncState)
		{
			// A null id needs no request; an empty local operation completes the call.
			if (subscriptionId == null)
			{
				return Start("FdiDeviceModel.BeginDeleteSubscription", ExG.Ui.SyncDeviceModelSubscriptions,
					context =>
					{
						// do nothing...
					},
					callback, asyncState);
			}


			var message = new FunctionMessages.FdiDeviceModelDeleteSubscriptionRequestMessage(subscriptionId);

			return BeginSignal<FunctionMessages.FdiDeviceModelBeginDeleteSubscriptionMessageResult>(
				"FdiDeviceModel.BeginDeleteSubscription", ExG.Ui.SyncDeviceModelSubscriptions,
				message, callback, asyncState, false);
		}

		void IDeviceModel.EndDeleteSubscription(IAsyncResult asyncResult)
		{
			// Same split as EndUnsubscribe: a DtmOperation is ended directly, and a signal result
			// removes the subscription.
			if (asyncResult is DtmOperation)
			{
				DtmOperation.End(asyncResult);
				return;
			}

			var response = EndSignal<FunctionMessages.FdiDeviceModelBeginDeleteSubscriptionMessageResult>(asyncResult);

			// Removes the callback under the id from the response. Later data change events for
			// that id fall through to the device access context, if one exists.
			_SubscriptionDictionary.RemoveSubscription(response.SubscriptionId);
		}

		#endregion


		#region IDirectAccess Members

		IAsyncResult IDirectAccess.BeginInitDirectAccess(string context, AsyncCallback callback, object asyncState)
		{
			// The context string is sent as is; failures come back inside InitResult and are
			// rethrown by EndInitDirectAccess.
			var message = new FunctionMessages.FdiDeviceModelInitDirectAccessRequestMessage(context);

			return BeginSignal<FunctionMessages.InitResult>("FdiDeviceModel.IDirectAccess.BeginInitDirectAccess",
				ExG.Ui.Exec, message, callback, asyncState, false);
		}

		void IDirectAccess.EndInitDirectAccess(IAsyncResult asyncResult)
		{
			FunctionMessages.InitResult initResult = EndSignal<FunctionMessages.InitResult>(asyncResult);
			if (initResult.ExceptionOccured)
			{
				throw initResult.exception;
			}
		}

		IAsyncResult IDirectAccess.BeginTransfer(string sendData, AsyncCallback callback, object asyncState)
		{
			var message = new FunctionMessages.FdiDeviceModelTransferRequestMessage(sendData);

			return BeginSignal<FunctionMessages.TransferResult>("FdiDeviceModel.IDirectAccess.BeginTransfer", ExG.Ui.SyncDirectAccess,
				message, callback, asyncState, false);
		}

		string IDirectAccess.EndTransfer(IAsyncResult asyncResult)
		{
			// The transfer result string is returned only when the response carries no exception.
			FunctionMessages.TransferResult transferResult = EndSignal<FunctionMessages.TransferResult>(asyncResult);
			if (transferResult.ExceptionOccured)
			{
				throw transferResult.exception;
			}
			return transferResult.result;
		}

		IAsyncResult IDirectAccess.BeginExitDirectAccess(bool invalidateCache, AsyncCallback callback, object asyncState)
		{
			var message = new FunctionMessages.FdiDeviceModelExitDirectAccessRequestMessage(invalidateCache);

			return BeginSignal<FunctionMessages.ExitResult>("FdiDeviceModel.IDirectAccess.BeginExitDirectAccess",
				ExG.Ui.SyncDirectAccess, message, callback, asyncState, false);
		}

		void IDirectAccess.EndExitDirectAccess(IAsyncResult asyncResult)
		{
			FunctionMessages.ExitResult exitResult = EndSignal<FunctionMessages.ExitResult>(asyncResult);
			if (exitResult.ExceptionOccured)
			{
				throw exitResult.exception;
			}
		}

		#endregion


		#region PendingAction
		/// <summary>
		/// Runs a device action as a manual operation. The invoke signal is followed by a commit on
		/// success or a revert on failure, and a continuation then reports the outcome to the
		/// pending action and removes it. The info is added to _InvokedActions first, so builtin
		/// requests arriving during execution can find it by invoke id.
		/// </summary>
		public void ExecuteAction(NodeSpecifier node, IPendingAction pendingAction, int functionId)
		{
			var invokeActionInfo = new InvokeActionInfo(node, pendingAction, functionId);
			_InvokedActions.Add(invokeActionInfo);

			// Context is assigned from the return value, and the abort handler below is attached
			// only afterwards, so abort requests find it set.
			invokeActionInfo.Context = StartManual(
				$"Fdi-DD-Method.UI.InvokeAction[{invokeActionInfo}]", ExG.Ui.SyncDeviceModelActions,
				(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken) =>
				{
					Logger.LogInfo("Fdi-DD-Method.UI.InvokeAction", "--> Execute IEditContext.InvokeAction{0}].", invokeActionInfo);

					// The invoke callback ends the signal and then chooses between revert and
					// commit. The outer operation completes only from inside the revert or commit
					// callback.
					var invokeActionSignal = BeginInvokeAction(invokeActionInfo, handle =>
					{
						Exception executionException = null;

						try
						{
							EndInvokeAction(handle);
						}
						catch (Exception exc)
						{
							executionException = exc;
						}

						// A cancel request overrides success: even if EndInvokeAction returned
						// normally, the action is treated as failed and reverted, and any earlier
						// error becomes the inner exception.
						if (cancellationToken.IsCancellationRequested)
						{
							executionException = new FdtOperationCancelledException("The action execution is cancelled by user.".Loc(Alize), executionException);
						}

						if (executionException != null)
						{
							// The edit is reverted first, and the execution error is set
							// afterwards whether or not the revert succeeded; a revert failure is
							// only logged.
							BeginRevert(
								handleRevert =>
								{
									try
									{
										EndRevert(handleRevert);
									}
									catch (Exception exc)
									{
										Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, "### Execute IEditContext.InvokeAction{0}]. Failed to revert edit context.", invokeActionInfo);
									}

									context.SetException(executionException);
								},
								null);
						}
						else
						{
							// On a commit failure the operation fails with an
							// InvalidOperationException wrapping it. The pending action is then
							// told the action failed even though the device action itself
							// succeeded.
							BeginCommit(
								handleCommit =>
								{
									try
									{
										EndCommit(handleCommit);
										context.SetCompletedWithStateWorkaround();
									}
									catch (Exception exc)
									{
										Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, "### Execute IEditContext.InvokeAction{0}]. Failed to commit edit context.", invokeActionInfo);
										context.SetException(new InvalidOperationException("The action execution is failed to commit changes.".Loc(Alize), exc));
									}
								},
								null);
						}
					}, null);

					// Registers what cancelling the manual operation does: cancel the running
					// invoke signal, wrapped in IgnoreAndLogCancelException under the operation's
					// name.
					cancellationToken.SetCancelNotificationAction(() =>
					{
						IgnoreAndLogCancelException(((DtmOperation)invokeActionInfo.Context).Name, () =>
						{
							CancelInvokeAction(invokeActionSignal);
						});
					});
				},
				null, null,
				(ManualDtmOperation operation) =>
				{
					// The continuation runs after the manual operation ends and is where the
					// pending action learns the result.
					operation.ContinueWith((DtmOperation previous, DtmOperationContext context) =>
					{
						// A successful result finishes the pending action with true; an exception
						// finishes it with false.
						if (previous.TryGetResult(out Exception executionException))
						{
							PendingActionFinishExecution(invokeActionInfo, true);
						}
						else
						{
							// Cancellation is not shown to the user as an error. Other failures
							// are logged and their message is displayed before finishing.
							if (!(executionException is FdtOperationCancelledException))
							{
								Logger.LogError("Fdi-DD-Method.UI.InvokeAction", executionException, "### Execute IEditContext.InvokeAction{0}].", invokeActionInfo);
								PendingActionShowError(invokeActionInfo, executionException.Message);
							}

							PendingActionFinishExecution(invokeActionInfo, false);
						}

						Logger.LogInfo("Fdi-DD-Method.UI.InvokeAction", "<-- Execute IEditContext.InvokeAction{0}].", invokeActionInfo);
					});
				},
				null, null, true);

			// If attaching the handler throws, the error is only logged, and the already started
			// action keeps running without abort support.
			try
			{
				pendingAction.AbortRequestedByUser += OnPendingActionAbortRequestedByUser;
			}
			catch (Exception exc)
			{
				Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, "Failed to add PendingAction.AbortRequestedByUser event handler. Action: {0}", invokeActionInfo);
			}
		}

		/// <summary>
		/// Handles a builtin request raised by a running action. It forwards the request to the
		/// pending action's UI in a separate manual operation and sends the UI's answer back in a
		/// builtin completion message carrying the transaction id. The event's own operation is
		/// completed at the end, without waiting for the UI.
		/// </summary>
		public void OnBuiltinRequestEventMessage(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
		{
			var response = (FunctionMessages.FdiDeviceModelBuiltinRequestEventMessage)message;


			var args = response.BuiltinArgs;
			InvokeActionInfo invokeActionInfo;
			// A request whose invoke action id is no longer in _InvokedActions, for example after
			// the action finished, is acknowledged and dropped.
			if (!_InvokedActions.TryGetValue(args.InvokeActionId, out invokeActionInfo))
			{
				// Ignore response due to missing pending invoke action
				context.SetCompletedWithStateWorkaround();
				return;
			}


			// <HandleActionRequest> : Send UI request & Send DD/DTM response.
			{
				Logger.LogInfo("Fdi-DD-Method.UI.InvokeAction", $"--> PendingActionWindow.<HandleActionRequest> : InvokeActionId={args.InvokeActionId}; TransactionId={args.TransactionId}; Request={args.Request}");


				// The operation name combines invoke id, transaction id and request, so different
				// requests of one action get distinct names.
				var fdiBuiltinCompletionOperationId = $"Fdi-DD-Method.UI.InvokeAction.HandleActionRequest[{args.InvokeActionId}-{args.TransactionId}-{args.Request}]";

				// PendingAction.HandleActionRequest
				StartManual(fdiBuiltinCompletionOperationId, ExG.Ui.Exec,
					(ManualDtmOperation builtinContext) =>
					{
						var pendingActionWindow = invokeActionInfo.PendingAction;


						// The UI is given the online or offline context that matches this edit
						// context.
						var viewmodeFactory = IsOnline ? Fdi.Dtm.Ui.Context.Online : Fdi.Dtm.Ui.Context.Offline;

						pendingActionWindow.BeginHandleActionRequest(args.Request,
							this, TraceEventTypes.Verbose, viewmodeFactory, null,

							asyncResult =>
							{
								// UI Request completion, sending DD/DTM response

								string builtinResponseValue = string.Empty;
								string builtinFailReason = string.Empty;
								// Exactly one of value and fail reason is filled from the outcome.
								// A cancelled UI request is logged as info and any other failure
								// as an error, and in every case a response is still sent.
								try
								{
									builtinResponseValue = pendingActionWindow.EndHandleActionRequest(asyncResult);
								}
								catch (OperationCanceledException exc)
								{
									builtinFailReason = exc.Message;
									Logger.LogInfo("Fdi-DD-Method.UI.InvokeAction", $"### PendingActionWindow.<HandleActionRequest>.Cancelled : InvokeActionId={args.InvokeActionId}; TransactionId={args.TransactionId}; Request={args.Request}");
								}
								catch (Exception exc)
								{
									builtinFailReason = exc.Message;
									Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, $"### PendingActionWindow.<HandleActionRequest> : InvokeActionId={args.InvokeActionId}; TransactionId={args.TransactionId}; Request={args.Request}");
								}


								var actionResponse = new ActionResponse(builtinResponseValue, builtinFailReason, null);
								// The transaction id ties this answer to the request that raised
								// it.
								var completionMessage = new FunctionMessages.FdiDeviceModelBuiltinCompletionRequestMessage(args.TransactionId, actionResponse);


								var fdiBuiltinCompletionOperationIdResponse = $"{fdiBuiltinCompletionOperationId}.SendResponse";

								// PendingAction.HandleActionRequest.ActionResponse
								BeginSignal(fdiBuiltinCompletionOperationIdResponse, ExG.Ui.Exec,
									completionMessage,
									handleResponse =>
									{
										try
										{
											EndSignal(handleResponse);
										}
										catch (Exception exc)
										{
											Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, $"### PendingActionWindow.<HandleActionRequest>.SendResponse : InvokeActionId={args.InvokeActionId}; TransactionId={args.TransactionId}; Request={args.Request}");
										}
										finally
										{
											Logger.LogInfo("Fdi-DD-Method.UI.InvokeAction", $"<-- PendingActionWindow.<HandleActionRequest> : InvokeActionId={args.InvokeActionId}; TransactionId={args.TransactionId}; Request={args.Request}");
											// builtinContext is completed in finally, so the UI
											// operation ends even when sending the response fails.
											builtinContext.SetCompletedWithStateWorkaround();
										}
									},
									null, false);
							}, null);
					},
					null, null, null, null, null, true);
			}

			// Completes the event operation right away; the UI request and the response continue
			// in the operation started above.
			context.SetCompletedWithStateWorkaround();
		}

		protected IAsyncResult BeginInvokeAction(InvokeActionInfo invokeActionInfo, AsyncCallback callback, object asyncState)
		{
			// The request carries function id, invoke id, edit context reference and node, all
			// taken from the action info.
			var message = new FunctionMessages.FdiDeviceModelInvokeActionRequestMessage(invokeActionInfo.FunctionId,
				invokeActionInfo.InvokeId, EditContextReference, invokeActionInfo.Node);

			return BeginSignal<DataValue>("FdiDeviceModel.BeginInvokeAction", ExG.Ui.Exec,
				message, callback, asyncState, true);
		}

		protected void CancelInvokeAction(IAsyncResult asyncResult)
		{
			CancelSignal<DataValue>(asyncResult);
		}

		protected DataValue EndInvokeAction(IAsyncResult asyncResult)
		{
			return EndSignal<DataValue>(asyncResult);
		}

		/// <summary>
		/// Cleans up a finished action in a fixed order: detach the abort handler, report the
		/// result, then drop the action from _InvokedActions. Each call to the pending action is
		/// guarded, so a throwing implementation cannot prevent the removal.
		/// </summary>
		private void PendingActionFinishExecution(
			InvokeActionInfo invokeActionInfo,
			bool executionResult)
		{
			try
			{
				invokeActionInfo.PendingAction.AbortRequestedByUser -= OnPendingActionAbortRequestedByUser;
			}
			catch (Exception exc)
			{
				Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, "Failed to remove PendingAction.AbortRequestedByUser event handler. Action: {0}", invokeActionInfo);
			}

			try
			{
				invokeActionInfo.PendingAction.ActionExecutionFinished(executionResult);
			}
			catch (Exception exc)
			{
				Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, "Failed to execute PendingAction.ActionExecutionFinished({0}) action. Action: {1}", executionResult, invokeActionInfo);
			}

			_InvokedActions.Remove(invokeActionInfo);
		}

		/// <summary>
		/// Maps an abort from the pending action back to its entry and cancels the manual operation
		/// started in ExecuteAction. That operation's cancellation token carries the notification
		/// registered there to cancel the invoke signal.
		/// </summary>
		private void OnPendingActionAbortRequestedByUser(object sender, EventArgs e)
		{
			// Senders that are not an IPendingAction are ignored without logging.
			if (sender is IPendingAction pendingAction)
			{
				InvokeActionInfo action;
				if (_InvokedActions.TryGetValue(pendingAction, out action))
				{
					if (action.Context == null)
					{
						Logger.LogError("Fdi-DD-Method.UI.InvokeAction", "Cannot CancelInvokeAction due to missing InvokeActionInfo.Context. AbortRequestedByUser for action: {0}", action);
					}
					else
					{
						try
						{
							DtmOperation.Cancel(action.Context);
						}
						catch (Exception exc)
						{
							Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, "Cancellation failed. AbortRequestedByUser for action: {0}", action);
						}
					}
				}
				else
				{
					Logger.LogError("Fdi-DD-Method.UI.InvokeAction", "Cannot CancelInvokeAction due to missing InvokeActionInfo.");
				}
			}
		}

		private void PendingActionShowError(InvokeActionInfo invokeActionInfo, string errorMessage)
		{
			try
			{
				// End is called right after Begin, so a failure of either call surfaces here and
				// is only logged.
				var showErrorSignal = invokeActionInfo.PendingAction.BeginShowError(errorMessage, null, null);
				invokeActionInfo.PendingAction.EndShowError(showErrorSignal);
			}
			catch (Exception exc)
			{
				Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, "The PendingAction.BeginShowError failed. Action: {0}", invokeActionInfo);
			}
		}

		#endregion



		/// <summary>
		/// Top-level context: a new reference is created under the online or offline parameters.
		/// </summary>
		public EditContext(IGuiEnvironment env, bool isOnline)
			: this(env, isOnline, null, false, null)
		{
		}

		/// <summary>
		/// Nested context: the online state and parent reference come from the parent, which gets
		/// this object as its nested context.
		/// </summary>
		public EditContext(IGuiEnvironment env, EditContext parentEditContext)
			: this(env, false, parentEditContext, true, null)
		{
		}

		/// <summary>
		/// Wraps an existing reference without creating a new one; the context is online when the
		/// reference's type is Online.
		/// </summary>
		internal EditContext(IGuiEnvironment env, EditContextReference editContext)
			: this(env, editContext.EditContextType == EditContextType.Online, null, false, editContext)
		{
		}

		private EditContext(IGuiEnvironment env, bool isOnline, EditContext parentEditContext, bool parentEditContextSpecified, EditContextReference editContextReference)
			: base(env)
		{
			EditContextReference editContextParameters;

			// parentEditContextSpecified separates the nesting constructor, where a null parent is
			// an error, from the others, which always pass a null parent.
			if (parentEditContextSpecified)
			{
				if (parentEditContext == null)
					throw new ArgumentNullException(nameof(parentEditContext));
				// The parent tracks only one nested context, so a second child replaces the
				// parent's link to the first.
				parentEditContext._NestedEditContext = this;

				IsOnline = parentEditContext.IsOnline;
				editContextParameters = parentEditContext.EditContextReference;
			}
			else
			{
				IsOnline = isOnline;
				editContextParameters = isOnline ? EditContextReference.OnlineParameters : EditContextReference.OfflineParameters;
			}


			_HasChanges = false;

			_Closing = 0;
			_Closed = new CompletedEvent(false);

			_InvokedActions = new InvokeActionInfoCollection();

			_SubscriptionDictionary = new SubscriptionDictionary<DataChangeCallback>();


			_ParentEditContext = parentEditContext;
			_NestedEditContext = null;
			_DeviceAccessEditContext = null;

			// A given reference is used as is. Otherwise a new one is requested under
			// editContextParameters, with Begin and End called back to back, so the constructor
			// itself makes a device model call.
			if (editContextReference != null)
			{
				_EditContextReference = editContextReference;
			}
			else
			{
				_EditContextReference = CreateEditContextReference(editContextParameters);
			}
		}



		#region IEditContext Members

		/// <summary>
		/// IEditContext exposes this same object as device model and access control, as
		/// IDeviceAccess does.
		/// </summary>
		Fdi.DeviceAccess.IDeviceModel Fdi.Ui.IEditContext.DeviceModel => this;

		IAccessControl Fdi.Ui.IEditContext.AccessControl => this;

		#endregion



		public IAsyncResult BeginCommit(AsyncCallback asyncCallback, object asyncState)
		{
			// Commit and revert send the same message type; true asks for a commit, and
			// BeginRevert sends false.
			var message = new FunctionMessages.FdiDeviceModelCommitEditContextRequestMessage(EditContextReference, true);

			return BeginSignal<EditContextCommitResult>("BeginCommit", ExG.Ui.SyncDeviceModel,
				message, asyncCallback, asyncState, false);
		}

		public void EndCommit(IAsyncResult asyncResult)
		{
			var response = EndSignal<EditContextCommitResult>(asyncResult);
			// Only a Good result code counts as success. Any other code throws
			// CommitFailedException listing the failed parameters.
			if (response.ResultCode == StatusCode.Good)
			{
				SetHasChanges(false);
				// A successful commit clears this context's flag and sets the parent's, raising
				// Changed on both.
				_ParentEditContext?.SetHasChanges();

				return;
			}

			throw new CommitFailedException(response.FailedParameters, Alize);
		}

		/// <summary>
		/// Runs the action in the nested context with that context's function id, so its commit or
		/// revert applies there, and a successful commit marks this context changed. Without a
		/// nested context, or when a dynamic action's window is closing, the pending action is
		/// finished with false at once.
		/// </summary>
		void Fdi.Ui.IEditContext.InvokeAction(NodeSpecifier node, IPendingAction pendingAction)
		{
			if (_NestedEditContext != null)
			{
				if (_NestedEditContext.FunctionId.IsDynamicAction() &&
					IoC.GetInstance<ViewModel.IGuiFunctionViewModel>().IsClosing)
				{
					Logger.LogError("Fdi-DD-Method.UI.InvokeAction", "The IEditContext.InvokeAction[Node={0}] failed due to closing of parent window.", node.NodePath);

					try
					{
						pendingAction.ActionExecutionFinished(false);
					}
					catch (Exception exc)
					{
						Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, "The ActionExecutionFinished(false) call of the IEditContext.InvokeAction[Node={0}] failed.", node.NodePath);
					}

					return;
				}

				Logger.LogInfo("Fdi-DD-Method.UI.InvokeAction", "Invoke IEditContext.InvokeAction[Node={0}].", node.NodePath);

				_NestedEditContext.ExecuteAction(node, pendingAction, _NestedEditContext.FunctionId);
			}
			else
			{
				Logger.LogError("Fdi-DD-Method.UI.InvokeAction", "The IEditContext.InvokeAction[Node={0}] failed due to missing nested PendingActionDialog.", node.NodePath);

				try
				{
					pendingAction.ActionExecutionFinished(false);
				}
				catch (Exception exc)
				{
					Logger.LogError("Fdi-DD-Method.UI.InvokeAction", exc, "The ActionExecutionFinished(false) call of the IEditContext.InvokeAction[Node={0}] failed.", node.NodePath);
				}
			}
		}

		void Fdi.Ui.IEditContext.UiClosed()
		{
		}



		public EditContextReference EditContextReference => _EditContextReference;

		/// <summary>
		/// Null for a context created without a parent.
		/// </summary>
		public EditContextReference ParentEditContextReference => _ParentEditContext?.EditContextReference;



		/// <summary>
		/// The device access of a separate edit context with the same online state, created on first use.
		/// </summary>
		public IDeviceAccess DeviceAccess
		{
			get
			{
				// Created on first access only. It is built from the shared online or offline
				// parameter reference through the internal constructor, so no new reference is
				// requested, and its online state comes from that reference's type.
				if (_DeviceAccessEditContext == null)
				{
					_DeviceAccessEditContext = new EditContext(Env, IsOnline ?
						EditContextReference.OnlineParameters : EditContextReference.OfflineParameters);
				}

				return _DeviceAccessEditContext;
			}
		}

		/// <summary>
		/// Specifies a type of a created EditContext - online or offline.
		/// </summary>
		public bool IsOnline { get; private set; }

		public bool HasChanges => _HasChanges;

		/// <summary>
		/// Occurs after an edit context is changed.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// True once EndClose has run.
		/// </summary>
		public bool IsClosed => _Closed.IsCompleted;



		#region internals

		/// <summary>
		/// Sends the parent reference and InstanceId; EndCreateEditContextReference builds the new
		/// reference from the returned id and type.
		/// </summary>
		public IAsyncResult BeginCreateEditContextReference(EditContextReference parentEditContextReference, AsyncCallback callback, object asyncState)
		{
			var message = new FunctionMessages.FdiDeviceModelCreateEditContextRequestMessage(parentEditContextReference, InstanceId);

			return BeginSignal<FunctionMessages.FdiDeviceModelBeginCreateEditContextMessageResult>("BeginCreateEditContextReference", ExG.Ui.Exec,
				message, callback, asyncState, false);
		}

		public EditContextReference EndCreateEditContextReference(IAsyncResult asyncResult)
		{
			var response = EndSignal<FunctionMessages.FdiDeviceModelBeginCreateEditContextMessageResult>(asyncResult);

			return new EditContextReference(response.EditContextId, response.EditContextType);
		}

		/// <summary>
		/// Used by the constructor; End is called directly after Begin, with no callback.
		/// </summary>
		private EditContextReference CreateEditContextReference(EditContextReference parentEditContextReference)
		{
			var asyncResult = BeginCreateEditContextReference(parentEditContextReference, null, null);
			return EndCreateEditContextReference(asyncResult);
		}

		public IAsyncResult BeginRevert(AsyncCallback asyncCallback, object asyncState)
		{
			var message = new FunctionMessages.FdiDeviceModelCommitEditContextRequestMessage(EditContextReference, false);

			return BeginSignal<EditContextCommitResult>("BeginRevert", ExG.Ui.SyncDeviceModel,
				message, asyncCallback, asyncState, false);
		}

		public void EndRevert(IAsyncResult asyncResult)
		{
			var response = EndSignal<EditContextCommitResult>(asyncResult);
			// As with commit, only Good succeeds. A successful revert clears the flag but, unlike
			// EndCommit, leaves the parent's flag alone.
			if (response.ResultCode == StatusCode.Good)
			{
				SetHasChanges(false);
				return;
			}

			throw new RevertFailedException(response.FailedParameters, Alize);
		}

		public IAsyncResult BeginClose(AsyncCallback asyncCallback, object asyncState)
		{
			// Switches _Closing from 0 to 1; once it is 1, further calls leave it as it is.
			Interlocked.CompareExchange(ref _Closing, 1, 0);

			StartManual("WaitSubscriptionAreRemoved", ExG.Ui.SyncDeviceModel,
				(ManualDtmOperation context) =>
				{
				},
				null, null, null, null, null, false);

			// The close request names this context by its reference.
			var message = new FunctionMessages.FdiDeviceModelCloseEditContextRequestMessage(EditContextReference);

			return BeginSignal("BeginClose", ExG.Ui.SyncDeviceModel,
				message, asyncCallback, asyncState, false);
		}

		public void EndClose(IAsyncResult asyncResult)
		{
			// If the close signal fails, the exception leaves here before any local state is
			// touched, so the context stays marked open and linked to its parent.
			EndSignal(asyncResult);

			if (_ParentEditContext != null)
			{
				// Unlinks from the parent, so the parent's InvokeAction no longer routes actions
				// here.
				_ParentEditContext._NestedEditContext = null;
			}

			// Subscribers are dropped before the flag is reset, so the reset below raises no
			// Changed event.
			Changed = null;

			SetHasChanges(false);
			// Marked closed last, so IsClosed turns true only after the cleanup above.
			_Closed.SetCompleted();
		}

		/// <summary>
		/// Routes a data change event to the callback registered for its subscription id. Unknown
		/// ids go to the device access context, if it was created, with a null operation context,
		/// which is why completion uses a null-conditional call.
		/// </summary>
		public void OnDataChangedCallbackEventMessage(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
		{
			var response = (FunctionMessages.FdiDeviceModelDataChangeCallbackEventMessage)message;

			DataChangeCallback dataChangeCallback;
			if (_SubscriptionDictionary.TryGetSubscriptionCallback(response.SubscriptionId, out dataChangeCallback))
			{
				dataChangeCallback(response.SubscriptionId, response.Values);
			}
			else
			{
				_DeviceAccessEditContext?.OnDataChangedCallbackEventMessage(message, null, cancellationToken);
			}


			context?.SetCompletedWithStateWorkaround();
		}

		#endregion

		#region helper

		/// <summary>
		/// Every call raises Changed, even when the value stays the same; with no argument it marks
		/// the context changed.
		/// </summary>
		internal void SetHasChanges(bool hasChanges = true)
		{
			_HasChanges = hasChanges;
			Changed?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
