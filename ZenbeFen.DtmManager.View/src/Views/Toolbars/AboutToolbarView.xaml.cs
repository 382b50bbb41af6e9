/*
 * Code-behind of the About entry in the options menu; it binds the view to the view model it is
 * given.
 */
using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Toolbars;

namespace ZenbeFen.DtmManager.View.Views.Toolbars
{
    /// <summary>
    /// Options menu entry: About.
    /// </summary>
    internal partial class AboutToolbarView : UserControl
    {
        public AboutToolbarView(AboutToolbarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
