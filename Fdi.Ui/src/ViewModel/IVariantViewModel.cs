namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a variant  View Model interface.
    /// </summary>
    public interface IVariantViewModel : IViewModelBase
    {
        /// <summary> Gets the item value. </summary>
        /// <value> The item value. </value>
        object ItemValue { get; }
    }
}
