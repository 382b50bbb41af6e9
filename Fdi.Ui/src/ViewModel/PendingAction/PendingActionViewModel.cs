/*
 * Runs one action request at a time for a waiting caller and reports the caller's answer through a
 * ManualAsyncResult. HandleActionRequest picks a request view model by the request item's type,
 * stores the async result, shows that view model's buttons and initializes it. The request later
 * ends through FinishCurrentActionRquest, which reports the response XML, or
 * FailCurrentActionRequest, which reports an exception on the dispatcher. The current request, its
 * async result and IsExecutingNestedAction are shared with the request view models, which call
 * back into these methods. A new request starts only after the previous one has been cleared.
 */
using Fdi.Dtm.Ui;
using Fdi.Ui.Common;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Layout;
using Fdi.Frame;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;


namespace Fdi.Ui.ViewModel.PendingAction
{
    using ResourceKey = Fdi.Ui.View.ResourceKey;
    public class PendingActionViewModel : ViewModelBase, IPendingActionViewModel
    {
        #region Fields

        private readonly string _okText;
        private readonly string _abortText;
        private readonly string _nextText;
        private readonly object _pendingActionHelpIcon;
        private readonly ICommand _abortCommand;
        private readonly DelegateCommand _nextCommand;
        private readonly IUidRendererState _rendererState;
        private readonly IEnumerable<ButtonViewModel> _defaultButtons;
        private IEnumerable<ButtonViewModel> _buttons;
        private ActionRequestViewModel _currentActionRequest;
        private ManualAsyncResult<string> _currentAsyncResult;
        private string _prompt;
        private bool _nextCommandEnabled;
        private bool _isExecutingNestedAction;

        #endregion Fields

        #region Constructors

        internal PendingActionViewModel(IUidRendererState rendererState, ICommand abortCommand, string label, string help) : base(rendererState)
        {
            _rendererState = rendererState;
            _abortCommand = abortCommand;
            // Next completes the current request; it can run only while _nextCommandEnabled is
            // true.
            _nextCommand = new DelegateCommand(
                argument => FinishCurrentActionRquest(),
                argument => _nextCommandEnabled);
            _nextCommandEnabled = true;
            Label = label;
            Help = help;
            _okText = GetLocalizedString(ResourceKey.OkTextKey);
            _abortText = GetLocalizedString(ResourceKey.AbortTextKey);
            _nextText = GetLocalizedString(ResourceKey.NextTextKey);
            _pendingActionHelpIcon = LocalizedResources[ResourceKey.PendingActionHelpIconKey];
            // When no request is current, only an Abort button is shown;
            // SetCurrentActionRequestViewModelAndUpdateButtons falls back to this list.
            _defaultButtons = _buttons = new[] { new ButtonViewModel(_abortText, _abortCommand) };
            _currentAsyncResult = null;
            _currentActionRequest = null;
        }

        #endregion Constructors

        #region Properties

        public string Prompt
        {
            get => _prompt;
            set
            {
                if (_prompt == value)
                    return;
                _prompt = value;
                OnPropertyChanged(nameof(Prompt));
            }
        }

        public ICommand AbortCommand => _abortCommand;

        public ICommand NextCommand => _nextCommand;

        public bool IsExecutingNestedAction
        {
            get => _isExecutingNestedAction;
            // IsEnabled and this property are both announced on every set, even when the value
            // does not change; IsEnabled is simply the negation of this property.
            internal set
            {
                _isExecutingNestedAction = value;
                OnPropertyChanged(nameof(IsEnabled));
                OnPropertyChanged(nameof(IsExecutingNestedAction));
            }
        }

        public bool IsEnabled => !_isExecutingNestedAction;

        public IEnumerable<ButtonViewModel> Buttons => _buttons;

        public ActionRequestViewModel CurrentActionRequest => _currentActionRequest;

        public object PendingActionHelpIcon => _pendingActionHelpIcon;
        public string OkText => _okText;

        public string AbortText => _abortText;

        public string NextText => _nextText;
        #endregion Properties

        #region Methods

        /// <summary>
        /// Expects a current request and async result. The response is built before the request is
        /// cleared, because clearing disposes the request view model. The async result is taken and
        /// cleared before reporting, so a failure already queued by FailCurrentActionRequest finds
        /// no current result and reports nothing.
        /// </summary>
        public void FinishCurrentActionRquest()
        {
            var responseUidXml = _currentActionRequest.CreateResponseUidXml();
            var asyncResult = _currentAsyncResult;
            _currentAsyncResult = null;
            SetCurrentActionRequestViewModelAndUpdateButtons(null);
            asyncResult.ReportCompletion(responseUidXml);
            // Next is re-enabled for the following request.
            NextCommandEnabled = true;
        }

        public void FailCurrentActionRequest(Exception exception)
        {
            // The async result is captured at call time so the queued work can only fail that
            // particular request.
            var targetAsyncResult = _currentAsyncResult;
            void processException()
            {
                // The request is failed only if it is still the current one and not yet completed.
                // If Next finished it, or another request replaced it before the dispatcher ran
                // this, nothing is reported, though Next is still re-enabled.
                if (_currentAsyncResult != null && ReferenceEquals(_currentAsyncResult, targetAsyncResult) && !_currentAsyncResult.IsCompleted)
                {
                    var asyncResult = _currentAsyncResult;
                    _currentAsyncResult = null;
                    SetCurrentActionRequestViewModelAndUpdateButtons(null);
                    asyncResult.ReportFailure(exception);
                }
                NextCommandEnabled = true;
            }
            // Queued with BeginInvoke, so the failure is reported asynchronously and the caller
            // returns first.
            _rendererState.Dispatcher.BeginInvoke((Action)processException);
        }

        public void CancelCurrentActionRequest()
        {
            // Cancellation reaches the caller as a failure carrying an OperationCanceledException.
            FailCurrentActionRequest(new OperationCanceledException());
        }

        public void ResetCurrentActionRequestAndButtons()
        {
            // Drops the async result without reporting anything to it, then disposes and clears
            // the current request.
            _currentAsyncResult = null;
            SetCurrentActionRequestViewModelAndUpdateButtons(null);
        }

        internal void HandleActionRequest(ManualAsyncResult<string> asyncResult, ActionRequestT actionRequest, IEditContext editContext, TraceEventTypes traceLevel, 
            Fdi.Dtm.Ui.Context context, ViewsFactory customViewFactory)
        {
            // Only one request may be active; a second call before the first is finished, failed
            // or reset throws InteractionError.
            if (_currentActionRequest != null)
                throw new UiEngineException(UiEngineErrorCode.InteractionError,
                    new Exception("Cannot start action request before previous request is completed."));
            var actionRequestViewModel = CreateActionRequestViewModel(actionRequest.Item, editContext, traceLevel, context, customViewFactory);
            // Unknown request items, and input requests without an initial value item or with an
            // unsupported type, yield null and are rejected here.
            if(actionRequestViewModel == null)
                throw new UiEngineException(UiEngineErrorCode.InteractionError,
                    new Exception("Cannot create request view model"));
            // The async result is stored only after the view model is built, so a throwing
            // constructor leaves the previous state untouched. MenuDisplayRequestViewModel defers
            // its own failure report until after this point.
            _currentAsyncResult = asyncResult;
            SetCurrentActionRequestViewModelAndUpdateButtons(actionRequestViewModel);
            // Set after the view model is made current, because that step resets the flag to
            // false; it stays true until OnInitialization runs.
            IsExecutingNestedAction = true;
            actionRequestViewModel.Initialize(OnInitialization);
        }
        private void OnInitialization(UiEngineException exception)
        {
            IsExecutingNestedAction = false;
            // A null exception means initialization succeeded, and the request stays current
            // awaiting the user.
            if (exception != null)
            {
                FailCurrentActionRequest(exception);
            }
        }
        private ActionRequestViewModel CreateActionRequestViewModel(object actionRequestItem, IEditContext editContext, TraceEventTypes traceLevel, 
            Fdi.Dtm.Ui.Context context, ViewsFactory customViewFactory)
        {
            // Cases are tested top to bottom, and the first matching type wins.
            switch (actionRequestItem)
            {
                case UidRequestT uidRequest:
                    return new MenuDisplayRequestViewModel(this, uidRequest, editContext, traceLevel, context, customViewFactory);
                case AbortRequestT abortRequest:
                    return new AbortRequestViewModel(this, abortRequest);
                case InfoRequestT messageRequest:
                    return new InfoRequestViewModel(this, messageRequest);
                case AcknowledgementRequestT acknowledgeRequest:
                    return new AcknowledgeRequestViewModel(this, acknowledgeRequest);
                case DelayMessageRequestT delayMessageRequest:
                    return new DelayRequestViewModel(this, delayMessageRequest);
                case SelectionRequestT selectionRequest:
                    return new SelectionRequestViewModel(this, selectionRequest);
                case ParameterInputRequestT parameterInputRequest:
                    return new ParameterInputRequestViewModel(this, parameterInputRequest, editContext);
                case InputRequestT inputRequest:
                    // Input requests need an initial value item; the view model is then chosen by
                    // the declared type, or by the initial value's variant type when no type is
                    // declared.
                    if (inputRequest.InputValue?.InitialValue?.Item != null)
                        return CreateInputRequestViewModel(inputRequest);
                    break;
            }
            return null;
            
        }

        private ActionRequestViewModel CreateInputRequestViewModel(InputRequestT inputRequest)
        {
            if (inputRequest.InputValue.Type?.Item == null)
                return CreateInputRequestViewModelUsingInitialValue(inputRequest);
            ActionRequestViewModel actionRequestViewModel = null;
            var inputValueType = inputRequest.InputValue.Type.Item;
            // A declared type outside these five cases returns null, which HandleActionRequest
            // rejects.
            switch (inputValueType)
            {
                case BitEnumerationItemListT _:
                    actionRequestViewModel = new BitEnumInputRequestViewModel(this, inputRequest);
                    break;
                case EnumerationItemListT _:
                    actionRequestViewModel = new EnumInputRequestViewModel(this, inputRequest);
                    break;
                case DateTimeDataT _:
                    actionRequestViewModel = new DateTimeInputRequestViewModel(this, inputRequest);
                    break;
                case NumericDataT _:
                    actionRequestViewModel = new NumericInputRequestViewModel(this, inputRequest);
                    break;
                case StringT _:
                    actionRequestViewModel = new StringInputRequestViewModel(this, inputRequest);
                    break;
            }
            return actionRequestViewModel;
        }

        private ActionRequestViewModel CreateInputRequestViewModelUsingInitialValue(InputRequestT inputRequest)
        {
            ActionRequestViewModel actionRequestViewModel = null;
            var initialValueType = inputRequest.InputValue.InitialValue.ItemElementName;
            switch (initialValueType)
            {
                // Booleans are edited with the numeric input view model, together with the other
                // numeric variants.
                case FdiVariantType.Boolean:
                case FdiVariantType.Double:
                case FdiVariantType.Float:
                case FdiVariantType.Integer:
                case FdiVariantType.UnsignedInteger:
                    actionRequestViewModel = new NumericInputRequestViewModel(this, inputRequest);
                    break;
                case FdiVariantType.String:
                    actionRequestViewModel = new StringInputRequestViewModel(this, inputRequest);
                    break;
                case FdiVariantType.Date:
                case FdiVariantType.DateTime:
                case FdiVariantType.Duration:
                case FdiVariantType.Time:
                    actionRequestViewModel = new DateTimeInputRequestViewModel(this, inputRequest);
                    break;
                // Unsupported variant types are traced and yield null.
                default:
                    Trace(TraceEventTypes.Error, $@"Not supported initial value. Type: {initialValueType.ToString()}");
                    break;
            }
            return actionRequestViewModel;
        }

        internal void ShowError(string errorMessage, Action okPressed)
        {
            // Replaces and disposes the current request view model but keeps the current async
            // result, so a pending caller is neither completed nor failed here.
            var errorRequestViewModel = new ErrorRequestViewModel(this, errorMessage, okPressed);
            SetCurrentActionRequestViewModelAndUpdateButtons(errorRequestViewModel);
        }

        private void SetCurrentActionRequestViewModelAndUpdateButtons(ActionRequestViewModel actionRequestViewModel)
        {
            // Setting the same instance again does nothing, so a request still in use is not
            // disposed.
            if (ReferenceEquals(_currentActionRequest, actionRequestViewModel))
                return;
            // The outgoing request is disposed before the new one is published; for a menu
            // request, this restores the owner's label and help and closes its renderer.
            if (_currentActionRequest != null)
                _currentActionRequest.Dispose();
            _currentActionRequest = actionRequestViewModel;
            OnPropertyChanged(nameof(CurrentActionRequest));
            _buttons = actionRequestViewModel != null ? actionRequestViewModel.Buttons : _defaultButtons;
            OnPropertyChanged(nameof(Buttons));
            // Every change of request clears the nested-action state, which enables the view
            // again.
            IsExecutingNestedAction = false;
        }
        #endregion Methods
        #region Internal Properties
        internal bool NextCommandEnabled
        {
            get => _nextCommandEnabled;
            set
            {
                // CanExecuteChanged is raised only on an actual change.
                if (_nextCommandEnabled == value)
                    return;
                _nextCommandEnabled = value;
                _nextCommand.FireCanExecuteChanged();
            }
        }

        internal ManualAsyncResult<string> CurrentAsyncResult => _currentAsyncResult;

        internal IUidRendererState RendererState => _rendererState;

        #endregion
    }
}
