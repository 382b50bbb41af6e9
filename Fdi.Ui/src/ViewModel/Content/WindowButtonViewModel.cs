/*
 * Represents a button that opens a referenced menu in a details window or, when built as modal, in
 * a dialog. Its visibility follows the current menu reference, which layout updates replace. Both
 * the command's CanExecute and the execute method check it before asking the renderer state to
 * open the window.
 */
using System.Windows;
using System.Windows.Input;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Content
{
    internal sealed class WindowButtonViewModel : ViewModelBase, IWindowButtonViewModel
    {
        private readonly DeviceContext _deviceContext;
        private readonly IUidRendererState _rendererState;
        private readonly ICommand _openWindow;
        private readonly bool _isModal;
        private readonly MenuLayoutViewModelBase _parentMenuLayoutViewModel;
        /// <summary>
        /// Not readonly: Update replaces the reference, and visibility, CanExecute and the opened
        /// window all follow the latest one.
        /// </summary>
        private MenuReferenceT _menuReference;

        internal WindowButtonViewModel(IUidRendererState rendererState, DeviceContext deviceContext,
            MenuLayoutViewModelBase parentMenuLayoutViewModel, MenuReferenceT menuReference, bool isModal) :
            base(rendererState)
        {
            _rendererState = rendererState;
            _deviceContext = deviceContext;
            _parentMenuLayoutViewModel = parentMenuLayoutViewModel;
            _menuReference = menuReference;
            _isModal = isModal;
            // Label and help come from the constructor's reference only; Update does not refresh
            // them.
            Label = menuReference.Label;
            Help = menuReference.Help;
            _openWindow = new DelegateCommand(ExecuteOpenWindow, CanExecuteOpenWindow);
        }

        internal override void Update(object updatedLayout)
        {
            // A null update also lands here; the null-conditional GetType keeps the warning from
            // throwing.
            if (updatedLayout is not MenuReferenceT menuReference)
            {
                Trace(TraceEventTypes.Warning,
                    "Layout update for window or dialog is of unexpected type {0}. ", updatedLayout?.GetType());
                return;
            }

            // The reference is replaced before the base update runs; because the argument is a
            // MenuReferenceT, this binds to the private overload.
            Update(menuReference);
            base.Update(updatedLayout);
        }
        
        private void Update(MenuReferenceT menuReference)
        {
            _menuReference = menuReference;
            OnPropertyChanged(nameof(MenuReference));
            OnPropertyChanged(nameof(IsVisible));
            OnPropertyChanged(nameof(Visibility));
        }
        
        public MenuReferenceT MenuReference => _menuReference;

        public ILayoutViewModelBase ParentViewModel => _parentMenuLayoutViewModel;

        public bool IsDialog => _isModal;

        public ICommand OpenWindowCommand => _openWindow;

        /// <summary>
        /// An unspecified visibility counts as visible.
        /// </summary>
        public bool IsVisible => !_menuReference.VisibilitySpecified || _menuReference.Visibility;

        public Visibility Visibility
        {
            get
            {
                if (!IsVisible)
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        private bool CanExecuteOpenWindow(object parameter)
        {
            // The command is executable only while the current reference is visible.
            return IsVisible;
        }

        private void ExecuteOpenWindow(object parameter)
        {
            // Checked again because the command can be invoked without consulting CanExecute.
            if (!IsVisible)
            {
                Trace(TraceEventTypes.Warning, "Attempt to open invisible window");
                return;
            }

            // open window
            _rendererState.OpenDetailsWindow(_deviceContext, _parentMenuLayoutViewModel, _menuReference, _isModal);
        }
    }
}
