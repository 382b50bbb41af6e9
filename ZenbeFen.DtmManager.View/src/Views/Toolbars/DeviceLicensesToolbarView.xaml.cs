using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Toolbars;

namespace ZenbeFen.DtmManager.View.Views.Toolbars
{
    /// <summary>
    /// Switch to the list of licences, with their number.
    /// </summary>
    internal partial class DeviceLicensesToolbarView : UserControl
    {
        public DeviceLicensesToolbarView(DeviceLicensesToolbarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
