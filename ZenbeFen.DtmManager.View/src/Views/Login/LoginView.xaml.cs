/*
 * Code-behind for the login view, derived from DraggableUserControl. It builds its XAML content,
 * registers its ContentRegion element under LoginRegionNames.ContentRegion, and binds to the given
 * LoginViewModel, which ViewModel exposes again by casting DataContext.
 */
using System.Windows.Controls;
using ZenbeFen.DtmManager.Environment.Modularity;
using ZenbeFen.DtmManager.Environment.Controls;
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Views.Login
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : DraggableUserControl
    {
        public LoginView(LoginViewModel viewModel)
        {
            InitializeComponent();
            RegionManager.SetRegionName(ContentRegion, LoginRegionNames.ContentRegion);

            DataContext = viewModel;
        }

        public LoginViewModel ViewModel => DataContext as LoginViewModel;
    }
}
