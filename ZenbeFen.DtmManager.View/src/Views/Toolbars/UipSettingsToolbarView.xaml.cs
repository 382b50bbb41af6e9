using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Toolbars;

namespace ZenbeFen.DtmManager.View.Views.Toolbars
{
    /// <summary>
    /// Options menu entry: UIP settings (after login only).
    /// </summary>
    internal partial class UipSettingsToolbarView : UserControl
    {
        public UipSettingsToolbarView(UipSettingsToolbarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
