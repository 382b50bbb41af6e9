using System.Collections.ObjectModel;
using System.Windows;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a view model interface for a menu that is displayed within a layout.
    /// </summary>
    public interface IInLayoutMenuViewModel : ILayoutViewModelBase, IMenuItemViewModel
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
    }
}
