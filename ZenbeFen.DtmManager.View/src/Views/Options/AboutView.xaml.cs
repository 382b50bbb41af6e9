using ZenbeFen.DtmManager.Environment.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Options;

namespace ZenbeFen.DtmManager.View.Views.Options
{
    /// <summary>
    /// About: versions, supported protocols, last licence and package imports.
    /// </summary>
    internal partial class AboutView : DraggableUserControl
    {
        public AboutView(AboutViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// Copies the About text (titles, versions, support address) to the clipboard.
        /// </summary>
        private void OnCopy(object sender, System.Windows.RoutedEventArgs e)
        {
            ((AboutViewModel)DataContext).CopyAboutTextToClipboard();
        }
    }
}
