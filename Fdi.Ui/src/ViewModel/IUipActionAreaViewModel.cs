using Fdi.Dtm.Ui;
using System.Globalization;
using System.Windows.Input;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines the methods and properties needed by the default view to render the Uip Action
    /// Area (i.e. Standard Actions and Application Specific Actions).
    /// </summary>
    public interface IUipActionAreaViewModel
    {
        /// <summary>
        /// Gets the standard actions.
        /// </summary>
        /// <value>The standard actions.</value>
        IStandardActions StandardActions { get; }

        /// <summary>
        /// Gets the application specific actions.
        /// </summary>
        /// <value>The application specific actions.</value>
        IApplicationSpecificActions ApplicationSpecificActions { get; }

        /// <summary>
        /// Gets the standard action click command.
        /// </summary>
        /// <value>The standard action click command.</value>
        ICommand StandardActionClickCommand { get; }

        /// <summary>
        /// Gets the application specific action click command.
        /// </summary>
        /// <value>The application specific action click command.</value>
        ICommand AppSpecificActionClickCommand { get; }

        /// <summary>
        /// Gets the standard action ok click command.
        /// </summary>
        /// <value>The standard action ok click command.</value>
        ICommand StandardActionOkClickCommand { get; }

        /// <summary>
        /// Gets the standard action item set changed.
        /// </summary>

        event StandardActionsChangedHandler StandardActionItemSetChanged;
        /// <summary>
        /// Gets the application specific action item set changed.
        /// </summary>
        event AppSpecificActionItemEventHandler AppSpecificActionItemSetChanged;
        /// <summary>
        /// Gets the current culture.
        /// </summary>
        /// <value>The current culture.</value>
        CultureInfo CurrentCulture { get; }

        /// <summary>
        /// Gets the name of the ok button content.
        /// </summary>
        /// <value>The name of the ok button content.</value>
        object OkButtonContent { get; }
        /// <summary>
        /// Gets the name of the apply button content.
        /// </summary>
        /// <value>The name of the apply button content.</value>
        object ApplyButtonContent { get; }
        /// <summary>
        /// Gets the name of the cancel button content.
        /// </summary>
        /// <value>The name of the cancel button content.</value>
        object CancelButtonContent { get; }
        /// <summary>
        /// Gets the name of the help button content.
        /// </summary>
        /// <value>The name of the help button content.</value>
        object HelpButtonContent { get; }
    }
}
