using System;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines the options for controlling the display of an item.
    /// </summary>
    [Flags]
    public enum DisplayOptions
    {
        /// <summary>
        /// No options.
        /// </summary>
        None = 0,

        /// <summary>
        /// Use a custom change state image.
        /// </summary>
        UseCustomChangeStateImage = 1,

        /// <summary>
        /// Disable the UI.
        /// </summary>
        DisableUi = 2,

        /// <summary>
        /// Hide the value.
        /// </summary>
        HideValue = 4,

        /// <summary>
        /// Hide the status information.
        /// </summary>
        HideStatusInfo = 8
    }
}
