/*
 * Shows a nested menu through a UidRenderer while a pending action waits, and answers with the
 * index of the button the user pressed. The constructor builds the buttons and the renderer,
 * remembers the owner's label and help, and subscribes to renderer and owner events. When the
 * renderer finishes initializing, the continuation stored by Initialize is called and the menu's
 * label and help are mirrored onto the owner. Pressing a button records its index, closes the
 * renderer asynchronously, then runs the owner's Next command, which reads the response and
 * disposes this instance.
 */
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.PendingAction
{
    public class MenuDisplayRequestViewModel: ActionRequestViewModel
    {
        private readonly PendingActionViewModel _pendingActionViewModel;
        private Action<UiEngineException> _onInitialization;
        private UidRenderer _uidRenderer;
        private MenuLayoutViewModel _layoutViewModel;
        private ulong _buttonIndex;
        private string _labelOfPendingActionViewModel;
        private string _helpOfPendingActionViewModel;
        private bool _disposed;
        internal MenuDisplayRequestViewModel(PendingActionViewModel pendingActionViewModel, UidRequestT uidRequest, 
            IEditContext editContext, TraceEventTypes traceLevel, Fdi.Dtm.Ui.Context context, ViewsFactory customViewFactory) : 
            base(pendingActionViewModel.RendererState)
        {
            _pendingActionViewModel = pendingActionViewModel;
            // Saved so Dispose can put back the owner's label and help after the menu has
            // overwritten them.
            _labelOfPendingActionViewModel = _pendingActionViewModel.Label;
            _helpOfPendingActionViewModel = _pendingActionViewModel.Help;
            var rendererState = pendingActionViewModel.RendererState;
            _buttonIndex = 0;
            // Every menu button shares this command, and it can execute exactly when the owner's
            // Next command can.
            var finishCommand = new DelegateCommand(FinishCurrentAction, _pendingActionViewModel.NextCommand.CanExecute);
            if (uidRequest.ButtonList == null || uidRequest.ButtonList.Button == null || uidRequest.ButtonList.Button.Length == 0)
            {
                // Without a button list in the request, Abort plus a Next button are shown; that
                // Next button is built without an index, and FinishCurrentAction records 0 for any
                // argument that is not a ulong.
                Buttons = new[]
                {
                    new ButtonViewModel(pendingActionViewModel.AbortText, _pendingActionViewModel.AbortCommand),
                    new ButtonViewModel(pendingActionViewModel.NextText, finishCommand)
                };
            }
            else
            {
                var buttonsList = new List<ButtonViewModel>
                {
                    new ButtonViewModel(pendingActionViewModel.AbortText, _pendingActionViewModel.AbortCommand)
                };
                // Request buttons are numbered from 0 in list order after the Abort button, so
                // three buttons get indices 0, 1 and 2; that index becomes SelectedButton in the
                // response.
                ulong buttonIndex = 0;
                foreach (var buttonInXml in uidRequest.ButtonList.Button)
                {
                    var button = new ButtonViewModel(buttonInXml.Label, finishCommand, buttonIndex);
                    buttonsList.Add(button);
                    ++buttonIndex;
                }
                Buttons = buttonsList;
            }
            try
            {
                _uidRenderer = new UidRenderer(uidRequest.UidRef, editContext, rendererState.DeviceInstanceUiManager, rendererState.Trace, true, 
                    traceLevel, context, CurrentCountry, CurrentCulture, customViewFactory, rendererState.UidSettings);
            }
            catch (Exception ex)
            {
                // The failure is reported later on the dispatcher rather than thrown, so the
                // constructor finishes. By the time the report runs, the owner has stored the
                // async result for this request, and FailCurrentActionRequest can fail it.
                rendererState.Dispatcher.BeginInvoke((Action)InformAboutException);
                // Returning here skips the event subscriptions and leaves _uidRenderer null, which
                // Dispose checks before closing.
                return;
                void InformAboutException()
                {
                    var exception = new UiEngineException(UiEngineErrorCode.MenuOrMethodLaunchFailed, ex);
                    _pendingActionViewModel.FailCurrentActionRequest(exception);
                }
            }
            _pendingActionViewModel.PropertyChanged += OnPendingActionViewModelPropertyChanged;
            _uidRenderer.InitializationCompletedEvent += OnUidRendererInitializationComplete;
        } // MenuDisplayRequestViewModel() c-tor

        internal override void Initialize(Action<UiEngineException> continuation)
        {
            _onInitialization = continuation;
            base.Initialize(continuation);
        }
        private void OnUidRendererInitializationComplete(object s, InitializationCompletedEventArgs e)
        {
            if(_disposed)
                return;
            // The continuation is taken and cleared before it runs, so this instance keeps no
            // reference to it after reporting.
            var onInitialization = _onInitialization;
            _onInitialization = null;
            // A renderer error is wrapped as MenuOrMethodLaunchFailed and passed to the
            // continuation, which makes the owner fail the pending request.
            if (e.Exception != null)
            {
                var exception = new UiEngineException(UiEngineErrorCode.MenuOrMethodLaunchFailed, e.Exception);
                onInitialization(exception);
                return;
            }
            var uidRendererContent = _uidRenderer.Content as FrameworkElement;
            var menuLayoutViewModel = uidRendererContent?.DataContext as MenuLayoutViewModel;
            // Only when the rendered content is backed by a MenuLayoutViewModel does the owner
            // take over the menu's label and help and follow later changes to them.
            if (menuLayoutViewModel != null)
            {
                _layoutViewModel = menuLayoutViewModel;
                _pendingActionViewModel.Label = _layoutViewModel.Label;
                _pendingActionViewModel.Help = _layoutViewModel.Help;
                _layoutViewModel.PropertyChanged += OnLayoutViewModelPropertChanged;
            }
            onInitialization(null);
        }
        private void OnLayoutViewModelPropertChanged(object sender, PropertyChangedEventArgs e)
        {
            if(_disposed)
                return;
            if(e.PropertyName == "Label")
                _pendingActionViewModel.Label = _layoutViewModel.Label;
            else if (e.PropertyName == "Help")
                _pendingActionViewModel.Help = _layoutViewModel.Help;
        }
        internal override string CreateResponseUidXml()
        {
            // _buttonIndex is 0 unless FinishCurrentAction has recorded a pressed button.
            return CreateResponseUidXmlHelper(ActionResponseType.UidResponse, new UidResponseT { SelectedButton = _buttonIndex });
        }
        public FrameworkElement UidRenderer => _uidRenderer;
        public Visibility ShowUidRenderer
        {
            get
            {
                // While the owner runs a nested action, such as initializing or closing the
                // renderer, the renderer is hidden and the closing progress is shown instead; the
                // two visibilities are always opposite.
                return _pendingActionViewModel.IsExecutingNestedAction ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public Visibility ShowClosingProgress
        {
            get
            {
                return _pendingActionViewModel.IsExecutingNestedAction ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        private void OnPendingActionViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PendingActionViewModel.IsExecutingNestedAction))
            {
                OnPropertyChanged(nameof(ShowUidRenderer));
                OnPropertyChanged(nameof(ShowClosingProgress));
            }
        }

        private void TryCancelAction(object argument)
        {
            _pendingActionViewModel.AbortCommand.Execute(argument);
        }

        private void FinishCurrentAction(object argument)
        {
            var buttonIndex = argument as ulong?;
            _buttonIndex = buttonIndex.GetValueOrDefault();
            // Setting the flag swaps the renderer for the progress display and disables the owner
            // until closing completes.
            _pendingActionViewModel.IsExecutingNestedAction = true;
            void executeNextCommand()
            {
                _pendingActionViewModel.IsExecutingNestedAction = false;
                // Next runs only after the renderer is closed. It builds the response from
                // _buttonIndex and then disposes this instance, whose Dispose finds _uidRenderer
                // already null and skips a second close.
                _pendingActionViewModel.NextCommand.Execute(argument);
            }
            CloseUidRenderer(executeNextCommand);
        }

        protected override void Dispose(bool disposing)
        {
            // Set first so that renderer and layout events arriving during or after disposal are
            // ignored.
            _disposed = true;
            _onInitialization = null;
            _pendingActionViewModel.Label = _labelOfPendingActionViewModel;
            _pendingActionViewModel.Help = _helpOfPendingActionViewModel;
            _labelOfPendingActionViewModel = string.Empty;
            _helpOfPendingActionViewModel = string.Empty;
            _pendingActionViewModel.PropertyChanged -= OnPendingActionViewModelPropertyChanged;
            if (_uidRenderer != null)
            {
                void emptyMethod()
                { }
                CloseUidRenderer(emptyMethod);
            }
            base.Dispose(disposing);
        }

        private void CloseUidRenderer(Action continuation)
        {
            // Fields are copied and cleared before closing, so UidRenderer returns null and
            // Dispose does not close the same renderer again. Handlers are detached so late events
            // do not reach this instance.
            var uidRenderer = _uidRenderer;
            var layoutViewModel = _layoutViewModel;
            _uidRenderer = null;
            _layoutViewModel = null;
            uidRenderer.InitializationCompletedEvent -= OnUidRendererInitializationComplete;
            if (layoutViewModel != null)
                layoutViewModel.PropertyChanged -= OnLayoutViewModelPropertChanged;
            uidRenderer.BeginClose(false, ar =>
            {
                // A failing EndClose is only traced, and the continuation runs either way, so the
                // Next command or disposal still proceeds after a close error.
                try
                {
                    uidRenderer.EndClose(ar);
                }
                catch (Exception exception)
                {
                    var exceptionMsg = exception.Message.ToString();
                    Trace(TraceEventTypes.Error, string.Empty, exceptionMsg);
                }
                continuation();
            }, null);
        }

        private void UpdateNestedActionExecutionState(bool executing)
        {
            OnPropertyChanged(nameof(ShowUidRenderer));
            OnPropertyChanged(nameof(ShowClosingProgress));
        }
    }
}
