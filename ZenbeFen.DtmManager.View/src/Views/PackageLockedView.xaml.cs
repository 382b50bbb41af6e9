using ZenbeFen.DtmManager.Environment.Controls;
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Views
{
    /// <summary>
    /// Notice that a package (or the wildcard's package) is in use by a DTM and cannot be changed.
    /// </summary>
    internal partial class PackageLockedView : DraggableUserControl
    {
        public PackageLockedView(PackageLockedViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public PackageLockedViewModel ViewModel { get; }
    }
}
