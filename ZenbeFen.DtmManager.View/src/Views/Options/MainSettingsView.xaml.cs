using ZenbeFen.DtmManager.Environment.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Options;

namespace ZenbeFen.DtmManager.View.Views.Options
{
    /// <summary>
    /// Settings: one tab per settings page (UIP settings).
    /// </summary>
    internal partial class MainSettingsView : DraggableUserControl
    {
        public MainSettingsView(MainSettingsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
