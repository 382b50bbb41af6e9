using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Login;

namespace ZenbeFen.DtmManager.View.Views.Login
{
    /// <summary>
    /// Confirmation of the catalog reset (forgotten password).
    /// </summary>
    internal partial class ConfirmResetView : UserControl
    {
        public ConfirmResetView(ConfirmResetViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
