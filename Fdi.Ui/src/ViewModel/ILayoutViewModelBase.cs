using Fdi.DeviceAccess;
using Fdi.Dtm;
using Fdi.Ui.DataModel;
using System.Windows;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a layout view-model base interface.
    /// </summary>
    public interface ILayoutViewModelBase : IViewModelBase
    {
        /// <summary>
        /// Gets the current layout context.
        /// </summary>
        /// <value>The layout context.</value>
        UidLayoutContext LayoutContext { get; }

        /// <summary>
        /// Gets a value indicating whether <see cref="Parameter.AggregatedReview"/> is true for the
        /// parameter represented by this view.
        /// </summary>
        /// <value><c>true</c> if aggregated review; otherwise, <c>false</c>.</value>
        bool AggregatedReview { get; }

        /// <summary>
        /// Gets the layout item parent of this instance (i.e. Menu, Grid).
        /// </summary>
        ILayoutViewModelBase Parent { get; }

        /// <summary> Gets the state of the change. </summary>
        /// <value> The state of the change. </value>
        ChangeState ChangeState { get; }
        /// <summary>
        /// Gets the current menu layout.
        /// <para>This value shall be defined only after the view-model object has been
        /// constructed, and prior to the UI built call.</para>
        /// </summary>
        MenuT CurrentLayout { get; }
        /// <summary>
        /// Gets the menu reference.
        /// </summary>
        MenuReferenceT MenuReference { get; }

        /// <summary>
        /// Gets a value indicating whether this object is visible.
        /// </summary>
        /// <value> True if this object is visible, false if not. </value>
        bool IsVisible { get; }

        /// <summary>
        /// Gets the visibility.
        /// </summary>
        /// <value> The visibility. </value>
        Visibility Visibility { get; }

        /// <summary>
        /// Gets a value indicating whether this object is enabled.
        /// </summary>
        /// <value> True if this object is enabled, false if not. </value>
        bool IsEnabled { get; }

        /// <summary>
        /// Determines whether the layout item is valid in the current layout context.
        /// </summary>
        /// <param name="layoutItem">The layout item.</param>
        /// <returns>
        ///   <c>true</c> if the specified layout item is valid; otherwise, <c>false</c>.
        /// </returns>
        bool IsLayoutItemValid(object layoutItem);
        /// <summary>
        /// Gets the child menu rendering option.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="child">The child.</param>
        /// <returns>the rendering option.</returns>
        RenderingOption GetChildMenuRenderingOption(MenuStyleT parent, MenuStyleT? child);
        /// <summary>
        /// Gets the content rendering option.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="child">The child.</param>
        /// <returns>the rendering option.</returns>
        RenderingOption GetContentRenderingOption(MenuStyleT parent, ContentType child);
        /// <summary>
        /// Gets the type of the default child menu.
        /// </summary>
        /// <param name="menu">The menu.</param>
        /// <param name="childHasDataItems">if set to <c>true</c> [child has data items].</param>
        /// <returns>the rendering option.</returns>
        MenuStyleT GetDefaultChildMenuStyle(MenuStyleT menu, bool childHasDataItems);
    }
}
