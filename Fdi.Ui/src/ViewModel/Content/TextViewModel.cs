using System.Windows;

using Fdi.DataTypes;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Content
{
    /// <summary>
    /// View model representing string
    /// </summary>
    internal sealed class TextViewModel : ViewModelBase, ITextViewModel
    {
        /// <summary>
        /// Text items hold no device data; the label is the whole content.
        /// </summary>
        readonly LayoutViewModelBase _parentViewModel;
        /// <summary>
        /// Initialize the instance of <see cref="TextViewModel"/>
        /// </summary>
        /// <param name="uidText">The underlying text item</param>
        /// <param name="parentViewModel">The parent view model</param>
        internal TextViewModel(string uidText, Presentation.IUidRendererState rendereState, LayoutViewModelBase parentViewModel)
            : base(rendereState)
        {
            // The text is stored as the label so views bind to it like other content labels.
            Label = uidText;
            _parentViewModel = parentViewModel;
        }

        /// <summary>
        /// The parent view model
        /// </summary>
        public ILayoutViewModelBase ParentViewModel
        {
            get { return _parentViewModel; }
        }

        /// <summary>
        /// Whether the button is visible
        /// </summary>
        public bool IsVisible { get { return true; } }

        /// <summary>
        /// For supporting xml binding in UWP
        /// </summary>
        public Visibility Visibility
        {
            get { return Visibility.Visible; }
        }
    }
}
