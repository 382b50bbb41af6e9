using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Toolbars;

namespace ZenbeFen.DtmManager.View.Views.Toolbars
{
    /// <summary>
    /// Options menu entry: Import session (after login only).
    /// </summary>
    internal partial class ImportSessionToolbarView : UserControl
    {
        public ImportSessionToolbarView(ImportSessionToolbarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
