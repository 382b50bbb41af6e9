using System.Windows;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a content view-model base interface.
    /// </summary>
    public interface IContentViewModelBase : IViewModelBase
    {
        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        /// <value>The parent view model.</value>
        ILayoutViewModelBase ParentViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether this object is visible.
        /// </summary>
        /// <value><c>true</c> if this object is visible; otherwise, <c>false</c>.</value>
        bool IsVisible { get; }

        /// <summary>
        /// Gets the visibility.
        /// </summary>
        /// <value>The visibility.</value>
        Visibility Visibility { get; }
    }
}
