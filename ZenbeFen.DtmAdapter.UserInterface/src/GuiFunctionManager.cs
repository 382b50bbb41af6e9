/*
 * Bridges a hosted UI function and the DTM reached through an ActiveX GUI message connector.
 * DtmActiveXControlInit runs Init, which parses the function call document, stores the connector
 * and device information in Env, and registers the client proxy. It then runs BeginInit/EndInit on
 * the UI function and, on success, creates and loads the control. Requests the UI function sends
 * through IDtmUiMessaging go into RequestQueue and are sent to the connector, each with a callback
 * controller keyed by operation name. Events from the connector enter EventQueue and are also
 * raised as .NET events. DtmActiveXControlPrepareToRelease closes the UI and then either
 * unregisters or reports that the close attempt failed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;

using Fdt;
using Fdt.Datatypes;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.Ui;
using Fdt.Frame.Storage;

using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.FdtLayer;
using ZenbeFen.DtmAdapter.UserInterface.GuiFunctionManagement;
using ZenbeFen.DtmAdapter.Managers.CommunicationManagement;
using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
using DatasetState = ZenbeFen.DtmAdapter.Managers.DatasetManagement.DatasetState;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using System.Windows.Threading;
using ZenbeFen.DtmAdapter.UserInterface.Extensions;
using ZenbeFen.DtmAdapter.Extensions;

namespace ZenbeFen.DtmAdapter.UserInterface
{
  /// <summary>
  /// Connects the ActiveX GUI connector of the DTM with the hosted UI function.
  /// Requests of the UI function are forwarded to the DTM through the <see cref="GuiConnector"/>,
  /// events and status updates received from the DTM are passed on to the UI function and its view model.
  /// </summary>
  internal sealed partial class GuiFunctionManager : GuiAdapterServiceComponent,
    IDtmUiMessaging
  , IGuiMessageClient
  {
    #region Construction and destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="GuiFunctionManager"/> class.
    /// </summary>
    /// <param name="env">The environment required for the common services running in an adapter.</param>
    /// <param name="function">The reference to the desired GUI function.</param>
    /// <param name="adapterView">The view of function.</param>
    /// <param name="adapterViewModel">The view model of view.</param>
    public GuiFunctionManager(
      [Inject] IGuiAdapterEnvironment env,
      [Inject] Lazy<IDtmUiFunctionNonModal> function,
      [Inject] Lazy<GuiFunctionAdapterView> adapterView,
      [Inject] Lazy<GuiFunctionAdapterViewModel> adapterViewModel)
      : base(env)
    {
      // The function, view and view model are held as Lazy, so each is created only when its
      // property below is first read. Release sets these fields to null, so the properties must
      // not be read after Release.
      _GuiFunction = function;
      _GuiFunctionAdapterView = adapterView;
      _GuiFunctionAdapterViewModel = adapterViewModel;
      // The proxy wrapping this instance is what gets registered with the connector, unregistered
      // when the UI closes, and disposed in Release.
      _GuiMessageClientProxy = new GuiMessageClientProxy(this);

      // The event predicate first accepts only a DtmFunctionInitializeEventMessage for this DTM
      // system tag. Once one passes, the predicate replaces itself with one that accepts every
      // event.
      EventQueue = new DtmMessageProcessor<DtmEventMessage>(env, ExG.Gui.Event);
      EventQueue.CanExecutePredicateFunction = InitializeFunctionEventMessageFilter(EventQueue);

      // The request predicate accepts only a GuiFunctionRegistrationRequestMessage. After the
      // first one passes, it is replaced by a predicate that rejects every request.
      RequestQueue = new DtmMessageProcessor<DtmRequestMessage>(env, ExG.Gui.Exec);
      RequestQueue.CanExecutePredicateFunction = InitializeFunctionRequestMessageFilter(RequestQueue);

      // Keyed by DtmOperation name. BeginSendMessages adds an entry when a request is sent, and
      // the continuation of that operation removes and disposes it. All access is under a lock on
      // this dictionary.
      _MessageCallbacks = new Dictionary<string, GuiMessageCallbackController>();
    }

    /// <summary>
    /// Release all members of the service component.
    /// </summary>
    public override void Release()
    {
      try
      {
        // Pending asynchronous operations are awaited before anything is torn down. A failure here
        // is only logged, so the rest of the release still runs.
        AsyncOperation.WaitAll();
      }
      catch (Exception ex)
      {
        Logger?.LogError(this, ex, $"The {nameof(Release)}() method failed wait all operations to finish. ");
      }

      // Clearing the subscribers stops connector events from reaching the UI once teardown has
      // begun.
      TransactionStarted = null;
      TransactionCommitted = null;
      TransactionClosed = null;
      DtmSpecificEventOccured = null;

      // Teardown order is function, view, view model, proxy, callback table, both queues, and
      // finally the base component.
      _GuiFunction = null;

      _GuiFunctionAdapterView?.ReleaseDtmService();
      _GuiFunctionAdapterView = null;

      _GuiFunctionAdapterViewModel?.ReleaseDtmService();
      _GuiFunctionAdapterViewModel = null;

      if (_GuiMessageClientProxy != null)
      {
        _GuiMessageClientProxy.Dispose();
        _GuiMessageClientProxy = null;
      }

      _MessageCallbacks.Clear();

      EventQueue.Release();
      RequestQueue.Release();
      base.Release();
    }
    #endregion

    #region COM ActiveX Gui Connector

    /// <summary>
    /// Gets the connection between the GUI and DTM.
    /// </summary>
    /// <value>
    /// The connection between the GUI and DTM.
    /// </value>
    public IGuiMessageConnector GuiConnector => Env?.GuiConnector;
    #endregion

    #region GUI related

    Lazy<GuiFunctionAdapterView> _GuiFunctionAdapterView;
    Lazy<GuiFunctionAdapterViewModel> _GuiFunctionAdapterViewModel;
    GuiMessageClientProxy _GuiMessageClientProxy;
    readonly Dictionary<string, GuiMessageCallbackController> _MessageCallbacks;
    /// <summary>
    /// Volatile because SwitchDelayClosingEditContext sets it and BeginSendMessages reads it from
    /// other operations. While it is true, a lone unregistration request for this instance is
    /// answered locally and never reaches the connector.
    /// </summary>
    volatile bool _InterceptGuiFunctionUnregistrationRequestMessage;

    Lazy<IDtmUiFunctionNonModal> _GuiFunction;

    /// <summary>
    /// Gets the function.
    /// </summary>
    /// <value>The function.</value>
    public IDtmUiControlFunction GuiFunction => _GuiFunction.Value;

    /// <summary>
    /// Gets the GUI function adapter view.
    /// </summary>
    /// <value>
    /// The GUI function adapter view.
    /// </value>
    public GuiAdapterView GuiFunctionAdapterView => _GuiFunctionAdapterView.Value;

    /// <summary>
    /// Gets the GUI adapter view model.
    /// </summary>
    /// <value>
    /// The GUI adapter view model.
    /// </value>
    public GuiAdapterViewModel GuiFunctionAdapterViewModel => _GuiFunctionAdapterViewModel.Value;

    /// <summary>
    /// Gets the instance of the messaging for the DTM process
    /// </summary>
    /// <value>The DTM UI messaging.</value>
    public IDtmUiMessaging DtmUiMessaging => this;

    /// <summary>
    /// EventQueue receives DTM events from the connector; RequestQueue receives the requests the UI
    /// function sends.
    /// </summary>
    DtmMessageProcessor<DtmEventMessage> EventQueue { get; }
    DtmMessageProcessor<DtmRequestMessage> RequestQueue { get; }

    /// <summary>
    /// Gets the function instance information.
    /// </summary>
    /// <value>The instance.</value>
    public DtmFunctionInstanceInfo Instance { get; private set; }

    /// <summary>
    /// Gets the state information of the function instance.
    /// </summary>
    /// <value>The DTM state information.</value>
    public IDtmStateInformation DtmStateInformation { get; private set; }

    /// <summary>
    /// Runs inside the operation started by DtmActiveXControlInit and reports its result through
    /// context. If the connection setup fails, it reports false at once. Otherwise it reports
    /// whether BeginInit/EndInit succeeded.
    /// </summary>
    void Init(ManualDtmOperation<bool> context, String invokeId, String functionCall, IGuiMessageConnector guiMessageConnector)
    {
      if (InitializeConnectionToBusinessObject(invokeId, functionCall, guiMessageConnector) == false)
      {
        context.SetResult(false);
        return;
      }

      // This manual operation finishes only when the EndInit callback in InitializeUserInterface
      // sets it completed or failed.
      var initializeUserInterface = StartManual($"IDtmActiveXControl.{nameof(Init)}-Exec-FDT2-{nameof(GuiFunction.BeginInit)}", ExG.Gui.InitSequence,
        InitializeUserInterface);

      // The check step reads the outcome of the init operation started just before it in the same
      // group. Creating and loading the control happen only on success. The SetResult step is
      // started after them either way, so the caller always gets an answer.
      Start($"IDtmActiveXControl.{nameof(Init)}-Check-FDT2-{nameof(GuiFunction.BeginInit)}-Result", ExG.Gui.InitSequence,
        checkContext =>
        {
          var initializeUserInterfaceCompletedSuccessful = initializeUserInterface.IsCompletedSuccessful();
          if (initializeUserInterfaceCompletedSuccessful)
          {
            // Forced onto the DTM main thread because CreateControl assigns the view as content of
            // the host's view.
            Start($"IDtmActiveXControl.{nameof(Init)}-Exec-FDT2-{nameof(CreateControl)}", ExG.Gui.InitSequence, 
              CreateControl, threadType: DtmOperationThreadType.DtmMainThread);
            Start($"IDtmActiveXControl.{nameof(Init)}-Exec-FDT2-{nameof(ControlLoaded)}", ExG.Gui.InitSequence, 
              ControlLoaded);
          }

          Start($"IDtmActiveXControl.{nameof(Init)}-SetResult", ExG.Gui.InitSequence,
            _ => context.SetResult(initializeUserInterfaceCompletedSuccessful)

          );
        }
      );
    }

    /// <summary>
    /// Steps run in this order: store the invoke id, parse the function call document, check the
    /// connector, read device information, initialize the logger, and register the proxy. A parse
    /// error or a null connector returns false before anything is registered or stored in
    /// Env.GuiConnector.
    /// </summary>
    bool InitializeConnectionToBusinessObject(String invokeId, String functionCall, IGuiMessageConnector guiMessageConnector)
    {
      Env.InvokeId = invokeId;
      Env.FunctionCallDocument = new DtmFunctionCallDocument(functionCall);
      if (Env.FunctionCallDocument.HasParsingError)
      {
        Logger.LogError(this, $"The provided function call document cannot be parsed. Reason: {Env.FunctionCallDocument.ParsingError}");
        return false;
      }

      if (guiMessageConnector == null)
      {
        Logger.LogError(this, "The GuiMessageConnector shall be provided to the IDtmActiveXControl.Init call.");
        return false;
      }

      Env.GuiConnector = guiMessageConnector;

      // A single call to the connector returns the device type, user information and DTM root path
      // that later steps read from Env.
      var result = guiMessageConnector.GetActiveDeviceTypeInformation().ToResponseMessage<GetActiveDeviceTypeInformationResponseMessage>();
      Env.ActiveDeviceTypeInfo = result.DeviceTypeInfo;
      Env.UserInformation = result.UserInformation;
      Env.DtmRootPath = result.DtmRootPath;
      // A non-null data path from GuiAdapterTestEnvironment takes precedence. Otherwise the path
      // is derived from the root path just read.
      Env.DtmDataPath = GuiAdapterTestEnvironment.GetDtmDataPath(Env.InstanceId) ?? result.DtmRootPath.ToDtmDataPath();

      var logger = Env.Logger as DtmLogger;
      // Must come after DtmRootPath is set, because the logger is initialized with that path, the
      // GUI instance type and the global instance id.
      logger.Initialize(DtmLoggerInstanceType.Gui, Env.InstanceId.GlobalId, Env.DtmRootPath, new FrameTraceStub());


      // Registering last means Env already holds the connector and device information before the
      // connector can call back into the proxy.
      GuiConnector.RegisterGui(_GuiMessageClientProxy);

      return true;
    }
    
    void InitializeUserInterface(ManualDtmOperation context)
    {
      // Passes this object as the UI function's messaging channel and SendCloseMeRequest as its
      // close callback. The async callback calls EndInit and completes the operation, or fails it
      // with the logged exception.
      GuiFunction.BeginInit(Env.DtmRootPath, Env.FunctionCallDocument.FunctionId, "", Env.ActiveDeviceTypeInfo, this, Env.UserInformation.UserInfo, Frame,
        SendCloseMeRequest, Env.InstanceId.GlobalId, true, null,
        handle =>
        {
          try
          {
            GuiFunction.EndInit(handle);
            context.SetCompletedWithStateWorkaround();
          }
          catch (Exception ex)
          {
            Logger.LogError(this, ex, $"Failed to init UI function Id={Env.FunctionCallDocument.FunctionId} invoke Id={Env.InvokeId}");
            context.SetException(ex);
          }
        }, null
      );
    }

    void CreateControl(DtmOperationContext context)
    {
      // Places the function's view into the adapter host's view, then lets the view model create
      // its control.
      Env.IoC.GetInstance<GuiAdapterHost>().AdapterView.Content = GuiFunctionAdapterView;

      GuiFunctionAdapterViewModel.CreateControl();
    }


    void ControlLoaded(DtmOperationContext context)
    {
      GuiFunctionAdapterViewModel.ControlLoaded();
    }

    void SendCloseMeRequest()
    {
      // Asks the connector to close this UI, identified by its invoke id.
      GuiConnector.SendCloseMeRequest(Env.InvokeId);
    }

    /// <summary>
    /// Builds the release sequence in ExG.Gui.ReleaseSequence. It turns delayed edit-context
    /// closing on, closes the UI on the DTM main thread, and turns the delay off. It then sends the
    /// unregistration, which is skipped when the close failed, and finishes. The result is true
    /// only when the UI closed.
    /// </summary>
    void PrepareToRelease(ManualDtmOperation<bool> context)
    {
      // Queued ahead of all release steps, with InitSequence as the group it waits for.
      EnqueueWaitExecutionGroupEmptyOperation(ExG.Gui.ReleaseSequence, ExG.Gui.InitSequence);

      // While the delay is on, the intercept flag is set. Any unregistration the UI function sends
      // for itself during BeginClose is then answered locally. The flag is cleared again before
      // this class sends its own unregistration, so that one reaches the connector.
      StartManual($"IDtmActiveXControl.{nameof(PrepareToRelease)}-Delay-closing-EditContext-On", ExG.Gui.ReleaseSequence,
        EnableDelayClosingEditContext);

      var closeUi = StartManual<string>($"IDtmActiveXControl.{nameof(PrepareToRelease)}-Exec-FDT2-{nameof(GuiFunction.BeginClose)}", ExG.Gui.ReleaseSequence,
        CloseUserInterface, threadType: DtmOperationThreadType.DtmMainThread);

      StartManual($"IDtmActiveXControl.{nameof(PrepareToRelease)}-Delay-closing-EditContext-Off", ExG.Gui.ReleaseSequence,
        DisableDelayClosingEditContext);

      // Receives closeUi so it can skip unregistration when the close did not succeed.
      StartManual($"IDtmActiveXControl.{nameof(PrepareToRelease)}-Send-{nameof(GuiFunctionUnregistrationRequestMessage)}", ExG.Gui.ReleaseSequence,
        c => SendGuiFunctionUnregistrationRequestMessage(c, closeUi));

      Start($"IDtmActiveXControl.{nameof(PrepareToRelease)}-Finish-and-send-OnApplicationClosedEvent", ExG.Gui.ReleaseSequence,
        _ =>
        {
          // A null result means EndClose succeeded. Any string is the reason the close was
          // cancelled or failed.
          var closeAttemptResponse = closeUi.GetResult();
          var wasClosed = closeAttemptResponse == null;

          // Connector, invoke id and proxy are copied into locals before the result is reported,
          // and the rest of this step uses only these locals.
          var gui = GuiConnector;
          var invokeId = Env.InvokeId;
          var client = _GuiMessageClientProxy;

          context.SetResult(wasClosed);

          if (wasClosed)
          {
            // On success, the proxy is unregistered, the application-closed event is sent, and the
            // connector's COM reference is released. ArgumentException and InvalidCastException
            // from the release are ignored, so they cannot fail this step.
            gui.UnregisterGui(client);
            gui.SendOnApplicationClosedEvent(invokeId);

            try
            {
              if (gui != null)
              {
                Marshal.ReleaseComObject(gui);
              }
            }
            catch (System.InvalidCastException) { }
            catch (System.ArgumentException) { }


          }
          else
          {
            // On failure, the connector receives a localized message naming the GUI label and
            // function label, together with the reason text from closeUi.
            gui.SendCloseAttemptFailed(invokeId,
              string.Format(ZenbeFen.FdiDtm.Core.Extensions.ILocalizerExtensions.Loc("The '{0} - {1}' dialog could not be closed", Alize), 
                  GuiFunction.DtmSystemGuiLabel, Instance?.Function.Label), closeAttemptResponse);

          }
        }
      );
    }

    /// <summary>
    /// Clears the view model's actions, ignoring any exception. It then calls BeginClose, whose
    /// callback runs EndClose as a separate operation in ExG.Gui.Exec. The result is null on
    /// success and the exception message otherwise. FdtCannotCloseUiException is logged as a
    /// cancellation without the exception.
    /// </summary>
    void CloseUserInterface(ManualDtmOperation<string> context)
    {
      
      try
      {
        GuiFunctionAdapterViewModel.Actions?.Clear();
      }
      catch (Exception)
      {}

      GuiFunction.BeginClose(null,
        handle => Start($"IDtmActiveXControl.{nameof(PrepareToRelease)}-Exec-FDT2-{nameof(GuiFunction.BeginClose)}-Callback", ExG.Gui.Exec,
          _ =>
          {
            try
            {
              GuiFunction.EndClose(handle);
              context.SetResult(null);
            }
            catch (FdtCannotCloseUiException ex)
            {
              Logger.LogError(this, $"Cancelled the closing UI function Id={Env.FunctionCallDocument.FunctionId} invoke Id={Env.InvokeId}");
              context.SetResult(ex.Message);
            }
            catch (Exception ex)
            {
              Logger.LogError(this, ex, $"Failed to close UI function Id={Env.FunctionCallDocument.FunctionId} invoke Id={Env.InvokeId}");
              context.SetResult(ex.Message);
            }
          }
        ), null
      );
    }

    void EnableDelayClosingEditContext(ManualDtmOperation context)
    {
      SwitchDelayClosingEditContext(context, true);
    }

    void DisableDelayClosingEditContext(ManualDtmOperation context)
    {
      SwitchDelayClosingEditContext(context, false);
    }

    /// <summary>
    /// Sets the intercept flag first, then sends an identification request and a delay request
    /// together. Because the list holds two messages, BeginSendMessages never intercepts it. The
    /// operation always completes and send errors are only logged, so the release sequence
    /// continues either way.
    /// </summary>
    void SwitchDelayClosingEditContext(ManualDtmOperation context, Boolean delayRequired)
    {
      _InterceptGuiFunctionUnregistrationRequestMessage = delayRequired;

      var carrierOperations = new FdtList<DtmRequestMessage>
      {
        new GuiFunctionIdentificationRequestMessage(Instance.Function.Id, Instance.InstanceId),
        new DtmDelayClosingEditContextRequestMessage(Instance.InstanceId, delayRequired)
      };

      DtmUiMessaging.BeginSendMessages(carrierOperations, null, handle =>
      {
        try
        {
          DtmUiMessaging.EndSendMessages(handle);
        }
        catch (Exception ex)
        {
          Logger.LogError(this, ex, $"The {nameof(SwitchDelayClosingEditContext)}(delayRequired={delayRequired}) failed. UI function Id={Env.FunctionCallDocument.FunctionId} invoke Id={Env.InvokeId}");
        }

        context.SetCompletedWithStateWorkaround();
      }, null);
    }

    void SendGuiFunctionUnregistrationRequestMessage(ManualDtmOperation context, ManualDtmOperation<string> closeUi)
    {
      // closeUi was started earlier in the release group; a non-null result means the UI is still
      // open.
      var closeAttemptResponse = closeUi.GetResult();
      if (closeAttemptResponse != null)
      { 
        //user cancelled close => new state to evaluate impossible - keep element active
        context.SetCompletedWithStateWorkaround();
        return;
      }
      
      // Goes through DtmUiMessaging after the delay has been switched off, so the intercept in
      // BeginSendMessages does not catch it.
      var carrierOperations = new FdtList<DtmRequestMessage>
      {
        new GuiFunctionUnregistrationRequestMessage(Instance.Function.Id, Instance.InstanceId)
      };

      DtmUiMessaging.BeginSendMessages(carrierOperations, null, handle =>
      {
        try
        {
          DtmUiMessaging.EndSendMessages(handle);
        }
        catch (Exception ex)
        {
          Logger.LogError(this, ex, $"The {nameof(SendGuiFunctionUnregistrationRequestMessage)} failed. UI function Id={Env.FunctionCallDocument.FunctionId} invoke Id={Env.InvokeId}");
        }

        context.SetCompletedWithStateWorkaround();
      }, null);
    }

    /// <summary>
    /// Registers the initialize handler now; the state-information handler is registered only after
    /// the matching initialize event passes. Example: a DtmStateInformationEventMessage that
    /// arrives first is rejected. Once an initialize event whose instance id equals
    /// Env.DtmSystemTag passes, every later event is accepted.
    /// </summary>
    Func<DtmEventMessage, bool> InitializeFunctionEventMessageFilter(DtmMessageProcessor<DtmEventMessage> eventQueue)
    {
      eventQueue.RegisterMessageHandler<DtmFunctionInitializeEventMessage>(DtmFunctionInitializeEventMessageHandler);

      return eventMessage =>
      {
        if (eventMessage is DtmFunctionInitializeEventMessage functionInstanceMessage
          && functionInstanceMessage.DtmFunctionInstance.InstanceId == Env.DtmSystemTag)
        {
          eventQueue.UnregisterMessageHandler<DtmFunctionInitializeEventMessage>();
          eventQueue.CanExecutePredicateFunction = filterMessage => true;
          eventQueue.RegisterMessageHandler<DtmStateInformationEventMessage>(DtmStateInformationEventMessageHandler);
          return true;
        }

        return false;
      };
    }

    void DtmFunctionInitializeEventMessageHandler(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
    {
      var functionInitializeEventMessage = (DtmFunctionInitializeEventMessage)message;

      // Instance is read by the delay switch, the unregistration request, the intercept check and
      // the close-failure label, so it is first set here.
      Instance = functionInitializeEventMessage.DtmFunctionInstance;
      GuiFunctionAdapterViewModel.UpdateOnlineState(Instance.Function.IsOnline);

      UpdateDtmStateInformation(functionInitializeEventMessage.DtmStateInformation);

      context.SetCompletedWithStateWorkaround();
    }

    void DtmStateInformationEventMessageHandler(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
    {
      var dtmStateInformationEventMessage = (DtmStateInformationEventMessage)message;

      UpdateDtmStateInformation(dtmStateInformationEventMessage.DtmStateInformation);

      context.SetCompletedWithStateWorkaround();
    }

    /// <summary>
    /// Stores the state, copies its language into Env, and refreshes the view model's data source
    /// from the dataset transaction state.
    /// </summary>
    void UpdateDtmStateInformation(IDtmStateInformation dtmStateInformation)
    {
      DtmStateInformation = dtmStateInformation;
      Env.DtmLanguage = DtmStateInformation.DtmLanguage;

      GuiFunctionAdapterViewModel.UpdateUiFunctionDataSource(dtmStateInformation.DatasetTransactionState);
    }

    #endregion

    #region -= IDtmUiMessaging =-

    /// <summary>
    /// Two paths. When the intercept flag is set and the list holds only an unregistration for this
    /// instance, a synthetic empty unregistration response is returned without contacting the
    /// connector. Otherwise the requests are enqueued in RequestQueue, where the registration
    /// handler can see them, and sent to the connector as bytes.
    /// </summary>
    IAsyncResult IDtmUiMessaging.BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, Object asyncState)
    {
      // intercepts the close edit function - see <see cref="SwitchDelayClosingEditContext"/>
      if (_InterceptGuiFunctionUnregistrationRequestMessage && requests.Count == 1
        && (requests.Single() is GuiFunctionUnregistrationRequestMessage message) && message.InvokeId == Instance.InstanceId)
      {
        return Start<FdtList<DtmResponseMessage>>("GuiFunctionManager.IDtmUiMessaging.BeginSendMessages-", ExG.Gui.DtmUiMessaging,
          _ => new FdtList<DtmResponseMessage>(new GuiFunctionUnregistrationResponseMessage()), callback, asyncState);
      }

      RequestQueue.EnqueueMessageList(requests);

      // True when the list contains either of the two message types passed to Contains. It is
      // passed to StartManual as its last argument.
      bool serializeMessageProcessing = requests.Contains(typeof(FdiDeviceModelBuiltinCompletionRequestMessage),
        typeof(FdiDeviceModelInvokeActionRequestMessage));

      return StartManual<FdtList<DtmResponseMessage>>("GuiFunctionManager.IDtmUiMessaging.BeginSendMessages", ExG.Gui.DtmUiMessaging,
        (context, cancellationToten) =>
        {
          // The connector answers through this controller. It is stored under the operation name,
          // which is also the request id given to SendRequest and the key CancelSendMessages
          // cancels by.
          var callbackController = new GuiMessageCallbackController(context);

          lock (_MessageCallbacks)
          {
            _MessageCallbacks.Add(context.Name, callbackController);
          }

          GuiConnector.SendRequest(context.Name, requests.ToBytes(), callbackController);
        },
        callback, asyncState,
        operation =>
        {
          // Once the operation finishes, its controller is removed and disposed under the same
          // lock. TryGetValue guards against an entry that Release has already cleared.
          operation.ContinueWith((previousOperation, continuationContext) =>
          {
            lock (_MessageCallbacks)
            {
              if (_MessageCallbacks.TryGetValue(previousOperation.Name, out GuiMessageCallbackController callbackController))
              {
                _MessageCallbacks.Remove(previousOperation.Name);
                callbackController.Dispose();
              }
            }
          });
        },
        null, null, serializeMessageProcessing);
    }

    void IDtmUiMessaging.CancelSendMessages(IAsyncResult asyncResult)
    {
      // asyncResult must be the DtmOperation returned by BeginSendMessages, because the cast and
      // the name lookup depend on it.
      var operation = (DtmOperation)asyncResult;
      GuiConnector.CancelRequest(operation.Name);
    }

    FdtList<DtmResponseMessage> IDtmUiMessaging.EndSendMessages(IAsyncResult asyncResult)
    {
      return DtmOperation<FdtList<DtmResponseMessage>>.End(asyncResult);
    }

    [Obsolete("This property is Frame relevant. The UI part already knowns it message types.")]
    DtmMessageTypes IDtmUiMessaging.UiMessageTypes { get { throw new NotSupportedException(); } }

    public event TransactionStartedEventHandler TransactionStarted;

    public event TransactionCommittedEventHandler TransactionCommitted;

    public event TransactionClosedEventHandler TransactionClosed;

    public event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;

    #endregion -= IDtmUiMessaging =-

    #region -= Adapter specific =-

    #region 	-=	IGuiMessageClient =-

    string IGuiMessageClient.InvokeId => Env.InvokeId;

    string IGuiMessageClient.InstanceId => Env.InstanceId.ToString();


    void IGuiMessageClient.ReceiveDtmSpecificEvent(Byte[] serializedEvents)
    {
      // The events are deserialized once, then both fed to the queue's handlers and raised to
      // DtmSpecificEventOccured subscribers.
      var eventQueue = serializedEvents.ToEventMessageList();
      EventQueue.EnqueueMessageList(eventQueue);
      DtmSpecificEventOccured?.Invoke(eventQueue);
    }

    void IGuiMessageClient.ReceiveTransactionStartedEvent()
    {
      TransactionStarted?.Invoke();
    }

    void IGuiMessageClient.ReceiveTransactionCommittedEvent(Byte[] serializedDataSubsets)
    {
      var dataSubsetInfoList = serializedDataSubsets.ToDataSubsetInfoList();
      TransactionCommitted?.Invoke(dataSubsetInfoList);
    }

    void IGuiMessageClient.ReceiveTransactionClosedEvent()
    {
      TransactionClosed?.Invoke();
    }

    #endregion -= IGuiMessageClient =-

    #region   -=  IGuiMessageClient event handling delegates  =-
    public void ReceiveCommunicationProgress()
    {
      GuiFunctionAdapterViewModel.UpdateCommunicationProgress();
    }

    public void UpdateStatusBar(Int32 dtmConnectionState, Int32 datasetState, Int32 deviceHealth)
    {
      // Each integer is cast to its enum before being passed to the view model. A value with no
      // named member is passed on as that number.
      DtmConnectionState connectionState = DtmConnectionState.Standby;
      try { connectionState = (DtmConnectionState)dtmConnectionState; } catch (Exception) { }
      GuiFunctionAdapterViewModel.UpdateConnectionState(connectionState);

      DatasetState dataSetState = DatasetState.OPLock;
      try { dataSetState = (DatasetState)datasetState; } catch (Exception) { }
      GuiFunctionAdapterViewModel.UpdateStateOfInstanceDataSet(dataSetState);

      DeviceHealth devicehealth = DeviceHealth.Passive;
      try { devicehealth = (DeviceHealth)deviceHealth; } catch (Exception) { }
      GuiFunctionAdapterViewModel.UpdateDeviceHealth(devicehealth);
    }

    public void UpdateDtmSystemGuiLabel(String dtmSystemGuiLabel)
    {
      GuiFunction.DtmSystemGuiLabel = dtmSystemGuiLabel;
    }

    public bool DtmActiveXControlInit(String invokeId, String functionCall, IGuiMessageConnector guiMessageConnector)
    {
      // Runs Init as a manual operation in the InitAndRelease group and waits through
      // TryGetResultWithDoEvents. It returns false when no result is obtained.
      return ((DtmOperation<bool>)StartManual<bool>($"IDtmActiveXControl.{nameof(Init)}", ExG.Gui.InitAndRelease,
        context => Init(context, invokeId, functionCall, guiMessageConnector))).TryGetResultWithDoEvents<bool>(out var result, out _) ? result : false;
    }

    public bool DtmActiveXControlPrepareToRelease()
    {
      return ((DtmOperation<bool>)StartManual<bool>($"IDtmActiveXControl.{nameof(PrepareToRelease)}", ExG.Gui.InitAndRelease,
        PrepareToRelease)).TryGetResultWithDoEvents<bool>(out var result, out _) ? result : false;
    }

    #endregion   -=  IGuiMessageClient event handling delegates  =-

    public void FdiDtmUserControlRemove()
    {
      // Uses the invoke and function ids stored by the registration handler. They keep their
      // default values if no registration request was seen.
      GuiConnector?.Remove(_Fdt2FunctionInvokeId, _Fdt2FunctionFunctionId, _GuiMessageClientProxy);
    }

    #endregion -= Adapter specific =-
  }

}
