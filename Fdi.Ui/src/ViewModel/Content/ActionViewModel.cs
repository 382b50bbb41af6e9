/*
 * Presents one device action as a button. It exposes a command that runs the action through the
 * device context, and a visibility taken from the action's layout item. Its enabled state is
 * derived from access restrictions, display options, the renderer's online or offline context, the
 * parent layout's access and the specialist flag. The constructor subscribes to property changes
 * of the renderer state and the parent layout, so IsEnabled is re-announced when the specialist
 * flag or the parent's access changes, and Dispose detaches both handlers. Update applies
 * visibility from a later layout item of the same type.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Layout;
using Fdi.Dtm.Ui;

namespace Fdi.Ui.ViewModel.Content
{
    using ResourceKey = Fdi.Ui.View.ResourceKey;
    internal sealed class ActionViewModel : ViewModelBase, IActionViewModel
    {
        private readonly DeviceContext _deviceContext;
        private readonly IUidRendererState _rendererState;
        /// <summary>
        /// Layout item given at construction; IsEnabled and ExecuteAction always read this
        /// instance, since Update does not replace it.
        /// </summary>
        private readonly ActionT _actionItem;
        private readonly LayoutViewModelBase _parentLayoutViewModel;
        private readonly ICommand _executeActionCommand;
        private readonly System.Windows.Media.ImageSource _actionIcon;
        private bool _disposed;

        private bool _isVisible;
        private DisplayOptions _displayOptions;

        internal ActionViewModel(IUidRendererState rendererState, DeviceContext deviceContext, ActionT action,
            LayoutViewModelBase parentLayoutViewModel) : base(rendererState)
        {
            _rendererState = rendererState;
            _deviceContext = deviceContext;
            _actionItem = action;
            _parentLayoutViewModel = parentLayoutViewModel;
            // Both subscriptions keep this view model referenced by the renderer state and the
            // parent layout until Dispose removes them.
            _rendererState.PropertyChanged += OnRenderStatePropertyChanged;
            _parentLayoutViewModel.PropertyChanged += OnParentPropertyChanged;

            _actionIcon = LocalizedResources[ResourceKey.MethodIconKey] as System.Windows.Media.ImageSource;

            // Visible unless the item explicitly specifies false; an unspecified visibility counts
            // as visible.
            _isVisible = !action.VisibilitySpecified || action.Visibility;
            _executeActionCommand = new DelegateCommand(ExecuteAction, CanExecuteAction);

            Help = action.Help;
            Label = action.Label;
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here once the flag has been set.
            if (_disposed)
            {
                return;
            }

            try
            {
                // When called with disposing false, the handlers are left attached, but the
                // finally block still sets the flag and calls the base Dispose.
                if (!disposing)
                {
                    return;
                }

                _rendererState.PropertyChanged -= OnRenderStatePropertyChanged;

                if (_parentLayoutViewModel is not null)
                {
                    _parentLayoutViewModel.PropertyChanged -= OnParentPropertyChanged;
                }
            }
            finally
            {
                _disposed = true;
                base.Dispose(disposing);
            }
        }

        internal override void Update(object updatedLayout)
        {
            if (updatedLayout is not ActionT action)
            {
                Trace(TraceEventTypes.Warning, "Layout update for action is of unexpected type {0}.",
                    updatedLayout.GetType());
                return;
            }

            // Visibility comes from the new item, while IsEnabled keeps reading the item given at
            // construction; raising its change notification makes bindings query it again.
            IsVisible = !action.VisibilitySpecified || action.Visibility;
            OnPropertyChanged(nameof(IsEnabled));
            base.Update(updatedLayout);
        }

        public ILayoutViewModelBase ParentViewModel => _parentLayoutViewModel;

        public System.Windows.Media.ImageSource ActionIcon => _actionIcon;

        public bool IsEnabled
        {
            get
            {
                // The checks run in a fixed order and the first one that applies disables the
                // button; only when none applies is it enabled.
                if (IsAccessRestricted)
                {
                    return false;
                }

                if (_displayOptions.HasFlag(DisplayOptions.DisableUi))
                {
                    return false;
                }

                // Online-only access, of the parent layout or the action, disables the button in
                // the offline context.
                if (_rendererState.Context == Dtm.Ui.Context.Offline)
                {
                    if ((_parentLayoutViewModel is not null && _parentLayoutViewModel.Access == AccessT.ONLINE) ||
                        (_actionItem.AccessSpecified && _actionItem.Access == AccessT.ONLINE))
                    {
                        return false;
                    }
                }

                // Specialist-class actions need the renderer's specialist flag; an action without
                // a specified class skips this check.
                if (_actionItem.ClassSpecified && _actionItem.Class == ActionClassT.SPECIALIST &&
                    !_rendererState.Specialist)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
                OnPropertyChanged(nameof(Visibility));
            }
        }

        public Visibility Visibility
        {
            get
            {
                if (!IsVisible)
                {
                    // Hidden keeps the button's layout space, unlike Collapsed.
                    return System.Windows.Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public DisplayOptions DisplayOptions
        {
            get => _displayOptions;
            set
            {
                // VerifyAccess throws when called from a thread other than the owner thread, so
                // callers must set display options on that thread.
                OwnerThread.VerifyAccess();
                _displayOptions = value;
                OnPropertyChanged(nameof(DisplayOptions));
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public ICommand ExecuteActionCommand => _executeActionCommand;

        /// <summary>
        /// The command itself never blocks execution; enablement is exposed separately through
        /// IsEnabled.
        /// </summary>
        private bool CanExecuteAction(object parameter)
        {
            return true;
        }

        private void ExecuteAction(object parameter)
        {
            // The previous UI-enabled state is captured so the completion callback restores it
            // rather than forcing it to true; the UI stays disabled until that callback runs.
            var wasUiEnabled = _rendererState.IsUiEnabled;
            _rendererState.IsUiEnabled = false;

            _deviceContext.ExecuteAction(_actionItem.Label, _actionItem.Help, new[]
                {
                    _actionItem,
                },
                Presentation.ActionType.UserAction,
                delegate(bool invocationSucceeded)
                {
                    // Restored whether or not the invocation succeeded.
                    _rendererState.IsUiEnabled = wasUiEnabled;
                    return null;
                });
        }

        private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only the parent's Access matters here, because it feeds the online-only check in
            // IsEnabled.
            if (args.PropertyName != nameof(LayoutViewModelBase.Access))
            {
                return;
            }

            OnPropertyChanged(nameof(IsEnabled));
        }

        private void OnRenderStatePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only the specialist flag is observed; a change of the renderer's Context raises
            // nothing from this handler.
            if (args.PropertyName == nameof(IUidRendererState.Specialist))
            {
                OnPropertyChanged(nameof(IsEnabled));
            }
        }
    }
}
