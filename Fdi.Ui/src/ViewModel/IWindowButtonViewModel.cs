using System.Windows.Input;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines the view model of a button that opens a window or dialog of a menu reference.
    /// </summary>
    public interface IWindowButtonViewModel : IContentViewModelBase
    {
        /// <summary>
        /// Gets whether the button opens a modal dialog.
        /// </summary>
        bool IsDialog { get; }

        /// <summary>
        /// Gets the command that opens the window.
        /// </summary>
        ICommand OpenWindowCommand { get; }
    }
}
