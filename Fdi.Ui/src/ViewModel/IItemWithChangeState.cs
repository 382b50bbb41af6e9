using System.ComponentModel;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a changed state information interface.
    /// </summary>
    public interface IItemWithChangeState : INotifyPropertyChanged
    {
        /// <summary> Gets the state of the change. </summary>
        /// <value> The state of the change. </value>
        ChangeState ChangeState { get; }
    }
}
