using Fdi.Ui.ViewModel.Layout;
using System.Windows;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a view-model for a window that houses a single layout item.
    /// </summary>
    public interface ISingleLayoutItemWindowViewModel : ILayoutViewModelBase
    {
        /// <summary>
        /// Creates the view for the the layout it represents.  The view content and associated view
        /// model should already have been created. This can only happen once otherwise an exception is
        /// thrown.
        /// </summary>
        /// <returns>The created layout item view.</returns>
        FrameworkElement CreateLayoutItemView();

        /// <summary>
        /// Gets the layout item this window represents.
        /// </summary>
        object LayoutItem { get; }

        /// <summary>
        /// Gets the path of the UIP VariableT in the CollectionsT hierarchy.
        /// </summary>
        string NodePath { get; }
    }
}
