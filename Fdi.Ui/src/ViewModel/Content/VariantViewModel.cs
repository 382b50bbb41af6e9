using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;


namespace Fdi.Ui.ViewModel.Content
{
    /// <summary>
    /// Base view model for any <see cref="VariantValueT"/> object.
    /// </summary>
    internal class VariantViewModel : ViewModelBase, IVariantViewModel
    {
        /// <summary>
        /// <see cref="VariantT"/> item represented by this <see cref="VariantViewModel"/>
        /// </summary>
        private readonly VariantT _uidVariant;

        #region Constructor

        /// <summary>
        /// Constructor for <see cref="VariantViewModel"/>.
        /// </summary>
        /// <param name="uidVariant">Variant value <see cref="VariantT"/>.
        /// Item value can not be null.
        /// </param>
        /// <param name="rendererState">The current UID renderer state.</param>
        internal VariantViewModel(VariantT uidVariant, IUidRendererState rendererState)
            : base(rendererState)
        {
            // Labels are not applicable. So clear it
            Label = Help = string.Empty;
            // A null variant is accepted; ItemValue then returns null.
            _uidVariant = uidVariant;
        }
        #endregion

        /// <summary>
        /// Gets the enum item value represented by this view model
        /// </summary>
        public object ItemValue
        {
            // Returns the raw item without conversion; its type depends on the variant.
            get
            {
                // Items under SubGroup can be null
                if (_uidVariant == null)
                {
                    return null;
                }
                return _uidVariant.Item;
             }
          }
        }
}
