/*
 * Drives the pending-action dialog for one device action and answers the requests and errors the
 * device side sends while the action runs. A PendingAction moves from Created to Operating when
 * the dialog is first shown, which happens on an explicit show, on the first action request or on
 * the first error. It moves to Closed after ActionExecutionFinished has closed the dialog, and
 * then calls its owner's callback; the callback reports success only if execution succeeded and no
 * aborting notification came in. Action requests arrive as UID XML. Aborting notifications are
 * confirmed directly, info requests complete at once, and other requests are handed to
 * PendingActionViewModel, which shares the ManualAsyncResult. The nested PendingActionControl lets
 * the host ask to close the dialog. Work is posted to the dispatcher so state changes happen on
 * the UI thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.ComponentModel;

using Fdi.Dtm.Ui;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Common;
using Fdi.Ui.ViewModel.PendingAction;
using Fdi.Ui.View;
using Fdi.DeviceAccess;
using System.Windows.Forms;

namespace Fdi.Ui.Presentation
{
    /// <summary>
    /// Class is responsible for managing PendingActionWindow lifetime and supporting IPendingAction interface
    /// </summary>
    internal sealed class PendingAction : IPendingAction
    {
        /// <summary>
        /// Lifecycle of the dialog; there is no transition back to an earlier state.
        /// </summary>
        private enum WindowState
        {
            Created,
            Operating,
            Closed,
        }

        private readonly Dispatcher _dispatcher;
        private readonly IUidRendererState _rendererState;
        private readonly Action<bool> _executionCompletedCallback;
        /// <summary>
        /// Set by the first aborting notification. From then on the abort command is disabled and
        /// the overall result is reported as failed.
        /// </summary>
        private bool _abortingNotificationReceived;
        private readonly DelegateCommand _abortCommand;
        private readonly PendingActionViewModel _pendingActionViewModel;
        private readonly FrameworkElement _pendingActionView;
        private readonly IPendingActionDialog _pendingActionDialog;
        private WindowState _state;
        /// <summary>
        /// Set when the user aborts, and cleared when the next non-aborting request arrives, which
        /// re-enables the abort command.
        /// </summary>
        private bool _cancelRequested;
        /// <summary>
        /// Set by ActionExecutionFinished just before closing; PendingActionControl.Close uses it
        /// to accept a close that follows completion and to refuse any other close.
        /// </summary>
        private bool _closeRequested;

        #region Construction

        public PendingAction
            (
            IUidRendererState rendererState,
            IPendingActionDialog newPendingActionDialog,
            string titleOfPendingActionWindow,
            string help,
            System.Action<bool> executionCompletedCallback
            )
        {
            _dispatcher = rendererState.Dispatcher;
            _rendererState = rendererState;
            _executionCompletedCallback = executionCompletedCallback;
            _pendingActionDialog = newPendingActionDialog;

            _abortingNotificationReceived = false;
            // The abort command is enabled only while neither flag is set; each change to either
            // flag is followed by FireCanExecuteChanged so the button state refreshes.
            _abortCommand = new DelegateCommand(param => TryToCancelAction(), param => !_abortingNotificationReceived && !_cancelRequested);

            _pendingActionViewModel = new PendingActionViewModel(_rendererState, _abortCommand, titleOfPendingActionWindow, help);
            // A null view is only traced; the dialog is still shown with it later.
            _pendingActionView = rendererState.ViewFactory.CreatePendingActionView(_pendingActionViewModel);
            if (_pendingActionView == null)
            {
                TraceError("Failed to create pending action view.");
            }
            // Writes through to the dialog's title; a null title becomes empty.
            Title = titleOfPendingActionWindow ?? string.Empty;
            ToolTip = help;
            // Later changes to the view model's Label and Help are copied to the dialog title and
            // the tooltip.
            _pendingActionViewModel.PropertyChanged += OnPendingActionViewModelPropertyChanged;

            _state = WindowState.Created;
            _cancelRequested = false;
            _closeRequested = false;
        }

        private void OnPendingActionViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(PendingActionViewModel.Label))
            {
                Title = _pendingActionViewModel.Label;
            }
            else if (args.PropertyName == nameof(PendingActionViewModel.Help))
            {
                ToolTip = _pendingActionViewModel.Help;
            }
        }


        /// <summary>
        /// Backed by the dialog itself, so reading it returns whatever the dialog holds.
        /// </summary>
        public string Title
        {
            get { return _pendingActionDialog.Title; }
            private set { _pendingActionDialog.Title = value; }
        }

        public object ToolTip { get; private set; }

        #endregion

        #region IPendingAction implementation

        /// <summary>
        /// Must be called on the dispatcher thread, because VerifyAccess throws elsewhere. It opens
        /// the dialog once and does nothing while Operating; after Closed it throws.
        /// </summary>
        public void ShowPendingActionWindow()
        {
            _dispatcher.VerifyAccess();

            switch (_state)
            {
                case WindowState.Created:
                    _state = WindowState.Operating;
                    _pendingActionDialog.ShowDialog(_pendingActionView, () => { });
                    break;

                case WindowState.Operating:
                    return;

                case WindowState.Closed:
                    throw new UiEngineException(UiEngineErrorCode.ErrorPendingActionWindowClosed);

                default:
                    throw new UiEngineException(UiEngineErrorCode.ErrorPendingActionWindowUnknown);
            }
        }

        /// <summary>
        /// May be called from any thread. If the dialog is open or was never shown, it marks the
        /// close as requested and closes it, reporting after the close completes; if the dialog is
        /// already closed, it reports at once. Errors go to the unhandled-exception event.
        /// </summary>
        void IPendingAction.ActionExecutionFinished(bool executionSuceeded)
        {
            _dispatcher.BeginInvoke((Action)delegate()
            {
                try
                {
                    switch (_state)
                    {
                        case WindowState.Created:
                        case WindowState.Operating:
                            _closeRequested = true;
                            _pendingActionDialog.BeginClose((ar) => OnPendingActionDialogCloseCompleted(ar, executionSuceeded), null);
                            break;

                        case WindowState.Closed:
                            ReportActionExecutionCompletion(executionSuceeded);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(e, false));
                }
            });
        }

        /// <summary>
        /// ErrorPendingActionWindowNotClosed means the close was refused: the state stays unchanged
        /// and no completion is reported. Any other error is traced, and the dialog is treated as
        /// closed.
        /// </summary>
        private void OnPendingActionDialogCloseCompleted(IAsyncResult asyncResult, bool executionSuceeded)
        {
            _dispatcher.BeginInvoke((Action)delegate()
            {
                try
                {
                    _pendingActionDialog.EndClose(asyncResult);
                }
                catch (Exception e)
                {
                    var uiEngineException = e as UiEngineException;
                    if (uiEngineException != null && uiEngineException.ErrorCode == UiEngineErrorCode.ErrorPendingActionWindowNotClosed)
                    {
                        return;
                    }
                    else
                    {
                        Trace("Fails to close pending action dialog. Exception:" + e.Message);
                    }
                }

                _state = WindowState.Closed;
                ReportActionExecutionCompletion(executionSuceeded);
            });
        }

        /// <summary>
        /// Example: with executionSuceeded true and an aborting notification received, the callback
        /// gets false and a trace explains why.
        /// </summary>
        private void ReportActionExecutionCompletion(bool executionSuceeded)
        {
            if (executionSuceeded && _abortingNotificationReceived)
            {
                Trace("IPendingAction.ExecutionFinished with succeeded argument 'true' even though Pending action received AbortingNotification -PendingAction considered as failed.");
            }
            //The Pending Action is considered to have succeeded only of the method invocation succeeded and Aborting notification has not been received
            _executionCompletedCallback(executionSuceeded && !_abortingNotificationReceived);
        }

        public event EventHandler AbortRequestedByUser;

        #endregion

        #region IActionRequestHandler implementation

        private void Trace(string message)
        {
            if (_rendererState.Trace != null)
            {
                _rendererState.Trace.TraceEvent(Fdi.Frame.TraceEventTypes.Information, String.Empty, message);
            }
        }

        private void TraceError(string message)
        {
            if (_rendererState.Trace != null)
            {
                _rendererState.Trace.TraceEvent(Fdi.Frame.TraceEventTypes.Error, String.Empty, message);
            }
        }

        /// <summary>
        /// Returns at once and posts two steps to the dispatcher, in order: make sure the window is
        /// shown, then handle the request. The first step fails the result if the window is already
        /// closed.
        /// </summary>
        public IAsyncResult BeginHandleActionRequest
            (
            string actionRequestUid,
            IEditContext editContext,
            Fdi.Frame.TraceEventTypes traceLevel,
            Context context,
            ViewsFactory customViewFactory,
            AsyncCallback asyncCallback,
            object asyncState
            )
        {
            var asyncResult = new ManualAsyncResult<string>(asyncCallback, asyncState);

            // Ensure the pending action view is shown to user
            _dispatcher.BeginInvoke((Action)(() => EnsurePendingActionWindow(asyncResult)));

            _dispatcher.BeginInvoke((Action)(() => HandlePendingActionRequest(asyncResult, actionRequestUid, editContext, traceLevel, context, customViewFactory)));

            return asyncResult;
        }

        /// <summary>
        /// Shows the window on the first request; an open window is left as it is.
        /// </summary>
        private void EnsurePendingActionWindow(ManualAsyncResult<string> asyncResult)
        {
            switch (_state)
            {
                case WindowState.Created:
                    ShowPendingActionWindow();
                    break;

                case WindowState.Closed:
                    asyncResult.ReportFailure(new UiEngineException(UiEngineErrorCode.ErrorPendingActionWindowClosed));
                    break;

                case WindowState.Operating:
                    return;

                default:
                    asyncResult.ReportFailure(new UiEngineException(UiEngineErrorCode.ErrorPendingActionWindowUnknown));
                    break;
            }
        }

        /// <summary>
        /// Parses the UID document and rejects anything that is not an action request. An aborting
        /// notification is recorded once and confirmed. Any other request clears a pending user
        /// cancel. An info request either only updates the prompt of the request already shown, or
        /// is displayed like other requests; info requests are then completed immediately, while
        /// other requests complete when the view model reports.
        /// </summary>
        private void HandlePendingActionRequest(
            ManualAsyncResult<string> asyncResult,
            string actionRequestUid,
            IEditContext editContext,
            Fdi.Frame.TraceEventTypes traceLevel,
            Context context,
            ViewsFactory customViewFactory)
        {

            // Validation and tracing follow the renderer's settings; a null result means the
            // document could not be parsed.
            UidLayoutInformation uidInformation = UidXmlSerializer.Deserialize(actionRequestUid, _rendererState.ValidateUidInput, _rendererState.Trace);
            if (uidInformation == null)
            {
                asyncResult.ReportFailure(new InvalidDataException("Invalid action request uid document received. " + actionRequestUid));
                return;
            }

            var actionRequest = uidInformation.Item as ActionRequestT;

            if (actionRequest == null)
            {
                asyncResult.ReportFailure(new UiEngineException(UiEngineErrorCode.ActionRequestMissing));
                return;
            }

            if (actionRequest.Item is AbortingNotificationT)
            {
                if (!_abortingNotificationReceived)
                {
                    _abortingNotificationReceived = true;
                    _abortCommand.FireCanExecuteChanged();
                }

                // Every aborting notification gets a confirmation, including repeated ones.
                string actionResponseUid = CreateActionResponseUid(ActionResponseType.AbortingNotificationConfirmation);
                asyncResult.ReportCompletion(actionResponseUid);
                return;
            }

            if (_cancelRequested)
            {
                _cancelRequested = false;
                _abortCommand.FireCanExecuteChanged();
            }

            var infoRequest = actionRequest.Item as InfoRequestT;
            // When a request is already displayed, an info request only replaces its prompt and
            // leaves the view and its buttons in place.
            if (infoRequest != null && _pendingActionViewModel.CurrentActionRequest != null)
            {
                _pendingActionViewModel.CurrentActionRequest.Prompt = infoRequest.Message;
            }
            else
            {
                // A previously shown info request view is cleared before a new request is
                // displayed.
                if (_pendingActionViewModel.CurrentActionRequest is InfoRequestViewModel)
                {
                    _pendingActionViewModel.ResetCurrentActionRequestAndButtons();
                }
                try
                {
                    // Hosts whose dialog also implements IPendingActionDialog2 get the message
                    // window style for info requests; other hosts keep their style.
                    if (actionRequest.Item is InfoRequestT && _pendingActionDialog != null)
                    {
                        IPendingActionDialog2 pendingActionDialog2 = _pendingActionDialog as IPendingActionDialog2;
                        if (pendingActionDialog2 != null)
                        {
                            pendingActionDialog2.SetWindowStyleForPutMessage();
                        }
                    }
                    _pendingActionViewModel.HandleActionRequest(asyncResult, actionRequest, editContext, traceLevel, context, customViewFactory);
                }
                catch (Exception e)
                {
                    // Any failure in displaying the request fails only this request's result.
                    asyncResult.ReportFailure(e);
                    return;
                }
            }
            
            // Info requests never wait for the user: both paths above end with an immediate info
            // response.
            if (infoRequest != null)
            {
                string actionResponseUid = InfoRequestViewModel.CreateInfoResponseUidXml();
                asyncResult.ReportCompletion(actionResponseUid);
            }
        }

        /// <summary>
        /// Builds a response document whose ItemElementName selects the response type, around an
        /// empty ResponseT.
        /// </summary>
        private static string CreateActionResponseUid(ActionResponseType responseType)
        {
            var actionReponse = new UidLayoutInformation()
            {
                Item = new ActionResponseT() { Item = new ResponseT(), ItemElementName = responseType }
            };
            return UidXmlSerializer.Serialize(actionReponse);
        }


        /// <summary>
        /// Blocks until the request completes. On the dispatcher thread it throws instead of
        /// waiting, because the steps that complete the result are posted to that same dispatcher.
        /// </summary>
        public string EndHandleActionRequest(IAsyncResult asyncResult)
        {
            var result = (ManualAsyncResult<string>)asyncResult;

            if (!result.IsCompleted && _dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("Action Request has not completed yet. Cannot wait for the thread to complete.");
            }

            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        /// <summary>
        /// Acts only while Operating, only once until the next request clears the cancel flag, and
        /// only when something subscribes to AbortRequestedByUser. It raises the event, then
        /// cancels the request on display, if any.
        /// </summary>
        internal void TryToCancelAction()
        {
            switch (_state)
            {
                case WindowState.Created:
                case WindowState.Closed:
                    break;

                case WindowState.Operating:

                    // cancel is requested only if the pending action window was created and has not been closed
                    if (!_abortingNotificationReceived && !_cancelRequested && AbortRequestedByUser != null)
                    {
                        _cancelRequested = true;
                        AbortRequestedByUser(this, EventArgs.Empty);
                        if (_pendingActionViewModel.CurrentAsyncResult != null)
                        {
                            _pendingActionViewModel.CancelCurrentActionRequest();
                        }
                        _abortCommand.FireCanExecuteChanged();
                    }
                    break;
            }

        }

        /// <summary>
        /// The request cancelled is whichever one the view model currently holds; if none is
        /// pending, nothing happens.
        /// </summary>
        public void CancelHandleActionRequest(IAsyncResult asyncResult)
        {
            // cancelation could be invoked on the thread other than UI thread, make sure that we set completion result on UI thread
            _dispatcher.BeginInvoke((Action)delegate()
            {
                if (_pendingActionViewModel.CurrentAsyncResult != null)
                {
                    _pendingActionViewModel.CurrentAsyncResult.ReportFailure(new OperationCanceledException("The asynchronous operation 'HandleActionRequest' of the pending action window was cancelled by the invoker."));
                    _pendingActionViewModel.ResetCurrentActionRequestAndButtons();
                }
            });
        }

        #endregion

        #region IErrorHandler implementation

        /// <summary>
        /// Uses the same show-or-fail step as action requests, then lets the view model show the
        /// message; the result completes with true when the view model calls back.
        /// </summary>
        public IAsyncResult BeginShowError(string errorMessage, AsyncCallback asyncCallback, object asyncState)
        {
            var asyncResult = new ManualAsyncResult<bool>(asyncCallback, asyncState);

            _dispatcher.BeginInvoke((Action)delegate()
            {
                switch (_state)
                {
                    case WindowState.Created:
                        ShowPendingActionWindow();
                        break;

                    case WindowState.Closed:
                        asyncResult.ReportFailure(new UiEngineException(UiEngineErrorCode.ErrorPendingActionWindowClosed));
                        break;

                    case WindowState.Operating:
                        return;

                    default:
                        asyncResult.ReportFailure(new UiEngineException(UiEngineErrorCode.ErrorPendingActionWindowUnknown));
                        break;
                }
            });

            _dispatcher.BeginInvoke((Action)delegate()
            {
                try
                {
                    _pendingActionViewModel.ShowError(errorMessage,
                        delegate()
                        {
                            asyncResult.ReportCompletion(true);
                        });
                }
                catch (Exception e)
                {
                    asyncResult.ReportFailure(e);
                }
            });

            return asyncResult;
        }

        /// <summary>
        /// Same threading rule as EndHandleActionRequest: waiting on the dispatcher thread for an
        /// unfinished result throws.
        /// </summary>
        public void EndShowError(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> result = (ManualAsyncResult<bool>)asyncResult;

            if (!result.IsCompleted && _dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("Action Request has not completed yet. Cannot wait for completion on Ui thread.");
            }

            result.AsyncWaitHandle.WaitOne();
            var r = result.Result;
        }

        #endregion

        #region IPendingActionControl implementations
        /// <summary>
        /// Given to the host when the dialog is created, before the PendingAction exists;
        /// SetPendingAction must be called before BeginClose, which uses the PendingAction's
        /// dispatcher.
        /// </summary>
        internal class PendingActionControl : IPendingActionControl
        {
            private PendingAction _pendingAction;
            private Dispatcher _dispatcher;

            public void SetPendingAction(PendingAction pendingAction)
            {
                _pendingAction = pendingAction;
                _dispatcher = _pendingAction._dispatcher;
            }

            public IAsyncResult BeginClose(AsyncCallback callback, object asyncState)
            {
                var asyncResult = new ManualAsyncResult<bool>(callback, asyncState);

                _dispatcher.BeginInvoke((Action)(() => Close(asyncResult)));

                return asyncResult;
            }

            /// <summary>
            /// Unlike the other End methods, it reads Result without first waiting on the handle.
            /// </summary>
            public void EndClose(IAsyncResult asyncResult)
            {
                var result = (ManualAsyncResult<bool>)asyncResult;

                if (!result.IsCompleted && _dispatcher.CheckAccess())
                {
                    throw new InvalidOperationException("It is illegal to wait for the completion of pending action dialog closing on UI thread.");
                }

                var r = result.Result;
            }

            /// <summary>
            /// If the window is not Operating, the close succeeds. A running nested action makes it
            /// fail. A close that follows ActionExecutionFinished cancels any displayed request and
            /// succeeds. Any other close is treated as a user abort and fails with the same
            /// not-closed error that OnPendingActionDialogCloseCompleted treats as a refusal.
            /// </summary>
            private void Close(ManualAsyncResult<bool> manualAsyncResult)
            {
                if (_pendingAction._state != WindowState.Operating)
                {
                    manualAsyncResult.ReportCompletion(true);
                    return;
                }

                if (_pendingAction._pendingActionViewModel.IsExecutingNestedAction)
                {
                    manualAsyncResult.ReportFailure(new UiEngineException(UiEngineErrorCode.NestedActionExecutionInProgress));
                    return;
                }

                if (_pendingAction._closeRequested)
                {
                    if (_pendingAction._pendingActionViewModel.CurrentAsyncResult != null)
                    {
                        _pendingAction._pendingActionViewModel.CancelCurrentActionRequest();
                    }

                    manualAsyncResult.ReportCompletion(true);
                }
                else
                {
                    _pendingAction.TryToCancelAction();
                    manualAsyncResult.ReportFailure(new UiEngineException(UiEngineErrorCode.ErrorPendingActionWindowNotClosed));
                }
            }
        }

        #endregion

    }
}
