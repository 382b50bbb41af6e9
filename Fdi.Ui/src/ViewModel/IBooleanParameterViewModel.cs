using Fdi.DeviceAccess;
using System;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a boolean parameter View Model interface.
    /// </summary>
    public interface IBooleanParameterViewModel : IParameterViewModelBase, IItemWithChangeState
    {
        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        /// <value> The current value. NULL if not resolved. </value>
        Boolean? CurrentValue { get; set; }

    }
}
