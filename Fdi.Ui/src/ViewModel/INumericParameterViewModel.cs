using Fdi.DeviceAccess;
using Fdi.Dtm;
using System;
using System.Collections.Generic;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a numeric parameter interface.
    /// </summary>
    public interface INumericParameterViewModel : IParameterViewModelBase, IItemWithChangeState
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
        /// Gets the CLR data type.
        /// </summary>
        /// <value>The CLR data type.</value>
        TypeCode ClrDataType { get; }
        /// <summary>
        /// Gets or sets the display value.
        /// </summary>
        /// <value>The display value.</value>
        string DisplayValue { get; set; }
        /// <summary>
        /// Gets the supported options.
        /// </summary>
        /// <value>The options.</value>
        IEnumerable<VariantOptionItem> Options { get; }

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
