/*
 * Code-behind for a details view derived from DraggableUserControl. It builds its XAML content and
 * binds to the DeviceTypeDetailsViewModel it receives.
 */
using System.Windows.Controls;
using ZenbeFen.DtmManager.Environment.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Details;

namespace ZenbeFen.DtmManager.View.Views.Details
{
    internal partial class DeviceTypeDetailsView : DraggableUserControl
    {
        public DeviceTypeDetailsView(DeviceTypeDetailsViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;
        }
    }
}
