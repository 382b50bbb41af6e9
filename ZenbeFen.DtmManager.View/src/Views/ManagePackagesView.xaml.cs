using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Views
{
    /// <summary>
    /// The import buttons (FDI packages, library licence) and the last imported licence.
    /// </summary>
    internal partial class ManagePackagesView : UserControl
    {
        public ManagePackagesView(ManagePackagesViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
