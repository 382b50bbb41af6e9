using Fdi.Ui.ViewModel.Layout;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Fdi.Ui.ViewModel
{
    /// <summary> Interface for root layout view model. </summary>
    public interface IRootMenuViewModel : ILayoutViewModelBase, IMenuItemViewModel
    {
        /// <summary>
        /// Gets the children.
        /// </summary>
        ReadOnlyObservableCollection<IMenuItemViewModel> Children { get; }

        /// <summary>
        /// Creates the child view model and view.
        /// </summary>
        /// <param name="newLayoutItem">The new layout item.</param>
        /// <param name="viewModel">The view model.</param>
        /// <param name="view">The view.</param>
        void CreateChildViewModelAndView(object newLayoutItem, out IMenuItemViewModel viewModel, out UIElement view);

        /// <summary>
        /// Removes the child view model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        void RemoveChildViewModel(IMenuItemViewModel viewModel);

        /// <summary>
        /// Gets the open in new window command.
        /// </summary>
        /// <value>The open in new window command.</value>
        ICommand OpenInNewWindowCommand { get;}
    }
}
