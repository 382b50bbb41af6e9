/*
 * Runs sequences of device actions one at a time on the renderer's dispatcher.
 * ExecuteActionSequence either starts a sequence or queues it behind the one already running. Each
 * sequence first takes a device lock through the edit context's access control. Then, for each
 * action in turn, it asks the window factory for a pending-action dialog, wraps the dialog in a
 * PendingAction and invokes the action. It moves on only when that PendingAction reports success.
 * Every failure, and the end of the actions, goes through
 * ReportCompletionAndContinueWithNextActionSequence, which calls the sequence's completion
 * callback, releases the lock and starts the next sequence; asynchronous callbacks are posted back
 * to the dispatcher before they touch the shared fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Fdi.Frame;

namespace Fdi.Ui.Presentation
{
    internal sealed class ActionExecutionController
    {
        private readonly IUidRendererState _rendererState;
        private readonly Dispatcher _dispatcher;
        private readonly IEditContext _editContext;
        /// <summary>
        /// Sequences that arrived while another was running; served first in, first out, but only
        /// after the current sequence and any continuation it returns.
        /// </summary>
        private readonly Queue<ActionExecutionInfo> _waitingActionSequences;
        /// <summary>
        /// The sequence being run, or null between sequences; error traces read its Title, and the
        /// completion step calls its callback.
        /// </summary>
        private ActionExecutionInfo _currentActionSequence;
        /// <summary>
        /// Position within the current sequence's Actions; Current is the action whose dialog is
        /// being created or that is executing.
        /// </summary>
        private IEnumerator<DataModel.ActionT> _currentActionEnumerator;
        /// <summary>
        /// True from the start of a sequence until the queue drains, so a second
        /// ExecuteActionSequence call is queued instead of running in parallel.
        /// </summary>
        private bool _actionExecutionPending;
        /// <summary>
        /// Set only after EndInitLock succeeds, so the completion step releases the lock only when
        /// it was really taken.
        /// </summary>
        private bool _deviceLocked;
        private readonly Fdi.DeviceAccess.NodeSpecifier _deviceNodeSpecifier;

        public ActionExecutionController(IUidRendererState rendererState, IEditContext editContext)
        {
            _rendererState = rendererState;
            _dispatcher = _rendererState.Dispatcher;
            _editContext = editContext;
            // The lock target has an empty node name; its online flag is true only when the
            // renderer runs in the Online context.
            _deviceNodeSpecifier = new Fdi.DeviceAccess.NodeSpecifier(string.Empty, rendererState.Context == Fdi.Dtm.Ui.Context.Online);
            _waitingActionSequences = new Queue<ActionExecutionInfo>();
            _currentActionSequence = null;
            _currentActionEnumerator = null;
            _actionExecutionPending = false;
            _deviceLocked = false;
        }

        /// <summary>
        /// Entry point; the flag is checked and set without locking, so callers are expected to use
        /// the dispatcher thread, where every other step of the controller runs.
        /// </summary>
        public void ExecuteActionSequence(ActionExecutionInfo actionSequence)
        {
            if (_actionExecutionPending)
            {
                _waitingActionSequences.Enqueue(actionSequence);
            }
            else
            {
                // Set before starting, so any call made while the start is still in progress is
                // queued.
                _actionExecutionPending = true;
                InvokeActionSequence(actionSequence);
            }
        }

        /// <summary>
        /// Stores the sequence, then asks for the lock asynchronously, and InitLockCompleted
        /// continues. If BeginInitLock throws, the sequence is completed as failed; _deviceLocked
        /// is still false, so no unlock is attempted.
        /// </summary>
        private void InvokeActionSequence(ActionExecutionInfo actionSequence)
        {
            _currentActionSequence = actionSequence;

            try
            {
                _editContext.AccessControl.BeginInitLock(_deviceNodeSpecifier, null, InitLockCompleted, null);
            }
            catch (Exception e)
            {
                TraceError("Failed to get lock for executing action " + _currentActionSequence.Title + ". Exception = " + e.Message);
                ReportCompletionAndContinueWithNextActionSequence(false);
            }
        }

        /// <summary>
        /// The lock callback may arrive on any thread, so the rest runs on the dispatcher. After
        /// EndInitLock it creates the enumerator, and either finishes at once or starts the first
        /// action.
        /// </summary>
        private void InitLockCompleted(IAsyncResult asyncResult)
        {
            _dispatcher.BeginInvoke((Action)delegate
            {
                try
                {
                    _editContext.AccessControl.EndInitLock(asyncResult);
                }
                catch (Exception e)
                {
                    TraceError("Failed to get lock for executing action " + _currentActionSequence.Title + ". Exception = " + e.Message);
                    ReportCompletionAndContinueWithNextActionSequence(false);
                    return;
                }

                _deviceLocked = true;
                _currentActionEnumerator = _currentActionSequence.Actions.GetEnumerator();

                // MoveNext must run before Current is valid; a sequence with no actions is
                // reported as succeeded while still holding the lock, which the completion step
                // then releases.
                if (!_currentActionEnumerator.MoveNext())
                {
                    // there are no actions to handle
                    ReportCompletionAndContinueWithNextActionSequence(true);
                }
                else
                {
                    CreatePendingActionWindowAndInvokeCurrentAction();
                }
            });
        }

        /// <summary>
        /// A continuation returned by the completion callback runs before anything queued, and the
        /// pending flag stays true. For example, with B queued, if A's callback returns A2, the
        /// order is A, A2, B.
        /// </summary>
        private void InvokeNextWaitingActionSequence(ActionExecutionInfo continuationActionSequence)
        {
            if (continuationActionSequence != null)
            {
                InvokeActionSequence(continuationActionSequence);
                return;
            }

            if (_waitingActionSequences.Count == 0)
            {
                _actionExecutionPending = false;
            }
            else
            {
                ActionExecutionInfo info = _waitingActionSequences.Dequeue();
                InvokeActionSequence(info);
            }
        }

        /// <summary>
        /// Each action gets its own dialog, built from the action's name, label and help. The
        /// control is created empty here and bound to its PendingAction in InvokeCurrentAction; it
        /// and the factory are captured so the creation callback can finish the dialog.
        /// </summary>
        private void CreatePendingActionWindowAndInvokeCurrentAction()
        {
            var windowFactory = _rendererState.DeviceInstanceUiManager.WindowFactory;
            var pendingActionControl = new PendingAction.PendingActionControl();

            try
            {
                windowFactory.BeginCreatePendingActionDialog(
                    _currentActionEnumerator.Current.Name,
                    _currentActionEnumerator.Current.Label,
                    _currentActionEnumerator.Current.Help,
                    _currentActionSequence.ActionType,
                    pendingActionControl,
                    _editContext,
                    _rendererState.LayoutSettings,
                    asyncResult => OnPendingActionWindowCreation(asyncResult, windowFactory, pendingActionControl),
                    null);
            }
            catch (Exception e)
            {
                TraceError("Failed to create pending action dialog for action " + _currentActionSequence.Title + ". Exception = " + e.Message);
                ReportCompletionAndContinueWithNextActionSequence(false);
            }
        }

        /// <summary>
        /// Runs on the dispatcher; a null dialog from the host is treated like a thrown exception,
        /// and both end the sequence as failed.
        /// </summary>
        private void OnPendingActionWindowCreation(IAsyncResult asyncResult, IDeviceWindowFactory windowFactory, PendingAction.PendingActionControl pendingActionControl)
        {
            _dispatcher.BeginInvoke((Action)delegate
            {
                IPendingActionDialog pendingActionDialog;
                try
                {
                    pendingActionDialog = windowFactory.EndCreatePendingActionDialog(asyncResult);

                    if (pendingActionDialog == null)
                    {
                        throw new Exception("Host failed to create pending action window");
                    }
                }
                catch (Exception e)
                {
                    TraceError("Failed to create pending action dialog for action" + _currentActionSequence.Title + ". Exception = " + e.Message);
                    ReportCompletionAndContinueWithNextActionSequence(false);
                    return;
                }

                InvokeCurrentAction(pendingActionDialog, pendingActionControl);
            });
        }

        /// <summary>
        /// Builds the PendingAction with the sequence's title and help, and OnActionCompletion as
        /// its callback. The control is bound before the action is invoked, so close requests from
        /// the host can reach it.
        /// </summary>
        private void InvokeCurrentAction(IPendingActionDialog pendingActionDialog, PendingAction.PendingActionControl pendingActionControl)
        {
            var pendingAction = new PendingAction(_rendererState, pendingActionDialog, _currentActionSequence.Title, _currentActionSequence.Help, OnActionCompletion);
            pendingActionControl.SetPendingAction(pendingAction);

            var action = _currentActionEnumerator.Current;

            try
            {
                // The action's node uses its Name and the same online flag as the lock;
                // pendingAction receives the requests and errors raised during execution.
                _editContext.InvokeAction(new Fdi.DeviceAccess.NodeSpecifier(action.Name, _rendererState.Context == Fdi.Dtm.Ui.Context.Online), pendingAction);
            }
            catch (Exception e)
            {
                TraceError("Failed to execute action " + _currentActionSequence.Title + ". Exception = " + e.Message);
                ReportCompletionAndContinueWithNextActionSequence(false);
                return;
            }

            // Only user actions show their window at once; others show it when the first
            // request or error arrives.
            if (_currentActionSequence.ActionType == ActionType.UserAction)
            {
                pendingAction.ShowPendingActionWindow();
            }
        }

        /// <summary>
        /// Called by PendingAction once its dialog has closed. Success advances to the next action,
        /// opening a new dialog; a failure ends the sequence and skips the remaining actions.
        /// </summary>
        private void OnActionCompletion(bool invocationSucceeded)
        {
            _dispatcher.BeginInvoke((Action)delegate
            {
                if (invocationSucceeded)
                {
                    // method invocation was successful. Check for additional methods to be executed.
                    if (_currentActionEnumerator.MoveNext())
                    {
                        // Invoke next method
                        CreatePendingActionWindowAndInvokeCurrentAction();
                    }
                    else
                    {
                        // There are no more methods to be executed.
                        ReportCompletionAndContinueWithNextActionSequence(true);
                    }
                }
                else
                {
                    // method invocatuon failed. Report completion
                    ReportCompletionAndContinueWithNextActionSequence(false);
                }
            });
        }

        /// <summary>
        /// The callback runs first, while the sequence is still set; an exception from it is traced
        /// and counts as no continuation. The fields are then cleared and the unlock is started but
        /// not awaited before the next sequence requests its own lock.
        /// </summary>
        private void ReportCompletionAndContinueWithNextActionSequence(bool invocationSucceeded)
        {
            ActionExecutionInfo continuationActionSequence = null;
            try
            {
                continuationActionSequence = _currentActionSequence.CompletionCallback(invocationSucceeded);
            }
            catch (Exception e)
            {
                TraceError(e.Message);
            }

            _currentActionSequence = null;
            _currentActionEnumerator = null;
            if (_deviceLocked)
            {
                _deviceLocked = false;
                UnlockDevice();
            }

            InvokeNextWaitingActionSequence(continuationActionSequence);
        }

        /// <summary>
        /// The lock release is not waited for; failures from either BeginExitLock or EndExitLock
        /// are raised through the renderer's unhandled-exception event instead of being traced.
        /// </summary>
        private void UnlockDevice()
        {
            try
            {
                _editContext.AccessControl.BeginExitLock(_deviceNodeSpecifier, ar =>
                {
                    _dispatcher.BeginInvoke((Action)delegate
                    {
                        try
                        {
                            _editContext.AccessControl.EndExitLock(ar);
                        }
                        catch (Exception e)
                        {
                            RaiseUnhandledExceptionEvent(e);
                        }
                    });
                }, null);
            }
            catch (Exception e)
            {
                RaiseUnhandledExceptionEvent(e);
            }
        }

        /// <summary>
        /// Nothing is written when the renderer has no trace source.
        /// </summary>
        private void TraceError(string message)
        {
            if (_rendererState.Trace != null)
            {
                _rendererState.Trace.TraceEvent(TraceEventTypes.Error, String.Empty, message);
            }
        }

        /// <summary>
        /// Handler exceptions are caught and traced, so they never escape into the dispatcher
        /// callbacks that call this.
        /// </summary>
        private void RaiseUnhandledExceptionEvent(Exception innerException)
        {
            try
            {
                var unhandledExceptionEventArgs = new UnhandledExceptionEventArgs(innerException, false);
                _rendererState.RaiseUnhandledExceptionEvent(this, unhandledExceptionEventArgs);
            }
            catch(Exception e)
            {
                TraceError("Exception occured in UnhandledExceptionEvent event handler: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Immutable description of one sequence: display text, the actions to run, their action type
    /// and the completion callback.
    /// </summary>
    internal class ActionExecutionInfo
    {
        private readonly string _title;
        private readonly string _help;
        private readonly IEnumerable<DataModel.ActionT> _actions;
        private readonly ActionType _actionType;
        /// <summary>
        /// Receives the overall success of the sequence and returns the next sequence to run at
        /// once, or null to continue with the queue.
        /// </summary>
        private readonly Func<bool, ActionExecutionInfo> _completionCallback;

        /// <summary>
        /// Convenience form for a single action, wrapped in a one-element array.
        /// </summary>
        public ActionExecutionInfo(string title, string help, DataModel.ActionT action, ActionType actionType, Func<bool, ActionExecutionInfo> completionCallback)
        {
            _title = title;
            _help = help;
            _actions = new DataModel.ActionT[] { action };
            _actionType = actionType;
            _completionCallback = completionCallback;
        }

        /// <summary>
        /// The enumerable is stored as given and only enumerated once the lock is obtained.
        /// </summary>
        public ActionExecutionInfo(string title, string help, IEnumerable<DataModel.ActionT> actions, ActionType actionType, Func<bool, ActionExecutionInfo> completionCallback)
        {
            _title = title;
            _help = help;
            _actions = actions;
            _actionType = actionType;
            _completionCallback = completionCallback;
        }

        public string Title { get { return _title; } }

        public string Help { get { return _help; } }

        public ActionType ActionType { get { return _actionType; } }

        internal IEnumerable<DataModel.ActionT> Actions { get { return _actions; } }

        public Func<bool, ActionExecutionInfo> CompletionCallback { get { return _completionCallback; } }
    }
}
