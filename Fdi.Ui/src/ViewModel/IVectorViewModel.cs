using System.Collections.ObjectModel;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a vector View Model interface.
    /// </summary>
    public interface IVectorViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value> The items. </value>
        ReadOnlyCollection<IViewModelBase> Items { get; }

        /// <summary>
        /// Gets the state of the change.
        /// </summary>
        /// <value> The state of the change. </value>
        ChangeState ChangeState { get; }

        /// <summary>
        /// Gets or sets the change state image.
        /// </summary>
        /// <value> The change state image. </value>
        object ChangeStateImage { get; set; }

        /// <summary>
        /// Gets or sets the options for controlling the display.
        /// </summary>
        /// <value> The display options. </value>
        DisplayOptions DisplayOptions { get; set; }

    }
}
