/*
 * Wraps the inherited DtmUiMessaging: it re-raises that object's transaction and DTM-specific
 * events as its own and forwards most outgoing requests to it. GUI function registration,
 * unregistration, identification and embedded activation requests are intercepted and answered
 * locally, partly with help from the lazily resolved EmbeddedFunctionManager. For a forwarded
 * batch, the locally produced responses come first in the result, followed by the inner responses.
 * The event subscriptions made in the constructor stay in place until Release removes them and
 * clears this object's own subscribers before the base release.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.FunctionManagement.Messages.DialogueRequest.EmbeddedWindowManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages.EmbeddedWindowManagement;
using ZenbeFen.FdiDtm.UserInterface.Messages.EmbeddedWindowManagement;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Frame.Storage;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    class HostDtmUiMessaging : GuiServiceComponent, IDtmUiMessaging
	{
		/// <summary>
		/// Subscribes to the inner messaging's events, so the inner object holds references to this
		/// instance until Release unsubscribes.
		/// </summary>
		public HostDtmUiMessaging([Inject] IGuiEnvironment env,[Inject] Lazy<EmbeddedFunctionManager> embeddedFunctionManager)
            : base(env)
        {
            this._EmbeddedFunctionManager = embeddedFunctionManager;
			this.DtmUiMessaging.DtmSpecificEventOccured += this.OnDtmSpecificEventOccured;
			this.DtmUiMessaging.TransactionClosed += this.OnTransactionClosed;
			this.DtmUiMessaging.TransactionStarted += this.OnTransactionStarted;
			this.DtmUiMessaging.TransactionCommitted += this.OnTransactionCommitted;
		}

        /// <summary>
        /// Lazy defers resolving the manager until an activation or a completed unregistration
        /// first needs it.
        /// </summary>
        private readonly Lazy<EmbeddedFunctionManager>
            _EmbeddedFunctionManager;

        private EmbeddedFunctionManager EmbeddedFunctionManager
        {
            get
            {
                return this._EmbeddedFunctionManager.Value;
            }
        }

        public DtmMessageTypes UiMessageTypes
		{
			get
			{
				return this.DtmUiMessaging.UiMessageTypes;
			}
		}

		public event TransactionStartedEventHandler TransactionStarted;
		
		public event TransactionCommittedEventHandler TransactionCommitted;

		public event TransactionClosedEventHandler TransactionClosed;

		public event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;

		/// <summary>
		/// Each handler relays the inner event unchanged; the null-conditional invoke makes an
		/// event with no subscribers a no-op.
		/// </summary>
		private void OnTransactionCommitted(FdtList<DataSubsetInfo> subsetsChanged)
		{
			this.TransactionCommitted?.Invoke(subsetsChanged);
		}

		private void OnTransactionStarted()
		{
			this.TransactionStarted?.Invoke();
		}

		private void OnTransactionClosed()
		{
			this.TransactionClosed?.Invoke();
		}

		private void OnDtmSpecificEventOccured(FdtList<DtmEventMessage> eventMessages)
		{
			this.DtmSpecificEventOccured?.Invoke(eventMessages);
		}

		public IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState)
		{
			const string OperationName = "Embedded" + nameof(HostDtmUiMessaging) + "." + nameof(BeginSendMessages);
            // Runs on the UI thread type when the batch contains a builtin completion or invoke
            // action request, otherwise the thread type is left null.
            return this.StartManual<FdtList<DtmResponseMessage>>(
                OperationName,
                ExG.Ui.Exec,
                (context, cancellationToken) =>
                {
                    // For example, a batch of a registration for id1 plus one other request X
                    // forwards an embedded registration for id1 and X, while the registration
                    // response is held here and later placed before the responses to the forwarded
                    // requests.
                    var newRequests = new FdtList<DtmRequestMessage>();
                    var responseMessages = new FdtList<DtmResponseMessage>();

                    // Guid.Empty means no unregistration was seen; with several unregistrations
                    // only the last invoke id is kept.
                    var unregisteredInvokeId = Guid.Empty;

                    var embeddedWindowServiceIsWanted = false;

					foreach (var request in requests)
                    {
                        switch (request)
                        {
                            case GuiFunctionRegistrationRequestMessage grr:
                                newRequests.Add(new EmbeddedGuiFunctionRegistrationRequestMessage(grr.FunctionId, grr.InvokeId));

                                responseMessages.Add(new GuiFunctionRegistrationResponseMessage());

								break;
                            case GuiFunctionUnregistrationRequestMessage gur:
                                unregisteredInvokeId = gur.InvokeId;
                                newRequests.Add(new EmbeddedGuiFunctionUnregistrationRequestMessage(gur.FunctionId, gur.InvokeId));

                                responseMessages.Add(new GuiFunctionUnregistrationResponseMessage());
                                break;
                            // Identification is answered locally and adds nothing to the forwarded
                            // batch.
                            case GuiFunctionIdentificationRequestMessage _:

                                responseMessages.Add(new GuiFunctionIdentificationResponseMessage());
                                break;
                            // Activation goes straight to the embedded function manager; an
                            // exception is reported through the operation context instead of being
                            // thrown.
                            case EmbeddedGuiFunctionActivateRequestMessage ar:
                                try
                                {
                                    this.EmbeddedFunctionManager.ActivateFunction(ar.InvokeId, false);
                                    responseMessages.Add(FdiDeviceModelSignalResponseMessage.Empty);
                                }
                                catch (Exception ex)
                                {
                                    context.SetException(ex);
                                }
                                embeddedWindowServiceIsWanted = true;
								break;
                            default:
                                newRequests.Add(request);
                                break;
                        }
                    }

                    // Any activation request makes the whole batch finish with the local
                    // responses, and the collected forwarded requests are then not sent.
                    if (embeddedWindowServiceIsWanted)
                    {
						context.SetResult(responseMessages);
						return;
					}

                    // The completion callback runs when the inner operation ends and builds the
                    // final result from both sources.
                    var messageHandle = this.DtmUiMessaging.BeginSendMessages(newRequests, progress, handle =>
                    {
                        var mergedResponses = new FdtList<DtmResponseMessage>();

                        mergedResponses.AddRange(responseMessages);

                        try
                        {
                            var hostDtmUiMessagingResponses = this.DtmUiMessaging.EndSendMessages(handle);
                            mergedResponses.AddRange(hostDtmUiMessagingResponses);

                            // The embedded function is marked closed only after the inner end
                            // succeeds; if EndSendMessages throws, the exception goes to the
                            // context and the close is skipped.
                            if (unregisteredInvokeId != Guid.Empty)
                            {
                                this.EmbeddedFunctionManager.EmbeddedFunctionClosed(unregisteredInvokeId);
                            }

                            context.SetResult(mergedResponses);
                        }
                        catch (Exception e)
                        {
                            context.SetException(e);
                        }
                    }, asyncState);

                    // Cancelling this operation notifies using the inner message handle, so the
                    // forwarded batch is what gets the cancel notification.
                    cancellationToken.SetCancelNotificationAction(
                        () => this.SignalCancelNotificationHandler(OperationName, messageHandle));
                },
                callback,
                asyncState,
                threadType: requests.Contains(typeof(FdiDeviceModelBuiltinCompletionRequestMessage),
                    typeof(FdiDeviceModelInvokeActionRequestMessage)) ? DtmOperationThreadType.UI : (DtmOperationThreadType?)null);
        }

		/// <summary>
		/// Cancel and End both expect the IAsyncResult returned by BeginSendMessages, since they
		/// act on the operation created by StartManual.
		/// </summary>
		public void CancelSendMessages(IAsyncResult asyncResult)
		{
            DtmOperation.Cancel(asyncResult);
		}

		public FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult)
		{
			return DtmOperation<FdtList<DtmResponseMessage>>.End(asyncResult);
		}

		/// <summary>
		/// Unsubscribes from the inner events in the same set the constructor added, then drops
		/// this object's own subscribers so they are no longer referenced after release.
		/// </summary>
		public override void Release()
		{
			this.DtmUiMessaging.DtmSpecificEventOccured -= this.OnDtmSpecificEventOccured;
			this.DtmUiMessaging.TransactionClosed -= this.OnTransactionClosed;
			this.DtmUiMessaging.TransactionStarted -= this.OnTransactionStarted;
			this.DtmUiMessaging.TransactionCommitted -= this.OnTransactionCommitted;
			this.TransactionStarted = null;
			this.TransactionCommitted = null;
			this.TransactionClosed = null;
			this.DtmSpecificEventOccured = null;
			base.Release();
		}
	}
}
