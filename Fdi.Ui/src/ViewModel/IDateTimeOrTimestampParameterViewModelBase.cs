using System;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines an interface for date time or timestamp parameter view-model base object.
    /// </summary>
    public interface IDateTimeOrTimestampParameterViewModelBase : IParameterViewModelBase, IItemWithChangeState
    {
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
        /// Gets the culture specific format of the parameter used for parsing and display.
        /// </summary>
        /// <value>The format string.</value>
        string FormatString { get; }

        /// <summary>
        /// Gets or sets the display value.
        /// </summary>
        /// <value>The display value.</value>
        string DisplayValue { get; set; }
        /// <summary>
        /// Updates the change state and status information.  This function is called when the text is
        /// updated in the UI.
        /// </summary>
        /// <param name="text">The text.</param>
        void UpdateChangeStateAndStatusInfoAfterModification(String text);
        /// <summary>
        /// Parses the value.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="isTypeMismatch">if set to <c>true</c> [is type mismatch].</param>
        /// <param name="isOutOfRange">if set to <c>true</c> [is out of range].</param>
        /// <returns>value.</returns>
        Object ParseValue(String text, out Boolean isTypeMismatch, out Boolean isOutOfRange);
    }
}
