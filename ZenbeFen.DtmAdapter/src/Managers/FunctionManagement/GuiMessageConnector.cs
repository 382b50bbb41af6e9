/*
 * Connects registered UI clients to the DTM UI messaging channel and to the frame, in both
 * directions. Each client is keyed by its InvokeId. The first registration subscribes to the
 * online-state, dataset-state and transaction/event notifications, and the registration that
 * empties the set unsubscribes them. Serialized requests from a client are either handled locally
 * by the request processor or sent to DtmUiMessaging as a manual operation tracked by requestId.
 * Responses are passed through the interceptor and then returned as bytes to the client's
 * callback. Events and status-bar changes are broadcast to a snapshot of the registered clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.DtmAdapter.Extensions;
using Fdt.Dtm;
using ZenbeFen.Infrastructure.LightInject;
using Jigfdt.fdt100;
using System.Windows;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.Infrastructure;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.DtmAdapter.Managers.CommunicationManagement;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Communication;
using Fdt.Frame.Ui;
using Fdt.Frame.Storage;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
  internal sealed class GuiMessageConnector : DtmAdapterServiceComponent, IGuiMessageConnector, IGuiNotificationController
  {
    /// <summary>
    /// Seeded with the dataset state at construction; its Set* calls return a flag, and clients are
    /// sent a status-bar update only when that flag is true.
    /// </summary>
    private readonly StatusBarController _StatusBarController;
    /// <summary>
    /// In-flight DTM sends keyed by requestId, so CancelRequest can find them; an entry is added
    /// before BeginSendMessages and removed once EndSendMessages finishes. Reusing a requestId that
    /// is still pending makes Dictionary.Add throw.
    /// </summary>
    private readonly Dictionary<string, ManualDtmOperation<FdtList<DtmResponseMessage>>> _MessageOperations;
    /// <summary>
    /// Guarded by a lock on itself; Add throws if a client registers twice with the same InvokeId.
    /// </summary>
    private readonly Dictionary<string, IGuiMessageClient> _Clients;
    /// <summary>
    /// Handles requests inside this component instead of forwarding them; only
    /// OpenUiFunctionRequestMessage has a handler.
    /// </summary>
    private readonly DtmMessageProcessor<DtmRequestMessage> _GuiAdapterRequestProcessor;
    /// <summary>
    /// Rewrites DTM responses before they reach the client; only FdiUipInfo signal responses have a
    /// handler.
    /// </summary>
    private readonly DtmMessageInterceptor<DtmResponseMessage> _GuiAdapterRequestInterceptor;
    /// <summary>
    /// Collaborators are stored as Lazy and resolved on first access through the matching property
    /// below.
    /// </summary>
    private readonly Lazy<IFrameUi> _FrameUi;
    private readonly Lazy<FunctionManager> _FunctionManager;
    private readonly Lazy<IOutgoingEventManager> _OutgoingEventManager;
    private readonly Lazy<IOutgoingCallManager> _OutgoingCallManager;
    private readonly Lazy<CommunicationManager> _CommunicationManager;
    private readonly Lazy<ParameterManager> _ParameterManager;

    public GuiMessageConnector([Inject] IDtmAdapterEnvironment env, [Inject] Lazy<IFrameUi> frameUi, [Inject] Lazy<FunctionManager> functionManager, [Inject] Lazy<IOutgoingEventManager> outgoingEventManager, [Inject] Lazy<IOutgoingCallManager> outgoingCallManager, [Inject] Lazy<CommunicationManager> communicationManager, [Inject] Lazy<ParameterManager> parameterManager)
      : base(env)
    {
      _FrameUi = frameUi;
      _FunctionManager = functionManager;
      _OutgoingEventManager = outgoingEventManager;
      _OutgoingCallManager = outgoingCallManager;
      _CommunicationManager = communicationManager;
      _ParameterManager = parameterManager;

      _Clients = new Dictionary<string, IGuiMessageClient>();
      _MessageOperations = new Dictionary<string, ManualDtmOperation<FdtList<DtmResponseMessage>>>();
      _GuiAdapterRequestProcessor = new DtmMessageProcessor<DtmRequestMessage>(env, ExG.Core.GuiMessageConnector);
      _GuiAdapterRequestProcessor.RegisterMessageHandler<OpenUiFunctionRequestMessage>(OnOpenUiFunctionRequestMessage);
      _GuiAdapterRequestInterceptor = new DtmMessageInterceptor<DtmResponseMessage>(env);
      _GuiAdapterRequestInterceptor.RegisterMessageHandler<FdiDeviceModelSignalResponseMessage<FdiUipInfo>>(OnFdiDeviceModelSignalResponseMessageFdiUipInfo);
      // Reading ParameterManager here resolves its Lazy during construction, not on first use.
      _StatusBarController = new StatusBarController(ParameterManager.Dataset.DatasetState);
    }

    /// <summary>
    /// Read from Env on every access rather than cached, so attach and detach act on whatever
    /// instance DtmMain exposes at that moment.
    /// </summary>
    public IDtmUiMessaging DtmUiMessaging
    {
      get { return Env.DtmMain.DtmUiMessaging; }
    }

    public IFrameUi FrameUi
    {
      get { return _FrameUi.Value; }
    }

    public IOutgoingEventManager OutgoingEventManager
    {
      get { return _OutgoingEventManager.Value; }
    }

    public IOutgoingCallManager OutgoingCallManager
    {
      get { return _OutgoingCallManager.Value; }
    }

    public FunctionManager FunctionManager
    {
      get { return _FunctionManager.Value; }
    }

    public CommunicationManager CommunicationManager
    {
      get { return _CommunicationManager.Value; }
    }

    public ParameterManager ParameterManager
    {
      get { return _ParameterManager.Value; }
    }

    /// <summary>
    /// The first-client check is taken inside the lock, but the subscriptions happen after it is
    /// released. A set that goes from 1 to 0 and back to 1 subscribes again.
    /// </summary>
    void IGuiMessageConnector.RegisterGui(IGuiMessageClient client)
    {
      bool first;
      lock (_Clients)
      {
        _Clients.Add(client.InvokeId, client);
        first = _Clients.Count == 1;
      }

      if (first)
      {
        DtmMain.OnlineStateChanged += DtmMainOnOnlineStateChanged;
        ParameterManager.Dataset.DatasetStateChanged += DatasetStateChanged;
      }
      EnsureDtmUiMessagingEventsAttached(first);

      // The initial status bar and label are pushed asynchronously on the Exec group, so the
      // client may see them after RegisterGui returns.
      FunctionManager.FunctionOpened(client.InvokeId);
      Start("IGuiMessageConnector.RegisterGui-InitialClientUpdate", ExG.Core.Exec, context =>
      {
        _StatusBarController.Update(client);
        client.UpdateDtmSystemGuiLabel(DtmMain.DtmSystemGuiLabel);
      });
    }

    /// <summary>
    /// Removing an unknown InvokeId does not throw; if the set is then empty, the unsubscribe path
    /// still runs.
    /// </summary>
    void IGuiMessageConnector.UnregisterGui(IGuiMessageClient client)
    {
      bool last;
      lock (_Clients)
      {
        _Clients.Remove(client.InvokeId);
        last = _Clients.Count == 0;
      }

      if (last)
      {
        DtmMain.OnlineStateChanged -= DtmMainOnOnlineStateChanged;
        ParameterManager.Dataset.DatasetStateChanged -= DatasetStateChanged;
      }
      EnsureDtmUiMessagingEventsDetached(last);
      FunctionManager.FunctionClosed(client.InvokeId);
    }

    /// <summary>
    /// Takes one of two paths. If every deserialized message has a local handler, the list is
    /// queued to the processor with the callback. Otherwise the whole list goes to the DTM through
    /// a manual operation.
    /// </summary>
    void IGuiMessageConnector.SendRequest(string requestId, byte[] serializedMessages, IGuiMessageCallback callback)
    {
      FdtList<DtmRequestMessage> requests = serializedMessages.ToRequestMessageList();
      // A mixed list, where only some messages have handlers, is sent to the DTM in full.
      if (_GuiAdapterRequestProcessor.AreAllMessagesRegistered(requests))
      {
        _GuiAdapterRequestProcessor.EnqueueMessageList(requests, callback);
        return;
      }

      string name = "GuiMessageConnector.SendRequest(" + requestId + ").BeginSendMessages";
      var exec = ExG.Core.GuiMessageConnector;
      // Runs when the manual operation starts. It records the operation for cancellation, begins
      // the send, and links the cancellation token to CancelSendMessages.
      Action<ManualDtmOperation<FdtList<DtmResponseMessage>>, DtmOperationCancellationToken> before = (contextBeginSendMessages, cancellationToken) =>
      {
        lock (_MessageOperations)
        {
          _MessageOperations.Add(requestId, contextBeginSendMessages);
        }

        // The completion callback does not end the send inline; it schedules EndSendMessages as a
        // new operation on the GuiMessageConnector group.
        IAsyncResult handleBeginSendMessages = DtmUiMessaging.BeginSendMessages(requests, null, (AsyncCallback)(handle =>
        {
          Start("GuiMessageConnector.SendRequest(" + requestId + ").EndSendMessages", ExG.Core.GuiMessageConnector, contextEndSendMessages =>
          {
            try
            {
              FdtList<DtmResponseMessage> responses = DtmUiMessaging.EndSendMessages(handle);
              FdtList<DtmResponseMessage> modifiedResponses = _GuiAdapterRequestInterceptor.Modify(responses);
              // Interceptor-modified responses complete the manual operation, which triggers the
              // continuation registered in 'after'.
              contextBeginSendMessages.SetResult(modifiedResponses);
            }
            catch (Exception ex)
            {
              contextBeginSendMessages.SetException(ex);
            }
            finally
            {
              lock (_MessageOperations)
              {
                // Removal runs on success and on failure alike, so a later CancelRequest for this
                // id finds nothing.
                _MessageOperations.Remove(requestId);
              }
            }
          });
        }), null);
        // Exceptions thrown by CancelSendMessages are logged and swallowed instead of propagating
        // to the canceller.
        cancellationToken.SetCancelNotificationAction(() => 
        {
          IgnoreAndLogCancelException(contextBeginSendMessages.Name, () =>
          {
            DtmUiMessaging.CancelSendMessages(handleBeginSendMessages);
          });
        });
      };
      // Converts the operation's outcome into a single callback call. A result becomes
      // ReceiveResponse, a cancellation exception becomes RequestCancelled with its message, and
      // any other exception is serialized and passed with its type to RequestFailed.
      Action<ManualDtmOperation<FdtList<DtmResponseMessage>>> after = operation =>
      {
        operation.ContinueWith((previousOPeration, continuationContext) =>
        {
          try
          {
            FdtList<DtmResponseMessage> messages = ((ManualDtmOperation<FdtList<DtmResponseMessage>>)previousOPeration).GetResult();

            callback.ReceiveResponse(messages.ToBytes());
          }
          catch (FdtOperationCancelledException ex)
          {
            callback.RequestCancelled(ex.Message);
          }
          catch (Exception ex)
          {
            string type;
            callback.RequestFailed(ex.ToBytes(out type), type);
          }
        });
      };
      // Builtin-completion and invoke-action requests are moved to a background thread; for any
      // other request the null thread type leaves the default.
      bool background = requests.Contains(typeof(FdiDeviceModelBuiltinCompletionRequestMessage), typeof(FdiDeviceModelInvokeActionRequestMessage));

      StartManual(name, exec, before, null, null, after, threadType: background ? DtmOperationThreadType.Background : (DtmOperationThreadType?)null);
    }

    /// <summary>
    /// An unknown or already-finished requestId leaves operation null, so nothing is cancelled and
    /// the logger gets a null name.
    /// </summary>
    void IGuiMessageConnector.CancelRequest(string requestId)
    {
      DtmOperation operation = null;
      lock (_MessageOperations)
      {
        ManualDtmOperation<FdtList<DtmResponseMessage>> found;
        if (_MessageOperations.TryGetValue(requestId, out found))
        {
          operation = found;
        }
      }
      IgnoreAndLogCancelException(operation?.Name, () =>
      {
        operation?.Cancel();
      });
    }

    /// <summary>
    /// Dispatched asynchronously, so the caller is not blocked by the outgoing close call.
    /// </summary>
    void IGuiMessageConnector.SendCloseMeRequest(string invokeId)
    {
      Start("GuiMessageConnector.SendCloseMeRequest(" + invokeId + ")", ExG.Core.GuiMessageConnector, context =>
      {
        OutgoingCallManager.CloseActiveXControlRequest(invokeId);
      });
    }

    void IGuiMessageConnector.SendOnApplicationClosedEvent(string invokeId)
    {
      Start("GuiMessageConnector.SendOnApplicationClosedEvent(" + invokeId + ")", ExG.Core.GuiMessageConnector, context =>
      {
        OutgoingEventManager.OnApplicationClosed(invokeId);
      });
    }

    /// <summary>
    /// Unlike the two methods above, this forwards synchronously on the caller's thread.
    /// </summary>
    void IGuiMessageConnector.SendCloseAttemptFailed(string invokeId, string reasonTitle, string reasonMessage)
    {
      FunctionManager.OnUserInterfaceCloseAttemptFailed(invokeId, reasonTitle, reasonMessage);
    }

    /// <summary>
    /// The FDT2 invoke id and function id are not used; removal goes only through the client's
    /// InvokeId.
    /// </summary>
    void IGuiMessageConnector.Remove(Guid fdt2InvokeId, int functionId, IGuiMessageClient client)
    {
      ((IGuiMessageConnector)this).UnregisterGui(client);
    }

    /// <summary>
    /// If deserialization yields null, the error is logged and the response still carries
    /// MessageBoxResult.None instead of throwing.
    /// </summary>
    byte[] IGuiMessageConnector.ShowMessageBox(byte[] requestBytes)
    {
      MessageBoxResult result = MessageBoxResult.None;
      ShowMessageBoxRequestMessage request = requestBytes.ToRequestMessage<ShowMessageBoxRequestMessage>();

      if (request != null)
      {
        result = FrameUi.ShowMessageBox(request.MessageBoxText, request.Caption, request.Button, request.Icon, request.DefaultResult);
      }
      else
      {
        Logger.LogError(this, "The ShowMessageBox failed to deserialize ShowMessageBoxRequestMessage.");
      }

      var response = new ShowMessageBoxResponseMessage()
      {
        Result = result
      };

      return response.ToBytes();
    }

    /// <summary>
    /// Bundles the active device type, user information and DTM root path into one serialized
    /// response.
    /// </summary>
    public byte[] GetActiveDeviceTypeInformation()
    {
      var response = new GetActiveDeviceTypeInformationResponseMessage()
      {
        DeviceTypeInfo = Env.ActiveDeviceTypeConfiguration.ToUiDeviceTypeInfo(),
        UserInformation = Env.UserInformation,
        DtmRootPath = Env.DtmRootPath
      };

      return response.ToBytes();
    }

    /// <summary>
    /// Copies the values under the lock, so callers can iterate and call clients without holding it
    /// while registrations change.
    /// </summary>
    private IEnumerable<IGuiMessageClient> GetClients()
    {
      List<IGuiMessageClient> clients;
      lock (_Clients)
      {
        clients = _Clients.Values.ToList();
      }

      return clients;
    }

    /// <summary>
    /// The callback comes from the operation's AsyncState, which is what EnqueueMessageList
    /// received in SendRequest. The response list always holds a single
    /// OpenUiFunctionResponseMessage. On an exception the callback is not called; the error is set
    /// on the operation instead.
    /// </summary>
    private void OnOpenUiFunctionRequestMessage(DtmRequestMessage request, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
    {
      //NOTE: OnOpenUiFunctionRequestMessage will process requests synchronously.
      try
      {
        OpenUiFunctionRequestMessage message = (OpenUiFunctionRequestMessage)request;
        IGuiMessageCallback callback = (IGuiMessageCallback)context.AsyncState;

        var callDocument = new DtmFunctionCallDocument(message.Function, null);

        // The function element is wrapped in a call document whose XML is what the outgoing call
        // manager receives.
        bool result = OutgoingCallManager.OpenActiveXControlRequest(callDocument.ToXml());

        FdtList<DtmResponseMessage> responseMessages = new FdtList<DtmResponseMessage>();
        responseMessages.Add(new OpenUiFunctionResponseMessage() { Result = result });
        callback.ReceiveResponse(responseMessages.ToBytes());

        //Note: Workaround to make sure the operation has a state.
        context.SetCompletedWithStateWorkaround();
      }
      catch (Exception ex)
      {
        Logger.LogError(this, ex, "An exception occurred while processing an OpenUiFunctionRequestMessage.");
        context.SetException(ex);
      }
    }

    /// <summary>
    /// Changes a response only when private dialogs are disabled: the UIP result's error message is
    /// replaced with the function manager's text. A null SignalResult is logged and returned as it
    /// is.
    /// </summary>
    private DtmResponseMessage OnFdiDeviceModelSignalResponseMessageFdiUipInfo(DtmResponseMessage response)
    {
      FdiDeviceModelSignalResponseMessage<FdiUipInfo> responseMessage = response as FdiDeviceModelSignalResponseMessage<FdiUipInfo>;
      try
      {
        if (!Env.PrivateDialogEnabled)
        {
          if (responseMessage.SignalResult == null)
          {
            Logger.LogError(this, "Modification of SignalResult FdiUipInfo is not possible. SignalResult FdiUipInfo is null");
            return responseMessage;
          }

          responseMessage.SignalResult.ErrorMessage = FunctionManager.UipCannotBeDisplayedMessage;
        }
      }
      catch (Exception ex)
      {
        Logger.LogError(this, ex, "An exception occurred while processing a FdiDeviceModelSignalResponseMessage<FdiUipInfo>.");
      }
      return responseMessage;
    }

    /// <summary>
    /// Subscribes only when called with true, which RegisterGui passes for the first client; the
    /// matching detach runs only for the last one.
    /// </summary>
    private void EnsureDtmUiMessagingEventsAttached(bool attachEvents)
    {
      //Workaround - detach and attach should always maintain a consistent number of event handlers (not more or less).
      if (attachEvents)
      {
        DtmUiMessaging.TransactionStarted += OnTransactionStarted;
        DtmUiMessaging.TransactionCommitted += OnTransactionCommitted;
        DtmUiMessaging.TransactionClosed += OnTransactionClosed;
        DtmUiMessaging.DtmSpecificEventOccured += OnDtmSpecificEventOccured;
      }
    }

    private void EnsureDtmUiMessagingEventsDetached(bool detachEvents)
    {
      //Workaround - detach and attach should always maintain a consistent number of event handlers (not more or less).
      if (detachEvents)
      {
        DtmUiMessaging.TransactionStarted -= OnTransactionStarted;
        DtmUiMessaging.TransactionCommitted -= OnTransactionCommitted;
        DtmUiMessaging.TransactionClosed -= OnTransactionClosed;
        DtmUiMessaging.DtmSpecificEventOccured -= OnDtmSpecificEventOccured;
      }
    }

    private void OnTransactionStarted()
    {
      foreach (var client in GetClients())
      {
        client.ReceiveTransactionStartedEvent();
      }
    }

    /// <summary>
    /// Subsets are serialized once and the same byte array goes to every client.
    /// </summary>
    private void OnTransactionCommitted(FdtList<DataSubsetInfo> subsetsChanged)
    {
      var clients = GetClients();

      //PERFORMANCE: SubsetsChanged can be very large when the DTM is a Container DTM. 
      //             Serialize it once so the data is not serialized for each client.
      byte[] serializedSubsets = subsetsChanged.ToBytes();

      foreach (var client in clients)
      {
        client.ReceiveTransactionCommittedEvent(serializedSubsets);
      }
    }

    private void OnTransactionClosed()
    {
      foreach (var client in GetClients())
      {
        client.ReceiveTransactionClosedEvent();
      }
    }

    /// <summary>
    /// When an initialize event is present, the caller's list is mutated by appending the
    /// private-dialog flag before serialization. For example, a list holding only an initialize
    /// event reaches clients as two messages.
    /// </summary>
    private void OnDtmSpecificEventOccured(FdtList<DtmEventMessage> eventMessages)
    {
      //HACK: Send the nFdi client a private dialog enabled message before it closes so that we can determine the calling DTM from the close method.
      if (eventMessages.Any(e => e is DtmFunctionInitializeEventMessage))
      {
        eventMessages.Add(new DtmPrivateDialogEnabledEventMessage(Env.PrivateDialogEnabled));
      }

      var clients = GetClients();

      //PERFORMANCE: serialize the messages once so the data is not serialized for each client.
      byte[] serializedMessages = eventMessages.ToBytes();

      foreach (var client in clients)
      {
        client.ReceiveDtmSpecificEvent(serializedMessages);
      }
    }

    /// <summary>
    /// Sent directly to the current snapshot of clients, without going through the status-bar
    /// state.
    /// </summary>
    public void SendCommunicationProgress()
    {
      foreach (var client in GetClients())
      {
        client.ReceiveCommunicationProgress();
      }
    }

    /// <summary>
    /// While the communication manager reports Disconnected, online-state changes produce no
    /// status-bar update.
    /// </summary>
    private void DtmMainOnOnlineStateChanged(Guid dtmSystemTag, OnlineState onlineState, CommunicationError error)
    {
      if (CommunicationManager.ConnectionState != DtmConnectionState.Disconnected)
      {
        SendStatusBarUpdate(onlineState.ToDtmConnectionState());
      }
    }
    
    /// <summary>
    /// Stores the new dataset state and broadcasts only if the controller reports a change.
    /// </summary>
    private void DatasetStateChanged(object sender, EventArgs e)
    {
      if (_StatusBarController.SetDatasetState(ParameterManager.Dataset.DatasetState))
      {
        IEnumerable<IGuiMessageClient> clients = GetClients();
        _StatusBarController.Update(clients);
      }
    }

    /// <summary>
    /// Repeating the same connection state produces no broadcast, because SetDtmConnectionState
    /// decides whether the clients are updated.
    /// </summary>
    public void SendStatusBarUpdate(DtmConnectionState dtmConnectionState)
    {
      if (_StatusBarController.SetDtmConnectionState(dtmConnectionState))
      {
        IEnumerable<IGuiMessageClient> clients = GetClients();
        _StatusBarController.Update(clients);
      }
    }

    public void SendStatusBarUpdate(DeviceHealth deviceHealth)
    {
      if (_StatusBarController.SetDeviceHealth(deviceHealth))
      {
        IEnumerable<IGuiMessageClient> clients = GetClients();
        _StatusBarController.Update(clients);
      }
    }

    public void SendDtmSystemGuiLabelUpdate(string dtmSystemGuiLabel)
    {
      foreach (var client in GetClients())
      {
        client.UpdateDtmSystemGuiLabel(dtmSystemGuiLabel);
      }
    }

    /// <summary>
    /// Wraps the single message in a list and reuses the broadcast path, so an initialize event
    /// also gets the private-dialog flag.
    /// </summary>
    public void SendDtmEventMessage(DtmEventMessage message)
    {
      FdtList<DtmEventMessage> messages = new FdtList<DtmEventMessage>(message);

      OnDtmSpecificEventOccured(messages);
    }

    /// <summary>
    /// Checked under the same lock as registration, but the answer can change as soon as the lock
    /// is released.
    /// </summary>
    public bool HasClients()
    {
      bool haveClients;

      lock (_Clients)
      {
        haveClients = _Clients.Values.Count > 0;
      }

      return haveClients;
    }
  }
}
