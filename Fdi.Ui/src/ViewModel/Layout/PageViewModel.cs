/*
 * Adds selection tracking to a menu layout view model shown as a tab: selecting the page sets
 * IsSelected and, when the menu is still uninitialized, starts its initialization with a
 * continuation that ignores the result. Unselecting only clears the flag and leaves the menu
 * initialized.
 */
using Fdi.DeviceAccess;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Layout
{
    /// <summary>ViewModel for Tabs.</summary>
    internal class PageViewModel : MenuLayoutViewModel, IPageViewModel
    {
        internal PageViewModel(IUidRendererState rendererState, DeviceContext deviceContext, UidLayoutContext layoutContext, MenuLayoutViewModelBase parentViewModel, MenuReferenceT menuReference)
            : base(rendererState, deviceContext, layoutContext, parentViewModel, menuReference)
        {
        }

        public bool IsSelected
        {
            get => _isSelected;

            private set
            {
                // The notification is raised on every assignment, even when the value is
                // unchanged.
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public void PageSelected()
        {
            IsSelected = true;
            if (InitializationState == InitializationState.Uninitialized)
            {
                InitializeMenu(delegate(bool succeded) { });
        }
        }

        public void PageUnselected()
        {
            IsSelected = false;
        }

        private bool _isSelected;
    }
}
