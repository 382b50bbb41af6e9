using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Toolbars;

namespace ZenbeFen.DtmManager.View.Views.Toolbars
{
    /// <summary>
    /// Switch to the list of device types, with their number.
    /// </summary>
    internal partial class BralaTiasToolbarView : UserControl
    {
        public BralaTiasToolbarView(BralaTiasToolbarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
