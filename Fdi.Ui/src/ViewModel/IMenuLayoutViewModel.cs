using Fdi.Frame.Ui;
using Fdi.Ui.DataModel;
using Fdi.Ui.View;
using System.Windows;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a menu layout interface.
    /// </summary>
    public interface IMenuLayoutViewModel : ILayoutViewModelBase
    {
        /// <summary>
        /// Gets the appropriate <see cref="MenuStyleT"/> based on the actual rendered <see
        /// cref="MenuStyleT"/> based on the menu references all the way up to top most layout menu
        /// reference.
        /// </summary>
        /// <value> The rendered menu style. </value>
        MenuStyleT RenderedMenuStyle { get; }

        /// <summary>
        /// Create a new child view model from the specified data layout item.
        /// </summary>
        /// <param name="newLayoutItem">The layout item configured for teh newly created child.</param>
        /// <param name="nodePath">The node path of the newly created child.</param>
        /// <param name="resolvedMenuStyle">The resolved menu style.</param>
        /// <param name="viewModel">The view model for the newly created child.</param>
        /// <param name="view">The view of the newly created child.</param>
        void CreateChildViewModelAndView(object newLayoutItem, string nodePath, MenuStyleT? resolvedMenuStyle, out ViewModelBase viewModel, out UIElement view);

        /// <summary>
        /// Create tab view.
        /// </summary>
        /// <param name="layoutSettings">The layout settings.</param>
        /// <returns>the tab view.</returns>
        ITabView CreateTabView(UidLayoutSettings layoutSettings);
    }
}
