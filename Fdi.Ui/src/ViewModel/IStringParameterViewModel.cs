using Fdi.DeviceAccess;
using Fdi.Ui.DataModel;
using System;
using System.Collections.Generic;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a string parameter interface.
    /// </summary>
    public interface IStringParameterViewModel : IParameterViewModelBase, IItemWithChangeState
    {
        /// <summary>
        /// Gets or sets the display value.
        /// </summary>
        /// <value>The display value.</value>
        string DisplayValue { get; set; }
        /// <summary>
        /// Gets the maximum length.
        /// </summary>
        /// <value>The length of the maximum.</value>
        Int32 MaxLength { get; }

        /// <summary>
        /// Gets the string type information.
        /// </summary>
        /// <value>The string type information.</value>
        StringDataT StringTypeInfo { get; }
        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The options.</value>
        IEnumerable<StringOptionT> Options { get; }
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
        /// <returns>value.</returns>
        String ParseValue(String text, out Boolean isTypeMismatch);
    }
}
