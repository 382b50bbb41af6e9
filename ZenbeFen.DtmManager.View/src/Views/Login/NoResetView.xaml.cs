using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Login;

namespace ZenbeFen.DtmManager.View.Views.Login
{
    /// <summary>
    /// Refusal of the catalog reset, with its cause.
    /// </summary>
    internal partial class NoResetView : UserControl
    {
        public NoResetView(NoResetViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
