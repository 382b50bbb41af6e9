/*
 * Runs built-in dialogs requested by device methods by handing them to a host handler and routing
 * the answers back. A Start method registers a response object under a new transaction Guid and
 * calls ProcessActionRequest. That method refuses the request unless an action is running on the
 * given edit context, and otherwise invokes HandleActionRequestCallback. The host later calls
 * FireBuiltinCompletion with the same Guid to complete and drop the entry. ActionStarted and
 * ActionCompleted keep stacks of running action ids and edit contexts. ForceCancelAction fails all
 * pending dialogs and defers its completion action until the action completes.
 */
using ZenbeFen.FdiDtm.Core.Extensions;
using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Errors;
using System;
using ZenbeFen.FdiDtm.Core;
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
  internal class BuiltinDialogSupport : DtmService, IDmsBuiltinDialogSupport, IBuiltinDialogSupport
  {
    /// <summary>
    /// The constructor sets no-op handlers, so the callbacks can be invoked without null checks
    /// until Release sets them to null.
    /// </summary>
    public HandleActionRequest HandleActionRequestCallback { get; set; }
    public WarningMessageDialog WarningMessageDialogCallback { get; set; }

    private BuiltinDialogInfoMap _BuiltinDialogCallbackInfoMap;
    /// <summary>
    /// Ids of running actions in start order, the last being the current one; locking this list
    /// also guards _EditContextStack.
    /// </summary>
    private List<Guid> _InvokeActionIdStack;
    /// <summary>
    /// Edit contexts of running actions; a context missing here makes ProcessActionRequest refuse
    /// builtins for it.
    /// </summary>
    private List<EditContext> _EditContextStack;
    /// <summary>
    /// Completion actions stored by ForceCancelAction per edit context, then run and removed by
    /// ActionCompleted for that context.
    /// </summary>
    private Dictionary<EditContext, Action> _ForceCancelCompletedActions;

    public Guid InvokeActionId
    {
      // Guid.Empty when no action is running, since LastOrDefault returns the default for an empty
      // list.
      get { lock (_InvokeActionIdStack) { return _InvokeActionIdStack.LastOrDefault(); } }
    }

    public BuiltinDialogSupport([InjectAttribute] IDtmEnvironment environment)
      : base(environment)
    {
      _BuiltinDialogCallbackInfoMap = new BuiltinDialogInfoMap();
      _InvokeActionIdStack = new List<Guid>();
      _EditContextStack = new List<EditContext>();
      _ForceCancelCompletedActions = new Dictionary<EditContext, Action>();
      _ActionRequestWasCanceled = false;

      // Заглушки обработчиков по умолчанию
      HandleActionRequestCallback = (sender, args) => { return; };
      WarningMessageDialogCallback = (text, details) => { return; };
    }

    /// <summary>
    /// After Release the collections and callbacks are null, so any later call to the other members
    /// throws NullReferenceException.
    /// </summary>
    public override void Release()
    {
      lock (_ForceCancelCompletedActions)
      {
        _ForceCancelCompletedActions.Clear();
        _ForceCancelCompletedActions = null;
      }

      _BuiltinDialogCallbackInfoMap.Clear();
      _InvokeActionIdStack.Clear();
      _EditContextStack.Clear();

      _BuiltinDialogCallbackInfoMap = null;
      _InvokeActionIdStack = null;
      _EditContextStack = null;

      HandleActionRequestCallback = null;
      WarningMessageDialogCallback = null;

      base.Release();
    }

    #region IDmsBuiltinDialogSupport Members

    public void StartShowAcknowledgeDialog(EditContext editContext, CallIdentifier callIdentifier, string acknowledgmentRequest, ICallback<VoidResult> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      // Each request gets a fresh Guid, so the map's silent skip of duplicate keys does not drop
      // it. The entry is added before the handler runs, so an early completion can find it.
      var trsId = Guid.NewGuid();
      _BuiltinDialogCallbackInfoMap.Add(trsId, new AcknowledgmentBuiltinResponse(callIdentifier, callback));
      ProcessActionRequest(editContext, trsId, acknowledgmentRequest);
    }

    public void StartShowDelayMessageDialog(EditContext editContext, CallIdentifier callIdentifier, string delayMessageRequest, ICallback<VoidResult> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      var trsId = Guid.NewGuid();
      _BuiltinDialogCallbackInfoMap.Add(trsId, new DelayBuiltinResponse(callIdentifier, callback));
      ProcessActionRequest(editContext, trsId, delayMessageRequest);
    }

    public void StartShowParameterInputDialog(EditContext editContext, CallIdentifier callIdentifier, string inputRequest, ICallback<VoidResult> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      var trsId = Guid.NewGuid();
      _BuiltinDialogCallbackInfoMap.Add(trsId, new ParameterInputBuiltinResponse(callIdentifier, callback));
      ProcessActionRequest(editContext, trsId, inputRequest);
    }

    public void StartShowInputDialog(EditContext editContext, CallIdentifier callIdentifier, string inputRequest, ICallback<Value> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      var trsId = Guid.NewGuid();
      _BuiltinDialogCallbackInfoMap.Add(trsId, new InputBuiltinResponse(callIdentifier, callback));
      ProcessActionRequest(editContext, trsId, inputRequest);
    }

    public void StartShowMenuDialog(EditContext editContext, CallIdentifier callIdentifier, string showMenuRequest, ICallback<uint> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      var trsId = Guid.NewGuid();
      // Menu dialogs complete with the selected button number from a UID response.
      _BuiltinDialogCallbackInfoMap.Add(trsId, new UidBuiltinResponse(callIdentifier, callback));
      ProcessActionRequest(editContext, trsId, showMenuRequest);
    }

    public void StartShowMethodAbortedDialog(EditContext editContext, CallIdentifier callIdentifier, string abortRequest, ICallback<VoidResult> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      var trsId = Guid.NewGuid();
      _BuiltinDialogCallbackInfoMap.Add(trsId, new AbortBuiltinResponse(callIdentifier, callback));
      ProcessActionRequest(editContext, trsId, abortRequest);
    }

    public void StartShowSelectionDialog(EditContext editContext, CallIdentifier callIdentifier, string selectionRequest, ICallback<uint> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      var trsId = Guid.NewGuid();
      _BuiltinDialogCallbackInfoMap.Add(trsId, new SelectionBuiltinResponse(callIdentifier, callback));
      ProcessActionRequest(editContext, trsId, selectionRequest);
    }

    public void StartUpdateDialogInformation(EditContext editContext, CallIdentifier callIdentifier, string infoRequest, ICallback<VoidResult> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      var trsId = Guid.NewGuid();
      _BuiltinDialogCallbackInfoMap.Add(trsId, new InfoBuiltinResponse(callIdentifier, callback));
      ProcessActionRequest(editContext, trsId, infoRequest);
    }

    public void StartAbortingNotification(EditContext editContext, CallIdentifier callIdentifier, string abortingNotification, ICallback<VoidResult> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      var trsId = Guid.NewGuid();
      // Aborting notifications reuse the info response and complete with no value.
      _BuiltinDialogCallbackInfoMap.Add(trsId, new InfoBuiltinResponse(callIdentifier, callback));
      ProcessActionRequest(editContext, trsId, abortingNotification);
    }

    public void StartOnMethodDebugInfo(EditContext editContext, CallIdentifier callIdentifier, string methodDebugXmlOutput, ICallback<string> callback)
    {
      #region Проверка входящих данных

      if (callback == null) { throw new ArgumentNullException("callback"); }

      #endregion //Проверка входящих данных

      // Debug output is not sent to the handler or stored; the callback finishes at once with the
      // XML as its result.
      var response = new MethodDebugBuiltinResponse(callIdentifier, callback, methodDebugXmlOutput);
      response.ExecuteCallback();
    }

    #endregion //IDmsBuiltinDialogSupport Members

    /// <summary>
    /// Must be paired with ActionCompleted using the same id and context. Nested actions stack up,
    /// and the newest id becomes InvokeActionId.
    /// </summary>
    public void ActionStarted(Guid invokeActionId, EditContext editContext)
    {
      lock (_InvokeActionIdStack)
      {
        _InvokeActionIdStack.Add(invokeActionId);
        _EditContextStack.Add(editContext);
      }
    }

    public void ActionCompleted(Guid invokeActionId, EditContext editContext)
    {
      lock (_InvokeActionIdStack)
      {
        // A mismatch is only logged, and the given id is still removed even if it is not the
        // newest entry. InvokeActionId re-enters the lock already held here.
        if (invokeActionId != InvokeActionId)
        {
          Logger.LogError(this, "The ActionCompleted({0}) is called, but current InvokeActionId={1} is expected.", invokeActionId, InvokeActionId);
        }

        _InvokeActionIdStack.Remove(invokeActionId);
        // After ForceCancelAction the context is already gone, and this removal does nothing.
        _EditContextStack.Remove(editContext);
      }

      Action forceCancelCompletedAction;
      lock (_ForceCancelCompletedActions)
      {
        _ForceCancelCompletedActions.TryGetValue(editContext, out forceCancelCompletedAction);
        _ForceCancelCompletedActions.Remove(editContext);
      }

      // The deferred action runs outside both locks, after the stacks are updated.
      if (forceCancelCompletedAction != null)
      {
        forceCancelCompletedAction();
      }
    }

    /// <summary>
    /// Looks up the response object by transaction id, lets it notify its callback, then removes
    /// the entry. An unknown id, for example one already completed or cleared by ForceCancelAction,
    /// is only logged.
    /// </summary>
    public void FireBuiltinCompletion(Guid trsId, ActionResponse response)
    {
      var builtinResponse = _BuiltinDialogCallbackInfoMap.TryGetValue(trsId);
      if (builtinResponse != null)
      {
        // A pending cancel mark replaces the response for this one completion and is then reset,
        // so later completions are unaffected.
        if (_ActionRequestWasCanceled)
        {
          response = new ActionResponse(null, "You cancelled the ActionRequest".Loc(Alize), null);
          _ActionRequestWasCanceled = false;
        }

        builtinResponse.NotifyComplete(response);
        _BuiltinDialogCallbackInfoMap.Remove(trsId);
      }
      else
      {
        Logger.LogError("Fdi-DD-Method.BO.BuiltinDialogSupport.FireBuiltinCompletion", "The TransactionId={0} is unknown.", trsId);
      }
    }

    /// <summary>
    /// Volatile because MarkActionRequestAsCanceled sets it and FireBuiltinCompletion reads and
    /// resets it without a lock.
    /// </summary>
    private volatile bool _ActionRequestWasCanceled = false;

    public void MarkActionRequestAsCanceled()
    {
      _ActionRequestWasCanceled = true;
    }

    /// <summary>
    /// If the context belongs to a running action, it is removed so further builtins on it are
    /// refused. Its completion action is then held until ActionCompleted, and every pending dialog
    /// in the map, not only those of this context, is failed with the cancellation text. Otherwise
    /// the completion action runs at once.
    /// </summary>
    public void ForceCancelAction(EditContext editContext, Action actionsCompleted)
    {
      bool wasCanceled = false;

      lock (_InvokeActionIdStack)
      {
        if (_EditContextStack.Contains(editContext))
        {
          wasCanceled = true;
          _EditContextStack.Remove(editContext);
        }
      }

      if (wasCanceled)
      {
        lock (_ForceCancelCompletedActions)
        {
          _ForceCancelCompletedActions.Add(editContext, actionsCompleted);
        }

        // Iterates the snapshot list returned by the synchronized map, so callbacks run here do
        // not disturb the enumeration.
        foreach (var item in _BuiltinDialogCallbackInfoMap.GetEnumerator())
        {
          const string reason = "The execution of builtins was forced to be cancelled.";
          ActionResponse response = new ActionResponse(null, reason.Loc(Alize), null);
          item.Value.NotifyComplete(response);
        }

        // Entries are removed only after all notifications, so a later FireBuiltinCompletion for
        // any of them is logged as unknown.
        _BuiltinDialogCallbackInfoMap.Clear();
      }
      else if (actionsCompleted != null)
      {
        actionsCompleted();
      }
    }

    /// <summary>
    /// Fails the request through FireBuiltinCompletion, which reaches the registered callback, when
    /// no action is running or the edit context is not active. Otherwise it passes the request to
    /// the handler.
    /// </summary>
    private void ProcessActionRequest(EditContext editContext, Guid trsId, string request)
    {
      Logger.LogInfo("Fdi-DD-Method.BO.BuiltinDialogSupport.ProcessActionRequest",
        string.Format("InvokeActionId={0};{3} TransactionId={1};{3} Request={2}",
          InvokeActionId, trsId, request, Environment.NewLine));

      if (InvokeActionId == Guid.Empty)
      {
        const string reason = "Execution of built-in dialogs from Pre/Post Read or Pre/Post Write actions are not allowed.";
        Logger.LogError(this, "{0} Action request: {1}", reason, request);
        FireBuiltinCompletion(trsId, new ActionResponse(null, reason.Loc(Alize), null));
        return;
      }

      bool containsEditContext;
      lock (_InvokeActionIdStack)
      { containsEditContext = _EditContextStack.Contains(editContext); }
      if (!containsEditContext)
      {
        const string reason = "A builtin can not be executed on the passed edit context";
        Logger.LogWarning(this, "{0} Action request: {1}", reason, request);
        FireBuiltinCompletion(trsId, new ActionResponse(null, reason.Loc(Alize), null));
        return;
      }

      try
      {
        Logger.LogInfo("Fdi-DD-Method.BO.BuiltinDialogSupport.ProcessActionRequest.HandleCallback",
          string.Format("InvokeActionId={0};{3} TransactionId={1};{3} Request={2}",
            InvokeActionId, trsId, request, Environment.NewLine));
        // If the handler throws, the transaction is completed at once with the exception message
        // instead of waiting for the host.
        HandleActionRequestCallback(null, new BuiltinArgs(InvokeActionId, trsId, request));
      }
      catch (Exception error)
      {
        Logger.LogError("Fdi-DD-Method.BO.BuiltinDialogSupport.ProcessActionRequest.HandleCallback", error,
          string.Format("InvokeActionId={0};{3} TransactionId={1};{3} Request={2}",
            InvokeActionId, trsId, request, Environment.NewLine));
        FireBuiltinCompletion(trsId, new ActionResponse(null, error.Message, null));
      }
    }
  }
}
