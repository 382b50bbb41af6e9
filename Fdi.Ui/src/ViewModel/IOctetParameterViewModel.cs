using Fdi.DeviceAccess;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines An octet parameter interface.
    /// </summary>
    public interface IOctetParameterViewModel : IParameterViewModelBase, IItemWithChangeState
    {
        /// <summary> Gets or sets the display value. </summary>
        /// <value> The display value. </value>
        string DisplayValue { get; set; }
        /// <summary>
        /// Gets the format used during editing of the parameter.
        /// </summary>
        /// <value>The edit format.</value>
        string EditFormat { get; }
        /// <summary>
        /// Gets the format used for display the value of the parameter.
        /// </summary>
        /// <value>The display format.</value>
        string DisplayFormat { get; }
        /// <summary>
        /// Updates the change state and status information.  This function is called when the text is
        /// updated in the UI.
        /// </summary>
        /// <param name="text">The text.</param>
        void UpdateChangeStateAndStatusInfoAfterModification(string text);
        /// <summary>
        /// Parses the value.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="isTypeMismatch">if set to <c>true</c> [is type mismatch].</param>
        /// <returns>value.</returns>
        byte[] ParseValue(string text, out bool isTypeMismatch);
    }
}
