using Fdi.DeviceAccess;
using System.Collections.Generic;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a bit enumeration View Model interface.
    /// </summary>
    public interface IBitEnumerationViewModel : IParameterViewModelBase, IItemWithChangeState
    {
        /// <summary> Gets or sets the current value. </summary>
        /// <value> The current value. NULL if not resolved. </value>
        ulong? CurrentValue { get; set; }

        /// <summary> Gets the display value. </summary>
        /// <value> The display value. </value>
        string DisplayValue { get; }

        /// <summary> Gets a list of descriptions of the bit enumerations. </summary>
        /// <value> A list of descriptions of the bit enumerations. </value>
        IEnumerable<IBitEnumerationItemViewModel> BitEnumDescriptions { get; }

    }
}
