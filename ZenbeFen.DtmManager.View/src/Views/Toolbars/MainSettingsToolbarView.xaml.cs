using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Toolbars;

namespace ZenbeFen.DtmManager.View.Views.Toolbars
{
    /// <summary>
    /// Options menu entry: Settings (after login only).
    /// </summary>
    internal partial class MainSettingsToolbarView : UserControl
    {
        public MainSettingsToolbarView(MainSettingsToolbarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
