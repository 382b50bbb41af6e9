/*
 * Runs a menu display's init, pre-edit, post-edit and exit action lists as an asynchronous state
 * machine and counts how many users hold the display. The first InitializeUsage call initializes
 * the parent controller through the same API, then runs init and pre-edit actions; callers
 * arriving meanwhile are queued and receive the outcome together. UninitializeUsage decrements the
 * count and, when no usage remains, runs post-edit and exit actions and then releases the parent.
 * Empty action lists complete through the dispatcher, and the UI is disabled while device actions
 * run.
 */
using System;
using System.Collections.Generic;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Layout
{
    /// <summary>
    ///     Coordinator of init/pre-edit/post-edit/exit methodes, for one menu display usage.
    ///     The goal is to invoke methods in the right order, and to avoid executing the exit method if not necessary.
    ///     In order to do that : 
    ///     - request parent menu controller to execute its init method before doing its own init action.
    /// </summary>
    internal sealed class MenuActionController
    {
        // Construction
        // ------------
        public MenuActionController(DeviceContext deviceContext, IUidRendererState rendererState, MenuActionController parent = null)
        {
            _deviceContext = deviceContext;
            _rendererState = rendererState;
            _parent = parent;
            _state = State.Uninitialized;
            _usageCount = 0;
            _requestsWaitingForInitialization = null;
            // Both flags start true and are set back to true during the regular teardown after
            // their phase, so setting one to false suppresses only the next post-edit or exit run.
            InvokePostEditActions = true;
            InvokeExitActions = true;
        }

        /// <summary>
        /// Any list may be null or empty, in which case that phase completes without calling the
        /// device; the lists are read when each phase starts.
        /// </summary>
        public void SetActions(ActionListT initActions, ActionListT preEditActions, ActionListT postEditActions, ActionListT exitActions)
        {
            _initActions = initActions;
            _preEditActions = preEditActions;
            _postEditActions = postEditActions;
            _exitActions = exitActions;
        }

        // Public API
        // ----------
        public void InitializeUsage(Action<bool> continuation)
        {
            // When initialized, the usage is counted and the continuation runs synchronously with
            // true; while initialization is running, the request joins the pending list answered
            // by ReportInitializationCompletion.
            if (_state == State.Initialized)
            {
                _usageCount++;
                continuation.Invoke(true);
            }
            else if (_state == State.InitializingParent
                     || _state == State.InvokingInitAction
                     || _state == State.InvokingPreEditAction)
            {
                // Could cause an issue if after an error state, a third instance of this object would request for init:
                // the "waiting" one wouldn't be notified.
                _requestsWaitingForInitialization.Add(continuation);
            }
            else if (_state == State.InvokingPostEditAction
                     || _state == State.InvokingExitAction
                     || _state == State.UninitializingParent)
            {
                // During teardown the request is queued; ReportUninitializationCompletion sees the
                // non-empty list and restarts initialization once teardown has finished.
                if (_requestsWaitingForInitialization == null)
                    _requestsWaitingForInitialization = new List<Action<bool>> { continuation };
                else
                    _requestsWaitingForInitialization.Add(continuation);
            }
            else
            {
                // From Uninitialized a new pending list is started with this request, then either
                // the parent is initialized first or, at the root, the init action runs directly.
                _requestsWaitingForInitialization = new List<Action<bool>> { continuation };
                if (_parent != null)
                {
                    _state = State.InitializingParent;
                    _parent.InitializeUsage(InitializeParentUsageCompleted);
                }
                else
                {
                    InvokeInitAction(InvokeInitActionCompleted);
                }
            }
        }

        public void UninitializeUsage(Action continuation)
        {
            // Each call removes one counted usage; once the count is no longer positive, teardown
            // starts and the continuation is stored until ReportUninitializationCompletion runs
            // it.
            _usageCount--;
            if (_usageCount > 0)
            {
                continuation.Invoke();
            }
            else
            {
                _requestWaitingForUninitialization = continuation;
                InvokePostEditAction();
            }
        }

        public bool InvokePostEditActions { get; set; }
        public bool InvokeExitActions { get; set; }

        // Internal Read Logic
        // -------------------
        private void InitializeParentUsageCompleted(bool succeeded)
        {
            // A failed parent initialization skips this controller's actions entirely and fails
            // every queued request.
            if (!succeeded)
                ReportInitializationCompletion(false);
            else
                InvokeInitAction(InvokeInitActionCompleted);
        }

        private void InvokeInitAction(Action<bool> continuation)
        {
            _state = State.InvokingInitAction;
            // With no init actions the continuation is posted to the dispatcher with true, so
            // completion is asynchronous in the empty case as well.
            if (_initActions?.Action == null || _initActions.Action.Length == 0)
            {
                _rendererState.Dispatcher.BeginInvoke(new Action(() => continuation(true)));
            }
            else
            {
                var actions = _initActions.Action;
                // The UI is disabled while the device executes the list and re-enabled by the
                // completion handler; the first action's name and help label the whole execution.
                _rendererState.IsUiEnabled = false;
                _deviceContext.ExecuteAction(actions[0].Name, actions[0].Help, actions, ActionType.ImplicitAction,
                                             ( bool succeeded ) => { continuation( succeeded ); return null; } );
            }
        }

        private void InvokeInitActionCompleted(bool succeeded)
        {
            // Re-enabled unconditionally, also after the empty-list path where it was never
            // disabled.
            _rendererState.IsUiEnabled = true;

            // On failure the parent usage acquired earlier is released before the queued requests
            // are told false, keeping the parent's usage count balanced.
            if (!succeeded)
            {
                if (_parent != null)
                {
                    _state = State.UninitializingParent;
                    _parent.UninitializeUsage(() => ReportInitializationCompletion(false));
                }
                else
                {
                    ReportInitializationCompletion(false);
                }
            }
            else
            {
                InvokePreEditAction(InvokePreEditActionCompleted);
            }
        }

        private void InvokePreEditAction(Action<bool> continuation)
        {
            _state = State.InvokingPreEditAction;
            if (_preEditActions?.Action == null || _preEditActions.Action.Length == 0)
            {
                _rendererState.Dispatcher.BeginInvoke(new Action(()=>continuation(true)));
            }
            else
            {
                _rendererState.IsUiEnabled = false;
                var actions = _preEditActions.Action;
                _deviceContext.ExecuteAction( actions[0].Name,
                                              actions[0].Help,
                                              actions,
                                              ActionType.ImplicitAction,
                                              ( succeeded ) => { continuation( succeeded ); return null; } );
            }
        }

        private void InvokePreEditActionCompleted(bool succeeded)
        {
            _rendererState.IsUiEnabled = true;
            if (!succeeded)
            {
                // A failed pre-edit still runs the exit actions, because init already ran, then
                // releases the parent and fails the queued requests.
                InvokeExitAction(InvokeExitActionAfterFailedInitializationCompleted);
            }
            else
            {
                _state = State.Initialized;
                ReportInitializationCompletion(true);
            }
        }

        private void InvokeExitAction(Action continuation)
        {
            _state = State.InvokingExitAction;
            // Exit is skipped when InvokeExitActions is false or the list is empty; the device
            // result is ignored, so teardown continues whether or not the actions succeed.
            if (!InvokeExitActions || _exitActions?.Action == null || _exitActions.Action.Length == 0)
            {
                _rendererState.Dispatcher.BeginInvoke(new Action(continuation));
            }
            else
            {
                _rendererState.IsUiEnabled = false;
                var actions = _exitActions.Action;
                _deviceContext.ExecuteAction(actions[0].Name, actions[0].Help, actions, ActionType.ImplicitAction,
                                             ( succeeded ) => { continuation(); return null; } );
            }
        }

        private void InvokeExitActionAfterFailedInitializationCompleted()
        {
            _rendererState.IsUiEnabled = true;
            if (_parent != null)
            {
                _state = State.UninitializingParent;
                _parent.UninitializeUsage(() => ReportInitializationCompletion(false));
            }
            else
            {
                ReportInitializationCompletion(false);
            }
        }

        private void ReportInitializationCompletion(bool succeeded)
        {
            // On success every queued request becomes a usage. Example: two callers queued during
            // initialization raise _usageCount by 2, so two UninitializeUsage calls are needed
            // before teardown.
            _state = succeeded ? State.Initialized : State.Uninitialized;
            if (succeeded)
            {
                _usageCount += _requestsWaitingForInitialization.Count;
            }
            // The list is detached before callbacks run, so a callback that calls InitializeUsage
            // again works on the new state instead of the list being iterated.
            var requestsWaitingForInitialization = _requestsWaitingForInitialization;
            _requestsWaitingForInitialization = null;
            foreach (Action<bool> callback in requestsWaitingForInitialization)
            {
                callback(succeeded);
            }
        }

        private void InvokePostEditAction()
        {
            _state = State.InvokingPostEditAction;
            // As with exit, a false InvokePostEditActions flag or an empty list skips the device
            // call, and the device outcome does not affect the exit phase that follows.
            if (!InvokePostEditActions || _postEditActions?.Action == null || _postEditActions.Action.Length == 0)
            {
                _rendererState.Dispatcher.BeginInvoke(new Action(InvokePostEditActionCompleted));
            }
            else
            {
                _rendererState.IsUiEnabled = false;
                var actions = _postEditActions.Action;
                _deviceContext.ExecuteAction(actions[0].Name, actions[0].Help, actions, ActionType.ImplicitAction,
                                             ( succeeded ) => { InvokePostEditActionCompleted(); return null; } );
            }
        }

        private void InvokePostEditActionCompleted()
        {
            _rendererState.IsUiEnabled = true;
            InvokePostEditActions = true;
            InvokeExitAction(InvokeExitActionCompleted);
        }

        private void InvokeExitActionCompleted()
        {
            InvokeExitActions = true;
            _rendererState.IsUiEnabled = true;
            if (_parent != null)
            {
                _state = State.UninitializingParent;
                // The parent is released only after this controller's own exit actions finish, the
                // reverse of the parent-first order used for initialization.
                _parent.UninitializeUsage(ReportUninitializationCompletion);
            }
            else
            {
                ReportUninitializationCompletion();
            }
        }

        private void ReportUninitializationCompletion()
        {
            // Pre-condition: requests are waiting in _requestWaitingForUninitialization are no longer waiting for 
            // initialization: they have successfully uninitialized the menu, _usageCount == 0, and are
            // now waiting for a usage or the disposal of the menu display.
            var restartPending = _requestsWaitingForInitialization != null && _requestsWaitingForInitialization.Count != 0;
            // If InitializeUsage was called during teardown, the state is set to the next
            // initializing state before the stored callback runs, and initialization restarts
            // afterwards: with a parent the restart is posted to the dispatcher, at the root it
            // runs immediately.
            _state = !restartPending ? State.Uninitialized
                     : (_parent != null ? State.InitializingParent : State.InvokingInitAction);
            var callback = _requestWaitingForUninitialization;
            // The field is cleared before the callback runs, so the callback can start a new
            // uninitialization.
            _requestWaitingForUninitialization = null;
            callback();
            if (restartPending)
            {
                if (_parent != null)
                    _rendererState.Dispatcher.BeginInvoke(
                                          new Action(
                                              () =>
                                              {
                                                  _state = State.InitializingParent;
                                                  _parent.InitializeUsage(InitializeParentUsageCompleted);
                                              }));
                else
                    InvokeInitAction(InvokeInitActionCompleted);
            }
        }

        // Private fields
        // --------------
        private readonly DeviceContext _deviceContext;
        private readonly IUidRendererState _rendererState;
        private readonly MenuActionController _parent;
        private ActionListT _initActions;
        private ActionListT _preEditActions;
        private ActionListT _postEditActions;
        private ActionListT _exitActions;
        private State _state;
        /// <summary>
        /// Counts successful users only; queued requests are added to it only when initialization
        /// succeeds.
        /// </summary>
        private int _usageCount;
        /// <summary>
        /// Null when no request is waiting; otherwise holds continuations awaiting the outcome of
        /// the current or restarted initialization.
        /// </summary>
        private List<Action<bool>> _requestsWaitingForInitialization;
        private Action _requestWaitingForUninitialization;

        /// <summary>
        /// Initialization passes InitializingParent, InvokingInitAction and InvokingPreEditAction
        /// to Initialized; teardown passes InvokingPostEditAction, InvokingExitAction and
        /// UninitializingParent back to Uninitialized.
        /// </summary>
        private enum State
        {
            Uninitialized,
            InitializingParent,
            InvokingInitAction,
            InvokingPreEditAction,
            Initialized,
            InvokingPostEditAction,
            InvokingExitAction,
            UninitializingParent
        }
    }
}
