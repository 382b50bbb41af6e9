using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Toolbars;

namespace ZenbeFen.DtmManager.View.Views.Toolbars
{
    /// <summary>
    /// Options menu entry: Export session (after login only).
    /// </summary>
    internal partial class ExportSessionToolbarView : UserControl
    {
        public ExportSessionToolbarView(ExportSessionToolbarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
