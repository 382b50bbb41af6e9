using Fdi.Frame.Ui;
using Fdi.Ui.View;

namespace Fdi.Ui.ViewModel
{
    /// <summary> Interface for root layout view model. </summary>
    public interface IPageViewModel : IMenuLayoutViewModel
    {
        /// <summary> Gets a value indicating whether this object is selected. </summary>
        /// <value> True if this object is selected, false if not. </value>
        bool IsSelected { get; }

        /// <summary> Method to call when page is selected. </summary>
        void PageSelected();

        /// <summary> Method to call when page is unselected. </summary>
        void PageUnselected();
    }
}
