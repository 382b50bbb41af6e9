using Fdi.DeviceAccess;
using Fdi.Ui.DataModel;
using System.Collections.Generic;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines an enumeration interface.
    /// </summary>
    public interface IEnumerationViewModel : IParameterViewModelBase, IItemWithChangeState
    {
        /// <summary>
        /// Gets the enumerations.
        /// </summary>
        /// <value>The enumerations.</value>
        IEnumerable<EnumerationItemT> Enumerations { get;  }
        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        /// <value>The current value.</value>
        EnumerationItemT CurrentValue { get; set; }
    }
}
