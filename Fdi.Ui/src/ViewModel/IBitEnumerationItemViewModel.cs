using System;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a bit enumeration item View Model interface.
    /// </summary>
    public interface IBitEnumerationItemViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value> The value. </value>
        UInt64 Value { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value> The description. </value>
        String Description { get; set; }

        /// <summary>
        /// Gets or sets the state of the checked.
        /// <para>
        /// True to checked state, false to unchecked state. If it was null, no binding was set for the
        /// bit during data load.
        /// </para>
        /// </summary>
        /// <value> The checked state. </value>
        bool? CheckedState { get; set; }

    }
}
