using System.Windows.Input;
using System.Windows.Media;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines an action View Model interface.
    /// </summary>
    public interface IActionViewModel : IContentViewModelBase
    {
        /// <summary>
        /// Gets a value indicating whether this object is enabled.
        /// </summary>
        /// <value> True if this object is enabled, false if not. </value>
        bool IsEnabled { get; }
        /// <summary>
        /// Gets the action icon.
        /// </summary>
        /// <value> The action icon. </value>
        ImageSource ActionIcon { get; }

        /// <summary>
        /// Gets the execute action command.
        /// </summary>
        /// <value> The execute action command. </value>
        ICommand ExecuteActionCommand { get; }

        /// <summary>
        /// Gets or sets the options for controlling the display.
        /// </summary>
        /// <value> The display options. </value>
        DisplayOptions DisplayOptions { get; set; }

    }
}
