using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Views
{
    /// <summary>
    /// The status bar: the messages of the services (imports, errors) with their details.
    /// </summary>
    internal partial class StatusbarView : UserControl
    {
        public StatusbarView(StatusBarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
